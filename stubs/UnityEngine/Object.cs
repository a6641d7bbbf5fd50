// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and the
// MonoBehaviour messages the game's scripts use. Not the engine: Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;

        /// <summary>
        /// Destroy acts at once and sends no OnDisable or OnDestroy, unlike Unity, which destroys
        /// at the end of the frame after those messages; a GameObject passed here is left as it is.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // the game destroys components only
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                Engine.all.Remove(c);
            }
        }

        // the active components of type T
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.all.FindAll(c => c is T && c.gameObject.activeInHierarchy).ConvertAll(c => c as T).ToArray();
        }

        // Copies the whole hierarchy; fields that point inside the original point at the copy, and
        // lists, arrays and dictionaries are copied, so no state is shared with the original.
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = original is Component comp ? comp.gameObject : original as GameObject;
            GameObject copy = cloneTree(root, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    copyFields(pair.Key, pair.Value, map);
                }
            }
            if (copy.activeInHierarchy)
            {
                Engine.activeChanged(copy.transform, true);
            }
            return (T)map[original];
        }

        static GameObject cloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.active = src.active;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent != null)
            {
                dst.transform.parent = parent;
                parent.children.Add(dst.transform);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children)
            {
                cloneTree(child.gameObject, dst.transform, map);
            }
            return dst;
        }

        static void copyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                              System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // Every field not marked NonSerialized is copied, including private ones
                    // without SerializeField and dictionaries; Unity's Instantiate copies only
                    // serialized fields, so the others start at their defaults there.
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        f.SetValue(dst, copyValue(f.GetValue(src), map));
                    }
                }
            }
        }

        static object copyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (v is Array a)
            {
                var b = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) b.SetValue(copyValue(a.GetValue(i), map), i);
                return b;
            }
            if (v is IList l)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) n.Add(copyValue(e, map));
                return n;
            }
            if (v is IDictionary d)
            {
                var n = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry e in d) n[e.Key] = copyValue(e.Value, map);
                return n;
            }
            return v;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true;
        internal List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            attach(transform);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        internal void attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.all.Add(c);
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Engine.activeChanged(transform, !was);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            attach(c);
            if (activeInHierarchy)
            {
                Engine.wake(c);
            }
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return null;
        }

        public T GetComponentInParent<T>() where T : class
        {
            // Inactive objects are searched too, unlike Unity's GetComponentInParent, which by
            // default returns only components on active objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            var found = new List<T>();
            collect(transform, found);
            return found.ToArray();
        }

        static void collect<T>(Transform t, List<T> found) where T : class
        {
            foreach (Component c in t.gameObject.components)
            {
                if (c is T tc) found.Add(tc);
            }
            foreach (Transform child in t.children)
            {
                if (child.gameObject.activeSelf) collect(child, found);
            }
        }
    }

    public enum Space { World }

    // Translation through parents only: rotation is kept as Euler angles, scale is the object's own.
    public class Transform : Component
    {
        [field: NonSerialized] public Transform parent { get; internal set; }
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }
        public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
        public Quaternion rotation { get { return new Quaternion(localEulerAngles); } set { localEulerAngles = value.eulerAngles; } }

        public void SetParent(Transform p)
        {
            Vector3 world = position;
            if (parent != null) parent.children.Remove(this);
            parent = p;
            if (p != null) p.children.Add(this);
            position = world;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void Translate(Vector3 v, Space space) { position = position + v; }

        public void LookAt(Vector3 target) { rotation = Quaternion.LookRotation(target - position); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject.activeInHierarchy)
                {
                    if (value) Engine.enable(this); else Engine.disable(this);
                }
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, 0)); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.target == this); }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.target == this && i.method == methodName); }
    }
}
