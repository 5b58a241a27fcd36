// Stand-in for the game engine (Unity): camera, sprites, animation and sound. Nothing is drawn or
// heard; each keeps the state that the scripts read. A plain stand-in written for this project,
// not the engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // With a PixelPerfectCamera the view is 360 pixels high at its pixels per unit, so a lower PPU
        // shows more; without one it is 10 units high.
        float HalfHeight
        {
            get
            {
                var ppc = GetComponent<U2D.PixelPerfectCamera>();
                return ppc != null && ppc.assetsPPU > 0 ? 180f / ppc.assetsPPU : 5f;
            }
        }
        public float ViewHeight => HalfHeight * 2f;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2f * HalfHeight / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2f * HalfHeight / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, 0);
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => state == name;
    }

    /// <summary>
    /// States by name with their clips' lengths; a state other than the entry one goes back to the
    /// entry state when its clip has played once.
    /// </summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, float> clipLengths = new Dictionary<string, float>();
        public string entryState = "Idle";
        string state;
        float stateTime;
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public string CurrentState => state ?? entryState;
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        // Playing the state that is already playing keeps it where it is.
        public void Play(string stateName)
        {
            if (CurrentState == stateName) return;
            state = stateName;
            stateTime = 0f;
        }
        float Length => clipLengths.TryGetValue(CurrentState, out float l) && l > 0 ? l : 1f;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = CurrentState, normalizedTime = stateTime / Length };
        internal void Advance(float dt)
        {
            if (!enabled) return;
            stateTime += dt;
            if (CurrentState != entryState && stateTime / Length > 1.0001f) { state = entryState; stateTime = 0f; }
        }
        internal override Component CloneShallow()
        {
            var a = (Animator)base.CloneShallow();
            a.clipLengths = new Dictionary<string, float>(clipLengths);
            a.floats = new Dictionary<string, float>();
            return a;
        }
    }

    public class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public enum AudioRolloffMode { Logarithmic }

    /// <summary>Plays for the clip's length over the pitch, on unscaled time.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
        public bool loop, playOnAwake = true, bypassEffects, bypassListenerEffects, bypassReverbZones;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        double playEnd = -1;
        readonly List<(AudioClip clip, double end)> oneShots = new List<(AudioClip, double)>();

        static double Now => UnscaledClock.now;
        public bool isPlaying => clip != null && (loop ? playEnd >= 0 : Now < playEnd) || oneShots.Any(s => Now < s.end);
        public void Play() { playEnd = clip == null ? -1 : Now + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f); }
        public void Stop() { playEnd = -1; oneShots.Clear(); }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c != null) oneShots.Add((c, Now + c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f)));
        }
        // What the speakers would play now, for the host's status line.
        public IEnumerable<AudioClip> Playing => (clip != null && (loop ? playEnd >= 0 : Now < playEnd) ? new[] { clip } : new AudioClip[0])
            .Concat(oneShots.Where(s => Now < s.end).Select(s => s.clip));
    }

    internal static class UnscaledClock
    {
        internal static double now;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    /// <summary>Stores its exposed parameters.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.U2D
{
    public class PixelPerfectCamera : Behaviour
    {
        public int assetsPPU = 32;
    }
}
