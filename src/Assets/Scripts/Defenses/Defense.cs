/*
 * The base of the four defense kinds. SetLevel sets radius, damage and delay from the level and
 * refreshes the info button. The radius trigger feeds validTargets, and Update attacks the first
 * target once per delay: Ants by a projectile, Bon by direct damage. Sabotage stops the defense,
 * or with a downgrade drops it one level, until sabotageEnds, when Update restores it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Defense : MonoBehaviour
{
    public enum Kind { Ants, Barley, Bon, Bucket }
    public Kind kind;
    public int level = 0;
    public static int maxLevel = 10;
    public bool canLevelUp = true;
    public List<Unit> validTargets = new List<Unit>();
    public GameObject indicator;
    public bool sabotaged = false;
    public float sabotageEnds;
    [SerializeField]
    private SphereCollider radiusCollider;
    /// <summary>
    /// True while a sabotage has taken one level away; that level is given back when the sabotage
    /// ends.
    /// </summary>
    private bool downgraded = false;
    private float damage;
    private float attackDelay = 1f;
    private float nextAttack = 0;

    public float Radius
    {
        get
        {
            return radiusCollider.radius;
        }
        set
        {
            radiusCollider.radius = value;
            indicator.transform.localScale = new Vector3(2 * value, 0.1f, 2 * value);
        }
    }

    public bool Working // raised, and not stopped by a sabotage (a downgraded one works a level lower)
    {
        // Level 0 never works; a plain sabotage stops the defense, but a downgrading one does not.
        get { return level > 0 && (!sabotaged || downgraded); }
    }

    protected virtual void Update()
    {
        if (sabotaged && Time.time > sabotageEnds)
        {
            sabotaged = false;
            canLevelUp = true;
            SetLevel(downgraded ? level + 1 : level);
        }
        // Barley and Bucket also pass this check, but no case below acts for them.
        if (!Working || validTargets.Count == 0 || Time.time < nextAttack)
        {
            return;
        }
        nextAttack = Time.time + attackDelay;
        // The target listed earliest that is still in the list.
        Unit target = validTargets[0];
        switch (kind)
        {
            case Kind.Ants:
                GameObject ant = Instantiate(Resources.Load<GameObject>("Defenses/Ant"), transform);
                ant.GetComponent<Ant>().damage = damage;
                ant.GetComponent<Projectile>().InitMotion(transform.position, target.transform.position);
                break;
            case Kind.Bon:
                target.TakeDamage(damage);
                break;
        }
    }

    public virtual void SetLevel(int newLevel)
    {
        level = newLevel;
        switch (kind)
        {
            // At level 5, Ants have radius 9.5, damage 8 and a 0.8 s delay; Bon at level 10 has
            // damage 33 and a 1.2 s delay.
            case Kind.Ants: Radius = 8 + 0.3f * level;
                            damage = 3 + level;
                            attackDelay = 1 - 0.04f * level;
                            break;
            case Kind.Barley: Radius = 7 + 0.4f * level;
                            break;
            case Kind.Bon: Radius = 7 + 0.25f * level;
                            damage = 8 + 2.5f * level;
                            attackDelay = 2 - 0.08f * level;
                            break;
            case Kind.Bucket: Radius = 7 + 0.3f * level;
                            break;
        }
        InfoUI.info.UpdateDefenseButton(this);
    }

    public void OnUnitEnterRadius(Unit unit, bool exit)
    {
        AddTarget(unit, exit);
        if (exit)
        {
            // Leaving also clears the unit's back-link, which AddTarget alone does not.
            unit.targetedBy.Remove(this);
        }
    }

    public void AddTarget(Unit unit, bool remove)
    {
        if (remove)
        {
            validTargets.Remove(unit);
        }
        else if (!validTargets.Contains(unit))
        {
            validTargets.Add(unit);
            unit.targetedBy.Add(this);
        }
    }

    public void Sabotage(float duration, bool downgrade)
    {
        sabotaged = true;
        downgraded = downgrade;
        sabotageEnds = Time.time + duration;
        canLevelUp = false;
        // A downgrade sets the level one lower at once; Update adds it back when the time runs
        // out.
        SetLevel(downgrade ? level - 1 : level);
        StartCoroutine(DefenseCommander.commander.SpawnParticle(gameObject, true, downgrade));
    }
}
