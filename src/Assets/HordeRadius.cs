/*
 * Lets the Horde's radius collider object point back to its Horde.
 */
using UnityEngine;

public class HordeRadius : MonoBehaviour
{
    public Horde horde;
}
