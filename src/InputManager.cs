/*
 * Owns one persistent AllInputActions instance and exposes static helpers that switch between UI
 * controls, player controls or none, recording the choice in CurrentControlsType. Awake sets up
 * the singleton, builds the actions and enables both maps, so the static methods need an
 * InputManager to have woken first. The getter functions read input only while the matching map is
 * enabled, returning false or a zero vector otherwise, so callers need no separate check of the
 * current mode.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class InputManager : MonoBehaviour
{
    public static ControlsType CurrentControlsType { get; set; }
    public static AllInputActions inputActions { get; private set; }

    public static InputManager instance;

    //The maximum you can be aiming at and still be considered "idle"
    public const float AIM_HELD_THRESHOLD = 0.125f;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // The whole object survives scene loads, and any duplicate in a later scene destroys
            // its own object before touching inputActions.
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        inputActions = new AllInputActions();

        EnableUIActions();
        EnablePlayerActions();

        // Stops the mobile on-screen keyboard from showing its own text input field.
        TouchScreenKeyboard.hideInput = true;
    }

    #region Enable/Disable
    //Helper methods to enable and disable groups of actions
    public static void EnableUIActions()
    {
        // The map is enabled first, then each action in it by name; the Disable helpers mirror
        // this pattern.
        inputActions.UI.Enable();
        inputActions.UI.Navigate.Enable();
        inputActions.UI.Submit.Enable();
        inputActions.UI.Cancel.Enable();
        inputActions.UI.Point.Enable();
        inputActions.UI.Click.Enable();
        inputActions.UI.ScrollWheel.Enable();
        inputActions.UI.MiddleClick.Enable();
        inputActions.UI.RightClick.Enable();
        inputActions.UI.MenuToggle.Enable();
    }

    public static void DisableUIActions()
    {
        inputActions.UI.Disable();
        inputActions.UI.Navigate.Disable();
        inputActions.UI.Submit.Disable();
        inputActions.UI.Cancel.Disable();
        inputActions.UI.Point.Disable();
        inputActions.UI.Click.Disable();
        inputActions.UI.ScrollWheel.Disable();
        inputActions.UI.MiddleClick.Disable();
        inputActions.UI.RightClick.Disable();
        inputActions.UI.MenuToggle.Disable();
    }

    public static void EnablePlayerActions()
    {
        inputActions.Player.Enable();
        inputActions.Player.Aim.Enable();
        inputActions.Player.Fire.Enable();
        inputActions.Player.CursorPosition.Enable();
        inputActions.Player.Held.Enable();
        inputActions.Player.Zoom.Enable();
        inputActions.Player.MenuToggle.Enable();
    }

    public static void DisablePlayerActions()
    {
        inputActions.Player.Disable();
        inputActions.Player.Aim.Disable();
        inputActions.Player.Fire.Disable();
        inputActions.Player.CursorPosition.Disable();
        inputActions.Player.Held.Disable();
        inputActions.Player.Zoom.Disable();
        inputActions.Player.MenuToggle.Disable();
    }

    #endregion

    #region Switch
    public static void SwitchToUIControls()
    {
        // Player actions are turned off before UI actions come on; the other Switch methods use
        // the same helpers in their own orders.
        DisablePlayerActions();
        EnableUIActions();

        CurrentControlsType = ControlsType.UI;
    }

    public static void SwitchToPlayerControls()
    {
        EnablePlayerActions();
        DisableUIActions();

        CurrentControlsType = ControlsType.Player;
    }

    public static void SwitchToNoControls()
    {
        DisablePlayerActions();
        DisableUIActions();

        CurrentControlsType = ControlsType.None;
    }

    /// <summary>
    /// Toggles between UI controls and player controls.
    /// </summary>
    public static void ToggleControls()
    {
        // The UI map's enabled flag alone decides the direction, so from the none state this
        // switches to UI controls.
        if (inputActions.UI.enabled)
        {
            SwitchToPlayerControls();
        }
        else
        {
            SwitchToUIControls();
        }
    }

    public static void SwitchToControls(ControlsType controlsType)
    {
        switch (controlsType)
        {
            case ControlsType.Player:
                SwitchToPlayerControls();
                break;

            case ControlsType.UI:
                SwitchToUIControls();
                break;

            // Any value other than Player or UI, including None, disables both maps.
            default:
                SwitchToNoControls();
                break;
        }
    }

    #endregion

    #region Getter Functions
    //Using .enabled for the bool checks so we don't get actions from when the action sets are disabled
    public static bool UISubmitWasPressedThisFrame()
    {
        if (!inputActions.UI.enabled)
            return false;
        return inputActions.UI.Submit.WasPressedThisFrame();
    }

    public static bool UICancelWasPressedThisFrame()
    {
        if (!inputActions.UI.enabled)
            return false;
        return inputActions.UI.Cancel.WasPressedThisFrame();
    }

    public static bool PlayerHeldIsPressed()
    {
        if (!inputActions.Player.enabled)
            return false;
        return inputActions.Player.Held.IsPressed();
    }

    public static bool PlayerFireIsPressed()
    {
        if (!inputActions.Player.enabled)
            return false;
        return inputActions.Player.Fire.IsPressed();
    }

    public static bool PlayerFireWasPressedThisFrame()
    {
        if (!inputActions.Player.enabled)
            return false;
        return inputActions.Player.Fire.WasPressedThisFrame();
    }

    public static bool PlayerAimWasHeldThisFrame()
    {
        if (!inputActions.Player.enabled)
            return false;
        // Compares the stick length, not either axis, against AIM_HELD_THRESHOLD; a length of
        // exactly 0.125 still counts as idle.
        return inputActions.Player.Aim.ReadValue<Vector2>().magnitude > AIM_HELD_THRESHOLD;
    }

    public static Vector2 PlayerAimThisFrame()
    {
        if (!inputActions.Player.enabled)
            return Vector2.zero;
        return inputActions.Player.Aim.ReadValue<Vector2>();
    }

    #endregion
}
