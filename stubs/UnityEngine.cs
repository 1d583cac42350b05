// Plain stand-in for the Unity engine, which can't be had here: only the members that the plug-in,
// the example and the tests call. Written from those callers; no rendering, no frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null);
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;

            transform = new Transform { gameObject = this };
        }

        public Transform transform { get; }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

        /// <summary>
        /// A MonoBehaviour's Start runs at once, as the engine runs it before the first frame.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();

            component.gameObject = this;

            components.Add(component);

            if (component is MonoBehaviour)
                typeof(T).GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);

            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent) => parent.children.Add(this);
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Sprite : Object { }

    public class Renderer : Component { }

    public class Light : Component { }

    /// <summary>
    /// The placeholder bundle is a text file of asset paths, one a line. Each path gives one asset,
    /// made on its first load and named after its file name without the extension.
    /// </summary>
    public class AssetBundle
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();

            using (StreamReader reader = new StreamReader(stream))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                        bundle.assets[line.Trim()] = null;
                }
            }

            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            if (!assets.TryGetValue(name, out Object asset))
                return null;

            if (asset == null)
                assets[name] = asset = new T { name = Path.GetFileNameWithoutExtension(name) };

            return asset as T;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
    }
}

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// The game's addressable assets: one asset a key, named after the key.
    /// </summary>
    public static class Addressables
    {
        private static readonly Dictionary<object, Object> assets = new Dictionary<object, Object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object, new()
        {
            if (!assets.TryGetValue(key, out Object asset))
                assets[key] = asset = new T { name = key.ToString() };

            return new AsyncOperationHandle<T>((T)asset);
        }
    }

    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        public AsyncOperationHandle(T result) => this.result = result;

        public T WaitForCompletion() => result;
    }
}
