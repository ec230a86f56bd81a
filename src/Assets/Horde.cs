/*
 * A unit that shields others. A sphere collider sets its radius, and an indicator is scaled to
 * match. ReflectOnto takes a share of damage aimed at a protected unit onto the Horde itself and
 * passes on any excess. Start sets the kind and reward and registers the Horde with every current
 * unit. SetLevel scales life, shield share, radius, reward and speed with the level.
 */
using UnityEngine;

public class Horde : Unit
{
    public HordeRadius radiusCollider;
    [SerializeField]
    private GameObject indicator;
    private float shieldPower = 0.85f;
    private float Radius
    {
        get
        {
            return radiusCollider.GetComponent<SphereCollider>().radius;
        }
        set
        {
            radiusCollider.GetComponent<SphereCollider>().radius = value;
            // The indicator's x and z scale is eight times the collider radius, with a fixed thin
            // y.
            indicator.transform.localScale = new Vector3(8*value, 0.1f, 8*value);
        }
    }
    protected override void Start()
    {
        kind = Unit.Kind.Horde;
        worthBits = 5;
        ForceRadiusCheck();
        base.Start();
    }

    public override void SetLevel(int level = 0)
    {
        base.SetLevel(level);
        maxLife = 45 + 4 * level+.12f*level*level;
        // Level 2 gives maxLife 45 + 8 + 0.48 = 53.48, shield 0.7 and radius 2.8.
        shieldPower = .75f-.025f*level;
        Radius = 2.2f + .3f*level;
        worthBits = 4+Mathf.RoundToInt(.5f*level);
        Follower.speed = 1.0f + .075f*level;
        progressBits = 1;
    }

    /// <summary>
    /// The Horde takes damage times shieldPower. If that would kill it, it returns the part it
    /// could not cover. For example, with Life 10, shieldPower 0.75 and damage 20, it takes 16 and
    /// returns 20 - 13.33 = 6.67.
    /// </summary>
    public float ReflectOnto(float damage)
    {
        if (Life - damage * shieldPower <= 0)
        {
            float absorbed = Life / shieldPower;
            TakeDamage(damage*shieldPower+1);
            return damage - absorbed;
        }
        TakeDamage(damage*shieldPower);
        return 0;
    }

    /// <summary>
    /// Every live unit is passed to AddProtector, with false when inside the radius and true
    /// otherwise. Null entries are skipped.
    /// </summary>
    public void ForceRadiusCheck()
    {
        foreach(Unit u in GameStatus.Status.currentUnits)
        {
            if(u == null)
            {
                continue;
            }
            if(Auxiliary.IsWithin(radiusCollider.GetComponent<SphereCollider>(), u.transform.position))
            {
                u.AddProtector(this, false);
            }
            else
            {
                u.AddProtector(this, true);
            }
        }
    }
}
