// Enemy spit, windows, player health, sound and captures in SampleScene, and the rules
// they rest on.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;
using Xunit;

public class WorldTests : GameTest
{
    static PlayerHealth Health => Player.GetComponent<PlayerHealth>();

    // Runs frames until the condition holds (or the time is up); returns the game time then.
    static float RunUntil(Func<bool> done, float seconds)
    {
        // Allows seconds x 60 frames, a 60 fps budget, and checks the condition before each frame;
        // the returned Time.time is when the condition first held or the budget ran out.
        for (int i = 0; i < seconds * 60 && !done(); i++) EngineHost.Frame();
        return Time.time;
    }

    // ---------------------------------------------------------------- 19. Enemy spit
    [Fact]
    public void EnemySpitsPooledSlimeBallAtPlayerAfterInterval()
    {
        Do("spawn", "Zombie", "-12", "8");
        GameObject zombie = Active("Zombie(Clone)").Single();
        // Waits up to 13 s for the first spit; the test expects it at about 12 s after the spawn.
        float t = RunUntil(() => Active("SlimeBall(Clone)").Any(), 13);
        Assert.InRange(t, 11.9f, 12.2f);
        GameObject ball = Active("SlimeBall(Clone)").Single();
        Vector2 toPlayer = ((Vector2)(Player.transform.position - zombie.transform.position)).normalized;
        Vector2 v = ball.GetComponent<Rigidbody2D>().velocity;
        // The dot product with the unit direction is the speed along the line to the player, so
        // 2.95 to 3.05 means about 3 and aimed at the player.
        Assert.InRange(Vector2.Dot(v, toPlayer), 2.95f, 3.05f); // shootForce 3, straight at the player
        Assert.Equal("enemy_spit", zombie.GetComponentInChildren<Animator>().CurrentState);
        // The ball goes inactive when it hits; one hit takes health from 100 to 75.
        RunUntil(() => !ball.activeSelf, 2);
        Assert.Equal(75f, Health.health, 1);
    }

    [Fact]
    public void SpitPoolGrowsWhenEmptyAndReusesReturnedBalls()
    {
        var pool = EnemyProjectilePool.Instance;
        var far = new Vector3(-15, -10, 0);
        // Asks for one more ball than the pool holds, so the last Spawn must create a new one.
        var balls = Enumerable.Range(0, pool.poolSize + 1).Select(_ => pool.Spawn(far, Quaternion.identity)).ToList();
        // Distinct plus activeSelf means all poolSize + 1 are different objects and all live.
        Assert.Equal(pool.poolSize + 1, balls.Distinct().Count(g => g.activeSelf));
        pool.Return(balls[3]);
        Assert.False(balls[3].activeSelf);
        // A returned ball is handed out again before any new one is made.
        Assert.Same(balls[3], pool.Spawn(far, Quaternion.identity));
    }

    // ---------------------------------------------------------------- 20. Windows
    [Fact]
    public void WindowLosesABoardASecondWhileTouchedThenOpens()
    {
        var window = Get<Repair>("Window");
        var shoot = Named("WindowZombie").GetComponent<EnemyShoot>();
        RunUntil(() => window.isEnemy2, 5);
        Assert.False(shoot.enabled); // the linked enemy stops spitting while at the window
        Do("wait", "2.5");
        // After 2.5 s of contact, two boards are gone at one a second and board 3 still stands.
        Assert.Equal(2f, window.hitTimes2);
        Assert.True(Named("windowrep3").activeSelf);
        Do("wait", "3");
        // After 5.5 s all five boards are gone, so the solid collider is off and only the player
        // collider is left.
        Assert.Equal(5f, window.hitTimes2);
        Assert.False(Named("SolidCol").activeSelf);
        Assert.True(Named("PlayerCol").activeSelf);
        Assert.DoesNotContain(Enumerable.Range(1, 5), i => Named("windowrep" + i).activeSelf);
        Assert.True(shoot.enabled);
        Do("wait", "1.5");
        Assert.Equal(5f, window.hitTimes2); // counting stops once open
        // With the boards gone, the zombie passes through below y 15.
        Assert.True(Named("WindowZombie").transform.position.y < 15f); // through the window
    }

    [Fact]
    public void WindowKeepsItsBoardsAndReenablesSpitWhenTheEnemyLeaves()
    {
        var window = Get<Repair>("Window");
        GameObject zombie = Named("WindowZombie");
        RunUntil(() => window.isEnemy2, 5);
        Do("wait", "2.5");
        // Pulled away from the window after two boards, to a point above it.
        zombie.transform.position = new Vector3(-4, 19, 0);
        Do("wait", "1.5");
        Assert.False(window.isEnemy2);
        Assert.True(zombie.GetComponent<EnemyShoot>().enabled);
        // The count keeps its 2, and the window stays solid.
        Assert.Equal(2f, window.hitTimes2);
        Assert.True(Named("SolidCol").activeSelf);
    }

