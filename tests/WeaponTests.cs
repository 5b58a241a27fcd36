// Shooting, the weapon wheel, hitting and killing in SampleScene.
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests : GameTest
{
    /// <summary>
    /// Reads the private "enHealth" value from the first EnemyHealth under the enemy and unboxes it
    /// as a float, so the stored value must really be a float.
    /// </summary>
    static float Health(GameObject enemy) => (float)Field(enemy.GetComponentInChildren<EnemyHealth>(), "enHealth");
    /// <summary>
    /// Looked up again on every use, so it follows whatever object Player refers to at that moment.
    /// </summary>
    static WeaponWheel Wheel => Player.GetComponent<WeaponWheel>();
    /// <summary>
    /// Checks the condition before each frame and steps at most n frames, so it returns at once if
    /// the condition already holds.
    /// </summary>
    static void Frames(int n, System.Func<bool> until) { for (int i = 0; i < n && !until(); i++) EngineHost.Frame(); }

    [Fact]
    public void HandgunFiresPooledBulletsAtTheMouse_AtItsRate_RReloadsFromTheReserve()
    {
        // With the mouse straight above the player, a correct shot flies mostly along +y.
        Do("mouse", "0", "8");
        Do("hold", "w", "0.8");                           // through the handgun box: the handgun and a magazine
        Assert.Equal("10", TextOf("AmmoText"));
        Assert.Equal("/60", TextOf("MagText"));
        Do("click", "1");
        // Assert.Single both returns the bullet and fails if the click left more than one active
        // bullet.
        Vector2 v = Assert.Single(Active("Bullet(Clone)")).GetComponent<Rigidbody2D>().velocity;
        // A speed of 20 with y above 19.9 leaves x under about 2, which is within roughly 6
        // degrees of straight up.
        Assert.Equal(20f, v.magnitude, 3);
        Assert.True(v.y > 19.9f);                         // toward the mouse
        Do("click", "1");                                 // 2 frames later: under the 0.2 s rate
        Assert.Equal("9", TextOf("AmmoText"));
        // Waiting out the rate lets the third click fire, so ammo goes 10, 9, 8 with the middle
        // click refused.
        Do("wait", "0.2");
        Do("click", "1");
        Assert.Equal("8", TextOf("AmmoText"));
        // At 2.8 s the magazine is still 8; at 3.1 s it is full again, and the reserve loses only
        // the 2 rounds loaded: 60 to 58.
        Do("press", "r");
        Do("wait", "2.8");
        Assert.Equal("8", TextOf("AmmoText"));
        Do("wait", "0.3");                                // 3 s reload
        Assert.Equal("10", TextOf("AmmoText"));
        Assert.Equal("/58", TextOf("MagText"));
    }

    [Fact]
    public void Reload_FromAShortReserve_NoShotsMeanwhile_NoneWithAnEmptyReserve()
    {
        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Handgun, true);
        var shooting = Player.GetComponent<Shooting>();
        // Starting at 3 loaded with only 4 in reserve makes the reserve, not the magazine size,
        // limit the reload.
        shooting.Set("currentMag", 3).Set("reserveAmmo", 4);
        Do("mouse", "0", "5");
        Do("press", "r");
        Do("wait", "1");
        // At 1 s into the reload, so no shot is fired and the count stays 3.
        Do("click", "1");                                 // refused while reloading
        // That is 2.7 s into the 3 s reload, so nothing has been loaded yet.
        Do("wait", "1.7");
        Assert.Equal("3", TextOf("AmmoText"));
        Do("wait", "0.4");
        Assert.Equal("7", TextOf("AmmoText"));            // mag 10, loaded 3, reserve 4: 7/0
        Assert.Equal("/0", TextOf("MagText"));
        // With the reserve at 0, R starts no reload, so the next click fires at once and 7 becomes
        // 6.
        Do("press", "r");                                 // nothing to load: no reload starts
        Do("click", "1");
        Assert.Equal("6", TextOf("AmmoText"));
    }

    [Fact]
    public void Shooting_NeverBackwardNorSideways()
    {
        // Freezing the facing at straight up stops the player turning toward each aim, which would
        // make every shot a forward one.
        Player.GetComponent<LookAtMouse>().enabled = false;
        Player.transform.up = Vector3.up;
        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Handgun, true);
        Do("wait", "0.2");                                // the fire timer starts with the scene
        // Aims straight behind and straight to the side; 0.25 s between clicks is longer than the
        // 0.2 s rate, so only direction can refuse them.
        foreach (var aim in new[] { ("0", "-5"), ("5", "0") })
        {
            Do("mouse", aim.Item1, aim.Item2);
            Do("click", "1");
            Do("wait", "0.25");
        }
        Assert.Empty(Active("Bullet(Clone)"));
        Assert.Equal("10", TextOf("AmmoText"));
        // (1, 5) is about 11 degrees off forward, so this shot is allowed.
        Do("mouse", "1", "5");
        Do("click", "1");
        Assert.Equal("9", TextOf("AmmoText"));
    }

    [Fact]
    public void EachWeaponFiresAtItsOwnRate_ShotgunSpreadsThreePellets_BulletPoolIsARing()
    {
        Do("mouse", "0", "5");
        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Shotgun, true);
        Do("wait", "0.8");                                // the fire timer starts with the scene
        Do("click", "1");
        // Turns each pellet's Atan2 angle into whole degrees; with the mouse straight up the
        // middle pellet is at 90.
        var angles = Active("ShotgunShell(Clone)").Select(s => s.GetComponent<Rigidbody2D>().velocity)
            .Select(v => Mathf.RoundToInt(Mathf.Atan2(v.y, v.x) * 57.29578f)).OrderBy(a => a);
        Assert.Equal(new[] { 75, 90, 105 }, angles);
        Assert.Equal("7", TextOf("AmmoText"));            // one shell for three pellets
        // 0.5 s after the shot is under the 0.8 s rate; 0.3 s more reaches it, and the magazine
        // drops from 7 to 6.
        Do("wait", "0.5");
        Do("click", "1");                                 // under the 0.8 s rate
        Assert.Equal("7", TextOf("AmmoText"));
        Do("wait", "0.3");
        Do("click", "1");
        Assert.Equal("6", TextOf("AmmoText"));

        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Submac, true);
        // 2.6 s at one shot per 0.1 s is about 26 shots from a magazine of 30; the 21 to 27 range
        // allows for frame timing and the fire timer.
        Do("hold", "mouse0", "2.6");                      // automatic, every 0.1 s
        Assert.InRange(30 - int.Parse(TextOf("AmmoText")), 21, 27);
        // Counts active and inactive clones by name, so firing over 20 shots while the count stays
        // 20 means pooled bullets were reused.
        Assert.Equal(20, EngineHost.SceneObjects().Count(g => g.name == "Bullet(Clone)")); // 20 reused, none added

        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Reaper, true);
        Do("hold", "mouse0", "0.5");                      // automatic, every 0.12 s, its own pool
        // 0.5 s at one shot per 0.12 s gives 4 or 5 shots from a magazine of 12.
        Assert.InRange(12 - int.Parse(TextOf("AmmoText")), 4, 5);
        Assert.NotEmpty(Active("ReaperBullet(Clone)"));
    }

    [Fact]
    public void BoxesUnlockInPickupOrder_ArrowsAndScrollCycle_GrabAndStabPoses()
    {
        Do("mouse", "0", "8");
        // The shotgun box is reached on the way, before the handgun box.
        WalkTo(3, 3.3f);                                  // into the shotgun box first
        Assert.Equal("icon_shotgun", Icon);
        Assert.Equal("/104", TextOf("MagText"));          // 8 x 12 and one more magazine
        WalkTo(0, 3.3f);                                  // then the handgun box
        // Both boxes are removed from the scene once picked up.
        Assert.DoesNotContain(EngineHost.SceneObjects(), g => g.name == "HandgunBox" || g.name == "ShotgunBox");
        // Picking up a second weapon does not change the selection.
        Assert.Equal("icon_shotgun", Icon);
        Do("press", "rightarrow");
        Assert.Equal("icon_handgun", Icon);
        Assert.Equal("/60", TextOf("MagText"));
        Assert.True(Get<SpriteRenderer>("maincharhandgun").enabled);
        Assert.False(Get<SpriteRenderer>("maincharshotgun").enabled);
        // Scrolling forward from the last of the two unlocked weapons goes back to the first.
        Do("scroll", "1");                                // wraps round to the first
        Assert.Equal("icon_shotgun", Icon);
        Do("press", "leftarrow");
        Assert.Equal("icon_handgun", Icon);

        // Space shows the mainchar1ao pose in place of the weapon pose.
        Input.SetKey(KeyCode.Space, true);
        EngineHost.Frame();
        Assert.True(Get<SpriteRenderer>("mainchar1ao").enabled);
        Assert.False(Get<SpriteRenderer>("maincharhandgun").enabled);
        Input.SetKey(KeyCode.Space, false);
        // Right mouse shows the stab pose and turns on its collider; releasing it turns the
        // collider off and brings back the handgun pose.
        Input.SetKey(KeyCode.Mouse1, true);
        EngineHost.Frame();
        Assert.True(Get<SpriteRenderer>("maincharstab").enabled);
        Assert.True(Get<BoxCollider2D>("maincharstab").enabled);
        Input.SetKey(KeyCode.Mouse1, false);
        EngineHost.Frame();
        Assert.False(Get<BoxCollider2D>("maincharstab").enabled);
        Assert.True(Get<SpriteRenderer>("maincharhandgun").enabled);
    }

    [Fact]
    public void Wheel_GoesBackOverUnlockedWeaponsOnly_RepeatUnlockIgnored()
    {
        // Unlocked without the second argument, with Handgun twice; the repeat must not add a
        // second slot.
        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Reaper);
        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Handgun);
        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Handgun);
        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Submac);
        EngineHost.Frame();
        // C# evaluates array initialisers left to right, so the three Back calls run in order.
        string Back() { Do("press", "leftarrow"); return Icon; }
        // Going back lists the unlocks in reverse order, with Handgun only once.
        Assert.Equal(new[] { "icon_submac", "icon_handgun", "icon_reaper" }, new[] { Back(), Back(), Back() });
    }

    [Fact]
    public void Stab_RunColliderOnlyWhileSprintingForward_BothOffOnRelease()
    {
        var stab = Get<BoxCollider2D>("maincharstab");
        var run = Get<BoxCollider2D>("StabRun");
        Do("mouse", "5", "0");
        Input.SetKey(KeyCode.Mouse1, true);
        EngineHost.Frame();
        // Stabbing while standing still turns on only the knife collider.
        Assert.True(stab.enabled && !run.enabled);
        // Sprinting along +x toward a mouse at (5, 0) counts as forward, so after 0.2 s the run
        // collider is on as well.
        Input.SetKey(KeyCode.LeftShift, true);
        Input.SetKey(KeyCode.D, true);
        EngineHost.Run(0.2f);
        Assert.True(stab.enabled && run.enabled);
        Input.SetKey(KeyCode.Mouse1, false);
        EngineHost.Frame();
        // Releasing the stab turns both colliders off even while the sprint keys are still held.
        Assert.False(stab.enabled || run.enabled);
    }

    [Fact]
    public void HitsCostHealthAndPay10_AKillPays100_CountsAndLeavesACorpse()
    {
        Wheel.UnlockWeapon(WeaponWheel.WeaponType.Handgun, true);
        Do("mouse", "6", "0");
        GameObject zombie = Zombie(4, 0);
        var health = zombie.GetComponentInChildren<EnemyHealth>();
        health.SetHealth(60f);                            // as a round sets it
        Do("wait", "0.2");                                // the fire timer starts with the scene
        Do("click", "1");
        // The bullet needs flight time, so frames are stepped until the bank leaves its starting
        // 1000, up to 30 frames.
        Frames(30, () => TextOf("BankText") != "1000");
        Assert.Equal("1010", TextOf("BankText"));
        Assert.Equal(35f, Health(zombie));                // a bullet: 25
        Assert.Contains(true, new[] { health.bloodSpat1, health.bloodSpat2, health.bloodSpat3 }.Select(b => b.enabled));
        Assert.Contains(EngineHost.SceneObjects().SelectMany(g => g.GetComponents<AudioSource>()), a => a.Playing.Any(c => c.name == "bullet_impact"));
        // Two more hits take health from 35 to 10 to -15; the bank goes 1010, 1020, then 1130, so
        // the killing hit pays its 10 plus the kill's 100.
        for (int i = 0; i < 2; i++) { Do("wait", "0.25"); Do("click", "1"); }
        Do("wait", "0.3");
        Assert.Equal("1130", TextOf("BankText"));
        Assert.Equal("Kills: 1", TextOf("KillsText"));
        Assert.False(zombie.activeSelf);
        // Either corpse prefab passes, but exactly one must be active, and it stands where the
        // EnemyHealth transform was.
        GameObject body = Assert.Single(Active("DeadBody2(Clone)", "DeadBody(Clone)"));
        Assert.Equal(health.transform.position, body.transform.position);
        // Ten more spawns still leave ten Zombie clones in all, so the dead one was returned to
        // the pool and reused.
        for (int i = 0; i < 10; i++) Zombie(-14 + i, -10);   // it went back to the pool of ten: none added
        Assert.Equal(10, EngineHost.SceneObjects().Count(g => g.name == "Zombie(Clone)"));
    }

    [Fact]
    public void Damage_TheKnifeTimesTheGlobalMultiplier()
    {
        GlobalDamageManager.Instance.damageMultiplier = 2f;
        Do("mouse", "6", "0");
        GameObject zombie = Zombie(2.2f, 0);
        zombie.GetComponentInChildren<EnemyHealth>().SetHealth(200f);
        // The knife stays out while the zombie walks in; 200 - 10 x 2 = 180 means exactly one hit
        // in 1.2 s.
        Do("hold", "mouse1", "1.2");                      // the zombie walks onto the knife
        Assert.Equal(180f, Health(zombie));               // Knife 10 x 2
    }

    [Fact]
    public void DeathPaths_AILogicRequeuesTheEnemy_EnemyPoolGrowsWhenEmpty_CorpsesReturnAfterTheirLifetime()
    {
        // Only existing DeadBody2 clones get the short lifetime, so the corpse used below must be
        // one of these pooled bodies.
        foreach (GameObject b in EngineHost.SceneObjects().Where(g => g.name == "DeadBody2(Clone)"))
            b.GetComponent<DeadBodyAutoReturn>().lifetimeSeconds = 0.5f;
        GameObject[] ten = Enumerable.Range(0, 10).Select(i => Zombie(-14 + i, -10)).ToArray();   // the whole pool
        EngineHost.Frame();
        GameObject dying = ten[3];
        var logic = dying.GetComponent<AILogicManager>();
        // Set before the frame so the death path runs during that frame.
        logic.testSpawn = true;                           // the inspector toggle runs the death path
        EngineHost.Frame();
        Assert.False(dying.activeSelf);
        GameObject body = Assert.Single(Active("DeadBody2(Clone)"));
        Assert.Equal(logic.deadTransform.position, body.transform.position);
        Assert.Same(dying, Zombie(5, -10));               // re-queued, so reused
        // The pool is empty again after the reuse, so the next spawn creates an eleventh zombie.
        Assert.DoesNotContain(Zombie(6, -10), ten);       // empty: grows
        Assert.Equal(11, EngineHost.SceneObjects().Count(g => g.name == "Zombie(Clone)"));
        // 0.6 s is longer than the corpse's 0.5 s lifetime.
        EngineHost.Run(0.6f);
        Assert.False(body.activeSelf);                    // the corpse went back after its lifetime
        // The zombie is still active, so the single toggle did not kill it again on later frames.
        Assert.True(dying.activeSelf);                    // one toggle, one death
    }
}
