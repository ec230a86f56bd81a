/*
 * Holds the state of one running level on the object named "World". That state covers oats
 * collected toward a goal, the player's bits, which unit kinds and powerups are enabled, and the
 * units alive on the map. InitLevel must run once after the level is instantiated and before any
 * purchase, because it fills the enabled tables and the prefab cache. PurchaseWave builds a Wave
 * from the shared static per-kind levels, charges its cost and starts a coroutine that spawns its
 * units one at a time. Each spawn goes through PurchaseUnit, which places the unit, checks defense
 * radii and adds a life bar. FixedUpdate polls the tracked Aryl units to switch the sabotage
 * button on or off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;

public class GameStatus : MonoBehaviour
{
    [SerializeField]
    private int level;
    private int numOats = 0;
    public int oatsGoal = 10;
    /// <summary>
    /// Every set refreshes the oats label. Each set at or above oatsGoal calls CompleteLevel again,
    /// not just the first one.
    /// </summary>
    public int NumOats { get { return numOats; } set
        {
            numOats = value;
            Info.SetUIValue("oats", numOats);
            if(numOats >= oatsGoal)
            {
                MainMenu.main.CompleteLevel(level);
            }
        } }
    [SerializeField]
    private int bits = 50;
    /// <summary>
    /// The setter only refreshes the label and does no range check, so callers such as PurchaseWave
    /// compare cost against Bits before subtracting.
    /// </summary>
    public int Bits { get { return bits; } set
        {
            bits = value;
            Info.SetUIValue("bits", bits);
        } }
    /// <summary>
    /// Used as a probability in the static GainBits, not as a scale. With 0.8, about four awards in
    /// five pay the full amount and the rest pay nothing.
    /// </summary>
    public float bitGainMultiplier = 0.8f;
    public float timeLeft = 0;
    [SerializeField]
    private DefenseCommander commander;
    [SerializeField]
    private int startingDefenseBits;

    [SerializeField]
    private List<bool> unitsEnabledBools;
    [SerializeField]
    private List<bool> powerupsEnabledBools;
    public Dictionary<Unit.Kind, bool> unitsEnabled = new Dictionary<Unit.Kind, bool>();
    public Dictionary<PowerupHandler.Powerup, bool> powerupsEnabled = new Dictionary<PowerupHandler.Powerup, bool>();
    public float baseSpeedMod = 1.5f;
    private static GameStatus status;
    [SerializeField]
    private InfoUI info;
    private Aryl potentialSaboteur;
    /// <summary>
    /// Finds the object named "World" on first use; LevelInitializer gives the instantiated level
    /// that name. InitLevel also assigns the cache directly.
    /// </summary>
    public static GameStatus Status
    {
        get
        {
            if (status == null)
            {
                status = GameObject.Find("World").GetComponent<GameStatus>();
            }
            return status;
        }
    }
    private InfoUI Info
    {
        get
        {
            if (info == null)
            {
                info = GameObject.Find("UI/InGame/Info").GetComponent<InfoUI>();
            }
            return info;
        }
    }
    public Transform startTile;
    public Transform unitContainer;
    public List<Unit> currentUnits = new List<Unit>();
    public List<Aryl> currentAryl = new List<Aryl>();
    private Dictionary<string, GameObject> prefabs;
    private Dictionary<Unit.Kind, bool> isSpawning = new Dictionary<Unit.Kind, bool>();
    private Dictionary<Unit.Kind, float> waveCooldownsEnd = new Dictionary<Unit.Kind, float>();

    [SerializeField]
    private Button sabotage;
    private Button SabotageButton
    {
        get
        {
            if (sabotage == null)
            {
                sabotage = GameObject.Find("UI/InGame/SabotageButton").GetComponent<Button>();
            }
            return sabotage;
        }
    }

    private bool HaveAryl
    {
        get
        {
            CleanArylList();
            return currentAryl.Count > 0;
        }
    }

    /// <summary>
    /// Returns false as soon as it meets a null entry, even if a later Aryl could sabotage. As a
    /// side effect, it stores the first Aryl that can sabotage as potentialSaboteur for Sabotage to
    /// use.
    /// </summary>
    private bool CanSabotage
    {
        get
        {
            if (!HaveAryl)
            {
                return false;
            }
            foreach(Aryl aryl in currentAryl)
            {
                if(aryl == null)
                {
                    return false;
                }
                if(aryl.CanSabotageAny())
                {
                    potentialSaboteur = aryl;
                    return true;
                }
            }
            return false;
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Checked on every physics step, so the button follows Aryl spawns and deaths without other
    /// code having to notify it.
    /// </summary>
    private void FixedUpdate()
    {
        if(CanSabotage)
        {
            SabotageButton.interactable = true;
        }
        else
        {
            SabotageButton.interactable = false;
        }
    }

    public void InitLevel()
    {
        status = this;

        // Reads exactly five entries, so unitsEnabledBools needs at least five. Dictionary.Add
        // throws if InitLevel runs twice on the same instance.
        for(int k = 0; k < 5; k++)
        {
            unitsEnabled.Add((Unit.Kind)k, unitsEnabledBools[k]);
        }

        SabotageButton.onClick.AddListener(Sabotage);

        prefabs = new Dictionary<string, GameObject>();
        // ChangeTimeSlider doubles the slider value, so 0.5 gives normal speed and 0 pauses the
        // game.
        GameObject.Find("UI/InGame/TimeScale").GetComponent<Slider>().onValueChanged.AddListener((x) => { ChangeTimeSlider(x); });

        for(int k = 0; k < powerupsEnabledBools.Count; k++)
        {
            powerupsEnabled.Add((PowerupHandler.Powerup)k, powerupsEnabledBools[k]);
        }
        // Gives the defense commander its starting budget. This can trigger an upgrade right away
        // if the budget covers the first target.
        commander.GainBits(startingDefenseBits);
    }

    /// <summary>
    /// A name is loaded from Resources once and then served from the cache. A failed load caches
    /// null under that name.
    /// </summary>
    private GameObject LoadPrefab(string name)
    {
        if(prefabs.ContainsKey(name))
        {
            return prefabs[name];
        }
        prefabs.Add(name, Resources.Load<GameObject>("Units/" + name));
        return prefabs[name];
    }

    /// <summary>
    /// Throws if the kind is missing from unitsEnabled. The spawning and cooldown entries for a
    /// kind are created the first time that kind is bought. The full cost is taken before the first
    /// unit appears.
    /// </summary>
    public bool PurchaseWave(Unit.Kind kind)
    {
        if(!unitsEnabled[kind])
        {
            return false;
        }
        Wave wave = new Wave(kind, Wave.GetWaveLevel(kind));
        if (!isSpawning.ContainsKey(kind))
        {
            isSpawning.Add(kind, false);
            waveCooldownsEnd.Add(kind, 0);
        }
        if (!isSpawning[kind] && Time.time >= waveCooldownsEnd[kind] && wave.cost <= Bits)
        {
            Bits -= wave.cost;
            StartCoroutine(SpawnWaveUnits(wave));
            return true;
        }
        return false;
    }
    /// <summary>
    /// The kind stays marked as spawning until the delay after the last unit has also passed, and
    /// only then does the cooldown start. For a level 0 numlet wave, 4 units at 3 s each take 12 s,
    /// followed by 4 s of cooldown, all in scaled time.
    /// </summary>
    private IEnumerator SpawnWaveUnits(Wave wave)
    {
        isSpawning[wave.kind] = true;
        for (int spawned = 0; spawned < wave.multitude; spawned++)
        {
            PurchaseUnit(wave.prefabName, wave.level);
            yield return new WaitForSeconds(wave.spawnDelay);
        }
        isSpawning[wave.kind] = false;
        waveCooldownsEnd[wave.kind] = Time.time + wave.waveCooldown;
        StartCoroutine(PurchaseUI.ui.ScheduleButtonActive(wave.kind, waveCooldownsEnd[wave.kind]));
        yield return null;
    }

    /// <summary>
    /// The price is the levelUpCost of a Wave at the current level, and the level is capped at
    /// Wave.maxLevel.
    /// </summary>
    public void UpgradeUnit(Unit.Kind kind)
    {
        if(Wave.GetUpgradeCost(kind) <= Bits && Wave.GetWaveLevel(kind) < Wave.maxLevel)
        {
            Bits -= Wave.GetUpgradeCost(kind);
            Wave.IncreaseLevel(kind);
            PurchaseUI.ui.UpdatePurchaseText();
        }
    }

    public void ResetUnit(Unit.Kind kind)
    {
        Wave.SetLevel(kind, 0);
    }

    /// <summary>
    /// Computes a wave's size, price, spawn timing and next upgrade price from a unit kind and a
    /// level. Unknown kinds get 0 units, cost 0 and an upgrade price of 1000.
    /// </summary>
    public class Wave
    {
        public Unit.Kind kind;
        public int multitude = 0;
        public int cost = 0;
        public string prefabName;
        public float spawnDelay = 3f;
        public float waveCooldown = 4f;
        public int level = 0;
        /// <summary>
        /// Static, so levels are shared by every Wave and persist across levels until SetLevel or
        /// ResetUnit lowers them.
        /// </summary>
        private static Dictionary<Unit.Kind, int> waveLevels = new Dictionary<Unit.Kind, int>();
        public static int maxLevel = 10;
        private int levelUpCost = 1000;

        public Wave(Unit.Kind setKind, int level=0)
        {
            this.level = level;
            kind = setKind;
            switch (kind)
            {
                default:
                    break;
                case Unit.Kind.numlet:
                    // Level 2 gives 4 + round(3) = 7 numlets, an upgrade price of 24 and a delay
                    // of 2.9 s.
                    multitude = 4 + Mathf.RoundToInt(1.5f * level);
                    cost = 20;
                    prefabName = "numlet";
                    levelUpCost = 10 + 7 * level;
                    spawnDelay = 3f - 0.05f*level;
                    break;
                case Unit.Kind.Numget:
                    multitude = 5 + level;
                    cost = 20;
                    prefabName = "Numget";
                    levelUpCost = 15 + 7 * level;
                    break;
                case Unit.Kind.Aryl:
                    // Level 0 gives 1 + ceil(0.2) = 2 units and level 4 gives 1 + ceil(1.0) = 2.
                    // The cost drops by one per level, from 15 down to 5 at level 10.
                    multitude = 1 + Mathf.CeilToInt(.2f * (level+1));
                    cost = 15 - level;
                    prefabName = "Aryl";
                    spawnDelay = 3f;
                    levelUpCost = 10 + 5 * level;
                    waveCooldown = 6f;
                    break;
                case Unit.Kind.Lyra:
                    multitude = 5 + Mathf.FloorToInt(.5f*level);
                    cost = 25;
                    prefabName = "Lyra";
                    levelUpCost = 15 + 6 * level;
                    break;
                case Unit.Kind.Horde:
                    // Level 3 gives 2 + floor(1.5) = 3 Hordes, spaced 6 s apart.
                    multitude = 2 + Mathf.FloorToInt(.5f*level);
                    cost = 25;
                    prefabName = "Horde";
                    spawnDelay = 6f;
                    levelUpCost = 15 + 10 * level;
                    break;
            }
        }

        /// <summary>
        /// Reading an unknown kind also stores level 0 for it, which is why IncreaseLevel and
        /// SetLevel can index the dictionary directly afterward.
        /// </summary>
        public static int GetWaveLevel(Unit.Kind kind)
        {
            if (waveLevels.ContainsKey(kind))
            {
                return waveLevels[kind];
            }
            else
            {
                waveLevels.Add(kind, 0);
                return 0;
            }
        }

        public static void IncreaseLevel(Unit.Kind kind)
        {
            int currentLevel = GetWaveLevel(kind);
            waveLevels[kind] = Mathf.Min(maxLevel, currentLevel + 1);
        }

        public static void SetLevel(Unit.Kind kind, int set)
        {
            GetWaveLevel(kind);
            waveLevels[kind] = set;
        }

        /// <summary>
        /// These helpers build a throwaway Wave at the current level just to read one field.
        /// </summary>
        public static int GetCost(Unit.Kind kind)
        {
            return (new Wave(kind, GetWaveLevel(kind))).cost;
        }

        public static int GetMultitude(Unit.Kind kind)
        {
            return (new Wave(kind, GetWaveLevel(kind))).multitude;
        }

        public static int GetUpgradeCost(Unit.Kind kind)
        {
            return (new Wave(kind, GetWaveLevel(kind))).levelUpCost;
        }
    }

    /// <summary>
    /// The unit is placed at the start tile, offset by its RoadFollower, and given the level before
    /// the radius checks. Every defense whose radius contains the unit's floor point is told the
    /// unit entered. Aryl units are also tracked for sabotage, and the life bar needs
    /// InfoUI.OnLevelStart to have loaded its prefab.
    /// </summary>
    private GameObject PurchaseUnit(string prefabName, int level)
    {
        GameObject unit = Instantiate(LoadPrefab(prefabName), unitContainer);
        unit.transform.position = startTile.position + unit.GetComponent<RoadFollower>().offset;
        unit.GetComponent<RoadFollower>().SetStartingRoad(startTile.GetComponent<Road>());
        currentUnits.Add(unit.GetComponent<Unit>());
        unit.GetComponent<Unit>().SetLevel(level);
        foreach(Defense dc in DefenseCommander.commander.defenses)
        {
            if(Vector3.Distance(RoadFollower.FloorPoint(unit.transform.position), dc.transform.position) < dc.Radius)
            {
                dc.OnUnitEnterRadius(unit.GetComponent<Unit>(), false);
            }
            if (dc.kind == Defense.Kind.Bucket && ((Bucket)dc).flow != null)
            {
                ((Bucket)dc).flow.CheckRadius();
            }
        }
        if(unit.GetComponent<Unit>().kind == Unit.Kind.Aryl)
        {
            currentAryl.Add(unit.GetComponent<Aryl>());
        }
        InfoUI.info.CreateLifeBars(unit.GetComponent<Unit>());
        return unit;
    }

    public static void GainBits(int numBits)
    {
        if (Random.Range(0f, 1f) < Status.bitGainMultiplier)
        {
            Status.Bits += numBits;
        }
    }

    /// <summary>
    /// The slider maps to 0 through 2 times normal speed, assuming the slider range is 0 to 1.
    /// </summary>
    public void ChangeTimeSlider(float slider)
    {
        Time.timeScale = 2 * slider;
    }

    public void CollectOat()
    {
        NumOats++;
    }
    
    /// <summary>
    /// Re-evaluates CanSabotage so potentialSaboteur is refreshed at the moment of the click.
    /// </summary>
    public void Sabotage()
    {
        if(CanSabotage)
        {
            potentialSaboteur.RandomSabotage();
        }
    }

    public void CleanArylList()
    {
        // Walks backward so that RemoveAt does not shift entries that have not been checked yet.
        for(int x = currentAryl.Count-1; x >= 0; x--)
        {
            if(currentAryl[x] == null)
            {
                currentAryl.RemoveAt(x);
            }
        }
    }

    /// <summary>
    /// The coroutine belongs to GameStatus, so it keeps spawning after the caller is destroyed and
    /// stops only with the level object.
    /// </summary>
    public void SpawnLyraNumlets(Vector3 position, Road road, int numletCount, int numletLevel, float spawnDelay)
    {
        StartCoroutine(LyraNumletSpawner(position, road, numletCount, numletLevel, spawnDelay));
    }

    private IEnumerator LyraNumletSpawner(Vector3 position, Road road, int numletCount, int numletLevel, float spawnDelay)
    {
        for (int i = 0; i < numletCount; i++)
        {
            // Waits before each spawn, so the first numlet appears one delay after the call.
            yield return new WaitForSeconds(spawnDelay);
            GameObject numlet = PurchaseUnit("numlet", numletLevel);
            // PurchaseUnit has already placed the numlet and run the defense radius checks at the
            // start tile. Here the numlet is moved to the given position and road.
            numlet.transform.position = position + numlet.GetComponent<RoadFollower>().offset;
            numlet.GetComponent<RoadFollower>().SetStartingRoad(road);
            numlet.GetComponent<RoadFollower>().AlignToRoadMiddle(road);
        }
    }
}
