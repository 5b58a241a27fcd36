// Moving, rounds, chasing and the HUD in SampleScene.
using System.Linq;
using System.Reflection;
using Pathfinding;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays SampleScene frame by frame to check player movement and stamina, rounds with their
/// spawning and scaling, chasing by pathfinding, and the HUD. Tests set keys, the mouse or
/// component fields, then step the engine with Do, EngineHost.Run or Frame. They compare positions,
/// speeds and texts with worked figures. RoundManager and EnemyHealth fields that are not public
/// are read through Field, and one test calls SpawnEnemy by reflection. The player starts at the
/// origin.
/// </summary>
public class PlayTests : GameTest
{

    [Fact]
    public void WasdMovesAndSprintSpendsStamina_PlayerFacesTheMouse_CameraFollowsAndSways()
    {
        Do("mouse", "5", "0");
        Do("hold", "d", "0.5");                           // walking: 5 units a second
        Do("hold", "shift+d", "0.5");                     // sprinting toward the facing: 8 a second, 25 stamina a second
        Vector3 p = Player.transform.position;
        // 0.5 s at 5 plus 0.5 s at 8 gives x = 6.5; half a second of sprint at 25 a second spends
        // 12.5 stamina, hence 86..89.
        Assert.InRange(p.x, 6.2f, 6.8f);
        Assert.Equal(0f, p.y, 3);
        Assert.InRange(Player.GetComponent<PlayerPhysics>().stamina, 86f, 89f);
        Assert.True(Vector2.Dot(Player.transform.up, new Vector2(1, 0)) > 0.999f);
        Transform cam = Camera.main.transform;
        // Just after moving, the camera lags at least half a unit; a second later it matches the
        // player to within 0.1.
        Assert.InRange(cam.position.x, 3f, p.x - 0.5f);   // trails behind
        Do("wait", "1");
        Assert.Equal(p.x, cam.position.x, 1);
        Vector3 sway = Named("CameraRig").transform.localPosition;
        // The rig's local offset is small but not zero.
        Assert.InRange(sway.magnitude, 1e-4f, 0.08f);
    }

    [Fact]
    public void Sprint_OnlyTowardTheFacing_AnEmptyBarWaitsForAFullRecharge()
    {
        var physics = Player.GetComponent<PlayerPhysics>();
        var body = Player.GetComponent<Rigidbody2D>();
        physics.maxStamina = physics.stamina = 10f;       // 0.4 s of sprint, 0.67 s to refill
        Do("mouse", "5", "0");
        Input.SetKey(KeyCode.LeftShift, true);
        Input.SetKey(KeyCode.A, true);                    // backward: walks and spends nothing
        EngineHost.Run(0.3f);
        // Shift with a backward key moves at walking speed 5 and spends no stamina.
        Assert.Equal(5f, body.velocity.magnitude, 3);
        Assert.Equal(10f, physics.stamina);
        Input.SetKey(KeyCode.A, false);
        Input.SetKey(KeyCode.D, true);
        EngineHost.Run(0.5f);
        // Toward the mouse, 10 stamina at 25 a second runs out after 0.4 s of the 0.5.
        Assert.True(physics.staminaEmpty);
        EngineHost.Run(0.4f);                             // refilling, shift still held: walks
        Assert.InRange(physics.stamina, 5f, 9.9f);
        Assert.Equal(5f, body.velocity.magnitude, 3);
        EngineHost.Run(0.3f);                             // full again: sprints
        Assert.False(physics.staminaEmpty);
        Assert.Equal(8f, body.velocity.magnitude, 3);
    }

    [Fact]
    public void RoundOneSpawnsAtThePlayersZone_OneSecondAfterThePreSpawnEffect()
    {
        Assert.Equal("Round: 1", TextOf("RoundText"));
        // With the player in the main room, the back-room zone offers no spawn points.
        Assert.Empty(Get<SpawnZone>("ZoneRoom").GetActiveSpawnPoints());   // the player is in the main room
        GameObject effect = null;
        for (int i = 0; i < 600 && effect == null; i++) { EngineHost.Frame(); effect = Active("PreSpawnEffect(Clone)").FirstOrDefault(); }
        Vector2 at = effect.transform.position;
        // The effect stands on one of three listed points, and no zombie exists yet.
        Assert.Contains(at, new[] { new Vector2(-18, 13), new Vector2(-18, -13), new Vector2(2, 13) });
        Assert.Empty(Active("Zombie(Clone)"));
        var music = Get<AudioSource>("RoundMusic");
        Assert.True(music.isPlaying && music.clip.name.StartsWith("round_song"));
        float shown = Time.time;
        GameObject enemy = null;
        // Waits up to 2 s for the zombie; it must come 1 s after the effect, give or take 0.02 s,
        // at the same spot.
        while (enemy == null && Time.time < shown + 2f) { EngineHost.Frame(); enemy = Active("Zombie(Clone)").FirstOrDefault(); }
        Assert.InRange(Time.time - shown, 0.98f, 1.02f);
        Assert.Equal(at, (Vector2)enemy.transform.position);
        Assert.InRange(enemy.GetComponent<AIPath>().maxSpeed, 2.9f, 3.1f);  // round 1: base speed ± 0.1
    }

