/*
 * Runs a map-crawl mode that starts from a world-map place. ShowToStoryMenu fills an entry panel,
 * and UpdateNeed enables its open button only when resources, slot items, food, day time and the
 * player's location all meet the story row. OpenStory pays the costs, and StorySystemOpend calls
 * MakeNewStory, which fills _placeDate, _storyDate and _eventDate and builds the grid objects.
 * Each roll of the two disks (StartSotryMove, DiskRotationDone) picks one legal move by team
 * resources, moves storyPlayer and leads into EventSetup and DoStoryEvent. Position is read back
 * from the comma-separated names of storyPlayer's parents, so the builder's naming and hierarchy
 * must match every parser.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StorySystem : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components can reach this panel only after this object has woken.
    /// </summary>
    public static StorySystem instance;

    public GameObject storySystem;

    public Transform storyMapHolder;
    public GameObject stroyMapBack;
    public GameObject stroyMapImage;
    public Transform storyPlayer;

    public GameObject toStoryMenu;

    /// <summary>
    /// Requirement rows, indexed in parallel with needIcon, needNameText and needText; NeedResource
    /// hides all of them and shows only the rows its story row fills.
    /// </summary>
    public GameObject[] need;
    public Text storyName, informationText, storyTimeText;
    public Image[] needIcon;
    public Text[] needNameText, needText;
    public Button openStoryButton;

    public Transform storyImageHolder, storyLevelHolder, storyTerrainHolder;
    public GameObject enemyLevelIcon, SkillLevelIcon, storyTerrainIcon;

    public Text[] uiNameText;

    /// <summary>
    /// One object per required-item slot; ShowToStoryMenu shows slot i only when story column 201 +
    /// i is positive.
    /// </summary>
    public GameObject[] needItem;
    public GameObject useFood, itemWindow;
    public Transform itemHolder;
    public GameObject itemMask;
    public Button useItemButton, removeItemButton;
    public Image[] useItems;
    /// <summary>
    /// Chosen item id per slot, with 0 meaning empty. ShowToStoryMenu replaces it with three zeros,
    /// and UpdateUseItemId indexes it by useItems.Length, so useItems must not have more than three
    /// entries.
    /// </summary>
    public int[] useItemId;
    /// <summary>
    /// Slot index the item window was opened for, or -1 for the food slot; SetItem and RemoveItem
    /// write through this index.
    /// </summary>
    public int choseItemTyp;

    public Text[] teamResourcesText;
    public Button[] Buttons;

    /// <summary>
    /// Spun by StartSotryMove; the final angle of each disk is a whole number of turns plus 36
    /// degrees per result, so ten sectors map to runNumber and weatherNumber 0..9.
    /// </summary>
    public RectTransform storyDisk1, storyDisk2;
    public Text[] useSkillText, weatherText;
    public Text useTimeText;

    /// <summary>
    /// Resource id to [required amount, row index], rebuilt on every NeedResource call. OpenStory
    /// later charges exactly these amounts, so the last NeedResource call must be for the story
    /// being opened. Dictionary.Add throws on a repeated key, so one story cannot list the same
    /// resource in two rows.
    /// </summary>
    private Dictionary<int, List<int>> _needResource;

    /// <summary>
    /// Per column, per row 0..4: list[0] is six event-slot states and list[1] is six link values.
    /// After MakeNewStory a slot is -99 (hidden), 1 (normal) or 2 (the end slot). A link is -99
    /// (hidden) or 0..6, and stays -1 on empty points.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<int[]>>> _storyDate;
    /// <summary>
    /// Column index to five rows. A row holds -1 when empty, otherwise a terrain key used to index
    /// storyTerrain; side rows hold a drawn key plus 100, 200 or 300.
    /// </summary>
    private Dictionary<int, int[]> _placeDate;
    /// <summary>
    /// Move type 0..2 to the link value that move would cross, filled by GetPath; -99 means that
    /// move has no link.
    /// </summary>
    private Dictionary<int, int> _pathId;
    /// <summary>
    /// Column, then occupied row, then six visit counters. 0 means the slot has not been entered;
    /// otherwise it holds the maxEventTime value at which SetPlayer entered it. GetEvent only
    /// accepts slots still at 0.
    /// </summary>
    private Dictionary<int, Dictionary<int, int[]>> _eventDate;

    /// <summary>
    /// Ten entries: the story's up to five skill ids, copied again into 5..9 so any disk result
    /// 0..9 maps to a skill; 0 means no skill.
    /// </summary>
    private int[] useSkills;
    /// <summary>
    /// Team skill level needed per disk sector, mirrored like useSkills; compared against
    /// GetActorTeamSkillLevel to pick the success or failure outcome.
    /// </summary>
    private int[] useWeather;

    public bool toStoryIsShow = false, itemWindowIsShow = false;

    public Image useFoodIcon, storyFoodIcon, storyBackImage;
    public Text storyBuffSize, storyDebuffSize;
    public Image diskSkillImage;
    public Text diskSkillLevel;

    /// <summary>
    /// Part, place and story currently shown or running; MakeNewStory, GetStoryValue and the event
    /// code all read the story row through storySystemStoryId.
    /// </summary>
    public int storySystemPartId = 0, storySystemPlaceId = 0, storySystemStoryId = 0;
    /// <summary>
    /// Blocks a second OpenStory during the 0.25 s before StorySystemOpend clears it.
    /// </summary>
    private bool isShowStorySystem = false;

    /// <summary>
    /// Chosen food item id, 0 when none; set only through SetStoryFoodId so the two food icons stay
    /// in step.
    /// </summary>
    public int useFoodId = 0;

    /// <summary>
    /// Results of the last disk spin, each 0..9; DiskRotationDone and DoStoryEvent use them to
    /// index useSkills and useWeather.
    /// </summary>
    int runNumber = 0, weatherNumber = 0;
    /// <summary>
    /// storyEventTyp is the link value of the last move (0..6) and selects the event sprite, shop
    /// type and storyTerrain column 101 + value. maxEventTime counts slot entries, with 1 for the
    /// start slot.
    /// </summary>
    int storyEventTyp = 0, maxEventTime = 0;
    /// <summary>
    /// Target localPosition for storyMapHolder that centres the player's slot, written only by
    /// UpdatePlayerTransform.
    /// </summary>
    float playerX = 0, playerY = 0;

    /// <summary>
    /// Zeroes keys 61..66 and 81..86 and the negative keys -1..-N in both dictionaries, where N is
    /// storyBuffDate.Count, then refreshes the counters. Start, MakeNewStory and StoryEnd all rely
    /// on this to wipe one run's effects.
    /// </summary>
    private void ResetStoryBuff()
    {
        for (int i = 0; i < 6; i++)
        {
            DateFile.instance.storyBuffs[61 + i] = 0;
            DateFile.instance.storyBuffs[81 + i] = 0;
            DateFile.instance.storyDebuffs[61 + i] = 0;
            DateFile.instance.storyDebuffs[81 + i] = 0;
        }
        // i holds the count and k walks from 0; with three entries in storyBuffDate, keys -1, -2
        // and -3 are cleared.
        for (int i = DateFile.instance.storyBuffDate.Count, k = 0; k < i; k++)
        {
            DateFile.instance.storyBuffs[-(k + 1)] = 0;
            DateFile.instance.storyDebuffs[-(k + 1)] = 0;
        }
        UpdateBuffSize();
    }

    /// <summary>
    /// Counts how many entries are active, not their sum. With buff 61 = 2, buff -3 = 5 and no
    /// debuffs, the counters show 2 and 0.
    /// </summary>
    private void UpdateBuffSize()
    {
        int showBuff = 0;
        int showDebuff = 0;
        for (int i = 0; i < 6; i++)
        {
            if (DateFile.instance.storyBuffs[61 + i] > 0)
            {
                showBuff++;
            }
            if (DateFile.instance.storyBuffs[81 + i] > 0)
            {
                showBuff++;
            }
            if (DateFile.instance.storyDebuffs[61 + i] > 0)
            {
                showDebuff++;
            }
            if (DateFile.instance.storyDebuffs[81 + i] > 0)
            {
                showDebuff++;
            }
        }
        for (int i = DateFile.instance.storyBuffDate.Count, k = 0; k < i; k++)
        {
            if (DateFile.instance.storyBuffs[-(k + 1)] > 0)
            {
                showBuff++;
            }
            if (DateFile.instance.storyDebuffs[-(k + 1)] > 0)
            {
                showDebuff++;
            }
        }
        // Style code 20005 or 20010 is used when the count is above zero, otherwise 20002, so an
        // empty counter looks different from a filled one.
        storyBuffSize.text = DateFile.instance.SetColoer(showBuff > 0 ? 20005 : 20002, showBuff.ToString());
        storyDebuffSize.text = DateFile.instance.SetColoer(showDebuff > 0 ? 20010 : 20002, showDebuff.ToString());
    }

    /// <summary>
    /// Id 0 clears the choice and shows itemSprites[0]; any other id takes its icon from item
    /// column 98. storyFoodIcon copies the sprite so both panels agree.
    /// </summary>
    public void SetStoryFoodId(int foodId)
    {
        useFoodId = foodId;
        useFoodIcon.sprite = foodId > 0 ? GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(foodId, 98, true))] : GetSprites.instance.itemSprites[0];
        storyFoodIcon.sprite = useFoodIcon.sprite;
    }

    /// <summary>
    /// A negative story value means scale with world difficulty: min(GetWorldXXLevel + 3, 9). World
    /// level 4 gives 7, and level 8 is capped at 9; non-negative values are used as written.
    /// </summary>
    private int GetStoryValue(int typ)
    {
        int value = int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][typ]);
        return value < 0 ? Mathf.Min(DateFile.instance.GetWorldXXLevel(false) + 3, 9) : value;
    }

    /// <summary>
    /// Copies the ids into the show* fields read by UpdateToStoryButtonMassage and the storySystem*
    /// fields read by the rest of the class, opens and slides in the panel, then rebuilds all of
    /// its content. It ends with UpdateNeed so the open button matches the fresh state.
    /// </summary>
    public void ShowToStoryMenu(int partId, int placeId, int storyId)
    {
        showPlaceId = placeId;
        showStoryId = storyId;

        storySystemPartId = partId;
        storySystemPlaceId = placeId;
        storySystemStoryId = storyId;

        toStoryIsShow = true;
        // Masks the rest of the screen behind the menu; ClossToStoryMenu removes the mask only
        // after its slide-out tween completes.
        YesOrNoWindow.instance.ShwoWindowMask(toStoryMenu.transform, true, 0.75f, 0.2f, false);
        toStoryMenu.SetActive(true);
        toStoryMenu.transform.DOLocalMoveY(40, 0.3f).SetEase(Ease.OutBack);

        //item重置
        Component[] components = itemWindow.GetComponentsInChildren<Component>();
        // Sets every graphic in the item window to alpha 0 at once, so the next UpdateItems fade
        // to 1 starts from invisible.
        foreach (var item in components)
        {
            if (item is Graphic)
            {
                (item as Graphic).CrossFadeAlpha(0, 0, true);
            }
        }

        storyName.text = DateFile.instance.baseStoryDate[storySystemStoryId][0];
        informationText.text = "\n" + DateFile.instance.baseStoryDate[storySystemStoryId][99];

        //敌人等级
        RemoveLevelIcon();
        // Enemy-level icons (column 2) and skill-level icons (column 3) go into the same holder in
        // that order. A value of 3 and 2 gives three enemy icons followed by two skill icons.
        int min = GetStoryValue(2);
        for (int i = 0; i < min; i++)
        {
            GameObject _enemyBlock = Instantiate(enemyLevelIcon, Vector3.zero, Quaternion.identity);
            _enemyBlock.transform.SetParent(storyLevelHolder, false);
        }
        //技能等级
        int skill = GetStoryValue(3);
        for (int i = 0; i < skill; i++)
        {
            GameObject _skillBlock = Instantiate(SkillLevelIcon, Vector3.zero, Quaternion.identity);
            _skillBlock.transform.SetParent(storyLevelHolder, false);
        }
        //地形加成
        RemoveTerrainIcon();
        // Terrain list format is "type&count" entries joined by '|'. Entries with count 0 or less
        // make no icon, so "3&2|5&0" shows one icon for type 3 labelled 2.
        string[] _storyPlace = DateFile.instance.baseStoryDate[storySystemStoryId][1].Split('|');
        for (int i = 0; i < _storyPlace.Length; i++)
        {
            string[] _storyTerrain = _storyPlace[i].Split('&');
            int _typ = int.Parse(_storyTerrain[0]);
            string _number = _storyTerrain[1];
            if (int.Parse(_number) > 0)
            {
                GameObject _block = Instantiate(storyTerrainIcon, Vector3.zero, Quaternion.identity);
                _block.name = "StoryTerrainIcon," + _typ;
                _block.transform.SetParent(storyTerrainHolder, false);
                _block.GetComponent<Image>().sprite = GetSprites.instance.storyPlaceIcon[int.Parse(DateFile.instance.storyTerrain[_typ][98])];
                _block.transform.Find("NumberText").GetComponent<Text>().text = _number;
            }
        }

        // Clears food and all three slot choices each time the menu opens, so nothing chosen for
        // an earlier story carries over.
        SetStoryFoodId(0);
        useItemId = new int[3];
        UpdateUseItemId();

        //使用食物
        useFood.SetActive(int.Parse(DateFile.instance.baseStoryDate[storyId][6]) > 0);
        //使用物品
        for (int i = 0; i < needItem.Length; i++)
        {
            needItem[i].SetActive(false);
            // Column 201 + i is the item kind needed for slot i; GetItem lists only items whose
            // column 999 equals this value.
            if (int.Parse(DateFile.instance.baseStoryDate[storyId][201 + i]) > 0)
            {
                needItem[i].SetActive(true);
            }
        }

        UpdateNeed(partId, placeId, storyId);
    }

    /// <summary>
    /// Rebuilds _needResource and the requirement rows from columns 101 + i, each formatted
    /// "resourceId|amount", and hides rows whose id is negative. Returns false when the main actor
    /// has less than any amount, and true when every amount is met or none are listed.
    /// </summary>
    bool NeedResource(int storyId)
    {
        _needResource = new Dictionary<int, List<int>>();

        for (int i = 0; i < needNameText.Length; i++)
        {
            // needText is rewritten from the raw amount before any style is applied, so calling
            // this again does not stack style wrappers on the text.
            string[] _needStory = DateFile.instance.baseStoryDate[storyId][101 + i].Split('|');
            need[i].SetActive(false);
            if (int.Parse(_needStory[0]) >= 0)
            {
                int _resourceId = int.Parse(_needStory[0]);
                _needResource.Add(_resourceId, new List<int> { int.Parse(_needStory[1]), i });

                // Resource id 6 takes sprite 8; every other id uses its own index in
                // makeResourceIcon.
                needIcon[i].sprite = GetSprites.instance.makeResourceIcon[_resourceId == 6 ? 8 : _resourceId];
                needNameText[i].text = DateFile.instance.resourceDate[int.Parse(_needStory[0])][1];
                needText[i].text = _needStory[1];

                need[i].SetActive(true);
            }
        }

        // Example: a row "2|300" with the main actor holding 250 of resource 2 sets haveEnough
        // false and restyles that row's amount with 10004.
        bool haveEnough = true;
        int[] resources = ActorMenu.instance.ActorResource(DateFile.instance.MianActorID());

        List<int> getKeys = new List<int>(_needResource.Keys);
        if (getKeys.Count > 0)
        {
            for (int i = 0; i < getKeys.Count; i++)
            {
                if (resources[getKeys[i]] < _needResource[getKeys[i]][0])
                {
                    haveEnough = false;
                    needText[_needResource[getKeys[i]][1]].text = DateFile.instance.SetColoer(10004, needText[_needResource[getKeys[i]][1]].text);
                }
            }
        }

        return haveEnough;
    }

    /// <summary>
    /// True unless some slot is required (column 201 + i above 0) and still holds 0. It only checks
    /// that a slot is filled, because GetItem already limits each slot's list to matching items.
    /// </summary>
    bool NeedItems(int storyId)
    {
        bool haveEnough = true;

        for (int i = 0; i < 3; i++)
        {
            if (int.Parse(DateFile.instance.baseStoryDate[storyId][201 + i]) > 0 && useItemId[i] == 0)
            {
                haveEnough = false;
            }
        }

        return haveEnough;
    }

    /// <summary>
    /// Sets the remaining-time text and enables the open button only if every condition holds.
    /// NeedResource runs first on every call, so its rows refresh even when NeedItems or the later
    /// checks fail.
    /// </summary>
    public void UpdateNeed(int partId, int placeId, int storyId)
    {
        int _endTime = DateFile.instance.worldMapState[partId][placeId][1];
        // A stored end time of -1 shows message 303 text instead of a number.
        storyTimeText.text = _endTime == -1 ? DateFile.instance.massageDate[303][2] : DateFile.instance.worldMapState[partId][placeId][1].ToString();

        bool _canOpenStory = NeedResource(storyId) && NeedItems(storyId);
        bool _useFood = int.Parse(DateFile.instance.baseStoryDate[storyId][6]) > 0;

        // The story can only be opened from the exact part and place the main actor stands on.
        if (partId != DateFile.instance.mianPartId || placeId != DateFile.instance.mianPlaceId)
        {
            _canOpenStory = false;
        }

        // Column 11 is the day-time cost, shown as a negative number. With a cost of 10 and
        // dayTime 8 it shows "-10" with code 20010 and blocks opening.
        int _time = int.Parse(DateFile.instance.baseStoryDate[storyId][11]);
        useTimeText.text = DateFile.instance.SetColoer(DateFile.instance.dayTime < _time ? 20010 : 20005, (-_time).ToString());

        if (DateFile.instance.dayTime < _time)
        {
            _canOpenStory = false;
        }

        // Food matters only when story column 6 is positive; then a chosen food (useFoodId > 0) is
        // also required.
        openStoryButton.interactable = (!_useFood || (_useFood && useFoodId > 0)) && _canOpenStory;
    }

    /// <summary>
    /// Builds the explanation for a disabled open button from message 3002 column 3, one '|' entry
    /// per reason. Entry 3 is the wrong place, 0 missing food, 1 missing items, 2 missing resources
    /// and 4 not enough day time. It returns "" when nothing is missing.
    /// </summary>
    public string UpdateToStoryButtonMassage()
    {
        string _massage = "";
        bool _useFood = int.Parse(DateFile.instance.baseStoryDate[showStoryId][6]) > 0;

        // Only the place id is compared here, not the part. When it differs, that single reason is
        // returned and the other checks are skipped.
        if (showPlaceId != DateFile.instance.mianPlaceId)
        {
            _massage += DateFile.instance.massageDate[3002][3].Split('|')[3] + "\n";
        }
        else
        {
            if (_useFood && useFoodId <= 0)
            {
                _massage += DateFile.instance.massageDate[3002][3].Split('|')[0] + "\n";
            }
            if(!NeedItems(showStoryId))
            {
                _massage += DateFile.instance.massageDate[3002][3].Split('|')[1] + "\n";
            }
            if (!NeedResource(showStoryId))
            {
                _massage += DateFile.instance.massageDate[3002][3].Split('|')[2] + "\n";
            }
            if (DateFile.instance.dayTime < int.Parse(DateFile.instance.baseStoryDate[showStoryId][11]))
            {
                _massage += DateFile.instance.massageDate[3002][3].Split('|')[4] + "\n";
            }
        }

        return _massage;
    }

    private void RemoveLevelIcon()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs and every old child is reached; the same holds for the other Remove loops.
        for (int i = 0; i < storyLevelHolder.childCount; i++)
        {
            Destroy(storyLevelHolder.GetChild(i).gameObject);
        }
    }
    private void RemoveTerrainIcon()
    {
        for (int i = 0; i < storyTerrainHolder.childCount; i++)
        {
            Destroy(storyTerrainHolder.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Slides the menu up to y = 1000, the parked position set in Start. toStoryIsShow stays true
    /// for the 0.3 s of the tween and is cleared only when it completes.
    /// </summary>
    public void ClossToStoryMenu()
    {
        toStoryMenu.transform.DOLocalMoveY(1000, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            toStoryIsShow = false;
            toStoryMenu.SetActive(false);
            YesOrNoWindow.instance.ShwoWindowMask(toStoryMenu.transform, false, 0.75f, 0.2f);
        });
    }

    /// <summary>
    /// typ is a slot index 0..2 or -1 for the food slot. The method fills the item list for it,
    /// slides the menu left and the item window in, and fades the window's graphics to full over
    /// 0.2 s.
    /// </summary>
    public void UpdateItems(int typ)
    {
        choseItemTyp = typ;
        GetItem(typ);

        toStoryMenu.transform.DOLocalMoveX(-200, 0.2f).SetEase(Ease.OutBack);
        itemWindow.SetActive(true);
        itemWindow.GetComponent<RectTransform>().DOLocalMoveX(450, 0.2f).SetEase(Ease.OutBack);

        //Show item
        Component[] components = itemWindow.GetComponentsInChildren<Component>();
        foreach (var item in components)
        {
            if (item is Graphic)
            {
                (item as Graphic).CrossFadeAlpha(1, 0.2f, true);
            }
        }

        useItemButton.interactable = false;
        // The remove button is usable only when the target already holds something; the use button
        // starts disabled here.
        removeItemButton.interactable = typ == -1 ? useFoodId > 0 : useItemId[typ] > 0;

        useItemButton.gameObject.SetActive(true);
        removeItemButton.gameObject.SetActive(true);
        itemMask.SetActive(true);
        itemWindowIsShow = true;
    }

    public void CloseItemWindow()
    {
        useItemButton.gameObject.SetActive(false);
        removeItemButton.gameObject.SetActive(false);
        toStoryMenu.transform.DOLocalMoveX(0, 0.2f).SetEase(Ease.OutBack);

        Component[] components = itemWindow.GetComponentsInChildren<Component>();
        foreach (var item in components)
        {
            if (item is Graphic)
            {
                (item as Graphic).CrossFadeAlpha(0, 0.2f, true);
            }
        }
        itemWindow.GetComponent<RectTransform>().DOLocalMoveX(800, 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            itemWindow.SetActive(false);
            itemMask.SetActive(false);
            itemWindowIsShow = false;
        });
    }

    /// <summary>
    /// Slot or food mode of the open item window; SetItem and RemoveItem branch on it, while
    /// choseItemTyp gives the slot index. Both come from the same typ in UpdateItems.
    /// </summary>
    private int useItemTyp = 0;

    /// <summary>
    /// Lists the main actor's items in GetItemSort order, keeping those that fit the target. Each
    /// kept item gets a toggle in the holder's ToggleGroup, so only one item can be on at a time.
    /// </summary>
    private void GetItem(int typ)
    {
        RemoveItems();

        useItemTyp = typ;
        int actorId = DateFile.instance.MianActorID();
        Dictionary<int, int> itemDic = ActorMenu.instance.GetActorItems(actorId, 0);
        List<int> _itemList = new List<int>(DateFile.instance.GetItemSort(new List<int>(itemDic.Keys)));

        for (int i = 0; i < _itemList.Count; i++)
        {
            int _id = _itemList[i];
            int _typ = int.Parse(DateFile.instance.GetItemDate(_id, 5));
            // && binds tighter than ||. In food mode an item is skipped unless its column 5 is 34
            // or 35. In slot mode it is skipped unless its column 999 equals story column 201 +
            // typ; for typ = 1 that is column 202.
            if (typ == -1 && (_typ != 34 && _typ != 35) || typ != -1 && int.Parse(DateFile.instance.GetItemDate(_id, 999)) != int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][201 + typ]))
            {
                continue;
            }

            GameObject _block = Instantiate(ActorMenu.instance.itemIconNoDrag, Vector3.zero, Quaternion.identity);
            _block.name = "Item," + _id;
            _block.transform.SetParent(itemHolder, false);
            _block.GetComponent<Toggle>().group = itemHolder.GetComponent<ToggleGroup>();

            Image _back = _block.transform.Find("ItemBack").GetComponent<Image>();
            _back.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(_id, 4))];
            _back.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(_id, 8)));
            // A positive column 6 shows a stack count "×n"; otherwise it shows the current and
            // maximum values from columns 901 and 902.
            if (int.Parse(DateFile.instance.GetItemDate(_id, 6)) > 0)
            {
                _block.transform.Find("ItemNumberText").GetComponent<Text>().text = "×" + DateFile.instance.GetItemNumber(actorId, _id);
            }
            else
            {
                int _nowHp = int.Parse(DateFile.instance.GetItemDate(_id, 901));
                int _maxHp = int.Parse(DateFile.instance.GetItemDate(_id, 902));
                // Color3's output comes before the current value and </color> closes right after
                // it, so only the current value is styled.
                _block.transform.Find("ItemNumberText").GetComponent<Text>().text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(_nowHp, _maxHp), _nowHp, _maxHp);
            }

            GameObject _icon = _block.transform.Find("ItemIcon").gameObject;
            _icon.name = "ItemIcon," + _id;
            _icon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(_id, 98))];
        }
    }

    private void RemoveItems()
    {
        for (int i = 0; i < itemHolder.childCount; i++)
        {
            Destroy(itemHolder.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Takes ActorMenu.choseItemId as the selection. Food goes through SetStoryFoodId so its icons
    /// update; slot items go into useItemId. UpdateUseItemId then refreshes icons and the open
    /// button before the window closes.
    /// </summary>
    public void SetItem()
    {
        if (useItemTyp == -1)
        {
            SetStoryFoodId(ActorMenu.instance.choseItemId);
        }
        else
        {
            useItemId[choseItemTyp] = ActorMenu.instance.choseItemId;
        }
        UpdateUseItemId();

        CloseItemWindow();
    }

    public void RemoveItem()
    {
        if (useItemTyp == -1)
        {
            SetStoryFoodId(0);
        }
        else
        {
            useItemId[choseItemTyp] = 0;
        }
        UpdateUseItemId();

        CloseItemWindow();
    }

    /// <summary>
    /// Redraws the slot icons, then re-runs UpdateNeed, so every change to a slot choice also
    /// updates the open button.
    /// </summary>
    public void UpdateUseItemId()
    {
        for (int i = 0; i < useItems.Length; i++)
        {
            useItems[i].sprite = GetItemIcon(useItemId[i]);
        }
        UpdateNeed(storySystemPartId, storySystemPlaceId, storySystemStoryId);
    }

    Sprite GetItemIcon(int id)
    {
        return id == 0 ? GetSprites.instance.itemSprites[0] : GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(id, 98))];
    }

    /// <summary>
    /// Writes the team resource level for each index. The index equal to planIndex shows message
    /// 3007 text instead of its number, so the active plan is visible.
    /// </summary>
    private void UpdateTeamLevel()
    {
        int[] levels = ActorMenu.instance.GetTeamResources(true);
        for (int i = 0; i < teamResourcesText.Length; i++)
        {
            teamResourcesText[i].text = planIndex == i ? DateFile.instance.massageDate[3007][3] : " " + levels[i];
        }
    }
    #region 游戏模式开始
    /// <summary>
    /// Starts the mode: it ignores the call while the player is moving and pays all entry costs
    /// once. The map is built 0.25 s later by StorySystemOpend.
    /// </summary>
    public void OpenStory()
    {
        if (DateFile.instance.playerMoveing)
        {
            return;
        }

        // isShowStorySystem stays true until StorySystemOpend runs, so repeated clicks in that
        // window do nothing.
        if (!isShowStorySystem)
        {
            isShowStorySystem = true;
            HomeSystem.instance.homeSystemButton.interactable = false;
            ClossToStoryMenu();
            UIMove.instance.MiniMapUimove(false);
            UIMove.instance.ChoosePlaceUimove(false);
            UIMove.instance.PlaceActorUimove(false);

            int actorId = DateFile.instance.MianActorID();
            //减少花费
            List<int> getKeys = new List<int>(_needResource.Keys);
            // Charges the amounts saved by the last NeedResource call. For a requirement "2|300"
            // this calls ChangeResource(actor, 2, -300).
            if (getKeys.Count > 0)
            {
                for (int i = 0; i < getKeys.Count; i++)
                {
                    int value = -_needResource[getKeys[i]][0];
                    UIDate.instance.ChangeResource(actorId, getKeys[i], value);
                }
            }

            // Each filled slot loses one item, except item id 5001, which is never consumed here.
            // The food is not spent here; StoryEnd spends it.
            for (int i = 0; i < useItemId.Length; i++)
            {
                if (useItemId[i] > 0 && useItemId[i] != 5001)
                {
                    DateFile.instance.LoseItem(actorId, useItemId[i], 1);
                }
            }
            //使用食品
            if (useFoodId > 0)
            {
                // Calls SetItemPoison with the chosen food for every team member whose id is above
                // 0.
                for (int i = 0; i < 5; i++)
                {
                    int id = DateFile.instance.acotrTeamDate[i];
                    if (id > 0)
                    {
                        DateFile.instance.SetItemPoison(id, useFoodId);
                    }
                }
            }

            //进行时间消耗
            UIDate.instance.ChangeTime(false, int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][11]));

            //提示语
            TipsWindow.instance.SetTips(14, new string[] { DateFile.instance.baseStoryDate[storySystemStoryId][0] }, 300, -755, -380, 400, 100);

            // Invoke finds the method by its string name, so renaming StorySystemOpend without
            // changing this string makes the call silently do nothing.
            Invoke("StorySystemOpend", 0.25f);
        }
    }
    /// <summary>
    /// Builds the map, shows the mode with a 0.25 s fade-in and hides the world map. If the story
    /// has a start event, it fires that event after a short delay.
    /// </summary>
    private void StorySystemOpend()
    {
        //显示及移动操作
        isShowStorySystem = false;
        MakeNewStory();
        storySystem.SetActive(true);

        // Each image block holds a Canvas whose sortingOrder is its row. Turning on
        // overrideSorting lets rows further down draw over the rows above them.
        for (int i = 0; i < storyImageHolder.childCount; i++)
        {
            storyImageHolder.GetChild(i).GetComponent<Canvas>().overrideSorting = true;
        }

        //渐显
        Component[] components = storySystem.GetComponentsInChildren<Component>();
        // Alpha is forced to 0 first and then faded to 1, so the fade starts from invisible even
        // if the graphics were left visible.
        foreach (var item in components)
        {
            if (item is Graphic)
            {
                (item as Graphic).CrossFadeAlpha(0, 0, true);
                (item as Graphic).CrossFadeAlpha(1, 0.25f, true);
            }
        }

        UIMove.instance.StoryUimove(true);
        WorldMapSystem.instance.worldMapSystemHolder.gameObject.SetActive(false);
        //开始事件
        int startEventId = int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][301]);
        // Column 301 holds the start event, with 0 meaning none. It is raised 0.5 s later, after
        // the fade-in has finished.
        if (startEventId != 0)
        {
            StartCoroutine(StoryStartEvent(0.5f, startEventId));
        }
    }

    IEnumerator StoryStartEvent(float waitTime, int startEventId)
    {
        yield return new WaitForSeconds(waitTime);
        DateFile.instance.SetEvent(new int[] { 0, -1, startEventId }, true, true);
    }
    #endregion
    #region 游戏模式结束
    /// <summary>
    /// Column 9 chooses the confirmation window: 1 gives window 401, 2 gives 407, and anything else
    /// gives -1. All three use message 17 texts.
    /// </summary>
    public void CloseStory()
    {
        switch (int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][9]))
        {
            case 1:
                YesOrNoWindow.instance.SetYesOrNoWindow(401, DateFile.instance.massageDate[17][0], DateFile.instance.massageDate[17][1], false, true);
                break;
            case 2:
                YesOrNoWindow.instance.SetYesOrNoWindow(407, DateFile.instance.massageDate[17][0], DateFile.instance.massageDate[17][3], false, true);
                break;
            default:
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[17][0], DateFile.instance.massageDate[17][2], false, true);
                break;
        }
    }

    /// <summary>
    /// Tears the mode down after a finish or an exit: it spends the food, clears food and buffs,
    /// hides the skill card and restores the world-map UI, buttons and team editing.
    /// </summary>
    public void StoryEnd()
    {
        //删除食品
        if (useFoodId > 0)
        {
            // Food whose column 6 is 1 is removed as one item; any other food loses 1 from its
            // value through ChangeItemHp.
            if (int.Parse(DateFile.instance.GetItemDate(useFoodId, 6)) == 1)
            {
                DateFile.instance.LoseItem(DateFile.instance.MianActorID(), useFoodId, 1);
            }
            else
            {
                DateFile.instance.ChangeItemHp(DateFile.instance.MianActorID(), useFoodId, -1);
            }
        }
        SetStoryFoodId(0);
        ResetStoryBuff();
        //重制转盘
        diskSkillImage.rectTransform.localPosition = new Vector3(0, -300, 0);
        WorldMapSystem.instance.worldMapSystemHolder.gameObject.SetActive(true);
        UIMove.instance.StoryUimove(false);
        UIMove.instance.MiniMapUimove(true);
        if (WorldMapSystem.instance.showChoosePlaceButton)
        {
            UIMove.instance.ChoosePlaceUimove(true);
        }
        // The place-actor panel returns only if the chosen place has actors and the panel is not
        // already in.
        if (DateFile.instance.HaveActor(WorldMapSystem.instance.choosePartId, WorldMapSystem.instance.choosePlaceId, true, true, true, true).Count > 0)
        {
            if (!UIMove.instance.movePlaceActorIn)
            {
                UIMove.instance.PlaceActorUimove(true);
            }
        }

        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].interactable = true;
        }

        storySystem.SetActive(false);
        DateFile.instance.UpdateHomeMapShow();
        // Clears the lock set by StartSotryMove, so the team can be changed again outside the
        // mode.
        ActorMenu.instance.cantChanageTeam = false;
    }

    /// <summary>
    /// Ids for the entry menu only, set by ShowToStoryMenu and read by UpdateToStoryButtonMassage.
    /// </summary>
    private int showPlaceId = 0;
    private int showStoryId = 0;

    /// <summary>
    /// Builds a new run. It resets the plan count and buffs, builds the column sequence, places
    /// side branches, hides one side of each overlapping slot, rolls link values and creates the
    /// grid objects. The object names carry position and terrain for later parsing.
    /// </summary>
    void MakeNewStory()
    {
        // Each run starts with one plan use, and SetPlanCost() also clears any chosen plan.
        planCost = 1;
        SetPlanCost();

        ResetStoryBuff();
        // Columns 995 and 996 list "key&amount" pairs joined by '|'. Keys the dictionaries lack
        // are ignored, so "61&2|999&5" adds only 2 to key 61.
        string[] _storyBuff = DateFile.instance.baseStoryDate[storySystemStoryId][995].Split('|');
        for (int i = 0; i < _storyBuff.Length; i++)
        {
            int _buffTyp = int.Parse(_storyBuff[i].Split('&')[0]);
            int _buffTyp2 = int.Parse(_storyBuff[i].Split('&')[1]);
            if (DateFile.instance.storyBuffs.ContainsKey(_buffTyp))
            {
                DateFile.instance.storyBuffs[_buffTyp] += _buffTyp2;
            }
        }
        string[] _storyDebuff = DateFile.instance.baseStoryDate[storySystemStoryId][996].Split('|');
        for (int i = 0; i < _storyDebuff.Length; i++)
        {
            int _buffTyp = int.Parse(_storyDebuff[i].Split('&')[0]);
            int _buffTyp2 = int.Parse(_storyDebuff[i].Split('&')[1]);
            if (DateFile.instance.storyDebuffs.ContainsKey(_buffTyp))
            {
                DateFile.instance.storyDebuffs[_buffTyp] += _buffTyp2;
            }
        }
        UpdateBuffSize();

        RestStoryMap();

        int actorId = DateFile.instance.MianActorID();
        // Actor column 14 is 1-based here; 0 or 1 both give icon index 0.
        int actorIcon = Mathf.Max(int.Parse(DateFile.instance.GetActorDate(actorId, 14, false)) - 1, 0);
        storyPlayer.GetChild(0).GetComponent<Image>().sprite = GetSprites.instance.worldMapPlayerIcon[actorIcon];
        // Random.Range with int bounds excludes the upper bound, so one of the backgrounds 0..5 is
        // picked.
        storyBackImage.sprite = GetSprites.instance.homeMapBack[Random.Range(0, 6)];

        // storyList holds one terrain type per column to create. For "3&2|-1&1" it becomes [3, 3,
        // r].
        List<int> storyList = new List<int>();

        string[] _storyPlace = DateFile.instance.baseStoryDate[storySystemStoryId][1].Split('|');
        for (int i = 0; i < _storyPlace.Length; i++)
        {
            string[] _storyTerrain = _storyPlace[i].Split('&');
            int _number = int.Parse(_storyTerrain[1]);
            if (_number > 0)
            {
                int _typ = int.Parse(_storyTerrain[0]);
                if(_typ == -1)
                {
                    // Each -1 entry draws one random type 0..20 (upper bound excluded), and all of
                    // that entry's copies share it.
                    _typ = Random.Range(0, 21);
                }
                for (int p = 0; p < _number; p++)
                {
                    storyList.Add(_typ);
                }
            }
        }

        //生成地图
        List<int> getPlaces =
        new List<int> { int.Parse(DateFile.instance.GetNewMapDate(storySystemPartId, storySystemPlaceId, 101)) };

        // Shuffles by repeatedly drawing a random element. Remove deletes the first equal value,
        // which is the same as removing the drawn one, because equal values are interchangeable.
        while (storyList.Count > 0)
        {
            int randStoryIndex = Random.Range(0, storyList.Count);
            int randStory = storyList[randStoryIndex];
            storyList.Remove(randStory);
            getPlaces.Add(randStory);
        }
        // The sequence is the current place's terrain (map column 101), then the shuffled middle,
        // then column 12 (random 0..20 when -1). With three middle entries the map has five
        // columns.
        int sceneTyp = int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][12]);
        getPlaces.Add(sceneTyp == -1 ? Random.Range(0, 21) : sceneTyp);

        //显示技能和难度
        useSkills = new int[10];
        // Column 8 lists skill ids joined by '|'. Id 0 shows the message 7 text, and other ids are
        // named by baseSkillDate[id - 501]; sectors not listed stay 0.
        string[] skill = DateFile.instance.baseStoryDate[storySystemStoryId][8].Split('|');
        for (int i = 0; i < skill.Length; i++)
        {
            int skillId = int.Parse(skill[i]);
            useSkills[i] = skillId;
            useSkills[i + 5] = skillId;
            useSkillText[i].text = skillId == 0 ? DateFile.instance.massageDate[7][0].Split('|')[0] : DateFile.instance.baseSkillDate[skillId - 501][0];
            useSkillText[i + 5].text = skillId == 0 ? DateFile.instance.massageDate[7][0].Split('|')[0] : DateFile.instance.baseSkillDate[skillId - 501][0];
        }
        // The requirement rises per sector: need = level*10*(i+1) for a skill sector and 0 for a
        // no-skill one. With level 3 the five sectors read 30, 60, 90, 120, 150.
        useWeather = new int[10];
        int level = GetStoryValue(3);
        for (int i = 0; i < 5; i++)
        {
            int skillId = useSkills[i];
            int needWeather = skillId > 0 ? level * 10 + level * 10 * i : 0;
            useWeather[i] = needWeather;
            useWeather[i + 5] = needWeather;
            weatherText[i].text = needWeather.ToString();
            weatherText[i + 5].text = needWeather.ToString();
        }

        //随机起始点
        int eventPlace = Random.Range(0, 3) + 1;
        // eventPlace is the main row, starting at 1..3. Every column gets one main point on that
        // row, so each column has at least one occupied point.
        _placeDate = new Dictionary<int, int[]>();
        _storyDate = new Dictionary<int, Dictionary<int, List<int[]>>>();
        _eventDate = new Dictionary<int, Dictionary<int, int[]>>();
        for (int i = 0; i < getPlaces.Count; i++)
        {
            // Every row gets an entry in _storyDate, occupied or not, so neighbor look-ups never
            // miss a key; empty rows just keep -1 links.
            _placeDate.Add(i, new int[] { -1, -1, -1, -1, -1 });
            _placeDate[i][eventPlace] = getPlaces[i];
            Dictionary<int, List<int[]>> stroyNumber = new Dictionary<int, List<int[]>>();
            int[] eventList = _placeDate[i];
            for (int p = 0; p < eventList.Length; p++)
            {
                List<int[]> bigList = new List<int[]>();
                //0为事件，走法：1为左上->右下，2为右上->左下，3为左下->右上，4为右下->左上
                int[] eventList2 = new int[6] { -1, -1, -1, -1, -1, -1 };
                int[] motionList = new int[6] { -1, -1, -1, -1, -1, -1 };
                bigList.Add(eventList2);
                bigList.Add(motionList);
                stroyNumber.Add(p, bigList);
            }
            _storyDate.Add(i, stroyNumber);

            // Only middle columns can branch. With a 35 % chance each, a point is added two rows
            // above (row - 2) or below (row + 2) the main row, with a drawn terrain plus 100, 200
            // or 300.
            if (i > 0 && i < getPlaces.Count - 1)
            {
                //选择前进方式
                if (eventPlace >= 2)
                {
                    //选择前进方式
                    if (Random.Range(0, 100) < 35)
                    {
                        // With the main row at 2, both side branches are possible (rows 0 and 4);
                        // at row 1 only row 3, and at row 3 only row 1.
                        _placeDate[i][eventPlace - 2] =
                           getPlaces[Random.Range(0, getPlaces.Count)] + (Random.Range(0, 3) + 1) * 100;
                    }
                }
                if (eventPlace <= 2)
                {
                    //选择前进方式
                    if (Random.Range(0, 100) < 35)
                    {
                        _placeDate[i][eventPlace + 2] =
                           getPlaces[Random.Range(0, getPlaces.Count)] + (Random.Range(0, 3) + 1) * 100;
                    }
                }
            }
            // The main row zig-zags: row 2 moves to 1 or 3 with equal odds, and rows 1 or 3 return
            // to 2. A start at 3 gives 3, 2, 1 or 3, 2, and so on.
            eventPlace = eventPlace == 2 ? (Random.Range(0, 100) < 50 ? 1 : 3) : 2;
        }

        //设置两路断绝
        for (int x = 0; x < _placeDate.Count; x++)
        {
            // Walks every occupied point outside the last column and finds slots that coincide
            // with a neighbor's slot. The pairs are (own 3, lower 1) and (own 4, lower 0) with the
            // point at row + 2; (own 1, 5) and (own 2, 4) with the next column at row - 1; and
            // (own 2, 0) and (own 3, 5) with the next column at row + 1.
            for (int y = 0; y < _placeDate[x].Length; y++)
            {
                // One side of each coinciding pair is marked -99 at random. If the own slot is
                // already -99, the else branch keeps it hidden and the neighbor's slot survives,
                // so the spot is not removed from both sides through this check.
                if (_placeDate[x][y] >= 0 && x < _placeDate.Count - 1)
                {
                    // Links between two rows of the same column are paired the same way, but
                    // without the already-hidden check: a coin flip hides either the lower point's
                    // link 1 or the own link 4.
                    if (y <= 2 && _placeDate[x][y + 2] >= 0)
                    {
                        //在上方有街道时
                        if (Random.Range(0, 100) < 50 && _storyDate[x][y][0][3] != -99)
                        {
                            _storyDate[x][y + 2][0][1] = -99;
                        }
                        else
                        {
                            _storyDate[x][y][0][3] = -99;
                        }
                        //在上方有街道时
                        if (Random.Range(0, 100) < 50 && _storyDate[x][y][0][4] != -99)
                        {
                            _storyDate[x][y + 2][0][0] = -99;
                        }
                        else
                        {
                            _storyDate[x][y][0][4] = -99;
                        }
                        //设置5、6断裂
                        if (Random.Range(0, 100) < 50)
                        {
                            _storyDate[x][y + 2][1][1] = -99;
                        }
                        else
                        {
                            _storyDate[x][y][1][4] = -99;
                        }
                    }
                    //下方
                    if (y >= 1 && _placeDate[x + 1][y - 1] >= 0)
                    {
                        //在下方有街道时
                        if (Random.Range(0, 100) < 50 && _storyDate[x][y][0][1] != -99)
                        {
                            // Pairs with the next column at row - 1. The x < Count - 1 test above
                            // guarantees that column exists, and y >= 1 keeps the row index in
                            // range.
                            _storyDate[x + 1][y - 1][0][5] = -99;
                        }
                        else
                        {
                            _storyDate[x][y][0][1] = -99;
                        }
                        //在下方有街道时
                        if (Random.Range(0, 100) < 50 && _storyDate[x][y][0][2] != -99)
                        {
                            _storyDate[x + 1][y - 1][0][4] = -99;
                        }
                        else
                        {
                            _storyDate[x][y][0][2] = -99;
                        }
                        //设置1、2断裂
                        if (Random.Range(0, 100) < 50)
                        {
                            _storyDate[x][y][1][2] = -99;
                        }
                        else
                        {
                            _storyDate[x + 1][y - 1][1][5] = -99;
                        }
                    }
                    //右方
                    if (y <= 3 && _placeDate[x + 1][y + 1] >= 0)
                    {
                        //在右方有街道定律
                        if (Random.Range(0, 100) < 50 && _storyDate[x][y][0][2] != -99)
                        {
                            // Pairs with the next column at row + 1; y <= 3 keeps row + 1 inside
                            // 0..4.
                            _storyDate[x + 1][y + 1][0][0] = -99;
                        }
                        else
                        {
                            _storyDate[x][y][0][2] = -99;
                        }
                        //在右方有街道定律
                        if (Random.Range(0, 100) < 50 && _storyDate[x][y][0][3] != -99)
                        {
                            _storyDate[x + 1][y + 1][0][5] = -99;
                        }
                        else
                        {
                            _storyDate[x][y][0][3] = -99;
                        }
                        //设置3、4断裂
                        if (Random.Range(0, 100) < 50)
                        {
                            _storyDate[x][y][1][3] = -99;
                        }
                        else
                        {
                            _storyDate[x + 1][y + 1][1][0] = -99;
                        }
                    }
                }
            }
        }

        //设置路线
        for (int x = 0; x < _placeDate.Count; x++)
        {
            // For each occupied point this rolls link values, finalises slot states and creates
            // that point's visit counters.
            Dictionary<int, int[]> tempEventList = new Dictionary<int, int[]>();
            for (int y = 0; y < _placeDate[x].Length; y++)
            {
                if (_placeDate[x][y] >= 0)
                {
                    // The weighted bag adds each value w = 0..6 as many times as
                    // storyTerrain[terrain][w + 1] says. Weights 2,0,1,0,0,0,0 give [0,0,2], so a
                    // link is 0 two times in three. A terrain with all weights zero would leave
                    // the bag empty, so each terrain row used needs at least one positive weight.
                    for (int p = 0; p < _storyDate[x][y][1].Length; p++)
                    {
                        List<int> _storyPath = new List<int>();
                        for (int w = 0; w < 7; w++)
                        {
                            int needTime = int.Parse(DateFile.instance.storyTerrain[_placeDate[x][y]][w + 1]);
                            for (int e = 0; e < needTime; e++)
                            {
                                _storyPath.Add(w);
                            }
                        }
                        if (_storyDate[x][y][1][p] != -99)
                        {
                            _storyDate[x][y][1][p] = _storyPath[Random.Range(0, _storyPath.Count)];
                        }
                    }

                    //设置地点并拉格式
                    for (int i = 0; i < _storyDate[x][y][0].Length; i++)
                    {
                        // Every visible slot becomes 1, except slot 2 in the last column, which
                        // becomes 2. EventSetup ends the run when the player enters a slot whose
                        // state is 2.
                        if (_storyDate[x][y][0][i] != -99)
                        {
                            _storyDate[x][y][0][i] = 1;
                            if (x == _placeDate.Count - 1 && i == 2)
                            {
                                _storyDate[x][y][0][i] = 2;
                            }
                        }
                    }
                    // Counters start at 0. Slot 5 of column 0 is the start slot and is marked 1 at
                    // once, so moves can never return to it.
                    tempEventList.Add(y, new int[6]);
                    //第0排的起始点
                    if (x == 0)
                    {
                        tempEventList[y][5] = 1;
                        maxEventTime = 1;
                    }
                }
            }
            if (tempEventList.Count > 0)
            {
                _eventDate.Add(x, tempEventList);
            }
        }

        //生成格子
        int bigIndex = 0;
        // Creates two objects for every cell, occupied or not: a Canvas-sorted image cell in
        // storyImageHolder and a layout cell in storyMapHolder. Both are named
        // "prefix,column,row,terrain", and GetEvent, SetPlayer and DiskRotationDone find or parse
        // cells by these names.
        for (int placeId = 0; placeId < _placeDate.Count; placeId++)
        {
            for (int pointId = 0; pointId < _placeDate[placeId].Length; pointId++)
            {
                // The row number is also the Canvas sortingOrder, so lower rows draw over higher
                // ones.
                GameObject _block = new GameObject(string.Format("BasePointImage,{0},{1},{2}", placeId, pointId, _placeDate[placeId][pointId]));
                _block.AddComponent<RectTransform>();
                _block.transform.SetParent(storyImageHolder, false);
                _block.AddComponent<Canvas>();
                _block.GetComponent<Canvas>().sortingLayerName = "StoryMap";
                _block.GetComponent<Canvas>().sortingOrder = pointId;

                GameObject _holder = new GameObject(string.Format("BasePoint,{0},{1},{2}", placeId, pointId, _placeDate[placeId][pointId]));
                _holder.AddComponent<RectTransform>();
                _holder.transform.SetParent(storyMapHolder, false);

                // Only occupied cells get terrain art and a slot prefab. The prefab must contain
                // children "StoryMapBack,i", "StoryMapArrow,i", "StoryEventMask,i" and
                // "EventPath,i" for i = 0..5, all found by name.
                if (_placeDate[placeId][pointId] >= 0)
                {
                    GameObject _imageBlock = Instantiate(stroyMapImage, Vector3.zero, Quaternion.identity);
                    _imageBlock.name = string.Format("StoryMapImage,{0},{1},{2}", placeId, pointId, bigIndex);
                    _imageBlock.transform.SetParent(_block.transform, false);
                    Image _imageBlockImage = _imageBlock.transform.Find("TerrainImage").GetComponent<Image>();
                    _imageBlockImage.sprite = GetSprites.instance.storyMapTerrain[int.Parse(DateFile.instance.storyTerrain[_placeDate[placeId][pointId]][98])];
                    _imageBlockImage.color = new Color(100 / 255f, 100 / 255f, 100 / 255f, 1f);

                    // Scale runs from 0.6 at row 0 to 1.0 at row 4. Half the images are mirrored
                    // by a negative x scale.
                    float _scale = 1 - (4 - pointId) * 0.1f;
                    _imageBlockImage.transform.localScale = new Vector3(Random.Range(0, 100) < 50 ? _scale : -_scale, _scale, 1);

                    GameObject _block2 = Instantiate(stroyMapBack, Vector3.zero, Quaternion.identity);
                    _block2.name = string.Format("StoryMap,{0},{1},{2}", placeId, pointId, bigIndex);
                    _block2.transform.SetParent(_holder.transform, false);

                    Transform _imageHolder = _block2.transform.Find("StoryMapBack");
                    Transform _arrowHolder = _block2.transform.Find("StoryMapArrow");
                    //首尾两个没得连
                    if (placeId <= 0)
                    {
                        // The first column uses sprite 1 on sides 0 and 5, and the last column
                        // uses it on sides 2 and 3.
                        _arrowHolder.Find("StoryMapArrow,0").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                        _imageHolder.Find("StoryMapBack,0").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                        _arrowHolder.Find("StoryMapArrow,5").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                        _imageHolder.Find("StoryMapBack,5").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                    }
                    else if (placeId >= _placeDate.Count - 1)
                    {
                        _arrowHolder.Find("StoryMapArrow,2").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                        _imageHolder.Find("StoryMapBack,2").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                        _arrowHolder.Find("StoryMapArrow,3").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                        _imageHolder.Find("StoryMapBack,3").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                    }

                    //如果不在第一排上时
                    if (placeId > 0)
                    {
                        // Sides 0 and 5 face the previous column. Sprite 1 is used when a row sits
                        // at the grid edge or the diagonal neighbor it faces is empty; at an edge
                        // row, sprite 2 is used on the other side when its neighbor is empty.
                        if (pointId <= 0)
                        {
                            _arrowHolder.Find("StoryMapArrow,0").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                            _imageHolder.Find("StoryMapBack,0").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                            if (_placeDate[placeId - 1][pointId + 1] < 0)
                            {
                                _arrowHolder.Find("StoryMapArrow,5").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[2];
                                _imageHolder.Find("StoryMapBack,5").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[2];
                            }
                        }
                        else if (pointId >= 4)
                        {
                            _arrowHolder.Find("StoryMapArrow,5").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                            _imageHolder.Find("StoryMapBack,5").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                            if (_placeDate[placeId - 1][pointId - 1] < 0)
                            {
                                _arrowHolder.Find("StoryMapArrow,0").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[2];
                                _imageHolder.Find("StoryMapBack,0").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[2];
                            }
                        }
                        else
                        {
                            if (_placeDate[placeId - 1][pointId - 1] < 0)
                            {
                                _arrowHolder.Find("StoryMapArrow,0").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                                _imageHolder.Find("StoryMapBack,0").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                            }
                            if (_placeDate[placeId - 1][pointId + 1] < 0)
                            {
                                _arrowHolder.Find("StoryMapArrow,5").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                                _imageHolder.Find("StoryMapBack,5").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                            }
                        }
                    }

                    //如果不在最后一排上时
                    if (placeId < _placeDate.Count - 1)
                    {
                        // Sides 2 and 3 face the next column and follow the same rules, looking at
                        // rows - 1 and + 1 of the following column.
                        if (pointId <= 0)
                        {
                            _arrowHolder.Find("StoryMapArrow,2").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                            _imageHolder.Find("StoryMapBack,2").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];

                            if (_placeDate[placeId + 1][pointId + 1] < 0)
                            {
                                _arrowHolder.Find("StoryMapArrow,3").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[2];
                                _imageHolder.Find("StoryMapBack,3").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[2];
                            }
                        }
                        else if (pointId >= 4)
                        {
                            _arrowHolder.Find("StoryMapArrow,3").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                            _imageHolder.Find("StoryMapBack,3").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                            if (_placeDate[placeId + 1][pointId - 1] < 0)
                            {
                                _arrowHolder.Find("StoryMapArrow,2").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[2];
                                _imageHolder.Find("StoryMapBack,2").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[2];
                            }
                        }
                        else
                        {
                            if (_placeDate[placeId + 1][pointId - 1] < 0)
                            {
                                _arrowHolder.Find("StoryMapArrow,2").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                                _imageHolder.Find("StoryMapBack,2").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                            }
                            if (_placeDate[placeId + 1][pointId + 1] < 0)
                            {
                                _arrowHolder.Find("StoryMapArrow,3").GetComponent<Image>().sprite = GetSprites.instance.storyMapArrow[1];
                                _imageHolder.Find("StoryMapBack,3").GetComponent<Image>().sprite = GetSprites.instance.storyMapBase[1];
                            }
                        }
                    }

                    //EventMask
                    for (int i = 0; i < _storyDate[placeId][pointId][0].Length; i++)
                    {
                        // Hidden slots (-99) and hidden links (-99) turn their objects off.
                        // GetEvent and SetPlayer test activeSelf on these masks, so hiding them
                        // here is what removes them as move targets.
                        GameObject _eventBlock = _block2.transform.Find("StoryEventMask," + i).gameObject;
                        GameObject _eventLink = _block2.transform.Find("EventPath," + i).gameObject;

                        if (_storyDate[placeId][pointId][0][i] == -99)
                        {
                            _eventBlock.SetActive(false);
                        }
                        else
                        {
                            // Unrevealed slots get eventSprites[2]. StoryMoveDone reveals a slot
                            // only while its mask alpha is above 0.
                            _eventBlock.GetComponent<Image>().sprite = GetSprites.instance.eventSprites[2];
                            //如果在初始点时,并且在第6个
                            if (placeId == 0 && i == 5)
                            {
                                _eventBlock.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                                GameObject _eventIcon = _eventBlock.transform.Find("StoryEvent").gameObject;
                                _eventIcon.transform.localScale = new Vector3(1, 1, 1);
                                Image _eventImage = _eventIcon.GetComponent<Image>();
                                _eventImage.sprite = GetSprites.instance.eventSprites[0];
                                _eventImage.color = new Color(1, 1, 1, 1);
                            }
                            //当位于最终点且在第3个时,
                            if (placeId == _placeDate.Count - 1 && i == 2)
                            {
                                _eventBlock.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                                GameObject _eventIcon = _eventBlock.transform.Find("StoryEvent").gameObject;
                                _eventIcon.transform.localScale = new Vector3(1, 1, 1);
                                Image _eventImage = _eventIcon.GetComponent<Image>();
                                _eventImage.sprite = GetSprites.instance.eventSprites[1];
                                _eventImage.color = new Color(1, 1, 1, 1);
                            }
                        }

                        if (_storyDate[placeId][pointId][1][i] == -99)
                        {
                            _eventLink.SetActive(false);
                        }
                        else
                        {
                            // Link values 0..6 show eventSprites 3..9; StoryMoveDone uses the same
                            // offset when it reveals a slot.
                            _eventLink.GetComponent<Image>().sprite = GetSprites.instance.eventSprites[_storyDate[placeId][pointId][1][i] + 3];
                        }
                    }

                    // The first occupied cell in this order is always in column 0. Side branches
                    // exist only in middle columns, so this is the main start cell, and the player
                    // is placed in its slot 5.
                    if (bigIndex == 0)
                    {
                        _imageBlockImage.color = new Color(1, 1, 1, 1);
                        // The player's hierarchy becomes mask, then StoryMap cell, then BasePoint
                        // holder. Code elsewhere reads storyPlayer.parent (slot), .parent.parent
                        // (column and row) and .parent.parent.parent (terrain).
                        storyPlayer.SetParent(_block2.transform.Find("StoryEventMask," + 5), false);
                        storyPlayer.transform.SetSiblingIndex(0);
                        storyPlayer.name = string.Format("{0},{1}", "StoryPlayer", _storyDate[placeId][pointId][0][5]);

                        storyPlayer.transform.localPosition = new Vector3(0, 0, 0);

                        // UpdatePlayerTransform only parses names and layout settings, so it gives
                        // the right target even before layout has run this frame.
                        UpdatePlayerTransform();
                        storyMapHolder.localPosition = new Vector3(playerX, playerY, 0);
                    }

                    bigIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Clears both cell holders before MakeNewStory builds the new grid.
    /// </summary>
    private void RestStoryMap()
    {
        for (int i = 0; i < storyImageHolder.childCount; i++)
        {
            Destroy(storyImageHolder.GetChild(i).gameObject);
        }
        for (int i = 0; i < storyMapHolder.childCount; i++)
        {
            Destroy(storyMapHolder.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Entry point for a roll, from the button or Space in Update. It does nothing while a move is
    /// running (Buttons[0] disabled), a dialog or settings window is open, or a battle has started.
    /// </summary>
    public void SotryDiskRotation()
    {
        if (!Buttons[0].interactable || YesOrNoWindow.instance.MaskShow() || SystemSetting.instance.SystemSettingWindow.activeInHierarchy || DateFile.instance.battleStart)
        {
            return;
        }
        // If the team is not yet locked and partWorldMapDate column 101 of the current part is
        // non-zero, confirmation window 402 is shown instead of rolling.
        if (!ActorMenu.instance.cantChanageTeam && int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][101]) != 0)
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(402, DateFile.instance.massageDate[18][0], DateFile.instance.massageDate[18][1], false, true);
        }
        else
        {
            StartSotryMove();
        }
    }

    /// <summary>
    /// Locks the buttons and the team, rolls both disks and starts DiskRotationDone after 1.2 s,
    /// the length of the slower disk tween.
    /// </summary>
    public void StartSotryMove()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].interactable = false;
        }
        ActorMenu.instance.cantChanageTeam = true;
        diskSkillImage.rectTransform.DOLocalMoveY(-300, 0.3f).SetUpdate(true).SetEase(Ease.InBack);

        // Both results are 0..9, matching the ten sectors and the ten entries of useSkills and
        // useWeather.
        runNumber = Random.Range(0, 10);
        weatherNumber = Random.Range(0, 10);

        UpdatePlayerTransform();
        // Re-centres the map on the player if it has been scrolled, so the move starts in view.
        Vector3 nowVector3 = storyMapHolder.GetComponent<RectTransform>().anchoredPosition;
        if (System.Math.Abs(playerX - nowVector3.x) > 0 || System.Math.Abs(playerY - nowVector3.y) > 0)
        {
            storyMapHolder.DOLocalMove(new Vector3(playerX, playerY, 0), 0.3f);
        }

        // Rewrites every requirement as plain text, removing the style that the previous roll put
        // on one of them.
        for (int i = 0; i < weatherText.Length; i++)
        {
            weatherText[i].text = useWeather[i].ToString();
        }

        //转动
        storyDisk1.DOLocalRotate(new Vector3(0, 0, -(7200 + runNumber * 36)), 1.2f, RotateMode.Fast);
        // Both targets are whole turns (7200 and 3600 degrees) minus 36 degrees per result.
        // runNumber 4 gives -7344 degrees, which ends 144 degrees from rest.
        storyDisk2.DOLocalRotate(new Vector3(0, 0, -(3600 + weatherNumber * 36)), 0.6f, RotateMode.Fast);

        StartCoroutine(DiskRotationDone(1.2f));
    }

    /// <summary>
    /// Resolves a roll. It shows the rolled skill, works out which moves exist from the player's
    /// slot, keeps those best backed by team resources, moves the player and schedules
    /// StoryMoveDone.
    /// </summary>
    IEnumerator DiskRotationDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // A skill id of 0 gives level 0 and no skill card, so only the requirement text updates.
        int skillId = useSkills[runNumber];
        int skillLevel = GetActorTeamSkillLevel(skillId);
        if (skillId != 0)
        {
            diskSkillLevel.text = skillLevel.ToString();
            diskSkillImage.sprite = GetSprites.instance.skillImage[skillId - 501];
            diskSkillImage.rectTransform.DOLocalMoveY(-20, 0.3f).SetUpdate(true).SetEase(Ease.OutBack);
        }
        // Example: a team level of 85 against a need of 60 uses code 20004; below the need it uses
        // 20010.
        weatherText[weatherNumber].text = DateFile.instance.SetColoer(skillLevel >= useWeather[weatherNumber] ? 20004 : 20010, useWeather[weatherNumber].ToString());

        // Reads the slot from "StoryEventMask,i" and the column and row from
        // "StoryMap,column,row,index"; these names are set in MakeNewStory.
        int _oldEventTyp = int.Parse(storyPlayer.parent.name.Split(',')[1]);
        string[] _oldPlayerTransform = storyPlayer.parent.parent.name.Split(',');

        int _oldPlace = int.Parse(_oldPlayerTransform[1]);
        int _oldPoint = int.Parse(_oldPlayerTransform[2]);

        // All three move types start as -99; the switch below fills only the moves whose link
        // exists from this slot.
        _pathId = new Dictionary<int, int>() { { 0, -99 }, { 1, -99 }, { 2, -99 } };
        // For each start slot 0..5, GetPath finds the link each move would cross, trying the own
        // cell's link first and then the same link seen from a neighboring cell. The edge guards
        // avoid looking past row 0..4 or the last column.
        switch (_oldEventTyp)
        {
            case 0:
                if (_oldPoint >= 2 && _placeDate[_oldPlace][_oldPoint - 2] >= 0)
                {
                    GetPath(2, _oldPlace, _oldPoint, new int[] { 2, 5 }, new int[] { -1, -1 }, new int[] { 0, -2 });
                }
                GetPath(0, _oldPlace, _oldPoint, new int[] { 0, 3 }, new int[] { 0, 0 }, new int[] { -1, -1 });
                GetPath(1, _oldPlace, _oldPoint, new int[] { 1, 4 }, new int[] { 0, 0 }, new int[] { 0, -2 });
                break;
            case 1:
                if (_oldPoint >= 4)
                {
                    if (_placeDate[_oldPlace + 1][_oldPoint - 1] >= 0)
                    {
                        GetPath(1, _oldPlace, _oldPoint, new int[] { 2, 5 }, new int[] { 0, 0 }, new int[] { 1, -1 });
                    }
                    GetPath(2, _oldPlace, _oldPoint, new int[] { 3, 0 }, new int[] { 0, -2 }, new int[] { 1, -1 });
                }
                else
                {
                    if (_oldPlace < _placeDate.Count - 1 && _oldPoint > 0 && _placeDate[_oldPlace + 1][_oldPoint - 1] >= 0)
                    {
                        GetPath(2, _oldPlace, _oldPoint, new int[] { 3, 0 }, new int[] { 0, -2 }, new int[] { 1, -1 });
                    }
                    GetPath(1, _oldPlace, _oldPoint, new int[] { 2, 5 }, new int[] { 0, 0 }, new int[] { 1, -1 });
                }
                break;
            case 2:
                if (_oldPoint >= 4 || (_oldPoint > 1 && _placeDate[_oldPlace + 1][_oldPoint - 1] >= 0))
                {
                    GetPath(0, _oldPlace, _oldPoint, new int[] { 2, 5 }, new int[] { 0, 0 }, new int[] { 1, -1 });
                }
                if ((_oldPoint > 0 && _oldPoint < 4 && _placeDate[_oldPlace + 1][_oldPoint + 1] >= 0) || _oldPoint <= 0)
                {
                    GetPath(1, _oldPlace, _oldPoint, new int[] { 3, 0 }, new int[] { 0, 0 }, new int[] { 1, 1 });
                }
                GetPath(2, _oldPlace, _oldPoint, new int[] { 4, 1 }, new int[] { 1, -1 }, new int[] { 1, 1 });
                break;
            case 3:
                if (_oldPoint <= 0)
                {
                    if (_placeDate[_oldPlace + 1][_oldPoint + 1] >= 0)
                    {
                        GetPath(0, _oldPlace, _oldPoint, new int[] { 3, 0 }, new int[] { 0, 0 }, new int[] { 1, 1 });
                    }
                    GetPath(2, _oldPlace, _oldPoint, new int[] { 2, 5 }, new int[] { 0, 2 }, new int[] { 1, 1 });
                }
                else
                {
                    if (_oldPlace < _placeDate.Count - 1 && _oldPoint < 4 && _placeDate[_oldPlace + 1][_oldPoint + 1] >= 0)
                    {
                        GetPath(2, _oldPlace, _oldPoint, new int[] { 2, 5 }, new int[] { 0, 2 }, new int[] { 1, 1 });
                    }
                    GetPath(0, _oldPlace, _oldPoint, new int[] { 3, 0 }, new int[] { 0, 0 }, new int[] { 1, 1 });
                }
                break;
            case 4:
                if (_oldPoint <= 2)
                {
                    if (_placeDate[_oldPlace][_oldPoint + 2] >= 0)
                    {
                        GetPath(2, _oldPlace, _oldPoint, new int[] { 3, 0 }, new int[] { -1, 1 }, new int[] { 0, 2 });
                    }
                }
                GetPath(0, _oldPlace, _oldPoint, new int[] { 4, 1 }, new int[] { 0, 0 }, new int[] { 0, 2 });
                GetPath(1, _oldPlace, _oldPoint, new int[] { 5, 2 }, new int[] { 0, 0 }, new int[] { -1, 1 });
                break;
            case 5:
                GetPath(0, _oldPlace, _oldPoint, new int[] { 5, 2 }, new int[] { 0, 0 }, new int[] { -1, 1 });
                GetPath(1, _oldPlace, _oldPoint, new int[] { 0, 3 }, new int[] { 0, 0 }, new int[] { -1, -1 });
                break;
        }

        // Resource index k backs links with value k, the same 0..6 range rolled into the links.
        int[] resources = ActorMenu.instance.GetTeamResources(true);
        if (planIndex != -1)
        {
            // The chosen plan's index is set to the sum of indexes 0..6 plus 1, so it beats any
            // single entry when values are non-negative. With [3,5,2,0,1,4,6] and plan 2, index 2
            // becomes 22.
            resources[planIndex] = resources[0] + resources[1] + resources[2] + resources[3] + resources[4] + resources[5] + resources[6] + 1;
        }

        //取出路线
        int _newEventTyp = 0;
        // _checkPath only collects the three values for the Debug.Log line.
        int _newMaxResource = 0;
        string _checkPath = "_pathId: ";

        if (_pathId.ContainsKey(0))
        {
            _checkPath += _pathId[0] + " ";
        }
        if (_pathId.ContainsKey(1))
        {
            _checkPath += _pathId[1] + " ";
        }
        if (_pathId.ContainsKey(2))
        {
            _checkPath += _pathId[2] + " ";
        }
        Debug.Log(_checkPath);

        //移除无效路线
        List<int> pathKeys = new List<int>(_pathId.Keys);
        // Drops moves that found no link; only keys with a real link value remain.
        for (int i = 0; i < pathKeys.Count; i++)
        {
            if (_pathId[pathKeys[i]] == -99)
            {
                _pathId.Remove(pathKeys[i]);
            }
        }

        List<int> getKeys = new List<int>(_pathId.Keys);
        List<int> getKeyRemove = new List<int>();

        // GetMove drops moves whose target slot is missing, hidden or already visited.
        for (int i = 0; i < getKeys.Count; i++)
        {
            if (!GetMove(_oldPlace, _oldPoint, _oldEventTyp, getKeys[i]))
            {
                getKeyRemove.Add(getKeys[i]);
            }
        }

        if (getKeyRemove.Count > 0)
        {
            for (int i = 0; i < getKeyRemove.Count; i++)
            {
                getKeys.Remove(getKeyRemove[i]);
            }
        }

        // Keeps only moves whose link resource equals the highest value. With move 0 on link 1
        // (value 5) and move 2 on link 5 (value 4), only move 0 survives. If every value is 0,
        // nothing is removed.
        for (int i = 0; i < getKeys.Count; i++)
        {
            int resourceId = _pathId[getKeys[i]];
            if (resources[resourceId] > _newMaxResource)
            {
                _newMaxResource = resources[resourceId];
            }
        }
        for (int i = getKeys.Count - 1; i >= 0; i--)
        {
            int resourceId = _pathId[getKeys[i]];
            if (resources[resourceId] < _newMaxResource)
            {
                getKeys.Remove(getKeys[i]);
            }
        }
        // With no legal move the player stays put, the buttons come back at once and the roll is
        // used up.
        if (getKeys.Count <= 0)
        {
            StartCoroutine(RestButtons(0f));
            yield break;
        }
        // Ties are broken at random among the moves left.
        _newEventTyp = getKeys[Random.Range(0, getKeys.Count)];
        storyEventTyp = _pathId[_newEventTyp];

        // The old cell's terrain image is found before SetMove reparents the player; the new one
        // is read after, from the new parent names.
        string[] oldPlayerTransform = storyPlayer.parent.parent.parent.name.Split(',');
        Image oldImage = storyImageHolder.Find(string.Format("BasePointImage,{0},{1},{2}", oldPlayerTransform[1], oldPlayerTransform[2], oldPlayerTransform[3])).GetChild(0).Find("TerrainImage").GetComponent<Image>();
        // GetMove and SetMove hold the same candidate tables. SetMove takes the first active
        // candidate without checking visits, so it must run only for a move GetMove accepted.
        SetMove(_oldPlace, _oldPoint, _oldEventTyp, _newEventTyp);

        string[] newPlayerTransform = storyPlayer.parent.parent.parent.name.Split(',');
        Image newImage = storyImageHolder.Find(string.Format("BasePointImage,{0},{1},{2}", newPlayerTransform[1], newPlayerTransform[2], newPlayerTransform[3])).GetChild(0).Find("TerrainImage").GetComponent<Image>();
        // SetPlayer kept the world position on reparent, so tweening local position to zero
        // animates the marker from its old spot to the new slot. Terrain images are recoloured
        // only when the column or row changed.
        storyPlayer.DOLocalMove(new Vector3(0, 0, 0), 0.4f).SetDelay(0.2f).OnStart(() =>
        {
            if (oldImage != null)
            {
                if (int.Parse(newPlayerTransform[1]) != int.Parse(oldPlayerTransform[1]) || int.Parse(newPlayerTransform[2]) != int.Parse(oldPlayerTransform[2]))
                {
                    oldImage.DOColor(new Color(100 / 255f, 100 / 255f, 100 / 255f, 1), 0.2f);
                }
            }
        }).OnComplete(() =>
        {
            if (newImage != null)
            {
                if (int.Parse(newPlayerTransform[1]) != int.Parse(oldPlayerTransform[1]) || int.Parse(newPlayerTransform[2]) != int.Parse(oldPlayerTransform[2]))
                {
                    newImage.DOColor(new Color(1, 1, 1, 1), 0.2f);
                }
            }
        });

        // 0.6 s equals the 0.2 s delay plus the 0.4 s move.
        StartCoroutine(StoryMoveDone(0.6f));
        UpdatePlayerTransform();
        Vector3 nowVector3 = storyMapHolder.GetComponent<RectTransform>().anchoredPosition;
        if (System.Math.Abs(playerX - nowVector3.x) > 0 || System.Math.Abs(playerY - nowVector3.y) > 0)
        {
            storyMapHolder.DOLocalMove(new Vector3(playerX, playerY, 0), 0.4f).SetDelay(0.2f);
        }
    }

    /// <summary>
    /// Reveals the entered slot if its mask is still showing, then runs the slot's event. It also
    /// clears the one-move plan and restores the buttons after 0.8 s.
    /// </summary>
    IEnumerator StoryMoveDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // A mask with alpha above 0 has not been revealed yet. The start and end masks were made
        // transparent when the map was built, so they skip the reveal and use the shorter 0.1 s
        // delay.
        if (storyPlayer.parent.GetComponent<Image>().color.a > 0)
        {
            storyPlayer.parent.GetComponent<Image>().DOColor(new Color(1, 1, 1, 0), 0.3f);
            GameObject _eventIcon = storyPlayer.parent.Find("StoryEvent").gameObject;
            Image _eventImage = _eventIcon.GetComponent<Image>();
            _eventImage.sprite = GetSprites.instance.eventSprites[storyEventTyp + 3];
            _eventImage.DOColor(new Color(1, 1, 1, 1), 0.2f);
            _eventIcon.GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.1f).SetDelay(0.2f).SetEase(Ease.OutBack);
            _eventIcon.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.3f).SetDelay(0.3f).SetEase(Ease.OutBack);

            StartCoroutine(EventSetup(0.6f));
        }
        else
        {
            StartCoroutine(EventSetup(0.1f));
        }

        // With the default argument this clears planIndex, so a chosen plan applies to one move
        // only and keeps planCost unchanged.
        SetPlanCost();
        StartCoroutine(RestButtons(0.8f));
    }

    IEnumerator RestButtons(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].interactable = true;
        }
    }

    #region 事件路径设置
    /// <summary>
    /// Tries up to three candidates. Each is an offset [column delta, row delta] from the current
    /// cell, plus a slot index in _place. The first candidate that is inside the grid, occupied and
    /// has an active mask decides the result: true only if its visit counter is still 0. Later
    /// candidates are not tried after that, and false is returned when none qualify.
    /// </summary>
    bool GetEvent(int _placeId, int _PointId, int[] _place, int[] _x, int[] _y, int[] _z)
    {
        // Rows are bounded 0..4 and columns 0.._placeDate.Count - 1 before any dictionary or Find
        // is used.
        if (_placeId + _x[0] >= 0 && _placeId + _x[0] <= _placeDate.Count - 1
            && _PointId + _x[1] >= 0 && _PointId + _x[1] <= 4)
        {
            if (_placeDate[_placeId + _x[0]][_PointId + _x[1]] >= 0)
            {
                Transform _path = storyMapHolder.Find(string.Format("BasePoint,{0},{1},{2}",
                   _placeId + _x[0], _PointId + _x[1], _placeDate[_placeId + _x[0]][_PointId + _x[1]])).
                    GetChild(0).Find("StoryEventMask," + _place[0]);

                // Inactive masks are slots hidden by the builder, so the search goes on to the
                // next candidate that names the same spot.
                if (_path.gameObject.activeSelf)
                {
                    return _eventDate[_placeId + _x[0]][_PointId + _x[1]][_place[0]] == 0;
                }
            }
        }

        if (_placeId + _y[0] >= 0 && _placeId + _y[0] <= _placeDate.Count - 1
                && _PointId + _y[1] >= 0 && _PointId + _y[1] <= 4)
        {
            if (_placeDate[_placeId + _y[0]][_PointId + _y[1]] >= 0)
            {
                Transform _path = storyMapHolder.Find(string.Format("BasePoint,{0},{1},{2}",
                   _placeId + _y[0], _PointId + _y[1], _placeDate[_placeId + _y[0]][_PointId + _y[1]])).
                    GetChild(0).Find("StoryEventMask," + _place[1]);

                if (_path.gameObject.activeSelf)
                {
                    return _eventDate[_placeId + _y[0]][_PointId + _y[1]][_place[1]] == 0;
                }
            }
        }

        if (_placeId + _z[0] >= 0 && _placeId + _z[0] <= _placeDate.Count - 1
            && _PointId + _z[1] >= 0 && _PointId + _z[1] <= 4)
        {
            if (_placeDate[_placeId + _z[0]][_PointId + _z[1]] >= 0)
            {
                Transform _path = storyMapHolder.Find(string.Format("BasePoint,{0},{1},{2}",
                   _placeId + _z[0], _PointId + _z[1], _placeDate[_placeId + _z[0]][_PointId + _z[1]])).
                    GetChild(0).Find("StoryEventMask," + _place[2]);

                if (_path.gameObject.activeSelf)
                {
                    return _eventDate[_placeId + _z[0]][_PointId + _z[1]][_place[2]] == 0;
                }
            }
        }
        // No usable candidate means the move has no target slot.
        return false;
    }

    /// <summary>
    /// Maps (current slot, move type) to the three candidates of the target slot. Each triple lists
    /// the slots the builder treats as the same spot. For slot 0 with move 0 that is own slot 5,
    /// else slot 3 at (-1,-1), else slot 1 at (-1,+1). This table must stay identical to SetMove.
    /// </summary>
    bool GetMove(int _placeId, int _PointId, int _eventId, int _moveTyp)
    {
        bool canFind = false;

        switch (_eventId)
        {
            case 0:
                //左上
                switch (_moveTyp)
                {
                    case 0:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 5, 3, 1 }, new int[] { 0, 0 }, new int[] { -1, -1 }, new int[] { -1, 1 });
                        break;
                    case 1:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 1, 3, 5 }, new int[] { 0, 0 }, new int[] { 0, -2 }, new int[] { 1, -1 });
                        break;
                    case 2:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { -1, -3 }, new int[] { -1, -1 }, new int[] { 0, -2 });
                        break;
                }
                break;
            case 1:
                //右上
                switch (_moveTyp)
                {
                    case 0:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 0, 2, 4 }, new int[] { 0, 0 }, new int[] { -1, -1 }, new int[] { 0, -2 });
                        break;
                    case 1:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { 0, 0 }, new int[] { 1, -1 }, new int[] { 1, 1 });
                        break;
                    case 2:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { 0, -2 }, new int[] { 1, -3 }, new int[] { 1, -1 });
                        break;
                }
                break;
            case 2:
                //右下
                switch (_moveTyp)
                {
                    case 0:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 1, 3, 5 }, new int[] { 0, 0 }, new int[] { 0, -2 }, new int[] { 1, -1 });
                        break;
                    case 1:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { 0, 0 }, new int[] { 0, 2 }, new int[] { 1, 1 });
                        break;
                    case 2:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { 1, -1 }, new int[] { 1, 1 }, new int[] { 2, 0 });
                        break;
                }
                break;
            case 3:
                //左下
                switch (_moveTyp)
                {
                    case 0:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { 0, 0 }, new int[] { 1, -1 }, new int[] { 1, 1 });
                        break;
                    case 1:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 4, 2, 0 }, new int[] { 0, 0 }, new int[] { -1, 1 }, new int[] { 0, 2 });
                        break;
                    case 2:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { 0, 2 }, new int[] { 1, 1 }, new int[] { 1, 3 });
                        break;
                }
                break;
            case 4:
                //右.1
                switch (_moveTyp)
                {
                    case 0:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { 0, 0 }, new int[] { 0, 2 }, new int[] { 1, 1 });
                        break;
                    case 1:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 5, 3, 1 }, new int[] { 0, 0 }, new int[] { -1, -1 }, new int[] { -1, 1 });
                        break;
                    case 2:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { -1, 1 }, new int[] { -1, 3 }, new int[] { 0, 2 });
                        break;
                }
                break;
            case 5:
                //右.2
                switch (_moveTyp)
                {
                    case 0:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 4, 2, 0 }, new int[] { 0, 0 }, new int[] { -1, 1 }, new int[] { 0, 2 });
                        break;
                    case 1:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 0, 2, 4 }, new int[] { 0, 0 }, new int[] { -1, -1 }, new int[] { 0, -2 });
                        break;
                    case 2:
                        canFind = GetEvent(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { -2, 0 }, new int[] { -1, -1 }, new int[] { -1, 1 });
                        break;
                }
                break;
        }
        return canFind;
    }

    /// <summary>
    /// Same candidate search as GetEvent, but it moves the player into the first active candidate
    /// and records the visit instead of testing it.
    /// </summary>
    private void SetPlayer(int _placeId, int _PointId, int[] _place, int[] _x, int[] _y, int[] _z)
    {
        if (_placeId + _x[0] >= 0 && _placeId + _x[0] <= _placeDate.Count - 1
            && _PointId + _x[1] >= 0 && _PointId + _x[1] <= 4)
        {
            if (_placeDate[_placeId + _x[0]][_PointId + _x[1]] >= 0)
            {
                Transform _path = storyMapHolder.Find(string.Format("BasePoint,{0},{1},{2}",
                   _placeId + _x[0], _PointId + _x[1], _placeDate[_placeId + _x[0]][_PointId + _x[1]])).
                    GetChild(0).Find("StoryEventMask," + _place[0]);

                if (_path.gameObject.activeSelf)
                {
                    // SetParent(Transform) keeps world position, which the move tween in
                    // DiskRotationDone relies on. Sibling index 0 draws the marker under the
                    // mask's other children.
                    storyPlayer.SetParent(_path);
                    storyPlayer.transform.SetSiblingIndex(0);
                    storyPlayer.name = "StoryPlayer," + _storyDate[_placeId + _x[0]][_PointId + _x[1]][0][_place[0]];
                    // Each entry takes the next counter value. The start slot holds 1, so the
                    // first move writes 2, and a non-zero counter makes the slot unavailable to
                    // GetEvent.
                    maxEventTime++;
                    _eventDate[_placeId + _x[0]][_PointId + _x[1]][_place[0]] = maxEventTime;
                    return;
                }
            }
        }

        if (_placeId + _y[0] >= 0 && _placeId + _y[0] <= _placeDate.Count - 1
            && _PointId + _y[1] >= 0 && _PointId + _y[1] <= 4)
        {
            if (_placeDate[_placeId + _y[0]][_PointId + _y[1]] >= 0)
            {
                Transform _path = storyMapHolder.Find(string.Format("BasePoint,{0},{1},{2}",
                   _placeId + _y[0], _PointId + _y[1], _placeDate[_placeId + _y[0]][_PointId + _y[1]])).
                    GetChild(0).Find("StoryEventMask," + _place[1]);

                if (_path.gameObject.activeSelf)
                {
                    storyPlayer.SetParent(_path);
                    storyPlayer.transform.SetSiblingIndex(0);
                    storyPlayer.name = "StoryPlayer," + _storyDate[_placeId + _y[0]][_PointId + _y[1]][0][_place[1]];
                    maxEventTime++;
                    _eventDate[_placeId + _y[0]][_PointId + _y[1]][_place[1]] = maxEventTime;
                    return;
                }
            }
        }

        if (_placeId + _z[0] >= 0 && _placeId + _z[0] <= _placeDate.Count - 1
            && _PointId + _z[1] >= 0 && _PointId + _z[1] <= 4)
        {
            if (_placeDate[_placeId + _z[0]][_PointId + _z[1]] >= 0)
            {
                Transform _path = storyMapHolder.Find(string.Format("BasePoint,{0},{1},{2}",
                   _placeId + _z[0], _PointId + _z[1], _placeDate[_placeId + _z[0]][_PointId + _z[1]])).
                    GetChild(0).Find("StoryEventMask," + _place[2]);

                if (_path.gameObject.activeSelf)
                {
                    storyPlayer.SetParent(_path);
                    storyPlayer.transform.SetSiblingIndex(0);
                    storyPlayer.name = "StoryPlayer," + _storyDate[_placeId + _z[0]][_PointId + _z[1]][0][_place[2]];
                    maxEventTime++;
                    _eventDate[_placeId + _z[0]][_PointId + _z[1]][_place[2]] = maxEventTime;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same table as GetMove, but it calls SetPlayer to perform the move.
    /// </summary>
    private void SetMove(int _placeId, int _PointId, int _eventId, int _moveTyp)
    {
        switch (_eventId)
        {
            case 0:
                //左上
                switch (_moveTyp)
                {
                    case 0:
                        SetPlayer(_placeId, _PointId, new int[] { 5, 3, 1 }, new int[] { 0, 0 }, new int[] { -1, -1 }, new int[] { -1, 1 });
                        break;
                    case 1:
                        SetPlayer(_placeId, _PointId, new int[] { 1, 3, 5 }, new int[] { 0, 0 }, new int[] { 0, -2 }, new int[] { 1, -1 });
                        break;
                    case 2:
                        SetPlayer(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { -1, -3 }, new int[] { -1, -1 }, new int[] { 0, -2 });
                        break;
                }
                break;
            case 1:
                //右上
                switch (_moveTyp)
                {
                    case 0:
                        SetPlayer(_placeId, _PointId, new int[] { 0, 2, 4 }, new int[] { 0, 0 }, new int[] { -1, -1 }, new int[] { 0, -2 });
                        break;
                    case 1:
                        SetPlayer(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { 0, 0 }, new int[] { 1, -1 }, new int[] { 1, 1 });
                        break;
                    case 2:
                        SetPlayer(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { 0, -2 }, new int[] { 1, -3 }, new int[] { 1, -1 });
                        break;
                }
                break;
            case 2:
                //右下
                switch (_moveTyp)
                {
                    case 0:
                        SetPlayer(_placeId, _PointId, new int[] { 1, 3, 5 }, new int[] { 0, 0 }, new int[] { 0, -2 }, new int[] { 1, -1 });
                        break;
                    case 1:
                        SetPlayer(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { 0, 0 }, new int[] { 0, 2 }, new int[] { 1, 1 });
                        break;
                    case 2:
                        SetPlayer(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { 1, -1 }, new int[] { 1, 1 }, new int[] { 2, 0 });
                        break;
                }
                break;
            case 3:
                //左下
                switch (_moveTyp)
                {
                    case 0:
                        SetPlayer(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { 0, 0 }, new int[] { 1, -1 }, new int[] { 1, 1 });
                        break;
                    case 1:
                        SetPlayer(_placeId, _PointId, new int[] { 4, 2, 0 }, new int[] { 0, 0 }, new int[] { -1, 1 }, new int[] { 0, 2 });
                        break;
                    case 2:
                        SetPlayer(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { 0, 2 }, new int[] { 1, 1 }, new int[] { 1, 3 });
                        break;
                }
                break;
            case 4:
                //右.1
                switch (_moveTyp)
                {
                    case 0:
                        SetPlayer(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { 0, 0 }, new int[] { 0, 2 }, new int[] { 1, 1 });
                        break;
                    case 1:
                        SetPlayer(_placeId, _PointId, new int[] { 5, 3, 1 }, new int[] { 0, 0 }, new int[] { -1, -1 }, new int[] { -1, 1 });
                        break;
                    case 2:
                        SetPlayer(_placeId, _PointId, new int[] { 3, 1, 5 }, new int[] { -1, 1 }, new int[] { -1, 3 }, new int[] { 0, 2 });
                        break;
                }
                break;
            case 5:
                //右.2
                switch (_moveTyp)
                {
                    case 0:
                        SetPlayer(_placeId, _PointId, new int[] { 4, 2, 0 }, new int[] { 0, 0 }, new int[] { -1, 1 }, new int[] { 0, 2 });
                        break;
                    case 1:
                        SetPlayer(_placeId, _PointId, new int[] { 0, 2, 4 }, new int[] { 0, 0 }, new int[] { -1, -1 }, new int[] { 0, -2 });
                        break;
                    case 2:
                        SetPlayer(_placeId, _PointId, new int[] { 2, 4, 0 }, new int[] { -2, 0 }, new int[] { -1, -1 }, new int[] { -1, 1 });
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Finds the link value for one move: first the link _place[0] of the cell at offset _x, else
    /// link _place[1] at offset _y. Only in-range cells are read. Unbuilt and hidden links are
    /// negative (-1 or -99), so they are skipped.
    /// </summary>
    private void GetPath(int _moveTyp, int _placeId, int _PointId, int[] _place, int[] _x, int[] _y)
    {
        if (_placeId + _x[0] >= 0 && _placeId + _x[0] <= _placeDate.Count - 1
            && _PointId + _x[1] >= 0 && _PointId + _x[1] <= 4)
        {
            // The first non-negative link wins and the second position is not tried.
            if (_storyDate[_placeId + _x[0]][_PointId + _x[1]][1][_place[0]] >= 0)
            {
                _pathId[_moveTyp] = _storyDate[_placeId + _x[0]][_PointId + _x[1]][1][_place[0]];
                return;
            }
        }

        if (_placeId + _y[0] >= 0 && _placeId + _y[0] <= _placeDate.Count - 1
            && _PointId + _y[1] >= 0 && _PointId + _y[1] <= 4)
        {
            if (_storyDate[_placeId + _y[0]][_PointId + _y[1]][1][_place[1]] >= 0)
            {
                _pathId[_moveTyp] = _storyDate[_placeId + _y[0]][_PointId + _y[1]][1][_place[1]];
                return;
            }
        }
    }

    /// <summary>
    /// Computes the holder position that brings the player's slot to the view origin. It uses the
    /// column and row from the BasePoint name plus an offset for the slot.
    /// </summary>
    private void UpdatePlayerTransform()
    {
        string[] getPlayerTransfrom = storyPlayer.parent.parent.parent.name.Split(',');
        int myEventTyp = int.Parse(storyPlayer.parent.name.Split(',')[1]);
        GridLayoutGroup _rect = storyMapHolder.GetComponent<GridLayoutGroup>();
        float _left = _rect.padding.left;
        float _top = _rect.padding.top;
        float _space1 = _rect.spacing.x;
        float _space2 = _rect.spacing.y;

        // Example: padding left 100 and top 50, spacing (300,120), column 2, row 1: x = -(100 +
        // 600) = -700 and y = 50 + 120 = 170. Slot 2 then subtracts 300 / 1.5 = 200, so x = -900.
        playerX = -1 * (_left + int.Parse(getPlayerTransfrom[1]) * _space1);
        playerY = _top + int.Parse(getPlayerTransfrom[2]) * _space2;

        // Slots 0 and 1 shift y down one spacing and 3 and 4 shift it up, with x moved a third of
        // a spacing. Slots 2 and 5 shift x by two thirds with no y change.
        switch (myEventTyp)
        {
            case 0:
                playerX += _rect.spacing.x / 3;
                playerY -= _rect.spacing.y;
                break;
            case 1:
                playerX -= _rect.spacing.x / 3;
                playerY -= _rect.spacing.y;
                break;
            case 2:
                playerX -= _rect.spacing.x / 1.5f;
                break;
            case 3:
                playerX -= _rect.spacing.x / 3;
                playerY += _rect.spacing.y;
                break;
            case 4:
                playerX += _rect.spacing.x / 3;
                playerY += _rect.spacing.y;
                break;
            case 5:
                playerX += _rect.spacing.x / 1.5f;
                break;
        }
    }

    /// <summary>
    /// Runs the entered slot's outcome. State 2 (the end slot) finishes the run; any other slot
    /// rolls a terrain event.
    /// </summary>
    IEnumerator EventSetup(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // The player's name is "StoryPlayer,state", and the state is copied from the slot by
        // SetPlayer.
        if (int.Parse(storyPlayer.name.Split(',')[1]) == 2)
        {
            int endEvent = int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][302]);
            if (endEvent != 0)
            {
                DateFile.instance.SetEvent(new int[] { 0, -1, endEvent }, true, true);
            }
            else
            {
                DateFile.instance.SetStory(true, storySystemPartId, storySystemPlaceId);
                StoryEnd();
            }
        }
        else
        {
            // The fourth part of the BasePoint name is the cell's terrain key. Adding 101 to the
            // move's link value gives the storyTerrain column of the event to run.
            int getPlace = int.Parse(storyPlayer.parent.parent.parent.name.Split(',')[3]);
            int doEvent = int.Parse(DateFile.instance.storyTerrain[getPlace][storyEventTyp + 101]);
            // Column 7 is passed through GetStoryValue, so -1 scales with world level, and the
            // result is held to 1..9.
            int level = Mathf.Clamp(GetStoryValue(7), 1, 9);
            DoStoryEvent(getPlace, doEvent, level);
        }
    }

    /// <summary>
    /// The team slot-0 member adds the full skill value and each other member adds half, with
    /// integer division. For 60, 40 and 25 the total is 60 + 20 + 12 = 92.
    /// </summary>
    private int GetActorTeamSkillLevel(int skillId)
    {
        if (skillId == 0)
        {
            return 0;
        }
        int level = 0;
        // Team slots with negative ids are skipped.
        for (int i = 0; i < 5; i++)
        {
            int id = DateFile.instance.acotrTeamDate[i];
            if (id >= 0)
            {
                level += i == 0 ? DateFile.instance.GetActorValue(id, skillId, true) : DateFile.instance.GetActorValue(id, skillId, false) * 50 / 100;
            }
        }
        return level;
    }

    /// <summary>
    /// Resolves one terrain event: either a shop roll or one of up to sixteen event kinds listed in
    /// storyEventDate. Each kind has a success and a failure text, and the failure is chosen when
    /// the team level misses the rolled requirement.
    /// </summary>
    private void DoStoryEvent(int placeId, int eventId, int eventLevel)
    {
        int actorId = DateFile.instance.MianActorID();
        int useSkillId = useSkills[runNumber];
        int weatherNeed = useWeather[weatherNumber];
        //0为显示绿字，1为红字
        int showStyle = GetActorTeamSkillLevel(useSkillId) < weatherNeed ? 1 : 0;
        // The shop chance in percent is terrain column 8 times story column 997; 5 and 2 give 10
        // %.
        int shopLevel = int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][997]);

        if (Random.Range(0, 100) < int.Parse(DateFile.instance.storyTerrain[placeId][8]) * shopLevel)
        {
            TipsWindow.instance.InRead(1021 + showStyle, new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.storyShopDate[storyEventTyp][0] });
            // The shop uses storyEventTyp as its type. A failed roll raises the second argument
            // from 250 to 350, and the net buff at key -1 times 250 is passed as the third.
            ShopSystem.instance.SetShopItems(storyEventTyp, 250 + showStyle * 100, (DateFile.instance.storyBuffs[-1] - DateFile.instance.storyDebuffs[-1]) * 250, 0, 0);
            //开启商店
            DateFile.instance.SetEvent(new int[] { 0, 1001 + storyEventTyp, (102) });
        }
        else
        {
            List<int> tempEvent = new List<int>();
            List<int> _teamInjury = new List<int>();
            List<int[]> _teamPoison = new List<int[]>();

            List<int> _storyDebuff = new List<int>();

            //记录有受伤和中毒的人
            for (int i = 0; i < 5; i++)
            {
                // Records injured members and each (member, poison type) pair for types 0..5.
                // Events 13 and 14 can only be chosen, and can only act, when these lists are not
                // empty.
                int _actorId = DateFile.instance.acotrTeamDate[i];
                if (_actorId >= 0)
                {
                    if (DateFile.instance.actorInjuryDate[_actorId].Count > 0)
                    {
                        _teamInjury.Add(_actorId);
                    }

                    for (int p = 0; p < 6; p++)
                    {
                        if (ActorMenu.instance.Poison(_actorId, p, true) > 0)
                        {
                            _teamPoison.Add(new int[] { _actorId, p });
                        }
                    }
                }
            }

            // Collects every key with a positive debuff, whether attribute keys (61.., 81..) or
            // negative story keys; event 16 clears one of these.
            List<int> _doStoryBuff = new List<int>(DateFile.instance.storyDebuffs.Keys);
            for (int i = 0; i < _doStoryBuff.Count; i++)
            {
                int _buffTyp = _doStoryBuff[i];
                if (DateFile.instance.storyDebuffs[_buffTyp] > 0)
                {
                    _storyDebuff.Add(_buffTyp);
                }
            }

            // Event kinds are 1..16, and kind k is possible when storyEventDate column k is
            // non-zero. Kinds 13, 14 and 16 also need injured members, poisoned members or an
            // active debuff.
            for (int i = 0; i < 16; i++)
            {
                if (int.Parse(DateFile.instance.storyEventDate[eventId][i + 1]) != 0)
                {
                    // In a switch inside a for loop, continue skips to the next i, so that kind is
                    // not added.
                    switch (i)
                    {
                        case 12:
                            if (_teamInjury.Count <= 0)
                            {
                                continue;
                            }
                            break;
                        case 13:
                            if (_teamPoison.Count <= 0)
                            {
                                continue;
                            }
                            break;
                        case 15:
                            if (_storyDebuff.Count <= 0)
                            {
                                continue;
                            }
                            break;
                    }
                    tempEvent.Add(i + 1);
                }
            }
            if (tempEvent.Count <= 0)
            {
                return;
            }

            // Column 900 + kind lists text ids joined by '|'. The failure text is the drawn id
            // plus 1, so ids come in pairs such as 1029 and 1030.
            int randEvent = tempEvent[Random.Range(0, tempEvent.Count)];
            string[] _getDescribe = DateFile.instance.baseStoryDate[storySystemStoryId][900 + randEvent].Split('|');
            int randDescribe = int.Parse(_getDescribe[Random.Range(0, _getDescribe.Length)]) + showStyle;

            // Kind 16 is excluded because its success id 1030 falls in the failure range below and
            // is handled by its own case.
            if (randEvent != 16 && (randDescribe == 1029 || randDescribe == 1031 || randDescribe == 1033 || randDescribe == 1035 || randDescribe == 1037 || randDescribe == 1039))
            {
                //获得资材
                int _value = int.Parse(DateFile.instance.storyEventDate[eventId][randEvent]) * 15 * eventLevel * Mathf.Max(100 + DateFile.instance.storyBuffs[-8] - DateFile.instance.storyDebuffs[-8], 0) / 100;
                // Jitter adds -15..15 % of the value. Event value 2, level 3 and net buff 20 give
                // 2*15*3 = 90, then 90*120/100 = 108; a roll of +10 adds 10 for 118.
                _value += (_value * Random.Range(-15, 16)) / 100;
                UIDate.instance.ChangeResource(actorId, 5, _value);
                //获得功法历练
                int _exp = 100 * eventLevel * Mathf.Max(100 + DateFile.instance.storyBuffs[-9] - DateFile.instance.storyDebuffs[-9], 0) / 100;
                // Experience is 100 * level scaled by the net buff at key -9, with the same ±15 %
                // jitter, and it goes to gongFaExperienceP.
                _exp += (_exp * Random.Range(-15, 16)) / 100;
                DateFile.instance.gongFaExperienceP += _exp;

                // Success still injures the main actor: the first argument is 0 three times in
                // four and 10 otherwise, with 50 as the last argument. The failure branch below
                // passes 250.
                DateFile.instance.MakeRandInjury(actorId, Random.Range(0, 100) < 75 ? 0 : 10, 50);

                TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _value.ToString(), DateFile.instance.massageDate[7018][4].Split('|')[5], _exp.ToString() }, tipsShowTime, -755, -380, 400, 100);
            }
            else if (randEvent != 16 && (randDescribe == 1030 || randDescribe == 1032 || randDescribe == 1034 || randDescribe == 1036 || randDescribe == 1038 || randDescribe == 1040))
            {
                // Failure of the same pairs gives experience only, with the heavier injury and no
                // resource gain.
                int _exp = 100 * eventLevel * Mathf.Max(100 + DateFile.instance.storyBuffs[-9] - DateFile.instance.storyDebuffs[-9], 0) / 100;
                _exp += (_exp * Random.Range(-15, 16)) / 100;
                DateFile.instance.gongFaExperienceP += _exp;
                DateFile.instance.MakeRandInjury(actorId, Random.Range(0, 100) < 75 ? 0 : 10, 250);
                TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _exp.ToString() }, tipsShowTime, -755, -380, 400, 100);
            }
            else if (randDescribe == 1041 || randDescribe == 1042)
            {
                // Picks one actor present at the place who passes the mood filter and four more
                // checks, changes favor toward them and raises a follow-up event. The fame change
                // below happens even if no actor qualifies.
                int setActor = 0;
                int setMood = int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][7]);
                List<int> getActor = new List<int>();
                List<int> haveActor = new List<int>(DateFile.instance.HaveActor(storySystemPartId, storySystemPlaceId, true, false, false, false));
                if (haveActor.Count > 0)
                {
                    for (int i = 0; i < haveActor.Count; i++)
                    {
                        int actorMood = Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(haveActor[i], 20, false)));

                        // Story column 7 filters by |mood|: 1 keeps values above 5, 3 keeps 3..7,
                        // and 5 keeps values below 5. Any other value applies no mood filter.
                        if (setMood == 1 && actorMood <= 5)
                        {
                            continue;
                        }
                        else if (setMood == 3 && (actorMood <= 2 || actorMood >= 8))
                        {
                            continue;
                        }
                        else if (setMood == 5 && actorMood >= 5)
                        {
                            continue;
                        }

                        // Actor column 11 must be above 14 and column 2 must be 0. The actor's
                        // gang (column 19) must have 0 in its column 15, and GetActorMianQi must
                        // be below 6000.
                        if (int.Parse(DateFile.instance.GetActorDate(haveActor[i], 11, false)) > 14 &&
                            int.Parse(DateFile.instance.GetActorDate(haveActor[i], 2, false)) == 0 &&
                            int.Parse(DateFile.instance.GetGangDate(
                                int.Parse(DateFile.instance.GetActorDate(haveActor[i], 19, false)), 15)) == 0 &&
                            DateFile.instance.GetActorMianQi(haveActor[i]) < 6000)
                        {

                            getActor.Add(haveActor[i]);
                        }
                    }
                    if (getActor.Count > 0)
                    {
                        setActor = getActor[Random.Range(0, getActor.Count)];
                    }
                }
                // setActor stays 0 when no one qualifies, so actor id 0 is never chosen here.
                if (setActor > 0)
                {
                    // Success adds 1000 scaled by the net buff at key -10; a value of +20 gives
                    // 1200. Failure always subtracts 1000.
                    int addFavor = 1000 * Mathf.Max(100 + DateFile.instance.storyBuffs[-10] - DateFile.instance.storyDebuffs[-10], 0) / 100;
                    DateFile.instance.ChangeFavor(setActor, showStyle == 1 ? -1000 : addFavor);
                    // Event 9527 is used when the gang's column 2 is 1 and the actor's column 47
                    // is not 1; otherwise 9532 is used.
                    if (int.Parse(DateFile.instance.GetGangDate(
                        int.Parse(DateFile.instance.GetActorDate(setActor, 19, false)), 2)) == 1 && int.Parse(DateFile.instance.GetActorDate(setActor, 47, false)) != 1)
                    {
                        DateFile.instance.SetEvent(new int[] { 0, setActor, (9527), setActor });
                    }
                    else
                    {
                        DateFile.instance.SetEvent(new int[] { 0, setActor, (9532), setActor });
                    }
                }
                //设置声望
                DateFile.instance.SetActorFameList(actorId, showStyle == 1 ? 408 : 407, 1);

                // This tip is passed no arguments.
                TipsWindow.instance.SetTips(randDescribe, new string[] { }, tipsShowTime, -755, -380, 400, 100);
            }
            else
            {
                // On a failed roll most kinds only show a tip and return. Kind 9 is the exception:
                // it sets neither flag, so it falls through and runs its handler below with the
                // failure id.
                if (showStyle == 1)
                {
                    bool showPlace = true;
                    bool showTips = true;
                    switch (randEvent)
                    {
                        // Kind 9 (enemy encounter) still fires its failure outcome in the handler
                        // below.
                        case 9:
                            showPlace = false;
                            showTips = false;
                            break;
                        // Kinds 13 and 14 name a random injured or poisoned member in the tip
                        // without changing anything. Their lists are known to be non-empty because
                        // the kind was only offered when they were.
                        case 13:
                            showPlace = true;
                            showTips = false;
                            int randActor = _teamInjury[Random.Range(0, _teamInjury.Count)];
                            TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.GetActorName(randActor, false, false) }, tipsShowTime, -755, -380, 400, 100);
                            break;
                        case 14:
                            showPlace = true;
                            showTips = false;
                            int _randPosioon = Random.Range(0, _teamPoison.Count);
                            int randActor2 = _teamPoison[_randPosioon][0];
                            int typ = _teamPoison[_randPosioon][1];
                            TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.GetActorName(randActor2, false, false), DateFile.instance.poisonDate[typ][0] }, tipsShowTime, -755, -380, 400, 100);
                            break;
                        // Kind 15 on failure adds a random story debuff from column 998. Key -id
                        // receives storyBuffDate[id][1], and the tip uses storyBuffDate[id][4].
                        case 15:
                            showPlace = true;
                            showTips = false;
                            string[] _storyBuff = DateFile.instance.baseStoryDate[storySystemStoryId][998].Split('|');
                            int _randStoryBuff = int.Parse(_storyBuff[Random.Range(0, _storyBuff.Length)]);

                            // Story buffs are stored under the negative of their storyBuffDate id,
                            // the same keys ResetStoryBuff clears.
                            DateFile.instance.storyDebuffs[-_randStoryBuff] += int.Parse(DateFile.instance.storyBuffDate[_randStoryBuff][1]);

                            TipsWindow.instance.SetTips(int.Parse(DateFile.instance.storyBuffDate[_randStoryBuff][4]), new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.storyBuffDate[_randStoryBuff][2] }, tipsShowTime, -755, -380, 400, 100);
                            break;
                    }
                    UpdateBuffSize();
                    if (showTips)
                    {
                        TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0] }, tipsShowTime, -755, -380, 400, 100);
                    }

                    // Every failed kind except 9 stops here. Story 9's bonus experience is granted
                    // before the early return, so it is given on success and failure alike.
                    if (showPlace)
                    {
                        // Random.Range(100, 200) on ints gives 100..199.
                        if (storySystemStoryId == 9)
                        {
                            int _exp = Random.Range(100, 200);
                            DateFile.instance.gongFaExperienceP += _exp;
                            TipsWindow.instance.SetTips(9001, new string[] { DateFile.instance.storyTerrain[placeId][0], _exp.ToString() }, tipsShowTime, -755, -380, 400, 100);
                        }

                        return;
                    }
                }

                // Kinds 1..6 give resource kind - 1, but only when the drawn text is the success
                // id 1013.
                if (randEvent <= 6)
                {
                    if (randDescribe == 1013)
                    {
                        // Value is event value * 5 * level, scaled by the net buff at key -2.
                        // Event value 4, level 3 and no buff give 60 before jitter; kind 6 then
                        // triples it.
                        int _value = int.Parse(DateFile.instance.storyEventDate[eventId][randEvent]) * 5 * eventLevel * Mathf.Max(100 + DateFile.instance.storyBuffs[-2] - DateFile.instance.storyDebuffs[-2], 0) / 100;
                        _value += (_value * Random.Range(-15, 16)) / 100;
                        if (randEvent == 6)
                        {
                            _value *= 3;
                        }

                        UIDate.instance.ChangeResource(actorId, randEvent - 1, _value);
                        TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _value.ToString(), DateFile.instance.massageDate[7018][4].Split('|')[randEvent - 1] }, tipsShowTime, -755, -380, 400, 100);
                    }
                }
                else
                {
                    // Each handler acts only on its own success text id; any other id drawn for
                    // the kind does nothing here.
                    switch (randEvent)
                    {
                        case 7:
                            //获得技巧
                            if (randDescribe == 1001)
                            {
                                // Adds plan uses equal to the event value; AddPlanCost never lets
                                // the count go below 0.
                                int _addValue = int.Parse(DateFile.instance.storyEventDate[eventId][randEvent]);
                                AddPlanCost(_addValue);
                                TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _addValue.ToString() }, tipsShowTime, -755, -380, 400, 100);
                            }

                            break;
                        case 8:
                            //获得道具
                            if (randDescribe == 1015)
                            {
                                // Column 999 lists "itemId&steps&chance" entries. Each entry can
                                // step its item id up; one resulting id is then picked at random
                                // and given to the main actor.
                                List<int> doItemList = new List<int>();
                                string[] doItemStory = DateFile.instance.storyEventDate[eventId][999].Split('|');
                                for (int i = 0; i < doItemStory.Length; i++)
                                {
                                    string[] doItemStory2 = doItemStory[i].Split('&');
                                    int _itemId = int.Parse(doItemStory2[0]);
                                    int _value = int.Parse(doItemStory2[1]);
                                    // A chance of 0 after scaling drops the entry. A net buff of
                                    // -100 at key -3 does that to every entry.
                                    int _chance = (int.Parse(doItemStory2[2]) * Mathf.Max(100 + DateFile.instance.storyBuffs[-3] - DateFile.instance.storyDebuffs[-3], 0)) / 100;

                                    if (_chance > 0)
                                    {
                                        // Steps = int(level * steps / 10), capped at the listed
                                        // steps. Item 3001 with 5 steps, 40 % and level 4 gets 2
                                        // tries, so the result is 3001, 3002 or 3003.
                                        int _loopTime = Mathf.Clamp((int)(eventLevel * (_value / 10f)), 0, _value);
                                        for (int p = 0; p < _loopTime; p++)
                                        {
                                            if (Random.Range(0, 100) < _chance)
                                            {
                                                _itemId++;
                                            }
                                        }
                                        // The id only ever moves up from the listed one.
                                        doItemList.Add(_itemId);
                                    }
                                }
                                if (doItemList.Count > 0)
                                {
                                    int getItemId = doItemList[Random.Range(0, doItemList.Count)];
                                    int itemGetId = DateFile.instance.GetItem(actorId, getItemId);
                                    TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0],
                                        DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(itemGetId, 8)), DateFile.instance.GetItemDate(itemGetId, 0, false)) }, tipsShowTime, -755, -380, 400, 100);
                                }
                            }
                            break;
                        case 9:
                            //遭遇敌人
                            int doEvnetPlace = int.Parse(DateFile.instance.storyTerrain[placeId][201]);
                            // Battle map type comes from terrain column 201. The enemy team is
                            // drawn from story column 999, and a negative entry maps to 20001 +
                            // min(world level, 6).
                            string[] storyEventKrp = DateFile.instance.baseStoryDate[storySystemStoryId][999].Split('|');
                            int _setMapType = int.Parse(storyEventKrp[Random.Range(0, storyEventKrp.Length)]);

                            if (_setMapType < 0)
                            {
                                _setMapType = 20001 + Mathf.Min(DateFile.instance.GetWorldXXLevel(false), 6);
                            }

                            // Column 994 is a reward event. When it is positive, 20 % of
                            // encounters raise event 128 with it instead of starting the battle
                            // directly.
                            int _setRewordEvnet = int.Parse(DateFile.instance.baseStoryDate[storySystemStoryId][994]);

                            switch (randDescribe)
                            {
                                // 1019 is the success text: a random attribute boost goes into
                                // storyBuffs before the fight.
                                case 1019:
                                    int _beforeStoryBuffTyp = 0;
                                    int _beforeStoryBuffValue = 0;
                                    string _beforeStoryBuffName = "";

                                    // Keys 61..66 gain level*(100..250)/100, and keys 81..86 gain
                                    // level*(200..500)/100. Level 4 with a roll of 180 adds 7.
                                    if (Random.Range(0, 100) < 50)
                                    {
                                        _beforeStoryBuffTyp = Random.Range(61, 67);
                                        _beforeStoryBuffName = DateFile.instance.actorAttrDate[_beforeStoryBuffTyp - 61][0];
                                        _beforeStoryBuffValue = eventLevel * Random.Range(100, 251) / 100;
                                    }
                                    else
                                    {
                                        _beforeStoryBuffTyp = Random.Range(81, 87);
                                        // Keys 61..66 map to actorAttrDate rows 0..5 and keys
                                        // 81..86 to rows 6..11.
                                        _beforeStoryBuffName = DateFile.instance.actorAttrDate[_beforeStoryBuffTyp - 75][0];
                                        _beforeStoryBuffValue = eventLevel * Random.Range(200, 501) / 100;
                                    }
                                    DateFile.instance.storyBuffs[_beforeStoryBuffTyp] += _beforeStoryBuffValue;
                                    TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _beforeStoryBuffName, _beforeStoryBuffValue.ToString() }, tipsShowTime, -755, -380, 400, 100);

                                    // The lead enemy is the first id in the team list. Team 2004
                                    // draws it at random, and StoryBattle then fills the rest of
                                    // that team.
                                    string[] teamEnemy = DateFile.instance.enemyTeamDate[_setMapType][1].Split('|');
                                    int mainEnemy = int.Parse(teamEnemy[0]);
                                    if (_setMapType == 2004)
                                    {
                                        mainEnemy = int.Parse(teamEnemy[Random.Range(0, teamEnemy.Length)]);
                                    }

                                    if (_setRewordEvnet > 0 && Random.Range(0, 100) < 20)
                                    {
                                        DateFile.instance.SetEvent(new int[] { 0, mainEnemy, (128), mainEnemy, _setRewordEvnet, _setMapType, doEvnetPlace });
                                    }
                                    else
                                    {
                                        StoryBattle(_setMapType, doEvnetPlace, mainEnemy);
                                    }
                                    break;
                                // 1020 is the failure text: the same roll goes into storyDebuffs,
                                // and then the fight starts.
                                case 1020:
                                    int _afterStoryBuffTyp = 0;
                                    int _afterStoryBuffValue = 0;
                                    string _afterStoryBuffName = "";

                                    if (Random.Range(0, 100) < 50)
                                    {
                                        _afterStoryBuffTyp = Random.Range(61, 67);
                                        _afterStoryBuffName = DateFile.instance.actorAttrDate[_afterStoryBuffTyp - 61][0];
                                        _afterStoryBuffValue = eventLevel * Random.Range(100, 251) / 100;
                                    }
                                    else
                                    {
                                        _afterStoryBuffTyp = Random.Range(81, 87);
                                        _afterStoryBuffName = DateFile.instance.actorAttrDate[_afterStoryBuffTyp - 75][0];
                                        _afterStoryBuffValue = eventLevel * Random.Range(200, 501) / 100;
                                    }
                                    DateFile.instance.storyDebuffs[_afterStoryBuffTyp] += _afterStoryBuffValue;
                                    TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _afterStoryBuffName, _afterStoryBuffValue.ToString() }, tipsShowTime, -755, -380, 400, 100);

                                    string[] teamEnemy2 = DateFile.instance.enemyTeamDate[_setMapType][1].Split('|');
                                    int mainEnemy2 = int.Parse(teamEnemy2[0]);
                                    if (_setMapType == 2004)
                                    {
                                        mainEnemy2 = int.Parse(teamEnemy2[Random.Range(0, teamEnemy2.Length)]);
                                    }

                                    if (_setRewordEvnet > 0 && Random.Range(0, 100) < 20)
                                    {
                                        DateFile.instance.SetEvent(new int[] { 0, mainEnemy2, (128), mainEnemy2, _setRewordEvnet, _setMapType, doEvnetPlace });
                                    }
                                    else
                                    {
                                        StoryBattle(_setMapType, doEvnetPlace, mainEnemy2);
                                    }
                                    break;
                                // 1023 shows a tip only.
                                case 1023:
                                    TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0] }, tipsShowTime, -755, -380, 400, 100);
                                    break;
                                // 1024 injures a random team member, using the middle argument
                                // 100.
                                case 1024:
                                    //受到伤害
                                    List<int> teamActor = new List<int>();
                                    // Only ids above 0 are collected here, unlike the >= 0 test
                                    // used elsewhere.
                                    for (int i = 0; i < 5; i++)
                                    {
                                        int id = DateFile.instance.acotrTeamDate[i];
                                        if (id > 0)
                                        {
                                            teamActor.Add(id);
                                        }
                                    }
                                    int _setActor = teamActor[Random.Range(0, teamActor.Count)];
                                    DateFile.instance.MakeRandInjury(_setActor, Random.Range(0, 100) < 75 ? 0 : 10, 100);
                                    TipsWindow.instance.SetTips(randDescribe, new string[] {
                                        DateFile.instance.storyTerrain[placeId][0],
                                        DateFile.instance.GetActorName(_setActor, false,false) }, tipsShowTime, -755, -380, 400, 100);
                                    break;
                                case 1025:
                                    // 1025 and 1026 raise events 1206 and 1207 with id 7006 +
                                    // (birthWorldId + 1) * 100; birthWorldId 2 gives 7306.
                                    int _couponId = 7006 + (DateFile.instance.birthWorldId + 1) * 100;
                                    DateFile.instance.SetEvent(new int[] { 0, _couponId, 1206, _couponId });
                                    break;
                                case 1026:
                                    int _couponId2 = 7006 + (DateFile.instance.birthWorldId + 1) * 100;
                                    DateFile.instance.SetEvent(new int[] { 0, _couponId2, 1207, _couponId2 });
                                    break;
                            }

                            break;
                        case 10:
                            if (randDescribe == 1005)
                            {
                                // Kinds 10 and 11 share one formula: event value * 50 * level,
                                // scaled by the net buff at key -4, with ±15 % jitter.
                                int _exp = int.Parse(DateFile.instance.storyEventDate[eventId][randEvent]) * 50 * eventLevel * Mathf.Max(100 + DateFile.instance.storyBuffs[-4] - DateFile.instance.storyDebuffs[-4], 0) / 100;
                                _exp += (_exp * Random.Range(-15, 16)) / 100;
                                DateFile.instance.gongFaExperienceP += _exp;
                                TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _exp.ToString() }, tipsShowTime, -755, -380, 400, 100);
                            }

                            break;
                        case 11:
                            if (randDescribe == 1007)
                            {
                                int _exp = int.Parse(DateFile.instance.storyEventDate[eventId][randEvent]) * 50 * eventLevel * Mathf.Max(100 + DateFile.instance.storyBuffs[-4] - DateFile.instance.storyDebuffs[-4], 0) / 100;
                                _exp += (_exp * Random.Range(-15, 16)) / 100;
                                DateFile.instance.gongFaExperienceP += _exp;
                                TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _exp.ToString() }, tipsShowTime, -755, -380, 400, 100);
                            }

                            break;
                        case 12:
                            //气海增加
                            if (randDescribe == 1003)
                            {
                                // Actor field 706 is stored as text and raised by level plus the
                                // net buff at key -6, never by less than 0.
                                int _value = Mathf.Max(eventLevel + DateFile.instance.storyBuffs[-6] - DateFile.instance.storyDebuffs[-6], 0);
                                DateFile.instance.actorsDate[actorId][706] = (int.Parse(DateFile.instance.GetActorDate(actorId, 706, false)) + _value).ToString();
                                TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], _value.ToString() }, tipsShowTime, -755, -380, 400, 100);
                            }

                            break;
                        case 13:
                            //恢复伤势
                            if (randDescribe == 1009)
                            {
                                // Heals one random injury of one random injured member. The amount
                                // is (10 + 5*level) scaled by key -5 with jitter, and the stored
                                // injury drops by ten times that.
                                int _randActor = _teamInjury[Random.Range(0, _teamInjury.Count)];
                                List<int> getInjury = new List<int>(DateFile.instance.actorInjuryDate[_randActor].Keys);
                                int randInjury = getInjury[Random.Range(0, getInjury.Count)];
                                // Level 3 with no buff gives 25, which takes 250 off the injury;
                                // the entry is removed once it reaches 0 or less.
                                int value = (10 + eventLevel * 5) * Mathf.Max(100 + DateFile.instance.storyBuffs[-5] - DateFile.instance.storyDebuffs[-5], 0) / 100;
                                value += (value * Random.Range(-15, 16)) / 100;
                                DateFile.instance.actorInjuryDate[_randActor][randInjury] -= value * 10;
                                if (DateFile.instance.actorInjuryDate[_randActor][randInjury] <= 0)
                                {
                                    DateFile.instance.actorInjuryDate[_randActor].Remove(randInjury);
                                }
                                TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.GetActorName(_randActor, false, false), DateFile.instance.injuryDate[randInjury][0], value.ToString() }, tipsShowTime, -755, -380, 400, 100);
                            }
                            break;
                        case 14:
                            //恢复副毒
                            if (randDescribe == 1011)
                            {
                                // Lowers one random poison of one poisoned member by (20 +
                                // 10*level) scaled by key -5. Actor field 51 + type holds that
                                // poison as text and is clamped at 0.
                                int _randPosioon = Random.Range(0, _teamPoison.Count);
                                int randActor = _teamPoison[_randPosioon][0];
                                int typ = _teamPoison[_randPosioon][1];
                                int value = (20 + eventLevel * 10) * Mathf.Max(100 + DateFile.instance.storyBuffs[-5] - DateFile.instance.storyDebuffs[-5], 0) / 100;
                                value += (value * Random.Range(-15, 16)) / 100;
                                DateFile.instance.actorsDate[randActor][51 + typ] = (Mathf.Max(int.Parse(DateFile.instance.actorsDate[randActor][51 + typ]) - value, 0)).ToString();
                                TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.GetActorName(randActor, false, false), DateFile.instance.poisonDate[typ][0], value.ToString() }, tipsShowTime, -755, -380, 400, 100);
                            }

                            break;
                        case 15:
                            //增强场景特性
                            if (randDescribe == 1017)
                            {
                                // Kind 15 success mirrors the failure case but adds to storyBuffs
                                // and uses storyBuffDate column 3 for the tip.
                                string[] storyBuff = DateFile.instance.baseStoryDate[storySystemStoryId][998].Split('|');
                                int randStoryBuff = int.Parse(storyBuff[Random.Range(0, storyBuff.Length)]);

                                DateFile.instance.storyBuffs[-randStoryBuff] += int.Parse(DateFile.instance.storyBuffDate[randStoryBuff][1]);
                                TipsWindow.instance.SetTips(int.Parse(DateFile.instance.storyBuffDate[randStoryBuff][3]), new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.storyBuffDate[randStoryBuff][2] }, tipsShowTime, -755, -380, 400, 100);
                            }

                            break;
                        // Kind 16 success (1030) clears one random active debuff completely.
                        case 16:
                            if (randDescribe == 1030)
                            {
                                int removeBuff = _storyDebuff[Random.Range(0, _storyDebuff.Count)];
                                DateFile.instance.storyDebuffs[removeBuff] = 0;
                                // Negative keys are story debuffs named by
                                // storyBuffDate[abs(key)][999]. Attribute keys use actorAttrDate,
                                // with key 83 mapping to row 8.
                                if(removeBuff < 0)
                                {
                                    TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.storyBuffDate[Mathf.Abs(removeBuff)][999] }, tipsShowTime, -755, -380, 400, 100);
                                }
                                else
                                {
                                    TipsWindow.instance.SetTips(randDescribe, new string[] { DateFile.instance.storyTerrain[placeId][0], DateFile.instance.actorAttrDate[removeBuff - (removeBuff < 80 ? 61 : 75)][0] }, tipsShowTime, -755, -380, 400, 100);
                                }
                            }
                            break;
                    }
                    // Kinds 7..16 can change buffs, so the counters refresh; the kind 1..6 path
                    // changes no buffs.
                    UpdateBuffSize();
                }
                // Story 9 grants 100..199 bonus experience after any successful event; the failure
                // path grants it before returning.
                if (storySystemStoryId == 9)
                {
                    int _exp = Random.Range(100, 200);
                    DateFile.instance.gongFaExperienceP += _exp;
                    TipsWindow.instance.SetTips(9001, new string[] { DateFile.instance.storyTerrain[placeId][0], _exp.ToString() }, tipsShowTime, -755, -380, 400, 100);
                }
            }
        }
    }

    /// <summary>
    /// Opens the pre-battle window. Only team 2004 builds an explicit enemy list; every other team
    /// passes null.
    /// </summary>
    private void StoryBattle(int battleId, int battleMapTyp, int mianEnemyId)
    {
        YesOrNoWindow.instance.ShwoWindowMask(StartBattle.instance.startBattleWindow.transform, true, 0.75f, 0.2f);
        //把所有敌人放进去
        List<int> enemyList = null;
        // The list starts with the lead enemy, and one copy of it is removed from the pool so it
        // is not picked twice.
        if (battleId == 2004)
        {
            enemyList = new List<int> { mianEnemyId };

            List<string> teamEnemy = new List<string>(DateFile.instance.enemyTeamDate[battleId][1].Split('|'));
            // When the lead id appears more than once, the last match is the one removed.
            int removeEnemyIndex = -1;
            for (int i = 0; i < teamEnemy.Count; i++)
            {
                if (enemyList.Contains(int.Parse(teamEnemy[i])))
                {
                    removeEnemyIndex = i;
                }
            }
            if (removeEnemyIndex != -1)
            {
                teamEnemy.Remove(teamEnemy[removeEnemyIndex]);
            }
            // Adds up to the count in team column 12 (second '|' field) of distinct random
            // enemies, limited by the pool size. For pool a|b|c|d, lead b and limit 2, two of a, c
            // and d are added.
            int _randEnemyTypNumber = Mathf.Min(teamEnemy.Count, int.Parse(DateFile.instance.enemyTeamDate[battleId][12].Split('|')[1]));
            for (int i = 0; i < _randEnemyTypNumber; i++)
            {
                int _randEnemyTyp = Random.Range(0, teamEnemy.Count);

                enemyList.Add(int.Parse(teamEnemy[_randEnemyTyp]));
                teamEnemy.Remove(teamEnemy[_randEnemyTyp]);
            }
        }

        StartBattle.instance.ShowStartBattleWindow(battleId, 0, battleMapTyp, enemyList, null, null);
    }

    #endregion

    #region 技巧
    /// <summary>
    /// Plan uses left in this run. MakeNewStory sets it to 1, SetPlanCost(false) spends one, and
    /// AddPlanCost adds more.
    /// </summary>
    private int planCost = 0;
    public Text planText;

    /// <summary>
    /// Arms a plan for the resource index setIndex. Choosing the active plan again or having no
    /// uses left shows a notice; otherwise setIndex is held in choosePlanIndex until confirmation
    /// window 403 is answered.
    /// </summary>
    public void UsePlanCost(int setIndex)
    {
        // Ignored while a battle, the get-item window or an event is on screen.
        if (DateFile.instance.battleStart || GetItemWindow.instance.getItemWindow.activeSelf || MassageWindow.instance.evenIsShowing)
        {
            return;
        }

        // setIndex + 1 picks the name from message 1002 column 2, so index 0 uses the second '|'
        // field.
        if (planIndex == setIndex)
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[757][0],
                string.Format("{0}{1}{2}", DateFile.instance.massageDate[757][4].Split('|')[0],
                DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[1002][2].Split('|')[setIndex + 1]), DateFile.instance.massageDate[757][4].Split('|')[1]));
            return;
        }

        if (planCost <= 0)
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[757][0], DateFile.instance.massageDate[757][3]);
        }
        else
        {
            // choosePlanIndex must stay set until the confirmation handler calls
            // SetPlanCost(false), which reads it.
            choosePlanIndex = setIndex;
            YesOrNoWindow.instance.SetYesOrNoWindow(403, DateFile.instance.massageDate[757][0],
                string.Format("{0}{1}{2}", DateFile.instance.massageDate[757][2].Split('|')[0],
                DateFile.instance.SetColoer(10002, string.Format("{0}{1}{2}", DateFile.instance.massageDate[10][0].Split('|')[0], DateFile.instance.massageDate[1002][2].Split('|')[setIndex + 1], DateFile.instance.massageDate[10][0].Split('|')[1])), DateFile.instance.massageDate[757][2].Split('|')[1]));
        }
    }

    /// <summary>
    /// reset = true clears the active plan without spending. false spends one use and arms
    /// choosePlanIndex. Either way the pending choice is cleared and the text and team levels are
    /// redrawn.
    /// </summary>
    public void SetPlanCost(bool reset = true)
    {
        if (reset)
        {
            planIndex = -1;
        }
        else
        {
            // Nothing here stops planCost from going below 0; UsePlanCost only offers the
            // confirmation while it is above 0.
            planCost--;
            planIndex = choosePlanIndex;
        }
        choosePlanIndex = -1;

        planText.text = DateFile.instance.SetColoer(planCost <= 0 ? 20002 : 20003, string.Format("{0}×{1}", DateFile.instance.massageDate[757][0], planCost));
        UpdateTeamLevel();
    }

    /// <summary>
    /// Adds value plan uses, clamped at 0, and pulses the label.
    /// </summary>
    void AddPlanCost(int value)
    {
        planCost = Mathf.Max(planCost + value, 0);
        planText.text = DateFile.instance.SetColoer(planCost <= 0 ? 20002 : 20003, string.Format("{0}×{1}", DateFile.instance.massageDate[757][0], planCost));
        // SetUpdate(true) runs the pulse tweens independent of Time.timeScale.
        planText.GetComponent<RectTransform>().DOScale(new Vector3(2.4f, 2.4f, 1f), 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
        planText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(true).SetEase(Ease.OutBack);
    }
    #endregion
    #endregion

    /// <summary>
    /// Only instance is set here, so other scripts can use StorySystem.instance from their own
    /// Start onward.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Display time passed to every event tip in DoStoryEvent.
    /// </summary>
    const int tipsShowTime = 500;

    /// <summary>
    /// Parks the panels at the positions their tweens leave from (menu at y 1000, item window at x
    /// 800) and hides them. It also labels the UI and clears buffs so the first run starts clean.
    /// </summary>
    void Start()
    {
        storySystem.transform.localPosition = new Vector3(0, 0, 0);
        toStoryMenu.transform.localPosition = new Vector3(0, 1000, 0);
        itemWindow.transform.localPosition = new Vector3(800, 0, 0);
        toStoryMenu.SetActive(false);
        storySystem.SetActive(false);
        itemWindow.SetActive(false);

        // Label i takes the i-th '|' field of message 3001, so the message needs at least as many
        // fields as uiNameText has entries.
        for (int i = 0; i < uiNameText.Length; i++)
        {
            uiNameText[i].text = DateFile.instance.massageDate[3001][0].Split('|')[i];
        }
        useItemButton.gameObject.SetActive(false);
        removeItemButton.gameObject.SetActive(false);
        ResetStoryBuff();
    }

    /// <summary>
    /// Keeps the terrain images in step with the scrolled map each frame and lets Space trigger a
    /// roll.
    /// </summary>
    void Update()
    {
        // The image cells live under storyImageHolder, outside the grid, so copying the grid
        // holder's position keeps the art aligned with the slots.
        storyImageHolder.localPosition = storyMapHolder.localPosition;

        if (Input.GetKeyDown(KeyCode.Space))
        {
            SotryDiskRotation();
        }
    }

    /// <summary>
    /// planIndex is the armed resource index or -1, and is read by UpdateTeamLevel and
    /// DiskRotationDone. choosePlanIndex holds the pending choice between UsePlanCost and
    /// SetPlanCost(false).
    /// </summary>
    int planIndex = -1;
    int choosePlanIndex = -1;
}
