/*
 * The puddle of a Bucket: Affect starts a unit's damage over time when it enters while the bucket
 * works, and ends it when the unit leaves or the bucket stops; the affected list keeps either from
 * repeating, and CheckRadius reapplies this to every current unit after a resize.
 */
using System.Collections.Generic;
using UnityEngine;

public class BucketFlow : MonoBehaviour // the puddle a bucket pours: hurts the units in it over time
{
    public Bucket bucket;
    private List<Unit> affected = new List<Unit>();

    public void Affect(Unit unit, bool entering)
    {
        bool hurt = entering && bucket.Working;
        if (hurt && !affected.Contains(unit))
        {
            affected.Add(unit);
            unit.GainDamageOverTime(bucket);
        }
        else if (!hurt && affected.Contains(unit))
        {
            affected.Remove(unit);
            unit.EndDOT(bucket);
        }
    }

    public void CheckRadius()
    {
        foreach (Unit unit in GameStatus.Status.currentUnits)
        {
            if (unit != null)
            {
                Affect(unit, Auxiliary.IsWithin(GetComponent<SphereCollider>(), unit.transform.position));
            }
        }
    }
}
