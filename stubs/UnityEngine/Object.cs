// Stand-in for the Unity engine: objects, components and behaviours, as far as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        private static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        /// <summary>
        /// Copies are shallow, unlike Unity: children are not copied, and component fields keep
        /// pointing at the original's objects.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var component in original.components.Skip(1))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (var behaviour in copy.components.OfType<MonoBehaviour>().ToList()) behaviour.Wake();
            return copy;
        }

        /// <summary>
        /// Unlike Unity, destruction with no delay is immediate and sends no OnDestroy, and
        /// anything but a GameObject throws InvalidCastException, where Unity also destroys single
        /// components.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            var target = (GameObject)obj;
            if (t > 0) Engine.timed.Add((Engine.time + t, target));
            else if (!target.destroyed)
            {
                foreach (var child in Engine.world.Where(g => g.transform.parent == target.transform).ToList()) Destroy(child);
                target.destroyed = true;
                target.components.ForEach(c => c.destroyed = true);
                Engine.world.Remove(target);
            }
        }

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.world.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        internal bool live => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.live);

        /// <summary>
        /// Unlike Unity, no OnEnable or OnDisable is sent.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf != value) Console.WriteLine(name + (value ? " shown" : " hidden"));
            activeSelf = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            // Behaviours built with a scene get Awake once the whole scene is built.
            if (component is MonoBehaviour behaviour && !Engine.building) behaviour.Wake();
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; set; }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal void Wake()
        {
            awoken = true;
            Call("Awake");
        }

        // Unity finds these messages by name, private ones too.
        internal void Call(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.stopped = true;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((Engine.time + time, this, methodName));
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped, done;
        private int frame;
        private double due;

        internal bool ready => !done && !owner.destroyed && Engine.frame > frame &&
            (routine.Current is WaitForSeconds ? Engine.time >= due - 1e-6 : !(routine.Current is WaitUntil until) || until.predicate());

        // Runs to the next yield; a coroutine stopped meanwhile, itself included, ends there.
        internal void Step()
        {
            if (stopped || !routine.MoveNext() || stopped)
            {
                done = true;
                return;
            }
            frame = Engine.frame;
            if (routine.Current is WaitForSeconds wait) due = Engine.time + wait.seconds;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }
}
