// Stand-in for the Unity engine: the host's side, which Unity's player does itself and the game's
// scripts never call. It registers scenes, advances frames, delivers clicks and makes prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Host
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static List<(Object obj, float time)> doomed = new List<(Object, float)>();
        private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The name of the scene that was loaded last.</summary>
        public static string scene { get; internal set; }

        /// <summary>Destroys every object, kept or not, and sets the time back to 0.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
                Object.Destroy(go);
            doomed.Clear();
            Time.time = 0;
            scene = null;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Takes an object out of the scene to serve as a prefab for Instantiate.</summary>
        public static void MakePrefab(GameObject go) { roots.Remove(go); }

        /// <summary>The active objects of that name in the scene.</summary>
        public static List<GameObject> FindAll(string name) { return all().FindAll(go => go.name == name); }

        /// <summary>The first active object of that name in the scene, or null.</summary>
        public static GameObject Find(string name) { return FindAll(name).Find(go => true); }

        /// <summary>A click on the object with the mouse at that screen point.</summary>
        public static void Click(GameObject target, Vector3 mousePosition)
        {
            if (!target.activeInHierarchy)
                return;
            Input.mousePosition = mousePosition;
            target.GetComponent<Button>()?.onClick.Invoke();
            foreach (Component component in target.components.ToArray())
                if (component is MonoBehaviour behaviour)
                    send(behaviour, "OnMouseUp");
        }

        /// <summary>One frame: Start for the scripts that have not started, then Update for all.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in all())
                foreach (Component component in go.components)
                    if (component is MonoBehaviour behaviour)
                        behaviours.Add(behaviour);
            foreach (MonoBehaviour behaviour in behaviours)
                if (!behaviour.started && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    send(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in behaviours)
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    send(behaviour, "Update");
            foreach (var due in doomed.ToArray())
                if (due.time <= Time.time)
                {
                    doomed.Remove(due);
                    Object.Destroy(due.obj);
                }
        }

        internal static void destroyLater(Object obj, float time) { doomed.Add((obj, time)); }

        /// <summary>Awake for the scripts of an active object and its children, once each.</summary>
        internal static void awake(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component component in go.components.ToArray())
                if (component is MonoBehaviour behaviour && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    send(behaviour, "Awake");
                }
            foreach (Transform child in go.transform.children.ToArray())
                awake(child.gameObject);
        }

        private static List<GameObject> all()
        {
            List<GameObject> found = new List<GameObject>();
            Stack<GameObject> open = new Stack<GameObject>(roots.ToArray());
            while (open.Count > 0)
            {
                GameObject go = open.Pop();
                if (!go.activeInHierarchy)
                    continue;
                found.Add(go);
                foreach (Transform child in go.transform.children)
                    open.Push(child.gameObject);
            }
            return found;
        }

        private static void send(MonoBehaviour behaviour, string message)
        {
            if (behaviour.destroyed)
                return;
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
