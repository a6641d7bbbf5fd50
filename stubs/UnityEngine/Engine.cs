// Stand-in for the Unity engine's player loop, not part of Unity's API: the host (example/, tests/)
// calls step() once a frame. It runs the lifecycle messages, Invoke timers, animation events,
// NavMeshAgent moves and box-overlap trigger/collision messages, and records what would reach a
// phone (Android calls, vibration). reset() clears it all for a new scene.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
            public Invocation(MonoBehaviour target, string method, float due, float repeat)
            {
                this.target = target; this.method = method; this.due = due; this.repeat = repeat;
            }
        }

        internal static List<Component> all = new List<Component>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static List<Touch> nextTouches = new List<Touch>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static List<string> androidCalls = new List<string>();
        public static int vibrations;

        public static void reset(int seed = 0)
        {
            all.Clear();
            invokes.Clear();
            touching.Clear();
            nextTouches.Clear();
            Input.touches.Clear();
            androidCalls.Clear();
            vibrations = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            AudioListener.pause = false;
            Random.InitState(seed);
            DarkTonic.CoreGameKit.PoolBoss.pools.Clear();
        }

        // A touch for the next frame, over a UI object or not.
        public static void touch(bool overUI)
        {
            nextTouches.Add(new Touch { phase = TouchPhase.Began, fingerId = nextTouches.Count, overUI = overUI });
        }

        public static void step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Input.touches.AddRange(nextTouches);
            nextTouches.Clear();

            Component[] frame = all.ToArray();
            foreach (Component c in frame)
            {
                if (c is MonoBehaviour b && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    send(b, "Start", null);
                }
            }
            // Only Start and Update are sent each frame; unlike Unity, there is no FixedUpdate or
            // LateUpdate.
            foreach (Component c in frame)
            {
                if (c is MonoBehaviour b && b.started && b.isActiveAndEnabled) send(b, "Update", null);
            }

            foreach (Invocation i in invokes.FindAll(i => i.due <= Time.time))
            {
                if (!invokes.Contains(i)) continue;
                if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                if (i.target.gameObject.activeInHierarchy) send(i.target, i.method, null);
                else invokes.Remove(i);
            }

            foreach (Component c in frame)
            {
                if (c is Animator a && a.isActiveAndEnabled) a.step(Time.time - dt, Time.time);
                if (c is AI.NavMeshAgent n && n.isActiveAndEnabled) n.step(dt);
            }

            physics();
            Input.touches.Clear();
        }

        // Trigger or collision messages when two enabled boxes start to overlap.
        static void physics()
        {
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (Component c in all)
            {
                if (c is BoxCollider box && box.enabled && box.gameObject.activeInHierarchy) boxes.Add(box);
            }
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    // Triggers fire here with no Rigidbody on either box; Unity sends trigger
                    // messages only when one of the two has one.
                    if (a.isTrigger || b.isTrigger)
                    {
                        sendMessage(a.gameObject, "OnTriggerEnter", b);
                        sendMessage(b.gameObject, "OnTriggerEnter", a);
                    }
                    else if (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null)
                    {
                        // A kinematic Rigidbody counts here too; Unity sends collision messages
                        // only when at least one body is non-kinematic.
                        sendMessage(a.gameObject, "OnCollisionEnter", new Collision(b.gameObject));
                        sendMessage(b.gameObject, "OnCollisionEnter", new Collision(a.gameObject));
                    }
                }
            }
            // touching only stops Enter from firing again while a pair stays overlapped; no Stay
            // or Exit message is sent, unlike Unity.
            touching = now;
        }

        // Like Unity's SendMessage: the method, by name, on every MonoBehaviour of the object.
        internal static void sendMessage(GameObject go, string method, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b) send(b, method, arg);
            }
        }

        static void send(MonoBehaviour b, string method, object arg)
        {
            if (!methods.TryGetValue((b.GetType(), method), out MethodInfo m))
            {
                m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(b.GetType(), method)] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // Awake then OnEnable, when a component is added to or its object becomes active.
        internal static void wake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                send(b, "Awake", null);
            }
            if (c is Behaviour be && be.enabled) enable(be);
        }

        internal static void enable(Behaviour b)
        {
            if (b is MonoBehaviour m) send(m, "OnEnable", null);
            if (b is AI.NavMeshAgent n)
            {
                // a re-enabled agent starts with no path and not stopped
                n.isStopped = false;
                n.ResetPath();
            }
        }

        internal static void disable(Behaviour b)
        {
            if (b is MonoBehaviour m && m.awoken) send(m, "OnDisable", null);
        }

        internal static void activeChanged(Transform t, bool active)
        {
            foreach (Component c in t.gameObject.components.ToArray())
            {
                if (active) wake(c);
                else if (c is Behaviour b && b.enabled) disable(b);
            }
            foreach (Transform child in t.children.ToArray())
            {
                if (child.gameObject.activeSelf) activeChanged(child, active);
            }
        }
    }
}
