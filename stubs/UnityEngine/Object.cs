// Stand-in for the Unity engine's object model: Object, GameObject, Component, MonoBehaviour (coroutines, invokes), Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None, HideInHierarchy }
    public enum Space { World, Self }

    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags;

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Returns the bare name, while Unity's Object.ToString appends the type in parentheses, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        /// <summary>Clones the hierarchy with its components' field values, names the root "(Clone)", then wakes it.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone(src, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    Serialized.Copy(c, (Component)pair.Value, map);
                }
            }
            clone.Wake();
            return (T)map[original];
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.activeSelf) { tag = src.tag };
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components.Skip(1))
            {
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in src.transform.children)
            {
                Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>Destroys at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            // Only GameObjects are queued, so destroying a Component does nothing here, whereas
            // Unity removes that component from its object.
            if (obj is GameObject go)
            {
                Engine.destroyQueue.Add((go, Time.time + t));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            go.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, asset;
        public bool activeSelf { get; private set; }
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            asset = Resources.loadingPrefab;
            transform = (Transform)Attach(new Transform());
            if (!asset)
            {
                Engine.objects.Add(this);
            }
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Serialized.Init(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == activeSelf)
            {
                return;
            }
            if (!value)
            {
                Disable();
            }
            activeSelf = value;
            Wake();
        }

        /// <summary>Awake on every component not woken yet, once its object is active.</summary>
        internal void Wake()
        {
            if (asset || !activeInHierarchy)
            {
                return;
            }
            // Only Awake is sent. Unity follows Awake with OnEnable for each enabled behaviour,
            // and also sends OnEnable when SetActive(true) reactivates an object, which Wake does
            // not do.
            foreach (Component c in components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.awoken)
                {
                    mb.awoken = true;
                    Engine.Send(mb, "Awake");
                }
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Wake();
            }
        }

        /// <summary>OnDisable on this object and its children while they are active.</summary>
        internal void Disable()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled)
                {
                    Engine.Send(mb, "OnDisable");
                }
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Disable();
            }
        }

        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it sends no OnEnable or OnDisable, while Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Routine> coroutines = new List<Routine>();
        internal readonly List<Repeating> invokes = new List<Repeating>();

        /// <summary>A coroutine: its nested routines, and what it waits for (a time, or null for the next frame).</summary>
        internal class Routine
        {
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
        }

        internal class Repeating
        {
            public MethodInfo method;
            public float next, rate;
        }

        public static void print(object message) => Debug.Log(message);

        /// <summary>Runs the routine to its first yield now, then on from the frame's coroutine step.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive GameObject and logs an error,
            // while this stub runs it whatever activeInHierarchy is.
            var r = new Routine();
            r.stack.Push(routine);
            coroutines.Add(r);
            Step(r);
            return new Coroutine();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new Repeating { method = Engine.Method(GetType(), methodName), next = Time.time + time, rate = repeatRate });
        }

        internal void Step(Routine r)
        {
            Stack<IEnumerator> stack = r.stack;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    object y = top.Current;
                    if (y is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    r.wait = y is WaitForSeconds w ? Time.time + w.seconds : y;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                stack.Clear();
            }
            coroutines.Remove(r);
        }

        /// <summary>The frame's coroutine and invoke step.</summary>
        internal void Tick()
        {
            foreach (Routine r in coroutines.ToList())
            {
                if (r.wait is float until && Time.time < until)
                {
                    continue;
                }
                Step(r);
            }
            foreach (Repeating inv in invokes.ToList())
            {
                while (Time.time >= inv.next && !destroyed && gameObject.activeInHierarchy)
                {
                    inv.next += inv.rate;
                    Engine.Call(this, inv.method, null);
                }
            }
        }
    }

    public sealed class Coroutine { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Yielded, it is run as a nested routine until keepWaiting turns false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public int childCount => children.Count;
        internal float worldScale => Math.Max(Math.Max(Math.Abs(localScale.x), Math.Abs(localScale.y)), Math.Abs(localScale.z)) * (parent == null ? 1 : parent.worldScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent == null ? v : parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(localRotation) * ((parent == null ? p : parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        /// <summary>A destroyed parent counts as none.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parent?.children.Remove(this);
            parent = newParent ? newParent : null;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        /// <summary>
        /// Matches direct children by exact name only, while Unity's Transform.Find also accepts a
        /// path such as "Arm/Hand" that walks down several levels.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * Quaternion.Euler(eulers);
            }
            else
            {
                rotation = Quaternion.Euler(eulers) * rotation;
            }
        }

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    /// <summary>Serialized fields: public fields of the game's and the engine's components.</summary>
    static class Serialized
    {
        internal static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsInitOnly && f.DeclaringType != typeof(Object));

        /// <summary>Array, list and string fields start empty, not null.</summary>
        internal static void Init(Component c)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(string))
                {
                    f.SetValue(c, "");
                }
                else if (f.FieldType.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        /// <summary>References into the cloned hierarchy point at the clone's own objects.</summary>
        internal static void Copy(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                object v = f.GetValue(from);
                if (v is Object o && map.TryGetValue(o, out Object mapped))
                {
                    v = mapped;
                }
                else if (v is Array a)
                {
                    Array copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++)
                    {
                        if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m))
                        {
                            copy.SetValue(m, i);
                        }
                    }
                    v = copy;
                }
                // Lists and other reference values are assigned as the same instance, so the clone
                // and the original share one List, while Unity's Instantiate gives the clone its
                // own copy of a serialized list.
                f.SetValue(to, v);
            }
        }
    }
}
