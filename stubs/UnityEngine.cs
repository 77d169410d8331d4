// Stand-in for UnityEngine, the game's engine, which is not rebuilt: plain objects with only the
// members that the plug-in, the start and the tests use.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Unity calls a new component's or ScriptableObject's private Awake.
        internal static T Awake<T>(T created)
        {
            created.GetType().GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(created, BindingFlags.DoNotWrapExceptions, null, null, null);
            return created;
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return Awake(component);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // The object itself first, then its children depth first in hierarchy order.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!active && !includeInactive)
                return Array.Empty<T>();
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// This stub only adds the transform to the new parent's children and never removes it from
        /// an earlier parent, whereas Unity moves it.
        /// </summary>
        public void SetParent(Transform parent) => parent.children.Add(this);
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => Awake(new T());
    }

    public class Renderer : Component { }

    public class Mesh : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> loaded = new Dictionary<string, Shader>();

        // The running game loads a shader under its name.
        public Shader(string name)
        {
            this.name = name;
            loaded[name] = this;
        }

        public static Shader Find(string name) => loaded.GetValueOrDefault(name);
    }

    public class AssetBundle
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private readonly HashSet<string> paths;

        private AssetBundle(HashSet<string> paths) => this.paths = paths;

        // The bundle lists the paths of its assets, one a line.
        public static AssetBundle LoadFromStream(Stream stream)
        {
            ArgumentNullException.ThrowIfNull(stream);
            return new AssetBundle(new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToHashSet());
        }

        public T LoadAsset<T>(string path) where T : Object, new()
        {
            if (!paths.Contains(path))
                return null;
            if (!assets.TryGetValue(path, out Object asset))
                assets[path] = asset = new T { name = path };
            return (T)asset;
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Unity's enum also has TwoSided and ShadowsOnly, and Off and On keep its values 0 and 1.
    /// </summary>
    public enum ShadowCastingMode { Off, On }
}
