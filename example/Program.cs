// The start: registers the scenes, loads the main menu, then runs the game from typed commands,
// one a line (see README). A frame is 1/60 s.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        int seed = 0;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
        EngineHost.Reset(seed);
        Scenes.Register();
        EngineHost.LoadScene("MainMenu");
        EngineHost.Frame();
        Console.WriteLine("Commands: wait S, press KEY, hold KEY+KEY S, mouse X Y, click N, scroll D, ui NAME, select NAME I, slide NAME V, spawn TAG X Y, scene NAME, status, show NAME, quit");
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            if (w[0] == "quit") break;
            try { Console.Write(Command(w)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? " + line);
            }
        }
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static KeyCode Key(string s) => s.ToLowerInvariant() == "shift" ? KeyCode.LeftShift : Enum.Parse<KeyCode>(s, true);
    static GameObject Named(string name) => EngineHost.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy)
        ?? throw new ArgumentException("no object " + name);

    // Runs one command and returns what it has to say.
    public static string Command(params string[] w)
    {
        switch (w[0])
        {
            case "wait": EngineHost.Run(F(w[1])); break;
            case "press": Tap(Key(w[1])); break;
            case "hold":
                KeyCode[] keys = w[1].Split('+').Select(Key).ToArray();
                foreach (KeyCode k in keys) Input.SetKey(k, true);
                EngineHost.Run(F(w[2]));
                foreach (KeyCode k in keys) Input.SetKey(k, false);
                EngineHost.Frame();
                break;
            case "mouse": Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(F(w[1]), F(w[2]), 0))); break;
            case "click": for (int i = 0; i < int.Parse(w[1]); i++) Tap(KeyCode.Mouse0); break;
            case "scroll": Input.SetScroll(F(w[1])); EngineHost.Frame(); break;
            case "ui":
                GameObject target = Named(w[1]);
                if (target.GetComponent<Button>() is Button b) b.onClick.Invoke();
                else if (target.GetComponent<IPointerClickHandler>() is IPointerClickHandler h) h.OnPointerClick(new PointerEventData { position = target.transform.position });
                else throw new ArgumentException("nothing to click on " + w[1]);
                EngineHost.Frame();
                break;
            case "select": Named(w[1]).GetComponent<TMP_Dropdown>().value = int.Parse(w[2]); EngineHost.Frame(); break;
            case "slide": Named(w[1]).GetComponent<Slider>().value = F(w[2]); EngineHost.Frame(); break;
            case "spawn": EnemyPool.Instance.SpawnFromPool(w[1], new Vector3(F(w[2]), F(w[3]), 0), Quaternion.identity); break;
            case "scene": EngineHost.LoadScene(w[1]); EngineHost.Frame(); break;
            case "status": return Status();
            case "show": return string.Concat(EngineHost.SceneObjects().Where(g => g.name == w[1] && g.activeInHierarchy).Select(Show));
            default: throw new ArgumentException(w[0]);
        }
        return "";
    }

    static void Tap(KeyCode k)
    {
        Input.SetKey(k, true);
        EngineHost.Frame();
        Input.SetKey(k, false);
        EngineHost.Frame();
    }

    // What the screen shows: the texts, the weapon icon, the sounds playing and the player.
    public static string Status()
    {
        var s = new System.Text.StringBuilder($"[{EngineHost.ActiveScene} at {Time.time:F2}s]\n");
        var live = EngineHost.SceneObjects().Where(g => g.activeInHierarchy).ToList();
        foreach (TMP_Text t in live.SelectMany(g => g.GetComponents<TMP_Text>()).Where(t => t.enabled && t.text != ""))
            s.Append($"{t.name}: {System.Text.RegularExpressions.Regex.Replace(t.text, "<[^>]*>", "").Replace("\n", " | ")}\n");
        foreach (Image i in live.Select(g => g.GetComponent<Image>()).Where(i => i != null && i.name == "WeaponIcon"))
            s.Append($"WeaponIcon: {i.sprite?.name}\n");
        var sounds = live.SelectMany(g => g.GetComponents<AudioSource>()).SelectMany(a => a.Playing.Select(c => a.volume < 1f ? $"{c.name} (volume {a.volume:F2})" : c.name));
        s.Append("Sounds: " + string.Join(", ", sounds) + "\n");
        foreach (AudioMixer mixer in EngineHost.SceneObjects().Select(g => g.GetComponent<OptionsController>()).Where(o => o != null && o.audioMixer != null).Select(o => o.audioMixer).Distinct())
        {
            var held = new[] { "MusicVolume", "SFXVolume", "EnvironmentVolume" }.Select(p => mixer.GetFloat(p, out float db) ? $"{p} {db:F2} dB" : null);
            s.Append("Mixer: " + string.Join(", ", held.Where(h => h != null)) + "\n");
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
            s.Append($"Player: {(Vector2)player.transform.position} health {player.GetComponent<PlayerHealth>().health:F0} stamina {player.GetComponent<PlayerPhysics>().stamina:F0} view {Camera.main.ViewHeight:F1}\n");
        return s.ToString();
    }

    // Where an object stands and what it draws: its SpriteRenderer's sprite or its Image's.
    static string Show(GameObject g)
    {
        var renderer = g.GetComponent<SpriteRenderer>();
        var image = g.GetComponent<Image>();
        Vector3 p = g.transform.position, up = g.transform.up;
        double angle = (Math.Round(Mathf.Atan2(-up.x, up.y) * Mathf.Rad2Deg, 1) + 360) % 360;
        bool hidden = renderer != null ? !renderer.enabled : image != null && !image.enabled;
        return $"{g.name}: ({p.x:F2}, {p.y:F2}) angle {angle:F1} sprite {(renderer != null ? renderer.sprite : image?.sprite)?.name}{(hidden ? " hidden" : "")}\n";
    }
}
