// Stand-in for the Unity engine (UnityEngine, UnityEngine.AI, UnityEngine.UI,
// UnityEngine.EventSystems): the built-in components and services the game's scripts call.
// Sound, vibration and Android calls only change state or are recorded in Engine; nothing is played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Animation events stand in for clips: while a bool is true, a function fires on the object
    // `time` seconds after the bool turned true, then again each `cycle` seconds.
    public class Animator : Behaviour
    {
        public class clipEvent
        {
            public string boolName;
            public float time;
            public string function;
            public float cycle;
        }

        public List<clipEvent> events = new List<clipEvent>();
        public string state;
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> onSince = new Dictionary<string, float>();

        public void addEvent(string boolName, float time, string function, float cycle)
        {
            events.Add(new clipEvent { boolName = boolName, time = time, function = function, cycle = cycle });
        }

        public void SetBool(string name, bool value)
        {
            if (value && !GetBool(name)) onSince[name] = Time.time;
            bools[name] = value;
        }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

        /// <summary>
        /// Play only records the state name; Unity's Animator switches to that state and runs its
        /// clip, which never happens here.
        /// </summary>
        public void Play(string stateName) { state = stateName; }

        internal void step(float from, float to)
        {
            foreach (clipEvent e in events.ToArray())
            {
                if (GetBool(e.boolName) && fired(e, to - onSince[e.boolName]) > fired(e, from - onSince[e.boolName]))
                {
                    Engine.sendMessage(gameObject, e.function, null);
                }
            }
        }

        static int fired(clipEvent e, float t) { return t < e.time ? -1 : (int)Math.Floor((t - e.time) / e.cycle); }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        /// <summary>
        /// Rotation is ignored, so the box stays axis-aligned, unlike Unity, whose bounds enclose
        /// the rotated box.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.localScale;
                return new Bounds(transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z),
                                  new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject;

        public Collision(GameObject gameObject) { this.gameObject = gameObject; }
    }

    public class MaterialPropertyBlock
    {
        public Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void GetPropertyBlock(MaterialPropertyBlock block) { block.colors = new Dictionary<string, Color>(colors); }

        public void SetPropertyBlock(MaterialPropertyBlock block) { colors = new Dictionary<string, Color>(block.colors); }
    }

    public class TrailRenderer : Renderer { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// No sound plays, and isPlaying stays true until Pause, whereas Unity turns it false once
        /// the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }

        public void Pause() { isPlaying = false; }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public static class Handheld
    {
        public static void Vibrate() { Engine.vibrations++; }
    }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
        public int fingerId;
        internal bool overUI;
    }

    public static class Input
    {
        internal static List<Touch> touches = new List<Touch>();

        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }
    }

    // The Android side is not rebuilt: a call on the activity is only recorded in Engine.androidCalls.
    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args) { Engine.androidCalls.Add(methodName); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        /// <summary>
        /// Returns a new empty object whatever fieldName is, unlike Unity, which reads the named
        /// static field from Java.
        /// </summary>
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }
    }
}

namespace UnityEngine.AI
{
    // Moves straight toward its destination at `speed`; no navigation mesh.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8f;
        public bool isStopped;
        public Vector3 destination;
        bool path;

        public bool hasPath { get { return path; } }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            path = true;
            return true;
        }

        public void ResetPath() { path = false; }

        /// <summary>
        /// acceleration is ignored: the agent moves at full speed from its first frame and never
        /// turns to face its path, unlike Unity's agent.
        /// </summary>
        internal void step(float dt)
        {
            if (!path || isStopped) return;
            Vector3 to = destination - transform.position;
            if (to.magnitude <= speed * dt)
            {
                transform.position = destination;
                path = false;
            }
            else
            {
                transform.position = transform.position + to.normalized * (speed * dt);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        float fill = 1f;
        public Color color = Color.white;

        public float fillAmount { get { return fill; } set { fill = Math.Clamp(value, 0f, 1f); } }
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent
        {
            List<Action<bool>> listeners = new List<Action<bool>>();

            public void AddListener(Action<bool> call) { listeners.Add(call); }

            internal void Invoke(bool value)
            {
                foreach (Action<bool> call in listeners.ToArray()) call(value);
            }
        }

        bool on;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // onValueChanged fires only when the value changes, as a click or a set from code does.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();

        public bool IsPointerOverGameObject(int pointerId)
        {
            // Only this frame's touches with the overUI flag count; Unity raycasts the pointer
            // against the UI.
            return Input.touches.Exists(t => t.fingerId == pointerId && t.overUI);
        }
    }
}
