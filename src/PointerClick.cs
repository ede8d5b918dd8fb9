/*
 * Plays a click sound for the first interactable Button, Toggle, Slider or Dropdown on the object,
 * checked in that order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PointerClick : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// -1 picks the control's default sound (2, 4, 1 or 2). Any value from 0 replaces it.
    /// </summary>
    public int playSE = -1;
    public void OnPointerClick(PointerEventData eventData)
    {
        Button thisButton = GetComponent<Button>();
        if (thisButton != null && thisButton.interactable)
        {
            DateFile.instance.PlayeSE(playSE >= 0 ? playSE : 2);
            return;
        }
        Toggle thisToggle = GetComponent<Toggle>();
        if (thisToggle != null && thisToggle.interactable)
        {
            DateFile.instance.PlayeSE(playSE >= 0 ? playSE : 4);
            return;
        }
        Slider thisSlider = GetComponent<Slider>();
        if (thisSlider != null && thisSlider.interactable)
        {
            DateFile.instance.PlayeSE(playSE >= 0 ? playSE : 1);
            return;
        }
        Dropdown thisDropdown = GetComponent<Dropdown>();
        if (thisDropdown != null && thisDropdown.interactable)
        {
            DateFile.instance.PlayeSE(playSE >= 0 ? playSE : 2);
            // If none of them is present and interactable, nothing plays.
            return;
        }
    }
}
