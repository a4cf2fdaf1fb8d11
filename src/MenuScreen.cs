using UnityEngine;

/// <summary>
/// One screen of the menu, on an object under MenuUI's object; MenuUI finds it by its type.
/// </summary>
public class MenuScreen : MonoBehaviour
{
    /// <summary>
    /// Identifier MenuUI switches screens by.
    /// </summary>
    public ScreenType type;
    /// <summary>
    /// Selected when this screen is switched to.
    /// </summary>
    public GameObject onSwitchInteractable;
    /// <summary>
    /// Reselected while this screen is shown and nothing is selected.
    /// </summary>
    public GameObject defaultInteractable;

    public bool IsScreenType(ScreenType screenType)
    {
        return type == screenType;
    }

    /// <summary>
    /// Hides this screen by deactivating its object.
    /// </summary>
    public void DisableScreen()
    {
        gameObject.SetActive(false);
    }
}
