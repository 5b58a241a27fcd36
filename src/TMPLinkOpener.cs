/*
 * Opens a fixed web address when a click lands on any link in this object's TextMeshPro text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class TMPLinkOpener : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(GetComponent<TextMeshProUGUI>(), eventData.position, eventData.pressEventCamera);
        // -1 means no link was under the pointer.
        if (linkIndex != -1) Application.OpenURL("https://community.example/invite");
    }
}
