/*
 * Shows and hides a modal yes/no dialog and runs two dimming masks behind open windows. All fades
 * and slides use DOTween with SetUpdate(true), so they play even when Time.timeScale is zero. The
 * general mask keeps a list of open windows in onMaskWindow and moves itself just below the last
 * window added; the get-item mask is toggled on its own. SetYesOrNoWindow fills in the texts,
 * stores the click id on OnClick.instance and slides the panel in. CloseYesOrNoWindow slides it
 * out and releases the mask once that slide finishes.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class YesOrNoWindow : MonoBehaviour
{
    public static YesOrNoWindow instance;

    public List<Transform> onMaskWindow;

    public GameObject windowMask;

    public GameObject getItemWindowMask;

    public RectTransform yesOrNoWindow;

    public Text yesOrNoTitle;

    public Text yesOrNoMassage;

    public Button yes;

    public Button no;

    public float windowMaskCloseTime = 0.2f;

    public bool yesOrNoIsShow = false;

    private static TweenCallback fx;

    public bool MaskShow()
    {
        // Either mask being active counts as shown; getItemWindowMask may be unassigned.
        bool flag = this.windowMask.activeSelf || (this.getItemWindowMask != null && this.getItemWindowMask.activeSelf);
        return flag;
    }

    public void ShwoWindowMask(Transform window, bool on, float fabe = 0.75f, float showTime = 0.2f, bool getItemMask = false)
    {
        if (getItemMask)
        {
            if (on)
            {
                this.getItemWindowMask.SetActive(true);
                // Killing first stops a running fade-out whose OnComplete would otherwise
                // deactivate the mask just after it was reopened.
                this.getItemWindowMask.GetComponent<Image>().DOKill(false);
                this.getItemWindowMask.GetComponent<Image>().DOFade(fabe, showTime).SetUpdate(true);
            }
            else if (!GetItemWindow.instance.getItemWindow.activeSelf)
            {
                // The get-item mask stays visible while GetItemWindow's window is still open.
                this.getItemWindowMask.GetComponent<Image>().DOFade(0f, showTime).SetUpdate(true).OnComplete(delegate ()
                {
                    this.getItemWindowMask.SetActive(false);
                });
            }
        }
        else
        {
            if (on)
            {
                // Duplicates are skipped, so a window opened twice needs only one close to leave
                // the list.
                if (!this.onMaskWindow.Contains(window))
                {
                    this.onMaskWindow.Add(window);
                }
            }
            else
            {
                this.onMaskWindow.Remove(window);
            }
            if (this.onMaskWindow.Count > 0)
            {
                if (on)
                {
                    this.windowMask.SetActive(true);
                    this.windowMask.GetComponent<Image>().DOKill(false);
                    this.windowMask.GetComponent<Image>().DOFade(fabe, showTime).SetUpdate(true);
                }
                // Puts the mask directly below the last window. Example: window at index 5 and
                // mask at 2. Taking the mask out shifts the window to 4, so num becomes 4 and the
                // window ends at 5. If the mask is already above the window, num stays as it is.
                int num = this.onMaskWindow[this.onMaskWindow.Count - 1].GetSiblingIndex();
                if (num > this.windowMask.transform.GetSiblingIndex())
                {
                    num--;
                }
                this.windowMask.transform.SetSiblingIndex(num);
            }
            else
            {
                // The mask fades only when no listed window remains, and it is deactivated after
                // the fade ends.
                this.windowMask.GetComponent<Image>().DOFade(0f, this.windowMaskCloseTime).SetUpdate(true).OnComplete(delegate ()
                {
                    this.windowMask.SetActive(false);
                });
            }
        }
    }

    public void SetYesOrNoWindow(int clickId, string title, string massage, bool backMask = false, bool canClose = true)
    {
        OnClick.instance.ID = clickId;
        this.yesOrNoTitle.text = title;
        this.yesOrNoMassage.text = massage;
        // The No button is hidden when clickId is -1 or canClose is false.
        this.ShowYesOrNoWindow(true, backMask, clickId != -1 && canClose);
    }

    public void CloseYesOrNoWindow()
    {
        this.ShowYesOrNoWindow(false, false, true);
    }

    private void ShowYesOrNoWindow(bool show, bool backMask = false, bool canClose = true)
    {
        this.no.gameObject.SetActive(canClose);
        if (show)
        {
            // Calling again while shown skips the slide and only updates the texts, the id and the
            // No button.
            if (!this.yesOrNoIsShow)
            {
                this.yesOrNoIsShow = true;
                this.yesOrNoWindow.DOKill(false);
                this.ShwoWindowMask(this.yesOrNoWindow, true, 0.75f, 0.2f, backMask);
                this.yesOrNoWindow.gameObject.SetActive(true);
                this.yesOrNoWindow.DOAnchorPosX(0f, 0.3f, false).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(delegate ()
                {
                    OnClick.instance.Over = false;
                });
            }
        }
        else if (this.yesOrNoIsShow)
        {
            OnClick.instance.Over = true;
            this.yesOrNoIsShow = false;
            // The mask is released only after the slide-out completes.
            this.yesOrNoWindow.DOAnchorPosX(-1440f, 0.3f, false).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(delegate ()
            {
                this.yesOrNoWindow.gameObject.SetActive(false);
                this.ShwoWindowMask(this.yesOrNoWindow, false, 0.75f, 0.2f, this.getItemWindowMask != null && this.getItemWindowMask.activeSelf);
            });
        }
    }

    private void Start()
    {
        this.windowMask.SetActive(false);
    }

    private void Awake()
    {
        // Callers reach the dialog through instance, so Awake must run before any call.
        YesOrNoWindow.instance = this;
    }
}
