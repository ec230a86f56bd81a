/*
 * Hurts through a puddle: the first SetLevel above 0 clones the Puddle prefab as a child, and
 * every SetLevel sets damageRate (2 + 0.8 per level, so 6 at level 5) and resizes and rechecks the
 * puddle.
 */
using UnityEngine;

public class Bucket : Defense
{
    public BucketFlow flow;
    public float damageRate;

    public override void SetLevel(int newLevel)
    {
        base.SetLevel(newLevel);
        damageRate = 2 + 0.8f * level;
        if (flow == null && level > 0)
        {
            GameObject puddle = Instantiate(Resources.Load<GameObject>("Defenses/Puddle"), transform);
            puddle.name = "Puddle";
            flow = puddle.GetComponent<BucketFlow>();
            flow.bucket = this;
        }
        if (flow != null)
        {
            flow.GetComponent<SphereCollider>().radius = Radius;
            flow.CheckRadius();
        }
    }
}
