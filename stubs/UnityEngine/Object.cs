// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object; a destroyed object compares equal to null, as in the engine.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal bool pendingDestroy;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }

        /// <summary>
        /// Copies the object, its children and its components' field values, places the copy, then
        /// wakes it.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            int start = Engine.components.Count;
            GameObject clone = Engine.Clone(original, parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.WakeFrom(start);
            return clone;
        }

        /// <summary>
        /// Takes effect at the end of the frame; from now on the object gets no message but
        /// OnDisable and OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.pendingDestroy = true;
                foreach (Component c in go.components)
                {
                    c.pendingDestroy = true;
                }
                foreach (Transform child in go.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            else if (obj is Component)
            {
                obj.pendingDestroy = true;
            }
            else if (!ReferenceEquals(obj, null))
            {
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.Root().gameObject.keep = true;
        }

        /// <summary>
        /// Components of type T on active objects in the scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in Engine.components)
            {
                if (c is T t && !c.pendingDestroy && !c.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsPrefab)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        public Transform transform { get; private set; }
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal List<Component> components = new List<Component>();
        internal bool keep;

        /// <summary>
        /// The stand-in's own: a prefab is kept out of the scene (no messages, no physics) and only
        /// Instantiate copies it into the scene.
        /// </summary>
        public bool isPrefab;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Engine.Attach(this, transform);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    Engine.Attach(this, (Component)Activator.CreateInstance(type));
                }
            }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsPrefab
        {
            get { return transform.Root().gameObject.isPrefab; }
        }

        /// <summary>
        /// Sends OnEnable or OnDisable down to every component whose active state changes.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            activeSelf = value;
            if (before != activeInHierarchy)
            {
                Engine.Propagate(this, value);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Engine.Attach(this, c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awakened;
        internal bool started;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }

        internal Component Copy()
        {
            Component c = (Component)MemberwiseClone();
            c.awakened = false;
            c.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awakened && !pendingDestroy && gameObject.activeInHierarchy)
                {
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine to its first yield now; it stops when the object is deactivated or
        /// destroyed.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
            return new Coroutine();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public sealed class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
