/*
 * Each Update drops the slow modifier from units that are gone, out of range or under a defense
 * that no longer works, then adds it to new valid targets while working; a level change makes
 * slowed units recompute their speed, with SlowingFactor falling from 0.75 at level 0 to 0.45 at
 * level 10.
 */
using System.Collections.Generic;
using UnityEngine;

public class Barley : Defense
{
    private List<Unit> slowed = new List<Unit>();

    public float SlowingFactor
    {
        get { return 0.75f - 0.03f * level; }
    }

    protected override void Update()
    {
        base.Update();
        foreach (Unit unit in slowed.FindAll(u => u == null || !Working || !validTargets.Contains(u)))
        {
            slowed.Remove(unit);
            if (unit != null) unit.Follower.RemoveSlowMod(this);
        }
        foreach (Unit unit in validTargets)
        {
            if (Working && !slowed.Contains(unit))
            {
                slowed.Add(unit);
                unit.Follower.AddSlowMod(this);
            }
        }
    }

    public override void SetLevel(int newLevel)
    {
        base.SetLevel(newLevel);
        foreach (Unit unit in slowed)
        {
            if (unit != null) unit.Follower.SetSpeedMod();
        }
    }
}
