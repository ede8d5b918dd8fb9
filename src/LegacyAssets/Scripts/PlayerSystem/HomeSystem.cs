/*
 * Drives home-screen UI timing: LateUpdate counts down scrollbarChange once per frame and then
 * eases the shop message scrollbar to zero. The coroutines delay opening the home panel, which is
 * filled with either the home list or the map choice list, or delay clicking the first skill view
 * size button.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.U2D;

public partial class HomeSystem : MonoBehaviour
{
    private void LateUpdate()
    {
        if (scrollbarChange > 0) {
                scrollbarChange -= 1;
            // Fires once, on the frame the count first reaches zero; a value of 2 fires on the
            // second LateUpdate.
            if (scrollbarChange <= 0)
            {
                // SetUpdate(true) runs the tween on unscaled time, so it still moves when
                // timeScale is zero.
                DOTween.To(() => shopMassageScrollbar.value, x => shopMassageScrollbar.value = x, 0, 0.1f).SetUpdate(true).SetEase(Ease.Linear);
            }
        }
    }

    IEnumerator ShowHomeSystem(float waitTime = 0, bool baseHome = true)
    {
        yield return new WaitForSeconds(waitTime);
        homeSystemButton.interactable = false;
        isShowHomeSystem = false;
        TipsWindow.instance.showTipsTime = -100;
        homeSystem.SetActive(true);
        if (baseHome)
        {
		    SetHomeList();
        }
        else
        {
		    SetMapChooseList();
        }
	    UIMove.instance.HomeListUimove(true);
        WorldMapSystem.instance.worldMapSystemHolder.gameObject.SetActive(false);
    }


    IEnumerator ShowSkendView(float waitTime = 0, bool baseHome = true)
    {
        yield return new WaitForSeconds(0.1f);
        skillViewSizeButton[0].GetComponent<Button>().onClick.Invoke();
    } 
}
