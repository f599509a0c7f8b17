// The host's part, as the Unity editor does it: builds each scene in code and wires its serialized
// fields.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public static class Scenes
{
    public const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Register()
    {
        Engine.Register("MainMenu", () => Wire(new GameObject("MainMenu").AddComponent<MainMenu>()));
        Engine.Register("TraningZone", AddManager);
        Engine.Register("Battle", Battle);
        Engine.Register("TraningAccuracy", TraningAccuracy);
        Engine.Register("TraningStrength", TraningStrength);
    }

    public static void AddManager()
    {
        var go = new GameObject("Manager");
        go.AddComponent<AudioSource>();
        Wire(go.AddComponent<Manager>());
    }

    public static void Battle()
    {
        AddManager();
        var go = new GameObject("Enemy");
        var enemy = go.AddComponent<Enemy>();
        Wire(go.AddComponent<BattleText>());
        // Removed from the world, the template gets no Start, Update or trigger messages and Load
        // never calls its Awake; copies made by Instantiate are woken instead.
        var damageText = Engine.Prefab(new GameObject("damageText"));
        damageText.AddComponent<TMP_Text>();
        damageText.AddComponent<DamageText>();
        // Set before Wire, so Wire finds the field filled and leaves it.
        Set(enemy, "damageText", damageText);
        Wire(enemy);
        // Read after Wire, which made these Animators; firing a trigger then calls the Enemy
        // method, as an animation event would.
        Get<Animator>(enemy, "anim").AddEvent("attack", enemy.PlayerTakeDamage);
        Get<Animator>(enemy, "playerAnim").AddEvent("attack", enemy.TakeDamage);
        Get<Animator>(enemy, "playerAnim").AddEvent("critAttack", enemy.TakeDamage);
    }

    public static void TraningAccuracy()
    {
        AddManager();
        var go = new GameObject("TraningAccuracy");
        var zone = go.AddComponent<Collider2D>();
        zone.radius = 1f;
        zone.isTrigger = true;
        var traning = go.AddComponent<TraningAccuracy>();
        var pong = Engine.Prefab(new GameObject("pongPrefab") { tag = "Pong" });
        pong.AddComponent<Collider2D>();
        pong.AddComponent<Animator>();
        pong.AddComponent<PongAcc>();
        Set(traning, "pongPrefab", pong);
        Wire(traning);
        // Wire gave this array two fresh Transforms; they are put at x = -6 and 6, either side of
        // the zone at the origin.
        var spawners = Get<Transform[]>(traning, "spawners");
        spawners[0].position = new Vector3(-6f, 0f);
        spawners[1].position = new Vector3(6f, 0f);
    }

    public static void TraningStrength()
    {
        AddManager();
        var buttons = new GameObject("Buttons").AddComponent<Buttons>();
        Set(buttons, "paramName", "силу");
        Wire(buttons);
    }

    // Every serialized field left unset gets a new object named after the field, a child of the owner.
    private static T Wire<T>(T owner) where T : Component
    {
        // Fields of T that are public or marked SerializeField; value-type fields are never null,
        // so the next filter skips them.
        var fields = typeof(T).GetFields(Members).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));
        foreach (var field in fields.Where(f => f.GetValue(owner) == null))
        {
            Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            // Only GameObjects, AudioClips and non-behaviour components are made; strings and
            // references to scripts stay null for the caller to set.
            if (type != typeof(GameObject) && type != typeof(AudioClip) && (!type.IsSubclassOf(typeof(Component)) || type.IsSubclassOf(typeof(MonoBehaviour)))) continue;
            if (!field.FieldType.IsArray)
            {
                field.SetValue(owner, Make(type, field.Name, owner));
                continue;
            }
            // Arrays get three items when the field is named zones, otherwise two, named by index,
            // e.g. spawners0 and spawners1.
            var items = Array.CreateInstance(type, field.Name == "zones" ? 3 : 2);
            for (int i = 0; i < items.Length; i++) items.SetValue(Make(type, field.Name + i, owner), i);
            field.SetValue(owner, items);
        }
        return owner;
    }

    private static object Make(Type type, string name, Component owner)
    {
        // A bare clip whose name is the field's name, so playing it prints e.g. "sound:
        // clickAudio".
        if (type == typeof(AudioClip)) return new AudioClip { name = name };
        var go = new GameObject(name);
        // As a child the object is destroyed with its owner, skipped by Load's root-only sweep,
        // and live only while the owner is.
        go.transform.parent = owner.transform;
        // A Transform field takes the object's own Transform, which every GameObject already has.
        return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : go.AddComponent(type);
    }

    private static void Set(object target, string field, object value) => target.GetType().GetField(field, Members).SetValue(target, value);

    private static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Members).GetValue(target);
}
