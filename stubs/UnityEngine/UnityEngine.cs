// Stand-in for the Unity engine: only the members that the game's scripts call, each doing what
// Unity documents for it. It renders nothing and plays no sound; the host's side is in Host.cs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed = false;
        private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = !ReferenceEquals(a, null) && !a.destroyed;
            bool bAlive = !ReferenceEquals(b, null) && !b.destroyed;
            return aAlive || bAlive ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.copy();
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.awake(copy);
            return copy;
        }

        /// <summary>Destroys the object now, or after t seconds.</summary>
        public static void Destroy(Object obj, float t = 0.0f)
        {
            // With no delay the object is destroyed at once here, while Unity delays every
            // destruction until after the current Update loop.
            if (t > 0)
                Host.destroyLater(obj, Time.time + t);
            else
                obj.destroy();
        }

        internal virtual void destroy() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.kept = true;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool kept = false;
        private Transform ownTransform;

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = AddComponent<Transform>();
            Host.roots.Add(this);
        }

        public Transform transform { get { return alive().ownTransform; } }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes here: no OnEnable or OnDisable is called, and an object that was
        /// inactive at load never gets Awake on activation, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake runs here when a component is added, unlike Unity, which calls Awake at
            // once on an active object; here Awake comes only from LoadScene or Instantiate.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in alive().components)
                if (component is T found)
                    return found;
            return default(T);
        }

        private GameObject alive()
        {
            if (destroyed)
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            return this;
        }

        internal GameObject copy()
        {
            GameObject go = (GameObject)MemberwiseClone();
            go.kept = false;
            go.components = new List<Component>();
            foreach (Component component in components)
            {
                Component clone = component.clone();
                clone.gameObject = go;
                go.components.Add(clone);
            }
            go.ownTransform = go.GetComponent<Transform>();
            go.ownTransform.parent = null;
            go.ownTransform.children = new List<Transform>();
            Host.roots.Add(go);
            foreach (Transform child in ownTransform.children)
                child.gameObject.copy().transform.SetParent(go.transform);
            return go;
        }

        internal override void destroy()
        {
            if (destroyed)
                return;
            foreach (Transform child in ownTransform.children.ToArray())
                child.gameObject.destroy();
            foreach (Component component in components)
                component.destroyed = true;
            ownTransform.SetParent(null);
            Host.roots.Remove(this);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        /// <summary>
        /// Fields are copied shallowly here, so a copied component's reference to an object or
        /// component of its own template still points at the template's. Unity instead redirects
        /// references within the copied hierarchy to the copy.
        /// </summary>
        internal virtual Component clone() { return (Component)MemberwiseClone(); }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken = false;
        internal bool started = false;

        internal override Component clone()
        {
            MonoBehaviour copy = (MonoBehaviour)MemberwiseClone();
            copy.awoken = false;
            copy.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; internal set; }
        internal List<Transform> children = new List<Transform>();

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
                parent.children.Remove(this);
            else
                Host.roots.Remove(gameObject);
            parent = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            else if (!gameObject.destroyed)
                Host.roots.Add(gameObject);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = toTarget.magnitude;
            if (distance <= maxDistanceDelta || distance == 0)
                return target;
            return current + toTarget / distance * maxDistanceDelta;
        }

        public override bool Equals(object other)
        {
            return other is Vector3 v && x == v.x && y == v.y && z == v.z;
        }

        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 up { get { return new Vector2(0, 1); } }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        /// <summary>The unsigned angle in degrees between the two vectors.</summary>
        public static float Angle(Vector2 from, Vector2 to)
        {
            double lengths = Math.Sqrt((from.x * from.x + from.y * from.y) * (to.x * to.x + to.y * to.y));
            if (lengths < 1e-15)
                return 0;
            double cos = Math.Clamp((from.x * to.x + from.y * to.y) / lengths, -1.0, 1.0);
            return (float)(Math.Acos(cos) * 180.0 / Math.PI);
        }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity { get { return new Quaternion(); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log(float f) { return (float)Math.Log(f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>An int from min up to, but not including, max; min when max is not above it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        private static string folder = findFolder();

        private static string findFolder()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Resources")))
                    return Path.Combine(dir.FullName, "Resources");
            return "Resources";
        }

        /// <summary>The asset at path under Resources/, else null.</summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            // Only a .png file counts here, and the asset carries nothing but its name, unlike
            // Unity, which loads any asset type under a Resources folder.
            if (!File.Exists(Path.Combine(folder, path + ".png")))
                return null;
            T asset = new T();
            asset.name = path;
            return asset;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Nothing sounds here, and isPlaying stays true until Stop, unlike Unity, where it turns
        /// false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>An orthographic camera at the origin, 10 world units high on a 1600 × 1000 screen.</summary>
    public class Camera
    {
        public static Camera main { get; } = new Camera();

        public float orthographicSize = 5.0f;
        public int pixelWidth = 1600;
        public int pixelHeight = 1000;

        private float pixelsPerUnit { get { return pixelHeight / (2 * orthographicSize); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3((position.x - pixelWidth / 2) / pixelsPerUnit, (position.y - pixelHeight / 2) / pixelsPerUnit, 0);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelsPerUnit + pixelWidth / 2, position.y * pixelsPerUnit + pixelHeight / 2, 0);
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // This only raises quitting and returns, and the process keeps running, unlike a Unity
            // player, which closes.
            quitting?.Invoke();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
