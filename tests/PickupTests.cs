// Ground perks, the mystery box, wood and barriers in SampleScene.
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives SampleScene through GameTest's helpers to check ground perks, the mystery box, wood
/// pickups and barriers. Each test first sets fields on live scene objects, such as box chances and
/// durations, the bank or the wood count. It then walks the player, presses keys or steps frames,
/// and checks HUD texts, prompts and whether objects are active. SpawnAtPlayer drops a pickup where
/// the player stands so it is touched at once. ToBox walks two legs to half a unit below the box,
/// where its prompt shows.
/// </summary>
public class PickupTests : GameTest
{
    static MysteryBox Box => Get<MysteryBox>("MysteryBox");

    static void SpawnAtPlayer(string tag)
    {
        Vector3 p = Player.transform.position;
        Do("spawn", tag, S(p.x), S(p.y));
        // Callers read the HUD straight after, so this 0.1 s must cover the pickup being touched
        // and applied.
        Do("wait", "0.1");
    }

    static void ToBox()
    {
        Vector3 b = Box.transform.position;
        WalkTo(-9.5f, 7);
        WalkTo(b.x, b.y - 0.5f);
    }

    // ---------------------------------------------------------------- job 16
    [Fact]
    public void GroundPerks_TakeEffectWhenTouched()
    {
        WalkTo(0, 3.2f);                       // the handgun box
        Do("mouse", "0", "8");
        // Three shots take the handgun magazine from 10 to 7 with 60 in reserve, so the ammo perk
        // has something to refill.
        for (int i = 0; i < 3; i++) { Do("click", "1"); Do("wait", "0.25"); }
        Assert.Equal(("7", "/60"), (TextOf("AmmoText"), TextOf("MagText")));

        SpawnAtPlayer("MaxAmmoPerk");
        // Max ammo restores the magazine to 10, leaves the reserve at 60 and deactivates the perk.
        Assert.Equal(("10", "/60"), (TextOf("AmmoText"), TextOf("MagText")));
        Assert.False(Named("MaxAmmoPerk(Clone)").activeSelf);

        SpawnAtPlayer("DoublePointsPerk");
        RoundManager.Instance.Set("currentRound", 3);   // as in round 3
        // From the starting 1000: round 3 gives 3 × 500 = 1500, doubled to 3000, so the bank reads
        // 4000.
        SpawnAtPlayer("BonusPointsPerk");      // 3 × 500, doubled
        Assert.Equal("4000", TextOf("BankText"));

        SpawnAtPlayer("WoodBoostPerk");
        Assert.Equal("10", TextOf("WoodText"));
    }

    [Fact]
    public void GroundPerk_FlashesInItsLastSecondsThenVanishes()
    {
        // The clone is fetched and its lifetime shortened before the spawn, and the checks below
        // watch this same object; it lands at (-4, -6), where the player does not touch it.
        var perk = Named("WoodBoostPerk(Clone)").GetComponent<GroundPerk>();
        perk.lifetime = 8;                     // flashes from 3 s, gone at 8 s
        Do("spawn", "WoodBoostPerk", "-4", "-6");
        var seen = new List<bool>();
        // Steps s × 60 single frames, taking 60 frames as one second, and records on each whether
        // the sprite is drawn.
        void Watch(float s) { seen.Clear(); for (int i = 0; i < s * 60; i++) { EngineHost.Frame(); seen.Add(perk.spriteRenderer.enabled); } }

        Watch(2.8f);
        // The first 2.8 s come before the 3 s flashing point, so the sprite never hides.
        Assert.DoesNotContain(false, seen);
        Watch(1.2f);
        // The next 1.2 s, from 2.8 to 4.0, cross the 3 s mark, so both hidden and shown frames
        // appear.
        Assert.Contains(false, seen);
        Assert.Contains(true, seen);
        Assert.True(perk.gameObject.activeSelf);
        // About 4 s plus 4.1 s passes the 8 s lifetime; the wood count staying 0 shows the perk
        // was never picked up.
        Do("wait", "4.1");
        Assert.False(perk.gameObject.activeSelf);
        Assert.Equal("0", TextOf("WoodText"));
    }

    // ---------------------------------------------------------------- job 17
    [Fact]
    public void MysteryBox_SpinsForPointsAndGivesTheRewardOnE()
    {
        Box.jokerChance = 0;
        // 2500 covers one 2000-point spin and leaves 500.
        Bank.currentBank = 2500;
        ToBox();
        Assert.Equal("Press E to Spin - 2000 Points", Prompt);

        Do("press", "e");
        Assert.Equal("Spinning...", Prompt);
        Do("press", "e");                      // ignored while spinning
        Assert.Equal("500", TextOf("BankText"));

        Do("wait", "4.1");
        Assert.StartsWith("Press E to Take ", Prompt);
        // "Press E to Take " is 16 characters, so the rest is the reward name; an unknown name
        // throws from the indexer below and fails the test.
        string reward = Prompt.Substring(16);
        var expected = new Dictionary<string, (string, string)>
        {
            ["Handgun"] = ("icon_handgun", "10"), ["Submachine Gun"] = ("icon_submac", "30"),
            ["Shotgun"] = ("icon_shotgun", "8"), ["Reaper"] = ("icon_reaper", "12"),
        }[reward];
        Do("press", "e");
        Assert.Equal(expected, (Icon, TextOf("AmmoText")));
        Assert.Equal("Press E to Spin - 2000 Points", Prompt);
        // Taking the reward charges nothing more and the box offers a new spin.
        Assert.Equal("500", TextOf("BankText"));
    }

