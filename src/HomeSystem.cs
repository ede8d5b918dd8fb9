/*
 * Runs the home screen: opening and closing it over the world map, listing the player's homes,
 * laying out the tile grid of one home, and opening the building panel for a tile. ShowHomeSystem
 * resets the selected part, place and tile to -1, hides other UI, and starts HomeSystemOpend.
 * After 0.25 seconds that coroutine runs the two-argument ShowHomeSystem overload and then opens
 * the building panel. MakeHomeMap records the displayed home in homeMapPartId and homeMapPlaceId,
 * and UpdateHomePlace and UpdatePlaceSize ignore calls for any other home. All tile data comes
 * from DateFile.instance.homeBuildingsDate, keyed by part, place and tile index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class HomeSystem : MonoBehaviour
{
    public static HomeSystem instance;
    /// <summary>
    /// All three selection fields are set to -1 when the home screen opens; MakeHomeMap later fills
    /// in the part and place, and ShowBuildingWindow fills in the tile index.
    /// </summary>
    public int homeMapPartId;	//选中的地块的偏移
    public int homeMapPlaceId;	//选中的地块的ID
    public int homeMapbuildingIndex;//选中的家园建筑的偏移

    public Button homeSystemButton;
    public GameObject homeSystem;

    public RectTransform buildingWindow;
    public Text[] uiTitles;
    public ToggleGroup buildingTypHolder;
    public GameObject[] buildingTyp;
    public RectTransform homeListHolder;
    public GameObject listHome;
    public RectTransform homeMapHolder;
    public HomeBuilding[] allHomeBulding;
    /// <summary>
    /// Guards ShowHomeSystem, so a second call while the screen is shown does nothing.
    /// </summary>
    bool isShowHomeSystem = false;
    /// <summary>
    /// True from the moment the building panel starts sliding in until its slide-out tween
    /// completes; ShowBuildingWindow returns early while it is set.
    /// </summary>
    public bool buildingWindowOpend = false;
    int buildingId;

    public RectTransform buildingMassageWindow;
    public Text buildingName;
    public Text buildingMassage;
    public Image buildingImage;
    public Text buildingState;
    public Text needTimeText;
    public Text buildingLevelText;
    public Text buildingLevelUPText;
    public Text buildingLevelMoveText;
    public Text buildingNeedResourceText;
    public Text warehouseSizeText;
    public Text buildingHpText;
    public int maxBuildingHp = 10;
    public GameObject templeWindowButton;
    public GameObject openStudyWindowButton;
    public GameObject openMakeWindowButton;
    public GameObject showQuquBoxButton;
    public GameObject warehouseButton;
    public GameObject stopRemoveButton;
    public int makeTyp = 0;
    public Text makButtonText;
    public Text makeStateText;

    public GameObject studyWindow;
    public GameObject templeBack;
    public GameObject gongfaBack;
    public GameObject shopMassageImage;
    public GameObject shopBootyIcon;
    public Transform shopMassageHolder;
    public Transform shopBootyHolder;
    public Scrollbar shopMassageScrollbar;
    public int studySkillTyp = 0;
    int scrollbarChange = 0;
    const int maxShopLevel = 600;
    /// <summary>
    /// Copied from index 12 of the chosen tile's data in ShowBuildingWindow; a positive value makes
    /// toggle 4 the default tab instead of toggle 0.
    /// </summary>
    int shopMassageSize = 0;

    public GameObject[] needResource;
    public Text[] needResourceText;
    public Transform itemHolder;
    public Text newBuildingNameText;
    public Text newBuildingMassage;
    public Text newNeedTimeText;
    public Text haveMenpowerText;
    public Text needMenpowerText;
    public Text useMenpowerText;
    public Button useMenpowerUpButton;
    public Button useMenpowerDownButton;
    public Transform useMenpowerIconHolder;
    public Button canBuildingButton;
    int useItemId = 0;
    /// <summary>
    /// Fields ending in 1 go with the new-building panel references above, those ending in 2 with
    /// the upgrade panel, and those ending in 3 with the removal panel.
    /// </summary>
    int needManpower1 = 0;
    int useMenpower1;
    bool bildingIdOk1 = false;
    bool resourceOk1 = false;
    bool menpowerOk1 = false;
    bool buildingSizeOk1 = false;
    bool onBuildingOk1 = false;
    bool canBuildingOk1 = false;
    int buildingTime1 = 0;
    Dictionary<int, int> _needResource1;

    public GameObject[] buildingUpNeedResource;
    public Text[] buildingUpNeedResourceText;
    public Text buildingUpNameText;
    public Text buildingUpMassage;
    public Text buildingUpNeedTimeText;
    public Text buildingUpHaveMenpowerText;
    public Text buildingUpNeedMenpowerText;
    public Text buildingUpUseMenpowerText;
    public Button buildingUpUseMenpowerUpButton;
    public Button buildingUpUseMenpowerDownButton;
    public Transform buildingUpUseMenpowerIconHolder;
    public Button buildingUpCanBuildingButton;
    public Text levelChanageText;
    int needManpower2 = 0;
    int useMenpower2;
    bool bildingIdOk2 = false;
    bool bildingLevelOk2 = false;
    bool resourceOk2 = false;
    bool menpowerOk2 = false;
    int buildingTime2 = 0;
    Dictionary<int, int> _needResource2;

    public GameObject[] buildingRemoveGetResource;
    public Text[] buildingRemoveGetResourceText;
    public Text buildingRemoveNameText;
    public Text buildingRemoveMassage;
    public Text buildingRemoveNeedTimeText;
    public Text buildingRemoveHaveMenpowerText;
    public Text buildingRemoveNeedMenpowerText;
    public Text buildingRemoveUseMenpowerText;
    public Button buildingRemoveUseMenpowerUpButton;
    public Button buildingRemoveUseMenpowerDownButton;
    public Transform buildingRemoveUseMenpowerIconHolder;
    public Button buildingRemoveCanBuildingButton;
    public Text levelRemoveText;
    int needManpower3 = 0;
    int useMenpower3;
    bool menpowerOk3 = false;
    int buildingTime3 = 0;
    Dictionary<int, int> _needResource3;

    public int removeTyp = 0;
    public Toggle[] removeToggle;

    public ActorFace homeActorFace;
    public GameObject workingActor;
    public GameObject buildingSkillIcon;
    public GameObject noActorBack;
    public GameObject actorFaceBack;
    public Text actorName;
    public Text actorGoodness;
    public Text actorMood;
    public Text actorFavor;
    public Text actorSamsara;
    public Text actorAge;
    public Text actorHealth;
    public Image actorHealthBar;
    public Text skillLevelText;
    public GameObject actorListWindow;
    public Transform listActorsHolder;
    public GameObject listActor;
    public Button canChanageActorButton;
    public Button removeActorButton;
    public GameObject skillTypBack;
    public GameObject favorChangeBack;
    public Text buildingPctNameText;
    public Text favorChangeText;
    public Image favorBar1;
    public Image favorBar2;
    public GameObject favorBack;
    public GameObject samsaraBack;
    public Image buildingPctBar;
    List<int> newActorList;
    int workingActorId;

    public Text buildingMassageText;
    public Text[] studyWindowName;
    public Text studyVauleText;
    public Text[] mianActorAgeText;
    public Image ageLevelBar;
    public RectTransform ageLevelBack;
    public ActorFace mianActorFace;
    public Text actorGenerationText;
    public Text actorNameText;
    public Text genderText;
    public Text charmText;
    public Text healthText;
    public Image healthBar;
    public Transform studyActorHolder;
    public GameObject studyActor;
    public RectTransform setStudyWindow;
    public Image setStudyWindowMask;
    public Transform gongFaHolder;
    public GameObject studygongFa;
    public Transform gongFaListHolder;
    public Button setGongFaButton;
    public Transform[] baseMianActorGongFa;
    public RectTransform SkillStudyWindow;
    public Toggle gongFaStudyToggle;
    public Toggle skillStudyToggle;
    public Transform[] baseMianActorSkill;
    public Transform skillListHolder;
    public Transform skillHolder;
    public GameObject studySkill;
    public Image gongFaBackImage;
    public Image skillBackImage;
    public RectTransform[] studyWindowImage;
    public RectTransform[] studyWindowBack;
    int chooseStudyId = 0;
    public GameObject gongFaBaseBack;
    public Button gongFaLevelUpButton;
    public RectTransform gongFaLevel;
    public Text gongFaLevelBarText;
    public Image gongFaLevelBar;
    public Text gongFaNeedCostText;
    public Text gongFaTypText;
    public Text actorLevelText;
    public Text needLevelText;
    public Text gongFaNameText;
    public Text gongFaLevelText;
    public Text gongFaFLevelText;
    public GameObject gongFaIcon;
    public GameObject[] gongFaLevelParts;
    public Button removeGongFaButton;

    public Text[] levelUPNameText;
    public Button removeLevelUPButton;
    public Button StartLevelUPButton;
    public GameObject LevelUPBaseBack;
    public Text levelUPHpText;
    public Text levelUPSpText;
    public Image levelUPHpBar;
    public Image levelUPSpBar;
    public Text levelUPTypText;
    public Text levelUPSizeText;
    public Text levelUPUseExpText;
    public Text levelUPActorLevelText;
    public Text levelUPNeedLevelText;
    public GameObject levelUPIcon;
    public Text levelUPName;
    public Text levelUPLevelText;
    public Text levelUPFLevelText;

    public GameObject readBookBaseBack;
    public GameObject readBookIcon;
    public Text readBookName;
    public Text readBookLevelText;
    public Text readBookFLevelText;
    public Text[] pageNameText;
    public Image[] pageIcon;
    public Text[] readedPageText;
    public Text readTurnText;
    public Text bookTypText;
    public Text actorIntText;
    public Text needIntText;
    public Button startReadBookButton;
    public Button removeReadBookButton;
    public GameObject bookWindow;
    public Transform bookHolder;
    public GameObject bookIcon;
    public Button chooseBookButton;
    public Image setBookWindowMask;

    int[] cacheCalcBaseNeed;
    readonly int skillUpUseTime = 1;
    bool cacheCalcResourceUPValue = false;
    int studyActorId = 0;
    int studyChooseTyp = 0;
    int studySkillId = 0;
    public int levelUPSkillId = 0;
    public int useValue = 0;
    int studyTyp = 0;
    int studyIndex = 0;
    int chooseStudyValue = 0;
    public GameObject skillView;
    public GameObject skillNames;
    public Transform[] baseHomeActorSkill;
    public GameObject[] skillViewSizeButton;
    public GameObject[] homeViewSizeButton;
    public Transform[] skillLevelTexts;
    public Transform[] skillNameTexts;
    public int readBookId = 0;

    public GameObject newBuildingWindowBack;
    public GameObject buildingUPWindowBack;
    public GameObject removeBuildingWindowBack;
    public GameObject shopWindowBack;

    public void ShowHomeSystem(bool baseHome)
    {
        // While the player is moving, the call is dropped entirely and the guard flag is left
        // untouched, so a later call can still open the screen.
        if(DateFile.instance.playerMoveing)
        {

        }
        else if(!isShowHomeSystem)
        {
            // Set first, so repeated calls during the delayed open below are ignored.
            isShowHomeSystem = true;
            homeMapPartId = -1;
            homeMapPlaceId = -1;
            homeMapbuildingIndex = -1;
            if(skillView.activeSelf)ShowSkillView();
            TipsWindow.instance.showTipsTime = -100;
            if(StorySystem.instance.itemWindowIsShow)StorySystem.instance.CloseItemWindow();
            if(StorySystem.instance.toStoryIsShow)StorySystem.instance.ClossToStoryMenu();
            // Passes false to the story, mini map, place-choice and place-actor UI moves;
            // CloseHomeSystem passes true again for the mini map and place-choice ones.
            UIMove.instance.StoryUimove(false);
            UIMove.instance.MiniMapUimove(false);
            UIMove.instance.ChoosePlaceUimove(false);
            UIMove.instance.PlaceActorUimove(false);
            // The screen is built in a coroutine after a 0.25-second delay, so this method returns
            // at once and the tutorial handling below runs before the screen exists.
            StartCoroutine(HomeSystemOpend(baseHome, 0.25f));
            // Only tutorial steps 203 and 400 react to opening the home screen; any other step
            // value is left alone.
            if(DateFile.instance.teachingOpening > 0)
            {
                switch(DateFile.instance.teachingOpening)
                {
                    case 203:
                        Teaching.instance.RemoveTeachingWindow(5);
                        Teaching.instance.SetTeachingWindow(6);
                        List<int> items = new List<int>(ActorMenu.instance.GetActorItems(DateFile.instance.MianActorID(), 0).Keys);
                        // The keys of the main actor's item dictionary are checked, and window 8
                        // replaces window 7 only when both ids are present.
                        if(items.Contains(5003) && items.Contains(1000002))
                        {
                            Teaching.instance.SetTeachingWindow(8);
                        }
                        else
                        {
                            Teaching.instance.SetTeachingWindow(7);
                        }
                        break;
                    case 400:
                        Teaching.instance.RemoveTeachingWindow(0);
                        Teaching.instance.SetTeachingWindow(1);
                        Teaching.instance.SetTeachingWindow(2);
                        break;
                }
            }
        }
    }
    IEnumerator HomeSystemOpend(bool baseHome, float waitTime) 
    {
        // WaitForSeconds follows Time.timeScale, unlike the panel tweens, which use
        // SetUpdate(true) and keep running when time is paused.
        yield return new WaitForSeconds(waitTime);
        yield return ShowHomeSystem(0, baseHome);
        // For the base home the panel opens on tile 0 of the current part and place selection.
        // Otherwise it opens on tile 0 of the first list entry, whose HomeListName holds the part
        // and place as strings that are parsed here.
        if(baseHome)
        {
            ShowBuildingWindow(homeMapPartId, homeMapPlaceId, 0);
        }
        else
        {
            HomeListName homeListName = homeListHolder.GetChild(0).GetComponent<HomeListName>();
            ShowBuildingWindow(int.Parse(homeListName.homeIndexs[0]), int.Parse(homeListName.homeIndexs[1]), 0);
        }
    }
    public void CloseHomeSystem()
    {
        TipsWindow.instance.showTipsTime = -100;
        UIMove.instance.HomeListUimove(false);
        // Removes the list entries, slides the list out and hides the home root, and only then
        // re-shows the world map holder.
        RemoveHomeList();
        if(skillView.activeSelf)ShowSkillView();
        homeSystem.SetActive(false);
        DateFile.instance.UpdateHomeMapShow();
        WorldMapSystem.instance.worldMapSystemHolder.gameObject.SetActive(true);
        UIMove.instance.MiniMapUimove(true);
        UIMove.instance.ChoosePlaceUimove(true);
        // Refreshes place actors for whatever part and place the world map still has chosen.
        WorldMapSystem.instance.UpdatePlaceActor(WorldMapSystem.instance.choosePartId, WorldMapSystem.instance.choosePlaceId);
        // On closing, tutorial steps 203 and 400 change windows only when the world map's chosen
        // place id is 12.
        if(DateFile.instance.teachingOpening > 0)
        {
            switch(DateFile.instance.teachingOpening)
            {
                case 203:
                    if(WorldMapSystem.instance.choosePlaceId == 12)
                    {
                        Teaching.instance.SetTeachingWindow(5);
                        Teaching.instance.RemoveTeachingWindow(7);
                        Teaching.instance.RemoveTeachingWindow(8);
                    }
                    break;
                case 400:
                    if(WorldMapSystem.instance.choosePlaceId == 12)
                    {
                        Teaching.instance.SetTeachingWindow(0);
                    }
                    break;
            }
        }
    }
    void OpenBuildingWindow()
    {
        TipsWindow.instance.showTipsTime = -100;
        // The mask is shown before the panel activates, and the panel slides to x 20 over 0.2
        // seconds. SetUpdate(true) makes the tween ignore Time.timeScale.
        YesOrNoWindow.instance.ShwoWindowMask(buildingWindow, true, 0.75f, 0.2f, false);
        buildingWindow.gameObject.SetActive(true);
        buildingWindow.DOAnchorPosX(20, 0.2f).SetEase(Ease.Linear).SetUpdate(true);
        buildingWindowOpend = true;
    }
    public void CloseBuildingWindow()
    {
        TipsWindow.instance.showTipsTime = -100;
        // The panel slides to x 1800. The flag is cleared and the mask removed only in OnComplete,
        // so ShowBuildingWindow still refuses to open during the 0.2-second slide-out.
        buildingWindow.DOAnchorPosX(1800, 0.2f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(()=>
        {
            buildingWindow.gameObject.SetActive(false);
            buildingWindowOpend = false;
            YesOrNoWindow.instance.ShwoWindowMask(buildingWindow, false, 0.75f, 0.2f, false);
        });
    }
    public void ShowBuildingWindow(int partId, int placeId, int buildingIndex)
    {
        // Ignored while the panel is open or still sliding out.
        if(buildingWindowOpend)return;
        OpenBuildingWindow();
        homeMapbuildingIndex = buildingIndex;
        // Index 0 of a tile's data keys basehomePlaceDate. Column 31 of that row lists, separated
        // by '|', the tab toggles this building offers; for example, "0|2|3" enables toggles 0, 2
        // and 3.
        int[] homeBuildingDate = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
        string[] typArray = DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][31].Split('|');
        shopMassageSize = homeBuildingDate[12];
        // The group is cleared first, so only the default tab ends up on: toggle 4 when
        // shopMassageSize is positive, otherwise toggle 0.
        buildingTypHolder.SetAllTogglesOff();
        buildingTyp[shopMassageSize > 0 ? 4 : 0].GetComponent<Toggle>().isOn = true;
        // The loop starts at 1, so toggle 0 is never hidden here, while every other toggle stays
        // hidden unless column 31 names it.
        for (int i = 1; i < buildingTyp.Length; i++)
        {
            buildingTyp[i].SetActive(false);
        }
        for(int i = 0; i < typArray.Length;i++)
        {
            buildingTyp[int.Parse(typArray[i])].SetActive(true);
            // Toggle 2 is disabled when index 1 of the tile data has reached the cap in column 1
            // of the building row, or when any of indices 3 to 6 is positive. For example, with a
            // cap of 5, a value of 5 disables it.
            if(int.Parse(typArray[i]) == 2)
            {
                if(homeBuildingDate[1] >= int.Parse(DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][1]) || 
                homeBuildingDate[3] > 0 || homeBuildingDate[4] > 0 || homeBuildingDate[5] > 0 || homeBuildingDate[6] > 0)
                {
                    buildingTyp[int.Parse(typArray[i])].GetComponent<Toggle>().interactable = false;
                }
                else
                {
                    buildingTyp[int.Parse(typArray[i])].GetComponent<Toggle>().interactable = true;
                }
            }
            // Toggle 3 ignores the cap and is disabled only by a positive value at indices 3 to 6.
            if(int.Parse(typArray[i]) == 3)
            {
                if(homeBuildingDate[3] > 0 || homeBuildingDate[4] > 0 || homeBuildingDate[5] > 0 || homeBuildingDate[6] > 0)
                {
                    buildingTyp[int.Parse(typArray[i])].GetComponent<Toggle>().interactable = false;
                }
                else
                {
                    buildingTyp[int.Parse(typArray[i])].GetComponent<Toggle>().interactable = true;
                }
            }
        }
        // Tabs are settled before GetBuildingMassage and GetItem fill the panel.
        GetBuildingMassage();
        GetItem();
    }
    public void RestMapView()
    {
        // Tweens back to the origin over 0.3 seconds only when the map has been dragged away from
        // it; without SetUpdate, this tween follows Time.timeScale.
        if(Mathf.Abs(homeMapHolder.localPosition.x) > 0 || Mathf.Abs(homeMapHolder.localPosition.y) > 0)
        {
            homeMapHolder.DOLocalMove(new Vector3(0,0,0), 0.3f);
        }
    }

    void SetHomeList()
    {
        // Entries are added only after the old ones are queued for destruction.
        RemoveHomeList();
        GameObject singleObj = null;
        List<int> homeParts = new List<int>(DateFile.instance.baseHomeDate.Keys);
        for (int j = 0; j < homeParts.Count; j++)
        {
            int homePart = homeParts[j];
            List<int> homePlaces = new List<int>(DateFile.instance.baseHomeDate[homePart].Keys);
            for (int i = 0; i < homePlaces.Count; i++)
            {
                int homePlace = homePlaces[i];
                // Places whose baseHomeDate value is 0 get no entry.
                if(DateFile.instance.baseHomeDate[homePart][homePlace] == 0)
                {
                    continue;
                }
                GameObject single = Instantiate(listHome, Vector3.zero, Quaternion.identity);
                single.transform.SetParent(homeListHolder, false);
                // The name encodes part and place, and UpdateHomeSize looks the entry up by this
                // exact string, so both formats must match.
                single.name = string.Format("ListHome,{0},{1}", homePart, homePlace);
                single.transform.Find("ListHomeNameText").GetComponent<Text>().text = DateFile.instance.GetNewMapDate(homePart, homePlace, 0);
                single.transform.Find("ListHomeFavorText").GetComponent<Text>().text = GetListHomeFavor(homePart,homePlace).ToString();
                // Shows the built-tile count over the cap; for example, 3 counted tiles with a
                // favor of 23 give "3/12".
                single.transform.Find("ListHomeSizeText").GetComponent<Text>().text = string.Format("{0}/{1}", GetNowBuilding(homePart,homePlace), GetMaxBuilding(homePart,homePlace));
                single.GetComponent<Toggle>().group = homeListHolder.GetComponent<ToggleGroup>();
                // A nonzero map column 96 marks the entry to move to the top and select. If
                // several places have one, the last found wins.
                if(int.Parse(DateFile.instance.GetNewMapDate(homePart, homePlace, 96)) != 0)
                {
                    singleObj = single;
                }
            }
        }
        // Toggles are switched on only after every entry has joined the ToggleGroup, so the group
        // keeps a single entry selected.
        if(singleObj != null)
        {
            singleObj.transform.SetSiblingIndex(0);
            singleObj.GetComponent<Toggle>().isOn = true;
        }
        else
        {
            homeListHolder.GetChild(0).GetComponent<Toggle>().isOn =true;
        }
    }
    void SetMapChooseList()
    {
        RemoveHomeList();
        int homePart = WorldMapSystem.instance.choosePartId;
        int homePlace = WorldMapSystem.instance.choosePlaceId;
        int favorValue = GetListHomeFavor(homePart,homePlace);
        GameObject single = Instantiate(listHome, Vector3.zero, Quaternion.identity);
        single.transform.SetParent(homeListHolder, false);
        single.name = string.Format("ListHome,{0},{1}", homePart, homePlace);
        single.transform.Find("ListHomeNameText").GetComponent<Text>().text = DateFile.instance.GetNewMapDate(homePart, homePlace, 0);
        single.transform.Find("ListHomeFavorText").GetComponent<Text>().text = favorValue.ToString();
        single.transform.Find("ListHomeSizeText").GetComponent<Text>().text = string.Format("{0}/{1}", GetNowBuilding(homePart, homePlace), GetMaxBuilding(homePart, homePlace));
        single.GetComponent<Toggle>().group = homeListHolder.GetComponent<ToggleGroup>();
        single.GetComponent<Toggle>().isOn = true;
    }
    void RemoveHomeList()
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink while the
        // loop runs and every child is visited. Until then, the old entries still count as
        // children.
        for(int i = 0; i < homeListHolder.childCount;i++)
        {
            Destroy(homeListHolder.GetChild(i).gameObject);
        }
    }
    public void UpdateHomeSize(int partId, int PlaceId)
    {
        // The entry for partId and PlaceId must already be in the list, since the result of the
        // first Find is used without a check.
        homeListHolder.Find(string.Format("ListHome,{0},{1}", partId, PlaceId))
        .Find("ListHomeSizeText").GetComponent<Text>().text = string.Format("{0}/{1}", GetNowBuilding(partId, PlaceId), GetMaxBuilding(partId, PlaceId));
    }
    int GetNowBuilding(int partId, int placeId)
    {
        int result = 0;
        List<int> places = new List<int>(DateFile.instance.homeBuildingsDate[partId][placeId].Keys);
        for (int i = 0; i < places.Count; i++)
        {
            int buildingIndex = places[i];
            int[] place = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
            if(place[2] == 1)
            {
                result++;
            }
        }
        return result;
    }
    int GetMaxBuilding(int partId, int placeId)
    {
        int favorNumber = GetListHomeFavor(partId,placeId);
        return Mathf.Max(0,favorNumber / 5 + (favorNumber > 0 ? 8 : 0));
    }
    public int GetListHomeFavor(int partId, int placeId)
    {
        // Starts from the global homeFavorAdd, then adds each built tile's share.
        int result = DateFile.instance.homeFavorAdd;
        List<int> places = new List<int>(DateFile.instance.homeBuildingsDate[partId][placeId].Keys);
        for (int i = 0; i < places.Count; i++)
        {
            int buildingIndex = places[i];
            int[] place = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
            // Only tiles with a building id above 0 contribute: the factor in column 7 of their
            // row times index 1 of the tile data.
            if(place[0] > 0)
            {
                // Convert.ToInt32 on a float rounds to the nearest integer, with ties going to
                // even. A factor of 1.5 gives 4.5 → 4 for a value of 3, and 7.5 → 8 for a value of
                // 5.
                result += System.Convert.ToInt32(float.Parse(DateFile.instance.basehomePlaceDate[place[0]][7]) * place[1]);
            }
        }
        // Clamped to zero, so a negative homeFavorAdd or negative factors never yield a negative
        // favor or cap.
        return Mathf.Max(0, result);
    }

    public void MakeHomeMap(int partId, int placeId)
    {
        // Set first so that UpdateHomePlace and UpdatePlaceSize, which only act on the displayed
        // home, accept the calls below.
        homeMapPartId = partId;
        homeMapPlaceId = placeId;
        // Map column 32 is the grid's side length; a value of 5 gives 25 tiles laid out 5 by 5
        // through the layout constraint.
        int mapSize = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 32));
        int placeSize = mapSize * mapSize;
        // Map column 34 indexes the background sprite array.
        int mapStyle = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 34));
        homeSystem.GetComponent<Image>().sprite = GetSprites.instance.homeMapBack[mapStyle];
        homeMapHolder.GetComponent<GridLayoutGroup>().constraintCount = mapSize;
        List<int> homePlaces = new List<int>(DateFile.instance.homeBuildingsDate[partId][placeId].Keys);
        for(int i = 0; i < allHomeBulding.Length; i++)
        {
            // Pooled slots beyond side × side are hidden, so the pool must hold at least as many
            // slots as the largest map.
            if(i > placeSize - 1)
            {
                allHomeBulding[i].gameObject.SetActive(false);
                continue;
            }
            // Slot i takes the i-th key in dictionary enumeration order, so the home needs at
            // least side × side entries.
            int buildingIndex = homePlaces[i];
            allHomeBulding[i].gameObject.SetActive(true);
            allHomeBulding[i].name = string.Format("HomeMapPlace,{0},{1},{2}", partId, placeId, buildingIndex);
            allHomeBulding[i].UpdateBack();
            // UpdateHomePlace indexes the pool by the key rather than the slot, so slot i and key
            // i must coincide for the right slot to refresh.
            UpdateHomePlace(partId, placeId, buildingIndex);
        }
        UpdatePlaceSize(partId, placeId);
    }
    public void UpdateHomePlace(int partId, int placeId, int buildingIndex)
    {
        // Calls for a home other than the displayed one are dropped, so callers may report changes
        // for any home.
        if(partId != homeMapPartId || placeId != homeMapPlaceId)return;
        allHomeBulding[buildingIndex].UpdateBuilding();
    }
    public void UpdateHomeAllPlace(int partId, int placeId)
    {
        int mapSize = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 32));
        int placeSize = mapSize * mapSize;
        List<int> homePlaces = new List<int>(DateFile.instance.homeBuildingsDate[partId][placeId].Keys);
        for(int i = 0; i < allHomeBulding.Length; i++)
        {
            if(i > placeSize - 1)
            {
                break;
            }
            int buildingIndex = homePlaces[i];
            UpdateHomePlace(partId, placeId, buildingIndex);
        }
        UpdatePlaceSize(partId, placeId);
    }
    public void UpdatePlaceSize(int partId, int placeId)
    {
        if(partId != homeMapPartId || placeId != homeMapPlaceId)return;
        // A nonzero baseHomeDate marks this place as a base home, which is what lets empty tiles
        // become buildable.
        bool isBaseHome = DateFile.instance.baseHomeDate[partId][placeId] != 0;
        Dictionary<int, int[]> nowPlaceDates = DateFile.instance.homeBuildingsDate[partId][placeId];
        List<int> places = new List<int>(nowPlaceDates.Keys);
        for (int i = 0; i < places.Count; i++)
        {
            int buildingIndex = places[i];
            int[] place = nowPlaceDates[buildingIndex];
            bool buildingOk = false;
            bool placeExtendOk = false;
            // A built tile always shows its place image, but its button only in a base home or
            // when index 2 equals 3.
            if(place[0] > 0)
            {
                placeExtendOk = true;
                if(isBaseHome || place[2] == 3)
                {
                    buildingOk = true;
                }
            }
            else
            {
                // Neighbors come from GetBuildingNeighbor with argument 2, and ids missing from
                // the dictionary are skipped.
                List<int> nieghbors = new List<int>(GetBuildingNeighbor(partId, placeId, buildingIndex, 2));
                foreach (int nieghbor in nieghbors)
                {
                    if(nowPlaceDates.ContainsKey(nieghbor))
                    {
                        int[] neighborDate = nowPlaceDates[nieghbor];
                        // An empty tile opens only in a base home and only next to a built tile
                        // whose index 2 is positive. For example, a tile beside one with index 2
                        // equal to 1 gets both its button and image.
                        if(isBaseHome && neighborDate[0] > 0 && neighborDate[2] > 0)
                        {
                            placeExtendOk = true;
                            buildingOk = true;
                        }
                    }
                }
            }
            // Indexed by key, under the same key-equals-slot rule as UpdateHomePlace.
            allHomeBulding[buildingIndex].buildingButton.SetActive(buildingOk);
            allHomeBulding[buildingIndex].placeImage.gameObject.SetActive(placeExtendOk);
        }
    }
}
