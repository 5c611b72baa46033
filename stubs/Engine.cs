// Stand-in for Unity's player loop, clock and input manager. Engine is the stand-in's own entry:
// the host runs frames with Step and clears the world with Reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        const float FixedStep = 0.02f;

        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour behaviour, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame, fixedSteps;

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            Input.NextFrame();
            frame++;
            Time.time = frame * FrameTime;
            foreach (var b in Behaviours().Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList())
            {
                b.started = true;
                Send(b, "Start");
            }
            while (fixedSteps < (int)(Time.time / FixedStep + 1e-3f))
            {
                fixedSteps++;
                Time.deltaTime = FixedStep;
                Broadcast("FixedUpdate");
                Rigidbody.Simulate(FixedStep);
            }
            Time.deltaTime = FrameTime;
            Broadcast("Update");
            foreach (var due in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
            {
                invokes.Remove(due);
                if (!due.behaviour.destroyed) Send(due.behaviour, due.method);
            }
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame here; Unity sends it once per GUI event, so at least
            // twice a frame, for layout and repaint.
            Broadcast("OnGUI");
            GUILayout.EndFrame();
            foreach (var obj in destroyQueue.ToList()) Object.DestroyImmediate(obj);
            destroyQueue.Clear();
        }

        /// <summary>Clears every object, the clock and the input for a new scene.</summary>
        public static void Reset()
        {
            foreach (var component in components)
                component.destroyed = component.gameObject.destroyed = true;
            components.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            frame = fixedSteps = 0;
            Time.time = Time.deltaTime = 0;
            Input.Clear();
            Rigidbody.contacts.Clear();
            Gizmos.color = Color.white;
        }

        static IEnumerable<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>();

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours().ToList())
                if (b.started && b.isActiveAndEnabled) Send(b, message);
        }

        internal static void Activate(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled) Send(behaviour, "OnEnable");
        }

        /// <summary>Calls a message by name, private ones too; an exception is logged and play goes on, as in Unity.</summary>
        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            var key = (behaviour.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                methods[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime => time;
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    public enum KeyCode
    {
        Space
    }

    /// <summary>Buttons, keys and axes hold the values the host sets by name.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> values = new Dictionary<string, float>();
        static HashSet<string> wasDown = new HashSet<string>(), released = new HashSet<string>();

        /// <summary>The axis names the Input Manager defines.</summary>
        public static readonly HashSet<string> axes = new HashSet<string>();

        public static void Set(string name, float value) => values[name] = value;

        internal static void NextFrame()
        {
            var down = values.Where(v => v.Value != 0).Select(v => v.Key).ToHashSet();
            released = wasDown.Where(k => !down.Contains(k)).ToHashSet();
            wasDown = down;
        }

        internal static void Clear()
        {
            values.Clear();
            axes.Clear();
            wasDown.Clear();
            released.Clear();
        }

        /// <summary>
        /// A key name never set reads as not held here; Unity's GetKey throws for a name it does
        /// not know.
        /// </summary>
        public static bool GetKey(string name) => values.TryGetValue(name, out var v) && v != 0;

        public static bool GetKeyUp(KeyCode key) => released.Contains(key.ToString().ToLowerInvariant());

        public static float GetAxis(string axisName)
        {
            if (!axes.Contains(axisName)) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            // The value comes back exactly as set, with none of the dead zone, sensitivity or
            // gravity smoothing Unity's Input Manager applies.
            return values.TryGetValue(axisName, out var v) ? v : 0;
        }
    }
}
