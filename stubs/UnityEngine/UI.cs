// Stand-in for the Unity engine's UnityEngine.UI and UnityEngine.SceneManagement: only the members
// that the game's scripts call.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private List<Action> listeners = new List<Action>();

            public void AddListener(Action call) { listeners.Add(call); }

            public void Invoke()
            {
                foreach (Action call in listeners.ToArray())
                    call();
            }
        }
    }

    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Destroys every object but those that DontDestroyOnLoad kept, then builds the named scene
        /// and wakes its objects.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in Host.roots.ToArray())
                if (!go.kept)
                    Object.Destroy(go);
            Host.scene = sceneName;
            Host.scenes[sceneName]();
            foreach (GameObject go in Host.roots.ToArray())
                Host.awake(go);
        }
    }
}
