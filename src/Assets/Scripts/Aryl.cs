/*
 * A Unit whose SetLevel grows its life, bit reward, speed and sabotage time with level;
 * RandomSabotage stops one random raised, unsabotaged defense from possibleTargets for that time,
 * without a downgrade.
 */
using System.Collections.Generic;
using UnityEngine;

public class Aryl : Unit
{
    public List<Defense> possibleTargets = new List<Defense>();
    private float sabotageDuration = 4f;

    protected override void Start()
    {
        displayName = "Aryl";
        description = "Sneaky saboteur.  Stops a defense nearby for a while, but has no appetite for oats.";
        base.Start();
        kind = Kind.Aryl;
    }
    public override void SetLevel(int newLevel = 0)
    {
        base.SetLevel(newLevel);

        // At level 2, maxLife is 20 + 6 + 0.2 = 26.2 and a sabotage lasts 5 seconds.
        maxLife = 20 + 3 * level + 0.05f * level * level;
        worthBits = 6 + level;
        Follower.speed = 1.1f + .05f * level;
        progressBits = 1;
        sabotageDuration = 4 + 0.5f * level;
    }

    private List<Defense> OpenTargets // raised and not already sabotaged
    {
        get { return possibleTargets.FindAll(d => d != null && d.level > 0 && !d.sabotaged); }
    }

    public bool CanSabotageAny()
    {
        return OpenTargets.Count > 0;
    }

    public void RandomSabotage()
    {
        List<Defense> open = OpenTargets;
        if (open.Count > 0)
        {
            open[Random.Range(0, open.Count)].Sabotage(sabotageDuration, false);
        }
    }
}
