/*
 * Holds a grid size of 5 and a snap-to-grid flag, with no behaviour of its own.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{
    public int tileSize = 5;
    public bool clampToGrid = true;
}
