// A plain stand-in for the Unity engine, not the engine itself: no physics, rendering, sound or
// device of its own, only the members that the scripts in src/, the example and the tests call.
// What Unity keeps static stays static here; example/ runs the engine's steps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // A copy named <name>(Clone) that joins the scene; listeners added at run time are not copied
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Position and rotation are ignored here, where Unity places the copy there.
            // Components are shallow copies, so their fields still point at what the original's
            // fields point at, where Unity remaps references inside the copied object to the copy.
            GameObject copy = new GameObject(original.name + "(Clone)");
            foreach (Component component in original.components)
                copy.Attach((Component)component.MemberwiseClone());
            copy.SendMessage("Awake");
            return copy;
        }
    }

    public class GameObject : Object
    {
        public static List<GameObject> liveObjects = new List<GameObject>();       // the scene's objects, which the engine steps
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            liveObjects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            Call(component, "Awake", null);
            return component;
        }

        // Each UnityEvent field gets an empty event, as the serializer gives the inspector's
        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType))
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => liveObjects.FindLast(o => o.name == name);

        // Calls the method, private ones included, on each component that has it
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no component has does nothing here, where Unity's SendMessage logs an
            // error by default when no receiver is found.
            foreach (Component component in components.ToArray())
                Call(component, methodName, value);
        }

        private static void Call(Component component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public new string name => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // The scene puts the renderer on the object itself
        public T GetComponentInChildren<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class Collider : Component { }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public enum RigidbodyConstraints { None, FreezeAll }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
    }

    public struct JointSpring
    {
        public float spring;
        public float targetPosition;
    }

    public class HingeJoint : Component
    {
        public JointSpring spring;
        public bool useSpring;
        public bool useMotor;
    }

    public class Material
    {
        private readonly HashSet<string> keywords = new HashSet<string>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.GetValueOrDefault(name);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color operator *(Color c, float f) => new Color(c.r * f, c.g * f, c.b * f, c.a * f);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    }

    public struct Quaternion
    {
        /// <summary>
        /// All fields are zero here, unlike Unity's identity, whose w is 1.
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        public void Play()
        {
            // This only logs and sets isPlaying, which then stays true, where Unity plays the clip
            // and isPlaying turns false when it ends.
            Debug.Log(name + " played its sound");
            isPlaying = true;
        }
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Vibrated");
    }

    public static class Time
    {
        public static float time;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[{Time.time:F2}] {message}");
        public static void LogError(object message) => Log(message);
    }

    public enum KeyCode { C, E, Escape }

    public static class Input
    {
        public static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();           // in this step
        public static HashSet<KeyCode> keysHeldBefore = new HashSet<KeyCode>();     // in the step before

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysHeld.Contains(key) && !keysHeldBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !keysHeld.Contains(key) && keysHeldBefore.Contains(key);
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform;
        public static event Action quitting;

        /// <summary>
        /// This only raises quitting, and unlike Unity nothing ends, so the example stops through
        /// Scene.quit.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;
        public void RemoveAllListeners() => calls = null;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}
