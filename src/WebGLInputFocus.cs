/*
 * Caches the required TMP input field in Awake, then subscribes to its onSelect event in Start.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_InputField))]
public class WebGLInputFocus : MonoBehaviour
{
    private TMP_InputField inputField;

    void Awake()
    {
        inputField = GetComponent<TMP_InputField>();
    }

    void Start()
    {
        // Safe to use inputField here because Awake always runs before Start.
        inputField.onSelect.AddListener(OnInputFieldSelected);
    }

    private void OnInputFieldSelected(string text)
    {

    }
}
