// Stand-in for the Unity engine: the frame loop, coroutines, input, time and a plain text renderer.
// Engine.Frame, Engine.Draw and Input.Press are the host's side, which Unity itself does not offer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double until;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<string> sounds = new List<string>();
        static readonly List<Routine> routines = new List<Routine>();
        static double time;

        /// <summary>
        /// Runs one frame of the given unscaled seconds: Start of new behaviours, Update, resumed
        /// coroutines, LateUpdate, destruction, layout, end-of-frame coroutines. Unity destroys
        /// before it renders, so end-of-frame coroutines find the destroyed objects gone.
        /// </summary>
        public static void Frame(float seconds)
        {
            Input.NextFrame();
            SceneManager.LoadPending();
            time += seconds * Time.timeScale;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Send("Update");
            Resume(r => !(r.body.Current is WaitForEndOfFrame) && time >= r.until);
            Send("LateUpdate");
            DestroyQueued();
            foreach (HorizontalLayoutGroup group in Behaviours().OfType<HorizontalLayoutGroup>())
            {
                group.Layout();
            }
            Resume(r => r.body.Current is WaitForEndOfFrame);
            DestroyQueued();
        }

        /// <summary>
        /// What the screen shows, in hierarchy order, then the clips played since the last call.
        /// </summary>
        public static string Draw()
        {
            var screen = new StringBuilder();
            foreach (GameObject g in Scene())
            {
                foreach (Component c in g.components)
                {
                    string shown = c switch
                    {
                        SpriteRenderer r when r.enabled => $"{Name(r.sprite)} {Hex(r.color)} at {Show(g.transform.position)} size {r.size.x:F2}x{r.size.y:F2}",
                        Image i when i.enabled => $"{Name(i.sprite)} {Hex(i.color)} at {Show(g.transform.position)}",
                        Slider s => $"{s.value} of {s.maxValue}",
                        TextMeshProUGUI t => t.text,
                        Text t => t.text,
                        _ => null
                    };
                    if (shown != null)
                    {
                        screen.AppendLine(g.name + ": " + shown);
                    }
                }
            }
            sounds.ForEach(s => screen.AppendLine("sound " + s));
            sounds.Clear();
            return screen.ToString();
        }

        static string Name(Object o)
        {
            return o == null ? "-" : o.name;
        }

        static string Hex(Color c)
        {
            return "#" + string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
        }

        static string Show(Vector3 p)
        {
            return $"({p.x:F2}, {p.y:F2})";
        }

        /// <summary>
        /// The object and its active children, depth first.
        /// </summary>
        internal static List<GameObject> Tree(GameObject top)
        {
            var list = new List<GameObject> { top };
            foreach (Transform child in top.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    list.AddRange(Tree(child.gameObject));
                }
            }
            return list;
        }

        static List<GameObject> Scene()
        {
            return roots.ToArray().Where(r => r.activeSelf).SelectMany(Tree).ToList();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Scene().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                // Only Awake is sent on waking. Unity also sends OnEnable right after it, and this
                // stub never sends OnEnable, OnDisable or OnDestroy.
                Send(b, "Awake");
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Runs(b))
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>
        /// Calls the message by name, private or public; an exception is logged and the frame goes
        /// on, as in Unity.
        /// </summary>
        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                // The return value is dropped, so an IEnumerator Start does not run as a coroutine
                // here, as it would in Unity.
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Step(r))
            {
                routines.Add(r);
            }
        }

        static bool Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            // WaitForSeconds counts scaled time.
            r.until = r.body.Current is WaitForSeconds w ? time + w.seconds : time;
            return true;
        }

        static void Resume(Func<Routine, bool> due)
        {
            foreach (Routine r in routines.ToArray())
            {
                // A routine stops only when its owner is destroyed. Deactivating the owner's
                // object leaves it running, whereas Unity stops it.
                if (r.owner.destroyed || due(r) && !Step(r))
                {
                    routines.Remove(r);
                }
            }
        }

        static void DestroyQueued()
        {
            foreach (Object o in destroyQueue.ToArray())
            {
                // Every queued object is cast to GameObject, so a component passed to Destroy
                // throws here, whereas Unity removes just that component.
                GameObject g = (GameObject)o;
                if (!g.destroyed)
                {
                    g.transform.Detach();
                    DestroyTree(g);
                }
            }
            destroyQueue.Clear();
        }

        static void DestroyTree(GameObject g)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            g.transform.children.ForEach(c => DestroyTree(c.gameObject));
        }

        /// <summary>
        /// Destroys every object, for a scene load.
        /// </summary>
        internal static void Clear()
        {
            roots.ForEach(DestroyTree);
            roots.Clear();
            routines.Clear();
            destroyQueue.Clear();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public enum KeyCode
    {
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        static readonly Queue<KeyCode> presses = new Queue<KeyCode>();
        static KeyCode? down;
        static KeyCode? held;
        static KeyCode? up;

        /// <summary>
        /// The key goes down in the next frame and up in the frame after.
        /// </summary>
        public static void Press(KeyCode key)
        {
            presses.Enqueue(key);
        }

        internal static void NextFrame()
        {
            up = held;
            down = held = null;
            // A queued press waits while another key goes up, and GetKey is true only in the down
            // frame. Two presses therefore give down, up, down, up over four frames. In Unity,
            // GetKey stays true for as long as the key is held.
            if (up == null && presses.Count > 0)
            {
                down = held = presses.Dequeue();
            }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down == key;
        }

        public static bool GetKey(KeyCode key)
        {
            return held == key;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up == key;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // Only raises quitting. Unity's player also shuts down, while here the host's loop
            // must stop on the event.
            quitting?.Invoke();
        }
    }
}
