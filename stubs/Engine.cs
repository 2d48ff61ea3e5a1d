// A plain stand-in for Unity's engine (UnityEngine), written from the project's calls; not Unity's
// code. It models no physics, rendering, rotation or scale; Host does the engine's part of a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Equality is plain reference equality, so a destroyed object never equals null as it does in
    /// Unity, and ToString gives only the name, where Unity adds the type in brackets.
    /// </summary>
    public class Object
    {
        internal static readonly Dictionary<int, Object> live = new Dictionary<int, Object>();
        static int lastId;
        int id;
        public string name;

        public Object() { Register(); }

        internal void Register() { id = ++lastId; live[id] = this; }

        public int GetInstanceID() { return id; }

        public override string ToString() { return name; }

        /// <summary>
        /// Only a GameObject can be cloned here, as the cast shows; Unity also clones a component's
        /// whole object and returns the copy's component. Clones keep the original's name, where
        /// Unity adds "(Clone)".
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var clone = Clone((GameObject)(Object)original, map);
            foreach (var part in map.Values.OfType<Component>())
                for (var type = part.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(part) is Object value && map.TryGetValue(value, out var own))
                            field.SetValue(part, own);
            foreach (var part in map.Values.OfType<GameObject>()) part.Wake();
            return (T)(Object)clone;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            map[original] = clone;
            map[original.transform] = clone.transform;
            clone.transform.localPosition = original.transform.localPosition;
            foreach (var part in original.components.Skip(1))
            {
                var copy = (Component)part.MemberwiseClone();
                copy.Register();
                copy.gameObject = clone;
                if (copy is MonoBehaviour behaviour) behaviour.awoken = behaviour.started = false;
                clone.components.Add(copy);
                map[part] = copy;
            }
            foreach (var child in original.transform.children)
                Clone(child.gameObject, map).transform.parent = clone.transform;
            return clone;
        }

        /// <summary>
        /// Removal is immediate and anything but a GameObject is ignored; Unity delays destruction
        /// to the end of the frame and removes a component that is passed in.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                Host.scene.Remove(gameObject);
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken)) behaviour.Call("OnDestroy");
                foreach (var child in gameObject.transform.children) Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Empty body: Unity keeps the object through scene loads, but Host.Clear drops it with the
        /// rest.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.scene.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only Awake is run on activation; Unity also calls OnEnable, and OnDisable on
        /// deactivation.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Call("Awake");
                }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var part = new T { gameObject = this };
            components.Add(part);
            Wake();
            return part;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        /// <summary>
        /// A missing receiver is silently ignored; Unity logs an error by default.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Call(string method, object value = null)
        {
            var found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            found?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, found.GetParameters().Length == 0 ? null : new[] { value }, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) { routine.done = true; }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int readyFrame;
        internal float readyTime;

        internal void Step()
        {
            done = !routine.MoveNext();
            readyFrame = Time.frameCount + 1;
            readyTime = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 forward = new Vector3(0, 0, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                // The setter keeps localPosition, so the world position moves with the new parent;
                // Unity's parent setter keeps the world position, as SetParent does here.
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent)
        {
            var kept = position;
            parent = newParent;
            position = kept;
        }

        public void LookAt(Vector3 point)
        {
            var way = point - position;
            var length = (float)Math.Sqrt(way.x * way.x + way.y * way.y + way.z * way.z);
            if (length > 0) forward = new Vector3(way.x / length, way.y / length, way.z / length);
        }
    }

    public class Collider : Behaviour { }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }
        internal bool emitting = true;

        public void Play() { isPlaying = true; particleCount = emitting ? 1 : 0; }
        public void Stop() { isPlaying = false; }
        public void Clear() { particleCount = 0; }

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object { }

    public class Material : Object { }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Host.scene.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public override string ToString() { return $"({x:0.00}, {y:0.00}, {z:0.00})"; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Every frame is a fixed 0.02 seconds; Unity measures the real frame time.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time;
        public static int frameCount;
    }

    public static class Application
    {
        /// <summary>
        /// In the editor Unity points this at the project's Assets folder; here it is the working
        /// directory.
        /// </summary>
        public static string dataPath = Environment.CurrentDirectory;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored; Unity adds the required component when this one is added.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    /// <summary>
    /// The host's part: the objects of the scene, its running coroutines, and one frame at a time.
    /// </summary>
    public static class Host
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static bool Busy { get { return coroutines.Any(c => !c.done); } }

        static bool Live(MonoBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy && scene.Contains(behaviour.gameObject);
        }

        public static void Frame()
        {
            var behaviours = scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(Live).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started && Live(b)))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours.Where(Live)) behaviour.Call("Update");
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.done && coroutine.readyFrame <= Time.frameCount && coroutine.readyTime <= Time.time)
                    coroutine.Step();
            coroutines.RemoveAll(c => c.done || !c.owner.gameObject.activeInHierarchy || !scene.Contains(c.owner.gameObject));
            Time.frameCount++;
            Time.time += Time.deltaTime;
        }

        /// <summary>
        /// Ends the scene: its objects and coroutines are dropped, as a new scene load would.
        /// </summary>
        public static void Clear()
        {
            scene.Clear();
            coroutines.Clear();
        }
    }
}