    [Fact]
    public void MysteryBox_PicksRewardsByWeight()
    {
        Box.jokerChance = 0;
        // A zero spin time ends the spin on the first press, so the loop alternates spin and take.
        Box.spinDuration = 0;
        // Weights 1 and 3 of 4 give Reaper 3/4: about 30 of 40 spins, checked within 24..36.
        float[] weights = { 0, 0, 1, 3 };     // Handgun, Submac, Shotgun, Reaper
        for (int i = 0; i < 4; i++) Box.possibleRewards[i].probabilityWeight = weights[i];
        Bank.currentBank = 2000 * 40;
        ToBox();

        var counts = new Dictionary<string, int>();
        for (int i = 0; i < 40; i++)
        {
            Do("press", "e");
            // The prompt after each spin names the reward, so counting prompts counts rewards.
            counts[Prompt] = counts.GetValueOrDefault(Prompt) + 1;
            Do("press", "e");
        }
        Assert.Equal(new[] { "Press E to Take Reaper", "Press E to Take Shotgun" }, counts.Keys.OrderBy(k => k));
        Assert.InRange(counts["Press E to Take Reaper"], 24, 36);
    }

    [Fact]
    public void MysteryBox_JokerTakesThePointsAndMovesTheBox()
    {
        // Chance 1 makes the spin end in the joker.
        Box.jokerChance = 1;
        Box.spinDuration = 0;
        Bank.currentBank = 2000;
        Vector3 from = Box.transform.position;
        ToBox();

        Do("press", "e");
        Assert.Equal("Better Luck Next Time!", Prompt);
        Do("wait", "2.6");
        Vector3 to = Box.transform.position;
        Assert.NotEqual(from, to);
        // The new spot is one of the box's spawn locations; the placeholder at the old spot is
        // shown and the one at the new spot hidden.
        Assert.Contains(to, Box.spawnLocations.Select(t => t.position));
        var placeholders = EngineHost.SceneObjects().Where(g => g.name == "BoxPlaceholder(Clone)").ToList();
        Assert.True(placeholders.Single(g => g.transform.position == from).activeSelf);
        Assert.False(placeholders.Single(g => g.transform.position == to).activeSelf);
        // The 2000 points are gone and no weapon was given.
        Assert.Equal(("0", "icon_none"), (TextOf("BankText"), Icon));
    }

    [Fact]
    public void MysteryBox_UnclaimedRewardExpires()
    {
        Box.jokerChance = 0;
        Box.spinDuration = 0;
        Box.rewardLifetime = 2;
        Bank.currentBank = 4000;
        ToBox();
        Do("press", "e");
        Assert.StartsWith("Press E to Take", Prompt);

        Do("wait", "2.2");
        Assert.Equal("Reward Expired", Prompt);
        Assert.False(Named("Reward").GetComponent<SpriteRenderer>().enabled);
        Do("press", "e");                      // a new spin, not a late claim
        // 4000 paid for two 2000-point spins, leaving 0, and the icon shows the expired reward was
        // not claimed.
        Assert.Equal(("0", "icon_none"), (TextOf("BankText"), Icon));
    }

    // ---------------------------------------------------------------- job 18
    [Fact]
    public void Barrier_BuiltFromWoodPickedUpAtSpawnPoints()
    {
        var wood = Active("Wood(Clone)").Single();
        Vector3 w = wood.transform.position;
        Assert.Contains(w, Active("WoodPoint").Select(g => g.transform.position));
        // 9 plus the piece picked up makes 10, all of which the barrier spends.
        Player.GetComponent<BarrierBuilder>().woodCount = 9;
        WalkTo(w.x, 0); WalkTo(w.x, w.y);
        Assert.False(wood.activeSelf);
        Assert.Equal("10", TextOf("WoodText"));

        Vector3 p = Player.transform.position;
        Do("mouse", S(p.x + 3), S(p.y));
        // Holding Space shows a preview; after release, two frames replace it with the barrier.
        Input.SetKey(KeyCode.Space, true);
        EngineHost.Run(0.3f);
        Assert.Single(Active("BarrierPreview"));
        Input.SetKey(KeyCode.Space, false);
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.Empty(Active("BarrierPreview"));
        var barrier = Active("Barrier(Clone)").Single();
        Vector3 ahead = barrier.transform.position - p;   // spawnDistance 1 toward the mouse
        // With the mouse 3 to the right, the barrier lies 1 unit away and almost wholly along +x.
        Assert.True(Mathf.Abs(ahead.magnitude - 1) < 0.01f && ahead.x > 0.95f, $"barrier at {ahead}");
        Assert.Contains(barrier.transform, TargetManager.Barriers);
        Assert.Equal("0", TextOf("WoodText"));
    }

