// Stand-in for the game engine (Unity): time, input, logging, application, screen, settings,
// scenes and screen captures. A plain stand-in written for this project, not the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)timeAsDouble;
        public static double timeAsDouble { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here, while in Unity fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static float fixedAccumulator;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            UnscaledClock.now += dt;
            deltaTime = dt * timeScale;
            timeAsDouble += deltaTime;
        }
        internal static void Reset()
        {
            timeAsDouble = UnscaledClock.now = 0; deltaTime = unscaledDeltaTime = fixedAccumulator = 0; timeScale = 1f; frameCount = 0;
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Apart from the mouse buttons, these numbers are not Unity's (there Space is 32), so only
        /// the names match.
        /// </summary>
        None, Space, LeftShift, LeftArrow, RightArrow, F, F5, A, C, D, E, R, S, W,
        Mouse0 = 323, Mouse1
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static float scroll;
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        /// <summary>
        /// Any other axis gives 0 here, while Unity's Horizontal and Vertical axes follow the keys.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0f;

        // Set by the host before a frame; a change shows as down or up for that one frame.
        public static void SetKey(KeyCode k, bool pressed)
        {
            if (pressed && held.Add(k)) down.Add(k);
            if (!pressed && held.Remove(k)) up.Add(k);
        }
        public static void SetMousePosition(Vector3 screenPoint) { mousePosition = screenPoint; }
        public static void SetScroll(float delta) { scroll = delta; }
        internal static void EndFrame() { down.Clear(); up.Clear(); scroll = 0f; }
        internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static readonly List<string> OpenedUrls = new List<string>();
        // Prints the address and opens nothing.
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("Open URL: " + url);
        }
        /// <summary>
        /// Only sets a flag that the host reads, whereas a built Unity player closes the
        /// application.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application quit");
            EngineHost.QuitRequested = true;
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, Windowed }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        // The monitor lists each size twice, once per refresh rate.
        public static Resolution[] resolutions { get; } = new[] { (1280, 720), (1600, 900), (1920, 1080) }
            .SelectMany(s => Enumerable.Repeat(new Resolution { width = s.Item1, height = s.Item2 }, 2)).ToArray();
        // In a window, currentResolution is the desktop's, and width and height the window's.
        static readonly Resolution desktop = new Resolution { width = 1920, height = 1080 };
        static Resolution size;
        public static Resolution currentResolution => fullScreenMode == FullScreenMode.Windowed ? desktop : size;
        public static FullScreenMode fullScreenMode { get; set; }
        public static int width => size.width;
        public static int height => size.height;
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            size = new Resolution { width = w, height = h };
            fullScreenMode = mode;
        }
        internal static void Reset() { SetResolution(desktop.width, desktop.height, FullScreenMode.FullScreenWindow); }
        static Screen() { Reset(); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    /// <summary>Kept in a file, so settings outlast a run.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = "PlayerPrefs.txt";
        static Dictionary<string, string> values;
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
                    }
                return values;
            }
        }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// A stored value that is not a whole number, such as one saved with SetFloat, makes
        /// int.Parse throw here, where Unity gives the fallback when the stored type differs.
        /// </summary>
        public static int GetInt(string key, int fallback = 0) => HasKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : fallback;
        public static float GetFloat(string key, float fallback = 0f) => HasKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : fallback;
        public static void SetInt(string key, int v) { Values[key] = v.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float v) { Values[key] = v.ToString("R", CultureInfo.InvariantCulture); }
        public static void Save() { File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value)); }
        // Forgets what was read, so the file is read again (a new run).
        public static void Reload() { values = null; }
    }

    public static class ScreenCapture
    {
        // Writes a blank PNG of the screen's size.
        public static void CaptureScreenshot(string filename)
        {
            // The file is written at once here, while Unity writes it after the frame has
            // rendered.
            int w = Screen.width, h = Screen.height;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * 3];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            using var f = File.Create(filename);
            f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, w); BigEndian(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 2;
            Chunk(f, "IHDR", ihdr);
            Chunk(f, "IDAT", raw.ToArray());
            Chunk(f, "IEND", new byte[0]);
        }
        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = 0xffffffff;
            foreach (byte b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(head); s.Write(data); s.Write(tail);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Within a frame the scene changes at the frame's end, as in the engine.
        public static void LoadScene(string sceneName)
        {
            EngineHost.ActiveScene = sceneName;
            if (Engine.inFrame) Engine.pendingScene = sceneName;
            else Engine.LoadNow(sceneName);
        }
    }
}
