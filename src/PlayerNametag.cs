using UnityEngine;
using TMPro;
using UnityEngine.Animations;

/// <summary>
/// Holds resources for our player's UI nametag over their head.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
[RequireComponent(typeof(PositionConstraint))]
public class PlayerNametag : MonoBehaviour
{
    /// <summary>
    /// Text currently associated with this nametag.
    /// </summary>
    private string playerNametagText;
    /// <summary>
    /// Reference to the accompanying textmeshprougui element.
    /// </summary>
    private TMP_Text textElement;
    /// <summary>
    /// Position constraint used to follow the tracked transform.
    /// </summary>
    private PositionConstraint positionConstraint;
    
    /// <summary>
    /// Default color of text element.
    /// </summary>
    public Color textColor = Color.white;
    
    /// <summary>
    /// Caches component references and applies the current text color.
    /// </summary>
    private void Awake()
    {
        textElement = GetComponent<TMP_Text>();
        positionConstraint = GetComponent<PositionConstraint>();
        playerNametagText = textElement.text;
        // The inspector's textColor is applied so the text matches it before any SetPlayerNametag
        // call.
        UpdateColor();
    }

    /// <summary>
    /// Constrains to an object and sets a player's nametag and color through our text element.
    /// </summary>
    public void SetPlayerNametag(string nametag, Transform transformToTrack, Color color, Vector3 offset = default)
    {
        // The color is stored first, so the UpdateColor inside the other overload applies it.
        SetColor(color);
        SetPlayerNametag(nametag, transformToTrack, offset);
    }
    
    /// <summary>
    /// Constrains to an object and sets a player's nametag through our text element.
    /// </summary>
    public void SetPlayerNametag(string nametag, Transform transformToTrack, Vector3 offset = default)
    {
        //Update text and actual nametag, disable the current constraint.
        textElement.text = nametag;
        playerNametagText = nametag;
        // The constraint stays inactive while its sources are replaced.
        positionConstraint.constraintActive = false;
        //Remove all existing sources from the constraint.
        if (positionConstraint.sourceCount > 0)
        {
            // Removing from the last index down keeps the remaining indices valid.
            for (int i = positionConstraint.sourceCount - 1; i >= 0; i--)
            {
                positionConstraint.RemoveSource(i);
            }
        }
        //Now we'll construct our constraint based on the new runtime arguments.
        positionConstraint.translationOffset = offset;
        // There is a single source with weight 1, so the tag follows the tracked transform
        // exactly, shifted by the offset (zero by default).
        ConstraintSource source = new ConstraintSource();
        source.sourceTransform = transformToTrack;
        source.weight = 1;
        positionConstraint.AddSource(source);
        positionConstraint.constraintActive = true;
        UpdateColor();
    }

    /// <summary>
    /// Sets the player nametag color without updating player nametag text.
    /// </summary>
    public void SetColor(Color color)
    {
        textColor = color;
        UpdateColor();
    }
    
    /// <summary>
    /// Applies the current text color to the player nametag.
    /// </summary>
    public void UpdateColor()
    {
        textElement.color = textColor;
    }

    /// <summary>
    /// Callback invoked by a player (at this point) who wishes to remove their nametag.
    /// </summary>
    public void DestroyNametag()
    {
        // This destroys the whole GameObject, not just this component.
        Destroy(gameObject);
    }
}