    [Fact]
    public void Rounds_LastEnemySpedUp_ClearedRoundGoesOnWithTheRoundsHealthSpeedAndZone()
    {
        RoundManager rounds = RoundManager.Instance;
        rounds.spawnPointStaggerDelay = 0f;               // shorter waits for round 1's five
        rounds.maxSpawnDelay = 2f;
        GameObject[] wave = null;
        // Steps at most 900 frames until all five of round 1 are out.
        for (int i = 0; i < 900 && (wave = Active("Zombie(Clone)")).Length < 5; i++) EngineHost.Frame();
        Assert.Equal(5, wave.Length);
        EngineHost.Frame();
        foreach (GameObject e in wave.Skip(1)) e.SetActive(false);         // killed, as EnemyHealth does
        var last = wave[0].GetComponent<AIPath>();
        float speed = last.maxSpeed;
        EngineHost.Frame();
        // One frame after it is left alone, the last enemy's speed doubles, capped at the round
        // manager's max speed.
        Assert.Equal(Mathf.Min(speed * 2f, rounds.maxSpeed), last.maxSpeed, 3);
        wave[0].SetActive(false);
        EngineHost.Frame();
        // Switching off the last enemy clears the round, shown in green.
        Assert.Equal("Round: 1 Cleared!", TextOf("RoundText"));
        Assert.Equal(Color.green, Get<TMP_Text>("RoundText").color);

        // In the pause: on to round 8, and the player into the back room
        rounds.Set("currentRound", 7);
        // x = 15 is in the back room, so ZoneRoom switches on two spawn points there.
        Player.transform.position = new Vector3(15, 0, 0);
        EngineHost.Run(0.2f);
        Assert.Equal(2, Get<SpawnZone>("ZoneRoom").GetActiveSpawnPoints().Length);
        GameObject enemy = null;
        for (int i = 0; i < 480 && enemy == null; i++) { EngineHost.Frame(); enemy = Active("Zombie(Clone)", "Alien(Clone)").FirstOrDefault(); }
        Assert.Equal("Round: 8", TextOf("RoundText"));
        Assert.Equal(15f, enemy.transform.position.x);    // the back room's points
        GameObject[] two = null;
        for (int i = 0; i < 300 && (two = Active("Zombie(Clone)", "Alien(Clone)")).Length < 2; i++) EngineHost.Frame();
        // Both of the first two enemies come from the back-room points near x = 15.
        Assert.All(two, e => Assert.InRange(e.transform.position.x, 14f, 16f));
        var health = enemy.GetComponentInChildren<EnemyHealth>();
        Assert.InRange((float)Field(health, "enHealth"), 316.94f * 0.85f, 316.94f * 1.15f); // 10 + 7 x 743 / 17, ± 15 %
        EngineHost.Run(0.2f);
        Assert.InRange(enemy.GetComponent<AIPath>().maxSpeed, 4.2f, 4.4f); // 3 + 4 x 0.3 + 1 x 0.1, ± 0.1, while it walks
    }

    [Fact]
    public void Rounds_BaseHealthClimbsFrom10AtRoundOneTo753AtRound18()
    {
        RoundManager rounds = RoundManager.Instance;
        MethodInfo spawn = typeof(RoundManager).GetMethod("SpawnEnemy", BindingFlags.Instance | BindingFlags.NonPublic);
        float HealthAt(int round)
        {
            rounds.Set("currentRound", round);
            Random.InitState(3);                          // the same ±15 % each time
            spawn.Invoke(rounds, new object[] { "Zombie", 1f, Player.transform });
            // The enemy just made is the last entry in activeEnemies.
            var health = ((System.Collections.Generic.List<GameObject>)Field(rounds, "activeEnemies")).Last().GetComponentInChildren<EnemyHealth>();
            return (float)Field(health, "enHealth");
        }
        // Round 1's base is 10, so one is the fixed random factor and dividing by it gives base
        // health: round 2 is 10 + 743 / 17 ≈ 53.706, round 18 is 10 + 17 × 743 / 17 = 753.
        float one = HealthAt(1) / 10;
        Assert.Equal(53.706f, HealthAt(2) / one, 2);
        Assert.Equal(753f, HealthAt(18) / one, 2);
    }

