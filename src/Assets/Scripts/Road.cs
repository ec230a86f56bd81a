/*
 * Describes a road tile: its travel direction, flags for open sides and its wall objects. It also
 * has helpers that turn a direction into a world vector and test whether a point lies over a road.
 */
using System.Collections.Generic;
using UnityEngine;

public class Road : MonoBehaviour
{
    public enum Direction
    {
        North = 0,
        South = 1,
        East = 2,
        West = 3
    }
    public List<GameObject> walls;


    /// <summary>
    /// North is +Z, South is -Z, East is +X and West is -X. Unknown values fall back to +Z.
    /// </summary>
    public static Vector3 GetDirection(Direction direction)
    {
        switch (direction)
        {
            case Direction.North:
                return Vector3.forward;
            case Direction.South:
                return Vector3.back;
            case Direction.East:
                return Vector3.right;
            case Direction.West:
                return Vector3.left;
            default:
                return Vector3.forward; 
        }
    }
    


    public bool[] openings = new bool[4];




    public Direction direction;
    /// <summary>
    /// Uses the same downward raycast as RoadFollower, so the point only counts if that raycast
    /// finds a Road component.
    /// </summary>
    public static bool IsOverRoad(Vector3 location) { return RoadFollower.GetCurrentRoad(location) != null; }


}
