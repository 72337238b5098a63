// Stand-in for the Unity engine: not Unity, only the objects, components and messages that the game's scripts use.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool m_destroyed;

        // a destroyed object tests false
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.m_destroyed;
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, ((GameObject)original).transform.position, Quaternion.identity);
        }

        // copies the hierarchy and its components into the scene, then wakes the copies
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // The rotation goes unused in this stub, unlike Unity, which gives the copy that
            // rotation.
            GameObject copy = ((GameObject)original).Copy(null);
            copy.transform.position = position;
            foreach (MonoBehaviour script in copy.GetComponentsInHierarchy<MonoBehaviour>())
            {
                script.Send("Awake");
            }
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        // at the end of the frame, with its children
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be passed in this stub, as a component fails the cast, unlike
            // Unity, which destroys just that component.
            Application.s_destroy.Add((GameObject)obj);
        }

        // kept across LoadLevel
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : (GameObject)obj;
            go.m_keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Transform root in Application.s_roots)
            {
                found.AddRange(root.gameObject.GetComponentsInHierarchy<T>());
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static bool s_outside;
        internal bool m_inScene;
        internal bool m_keep;
        internal List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            m_inScene = !s_outside;
            transform = new Transform();
            transform.m_gameObject = this;
            m_components.Add(transform);
            transform.Siblings().Add(transform);
        }

        public Transform transform { get; private set; }

        // wakes the component when the object is in the scene
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.m_gameObject = this;
            m_components.Add(component);
            if (m_inScene && component is MonoBehaviour)
            {
                (component as MonoBehaviour).Send("Awake");
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        // scene objects at any depth, roots in creation order, each parent before its children
        public static GameObject Find(string name)
        {
            // A name with slashes is compared whole in this stub, unlike Unity, which reads it as
            // a path.
            foreach (Transform t in FindObjectsOfType<Transform>())
            {
                if (t.gameObject.name == name) return t.gameObject;
            }
            return null;
        }

        // this object's components, then its children's, depth first
        internal List<T> GetComponentsInHierarchy<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T) found.Add((T)(object)c);
            }
            foreach (Transform child in transform.m_children)
            {
                found.AddRange(child.gameObject.GetComponentsInHierarchy<T>());
            }
            return found;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.transform.parent = parent;
            copy.transform.m_localPosition = transform.m_localPosition;
            copy.transform.localScale = transform.localScale;
            for (int i = 1; i < m_components.Count; i++)
            {
                Component c = m_components[i].Copy();
                c.m_gameObject = copy;
                copy.m_components.Add(c);
            }
            foreach (Transform child in transform.m_children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        // this object first, then its children
        public T GetComponentInChildren<T>()
        {
            List<T> found = m_gameObject.GetComponentsInHierarchy<T>();
            return found.Count > 0 ? found[0] : default(T);
        }

        internal Component Copy()
        {
            // A shallow field copy, so script fields pointing at objects inside the original still
            // point there, unlike Unity, which redirects them to the copies.
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition;
        internal List<Transform> m_children = new List<Transform>();
        private Transform m_parent;

        public Vector3 localScale = new Vector3(1, 1, 1);

        // world position: children move with their parent
        public Vector3 position
        {
            // Parents add only their position in this stub, unlike Unity, where their rotation and
            // scale also carry over to children.
            get { return m_parent == null ? m_localPosition : m_parent.position + m_localPosition; }
            set { m_localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        // keeps the world position
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 world = position;
                Siblings().Remove(this);
                m_parent = value;
                Siblings().Add(this);
                position = world;
            }
        }

        public int childCount { get { return m_children.Count; } }

        // a direct child
        public Transform Find(string name)
        {
            // Only a direct child with this exact name; Unity also accepts a slash-separated path.
            return m_children.Find(c => c.gameObject.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(m_children).GetEnumerator();
        }

        internal List<Transform> Siblings()
        {
            if (m_parent != null) return m_parent.m_children;
            return gameObject.m_inScene ? Application.s_roots : new List<Transform>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        // a message is a method found by name, public or private
        internal void Send(string message, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(this, args);
        }
    }
}