    [Fact]
    public void EnemiesHeadForThePlayer_WalkAndSpit_WindowContactFlagged()
    {
        GameObject zombie = Zombie(4, 0);
        var basics = zombie.GetComponentInChildren<EnemyBasics>();
        var shoot = zombie.GetComponent<EnemyShoot>();
        // A 1 s interval makes it spit within the 1.1 s run; 100 s then keeps it from spitting
        // again.
        shoot.shootInterval = 1f;
        EngineHost.Run(1.1f);
        Assert.Equal("enemy_spit", basics.animator.CurrentState);
        shoot.shootInterval = 100f;
        Vector3 spitAt = zombie.transform.position;
        EngineHost.Run(0.3f);
        Assert.Equal(spitAt, zombie.transform.position);   // it stands while it spits
        EngineHost.Run(0.4f);                              // the spit clip is 0.6 s
        Assert.False(shoot.isVomit);
        Assert.Equal("enemy_walk", basics.animator.CurrentState);
        // Back to walking, with the animator's Speed at 1.
        Assert.Equal(1f, basics.animator.GetFloat("Speed"));
        EngineHost.Run(1.2f);
        Assert.InRange(Vector2.Distance(zombie.transform.position, Player.transform.position), 1.4f, 2.2f); // 3 s at speed 1, 0.6 s of them spitting
        GameObject outside = Named("WindowZombie");       // walks into the window north of the room
        Assert.True(outside.GetComponentInChildren<EnemyBasics>().breakWindow);
        Assert.Equal(0f, outside.GetComponent<MyPaths>().enemySpeed);
    }

    [Fact]
    public void Chasing_GoesRoundTheInnerWall()
    {
        GameObject zombie = Zombie(-12, 0);                // the wall stands at x = -8, y -5..5, the player at (0, 0)
        EngineHost.Frame();
        // Speed 8 lets it pass the wall within 180 frames.
        zombie.GetComponent<AIPath>().maxSpeed = 8f;
        bool besideTheWall = true, past = false;
        for (int i = 0; i < 180 && !past; i++)
        {
            EngineHost.Frame();
            Vector2 p = zombie.transform.position;
            // Inside the wall's x band it must stay beyond the wall's ends at |y| = 5, which shows
            // it went round, not through.
            if (p.x > -8.9f && p.x < -7.1f) besideTheWall &= Mathf.Abs(p.y) > 5f;
            past = p.x > -7f;
        }
        Assert.True(past);
        Assert.True(besideTheWall);
    }

    [Fact]
    public void Chasing_ANearerBarrierIsTheTargetOnlyWhileThePlayerIsWithinRange()
    {
        GameObject zombie = Zombie(-16, -12);
        var ai = zombie.GetComponent<AIPath>();
        GameObject barrier = BarrierPool.Instance.GetBarrier(new Vector3(-16, -8, 0), Quaternion.identity);
        EngineHost.Run(0.6f);                              // player 20 away, barrier 4
        // With the player 20 away and the barrier 4, the barrier is the destination.
        Assert.Equal(barrier.transform.position, ai.destination);
        EngineHost.Run(3f);                                // walks up to it and takes it down
        Assert.True(barrier.GetComponent<HealthOnEnemyTrigger>().health < 100);
        Player.transform.position = new Vector3(18, 13, 0); // over 35 away
        EngineHost.Run(0.6f);
        // With the player that far off, the player is the destination again.
        Assert.Equal(Player.transform.position, ai.destination);
    }

    [Fact]
    public void HudShowsMoneyAndKills_CTogglesTheControlsAndTheReminder()
    {
        Assert.Equal("1000", TextOf("BankText"));
        Assert.Equal("Kills: 0", TextOf("KillsText"));
        var controls = Get<TMP_Text>("ControlsText");
        var reminder = Get<TMP_Text>("ControlsReminder");
        // The controls start shown and the reminder hidden; each C press swaps them.
        Assert.True(controls.enabled && !reminder.enabled);
        Do("press", "c");
        Assert.True(!controls.enabled && reminder.enabled);
        Do("press", "c");
        Assert.True(controls.enabled && !reminder.enabled);
        Do("mouse", "0", "5");
        Zombie(0, 1.25f);
        Do("hold", "mouse1", "0.5");                      // a stab kills a 10-health zombie: 10 for the hit, 100 for the kill
        // 1000 + 10 + 100 = 1110.
        Assert.Equal("1110", TextOf("BankText"));
        Assert.Equal("Kills: 1", TextOf("KillsText"));
    }
}
