// Stand-in for the Unity engine: sound, animation and 2D trigger colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + (clip ? clip.name : name));
        }

        public void Stop() => isPlaying = false;
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, Action> events = new Dictionary<string, Action>();

        // The host ties a method to a trigger, as an animation clip's event does in Unity.
        public void AddEvent(string trigger, Action action) => events[trigger] = action;

        public void SetTrigger(string name)
        {
            Console.WriteLine(this.name + " > " + name);
            if (events.TryGetValue(name, out var action)) action();
        }

        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
    }

    // A circle; where two overlap and one is a trigger, both objects get the trigger messages.
    public class Collider2D : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }
}
