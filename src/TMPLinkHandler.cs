using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// Enhanced TMP Text link handler to execute different calls than what is on the asset page, now that we're using a WebGL build.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
public class TMPLinkHandler : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Singular text field associated with this handler
    /// </summary>
    TMP_Text textMeshPro;
    /// <summary>
    /// Mapping of link IDs in the TMP text-field and their associated URLs pointing to associated resources.
    /// </summary>
    private static Dictionary<string, string> TMPLinkIDToURL = new Dictionary<string, string>()
    {
        { "linkPUN", "https://assetstore.unity.com/packages/tools/network/pun-2-free-119922" },
        { "linkALINE", "https://assetstore.unity.com/packages/tools/gui/aline-162772" },
        { "linkFEEL", "https://assetstore.unity.com/packages/tools/particles-effects/feel-183370" },
        { "linkUSFX", "https://assetstore.unity.com/packages/audio/sound-fx/universal-sound-fx-17256" },
        { "linkSKYBOX", "https://polyhaven.com/a/kloppenheim_06_puresky"}
    };
    
    void Awake() 
    {
        textMeshPro = GetComponent<TMP_Text>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("OnPointerClick() called!");
        // FindIntersectingLink returns -1 when no link is under the pointer.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, eventData.position, eventData.enterEventCamera);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
            string linkID = linkInfo.GetLinkID();
            Debug.Log("Clicked link ID: " + linkID);
            
            // Link IDs not in the table are ignored.
            if (TMPLinkIDToURL.TryGetValue(linkID, out string url))
            {
                // The URL opens through Unity's platform URL handling.
                Application.OpenURL(url);
            }
        }
    }
}
