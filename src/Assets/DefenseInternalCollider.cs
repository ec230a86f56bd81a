/*
 * Lets an internal collider object point back to the Defense it belongs to.
 */
using UnityEngine;

public class DefenseInternalCollider : MonoBehaviour
{
    [SerializeField]
    public Defense defense;
}
