/*
 * Lets a radius collider object point back to the Defense it belongs to.
 */
using UnityEngine;

public class DefenseRadius : MonoBehaviour
{
    [SerializeField]
    public Defense defense;
}
