/*
 * Runs a crafting panel with four modes chosen by makeTyp. Mode 0 starts a timed job on a home
 * building that later yields a new item. Mode 1 raises a target item's hp value. Mode 2 applies
 * attribute changes from up to three consumed slot items, and mode 3 writes values under keys 71
 * to 76 of a target. ShowMakeWindow or ShowFixWindow opens the panel and SetMakeWindow empties the
 * slots. Every slot change then runs UpdateMakeWindow, which redraws the slot cards, rebuilds the
 * draggable candidates in SetItem and recomputes costs and readiness in UpdateUseResource. Those
 * cost fields persist until a confirmed Start...Item method spends them; mode 0 stores its result
 * in the building record for SetMakeingImage and GetItem.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class MakeSystem : MonoBehaviour
{
    /// <summary>
    /// Assigned to this component in Awake, so it is only usable once Awake has run.
    /// </summary>
    public static MakeSystem instance;

    public RectTransform makeWindowBack;
    /// <summary>
    /// Filled in Start from the '|' parts of massageDate[7011][3], by position; that string needs
    /// at least as many parts as there are titles.
    /// </summary>
    public Text[] uiTitle;
    /// <summary>
    /// One toggle per mode: index i matches makeTyp i and the i-th flag of the place's MakeTyp list
    /// in ShowMakeWindow.
    /// </summary>
    public Toggle[] makeToggle;

    /// <summary>
    /// Skill index used with EActorValue.MakeWork and as baseSkillDate[baseMakeTyp - 1], so it must
    /// be at least 1 whenever the window refreshes; SetItem also compares it with item key 41 to
    /// filter candidates.
    /// </summary>
    public int baseMakeTyp = 0;
    /// <summary>
    /// True when opened through ShowFixWindow. In that case neighbour reductions are skipped and
    /// CloseMakeWindow refreshes ActorMenu items instead of the home place.
    /// </summary>
    private bool itemWindowFix = false;
    /// <summary>
    /// Active mode 0 to 3. It indexes per-mode arrays such as startWorkButton,
    /// makeMassageWindowName and the '|' parts of several massageDate rows.
    /// </summary>
    private int makeTyp = 0;

    /// <summary>
    /// Tool slot; 0 means empty. Its key 42 is added to the actor's power in every mode, and each
    /// confirmed action takes 1 hp from it.
    /// </summary>
    public int mianItemId = 0;
    /// <summary>
    /// Target slot; 0 means empty.
    /// </summary>
    public int secondItemId = 0;
    /// <summary>
    /// Three extra slots used by modes 2 and 3; 0 marks an empty slot, and the same id may fill
    /// several slots when several copies are owned.
    /// </summary>
    public int[] thirdItemId = new int[] { 0, 0, 0 };

    /// <summary>
    /// Reason text of the first failed check in UpdateUseResource plus a newline, or empty when the
    /// work can start.
    /// </summary>
    public string buttonMassage;

    public Text mianItemWindowName, secondItemWindowName;

    public Text[] makeMassageWindowName;

    public Transform mianItemHolder, secondItemHolder;
    public Transform[] thirdItemHolder;

    public Image mianItemDragDes, secondItemDragDes;

    public GameObject mianItem, secondItem, thirdItem;

    public Text[] makeStateText;
    public Image[] makeStateBack;
    public Image startMakeImage;
    public Text useTimeText;
    public GameObject[] useResource;
    public Text[] useResourceText;
    public Text actorPowerText;
    public Text secondItemNeedPowerText;

    public Image mianItemIcon, secondItemIcon;
    public Text mianItemName, secondItemName;
    public Text mianItemHpText, mianItemPowerText;

    public GameObject makeingImage;
    public Image makeingMask;

    public Text makeingItemNameText, makeingStateText, makeingTimeText;
    public Image makeingItemImage;
    public Button getItemButton;
    public GameObject closeMakeBack;
    /// <summary>
    /// Per-mode containers for the icons SetUseResourceLevel spawns and removes.
    /// </summary>
    public Transform[] useResourceLevelHolder;
    public Text[] useResourceLevelText;
    public Button[] addResourceLevelButton;
    public Button[] removeResourceLevelButton;
    public Button[] startWorkButton;
    public GameObject resourceLevelIcon;
    public Text getItemTypText;
    /// <summary>
    /// makeItemDate row produced by mode 0. It is 0 while no level is chosen, and row 0 is still
    /// read for the label and icon then.
    /// </summary>
    public int makeItemTyp;
    /// <summary>
    /// Cost figures set by UpdateUseResource and spent by the Start...Item methods; useResourceTyp
    /// is a resource index, and usemoney always goes to resource slot 5.
    /// </summary>
    private int useResourceTyp = 0, useResourceSize = 0, usemoney = 0, useTime = 0;
    /// <summary>
    /// Divisor of actor skill in SetMakeItem for rows 1501 and 1502: every 60 points raises the
    /// quality offset by one, capped at 7.
    /// </summary>
    public int maxFoodLevel = 60;
    /// <summary>
    /// Chosen with the add and remove buttons and clamped in SetUseResourceLevel; a level of 0
    /// blocks modes 0 and 1.
    /// </summary>
    public int useResourceLevel = 0;

    public Image fixMianItemIcon;
    public Text fixMianItemName;
    public Text fixMianItemHpText, fixMianItemPowerText;
    public Image fixSecondItemIcon;
    public Text fixSecondItemName;
    public Text fixSecondItemHpText;
    public GameObject[] fixUseResource;
    public Text[] fixUseResourceText;
    public Text fixSecondItemNeedPowerText;
    public Text fixActorPowerText;
    public Image[] fixStateBack;
    public Text[] fixStateText;
    public Text hpChangeText;

    /// <summary>
    /// hp that mode 1 adds to the target; reset to 0 on every UpdateUseResource call.
    /// </summary>
    private int fixPower = 0;

    public Image fixMianItemDragDes, fixSecondItemDragDes;

    public Image changeMianItemIcon;
    public Text changeMianItemName;
    public Text changeMianItemHpText, changeMianItemPowerText;
    public Text changeSecondItemHpText;
    public Image changeSecondItemIcon;
    public Text changeSecondItemName;
    public Image[] changeThirdItemIdIcon;
    public Text[] changeMassage;
    public Image[] changeMassageIcon;
    public GameObject[] changeUseResource;
    public Text[] changeUseResourceText;
    public Text chengeSecondItemNeedPowerText;
    public Text chengeActorPowerText;
    public Image[] changeStateBack;
    public Text[] changeStateText;

    public Image changeMianItemDragDes, changeSecondItemDragDes;
    public Image[] thirdItemDragDes;

    public Image poisonMianItemIcon;
    public Text poisonMianItemName;
    public Text poisonMianItemHpText, poisonMianItemPowerText;
    public Text poisonSecondItemHpText;
    public Image poisonSecondItemIcon;
    public Text poisonSecondItemName;
    public Image[] poisonThirdItemIdIcon;
    public Text[] poisonMassage;
    public Image[] poisonMassageIcon;
    public GameObject[] poisonUseResource;
    public Text[] poisonUseResourceText;
    public Text poisonSecondItemNeedPowerText;
    public Text poisonActorPowerText;
    public Image[] poisonStateBack;
    public Text[] poisonStateText;

    public Image poisonMianItemDragDes, poisonSecondItemDragDes;
    public Image[] poisonThirdItemDragDes;

    /// <summary>
    /// Centred in Start.
    /// </summary>
    public Transform[] makeSystemWindows;

    /// <summary>
    /// Nothing in this class sets these flags to true; LateUpdate hides the matching Off object
    /// once per raised flag and clears it.
    /// </summary>
    public bool mianItemDropEnd = false, secondItemDropEnd = false, changeThirdItemDropEnd = false, poisonThirdItemDropEnd = false;
    public GameObject mianItemOff, secondItemOff, changeThirdItemOff, poisonThirdItemOff;

    /// <summary>
    /// Re-entry guard for SetUseResourceLevel: a nested call returns at once without changing
    /// anything.
    /// </summary>
    private bool setResourceing = false;

    void Awake()
    {
        instance = this;

        // Remove and start buttons begin disabled; SetUseResourceLevel and UpdateUseResource
        // enable them once a level or a valid setup exists.
        for (int i = 0; i < removeResourceLevelButton.Length; i++)
        {
            removeResourceLevelButton[i].interactable = false;
        }
        for (int i = 0; i < startWorkButton.Length; i++)
        {
            startWorkButton[i].interactable = false;
        }
    }
    /// <summary>
    /// Both panels are parked 1200 units up so the open tweens can slide them down to their rest
    /// positions.
    /// </summary>
    void Start()
    {
        makeingImage.transform.localPosition = new Vector3(0f, 1200f, 0f);

        makeWindowBack.transform.localPosition = new Vector3(0f, 1200f, 0f);
        makeWindowBack.gameObject.SetActive(false);

        for (int i = 0; i < uiTitle.Length; i++)
        {
            // Requires DateFile.instance to be loaded by the time Start runs.
            uiTitle[i].text = DateFile.instance.massageDate[7011][3].Split('|')[i];
        }

        for (int i = 0; i < makeSystemWindows.Length; i++)
        {
            makeSystemWindows[i].localPosition = new Vector3(0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Each raised drop flag is handled once: its Off object is hidden and the flag cleared, so the
    /// object stays hidden until something reactivates it.
    /// </summary>
    void LateUpdate()
    {
        if (mianItemDropEnd)
        {
            mianItemDropEnd = false;
            mianItemOff.SetActive(false);
        }
        if (secondItemDropEnd)
        {
            secondItemDropEnd = false;
            secondItemOff.SetActive(false);
        }
        if (changeThirdItemDropEnd)
        {
            changeThirdItemDropEnd = false;
            changeThirdItemOff.SetActive(false);
        }
        if (poisonThirdItemDropEnd)
        {
            poisonThirdItemDropEnd = false;
            poisonThirdItemOff.SetActive(false);
        }
    }

    /// <summary>
    /// Opens in mode 1 only, with baseMakeTyp given by the caller instead of a building record; the
    /// in-progress panel is hidden because no building job applies.
    /// </summary>
    public void ShowFixWindow(int typ)
    {
        baseMakeTyp = typ;
        itemWindowFix = true;
        makeWindowBack.gameObject.SetActive(true);
        makeWindowBack.GetComponent<RectTransform>().DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);

        // All toggles are activated before toggle 1 is switched on, then every toggle but index 1
        // is hidden so the user stays in mode 1.
        for (int i = 0; i < makeToggle.Length; i++)
        {
            makeToggle[i].gameObject.SetActive(true);
        }
        makeToggle[1].isOn = true;
        for (int i = 0; i < makeToggle.Length; i++)
        {
            makeToggle[i].gameObject.SetActive(i == 1);
        }

        // Clears slots and level left from a previous session before the first refresh.
        SetMakeWindow(1);
        makeingImage.SetActive(false);
        makeingImage.transform.localPosition = new Vector3(0f, 1200f, 0f);
        makeingMask.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        makeingMask.gameObject.SetActive(false);
    }
    /// <summary>
    /// Opens for the building currently selected in HomeSystem. Visible modes and baseMakeTyp come
    /// from that building's place type, and a running job is shown at once.
    /// </summary>
    public void ShowMakeWindow()
    {
        itemWindowFix = false;
        makeWindowBack.gameObject.SetActive(true);
        makeWindowBack.GetComponent<RectTransform>().DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);

        for (int i = 0; i < makeToggle.Length; i++)
        {
            makeToggle[i].gameObject.SetActive(true);
        }
        makeToggle[0].isOn = true;

        // SetMakeItem, SetMakeingImage and GetItem re-read this same HomeSystem triple, so the job
        // they touch is whichever building is selected when they run.
        int mapPart = HomeSystem.instance.homeMapPartId;
        int mapPlace = HomeSystem.instance.homeMapPlaceId;
        int buildingIndex = HomeSystem.instance.homeMapbuildingIndex;

        int[] building = DateFile.instance.homeBuildingsDate[mapPart][mapPlace][buildingIndex];

        int placeTyp = building[0];
        // A '|' list of flags, one per toggle, where "1" shows the toggle; it needs at least
        // makeToggle.Length parts.
        string[] canMakeTyp = DateFile.instance.basehomePlaceDate[placeTyp][(int)EBasehomePlaceData.MakeTyp].Split('|');

        for (int i = 0; i < makeToggle.Length; i++)
        {
            makeToggle[i].gameObject.SetActive(int.Parse(canMakeTyp[i]) == 1);
        }

        baseMakeTyp = int.Parse(DateFile.instance.basehomePlaceDate[placeTyp][(int)EBasehomePlaceData.MakeTyp2]);

        SetMakeWindow(0);

        // A positive building[4] shows the in-progress panel at its rest position with the mask at
        // 0.75 alpha, without a tween.
        int nowWorkerTyp = building[4];
        if (nowWorkerTyp > 0)
        {
            SetMakeingImage();
            makeingImage.SetActive(true);
            makeingImage.transform.localPosition = new Vector3(0f, -20f, 0f);
            makeingMask.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.75f);
            makeingMask.gameObject.SetActive(true);
        }
        else
        {
            // With no job running, both the panel and the mask are hidden and reset to their
            // parked state.
            makeingImage.SetActive(false);
            makeingImage.transform.localPosition = new Vector3(0f, 1200f, 0f);
            makeingMask.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            makeingMask.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes whichever view opened the panel, then slides it away.
    /// </summary>
    public void CloseMakeWindow()
    {
        if (!itemWindowFix)
        {
            int mapPart = HomeSystem.instance.homeMapPartId;
            int mapPlace = HomeSystem.instance.homeMapPlaceId;
            int buildingIndex = HomeSystem.instance.homeMapbuildingIndex;

            HomeSystem.instance.UpdateButtonText();
            HomeSystem.instance.UpdateHomePlace(mapPart, mapPlace, buildingIndex);
        }
        else
        {
            ActorMenu.instance.UpdateItems(ActorMenu.instance.acotrId, ActorMenu.instance.itemTyp);
        }

        // SetUpdate(true) runs the tween on unscaled time, so it still plays while Time.timeScale
        // is 0. When the slide ends the panel is deactivated, and in teaching step 204, set by
        // StartMakeItem, the building window closes too.
        makeWindowBack.GetComponent<RectTransform>().DOLocalMoveY(1200f, 0.3f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(delegate ()
        {
            makeWindowBack.gameObject.SetActive(false);
            if (DateFile.instance.teachingOpening == 204)
            {
                HomeSystem.instance.CloseBuildingWindow();
            }
        });
    }

    /// <summary>
    /// Switches mode and resets: all four slot ids emptied, level icons destroyed and level set to
    /// 0, then a full refresh. Every completed action calls it again.
    /// </summary>
    public void SetMakeWindow(int typ)
    {
        makeTyp = typ;

        mianItemId = 0;
        secondItemId = 0;
        thirdItemId[0] = 0;
        thirdItemId[1] = 0;
        thirdItemId[2] = 0;

        RemoveAllUseResourceLevel();
        UpdateMakeWindow();
    }

    /// <summary>
    /// Redraws the active mode's slot cards from the current ids, then calls SetItem and
    /// UpdateUseResource. Every setter calls this, so cards, candidate lists and costs always
    /// follow the ids.
    /// </summary>
    public void UpdateMakeWindow()
    {
        // Rows 0 to 2 of massageDate[7011] are '|' lists indexed by makeTyp.
        mianItemWindowName.text = DateFile.instance.massageDate[7011][0].Split('|')[makeTyp];
        secondItemWindowName.text = DateFile.instance.massageDate[7011][1].Split('|')[makeTyp];
        makeMassageWindowName[makeTyp].text = DateFile.instance.massageDate[7011][2].Split('|')[makeTyp];

        switch (makeTyp)
        {
            case 0:

                // A filled slot shows the key 98 icon, the key 0 name, the 901/902 pair wrapped in
                // the colour tag Color3 returns, and "+" with key 42, the same bonus
                // UpdateUseResource adds to actor power.
                if (mianItemId > 0)
                {
                    int hp = int.Parse(DateFile.instance.GetItemDate(mianItemId, 901));
                    int maxHp = int.Parse(DateFile.instance.GetItemDate(mianItemId, 902));

                    mianItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(mianItemId, 98))];
                    mianItemName.text = DateFile.instance.GetItemDate(mianItemId, 0);
                    mianItemHpText.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
                    mianItemPowerText.text = "+" + DateFile.instance.GetItemDate(mianItemId, 42);
                }
                else
                {
                    mianItemIcon.sprite = GetSprites.instance.itemSprites[0];
                    mianItemName.text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[7011][4]);
                    mianItemHpText.text = DateFile.instance.SetColoer(20002, "0 / 0");
                    mianItemPowerText.text = DateFile.instance.SetColoer(20002, "+0");
                }

                if (secondItemId > 0)
                {
                    secondItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(secondItemId, 98))];
                    secondItemName.text = DateFile.instance.GetItemDate(secondItemId, 0);
                }
                else
                {
                    secondItemIcon.sprite = GetSprites.instance.itemSprites[0];
                    secondItemName.text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[7011][4]);
                }

                break;
            case 1:

                if (mianItemId > 0)
                {
                    int hp = int.Parse(DateFile.instance.GetItemDate(mianItemId, 901));
                    int maxHp = int.Parse(DateFile.instance.GetItemDate(mianItemId, 902));

                    fixMianItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(mianItemId, 98))];
                    fixMianItemName.text = DateFile.instance.GetItemDate(mianItemId, 0);
                    fixMianItemHpText.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
                    fixMianItemPowerText.text = "+" + DateFile.instance.GetItemDate(mianItemId, 42);
                }
                else
                {
                    fixMianItemIcon.sprite = GetSprites.instance.itemSprites[0];
                    fixMianItemName.text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[7011][4]);
                    fixMianItemHpText.text = DateFile.instance.SetColoer(20002, "0 / 0");
                    fixMianItemPowerText.text = DateFile.instance.SetColoer(20002, "+0");
                }

                if (secondItemId > 0)
                {
                    // Modes 1 to 3 also show the target's hp pair; it is cleared when the slot is
                    // empty.
                    int hp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 901));
                    int maxHp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 902));

                    fixSecondItemHpText.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);

                    fixSecondItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(secondItemId, 98))];
                    fixSecondItemName.text = DateFile.instance.GetItemDate(secondItemId, 0);
                }
                else
                {
                    fixSecondItemHpText.text = "";

                    fixSecondItemIcon.sprite = GetSprites.instance.itemSprites[0];
                    fixSecondItemName.text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[7011][4]);
                }

                break;
            case 2:

                if (mianItemId > 0)
                {
                    int hp = int.Parse(DateFile.instance.GetItemDate(mianItemId, 901));
                    int maxHp = int.Parse(DateFile.instance.GetItemDate(mianItemId, 902));

                    changeMianItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(mianItemId, 98))];
                    changeMianItemName.text = DateFile.instance.GetItemDate(mianItemId, 0);
                    changeMianItemHpText.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
                    changeMianItemPowerText.text = "+" + DateFile.instance.GetItemDate(mianItemId, 42);
                }
                else
                {
                    changeMianItemIcon.sprite = GetSprites.instance.itemSprites[0];
                    changeMianItemName.text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[7011][4]);
                    changeMianItemHpText.text = DateFile.instance.SetColoer(20002, "0 / 0");
                    changeMianItemPowerText.text = DateFile.instance.SetColoer(20002, "+0");
                }

                if (secondItemId > 0)
                {
                    int hp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 901));
                    int maxHp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 902));

                    changeSecondItemHpText.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);

                    changeSecondItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(secondItemId, 98))];
                    changeSecondItemName.text = DateFile.instance.GetItemDate(secondItemId, 0);
                }
                else
                {
                    changeSecondItemHpText.text = "";

                    changeSecondItemIcon.sprite = GetSprites.instance.itemSprites[0];
                    changeSecondItemName.text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[7011][4]);
                }

                // Each filled extra slot shows its effect line only when a target is set, because
                // the row index depends on the target's key 1.
                for (int i = 0; i < thirdItemId.Length; i++)
                {
                    if (thirdItemId[i] > 0)
                    {
                        changeMassage[i].gameObject.SetActive(secondItemId > 0);

                        changeThirdItemIdIcon[i].sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 98))];
                        if (secondItemId > 0)
                        {
                            // Row is extra item key 51 plus (target key 1 − 1) × 100: key 51 of 7
                            // with key 1 of 3 gives 207. Column 5 divides the amount, so −12 with
                            // divisor 10 prints "1.2" after Mathf.Abs and "f1".
                            int index = int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 51)) + (int.Parse(DateFile.instance.GetItemDate(secondItemId, 1)) - 1) * 100;
                            float divid = int.Parse(DateFile.instance.changeEquipDate[index][5]);

                            changeMassageIcon[i].sprite = GetSprites.instance.attSprites[int.Parse(DateFile.instance.changeEquipDate[index][98])];
                            changeMassage[i].text = DateFile.instance.SetColoer(int.Parse(DateFile.instance.changeEquipDate[index][97]),
                                DateFile.instance.changeEquipDate[index][1] + (Mathf.Abs(GetChangeVaule(i, 1)) / divid).ToString("f1"));
                        }
                    }
                    else
                    {
                        changeMassage[i].gameObject.SetActive(false);

                        changeThirdItemIdIcon[i].sprite = GetSprites.instance.itemSprites[0];
                    }
                }

                break;
            case 3:

                if (mianItemId > 0)
                {
                    int hp = int.Parse(DateFile.instance.GetItemDate(mianItemId, 901));
                    int maxHp = int.Parse(DateFile.instance.GetItemDate(mianItemId, 902));

                    poisonMianItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(mianItemId, 98))];
                    poisonMianItemName.text = DateFile.instance.GetItemDate(mianItemId, 0);
                    poisonMianItemHpText.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
                    poisonMianItemPowerText.text = "+" + DateFile.instance.GetItemDate(mianItemId, 42);
                }
                else
                {
                    poisonMianItemIcon.sprite = GetSprites.instance.itemSprites[0];
                    poisonMianItemName.text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[7011][4]);
                    poisonMianItemHpText.text = DateFile.instance.SetColoer(20002, "0 / 0");
                    poisonMianItemPowerText.text = DateFile.instance.SetColoer(20002, "+0");
                }

                if (secondItemId > 0)
                {
                    int hp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 901));
                    int maxHp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 902));

                    poisonSecondItemHpText.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);

                    poisonSecondItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(secondItemId, 98))];
                    poisonSecondItemName.text = DateFile.instance.GetItemDate(secondItemId, 0);
                }
                else
                {
                    poisonSecondItemHpText.text = "";

                    poisonSecondItemIcon.sprite = GetSprites.instance.itemSprites[0];
                    poisonSecondItemName.text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[7011][4]);
                }

                // Six entries for keys 71 to 76: the target's current values × 10, and the largest
                // value × 10 any extra slot brings per key.
                int[] nowPoisonPower = new int[6];
                int[] maxPoisonPower = new int[6];

                for (int i = 0; i < 6; i++)
                {
                    nowPoisonPower[i] = int.Parse(DateFile.instance.GetItemDate(secondItemId, 71 + i)) * 10;
                }
                // First pass: for extra slots whose effect key is above 70, index typ − 71,
                // records the highest value × 10 per key.
                for (int i = 0; i < thirdItemId.Length; i++)
                {
                    if (thirdItemId[i] > 0)
                    {
                        int typ = GetChangeVaule(i, 0);
                        if (typ > 70)
                        {
                            int value = Mathf.Abs(GetChangeVaule(i, 1));
                            int whoSpace = typ - 71;
                            if (value * 10 > maxPoisonPower[whoSpace])
                            {
                                maxPoisonPower[whoSpace] = value * 10;
                            }
                        }
                    }
                }

                // Second pass writes the effect text. A value not above the target's current one,
                // or beaten by another slot, gets the massageDate[7016][1] suffix in grey. The
                // first slot equal to the maximum raises it by one so later equal slots get the
                // suffix. Example: two slots of 5 on key 72 against a current 3: 50 is neither ≤
                // 30 nor < 50, so max becomes 51, and the second slot, 50 < 51, is marked.
                for (int i = 0; i < thirdItemId.Length; i++)
                {
                    if (thirdItemId[i] > 0)
                    {
                        poisonMassage[i].gameObject.SetActive(true);

                        poisonThirdItemIdIcon[i].sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 98))];

                        int index = int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 51));
                        poisonMassageIcon[i].sprite = GetSprites.instance.poisonSprites[int.Parse(DateFile.instance.changeEquipDate[index][98])];

                        int typ = GetChangeVaule(i, 0);
                        int value = Mathf.Abs(GetChangeVaule(i, 1));

                        if (typ > 70)
                        {
                            int whoSpace = typ - 71;

                            poisonMassage[i].text = DateFile.instance.SetColoer(int.Parse(DateFile.instance.changeEquipDate[index][97]), DateFile.instance.changeEquipDate[index][1] + " " + value);

                            if (value * 10 <= nowPoisonPower[whoSpace] || value * 10 < maxPoisonPower[whoSpace])
                            {
                                poisonMassage[i].text += DateFile.instance.SetColoer(20002, string.Format(" ({0})", DateFile.instance.massageDate[7016][1]));
                            }
                            else if (value * 10 == maxPoisonPower[whoSpace])
                            {
                                maxPoisonPower[whoSpace] += 1;
                            }
                        }
                        else
                        {
                            poisonMassage[i].text = DateFile.instance.SetColoer(int.Parse(DateFile.instance.changeEquipDate[index][97]), DateFile.instance.changeEquipDate[index][1] + " " + value);
                        }
                    }
                    else
                    {
                        poisonMassage[i].gameObject.SetActive(false);

                        poisonThirdItemIdIcon[i].sprite = GetSprites.instance.itemSprites[0];
                    }
                }

                break;
        }

        // SetItem must follow the id updates because its lists hide copies already slotted;
        // UpdateUseResource runs last because it reads both.
        SetItem();
        UpdateUseResource();
    }

    /// <summary>
    /// Reads actor value typ + EActorValue.MakeWork. Only with addPower and DateFile.makePower set
    /// does it add 120; mode 0 and SetMakeItem pass addPower, the other modes don't.
    /// </summary>
    public int GetSkillLevel(int typ, int actorId, bool addPower = false)
    {
        int value = DateFile.instance.GetActorValue(actorId, typ + (int)EActorValue.MakeWork, true);
        if (addPower && DateFile.instance.makePower)
        {
            value += 120;
        }
        return value;
    }

    /// <summary>
    /// The makeTyp parameter hides the field; callers pass baseMakeTyp. It sums 2 × bBuilding[1]
    /// over neighbours from GetBuildingNeighbor(..., 1) whose place type's CanMake equals it.
    /// getDownValue returns that sum alone; otherwise it returns item key 43 minus the sum, floored
    /// at 0. Neighbours with 3 and 2 give 10, so key 43 of 80 yields 70. itemId ≤ 0 returns 0.
    /// </summary>
    public int GetItemNeedSkillValue(int itemId, int makeTyp, int partId, int placeId, int buildingIndex, bool getDownValue = false)
    {
        if (itemId <= 0)
        {
            return 0;
        }
        int value = 0;
        List<int> indexs = new List<int>(HomeSystem.instance.GetBuildingNeighbor(partId, placeId, buildingIndex, 1));
        foreach (int bindex in indexs)
        {
            // Neighbour indices with no building entry are skipped.
            if (DateFile.instance.homeBuildingsDate[partId][placeId].ContainsKey(bindex))
            {
                int[] bBuilding = DateFile.instance.homeBuildingsDate[partId][placeId][bindex];
                int placeTyp = bBuilding[0];
                if (placeTyp > 0 && int.Parse(DateFile.instance.basehomePlaceDate[placeTyp][(int)EBasehomePlaceData.CanMake]) == makeTyp)
                {
                    value += bBuilding[1] * 2;
                }
            }
        }
        if (getDownValue)
        {
            return value;
        }
        else
        {
            return Mathf.Max(int.Parse(DateFile.instance.GetItemDate(itemId, 43)) - value, 0);
        }
    }

    /// <summary>
    /// Recomputes cost, required power and status for the active mode and sets
    /// startWorkButton[makeTyp]. Each case ends in an else-if chain where the first failed check
    /// fills its status row and buttonMassage; only the last branch sets state to true.
    /// </summary>
    private void UpdateUseResource()
    {
        // Reset on every call so figures from another mode or an earlier selection can't reach the
        // next Start...Item. useResourceTyp defaults to 0, but with a size of 0 no row shows.
        useResourceTyp = 0;
        useResourceSize = 0;
        usemoney = 0;
        useTime = 0;
        fixPower = 0;

        int actorId = DateFile.instance.MianActorID();
        int mapPart = HomeSystem.instance.homeMapPartId;
        int mapPlace = HomeSystem.instance.homeMapPlaceId;
        int needPower = 0;

        // Indexed like the resource rows; slot 5 is compared with usemoney.
        int[] resource = ActorMenu.instance.ActorResource(actorId);

        buttonMassage = "";
        bool state = false;

        switch (makeTyp)
        {
            case 0:

                // Output row is column 20 + level of the skill's baseSkillDate row plus target key
                // 54, or 0 without a level. At level 2, a value of 1200 in column 22 with key 54
                // of 3 gives 1203.
                makeItemTyp = useResourceLevel > 0 ? int.Parse(DateFile.instance.baseSkillDate[baseMakeTyp - 1][20 + useResourceLevel]) + int.Parse(DateFile.instance.GetItemDate(secondItemId, 54)) : 0;

                if (secondItemId > 0 && useResourceLevel > 0)
                {
                    useTime = int.Parse(DateFile.instance.GetItemDate(secondItemId, 47));
                    useResourceTyp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 44)) - 1;

                    // Column 97 of the output row is a size percentage; a negative value means 100
                    // plus |value| per level above 1, so −20 at level 3 gives 140.
                    int useSize = int.Parse(DateFile.instance.makeItemDate[makeItemTyp][97]);
                    if (useSize < 0)
                    {
                        useSize = 100 + (useResourceLevel - 1) * Mathf.Abs(useSize);
                    }

                    int resourceSize = int.Parse(DateFile.instance.GetItemDate(secondItemId, 45));
                    int nowUseMoney = int.Parse(DateFile.instance.GetItemDate(secondItemId, 46));

                    // Division before × 5 rounds down to a multiple of 5: key 46 of 30 at size 140
                    // gives 4200 / 500 = 8, so 40.
                    usemoney = nowUseMoney * useSize / 500 * 5;
                    useResourceSize = resourceSize * useSize / 500 * 5;

                    // This target at level 1 costs no money and exactly 1 resource.
                    if (secondItemId == 5003 && useResourceLevel == 1)
                    {
                        usemoney = 0;
                        useResourceSize = 1;
                    }
                }

                bool resetFlag = true;

                // Rows show for the target's resource type when it has a cost and for slot 5 when
                // money is due. A shortfall colours the owned amount 10004 and clears resetFlag,
                // which the status chain checks later.
                for (int i = 0; i < useResource.Length; i++)
                {
                    useResource[i].SetActive((useResourceTyp == i && useResourceSize > 0) || (i == 5 && usemoney > 0));
                    if (useResource[i].activeSelf)
                    {
                        int bUse = i == 5 ? usemoney : useResourceSize;
                        if (bUse > resource[i])
                        {
                            resetFlag = false;
                            useResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, resource[i].ToString()), bUse); ;
                        }
                        else
                        {
                            useResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, resource[i].ToString()), bUse);
                        }
                    }
                }

                // Shows remaining time minus one; 1 or less shows massageDate[303][2].
                // SetMakeingImage follows the same rule.
                useTimeText.text = useTime > 1 ? (useTime - 1).ToString() : DateFile.instance.massageDate[303][2];

                // Mode 0 power includes the makePower bonus and tool key 42. The requirement is
                // target key 43 minus the neighbour reduction; in the fix window the reduction is
                // 0.
                int actorPower = GetSkillLevel(baseMakeTyp, actorId, true) + int.Parse(DateFile.instance.GetItemDate(mianItemId, 42));
                int downValue = itemWindowFix ? 0 : GetItemNeedSkillValue(secondItemId, baseMakeTyp, mapPart, mapPlace, HomeSystem.instance.homeMapbuildingIndex, true);
                needPower = secondItemId > 0 ? Mathf.Max(int.Parse(DateFile.instance.GetItemDate(secondItemId, 43)) - downValue, 0) : 0;

                // " (-n)" is appended only when a neighbour reduction applies.
                secondItemNeedPowerText.text = DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.baseSkillDate[baseMakeTyp - 1][0] + DateFile.instance.massageDate[10][0].Split('|')[1] + needPower + (downValue > 0 ? DateFile.instance.SetColoer(20004, string.Format(" (-{0})", downValue)) : "");
                actorPowerText.text = DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.baseSkillDate[baseMakeTyp - 1][0] + DateFile.instance.massageDate[10][0].Split('|')[1] + DateFile.instance.SetColoer(actorPower >= needPower ? 20004 : 20010, actorPower.ToString()) + (int.Parse(DateFile.instance.GetItemDate(mianItemId, 42)) > 0 ? DateFile.instance.SetColoer(20004, string.Format(" (+{0})", int.Parse(DateFile.instance.GetItemDate(mianItemId, 42)))) : "");

                // All status rows are hidden first so only the branch taken shows one.
                for (int i = 0; i < makeStateBack.Length; i++)
                {
                    makeStateBack[i].gameObject.SetActive(false);
                }

                // Order: tool missing, tool hp ≤ 0, target missing, power short, resources short,
                // no output row; the first match wins.
                if (mianItemId <= 0)
                {
                    makeStateBack[1].gameObject.SetActive(true);
                    makeStateBack[1].color = new Color(1f, 200f / 255f, 0f, makeStateBack[1].color.a);
                    makeStateText[1].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][0].Split('|')[makeTyp]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[0] + "\n";
                }
                else if (int.Parse(DateFile.instance.GetItemDate(mianItemId, 901)) <= 0)
                {
                    makeStateBack[1].gameObject.SetActive(true);
                    makeStateBack[1].color = new Color(1f, 0f, 0f, makeStateBack[1].color.a);
                    makeStateText[1].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[2]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[2] + "\n";
                }
                else if (secondItemId <= 0)
                {
                    makeStateBack[2].gameObject.SetActive(true);
                    makeStateBack[2].color = new Color(1f, 200f / 255f, 0f, makeStateBack[2].color.a);
                    makeStateText[2].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][1].Split('|')[makeTyp]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[1] + "\n";
                }
                else if (actorPower < needPower)
                {
                    makeStateBack[2].gameObject.SetActive(true);
                    makeStateBack[2].color = new Color(1f, 0f, 0f, makeStateBack[2].color.a);
                    makeStateText[2].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[1]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[3] + "\n";
                }
                else if (!resetFlag)
                {
                    makeStateBack[3].gameObject.SetActive(true);
                    makeStateBack[3].color = new Color(1f, 0f, 0f, makeStateBack[3].color.a);
                    makeStateText[3].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[0]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[4] + "\n";
                }
                else if (makeItemTyp <= 0)
                {
                    makeStateBack[3].gameObject.SetActive(true);
                    makeStateBack[3].color = new Color(1f, 200f / 255f, 0f, makeStateBack[3].color.a);
                    makeStateText[3].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][3]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[5] + "\n";
                }
                else
                {
                    makeStateBack[0].gameObject.SetActive(true);
                    makeStateBack[0].color = new Color(0.49019607843137253f, 0.7254901960784313f, 1f, makeStateBack[0].color.a);
                    makeStateText[0].text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[7012][4]);
                    state = true;
                }

                // Label and icon read makeItemDate[makeItemTyp] even when it is 0.
                getItemTypText.text = DateFile.instance.massageDate[7013][2] + DateFile.instance.SetColoer(20009, DateFile.instance.makeItemDate[makeItemTyp][0]);
                startMakeImage.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.makeItemDate[makeItemTyp][98])];

                break;
            case 1:

                // Without a target or level both stay 0, so the hp preview reads 0 up to 0.
                int nowHp = 0;
                int maxHp = 0;

                if (secondItemId > 0 && useResourceLevel > 0)
                {
                    useResourceTyp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 44)) - 1;

                    nowHp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 901));
                    maxHp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 902));
                    // 10 % of max hp per level, rounded down: max 50 at level 3 gives 15, max 5 at
                    // level 1 gives 0, which the chain treats like no level.
                    fixPower = (maxHp * useResourceLevel * 10 / 100);
                    // The base cost unit is a quarter of keys 46 and 45. A target at hp ≤ 0 uses
                    // factor 25 instead of 5, and each level adds one unit. Key 46 of 40, hp above
                    // 0, level 3: 10 × 5 + 10 × 3 = 80, then × key 49 / 500 × 5; key 49 of 100
                    // gives 16 × 5 = 80.
                    int changePower = int.Parse(DateFile.instance.GetItemDate(secondItemId, 46)) / 4;
                    int changeSize = int.Parse(DateFile.instance.GetItemDate(secondItemId, 45)) / 4;
                    int changeValue = nowHp <= 0 ? 25 : 5;
                    usemoney = (changePower * changeValue) + (changePower * useResourceLevel);
                    useResourceSize = (changeSize * changeValue) + (changeSize * useResourceLevel);

                    int bSize = int.Parse(DateFile.instance.GetItemDate(secondItemId, 49));
                    useResourceSize = useResourceSize * bSize / 500 * 5;
                    usemoney = usemoney * bSize / 500 * 5;
                }

                bool resetFlag2 = true;

                for (int i = 0; i < fixUseResource.Length; i++)
                {
                    fixUseResource[i].SetActive((useResourceTyp == i && useResourceSize > 0) || (i == 5 && usemoney > 0));
                    if (fixUseResource[i].activeSelf)
                    {
                        int bUse = i == 5 ? usemoney : useResourceSize;
                        if (bUse > resource[i])
                        {
                            resetFlag2 = false;
                            fixUseResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, resource[i].ToString()), bUse); ;
                        }
                        else
                        {
                            fixUseResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, resource[i].ToString()), bUse);
                        }
                    }
                }

                // The preview caps the repaired value at max hp.
                int fixValue = Mathf.Min(nowHp + fixPower, maxHp);
                hpChangeText.text = string.Format("{0}{1} {2} {3}</color> / {4}", ActorMenu.instance.Color3(fixValue, maxHp), nowHp, DateFile.instance.massageDate[21][1], fixValue, maxHp);

                // Mode 1 power has no makePower bonus. In the fix window the reduction is
                // negative, key 8 × 10, raising the need: key 43 of 40 with key 8 of 3 needs 70.
                // At a building, neighbours lower it.
                int actorPower2 = GetSkillLevel(baseMakeTyp, actorId) + int.Parse(DateFile.instance.GetItemDate(mianItemId, 42));
                int downValue2 = itemWindowFix ? -int.Parse(DateFile.instance.GetItemDate(secondItemId, 8)) * 10 : GetItemNeedSkillValue(secondItemId, baseMakeTyp, mapPart, mapPlace, HomeSystem.instance.homeMapbuildingIndex, true);
                needPower = secondItemId > 0 ? Mathf.Max(int.Parse(DateFile.instance.GetItemDate(secondItemId, 43)) - downValue2, 0) : 0;

                fixSecondItemNeedPowerText.text = DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.baseSkillDate[baseMakeTyp - 1][0] + DateFile.instance.massageDate[10][0].Split('|')[1] + needPower + (downValue2 > 0 ? DateFile.instance.SetColoer(20004, string.Format(" (-{0})", downValue2)) : "");
                fixActorPowerText.text = DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.baseSkillDate[baseMakeTyp - 1][0] + DateFile.instance.massageDate[10][0].Split('|')[1] + DateFile.instance.SetColoer(actorPower2 >= needPower ? 20004 : 20010, actorPower2.ToString()) + (int.Parse(DateFile.instance.GetItemDate(mianItemId, 42)) > 0 ? DateFile.instance.SetColoer(20004, string.Format(" (+{0})", int.Parse(DateFile.instance.GetItemDate(mianItemId, 42)))) : "");

                for (int i = 0; i < fixStateBack.Length; i++)
                {
                    fixStateBack[i].gameObject.SetActive(false);
                }

                // Same order as mode 0, but a missing target uses message part 6 and the last
                // check blocks when the level or fixPower is 0.
                if (mianItemId <= 0)
                {
                    fixStateBack[1].gameObject.SetActive(true);
                    fixStateBack[1].color = new Color(1f, 200f / 255f, 0f, fixStateBack[1].color.a);
                    fixStateText[1].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][0].Split('|')[makeTyp]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[0] + "\n";
                }
                else if (int.Parse(DateFile.instance.GetItemDate(mianItemId, 901)) <= 0)
                {
                    fixStateBack[1].gameObject.SetActive(true);
                    fixStateBack[1].color = new Color(1f, 0f, 0f, fixStateBack[1].color.a);
                    fixStateText[1].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[2]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[2] + "\n";
                }
                else if (secondItemId <= 0)
                {
                    fixStateBack[2].gameObject.SetActive(true);
                    fixStateBack[2].color = new Color(1f, 200f / 255f, 0f, fixStateBack[2].color.a);
                    fixStateText[2].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][1].Split('|')[makeTyp]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[6] + "\n";
                }
                else if (actorPower2 < needPower)
                {
                    fixStateBack[2].gameObject.SetActive(true);
                    fixStateBack[2].color = new Color(1f, 0f, 0f, fixStateBack[2].color.a);
                    fixStateText[2].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[1]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[3] + "\n";
                }
                else if (!resetFlag2)
                {
                    fixStateBack[3].gameObject.SetActive(true);
                    fixStateBack[3].color = new Color(1f, 0f, 0f, fixStateBack[3].color.a);
                    fixStateText[3].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[0]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[4] + "\n";
                }
                else if (useResourceLevel <= 0 || fixPower <= 0)
                {
                    fixStateBack[3].gameObject.SetActive(true);
                    fixStateBack[3].color = new Color(1f, 200f / 255f, 0f, fixStateBack[3].color.a);
                    fixStateText[3].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][3]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[5] + "\n";
                }
                else
                {
                    fixStateBack[0].gameObject.SetActive(true);
                    fixStateBack[0].color = new Color(0.49019607843137253f, 0.7254901960784313f, 1f, fixStateBack[0].color.a);
                    fixStateText[0].text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[7012][4]);
                    state = true;
                }

                break;
            case 2:

                // Cost is the plain sum of keys 45 and 46 over filled extra slots, paid in the
                // target's key 44 resource; no rounding here.
                if (secondItemId > 0)
                {
                    useResourceTyp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 44)) - 1;
                    useResourceSize = 0;
                    usemoney = 0;
                    for (int i = 0; i < thirdItemId.Length; i++)
                    {
                        if (thirdItemId[i] > 0)
                        {
                            useResourceSize += int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 45));
                            usemoney += int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 46));
                        }
                    }
                }

                bool resetFlag3 = true;

                for (int i = 0; i < changeUseResource.Length; i++)
                {
                    changeUseResource[i].SetActive((useResourceTyp == i && useResourceSize > 0) || (i == 5 && usemoney > 0));
                    if (changeUseResource[i].activeSelf)
                    {
                        int bUse = i == 5 ? usemoney : useResourceSize;
                        if (bUse > resource[i])
                        {
                            resetFlag3 = false;
                            changeUseResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, resource[i].ToString()), bUse); ;
                        }
                        else
                        {
                            changeUseResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, resource[i].ToString()), bUse);
                        }
                    }
                }

                // Target key 996, which StartChangeItem raises by the number of items consumed in
                // each run.
                int changeAdd = int.Parse(DateFile.instance.GetItemDate(secondItemId, 996));
                int actorPower3 = GetSkillLevel(baseMakeTyp, actorId) + int.Parse(DateFile.instance.GetItemDate(mianItemId, 42));

                needPower = 0;
                // Each extra item needs its key 43, halved when the actor's skill of that item's
                // own key 41 type already reaches it; the largest counts, plus 10 per key 996.
                // Needs 60 and 90 with the 90 halved to 45, plus key 996 of 2, give 80.
                for (int i = 0; i < thirdItemId.Length; i++)
                {
                    if (thirdItemId[i] > 0)
                    {
                        int nowNeed = int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 43));
                        int nowNeed2 = GetSkillLevel(int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 41)), actorId) >= nowNeed ? nowNeed * 50 / 100 : nowNeed;

                        if (nowNeed2 > needPower)
                        {
                            needPower = nowNeed2;
                        }
                    }
                }
                needPower += changeAdd * 10;

                chengeSecondItemNeedPowerText.text = DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.baseSkillDate[baseMakeTyp - 1][0] + DateFile.instance.massageDate[10][0].Split('|')[1] + needPower + (changeAdd > 0 ? DateFile.instance.SetColoer(20010, string.Format(" (+{0})", changeAdd * 10)) : "");
                chengeActorPowerText.text = DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.baseSkillDate[baseMakeTyp - 1][0] + DateFile.instance.massageDate[10][0].Split('|')[1] + DateFile.instance.SetColoer(actorPower3 >= needPower ? 20004 : 20010, actorPower3.ToString()) + (int.Parse(DateFile.instance.GetItemDate(mianItemId, 42)) > 0 ? DateFile.instance.SetColoer(20004, string.Format(" (+{0})", int.Parse(DateFile.instance.GetItemDate(mianItemId, 42)))) : "");

                int nowThirdSize = 0;
                for (int i = 0; i < thirdItemId.Length; i++)
                {
                    if (thirdItemId[i] > 0)
                    {
                        nowThirdSize++;
                    }
                }

                for (int i = 0; i < changeStateBack.Length; i++)
                {
                    changeStateBack[i].gameObject.SetActive(false);
                }

                // Order: tool, tool hp, target, no extra item, key 996 plus filled slots above 10
                // (8 + 3 fails), power, resources.
                if (mianItemId <= 0)
                {
                    changeStateBack[1].gameObject.SetActive(true);
                    changeStateBack[1].color = new Color(1f, 200f / 255f, 0f, changeStateBack[1].color.a);
                    changeStateText[1].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][0].Split('|')[makeTyp]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[0] + "\n";
                }
                else if (int.Parse(DateFile.instance.GetItemDate(mianItemId, 901)) <= 0)
                {
                    changeStateBack[1].gameObject.SetActive(true);
                    changeStateBack[1].color = new Color(1f, 0f, 0f, changeStateBack[1].color.a);
                    changeStateText[1].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[2]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[2] + "\n";
                }
                else if (secondItemId <= 0)
                {
                    changeStateBack[2].gameObject.SetActive(true);
                    changeStateBack[2].color = new Color(1f, 200f / 255f, 0f, changeStateBack[2].color.a);
                    changeStateText[2].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][1].Split('|')[makeTyp]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[7] + "\n";
                }
                else if (nowThirdSize <= 0)
                {
                    changeStateBack[3].gameObject.SetActive(true);
                    changeStateBack[3].color = new Color(1f, 200f / 255f, 0f, changeStateBack[2].color.a);
                    changeStateText[3].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][2].Split('|')[3]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[8] + "\n";
                }
                else if (changeAdd + nowThirdSize > 10)
                {
                    changeStateBack[3].gameObject.SetActive(true);
                    changeStateBack[3].color = new Color(1f, 0f, 0f, changeStateBack[3].color.a);
                    changeStateText[3].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][2].Split('|')[5]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[11] + "\n";
                }
                else if (actorPower3 < needPower)
                {
                    changeStateBack[3].gameObject.SetActive(true);
                    changeStateBack[3].color = new Color(1f, 0f, 0f, changeStateBack[3].color.a);
                    changeStateText[3].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[1]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[3] + "\n";
                }
                else if (!resetFlag3)
                {
                    changeStateBack[3].gameObject.SetActive(true);
                    changeStateBack[3].color = new Color(1f, 0f, 0f, changeStateBack[3].color.a);
                    changeStateText[3].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[0]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[4] + "\n";
                }
                else
                {
                    changeStateBack[0].gameObject.SetActive(true);
                    changeStateBack[0].color = new Color(0.49019607843137253f, 0.7254901960784313f, 1f, changeStateBack[0].color.a);
                    changeStateText[0].text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[7012][4]);
                    state = true;
                }

                break;
            case 3:

                // Resource type is fixed at 4; the cost sums extra slots as in mode 2.
                if (secondItemId > 0)
                {
                    useResourceTyp = 4;
                    useResourceSize = 0;
                    usemoney = 0;
                    for (int i = 0; i < thirdItemId.Length; i++)
                    {
                        if (thirdItemId[i] > 0)
                        {
                            useResourceSize += int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 45));
                            usemoney += int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 46));
                        }
                    }
                }

                bool resetFlag4 = true;

                for (int i = 0; i < poisonUseResource.Length; i++)
                {
                    poisonUseResource[i].SetActive((useResourceTyp == i && useResourceSize > 0) || (i == 5 && usemoney > 0));
                    if (poisonUseResource[i].activeSelf)
                    {
                        int bUse = i == 5 ? usemoney : useResourceSize;
                        if (bUse > resource[i])
                        {
                            resetFlag4 = false;
                            poisonUseResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, resource[i].ToString()), bUse); ;
                        }
                        else
                        {
                            poisonUseResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, resource[i].ToString()), bUse);
                        }
                    }
                }

                int actorPower4 = GetSkillLevel(baseMakeTyp, actorId) + int.Parse(DateFile.instance.GetItemDate(mianItemId, 42));

                // Same halved maximum as mode 2, plus 5 per point by which target key 902 exceeds
                // twice |key 902| of its presetitemDate row (row from key 999), floored at 0: 30
                // against 12 adds 6 × 5 = 30.
                needPower = 0;
                for (int i = 0; i < thirdItemId.Length; i++)
                {
                    if (thirdItemId[i] > 0)
                    {
                        int nowNeed = int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 43));
                        int nowNeed2 = GetSkillLevel(int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 41)), actorId) >= nowNeed ? nowNeed * 50 / 100 : nowNeed;

                        if (nowNeed2 > needPower)
                        {
                            needPower = nowNeed2;
                        }
                    }
                }
                needPower += Mathf.Max(int.Parse(DateFile.instance.GetItemDate(secondItemId, 902)) - Mathf.Abs(int.Parse(DateFile.instance.presetitemDate[int.Parse(DateFile.instance.GetItemDate(secondItemId, 999))][902])) * 2, 0) * 5;

                poisonSecondItemNeedPowerText.text = DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.baseSkillDate[baseMakeTyp - 1][0] + DateFile.instance.massageDate[10][0].Split('|')[1] + needPower;
                poisonActorPowerText.text = DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.baseSkillDate[baseMakeTyp - 1][0] + DateFile.instance.massageDate[10][0].Split('|')[1] + DateFile.instance.SetColoer(actorPower4 >= needPower ? 20004 : 20010, actorPower4.ToString()) + (int.Parse(DateFile.instance.GetItemDate(mianItemId, 42)) > 0 ? DateFile.instance.SetColoer(20004, string.Format(" (+{0})", int.Parse(DateFile.instance.GetItemDate(mianItemId, 42)))) : "");

                int nowThirdSize2 = 0;
                for (int i = 0; i < thirdItemId.Length; i++)
                {
                    if (thirdItemId[i] > 0)
                    {
                        nowThirdSize2++;
                    }
                }

                for (int i = 0; i < poisonStateBack.Length; i++)
                {
                    poisonStateBack[i].gameObject.SetActive(false);
                }

                // Same order as mode 2 without the key 996 cap.
                if (mianItemId <= 0)
                {
                    poisonStateBack[1].gameObject.SetActive(true);
                    poisonStateBack[1].color = new Color(1f, 200f / 255f, 0f, poisonStateBack[1].color.a);
                    poisonStateText[1].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][0].Split('|')[makeTyp]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[0] + "\n";
                }
                else if (int.Parse(DateFile.instance.GetItemDate(mianItemId, 901)) <= 0)
                {
                    poisonStateBack[1].gameObject.SetActive(true);
                    poisonStateBack[1].color = new Color(1f, 0f, 0f, poisonStateBack[1].color.a);
                    poisonStateText[1].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[2]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[2] + "\n";
                }
                else if (secondItemId <= 0)
                {
                    poisonStateBack[2].gameObject.SetActive(true);
                    poisonStateBack[2].color = new Color(1f, 200f / 255f, 0f, poisonStateBack[2].color.a);
                    poisonStateText[2].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][1].Split('|')[makeTyp]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[9] + "\n";
                }
                else if (nowThirdSize2 <= 0)
                {
                    poisonStateBack[3].gameObject.SetActive(true);
                    poisonStateBack[3].color = new Color(1f, 200f / 255f, 0f, poisonStateBack[2].color.a);
                    poisonStateText[3].text = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7012][2].Split('|')[4]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[10] + "\n";
                }
                else if (actorPower4 < needPower)
                {
                    poisonStateBack[3].gameObject.SetActive(true);
                    poisonStateBack[3].color = new Color(1f, 0f, 0f, poisonStateBack[3].color.a);
                    poisonStateText[3].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[1]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[3] + "\n";
                }
                else if (!resetFlag4)
                {
                    poisonStateBack[3].gameObject.SetActive(true);
                    poisonStateBack[3].color = new Color(1f, 0f, 0f, poisonStateBack[3].color.a);
                    poisonStateText[3].text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7012][2].Split('|')[0]);

                    buttonMassage = DateFile.instance.massageDate[658][2].Split('|')[4] + "\n";
                }
                else
                {
                    poisonStateBack[0].gameObject.SetActive(true);
                    poisonStateBack[0].color = new Color(0.49019607843137253f, 0.7254901960784313f, 1f, poisonStateBack[0].color.a);
                    poisonStateText[0].text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[7012][4]);
                    state = true;
                }

                break;
        }

        // Only the active mode's button is updated; the others keep their last value.
        startWorkButton[makeTyp].interactable = state;
    }

    /// <summary>
    /// Clears all holders, gathers the actor's Character items plus the ids in actor fields 301 to
    /// 312, sorts them with GetItemSort, then fills the tool, target and extra holders by
    /// mode-specific filters.
    /// </summary>
    private void SetItem()
    {
        RemoveMianItem();

        int actorId = DateFile.instance.MianActorID();

        List<int> list = new List<int>(ActorMenu.instance.GetActorItems(actorId, (int)EItemsType.Character).Keys);
        // Adds equipped ids so worn items can be chosen too.
        for (int i = 0; i < 12; i++)
        {
            int nowEquipItemId = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i));
            if (nowEquipItemId > 0)
            {
                list.Add(nowEquipItemId);
            }
        }
        list = new List<int>(DateFile.instance.GetItemSort(list));

        switch (makeTyp)
        {
            case 0:

                for (int i = 0; i < list.Count; i++)
                {
                    int itemId = list[i];
                    // Tool: key 41 matches the skill (skill 10 also takes type 9) and key 42 > 0.
                    // Target: key 41 matches and key 48 > 0, shown with owned count.
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == baseMakeTyp || (baseMakeTyp == 10 && int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == 9))
                    {
                        if (int.Parse(DateFile.instance.GetItemDate(itemId, 42)) > 0)
                        {
                            SetMianToolItem(itemId, mianItem, mianItemHolder, mianItemDragDes, false);
                        }
                    }
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == baseMakeTyp && int.Parse(DateFile.instance.GetItemDate(itemId, 48)) > 0)
                    {
                        SetMianToolItem(itemId, secondItem, secondItemHolder, secondItemDragDes, true);
                    }
                }

                // During teaching step 203, Teaching2 places the next hint after a wait.
                if (DateFile.instance.teachingOpening == 203)
                {
                    StartCoroutine(Teaching2());
                }

                break;
            case 1:

                for (int i = 0; i < list.Count; i++)
                {
                    int itemId = list[i];
                    // Targets need the skill type, key 49 > 0 and hp below max, so fully repaired
                    // items drop out.
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == baseMakeTyp && int.Parse(DateFile.instance.GetItemDate(itemId, 42)) > 0)
                    {
                        SetMianToolItem(itemId, mianItem, mianItemHolder, fixMianItemDragDes, false);
                    }
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == baseMakeTyp && int.Parse(DateFile.instance.GetItemDate(itemId, 49)) > 0 && int.Parse(DateFile.instance.GetItemDate(itemId, 901)) < int.Parse(DateFile.instance.GetItemDate(itemId, 902)))
                    {
                        SetMianToolItem(itemId, secondItem, secondItemHolder, fixSecondItemDragDes, false);
                    }
                }

                break;
            case 2:

                for (int i = 0; i < list.Count; i++)
                {
                    int itemId = list[i];
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == baseMakeTyp && int.Parse(DateFile.instance.GetItemDate(itemId, 42)) > 0)
                    {
                        SetMianToolItem(itemId, mianItem, mianItemHolder, changeMianItemDragDes, false);
                    }
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == baseMakeTyp && int.Parse(DateFile.instance.GetItemDate(itemId, 50)) > 0)
                    {
                        SetMianToolItem(itemId, secondItem, secondItemHolder, changeSecondItemDragDes, false);
                    }
                    // Extra candidates: any key 41 type but 10 with key 51 > 0. The count is
                    // copies owned minus slots holding the id; owning 3 with two slotted shows ×1,
                    // owning 1 with it slotted hides it.
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) != 10 && int.Parse(DateFile.instance.GetItemDate(itemId, 51)) > 0)
                    {
                        int thisSize = DateFile.instance.GetItemNumber(actorId, itemId);
                        for (int o = 0; o < thirdItemId.Length; o++)
                        {
                            if (thirdItemId[o] == itemId)
                            {
                                thisSize -= 1;
                            }
                        }
                        if (thisSize > 0)
                        {
                            SetThirdItem(itemId, thirdItemHolder[0], thirdItemDragDes, thisSize);
                        }
                    }
                }

                break;
            case 3:

                for (int i = 0; i < list.Count; i++)
                {
                    int itemId = list[i];
                    // The tool must be type 9 whatever baseMakeTyp is. Extra candidates are items
                    // of baseMakeTyp other than the target, and targets need key 53 > 0 and must
                    // not fill an extra slot.
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == 9 && int.Parse(DateFile.instance.GetItemDate(itemId, 42)) > 0)
                    {
                        SetMianToolItem(itemId, mianItem, mianItemHolder, poisonMianItemDragDes, false);
                    }
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 41)) == baseMakeTyp)
                    {
                        int thisSize = DateFile.instance.GetItemNumber(actorId, itemId);
                        for (int o = 0; o < thirdItemId.Length; o++)
                        {
                            if (thirdItemId[o] == itemId)
                            {
                                thisSize -= 1;
                            }
                        }
                        if (thisSize > 0 && itemId != secondItemId)
                        {
                            SetThirdItem(itemId, thirdItemHolder[1], poisonThirdItemDragDes, thisSize);
                        }
                    }
                    if (int.Parse(DateFile.instance.GetItemDate(itemId, 53)) > 0 && itemId != thirdItemId[0] && itemId != thirdItemId[1] && itemId != thirdItemId[2])
                    {
                        SetMianToolItem(itemId, secondItem, secondItemHolder, poisonSecondItemDragDes, false);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// After DateFile.waitForFrame, picks the next teaching hint. Tool 1000002 not placed: hint 9
    /// on its card. Placed but target not 5003: hint 10 on the 5003 card. Both placed: hint 11.
    /// Cards are found by the "Item,&lt;id&gt;" names SetMianToolItem gives.
    /// </summary>
    private IEnumerator Teaching2()
    {
        yield return DateFile.instance.waitForFrame;

        if (mianItemId == 1000002)
        {
            Teaching.instance.RemoveTeachingWindow(9);
            if (secondItemId == 5003)
            {
                Teaching.instance.RemoveTeachingWindow(10);
                Teaching.instance.SetTeachingWindow(11);
            }
            else if (secondItemHolder.childCount > 0)
            {
                Teaching.instance.RemoveTeachingWindow(11);
                Transform thisTran = secondItemHolder.Find("Item,5003");
                if (thisTran != null && thisTran.gameObject.activeSelf)
                {
                    Teaching.instance.teaching2Holder[10] = thisTran;
                    Teaching.instance.SetTeachingWindow(10);
                }
            }
        }
        else if (mianItemHolder.childCount > 0)
        {
            Teaching.instance.RemoveTeachingWindow(10);
            Teaching.instance.RemoveTeachingWindow(11);
            Transform thisTran = mianItemHolder.Find("Item,1000002");
            if (thisTran != null && thisTran.gameObject.activeSelf)
            {
                Teaching.instance.teaching2Holder[9] = thisTran;
                Teaching.instance.SetTeachingWindow(9);
            }
        }
    }

    /// <summary>
    /// Instantiates a card named "Item,id" under holder and renames its icon "ItemIcon,id".
    /// showSize prints the owned count, otherwise the hp pair. dragDes is added to the icon's
    /// DragObject targets, tying the card to one slot.
    /// </summary>
    private void SetMianToolItem(int id, GameObject item, Transform holder, Image dragDes, bool showSize)
    {
        int hp = int.Parse(DateFile.instance.GetItemDate(id, 901));
        int maxHp = int.Parse(DateFile.instance.GetItemDate(id, 902));

        GameObject itemGo = GameObject.Instantiate(item, Vector3.zero, Quaternion.identity);
        itemGo.name = "Item," + id;
        itemGo.transform.SetParent(holder, false);
        Image backImage = itemGo.transform.Find("ItemBack").GetComponent<Image>();
        backImage.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(id, 4))];
        backImage.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(id, 8)));
        itemGo.transform.Find("ItemNumberText").GetComponent<Text>().text = showSize ? "×" + DateFile.instance.GetItemNumber(DateFile.instance.MianActorID(), id) : string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
        GameObject itemIconGo = itemGo.transform.Find("ItemIcon").gameObject;
        itemIconGo.name = "ItemIcon," + id;
        itemIconGo.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(id, 98))];
        itemIconGo.GetComponent<DragObject>().dragDes.Add(dragDes);
    }

    /// <summary>
    /// Like SetMianToolItem, but item key 6 decides the label: positive prints haveSize, otherwise
    /// the hp pair. All given slot images become drop targets.
    /// </summary>
    private void SetThirdItem(int id, Transform holder, Image[] dragDes, int haveSize)
    {
        GameObject itemGo = GameObject.Instantiate(thirdItem, Vector3.zero, Quaternion.identity);
        itemGo.name = "Item," + id;
        itemGo.transform.SetParent(holder, false);
        Image backImage = itemGo.transform.Find("ItemBack").GetComponent<Image>();
        backImage.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(id, 4))];
        backImage.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(id, 8)));

        if (int.Parse(DateFile.instance.GetItemDate(id, 6)) > 0)
        {
            itemGo.transform.Find("ItemNumberText").GetComponent<Text>().text = "×" + haveSize;
        }
        else
        {
            int hp = int.Parse(DateFile.instance.GetItemDate(id, 901));
            int maxHp = int.Parse(DateFile.instance.GetItemDate(id, 902));
            itemGo.transform.Find("ItemNumberText").GetComponent<Text>().text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
        }
        GameObject itemIconGo = itemGo.transform.Find("ItemIcon").gameObject;
        itemIconGo.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(id, 98))];
        itemIconGo.name = "ItemIcon," + id;

        for (int i = 0; i < dragDes.Length; i++)
        {
            itemIconGo.GetComponent<DragObject>().dragDes.Add(dragDes[i]);
        }
    }

    /// <summary>
    /// Each setter changes one id and refreshes the whole window.
    /// </summary>
    public void SetMianItemId(int id)
    {
        mianItemId = id;
        UpdateMakeWindow();
    }

    public void SetSecondItemId(int id)
    {
        secondItemId = id;
        UpdateMakeWindow();
    }

    /// <summary>
    /// Fills the first empty extra slot; when all three are filled the id is dropped and nothing
    /// refreshes.
    /// </summary>
    public void SetThirdItemId(int id)
    {
        int setIndex = -1;

        for (int i = 0; i < thirdItemId.Length; i++)
        {
            if (thirdItemId[i] <= 0)
            {
                setIndex = i;
                break;
            }
        }

        if (setIndex >= 0)
        {
            thirdItemId[setIndex] = id;
            UpdateMakeWindow();
        }
    }

    public void RemoveMianItemId()
    {
        mianItemId = 0;
        UpdateMakeWindow();
    }

    public void RemoveSecondItemId()
    {
        secondItemId = 0;
        UpdateMakeWindow();
    }

    /// <summary>
    /// index must be 0 to 2.
    /// </summary>
    public void RemoveThirdItemId(int index)
    {
        thirdItemId[index] = 0;
        UpdateMakeWindow();
    }

    /// <summary>
    /// Destroy takes effect only after the current update loop, so children stay in place and a
    /// rising GetChild(i) visits each once; cards SetItem adds in the same frame sit beside them
    /// until then.
    /// </summary>
    private void RemoveMianItem()
    {
        for (int i = 0; i < mianItemHolder.childCount; i++)
        {
            Destroy(mianItemHolder.GetChild(i).gameObject);
        }
        for (int i = 0; i < secondItemHolder.childCount; i++)
        {
            Destroy(secondItemHolder.GetChild(i).gameObject);
        }
        for (int i = 0; i < thirdItemHolder.Length; i++)
        {
            for (int o = 0; o < thirdItemHolder[i].childCount; o++)
            {
                Destroy(thirdItemHolder[i].GetChild(o).gameObject);
            }
        }
    }

    /// <summary>
    /// After destroying every icon, SetUseResourceLevel with no change recomputes buttons, text and
    /// costs for level 0.
    /// </summary>
    private void RemoveAllUseResourceLevel()
    {
        for (int i = 0; i < useResourceLevelHolder.Length; i++)
        {
            for (int o = 0; o < useResourceLevelHolder[i].childCount; o++)
            {
                Destroy(useResourceLevelHolder[i].GetChild(o).gameObject);
            }
        }

        useResourceLevel = 0;
        SetUseResourceLevel();
    }

    /// <summary>
    /// Opens the confirmation window tagged MAKEITEM with both parts of massageDate[7013][3];
    /// nothing is spent here.
    /// </summary>
    public void StartMake()
    {
        YesOrNoWindow.instance.SetYesOrNoWindow((int)EYesOrNoWindow.MAKEITEM, DateFile.instance.massageDate[7013][3].Split('|')[0], DateFile.instance.massageDate[7013][3].Split('|')[1], true, true);
    }
    /// <summary>
    /// The panel is parked at 1200 and then slides to −20. SetMakeingImage must follow SetMakeItem
    /// because it reads the building values SetMakeItem writes. Teaching step 203 moves to 204
    /// here, which CloseMakeWindow checks.
    /// </summary>
    public void StartMakeItem()
    {
        makeingMask.gameObject.SetActive(true);
        makeingMask.GetComponent<Image>().DOFade(0.75f, 0.5f).SetUpdate(true);

        makeingImage.SetActive(true);

        makeingImage.transform.localPosition = new Vector3(0f, 1200f, 0f);

        SetMakeItem();
        SetMakeingImage();

        makeingImage.GetComponent<RectTransform>().DOLocalMoveY(-20f, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);

        if (DateFile.instance.teachingOpening == 203)
        {
            DateFile.instance.teachingOpening = 204;
            Teaching.instance.RemoveTeachingWindow(6);
            Teaching.instance.RemoveTeachingWindow(8);
            Teaching.instance.RemoveTeachingWindow(11);
        }
    }

    /// <summary>
    /// Records the job in the building, picks output quality and extras, then spends the costs.
    /// Target data is read before LoseItem removes a copy at the end.
    /// </summary>
    private void SetMakeItem()
    {
        int mapPart = HomeSystem.instance.homeMapPartId;
        int mapPlace = HomeSystem.instance.homeMapPlaceId;
        int buildingIndex = HomeSystem.instance.homeMapbuildingIndex;
        int actorId = DateFile.instance.MianActorID();

        DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeLeftTime, useTime);
        DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeItemTyp, makeItemTyp);

        // True if any neighbour's place EffectTyp equals baseMakeTyp; it enables the second
        // quality bonus.
        bool useDoor = false;
        List<int> indexs = new List<int>(HomeSystem.instance.GetBuildingNeighbor(mapPart, mapPlace, buildingIndex, 1));
        foreach (int bindex in indexs)
        {
            if (DateFile.instance.homeBuildingsDate[mapPart][mapPlace].ContainsKey(bindex))
            {
                int[] bBuilding = DateFile.instance.homeBuildingsDate[mapPart][mapPlace][bindex];
                int placeTyp = bBuilding[0];
                if (placeTyp > 0 && int.Parse(DateFile.instance.basehomePlaceDate[placeTyp][(int)EBasehomePlaceData.EffectTyp]) == baseMakeTyp)
                {
                    useDoor = true;
                    break;
                }
            }
        }

        // actorNeedPwoer holds power with makePower bonus and tool key 42; itemNeedPower is the
        // level threshold in skill column 14. sameNeedPower is the reduced need plus 20 per target
        // key 8; fishSameNeedPower adds 20 × (key 8 + 1).
        int actorPower = GetSkillLevel(baseMakeTyp, actorId, true);
        int actorNeedPwoer = actorPower + int.Parse(DateFile.instance.GetItemDate(mianItemId, 42));
        int itemNeedPower = int.Parse(DateFile.instance.baseSkillDate[baseMakeTyp - 1][14]);

        int strongLevel = int.Parse(DateFile.instance.GetItemDate(secondItemId, 8));

        int itemNeedPower2 = GetItemNeedSkillValue(secondItemId, baseMakeTyp, mapPart, mapPlace, buildingIndex);
        int sameNeedPower = itemNeedPower2 + strongLevel * 20;
        int fishSameNeedPower = sameNeedPower + (strongLevel + 1) * 20;

        // For 1501/1502: skill / maxFoodLevel capped at 7, minus target key 8, floored at 0;
        // target id plus that offset recomputes both thresholds. Skill 200, key 8 of 1 give 2. For
        // 901: key 8 / 2 − 1 clamped 0–3 (6 gives 2); else key 8 − 2 clamped 0–6 (5 gives 3).
        if (makeItemTyp == 1501 || makeItemTyp == 1502)
        {
            strongLevel = Mathf.Max(Mathf.Min(actorPower / maxFoodLevel, 7) - strongLevel, 0);
            int bBaseItemId2 = secondItemId + strongLevel;
            int bStrongLevel = int.Parse(DateFile.instance.GetItemDate(bBaseItemId2, 8));
            itemNeedPower2 = GetItemNeedSkillValue(bBaseItemId2, baseMakeTyp, mapPart, mapPlace, buildingIndex);
            sameNeedPower = itemNeedPower2 + bStrongLevel * 20;
            fishSameNeedPower = sameNeedPower + (bStrongLevel + 1) * 20;
        }
        else if (makeItemTyp == 901)
        {
            strongLevel = Mathf.Clamp(strongLevel / 2 - 1, 0, 3);
        }
        else
        {
            strongLevel = Mathf.Clamp(strongLevel - 2, 0, 6);
        }

        // +1 when the level reaches twice the threshold and power reaches sameNeedPower; another
        // +1 with useDoor, three times the threshold and fishSameNeedPower. Threshold 2, level 6,
        // enough power and useDoor give +2.
        if (useResourceLevel >= itemNeedPower * 2 && actorNeedPwoer >= sameNeedPower)
        {
            strongLevel += 1;
        }
        if (useDoor && useResourceLevel >= itemNeedPower * 3 && actorNeedPwoer >= fishSameNeedPower)
        {
            strongLevel += 1;
        }

        // For this target and row, quality is forced to 0, EscKeyboardHandler.stopEscKey is set
        // (GetItem clears it when the result's key 999 is 5004), and no extras are rolled.
        bool meiYangBing = secondItemId == 5003 && makeItemTyp == 801;

        if (meiYangBing)
        {
            EscKeyboardHandler.stopEscKey = true;
            strongLevel = 0;
        }
        // Target key 48 picks the makeItemDate column; one '|' entry is chosen uniformly and the
        // quality offset added before MakeNewItem.
        int subTyp = int.Parse(DateFile.instance.GetItemDate(secondItemId, 48));
        string[] sameType = DateFile.instance.makeItemDate[makeItemTyp][subTyp].Split('|');
        int itemkey = int.Parse(sameType[Random.Range(0, sameType.Length)]);

        int newItemId = DateFile.instance.MakeNewItem(itemkey + strongLevel, 0, 0, DateFile.instance.makePower ? 999 : 50, DateFile.instance.makePower ? 100 : 20);
        DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeItemId, newItemId);

        if (!meiYangBing)
        {
            // Target key 52 names an item stored as an extra with chance (10 − its key 8) × 10 %,
            // so key 8 of 7 gives 30 %; makePower makes it certain. The id is stored as is, not
            // created.
            int canSameId = int.Parse(DateFile.instance.GetItemDate(secondItemId, 52));
            if (canSameId != 0)
            {
                if (DateFile.instance.makePower || Random.Range(0, 100) < (10 - int.Parse(DateFile.instance.GetItemDate(canSameId, 8))) * 10)
                {
                    DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeSameId1, canSameId);
                }
            }

            // Rolls an extra from the skill row of the result's key 41. Chance is column 16,
            // forced to 100 with makePower if positive. Base is column 15 plus result key 8 − 1 −
            // 0..2, clamped 0–8: key 8 of 5 gives +4, +3 or +2.
            int baseSubTyp = int.Parse(DateFile.instance.GetItemDate(newItemId, 41)) - 1;
            int otherRate = int.Parse(DateFile.instance.baseSkillDate[baseSubTyp][16]);
            if (otherRate > 0 && DateFile.instance.makePower)
            {
                otherRate = 100;
            }
            if (Random.Range(0, 100) < otherRate)
            {
                int baseItemId = DateFile.instance.MakeNewItem(int.Parse(DateFile.instance.baseSkillDate[baseSubTyp][15]) + Mathf.Clamp(int.Parse(DateFile.instance.GetItemDate(newItemId, 8)) - 1 - Random.Range(0, 3), 0, 8), 0, 0, 50, 20);
                DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeOtherItem, baseItemId);
            }
        }

        // The makePower bonus lasts for one craft only.
        DateFile.instance.makePower = false;

        // Spends the figures from UpdateUseResource; the tool loses 1 hp and one target copy is
        // removed.
        UIDate.instance.ChangeResource(actorId, useResourceTyp, -useResourceSize);
        UIDate.instance.ChangeResource(actorId, 5, -usemoney);
        DateFile.instance.ChangeItemHp(actorId, mianItemId, -1);
        DateFile.instance.LoseItem(actorId, secondItemId, 1);
    }

    /// <summary>
    /// Shows the current building's job: icon and name of the stored row, state part 0 while time
    /// left is above 1, else part 1. Collection is enabled only at 1 or less, and the close button
    /// shows only when teachingOpening is 0.
    /// </summary>
    private void SetMakeingImage()
    {
        int mapPart = HomeSystem.instance.homeMapPartId;
        int mapPlace = HomeSystem.instance.homeMapPlaceId;
        int buildingIndex = HomeSystem.instance.homeMapbuildingIndex;
        int[] building = DateFile.instance.homeBuildingsDate[mapPart][mapPlace][buildingIndex];

        makeingItemImage.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.makeItemDate[building[(int)EBuildingValue.MakeItemTyp]][98])];
        makeingItemNameText.text = DateFile.instance.makeItemDate[building[(int)EBuildingValue.MakeItemTyp]][0];
        makeingStateText.text = building[(int)EBuildingValue.MakeLeftTime] > 1 ? DateFile.instance.massageDate[7013][4].Split('|')[0] : DateFile.instance.massageDate[7013][4].Split('|')[1];
        makeingTimeText.text = building[(int)EBuildingValue.MakeLeftTime] > 1 ? (building[(int)EBuildingValue.MakeLeftTime] - 1).ToString() : DateFile.instance.massageDate[303][2];
        getItemButton.interactable = building[(int)EBuildingValue.MakeLeftTime] <= 1;
        closeMakeBack.SetActive(DateFile.instance.teachingOpening == 0);
    }

    /// <summary>
    /// Gives the result plus any stored extras in one call and adds score 100 + result key 904 / 10
    /// (904 of 250 gives 125). It then clears all five job fields, resets the window and closes the
    /// in-progress panel.
    /// </summary>
    public void GetItem()
    {
        int actorId = DateFile.instance.MianActorID();
        int mapPart = HomeSystem.instance.homeMapPartId;
        int mapPlace = HomeSystem.instance.homeMapPlaceId;
        // The main actor receives the items only when the home is in the actor's current part and
        // place; otherwise −999 is passed.
        int acotrToGet = mapPart == DateFile.instance.mianPartId && mapPlace == DateFile.instance.mianPlaceId ? actorId : -999;
        int buildingIndex = HomeSystem.instance.homeMapbuildingIndex;
        int[] building = DateFile.instance.homeBuildingsDate[mapPart][mapPlace][buildingIndex];

        int itemId = building[(int)EBuildingValue.MakeItemId];
        int sameItemId1 = building[(int)EBuildingValue.MakeSameId1];
        int otherItemId = building[(int)EBuildingValue.MakeOtherItem];

        List<int[]> addItems = new List<int[]>
        {
            new int[]{ itemId, 1 }
        };
        if (sameItemId1 > 0)
        {
            addItems.Add(new int[] { sameItemId1, 1 });
        }
        if (otherItemId > 0)
        {
            addItems.Add(new int[] { otherItemId, 1 });
        }

        DateFile.instance.GetItem(acotrToGet, addItems);
        DateFile.instance.AddActorScore((int)ETopicType.Make, 100 + int.Parse(DateFile.instance.GetItemDate(itemId, 904)) / 10);

        DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeLeftTime, 0);
        DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeItemTyp, 0);
        DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeItemId, 0);
        DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeSameId1, 0);
        DateFile.instance.SetHomeBuildingValue(mapPart, mapPlace, buildingIndex, (int)EBuildingValue.MakeOtherItem, 0);

        // itemId is local, so the check still works after the building fields are cleared. Key 999
        // of 5004 shows teaching window 12, raises an event and clears stopEscKey.
        if (int.Parse(DateFile.instance.GetItemDate(itemId, 999)) == 5004)
        {
            Teaching.instance.SetTeachingWindow(12);
            DateFile.instance.SetEvent(new int[] { 0, -1, 13115 });
            EscKeyboardHandler.stopEscKey = false;
        }

        SetMakeWindow(makeTyp);
        CloseMakeingWindow();
    }
    /// <summary>
    /// Slide and fade both take 0.5 s; the fade's completion hides panel and mask.
    /// </summary>
    private void CloseMakeingWindow()
    {
        makeingImage.GetComponent<RectTransform>().DOLocalMoveY(1200f, 0.5f).SetEase(Ease.InBack).SetUpdate(true);
        makeingMask.GetComponent<Image>().DOFade(0f, 0.5f).SetUpdate(true).OnComplete(CloseMakeingMask);
    }
    private void CloseMakeingMask()
    {
        makeingImage.gameObject.SetActive(false);
        makeingMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the confirmation window tagged FIXITEM; nothing is spent here.
    /// </summary>
    public void StartFix()
    {
        YesOrNoWindow.instance.SetYesOrNoWindow((int)EYesOrNoWindow.FIXITEM, DateFile.instance.massageDate[7014][0].Split('|')[0], DateFile.instance.massageDate[7014][0].Split('|')[1], true, true);
    }
    /// <summary>
    /// Spends costs, takes 1 tool hp, adds fixPower to the target, then runs GetChangeItem with
    /// type 1. The reward check runs after the repair, so a target that is now at full hp and
    /// matches the LightTrial reward id triggers an event with a random base id from the list.
    /// </summary>
    public void StartFixItem()
    {
        int actorId = DateFile.instance.MianActorID();

        UIDate.instance.ChangeResource(actorId, useResourceTyp, -useResourceSize);
        UIDate.instance.ChangeResource(actorId, 5, -usemoney);
        DateFile.instance.ChangeItemHp(actorId, mianItemId, -1);
        DateFile.instance.ChangeItemHp(actorId, secondItemId, fixPower);
        GetChangeItem(secondItemId, 1);

        if (DateFile.instance.missionDate.ContainsKey((int)EMissionType.LightTrial))
        {
            int rewardId = DateFile.instance.missionDate[(int)EMissionType.LightTrial][0];
            if (secondItemId == rewardId && int.Parse(DateFile.instance.GetItemDate(rewardId, 901)) >= int.Parse(DateFile.instance.GetItemDate(rewardId, 902)))
            {
                int[] rewardBaseIDs = { 50801, 50901, 70201, 70301, 60801, 60901, 61001, 61101, 61201, 61301, 61401, 61501, 61601, 61701, 61801, 61901, 62001, 62101 };
                int revordBaseId = rewardBaseIDs[Random.Range(0, rewardBaseIDs.Length)];
                DateFile.instance.SetEvent(new int[] { 0, -1, int.Parse(DateFile.instance.baseMissionDate[(int)EMissionType.LightTrial][(int)EMissionData.RewardSetID]), revordBaseId });
            }
        }

        SetMakeWindow(makeTyp);
    }

    public void StartChange()
    {
        YesOrNoWindow.instance.SetYesOrNoWindow((int)EYesOrNoWindow.CHANGE, DateFile.instance.massageDate[7015][1].Split('|')[0], DateFile.instance.massageDate[7015][1].Split('|')[1], true, true);
    }
    /// <summary>
    /// Sums effects per key across slots, so two slots on one key add up. It consumes one copy of
    /// each extra item, applies each sum, and raises key 996 by the slots used. A target left at hp
    /// ≤ 0 gets 1 hp before GetChangeItem with type 2.
    /// </summary>
    public void StartChangeItem()
    {
        int actorId = DateFile.instance.MianActorID();

        UIDate.instance.ChangeResource(actorId, useResourceTyp, -useResourceSize);
        UIDate.instance.ChangeResource(actorId, 5, -usemoney);
        DateFile.instance.ChangeItemHp(actorId, mianItemId, -1);

        int changeAdd = 0;
        Dictionary<int, int> changeValues = new Dictionary<int, int>();
        for (int i = 0; i < thirdItemId.Length; i++)
        {
            if (thirdItemId[i] > 0)
            {
                // Entries with key 0 or below are still consumed and counted in changeAdd but add
                // no effect.
                int typ = GetChangeVaule(i, 0);
                int value = GetChangeVaule(i, 1);
                changeAdd += 1;
                if (typ > 0)
                {
                    if (changeValues.ContainsKey(typ))
                    {
                        changeValues[typ] += value;
                    }
                    else
                    {
                        changeValues.Add(typ, value);
                    }
                }
                DateFile.instance.LoseItem(actorId, thirdItemId[i], 1);
            }
        }
        List<int> bKeys = new List<int>(changeValues.Keys);
        for (int i = 0; i < changeValues.Count; i++)
        {
            DateFile.instance.ChangItemDate(secondItemId, bKeys[i], changeValues[bKeys[i]]);
        }
        DateFile.instance.ChangItemDate(secondItemId, 996, changeAdd);

        if (int.Parse(DateFile.instance.GetItemDate(secondItemId, 901)) <= 0)
        {
            DateFile.instance.ChangeItemHp(actorId, secondItemId, 1);
        }

        GetChangeItem(secondItemId, 2);

        SetMakeWindow(makeTyp);
    }

    public void StartPoison()
    {
        YesOrNoWindow.instance.SetYesOrNoWindow((int)EYesOrNoWindow.POISON, DateFile.instance.massageDate[7016][0].Split('|')[0], DateFile.instance.massageDate[7016][0].Split('|')[1], true, true);
    }
    /// <summary>
    /// Starts from the target's stored itemsChangeDate values for keys 71 to 76, using 0 when
    /// absent.
    /// </summary>
    public void StartPoisonItem()
    {
        int actorId = DateFile.instance.MianActorID();

        UIDate.instance.ChangeResource(actorId, useResourceTyp, -useResourceSize);
        UIDate.instance.ChangeResource(actorId, 5, -usemoney);
        DateFile.instance.ChangeItemHp(actorId, mianItemId, -1);

        Dictionary<int, int> changeValues = new Dictionary<int, int>();
        for (int i = 0; i < 6; i++)
        {
            int value = 0;
            if ((DateFile.instance.itemsChangeDate.ContainsKey(secondItemId)) && (DateFile.instance.itemsChangeDate[secondItemId].ContainsKey(71 + i)))
            {
                value = DateFile.instance.itemsChangeDate[secondItemId][71 + i];
            }
            changeValues.Add(71 + i, value);
        }
        for (int i = 0; i < thirdItemId.Length; i++)
        {
            if (thirdItemId[i] > 0)
            {
                // Keys above EItemAttType.Poison keep the strongest value × 10 without stacking;
                // others are shifted by EItemAttType.Cure and added, floored at 0. Items with key
                // 6 > 0 lose a copy, others lose 1 hp.
                int typ = GetChangeVaule(i, 0);
                int value = GetChangeVaule(i, 1) * 10;
                if (typ > (int)EItemAttType.Poison)
                {
                    if (value > changeValues[typ])
                    {
                        changeValues[typ] = value;
                    }
                }
                else
                {
                    int bTyp = typ + (int)EItemAttType.Cure;
                    changeValues[bTyp] = Mathf.Max(changeValues[bTyp] + value, 0);
                }

                if (int.Parse(DateFile.instance.GetItemDate(thirdItemId[i], 6)) > 0)
                {
                    DateFile.instance.LoseItem(actorId, thirdItemId[i], 1);
                }
                else
                {
                    DateFile.instance.ChangeItemHp(actorId, thirdItemId[i], -1);
                }
            }
        }
        List<int> bKeys = new List<int>(changeValues.Keys);
        for (int i = 0; i < bKeys.Count; i++)
        {
            int key = bKeys[i];
            // All six keys are written with the flag set, including unchanged ones.
            DateFile.instance.ChangItemDate(secondItemId, key, changeValues[key], true);
        }

        GetChangeItem(secondItemId, 3);

        SetMakeWindow(makeTyp);
    }

    /// <summary>
    /// Moves the level by change within 0..maxLevel, updates buttons and text, recomputes costs and
    /// adds or removes icons. Only modes 0 and 1 adjust the level. Mode 0's maximum counts positive
    /// entries in columns 21 to 40 of the skill row; mode 1's is 10.
    /// </summary>
    public void SetUseResourceLevel(int change = 0)
    {
        if (setResourceing)
        {
            return;
        }
        setResourceing = true;

        int maxLevel = 0;

        switch (makeTyp)
        {
            case 0:

                for (int i = 0; i < 20; i++)
                {
                    if (int.Parse(DateFile.instance.baseSkillDate[baseMakeTyp - 1][21 + i]) > 0)
                    {
                        maxLevel++;
                    }
                }
                useResourceLevel = Mathf.Clamp(useResourceLevel + change, 0, maxLevel);
                addResourceLevelButton[makeTyp].interactable = useResourceLevel < maxLevel;
                removeResourceLevelButton[makeTyp].interactable = useResourceLevel > 0;
                // The label reads "×level (" plus massageDate[7013][1] and the maximum.
                useResourceLevelText[makeTyp].text = string.Format("×{0} ({1}{2})", useResourceLevel, DateFile.instance.massageDate[7013][1], maxLevel);

                UpdateUseResource();

                break;
            case 1:
                maxLevel = 10;
                useResourceLevel = Mathf.Clamp(useResourceLevel + change, 0, maxLevel);
                addResourceLevelButton[makeTyp].interactable = useResourceLevel < maxLevel;
                removeResourceLevelButton[makeTyp].interactable = useResourceLevel > 0;
                useResourceLevelText[makeTyp].text = string.Format("×{0} ({1}{2})", useResourceLevel, DateFile.instance.massageDate[7013][1], maxLevel);

                UpdateUseResource();

                break;
        }

        // Each added icon spawns 150 units up with a random horizontal force and falls under its
        // Rigidbody2D.
        if (change > 0)
        {
            for (int i = 0; i < change; i++)
            {
                GameObject bGo = GameObject.Instantiate(resourceLevelIcon, Vector3.zero, Quaternion.identity);
                bGo.transform.SetParent(useResourceLevelHolder[makeTyp], false);
                bGo.transform.localPosition = new Vector3(0f, 150f, 0f);
                bGo.GetComponent<Image>().sprite = GetSprites.instance.makeResourceIcon[int.Parse(DateFile.instance.baseSkillDate[baseMakeTyp - 1][17])];
                bGo.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-50f, 50f), 0f));
            }
        }
        else if (change < 0)
        {
            // Removal is capped at the number of icons present.
            int bChange = Mathf.Min(Mathf.Abs(change), useResourceLevelHolder[makeTyp].childCount);
            for (int i = 0; i < bChange; i++)
            {
                Destroy(useResourceLevelHolder[makeTyp].GetChild(i).gameObject);
            }
        }

        setResourceing = false;
    }

    /// <summary>
    /// typ 0 returns the affected key (column 2) and typ 1 its amount. The row is the extra item's
    /// key 51, shifted by (target key 1 − 1) × 100 when column 4 is 0. When column 4 is 1, the
    /// amount is the extra item's own value at the key in column 2; otherwise it is key 8 × column
    /// 3, so 4 × 2 gives 8.
    /// </summary>
    private int GetChangeVaule(int index, int typ)
    {
        int value = 0, needType = int.Parse(DateFile.instance.GetItemDate(thirdItemId[index], 51));
        int useTyp = int.Parse(DateFile.instance.changeEquipDate[needType][4]);
        if (useTyp == 0)
        {
            needType += (int.Parse(DateFile.instance.GetItemDate(secondItemId, 1)) - 1) * 100;
        }
        int strongLevel = int.Parse(DateFile.instance.GetItemDate(thirdItemId[index], 8));
        switch (typ)
        {
            case 0:
                value = int.Parse(DateFile.instance.changeEquipDate[needType][2]);
                break;
            case 1:
                if (useTyp == 1)
                {
                    value = int.Parse(DateFile.instance.GetItemDate(thirdItemId[index], int.Parse(DateFile.instance.changeEquipDate[needType][2])));
                }
                else
                {
                    value = strongLevel * int.Parse(DateFile.instance.changeEquipDate[needType][3]);
                }
                break;
        }
        return value;
    }

    /// <summary>
    /// Records which of fields 301 to 312 holds the item before ChangeTwoActorItem(actor, actor,
    /// ..., getTyp), then re-equips it there; itemId 0 never matches.
    /// </summary>
    private void GetChangeItem(int itemId, int getTyp)
    {
        int toEquip = 0;
        int actorId = DateFile.instance.MianActorID();
        for (int i = 0; i < 12; i++)
        {
            int nowItemId = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i, false));
            if (itemId != 0 && nowItemId == itemId)
            {
                toEquip = 301 + i;
                break;
            }
        }

        DateFile.instance.ChangeTwoActorItem(actorId, actorId, itemId, 1, getTyp);

        if (toEquip != 0)
        {
            DateFile.instance.SetActorEquip(actorId, toEquip, itemId);
        }
    }
}
