// Stand-in for the Unity engine, written from this project's callers: keyboard, mouse and one
// virtual gamepad, whose held state the driver sets before each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A = 0,
        D,
        E,
        F,
        Space,
        Escape
    }

    /// <summary>
    /// Down and up are the frames on which a key's held state changes.
    /// </summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static readonly HashSet<int> heldMouseButtons = new HashSet<int>();
        static Vector3 m_vecMousePosition;

        /// <summary>
        /// Where the pointer is; a locked cursor stays at the centre of the view.
        /// </summary>
        public static Vector3 mousePosition
        {
            get
            {
                Camera camera = Camera.main;
                if (Cursor.lockState == CursorLockMode.Locked && camera != null)
                {
                    return new Vector3(camera.pixelWidth * 0.5f, camera.pixelHeight * 0.5f, 0.0f);
                }
                return m_vecMousePosition;
            }
            set
            {
                m_vecMousePosition = value;
            }
        }

        static HashSet<KeyCode> m_LastKeys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return heldKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return heldKeys.Contains(key) && !m_LastKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !heldKeys.Contains(key) && m_LastKeys.Contains(key);
        }

        public static bool GetMouseButton(int iButton)
        {
            return heldMouseButtons.Contains(iButton);
        }

        internal static void EndFrame()
        {
            m_LastKeys = new HashSet<KeyCode>(heldKeys);
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        public bool isPressed;

        bool m_bWasPressed;

        public bool wasPressedThisFrame => isPressed && !m_bWasPressed;
        public bool wasReleasedThisFrame => !isPressed && m_bWasPressed;

        internal void EndFrame()
        {
            m_bWasPressed = isPressed;
        }
    }

    public class StickControl
    {
        public Vector2 value;

        public Vector2 ReadValue()
        {
            return value;
        }
    }

    /// <summary>
    /// Connected while it is current; the motor speeds last set are kept so they can be read.
    /// </summary>
    public class Gamepad
    {
        public static Gamepad current;

        public StickControl leftStick = new StickControl();
        public StickControl rightStick = new StickControl();
        public ButtonControl aButton = new ButtonControl();
        public ButtonControl xButton = new ButtonControl();
        public ButtonControl yButton = new ButtonControl();

        public float leftMotorSpeed;
        public float rightMotorSpeed;

        public void SetMotorSpeeds(float flLeft, float flRight)
        {
            leftMotorSpeed = flLeft;
            rightMotorSpeed = flRight;
        }

        internal void EndFrame()
        {
            aButton.EndFrame();
            xButton.EndFrame();
            yButton.EndFrame();
        }
    }
}
