/*
 * Pushes a unit along roads with physics forces. Each fixed step it finds the road below by
 * raycast. If that road's direction differs from the unit's heading, it starts a turn coroutine;
 * otherwise it adds force along the heading. Reading CurrentRoad has side effects: entering a new
 * road awards the unit's progress bits and snaps it to the road's centre line. SetStartingRoad
 * must be called before FixedUpdate runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadFollower : MonoBehaviour
{
    private Road currentRoad = null;
    private Road.Direction currentDirection;

    private Unit unit;
    private bool turning = false;

    private static float extraPadding = 4f; // Raycast searches at Unit's position + extraPadding.  
    /// <summary>
    /// Raycasts hit layer 3 only.
    /// </summary>
    private static LayerMask mask = 1 << 3; // Roads
    [SerializeField]
    private float baseSpeed = 15f;
    public float speed = 1f;
    [Tooltip("Rotation for the unit to face North (+Z)")]
    public Quaternion baseRotation = Quaternion.identity;
    private float speedMod = 1f;
    public Vector3 offset = Vector3.zero;

    private List<Barley> affectingBarleys = new List<Barley>();


    private Rigidbody rigidbody = null;
    private Rigidbody rb
    {
        get
        {
            // The component is looked up once, on first use.
            if (rigidbody == null)
            {
                rigidbody = GetComponent<Rigidbody>();
            }
            return rigidbody;
        }
    }

    public Road CurrentRoad
    {
        get
        {
            // Basically a caching thing.  If road is changed, do stuff
            Road road = GetCurrentRoad(transform.position);
            // Off any road, the last known road is returned and nothing else changes.
            if (road == null) { return currentRoad; }
            if (currentRoad != road)
            {
                // Road has changed.
                GameStatus.GainBits(unit.progressBits);
                // Bits are paid once per road change, since currentRoad is updated right after.
                // The alignment here uses the heading held before any turn.
                AlignToRoadMiddle(road);
            }
            currentRoad = road;

            return road;
        }
    }
    private static float baseSpeedMod { get { return GameStatus.Status.baseSpeedMod; } }
    public float SpeedMod { get { return speedMod; } }
    // Start is called before the first frame update
    void Start()
    {
        unit = GetComponent<Unit>();
    }

    private void FixedUpdate()
    {
        // While a turn runs, this falls through to the else branch. The old heading then keeps
        // getting force alongside the coroutine's own pushes.
        if (currentDirection != CurrentRoad.direction && !turning)
        {
            StartCoroutine(Turn(currentDirection, CurrentRoad.direction, CurrentRoad));
            turning = true;
        }
        else
        {

            Move(Road.GetDirection(currentDirection));
        }
    }

    private void Move(Vector3 direction)
    {
        // Example: baseSpeed 15, speed 1.6, no barley and a global modifier of 1 give a force of
        // 24 each step.
        rb.AddForce(direction * baseSpeed * speed * SpeedMod * baseSpeedMod);
    }

    public void SetStartingRoad(Road startRoad)
    {
        currentRoad = startRoad;
        currentDirection = startRoad.direction;
    }

    private IEnumerator Turn(Road.Direction start, Road.Direction final, Road newRoad)
    {
        Vector3 startVector = Road.GetDirection(start);
        Vector3 finalVector = Road.GetDirection(final);
        Quaternion startQuat = transform.rotation;
        Quaternion finalQuat = Quaternion.LookRotation(Road.GetDirection(final), Vector3.up) * baseRotation;
        Vector3 turnPoint = newRoad.transform.position;
        // Waits until the unit's floor point reaches or passes the new road's centre along the old
        // heading.
        while (Vector3.Dot(turnPoint - FloorPoint(transform.position), startVector) > 0)
        {
            yield return null;
        }
        float startTime = Time.time;
        // Rotation and push direction blend over 0.1 seconds. The factor 10 × elapsed runs from 0
        // to 1, and Lerp clamps anything beyond 1.
        while (Time.time < startTime + 0.1f)
        {
            rb.MoveRotation(Quaternion.Lerp(startQuat, finalQuat, 10 * (Time.time - startTime)).normalized);
            Move(Vector3.Lerp(startVector, finalVector, 10 * (Time.time - startTime)));
            yield return new WaitForFixedUpdate();
        }
        rb.MoveRotation(finalQuat.normalized);

        // The heading comes from the road under the unit now, which may not be the final direction
        // if the unit has moved on.
        currentDirection = CurrentRoad.direction;




        AlignToRoadMiddle();

        turning = false;

    }
    public void AlignToRoadMiddle(Road road) // push the units to middle of road
    {
        // A North or South heading sets x to the road centre; East or West sets z.
        switch (currentDirection)
        {
            case Road.Direction.North:
            case Road.Direction.South:
                rb.MovePosition(new Vector3(road.transform.position.x, transform.position.y, transform.position.z));
                break;
            case Road.Direction.East:
            case Road.Direction.West:
                rb.MovePosition(new Vector3(transform.position.x, transform.position.y, road.transform.position.z));
                break;
        }
    }
    public void AlignToRoadMiddle() { AlignToRoadMiddle(CurrentRoad); }

    public static Vector3 FloorPoint(Vector3 position) { return new Vector3(position.x, 0, position.z); }

    // Should return null if position given is not over a road.
    public static Road GetCurrentRoad(Vector3 position)
    {

        // Casts 15 units down from 4 above the position, so it reaches road colliders down to 11
        // below the point.
        if (Physics.Raycast(position + extraPadding * Vector3.up, Vector3.down, out RaycastHit hit, 15f, mask))
        {
            // A hit on the road layer without a Road component logs a warning and returns null.
            if (hit.collider.GetComponent<Road>() == null) { Debug.LogWarning(string.Format("null road at {0}", position)); }
            return (hit.collider.GetComponent<Road>());
        }
        else
        {
            return null;
        }

    }

    public void AddSlowMod(Barley barley)
    {
        affectingBarleys.Add(barley);
        SetSpeedMod();
    }
    public void SetSpeedMod()
    {
        // Lyra ignores all barley slowing.
        if (unit.kind == Unit.Kind.Lyra) { speedMod = 1; return; }
        float thisMod = 1;
        foreach (Barley barley in affectingBarleys)
        {
            thisMod *= barley.SlowingFactor;
            if (unit.kind == Unit.Kind.Aryl)
            {
                // Aryl takes an extra 0.9 per barley. For example, two barleys at 0.5 give 0.5 ×
                // 0.9 × 0.5 × 0.9 ≈ 0.2025.
                thisMod *= .9f;
            }
        }
        speedMod = thisMod;
    }

    public void RemoveSlowMod(Barley barley)
    {
        // The same barley added twice is stored twice, and each remove drops one entry.
        if (affectingBarleys.Contains(barley))
            affectingBarleys.Remove(barley);
        SetSpeedMod();
    }
}
