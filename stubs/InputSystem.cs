// Stand-in for the Input System (UnityEngine.InputSystem): action maps and actions that the host
// presses. A press counts only while its action is enabled; it fires performed at once and is
// "this frame" in the first frame that runs after it. A press with a value holds the control there.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionMap
    {
        public readonly List<InputAction> actions = new();

        public InputAction AddAction(string actionName)
        {
            var action = new InputAction(actionName);
            actions.Add(action);
            return action;
        }

        public bool enabled => actions.Exists(a => a.enabled);
        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }

    public class InputAction
    {
        public struct CallbackContext { }

        public string name { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;
        object value;
        int pressedFrame = -1;

        public InputAction(string name) => this.name = name;
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public bool WasPressedThisFrame() => Time.frameCount == pressedFrame;
        public bool IsPressed() => value is Vector2 v ? v.magnitude > 0 : WasPressedThisFrame();
        public T ReadValue<T>() => value is T t ? t : default;

        /// <summary>Host: a key or button bound to this action, with the value it gives, if any.</summary>
        public void Press(object pressedValue = null)
        {
            if (!enabled) return;
            value = pressedValue;
            pressedFrame = Time.frameCount + 1;
            performed?.Invoke(new CallbackContext());
        }
    }
}
