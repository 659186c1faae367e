// Stand-in for the Unity engine, written from this project's callers: the frame loop that the
// Unity player would run, driven by the example and the tests.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the scene and runs its frames: physics, then Start before a behaviour's first Update,
    /// then Update, then the destroys of the frame.
    /// </summary>
    public static class Host
    {
        internal static List<GameObject> m_SceneObjects = new List<GameObject>();
        internal static List<Object> m_PendingDestroys = new List<Object>();

        static int m_iFrameCount;

        public static float frameTime = 1.0f / 60.0f;

        public static IReadOnlyList<GameObject> sceneObjects => m_SceneObjects;

        /// <summary>
        /// Set by Application.Quit; the run ends after that frame.
        /// </summary>
        public static bool hasQuit { get; internal set; }

        /// <summary>
        /// Empties the scene and sets time, input, gamepad and cursor back to their start.
        /// </summary>
        public static void NewScene()
        {
            m_SceneObjects.Clear();
            m_PendingDestroys.Clear();
            m_iFrameCount = 0;
            Time.time = 0.0f;
            Time.deltaTime = 0.0f;
            hasQuit = false;
            Input.heldKeys.Clear();
            Input.heldMouseButtons.Clear();
            Input.EndFrame();
            InputSystem.Gamepad.current = null;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        public static GameObject CreatePrefab(string strName)
        {
            return new GameObject(strName, true);
        }

        public static void RunFrame()
        {
            m_iFrameCount++;
            Time.deltaTime = frameTime;
            Time.time = m_iFrameCount * frameTime;

            // Physics advances exactly once per frame by the frame time, unlike Unity, which steps
            // physics at a fixed timestep (0.02 s by default) that may run zero or several times
            // in a frame.
            Physics2D.Step(frameTime);

            // Objects made during this frame's updates start on the next frame.
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject sceneObject in m_SceneObjects.ToArray())
            {
                foreach (Component component in sceneObject.m_Components)
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        behaviours.Add(behaviour);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.m_bStarted && behaviour)
                {
                    behaviour.m_bStarted = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour)
                {
                    behaviour.Call("Update");
                }
            }

            foreach (Object obj in m_PendingDestroys.ToArray())
            {
                DestroyNow(obj);
            }
            m_PendingDestroys.Clear();

            Input.EndFrame();
            InputSystem.Gamepad.current?.EndFrame();
        }

        static void DestroyNow(Object obj)
        {
            obj.m_bDestroyed = true;
            if (obj is GameObject gameObject)
            {
                m_SceneObjects.Remove(gameObject);
                foreach (Component component in gameObject.m_Components)
                {
                    component.m_bDestroyed = true;
                }
                // Children go with their parent.
                foreach (GameObject child in m_SceneObjects.ToArray())
                {
                    if (ReferenceEquals(child.transform.parent, gameObject.transform))
                    {
                        DestroyNow(child);
                    }
                }
            }
        }

        internal static List<T> FindAll<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject sceneObject in m_SceneObjects)
            {
                T component = sceneObject.GetComponent<T>();
                if (component)
                {
                    found.Add(component);
                }
            }
            return found;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only raises the flag that ends the run; Unity's Application.Quit closes the player
            // instead, and does nothing in the Editor.
            Host.hasQuit = true;
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HeaderAttribute : System.Attribute
    {
        /// <summary>
        /// The header text is dropped here; in Unity it shows as a heading above the field in the
        /// Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class TooltipAttribute : System.Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
