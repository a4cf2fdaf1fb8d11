using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

[RequireComponent(typeof(TMP_InputField))]
public class TMPInputFieldController : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    private TMP_InputField inputField;
    private bool isSelected = false;
    private bool isEditing = false;
    
    private void Awake()
    {
        inputField = GetComponent<TMP_InputField>();
    }

    private void OnEnable()
    {
        // These fire only while the UI action map is enabled.
        InputManager.inputActions.UI.Submit.performed += HandleSubmit;
        InputManager.inputActions.UI.Cancel.performed += HandleCancel;
    }

    private void OnDisable()
    {
        InputManager.inputActions.UI.Submit.performed -= HandleSubmit;
        InputManager.inputActions.UI.Cancel.performed -= HandleCancel;
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        // Selecting only highlights the field. The coroutine deactivates it at end of frame, so
        // text entry waits for Submit.
        isEditing = false;
        //Ensure, as is the default with this editor, that the input field is not focused.
        StartCoroutine(UnFocusByDefault());
    }

    public void OnDeselect(BaseEventData eventData)
    {
        //Stop editing the text field.
        Unfocus();
        isSelected = false;
        isEditing = false;
    }

    //We want to focus the element when it hasn't already if the submit button is pressed.
    public void HandleSubmit(InputAction.CallbackContext context)
    {
        // Submit toggles editing, and only for the selected field. Other fields with this
        // component ignore it.
        if (isSelected)
        {
            if (!isEditing)
            {
                isEditing = true;
                Focus();
            }
            else
            {
                isEditing = false;
                Unfocus();
            }
        }
    }
    
    public void HandleCancel(InputAction.CallbackContext context)
    {
        //Logic for getting out of editing while we're already in editing.
        if (isSelected && isEditing)
        {
            // Cancel only leaves editing mode. It does not deselect the field.
            isEditing = false;
            Unfocus();
        }
    }

    public void Focus()
    {
        //Focus on the selected text field and ensure that the text caret is at the end of the text.
        inputField.ActivateInputField();
        // The false argument moves the caret to the end without selecting the text.
        inputField.MoveTextEnd(false);
    }

    public void Unfocus()
    {
        //Stop editing the text field.
        inputField.DeactivateInputField();
    }

    /// <summary>
    /// Removes focus at the end of the frame.
    /// </summary>
    private System.Collections.IEnumerator UnFocusByDefault()
    {
        // This waits until selection handling for the frame has finished before deactivating.
        yield return new WaitForEndOfFrame();
        Unfocus();
    }
}