    [Fact]
    public void WoodSpawner_StaysWithinTheRoundAllowance()
    {
        RoundManager.Instance.Set("maxWoodSpawnedPerRound", 3);
        // Four fills with an allowance of 3 must still leave only 3 woods, each on its own
        // WoodPoint.
        for (int i = 0; i < 4; i++) WoodSpawner.Instance.BeginRoundFill();   // RoundManager's call at a round start
        var woods = Active("Wood(Clone)").Select(g => g.transform.position).ToList();
        Assert.Equal(3, woods.Distinct().Count());
        Assert.All(woods, w => Assert.Contains(w, Active("WoodPoint").Select(g => g.transform.position)));

        foreach (var w in woods.Where(w => w.x > -8 && w.x < 10).Take(1)) { WalkTo(w.x, 0); WalkTo(w.x, w.y); }
        Assert.Equal("1", TextOf("WoodText"));
        WoodSpawner.Instance.BeginRoundFill();  // the allowance is spent: nothing new
        // One of the 3 was taken and the spent allowance adds none, leaving 2.
        Assert.Equal(2, Active("Wood(Clone)").Length);
    }

    [Fact]
    public void Barrier_LosesHealthShowsItsStateAndBreaksOpen()
    {
        var seeker = Get<Seeker>("Chaser");
        // Sums the segment lengths of the Chaser's path from (-2, 0) to (4, 0); a barrier across
        // it makes the path longer.
        float Length()
        {
            var path = seeker.StartPath(new Vector3(-2, 0), new Vector3(4, 0)).vectorPath;
            return path.Zip(path.Skip(1), (a, b) => Vector3.Distance(a, b)).Sum();
        }
        float open = Length();
        Player.GetComponent<BarrierBuilder>().woodCount = 10;
        Do("mouse", "3", "0");
        Do("hold", "space", "0.1");
        var barrier = Active("Barrier(Clone)").Single();
        var health = barrier.GetComponent<HealthOnEnemyTrigger>();
        string State() => string.Join(",", new[] { health.fullHealthSprite, health.midHealthSprite, health.lowHealthSprite }.Where(g => g.activeSelf).Select(g => g.name));
        Assert.Equal((100, "BarrierFull"), (health.health, State()));
        Assert.True(Length() > open + 0.5f);   // the path goes round it

        Do("press", "mouse1");                 // the player's right click
        // The right click halves 100 to 50, which already shows the mid sprite.
        Assert.Equal((50, "BarrierMid"), (health.health, State()));

        Do("spawn", "Zombie", "2", "0");
        Do("wait", "0.6");                     // a tick of 10 each half second
        // One tick makes 40, still mid; the next makes 30 and the low sprite.
        Assert.Equal((40, "BarrierMid"), (health.health, State()));
        Do("wait", "0.5");
        Assert.Equal((30, "BarrierLow"), (health.health, State()));

        // The slime ball's 50 takes 30 below zero, so the barrier switches off, leaves
        // TargetManager and the path returns to its open length.
        EnemyProjectilePool.Instance.Spawn(new Vector3(1.8f, 0.8f), Quaternion.identity);
        Do("wait", "0.1");
        Assert.False(barrier.activeSelf);
        Assert.DoesNotContain(barrier.transform, TargetManager.Barriers);
        Assert.Equal(open, Length(), 3);
    }

    [Fact]
    public void Barrier_AZombieKeepsTakingItDownAfterASlimeBallOrAnotherZombieHasLeft()
    {
        Player.GetComponent<BarrierBuilder>().woodCount = 10;
        Do("mouse", "3", "0");
        Do("hold", "space", "0.1");
        var health = Active("Barrier(Clone)").Single().GetComponent<HealthOnEnemyTrigger>();
        Do("spawn", "Zombie", "2", "0");
        Do("wait", "0.6");
        GameObject ball = EnemyProjectilePool.Instance.Spawn(new Vector3(1.8f, 0.8f), Quaternion.identity);
        Do("wait", "0.1");
        Assert.Equal(40, health.health);       // a tick, then the ball's 50
        // With the ball moved away the zombie's ticks must continue: 40 to 30.
        ball.transform.position = new Vector3(1.8f, 6);
        Do("wait", "0.5");
        Assert.Equal(30, health.health);
        GameObject first = Active("Zombie(Clone)").Single();
        Do("spawn", "Zombie", "2", "0");       // a second zombie comes and goes again
        Do("wait", "0.1");
        // The second zombie leaves, and the first alone takes 30 to 20 in the next 0.5 s.
        Active("Zombie(Clone)").Single(z => z != first).transform.position = new Vector3(2, 6);
        Do("wait", "0.5");
        Assert.Equal(20, health.health);
    }
}
