// Stand-in for the Unity engine's UI and scene manager and for TextMeshPro's text.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
    }

    public class Button : Component
    {
        private bool on = true;

        public bool interactable
        {
            get => on;
            set
            {
                if (on != value) Console.WriteLine(name + (value ? " enabled" : " disabled"));
                on = value;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is loaded at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        private string content = "";

        public string text
        {
            get => content;
            set
            {
                if (content != value) Console.WriteLine(name + ": " + value);
                content = value;
            }
        }
    }
}
