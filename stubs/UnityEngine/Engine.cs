// Stand-in for Unity's engine (not Unity itself): the player loop as host entry points (launch, frames,
// keys, mouse, pointer, clicks, the texts on screen), and Time, Input, Camera, SceneManager,
// PlayerPrefs, JsonUtility, Debug, Resources and Application. It draws nothing and plays no sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: what Unity's player loop and the user's devices do.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        public const int ScreenWidth = 1600, ScreenHeight = 900;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        static readonly List<GameObject> pointed = new List<GameObject>();
        internal static bool sceneReload;
        /// <summary>Every clip the game played, in order (the stand-in's loudspeaker).</summary>
        public static readonly List<AudioClip> PlayedClips = new List<AudioClip>();

        /// <summary>Starts the game as a new launch: the previous one is quit, PlayerPrefs are read again and
        /// each [RuntimeInitializeOnLoadMethod] method of the game's assembly runs once.</summary>
        public static void Launch(Assembly game)
        {
            DestroyScene();
            Coroutines.Clear(); pendingDestroys.Clear(); sceneReload = false; pointed.Clear(); PlayedClips.Clear();
            Input.Reset(); PlayerPrefs.Reload(); SceneManager.Reset();
            Time.timeScale = 1;
            var methods = game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null)
                .OrderBy(x => x.a.loadType == RuntimeInitializeLoadType.AfterSceneLoad).ToList();
            foreach (var (m, _) in methods) Guard(() => m.Invoke(null, null));
        }

        /// <summary>Runs one frame of 1/60 s: Update, coroutines, LateUpdate, then the end-of-frame destroys.</summary>
        public static void Frame()
        {
            Input.BeginFrame();
            Time.Advance(FrameTime);
            // Only Update runs here: unlike Unity, there is no FixedUpdate step, and Start is
            // never sent before a behaviour's first Update.
            foreach (var b in Behaviours.ToArray()) if (Runs(b)) b.Tick(false);
            foreach (var c in Coroutines.ToArray())
            {
                if (!Coroutines.Contains(c)) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { Coroutines.Remove(c); continue; }
                // Every yielded value but the two waits, a nested Coroutine included, counts as
                // ready at the next coroutine pass, which for a coroutine started in Update is the
                // same frame. Unity waits for a nested coroutine to finish, and resumes after null
                // only in the next frame.
                bool ready = c.wait is WaitForSeconds w ? Time.time - c.since >= w.seconds
                    : c.wait is WaitForSecondsRealtime r ? Time.unscaledTime - c.since >= r.seconds : true;
                if (ready) Step(c);
            }
            foreach (var b in Behaviours.ToArray()) if (Runs(b)) b.Tick(true);
            foreach (var p in pendingDestroys.ToArray())
                if (p.due <= Time.time) { pendingDestroys.Remove(p); p.obj.DestroyNow(); }
            if (sceneReload) { sceneReload = false; DestroyScene(); SceneManager.Loaded(); }
        }
        /// <summary>Runs frames for this many seconds of real time.</summary>
        public static void Run(float seconds) { for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--) Frame(); }

        public static void KeyDown(KeyCode key) { Input.Press(key); }
        public static void KeyUp(KeyCode key) { Input.Release(key); }
        /// <summary>Sets the mouse at these pixels of the 1600x900 screen.</summary>
        public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }

        /// <summary>Clicks the first active, interactable button that shows the text, or else whose parent
        /// shows it. Returns false when there is none.</summary>
        public static bool Click(string text)
        {
            var buttons = Shown().SelectMany(g => g.components.OfType<Button>()).Where(b => b && b.enabled && b.interactable).ToList();
            // Else a button beside a label that shows the text, on the card around both.
            var button = buttons.FirstOrDefault(b => Shows(b.gameObject, text))
                ?? Shown().SelectMany(g => g.components.OfType<Text>()).Where(t => Shows(t, text) && t.transform.parent != null)
                    .SelectMany(t => buttons.Where(b => b.transform.parent == t.transform.parent)).FirstOrDefault();
            button?.onClick.Invoke();
            return button != null;
        }
        /// <summary>Points at the first active object showing the text that has a pointer handler, leaving the
        /// one pointed at before; null or no match leaves it only.</summary>
        public static bool Point(string text)
        {
            var data = new PointerEventData(null);
            foreach (var h in pointed.Where(g => g).SelectMany(g => g.components.OfType<IPointerExitHandler>()).ToList()) Guard(() => h.OnPointerExit(data));
            pointed.Clear();
            var target = text == null ? null : Shown().FirstOrDefault(g => g.components.Any(c => c is IPointerEnterHandler) && Shows(g, text));
            if (target == null) return false;
            for (var t = target.transform; t != null; t = t.parent) pointed.Add(t.gameObject);
            foreach (var h in pointed.SelectMany(g => g.components.OfType<IPointerEnterHandler>()).ToList()) Guard(() => h.OnPointerEnter(data));
            return true;
        }
        /// <summary>The texts on screen: active UI texts in hierarchy order, then world texts in the main
        /// camera's view; rich-text tags are left out as Unity renders them.</summary>
        public static List<string> ScreenTexts()
        {
            var list = Shown().SelectMany(g => g.components.OfType<Text>()).Where(t => t.enabled).Select(t => t.text).ToList();
            var cam = Camera.main;
            if (cam)
            {
                float h = cam.orthographicSize, w = h * cam.aspect; Vector3 c = cam.transform.position;
                list.AddRange(Shown().SelectMany(g => g.components.OfType<TextMesh>()).Where(t =>
                    Mathf.Abs(t.transform.position.x - c.x) <= w && Mathf.Abs(t.transform.position.y - c.y) <= h).Select(t => t.text));
            }
            return list.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => Regex.Replace(s, "</?(color|size|b|i)(=[^>]*)?>", "")).ToList();
        }

        static bool Shows(GameObject g, string text) { return Hierarchy(g).Where(x => x.activeInHierarchy).SelectMany(x => x.components.OfType<Text>()).Any(t => Shows(t, text)); }
        static bool Shows(Text t, string text) { return t.enabled && t.text != null && t.text.Contains(text); }
        static IEnumerable<GameObject> Shown() { return Objects.Where(g => g.transform.parent == null).ToList().SelectMany(Hierarchy).Where(g => g.activeInHierarchy); }
        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList()) foreach (var g in Hierarchy(child.gameObject)) yield return g;
        }
        static bool Runs(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }
        static void DestroyScene() { foreach (var g in Objects.Where(g => g.transform.parent == null).ToList()) g.DestroyNow(); }
        internal static void ScheduleDestroy(Object obj, float t) { pendingDestroys.Add((obj, Time.time + Mathf.Max(0, t))); }
        internal static void Step(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more) { Coroutines.Remove(c); return; }
            c.wait = c.routine.Current;
            c.since = c.wait is WaitForSecondsRealtime ? Time.unscaledTime : Time.time;
        }
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
    }

    /// <summary>
    /// Only these keys, numbered in order from None as 0, unlike Unity's KeyCode, which has many
    /// more keys and gives letters their ASCII codes, A being 97.
    /// </summary>
    public enum KeyCode { None, A, B, C, D, H, R, S, V, W, Alpha1, Alpha2, Alpha3, Alpha4, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static float GetAxisRaw(string axis)
        {
            if (axis == "Horizontal") return (held.Contains(KeyCode.D) || held.Contains(KeyCode.RightArrow) ? 1 : 0) - (held.Contains(KeyCode.A) || held.Contains(KeyCode.LeftArrow) ? 1 : 0);
            if (axis == "Vertical") return (held.Contains(KeyCode.W) || held.Contains(KeyCode.UpArrow) ? 1 : 0) - (held.Contains(KeyCode.S) || held.Contains(KeyCode.DownArrow) ? 1 : 0);
            throw new ArgumentException("Input Axis " + axis + " is not setup.");
        }
        internal static void Press(KeyCode key) { if (held.Add(key)) pressed.Add(key); }
        internal static void Release(KeyCode key) { held.Remove(key); }
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pressed); pressed.Clear(); }
        internal static void Reset() { held.Clear(); down.Clear(); pressed.Clear(); mousePosition = Vector3.zero; }
    }

    /// <summary>
    /// Only stored: every frame advances exactly 1/60 s whatever is set, while Unity makes the
    /// player aim for this rate.
    /// </summary>
    public static class Application { public static int targetFrameRate { get; set; } = -1; }

    public static class Debug
    {
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
    }

    public static class Resources
    {
        // The project ships no art: every load misses.
        public static T Load<T>(string path) where T : Object { return null; }
        /// <summary>
        /// Makes a new empty object named by the path, whereas Unity returns its built-in asset of
        /// that name.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() { return new T { name = path }; }
    }

    /// <summary>Kept in a JSON file: $UNITY_PLAYERPREFS, or ~/.config/unity3d/DefenseMap/prefs.json.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string Path => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is string p && p != ""
            ? p : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "DefenseMap", "prefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(Path))
                    foreach (var p in JsonDocument.Parse(File.ReadAllText(Path)).RootElement.EnumerateObject())
                        values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
                return values;
            }
        }
        /// <summary>
        /// Each Launch drops the values in memory and reads the file again, so values set without
        /// Save are lost, while Unity also writes the prefs to disk when the application quits.
        /// </summary>
        internal static void Reload() { values = null; }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.WriteAllText(Path, JsonSerializer.Serialize(Values));
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json writes public properties as well as public fields and skips private
        /// fields, whereas Unity's JsonUtility writes public fields and fields marked
        /// SerializeField but no properties.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float? fixedAspect;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get => fixedAspect ?? Engine.ScreenWidth * rect.width / (Engine.ScreenHeight * rect.height); set => fixedAspect = value; }
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        /// <summary>For an orthographic camera: the screen pixel through the viewport rect to the world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = (position.x / Engine.ScreenWidth - rect.x) / rect.width, vy = (position.y / Engine.ScreenHeight - rect.y) / rect.height;
            var offset = new Vector3((vx * 2 - 1) * orthographicSize * aspect, (vy * 2 - 1) * orthographicSize, position.z);
            return transform.position + transform.rotation * offset;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex { get; internal set; } }
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// Always reports build index 0, and LoadScene ignores its index, whereas Unity reports and
        /// loads the scene at the given index.
        /// </summary>
        public static Scene GetActiveScene() { return new Scene { buildIndex = 0 }; }
        /// <summary>At the end of the frame every GameObject of the scene is destroyed and the scene, which holds
        /// none, is loaded again.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.sceneReload = true; }
        internal static void Loaded() { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
        internal static void Reset() { sceneLoaded = null; }
    }
}
