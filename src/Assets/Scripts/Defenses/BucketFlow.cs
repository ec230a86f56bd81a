using System.Collections.Generic;
using UnityEngine;

public class BucketFlow : MonoBehaviour // the puddle a bucket pours: hurts the units in it over time
{
    public Bucket bucket;
    private List<Unit> affected = new List<Unit>();

    public void Affect(Unit unit, bool entering)
    {
        if (entering && bucket.Working && !affected.Contains(unit))
        {
            affected.Add(unit);
            unit.GainDamageOverTime(bucket);
        }
        else if ((!entering || !bucket.Working) && affected.Contains(unit))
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
