// Stand-in for Unity's Debug, Application, Resources, PlayerPrefs, SceneManager, Input, LayerMask,
// Animator/Animation and the inspector attributes; plus the namespaces the scripts only import.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

// Only imported by the scripts. A namespace needs a type to exist in the built assembly, hence the markers.
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }

namespace UnityEngine
{
    public class Debug
    {
        // Stand-in only: where Log and LogError go (standard output and standard error by
        // default; set to TextWriter.Null to silence).
        public static TextWriter logWriter = Console.Out, errorWriter = Console.Error;
        public static void Log(object message) => logWriter.WriteLine(message);
        public static void LogError(object message) => errorWriter.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => errorWriter.WriteLine("Exception: " + exception);
    }

    public enum SystemLanguage { English, French, German, Spanish, Italian, Dutch, Portuguese, Unknown }

    public sealed class Application
    {
        static string persistentPath = Path.Combine(Path.GetTempPath(), "unity-standin-save");
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        // Settable in the stand-in only: the save folder (PlayerPrefs and ES2 files live there).
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistentPath); return persistentPath; }
            set { persistentPath = value; }
        }
    }

    public sealed class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Stand-in only: makes an asset loadable under a path. A GameObject becomes a prefab asset
        // (no messages, kept across scene loads; Instantiate makes live copies).
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.isAsset = true;
                foreach (var b in go.GetComponentsInChildren<Behaviour>(true)) b.Refresh();
            }
            assets[path] = asset;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object Load(string path) => assets.TryGetValue(path, out var a) && a ? a : null;
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    // Saved as "key<TAB>value" lines in persistentDataPath/PlayerPrefs.txt; read again when the folder changes.
    public sealed class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                var f = FilePath;
                if (values == null || loadedFrom != f)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = f;
                    if (File.Exists(f))
                        foreach (var line in File.ReadAllLines(f))
                        {
                            var parts = line.Split('\t', 2);
                            if (parts.Length == 2) values[parts[0]] = parts[1].Replace("\\n", "\n").Replace("\\\\", "\\");
                        }
                }
                return values;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static void Save() =>
            File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value.Replace("\\", "\\\\").Replace("\n", "\\n")));
    }

    public class Input
    {
        static Vector3 lastPosition, moved;
        // Settable in the stand-in only (the example moves the pointer).
        public static Vector3 mousePosition { get; set; }
        // "Mouse X" and "Mouse Y": the pointer's movement during the last frame; other axes answer 0.
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? moved.x : axisName == "Mouse Y" ? moved.y : 0f;
        internal static void NextFrame() { moved = mousePosition - lastPosition; lastPosition = mousePosition; }
        internal static void ResetState() { mousePosition = lastPosition = moved = Vector3.zero; }
    }

    public struct LayerMask
    {
        // The project's layers: Unity's built-in ones plus "Background".
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Background" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName) is var i && i >= 0 && layerName != "" ? i : -1;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    // SetTrigger(name) plays the state of that name for StateLength seconds (scaled time), then "Idle".
    public class Animator : Behaviour
    {
        public const float StateLength = 0.5f; // stand-in only
        string state = "Idle";
        double until;
        public void SetTrigger(string name) { state = name; until = Time.timeAsDouble + StateLength; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { state = Time.timeAsDouble < until - 1e-6 ? state : "Idle" };
    }

    public sealed class Animation : Behaviour { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "";

        // Stand-in only: the code that builds a scene's objects (what the scene file holds in Unity).
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        // Synchronous: the current scene's objects (not DontDestroyOnLoad, not prefab assets) are destroyed
        // at once (OnDisable, OnDestroy), then the named scene is built through EngineLoop.Build (fields
        // are set before Awake, as when a scene file loads).
        public static void LoadScene(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out var build))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
            EngineLoop.UnloadScene();
            active = sceneName;
            EngineLoop.Build(build);
        }
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
