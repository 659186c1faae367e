// Stand-in for the Unity engine, written from this project's callers: objects, components and
// transforms of a scene.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything in a scene; once destroyed, an object compares equal to null.
    /// </summary>
    public class Object
    {
        internal bool m_bDestroyed;

        public string name;

        /// <summary>
        /// The object goes at the end of the frame, so it still compares unequal to null until then.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Host.m_PendingDestroys.Add(obj);
        }

        /// <summary>
        /// Copies a prefab with its components and their field values into the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name);
            copy.transform = (Transform)original.transform.Copy();
            copy.transform.gameObject = copy;
            foreach (Component component in original.m_Components)
            {
                copy.Attach(component.Copy());
            }
            return copy;
        }

        static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.m_bDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    /// <summary>
    /// Its private Awake, Start and Update are called by the frame loop in Host.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool m_bStarted;

        internal void Call(string strMethod)
        {
            MethodInfo method = GetType().GetMethod(strMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, null);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_bIsPrefab;

        public Transform transform { get; internal set; }

        public GameObject(string strName) : this(strName, false)
        {
        }

        /// <summary>
        /// A prefab is a template that is kept out of the scene, so it never wakes or updates.
        /// </summary>
        internal GameObject(string strName, bool bIsPrefab)
        {
            name = strName;
            m_bIsPrefab = bIsPrefab;
            transform = new Transform();
            transform.gameObject = this;
            if (!bIsPrefab)
            {
                Host.m_SceneObjects.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            m_Components.Add(component);
            if (!m_bIsPrefab && (component is MonoBehaviour behaviour))
            {
                behaviour.Call("Awake");
            }
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in m_Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Position, scale and rotation; a child keeps its offset from its parent and so follows it.
    /// </summary>
    public class Transform : Component
    {
        Transform m_Parent;
        Vector3 m_vecPosition;

        public Vector3 localScale = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3 eulerAngles;

        public Vector3 position
        {
            get { return ReferenceEquals(m_Parent, null) ? m_vecPosition : m_Parent.position + m_vecPosition; }
            set { m_vecPosition = ReferenceEquals(m_Parent, null) ? value : value - m_Parent.position; }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                Vector3 vecPosition = position;
                m_Parent = value;
                position = vecPosition;
            }
        }
    }
}