    // ---------------------------------------------------------------- 21. Player health
    [Fact]
    public void EnemyContactKillsPlayerThenGameFreezesAndCameraZoomsIn()
    {
        var ppc = Camera.main.GetComponent<PixelPerfectCamera>();
        Do("spawn", "Zombie", "1.5", "0");
        RunUntil(() => Health.health < 100, 3);
        // The first contact tick costs 10.
        Assert.Equal(90f, Health.health);
        Do("wait", "0.75");
        Assert.Equal(80f, Health.health); // 10 every half second
        // Death freezes the game by setting timeScale to 0.
        RunUntil(() => Time.timeScale == 0f, 5);
        Assert.Equal(0f, Health.health);
        Assert.Equal(0f, Time.timeScale);
        float frozenAt = Time.time;
        Do("wait", "1");
        // Time.time is frozen, so the zoom from its start up to 64 must be driven by unscaled
        // time: partway at 1 s, done by 2.2 s.
        Assert.InRange(ppc.assetsPPU, 40, 56); // zooming on unscaled time
        Do("wait", "1.2");
        Assert.Equal(64, ppc.assetsPPU);
        Assert.Equal(frozenAt, Time.time);
        Assert.Equal(0f, Health.health);
    }

    [Fact]
    public void SpitHurtsOnceAndHealthRegeneratesOnlyAfterPauseFasterWithRegenStew()
    {
        // Spawned right on the player, so it overlaps at once.
        GameObject ball = EnemyProjectilePool.Instance.Spawn(Player.transform.position, Quaternion.identity);
        Do("wait", "0.5");
        Assert.Equal(75f, Health.health); // once, not every frame it overlaps
        Assert.False(ball.activeSelf);
        Do("wait", "2.2");
        Assert.Equal(75f, Health.health); // no regeneration during the 3 s pause
        Do("wait", "1.3");
        // 4 s in, with the 3 s pause counted from the hit, leaves about 1 s of regeneration at 10
        // a second, so about 85.
        Assert.InRange(Health.health, 83f, 87f); // 10 a second after the pause
        Health.ApplyRegenStewPerk();
        Do("wait", "0.5");
        // 0.5 s at 20 a second adds about 10, so about 95.
        Assert.InRange(Health.health, 93f, 97f); // 20 a second with the perk
        Do("wait", "0.5");
        // Another 0.5 s would pass 100, so the value stops at the maximum.
        Assert.Equal(100f, Health.health); // capped at max
    }

    [Fact]
    public void ContactTicksOncePerHalfSecondWhateverTheNumberOfEnemiesAndStopsWhenApart()
    {
        // Two zombies touch the player from both sides at once.
        Do("spawn", "Zombie", "1.2", "0");
        Do("spawn", "Zombie", "-1.2", "0");
        RunUntil(() => Health.health < 100, 3);
        Do("wait", "0.75");
        // 80 after the first tick and 0.75 s more is the same as with one zombie, so ticks are
        // counted per player, not per enemy.
        Assert.Equal(80f, Health.health);
        // Moved well away from both zombies; health must stay 80.
        Player.transform.position = new Vector3(0, -10, 0);
        Do("wait", "1.5");
        Assert.Equal(80f, Health.health);
    }

    // ---------------------------------------------------------------- 22. Sound
    [Fact]
    public void PooledUnlockSoundOceanWavesFadeInAndWaveChainRolls()
    {
        WalkTo(8.8f, 0);
        // Pressing e at the door plays door_unlock through the enemy audio pool, which both the
        // status text and the pooled sources show.
        Do("press", "e");
        Assert.Contains("door_unlock", Do("status").Split('\n').Single(l => l.StartsWith("Sounds:")));
        Assert.Contains(EnemyAudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "door_unlock");
        WalkTo(12, 0);
        WalkTo(15, -9);
        // After 2.6 s on the shore the ocean sound has faded in to 0.60.
        Do("wait", "2.6");
        Assert.Contains("ocean_waves (volume 0.60)", Do("status"));
        // "Segment2: (13.80, 13.80) angle 15.0 sprite Segment2": the heights, the chain standing at y 13
        float[] Heights() => Enumerable.Range(0, 5).Select(i => float.Parse(Do("show", "Segment" + i).Split(", ", 2)[1].Split(')')[0], System.Globalization.CultureInfo.InvariantCulture) - 13f).ToArray();
        float[] ys = Heights();
        Assert.All(ys, y => Assert.InRange(y, -0.81f, 0.81f));               // within the wave height, 0.8, to two decimals
        Assert.Contains(ys, y => y < 0f);                                    // and below the line where the sine is negative
        Assert.True(ys.Distinct().Count() >= 3);         // neighbours at different heights, but for a pair the crest passes between
        Do("wait", "0.15");                              // the segments' phases stand a fifth of a cycle apart; this is 0.225 of one
        float[] later = Heights();
        // Compares the index of the highest segment before and after the wait.
        Assert.NotEqual(Array.IndexOf(ys, ys.Max()), Array.IndexOf(later, later.Max()));   // the crest moves on
    }

