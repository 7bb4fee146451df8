// Stand-in for the Unity engine's player loop, coroutines, time, input, logging and
// application: the host calls FrameLoop.Step for each frame of 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class FrameLoop
    {
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _toStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _frameCount;

        public static bool HasQuit { get; private set; }

        /// <summary>
        /// Destroys every object of the last scene and restarts the clock, for a new scene.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in GameObject.All.ToArray())
            {
                DestroyNow(gameObject);
            }
            _behaviours.Clear();
            _toStart.Clear();
            _coroutines.Clear();
            _toDestroy.Clear();
            _frameCount = 0;
            Time.time = 0f;
            HasQuit = false;
            Input.Hold();
        }

        /// <summary>
        /// One frame: pending Starts, Update, coroutines, LateUpdate, end-of-frame coroutines,
        /// then the destroys.
        /// </summary>
        public static void Step()
        {
            _frameCount++;
            Input.NextFrame();
            RunStarts();
            CallRunning("Update");
            RunCoroutines(false);
            CallRunning("LateUpdate");
            RunCoroutines(true);
            foreach (Object obj in _toDestroy.ToArray())
            {
                DestroyNow(obj);
            }
            _toDestroy.Clear();
            Time.time += Time.deltaTime;
        }

        /// <summary>
        /// Runs the game for that many seconds, or until it quits.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int frame = (int)MathF.Round(seconds / Time.deltaTime); frame > 0 && !HasQuit; frame--)
            {
                Step();
            }
        }

        internal static void Quit() => HasQuit = true;

        internal static void AwakeTree(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject.Components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Awake(behaviour);
                }
            }
            foreach (Transform child in gameObject.transform)
            {
                AwakeTree(child.gameObject);
            }
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (behaviour._awoken || behaviour._destroyed)
            {
                return;
            }
            behaviour._awoken = true;
            _behaviours.Add(behaviour);
            _toStart.Add(behaviour);
            Call(behaviour, "Awake");
        }

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj) && !_toDestroy.Contains(obj))
            {
                _toDestroy.Add(obj);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { Owner = owner, Routine = routine };
            Advance(coroutine);
            if (!coroutine.Done)
            {
                _coroutines.Add(coroutine);
            }
            return coroutine;
        }

        /// <summary>
        /// Calls the method on each started, enabled behaviour of an active object.
        /// </summary>
        private static void CallRunning(string methodName)
        {
            // Only Awake, Start, Update, LateUpdate and OnDestroy are ever called in this stub;
            // Unity also calls FixedUpdate, OnEnable, OnDisable and other messages.
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._started && !behaviour._destroyed && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour, methodName);
                }
            }
        }

        /// <summary>
        /// Starts run until none is pending, so objects made by a Start also start this frame.
        /// </summary>
        private static void RunStarts()
        {
            bool hasStarted = true;
            while (hasStarted)
            {
                hasStarted = false;
                foreach (MonoBehaviour behaviour in _toStart.ToArray())
                {
                    if (behaviour._destroyed || _toDestroy.Contains(behaviour) || !behaviour.isActiveAndEnabled)
                    {
                        continue;
                    }
                    _toStart.Remove(behaviour);
                    behaviour._started = true;
                    hasStarted = true;
                    if (Call(behaviour, "Start") is IEnumerator routine)
                    {
                        StartCoroutine(behaviour, routine);
                    }
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine.Done)
                {
                    continue;
                }
                // A coroutine stops with its object.
                if (coroutine.Owner._destroyed || !coroutine.Owner.gameObject.activeInHierarchy)
                {
                    coroutine.Done = true;
                    continue;
                }
                bool isReady = endOfFrame ? coroutine.Current is WaitForEndOfFrame : coroutine.Current switch
                {
                    WaitForEndOfFrame => false,
                    WaitForSecondsRealtime => Time.time >= coroutine.ResumeTime,
                    Coroutine nested => nested.Done,
                    _ => coroutine.Frame < _frameCount,
                };
                if (isReady)
                {
                    Advance(coroutine);
                }
            }
            _coroutines.RemoveAll(coroutine => coroutine.Done);
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.Frame = _frameCount;
            try
            {
                if (!coroutine.Routine.MoveNext())
                {
                    coroutine.Done = true;
                    return;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                coroutine.Done = true;
                return;
            }
            coroutine.Current = coroutine.Routine.Current;
            if (coroutine.Current is WaitForSecondsRealtime wait)
            {
                coroutine.ResumeTime = Time.time + wait.waitTime;
            }
        }

        private static object Call(MonoBehaviour behaviour, string methodName)
        {
            Type type = behaviour.GetType();
            if (!_methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(methodName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                _methods[(type, methodName)] = method;
            }
            try
            {
                return method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException exception)
            {
                // As in the engine, an exception in a script is logged and the frame goes on.
                Console.WriteLine(exception.InnerException);
                return null;
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            obj._destroyed = true;
            if (obj is GameObject gameObject)
            {
                foreach (Component component in gameObject.Components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && behaviour._awoken)
                    {
                        Call(behaviour, "OnDestroy");
                    }
                }
                foreach (Transform child in gameObject.transform)
                {
                    DestroyNow(child.gameObject);
                }
                gameObject.transform.Attach(null);
                foreach (Component component in gameObject.Components)
                {
                    component._destroyed = true;
                    _behaviours.Remove(component as MonoBehaviour);
                }
                GameObject.All.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                // Destroying a lone component never calls its OnDestroy in this stub, unlike
                // Unity, which calls OnDestroy on a destroyed MonoBehaviour that had awoken.
                component.gameObject.Components.Remove(component);
                _behaviours.Remove(component as MonoBehaviour);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal object Current;
        internal int Frame;
        internal float ResumeTime;
        internal bool Done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Always exactly 1/60 in this stub; in Unity, deltaTime is the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity, isPlaying is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        public static void Quit() => FrameLoop.Quit();
    }

    /// <summary>
    /// Only eight values here; Unity's KeyCode covers every keyboard, mouse and joystick button.
    /// </summary>
    public enum KeyCode
    {
        None,
        Space,
        Escape,
        UpArrow,
        DownArrow,
        LeftShift,
        D,
        Q
    }

    public static class Input
    {
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _heldLastFrame = new HashSet<KeyCode>();
        private static bool _anyKeyDown;

        public static bool anyKey => _held.Count > 0;

        /// <summary>
        /// True only in the frame a key goes down.
        /// </summary>
        public static bool anyKeyDown => _anyKeyDown;

        public static bool GetKey(KeyCode key) => _held.Contains(key);

        /// <summary>
        /// The keys held from the next frame on, standing in for the keyboard.
        /// </summary>
        public static void Hold(params KeyCode[] keys) => _held = new HashSet<KeyCode>(keys);

        internal static void NextFrame()
        {
            _anyKeyDown = !_held.IsSubsetOf(_heldLastFrame);
            _heldLastFrame = new HashSet<KeyCode>(_held);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        /// <summary>
        /// The context object is ignored in this stub; Unity uses it to link the message to that
        /// object.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);
        /// <summary>
        /// Only the type name and message are written here; Unity logs the exception with its stack
        /// trace.
        /// </summary>
        public static void LogException(Exception exception) => Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    // Inspector attributes: they change nothing at run time, but SerializeField marks what Instantiate copies.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class SerializableAttribute : Attribute
    {
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The range is discarded in this stub; Unity's RangeAttribute keeps min and max as fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class MinAttribute : Attribute
    {
        public MinAttribute(float min)
        {
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
