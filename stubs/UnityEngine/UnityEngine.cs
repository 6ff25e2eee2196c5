// A stand-in for the Unity engine, which cannot run here: only the members that src/ calls, and the
// few public fields by which a host (the example, the tests) feeds it keys, clicks, scenes and Java.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using StbImageSharp;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public static readonly List<Object> all = new List<Object>();

        public Object()
        {
            all.Add(this);
        }

        public virtual string name { get; set; }

        public override string ToString() => name + " (" + GetType() + ")";
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        /// <summary>
        /// A settable field copied from the active scene when the object is made, where Unity's
        /// scene is a read-only property.
        /// </summary>
        public Scene scene = SceneManager.GetActiveScene();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        // A RectTransform, Text or RawImage makes the Transform a RectTransform.
        public T AddComponent<T>() where T : Component, new()
        {
            bool ui = typeof(T) == typeof(UI.Text) || typeof(T) == typeof(UI.RawImage);
            if ((ui || typeof(T) == typeof(RectTransform)) && !(transform is RectTransform))
            {
                components[0] = new RectTransform { gameObject = this, parent = transform.parent, localPosition = transform.localPosition };
            }

            if (typeof(T) == typeof(RectTransform))
            {
                return (T)components[0];
            }

            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// includeInactive is ignored, since the stub has no inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var children = all.OfType<GameObject>().Where(child => child.transform.parent == transform);
            return GetComponents<T>().Concat(children.SelectMany(child => child.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }
    }

    public class Transform : Component
    {
        private GameObject parentObject;

        public Vector3 localPosition;

        public Transform parent { get => parentObject?.transform; set => parentObject = value?.gameObject; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        // Runs it through at once: a yielded WWW is done when made.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    }

    public struct Rect
    {
        /// <summary>
        /// The arguments are dropped, where Unity's Rect keeps its position and size.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b) => (this.r, this.g, this.b) = (r, g, b);
    }

    public class Font : Object
    {
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
    }

    public enum KeyCode
    {
        D,
        P,
        S,
    }

    public enum HorizontalWrapMode
    {
        Overflow,
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output rather than to Unity's console and log file.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// These are settable fields with fixed starting values, where Unity gives read-only
        /// properties set by the engine.
        /// </summary>
        public static string persistentDataPath = Environment.CurrentDirectory, unityVersion = "stand-in", version = "1.0";
    }

    public static class Time
    {
        /// <summary>
        /// Set by the host each frame, where Unity's is read-only and measured by the engine.
        /// </summary>
        public static float deltaTime;
    }

    public static class Input
    {
        // Held by the host this frame.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class GUI
    {
        // The label that the host clicks this frame.
        public static string clicked;

        /// <summary>
        /// Draws nothing and ignores position: it is true only when the label equals clicked.
        /// </summary>
        public static bool Button(Rect position, string text) => text == clicked;
    }

    public static class Random
    {
        public static float value => System.Random.Shared.NextSingle();
    }

    public static class Resources
    {
        /// <summary>
        /// Makes a new empty object named by the path on every call, instead of loading Unity's
        /// built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };

        public static Object[] FindObjectsOfTypeAll(Type type) => Object.all.Where(type.IsInstanceOfType).ToArray();
    }

    // Loads jar:file://ARCHIVE!/ENTRY: that entry of the zip archive, decoded as an image.
    public class WWW
    {
        public string error;

        public Texture2D texture;

        public WWW(string url)
        {
            try
            {
                var parts = url.Substring("jar:file://".Length).Split('!');
                using var archive = ZipFile.OpenRead(parts[0]);
                var entry = archive.GetEntry(parts[1].TrimStart('/')) ?? throw new FileNotFoundException("No entry " + parts[1], parts[0]);
                using var bytes = new MemoryStream();
                using (var stream = entry.Open())
                {
                    stream.CopyTo(bytes);
                }

                var image = ImageResult.FromMemory(bytes.ToArray());
                texture = new Texture2D { width = image.Width, height = image.Height };
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }
    }

    // A Java object: it has the methods that a host gives it.
    public class AndroidJavaObject : IDisposable
    {
        // Set by a host, by "class.field".
        public static readonly Dictionary<string, object> statics = new Dictionary<string, object>();

        public readonly Dictionary<string, Action<object[]>> methods = new Dictionary<string, Action<object[]>>();

        private readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        /// <summary>
        /// A field the host has not set throws KeyNotFoundException here, not Unity's
        /// AndroidJavaException.
        /// </summary>
        public T GetStatic<T>(string fieldName) => (T)statics[className + "." + fieldName];

        public void Call(string methodName, params object[] args)
        {
            if (!methods.TryGetValue(methodName, out var method))
            {
                throw new Exception("java.lang.NoSuchMethodError: no method " + methodName + " in L" + className.Replace('.', '/') + ";");
            }

            method(args);
        }

        /// <summary>
        /// Releases nothing, where Unity's frees the Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;

        public int buildIndex;
    }

    public static class SceneManager
    {
        // Set by a host.
        public static Scene active = new Scene { name = "Untitled", buildIndex = -1 };

        public static Scene GetActiveScene() => active;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        // Saved with the scene, as by the Inspector.
        public readonly List<(Object target, string methodName)> persistent = new List<(Object, string)>();

        public int GetPersistentEventCount() => persistent.Count;

        public Object GetPersistentTarget(int index) => persistent[index].target;

        public string GetPersistentMethodName(int index) => persistent[index].methodName;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;

        public Color color;

        public int fontSize;

        public HorizontalWrapMode horizontalOverflow;

        public Font font;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;

        public void SetNativeSize() => ((RectTransform)transform).sizeDelta = new Vector2(texture.width, texture.height);
    }
}
