/*
 * Moves the player over a square grid of map places and runs the menus tied to the chosen place. A
 * move to another part goes MoveToMap (stores the request in the s-fields and may raise a yes/no
 * window), then StartMoveToNewMap, then MapMoveing or LoadingMap, then StartMove, which rebuilds
 * the grid and hands off to MoveToPlace. A step inside a part goes through MoveToChoosePlace,
 * started by a second click on a cell, by the WASD or arrow keys read in Update, or by DoPathMove
 * walking the route that UpdateMovePath builds. DateFile.instance.doMapMoveing and playerMoveing
 * act as locks: while set, new move requests return early. The choose world, part and place fields
 * are shared by the place menu, the actor list, the work window, time work, manpower work and the
 * two map healing actions.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class WorldMapSystem : MonoBehaviour
{
    /// <summary>
    /// Set to this component in Awake, so the system can be reached without holding a reference.
    /// </summary>
    public static WorldMapSystem instance;
    /// <summary>
    /// Countdown state for MapMoveing: moveNeedTime counts up from 0 to maxMoveNeedTime, which
    /// StartMoveToNewMap takes from element 0 of GetMoveTime.
    /// </summary>
    int maxMoveNeedTime = 0;
    int moveNeedTime = 0;
    /// <summary>
    /// Cost array of the last MoveToPlace call, in the layout GetMoveTime returns; ChangeMoveNeed
    /// reads index 0 as time and indexes 1 and 2 as amounts taken from resources 5 and 6.
    /// </summary>
    public int[] moveNeed = new int[2];
    public bool moveNoNeed = false;
    /// <summary>
    /// Guard for RestMapView: set while its re-centering tween runs and cleared in the tween's
    /// OnComplete, so overlapping calls return early.
    /// </summary>
    bool mapViewMoveing = false;
    public Transform worldMapSystemHolder;
    public Transform worldMapView;
    public Transform worldMapPlaceHolder;
    public GameObject worldMapPlayer;
    public GameObject mianPlaceImage;
    public GameObject xxEnemyFace;
    /// <summary>
    /// Written by GetActorXY: the holder's local position that puts the centre of the given cell at
    /// the view's origin.
    /// </summary>
    float playerX;
    float playerY;
    /// <summary>
    /// Cells next to the player's place, from GetWorldMapNeighbor with a last argument of 0. They
    /// decide whether a second click walks straight to a cell and what isSameAndNeighbor the actor
    /// entries get.
    /// </summary>
    public List<int> playerNeighbor = new List<int>();
    /// <summary>
    /// Pool of grid cells. MakeWorldMap activates the first cellNumber² of them and hides the rest;
    /// other methods index the array directly by place id.
    /// </summary>
    public WorldMapPlace[] worldMapPlaces;
    /// <summary>
    /// The s-fields hold the pending cross-map request saved by MoveToMap, so StartMoveToNewMap and
    /// MapMoveing can resume it later without arguments; ChangeMoveNeed raises sEventId once and
    /// resets it to 0.
    /// </summary>
    int sWorldId;
    int sPartId;
    int sPlaceId;
    int sEventId;
    bool sShowLoading;
    bool sNoNeed;
    //小地图
    public Text mapMoveNameText;
    public GameObject mapMoveWindow;
    public Image moveTimeBar;
    public RectTransform moveIcon;
    public Text moveTimeText;
    public Text fromPlaceText;
    public Text toPlaceText;
    public Image fromPlaceImage;
    public Image ToPlaceImage;
    public Button showPartMapButton;
    /// <summary>
    /// True only while the part window slides in; the tween's OnComplete clears it, so it blocks
    /// repeated opens during the animation and not while the window stays open.
    /// </summary>
    bool isShowPartWorldMap = false;
    public GameObject partWorldMapWindow;
    public RectTransform partWorldView;
    public GameObject[] miniPartMapBaseImage;
    public GameObject[] miniPartMapSetImage;
    public GameObject[] miniPartMapEnemyImage;
    public GameObject[] stationIcon;
    /// <summary>
    /// World currently drawn in the part window, -1 until the window is first filled;
    /// UpdateWorldToggle skips the redraw when asked for the same world.
    /// </summary>
    public int miniShowWorldId = -1;
    public Image[] miniPartMapImage;
    public Text[] miniPartNameText;
    public Text worldMapNameText;
    public GameObject[] partButton;//小地图各地块选择按钮
    public Text worldName;//地块选择界面，世界名
    public Toggle[] placeToggles;//地块选择界面，世界选择；
    public GameObject[] worldMapPlayerSet;//地块选择界面，当前世界；
    public GameObject[] partNameBack;
    public Text[] partNameText;//当前世界界面，地块名
    public Transform[] enemySizeIconHolder;
    public Transform[] allPartValueIconHolder;
    public GameObject[] partDangeImage;
    public Text[] allPartValueText;//当前世界界面，据点稀有度
    //地图移动
    public GameObject movePathIcon;
    /// <summary>
    /// True while a stepwise walk along movePath may go on. It is cleared by a mouse click in
    /// Update, by ShowChoosePlaceMenu, by ShowPartWorldMapWindow, by lack of day time, or by
    /// reaching the end of the route.
    /// </summary>
    public bool startPathMove = false;
    /// <summary>
    /// Whether the last DoPathMove step actually started; MoveToChoosePlace returns false when
    /// blocked, which ends the walk.
    /// </summary>
    bool doPathMoveing = false;
    /// <summary>
    /// Destination of the drawn route, or -1 when no route is drawn; PlayerMoveDone rebuilds the
    /// route toward it after every step.
    /// </summary>
    public int targetPlaceId = -1;
    /// <summary>
    /// Route from Pathfinding.FindPath; DoPathMove takes movePath[0] as the next cell.
    /// emptyMovePath is the shared empty list assigned when the route is cleared.
    /// </summary>
    List<Node> movePath = new List<Node>();
    List<Node> emptyMovePath = new List<Node>();
    /// <summary>
    /// Route marker objects, all destroyed at the start of each UpdateMovePath.
    /// </summary>
    List<GameObject> movePathObject = new List<GameObject>();
    /// <summary>
    /// Key latch set by Update before GetMoveKey runs and cleared by GetMoveKey before it returns.
    /// </summary>
    bool moveButtonDown = false;
    //选择地格弹出菜单
    public int chooseWorldId;
    public int choosePartId;
    public int choosePlaceId;
    /// <summary>
    /// Image of the chosen cell. ShowChoosePlaceMenu compares it together with the ids to tell a
    /// second click on the same cell from a new selection.
    /// </summary>
    public Transform choosePlace;
    public GameObject choosePlaceAnim;
    public Button lookToChoosePlaceButton;
    public Button openToStoryButton;
    public Button inToPlaceHomeButton;
    public Button showGongFaTreeButton;
    /// <summary>
    /// Makes sure UIMove.ChoosePlaceUimove(true) is called once, by whichever of MoveToPlace or
    /// ShowChoosePlaceMenu runs first.
    /// </summary>
    public bool showChoosePlaceButton = false;
    public Button[] mapHealingButton;
    public Text populousText;
    //地格确定人员选择界面
    public Transform actorHolder;
    public GameObject actorIcon;
    public RectTransform movePlaceActorUI;
    public Toggle[] placeActorToggle;
    /// <summary>
    /// Which actor tab is drawn, 1 to 3; each value picks one of the three HaveActor flag sets in
    /// UpdatePlaceActor.
    /// </summary>
    int showPlaceActorTyp = 1;
    //工作弹出菜单
    public RectTransform workWindow;
    public GameObject workTypWindow;
    public GameObject removeWorkButton;
    public Text timeWorkTime;
    public Text useManpowerText;
    public Text workingText;
    public Text workPowerText;
    /// <summary>
    /// Whether the work window is open; StartMove and CloseWorkWindow read and clear it.
    /// </summary>
    public bool workWindowIsShow = false;
    /// <summary>
    /// Guard for LookToChoosePlace, cleared when ShowWorkWindow's slide-in completes.
    /// </summary>
    bool showChossePlace = false;
    public Button[] allworkButton;
    public int chooseWorkTyp = 0;
    /// <summary>
    /// Day time a time work needs (checked in ChooseTimeWork and ShowWorkNeed) and spends (in
    /// EndTimeWork).
    /// </summary>
    readonly int timeWorkNeed = 1;
    public Image workTypImage;
    public Image removeButtonImage;
    public Text workNeedManpowerText;
    public GameObject[] workTimeNeed;
    //时间劳作
    public Image timeWorkBar;
    public GameObject timeWorkWindow;
    public Text timeWorkText;
    public Image timeWorkImage;
    const int getMoneyPower = 5;
    const int getResourcePower = 2;
    public Transform useResourceLevelHolder;
    //去除工作
    int removeWorkPart;
    int removeWorkPlace;
    public Transform doMapHealingWindow;
    public GameObject[] doMapHealingImage;
    public Text[] mapPlaceText;
    public Text[] mapGongText;
    void MakeWorldMap(int worldId, int partId)
    {
        // The value under key 98 of the part data is the grid's side length. It becomes the
        // GridLayoutGroup column constraint, so a side of 5 wraps 25 cells into 5 rows.
        int cellNumber = int.Parse(DateFile.instance.partWorldMapDate[partId][98]);
        int cellNumber2 = cellNumber * cellNumber;
        worldMapPlaceHolder.GetComponent<UnityEngine.UI.GridLayoutGroup>().constraintCount = cellNumber;
        // Slot i gets the i-th key of newWorldDate[partId], in the dictionary's enumeration order.
        List<int> placeList = new List<int>(DateFile.instance.newWorldDate[partId].Keys);
        for (int i = 0; i < worldMapPlaces.Length; i++)//创造地图
        {
            // Slots past cellNumber² are hidden, so a smaller part reuses the same pool.
            if (i > cellNumber2 - 1)
            {
                worldMapPlaces[i].gameObject.SetActive(false);
                continue;
            }
            int placeId = placeList[i];

            worldMapPlaces[i].gameObject.SetActive(true);
            // The comma-separated name carries world, part and place ids.
            worldMapPlaces[i].name = string.Format("WorldMapPlace,{0},{1},{2}", worldId, partId, placeId);
            worldMapPlaces[i].Initialize(placeId);
            //设置角色位置
            if (partId == DateFile.instance.mianPartId && placeId == DateFile.instance.mianPlaceId)
            {
                // The player icon and the selection animation become children of the current
                // place's image; worldPositionStays false places them by their local values inside
                // the cell.
                worldMapPlayer.transform.SetParent(worldMapPlaces[i].GetComponent<WorldMapPlace>().placeImage.transform, false);
                choosePlaceAnim.transform.SetParent(worldMapPlaces[i].GetComponent<WorldMapPlace>().placeImage.transform, false);
            }
        }
    }
    public void UpdateWorldMap()
    {
        // Redraws the images of the first cellNumber² cells of the current part, the ones
        // MakeWorldMap activated.
        int cellNumber = int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][98]);
        int cellNumber2 = cellNumber * cellNumber;
        for (int i = 0; i < cellNumber2; i++)
        {
            worldMapPlaces[i].UpdatePlaceImage();
        }
    }
    public void UpdateWorldMapPlayer()
    {
        int mianActorId = DateFile.instance.MianActorID();
        // Sprite index is actor value 14 minus one, floored at 0, so a value of 1 or less gives
        // index 0.
        int emotion = Mathf.Max(int.Parse(DateFile.instance.GetActorDate(mianActorId, 14,false))-1, 0);
        int weaponId = int.Parse(DateFile.instance.GetActorDate(mianActorId, 311, false));
        // An equipped item (actor key 311, id > 0) whose item value 901 is positive overrides the
        // index with 2 when item value 49 is 0, and with 3 otherwise.
        if (weaponId > 0 && int.Parse(DateFile.instance.GetItemDate(weaponId, 901, true)) > 0)
        {
            emotion = int.Parse(DateFile.instance.GetItemDate(weaponId, 49, true)) == 0 ? 2 : 3;
        }
        worldMapPlayer.GetComponent<Image>().sprite = GetSprites.instance.worldMapPlayerIcon[emotion];
    }

    //世界地图
    public void MoveToMap(int worldId, int partId, int placeId, bool noNeed = false, bool showLoading = true, bool showYesOrNo = true, int eventId = 0)
    {
        // Refuses a new request while a cross-map move is running; StartMoveToNewMap sets the flag
        // and StartMove clears it.
        if (DateFile.instance.doMapMoveing == true)
        {
            return;
        }
        // The request is parked in fields because the confirm window and the coroutines resume it
        // later without arguments.
        sWorldId = worldId;
        sPartId = partId;
        sPlaceId = placeId;
        sEventId = eventId;
        sShowLoading = showLoading;
        sNoNeed = noNeed;
        //地图坐标移动时，需要弹出窗口选择是否移动
        if (showLoading && showYesOrNo)
        {
            // GetMoveTime gives [time, cost against resource 5, cost against resource 6]; the
            // branches below check, in order, a place of -1, the current part's state, then each
            // cost against the main actor's resources.
            int[] allMoveNeedMassageDate = GetMoveTime(worldId, partId);
            if (placeId == -1)
            {

                // A target place of -1 gets a notice window (code -1) from message 157 entry 5,
                // split at '|' into title and text; this branch starts no move.
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[157][5].Split('|')[0], DateFile.instance.massageDate[157][5].Split('|')[1], false);
            }
            else if (DateFile.instance.baseWorldDate[DateFile.instance.mianWorldId][DateFile.instance.mianPartId][0] != 1)
            {
                // When entry 0 of the current part's baseWorldDate isn't 1, the notice from
                // message 157 entry 4 is shown and no move starts.
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[157][4].Split('|')[0], DateFile.instance.massageDate[157][4].Split('|')[1], false);
            }
            else if (allMoveNeedMassageDate[2] > ActorMenu.instance.ActorResource(DateFile.instance.MianActorID())[6])
            {
                // A third cost above the main actor's resource 6 gives a notice and no move.
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[157][2].Split('|')[0], DateFile.instance.massageDate[157][2].Split('|')[1], false);
            }
            else if (allMoveNeedMassageDate[1] > ActorMenu.instance.ActorResource(DateFile.instance.MianActorID())[5])
            {
                // A second cost above the main actor's resource 5 gives the notice from message
                // 201 entry 1.
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[201][1].Split('|')[0], DateFile.instance.massageDate[201][1].Split('|')[1], false);
            }
            else if (allMoveNeedMassageDate[2] > 0)
            {
                // Affordable with a positive third cost. Fragments 1 to 6 of message 157 entry 3
                // are interleaved with the three costs, the destination world and part names, and
                // the place name.
                string massageStr = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}",
                    DateFile.instance.massageDate[157][3].Split('|')[1],
                    DateFile.instance.SetColoer(20005, allMoveNeedMassageDate[0].ToString()),
                    DateFile.instance.massageDate[157][3].Split('|')[2],
                    DateFile.instance.SetColoer(20008, allMoveNeedMassageDate[1].ToString()),
                    DateFile.instance.massageDate[157][3].Split('|')[3],
                    DateFile.instance.SetColoer(20007, allMoveNeedMassageDate[2].ToString()),
                    DateFile.instance.massageDate[157][3].Split('|')[4],
                    DateFile.instance.SetColoer(10002, DateFile.instance.allWorldDate[worldId][0] + DateFile.instance.partWorldMapDate[partId][0]),
                    DateFile.instance.massageDate[157][3].Split('|')[5],
                    DateFile.instance.SetColoer(10003, DateFile.instance.GetNewMapDate(partId, placeId, 0)),
                    DateFile.instance.massageDate[157][3].Split('|')[6]);
                // This window, like the one below, uses code 601, unlike the -1 notices above;
                // fragment 0 of the message is the title.
                YesOrNoWindow.instance.SetYesOrNoWindow(601, DateFile.instance.massageDate[157][3].Split('|')[0], massageStr, false);
            }
            else
            {
                // No third cost: the shorter message 201 entry 0 interleaves fragments 1 to 5 with
                // time, second cost, destination names and place name.
                string massageStr = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                    DateFile.instance.massageDate[201][0].Split('|')[1],
                    DateFile.instance.SetColoer(20005, allMoveNeedMassageDate[0].ToString()),
                    DateFile.instance.massageDate[201][0].Split('|')[2],
                    DateFile.instance.SetColoer(20008, allMoveNeedMassageDate[1].ToString()),
                    DateFile.instance.massageDate[201][0].Split('|')[3],
                    DateFile.instance.SetColoer(10002, DateFile.instance.allWorldDate[worldId][0] + DateFile.instance.partWorldMapDate[partId][0]),
                    DateFile.instance.massageDate[201][0].Split('|')[4],
                    DateFile.instance.SetColoer(10003, DateFile.instance.GetNewMapDate(partId, placeId, 0)),
                    DateFile.instance.massageDate[201][0].Split('|')[5]);
                YesOrNoWindow.instance.SetYesOrNoWindow(601, DateFile.instance.massageDate[201][0].Split('|')[0], massageStr, false);
            }
        }
        else
        {
            // Without loading, or with the confirm turned off, the move starts in this call; Start
            // uses this path with noNeed true and showLoading false.
            StartMoveToNewMap();
        }
    }//中转方法，会生成YesOrNo弹出窗调用StartMoveToNewMap
    public void StartMoveToNewMap()
    {
        // Taken here and released at the end of StartMove; MoveToMap refuses requests while it is
        // set.
        DateFile.instance.doMapMoveing = true;
        // noNeed skips the travel countdown. With loading, the loading scene opens and LoadingMap
        // waits 1 s before StartMove; without it, StartMove runs in this call.
        if (sNoNeed == true)
        {
            if (sShowLoading == true)
            {
                Loading.instance.LoadingScene(-1, 0, false, true, -1, false);
                StartCoroutine(LoadingMap(1, sWorldId, sPartId, sPlaceId, sShowLoading, GetMoveTime(sWorldId, sPartId), sNoNeed));
            }
            else
            {
                StartMove(sWorldId, sPartId, sPlaceId, sShowLoading, GetMoveTime(sWorldId, sPartId), sNoNeed);
            }
        }
        else
        {
            // The countdown starts from the time cost with an empty bar. The travel icon starts at
            // x 0 and MapMoveing slides it to 400 as the bar fills.
            maxMoveNeedTime = GetMoveTime(sWorldId, sPartId)[0];
            moveNeedTime = 0;
            moveTimeBar.fillAmount = 0;
            moveTimeText.text = maxMoveNeedTime.ToString();
            // Both end images come from placeBack, indexed by the place value under key 83 of the
            // current and of the target place.
            fromPlaceImage.sprite = GetSprites.instance.placeBack[int.Parse(DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 83))][0];
            ToPlaceImage.sprite = GetSprites.instance.placeBack[int.Parse(DateFile.instance.GetNewMapDate(sPartId, sPlaceId, 83))][0];
            // Format slot {3}, a fragment of message 0 entry 1, goes on top, then world and part
            // names, then the coloured place name.
            fromPlaceText.text = string.Format("{3}\n{0} {1}\n{2}", DateFile.instance.allWorldDate[DateFile.instance.mianWorldId][0], DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][0], DateFile.instance.SetColoer(20008, DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 0)), DateFile.instance.massageDate[0][1].Split('|')[0]);
            toPlaceText.text = string.Format("{3}\n{0} {1}\n{2}", DateFile.instance.allWorldDate[sWorldId][0], DateFile.instance.partWorldMapDate[sPartId][0], DateFile.instance.SetColoer(20008, DateFile.instance.GetNewMapDate(sPartId, sPlaceId, 0)), DateFile.instance.massageDate[0][1].Split('|')[1]);
            moveIcon.localPosition = new Vector3(0, 50, 0);
            mapMoveWindow.SetActive(true);
            // Every Graphic under the window is set to alpha 0 at once and then faded to 1 over
            // 0.5 s, so the whole window fades in together.
            Component[] componentsInChildren = mapMoveWindow.GetComponentsInChildren<Component>();
            foreach (Component component in componentsInChildren)
            {
                if (component is Graphic)
                {
                    (component as Graphic).CrossFadeAlpha(0f, 0f, false);
                    (component as Graphic).CrossFadeAlpha(1f, 0.5f, false);
                }
            }
            // MapMoveing waits 1 s before its first tick and again 1 s after the count ends.
            StartCoroutine(MapMoveing(1f));
        }
    }//此方法为地图移动，时间推进，具体会在moveNeedTime判断，然后调用下面的StartMove
    IEnumerator MapMoveing(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Advances one time unit every 0.1 s until moveNeedTime reaches maxMoveNeedTime; game over
        // breaks the loop, and the check below then returns before any move.
        while (moveNeedTime < maxMoveNeedTime)
        {
            if (DateFile.instance.gameOver)
            {
                break;
            }
            // Counting pauses while an event message, a turn change, a yes/no mask or a new main
            // actor setup is up; the loop keeps polling at 0.1 s.
            if (MassageWindow.instance.evenIsShowing == false && DateFile.instance.showTrunChange == false && YesOrNoWindow.instance.MaskShow() == false && DateFile.instance.setNewMianActor == false)
            {
                // With dayTime at 0 or less the counter holds and only ChangeTime is called; the
                // tick is tried again 0.1 s later.
                if (DateFile.instance.dayTime <= 0)
                {
                    UIDate.instance.ChangeTime(moveNeedTime < maxMoveNeedTime);
                }
                else
                {
                    // Example: max 10, after 4 ticks the bar is 0.4, the text shows 6 and the icon
                    // sits at x 160. Mathf.Max keeps the divisor at least 1.
                    moveNeedTime++;
                    moveTimeBar.fillAmount = ((float)moveNeedTime / Mathf.Max((float)maxMoveNeedTime, 1f));
                    moveTimeText.text = (maxMoveNeedTime - moveNeedTime).ToString();
                    moveIcon.localPosition = new Vector3(400f * moveTimeBar.fillAmount, 50f, 0f);
                    // ChangeTime gets true on every tick except the last, when moveNeedTime has
                    // reached the maximum.
                    UIDate.instance.ChangeTime(moveNeedTime < maxMoveNeedTime);
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
        if (DateFile.instance.gameOver)
        {
            yield break;
        }
        yield return new WaitForSeconds(waitTime);
        // Costs are worked out again at arrival, not carried over from the start of the countdown.
        int[] moveNeedValue2 = GetMoveTime(sWorldId, sPartId);
        if (sShowLoading)
        {
            Loading.instance.LoadingScene(-1, 0, false, true, -1, false);
            StartCoroutine(LoadingMap(1f, sWorldId, sPartId, sPlaceId, sShowLoading, moveNeedValue2, sNoNeed));
        }
        else
        {
            StartMove(sWorldId, sPartId, sPlaceId, sShowLoading, moveNeedValue2, sNoNeed);
        }
        yield break;
    }//移动地图判断
    IEnumerator LoadingMap(float waitTime, int worldId, int partId, int placeId, bool showLoading, int[] moveNeedValue, bool noNeed)
    {
        // Waits waitTime seconds after the caller opened the loading scene, then runs StartMove
        // with the same arguments.
        yield return new WaitForSeconds(waitTime);
        StartMove(worldId, partId, placeId, showLoading, moveNeedValue, noNeed);
        yield break;
    }//加载地图
    void StartMove(int worldId, int partId, int placeId, bool showLoading, int[] moveNeedValue, bool noNeed)
    {
        // The work window belongs to the previous place, so it is closed before the part changes.
        mapMoveWindow.SetActive(false);
        if (workWindowIsShow)
        {
            CloseWorkWindow(true);
        }
        DateFile.instance.mianWorldId = worldId;
        DateFile.instance.mianPartId = partId;
        // A paid cross-map move (not noNeed, third cost above 0) doesn't land on the requested
        // place: placeId is replaced by a random cell on the grid's outer ring.
        if (!noNeed && moveNeedValue[2] > 0)
        {
            int indexValue = 1;
            int cellNumber = int.Parse(DateFile.instance.partWorldMapDate[partId][98]);
            int cellNumber2 = cellNumber * cellNumber;
            List<int> randomPlace = new List<int>();
            for (int i = 0; i < cellNumber2; i++)
            {
                // A cell is kept if it lies in the first row, past index n²−n, in column 0 or in
                // the last column. Example n = 4: cells 0–4, 7, 8 and 11–15; cell 12 comes in
                // through the column-0 test because the row test is strict.
                if (i < cellNumber * indexValue || i > cellNumber2 - cellNumber * indexValue || i % cellNumber < indexValue || i % cellNumber >= cellNumber - indexValue)
                {
                    randomPlace.Add(i);
                }
            }
            placeId = randomPlace[UnityEngine.Random.Range(0, randomPlace.Count)];
        }
        // The final place is stored before MakeWorldMap, which uses mianPartId and mianPlaceId to
        // put the player icon in its cell.
        DateFile.instance.mianPlaceId = placeId;
        MakeWorldMap(worldId, partId);
        UpdateMiniMapWindow();
        // The old route belongs to the previous part. The target is cleared and Pathfinding is set
        // up for the new part before MoveToPlace and UpdateMovePath use it.
        targetPlaceId = -1;
        Pathfinding.InitMapPart(partId);
        // fastMove true: the grid jumps to the cell with no tween, so playerMoveing is not set and
        // PlayerMoveDone is not started for a part change.
        MoveToPlace(worldId, partId, placeId, moveNeedValue, true, noNeed, showLoading);
        UpdateMovePath(placeId);
        if (showLoading)
        {
            ColsePartWorldMapWindow();
        }
        // Releases the lock taken in StartMoveToNewMap.
        DateFile.instance.doMapMoveing = false;
    }
    void MoveToPlace(int worldId, int partId, int placeId, int[] newMoveNeed, bool fastMove, bool noNeed, bool showLoading = false)
    {
        // A walked step is still tweening; the call is dropped without storing anything.
        if (DateFile.instance.playerMoveing == true)
        {
            return;
        }
        // Kept in public fields so the costs of this move stay readable after the call.
        moveNeed = newMoveNeed;
        moveNoNeed = noNeed;
        //角色到达地格，记录角色地格信息记录
        DateFile.instance.mianWorldId = worldId;
        DateFile.instance.mianPartId = partId;
        DateFile.instance.mianPlaceId = placeId;
        // DateFile records the main actor at the new place before the menus below read place data.
        DateFile.instance.MoveToPlace(partId, placeId, DateFile.instance.MianActorID(), true);
        DateFile.instance.SetPlayerSeatName(worldId, partId);
        chooseWorldId = worldId;
        choosePartId = partId;
        choosePlaceId = placeId;
        // Actor panel, revealing the place, then revealing its neighbours; SetPlayerNeighbor also
        // refreshes the neighbour list used by later clicks.
        SetPlaceActor(partId, placeId);
        DateFile.instance.SetMapPlaceShow(partId, placeId, true, -1, true);
        SetPlayerNeighbor(partId, placeId);
        // The part map button is enabled when the part value under key 101 is 1.
        showPartMapButton.interactable = int.Parse(DateFile.instance.partWorldMapDate[partId][101]) == 1;
        // Fills playerX and playerY for the new cell, which both the snap and the tween below use.
        GetActorXY(partId, placeId);
        UpdateChoosePlaceMenu();//打开添加地图信息
        if (!showChoosePlaceButton)
        {
            showChoosePlaceButton = true;
            UIMove.instance.ChoosePlaceUimove(true);
        }
        if (fastMove)
        {
            worldMapPlaceHolder.localPosition = new Vector3(playerX, playerY, 0);
        }
        else
        {
            // Walked step: playerMoveing blocks other moves for the 0.4 s tween. The icon, already
            // under the target cell, slides to its local origin while the grid slides to centre
            // the cell, and PlayerMoveDone releases the lock after the same 0.4 s.
            DateFile.instance.playerMoveing = true;
            worldMapPlayer.transform.localScale = new Vector3(1f, 1f, 1f);
            worldMapPlayer.transform.DOLocalMove(new Vector3(0f, 0f, 0f), 0.4f, false);
            worldMapPlaceHolder.DOLocalMove(new Vector3(playerX, playerY, 0f), 0.4f, false);
            StartCoroutine(PlayerMoveDone(0.4f, showLoading, noNeed, newMoveNeed, worldId, partId, placeId));
        }
        // Refreshes the player sprite, whose index depends on actor and item values.
        UpdateWorldMapPlayer();
    }
    IEnumerator PlayerMoveDone(float waitTime, bool showLoading, bool noNeed, int[] newMoveNeed, int worldId, int partId, int placeId)
    {
        yield return new WaitForSeconds(waitTime);
        // Costs are charged here for walked steps (showLoading false); the fastMove path of
        // StartMove never reaches this coroutine.
        if (showLoading == false)
        {
            ChangeMoveNeed(noNeed, newMoveNeed, true);
        }
        // Draws the route again from the new place, so movePath[0] becomes the next step; with
        // targetPlaceId -1 the route is cleared.
        UpdateMovePath(targetPlaceId);
        // Place value 999 equal to 20002 calls MakeRandInjury for each GetFamily(true, true)
        // member. A roll below 75 out of 0–99 passes 0, the rest pass 10, with 200 as the last
        // argument; tip 20 follows.
        int pdvalue = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 999));
        if (pdvalue == 20002)//触发小怪
        {
            List<int> mapMonsterphasedUpActorId = new List<int>(DateFile.instance.GetFamily(true,true));
            for (int i = 0; i < mapMonsterphasedUpActorId.Count; i++)
            {
                DateFile.instance.MakeRandInjury(mapMonsterphasedUpActorId[i], UnityEngine.Random.Range(0, 100) < 75 ? 0 : 10, 200);
            }
            TipsWindow.instance.SetTips(20, new string[] { "" }, 300, -755f, -380f, 400, 100);
        }
        // Arriving at the part's place stored in baseWorldDate entry 1 while entry 0 isn't 1 sets
        // entry 0 to 1, so this does not fire again while it stays 1. It shows tip 19 and adds 100
        // to score 601.
        if (placeId == DateFile.instance.baseWorldDate[worldId][partId][1] && DateFile.instance.baseWorldDate[worldId][partId][0] != 1)//到达据点
        {
            DateFile.instance.baseWorldDate[worldId][partId][0] = 1;
            TipsWindow.instance.SetTips(19, new string[] { DateFile.instance.GetNewMapDate(partId, placeId, 0) }, 300, -755f, -380f, 400, 100);
            DateFile.instance.AddActorScore(601, 100);
        }
        // A positive place value under key 94 is a gang index. If that gang's data 2 is 1 and data
        // 10 is 0, event 1282 plus the index is raised; index 3 raises event 1285.
        int congFaIndex = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 94));
        if (congFaIndex > 0 && int.Parse(DateFile.instance.GetGangDate(congFaIndex, 2)) == 1 && int.Parse(DateFile.instance.GetGangDate(congFaIndex, 10)) == 0)
        {
            DateFile.instance.SetEvent(new int[4] { 0, -1, 1282 + congFaIndex, congFaIndex }, true, true);
        }
        // Teaching stages move on upon arrival: 200 becomes 201 at place 11, and 202 becomes 203
        // at place 12.
        if (DateFile.instance.teachingOpening > 0)
        {
            if (placeId == 11 && DateFile.instance.teachingOpening == 200)
            {
                DateFile.instance.teachingOpening = 201;
                Teaching.instance.RemoveTeachingWindow(0);
                Teaching.instance.SetTeachingWindow(1);
            }
            if (placeId == 12 && DateFile.instance.teachingOpening == 202)
            {
                DateFile.instance.teachingOpening = 203;
                Teaching.instance.RemoveTeachingWindow(4);
            }
        }
        DateFile.instance.UpdatePlaceBgm(partId, placeId);
        //角色移动完成
        DateFile.instance.playerMoveing = false;
        yield break;
    }
    public void ChangeMoveNeed(bool noNeed, int[] moveNeed, bool useTime)
    {
        // With noNeed false, moveNeed[1] is taken from resource 5 and moveNeed[2] from resource 6,
        // skipping zero amounts; time moveNeed[0] is passed to ChangeTime only when useTime is
        // set.
        if (noNeed == false)
        {
            if (moveNeed[1] != 0)
            {
                UIDate.instance.ChangeResource(DateFile.instance.MianActorID(), 5, -moveNeed[1], false);
            }
            if (moveNeed[2] != 0)
            {
                UIDate.instance.ChangeResource(DateFile.instance.MianActorID(), 6, -moveNeed[2], false);
            }
            if (useTime)
            {
                UIDate.instance.ChangeTime(false, moveNeed[0]);
            }
        }
        // The event saved by MoveToMap is raised even when noNeed is true, then reset to 0 so it
        // fires once.
        if (sEventId != 0)
        {
            DateFile.instance.SetEvent(new int[3] { 0, -1, sEventId }, true, true);
            sEventId = 0;
        }
    }
    public void RestMapView()
    {
        // Recomputes the player's cell offset and tweens the holder there over 0.5 s after a 0.2 s
        // delay, but only when it differs; the flag blocks overlapping tweens.
        if (mapViewMoveing == true)
        {
            return;
        }
        GetActorXY(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
        Vector2 localPlaceHolder = worldMapPlaceHolder.GetComponent<RectTransform>().anchoredPosition;
        if (Math.Abs(playerX - localPlaceHolder.x) > 0 || Math.Abs(playerY - localPlaceHolder.y) > 0)
        {
            mapViewMoveing = true;
            worldMapPlaceHolder.DOLocalMove(new Vector3(playerX, playerY, 0), 0.5f).SetDelay(0.2f).OnComplete(() => { mapViewMoveing = false; });
        }
    }
    void GetActorXY(int partId, int placeId)
    {
        int cellNumber = int.Parse(DateFile.instance.partWorldMapDate[partId][98]);
        UnityEngine.UI.GridLayoutGroup gridLayoutGroup = worldMapPlaceHolder.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        int padLeft = gridLayoutGroup.padding.left;
        int padTop = gridLayoutGroup.padding.top;
        float cellSizeX = gridLayoutGroup.cellSize.x;
        float cellSizeY = gridLayoutGroup.cellSize.y;
        // Column is placeId % n and row is placeId / n with integer division, each times the cell
        // size.
        int valueX = Convert.ToInt32(placeId % cellNumber * cellSizeX);
        int valueY = Convert.ToInt32(placeId / cellNumber * cellSizeY);
        // x is negative and y positive because the holder moves the other way from the cell.
        // Example: n 10, 100×100 cells, padding 0, place 23: column 3, row 2, so playerX = −350
        // and playerY = 250.
        playerX = -1f * (padLeft + valueX) - cellSizeX / 2f;
        playerY = padTop + valueY + cellSizeY / 2f;
    }
    void SetPlayerNeighbor(int partId, int placeId)
    {
        // Replaces the list, then reveals each neighbour whose HaveShow value is 0 or less.
        playerNeighbor = new List<int>(DateFile.instance.GetWorldMapNeighbor(partId, placeId, 0));
        for (int i = 0; i < playerNeighbor.Count; i++)
        {
            int placeIndex = playerNeighbor[i];
            if (DateFile.instance.HaveShow(partId, placeIndex) <= 0)
            {
                DateFile.instance.SetMapPlaceShow(partId, placeIndex, true, -1, true);
            }
        }
    }
    //小地图界面
    public void ShowPartWorldMapWindow(int worldId)
    {
        // Stops any path walk and closes the story item window and story menu first. A worldId of
        // -1 means the current world.
        if (isShowPartWorldMap == true)
        {
            return;
        }
        startPathMove = false;
        isShowPartWorldMap = true;
        if (StorySystem.instance.itemWindowIsShow)
        {
            StorySystem.instance.CloseItemWindow();
        }
        if (StorySystem.instance.toStoryIsShow)
        {
            StorySystem.instance.ClossToStoryMenu();
        }
        partWorldMapWindow.SetActive(true);
        UpdatePartWorldMapWindow((worldId == -1) ? DateFile.instance.mianWorldId : worldId);
        // Slides the view to y 0 with OutBack; SetUpdate(true) runs the DOTween tween on unscaled
        // time, so it plays even with timeScale at 0.
        partWorldView.DOLocalMoveY(0f, 0.3f, false).SetEase(Ease.OutBack).SetUpdate(true)
            .OnComplete(() => {
                isShowPartWorldMap = false;
            });
    }
    public void ColsePartWorldMapWindow()
    {
        // Slides the view to y 1500 and deactivates the window once the tween completes.
        partWorldView.DOLocalMoveY(1500f, 0.3f, false).SetUpdate(true).SetEase(Ease.OutBack)
        .OnComplete(() => {
            partWorldMapWindow.SetActive(false);
        });
    }
    public void UpdateMiniMapWindow()
    {
        // Title: coloured world name, then the part name wrapped between two fragments of message
        // 10 entry 0.
        worldMapNameText.text = DateFile.instance.SetColoer(10002, DateFile.instance.allWorldDate[DateFile.instance.mianWorldId][0]) + DateFile.instance.SetColoer(10003, DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][0] + DateFile.instance.massageDate[10][0].Split('|')[1]); ;
        // Resets every slot before filling; slots past the world's part count stay as base images
        // with no name.
        for (int i = 0; i < miniPartMapBaseImage.Length; i++)
        {
            miniPartNameText[i].text = "";
            miniPartMapBaseImage[i].SetActive(true);
            miniPartMapSetImage[i].SetActive(false);
            miniPartMapEnemyImage[i].SetActive(false);
            miniPartMapImage[i].gameObject.SetActive(false);
        }
        // Slot i2 follows the key order of baseWorldDate for the current world; a key of -1 leaves
        // that slot's part image hidden.
        List<int> partsList = new List<int>(DateFile.instance.baseWorldDate[DateFile.instance.mianWorldId].Keys);
        for (int i2 = 0; i2 < partsList.Count; i2++)
        {
            int index = partsList[i2];
            if (index != -1)
            {
                miniPartMapImage[i2].gameObject.SetActive(true);
                miniPartMapImage[i2].GetComponent<Image>().sprite = GetSprites.instance.partIcon[int.Parse(DateFile.instance.partWorldMapDate[index][94])];
                miniPartMapImage[i2].name = string.Format("partWorldButton,{0},{1},{2}", DateFile.instance.mianWorldId, index, i2);
                miniPartNameText[i2].text = DateFile.instance.partWorldMapDate[index][0];
            }
            // The base image stays on only when the part is neither in xxPartIds nor the current
            // part. Both markers can show at once, since the current-part test comes second.
            bool isMiniPartMapBaseImageActive = true;
            if (DateFile.instance.xxPartIds.Contains(index))
            {
                isMiniPartMapBaseImageActive = false;
                miniPartMapEnemyImage[i2].SetActive(true);
            }
            if (index == DateFile.instance.mianPartId)
            {
                isMiniPartMapBaseImageActive = false;
                miniPartMapSetImage[i2].SetActive(true);
            }
            miniPartMapBaseImage[i2].SetActive(isMiniPartMapBaseImageActive);
        }
    }
    public void UpdateWorldToggle(int worldId)
    {
        if (worldId == miniShowWorldId)
        {
            return;
        }
        // The assignment inside the argument updates miniShowWorldId before the redraw.
        UpdatPartMassage(miniShowWorldId = worldId);
    }
    void UpdatePartWorldMapWindow(int worldId)
    {
        // Records the world as shown and turns its toggle on. The player marker is turned on for
        // slot worldId, the world being displayed.
        placeToggles[miniShowWorldId = worldId].isOn = true;
        for (int i = 0; i < worldMapPlayerSet.Length; i++)
        {
            worldMapPlayerSet[i].SetActive(false);
        }
        worldMapPlayerSet[worldId].SetActive(true);
        UpdatPartMassage(worldId);
    }
    void UpdatPartMassage(int worldId)
    {
        // World name coloured 10002 when it is the player's world, 20002 otherwise.
        worldName.text = DateFile.instance.SetColoer((DateFile.instance.mianWorldId != worldId) ? 20002 : 10002, DateFile.instance.allWorldDate[worldId][0]);
        // Resets each button to enabled with no danger or station icon before the parts are filled
        // in.
        for (int i = 0; i < partButton.Length; i++)
        {
            partButton[i].GetComponent<Button>().interactable = true;
            partDangeImage[i].SetActive(false);
            stationIcon[i].SetActive(false);
        }
        List<int> partList = new List<int>(DateFile.instance.baseWorldDate[worldId].Keys);
        for (int i2 = 0; i2 < partList.Count; i2++)
        {
            int key = partList[i2];
            // A non-zero entry 0 in baseWorldDate shows the station icon; GetMoveTime counts these
            // same entries.
            if (DateFile.instance.baseWorldDate[worldId][key][0] != 0)
            {
                stationIcon[i2].SetActive(true);
            }
            int partVale = DateFile.instance.GetBasePartValue(worldId, key);
            // Both icon rows fill in steps of 100, capped at 10. Entry 2 of 750 shows 7 enemy
            // icons; a part value of 430 shows 4 value icons and the text "43%".
            int partSizeScale = Mathf.Clamp(DateFile.instance.baseWorldDate[worldId][key][2] / 100, 0, 10);
            int partStarScale = Mathf.Clamp(partVale / 100, 0, 10);
            allPartValueText[i2].text = partVale / 10 + "%";
            // The loop runs over enemySizeIconHolder's children and uses the same index in
            // allPartValueIconHolder, so that holder needs at least as many children.
            for (int i3 = 0; i3 < enemySizeIconHolder[i2].childCount; i3++)
            {
                enemySizeIconHolder[i2].GetChild(i3).gameObject.SetActive(i3 + 1 <= partSizeScale);
                allPartValueIconHolder[i2].GetChild(i3).gameObject.SetActive(i3 + 1 <= partStarScale);
            }
            partButton[i2].GetComponent<Image>().sprite = GetSprites.instance.partIcon[int.Parse(DateFile.instance.partWorldMapDate[key][94])];
            if (DateFile.instance.xxPartIds.Contains(key))
            {
                partDangeImage[i2].SetActive(true);
            }
            partButton[i2].name = string.Format("partWorldButton,{0},{1},{2}", worldId, key, i2);
            // The current part's button is disabled.
            if (key == DateFile.instance.mianPartId)
            {
                partButton[i2].GetComponent<Button>().interactable = false;
            }
            partNameText[i2].text = DateFile.instance.partWorldMapDate[key][0];
        }
    }
    public void SetShowPlaceActorTyp(int typ)
    {
        // Switches the tab and redraws the list for the chosen cell.
        showPlaceActorTyp = typ;
        UpdatePlaceActor(choosePartId, choosePlaceId);
    }
    //传人
    void SetPlaceActor(int partId, int placeId)
    {
        // The first HaveActor call, with all three kinds, is the emptiness test; an empty place
        // hides the panel and keeps the previous tab value.
        if (DateFile.instance.HaveActor(partId, placeId, true, true, true, true).Count <= 0)
        {
            UIMove.instance.PlaceActorUimove(false);
            return;
        }
        showPlaceActorTyp = 1;
        // The first tab that has actors is selected, in order 1, 2, 3; each tab can be clicked
        // only when its own list is non-empty.
        int actorTyp1 = DateFile.instance.HaveActor(partId, placeId, true, false, false, true).Count;
        int actorTyp2 = DateFile.instance.HaveActor(partId, placeId, false, true, false, true).Count;
        int actorTyp3 = DateFile.instance.HaveActor(partId, placeId, false, false, true, true).Count;
        placeActorToggle[0].isOn = false;
        placeActorToggle[1].isOn = false;
        placeActorToggle[2].isOn = false;
        if (actorTyp1 > 0)
        {
            showPlaceActorTyp = 1;
            placeActorToggle[0].isOn = true;
        }
        else if (actorTyp2 > 0)
        {
            showPlaceActorTyp = 2;
            placeActorToggle[1].isOn = true;
        }
        else if (actorTyp3 > 0)
        {
            showPlaceActorTyp = 3;
            placeActorToggle[2].isOn = true;
        }
        placeActorToggle[0].interactable = (actorTyp1 > 0);
        placeActorToggle[1].interactable = (actorTyp2 > 0);
        placeActorToggle[2].interactable = (actorTyp3 > 0);
        UIMove.instance.PlaceActorUimove(true);
        UpdatePlaceActor(partId, placeId);
    }
    public void UpdatePlaceActor(int partId, int placeId)
    {
        // Worked out from choosePlaceId, not from the placeId argument: true when the chosen cell
        // is the player's or next to it.
        bool isSameAndNeighbor = (DateFile.instance.mianPlaceId == choosePlaceId || playerNeighbor.Contains(choosePlaceId));
        List<int> actorList = new List<int>();
        switch (showPlaceActorTyp)
        {
            case 1:
                actorList = new List<int>(DateFile.instance.HaveActor(partId, placeId, true, false, false, true));
                break;
            case 2:
                actorList = new List<int>(DateFile.instance.HaveActor(partId, placeId, false, true, false, true));
                break;
            case 3:
                actorList = new List<int>(DateFile.instance.HaveActor(partId, placeId, false, false, true, true));
                break;
        }
        if (actorList.Count > 0)
        {
            List<int> actorShowSort = new List<int>();
            Dictionary<int, int> newActorDate = new Dictionary<int, int>();
            for (int i = 0; i < actorList.Count; i++)
            {
                int actorId = actorList[i];
                // Sort key: |value 20| × 20000 when positive, × 21000 otherwise, minus value 11,
                // ascending. Value 20 = 2 with value 11 = 30 gives 39970; −1 with 10 gives 20990
                // and is listed first.
                int actorType = int.Parse(DateFile.instance.GetActorDate(actorId, 20, false));
                // Dictionary.Add throws on a repeated key, so each actor id may appear only once
                // in HaveActor's list.
                newActorDate.Add(actorId, Mathf.Abs(actorType) * ((actorType > 0) ? 20000 : 21000) - int.Parse(DateFile.instance.GetActorDate(actorId, 11, false)));
            }
            List<KeyValuePair<int, int>> newActorDateList = new List<KeyValuePair<int, int>>(newActorDate);
            newActorDateList.Sort(delegate (KeyValuePair<int, int> s1, KeyValuePair<int, int> s2)
            {
                int returnValue = s1.Value.CompareTo(s2.Value);
                return returnValue;
            });
            foreach (KeyValuePair<int, int> item in newActorDateList)
            {
                actorShowSort.Add(item.Key);
            }
            // Existing children are reused in order and new icons are made only when the list
            // outgrows them; leftovers are deactivated, not destroyed.
            int shownCount = 0;
            int childCount = actorHolder.childCount;
            for (int i2 = 0; i2 < actorShowSort.Count; i2++)
            {
                int key = actorShowSort[i2];
                shownCount++;
                GameObject gameObject = null;
                if (childCount >= shownCount)
                {
                    gameObject = actorHolder.GetChild(shownCount - 1).gameObject;
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject = UnityEngine.Object.Instantiate(actorIcon, Vector3.zero, Quaternion.identity);
                    gameObject.transform.SetParent(actorHolder, false);
                }
                // The "Actor,<id>" name is what the single-id UpdatePlaceActor parses to find this
                // entry.
                gameObject.name = "Actor," + key;
                gameObject.GetComponent<SetPlaceActor>().SetActor(key, isSameAndNeighbor);
            }
            if (childCount > shownCount)
            {
                for (int i3 = shownCount; i3 < childCount; i3++)
                {
                    actorHolder.GetChild(i3).gameObject.SetActive(false);
                }
            }
            UIMove.instance.PlaceActorUimove(true);
            // In the current part, the cell's own actor display is refreshed too, indexed by place
            // id.
            if (partId == DateFile.instance.mianPartId)
            {
                worldMapPlaces[placeId].UpdatePlaceActors();
            }
            return;
        }
        // An empty tab hides every entry and slides the panel out.
        for (int i4 = 0; i4 < actorHolder.childCount; i4++)
        {
            actorHolder.GetChild(i4).gameObject.SetActive(false);
        }
        UIMove.instance.PlaceActorUimove(false);
    }
    public void UpdatePlaceActor(int key)
    {
        bool isSameAndNeighbor = (DateFile.instance.mianPlaceId == choosePlaceId || playerNeighbor.Contains(choosePlaceId));
        // Works only while the panel is in; an entry is redrawn when the id after the comma in its
        // name equals key.
        if (UIMove.instance.movePlaceActorIn)
        {
            for (int i = 0; i < actorHolder.childCount; i++)
            {
                GameObject gameObject = actorHolder.GetChild(i).gameObject;
                if (int.Parse(gameObject.name.Split(',')[1]) == key)
                {
                    gameObject.GetComponent<SetPlaceActor>().SetActor(key, isSameAndNeighbor);
                }
            }
        }
    }
    // the actor's entry in the place's list, with its favorability, is drawn again
    public void SetFavorabilityText(int actorId)
    {
        UpdatePlaceActor(actorId);
    }
    void RemoveActor()
    {
        for (int i = 0; i < actorHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(actorHolder.GetChild(i).gameObject);
        }
    }
    void UpdateChoosePlaceMenu()
    {
        //地格菜单---人口数分页，时间和岁期分页
        SetPlaceMassageDate(choosePartId, choosePlaceId);
        SetPlaceActor(choosePartId, choosePlaceId);
        // Population is resource 8. Above 1000 it shows in thousands with integer division, so
        // 25678 becomes "25K"; exactly 1000 shows "1000".
        int populous = DateFile.instance.GetPlaceResource(choosePartId, choosePlaceId)[8];
        if (populous > 1000)
        {
            populous /= 1000;
            populousText.text = populous + "K";
        }
        else
        {
            populousText.text = populous.ToString();
        }
        UpdateToStoryButton();
        // The home and healing buttons need the player to stand on the chosen cell. Healing also
        // needs its flag set and teaching stage 0.
        bool isNowPlace = choosePartId == DateFile.instance.mianPartId && choosePlaceId == DateFile.instance.mianPlaceId;
        inToPlaceHomeButton.interactable = DateFile.instance.baseHomeDate[choosePartId].ContainsKey(choosePlaceId) && isNowPlace;
        mapHealingButton[0].interactable = DateFile.instance.mapHealing1 && isNowPlace && DateFile.instance.teachingOpening == 0;
        mapHealingButton[1].interactable = DateFile.instance.mapHealing2 && isNowPlace && DateFile.instance.teachingOpening == 0;
        // The gang tree button is enabled when data 2 of the gang named by the place's key 94
        // value is 1.
        showGongFaTreeButton.interactable = (int.Parse(DateFile.instance.GetGangDate(int.Parse(DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 94)), 2)) == 1);
    }
    public void ShowChoosePlaceMenu(int worldId, int partId, int placeId, Transform placeImage)
    {
        // Any cell click stops a running path walk, even one that is then refused.
        startPathMove = false;
        if (DateFile.instance.playerMoveing == true)//角色正在移动则不会再弹出任何弹窗
        {
            return;
        }
        // Second click on the chosen cell of the current part, other than the player's own. A
        // neighbour is walked to when dayTime covers GetMapMoveNeed; a non-neighbour that is the
        // route target starts DoPathMove.
        if (worldId == chooseWorldId && partId == choosePartId && placeId == choosePlaceId && placeImage == choosePlace && worldId == DateFile.instance.mianWorldId && partId == DateFile.instance.mianPartId && placeId != DateFile.instance.mianPlaceId)
        {
            if (playerNeighbor.Contains(placeId) == true)
            {
                int costDayTimeWay = DateFile.instance.GetMapMoveNeed(choosePartId, choosePlaceId);
                if (DateFile.instance.dayTime >= costDayTimeWay)
                {
                    MoveToChoosePlace(true);
                }
                else if (DateFile.instance.teachingOpening / 100 != 1)
                {
                    // Lack of day time: each line from ChangeTrunYONMassage ends with a newline,
                    // then fragment 1 of message 7021 entry 0 follows, in window 201. This is
                    // skipped in teaching stages 100–199.
                    List<string> moveNeedTips = new List<string>(UIDate.instance.ChangeTrunYONMassage(DateFile.instance.massageDate[7021][1].Split('|')[3]));
                    string sTips = "";
                    for (int i = 0; i < moveNeedTips.Count; i++)
                    {
                        sTips += moveNeedTips[i] + "\n";
                    }
                    YesOrNoWindow.instance.SetYesOrNoWindow(201, DateFile.instance.massageDate[7021][0].Split('|')[0], sTips + DateFile.instance.massageDate[7021][0].Split('|')[1]);
                }
            }
            else if (placeId == targetPlaceId && movePath.Count > 0)
            {
                startPathMove = true;
                StartCoroutine(DoPathMove());
            }
        }
        // A new selection is stored, the route and menu are redrawn, and the selection animation
        // moves under the new image. A different image with the same ids still counts as new.
        if (chooseWorldId != worldId || choosePartId != partId || choosePlaceId != placeId || choosePlace != placeImage)
        {
            chooseWorldId = worldId;
            choosePartId = partId;
            choosePlaceId = placeId;
            choosePlace = placeImage;
            UpdateMovePath(placeId);
            UpdateChoosePlaceMenu();
            choosePlaceAnim.transform.SetParent(placeImage, false);
            // An open information window is refreshed to the new cell.
            if (WindowManage.instance.informationWindow.activeInHierarchy)//打开information窗口时选择地图需要刷新
            {
                WindowManage.instance.UpdateMianPlaceMassage(partId, placeId);
            }
            CloseWorkWindow(true);
            if (!showChoosePlaceButton)
            {
                showChoosePlaceButton = true;
                UIMove.instance.ChoosePlaceUimove(true);
            }
            // In teaching stages 201, 203 and 400 a teaching window is shown when the expected
            // place (11, 12, 12) is chosen and removed otherwise.
            if (DateFile.instance.teachingOpening > 0)
            {
                switch (DateFile.instance.teachingOpening)
                {
                    case 201:
                        if (choosePlaceId != 11)
                        {
                            Teaching.instance.RemoveTeachingWindow(1);
                            Teaching.instance.RemoveTeachingWindow(2);
                        }
                        else
                        {
                            Teaching.instance.SetTeachingWindow(1);
                        }
                        break;
                    case 203:
                        if (choosePlaceId != 12)
                        {
                            Teaching.instance.RemoveTeachingWindow(5);
                        }
                        else
                        {
                            Teaching.instance.SetTeachingWindow(5);
                        }
                        break;
                    case 400:
                        if (choosePlaceId != 12)
                        {
                            Teaching.instance.RemoveTeachingWindow(0);
                        }
                        else
                        {
                            Teaching.instance.SetTeachingWindow(0);
                        }
                        break;
                }
            }
        }
    }
    IEnumerator DoPathMove()
    {
        doPathMoveing = true;
        // The first step is taken at once. MoveToChoosePlace returns false when a step is already
        // running or a teaching stage refuses it, and that ends the walk.
        int toPlaceId = movePath[0].placeId;
        int needDayTime = DateFile.instance.GetMapMoveNeed(DateFile.instance.mianPartId, toPlaceId);
        if (DateFile.instance.dayTime >= needDayTime)
        {
            doPathMoveing = MoveToChoosePlace(true, toPlaceId);
        }
        else
        {
            if (DateFile.instance.teachingOpening / 100 != 1)
            {
                List<string> moveNeedTips = new List<string>(UIDate.instance.ChangeTrunYONMassage(DateFile.instance.massageDate[7021][1].Split('|')[3]));
                string sTips = "";
                for (int i = 0; i < moveNeedTips.Count; i++)
                {
                    sTips += moveNeedTips[i] + "\n";
                }
                YesOrNoWindow.instance.SetYesOrNoWindow(201, DateFile.instance.massageDate[7021][0].Split('|')[0], sTips + DateFile.instance.massageDate[7021][0].Split('|')[1]);
            }
            doPathMoveing = false;
            startPathMove = false;
        }
        // The 0.5 s wait is longer than the 0.4 s after which PlayerMoveDone rebuilds movePath, so
        // movePath[0] is the next step from the new place.
        yield return new WaitForSeconds(0.5f);
        // Goes on while the last step started and no click cleared startPathMove; an empty route
        // ends the walk.
        while (doPathMoveing && startPathMove)
        {
            doPathMoveing = false;
            if (movePath.Count > 0)
            {
                int toPlaceId2 = movePath[0].placeId;
                int needDayTime2 = DateFile.instance.GetMapMoveNeed(DateFile.instance.mianPartId, toPlaceId2);
                if (DateFile.instance.dayTime >= needDayTime2)
                {
                    doPathMoveing = MoveToChoosePlace(true, movePath[0].placeId);
                }
                else
                {
                    if (DateFile.instance.teachingOpening / 100 != 1)
                    {
                        List<string> moveNeedTips2 = new List<string>(UIDate.instance.ChangeTrunYONMassage(DateFile.instance.massageDate[7021][1].Split('|')[3]));
                        string sTips2 = "";
                        for (int i2 = 0; i2 < moveNeedTips2.Count; i2++)
                        {
                            sTips2 = sTips2 + moveNeedTips2[i2] + "\n";
                        }
                        YesOrNoWindow.instance.SetYesOrNoWindow(201, DateFile.instance.massageDate[7021][0].Split('|')[0], sTips2 + DateFile.instance.massageDate[7021][0].Split('|')[1]);
                    }
                    startPathMove = false;
                }

            }
            else
            {
                startPathMove = false;
            }
            yield return new WaitForSeconds(0.5f);
        }
        yield break;
    }
    public void UpdateMovePath(int toPlaceId)
    {
        // Old markers are destroyed first in every case; -1 then clears the route with the shared
        // empty list.
        for (int i = 0; i < movePathObject.Count; i++)
        {
            Destroy(movePathObject[i]);
        }
        movePathObject.Clear();
        if (toPlaceId == -1)
        {
            movePath = emptyMovePath;
            return;
        }
        targetPlaceId = toPlaceId;
        // The route starts at the player's current place.
        movePath = Pathfinding.FindPath(DateFile.instance.mianPlaceId, toPlaceId, true, false);
        foreach (Node item in movePath)
        {
            int placeId = item.placeId; int newCostToHere = item.costToHere;
            GameObject gameObject = Instantiate(movePathIcon, Vector3.zero, Quaternion.identity);
            gameObject.transform.SetParent(worldMapPlaces[placeId].GetComponent<WorldMapPlace>().placeImage.transform, false);
            // Each node's marker, placed under its cell, shows costToHere, coloured 20010 when it
            // exceeds the remaining dayTime and 20005 otherwise.
            gameObject.transform.Find("MovePathCostText").GetComponent<UnityEngine.UI.Text>().text = DateFile.instance.SetColoer((newCostToHere > DateFile.instance.dayTime) ? 20010 : 20005, newCostToHere.ToString());
            movePathObject.Add(gameObject);
        }
    }
    void GetMoveKey(int typ)
    {
        // Ignored while any overlay, window, battle, turn change image or home system is open; the
        // latch is cleared so a later frame can try again.
        if (YesOrNoWindow.instance.MaskShow() || partWorldMapWindow.activeInHierarchy || SystemSetting.instance.SystemSettingWindow.activeInHierarchy || StorySystem.instance.storySystem.activeInHierarchy || DateFile.instance.battleStart || UIDate.instance.trunChangeImage[0].gameObject.activeSelf || HomeSystem.instance.homeSystem.activeInHierarchy)
        {
            moveButtonDown = false;
            return;
        }
        // With side n: up is −n, and the first row gives a negative id that the ≥ 0 test drops.
        // Left is −1, refused from column 0: n 5 at place 10 gives 9, and (9+1) % 5 = 0. Down is
        // +n, refused past the last row. Right is +1, refused when it wraps to column 0.
        int changePlaceId = 0;
        int worldCellNumber = int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][98]);
        switch (typ)
        {
            case 1:
                changePlaceId = DateFile.instance.mianPlaceId - worldCellNumber;
                break;
            case 2:
                changePlaceId = DateFile.instance.mianPlaceId - 1;
                if ((changePlaceId + 1) % worldCellNumber == 0)
                {
                    changePlaceId = -1;
                }
                break;
            case 3:
                changePlaceId = DateFile.instance.mianPlaceId + worldCellNumber;
                if (changePlaceId >= worldCellNumber * worldCellNumber)
                {
                    changePlaceId = -1;
                }
                break;
            case 4:
                changePlaceId = DateFile.instance.mianPlaceId + 1;
                if (changePlaceId % worldCellNumber == 0)
                {
                    changePlaceId = -1;
                }
                break;
        }
        if (changePlaceId >= 0)
        {
            int needDayTime = DateFile.instance.GetMapMoveNeed(DateFile.instance.mianPartId, changePlaceId);
            if (DateFile.instance.dayTime >= needDayTime)
            {
                // Selects the cell first so MoveToChoosePlace, which uses choosePlaceId, moves
                // there. When the cell was already chosen, ShowChoosePlaceMenu starts the step and
                // this call returns false at the playerMoveing check.
                Transform placeImage = worldMapPlaces[changePlaceId].GetComponent<WorldMapPlace>().placeImage.transform;
                ShowChoosePlaceMenu(DateFile.instance.mianWorldId, DateFile.instance.mianPartId, changePlaceId, placeImage);
                MoveToChoosePlace();
            }
            else if (DateFile.instance.teachingOpening / 100 != 1)
            {
                List<string> moveNeedTips = new List<string>(UIDate.instance.ChangeTrunYONMassage(DateFile.instance.massageDate[7021][1].Split('|')[3]));
                string sTips = "";
                for (int i = 0; i < moveNeedTips.Count; i++)
                {
                    sTips += moveNeedTips[i] + "\n";
                }
                YesOrNoWindow.instance.SetYesOrNoWindow(201, DateFile.instance.massageDate[7021][0].Split('|')[0], sTips + DateFile.instance.massageDate[7021][0].Split('|')[1]);
            }
        }
        // Cleared before returning, so the next Update can read a key again. A held key repeats,
        // and steps asked for during the 0.4 s tween are refused by playerMoveing.
        moveButtonDown = false;
    }
    public bool MoveToChoosePlace(bool needTime = true, int toPlaceId = -1)
    {
        if (DateFile.instance.playerMoveing == true)
        {
            return false;
        }
        // A toPlaceId of 0 or more overrides the selection; the target image is looked up unless
        // it is the chosen cell.
        int doPlaceId = (toPlaceId >= 0) ? toPlaceId : choosePlaceId;
        Transform toTransform = (doPlaceId != choosePlaceId) ? worldMapPlaces[doPlaceId].GetComponent<WorldMapPlace>().placeImage.transform : choosePlace;
        if (DateFile.instance.teachingOpening > 0)
        {
            // Teaching stages restrict steps: 200 or 201 allow only place 11, 202 only place 12,
            // and 203 and 4xx refuse every step. Each refusal raises its event and returns false.
            if ((DateFile.instance.teachingOpening == 200 || DateFile.instance.teachingOpening == 201) && doPlaceId != 11)
            {
                DateFile.instance.SetEvent(new int[3] { 0, -1, 13106 }, true, true);
                return false;
            }
            if (DateFile.instance.teachingOpening == 202 && doPlaceId != 12)
            {
                DateFile.instance.SetEvent(new int[3] { 0, -1, 13110 }, true, true);
                return false;
            }
            if (DateFile.instance.teachingOpening == 203)
            {
                DateFile.instance.SetEvent(new int[3] { 0, -1, 13119 }, true, true);
                return false;
            }
            if (DateFile.instance.teachingOpening / 100 == 4)
            {
                DateFile.instance.SetEvent(new int[3] { 0, -1, 13307 }, true, true);
                return false;
            }
        }
        // Closes the work window, since it shows the cell being left.
        CloseWorkWindow(true);
        // SetParent without the false flag keeps the icon's world position, so the tween to local
        // zero in MoveToPlace shows as a slide from the old cell.
        worldMapPlayer.transform.SetParent(toTransform);
        // Cost is [GetMapMoveNeed, or 0 when needTime is false, 0, 0], with fastMove and noNeed
        // false. chooseWorldId and choosePartId are used even when toPlaceId is given.
        MoveToPlace(chooseWorldId, choosePartId, doPlaceId, new int[3] { (!needTime) ? 0 : DateFile.instance.GetMapMoveNeed(choosePartId, doPlaceId), 0, 0 }, false, false);
        return true;
    }
    public int[] GetMoveTime(int worldId, int partId)
    {
        // Same world: time 10 and second cost 0. For another world, time comes from the current
        // world's entry 201 + target world id and the base for the second cost from the target's
        // entry 301.
        int value1 = 10;
        int value2 = 0;
        int value3 = 0;
        if (worldId != DateFile.instance.mianWorldId)
        {
            value1 = int.Parse(DateFile.instance.allWorldDate[DateFile.instance.mianWorldId][201 + worldId]);
            value2 = int.Parse(DateFile.instance.allWorldDate[worldId][301]);
        }
        int weaponId = int.Parse(DateFile.instance.GetActorDate(DateFile.instance.MianActorID(), 311, false));
        if (weaponId != 0)
        {
            // Item value 907 of the equipped item cuts time by that percent, using integer math:
            // 20 with 25 gives 15.
            value1 -= value1 * int.Parse(DateFile.instance.GetItemDate(weaponId, 907, true)) / 100;
        }
        // Second cost is time × base × 5, so time 15 with base 2 gives 150.
        value2 = value1 * value2 * 5;
        // Third cost applies only when the target part's entry 0 is 0. It is 50 for each part in
        // every world with a non-zero entry 0, beyond the first: 4 such parts give 150, and 0 or 1
        // give 0.
        if (DateFile.instance.baseWorldDate[worldId][partId][0] == 0)
        {
            int stationCounter = 0;
            List<int> newBaseWorldDate = new List<int>(DateFile.instance.baseWorldDate.Keys);
            for (int i = 0; i < newBaseWorldDate.Count; i++)
            {
                int newBaseWorldIndex = newBaseWorldDate[i];
                List<int> newBasePartDate = new List<int>(DateFile.instance.baseWorldDate[newBaseWorldIndex].Keys);
                for (int j = 0; j < newBasePartDate.Count; j++)
                {
                    if (DateFile.instance.baseWorldDate[newBaseWorldIndex][newBasePartDate[j]][0] != 0)
                    {
                        stationCounter++;
                    }
                }
            }
            value3 = Mathf.Max((stationCounter - 1) * 50, 0);
        }
        int[] returnValue = new int[3] { value1, value2, value3 };
        return returnValue;
    }
    #region 工作弹窗界面
    public void LookToChoosePlace()
    {
        // Ignores clicks until ShowWorkWindow's slide-in completes and clears the guard.
        if (showChossePlace)
        {
            return;
        }
        showChossePlace = true;
        // Refreshes the window before showing it, so the buttons match the chosen cell.
        UpdateWorkWindow();
        if (workWindowIsShow)
        {
            CloseWorkWindow(true);
        }
        else
        {
            ShowWorkWindow();
        }
    }
    void UpdateWorkWindow()
    {
        // A cell with work shows its manpower (place key 12), work name, output and icon. The
        // stored state is type + 1, as written by SetMapWork in DoManpowerWork, so subtracting 1
        // gives the type.
        if (DateFile.instance.HaveWork(choosePartId, choosePlaceId))
        {
            removeWorkButton.SetActive(true);
            useManpowerText.text = DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 12);
            int workTyp = DateFile.instance.worldMapWorkState[choosePartId][choosePlaceId] - 1;
            workingText.text = DateFile.instance.massageDate[151][0].Split('|')[workTyp];
            int workOutput = UIDate.instance.GetWorkPower(workTyp, choosePartId, choosePlaceId);
            workPowerText.text = DateFile.instance.SetColoer((workOutput > 0) ? 20004 : 20002, string.Format("+{0} / {1}", workOutput, DateFile.instance.massageDate[3][1]));
            removeButtonImage.sprite = GetSprites.instance.timeWorkImage[workTyp + 12];
        }
        else
        {
            removeWorkButton.SetActive(false);
        }
        // Work buttons are enabled only when standing on the chosen cell, its key 12 value is
        // positive and PlaceIsBad is false. Teaching stage 201 leaves only button 1, and any other
        // non-zero stage disables them all.
        bool interactable = DateFile.instance.mianWorldId == chooseWorldId && DateFile.instance.mianPartId == choosePartId && DateFile.instance.mianPlaceId == choosePlaceId && int.Parse(DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 12)) > 0 && !DateFile.instance.PlaceIsBad(choosePartId, choosePlaceId);
        for (int i = 0; i < allworkButton.Length; i++)
        {
            allworkButton[i].interactable = interactable;
            if (interactable)
            {
                if (DateFile.instance.teachingOpening == 201)
                {
                    allworkButton[i].interactable = (i == 1);
                }
                else if (DateFile.instance.teachingOpening != 0)
                {
                    allworkButton[i].interactable = false;
                }
            }
        }
        // Same test as WorkButton: when true a button leads straight to time work, so the time
        // cost markers show on enabled buttons. workTimeNeed[j] pairs with allworkButton[j].
        bool showWorkNeed = DateFile.instance.HaveWork(choosePartId, choosePlaceId) || UIDate.instance.GetMaxManpower() <= 0 || UIDate.instance.GetUseManPower() <= 0;
        for (int j = 0; j < workTimeNeed.Length; j++)
        {
            workTimeNeed[j].SetActive(showWorkNeed && allworkButton[j].interactable);
        }
        // Teaching stage 201 at place 11 swaps window 1 for window 2 while the work window is
        // open; CloseWorkWindow swaps them back.
        if (choosePlaceId == 11 && DateFile.instance.teachingOpening == 201)
        {
            Teaching.instance.RemoveTeachingWindow(1);
            Teaching.instance.SetTeachingWindow(2);
        }
    }
    void ShowWorkWindow()
    {
        workWindowIsShow = true;
        workWindow.gameObject.SetActive(true);
        // Slides up to y 267; the work button stays disabled until CloseWorkWindow turns it back
        // on.
        workWindow.DOAnchorPosY(267f, 0.3f, false).SetEase(Ease.OutBack).SetUpdate(true)
            .OnComplete(() => {
                showChossePlace = false;
            });
        lookToChoosePlaceButton.interactable = false;
    }
    public void CloseWorkWindow(bool allClose)
    {
        // A full close (allClose, or no sub-window open) hides the window and puts it back at y
        // −300, where ShowWorkWindow slides it from. Otherwise only the type sub-window closes,
        // leaving the work list open.
        if (allClose || !workTypWindow.activeSelf)
        {
            if (workTypWindow.activeSelf)
            {
                workTypWindow.SetActive(false);
            }
            lookToChoosePlaceButton.interactable = true;
            workWindow.anchoredPosition = new Vector3(164.5f, -300f, 0f);
            workWindow.gameObject.SetActive(false);
            workWindowIsShow = false;
            if (choosePlaceId == 11 && DateFile.instance.teachingOpening == 201)
            {
                Teaching.instance.RemoveTeachingWindow(2);
                Teaching.instance.SetTeachingWindow(1);
            }
            return;
        }
        workTypWindow.SetActive(false);
    }
    public void WorkButton(int workTyp)
    {
        chooseWorkTyp = workTyp;
        // Manpower work is offered only when the cell has no work and both GetMaxManpower and
        // GetUseManPower are positive; otherwise time work starts at once.
        if (DateFile.instance.HaveWork(choosePartId, choosePlaceId) || UIDate.instance.GetMaxManpower() <= 0 || UIDate.instance.GetUseManPower() <= 0)
        {
            ChooseTimeWork();
        }
        else
        {
            ShowWorkNeed();
            workTypWindow.SetActive(true);
        }
    }
    public void ShowWorkNeed()
    {
        // Time cost coloured 20008 when dayTime covers it and 20010 otherwise. Manpower cost is
        // 20002 when the cell already uses manpower, 20010 when UpdateManpower is short, and 20008
        // otherwise.
        timeWorkTime.text = DateFile.instance.SetColoer(DateFile.instance.dayTime >= timeWorkNeed ? 20008 : 20010, "-" + timeWorkNeed);
        int manpowerNeed = int.Parse(DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 12));
        workNeedManpowerText.text = DateFile.instance.SetColoer(((DateFile.instance.manpowerUseList.ContainsKey(choosePartId) && DateFile.instance.manpowerUseList[choosePartId].ContainsKey(choosePlaceId)) ? 20002 : (UIDate.instance.UpdateManpower() < manpowerNeed) ? 20010 : 20008), "-" + manpowerNeed);
        workTypImage.sprite = GetSprites.instance.timeWorkImage[chooseWorkTyp];
    }
    public void ChooseTimeWork()
    {
        // Not enough day time: a notice built from the work name and message 112 entry 1, with no
        // work done.
        if (DateFile.instance.dayTime < timeWorkNeed)
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[151][0].Split('|')[chooseWorkTyp] + DateFile.instance.massageDate[157][1], DateFile.instance.massageDate[112][1]);
            return;
        }
        // Clears icons from an earlier run; the 0.3 s wait in StartTimeWork lets these deferred
        // Destroy calls finish, so old icons no longer count as children.
        RemoveAllResourceIcon();
        // A mask is raised behind the window here and lowered in EndTimeWork.
        YesOrNoWindow.instance.ShwoWindowMask(timeWorkWindow.transform, true, 0.75f, 0.2f, false);
        timeWorkBar.fillAmount = 0;
        this.timeWorkText.text = string.Format("{0}\n0", DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[151][0].Split('|')[chooseWorkTyp]));
        this.timeWorkImage.sprite = GetSprites.instance.timeWorkImage[chooseWorkTyp + 6];
        timeWorkWindow.SetActive(true);
        Component[] componentsInChildren = timeWorkWindow.GetComponentsInChildren<Component>();
        foreach (Component component in componentsInChildren)
        {
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 0f, false);
                (component as Graphic).CrossFadeAlpha(1f, 0.3f, false);
            }
        }
        // Amount is 60% of the place resource at 100 or more, 40% below, then ±20% at random.
        // Resource 150 gives 90 and then 72–108; resource 50 gives 20 and then 16–24.
        int resource = DateFile.instance.GetPlaceResource(choosePartId, choosePlaceId)[chooseWorkTyp];
        int moneyNum = (resource >= 100) ? (resource * 60 / 100) : (resource * 40 / 100);
        moneyNum += UnityEngine.Random.Range(-(moneyNum * 20 / 100), moneyNum * 20 / 100 + 1);
        // The item is rolled now with getItem false, so GetTimeWorkItem only picks an id;
        // TimeWorkEnd grants it after the animation.
        StartCoroutine(StartTimeWork(0.3f, Mathf.Max(moneyNum, 0), GetTimeWorkItem(DateFile.instance.MianActorID(), choosePartId, choosePlaceId, chooseWorkTyp, -1, false, true)));
        // Teaching stage 201 moves on to 202 once a time work starts.
        if (DateFile.instance.teachingOpening == 201)
        {
            DateFile.instance.teachingOpening = 202;
            Teaching.instance.RemoveTeachingWindow(2);
        }
    }
    IEnumerator StartTimeWork(float waitTime, int addResource, int getItemId)
    {
        bool isGetItemOrNo = true;
        // The item icon appears at a random bar fill from 0.2 to 0.8; 999 means it never appears
        // when there is no item.
        float getItemValue = (getItemId != 0) ? UnityEngine.Random.Range(0.2f, 0.8f) : 999f;
        yield return new WaitForSeconds(waitTime);
        while (timeWorkBar.fillAmount < 1f)
        {
            // The bar gains 0.005 per frame, about 200 frames. Icons are kept at round(amount ×
            // fill): amount 100 at fill 0.5 means 50 icons.
            timeWorkBar.fillAmount += 0.005f;
            int num = Convert.ToInt32((float)addResource * timeWorkBar.fillAmount / 1f);
            // GetResourceIcon parents its icon before its first yield, so childCount grows inside
            // this loop and the loop ends.
            while (useResourceLevelHolder.childCount < num)
            {
                // The first icon spawned after the bar passes the item threshold becomes the item
                // icon; the flag stops a second one.
                if (isGetItemOrNo && timeWorkBar.fillAmount >= getItemValue)
                {
                    isGetItemOrNo = false;
                    StartCoroutine(GetResourceIcon(num, true));
                }
                else
                {
                    StartCoroutine(GetResourceIcon(num, false));
                }
            }
            yield return DateFile.instance.waitForFrame;
        }
        yield return new WaitForSeconds(0.5f);
        TimeWorkEnd(addResource, getItemId);
        yield break;
    }
    IEnumerator GetResourceIcon(int getResource, bool getItem)
    {
        GameObject iconObject = UnityEngine.Object.Instantiate(MakeSystem.instance.resourceLevelIcon, Vector3.zero, Quaternion.identity);
        iconObject.transform.SetParent(useResourceLevelHolder, false);
        // Spawns at a random x from −150 to 150 and y 150, then gets a random sideways push from
        // its Rigidbody2D.
        iconObject.transform.localPosition = new Vector3((float)(UnityEngine.Random.Range(-150, 151)), 150f, 0f);
        if (getItem)
        {
            // The item icon is drawn larger, at 1.5, with sprite 7; resource icons use half that
            // scale and the work type's sprite.
            iconObject.transform.localScale = new Vector3(1.5f, 1.5f);
            iconObject.GetComponent<Image>().sprite = GetSprites.instance.makeResourceIcon[7];
        }
        else
        {
            iconObject.transform.localScale = new Vector3(0.75f, 0.75f);
            iconObject.GetComponent<Image>().sprite = GetSprites.instance.makeResourceIcon[chooseWorkTyp];
        }
        iconObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(-50f, 50f), 0f));
        yield return new WaitForSeconds(0.5f);
        // Same multipliers as TimeWorkEnd: type 5 gives 10 or 5, other types 4 or 2, picked by
        // whether worldResource is 0. The text therefore follows the amount that will be granted.
        int tem1 = (DateFile.instance.worldResource == 0) ? 10 : 5;
        int tem2 = (DateFile.instance.worldResource == 0) ? 4 : 2;

        timeWorkText.text = string.Format("{0}\n{1}", DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[151][0].Split('|')[chooseWorkTyp]), (chooseWorkTyp == 5) ? (getResource * tem1) : (getResource * tem2));
        yield break;
    }
    void RemoveAllResourceIcon()
    {
        for (int i = 0; i < useResourceLevelHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(useResourceLevelHolder.GetChild(i).gameObject);
        }
    }
    void TimeWorkEnd(int addResource, int getItemId)
    {
        // Grants the item rolled in ChooseTimeWork; teaching stage 202 then shows window 3.
        if (getItemId != 0)
        {
            DateFile.instance.GetItem(DateFile.instance.MianActorID(), getItemId, 1, true, 0, 0);
            if (DateFile.instance.teachingOpening == 202)
            {
                Teaching.instance.SetTeachingWindow(3);
            }
        }
        // Lowers the place's resource of this type by 25 before refreshing the work window.
        UIDate.instance.ChangePlaceResource(false, -25, choosePartId, choosePlaceId, chooseWorkTyp, true);
        UpdateWorkWindow();
        int resourceNumber = (DateFile.instance.worldResource == 0) ? 10 : 5;
        int resourceNumber2 = (DateFile.instance.worldResource == 0) ? 4 : 2;

        // Amount times the multiplier: 90 of type 5 with worldResource 0 gives 900; of another
        // type it gives 360.
        UIDate.instance.ChangeResource(DateFile.instance.MianActorID(), chooseWorkTyp, chooseWorkTyp == 5 ? (addResource * resourceNumber) : (addResource *resourceNumber2), true);
        // Fades every Graphic out over 0.3 s; EndTimeWork hides the window after the same delay.
        Component[] componentsInChildren = timeWorkWindow.GetComponentsInChildren<Component>();
        foreach (Component component in componentsInChildren)
        {
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 0.3f, false);
            }
        }
        StartCoroutine(EndTimeWork(0.3f));
    }
    IEnumerator EndTimeWork(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Day time is spent only here, after the fade-out.
        UIDate.instance.ChangeTime(false, timeWorkNeed);
        timeWorkWindow.SetActive(false);
        YesOrNoWindow.instance.ShwoWindowMask(timeWorkWindow.transform, false, 0.75f, 0.2f, false);
        // In teaching stages 200–299 the work window closes and event 13107 is raised.
        if (DateFile.instance.teachingOpening / 100 == 2)
        {
            CloseWorkWindow(true);
            DateFile.instance.SetEvent(new int[3] { 0, -1, 13107 }, true, true);
        }
        yield break;
    }
    public int GetTimeWorkItem(int actorId, int partId, int placeId, int workTyp, int showGetTyp, bool getItem = true, bool actorWork = false)
    {
        int num;
        // Teaching stages 200–299 with type 1 return item 3003 without any roll, and with getItem
        // true even this item is not granted here.
        if (DateFile.instance.teachingOpening / 100 == 2 && workTyp == 1)
        {
            num = 3003;
        }
        else
        {
            int gotItemId = 0;
            int placeResource = DateFile.instance.GetPlaceResource(partId, placeId)[workTyp];
            // Base is the place value at workTyp + 1, floored at 1 so the division below can't be
            // by zero.
            int resourceValue = Mathf.Max(int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, workTyp + 1)), 1);
            // Drop chance in percent is resource × 100 / base − 25. Resource 80 with base 100
            // gives 55; with base 300 it gives 26 − 25 = 1.
            if (UnityEngine.Random.Range(0, 100) < placeResource * 100 / resourceValue - 25)
            {
                int timeWorkBootyIndex = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 13));
                // Picks a random '|' entry from the booty row named by place key 13, column
                // workTyp + 1.
                string[] returnDate = DateFile.instance.timeWorkBootyDate[timeWorkBootyIndex][workTyp + 1].Split('|');
                gotItemId = int.Parse(returnDate[UnityEngine.Random.Range(0, returnDate.Length)]);
                if (gotItemId > 0)
                {
                    int actorNumber = 100;
                    // For actor work, each neighbour with the same key 83 value as this place adds
                    // 200 to the multiplier.
                    if (actorWork)
                    {
                        int normalWorldNumber = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 83));
                        List<int> normalWorldNeighborPlaceId = DateFile.instance.GetWorldMapNeighbor(partId, placeId, 0);
                        for (int j = 0; j < normalWorldNeighborPlaceId.Count; j++)
                        {
                            if (int.Parse(DateFile.instance.GetNewMapDate(partId, normalWorldNeighborPlaceId[j], 83)) == normalWorldNumber)
                            {
                                actorNumber += 200;
                            }
                        }
                    }
                    // Bonus chance is booty column workTyp + 1001 plus (base − 100, floored at 0)
                    // / 10 × multiplier / 100. Base 300 with two matching neighbours (500) adds 20
                    // × 5 = 100.
                    int resourceProbability = int.Parse(DateFile.instance.timeWorkBootyDate[timeWorkBootyIndex][workTyp + 1001]) + Mathf.Max(resourceValue - 100, 0) / 10 * actorNumber / 100;
                    if (UnityEngine.Random.Range(0, 100) < resourceProbability)
                    {
                        int timeWorkBonusChanceValueNum = int.Parse(DateFile.instance.timeWorkBootyDate[timeWorkBootyIndex][workTyp + 101]);
                        // On success, each of up to column workTyp + 101 rolls raises the item id
                        // by one, with chance equal to the bonus chance scaled by the resource
                        // ratio used above.
                        int moreSmallItemValueProbability = resourceProbability * (placeResource * 100 / resourceValue) / 100;
                        for (int i2 = 0; i2 < timeWorkBonusChanceValueNum; i2++)
                        {
                            if (UnityEngine.Random.Range(0, 100) < moreSmallItemValueProbability)
                            {
                                gotItemId++;
                            }
                        }
                    }
                    if (getItem)
                    {
                        // With getItem true, the result of GetItem replaces the id.
                        gotItemId = DateFile.instance.GetItem(actorId, gotItemId, 1, true, showGetTyp, 0);
                    }
                }
            }
            num = gotItemId;
        }
        return num;
    }
    public void ChooseManpowerWork()
    {
        int manpowerNeed = int.Parse(DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 12));
        // The cell already has manpower work: notice from message 113. Too little manpower: notice
        // from message 112. Otherwise confirm window 152.
        if (DateFile.instance.manpowerUseList.ContainsKey(choosePartId) && DateFile.instance.manpowerUseList[choosePartId].ContainsKey(choosePlaceId))
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[151][0].Split('|')[chooseWorkTyp] + DateFile.instance.massageDate[157][1], DateFile.instance.massageDate[113][0]);
        }
        else if (UIDate.instance.UpdateManpower() < manpowerNeed)
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[151][0].Split('|')[chooseWorkTyp] + DateFile.instance.massageDate[157][1], DateFile.instance.massageDate[112][0]);
        }
        else
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(152, DateFile.instance.massageDate[151][0].Split('|')[chooseWorkTyp] + DateFile.instance.massageDate[157][1], DateFile.instance.massageDate[110][0]);
        }
    }
    public void DoManpowerWork()
    {
        TipsWindow.instance.SetTips(16, new string[]
        {
            DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 98)+ DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 0),
            DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 12),
            DateFile.instance.massageDate[151][0].Split('|')[chooseWorkTyp]
        }, 180, -755f, -380f, 400, 100);
        // Registers the work with its manpower (place key 12) and stores type + 1 as the cell's
        // work state, then closes only the type sub-window.
        UIDate.instance.UPlistAdd(chooseWorkTyp, choosePartId, choosePlaceId, int.Parse(DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 12)));
        DateFile.instance.SetMapWork(choosePartId, choosePlaceId, chooseWorkTyp + 1);
        UpdateWorkWindow();
        CloseWorkWindow(false);
    }
    public void RemoveWorking()
    {
        // Confirm window 151 asks before the chosen cell's work is removed.
        YesOrNoWindow.instance.SetYesOrNoWindow(151, DateFile.instance.massageDate[115][0], DateFile.instance.massageDate[116][0]);
    }
    public void RemoveWorkingDate()
    {
        // The work type is entry 1 of the cell's manpowerUseList record.
        int typ = DateFile.instance.manpowerUseList[choosePartId][choosePlaceId][1];
        TipsWindow.instance.SetTips(17, new string[]
        {
            DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 98)+ DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 0),
            DateFile.instance.massageDate[151][0].Split('|')[typ]
        }, 180, -755f, -380f, 400, 100);
        // Counts mismatches from 0 to 3: cell not the player's, part not gang 16 data 3, world not
        // gang 16 data 11. AddBackManpower is called only when at least one differs, and gets the
        // count.
        int manpowerBackStandard = 0;
        if (choosePlaceId != DateFile.instance.mianPlaceId)
        {
            manpowerBackStandard++;
        }
        if (choosePartId != int.Parse(DateFile.instance.GetGangDate(16, 3)))
        {
            manpowerBackStandard++;
        }
        if (chooseWorldId != int.Parse(DateFile.instance.GetGangDate(16, 11)))
        {
            manpowerBackStandard++;
        }
        if (manpowerBackStandard > 0)
        {
            UIDate.instance.AddBackManpower(choosePartId, choosePlaceId, int.Parse(DateFile.instance.GetNewMapDate(choosePartId, choosePlaceId, 12)), manpowerBackStandard);
        }

        // Removes the work entry and sets the cell's state to 0 (no work), then hides the remove
        // button.
        UIDate.instance.UPlistRemove(typ, choosePartId, choosePlaceId);
        DateFile.instance.SetMapWork(choosePartId, choosePlaceId, 0);
        UpdateWorkWindow();
        if (removeWorkButton.activeSelf)
        {
            removeWorkButton.SetActive(false);
        }
    }

    //小地图上工作取消
    public void IconRemoveWorking(int partId, int placeId)
    {
        // Stored for IconRemoveWorkingDate, which runs after confirm window 155.
        removeWorkPart = partId;
        removeWorkPlace = placeId;
        YesOrNoWindow.instance.SetYesOrNoWindow(155, DateFile.instance.massageDate[115][0], DateFile.instance.massageDate[116][0]);
    }
    public void IconRemoveWorkingDate()
    {
        // Same steps as RemoveWorkingDate for the saved cell; the world test uses chooseWorldId,
        // and the refreshed window is still the chosen cell's.
        int typ = DateFile.instance.manpowerUseList[removeWorkPart][removeWorkPlace][1];
        TipsWindow.instance.SetTips(17, new string[]
        {
            DateFile.instance.GetNewMapDate(removeWorkPart, removeWorkPlace, 98)+ DateFile.instance.GetNewMapDate(removeWorkPart, removeWorkPlace, 0),
            DateFile.instance.massageDate[151][0].Split('|')[typ]
        }, 180, -755f, -380f, 400, 100);
        int manpowerBackStandard = 0;
        if (removeWorkPlace != DateFile.instance.mianPlaceId)
        {
            manpowerBackStandard++;
        }
        if (removeWorkPart != int.Parse(DateFile.instance.GetGangDate(16, 3)))
        {
            manpowerBackStandard++;
        }
        if (chooseWorldId != int.Parse(DateFile.instance.GetGangDate(16, 11)))
        {
            manpowerBackStandard++;
        }
        if (manpowerBackStandard > 0)
        {
            UIDate.instance.AddBackManpower(removeWorkPart, removeWorkPlace, int.Parse(DateFile.instance.GetNewMapDate(removeWorkPart, removeWorkPlace, 12)), manpowerBackStandard);
        }
        UIDate.instance.UPlistRemove(typ, removeWorkPart, removeWorkPlace);
        DateFile.instance.SetMapWork(removeWorkPart, removeWorkPlace, 0);
        UpdateWorkWindow();
        if (removeWorkButton.activeSelf)
        {
            removeWorkButton.SetActive(false);
        }
    }
    #endregion

    IEnumerator DoMapHealingOver()
    {
        // The healing window stays up 1.5 s, then fades over 0.2 s ignoring timeScale, and
        // DoMapHealingDone hides it after another 0.2 s.
        yield return new WaitForSeconds(1.5f);
        Component[] componentsInChildren = doMapHealingWindow.GetComponentsInChildren<Component>();
        Component[] array = componentsInChildren;
        foreach (Component component in array)
        {
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 0.2f, true);
            }
        }
        StartCoroutine(DoMapHealingDone());
        yield break;
    }
    IEnumerator DoMapHealingDone()
    {
        yield return new WaitForSeconds(0.2f);
        doMapHealingWindow.gameObject.SetActive(false);
        yield break;
    }
    public void MapHealing(int typ)
    {
        // Messages are looked up under 523 + typ; the cost comes from MapHealingNeed for the
        // player's place and is checked against resource 4.
        int value = 523 + typ;
        int manpowerNeed = MapHealingNeed(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
        int actorSp = ActorMenu.instance.ActorResource(DateFile.instance.MianActorID())[4];
        if (actorSp < manpowerNeed)
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[value][2].Split('|')[0], string.Format("{0}{1}{2}", DateFile.instance.massageDate[value][3].Split('|')[0], manpowerNeed, DateFile.instance.massageDate[value][3].Split('|')[1]), false, false);
        }
        else
        {
            // Enough resource: confirm window 153 + typ with the cost between two fragments.
            // Otherwise a notice built from fragments of entry 3.
            YesOrNoWindow.instance.SetYesOrNoWindow(153 + typ, DateFile.instance.massageDate[value][2].Split('|')[0], string.Format("{0}{1}{2}", DateFile.instance.massageDate[value][2].Split('|')[1], manpowerNeed, DateFile.instance.massageDate[value][2].Split('|')[2]));
        }
    }
    public void DoMapHealing(int typ)
    {
        // Shows only the image for this type and fades the window in from alpha 0 over 0.5 s.
        for (int i = 0; i < doMapHealingImage.Length; i++)
        {
            doMapHealingImage[i].SetActive(false);
        }
        doMapHealingImage[typ].SetActive(true);
        doMapHealingWindow.gameObject.SetActive(true);
        Component[] componentsInChildren = doMapHealingWindow.GetComponentsInChildren<Component>();
        foreach (Component component in componentsInChildren)
        {
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 0f, true);
                (component as Graphic).CrossFadeAlpha(1f, 0.5f, true);
            }
        }
        StartCoroutine(DoMapHealingOver());
        int mianActorId = DateFile.instance.MianActorID();
        List<int> actorList = new List<int>(DateFile.instance.GetFamily(false, true));
        if (typ == 0)
        {
            DateFile.instance.mapHealing1 = false;
            // Power is the main actor's value 509 plus half of each other family member's. The
            // total is 100 + power / 2, capped at 350: 100 with two others at 60 gives 160 and a
            // total of 180.
            int healthyValue = DateFile.instance.GetActorValue(mianActorId, 509, true);
            for (int i = 0; i < actorList.Count; i++)
            {
                int key = actorList[i];
                if (key != mianActorId)
                {
                    healthyValue += DateFile.instance.GetActorValue(key, 509, false) * 50 / 100;
                }
            }
            int allHealthyValue = Mathf.Min(100 + healthyValue * 50 / 100, 350);
            for (int j = 0; j < actorList.Count; j++)
            {
                int key2 = actorList[j];
				// Only members with Hp or Sp above 0 are treated; each injury is passed −total.
				if (ActorMenu.instance.Hp(key2, true) > 0 || ActorMenu.instance.Sp(key2, true) > 0)
                {
                    List<int> actorInjuryList = new List<int>(DateFile.instance.actorInjuryDate[key2].Keys);
                    for (int k = 0; k < actorInjuryList.Count; k++)
                    {
                        DateFile.instance.RemoveInjury(key2, actorInjuryList[k], -allHealthyValue);
                    }
                }
            }
        }
        else
        {
            DateFile.instance.mapHealing2 = false;
            // Same sum with value 510. Each of six poison kinds above 0 is lowered by the total
            // and floored at 0: 250 with 180 gives 70, written to actorsDate keys 51–56.
            int antidoteValue = DateFile.instance.GetActorValue(mianActorId, 510, true);
            for (int l = 0; l < actorList.Count; l++)
            {
                int key3 = actorList[l];
                if (key3 != mianActorId)
                {
                    antidoteValue += DateFile.instance.GetActorValue(key3, 510, false) * 50 / 100;
                }
            }
            int allAntidoteValue = Mathf.Min(100 + antidoteValue * 50 / 100, 350);
            for (int m = 0; m < actorList.Count; m++)
            {
                int key4 = actorList[m];
                for (int j2 = 0; j2 < 6; j2++)
                {
                    int createPoison = ActorMenu.instance.Poison(key4, j2, true);
                    if (createPoison > 0)
                    {
                        DateFile.instance.actorsDate[key4][51 + j2] = Mathf.Max(0, createPoison - allAntidoteValue).ToString();
                    }
                }
            }
        }
        // Uses up this heal (its flag was cleared above) and charges the cost, worked out again
        // for the player's place.
        mapHealingButton[typ].interactable = false;
        UIDate.instance.ChangeResource(DateFile.instance.MianActorID(), 4, -MapHealingNeed(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId), true);
    }
    public int MapHealingNeed(int partId, int placeId)
    {
        int result;
        // Cost from place key 89: 1 or 2 give 60, 3 gives 120, 4 gives 240, 5 gives 180, 6 gives
        // 600, and anything else 300.
        switch (int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 89)))
        {
            case 1:
                result = 60;
                break;
            case 2:
                result = 60;
                break;
            case 3:
                result = 120;
                break;
            case 4:
                result = 240;
                break;
            case 5:
                result = 180;
                break;
            case 6:
                result = 600;
                break;
            default:
                result = 300;
                break;
        }
        return result;
    }
    //打开邻居列表
    public void OpenToStory()
    {
        // GetActorXY here sets playerX and playerY to the chosen cell; RestMapView and MoveToPlace
        // compute them again later.
        CloseWorkWindow(true);
        GetActorXY(choosePartId, choosePlaceId);
        // On the player's own cell with the view more than 200 off on either axis, the grid tweens
        // there for 1 s, snaps exactly, and opens the menu on completion; otherwise it opens at
        // once.
        if (chooseWorldId == DateFile.instance.mianWorldId && choosePartId == DateFile.instance.mianPartId && choosePlaceId == DateFile.instance.mianPlaceId)
        {
            if (Math.Abs(worldMapPlaceHolder.localPosition.x - playerX) > 200 || Math.Abs(worldMapPlaceHolder.localPosition.y - playerY) > 200)
            {
                worldMapPlaceHolder.DOLocalMove(new Vector3(playerX, playerY, 0), 1).OnComplete(delegate
                {
                    worldMapPlaceHolder.localPosition = new Vector3(playerX, playerY, 0);
                    StorySystem.instance.ShowToStoryMenu(choosePartId, choosePlaceId, DateFile.instance.worldMapState[choosePartId][choosePlaceId][0]);
                });
                return;
            }
        }
        StorySystem.instance.ShowToStoryMenu(choosePartId, choosePlaceId, DateFile.instance.worldMapState[choosePartId][choosePlaceId][0]);
    }
    public void IconOpenToStory(int partId, int placeId)
    {
        CloseWorkWindow(true);
        // Same as OpenToStory for explicit ids; the world is not compared here.
        GetActorXY(partId, placeId);
        if (partId == DateFile.instance.mianPartId && placeId == DateFile.instance.mianPlaceId)
        {
            if (Math.Abs(worldMapPlaceHolder.localPosition.x - playerX) > 200 || Math.Abs(worldMapPlaceHolder.localPosition.y - playerY) > 200)
            {
                worldMapPlaceHolder.DOLocalMove(new Vector3(playerX, playerY, 0), 1).OnComplete(delegate
                {
                    worldMapPlaceHolder.localPosition = new Vector3(playerX, playerY, 0);
                    StorySystem.instance.ShowToStoryMenu(partId, placeId, DateFile.instance.worldMapState[partId][placeId][0]);
                });
                return;
            }
        }
        StorySystem.instance.ShowToStoryMenu(partId, placeId, DateFile.instance.worldMapState[partId][placeId][0]);
    }
    public void UpdateToStoryButton()
    {
        // Enabled when HaveStory reports a story for the chosen cell.
        openToStoryButton.interactable = DateFile.instance.HaveStory(choosePartId, choosePlaceId);
    }
    //进入地格家
    public void InToPlaceHome()
    {
        HomeSystem.instance.ShowHomeSystem(false);
    }
    //修改地格信息
    public void SetPlaceMassageDate(int partId, int placeId)
    {
        // Name block: the place's key 98 text on one line, the coloured place name under it.
        UIDate.instance.UpdatePlaceResource(partId, placeId);
        UIDate.instance.moveMapPlaceName.text = DateFile.instance.GetNewMapDate(partId, placeId, 98) + "\n" + DateFile.instance.SetColoer(10003, DateFile.instance.GetNewMapDate(partId, placeId, 0));
    }

    void Awake()
    {
        instance = this;
        // DateFile.instance must already exist here, since the label texts below read it.
        worldMapView.localPosition = new Vector3(0, 0, 0);
        for (int i = 0; i < mapPlaceText.Length; i++)
        {
            // Label i joins world i's name, message 10 entry 2, and placeWorldDate key i + 1 under
            // 98; the other labels read keys 101 and up.
            mapPlaceText[i].text = DateFile.instance.allWorldDate[i][0] + DateFile.instance.massageDate[10][2] + DateFile.instance.placeWorldDate[i + 1][98];
        }
        for (int i2 = 0; i2 < mapGongText.Length; i2++)
        {
            mapGongText[i2].text = DateFile.instance.placeWorldDate[i2 + 101][98];
        }
    }
    void Start()
    {
        mapMoveNameText.text = DateFile.instance.massageDate[0][3];
        // First placement: noNeed true and showLoading false send MoveToMap straight through
        // StartMove with no costs and no confirm window.
        MoveToMap(DateFile.instance.mianWorldId, DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, true, false, false, 0);
        // The healing window is centred and hidden until DoMapHealing shows it.
        doMapHealingWindow.localPosition = new Vector3(0, 0, 0);
        doMapHealingWindow.gameObject.SetActive(false);
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Space asks UIDate to change the turn, whatever window is open.
            UIDate.instance.ChangeTrunButton();
        }
        if (startPathMove)
        {
            // Any mouse click stops a path walk before its next step.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                startPathMove = false;
            }
        }
        if (moveButtonDown)
        {
            return;
        }
        // One direction per frame, checked in the order up, left, down, right, for WASD or arrow
        // keys.
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            moveButtonDown = true;
            GetMoveKey(1);
        }
        else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            moveButtonDown = true;
            GetMoveKey(2);
        }
        else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            moveButtonDown = true;
            GetMoveKey(3);
        }
        else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            moveButtonDown = true;
            GetMoveKey(4);
        }
    }
}
