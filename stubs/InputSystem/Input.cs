// Stand-in for Unity's Input System package (PlayerInput, InputAction): not the real library.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions { get; } = new InputActionAsset();
    }

    public class InputActionAsset
    {
        private static readonly Dictionary<string, InputAction> s_Actions = new Dictionary<string, InputAction>();

        static InputActionAsset()
        {
            Engine.Resetting += s_Actions.Clear;
        }

        /// <summary>The one shared action of that name: the host's device drives it.</summary>
        public InputAction FindAction(string name) => Get(name);

        public static InputAction Get(string name)
        {
            if (!s_Actions.TryGetValue(name, out var action))
            {
                s_Actions[name] = action = new InputAction();
            }
            return action;
        }
    }

    public class InputAction
    {
        private bool m_Pressed;
        private int m_PressedFrame = -1;
        private int m_ReleasedFrame = -1;
        private Vector2 m_Value;

        public bool WasPressedThisFrame() => m_PressedFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => m_ReleasedFrame == Time.frameCount;
        public bool IsPressed() => m_Pressed;
        public T ReadValue<T>() where T : struct => m_Value is T v ? v : default;

        /// <summary>Host only: the press is seen in the next frame.</summary>
        public void Press()
        {
            m_Pressed = true;
            m_PressedFrame = Time.frameCount + 1;
        }

        public void Release()
        {
            m_Pressed = false;
            m_ReleasedFrame = Time.frameCount + 1;
        }

        public void SetValue(Vector2 value) => m_Value = value;
    }
}
