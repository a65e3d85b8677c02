// Stand-in for the Unity engine (with the IL2CPP runtime's type registry): objects, components, messages,
// a clock for Invoke, layer names and Random. No physics and no rendering: the host sends the trigger events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> live = new List<Object>();
        bool destroyed;

        public virtual string name { get; set; }

        public Object()
        {
            live.Add(this);
        }

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, unlike Unity, which finishes it only after
            // the current frame's update.
            obj.destroyed = true;
            live.Remove(obj);
            if (obj is GameObject gameObject)
            {
                foreach (Component component in gameObject.components.ToArray())
                    Destroy(component);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => live.OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        /// <summary>The project types registered with IL2CPP; only these can be added as components.</summary>
        internal static readonly HashSet<Type> injectedTypes = new HashSet<Type>();
        internal readonly List<Component> components = new List<Component>();
        public int layer;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            Type type = typeof(T);
            if (type.Assembly != typeof(GameObject).Assembly && !injectedTypes.Contains(type))
                throw new InvalidOperationException(type.FullName + " is not registered in IL2CPP");
            T component = (T)(type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, IntPtr.Zero));
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            (component as MonoBehaviour)?.Call("OnEnable");
            return component;
        }

        /// <summary>Calls the named method, private or public, on each MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                behaviour.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                (this as MonoBehaviour)?.Call(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class SphereCollider : Collider
    {
    }

    public class CapsuleCollider : Collider
    {
    }

    public class MonoBehaviour : Behaviour
    {
        static double now;
        static readonly List<(double time, MonoBehaviour behaviour, string methodName)> invokes = new List<(double, MonoBehaviour, string)>();

        public MonoBehaviour()
        {
        }

        public MonoBehaviour(IntPtr intPtr)
        {
        }

        internal void Call(string methodName, object value = null)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A missing method is skipped silently, unlike Unity's SendMessage, which by default
            // logs an error when no component takes the message.
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
        }

        public void Invoke(string methodName, float time)
        {
            double due = now + time;
            int index = invokes.FindIndex(invoke => invoke.time > due);
            invokes.Insert(index < 0 ? invokes.Count : index, (due, this, methodName));
        }

        public void CancelInvoke(string methodName)
        {
            invokes.RemoveAll(invoke => invoke.behaviour == this && invoke.methodName == methodName);
        }

        /// <summary>The host's clock: moves time on by seconds and runs the Invokes that fall due, in time order.</summary>
        public static void AdvanceTime(float seconds)
        {
            double end = now + seconds;
            while (invokes.Count > 0 && invokes[0].time <= end)
            {
                var invoke = invokes[0];
                invokes.RemoveAt(0);
                now = invoke.time;
                if (invoke.behaviour)
                    invoke.behaviour.Call(invoke.methodName);
            }
            now = end;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Prints each float in full invariant form, where Unity rounds it to a fixed number of
        /// decimals.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "FeetOnly", "HandOnly", "EnemyColliders" };

        public static string LayerToName(int layer) => layer >= 0 && layer < layers.Length ? layers[layer] : "";

        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// NextSingle never returns 1, while Unity's Random.value can return both 0 and 1.
        /// </summary>
        public static float value => random.NextSingle();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }
    }
}
