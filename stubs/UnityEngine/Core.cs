// A plain stand-in for the Unity engine: objects, components, time, input and the frame loop that
// calls the scripts' messages. It draws nothing; it keeps the state that a frame would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        /// <summary>
        /// Only this bool conversion sees destruction. This stub has no == overload, so a destroyed
        /// object never equals null, unlike Unity, whose == treats destroyed objects as null.
        /// </summary>
        public static implicit operator bool(Object obj) => obj is { destroyed: false };

        public static T Instantiate<T>(T original) where T : Object => (T)original.Clone();

        /// <summary>
        /// The object stays in Engine.scene and keeps getting Update and other messages, unlike
        /// Unity, which removes it.
        /// </summary>
        public static void DestroyImmediate(Object obj) => obj.destroyed = true;

        /// <summary>
        /// Takes effect at once here, where Unity waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        /// <summary>
        /// Instantiating a component copies only that component, without its GameObject and outside
        /// the scene, unlike Unity, which clones the whole GameObject.
        /// </summary>
        internal virtual Object Clone() => (Object)MemberwiseClone();
    }

    public class ScriptableObject : Object { }

    public class Component : Object
    {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        /// <summary>
        /// This object first, then the objects whose parent chain leads to it.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? Engine.scene.Where(g => g.transform.IsBelow(transform)).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;

        internal bool IsBelow(Transform other) => parent != null && (parent == other || parent.IsBelow(other));
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine at once up to its first yield; the frame loop resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var started = new Engine.Routine { owner = this, body = routine };
            Engine.routines.Add(started);
            Engine.Step(started);
        }

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }
            var component = (Component)Activator.CreateInstance(type);
            // Public strings start empty, as the engine's serializer leaves them.
            foreach (var field in type.GetFields().Where(f => f.FieldType == typeof(string) && f.GetValue(component) == null))
            {
                field.SetValue(component, "");
            }
            component.gameObject = this;
            components.Add(component);
            if (activeSelf)
            {
                // No Awake is ever sent in this stub, unlike Unity, which calls Awake before
                // OnEnable.
                Engine.Send(component, "OnEnable");
            }
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() where T : class => GetComponent(typeof(T)) as T;

        public void SetActive(bool value)
        {
            if (value == activeSelf)
            {
                return;
            }
            activeSelf = value;
            if (!value)
            {
                Engine.routines.RemoveAll(r => r.owner.gameObject == this);
            }
            SendMessage(value ? "OnEnable" : "OnDisable");
        }

        public void SendMessage(string methodName)
        {
            foreach (var component in components.ToList())
            {
                Engine.Send(component, methodName);
            }
        }

        internal override Object Clone()
        {
            var copy = new GameObject(name + " (Clone)") { tag = tag, activeSelf = false };
            copy.transform.position = transform.position;
            foreach (var component in components.Skip(1))
            {
                var clone = (Component)component.Clone();
                clone.gameObject = copy;
                clone.started = false;
                copy.components.Add(clone);
            }
            copy.SetActive(activeSelf);
            return copy;
        }
    }

    /// <summary>
    /// The stand-in's own frame loop, driven by the host: examples/Scene or a test.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static int frame;

        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator body;
            internal object wait;
            internal float until;
            internal int frame;
        }

        /// <summary>
        /// Empties the scene, time and input, and leaves the player out of the editor.
        /// </summary>
        public static void Reset()
        {
            scene.Clear();
            routines.Clear();
            Input.keys.Clear();
            Input.mousePosition = default;
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            Application.isEditor = false;
        }

        /// <summary>
        /// Plays one frame that lasts the given seconds of real time.
        /// </summary>
        public static void Frame(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var c in Live())
            {
                if (!c.started && c.gameObject.activeSelf)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            }
            Broadcast("Update");
            foreach (var r in routines.ToList())
            {
                if (!(r.wait is WaitForEndOfFrame) && r.frame < frame && Ready(r))
                {
                    Step(r);
                }
            }
            foreach (var camera in Live().OfType<Camera>())
            {
                camera.Render();
            }
            Broadcast("OnGUI");
            foreach (var r in routines.Where(r => r.wait is WaitForEndOfFrame).ToList())
            {
                if (Ready(r))
                {
                    Step(r);
                }
            }
            Input.keys.Clear();
        }

        static List<Component> Live() => scene.Where(g => g.activeSelf).SelectMany(g => g.components).ToList();

        static void Broadcast(string message)
        {
            foreach (var c in Live())
            {
                if (c.gameObject.activeSelf)
                {
                    Send(c, message);
                }
            }
        }

        /// <summary>
        /// A yielded nested IEnumerator falls to the default case and only delays a frame; it is
        /// never run, unlike Unity, which runs a nested coroutine to its end.
        /// </summary>
        static bool Ready(Routine r) => r.owner.gameObject.activeSelf && r.wait switch
        {
            WaitForSeconds _ => Time.time >= r.until,
            WWW www => www.isDone,
            _ => true,
        };

        internal static void Step(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.wait = r.body.Current;
            r.frame = frame;
            if (r.wait is WaitForSeconds wait)
            {
                r.until = Time.time + wait.seconds;
            }
        }

        internal static void Send(Component component, string message, params object[] args) =>
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, args);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        /// <summary>
        /// The frame's seconds times timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, Return, Space, Mouse0 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// The host presses a key for the next frame; it is released at that frame's end.
        /// </summary>
        public static void Press(KeyCode key) => keys.Add(key);

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }
}
