// A plain stand-in for the Unity engine, with only the members that the plug-in, the example and the tests call.
// Nothing is drawn: objects, transforms and meshes are plain data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> live = new List<Object>();
        public string name;
        public HideFlags hideFlags;

        public Object()
        {
            live.Add(this);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.transform.parent = parent;
            return clone;
        }
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.live.Where(type.IsInstanceOfType).ToArray();
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        // Runs the new component's Awake, as the engine does: that is how the loader starts a plug-in.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T[] GetComponentsInChildren<T>() =>
            gameObject.GetComponents<T>().Concat(transform.children.SelectMany(child => child.GetComponentsInChildren<T>())).ToArray();
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        private Transform parentTransform;
        public readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public enum HideFlags { None, HideInHierarchy }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

    public static class Application
    {
        public static string dataPath;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public static class Debug { }

    public class AssetBundle : Object
    {
        // Bundles here are placeholder files: only the "UnityFS" signature is read, and any other file loads as null.
        public static AssetBundle LoadFromFile(string path) => File.ReadAllText(path).StartsWith("UnityFS") ? new AssetBundle { name = Path.GetFileName(path) } : null;

        public T LoadAsset<T>(string name) where T : Object => new GameObject(name) as T;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // The host builds the level's objects itself; loading it tells the listeners.
        public static void LoadScene(string sceneName) => sceneLoaded?.Invoke(new Scene(), LoadSceneMode.Single);
    }
}

namespace UnityEngine.ProBuilder
{
    public class ProBuilderMesh : MonoBehaviour
    {
        public readonly List<Vector3> positions = new List<Vector3>();

        public void Clear() => positions.Clear();

        // These only redraw the mesh in the engine: there is nothing to draw here.
        public void Rebuild() { }

        public void Refresh() { }
    }
}
