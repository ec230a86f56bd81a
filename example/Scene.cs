// The start: the host's part of a Unity scene and its prefabs, built in code. It registers the assets
// (with blank placeholders for art and sound), builds the scene's objects joined as the scripts expect,
// and reads the typed commands of shared/ENGINE.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Order matters: index k is cast to Unit.Kind, picks Aryl, Lyra or Horde for k 2, 3 and 4,
    /// indexes startingLife, and is the place of each unit's digit in a level's units string; each
    /// name also keys Unit.nameToKind and the path Units/&lt;name&gt;.
    /// </summary>
    private static readonly string[] unitNames = { "numlet", "Numget", "Aryl", "Lyra", "Horde" };
    /// <summary>
    /// Uses the same index as unitNames, and each value serves as both maxLife and starting life.
    /// </summary>
    private static readonly float[] startingLife = { 15, 45, 20, 30, 45 };

    // A level: the direction of each road tile in turn; its defenses (kind letter A Ants, B Barley, O Bon,
    // U Bucket, and the tile they stand beside, on alternate sides); the oats goal; which units it enables.
    private static readonly (string road, string defenses, int goal, string units)[] levelData =
    {
        ("NNNNNEEEEEE", "A2 B4 O7 U9", 5, "11000"),
        ("EEEEENNNNNNW", "O1 A3 U6 B8 A10", 8, "11010"),
        ("NNNEEEENNNEE", "B1 A2 O5 U8 A11", 10, "11110"),
        ("EEENNNNEEENN", "A1 U4 O5 B8 A10", 12, "11111"),
        ("NNNNEEEESSSSEEEE", "A2 B5 O6 U9 A10 O14", 15, "11111"),
    };

    /// <summary>
    /// Builds the UI, cameras, controller and audio first, keeping local handles. Only at the end
    /// does it pour those handles into the scripts' fields and build the levels, since those fields
    /// point at objects made above.
    /// </summary>
    public static void Build()
    {
        RegisterAssets();
        GameObject cameras = Make("Cameras", null);
        Camera main = Make("Main Camera", cameras).AddComponent<Camera>();
        // Depth 1 puts the main camera above the overhead one, which keeps depth 0.
        main.depth = 1;
        Make("Overhead Camera", cameras).AddComponent<Camera>();

        GameObject ui = Make("UI", null);
        GameObject menuObject = Make("Menu", ui);
        menuObject.AddComponent<CanvasGroup>();
        MainMenu menu = menuObject.AddComponent<MainMenu>();
        LevelInitializer initializer = menuObject.AddComponent<LevelInitializer>();
        // Only Main starts shown: Group with false gives alpha 0 and interactable false.
        // Engine.Click refuses any button under a non-interactable group, so the other panels'
        // buttons can't be clicked until their panel is opened.
        CanvasGroup mainPanel = Group("Main", menuObject, true);
        Button("Play", mainPanel, () => menu.OpenLevelSelect(true));
        Button("Mare", mainPanel, () => menu.Mare(true));
        Button("UnlockAll", mainPanel, menu.UnlockAll);
        Button("Quit", mainPanel, menu.Quit);
        CanvasGroup levelSelect = Group("LevelSelect", menuObject, false);
        List<Button> levelButtons = new List<Button>();
        for (int i = 0; i < levelData.Length; i++)
        {
            // A copy is made on each pass because a for loop shares one i, so lambdas capturing it
            // would all see levelData.Length when clicked; with the copy, Level1 calls
            // SelectLevel(0).
            int level = i;
            levelButtons.Add(Button("Level" + (i + 1), levelSelect, () => menu.SelectLevel(level)));
        }
        Button("Back", levelSelect, () => menu.OpenLevelSelect(false));
        CanvasGroup mare = Group("Mare", menuObject, false);
        Button("Back", mare, () => menu.Mare(false));

        // InGame starts hidden, so everything under it is unclickable, even groups made with true,
        // because Click checks every ancestor group.
        CanvasGroup inGameCanvas = Group("InGame", ui, false);
        GameObject infoObject = Group("Info", inGameCanvas, true).gameObject;
        InfoUI info = infoObject.AddComponent<InfoUI>();
        TextMeshProUGUI bits = Text("Bits", infoObject), oats = Text("Oats", infoObject);
        Button("LeftMenu", inGameCanvas, info.ToggleLeftMenu);
        Button("Return", inGameCanvas, info.Return);
        CanvasGroup confirmation = Group("Confirm", inGameCanvas, false);
        Button("Yes", confirmation, () => info.Return(true));
        Button("No", confirmation, () => info.Return(false));

        CanvasGroup purchaseMenu = Group("Purchases", inGameCanvas, true);
        PurchaseUI purchases = purchaseMenu.gameObject.AddComponent<PurchaseUI>();
        purchaseMenu.gameObject.AddComponent<PowerupHandler>();
        purchases.purchaseButtons = new List<PurchaseButton>();
        foreach (string unitName in unitNames)
        {
            PurchaseButton purchase = Make(unitName, purchaseMenu).AddComponent<PurchaseButton>();
            purchase.kind = Unit.nameToKind[unitName];
            purchase.button = Button("Buy", purchase, () => purchases.MakePurchase(unitName));
            purchase.costText = Text("Cost", purchase);
            purchase.numUnitsText = Text("Count", purchase);
            purchase.levelText = Text("Level", purchase);
            Button("Upgrade", purchase, purchase.OnClickUpgrade);
            purchase.upgradeCostText = Text("UpgradeCost", purchase);
            Button("Info", purchase, () => info.OpenInfoPopup(unitName));
            purchases.purchaseButtons.Add(purchase);
        }
        // Cupcake comes before SabotageAll, the same order as in powerupPrices and in the two
        // powerupsEnabledBools set in Level.
        Engine.Serialize(purchases, "powerupButtons", new List<Button>
        {
            Button("Cupcake", purchaseMenu, () => purchases.OnPurchasePowerup("Cupcake")),
            Button("SabotageAll", purchaseMenu, () => purchases.OnPurchasePowerup("SabotageAll")),
        });
        Engine.Serialize(purchases, "powerupPrices", new List<TextMeshProUGUI> { Text("CupcakePrice", purchaseMenu), Text("SabotageAllPrice", purchaseMenu) });
        Engine.Serialize(purchases, "cupcakeNumber", Text("Cupcakes", purchaseMenu));

        CanvasGroup unitPopupCanvas = Group("UnitPopups", inGameCanvas, false);
        List<CanvasGroup> unitPopups = new List<CanvasGroup>();
        foreach (string unitName in unitNames) unitPopups.Add(Group(unitName, unitPopupCanvas, false));
        Button("Exit", unitPopupCanvas, info.ExitInfoPopup);
        info.defensePopupCanvas = Group("DefensePopups", inGameCanvas, false);
        info.defensePopups = new List<CanvasGroup>();
        foreach (string kind in Enum.GetNames(typeof(Defense.Kind))) info.defensePopups.Add(Group(kind, info.defensePopupCanvas, false));
        Button("Exit", info.defensePopupCanvas, info.ExitDefensePopup);

        // This button has no listener and is not interactable, so a click on it is refused while
        // that flag stays false.
        Button("SabotageButton", inGameCanvas, null).interactable = false;
        Make("TimeScale", inGameCanvas).AddComponent<Slider>().value = 0.5f;
        Text("DefenseBits", inGameCanvas);
        // It is made inactive at once, so the engine skips it both when gathering live components
        // and when showing the scene; MainMenu receives it below as levelCompletedBox.
        GameObject completed = Text("LevelCompleted", inGameCanvas, "Level completed!").gameObject;
        completed.SetActive(false);

        Canvas worldCanvas = Make("WorldCanvas", ui).AddComponent<Canvas>();
        worldCanvas.worldCamera = main;
        GameObject lifeBars = Make("LifeBars", ui);
        UIController controller = Make("UIController", null).AddComponent<UIController>();
        controller.main = menu;
        Engine.Serialize(controller, "worldCanvas", worldCanvas);
        Button("CameraSwitch", inGameCanvas, controller.CameraSwitch);
        Toggle scry = Make("Scry", inGameCanvas).AddComponent<Toggle>();
        // isOn is set before the listener is added, so ScryToggle is not called during the build.
        scry.isOn = true;
        scry.onValueChanged.AddListener(controller.ScryToggle);

        GameObject audio = Make("Audio", null);
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioController>();

        menu.mainMenu = mainPanel;
        menu.levelSelect = levelSelect;
        menu.levelCompletedBox = completed;
        Engine.Serialize(menu, "levelButtons", levelButtons);
        Engine.Serialize(menu, "mare", mare);
        Engine.Serialize(initializer, "inGameCanvas", inGameCanvas);
        List<GameObject> levels = new List<GameObject>();
        // Level takes each root out of the scene's roots, so the levels are held like prefabs in
        // LevelInitializer's list, and their scripts get no Start or Update while they stay out.
        for (int i = 0; i < levelData.Length; i++) levels.Add(Level(i));
        Engine.Serialize(initializer, "levels", levels);
        Engine.Serialize(info, "bits", bits);
        Engine.Serialize(info, "oats", oats);
        Engine.Serialize(info, "purchaseMenu", purchaseMenu);
        Engine.Serialize(info, "confirmationWindow", confirmation);
        Engine.Serialize(info, "popupCanvas", unitPopupCanvas);
        Engine.Serialize(info, "unitPopups", unitPopups);
        Engine.Serialize(info, "worldCanvas", worldCanvas);
        Engine.Serialize(info, "lifeBarCanvas", lifeBars);
    }

    private static GameObject Level(int index)
    {
        (string road, string defenses, int goal, string units) = levelData[index];
        GameObject root = Make("Level" + (index + 1), null);
        // This is done right after the root is made. Children added later hang below it, so the
        // engine, which walks the scene from its roots, misses the whole level.
        Engine.Asset(root);
        GameStatus status = root.AddComponent<GameStatus>();
        DefenseCommander commander = root.AddComponent<DefenseCommander>();
        GameObject marks = Make("Cameras", root);
        Make("GenericContainer", root);
        status.unitContainer = Make("Units", root).transform;

        GameObject roadObject = Make("Road", root);
        List<Vector3> tiles = new List<Vector3>();
        Vector3 position = Vector3.zero, center = Vector3.zero;
        for (int i = 0; i < road.Length; i++)
        {
            // The letter's place in "NSEW" is the Road.Direction value, so E gives 2.
            Road.Direction direction = (Road.Direction)"NSEW".IndexOf(road[i]);
            GameObject tile = Make("Tile" + i, roadObject);
            tile.layer = 3;
            tile.transform.position = position;
            tile.AddComponent<BoxCollider>().size = new Vector3(5, 0.2f, 5);
            tile.AddComponent<Tile>();
            tile.AddComponent<Road>().direction = direction;
            tiles.Add(position);
            if (i == 0) status.startTile = tile.transform;
            // Each position is added divided by the tile count, so center ends as the mean tile
            // position, which the overhead mark sits above.
            center += position / road.Length;
            // A tile's letter says where the next tile lies; the last letter only moves position
            // past the end, where nothing is placed.
            position += Road.GetDirection(direction) * 5;
        }
        GameObject oats = Make("Oats", root);
        oats.tag = "Oats";
        oats.transform.position = tiles[tiles.Count - 1] + Vector3.up;
        SphereCollider oatsCollider = oats.AddComponent<SphereCollider>();
        oatsCollider.isTrigger = true;
        oatsCollider.radius = 1.5f;
        // Main sits 30 above the first tile and 20 toward -z, pitched 45 degrees down; Overhead
        // sits 60 above the center, pitched 90 degrees to look straight down.
        Mark("Main", marks, tiles[0] + new Vector3(0, 30, -20), 45);
        Mark("Overhead", marks, center + new Vector3(0, 60, 0), 90);

        GameObject defenseObject = Make("Defenses", root);
        commander.defenses = new List<Defense>();
        string[] placements = defenses.Split(' ');
        for (int i = 0; i < placements.Length; i++)
        {
            // The letter's place in "ABOU" is the Defense.Kind value, matching that enum's
            // declared order: A Ants, B Barley, O Bon, U Bucket.
            Defense.Kind kind = (Defense.Kind)"ABOU".IndexOf(placements[i][0]);
            // The number after the letter is a road tile index, so "A10" stands beside tile 10; it
            // must be below the road's length or the lookups below throw.
            int tileIndex = int.Parse(placements[i].Substring(1));
            Vector3 along = Road.GetDirection((Road.Direction)"NSEW".IndexOf(road[tileIndex]));
            // (along.z, 0, -along.x) is the tile's direction turned a quarter turn in the ground
            // plane. Even placements take +6 of it and odd ones -6, so defenses alternate sides:
            // for along (0, 0, 1), Ants1 stands 6 toward +x and Barley2 6 toward -x. The number in
            // a name counts all defenses of the level.
            commander.defenses.Add(Defense(kind, kind + "" + (i + 1), defenseObject, tiles[tileIndex] + new Vector3(along.z, 0, -along.x) * (i % 2 == 0 ? 6 : -6)));
        }

        Engine.Serialize(status, "level", index);
        status.oatsGoal = goal;
        // Starting bits grow by 20 per level: 60 for the first level, 140 for the fifth.
        Engine.Serialize(status, "bits", 60 + 20 * index);
        Engine.Serialize(status, "commander", commander);
        Engine.Serialize(status, "startingDefenseBits", 20);
        // This gives one flag per digit in unitNames order, so "11010" enables numlet, Numget and
        // Lyra.
        Engine.Serialize(status, "unitsEnabledBools", new List<bool>(Array.ConvertAll(units.ToCharArray(), c => c == '1')));
        Engine.Serialize(status, "powerupsEnabledBools", new List<bool> { true, true });
        return root;
    }

    private static void Mark(string name, GameObject parent, Vector3 position, float pitch)
    {
        Transform mark = Make(name, parent).transform;
        mark.position = position;
        mark.rotation = Quaternion.Euler(pitch, 0, 0);
    }

    /// <summary>
    /// Barley and Bucket get their own subclasses, while Ants and Bon get the plain Defense; all
    /// start at level 0 with a placeholder radius of 8.
    /// </summary>
    private static Defense Defense(Defense.Kind kind, string name, GameObject parent, Vector3 position)
    {
        GameObject go = Make(name, parent);
        go.transform.position = position;
        // global:: is needed because, in an expression inside Scene, the bare name Defense finds
        // this method instead of the class.
        Defense defense = kind == global::Defense.Kind.Barley ? go.AddComponent<Barley>() : kind == global::Defense.Kind.Bucket ? go.AddComponent<Bucket>() : go.AddComponent<Defense>();
        defense.kind = kind;
        GameObject radius = Make("Radius", go);
        // This sphere is the one Defense reads as radiusCollider, and its DefenseRadius links back
        // to the defense.
        radius.tag = "Defense";
        SphereCollider sphere = radius.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 8;
        radius.AddComponent<DefenseRadius>().defense = defense;
        GameObject inside = Make("InternalCollider", go);
        inside.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        inside.AddComponent<DefenseInternalCollider>().defense = defense;
        // The indicator must exist before SetLevel runs, because the Radius setter scales it to
        // twice the radius across.
        defense.indicator = Make("Indicator", go);
        defense.indicator.AddComponent<MeshRenderer>();
        Engine.Serialize(defense, "radiusCollider", sphere);
        return defense;
    }

    private static void RegisterAssets()
    {
        for (int k = 0; k < unitNames.Length; k++)
        {
            GameObject prefab = new GameObject(unitNames[k]);
            prefab.AddComponent<Rigidbody>().drag = 6;
            prefab.AddComponent<RoadFollower>().offset = Vector3.up;
            // The subclass is chosen by index alone: 2 is Aryl, 3 Lyra, 4 Horde, and 0 and 1 the
            // plain Unit.
            Unit unit = k == 2 ? prefab.AddComponent<Aryl>() : k == 3 ? prefab.AddComponent<Lyra>() : k == 4 ? prefab.AddComponent<Horde>() : prefab.AddComponent<Unit>();
            unit.kind = (Unit.Kind)k;
            unit.maxLife = startingLife[k];
            // life is set by name to the same value as maxLife, so units start at full life.
            Engine.Serialize(unit, "life", startingLife[k]);
            Trigger("Body", prefab, 1).AddComponent<UnitBodyCollider>().unit = unit;
            if (unit is Horde horde)
            {
                horde.radiusCollider = Trigger("ShieldRadius", prefab, 2.2f).AddComponent<HordeRadius>();
                horde.radiusCollider.horde = horde;
                GameObject indicator = Make("Indicator", prefab);
                indicator.AddComponent<MeshRenderer>();
                Engine.Serialize(horde, "indicator", indicator);
            }
            if (unit is Aryl aryl) Engine.Serialize(Trigger("SabotageRadius", prefab, 8).AddComponent<SabotageRadius>(), "aryl", aryl);
            Resources.Register("Units/" + unitNames[k], prefab);
        }

        GameObject lifeBar = new GameObject("LifeBar");
        LifeBar bar = lifeBar.AddComponent<LifeBar>();
        bar.overheadLife = Make("Overhead", lifeBar).AddComponent<Image>();
        bar.otherLife = Make("Other", lifeBar).AddComponent<Image>();
        Resources.Register("Misc/LifeBar", lifeBar);

        GameObject defenseButton = new GameObject("DefenseButton");
        DefenseInfoButton infoButton = defenseButton.AddComponent<DefenseInfoButton>();
        defenseButton.AddComponent<Button>().onClick.AddListener(infoButton.OnClick);
        infoButton.levelBox = Text("Level", defenseButton);
        Resources.Register("Misc/DefenseButton", defenseButton);

        foreach (string particle in new[] { "DefenseUpgrade", "Sabotaged", "Cupcakes" })
        {
            GameObject particles = new GameObject(particle);
            particles.AddComponent<ParticleSystem>();
            Resources.Register("Particles/" + particle, particles);
        }
        GameObject cupcake = new GameObject("Cupcake");
        cupcake.AddComponent<MeshRenderer>();
        Resources.Register("Particles/Cupcake", cupcake);

        // Ant.damage keeps its default here; an Ants defense sets it on each shot from its own
        // damage.
        GameObject ant = Trigger("Ant", null, 0.3f);
        ant.tag = "Ant";
        Projectile projectile = ant.AddComponent<Projectile>();
        Engine.Serialize(projectile, "rb", ant.AddComponent<Rigidbody>());
        Engine.Serialize(projectile, "speed", 20f);
        ant.AddComponent<Ant>();
        Resources.Register("Defenses/Ant", ant);
        // Radius 5 is only a starting value, since Bucket.SetLevel sets the puddle's sphere to the
        // bucket's radius.
        GameObject puddle = Trigger("Puddle", null, 5);
        puddle.AddComponent<BucketFlow>();
        Resources.Register("Defenses/Puddle", puddle);

        Resources.Register("Music/Menu", new AudioClip("menu music"));
        // Paths use the 0-based i, from Music/Level0 to Music/Level4, while the clip names count
        // from 1.
        for (int i = 0; i < levelData.Length; i++) Resources.Register("Music/Level" + i, new AudioClip("level " + (i + 1) + " music"));
        Resources.Register("Sounds/powerup", new AudioClip("powerup"));
        Resources.Register("Sounds/powerdown", new AudioClip("powerdown"));
    }

    private static GameObject Make(string name, object parent)
    {
        GameObject go = new GameObject(name);
        // parent may be a GameObject or any Component, whose transform is then used; null leaves
        // the object at the top, and any other type throws InvalidCastException.
        if (parent != null) go.transform.parent = parent is Component c ? c.transform : ((GameObject)parent).transform;
        // Zeroed after parenting, so the object starts at its parent's origin.
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    private static GameObject Trigger(string name, GameObject parent, float radius)
    {
        GameObject go = Make(name, parent);
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = radius;
        return go;
    }

    private static CanvasGroup Group(string name, object parent, bool on)
    {
        CanvasGroup group = Make(name, parent).AddComponent<CanvasGroup>();
        group.alpha = on ? 1 : 0;
        group.interactable = group.blocksRaycasts = on;
        return group;
    }

    private static Button Button(string name, object parent, Action click)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    private static TextMeshProUGUI Text(string name, object parent, string text = "")
    {
        TextMeshProUGUI shown = Make(name, parent).AddComponent<TextMeshProUGUI>();
        shown.text = text;
        return shown;
    }

    // One typed command (shared/ENGINE.md): click PATH, key NAME, set PATH VALUE, wait SECONDS, show [PATH], quit.
    public static string Command(string line)
    {
        // The line is split at the first space only, so everything after the command word, spaces
        // included, stays one argument.
        string[] words = line.Trim().Split(' ', 2);
        // This is null when nothing follows the command word, so a bare show describes the whole
        // scene.
        string rest = words.Length > 1 ? words[1].Trim() : null;
        switch (words[0])
        {
            case "click":
                return Engine.Click(rest);
            case "key":
                // The name must match a Key member exactly; anything else, or no name, makes
                // Enum.Parse throw here, outside Engine's exception catching.
                Engine.Press(Enum.Parse<Key>(rest));
                return null;
            case "set":
                // The value is the last word and the path is everything before it, so "set A B
                // 0.5" sets path "A B" to 0.5; with no space, cut is -1 and Substring throws.
                int cut = rest.LastIndexOf(' ');
                return Engine.Set(rest.Substring(0, cut), rest.Substring(cut + 1));
            case "wait":
                // The invariant culture is used, so the decimal mark is always a dot.
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                return null;
            case "show":
                return Engine.Show(rest);
            case "quit":
                Application.Quit();
                return null;
            case "":
                return null;
            default:
                return "unknown command: " + line;
        }
    }
}
