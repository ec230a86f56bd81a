/*
 * Tracks an enemy unit's life and its level-based stats, and its removal from play. Hits and
 * per-frame damage over time both go through TakeDamage, which first lets each nearby Horde
 * protector reflect part of the damage. Protectors are found once in Start by testing the unit's
 * position against every current Horde's radius, and later changes come through AddProtector.
 * Start copies maxLife into life, so SetLevel has to run before Start for a new maxLife to become
 * the starting life. When life drops to zero, the unit is unlinked from its defenses, the game's
 * unit list and its life bar, and its bits are paid out before the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;

public class Unit : MonoBehaviour
{
    public enum Kind { numlet, Numget, Aryl, Lyra, Horde }
    [SerializeField] public Kind kind;
    public string displayName, description;
    public static Dictionary<string, Kind> nameToKind = new Dictionary<string, Kind>
        {
            {"numlet", Kind.numlet},
            {"Numget", Kind.Numget},
            {"Aryl", Kind.Aryl},
            {"Lyra", Kind.Lyra},
            {"Horde", Kind.Horde}
        };
    [SerializeField] public float maxLife;
    [SerializeField] float life;

    public LifeBar lifebar;
    
    private RoadFollower follower;
    public int progressBits = 1; // how many bits the unit is worth for sake of progress
    [Tooltip("number of bits computer gets on killing this unit")]
    public int worthBits = 3;
    public List<Defense> targetedBy = new List<Defense>();

    public float Life 
    {
        get { return life; } 
        set { 
            // Die fires only on the change from positive to non-positive. For example, life 2 set
            // to -3 calls Die, but a later set to -5 does not.
            bool alive = life > 0;
            life = value;
            if (life <= 0 && alive) Die();
        }
    }
    public RoadFollower Follower
    {
        get 
        {
            // The component is fetched on first use and then cached, so SetLevel can reach it at
            // any time.
            if (follower == null)
            {
                follower = GetComponent<RoadFollower>();
            }
            return follower; 
        }
    }

    private List<Horde> protectors = new List<Horde>();
    private Animator animator;
    protected int level;
    private bool damageOverTime = false;
    private float dotRate;
    private List<Bucket> dotSources = new List<Bucket>();

    protected virtual void Start()
    {
        if (kind == Kind.numlet)
        {
            displayName = "Numlet";
            description = "Tiny creature bearing resemblance to Lyra.  Fast but fragile.";
        }
        else if (kind == Kind.Numget)
        {
            displayName = "Numget";
            description = "Large abomination, cousin to the numlets.  Tough, fat, and slow.  Gains more bits at level 5";
        }
        Life = maxLife;
        animator = GetComponent<Animator>();

        ForceHordeCheck();
    }

    void Update()
    {
        if (damageOverTime)
            TakeDamage(dotRate * Time.deltaTime);
    }

    public void TakeDamage(float damage)
    {
        // Each protector gets the remaining damage and returns what is left, and the loop stops
        // once nothing remains. Destroyed Hordes compare equal to null and are skipped.
        if (IsProtected)
            foreach (Horde horde in protectors)
                if (horde != null)
                {
                    damage = horde.ReflectOnto(damage);
                    if (damage <= 0)
                        break;
                }
        Life -= damage;
        InfoUI.info.UpdateLifeBar(this);
    }

    public virtual void Die(bool gainBits = true)
    {
        RemoveTargetLinks();
        // Passing false removes the unit without awarding worthBits.
        if (gainBits) DefenseCommander.commander.GainBits(worthBits);
        Destroy(gameObject);
    }

    private void RemoveTargetLinks()
    {
        foreach (Defense defense in targetedBy) 
            defense.AddTarget(this, true);
        
        if (GameStatus.Status.currentUnits.Contains(this))
            GameStatus.Status.currentUnits.Remove(this);

        Destroy(lifebar.gameObject);
    }

    public virtual void SetLevel(int newLevel = 0)
    {
        level = newLevel;
        switch (kind)
        {
            // For example, level 4 gives maxLife 15 + 10 + 1.2 = 26.2, speed 1.3 and worthBits 6.
            // progressBits becomes 2 only above level 8.
            case Kind.numlet: maxLife = 15 + 2.5f * level + 0.075f * level * level;
                                Follower.speed = 1 + 0.075f * level;
                                worthBits = 2 + level;
                                if (newLevel > 8)
                                    progressBits = 2;
                                break;
            // For example, level 5 gives maxLife 45 + 30 + 6.25 = 81.25, speed 1.25 and worthBits
            // 3 + RoundToInt(7.5) = 11. progressBits is only ever raised here, never reset.
            case Kind.Numget: maxLife = 45 + 6 * level + 0.05f * level * level * level;
                                Follower.speed = 1 + 0.05f * level;
                                worthBits = 3 + Mathf.RoundToInt(1.5f * level);
                                if (newLevel >= 5)
                                    progressBits = 2;
                                break;
        }
    }

    private bool IsProtected
    {
        get { return (protectors.Count > 0 && kind != Kind.Horde); }
    }

    public void AddProtector(Horde horde, bool remove = false)
    {
        // Horde units never take protectors.
        if (kind == Kind.Horde) return;

        if (!protectors.Contains(horde) && !remove) protectors.Add(horde);
        else if (protectors.Contains(horde) && remove) protectors.Remove(horde);
    }

    private void ForceHordeCheck()
    {
        if (kind == Kind.Horde || GameStatus.Status.currentUnits == null) return;
        
        foreach (Unit unit in GameStatus.Status.currentUnits)
        {
            // Only Hordes whose sphere contains the unit's position at spawn are added.
            if (unit != null && unit.kind == Kind.Horde)
                if (Auxiliary.IsWithin(unit.GetComponent<Horde>().radiusCollider.GetComponent<SphereCollider>(), transform.position))
                    AddProtector(unit.GetComponent<Horde>());
        }
    }

    public void GainDamageOverTime(Bucket source)
    {
        damageOverTime = true;
        // There is no duplicate check, so a bucket added twice counts twice in the rate, and one
        // EndDOT call removes only one copy.
        dotSources.Add(source);
        UpdateDOTRate();
    }

    public void EndDOT(Bucket bucket)
    {
        // Buckets that were never registered are ignored.
        if (!dotSources.Contains(bucket)) return;

        dotSources.Remove(bucket);
        if (dotSources.Count == 0)
            damageOverTime = false;
        UpdateDOTRate();
    }

    private void UpdateDOTRate()
    {
        // The rate is rebuilt from scratch as a sum. For example, buckets at 3 and 2 give 5 damage
        // per second, which Update scales by the frame time.
        dotRate = 0;
        foreach (Bucket bucket in dotSources)
            dotRate += bucket.damageRate;
    }
}
