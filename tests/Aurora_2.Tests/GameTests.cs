/*
 * Tests the game's rules by driving its static match state directly. The constructor builds the
 * Aurora object without running its constructor, gives the sound fields a silent effect, clears
 * the beat flags and reloads the level through reflection, so each test starts from a fresh match.
 * Private loop methods such as UpdateGame and AiThink are reached through Call. Land places a
 * faction's first star at its order's target on a sixteenth beat and runs one update, removing the
 * star when Update returns false, as the game loop does.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Aurora_2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

// The game keeps the match in static fields, so all its tests live in this one class (run one at a time).
public class GameTests
{
    // The game object without its constructor: loading levels and running the game loop need no window.
    private readonly Aurora game = (Aurora)RuntimeHelpers.GetUninitializedObject(typeof(Aurora));
    /// <summary>
    /// One frame at 60 frames a second, 1/60 s elapsed, one second into the game; passed to
    /// UpdateGame.
    /// </summary>
    private readonly GameTime tick = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1 / 60.0));

    public GameTests()
    {
        // 4410 bytes of 16-bit mono at 44100 Hz is 2205 samples, a twentieth of a second.
        SoundEffect silence = new SoundEffect(new byte[4410], 44100, AudioChannels.Mono);
        Aurora.sHealSun = Aurora.sSunUpgrade = Aurora.sHitSun = Aurora.sSunDeath = silence;
        // The beat flags are static and tests set them, so they are cleared before the level
        // loads.
        Aurora.beatHalf = Aurora.beatSixteenth = false;
        Call("LoadYLevel");
    }

    private void Call(string method, params object[] args)
    {
        // Only non-public instance methods are found. A misspelled name makes GetMethod return
        // null, so Invoke then throws a NullReferenceException.
        typeof(Aurora).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, args);
    }

    // One star of f, given order o and standing at its target on a sixteenth beat, as the game loop runs it.
    private static void Land(Faction f, Order o)
    {
        Star s = f.Stars[0];
        s.MyOrder = o;
        s.Position = o.Position + new Vector2(1, 0);
        s.Speed = Vector2.Zero;
        Aurora.beatSixteenth = true;
        // Land always takes Stars[0], so after a spent star is removed the next call uses the
        // following one.
        if (!s.Update(Aurora.frame))
            f.Stars.Remove(s);
        Aurora.beatSixteenth = false;
    }

    [Fact]
    public void LevelLoadCreatesFactionsSunsAndNeutralSeeds()
    {
        Assert.Equal(new[] { Color.Blue, Color.Red, Color.Green }, Aurora.factions.Select(f => f.FactionColor));
        Assert.Same(Aurora.player, Aurora.factions[0]);
        Assert.All(Aurora.factions, f =>
        {
            Assert.Single(f.Suns);
            Assert.Equal(100, f.Stars.Count);
            Assert.All(f.Stars, s => Assert.Same(f.Suns[0], s.NearestFriendlySun));
        });
        // Six neutral seeds with max powers alternating 2 and 3, owned by a white faction that is
        // not among the three playing ones.
        Assert.Equal(new[] { 2, 3, 2, 3, 2, 3 }, Aurora.seeds.Select(s => s.MaxPower));
        Assert.All(Aurora.seeds, s => Assert.Equal(Color.White, s.MyFaction.FactionColor));
        Assert.DoesNotContain(Aurora.seeds[0].MyFaction, Aurora.factions);
    }

    [Fact]
    public void StarIdsAreUniqueAcrossFactions()
    {
        foreach (Faction f in Aurora.factions)
            f.Suns[0].spawnStar(Aurora.frame, 0);
        long[] ids = Aurora.factions.SelectMany(f => f.Stars).Select(s => s.ID).ToArray();
        // 3 factions × 100 level stars + 1 spawned each = 303; the Distinct count proves no ID
        // repeats across factions.
        Assert.Equal(303, ids.Length);
        Assert.Equal(ids.Length, ids.Distinct().Count());
    }

    [Fact]
    public void FriendlyStarsHealThenGrowAndUpgradeTheSunWhichThenMakesMoreStars()
    {
        Sun sun = Aurora.player.Suns[0];
        // At health 99, one landing heals to 100 and leaves growth at 0: healing is applied before
        // growth.
        sun.Health = 99;
        Land(Aurora.player, new Order(sun.Position) { TargetSun = sun });
        Assert.Equal((100, 0), (sun.Health, sun.Growth));
        sun.Growth = 99;
        Land(Aurora.player, new Order(sun.Position) { TargetSun = sun });
        Assert.True(sun.Update(Aurora.frame));
        Assert.Equal((2, 0), (sun.Power, sun.Growth));
        Assert.Contains(new Vector3(Aurora.beats, 2, 1), Aurora.blueSunScores);

        // Full growth at power 2 on a half beat leaves power at 2 and adds two stars.
        sun.Growth = 100;
        int stars = Aurora.player.Stars.Count;
        Aurora.beatHalf = true;
        sun.Update(Aurora.frame);
        Aurora.beatHalf = false;
        Assert.Equal(2, sun.Power);
        Assert.Equal(stars + 2, Aurora.player.Stars.Count);
    }

    [Fact]
    public void ASunWithoutHealthDiesAndLeavesASeedOfItsFaction()
    {
        Faction red = Aurora.factions[1], green = Aurora.factions[2];
        Sun sun = green.Suns[0];
        // At health 1 a single red landing kills the sun. Its seed is seeds[6], after the six
        // level seeds, while the dead sun leaves green's list only on the next UpdateGame.
        sun.Health = 1;
        Land(red, new Order(sun.Position) { TargetSun = sun });
        Assert.Equal((sun.Position, green, 2), (Aurora.seeds[6].Position, Aurora.seeds[6].MyFaction, Aurora.seeds[6].MaxPower));
        Call("UpdateGame", tick);
        Assert.Empty(green.Suns);
    }

    [Fact]
    public void StarsCaptureAndLoseASeedWhichGrowsIntoASun()
    {
        Faction red = Aurora.factions[1];
        Seed seed = Aurora.seeds[0];
        Land(Aurora.player, new Order(seed.Position) { TargetSeed = seed });
        Assert.Same(Aurora.player, seed.MyFaction);
        Land(red, new Order(seed.Position) { TargetSeed = seed });
        Assert.Same(red, seed.MyFaction);

        Land(Aurora.player, new Order(seed.Position) { TargetSeed = seed });
        seed.Growth = 99;
        Land(Aurora.player, new Order(seed.Position) { TargetSeed = seed });
        // The 100-frame cap keeps the loop finite if the seed never turns into a sun.
        for (int i = 0; i < 100 && Aurora.seeds.Contains(seed); i++)
            Call("UpdateGame", tick);
        Assert.DoesNotContain(seed, Aurora.seeds);
        Assert.Equal((seed.Position, 2), (Aurora.player.Suns[1].Position, Aurora.player.Suns[1].MaxPower));
    }

    [Fact]
    public void AiWaitsWithFewIdleStarsThenSendsThemToASeedOrItsSun()
    {
        Faction red = Aurora.factions[1];
        Call("AiThink");
        Assert.All(red.Stars, s => Assert.Null(s.MyOrder));
        // The 50 extra stars are spawned to give the AI enough idle stars to act.
        for (int i = 0; i < 50; i++)
            red.Suns[0].spawnStar(Aurora.frame, i);
        Call("AiThink");
        Assert.Contains(red.Stars, s => s.MyOrder != null && (s.MyOrder.TargetSeed != null || s.MyOrder.TargetSun == red.Suns[0]));
    }

    [Fact]
    public void AStarThatKillsItsLockedPartnerIsReleasedAndFightsOn()
    {
        Aurora.currentSixteenth = Aurora.sHitSun; // the fight plays the beat's sound, here silence
        Faction red = Aurora.factions[1];
        Star a = Aurora.player.Stars[0], b = red.Stars[0];
        a.Position = b.Position = Aurora.player.Suns[0].Position + new Vector2(300, 0);
        a.Speed = b.Speed = Vector2.Zero;
        // The lock is mutual: each star is flagged and holds the other in its partner map under
        // the other's ID.
        a.LockedOn = b.LockedOn = true;
        a.LockedOnPartners[b.ID] = b;
        b.LockedOnPartners[a.ID] = a;
        a.Power = 3;
        b.Power = 1;
        Aurora.beatSixteenth = true;
        Assert.True(a.Update(Aurora.frame));
        Assert.False(b.Update(Aurora.frame));
        red.Stars.Remove(b);
        Assert.False(a.LockedOn);
        Assert.Empty(a.LockedOnPartners);
        // The next sixteenth finds no dead partner to fight again.
        Assert.True(a.Update(Aurora.frame));
        Aurora.beatSixteenth = false;
        // Power falls from 3 to 2 in the one fight. The second update finds no partner and takes
        // no more.
        Assert.Equal(2, a.Power);
    }
}
