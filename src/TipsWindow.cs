/*
 * Shows short tip popups and keeps a readable log of them. SetTips places and sizes the popup,
 * appends to or replaces its text, raises the display timer and plays the scale-in tween built by
 * SetTipsWindow. LateUpdate then counts showTipsTime down once per frame and plays the tween
 * backwards at zero. InRead turns a tip id and arguments into text while recording the entry.
 * UpdateTipsRead formats the log, filtered by level, into showTips, and ShowTips and SetTipsPage
 * page through it 25 entries at a time.
 */
using UnityEngine.Playables;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TipsWindow : MonoBehaviour
{
    public static TipsWindow instance;
    public RectTransform tips;
    public Text tipsMassage;
    /// <summary>
    /// Each entry holds tip id, year and day-turn index, followed by the tip's arguments. Start
    /// creates it, so InRead with a nonzero id needs Start to have run.
    /// </summary>
    private List<string[]> newTipsDate;
    public GameObject tipsReadWindow;
    public Text tipsReadMassage;
    public Scrollbar tipsReadScrollbar;
    public Toggle showAllTipsRead;
    public Text pagSizeText;
    /// <summary>
    /// Page size used by UpdateTipsRead and ShowTips.
    /// </summary>
    private const int maxTipsSize = 25;
    public Button tipsButton;
    public bool tipsIsShow;
    /// <summary>
    /// Counted in frames, since LateUpdate subtracts 1 per frame while a tip is shown.
    /// </summary>
    public float showTipsTime;
    private List<string> showTips = new List<string>();
    /// <summary>
    /// Zero-based page currently shown in the log window.
    /// </summary>
    private int showTipsIndex;

    private void SetTipsWindow()
    {
        // The tween is kept (not auto-killed), paused and set to ignore timeScale. DOPlayForward
        // and DOPlayBackwards reuse it to show and hide the popup.
        Tweener tweener = ShortcutExtensions.DOScale(tips, new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.OutBack)
            .SetUpdate(true);
        tweener.SetAutoKill(false);
        tweener.Pause();
    }

    public void SetTips(int tipsId, string[] textDate, int time, float x = -755f, float y = -380f, int w = 400,
        int h = 100)
    {
        tips.sizeDelta = new Vector2(w, h);
        // While a tip is already shown, graphics fade in again only if the position changes. When
        // hidden, they always fade from 0 to 1 over 0.2 seconds.
        if (tipsIsShow)
        {
            Vector3 vector = new Vector3(x, y, tips.transform.localPosition.z);
            if (tips.transform.localPosition != vector)
            {
                tips.transform.localPosition = vector;
                Component[] componentsInChildren = tips.GetComponentsInChildren<Component>();
                foreach (var t in componentsInChildren)
                {
                    if (t is Graphic)
                    {
                        (t as Graphic).CrossFadeAlpha(0f, 0f, true);
                        (t as Graphic).CrossFadeAlpha(1f, 0.2f, true);
                    }
                }
            }
        }
        else
        {
            tips.transform.localPosition = new Vector3(x, y, tips.transform.localPosition.z);
            Component[] componentsInChildren2 = tips.GetComponentsInChildren<Component>();
            foreach (var t in componentsInChildren2)
            {
                if (t is Graphic)
                {
                    (t as Graphic).CrossFadeAlpha(0f, 0f, true);
                    (t as Graphic).CrossFadeAlpha(1f, 0.2f, true);
                }
            }
        }

        // Tips whose table field 2 is 1 stack on new lines, and the height becomes 20 per line
        // plus 60, at least 100; 3 lines give 120. Any other tip replaces the text and keeps the
        // w×h size.
        if (tipsId != 0 && int.Parse(DateFile.instance.tipsMassageDate[tipsId][2]) == 1)
        {
            if (tipsMassage.text == "")
            {
                tipsMassage.text = InRead(tipsId, textDate);
            }
            else
            {
                Text text = tipsMassage;
                text.text = text.text + "\n" + InRead(tipsId, textDate);
            }

            string[] array = tipsMassage.text.Split('\n');
            tips.sizeDelta = new Vector2(w, Mathf.Max(array.Length * 20 + 60, 100));
        }
        else
        {
            tipsMassage.text = InRead(tipsId, textDate);
        }

        // The timer only ever rises, so a shorter tip never cuts a longer one short.
        if (time > showTipsTime)
        {
            showTipsTime = time;
        }

        if (!tipsIsShow)
        {
            ShortcutExtensions.DOPlayForward(tips);
            tipsIsShow = true;
        }
    }

    public string InRead(int tipsId, string[] textDate)
    {
        string result;
        // Id 0 returns textDate[0] unchanged and records nothing.
        if (tipsId == 0)
        {
            result = textDate[0];
        }
        else
        {
            string[] array = new string[textDate.Length + 3];
            array[0] = tipsId.ToString();
            array[1] = DateFile.instance.year.ToString();
            array[2] = DateFile.instance.GetDayTrun(0).ToString();
            for (int i = 3; i < array.Length; i++)
            {
                array[i] = textDate[i - 3];
            }

            newTipsDate.Add(array);
            // Level-3 tips go only into this window's list, not into the DateFile list.
            if (int.Parse(DateFile.instance.tipsMassageDate[tipsId][1]) != 3)
            {
                DateFile.instance.tipsTextList.Add(array);
            }

            // Template field 99 has placeholders "D0", "D1" and so on, replaced by the arguments
            // in order.
            string text = DateFile.instance.tipsMassageDate[tipsId][99];
            for (int j = 0; j < textDate.Length; j++)
            {
                text = text.Replace("D" + j, textDate[j]);
            }

            result = text;
        }

        return result;
    }

    /// <summary>
    /// Level 0 includes every tip. After rebuilding, the view jumps to the last page: 30 entries
    /// give (30-1)/25 = 1, the second page. No entries give page 0.
    /// </summary>
    public void UpdateTipsRead(int level = 0)
    {
        showTips.Clear();
        for (int i = 0; i < newTipsDate.Count; i++)
        {
            int tipsId = int.Parse(newTipsDate[i][0]);
            int tipsLevel = int.Parse(DateFile.instance.tipsMassageDate[tipsId][1]);
            if (level == 0 || tipsLevel == level)
            {
                string text = DateFile.instance.tipsMassageDate[tipsId][99];
                for (int j = 3; j < newTipsDate[i].Length; j++)
                {
                    text = text.Replace("D" + (j - 3), newTipsDate[i][j]);
                }

                showTips.Add(string.Format("{0} {1}{2}{3}{4} {5}{6}  </color>{7}\n", new object[]
                {
                    DateFile.instance.massageDate[10][1].Split('|')[tipsLevel],
                    DateFile.instance.massageDate[10][0].Split('|')[0],
                    DateFile.instance.massageDate[16][1],
                    int.Parse(newTipsDate[i][1]),
                    DateFile.instance.massageDate[16][3],
                    DateFile.instance.solarTermsDate[int.Parse(newTipsDate[i][2])][0],
                    DateFile.instance.massageDate[10][0].Split('|')[1],
                    text
                }));
            }
        }

        showTipsIndex = (Mathf.Max(showTips.Count - 1, 0) / maxTipsSize);
        ShowTips(showTipsIndex);
    }

    /// <summary>
    /// The format string is "{start}{start+1}…" while the whole showTips array is passed as
    /// arguments, so each placeholder picks its entry by absolute index.
    /// </summary>
    private void ShowTips(int baseIndex)
    {
        tipsReadMassage.text = "";
        int start = baseIndex * maxTipsSize;
        int end = Mathf.Min(showTips.Count, start + maxTipsSize);
        string text = "";
        for (int i = start; i < end; i++)
        {
            string text2 = text;
            text = text2 + "{" + i + "}";
        }

        for (int j = start; j < end; j++)
        {
            tipsReadMassage.text = string.Format(text, showTips.ToArray());
        }

        // The page label is one-based, with a total of at least 1 even when the log is empty.
        pagSizeText.text = string.Format("{0} / {1}", start / maxTipsSize + 1,
            Mathf.Max(Mathf.CeilToInt((float) showTips.Count / 25f), 1));
    }

    /// <summary>
    /// A negative value steps back and a positive value steps forward, wrapping at both ends, and 0
    /// does nothing. Example: 51 entries give lastPage 2.
    /// </summary>
    public void SetTipsPage(int value)
    {
        int lastPage = Mathf.Max(Mathf.CeilToInt((float) showTips.Count / 25f), 1) - 1;
        if (value < 0)
        {
            if (showTipsIndex > 0)
            {
                showTipsIndex--;
                ShowTips(showTipsIndex);
            }
            else if (showTipsIndex <= 0)
            {
                showTipsIndex = lastPage;
                ShowTips(showTipsIndex);
            }
        }

        if (value > 0)
        {
            if (showTipsIndex < lastPage)
            {
                showTipsIndex++;
                ShowTips(showTipsIndex);
            }
            else if (showTipsIndex >= lastPage)
            {
                showTipsIndex = 0;
                ShowTips(showTipsIndex);
            }
        }
    }

    public void ShowTipsRead()
    {
        YesOrNoWindow.instance.ShwoWindowMask(tipsReadWindow.transform, true, 0.75f, 0.2f, false);
        tipsReadWindow.SetActive(true);
        // Rebuilds the log with every level each time the window opens.
        UpdateTipsRead(0);
    }

    public void ColseTipsRead()
    {
        // Resets the show-all toggle before closing, so the next open starts unfiltered.
        showAllTipsRead.isOn = true;
        tipsReadWindow.SetActive(false);
        YesOrNoWindow.instance.ShwoWindowMask(tipsReadWindow.transform, false, 0.75f, 0.2f, false);
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // The list is copied, so InRead adds to this copy and to DateFile's list separately.
        newTipsDate = new List<string[]>(DateFile.instance.tipsTextList);
        tipsReadWindow.SetActive(false);
        tipsReadWindow.transform.localPosition = new Vector3(0f, 60f, 0f);
        tips.transform.localPosition = new Vector3(tips.transform.localPosition.x, -360f, tips.transform.localPosition.z);
        // The popup starts at scale 0 and only grows when SetTips plays the tween.
        tips.transform.localScale = new Vector3(0f, 0f, 0f);
        SetTipsWindow();
        tipsMassage.text = "";
        // The tips log button works only when no tutorial is running.
        tipsButton.interactable = DateFile.instance.teachingOpening == 0;
        if (tipsReadWindow.activeInHierarchy && Input.GetMouseButtonDown(1))
        {
            ColseTipsRead();
        }
    }
    
    private void LateUpdate()
    {
        if (tipsIsShow)
        {
            showTipsTime--;
            if (showTipsTime <= 0)
            {
                // At zero the tween plays backwards, every graphic is made transparent at once,
                // the text is cleared, and tipsIsShow is reset so the next SetTips repositions the
                // popup and fades it in again.
                ShortcutExtensions.DOPlayBackwards(tips);
                Component[] componentsInChildren = tips.GetComponentsInChildren<Component>();
                foreach (var t in componentsInChildren)
                {
                    if (t is Graphic)
                    {
                        (t as Graphic).CrossFadeAlpha(0f, 0f, true);
                        tipsMassage.text = "";
                    }
                }

                tipsIsShow = false;
            }
        }
    }
}
