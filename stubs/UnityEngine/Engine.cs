// Stand-in for the Unity engine: the frame loop and the scene loads, driven by the host (example/).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> world = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(double due, MonoBehaviour behaviour, string method)> invokes = new List<(double, MonoBehaviour, string)>();
        internal static readonly List<(double due, GameObject target)> timed = new List<(double, GameObject)>();
        private static List<(Collider2D, Collider2D)> contacts = new List<(Collider2D, Collider2D)>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static bool building;
        internal static string sceneToLoad;

        public static int frame { get; private set; }
        /// <summary>
        /// Game time is frames × 0.02 s, exact and independent of real time, unlike Unity's
        /// measured clock.
        /// </summary>
        public static double time => frame * (double)Time.deltaTime;
        public static bool quit { get; internal set; }

        public static void Register(string scene, Action build) => scenes[scene] = build;

        // Takes a built object out of the scene, as a prefab asset that only Instantiate copies.
        public static GameObject Prefab(GameObject go)
        {
            world.Remove(go);
            return go;
        }

        public static List<Component> All() => world.SelectMany(g => g.components).ToList();

        // A fresh world: every object gone, the clock at zero.
        public static void Reset()
        {
            world.ToList().ForEach(g => Object.Destroy(g));
            coroutines.Clear();
            invokes.Clear();
            timed.Clear();
            contacts.Clear();
            Input.down.Clear();
            frame = 0;
            sceneToLoad = null;
            quit = false;
        }

        private static List<MonoBehaviour> Behaviours() =>
            world.Where(g => g.live).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        public static void Step()
        {
            frame++;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                if (!b.destroyed) b.Call("Start");
            }
            foreach (var b in Behaviours()) if (!b.destroyed && b.gameObject.live) b.Call("Update");
            foreach (var c in coroutines.ToList()) if (c.ready) c.Step();
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            foreach (var i in invokes.Where(i => i.due <= time + 1e-6).ToList())
            {
                invokes.Remove(i);
                if (!i.behaviour.destroyed) i.behaviour.Call(i.method);
            }
            foreach (var t in timed.Where(t => t.due <= time + 1e-6).ToList())
            {
                timed.Remove(t);
                Object.Destroy(t.target);
            }
            // Trigger messages come after Update and coroutines here, whereas Unity sends them in
            // its physics step before Update.
            Contacts();
            Input.down.Clear();
            if (sceneToLoad != null) Load();
        }

        private static void Contacts()
        {
            var colliders = world.Where(g => g.live).SelectMany(g => g.components.OfType<Collider2D>()).ToList();
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Vector3 d = a.transform.position - b.transform.position;
                    // Any circle pair with a trigger counts here; Unity also requires a
                    // Rigidbody2D on one of the two.
                    if ((a.isTrigger || b.isTrigger) && d.x * d.x + d.y * d.y < (a.radius + b.radius) * (a.radius + b.radius)) now.Add((a, b));
                }
            var ended = contacts.Except(now).ToList();
            var begun = now.Except(contacts).ToList();
            contacts = now;
            ended.ForEach(p => Touch(p, "OnTriggerExit2D"));
            begun.ForEach(p => Touch(p, "OnTriggerEnter2D"));
        }

        private static void Touch((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (var b in pair.a.gameObject.components.OfType<MonoBehaviour>().ToList()) b.Call(message, pair.b);
            foreach (var b in pair.b.gameObject.components.OfType<MonoBehaviour>().ToList()) b.Call(message, pair.a);
        }

        private static void Load()
        {
            string scene = sceneToLoad;
            sceneToLoad = null;
            foreach (var g in world.Where(g => !g.kept && g.transform.parent == null).ToList()) Object.Destroy(g);
            contacts.Clear();
            Console.WriteLine("scene: " + scene);
            building = true;
            scenes[scene]();
            building = false;
            foreach (var b in world.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.awoken).ToList())
                if (!b.destroyed) b.Wake();
        }
    }
}
