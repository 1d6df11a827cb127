// Stand-in for the Unity engine: objects, the hierarchy and behaviours, as far as the game calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object o)
        {
            return this == o as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Takes the object out of the hierarchy at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Clones a GameObject with its children and components under parent and wakes the clone at
        /// once. Public fields are copied; those that point into the original point into the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            // Only a GameObject can be cloned: for a component, source is null and CopyTree
            // throws. Unity would clone the component's object and return the matching copy.
            GameObject source = original as GameObject;
            GameObject clone = CopyTree(source, parent, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    // Only public fields are copied, whereas Unity also copies private fields
                    // marked SerializeField.
                    foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        object value = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object copy) ? copy : value);
                    }
                }
            }
            clone.name = source.name + "(Clone)";
            // The clone is always activated, even from an inactive original such as MainScene's
            // prefabs. Unity gives the clone the original's active state.
            clone.SetActive(true);
            return clone as T;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            // The top of the copy stays inactive until its fields are filled.
            copy.activeSelf = map.Count > 0 && source.activeSelf;
            copy.transform.SetParent(parent);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                map[c] = c.GetType() == typeof(Transform) ? copy.transform : copy.Add(c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            Add(typeof(Transform));
            Engine.roots.Add(this);
        }

        public bool activeSelf { get; internal set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Add(typeof(T));
        }

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform t && components.Count > 0)
            {
                // A RectTransform takes the place of the Transform.
                t.TakePlaceOf(transform);
                components[0] = t;
            }
            else
            {
                components.Add(c);
            }
            if (activeInHierarchy)
            {
                Engine.Awake(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Wakes the behaviours that become active in the hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                foreach (GameObject g in Engine.Tree(this))
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (g.activeInHierarchy)
                        {
                            Engine.Awake(c);
                        }
                    }
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's and its active children's components, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            if (!gameObject.activeInHierarchy)
            {
                return new T[0];
            }
            return Engine.Tree(gameObject).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
        }

        public Vector3 position
        {
            // World position is the plain sum of local positions, so parents' scale and rotation
            // are ignored, unlike in Unity.
            get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform is null ? value : value - parentTransform.position; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Keeps the world position, as Unity's SetParent does by default.
        /// </summary>
        public void SetParent(Transform p)
        {
            Vector3 world = position;
            Detach();
            parentTransform = p;
            if (p is null)
            {
                Engine.roots.Add(gameObject);
            }
            else
            {
                p.children.Add(this);
            }
            position = world;
        }

        internal void Detach()
        {
            if (parentTransform is null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
        }

        internal void TakePlaceOf(Transform old)
        {
            parentTransform = old.parentTransform;
            localPosition = old.localPosition;
            localScale = old.localScale;
            children.AddRange(old.children);
            children.ForEach(c => c.parentTransform = this);
            if (parentTransform is object)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive object, where Unity refuses with an error.
            Engine.StartCoroutine(this, routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
