// Stand-in for the Unity engine, not rebuilt here: only what src/ and the example call. Engine.Frame plays a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new();
        static List<(IEnumerator routine, float wait)> routines = new();

        internal static List<T> Live<T>() => objects.Where(o => o.Active).SelectMany(o => o.components).OfType<T>().ToList();

        /// <summary>
        /// Awake and Start are called from the first frame after a component is added, not by
        /// AddComponent as Unity calls Awake; the done set keeps each to one call per behaviour.
        /// </summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            foreach (string phase in new[] { "Awake", "Start", "Update" })
            {
                foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
                {
                    if (!behaviour.destroyed && behaviour.gameObject.Active && (phase == "Update" || behaviour.done.Add(phase)))
                    {
                        behaviour.GetType().GetMethod(phase, AnyMethod)?.Invoke(behaviour, null);
                    }
                }
            }
            var due = routines;
            routines = new();
            foreach (var (routine, wait) in due)
            {
                if (wait > dt) routines.Add((routine, wait - dt));
                else Step(routine);
            }
        }

        internal static void Step(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add((routine, (routine.Current as WaitForSeconds)?.seconds ?? 0));
        }

        // A fresh start of the program: no objects, coroutines, touches, sounds played or approved purchases left.
        public static void Reset()
        {
            objects.ToList().ForEach(Object.Destroy);
            routines.Clear();
            AudioSource.played.Clear();
            Input.touches = new Touch[0];
            Application.platform = RuntimePlatform.LinuxPlayer;
            Purchasing.UnityPurchasing.Approve = false;
        }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || b is null) && Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Takes effect at once, whereas Unity defers destruction to the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                Engine.objects.Remove(gameObject);
                gameObject.components.ForEach(c => c.destroyed = true);
                gameObject.transform.children.ForEach(child => Destroy(child.gameObject));
            }
        }

        public static void DontDestroyOnLoad(Object target) => (target is Component c ? c.gameObject : (GameObject)target).keep = true;
        public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool keep;
        public string tag;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        internal bool Active => activeSelf && (transform.parent == null || transform.parent.gameObject.Active);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// An unknown tag just gives null here; Unity throws for a tag the project does not define.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.Active && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        public Vector3 position;
        public Vector3 eulerAngles;

        public Transform parent
        {
            get;
            set
            {
                field?.children.Remove(this);
                field = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches direct children by name only, while Unity's lookup also accepts a path such as
        /// a/b.
        /// </summary>
        public Transform FindChild(string childName) => children.Find(child => child.gameObject.name == childName);
        /// <summary>
        /// Adds the angles straight onto eulerAngles, whereas Unity composes a quaternion rotation
        /// in local space.
        /// </summary>
        public void Rotate(float x, float y, float z) => eulerAngles = new Vector3(eulerAngles.x + x, eulerAngles.y + y, eulerAngles.z + z);
    }

    public class MonoBehaviour : Component
    {
        internal readonly HashSet<string> done = new();

        public void StartCoroutine(string methodName) => Engine.Step((IEnumerator)GetType().GetMethod(methodName, Engine.AnyMethod).Invoke(this, null));
    }

    public class WaitForSeconds(float seconds) { internal readonly float seconds = seconds; }

    public class AudioClip : Object { }
    public class AudioListener : Component { }

    public class AudioSource : Component
    {
        public static readonly List<string> played = new(); // each clip played, with its volume or position
        public bool mute;
        public bool isPlaying;

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) played.Add(clip.name + " " + volumeScale);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => played.Add(clip.name + " at " + position);
    }

    public record struct Vector3(float x, float y, float z);

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color black => new(0, 0, 0, 1);

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public static class Time { public static float deltaTime; }
    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }
    public enum RuntimePlatform { LinuxPlayer, OSXPlayer, IPhonePlayer }
    public static class Application { public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer; }
    public class HideInInspector : Attribute { }

    public enum TouchPhase { Moved }
    public struct Touch { public TouchPhase phase; }

    public static class Input
    {
        public static Touch[] touches = new Touch[0]; // fed by the host
        public static readonly Dictionary<string, float> axes = new();
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    }

    /// <summary>
    /// Holds ints only, in PlayerPrefs.txt in the working directory; Unity also stores floats and
    /// strings and saves on quit.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, int> prefs;
        static Dictionary<string, int> Prefs => prefs ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new();

        public static int GetInt(string key) => Prefs.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void Save() => File.WriteAllLines(FileName, Prefs.Select(pair => pair.Key + "=" + pair.Value));
        public static void DeleteAll() => prefs = new();
    }
}

namespace UnityEngine.UI
{
    public class Image : Component { public bool enabled = true; public Color color; }

    public class Text : Component { public string text; }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name);

    public static class SceneManager
    {
        static Scene active;
        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Switches at once and builds no scene contents, only clearing unkept root objects; Unity
        /// completes the load in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            active = new Scene(sceneName);
            Engine.objects.Where(o => !o.keep && o.transform.parent == null).ToList().ForEach(Object.Destroy);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Component
    {
        public static bool pointerOverUI; // set by the host
        public static EventSystem current => Object.FindObjectOfType<EventSystem>();
        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
