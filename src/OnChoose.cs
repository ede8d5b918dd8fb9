/*
 * Handles picking one choice in the message window, either by click or by the key matching the
 * choice's sibling position. The choice either opens an item or actor picker, or grants the
 * event's booty and moves the window to the next event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnChoose : MonoBehaviour
{
    private int chooseIndex;
    public Button chooseButton;
    public void SetChoose()
    {
        // The choice is ignored while this object is inactive, while the button is not
        // interactable, or while an item window, shop, book shop, get-item or get-actor window is
        // open. This keeps keys from firing through those windows.
        if (!gameObject.activeInHierarchy || !chooseButton.interactable || MassageWindow.instance.itemWindowIsShow || ((ShopSystem.instance != null && ShopSystem.instance.shopWindow.activeInHierarchy) || (BookShopSystem.instance != null && BookShopSystem.instance.shopWindow.activeInHierarchy) || (GetItemWindow.instance != null && GetItemWindow.instance.getItemWindow.activeInHierarchy)) || (GetActorWindow.instance != null && GetActorWindow.instance.getActorWindow.activeInHierarchy))
            return;
        int newEvent = int.Parse(name.Split(',')[1]);
        //道具选项
        if (MassageWindow.instance.chooseItemEvents.Contains(newEvent))
        {
            // Picker events return here, before any booty is given or the window changes.
            MassageWindow.instance.ShowItemsWindow(newEvent);
            return;
        }
        //人物选项
        if (MassageWindow.instance.chooseActorEvents.Contains(newEvent))
        {
            MassageWindow.instance.ShowActorsWindow(newEvent);
            return;
        }
        int addActorId = int.Parse(DateFile.instance.eventDate[newEvent][2]);
        // Field 2 names the actor who gets the booty, with -1 meaning the main actor. Field 7 is
        // the change code.
        int changTyp = int.Parse(DateFile.instance.eventDate[newEvent][7]);
        MassageWindow.instance.GetEventBooty(addActorId == -1 ? DateFile.instance.MianActorID() : addActorId, newEvent);
        // A code above -99 is written to mianEventDate[2]. Exactly -99 negates the event id passed
        // on. Lower codes change neither.
        if (changTyp > -99)
        {
            MassageWindow.instance.mianEventDate[2] = changTyp;
        }
        else if (changTyp == -99)
        {
            newEvent = -newEvent;
        }
        MassageWindow.instance.ChangeMassageWindow(newEvent);
    }
    private void Update()
    {
        // Read every frame, so a reordered choice answers to the key at its new position. The
        // index must stay within massageKeyCode.
        chooseIndex = transform.GetSiblingIndex();
        if(Input.GetKeyDown(DateFile.instance.massageKeyCode[chooseIndex]))
        {
            SetChoose();
        }
    }
}
