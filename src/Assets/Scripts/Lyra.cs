/*
 * Defines a unit whose stats grow with its level and which, on death, asks the game status to
 * spawn a group of numlets on its road before the base death handling runs. SetLevel works out the
 * spawn count and the spawned numlets' level from the same new level.
 */
using UnityEngine;

public class Lyra : Unit
{
    private int numletLevel;
    protected override void Start()
    {
        displayName = "Lyra";
        description = "The stomach of the operation.  She REALLY wants those oats, and is not allured by barley.  May turn out to be several numlets in a trenchcoat.";
        base.Start();
        kind = Kind.Lyra;
    }
    public override void SetLevel(int newLevel = 0)
    {
        base.SetLevel(newLevel);

        // Example at level 10: maxLife = 30 + 35 + 7.5 = 72.5, worthBits = 4 + 5 = 9, speed = 1.6.
        maxLife = 30 + 3.5f * level + 0.075f * level * level;
        worthBits = 4 + Mathf.RoundToInt(0.5f * level);
        Follower.speed = 1 + .06f * level;
        progressBits = 1;

        // These read the newLevel parameter directly. At level 10 they give 2 + 2 = 4 numlets at
        // level 3.
        numletCount = 2 + Mathf.FloorToInt(0.2f * newLevel);
        numletLevel = Mathf.FloorToInt(0.3f * newLevel);

    }
    public override void Die(bool gainBits = true)
    {

        // Spawns at the unit's position flattened to y = 0, on its current road, using spawnDelay
        // (1 second by default).
        GameStatus.Status.SpawnLyraNumlets(RoadFollower.FloorPoint(transform.position), Follower.CurrentRoad, numletCount, numletLevel, spawnDelay);
        base.Die(gainBits);
    }
    private int numletCount = 2;
    private float spawnDelay = 1f; 
}
