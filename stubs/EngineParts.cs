// Stand-in for the rest of the Unity engine that the scripts call: Time, Application, PlayerPrefs,
// Resources, WWW, Debug, audio, particles, animation, physics bodies and contacts, renderers,
// Social (nobody signed in), the UI components and UnityAction. Nothing is drawn or played: what
// is asked of audio, particles and animators is remembered and logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get { return Engine.Step; } }
        public static float timeScale { get; set; }
        public static float timeSinceLevelLoad { get { return time - timeSinceLevelLoadStart; } }

        /// <summary>The device's own clock, which a speed-hack tool does not touch.</summary>
        public static float realtimeSinceStartup { get; private set; }

        /// <summary>The game's clock without timeScale: a speed-hack tool makes it outrun the device clock.</summary>
        public static float unscaledTime { get; private set; }

        internal static float timeSinceLevelLoadStart;

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = unscaledTime = timeSinceLevelLoadStart = 0;
            timeScale = 1;
        }

        internal static void Advance(float step, float speedHack)
        {
            realtimeSinceStartup += step;
            unscaledTime += step * speedHack;
            // deltaTime here is the fixed step on every frame, scaled by timeScale and the
            // speed-hack factor, where Unity measures the real length of each frame.
            deltaTime = step * timeScale * speedHack;
            time += deltaTime;
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        public static void LoadLevel(string name) { Engine.pendingLevel = name; }

        /// <summary>
        /// This only logs the URL, unlike Unity, which opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    /// <summary>In memory; Save writes them to the file named by Path, Load reads it back.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static string Path;

        internal static void Reset() { values = new Dictionary<string, object>(); }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void Save()
        {
            if (Path == null)
                return;
            File.WriteAllLines(Path, values.Select(p => p.Value.GetType().Name + "\t" + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }

        public static void Load()
        {
            if (Path == null || !File.Exists(Path))
                return;
            foreach (string[] f in File.ReadAllLines(Path).Select(l => l.Split('\t')).Where(f => f.Length == 3))
            {
                string v = Uri.UnescapeDataString(f[2]);
                values[Uri.UnescapeDataString(f[1])] = f[0] == "Int32" ? int.Parse(v) : f[0] == "Single" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
            }
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> registry = new Dictionary<string, Object>();

        /// <summary>The host puts its prefabs and blank placeholders here.</summary>
        public static void Add(Object asset) { registry[asset.name] = asset; }

        public static T Load<T>(string path) where T : Object
        {
            Object o;
            return registry.TryGetValue(path, out o) ? o as T : null;
        }
    }

    /// <summary>A real HTTP GET on the URL as written, through the machine's HTTP proxy setting.</summary>
    public class WWW
    {
        static HttpClient client;
        readonly Task<string> request;
        string result;

        public readonly string url;
        public string error { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            if (client == null)
                client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            request = client.GetStringAsync(url);
        }

        public string text { get { Wait(); return result ?? string.Empty; } }

        internal void Wait()
        {
            if (result != null || error != null)
                return;
            try { result = request.GetAwaiter().GetResult(); }
            catch (Exception e) { error = e.Message; Debug.Log("WWW " + url + ": " + error); }
        }
    }

    public static class Debug
    {
        static void Write(string line)
        {
            Engine.Logs.Add(line);
            Engine.Output.WriteLine(line);
        }

        public static void Log(object message) { Write(message + string.Empty); }
        public static void LogError(object message) { Write("Error: " + message); }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            Debug.Log("sound " + (clip ? clip.name : "(none)") + " volume " + volume);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public int playCount;

        public void Play() { isPlaying = true; playCount++; Debug.Log("particles " + name + " play"); }
        public void Stop() { isPlaying = false; Debug.Log("particles " + name + " stop"); }
    }

    public class Animator : Behaviour
    {
        public string state;

        public void CrossFade(string stateName, float transitionDuration) { state = stateName; Debug.Log("animator " + name + " " + stateName); }
        public void Play(int stateNameHash) { state = stateNameHash + string.Empty; Debug.Log("animator " + name + " play " + stateNameHash); }
    }

    /// <summary>Keeps its fields; nothing moves by itself.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, centerOfMass;
        public bool isKinematic, useGravity = true;
        public float mass = 1;

        /// <summary>
        /// The velocity changes at once here, even on a kinematic body; Unity applies the force at
        /// the next physics step and ignores forces on kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
    }

    public class BoxCollider : Collider { }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public readonly GameObject gameObject;
        public readonly Collider collider;
        public readonly ContactPoint[] contacts;

        internal Collision(GameObject other, Collider collider, Vector3 point)
        {
            gameObject = other;
            this.collider = collider;
            contacts = new[] { new ContactPoint { point = point } };
        }

        public Transform transform { get { return gameObject.transform; } }
    }

    public static class Physics
    {
        /// <summary>The enabled colliders of active objects on the masked layers within the radius.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            // Distance is measured from each collider's transform position rather than from the
            // collider's shape as in Unity, so a large collider whose centre lies outside the
            // radius is missed.
            return Engine.objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
                .SelectMany(o => o.components.OfType<Collider>())
                .Where(c => c.enabled && Vector3.Distance(c.transform.position, position) <= radius).ToArray();
        }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class Camera : Behaviour { }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class LocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("Social: nobody is signed in");
            callback(false);
        }
    }

    /// <summary>The sign-in stand-in: nobody is signed in.</summary>
    public static class Social
    {
        public static readonly LocalUser localUser = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: score " + score + " not reported, nobody is signed in");
            callback(false);
        }

        public static void ShowLeaderboardUI() { Debug.Log("Social: the leaderboard shows nothing, nobody is signed in"); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}
