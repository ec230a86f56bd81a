/*
 * These tests call the game objects directly, without the menus, to check formulas and edge cases:
 * wave sizes and costs, the commander's spending, Horde damage sharing, slowing, puddle damage,
 * sabotage timing and what Aryl does. Each one starts from Game.Start and usually enters a level
 * through Game.Play so the scene objects exist. Short waits let a frame or two run so that per
 * frame updates take effect.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, where no job test takes their path.
public class RuleTests
{
    public RuleTests() { Game.Start(); }

    /// <summary>
    /// Takes the number after ": " in the shown text of the defense bits label and drops the
    /// closing quote.
    /// </summary>
    private static int DefenseBits() { return int.Parse(Game.Top("UI/InGame/DefenseBits").Split(": ")[1].TrimEnd('"')); }

    [Fact]
    public void WavesGrowWithTheirLevelUpToTheCap()
    {
        // An Aryl wave at level 4 costs 11 bits and holds 2 units; numlet and Lyra waves at level
        // 5 hold 12 and 7, and a Horde wave at level 3 holds 3.
        GameStatus.Wave aryl = new GameStatus.Wave(Unit.Kind.Aryl, 4);
        Assert.Equal(11, aryl.cost);
        Assert.Equal(2, aryl.multitude);
        Assert.Equal(12, new GameStatus.Wave(Unit.Kind.numlet, 5).multitude);
        Assert.Equal(7, new GameStatus.Wave(Unit.Kind.Lyra, 5).multitude);
        Assert.Equal(3, new GameStatus.Wave(Unit.Kind.Horde, 3).multitude);
        // IncreaseLevel at the cap of 10 leaves the level at 10, and the upgrade cost at that
        // level is 85.
        GameStatus.Wave.SetLevel(Unit.Kind.Numget, 10);
        GameStatus.Wave.IncreaseLevel(Unit.Kind.Numget);
        Assert.Equal(10, GameStatus.Wave.GetWaveLevel(Unit.Kind.Numget));
        Assert.Equal(85, GameStatus.Wave.GetUpgradeCost(Unit.Kind.Numget));
    }

    [Fact]
    public void CommanderRaisesOnlyADefenseBelowTheMaximumAtItsKindsCost()
    {
        Game.Play(1);
        // Only Bon3 is left below the maximum, at level 3, so it is the one defense the commander
        // can raise.
        foreach (Defense d in DefenseCommander.commander.defenses) d.SetLevel(Defense.maxLevel);
        Defense bon = Game.Defense("Bon3");
        bon.SetLevel(3);
        // The first call tops the commander's bits up to 40, and the call with 0 makes it spend
        // again; Bon3 reaches level 4 with 5 bits left, so that raise cost 35.
        DefenseCommander.commander.GainBits(40 - DefenseBits());
        DefenseCommander.commander.GainBits(0);
        Assert.Equal(4, bon.level);
        Assert.Equal(5, DefenseBits());
        Assert.All(DefenseCommander.commander.defenses.Where(d => d != bon), d => Assert.Equal(Defense.maxLevel, d.level));
    }

    [Fact]
    public void HordePassesOnTheDamageItsLifeCannotAbsorb()
    {
        Game.Play(5);
        Game.Run("key Digit5", "wait 0.1");
        Horde horde = (Horde)GameStatus.Status.currentUnits[0];
        // A Horde with 45 life taking a 0.75 share can absorb 60 of 100 damage, so ReflectOnto
        // returns the other 40.
        Assert.Equal(100 - 45 / 0.75f, horde.ReflectOnto(100), 3);
    }

    [Fact]
    public void BarleySlowsUnitsInItsRadiusWhileItWorksLyraNeverAndArylMore()
    {
        Game.Play(5);
        Barley barley = (Barley)Game.Defense("Barley2");
        barley.SetLevel(2);
        Game.Run("key Digit1", "key Digit3", "key Digit4", "wait 0.1");
        Unit numlet = GameStatus.Status.currentUnits[0], aryl = GameStatus.Status.currentUnits[1], lyra = GameStatus.Status.currentUnits[2];
        // The false argument marks an entry into the radius; the later call with true lifts the
        // slow.
        foreach (Unit unit in new[] { numlet, aryl, lyra }) barley.OnUnitEnterRadius(unit, false);
        Game.Run("wait 0.02");
        // Barley slows the numlet by its SlowingFactor and the Aryl by that factor times 0.9, and
        // leaves Lyra at full speed.
        Assert.Equal(barley.SlowingFactor, numlet.Follower.SpeedMod);
        Assert.Equal(barley.SlowingFactor * 0.9f, aryl.Follower.SpeedMod);
        Assert.Equal(1, lyra.Follower.SpeedMod);
        // A one second sabotage lifts the slow, and the slow is back once 1.1 seconds have passed.
        barley.Sabotage(1, false);
        Game.Run("wait 0.02");
        Assert.Equal(1, numlet.Follower.SpeedMod);
        Game.Run("wait 1.1");
        Assert.Equal(barley.SlowingFactor, numlet.Follower.SpeedMod);
        barley.OnUnitEnterRadius(numlet, true);
        Game.Run("wait 0.02");
        Assert.Equal(1, numlet.Follower.SpeedMod);
    }

    [Fact]
    public void PuddleHurtsEachUnitInItOnceUntilItLeaves()
    {
        Game.Play(1);
        Bucket bucket = (Bucket)Game.Defense("Bucket4");
        bucket.SetLevel(2);
        Game.Run("key Digit2", "wait 0.1");
        Unit numget = GameStatus.Status.currentUnits[0];
        // Affecting the same unit twice still hurts it at a single damageRate, so 0.5 seconds take
        // damageRate times 0.5.
        bucket.flow.Affect(numget, true);
        bucket.flow.Affect(numget, true);
        float life = numget.Life;
        Game.Run("wait 0.5");
        Assert.Equal(life - bucket.damageRate * 0.5f, numget.Life, 2);
        // CheckRadius drops the unit, which is outside the puddle, so from then on its life stays
        // the same.
        bucket.flow.CheckRadius();
        life = numget.Life;
        Game.Run("wait 0.5");
        Assert.Equal(life, numget.Life);
    }

    [Fact]
    public void SabotageStopsOrDowngradesADefenseUntilItsEnd()
    {
        Game.Play(1);
        Defense bon = Game.Defense("Bon3");
        bon.SetLevel(3);
        Game.Run("key Digit2", "wait 0.1");
        Unit numget = GameStatus.Status.currentUnits[0];
        bon.OnUnitEnterRadius(numget, false);
        // Sabotage with false stops Bon3 from hurting the unit and from being raised until
        // sabotageEnds.
        bon.Sabotage(2, false);
        Assert.False(bon.canLevelUp);
        Game.Run("wait 1");
        // With sabotageEnds moved to two seconds from now, the Numget still has 45 life after 1.5
        // seconds; 0.6 seconds more pass that end, and one Bon hit takes 15.5.
        bon.sabotageEnds = Time.time + 2;
        Game.Run("wait 1.5");
        Assert.Equal(45, numget.Life);
        Game.Run("wait 0.6");
        Assert.Equal(45 - 15.5f, numget.Life);
        Assert.True(bon.canLevelUp);
        // Sabotage with true lowers the level by one, from 3 to 2, and restores it after 1.1
        // seconds.
        bon.Sabotage(1, true);
        Assert.Equal(2, bon.level);
        Game.Run("wait 1.1");
        Assert.Equal(3, bon.level);
    }

    [Fact]
    public void ArylSabotagesOnlyARaisedDefenseNotAlreadySabotaged()
    {
        Game.Play(3);
        Game.Run("key Digit3", "wait 0.1");
        Aryl aryl = (Aryl)GameStatus.Status.currentUnits[0];
        Defense raised = Game.Defense("Ants2"), unbuilt = Game.Defense("Bon3");
        raised.SetLevel(1);
        unbuilt.SetLevel(0);
        aryl.possibleTargets.Clear();
        // Only the raised, unsabotaged target can be chosen, so RandomSabotage has one choice, and
        // afterwards none is left.
        aryl.possibleTargets.AddRange(new[] { unbuilt, raised });
        Assert.True(aryl.CanSabotageAny());
        aryl.RandomSabotage();
        Assert.True(raised.sabotaged);
        Assert.False(unbuilt.sabotaged);
        Assert.False(aryl.CanSabotageAny());
    }

    [Fact]
    public void ArylReachingTheOatsEatsNone()
    {
        Game.Play(3);
        Game.Run("key Digit3", "key Digit1", "wait 0.1");
        // After every unit is moved onto the oats, the Aryl is gone and the count reads 1 of 10.
        foreach (Unit unit in GameStatus.Status.currentUnits) unit.transform.position = GameObject.Find("World/Oats").transform.position;
        Game.Run("wait 0.1");
        Assert.Equal(0, Game.Count("World/Units", "Aryl"));
        Assert.Equal("| text \"Oats collected:  1/10\"", Game.Top("UI/InGame/Info/Oats"));
    }
}
