// Stand-in for the Unity engine, which cannot be had here: only the members that the plugin, the example
// and the tests call, and the engine's own part: run a frame and deliver a message by its name.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // equality stays by reference, as in Unity
    public class Object
    {
        private bool destroyed;

        public string name { get; set; }

        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// This stub destroys at once, unlike Unity, which waits until the current frame ends.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject gameObject)
                gameObject.components.ForEach(Destroy);
            if (obj is MonoBehaviour behaviour && Engine.Behaviours.Remove(behaviour))
                behaviour.SendMessage("OnDestroy");
        }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !IsAlive(a) && !IsAlive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        private static bool IsAlive(Object obj) => (object)obj != null && !obj.destroyed;
    }

    public class GameObject : Object
    {
        internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name) { this.name = name; }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T { name = name };
            components.Add(component);
            Engine.Behaviours.Add(component);
            component.SendMessage("Awake");
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        // Calls the method of that name, private or not, as Unity does.
        public void SendMessage(string methodName, object value = null)
        {
            // Unity reaches every component and logs an error when no receiver exists; this stub
            // does neither.
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }

    public static class Engine
    {
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

        public static void RunFrame(float deltaTime)
        {
            Time.time += deltaTime;
            foreach (var behaviour in Behaviours.ToArray())
                behaviour.SendMessage("Update");
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
    }
}
