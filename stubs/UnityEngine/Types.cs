// Stand-in for the Unity engine: values, input, time, randomness, logging and attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => default;

        public Vector3 normalized
        {
            get
            {
                float length = (float)Math.Sqrt(x * x + y * y + z * z);
                return length > 0 ? this * (1f / length) : this;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Vector2
    {
        public float x, y;

        public static implicit operator Vector2(Vector3 v) => new Vector2 { x = v.x, y = v.y };

        public void Normalize()
        {
            float length = (float)Math.Sqrt(x * x + y * y);
            if (length > 0)
            {
                x /= length;
                y /= length;
            }
        }
    }

    // Holds just the Euler angles.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    }

    public enum KeyCode { Escape, Mouse0 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // The host's press: true for the next frame only.
        public static void Press(KeyCode key) => down.Add(key);

        /// <summary>
        /// The button argument is ignored: any button reads the Mouse0 press, whereas Unity checks
        /// the given button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s, unlike Unity's measured frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit()
        {
            Console.WriteLine("quit");
            Engine.quit = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
