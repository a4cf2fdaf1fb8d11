/*
 * Two named action maps are built: UI for menus and Player for gameplay. Each constructor adds one
 * action per name. Code can reach each action through its field, while the host's press command
 * finds it by its string name. MenuToggle is in both maps, so which one answers depends on which
 * map is enabled.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, as the Input System generates them from its input actions asset.
/// </summary>
public class AllInputActions
{
    /// <summary>
    /// Both maps are created once with the object and never replaced, so any reference to a map or
    /// to one of its actions stays the same.
    /// </summary>
    public UIActions UI { get; } = new UIActions();
    public PlayerActions Player { get; } = new PlayerActions();

    public class UIActions : InputActionMap
    {
        public readonly InputAction Navigate, Submit, Cancel, Point, Click, ScrollWheel, MiddleClick, RightClick, MenuToggle;

        public UIActions()
        {
            Navigate = AddAction("Navigate");
            Submit = AddAction("Submit");
            Cancel = AddAction("Cancel");
            Point = AddAction("Point");
            Click = AddAction("Click");
            ScrollWheel = AddAction("ScrollWheel");
            MiddleClick = AddAction("MiddleClick");
            RightClick = AddAction("RightClick");
            MenuToggle = AddAction("MenuToggle");
        }
    }

    public class PlayerActions : InputActionMap
    {
        public readonly InputAction Aim, Fire, CursorPosition, Held, Zoom, MenuToggle;

        public PlayerActions()
        {
            Aim = AddAction("Aim");
            Fire = AddAction("Fire");
            CursorPosition = AddAction("CursorPosition");
            Held = AddAction("Held");
            Zoom = AddAction("Zoom");
            MenuToggle = AddAction("MenuToggle");
        }
    }
}
