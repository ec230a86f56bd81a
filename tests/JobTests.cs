/*
 * Each test resets the game through Game.Start, then plays one player task through the clicks,
 * keys and waits that Scene.Command takes, and checks the result mostly through Game.Top, the
 * first line that show prints for a scene path. Some tests set or read bits, levels and unit lists
 * directly on GameStatus, DefenseCommander and the defenses to reach a state quickly. The expected
 * strings keep the leading "| " marker that Top leaves in place. The wait commands let game time
 * pass, so fades, cooldowns and movement have finished before a value is read.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One test for each thing a player does, driven through the start's scene as a person drives it.
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this constructor restarts the game before
    /// each one; the assembly's disabled parallelization keeps the tests from touching the shared
    /// statics at the same time.
    /// </summary>
    public JobTests() { Game.Start(); }

    [Fact]
    public void StartShowsTheMenuWithMenuMusic()
    {
        // Alpha 1.00 together with interactable means the main menu panel is fully shown.
        Assert.Equal("| alpha 1.00 interactable", Game.Top("UI/Menu/Main"));
        Assert.Equal("| playing menu music", Game.Top("Audio"));
    }

    [Fact]
    public void MenuOpensLevelSelectAndMareUnlocksAllAndQuits()
    {
        // A click only starts a panel change, and the one second wait lets the fade between panels
        // finish before the alphas are read.
        Game.Run("click UI/Menu/Main/Play", "wait 1");
        Assert.Equal("| alpha 1.00 interactable", Game.Top("UI/Menu/LevelSelect"));
        Assert.Equal("| alpha 0.00 not interactable", Game.Top("UI/Menu/Main"));
        Assert.Equal("| button", Game.Top("UI/Menu/LevelSelect/Level1"));
        // Only the first level is open on a fresh run; UnlockAll on the main menu opens the rest,
        // which is checked through Level5.
        Assert.Equal("| button, not interactable", Game.Top("UI/Menu/LevelSelect/Level2"));
        Game.Run("click UI/Menu/LevelSelect/Back", "wait 1", "click UI/Menu/Main/UnlockAll", "click UI/Menu/Main/Mare", "wait 1");
        Assert.Equal("| button", Game.Top("UI/Menu/LevelSelect/Level5"));
        Assert.Equal("| alpha 1.00 interactable", Game.Top("UI/Menu/Mare"));
        Game.Run("click UI/Menu/Mare/Back", "wait 1", "click UI/Menu/Main/Quit");
        // Quit sets Application.quitting, which also ends the read loop in Program.
        Assert.True(Application.quitting);
    }

    [Fact]
    public void StartingALevelBuildsItsWorldAndInterface()
    {
        // Selecting a level through the menu script alone builds no world; the world appears only
        // after the Level1 button is clicked and a second passes.
        MainMenu.main.SelectLevel(1);
        Assert.Null(GameObject.Find("World"));
        Game.Run("click UI/Menu/Main/Play", "wait 1", "click UI/Menu/LevelSelect/Level1", "wait 1");
        // The overhead camera is moved to the level's own overhead marker.
        Assert.Equal(GameObject.Find("World/Cameras/Overhead").transform.position, GameObject.Find("Cameras/Overhead Camera").transform.position);
        Assert.Equal("| alpha 1.00 interactable", Game.Top("UI/InGame"));
        // Level 1 starts with 60 bits and an oats goal of 5, and its shop sells Numget but no
        // Aryl.
        Assert.Equal("| text \"60\"", Game.Top("UI/InGame/Info/Bits"));
        Assert.Equal("| text \"Oats collected:  0/5\"", Game.Top("UI/InGame/Info/Oats"));
        Assert.NotNull(GameObject.Find("UI/InGame/Purchases/Numget"));
        Assert.Null(GameObject.Find("UI/InGame/Purchases/Aryl"));
        Assert.Equal("| text \"30 bits\"", Game.Top("UI/InGame/Purchases/CupcakePrice"));
        Assert.Equal("| playing level 1 music", Game.Top("Audio"));
        // Four defense buttons are placed on the world canvas, and exactly one defense starts at
        // level 1.
        Assert.Equal(4, Game.Count("UI/WorldCanvas", "DefenseButton"));
        Assert.Single(DefenseCommander.commander.defenses, d => d.level == 1);
    }

    [Fact]
    public void BuyingAWaveSpawnsItsUnitsAndWaitsOutTheCooldown()
    {
        Game.Play(1);
        Game.Run("click UI/InGame/Purchases/numlet/Buy");
        // Buying the numlet wave costs 20 bits, taking the count from 60 to 40, and disables its
        // button for the cooldown.
        Assert.Equal("| text \"40\"", Game.Top("UI/InGame/Info/Bits"));
        Assert.Equal("| button, not interactable", Game.Top("UI/InGame/Purchases/numlet/Buy"));
        // Four seconds after the purchase and the two keys, there are two numlet clones with two
        // life bars and no Aryl, which level 1 does not sell.
        Game.Run("key Digit1", "key Digit3", "wait 4");
        Assert.Equal(2, Game.Count("World/Units", "numlet (Clone)"));
        Assert.Equal(2, Game.Count("UI/LifeBars", "LifeBar (Clone)"));
        Assert.Equal(0, Game.Count("World/Units", "Aryl"));
        // Thirteen more seconds, seventeen after the purchase, end the cooldown.
        Game.Run("wait 13");
        Assert.Equal("| button", Game.Top("UI/InGame/Purchases/numlet/Buy"));
        // Ten bits are too few for a Numget wave, so the Digit2 key spawns none.
        GameStatus.Status.Bits = 10;
        Game.Run("key Digit2", "wait 1");
        Assert.Equal(0, Game.Count("World/Units", "Numget"));
    }

    [Fact]
    public void UpgradingAUnitKindCostsBitsUpToLevelTen()
    {
        Game.Play(1);
        Game.Run("click UI/InGame/Purchases/numlet/Upgrade");
        // The first numlet upgrade costs 10 bits, taking the count from 60 to 50, and at level 1
        // the count shown is 6.
        Assert.Equal("| text \"50\"", Game.Top("UI/InGame/Info/Bits"));
        Assert.Equal("| text \"Level 1\"", Game.Top("UI/InGame/Purchases/numlet/Level"));
        Assert.Equal("| text \"6\"", Game.Top("UI/InGame/Purchases/numlet/Count"));
        Assert.Equal("| text \"+|17 bits\"", Game.Top("UI/InGame/Purchases/numlet/UpgradeCost"));
        GameStatus.Status.Bits = 1000;
        // Twelve clicks from level 1 stop at the cap of 10, so only nine are charged: 1000 minus
        // 595 means 405 bits went on them, and the cost then reads max.
        for (int i = 0; i < 12; i++) Game.Run("click UI/InGame/Purchases/numlet/Upgrade");
        Assert.Equal("| text \"Level 10\"", Game.Top("UI/InGame/Purchases/numlet/Level"));
        Assert.Equal("| text \"max\"", Game.Top("UI/InGame/Purchases/numlet/UpgradeCost"));
        Assert.Equal("| text \"595\"", Game.Top("UI/InGame/Info/Bits"));
    }

    [Fact]
    public void UnitsFollowTheRoadAroundItsCornerAndEarnProgressBits()
    {
        Game.Play(1);
        Game.Run("click UI/InGame/Purchases/Numget/Buy", "wait 10");
        Vector3 first = GameStatus.Status.currentUnits[0].transform.position;
        // Ten seconds after the purchase, the first Numget has passed the road's corner. It sits
        // on the stretch at z 25, within 0.2, with x between 2 and 20, and its progress has raised
        // the bits above 40.
        Assert.True(first.x > 2 && first.x < 20 && System.Math.Abs(first.z - 25) < 0.2f, first.ToString());
        Assert.True(GameStatus.Status.Bits > 40);
    }

    [Fact]
    public void RaisedDefensesHurtAndKillUnitsAndRaiseThemselvesWithTheBits()
    {
        Game.Play(1);
        // The summed levels are read before Ants1 is set to 4, so the last check counts that jump
        // as well as any raises bought with bits.
        int raised = DefenseCommander.commander.defenses.Sum(d => d.level);
        Game.Defense("Ants1").SetLevel(4);
        Game.Run("click UI/InGame/Purchases/numlet/Buy");
        // Frames are stepped one at a time, at most 200, until Ants1 has fired an Ant, so the
        // check sees exactly one projectile in flight.
        for (int frame = 0; frame < 200 && Game.Count("World/Defenses/Ants1", "Ant (Clone)") == 0; frame++) Engine.Frame();
        Assert.Equal(1, Game.Count("World/Defenses/Ants1", "Ant (Clone)"));
        Game.Run("wait 1");
        // A life bar fill starting with 0. shows that a unit has lost life.
        Assert.Contains(Engine.Show("UI/LifeBars").Split('\n'), line => line.Contains("fill 0."));
        // After 25 more seconds every numlet is gone and none reached the oats, which stay at 0/5.
        Game.Run("wait 25");
        Assert.Equal(0, Game.Count("World/Units", "numlet"));
        Assert.Equal("| text \"Oats collected:  0/5\"", Game.Top("UI/InGame/Info/Oats"));
        Assert.True(DefenseCommander.commander.defenses.Sum(d => d.level) > raised + 3);
    }

    [Fact]
    public void HordeTakesPartOfTheDamageOfUnitsInItsRadius()
    {
        Game.Play(5);
        // On level 5 the Horde is spawned before the numlet, so currentUnits holds the Horde at
        // index 0 and the numlet at index 1.
        Game.Run("key Digit5", "key Digit1", "wait 0.2");
        Unit numlet = GameStatus.Status.currentUnits[1];
        // Of the 10 damage dealt to the numlet, the Horde takes 7.5 from its 45 life, and the
        // numlet's life ends at 15.
        numlet.TakeDamage(10);
        Assert.Equal(15, numlet.Life);
        Assert.Equal(45 - 7.5f, GameStatus.Status.currentUnits[0].Life);
    }

    [Fact]
    public void LyraReleasesNumletsWhereSheDies()
    {
        Game.Play(2);
        // After Lyra takes two hits of 1000, 2.1 seconds later two numlets stand within 8 units of
        // where she was hit.
        Game.Run("key Digit4", "wait 2");
        Unit lyra = GameStatus.Status.currentUnits[0];
        Vector3 death = lyra.transform.position;
        lyra.TakeDamage(1000);
        lyra.TakeDamage(1000);
        Game.Run("wait 2.1");
        Assert.Equal(2, Game.Count("World/Units", "numlet (Clone)"));
        Assert.All(GameStatus.Status.currentUnits.Where(u => u.kind == Unit.Kind.numlet), u => Assert.True(Vector3.Distance(u.transform.position, death) < 8));
    }

    [Fact]
    public void ArylSabotagesADefenseInItsRadius()
    {
        Game.Play(3);
        // With every defense raised to 1 and no Aryl on the field, the sabotage button stays
        // disabled.
        foreach (Defense d in DefenseCommander.commander.defenses) d.SetLevel(1);
        Game.Run("wait 1");
        Assert.Equal("| button, not interactable", Game.Top("UI/InGame/SabotageButton"));
        // The button becomes interactable once an Aryl has been out for 1.5 seconds.
        Game.Run("key Digit3", "wait 1.5");
        Assert.Equal("| button", Game.Top("UI/InGame/SabotageButton"));
        // The S key and then the button each sabotage one more defense, two in all, and each gets
        // its own Sabotaged marker.
        Game.Run("key S");
        Assert.Single(DefenseCommander.commander.defenses, d => d.sabotaged);
        Game.Run("click UI/InGame/SabotageButton");
        Assert.Equal(2, DefenseCommander.commander.defenses.Count(d => d.sabotaged));
        Assert.Equal(2, Game.Count("World/Defenses", "Sabotaged (Clone)"));
    }

    [Fact]
    public void PowerupsBoostAndDropCupcakesOrSabotageEveryRaisedDefense()
    {
        Game.Play(1);
        // Bits go from 60 to 40 after the numlet wave, then to 10 after the 30 bit cupcake. The
        // cupcake drops three cupcakes and multiplies the base speed of 1.5 by 1.7.
        Game.Run("click UI/InGame/Purchases/numlet/Buy", "wait 1", "click UI/InGame/Purchases/Cupcake", "wait 0.2");
        Assert.Equal("| text \"10\"", Game.Top("UI/InGame/Info/Bits"));
        Assert.Equal("| text \"3\"", Game.Top("UI/InGame/Purchases/Cupcakes"));
        Assert.Equal(1.5f * 1.7f, GameStatus.Status.baseSpeedMod, 3);
        Assert.Equal(3, Game.Count("World/GenericContainer", "Cupcake (Clone)"));
        Assert.Equal("| playing level 1 music, last sound powerup", Game.Top("Audio"));
        Assert.Equal("| button, not interactable", Game.Top("UI/InGame/Purchases/Cupcake"));
        // Twelve seconds end both the speed boost and the cupcake cooldown.
        Game.Run("wait 12");
        Assert.Equal(1.5f, GameStatus.Status.baseSpeedMod);
        Assert.Equal("| button", Game.Top("UI/InGame/Purchases/Cupcake"));

        GameStatus.Status.Bits = 200;
        Game.Defense("Barley2").SetLevel(3);
        // SabotageAll takes 100 of the 200 bits; every defense above level 0 ends up sabotaged,
        // and Barley2 falls from 3 to 2.
        Game.Run("click UI/InGame/Purchases/SabotageAll");
        Assert.Equal("| text \"100\"", Game.Top("UI/InGame/Info/Bits"));
        // The filter keeps each raised or sabotaged defense, so any raised defense that was left
        // unsabotaged fails the check.
        Assert.All(DefenseCommander.commander.defenses.Where(d => d.sabotaged || d.level > 0), d => Assert.True(d.sabotaged));
        Assert.Equal(2, Game.Defense("Barley2").level);
        Assert.EndsWith("last sound powerdown", Game.Top("Audio"));
    }

    [Fact]
    public void EatingTheOatsGoalCompletesTheLevelAndUnlocksTheNext()
    {
        Game.Play(1);
        GameStatus.Status.Bits = 500;
        // With 500 bits, one Numget wave and one numlet wave reach the oats within 40 seconds and
        // meet the goal of five.
        Game.Run("click UI/InGame/Purchases/Numget/Buy", "click UI/InGame/Purchases/numlet/Buy", "wait 40");
        Assert.Equal("| text \"Level completed!\"", Game.Top("UI/InGame/LevelCompleted"));
        // Leaving through Return and Yes, then opening level select again, shows level 2 unlocked.
        Game.Run("click UI/InGame/Return", "wait 1", "click UI/InGame/Confirm/Yes", "wait 1", "click UI/Menu/Main/Play", "wait 1");
        Assert.Equal("| button", Game.Top("UI/Menu/LevelSelect/Level2"));
    }

    [Fact]
    public void ReturningToTheMenuEndsTheLevelAndAnotherCanStart()
    {
        Game.Play(1);
        // Confirm No keeps the level and its world. Yes removes the world and the defense buttons,
        // resets the numlet upgrade to level 0 and brings back the menu music.
        Game.Run("click UI/InGame/Purchases/numlet/Upgrade", "click UI/InGame/Return", "wait 1", "click UI/InGame/Confirm/No", "wait 1");
        Assert.NotNull(GameObject.Find("World"));
        Game.Run("click UI/InGame/Return", "wait 1", "click UI/InGame/Confirm/Yes", "wait 1");
        Assert.Null(GameObject.Find("World"));
        Assert.Equal(0, Game.Count("UI/WorldCanvas", "DefenseButton"));
        Assert.Equal("| text \"Level 0\"", Game.Top("UI/InGame/Purchases/numlet/Level"));
        Assert.Equal("| playing menu music", Game.Top("Audio"));
        Assert.Equal("| alpha 1.00 interactable", Game.Top("UI/Menu"));
        Game.Run("click UI/Menu/Main/Play", "wait 1", "click UI/Menu/LevelSelect/Level2", "wait 1");
        // Level 2 then starts with its own goal of 8 oats.
        Assert.Equal("| text \"Oats collected:  0/8\"", Game.Top("UI/InGame/Info/Oats"));
    }

    [Fact]
    public void InfoPopupsOpenAndCloseForUnitsAndDefenses()
    {
        Game.Play(1);
        // Each info button opens its popup at full alpha, and each Exit fades it out after a
        // second.
        Game.Run("click UI/InGame/Purchases/Numget/Info", "wait 1");
        Assert.Equal("| alpha 1.00 interactable", Game.Top("UI/InGame/UnitPopups/Numget"));
        Game.Run("click UI/InGame/UnitPopups/Exit", "wait 1");
        Assert.Equal("| alpha 0.00 not interactable", Game.Top("UI/InGame/UnitPopups"));
        // DefenseButton (Clone) finds the first placed defense button, which here opens the Ants
        // popup.
        Game.Run("click UI/WorldCanvas/DefenseButton (Clone)", "wait 1");
        Assert.Equal("| alpha 1.00 interactable", Game.Top("UI/InGame/DefensePopups/Ants"));
        Game.Run("click UI/InGame/DefensePopups/Exit", "wait 1");
        Assert.Equal("| alpha 0.00 not interactable", Game.Top("UI/InGame/DefensePopups/Ants"));
    }

    [Fact]
    public void ViewControlsSetTimeCameraScryAndLeftMenu()
    {
        Game.Play(1);
        // The time slider set to 0.75 gives a time scale of 1.5. Turning scry off removes the
        // world canvas and hides each defense's indicator, and the left menu hides the purchases
        // panel.
        Game.Run("set UI/InGame/TimeScale 0.75", "click UI/InGame/CameraSwitch", "set UI/InGame/Scry false", "click UI/InGame/LeftMenu", "wait 1");
        Assert.Equal(1.5f, Time.timeScale);
        // The camera switch raises the overhead camera to depth 1 and turns on overhead mode.
        Assert.Equal("| camera depth 1", Game.Top("Cameras/Overhead Camera"));
        Assert.True(UIController.ui.overheadMode);
        Assert.Null(GameObject.Find("UI/WorldCanvas"));
        Assert.Equal("| hidden", Game.Top("World/Defenses/Ants1/Indicator"));
        Assert.Equal("| alpha 0.00 not interactable", Game.Top("UI/InGame/Purchases"));
    }
}
