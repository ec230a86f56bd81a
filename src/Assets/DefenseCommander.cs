/*
 * Keeps the defense side's bit budget and spends it on defense upgrades. Each call to GainBits
 * adds bits and checks them against the cost of one pending upgrade target. When the cost is
 * reached, it upgrades that defense, plays a short particle effect on it and picks a new target at
 * random. Start registers the static commander, chooses the first target, refreshes the label and
 * asks InfoUI to build one level button per defense. The defenses list therefore has to be filled
 * before Start runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class DefenseCommander : MonoBehaviour
{
    public List<Defense> defenses;
    public static DefenseCommander commander;
    private int bits = 0;
    private Defense nextUpgrade;
    private int nextCost;
    private bool outOfUpgrades = false;
    [SerializeField] private TextMeshProUGUI bitsText;
    private GameObject upgradeParticlePrefab;
    private GameObject sabotageParticlePrefab;
    private List<Defense> viable = new List<Defense>();

    /// <summary>
    /// Start sets the static commander before InfoUI.CreateDefenseButtons runs, because that method
    /// reads DefenseCommander.commander.defenses.
    /// </summary>
    private void Start()
    {
        commander = this;
        DecideNextUpgrade();
        GainBits(0);
        InfoUI.info.CreateDefenseButtons();
    }

    public void Restart() {
        DecideNextUpgrade();
    }

    /// <summary>
    /// At most one upgrade happens per call, even when the bits would cover several. Any leftover
    /// bits only count toward the next target on a later call.
    /// </summary>
    public void GainBits(int numBits)
    {
        bits += numBits;
        if (bits >= nextCost)
        {
            UpgradeDefense(nextUpgrade);
        }
        BitsText.text = string.Format("Defense bits: {0}", bits);
    }

    /// <summary>
    /// Looks up the label by scene path the first time it is needed and caches it after that.
    /// </summary>
    private TextMeshProUGUI BitsText
    {
        get
        {
            if(bitsText == null)
            {
                bitsText = GameObject.Find("UI/InGame/DefenseBits").GetComponent<TextMeshProUGUI>();
            }
            return bitsText;
        }
    }

    /// <summary>
    /// If every defense is at Defense.maxLevel, this returns early and leaves the previous target
    /// and cost in place.
    /// </summary>
    private void DecideNextUpgrade()
    {
        viable = defenses.FindAll(d => d.level < Defense.maxLevel);
        if(viable.Count == 0)
        {
            return;
        }
        int choice = Random.Range(0, viable.Count);
        // Each draw below 0.3 moves the choice one step toward index 0, and the first draw at 0.3
        // or above ends the loop. For example, a start of 2 with draws 0.1, 0.2 and 0.6 ends at 0,
        // so defenses earlier in the list are favored.
        for (float chance = Random.Range(0f, 1f); chance < 0.3f; chance = Random.Range(0f, 1f))
        {
            if (choice > 0)
            {
                choice--;
            }
        }
        nextUpgrade = viable[choice];
        nextCost = UpgradeCost(nextUpgrade.kind, nextUpgrade.level+1);
    }

    private void DecideNextUpgradeOld()
    {
        float bestUpgradeUtility = -1;
        Defense bestUpgradeDefense = null;
        for (int x = 0; x < defenses.Count; x++)
        { 
            if (UpgradeUtility(defenses[x].kind, defenses[x].level + 1) > bestUpgradeUtility)
            {
                bestUpgradeDefense = defenses[x];
                bestUpgradeUtility = UpgradeUtility(defenses[x].kind, defenses[x].level + 1); 
            }
        }
        if (bestUpgradeDefense != null)
        {
            nextUpgrade = bestUpgradeDefense;
            nextCost = UpgradeCost(nextUpgrade.kind, nextUpgrade.level + 1);
        }
    }

    /// <summary>
    /// The upgrade needs enough bits, a level below max and canLevelUp. Whether or not it happens,
    /// a new target is chosen, so a blocked defense does not stall GainBits.
    /// </summary>
    public void UpgradeDefense(Defense defense)
    {
        if(defense == null)
        {
            DecideNextUpgrade();
            return;
        }
        if(bits >= UpgradeCost(defense.kind, defense.level + 1) && defense.level < Defense.maxLevel && defense.canLevelUp)
        {
            bits -= UpgradeCost(defense.kind, defense.level + 1);
            defense.SetLevel(defense.level + 1);
            StartCoroutine(SpawnParticle(defense.gameObject));
        }
        DecideNextUpgrade();
    }

    private GameObject UpgradeParticlePrefab
    {
        get
        {
            if(upgradeParticlePrefab == null)
            {
                upgradeParticlePrefab = Resources.Load<GameObject>("Particles/DefenseUpgrade");
            }
            return upgradeParticlePrefab;
        }
    }
    private GameObject SabotageParticlePrefab
    {
        get
        {
            if (sabotageParticlePrefab == null)
            {
                sabotageParticlePrefab = Resources.Load<GameObject>("Particles/Sabotaged");
            }
            return sabotageParticlePrefab;
        }
    }

    /// <summary>
    /// The effect becomes a child of source so it follows that object, and it is destroyed after
    /// one second of scaled time. The sabotage flag selects the other prefab.
    /// </summary>
    public IEnumerator SpawnParticle(GameObject source, bool sabotage = false, bool downgrade=false)
    {
        GameObject particle;
        if(!sabotage)
        {
            particle = Instantiate(UpgradeParticlePrefab, source.transform);
        }
        else
        {
            particle = Instantiate(SabotageParticlePrefab, source.transform);
        }
        yield return new WaitForSeconds(1.0f);
        Destroy(particle);
    }

    /// <summary>
    /// Cost is given for the level being reached. For example, Ants at level 2 costs 10 + 8 +
    /// round(1) = 19, and Bon at level 3 costs 15 + 12 + round(2.25) = 29. Barley and Bucket grow
    /// linearly, and any other kind costs 0.
    /// </summary>
    private int UpgradeCost(Defense.Kind kind, int newLevel)
    {
        switch(kind)
        {
            case Defense.Kind.Ants:
                return 10 + (4 * newLevel) + Mathf.RoundToInt(.25f*(newLevel*newLevel));
            case Defense.Kind.Barley:
                return 10 + (4 * newLevel);
            case Defense.Kind.Bon:
                return 15 + (4 * newLevel) + Mathf.RoundToInt(.25f*(newLevel*newLevel));
            case Defense.Kind.Bucket:
                return 10 + (4 * newLevel);
            default:
                return 0;
        }
    }

    private float UpgradeUtility(Defense.Kind kind, int newLevel)
    {
        float utility = 0;
        switch (kind)
        {
            case Defense.Kind.Ants:
                utility = 100 + (20 * newLevel);
                break;
            case Defense.Kind.Barley:
                utility = 120 + (25 * newLevel);
                break;
            case Defense.Kind.Bon:
                utility = 180 + (40 * newLevel);
                break;
            default:
                break;
        }
        return utility / UpgradeCost(kind, newLevel);
    }

    private void ListUtilityQuotients()
    {
        for (int k = 0; k < 3; k++)
        {
            string line = string.Format("{0}: ", (Defense.Kind)k);
            for (int level = 1; level <= 5; level++)
            {
                line += string.Format(" {0} |", UpgradeUtility((Defense.Kind)k, level));
            }
            Debug.Log(line);
        }
    }
}