    [Fact]
    public void AudioPoolReusesOldestWhenAllPlayButPrefersAFreeSource()
    {
        var sources = EnemyAudioManager.Instance.GetComponentsInChildren<AudioSource>();
        var clips = Enumerable.Range(0, sources.Length)
            .Select(i => AudioClip.Create("s" + i, (int)((i == 10 ? 0.5f : 10f) * 44100), 1, 44100, false)).ToList();
        // One clip per source, so every source ends up busy.
        foreach (AudioClip c in clips) EnemyAudioManager.Instance.PlaySound(c, Vector3.zero);
        AudioSource Holding(AudioClip c) => sources.Single(s => s.clip == c);
        AudioSource oldest = Holding(clips[0]), second = Holding(clips[1]), third = Holding(clips[2]), shortOne = Holding(clips[10]);
        Assert.All(sources, s => Assert.True(s.isPlaying));
        var x = AudioClip.Create("x", 44100, 1, 44100, false);
        // With every source playing, the new clip takes the source that started first.
        EnemyAudioManager.Instance.PlaySound(x, Vector3.zero);
        Assert.Same(x, oldest.clip);
        Assert.True(oldest.isPlaying);
        // The next one takes the source that is now oldest, the one holding clip 1.
        EnemyAudioManager.Instance.PlaySound(AudioClip.Create("y", 44100, 1, 44100, false), Vector3.zero);
        Assert.Equal("y", second.clip.name);
        Do("wait", "0.6"); // s10 has ended
        // Clip 10 ended after 0.5 s, so z goes to its free source rather than the third-oldest,
        // which keeps playing.
        EnemyAudioManager.Instance.PlaySound(AudioClip.Create("z", 44100, 1, 44100, false), Vector3.zero);
        Assert.Equal("z", shortOne.clip.name);
        Assert.Same(clips[2], third.clip);
        Assert.True(third.isPlaying);
    }

    [Fact]
    public void OceanWavesFadeBackOutFromWhereTheyAreWithoutRestarting()
    {
        var ocean = Named("Ocean").GetComponent<AudioSource>();
        Player.transform.position = new Vector3(15, -10, 0);
        // About halfway into the fade, which took about 2.6 s to reach 0.60 in the earlier test.
        Do("wait", "1.25");                         // part of the way in
        float reached = ocean.volume;
        Player.transform.position = new Vector3(15, 2, 0);
        Do("wait", "0.1");
        // A drop of 0.01 to 0.05 in 0.1 s means the fade starts from the current volume, not from
        // full and not by jumping to 0.
        Assert.InRange(ocean.volume, reached - 0.05f, reached - 0.01f); // fades down from where it was
        Time.timeScale = 0f; // fades run on unscaled time, also while the game is frozen
        Do("wait", "2.6");
        Assert.Equal(0f, ocean.volume);
        // The fade takes the volume to 0 without stopping the source.
        Assert.True(ocean.isPlaying);
    }

    // ---------------------------------------------------------------- 23. Captures
    static void InTempFolder(Action body)
    {
        // The "N" format gives a Guid with no dashes, so each run gets its own folder.
        string dir = Path.Combine(Path.GetTempPath(), "world-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string old = Directory.GetCurrentDirectory();
        try
        {
            // Captures are written relative to the working directory, so they land in the
            // temporary folder.
            Directory.SetCurrentDirectory(dir);
            Do("scene", "SampleScene"); // the capture object starts here
            body();
        }
        finally
        {
            // Runs even if the body throws, so later tests keep the old working directory; Delete
            // with true removes the capture files too.
            Directory.SetCurrentDirectory(old);
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// Paths are relative to the current directory and sorted by name, so the frame order matches
    /// the numbering.
    /// </summary>
    static string[] GifFrames() => Directory.GetFiles("Captures/GIF").Select(Path.GetFileName).OrderBy(n => n).ToArray();

    [Fact]
    public void FSavesScreenshotAndF5CapturesOneNumberedFrameAFrameUntilPressedAgain()
    {
        InTempFolder(() =>
        {
            Do("press", "f");
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes("screenshot.png").Take(4));
            Do("press", "f5");
            EngineHost.Frame();
            EngineHost.Frame();
            Do("press", "f5");
            Do("wait", "0.1");
            // Between the two F5 presses, four frames are saved, with four-digit numbers from
            // 0000.
            Assert.Equal(Enumerable.Range(0, 4).Select(i => $"gif_frame_{i:D4}.png"), GifFrames());
        });
    }

    [Fact]
    public void SecondGifCaptureContinuesTheNumbering()
    {
        InTempFolder(() =>
        {
            // Two captures one after another, each a start and a stop.
            Do("press", "f5");
            Do("press", "f5");
            Do("press", "f5");
            Do("press", "f5");
            // The second capture's frames follow on as 0002 and 0003 instead of overwriting 0000.
            Assert.Equal(new[] { "gif_frame_0000.png", "gif_frame_0001.png", "gif_frame_0002.png", "gif_frame_0003.png" }, GifFrames());
        });
    }
}
