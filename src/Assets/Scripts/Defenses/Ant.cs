using UnityEngine;

public class Ant : MonoBehaviour // the Ants' projectile
{
    public float damage = 3f;
}
