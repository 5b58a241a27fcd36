// Shared start for the tests: each test loads a scene as the example builds it and drives it with
// the example's typed commands through the stand-in's input and frame loop.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    protected GameTest(string scene = "SampleScene", int seed = 1)
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".txt");
        File.Delete(PlayerPrefs.FilePath);
        PlayerPrefs.Reload();
        EngineHost.Reset(seed);
        Scenes.Register();
        EngineHost.LoadScene(scene);
        EngineHost.Frame();
    }

    // One typed command, as at the example's prompt, e.g. Do("hold", "d", "1").
    protected static string Do(params string[] command) => Program.Command(command);

    protected static GameObject Named(string name) => EngineHost.SceneObjects().First(g => g.name == name);
    protected static T Get<T>(string name) => Named(name).GetComponent<T>();
    protected static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    protected static string TextOf(string name) => Get<TMPro.TMP_Text>(name).text;
    protected static GameObject[] Active(params string[] names) => EngineHost.SceneObjects().Where(g => names.Contains(g.name) && g.activeInHierarchy).ToArray();
    protected static Bank Bank => Player.GetComponent<Bank>();
    protected static string Prompt => Get<TMPro.TMP_Text>("PromptText").enabled ? TextOf("PromptText") : "";
    protected static string Icon => Get<UnityEngine.UI.Image>("WeaponIcon").sprite?.name;
    protected static string S(float v) => v.ToString(CultureInfo.InvariantCulture);

    // A private field's value; fields are set through Scenes.Set, as the example's scenes do.
    protected static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    protected static GameObject Zombie(float x, float y)
    {
        Do("spawn", "Zombie", S(x), S(y));
        return Active("Zombie(Clone)").First(g => g.transform.position == new Vector3(x, y, 0));
    }

    // Walks the player with WASD, one frame at a time, until it stands near the point.
    protected static void WalkTo(float x, float y, float seconds = 10f)
    {
        var keys = new[] { KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D };
        for (int i = 0; i < seconds * 60; i++)
        {
            Vector2 d = new Vector2(x, y) - (Vector2)Player.transform.position;
            if (d.magnitude < 0.2f) break;
            Input.SetKey(KeyCode.W, d.y > 0.1f);
            Input.SetKey(KeyCode.S, d.y < -0.1f);
            Input.SetKey(KeyCode.D, d.x > 0.1f);
            Input.SetKey(KeyCode.A, d.x < -0.1f);
            EngineHost.Frame();
        }
        foreach (KeyCode k in keys) Input.SetKey(k, false);
        EngineHost.Frame();
    }
}
