/*
 * Drives the main screen's resource bar, the selected place's resource panel, the manpower ledger
 * and the season clock, and runs the whole season change; nearly all the state it reads and writes
 * lives in DateFile.instance dictionaries keyed by part id, then place id, and sometimes building
 * index. Production edits made through UPlistAdd and UPlistRemove end by refreshing the matching
 * top-bar label via UpdateResourceUPText and UpdateManpower. A season change enters through
 * ChangeTrunButton or ChangeTime, passes ChangeTrun's re-entry guard, optionally plays
 * ShowTrunChangeImage, then DoChangeTrun advances the calendar, runs TrunChange and waits frame by
 * frame on the doChangeTrun, doAIChange and doAllAgeChange flags before showing the summary
 * window. Events gathered on the way sit in changTrunEvents until SetTrunChangeWindow turns them
 * into icons, and closing that window may start one pending TrunChangeBattle.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//UI资源系统
public class UIDate : MonoBehaviour
{
    /// <summary>
    /// 资源UI——实例化
    /// </summary>
    public static UIDate instance;
    //各项资源UI
    public Text foodText;
    public Text woodText;
    public Text stoneText;
    public Text silkText;
    public Text herbalText;
    public Text moneyText;
    public Text prestigeText;
    public Text manpowerText;
    //当前地域资源UI
    public Text[] topResourcesName;//当前地域资源上方显示资源名字
    /// <summary>
    /// Per-season net output labels for the six produced resources; UpdateResourceUP writes a
    /// colored "+N" or "-N" here, or an empty string when the net value is exactly zero.
    /// </summary>
    public Text foodUPText;
    public Text woodUPText;
    public Text stoneUPText;
    public Text silkUPText;
    public Text herbalUPText;
    public Text moneyUPText;

    //当前地方资源情况UI（地图上地方信息）
    public Text placeFoodText;
    public Text placeWoodText;
    public Text placeStoneText;
    public Text placeSilkText;
    public Text placeHerbalText;
    public Text placeMoneyText;
    public Text placeCultureText;
    public Text placeStableText;

    /// <summary>
    /// "/ max" labels of the selected place; UpdatePlaceResource fills them from GetNewMapDate
    /// fields 1 to 8, in the same order as the current-value labels above.
    /// </summary>
    public Text maxPlaceFoodText;
    public Text maxPlaceWoodText;
    public Text maxPlaceStoneText;
    public Text maxPlaceSilkText;
    public Text maxPlaceHerbalText;
    public Text maxPlaceMoneyText;
    public Text maxPlaceCultureText;
    public Text maxPlaceStableText;
    /// <summary>
    /// Name labels for the place panel; Start fills entry i from resourceDate[i][1], so the array
    /// must not be longer than the resource table.
    /// </summary>
    public Text[] placeResources;
    /// <summary>
    /// Fill bars for the place panel; UpdatePlaceResource indexes both the place's resource array
    /// and the eight max values by bar index, so at most eight bars can be wired here.
    /// </summary>
    public Image[] resourceBars;

    public Text cultureText;
    public Text stableText;

    public Text moveMapPlaceName;//旅途-目的地名称

    /// <summary>
    /// Clock hand object; LateUpdate spins it only while timeGo is true.
    /// </summary>
    public GameObject timePase;
    /// <summary>
    /// Start sets this to false; while it is true the hand in timePase turns at 100 degrees per
    /// second, scaled by Time.deltaTime.
    /// </summary>
    public bool timeGo;
    public Text yearText;
    public Text timeText;
    public Text trunText;
    /// <summary>
    /// Both disks use only half of their fill range: UpdateMaxDayTime tweens them to ratio × 0.5,
    /// capped at 0.5.
    /// </summary>
    public Image timeDisk;
    public Image trunDisk;
    /// <summary>
    /// One face widget per team slot; UpdateActorFace drives it from
    /// DateFile.instance.acotrTeamDate.
    /// </summary>
    public ActorFace[] teamActorFace;
    /// <summary>
    /// Last actor id shown in each of the five team slots, compared with the team list so
    /// UpdateActorFace only rebuilds faces whose slot changed.
    /// </summary>
    private int[] actorTeamDate=new int[5];

    /// <summary>
    /// Animated copies of the main actor's resources 0 to 6; ChangeResource tweens an entry toward
    /// the stored value and Update prints all seven every frame. Allocated with seven entries in
    /// Start.
    /// </summary>
    private int[] resourceShow;
    
    /// <summary>
    /// Percent of a place's current resource stock produced per season for resource types 0 to 4;
    /// for example a place holding 400 food yields 400 × 25 / 100 = 100.
    /// </summary>
    private const int resourceUPVaule=25;//地图资源产出
    /// <summary>
    /// Percent used by GetWorkPower for money (type 5); GetMaxManpower also uses this constant as
    /// the upper bound of its clamp, so total manpower never exceeds 50.
    /// </summary>
    private const int moneyUpValue=50;
    /// <summary>
    /// Base storage cap for resources 0 to 4, extended by GetMaxResource for the main actor or by a
    /// faction preset for other actors; also appears as a divisor in the dismantling refund
    /// formula.
    /// </summary>
    private const int baseMaxResource=1000;
    
    /// <summary>
    /// 专门设的一套做时间-换季动画的UI
    /// </summary>
    public Image[] trunChangeImage;
    /// <summary>
    /// 换季特殊事件
    /// </summary>
    public List<int[]> changTrunEvents;
    /// <summary>
    /// AI事件数据，在换季时和ai换季后执行
    /// </summary>
    public List<int[]> aiEventDate;
    /// <summary>
    /// 给没装备功法的角色记录id
    /// </summary>
    public Dictionary<int, List<int>> doEquipActors;
    /// <summary>
    /// 所有角色id数据，（存档，玩家控制的）
    /// </summary>
    public List<int> allActors;
    /// <summary>
    /// 换季触发的战斗，随机读取一个
    /// </summary>
    public Dictionary<int, List<int>> trunChangeBattleEnemys=new Dictionary<int, List<int>>();
    /// <summary>
    /// Status line shown during the season change, set to an age-change message while actors age
    /// and emptied otherwise.
    /// </summary>
    public Text trunChangeText;
    public GameObject trunChangeWindow;
    public Text mianTrunText;
    public Text otherTrunText;
    public Text trunSaveText;
    /// <summary>
    /// Prefab cloned once per collected season event by SetTrunChangeWindow and parented under
    /// trunEventHolder; the clone's name carries the event id and its parameters.
    /// </summary>
    public GameObject trunEventIcon;
    public Transform trunEventHolder;
    public Image trunImageBack;
    public AudioSource trunChangeAudio;
    /// <summary>
    /// Seconds the mask fades in before ShowTrunChangeDone slides the summary window on screen.
    /// </summary>
    private readonly float trunChangeWindowShowTime = 2f;
    /// <summary>
    /// Guard that makes CloseTrunChangeWindow ignore repeated calls until its closing coroutine
    /// resets it.
    /// </summary>
    private bool closeTrunChange=false;
    /// <summary>
    /// Set to true just before PeopleLifeAI.DoPeopleTrunChange starts; TrunChange waits one frame
    /// at a time until it is false again, and nothing in this class clears it.
    /// </summary>
    public bool doAIChange=false;
    /// <summary>
    /// Set to true before AgeChanage.AllActorAgeChanage starts; DoChangeTrun waits each frame until
    /// it turns false, which this class never does itself.
    /// </summary>
    public bool doAllAgeChange=false;
    /// <summary>
    /// Set by DoChangeTrun before starting TrunChange and cleared as TrunChange's last statement;
    /// DoChangeTrun polls it to know the season logic has finished.
    /// </summary>
    private bool doChangeTrun=false;
    /// <summary>
    /// Reset at the start of TrunChange and set whenever a building on the open home map was
    /// refreshed, so the home and place sizes are recalculated once after the loop instead of per
    /// building.
    /// </summary>
    private bool homePlaceNeedUpdateId=false;
    /// <summary>
    /// Cleared at the start of DoChangeTrun, set by TrunChange when building 1001 is lost, then
    /// OR-ed with DateFile.instance.gameOver; it suppresses AI events and the autosave.
    /// </summary>
    private bool gameOver=false;
    /// <summary>
    /// Re-entry guard for ChangeTrun, raised there and only released as the last step of
    /// DoChangeTrun, so a second request during a season change is dropped.
    /// </summary>
    private bool trunChangeing=false;
    
    /// <summary>
    /// 游戏状态图标
    /// </summary>
    public GameObject[] gameStateIcon;
    /// <summary>
    /// 游戏等级图标
    /// </summary>
    public GameObject[] worldLevelIcon;
    
    public GameObject worldXXLevelbarBack;
    /// <summary>
    /// Filled to level / 24 by UpdateGameStateIcon, so it is full at level 24 or above.
    /// </summary>
    public Image worldXXLevelBar;
    
    /// <summary>
    /// 自身总兵力计算缓存的标记
    /// </summary>
    private bool cacheCalcUseManPower = false;
    
    /// <summary>
    /// 自身总兵力计算缓存的标记
    /// </summary>
    private bool cacheCalcUseManPowerFlag = false;
    
    /// <summary>
    /// 自身总兵力计算缓存的标记
    /// </summary>
    private int cacheCalcUseManPowerValue = -1;
    
    /// <summary>
    /// 启动自身总兵力计算缓存
    /// </summary>
    public void StartUseManPowerCache() {
        // Only switches caching on; the value itself is filled lazily by the next GetUseManPower
        // call, so callers bracket a batch of reads in which the manpower ledgers do not change.
        cacheCalcUseManPower = true;
    }
    
    /// <summary>
    /// 暂停自身总兵力计算缓存
    /// </summary>
    public void StopUseManPowerCache() {
        // Clearing the flag and the value as well as the switch makes the next
        // StartUseManPowerCache begin with a fresh computation instead of a number from an earlier
        // batch.
        cacheCalcUseManPower = false;
        cacheCalcUseManPowerFlag = false;
        cacheCalcUseManPowerValue = -1;
    }
    
    /// <summary>
    /// 计算剩余兵力
    /// </summary>
    /// <returns></returns>
    public int GetUseManPower() {
        // While caching is on and a value was stored, the ledgers are not read again, so any
        // ledger change made before StopUseManPowerCache is not reflected.
        if (cacheCalcUseManPower && cacheCalcUseManPowerFlag) {
            return cacheCalcUseManPowerValue;
        }
        // Available soldiers are the maximum minus every committed soldier in five ledgers:
        // production posts, soldiers still returning, and soldiers building, upgrading or removing
        // home buildings. The result can go below zero; for example max 20 with 8 on production, 3
        // returning and 12 building gives -3.
        int menpower = GetMaxManpower();
        foreach (int partID in DateFile.instance.manpowerUseList.Keys) {
            Dictionary<int, int[]> manPowerPlaceDate = DateFile.instance.manpowerUseList[partID];
            foreach (int placeID in manPowerPlaceDate.Keys) {
                menpower -= manPowerPlaceDate[placeID][0];
            }
        }
        // Soldiers on their way back still count as used until ManpowerBackChange drops their
        // entry.
        foreach (int partID in DateFile.instance.backManpowerList.Keys) {
            Dictionary<int, int[]> manPowerPlaceDate = DateFile.instance.backManpowerList[partID];
            foreach (int placeID in manPowerPlaceDate.Keys) {
                menpower -= manPowerPlaceDate[placeID][0];
            }
        }
        // The three home ledgers are nested one level deeper, by building index, and store a plain
        // soldier count rather than an array.
        foreach (int partID in DateFile.instance.manpowerHomeUseList.Keys) {
            Dictionary<int, Dictionary<int, int>> manPowerPlaceDate = DateFile.instance.manpowerHomeUseList[partID];
            foreach (int placeID in manPowerPlaceDate.Keys) {
                Dictionary<int, int> buildingIndexDate = manPowerPlaceDate[placeID];
                foreach (int buildingIndex in buildingIndexDate.Keys) {
                    menpower -= buildingIndexDate[buildingIndex];
                }
            }
        }
        foreach (int partID in DateFile.instance.manpowerHomeUpList.Keys) {
            Dictionary<int, Dictionary<int, int>> manPowerPlaceDate = DateFile.instance.manpowerHomeUpList[partID];
            foreach (int placeID in manPowerPlaceDate.Keys) {
                Dictionary<int, int> buildingIndexDate = manPowerPlaceDate[placeID];
                foreach (int buildingIndex in buildingIndexDate.Keys) {
                    menpower -= buildingIndexDate[buildingIndex];
                }
            }
        }
        foreach (int partID in DateFile.instance.manpowerHomeRemoveList.Keys) {
            Dictionary<int, Dictionary<int, int>> manPowerPlaceDate = DateFile.instance.manpowerHomeRemoveList[partID];
            foreach (int placeID in manPowerPlaceDate.Keys) {
                Dictionary<int, int> buildingIndexDate = manPowerPlaceDate[placeID];
                foreach (int buildingIndex in buildingIndexDate.Keys) {
                    menpower -= buildingIndexDate[buildingIndex];
                }
            }
        }

        // The value is stored only while caching is on, so an ordinary call always recomputes.
        if (cacheCalcUseManPower) {
            cacheCalcUseManPowerFlag = true;
            cacheCalcUseManPowerValue = menpower;
        }
        return menpower;
    }
    
    /// <summary>
    /// 返还中兵力列表加项
    /// </summary>
    /// <param name="partId"></param>
    /// <param name="placeId"></param>
    /// <param name="menpower"></param>
    /// <param name="time"></param>
    public void AddBackManpower(int partId, int placeId, int menpower,int time) {
        // Merges into an existing entry: soldiers add up and the return time keeps the larger
        // value. Example: existing {4, 2} plus 3 soldiers with time 5 becomes {7, 5}; plus 3 with
        // time 1 stays {7, 2}.
        if (DateFile.instance.backManpowerList.ContainsKey(partId)) {
            if (DateFile.instance.backManpowerList[partId].ContainsKey(placeId)) {
                DateFile.instance.backManpowerList[partId][placeId][0]+=menpower;
                // Only a longer time replaces the stored one, so merged soldiers all come back on
                // the latest return.
                if (time > DateFile.instance.backManpowerList[partId][placeId][1]) {
                    DateFile.instance.backManpowerList[partId][placeId][1]=time;
                }
            }
            else {
                DateFile.instance.backManpowerList[partId].Add(placeId,new int[]{menpower,time});
            }
        }
        else {
            // New part ids get their own place dictionary holding a single {soldiers, time} entry.
            Dictionary<int, int[]> newBackManpowerList = new Dictionary<int, int[]>();
            newBackManpowerList.Add(placeId,new int[]{menpower,time});
            DateFile.instance.backManpowerList.Add(partId,newBackManpowerList);
        }
    }

    /// <summary>
    /// Records {soldiers, typ} for a production post and refreshes the manpower label.
    /// Dictionary.Add throws if the place already has an entry in this part, so a place can hold
    /// only one production post at a time.
    /// </summary>
    private void AddManpowerUse(int partId,int placeId,int menpower, int typ) {
        if (DateFile.instance.manpowerUseList.ContainsKey(partId)) {
            // typ is stored as element 1 and later picks the post's name from massageDate[151] in
            // the manpower tooltip.
            DateFile.instance.manpowerUseList[partId].Add(placeId,new int[]{menpower, typ});
        }
        else {
            Dictionary<int, int[]> newManpowerUseList = new Dictionary<int, int[]>();
            newManpowerUseList.Add(placeId,new int[]{menpower, typ});
            DateFile.instance.manpowerUseList.Add(partId,newManpowerUseList);
        }
        UpdateManpower();
    }
    
    /// <summary>
    /// 地图上领地资源生产率列表操作
    /// </summary>
    /// <param name="partId"></param>
    /// <param name="placeId"></param>
    /// <param name="menpower"></param>
    private void MakeUpList(int partId, int placeId, int menpower, int typ, Dictionary<int, Dictionary<int, int[]>> upList) {
        // Registers a producing place as {0, soldiers} in the given resource list, then books the
        // soldiers and refreshes that resource's output label; as with AddManpowerUse, adding the
        // same place twice throws.
        if (upList.ContainsKey(partId)) {
            // GetWorkPower computes output from the place's resource stock, so only the key
            // matters for production; the array values are not read anywhere in this class.
            upList[partId].Add(placeId,new int[]{0,menpower});
        }
        else {
            Dictionary<int, int[]> _upList = new Dictionary<int, int[]>();
            _upList.Add(placeId,new int[]{0,menpower});
            upList.Add(partId,_upList);
        }
        // Booking the soldiers runs UpdateManpower, which also refreshes the money label because a
        // manpower shortage reduces money income.
        AddManpowerUse(partId, placeId, menpower, typ);
        UpdateResourceUPText(typ);
    }
    
    /// <summary>
    /// Undoes MakeUpList; the two ledgers are cleaned independently, so a place missing from one is
    /// still removed from the other, and empty part dictionaries are pruned.
    /// </summary>
    private void RemoveUpList(int partId, int placeId, int typ, Dictionary<int, Dictionary<int, int[]>> upList) {
        if (upList.ContainsKey(partId)) {
            upList[partId].Remove(placeId);
            if (upList[partId].Count <= 0) {
                upList.Remove(partId);
            }
            UpdateResourceUPText(typ);
        }
        // The soldiers are simply freed; a return delay is only modelled when a caller also uses
        // AddBackManpower.
        if (DateFile.instance.manpowerUseList.ContainsKey(partId)) {
            DateFile.instance.manpowerUseList[partId].Remove(placeId);
            if (DateFile.instance.manpowerUseList[partId].Count <= 0) {
                DateFile.instance.manpowerUseList.Remove(partId);
            }
            UpdateManpower();
        }
    }
    
    /// <summary>
    /// 特定资源生产列表加项
    /// </summary>
    /// <param name="typ"></param>
    /// <param name="partId"></param>
    /// <param name="placeId"></param>
    /// <param name="menpower"></param>
    public void UPlistAdd(int typ,int partId,int placeId,int menpower){
        // typ 0 to 5 selects food, wood, stone, silk, herbal or money; any other value is ignored
        // without error.
        switch (typ)
        {
            case 0:
                MakeUpList(partId,placeId,menpower,typ,DateFile.instance.foodUPList);
                break;
            case 1:
                MakeUpList(partId,placeId,menpower,typ,DateFile.instance.woodUPList);
                break;
            case 2:
                MakeUpList(partId,placeId,menpower,typ,DateFile.instance.stoneUPList);
                break;
            case 3:
                MakeUpList(partId,placeId,menpower,typ,DateFile.instance.silkUPList);
                break;
            case 4:
                MakeUpList(partId,placeId,menpower,typ,DateFile.instance.herbalUPList);
                break;
            case 5:
                MakeUpList(partId,placeId,menpower,typ,DateFile.instance.moneyUPList);
                break;
        }
    }

    /// <summary>
    /// 特定资源生产列表移除项
    /// </summary>
    /// <param name="typ"></param>
    /// <param name="partId"></param>
    /// <param name="placeId"></param>
    public void UPlistRemove(int typ,int partId,int placeId) {
        // Same typ-to-list mapping as UPlistAdd; unknown types do nothing.
        switch (typ)
        {
            case 0:
                RemoveUpList(partId,placeId,typ,DateFile.instance.foodUPList);
                break;
            case 1:
                RemoveUpList(partId,placeId,typ,DateFile.instance.woodUPList);
                break;
            case 2:
                RemoveUpList(partId,placeId,typ,DateFile.instance.stoneUPList);
                break;
            case 3:
                RemoveUpList(partId,placeId,typ,DateFile.instance.silkUPList);
                break;
            case 4:
                RemoveUpList(partId,placeId,typ,DateFile.instance.herbalUPList);
                break;
            case 5:
                RemoveUpList(partId,placeId,typ,DateFile.instance.moneyUPList);
                break;
        }
    }
    
    /// <summary>
    /// Shows "available / max" and returns the available count; the available number's color is
    /// chosen by three cases: zero or below, below max, and max or above.
    /// </summary>
    public int UpdateManpower() {
        // GetUseManPower calls GetMaxManpower again internally, so the maximum is computed twice
        // per refresh unless caching is enabled.
        int manpower = GetMaxManpower();
        int useManPower = GetUseManPower();
        // Example: max 12 with 12 soldiers committed gives 0, which takes the first color, the
        // same as a shortfall.
        if (useManPower <= 0) {
            manpowerText.text=$"{DateFile.instance.SetColoer(20010, useManPower.ToString())} / {manpower}";
        }else if(useManPower<manpower){
            manpowerText.text=$"{DateFile.instance.SetColoer(10005, useManPower.ToString())} / {manpower}";
        }else {
            manpowerText.text=$"{DateFile.instance.SetColoer(20004, useManPower.ToString())} / {manpower}";
        }
        // Money income depends on available manpower (see ResourceUPValue), so the money label is
        // refreshed on every manpower refresh.
        UpdateResourceUPText(5);
        return useManPower;
    }

    /// <summary>
    /// 计算基础兵力
    /// </summary>
    /// <returns></returns>
    public int GetBaseMaxManpower() {
        // Before gameLine 10 the base is 0, which makes GetMaxManpower depend only on buildings.
        if (DateFile.instance.gameLine < 10) {
            return 0;
        }
        // Base count: 5, plus one per qualifying actor from GetGangActor(16, 9) who is not a
        // family member, plus one per family member with a nonzero field 27, plus the main actor's
        // resource 7.
        int baseManpower = 5;
        List<int> mianPartFamilyList = DateFile.instance.GetFamily(true, false);//家族成员
        //士兵列表
        List<int> putongshibingList = DateFile.instance.GetGangActor(16, 9);
        // A listed actor counts only if field 11 is above 14 and fields 26 and 6 are both 0; each
        // field is parsed with int.Parse.
        for (int i = 0; i < putongshibingList.Count; i++) {
            int actorId = putongshibingList[i];
            if (!mianPartFamilyList.Contains(actorId)) {
                int age = int.Parse(DateFile.instance.GetActorDate(actorId, 11, false));
                int injuryId= int.Parse(DateFile.instance.GetActorDate(actorId, 26, false));
                int cricket=int.Parse(DateFile.instance.GetActorDate(actorId, 6, false));
                if (age > 14 && injuryId == 0 && cricket == 0) { baseManpower += 1; }
            }
        }
        // Example: 3 qualifying actors, 1 family member with field 27 set and a resource-7 value
        // of 2 give 5 + 3 + 1 + 2 = 11.
        for (int i = 0; i < mianPartFamilyList.Count; i++) {
            int actorId = mianPartFamilyList[i];
            if(int.Parse(DateFile.instance.GetActorDate(actorId, 27, false))!=0) { baseManpower += 1; } //驻守职位
        }
        //最终兵力 = 角色兵力 + 基础兵力
        return ActorMenu.instance.ActorResource(DateFile.instance.MianActorID())[7] + baseManpower;
    }

    /// <summary>
    /// 计算总兵力
    /// </summary>
    /// <returns></returns>
    public int GetMaxManpower() {
        // Maximum = base plus a bonus from every building at home places, clamped to
        // 0..moneyUpValue (50).
        int manpower = GetBaseMaxManpower();
        //增益计算
        foreach (int partId in DateFile.instance.baseHomeDate.Keys) {
            Dictionary<int, int> placeHomeTypDate = DateFile.instance.baseHomeDate[partId];
            foreach (int placeId in placeHomeTypDate.Keys) {
                // Only places whose baseHomeDate entry is nonzero are scanned, and each such place
                // must have a homeBuildingsDate entry or the lookup throws.
                if (placeHomeTypDate[placeId] != 0) {
                    Dictionary<int, int[]> buildingsDate = DateFile.instance.homeBuildingsDate[partId][placeId];
                    foreach (int buildingIndex  in buildingsDate.Keys) {
                        int[] buildingDate = buildingsDate[buildingIndex];
                        // Field 61 of the building type is a per-level factor parsed as float;
                        // buildings with a factor of 0 or less add nothing.
                        float upManpower = float.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][61]);
                        if (upManpower > 0f) {
                            // Bonus = 1 + factor × level rounded by Convert.ToInt32, which rounds
                            // half to even: factor 0.5 at level 3 gives 1 + 2 = 3, at level 5
                            // gives 1 + 2 = 3 as well.
                            manpower += 1 + System.Convert.ToInt32(upManpower * buildingDate[1]);
                        }
                    }
                }
            }
        }
        // Example: a base of 11 plus bonuses of 45 clamps to 50.
        return Mathf.Clamp(manpower, 0, moneyUpValue);
    }

    /// <summary>
    /// 特定操作结束后移除特定容器的特定项（比如：往资源生产列表添加指定建筑，而特定操作（移除，升级，移除内，移除外）后需要将该项移除，此为移除项方法）
    /// </summary>
    /// <param name="partId"></param>
    /// <param name="placeId"></param>
    /// <param name="buildingIndex"></param>
    /// <param name="removeTyp">0移除内，1升级，2移除外</param>
    public void RemoveManPowerUse(int partId, int placeId, int buildingIndex, int removeTyp) {
        // Does not refresh the manpower label; TrunChange calls UpdateManpower after all building
        // changes instead.
        switch (removeTyp) {
            case 0:
                // Each branch checks all three keys before removing, so a missing entry is a
                // no-op, and it prunes the place and part dictionaries once they become empty.
                if (DateFile.instance.manpowerHomeUseList.ContainsKey(partId) &&
                    DateFile.instance.manpowerHomeUseList[partId].ContainsKey(placeId) &&
                    DateFile.instance.manpowerHomeUseList[partId][placeId].ContainsKey(buildingIndex)) {
                    DateFile.instance.manpowerHomeUseList[partId][placeId].Remove(buildingIndex);
                    if (DateFile.instance.manpowerHomeUseList[partId][placeId].Count <= 0) {
                        DateFile.instance.manpowerHomeUseList[partId].Remove(placeId);
                        if (DateFile.instance.manpowerHomeUseList[partId].Count <= 0) {
                            DateFile.instance.manpowerHomeUseList.Remove(partId);
                        }
                    }
                }
                break;
            case 1:
                if (DateFile.instance.manpowerHomeUpList.ContainsKey(partId) &&
                    DateFile.instance.manpowerHomeUpList[partId].ContainsKey(placeId) &&
                    DateFile.instance.manpowerHomeUpList[partId][placeId].ContainsKey(buildingIndex)) {
                    DateFile.instance.manpowerHomeUpList[partId][placeId].Remove(buildingIndex);
                    if (DateFile.instance.manpowerHomeUpList[partId][placeId].Count <= 0) {
                        DateFile.instance.manpowerHomeUpList[partId].Remove(placeId);
                        if (DateFile.instance.manpowerHomeUpList[partId].Count <= 0) {
                            DateFile.instance.manpowerHomeUpList.Remove(partId);
                        }
                    }
                }
                break;
            case 2:
                if (DateFile.instance.manpowerHomeRemoveList.ContainsKey(partId) &&
                    DateFile.instance.manpowerHomeRemoveList[partId].ContainsKey(placeId) &&
                    DateFile.instance.manpowerHomeRemoveList[partId][placeId].ContainsKey(buildingIndex)) {
                    DateFile.instance.manpowerHomeRemoveList[partId][placeId].Remove(buildingIndex);
                    if (DateFile.instance.manpowerHomeRemoveList[partId][placeId].Count <= 0) {
                        DateFile.instance.manpowerHomeRemoveList[partId].Remove(placeId);
                        if (DateFile.instance.manpowerHomeRemoveList[partId].Count <= 0) {
                            DateFile.instance.manpowerHomeRemoveList.Remove(partId);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 计算总共生产
    /// </summary>
    /// <param name="typ"></param>
    /// <param name="resourceList"></param>
    /// <returns></returns>
    public int ResourceUPValue(int typ,Dictionary<int,Dictionary<int,int[]>> resourceList){
        // Net income per season: the sum of GetWorkPower over all places in the list, minus the
        // upkeep of all buildings for this resource, minus a money penalty for a soldier shortage.
        int result=0;
        foreach (int partID in resourceList.Keys)
        {
            foreach (int placeID in resourceList[partID].Keys)
            {
                result=result+GetWorkPower(typ,partID,placeID);
            }
        }

        // GetAllBuildingNeedResource is indexed by typ, so it must hold an entry for each type 0
        // to 5.
        result = result - HomeSystem.instance.GetAllBuildingNeedResource()[typ];
        //金钱如果超出兵力-（多出的兵力*100）
        if (typ == 5) {
            // Only money is penalized: each soldier short costs 100, so an available manpower of
            // -3 reduces money income by 300.
            int useManpower = GetUseManPower();
            if (useManpower < 0) {
                // Example: two food places with 400 and 200 stock give 100 + 50 = 150; with an
                // upkeep of 30 the result is 120.
                result -= 100 * Mathf.Abs(useManpower);
            }
        }

        return result;
    }

    /// <summary>
    /// 改变地方资源
    /// </summary>
    /// <param name="partId"></param>
    /// <param name="placeId"></param>
    /// <param name="resourceid"></param>
    /// <param name="size"></param>
    /// <param name="random"></param>
    public void ChangePlaceResource(bool random,int size,int partId,int placeId,int resourceid,bool update=true){
        // A resourceid of -1 changes indexes 0 to 5 one after another; culture and stability
        // (indexes 6 and 7) are never touched here. size is a percent of each resource's place
        // maximum, and its sign sets the direction.
        if (resourceid == -1) {for(int i=0;i<6;i++){ChangeIt(partId,placeId,i,size,random);}}
        else {ChangeIt(partId,placeId,resourceid,size,random);}
        // The panel is redrawn only when the changed place is the one currently selected on the
        // world map; pass update false when batching several changes.
        if (update) {
            if (WorldMapSystem.instance.choosePartId == partId && WorldMapSystem.instance.choosePlaceId == placeId) {
                UpdatePlaceResource(WorldMapSystem.instance.choosePartId,WorldMapSystem.instance.choosePlaceId);
            }
        }
    }

    //改变额度
    private void ChangeIt(int partId,int placeId,int index,int size,bool random){
        // The maximum for resource index i is map field i + 1, matching the layout
        // UpdatePlaceResource uses.
        int typVaule = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, index + 1));//地域当前资源最大值

        // GetPlaceResource returns current values indexed like the labels: 0 to 5 produced
        // resources, 6 culture, 7 stability.
        int oldSize=DateFile.instance.GetPlaceResource(partId,placeId)[index];//当前资源值

        // Example: maximum 300 and size 10 give 30; with random true the amount is drawn from 0 to
        // 30 inclusive, because the integer Random.Range excludes its upper bound and the code
        // adds 1.
        int changeSize = random ? Random.Range(0, typVaule * size / 100 + 1) : typVaule * size / 100;
        // Integer division can yield 0 for small maxima (50 × 1 / 100 = 0), so any nonzero size is
        // forced to move the value by at least 1 in its direction.
        if (size > 0) {
            changeSize = Mathf.Max(changeSize, 1);
        } else if (size < 0) {
            changeSize = Mathf.Min(changeSize, -1);
        }
        // The new value stays within 0..maximum: 290 + 30 with a maximum of 300 stores 300.
        int newSize=Mathf.Clamp(oldSize+changeSize, 0, typVaule);//新数值

        // Changing a place's stock alters its GetWorkPower output, which is why the matching
        // income label is refreshed right after.
        DateFile.instance.ChangePlaceResource(partId,placeId, index, newSize);
        UpdateResourceUPText(index);
    }
    
    //资源产出界面
    public void UpdateResourceUPText(int index)
    {
        // Indexes outside 0 to 5 fall through without effect, which also covers a buildingJob of 0
        // passed in as -1 by TrunChange.
        switch(index)
        {
            case 0:
                UpdateResourceUP(index,foodUPText,DateFile.instance.foodUPList);
                break;
            case 1:
                UpdateResourceUP(index,woodUPText,DateFile.instance.woodUPList);
                break;
            case 2:
                UpdateResourceUP(index,stoneUPText,DateFile.instance.stoneUPList);
                break;
            case 3:
                UpdateResourceUP(index,silkUPText,DateFile.instance.silkUPList);
                break;
            case 4:
                UpdateResourceUP(index,herbalUPText,DateFile.instance.herbalUPList);
                break;
            case 5:
                UpdateResourceUP(index,moneyUPText,DateFile.instance.moneyUPList);
                break;
        }
    }
    //上方资源栏数字更新
    private void UpdateResourceUP(int index,Text upText,Dictionary<int,Dictionary<int,int[]>> resourceList) {
        // ResourceUPValue is recomputed in full on every refresh, walking the whole production
        // list and calling GetAllBuildingNeedResource.
        int vaule = ResourceUPValue(index,resourceList);
        // A net value of 0 hides the label instead of showing "+0".
        if (vaule == 0) {
            upText.text="";
        }
        else {
            if (vaule > 0) {
                upText.text = DateFile.instance.SetColoer(20004, "+"+vaule);
            }else {
                upText.text = DateFile.instance.SetColoer(20010, "-" + Mathf.Abs(vaule));
            }
        }
    }


    //地方资源状况更新
    public void UpdatePlaceResource(int partId,int placeId){
        // The returned array must hold at least eight values, one for each label.
        int[] resourceValue=DateFile.instance.GetPlaceResource(partId,placeId);

        placeFoodText.text=resourceValue[0].ToString();
        placeWoodText.text=resourceValue[1].ToString();
        placeStoneText.text=resourceValue[2].ToString();
        placeSilkText.text=resourceValue[3].ToString();
        placeHerbalText.text=resourceValue[4].ToString();
        placeMoneyText.text=resourceValue[5].ToString();
        placeCultureText.text=resourceValue[6].ToString();
        placeStableText.text=resourceValue[7].ToString();

        // Map fields 1 to 8 are the maxima, kept as strings for the labels and parsed again for
        // the bars.
        string[] maxSizes=new string[]{DateFile.instance.GetNewMapDate(partId,placeId,1),
                                       DateFile.instance.GetNewMapDate(partId,placeId,2),
                                       DateFile.instance.GetNewMapDate(partId,placeId,3),
                                       DateFile.instance.GetNewMapDate(partId,placeId,4),
                                       DateFile.instance.GetNewMapDate(partId,placeId,5),
                                       DateFile.instance.GetNewMapDate(partId,placeId,6),
                                       DateFile.instance.GetNewMapDate(partId,placeId,7),
                                       DateFile.instance.GetNewMapDate(partId,placeId,8)};
        maxPlaceFoodText.text="/ "+maxSizes[0];
        maxPlaceWoodText.text="/ "+maxSizes[1];
        maxPlaceStoneText.text="/ "+maxSizes[2];
        maxPlaceSilkText.text="/ "+maxSizes[3];
        maxPlaceHerbalText.text="/ "+maxSizes[4];
        maxPlaceMoneyText.text="/ "+maxSizes[5];
        maxPlaceCultureText.text="/ "+maxSizes[6];
        maxPlaceStableText.text="/ "+maxSizes[7];

        // Bar fill is current / maximum as a float, with the maximum raised to at least 1 so a
        // zero maximum cannot divide by zero; 150 of 300 fills half.
        for (int i = 0; i < resourceBars.Length; i++) {
            resourceBars[i].fillAmount = resourceValue[i]/Mathf.Max(1f,float.Parse(maxSizes[i]));
        }
    }

    //资源改变(带UI)
    public void ChangeResource(int actorId, int index, int val, bool canShow = true) {
        // A val of 0 changes nothing, and shows neither a tween nor a tip.
        if (val != 0) {
            int result=0;
            // The stored values are read once here; the result is computed from them and written
            // back as a string at the end.
            int[] actorResource=ActorMenu.instance.ActorResource(actorId);

            //主角
            if(actorId==DateFile.instance.MianActorID()){
                // For the main actor, resources 0 to 4 are capped at 1000 + GetMaxResource(), the
                // rest only floored at 0. Example: 950 food plus 100 with no storage buildings
                // stores 1000.
                result = index<=4 ? 
                    Mathf.Clamp(actorResource[index]+val,0,baseMaxResource+GetMaxResource()) : 
                    Mathf.Max(0,actorResource[index]+val);//上限1000，再额外加上主角据点上限加成的和
                // The displayed number runs from its current shown value to the new one over one
                // second, independent of Time.timeScale because of SetUpdate(true); index must be
                // below 7 since resourceShow has seven entries.
                DOTween.To(()=> resourceShow[index], i=>resourceShow[index]=i, result, 1).SetUpdate(true);
                //显示提示
                if (canShow) {
                    // The tip text takes its resource name from the '|'-separated list in
                    // massageDate[7018][4] at this index; 5007 is used for gains and 5008 for
                    // losses.
                    if (val > 0) {
                        TipsWindow.instance.SetTips(5007,new string[]
                            {DateFile.instance.massageDate[7018][4].Split('|')[index], Mathf.Abs(val).ToString()}, 
                            100, -755f, -380f);
                    }else if (val < 0) {
                        TipsWindow.instance.SetTips(5008,new string[]
                            {DateFile.instance.massageDate[7018][4].Split('|')[index], Mathf.Abs(val).ToString()}, 
                            100, -755f, -380f);
                    }
                }
            }
            //其他人
            else{
                // Other actors' cap comes from the preset gang group chosen by the gang value id
                // built from their fields 19 and 20.
                int gangValueId=DateFile.instance.GetGangValueId(int.Parse(DateFile.instance.GetGangDate(int.Parse(DateFile.instance.GetActorDate(actorId,19,false)),999)),int.Parse(DateFile.instance.GetActorDate(actorId,20,false)));
                // Field 712 of that preset is added to the 1000 base for resources 0 to 4.
                int maxValue=baseMaxResource+int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][712]);
                // Other actors get no display tween and no tip; only their stored data changes.
                result = index<=4 ? 
                    Mathf.Clamp(actorResource[index]+val,0,maxValue) : 
                    Mathf.Max(0,actorResource[index]+val);//其他角色的资源上限以各派系预设为准
            }

            // Resources are stored at actor fields 401 + index, so index 0 writes field 401.
            DateFile.instance.actorsDate[actorId][401 + index] = result.ToString();
        }
    }

    //两个角色资源
    public void ChangeTwoActorResource(int loseResourceActorId,int getResourceActorId,int resourceId,int resourceSize, bool canShow = true){
        // Each side is clamped on its own, so the transfer need not balance: a loser holding 30
        // asked for 50 ends at 0 while the gainer still receives 50 (up to its cap). The gain is
        // applied first.
        ChangeResource(getResourceActorId, resourceId, resourceSize, canShow);
        ChangeResource(loseResourceActorId, resourceId, -resourceSize, canShow);
    }
    //场景资源上限计算
    public int GetMaxResource(){
        // Extra storage granted by home buildings, added to the 1000 base for the main actor's
        // resources 0 to 4.
        int result=0;
        // Keys are copied into lists before iterating, the same pattern used throughout this
        // class.
        List<int> allPlaceID = new List<int>(DateFile.instance.baseHomeDate.Keys);
        for (int u = 0; u < allPlaceID.Count; u++) {//x
            int partID = allPlaceID[u];
            List<int> allPartPlaceID = new List<int>(DateFile.instance.baseHomeDate[partID].Keys);
            for (int t = 0; t < allPartPlaceID.Count; t++) {//y
                int placeID = allPartPlaceID[t];
                // Places whose baseHomeDate value is 0 are skipped.
                if (DateFile.instance.baseHomeDate[partID][placeID] != 0) {//有建筑的地方才计算
                    List<int> allBuildingIndex = new List<int>(DateFile.instance.homeBuildingsDate[partID][placeID].Keys);
                    for (int s = 0; s < allBuildingIndex.Count; s++) {//z
                        int buildingIndex = allBuildingIndex[s];
                        int[] homeBuildingDate = DateFile.instance.homeBuildingsDate[partID][placeID][buildingIndex];
                        // Field 63 of the building type is a per-level storage bonus; buildings
                        // without a positive value contribute nothing.
                        if (int.Parse(DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][63])>0) {
                            result += int.Parse(DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][63])*homeBuildingDate[1];
                        }
                    }
                }
            }
        }
        // A flat 400 is added only when some building contributes: one building with field 63 =
        // 100 at level 3 gives 300 + 400 = 700, and no such building gives 0.
        return result!=0 ? 400+result : 0;
    }

    /// <summary>
    /// 更新资源UI，包括：资源槽，兵力，资源右键详情/地图上详情
    /// </summary>
    /// <param name="resource"></param>
    public void UpdateResourceText(GameObject resource){
        // The hovered object's name must be of the form "text,index"; the number after the first
        // comma selects the resource row in resourceDate.
        WindowManage.instance.informationName.text=DateFile.instance.resourceDate[int.Parse(resource.name.Split(',')[1])][0];
        string mainTip=DateFile.instance.resourceDate[int.Parse(resource.name.Split(',')[1])][99]+"\n";
        string otherMassage="";
        // Indexes 0 to 5 list production sources, 7 lists manpower commitments, and any other
        // index shows only the header text.
        int resourceIndec = int.Parse(resource.name.Split(',')[1]);//资源id
        // Resources 0 to 4 show the total cap followed by its split into the 1000 base and the
        // building bonus.
        if (resourceIndec <= 4) {//0-4是五个实物资源
            int maxResource = GetMaxResource();//上限计算
            mainTip += $"\n{DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[21][5] + (baseMaxResource+maxResource))}\n";
            mainTip += $"{DateFile.instance.SetColoer(10003, $"     ·{DateFile.instance.massageDate[21][2]}{baseMaxResource}")}\n";
            mainTip += $"{DateFile.instance.SetColoer(20004, $"     ·{DateFile.instance.massageDate[21][4]}{maxResource}")}\n";
        }
        // Fetched before the switch so the upkeep line below can be added for indexes 0 to 5.
        int[] allBuildingNeed=HomeSystem.instance.GetAllBuildingNeedResource();
        switch (resourceIndec){
            case 0:
                otherMassage += ShowResourceFrom(resourceIndec,DateFile.instance.foodUPList);
                break;
            case 1:
                otherMassage += ShowResourceFrom(resourceIndec,DateFile.instance.woodUPList);
                break;
            case 2:
                otherMassage += ShowResourceFrom(resourceIndec,DateFile.instance.stoneUPList);
                break;
            case 3:
                otherMassage += ShowResourceFrom(resourceIndec,DateFile.instance.silkUPList);
                break;
            case 4:
                otherMassage += ShowResourceFrom(resourceIndec,DateFile.instance.herbalUPList);
                break;
            case 5:
                otherMassage += ShowResourceFrom(resourceIndec,DateFile.instance.moneyUPList);
                break;
            // Manpower shows base and building bonus as separate lines, then one line per
            // commitment in each of the five ledgers GetUseManPower subtracts.
            case 7:
                // The bonus line is GetMaxManpower minus the base, so it already reflects the
                // clamp to 50.
                int baseMaxManpower = GetBaseMaxManpower();
                mainTip += $"\n{DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[22][2])}\n";
                mainTip += $"{DateFile.instance.SetColoer(10003, $"     ·{DateFile.instance.massageDate[21][2]}{baseMaxManpower}")}\n";
                mainTip += $"{DateFile.instance.SetColoer(20004, $"     ·{DateFile.instance.massageDate[21][3]}{GetMaxManpower()-baseMaxManpower}")}\n";
                // Production posts: each line shows soldier count, place name and the post type
                // name taken from massageDate[151] by the stored typ.
                List<int> manpowerUsePartList = new List<int>(DateFile.instance.manpowerUseList.Keys);
                for (int t = 0; t < manpowerUsePartList.Count; t++) {//资源生产占用的士兵
                    int partId = manpowerUsePartList[t];
                    List<int> manpowerUsePlaceList = new List<int>(DateFile.instance.manpowerUseList[partId].Keys);
                    for (int i = 0; i < manpowerUsePlaceList.Count; i++) {
                        int placeId = manpowerUsePlaceList[i];
                        int menpowerType = DateFile.instance.manpowerUseList[partId][placeId][1];
                        // A place's display name is map field 98 followed by map field 0.
                        string changeMenpower =DateFile.instance.GetNewMapDate(partId, placeId, 98)+
                                               DateFile.instance.GetNewMapDate(partId,placeId,0);
                        otherMassage += $"{DateFile.instance.SetColoer(10005,DateFile.instance.manpowerUseList[partId][placeId][0].ToString())}"+
                                        $"{DateFile.instance.massageDate[4][0].Split('|')[0]}{DateFile.instance.SetColoer(10002, changeMenpower)}"+
                                        $"{DateFile.instance.massageDate[4][0].Split('|')[1]}{DateFile.instance.massageDate[151][0].Split('|')[menpowerType]}{DateFile.instance.massageDate[4][0].Split('|')[2]}\n";
                    }
                }
                // Returning soldiers show their count and, in parentheses, the seasons left before
                // ManpowerBackChange frees them.
                List<int> backManpowerPartList = new List<int>(DateFile.instance.backManpowerList.Keys);
                for (int t = 0; t < backManpowerPartList.Count; t++) {//返还中的士兵
                    int partId = backManpowerPartList[t];
                    List<int> backManpowerPlaceList = new List<int>(DateFile.instance.backManpowerList[partId].Keys);
                    for (int i = 0; i < backManpowerPlaceList.Count; i++) {
                        int placeId = backManpowerPlaceList[i];
                        // Both numbers come from the {soldiers, time} array that AddBackManpower
                        // maintains.
                        otherMassage += $"{DateFile.instance.SetColoer(10005,DateFile.instance.backManpowerList[partId][placeId][0].ToString())}"+
                                        $"{DateFile.instance.massageDate[6][0]}{DateFile.instance.SetColoer(20002, $" ( {DateFile.instance.backManpowerList[partId][placeId][1]} ) ")}\n";
                    }
                }
                // The three home ledgers list one line per building index, each with the place
                // name.
                List<int> homeSoldierUsePartList = new List<int>(DateFile.instance.manpowerHomeUseList.Keys);
                for (int t = 0; t < homeSoldierUsePartList.Count; t++) {//建造建筑
                    int partId = homeSoldierUsePartList[t];
                    List<int> homeSoldierUsePlaceList = new List<int>(DateFile.instance.manpowerHomeUseList[partId].Keys);
                    for (int i = 0; i < homeSoldierUsePlaceList.Count; i++) {
                        int placeId = homeSoldierUsePlaceList[i];
                        List<int> homeSoldierUseBuildingList = new List<int>(DateFile.instance.manpowerHomeUseList[partId][placeId].Keys);
                        for (int j = 0; j < homeSoldierUseBuildingList.Count; j++) {
                            int buildingIndex = homeSoldierUseBuildingList[j];
                            otherMassage += $"{DateFile.instance.SetColoer(10005, DateFile.instance.manpowerHomeUseList[partId][placeId][buildingIndex].ToString())}"+
                                            $"{DateFile.instance.massageDate[4][1].Split('|')[0]}{DateFile.instance.SetColoer(10002,DateFile.instance.GetNewMapDate(partId, placeId, 0))}{DateFile.instance.massageDate[4][1].Split('|')[1]}\n";
                        }
                    }
                }
                // Same layout as the construction ledger, using message variant 2.
                List<int> upSoldierUsePartList = new List<int>(DateFile.instance.manpowerHomeUpList.Keys);
                for (int t = 0; t < upSoldierUsePartList.Count; t++) {//升级建筑
                    int partId = upSoldierUsePartList[t];
                    List<int> upSoldierUsePlaceList = new List<int>(DateFile.instance.manpowerHomeUpList[partId].Keys);
                    for (int i = 0; i < upSoldierUsePlaceList.Count; i++) {
                        int placeId = upSoldierUsePlaceList[i];
                        List<int> upSoldierUseBuildingList = new List<int>(DateFile.instance.manpowerHomeUpList[partId][placeId].Keys);
                        for (int j = 0; j < upSoldierUseBuildingList.Count; j++) {
                            int buildingIndex = upSoldierUseBuildingList[j];
                            otherMassage += $"{DateFile.instance.SetColoer(10005, DateFile.instance.manpowerHomeUpList[partId][placeId][buildingIndex].ToString())}"+
                                            $"{DateFile.instance.massageDate[4][2].Split('|')[0]}{DateFile.instance.SetColoer(10002,DateFile.instance.GetNewMapDate(partId, placeId, 0))}{DateFile.instance.massageDate[4][2].Split('|')[1]}\n";
                        }
                    }
                }
                // Removal lines pick their message variant by field 7 of the building data, as 3 +
                // that value.
                List<int> removeSoldierUsePartList = new List<int>(DateFile.instance.manpowerHomeRemoveList.Keys);
                for (int t = 0; t < removeSoldierUsePartList.Count; t++) {//拆除建筑
                    int partId = removeSoldierUsePartList[t];
                    List<int> removeSoldierUsePlaceList = new List<int>(DateFile.instance.manpowerHomeRemoveList[partId].Keys);
                    for (int i = 0; i < removeSoldierUsePlaceList.Count; i++) {
                        int placeId = removeSoldierUsePlaceList[i];
                        List<int> removeSoldierUseBuildingList = new List<int>(DateFile.instance.manpowerHomeRemoveList[partId][placeId].Keys);
                        for (int j = 0; j < removeSoldierUseBuildingList.Count; j++) {
                            int buildingIndex = removeSoldierUseBuildingList[j];
                            // Field 7 is the removal type that TrunChange also uses to choose
                            // event 59 + type and the refund factor.
                            int removeTyp = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex][7];
                            otherMassage += $"{DateFile.instance.SetColoer(10005, DateFile.instance.manpowerHomeRemoveList[partId][placeId][buildingIndex].ToString())}"+
                                            $"{DateFile.instance.massageDate[4][3+removeTyp].Split('|')[0]}{DateFile.instance.SetColoer(10002,DateFile.instance.GetNewMapDate(partId, placeId, 0))}{DateFile.instance.massageDate[4][3+removeTyp].Split('|')[1]}\n";
                        }
                    }
                }
                break;
        }

        // Upkeep and the soldier-shortage penalty apply only to produced resources 0 to 5.
        if (resourceIndec <= 5) {
            // Only a positive upkeep is listed; it is the same amount ResourceUPValue subtracts.
            if (allBuildingNeed[resourceIndec] > 0) {
                otherMassage += $"{DateFile.instance.SetColoer(20010, "- " + allBuildingNeed[resourceIndec])}{DateFile.instance.massageDate[2][1]}{DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[2][2])}\n";
            }

            // Mirrors the money penalty in ResourceUPValue: 100 per missing soldier.
            if (resourceIndec == 5) {
                int useManpower = GetUseManPower();
                if (useManpower < 0) {
                    otherMassage += $"{DateFile.instance.SetColoer(20010, "- " + 100 * Mathf.Abs(useManpower))}{DateFile.instance.massageDate[2][1]}{DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[2][5])}\n";
                }
            }
        }

        // The detail part is appended after a blank line only when something was listed.
        WindowManage.instance.informationMassage.text = otherMassage!="" ? mainTip+"\n"+otherMassage : mainTip;
    }

    //计算地方的产出
    public int GetWorkPower(int workTyp,int partId,int placeId){
        // Money uses the 50 percent rate, every other type 25 percent.
        int valueUp = workTyp == 5 ? moneyUpValue : resourceUPVaule;
        //资源设定为0时产出翻倍
        if (DateFile.instance.worldResource == 0) {
            // With worldResource at 0 the rate doubles, so food yields 50 percent and money 100
            // percent of the stock.
            valueUp *= 2;
        }
        // Integer math truncates: a stock of 10 food at 25 percent gives 2.
        int workPower = DateFile.instance.GetPlaceResource(partId,placeId)[workTyp] * valueUp / 100;//产出=当前地方资源*比率
        return workPower;
    }

    //显示来源
    private string ShowResourceFrom(int typ,Dictionary<int,Dictionary<int,int[]>> list){
        // Builds one line per producing place with its output; the color code is picked from the
        // sign of the output, with a separate one for zero.
        string otherMassage="";
        // The list argument selects which resource's places are shown, while typ selects the stock
        // GetWorkPower reads.
        List<int> upListPartList = new List<int>(list.Keys);
        for (int partIDIndex = 0; partIDIndex < upListPartList.Count; partIDIndex++)
        {
            int partID = upListPartList[partIDIndex];
            List<int> upListPlaceList = new List<int>(list[partID].Keys);
            for (int placeIDIndex = 0; placeIDIndex < upListPlaceList.Count; placeIDIndex++) {
                int placeID = upListPlaceList[placeIDIndex];
                int upListValue=GetWorkPower(typ,partID,placeID);
                string worldMap=DateFile.instance.GetNewMapDate(partID,placeID,98)+DateFile.instance.GetNewMapDate(partID,placeID,0);
                // A place producing 0 is still listed, so the player can see posts that yield
                // nothing.
                if (upListValue > 0) {
                    otherMassage += $"{DateFile.instance.SetColoer(20004, $"+ {upListValue} / {DateFile.instance.massageDate[3][1]}")}"+
                                    $"{DateFile.instance.massageDate[2][0]}{DateFile.instance.SetColoer(10002, worldMap)}\n";
                }else if(upListValue<0){
                    otherMassage+=$"{DateFile.instance.SetColoer(20010, $"- {upListValue} / {DateFile.instance.massageDate[3][1]}")}"+
                                  $"{DateFile.instance.massageDate[2][0]}{DateFile.instance.SetColoer(10002, worldMap)}\n";
                }else {
                    otherMassage+=$"{DateFile.instance.SetColoer(20002, $"+ {upListValue} / {DateFile.instance.massageDate[3][1]}")}"+
                                  $"{DateFile.instance.massageDate[2][0]}{DateFile.instance.SetColoer(10002, worldMap)}\n";
                }
            }
        }
        return otherMassage;
    }
    
    //时间流逝
    public void ChangeTime(bool changeTrun,int time=1){
        // Remaining days never drop below 0, even when time exceeds them.
        DateFile.instance.dayTime=Mathf.Max(DateFile.instance.dayTime-time,0);

        //一季过了
        if (changeTrun) {
            // A season change starts only when the caller allows it and days have run out;
            // otherwise the clock simply shows 0 days left.
            if (DateFile.instance.dayTime <= 0) {
                ChangeTrun(true);
            }
        }

        // Runs before the season change coroutine advances anything, so the display first shows
        // the drained clock and DoChangeTrun refreshes it again later.
        UpdateMaxDayTime();
    }

    //季节更新剩余时间更新
    public void UpdateMaxDayTime(){
        // The current solar term index drives the year line, the season number (dayTrun / 2) and
        // the term disk.
        int dayTrun=DateFile.instance.GetDayTrun(0);
        yearText.text=$"{DateFile.instance.massageDate[16][1]}" +
                      $"{DateFile.instance.SetColoer(10003, DateFile.instance.year.ToString())}" +
                      $"{DateFile.instance.massageDate[16][3]}" +
                      $"{DateFile.instance.SetColoer(10003, DateFile.instance.solarTermsDate[dayTrun][99])}" +
                      $"{DateFile.instance.massageDate[16][4]} " +
                      $"{DateFile.instance.SetColoer(10003, DateFile.instance.solarTermsDate[dayTrun][1])}";
        // Terms step by 2 per season, so halving gives the season number shown.
        trunText.text=(dayTrun/2).ToString();
        timeText.text=DateFile.instance.dayTime.ToString();
        // Example: 15 of 30 days left fills the time disk to 0.25; the tween takes 0.5 seconds and
        // ignores Time.timeScale.
        timeDisk.DOFillAmount(Mathf.Min(0.5f,(float)DateFile.instance.dayTime/(float)DateFile.instance.GetMaxDayTime()*0.5f),0.5f).SetUpdate(true);
        trunDisk.DOFillAmount(Mathf.Min(0.5f,(float)dayTrun/(float)DateFile.instance.GetMaxTrun()*0.5f),0.5f).SetUpdate(true);

        // The remaining days changed, so the planned travel path to the current target is
        // recomputed.
        WorldMapSystem.instance.UpdateMovePath(WorldMapSystem.instance.targetPlaceId);
    }

    
    /// <summary>
    /// 升季事件
    /// </summary>
    public void ChangeTrunButton() {
        //新手引导中，禁止点击
        if (DateFile.instance.teachingOpening > 0) {
            // During the tutorial the button does nothing at all.
            return;
        }
        // Path movement is stopped before the blocking checks, so a click cancels travel even when
        // the season change itself is refused.
        WorldMapSystem.instance.startPathMove = false;
        //当时间正在变更或部分窗口打开时，点击无效
        if (YesOrNoWindow.instance.MaskShow() || WorldMapSystem.instance.partWorldMapWindow.activeInHierarchy ||
            SystemSetting.instance.SystemSettingWindow.activeInHierarchy ||
            StorySystem.instance.storySystem.activeInHierarchy || DateFile.instance.battleStart ||
            trunChangeImage[0].gameObject.activeSelf) {
            // An active first overlay image means the change animation is still on screen, so the
            // click is ignored.
            return;
        }
        
        // Any warning (days left, full bag or full warehouse) turns the click into a confirmation
        // dialog listing them.
        var massage = ChangeTrunYONMassage(null);
        // Each warning goes on its own line, followed by the dialog's closing text.
        if (massage.Count > 0) {
            string otherText="";
            for (int i = 0; i < massage.Count; i++) {
                otherText = otherText + massage[i]+"\n";
            }
            // Dialog id 201 carries the confirmation; what happens on confirm is decided by the
            // dialog's owner, not here.
            YesOrNoWindow.instance.SetYesOrNoWindow(201,
                DateFile.instance.massageDate[7021][0].Split('|')[0],
                   $"{otherText}{DateFile.instance.massageDate[7021][0].Split('|')[1]}", false, true);
        }else {
            // With nothing to warn about, the season changes immediately with the animation.
            ChangeTrun(true);
        }
    }

    /// <summary>
    /// Collects the reasons to confirm a season change; an empty list means it can proceed without
    /// asking.
    /// </summary>
    public List<string> ChangeTrunYONMassage(string baseString) {
        int mainActor = DateFile.instance.MianActorID();
        List<string> massage = new List<string>();
        // An optional caller line is put first; null adds nothing.
        if (baseString != null) {
            massage.Add(baseString);
        }
        // Unused days left in the season.
        if (DateFile.instance.dayTime > 0) {
            massage.Add($"{DateFile.instance.massageDate[7021][1].Split('|')[0]}");
        }
        // The main actor carries more than allowed.
        if (ActorMenu.instance.GetUseItemSize(mainActor) > ActorMenu.instance.GetMaxItemSize(mainActor)) {
            massage.Add($"{DateFile.instance.massageDate[7021][1].Split('|')[1]}");
        }
        // GetUseItemSize(-999) is compared with the warehouse limit from Warehouse.
        if (ActorMenu.instance.GetUseItemSize(-999) > Warehouse.instance.GetWarehouseMaxSize()) {
            massage.Add($"{DateFile.instance.massageDate[7021][1].Split('|')[2]}");
        }
        // Message texts are the '|'-separated parts of massageDate[7021][1], in the order checked.
        return massage;
    }

    /// <summary>
    /// 改变季节
    /// </summary>
    public void ChangeTrun(bool showChange) {
        // A request during a running season change is dropped without queueing.
        if (trunChangeing) {
            return;
        }

        // The guard stays up until the last line of DoChangeTrun.
        trunChangeing = true;
        // DoChangeTrun reads this later to decide whether to show the summary window and autosave,
        // and CloseTrunChangeWindow resets it.
        DateFile.instance.showTrunChange = showChange;
        // With the animation the logic starts 0.3 s plus 2 s later; without it, 0.1 s later.
        if (showChange) {
            StartCoroutine(ShowTrunChangeImage(0.3f));
        }
        else {
            StartCoroutine(DoChangeTrun(0.1f));
        }
    }

    /// <summary>
    /// Crossfades two term illustrations over two seconds while the season logic starts in parallel
    /// after the same two seconds.
    /// </summary>
    IEnumerator ShowTrunChangeImage(float waitTime) {
        trunChangeText.text = "";
        yield return new WaitForSeconds(waitTime);
        // Computed from the term before DoChangeTrun advances it. Example: dayTrun 10 gives
        // nowTrun 8 and beforeTrun 6; dayTrun 2 gives nowTrun 0 and beforeTrun GetMaxTrun() - 2.
        int nowTrun = Mathf.Max(DateFile.instance.GetDayTrun(0) - 2, 0);
        // A nowTrun of 0 wraps beforeTrun to the last term of the year.
        int beforeTrun = nowTrun <= 0 ? DateFile.instance.GetMaxTrun() - 2 : nowTrun - 2;
        // Image 1 is shown first and image 2 second, each picked from GetSprites by these indexes.
        trunChangeImage[1].sprite=GetSprites.instance.trunChangeImage[nowTrun];
        trunChangeImage[2].sprite=GetSprites.instance.trunChangeImage[beforeTrun];
        trunChangeImage[0].color=new Color(1, 1, 1, 0);
        trunChangeImage[1].color=new Color(1, 1, 1, 0);
        trunChangeImage[2].color=new Color(1, 1, 1, 0);
        trunChangeImage[0].gameObject.SetActive(true);
        // The overlay and image 1 fade in during the first second.
        trunChangeImage[0].DOColor(new Color(1, 1, 1, 1), 1f).SetUpdate(true);
        trunChangeImage[1].DOColor(new Color(1, 1, 1, 1), 1f).SetUpdate(true);
        // During the second second image 1 fades out while image 2 fades in, all on unscaled time.
        trunChangeImage[1].DOColor(new Color(1, 1, 1, 0), 1f).SetUpdate(true).SetDelay(1f);
        trunChangeImage[2].DOColor(new Color(1, 1, 1, 1), 1f).SetUpdate(true).SetDelay(1f);
        // The sound starts halfway, when image 2 begins to appear, using the same index.
        StartCoroutine(DoChangeTrunAudio(1f, beforeTrun));
        // This waits with unscaled time; the wait above uses scaled WaitForSeconds.
        StartCoroutine(DoChangeTrun(2f));
    }

    IEnumerator DoChangeTrunAudio(float waitTime, int newTrun) {
        // Plays the term's sound effect after a delay measured in real time.
        yield return new WaitForSecondsRealtime(waitTime);
        trunChangeAudio.clip = DateFile.instance.SolarTermsSE[newTrun];
        trunChangeAudio.Play();
    }
    
    /// <summary>
    /// Advances the calendar, runs the season logic and the follow-up steps in a fixed order, then
    /// releases the re-entry guard.
    /// </summary>
    IEnumerator DoChangeTrun(float waitTime) {
        // The event lists are replaced before the wait so TrunChange, the AI and the age change
        // all fill fresh lists for this season.
        gameOver = false;
        // Also cleared for the summary: SetTrunChangeWindow turns this list into icons.
        changTrunEvents = new List<int[]>();
        aiEventDate = new List<int[]>();
        allActors = new List<int>();
        // Waits in real time, so the delay holds even when the game is paused.
        yield return new WaitForSecondsRealtime(waitTime);
        //需要在换季时删除的物品
        {
            // Items queued for deletion are copied into a set, limited to ones that still exist,
            // then deleted, and the queue is emptied.
            HashSet<int> items = new HashSet<int>(DateFile.instance.lateDeleteItems);
            // Filtering first means deleting an item queued twice or already removed is skipped.
            DateFile.instance.FilterExistItems(items);
            foreach (int itemID in items) {
                DateFile.instance.DeleteItemDate(itemID);
            }
            DateFile.instance.lateDeleteItems.Clear();
            items.Clear();
        }
        // Changed before any tips appear in the season logic.
        TipsWindow.instance.showTipsTime = -100;
        //进入下一季
        DateFile.instance.dayTrun -= 2;
        //过年了
        if (DateFile.instance.dayTrun <= 0) {
            // Terms run downward in steps of 2; reaching 0 or below starts a new year at the
            // highest term. Example: dayTrun 2 becomes 0, so year + 1 and dayTrun = GetMaxTrun().
            DateFile.instance.year++;
            DateFile.instance.dayTrun = DateFile.instance.GetMaxTrun();
        }

        // Read after the advance, so these are the new term's events; field 101 is a '|'-separated
        // list and ids of 0 are skipped.
        string[] trunEvent = DateFile.instance.solarTermsDate[DateFile.instance.GetDayTrun(0)][101].Split('|');//换季事件
        for (int i = 0; i < trunEvent.Length; i++) {
            int eventId = int.Parse(trunEvent[i]);
            // Each event is stored as a one-element array, carrying no place parameters.
            if (eventId != 0) {
                changTrunEvents.Add(new int[]{eventId});
            }
        }
        // The new season starts with a full day count.
        DateFile.instance.dayTime = DateFile.instance.GetMaxDayTime();
        // Raised before TrunChange starts so the wait below cannot pass before it runs.
        doChangeTrun=true;
        // TrunChange applies income, building changes, story timers, AI and gong fa equipment.
        StartCoroutine(TrunChange());
        // Waits one frame at a time until TrunChange clears doChangeTrun.
        while (doChangeTrun) { yield return DateFile.instance.waitForFrame; }//等待当前换季逻辑部分结束
        //特定季度
        int trunNow=DateFile.instance.GetDayTrun(0);
        // Terms 22, 16, 10 and 4 refresh the shop; term 10 also ages crickets and pays prestige
        // from QuquBox.
        if (trunNow == 22 || trunNow == 16 || trunNow == 10 || trunNow == 4) {
            int actorId = DateFile.instance.MianActorID();
            // Prestige is given with a tip because ChangeResource defaults canShow to true.
            if (trunNow == 10) {
                // Runs before the prestige payment below, so the payment uses the values after
                // aging.
                AgeChanage.instance.QuquAgeAdd();
                //角色声望变化
                ChangeResource(actorId,6,QuquBox.instance.GetAllQuquPrestige());
            }
            //商店物品更新
            DateFile.instance.UpdateShopMoney();
        }
        
        // Runs after the term-specific steps and before the shop state advance.
        DateFile.instance.DoEventTrun();

        //商店内为下一季度准备的物品
        if (DateFile.instance.taiWuShop == 3) {
            // Shop states 3 and 1 move to 4 and 2 once per season; other states are left as they
            // are.
            DateFile.instance.taiWuShop = 4;
        }
        else if (DateFile.instance.taiWuShop == 1) {
            // Only these two values advance; state 2 or 4 stays unchanged.
            DateFile.instance.taiWuShop = 2;
        }
        
        // Refreshes work requirements after the new season's changes.
        WorldMapSystem.instance.ShowWorkNeed();

        // Scaled pause before actors age.
        yield return new WaitForSeconds(0.5f);

        //角色年龄变化
        trunChangeText.text = DateFile.instance.massageDate[6][2].Split('|')[1];
        // Raised before the coroutine starts so the wait below cannot pass early.
        doAllAgeChange = true;
        // Receives the new term so aging can depend on the season.
        StartCoroutine(AgeChanage.instance.AllActorAgeChanage(trunNow));
        
        //等待角色年龄变化处理
        while (doAllAgeChange) { yield return DateFile.instance.waitForFrame; }
        // The status line is cleared once aging has finished.
        trunChangeText.text = "";

        // Either a lost main building or a game over flagged elsewhere ends the game for this
        // season.
        gameOver = gameOver || DateFile.instance.gameOver;//主角过世而无人可继
        // AI events run only if no season battle is pending, no new main actor is being chosen and
        // the game is not over.
        if (trunChangeBattleEnemys.Count <= 0 && !DateFile.instance.setNewMianActor && !gameOver) {
            // Events are passed in the order the AI queued them.
            for (int i = 0; i < aiEventDate.Count; i++) {
                DateFile.instance.SetEvent(aiEventDate[i], false, true);
            }
        }

        // Without the animation, the clock refresh, save and summary window are all skipped.
        if (DateFile.instance.showTrunChange) {
            // The clock is refreshed here so the summary appears with the new season's date.
            UpdateMaxDayTime();
            // The save message has four outcomes in priority order: game over, choosing a new main
            // actor, travelling, and a normal save.
            if (gameOver) {
                trunSaveText.text = DateFile.instance.massageDate[668][4];
            }else
            if (DateFile.instance.setNewMianActor) {
                trunSaveText.text = DateFile.instance.massageDate[668][5];
            }else
            if (DateFile.instance.doMapMoveing) {
                trunSaveText.text = DateFile.instance.massageDate[668][3];
            }
            else {
                // Only the normal case writes a save file.
                trunSaveText.text = DateFile.instance.massageDate[668][2];
                // Saves after all season logic and AI events so the file holds the finished
                // season.
                SaveDateFile.instance.SaveGameDate();
            }
            // Builds the icons and slides the summary window in after the mask fade.
            ShowTrunChangeWindow();
        }

        //地图疗伤按钮
        bool choose = WorldMapSystem.instance.choosePartId== DateFile.instance.mianPartId &&
                      WorldMapSystem.instance.choosePlaceId == DateFile.instance.mianPlaceId;
        // Both healing options are re-enabled every season.
        DateFile.instance.mapHealing1 = true;//默认状态为开启
        DateFile.instance.mapHealing2 = true;
        // The buttons can be used only when the selected place is the main actor's place.
        WorldMapSystem.instance.mapHealingButton[0].interactable = DateFile.instance.mapHealing1 && choose;
        WorldMapSystem.instance.mapHealingButton[1].interactable = DateFile.instance.mapHealing2 && choose;

        // Update sees this flag on the next frame and rebuilds the team faces.
        DateFile.instance.needUpdateFace = true;
        // The selected place's stock may have changed during the season.
        UpdatePlaceResource(WorldMapSystem.instance.choosePartId,WorldMapSystem.instance.choosePlaceId);
        WorldMapSystem.instance.UpdateWorldMap();
        WorldMapSystem.instance.UpdatePlaceActor(WorldMapSystem.instance.choosePartId,WorldMapSystem.instance.choosePlaceId);
        WorldMapSystem.instance.UpdateMiniMapWindow();
        
        // Released last, so no new season change can begin while the refreshes above are running.
        trunChangeing = false;
    }

    /// <summary>
    /// Season logic in a fixed order: income, building growth, returning soldiers, crickets,
    /// building timers and damage, enemy movement, story timers, AI, gong fa equipment, then story
    /// triggers and AI events.
    /// </summary>
    IEnumerator TrunChange() {
        int mainActor = DateFile.instance.MianActorID();//主角id
        int xxPartWorldId = -1;//奇鸟敌人所在地域
        int xxPartWorldPlaceId = -1;
        // The term after DoChangeTrun advanced it.
        int trunNown = DateFile.instance.GetDayTrun(0);//现在换的季度id
        // Gang 16 fields 3 and 4 give a part and place that the cutTreeMan test and the enemy
        // movement rings are built around.
        int dayTurnYear = int.Parse(DateFile.instance.GetGangDate(16, 3));
        int dayTurnPlace = int.Parse(DateFile.instance.GetGangDate(16, 4));
        // The enemy's location is used only while xxComeTyp is positive; otherwise both ids stay
        // -1.
        if (DateFile.instance.xxComeTyp > 0) {
            xxPartWorldId = DateFile.instance.xxEnemyAtPlace[0];
            xxPartWorldPlaceId = DateFile.instance.xxEnemyAtPlace[1];
        }

        // Reset before the steps below; the income call that follows must come before the building
        // loop because the snapshot at the next step reads the stock after income.
        homePlaceNeedUpdateId = false;//是否需要更新地图上建筑显示

        //角色资源变动
        ActorResourceChange();
        //场景建筑
        HomePlaceChanage();
        //士兵回归逻辑
        ManpowerBackChange();
        //蝈蝈改变
        CricketReChange();

        //建造进度变化
        List<int> allPartId = new List<int>(DateFile.instance.homeBuildingsDate.Keys);
        // Snapshot of the main actor's resources after income; every building's upkeep check in
        // this loop compares against it, not against updated values.
        int[] allActorResource = ActorMenu.instance.ActorResource(mainActor);
        // Visits every place with building data; a place is processed if it has a home (nonzero
        // baseHomeDate) or map field 31 equals 2.
        for (int u = 0; u < allPartId.Count; u++) {
            int partId = allPartId[u];
            List<int> allPlaceId = new List<int>(DateFile.instance.homeBuildingsDate[partId].Keys);
            for (int t = 0; t < allPlaceId.Count; t++) {
                int placeId = allPlaceId[t];
                // Without a home only the field 4 timer runs; damage, shops, healing and all
                // build, upgrade and removal timers need buildingExit.
                bool buildingExit=DateFile.instance.baseHomeDate[partId][placeId] != 0;
                // Map field 31 being 2 is the other way a place qualifies.
                bool roadExit = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 31)) == 2;
                // Places with neither condition are skipped entirely.
                if (buildingExit || roadExit) {
                    // Actors who benefit from healing buildings; stays empty for places without a
                    // home.
                    List<int> allFamilyActors=new List<int>();
                    // Actors at the place come from HaveActor, and the main actor's family is
                    // added only when the main actor is at this place and not travelling.
                    if (buildingExit) {
                        //获得地图上的角色
                        allFamilyActors = new List<int>(DateFile.instance.HaveActor(partId, placeId, true, false, false, true));
                        //加入主角家族角色
                        if (!DateFile.instance.doMapMoveing && partId == DateFile.instance.mianPartId && placeId == DateFile.instance.mianPlaceId) {
                            // Family ids of 0 or below and ids already listed are skipped, so no
                            // one is healed twice by the same building.
                            List<int> familyList = new List<int>(DateFile.instance.GetFamily(false, true));
                            for (int v = 0; v < familyList.Count; v++) {
                                int actorId = familyList[v];
                                // The Contains check keeps duplicates out.
                                if (actorId > 0&&!allFamilyActors.Contains(actorId)) {
                                    allFamilyActors.Add(actorId);
                                }
                            }
                        }
                    }

                    // True only for the one place that is both the gang 16 location and the
                    // enemy's current location, while the enemy is present.
                    bool cutTreeMan = DateFile.instance.xxComeTyp > 0 && partId == dayTurnYear &&
                                      placeId == dayTurnPlace && partId == xxPartWorldId && placeId == xxPartWorldPlaceId;
                    // Building indexes are copied so the loop is not affected by changes to the
                    // dictionary.
                    List<int> buildingIndex = new List<int>(DateFile.instance.homeBuildingsDate[partId][placeId].Keys);
                    for (int s = 0; s < buildingIndex.Count; s++) {
                        //是否需要更新建筑显示
                        bool doBuilding = false;
                        int index = buildingIndex[s];
                        int[] homeBuildingDate = DateFile.instance.homeBuildingsDate[partId][placeId][index];
                        //建筑id
                        int buildingId = homeBuildingDate[0];
                        // Empty slots (building id 0) have no timers or effects.
                        if (buildingId == 0) {
                            continue;
                        }

                        //当前建筑等级
                        int buildingLevel = homeBuildingDate[1];
                        // On term 22 every building whose type has a positive field 64 pays
                        // prestige based on its level.
                        if (trunNown == 22) {
                            // Only the sign of field 64 matters; the amount comes from
                            // StudyGetPrestige(level).
                            int addPrestige = int.Parse(DateFile.instance.basehomePlaceDate[buildingId][64]);
                            //建筑获得声望
                            if (addPrestige > 0) {
                                // Paid with a tip because canShow defaults to true.
                                ChangeResource(mainActor, 6, HomeSystem.instance.StudyGetPrestige(buildingLevel));
                            }
                        }
                            
                        // Field 4 counts down to 1, and the event 56 fires when it reaches 1; the
                        // check after the call reads homeBuildingDate again, relying on
                        // SetHomeBuildingValue updating this same array.
                        if (homeBuildingDate[4] > 1) {
                            // Values of 1 or less are left alone, so this timer stops at 1.
                            DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 4, homeBuildingDate[4] - 1);
                            doBuilding = true;
                            // The event carries the part, place and building id like most building
                            // events.
                            if (homeBuildingDate[4] <= 1) {
                                changTrunEvents.Add(new int[] {56, partId, placeId, buildingId});
                            }
                        }
                        // Everything below needs a home at this place.
                        if (buildingExit) {
                            //建筑所需资源类型
                            int buildingJob = int.Parse(DateFile.instance.basehomePlaceDate[buildingId][73]);
                            // Damage and recovery are applied only to buildings that are neither
                            // under construction (field 3) nor being removed (field 6).
                            if (homeBuildingDate[3] <= 0 && homeBuildingDate[6] <= 0) {
                                // && binds tighter than ||: damage applies if the building needs a
                                // resource (field 73 > 0) that the snapshot cannot cover, or if it
                                // stands at the cutTreeMan place and its field 2 equals 1.
                                if (buildingJob > 0 && allActorResource[buildingJob - 1] < HomeSystem.instance.GetBuildingNeedResource(partId, placeId, index) || //1.所需资源不足
                                    (cutTreeMan && int.Parse(DateFile.instance.basehomePlaceDate[buildingId][2]) == 1)) { //2.奇鸟敌人所在
                                    // Damage grows by 10 per season at the cutTreeMan place and by
                                    // 2 otherwise.
                                    int modifyValue = cutTreeMan ? 10 : 2;
                                    // Field 14 is the damage counter, compared against
                                    // HomeSystem.maxBuildingHp.
                                    DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 14, homeBuildingDate[14] + modifyValue);

                                    doBuilding = true;
                                    // Again depends on SetHomeBuildingValue writing into
                                    // homeBuildingDate; reaching the maximum triggers a level loss
                                    // or removal.
                                    if (homeBuildingDate[14] >= HomeSystem.instance.maxBuildingHp) { //损坏值满
                                        
                                        // Above level 1, the building drops one level and its
                                        // damage resets to 0 (event 53).
                                        if (buildingLevel > 1) { //降级
                                            DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 14, 0);
                                            DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 1, buildingLevel - 1);
                                            changTrunEvents.Add(new int[] {53, partId, placeId, buildingId});
                                        }
                                        else { //无法再降级
                                            // Types with field 8 equal to 1 are never removed;
                                            // others lose their worker, all three home soldier
                                            // ledgers and their data, and become building 20003 at
                                            // level 1 (event 54).
                                            if (int.Parse(DateFile.instance.basehomePlaceDate[buildingId][8]) != 1) {
                                                // Workers are removed before the data reset so the
                                                // worker lookup still finds this building.
                                                HomeSystem.instance.RemoveWorkingActor(partId, placeId, index, false);
                                                // All three ledgers are cleared because any of them
                                                // may still hold soldiers for this slot.
                                                RemoveManPowerUse(partId, placeId, index, 0);
                                                RemoveManPowerUse(partId, placeId, index, 1);
                                                RemoveManPowerUse(partId, placeId, index, 2);
                                                // Resets the slot before the new building id and
                                                // level are written.
                                                DateFile.instance.ResetHomeBuildingDate(partId, placeId, index);
                                                DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 0, 20003);
                                                DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 1, 1);
                                                changTrunEvents.Add(new int[] {54, partId, placeId, buildingId});
                                            }
                                            // Losing building 1001 at level 1 ends the game: it
                                            // sets gameOver, adds event 61 and queues a game-over
                                            // event.
                                            if (buildingId == 1001) {
                                                gameOver = true;
                                                changTrunEvents.Add(new int[]{61, partId, placeId, buildingId});
                                                DateFile.instance.SetEvent(new int[]{0, -1, 2}, true, true);
                                            }
                                        }

                                        // Output changes with the building's level or removal; a
                                        // buildingJob of 0 gives index -1, which
                                        // UpdateResourceUPText ignores.
                                        UpdateResourceUPText(buildingJob - 1);
                                    }
                                }
                                else {
                                    //资源充足时损坏值逐渐恢复
                                    if (homeBuildingDate[14] > 0) {
                                        // When the resource is available, damage falls by 1 per
                                        // season and never goes below 0.
                                        DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 14,Mathf.Max(0, homeBuildingDate[14] - 1));
                                        doBuilding = true;
                                    }
                                }
                            }
                            

                            // Shop entries with type 2 and a positive timer count down; at 0 the
                            // actor in entry[1] is deleted, the entry is removed, and a tip and a
                            // home shop message are recorded.
                            if (DateFile.instance.homeShopBootysDate.ContainsKey(partId) &&
                                DateFile.instance.homeShopBootysDate[partId].ContainsKey(placeId) &&
                                DateFile.instance.homeShopBootysDate[partId][placeId].ContainsKey(index)) {
                                List<int[]> shopBootysDate = DateFile.instance.homeShopBootysDate[partId][placeId][index];
                                // The list is indexed by position while entries may be removed
                                // during the loop.
                                for (int i = 0; i < shopBootysDate.Count; i++) {
                                    // Entry layout used here: [0] entry type, [1] actor id, [2]
                                    // seasons left.
                                    if (shopBootysDate[i][0] == 2 && shopBootysDate[i][2] > 0) {//出征
                                        //减少出征时间
                                        DateFile.instance.homeShopBootysDate[partId][placeId][index][i][2]--;
                                        //出征结束
                                        if (DateFile.instance.homeShopBootysDate[partId][placeId][index][i][2] <= 0) {
                                            //提示相关
                                            string basePlaceName = DateFile.instance.basehomePlaceDate[buildingId][0];
                                            // The actor is deleted before the entry is removed
                                            // from the list.
                                            DateFile.instance.DeleteActor(DateFile.instance.homeShopBootysDate[partId][placeId][index][i][1]);
                                            // Removed by reference, so the array itself is found
                                            // and taken out.
                                            DateFile.instance.homeShopBootysDate[partId][placeId][index].Remove(DateFile.instance.homeShopBootysDate[partId][placeId][index][i]);
                                            TipsWindow.instance.SetTips(24, new string[]{HomeSystem.instance.BuildingTipsName(partId, placeId), basePlaceName}, 300, -755f, -380f);
                                            string[] hintValue = {$"{DateFile.instance.year}",
                                                                  $"{DateFile.instance.solarTermsDate[DateFile.instance.GetDayTrun(0)][99]}",
                                                                  $"{basePlaceName}{DateFile.instance.massageDate[7018][5]}"};
                                            HomeSystem.instance.AddHomeShopMassage(partId, placeId,index,hintValue);
                                        }
                                    }
                                }
                            }
                            //无损坏时
                            if (homeBuildingDate[14] <= 0) {
                                // True when an actor works at this building index.
                                bool boot= DateFile.instance.actorsWorkingDate.ContainsKey(partId) && 
                                    DateFile.instance.actorsWorkingDate[partId].ContainsKey(placeId) &&
                                    DateFile.instance.actorsWorkingDate[partId][placeId].ContainsKey(index);
                                //工作的人心情和好感变化
                                if (boot && int.Parse(DateFile.instance.basehomePlaceDate[buildingId][62]) > 0) {
                                    // A worker's mood is set from the building level and their
                                    // favor changes, but only when field 62 of the type is
                                    // positive.
                                    int actorId=DateFile.instance.actorsWorkingDate[partId][placeId][index];
                                    DateFile.instance.SetActorMood(actorId,buildingLevel,100,false);
                                    DateFile.instance.ChangeFavor(actorId, HomeSystem.instance.GetFavorChange(actorId, buildingId, buildingLevel), false, false);//改变好感
                                }
                                //角色健康变更
                                int homeResuceHealthTyp = int.Parse(DateFile.instance.basehomePlaceDate[buildingId][76]); //疗伤
                                // Fields 76 to 78 and 85 select injury, poison, internal energy
                                // and health recovery; 0 disables each.
                                int homeResucePoisonTyp = int.Parse(DateFile.instance.basehomePlaceDate[buildingId][77]); //驱毒
                                int homeResuceCultureTyp = int.Parse(DateFile.instance.basehomePlaceDate[buildingId][78]);//真气
                                int homeResuceQuqu = int.Parse(DateFile.instance.basehomePlaceDate[buildingId][85]);//健康
                                // && binds tighter than ||: injury and poison need a worker, while
                                // internal energy and health recovery run even at unstaffed
                                // buildings.
                                if (boot && (homeResuceHealthTyp != 0 || homeResucePoisonTyp != 0) ||
                                    homeResuceCultureTyp != 0 || homeResuceQuqu != 0) {
                                    
                                    // Worker-based strength: (10 + level) × level percent / 100;
                                    // level 5 at 100 percent gives 15, and without a worker it is
                                    // 0.
                                    int resuceFactor =boot ? (10 + buildingLevel) * HomeSystem.instance.GetBuildingLevelPct(partId, placeId, index) / 100 : 0;
                                    // Internal energy strength grows with level alone: level 5
                                    // gives 20 + 1250 / 100 = 32.
                                    int resuceCultureFactor = 20 + buildingLevel * 250 / 100;
                                    // Every listed actor gets each enabled effect once per season.
                                    for (int i = 0; i < allFamilyActors.Count; i++) {
                                        int actorId = allFamilyActors[i];
                                        if (boot) {
                                            if (homeResuceHealthTyp != 0){
                                                // Injuries are treated only when Hp or Sp reports
                                                // damage.
                                                if (ActorMenu.instance.Hp(actorId, true) > 0 || ActorMenu.instance.Sp(actorId, true) > 0) {
                                                    //有伤恢复
                                                    List<int> injuryIdList = new List<int>(DateFile.instance.actorInjuryDate[actorId].Keys);
                                                    for (int j = 0; j < injuryIdList.Count; j++) {
                                                        // Each injury gets a random 300 to 900 scaled by the
                                                        // strength: at 15 that is 45 to 135, passed as a
                                                        // negative amount.
                                                        DateFile.instance.RemoveInjury(actorId, injuryIdList[j],
                                                            -Random.Range(300, 901) * resuceFactor / 100);
                                                    }
                                                }
                                            }
                                            if(homeResucePoisonTyp != 0){
                                                // Six poison kinds are stored at actor fields 51 to
                                                // 56.
                                                for (int j = 0; j < 6; j++) {
                                                    int poisonLevel=ActorMenu.instance.Poison(actorId, j, true);
                                                    if (poisonLevel > 0) {
                                                        // Each poison falls by a random 200 to 600 scaled by
                                                        // the strength, never below 0.
                                                        DateFile.instance.actorsDate[actorId][51+j]=Mathf.Max(0,poisonLevel-Random.Range(200, 601) * resuceFactor / 100).ToString();
                                                    }
                                                }
                                            }
                                        }
                                        // Internal energy in actor field 39 falls by 400 to 1200
                                        // scaled by its factor, held within 0..8000; at factor 32
                                        // that is 128 to 384.
                                        if (homeResuceCultureTyp != 0) {//真气恢复
                                            int mianQi = DateFile.instance.GetActorMianQi(actorId);
                                            if (mianQi > 0) {
                                                // Only actors with a positive value are changed.
                                                DateFile.instance.actorsDate[actorId][39] =Mathf.Clamp(mianQi - Random.Range(400, 1201) * resuceCultureFactor / 100, 0, 8000).ToString();
                                            }
                                        }
                                        // Health in field 12 rises by 1 per season, but only up to
                                        // the building level and the actor's maximum: a level 3
                                        // building never raises health above 3.
                                        if(homeResuceQuqu != 0){//健康恢复
                                            int health=ActorMenu.instance.Health(actorId);
                                            int maxHealth=ActorMenu.instance.MaxHealth(actorId);
                                            // Actors already at or above the building level are
                                            // untouched.
                                            if (health<maxHealth && health < buildingLevel) {
                                                DateFile.instance.actorsDate[actorId][12] = Mathf.Clamp(health + 1, 0, Mathf.Min(buildingLevel, maxHealth)).ToString();
                                            }
                                        }
                                    }
                                }

                                
                                // Shops only run with a worker.
                                if (boot) {
                                    HomeSystem.instance.UpdateShop(partId, placeId, index);
                                    doBuilding = true;
                                }

                                // Construction (field 3) counts down only while the building is
                                // undamaged; on completion the building soldiers are freed, event
                                // 55 is recorded and completion effects run.
                                if (homeBuildingDate[3] > 0) {//建造剩余时间
                                    DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 3, homeBuildingDate[3] - 1);
                                    doBuilding = true;
                                    // Again relies on the array being updated in place by
                                    // SetHomeBuildingValue.
                                    if (homeBuildingDate[3] <= 0) {
                                        //减少士兵
                                        RemoveManPowerUse(partId, placeId, index, 0);
                                        //事件记录，更新资源产出界面
                                        changTrunEvents.Add(new int[] {55, partId, placeId, buildingId});
                                        // A finished building can start producing, so its resource
                                        // label is refreshed.
                                        UpdateResourceUPText(buildingJob - 1);
                                        //某些建筑建造时增加某些剧情数据
                                        switch (buildingId) {
                                            case 1005:
                                                DateFile.instance.SetGameLine(101);
                                                break;
                                            case 1006:
                                                // Building 1006 records this place as the gang's
                                                // location on the world map: the gang comes from map
                                                // field 94 through gang field 11, and the entry flag
                                                // is set only when the main actor stands here.
                                                int homeBuildingGangId=int.Parse(DateFile.instance.GetGangDate(int.Parse(DateFile.instance.GetNewMapDate(partId,placeId,94)),11));
                                                DateFile.instance.baseWorldDate[homeBuildingGangId][partId][1] = placeId;//更新世界地图宗门的位置
                                                if (DateFile.instance.mianWorldId == homeBuildingGangId && DateFile.instance.mianPartId == partId && DateFile.instance.mianPlaceId == placeId) {
                                                    DateFile.instance.baseWorldDate[homeBuildingGangId][partId][0] = 1;
                                                }
                                                break;
                                        }
                                        // Completion score 401 uses field 87 of the type; upgrades
                                        // use 402 with the same field.
                                        DateFile.instance.AddActorScore(401,int.Parse(DateFile.instance.basehomePlaceDate[buildingId][87]));
                                    }
                                }
                                
                                // Upgrades (field 5) also pause while the building is damaged.
                                if (homeBuildingDate[5] > 0) {//升级剩余时间
                                    DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 5, homeBuildingDate[5] - 1);
                                    doBuilding = true;
                                    // On completion the level rises by 1 and damage is cleared.
                                    if (homeBuildingDate[5] <= 0) {
                                        // buildingLevel was read before this season's changes, so
                                        // the new level is that value plus 1.
                                        DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 1, buildingLevel + 1);
                                        DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 14, 0);

                                        // Frees the soldiers booked for the upgrade.
                                        RemoveManPowerUse(partId, placeId, index, 1);
                                        changTrunEvents.Add(new int[] {57, partId, placeId, buildingId});
                                        UpdateResourceUPText(buildingJob - 1);
                                        DateFile.instance.AddActorScore(402,int.Parse(DateFile.instance.basehomePlaceDate[buildingId][87]));
                                    }
                                }
                            }

                            // Removal (field 6) ticks even for damaged buildings, unlike
                            // construction and upgrades.
                            if (homeBuildingDate[6] > 0) {//拆除工程
                                DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 6, homeBuildingDate[6] - 1);
                                doBuilding = true;
                                // On completion part of the building cost is refunded, the removal
                                // soldiers are freed and the slot is cleared or reset.
                                if (homeBuildingDate[6] <= 0) {//完工时
                                    // Field 7 selects the removal variant: the refund factor, the
                                    // event id and whether the slot is cleared.
                                    int buildingType=homeBuildingDate[7];//建筑拆除类型
                                    var dict = new Dictionary<int, int>() ; 
                                    // Seven cost entries, fields 11 to 17 of the type, are each
                                    // refunded to the resource with the same index.
                                    for (int i = 0; i < 7; i++) {//拆建材料退回
                                        // Cost scales with level.
                                        int needResource=int.Parse(DateFile.instance.basehomePlaceDate[buildingId][11+i]) * buildingLevel;
                                        // Damage lowers the refund: the percent kept is 100 minus
                                        // the damage percent, but never below 10.
                                        int destroyTypRestoreValue=Mathf.Max(100-homeBuildingDate[14] * 100 / HomeSystem.instance.maxBuildingHp, 10);
                                        // Refund = cost × kept / 100 × field (19 + type) / 1000 ×
                                        // 10, all in integer math. Example: cost 200, no damage,
                                        // factor 50 → 200 × 50 = 10000, / 1000 = 10, × 10 = 100.
                                        int backResource=needResource * destroyTypRestoreValue / 100 * int.Parse(DateFile.instance.basehomePlaceDate[buildingId][19 + buildingType]) /baseMaxResource*10;
                                        if (backResource > 0) {
                                            dict.Add(i, backResource);
                                        }
                                    }
                                    // Refunds go to the main actor without tips.
                                    if (dict.Count > 0) {
                                        List<int> keys = new List<int>(dict.Keys);
                                        if (keys.Count > 0) {
                                            for (int i = 0; i < keys.Count; i++) {
                                                ChangeResource(mainActor,keys[i], dict[keys[i]],false);
                                            }
                                        }
                                    }
                                    //数据逻辑
                                    RemoveManPowerUse(partId, placeId, index, 2);
                                    // Event id 59 + removal type.
                                    changTrunEvents.Add(new int[] {59+buildingType, partId, placeId, buildingId});
                                    // Type 0 clears the slot; other types keep the building at
                                    // level 1 and clear field 7.
                                    if (buildingType == 0) {
                                        DateFile.instance.ResetHomeBuildingDate(partId, placeId, index);
                                    }
                                    else {
                                        DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 1, 1);
                                        DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 7, 0);
                                    }
                                    //UI
                                    UpdateResourceUPText(buildingJob - 1);
                                }
                            }
                        }
                        //存在标记，且当前地图等于修改地图，则调用更新
                        if (doBuilding && HomeSystem.instance.homeSystem.activeSelf && HomeSystem.instance.homeMapPartId == partId) {
                            // Only refreshed when the home view shows this part; the batch size
                            // refresh then happens once after the loop.
                            HomeSystem.instance.UpdateHomePlace(partId, placeId, index);
                            homePlaceNeedUpdateId = true;
                        }
                    }
                }
            }
        }
        // Size refresh for the open home view, done once after every building has been processed.
        if (homePlaceNeedUpdateId) {//地图上统一进行显示建筑修改
            HomeSystem.instance.UpdateHomeSize(HomeSystem.instance.homeMapPartId, HomeSystem.instance.homeMapPlaceId);
            HomeSystem.instance.UpdatePlaceSize(HomeSystem.instance.homeMapPartId, HomeSystem.instance.homeMapPlaceId);
        }

        //奇鸟敌人位置移动
        if (DateFile.instance.xxComeTyp > 0) {
            // Ring 8 around the gang 16 location and the enemy's own neighbors (ring 0) decide
            // whether the enemy goes straight to the main actor.
            List<int> mianPartPlace=new List<int>(DateFile.instance.GetWorldMapNeighbor(dayTurnYear,dayTurnPlace,8));
            // GetWorldMapNeighbor with 0 is used here for the places adjacent to the enemy.
            List<int> enemyPartPlace=new List<int>(DateFile.instance.GetWorldMapNeighbor(xxPartWorldId,xxPartWorldPlaceId,0));
            // When the main actor is in the enemy's part, within ring 8 of the location and
            // adjacent to the enemy, the enemy moves onto the main actor's place.
            if (DateFile.instance.mianPartId == xxPartWorldId &&
                mianPartPlace.Contains(DateFile.instance.mianPlaceId) && 
                enemyPartPlace.Contains(DateFile.instance.mianPlaceId)) {
                // Only the place index changes; the enemy never changes part here.
                DateFile.instance.xxEnemyAtPlace[1] = DateFile.instance.mianPlaceId;
            }
            else if (Random.Range(0, 100) < 60) {//60%概率
                // Otherwise, with a 60 percent chance, an enemy not already on the location moves
                // one ring inward.
                if (xxPartWorldPlaceId != dayTurnPlace) {
                    // Finds the ring (1 to 8) that contains the enemy; ring 1 moves it onto the
                    // location itself.
                    for (int i = 1; i < 9; i++) {//1-8圈
                        List<int> _list=new List<int>(DateFile.instance.GetWorldMapNeighbor(dayTurnYear,dayTurnPlace,i));
                        if (_list.Contains(xxPartWorldPlaceId)) {
                            // From ring 1 the next step is the location itself.
                            if (i == 1) {
                                DateFile.instance.xxEnemyAtPlace[1] = dayTurnPlace;
                                break;
                            }
                            bool _break = false;
                            // From ring i the enemy moves to the first place in ring i - 1 that is
                            // adjacent to it; if none is found it stays, and the outer loop goes
                            // on to larger rings.
                            List<int> beforeEnemyPartPlace=new List<int>(DateFile.instance.GetWorldMapNeighbor(dayTurnYear,dayTurnPlace,i-1));//内侧一圈
                            // The enemy's current neighbors, checked against the inner ring.
                            List<int> enemyPartPlace2=new List<int>(DateFile.instance.GetWorldMapNeighbor(dayTurnYear,xxPartWorldPlaceId,0));//敌人当前位置的相邻
                            for (int j = 0; j < beforeEnemyPartPlace.Count; j++) {
                                int _placeId = beforeEnemyPartPlace[j];
                                if (enemyPartPlace2.Contains(_placeId)) {
                                    _break = true;
                                    DateFile.instance.xxEnemyAtPlace[1] = _placeId;
                                    break;
                                }
                            }
                            if (_break) { break; }
                        }
                    }
                }
            }
        }
        //ai相关
        StoryTimeChange();
        // After building changes, soldier releases and story timers, the manpower and money labels
        // are refreshed once.
        UpdateManpower();
        // Raised before the AI coroutine starts so the wait cannot pass early.
        doAIChange = true;
        // The AI may add entries to doEquipActors, aiEventDate and aiTrunEvents that the steps
        // below use.
        StartCoroutine(PeopleLifeAI.instance.DoPeopleTrunChange());
        // Waits until doAIChange is cleared from outside.
        while (doAIChange) { yield return DateFile.instance.waitForFrame; }

        //为角色装备功法
        int calcCount = 0;
        // Timing of the equip pass is logged.
        Debug.Log("开始装备功法演算");
        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Start();
        // doEquipActors is indexed with 0..Count-1, so its keys must be exactly those integers or
        // the lookup throws.
        for (int i = 0; i < doEquipActors.Count; i++) {
            for (int j = 0; j < doEquipActors[i].Count; j++) {
                // Each actor's equip calculation runs inside its own calc cache bracket with
                // calcingActorID set.
                DateFile.instance.StartCalcCache();
                DateFile.instance.calcingActorID = doEquipActors[i][j];
                DateFile.instance.SetActorEquipGongFa(DateFile.instance.calcingActorID, false, true);
                DateFile.instance.StopCalcCache();
                calcCount++;
                // A frame is yielded after every 100 actors so a large batch does not freeze the
                // game.
                if (calcCount % 100 == 0) {
                    yield return DateFile.instance.waitForFrame;
                }
            }
        }
        // The stopwatch measures real time including the yielded frames.
        stopwatch.Stop();
        Debug.Log("装备功法演算用时 " + stopwatch.ElapsedMilliseconds + "ms");
        // One more frame before the story checks.
        yield return DateFile.instance.waitForFrame;
        
        //换季时触发奇鸟剧情
        if (DateFile.instance.xxLevel > 0 && DateFile.instance.year >= 27- DateFile.instance.xxLevel * 9 &&
            PeopleLifeAI.instance.maxXXValue >= 5 - DateFile.instance.xxLevel && DateFile.instance.xxComeTyp == 0) {
            // The story is triggered only when xxLevel is positive, no enemy is active (xxComeTyp
            // 0), the year has reached 27 - 9 × xxLevel and maxXXValue is at least 5 - xxLevel; at
            // xxLevel 2 that is year 9 and a value of 3.
            Dictionary<int, int[]> xxMapDate=new Dictionary<int, int[]>();
            List<int> moveMapPartIdKeys = new List<int>(DateFile.instance.worldMapState.Keys);
            for (int i = 0; i < moveMapPartIdKeys.Count; i++) {//获得地图上剧情
                int partId = moveMapPartIdKeys[i];
                List<int> moveMapPlaceIdKeys = new List<int>(DateFile.instance.worldMapState[partId].Keys);
                for (int j = 0; j < moveMapPlaceIdKeys.Count; j++) {
                    int placeId = moveMapPlaceIdKeys[j];
                    int[] moveMapState = DateFile.instance.worldMapState[partId][placeId];
                    // Story field 10 names the story's enemy; only stories whose enemy is in
                    // xxList are kept.
                    int storyEnemy=int.Parse(DateFile.instance.baseStoryDate[moveMapState[0]][10]);
                    // Keyed by enemy, so the same enemy placed in two stories makes Dictionary.Add
                    // throw.
                    if (DateFile.instance.xxList.Contains(storyEnemy)) {
                        // Stored as {story id, time left, part, place}.
                        xxMapDate.Add(storyEnemy,new int[]{moveMapState[0],moveMapState[1],partId,placeId});
                    }
                }
            }
            // The first maxXXValue - 3 (clamped to 1..7) entries of xxList are checked in order;
            // xxList must have at least that many.
            for (int i = UnityEngine.Mathf.Clamp(PeopleLifeAI.instance.maxXXValue-3,1,7),h=0;h<i;h++) {//设置剧情
                int storyEnemy = DateFile.instance.xxList[h];
                if (xxMapDate.ContainsKey(storyEnemy)) {
                    // Only a story with time -1 starts the countdown; the loop stops at the first
                    // matching enemy either way.
                    if (xxMapDate[storyEnemy][1]==-1) {
                        // A negative xxComeTyp means the enemy is announced but not yet present,
                        // which also shows status icon 10.
                        DateFile.instance.xxComeTyp = -storyEnemy;
                        // The countdown is 84 - 24 × xxLevel seasons: 36 at level 2;
                        // StoryTimeChange ticks it down.
                        DateFile.instance.SetStory(true, xxMapDate[storyEnemy][2], xxMapDate[storyEnemy][3],xxMapDate[storyEnemy][0], 84-DateFile.instance.xxLevel*24);
                        changTrunEvents.Add(new int[]{250});
                    }
                    // Only the first listed enemy found on the map is considered.
                    break;
                }
            } 
        }

        //AI换季事件
        if (PeopleLifeAI.instance.aiTrunEvents.Count > 0) {
            // Empty AI event arrays are skipped.
            for (int i = 0; i < PeopleLifeAI.instance.aiTrunEvents.Count; i++) {
                if (PeopleLifeAI.instance.aiTrunEvents[i].Length > 0) {
                    changTrunEvents.Add(PeopleLifeAI.instance.aiTrunEvents[i]);
                }
            }
        }
        // Releases DoChangeTrun's wait.
        doChangeTrun = false;
    }
    
    /// <summary>
    /// Ticks every map story timer down once per season and resolves stories that run out.
    /// </summary>
    private void StoryTimeChange() {
        List<int> moveMapPartKeys = new List<int>(DateFile.instance.worldMapState.Keys);
        // partId and placeId here are positions in the key lists, not ids; the real ids come from
        // the lists.
        for (int partId = 0; partId < moveMapPartKeys.Count; partId++) {
            List<int> moveMapPlaceKeys = new List<int>(DateFile.instance.worldMapState[moveMapPartKeys[partId]].Keys);
            for (int placeId = 0; placeId < moveMapPlaceKeys.Count; placeId++) {//剧情剩余时间
                int[] moveMapState = DateFile.instance.worldMapState[moveMapPartKeys[partId]][moveMapPlaceKeys[placeId]];
                // Stories with time 0 or -1 are left untouched, so a -1 story stays until changed
                // elsewhere.
                if (moveMapState[1] > 0) {
                    // Time 1 becomes 0 and is resolved in the same season.
                    int storyLastTime = moveMapState[1] - 1;
                    // A story still running is written back with its new time, and the open story
                    // panel is updated for it.
                    if (storyLastTime > 0) {
                        DateFile.instance.SetStory(false,moveMapPartKeys[partId], moveMapPlaceKeys[placeId], moveMapState[0], storyLastTime);
                        if (StorySystem.instance.toStoryIsShow) {
                            StorySystem.instance.UpdateNeed(moveMapPartKeys[partId], moveMapPlaceKeys[placeId], moveMapState[0]);
                        }
                    }
                    else { //剩余时间用完
                        // On expiry an xxList enemy appears: the story stays with time -1,
                        // xxComeTyp becomes that enemy id and its location is recorded; other
                        // stories are cleared and their windows closed.
                        int enemy = int.Parse(DateFile.instance.baseStoryDate[DateFile.instance.worldMapState[moveMapPartKeys[partId]][moveMapPlaceKeys[placeId]][0]][10]);
                        // The enemy id comes from story field 10, as in TrunChange.
                        if (DateFile.instance.xxList.Contains(enemy)) {
                            //奇鸟敌人出现
                            DateFile.instance.SetStory(false,moveMapPartKeys[partId], moveMapPlaceKeys[placeId], moveMapState[0], -1);
                            // Positive xxComeTyp enables enemy movement and building damage in
                            // TrunChange and status icon 11.
                            DateFile.instance.xxComeTyp = enemy;
                            DateFile.instance.xxEnemyAtPlace = new List<int>{moveMapPartKeys[partId],moveMapPlaceKeys[placeId]};
                            changTrunEvents.Add(new int[] {251});
                        }
                        else {
                            // Clearing sets both story id and time to 0.
                            DateFile.instance.SetStory(false, moveMapPartKeys[partId], moveMapPlaceKeys[placeId], 0, 0);
                            if (StorySystem.instance.itemWindowIsShow) {
                                StorySystem.instance.CloseItemWindow();
                            }
                            StorySystem.instance.ClossToStoryMenu();
                        }
                    }
                }
            }
        }
    }
    
    private void CricketReChange() {
        // Each entry holds [0] box id, [1] cricket id, [2] success counter; entries with a
        // negative id are skipped.
        for (int i = 0; i < DateFile.instance.cricketBoxDate.Count; i++) {
            int cricketBoxId=DateFile.instance.cricketBoxDate[i][0];//蝈蝈箱
            int cricketId=DateFile.instance.cricketBoxDate[i][1];//蝈蝈
            // Both the box and the cricket must be present.
            if (cricketBoxId >= 0 && cricketId >= 0) {
                // A box whose field 901 is 0 or below gets no recovery.
                if (int.Parse(DateFile.instance.GetItemDate(cricketBoxId, 901, true)) <= 0) {
                    continue;
                }

                // Field 2004 is a '|'-separated list; zero entries are dropped.
                List<int> cricketLite = new List<int>();
                string[] cricketLiteBase = DateFile.instance.GetItemDate(cricketBoxId, 2004, true).Split('|');
                for (int j = 0; j < cricketLiteBase.Length; j++) {
                    if (int.Parse(cricketLiteBase[j]) != 0) {
                        cricketLite.Add(int.Parse(cricketLiteBase[j]));
                    }
                }
                
                int cricketBoxEnergy=int.Parse(DateFile.instance.GetItemDate(cricketBoxId, 901, true));//当前值
                int cricketEnergyMax=int.Parse(DateFile.instance.GetItemDate(cricketBoxId, 902, true));//上限
                // Something happens only if the list has entries or field 901 is below field 902.
                if (cricketLite.Count > 0 || cricketBoxEnergy < cricketEnergyMax) {
                    // The cricket's field 2005 is used as a percent chance.
                    int strength=int.Parse(DateFile.instance.GetItemDate(cricketId, 2005, true));//恢复概率
                    // Each success adds 1 to the counter; every second success raises field 901 by
                    // 1 (up to 902) and resets the counter.
                    if (Random.Range(0, 100) < strength) {
                        DateFile.instance.cricketBoxDate[i][2] += 1;
                        // Example: strength 40 needs two successful 40 percent rolls, in any
                        // seasons, for one point.
                        if (DateFile.instance.cricketBoxDate[i][2] >= 2) {
                            DateFile.instance.cricketBoxDate[i][2] = 0;
                            // Written back as a string.
                            DateFile.instance.itemsDate[cricketBoxId][901] = Mathf.Min(cricketBoxEnergy + 1, cricketEnergyMax).ToString();
                            //随机移除一项记录
                            if (cricketLite.Count > 0 && Random.Range(0, 100) < strength) {
                                // On a second roll at the same chance one random entry is removed
                                // and the list is written back as "0|a|b…", keeping a leading 0.
                                cricketLite.Remove(cricketLite[Random.Range(0, cricketLite.Count)]);
                                // The leading 0 is dropped again when the list is parsed.
                                DateFile.instance.itemsDate[cricketBoxId][2004] = "0";
                                for (int j = 0; j < cricketLite.Count; j++) {
                                    DateFile.instance.itemsDate[cricketBoxId][2004] += "|" + cricketLite[j];
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returning soldiers count down one season; when the time hits 0 a tip shows the count and the
    /// entry is removed, which frees them for GetUseManPower.
    /// </summary>
    private void ManpowerBackChange() {
        List<int> backManpowerPartList = new List<int>(DateFile.instance.backManpowerList.Keys);
        for (int i = 0; i < backManpowerPartList.Count; i++) {
            int partId = backManpowerPartList[i];
            List<int> backManpowerPlaceList = new List<int>(DateFile.instance.backManpowerList[partId].Keys);
            for (int j = 0; j < backManpowerPlaceList.Count; j++) {
                int placeId = backManpowerPlaceList[j];
                // An entry merged by AddBackManpower keeps its longest time, so all its soldiers
                // return together.
                DateFile.instance.backManpowerList[partId][placeId][1]--;
                // Empty part dictionaries are pruned so the tooltip and ledger loops skip them.
                if (DateFile.instance.backManpowerList[partId][placeId][1] <= 0) {
                    // The tip shows how many soldiers returned.
                    TipsWindow.instance.SetTips(15,new string[]{DateFile.instance.backManpowerList[partId][placeId][0].ToString()}, 180, -755f, -380f);
                    DateFile.instance.backManpowerList[partId].Remove(placeId);
                    if (DateFile.instance.backManpowerList[partId].Count <= 0) {
                        DateFile.instance.backManpowerList.Remove(partId);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Pays each of the six net incomes to the main actor without tips.
    /// </summary>
    private void ActorResourceChange() {
        // A negative net income reduces the stock, floored at 0 by ChangeResource.
        int mainActor = DateFile.instance.MianActorID();
        // Food through herbal are capped by storage; money is only floored.
        ChangeResource(mainActor,0,ResourceUPValue(0,DateFile.instance.foodUPList),false);
        ChangeResource(mainActor,1,ResourceUPValue(1,DateFile.instance.woodUPList),false);
        ChangeResource(mainActor,2,ResourceUPValue(2,DateFile.instance.stoneUPList),false);
        ChangeResource(mainActor,3,ResourceUPValue(3,DateFile.instance.silkUPList),false);
        ChangeResource(mainActor,4,ResourceUPValue(4,DateFile.instance.herbalUPList),false);
        // Money is last and includes the manpower shortage penalty.
        ChangeResource(mainActor,5,ResourceUPValue(5,DateFile.instance.moneyUPList),false);
    }
    
    /// <summary>
    /// Home buildings can level up or spread only in their own growth term.
    /// </summary>
    private void HomePlaceChanage() {
        //地图建筑改变
        List<int> homeBuildingPartIdList = new List<int>(DateFile.instance.baseHomeDate.Keys);
        // Only places with a home are visited.
        for (int u = 0; u < homeBuildingPartIdList.Count; u++) {
            int partId = homeBuildingPartIdList[u];
            List<int> homeBuildingPlaceIdList = new List<int>(DateFile.instance.baseHomeDate[partId].Keys);
            for (int t = 0; t < homeBuildingPlaceIdList.Count; t++) {
                int placeId = homeBuildingPlaceIdList[t];
                // Places with a baseHomeDate value of 0 are skipped.
                if (DateFile.instance.baseHomeDate[partId][placeId] != 0) { //有家园
                    List<int> homeBuildingIndexList=new List<int>(DateFile.instance.homeBuildingsDate[partId][placeId].Keys);
                    for (int s = 0; s < homeBuildingIndexList.Count; s++) {
                        int index = homeBuildingIndexList[s];
                        int[] homeBuildingDate = DateFile.instance.homeBuildingsDate[partId][placeId][index];
                        //不是该建筑的成长季节
                        if (int.Parse(DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][45])!=DateFile.instance.GetDayTrun(0)) {
                            // Field 45 of the type is the growth term; buildings in any other term
                            // are left unchanged.
                            continue;
                        }
                        // HomeSystem gives the base level-up chance.
                        int buildingUpObbs=HomeSystem.instance.GetBuildingUpObbs(partId,placeId,index);//获得建筑升级概率
                        //建筑升级
                        int chang958 = 100 - homeBuildingDate[14] * 100 / HomeSystem.instance.maxBuildingHp;//按损坏值折算的系数
                        // A building below its type's max level (field 1) rises one level with
                        // chance = base × (100 - damage percent) / 100: base 30 at 50 percent
                        // damage gives 15 percent.
                        if (homeBuildingDate[1] < int.Parse(DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][1]) &&
                            Random.Range(0, 100) < buildingUpObbs* chang958/100)  {
                            DateFile.instance.SetHomeBuildingValue(partId, placeId, index, 1, homeBuildingDate[1] + 1);
                            changTrunEvents.Add(new int[]{51,partId,placeId,homeBuildingDate[0]});
                        }
                        //满级建筑向相邻空地扩展
                        if (int.Parse(DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][42]) > 0 && homeBuildingDate[1]>=int.Parse(DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][1])) {
                            // At max level, a type with positive field 42 may fill each adjacent
                            // empty slot (id 0) with a level 1 copy, each with chance field 42
                            // scaled by the same damage factor.
                            List<int> neighborList=new List<int>(HomeSystem.instance.GetBuildingNeighbor(partId,placeId,index,1));
                            for (int i = 0; i < neighborList.Count; i++) {
                                if (DateFile.instance.homeBuildingsDate[partId][placeId].ContainsKey(neighborList[i])) {
                                    int[] newPlaceBuildingDate=DateFile.instance.homeBuildingsDate[partId][placeId][neighborList[i]];
                                    int newBuildingId = newPlaceBuildingDate[0];
                                    // Neighbor slots missing from the dictionary or not empty are
                                    // skipped.
                                    if (newBuildingId == 0 && Random.Range(0, 100) < int.Parse(DateFile.instance.basehomePlaceDate[homeBuildingDate[0]][42])*chang958/100) {
                                        //空地变为同类建筑
                                        DateFile.instance.ResetHomeBuildingDate(partId,placeId,neighborList[i]);
                                        // The slot is reset first so no leftover data is kept.
                                        DateFile.instance.SetHomeBuildingValue(partId, placeId, neighborList[i], 0, homeBuildingDate[0]);
                                        DateFile.instance.SetHomeBuildingValue(partId, placeId, neighborList[i], 1, 1);
                                        changTrunEvents.Add(new int[]{52,partId,placeId,homeBuildingDate[0]});
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //地图上建筑更新
        if (HomeSystem.instance.homeSystem.activeInHierarchy) {
            // An open home view is redrawn once after all growth.
            HomeSystem.instance.UpdateHomeAllPlace(HomeSystem.instance.homeMapPartId, HomeSystem.instance.homeMapPlaceId);
        }
    }
    
    //换季事件弹窗显示部分
    
    /// <summary>
    /// 换季时显示的相关配置
    /// </summary>
    public void ReShowTrunEvent() {
        // Replays the summary window for the current term without rebuilding its icons.
        int trunNow = DateFile.instance.GetDayTrun(0) - 2;
        int trunBefore = DateFile.instance.GetDayTrun(0);
        trunImageBack.sprite = GetSprites.instance.trunChangeImage[trunNow];
        mianTrunText.text = $"{DateFile.instance.massageDate[8009][1]}{DateFile.instance.solarTermsDate[trunBefore][0]} {DateFile.instance.solarTermsDate[trunBefore][1]}";
        otherTrunText.text = DateFile.instance.solarTermsDate[trunBefore][2];
        trunChangeText.text = "";
        trunSaveText.text ="";
        // The same image index picks the sound effect.
        trunChangeAudio.clip = DateFile.instance.SolarTermsSE[trunNow];
        trunChangeAudio.Play();
        // Starts off screen to the right so the slide below moves it in.
        trunChangeWindow.transform.localPosition = new Vector3(1800f, 80f, 0f);
        // Shorter mask timing than ShowTrunChangeWindow.
        YesOrNoWindow.instance.ShwoWindowMask(trunChangeWindow.transform, true, 0.75f, 0.2f, false);
        // The window slides in after 0.3 s.
        StartCoroutine(ShowTrunChangeDone(0.3f));
    }
    
    /// <summary>
    /// Builds the event icons before the window becomes visible.
    /// </summary>
    private void ShowTrunChangeWindow() {
        SetTrunChangeWindow();
        // Off screen on the right; ShowTrunChangeDone slides it to x 0.
        trunChangeWindow.transform.localPosition = new Vector3(1800f, 80f, 0f);
        // The mask fades for trunChangeWindowShowTime seconds.
        YesOrNoWindow.instance.ShwoWindowMask(trunChangeWindow.transform, true, 0.9f, trunChangeWindowShowTime, false);
        // The window appears after the fade.
        StartCoroutine(ShowTrunChangeDone(trunChangeWindowShowTime));
    }

    /// <summary>
    /// Scaled wait, then the window is activated and slid to the centre in 0.3 s of unscaled time.
    /// </summary>
    IEnumerator ShowTrunChangeDone(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        // Activated only after the wait so it does not appear before the mask.
        trunChangeWindow.SetActive(true);
        trunChangeWindow.transform.DOLocalMoveX(0f, 0.3f).SetUpdate(true);
    }
    /// <summary>
    /// Slides the window off to the left, then the coroutine hides the mask and overlay and may
    /// start a battle.
    /// </summary>
    public void CloseTrunChangeWindow() {
        // Repeated clicks during the 0.3 s slide are ignored.
        if (closeTrunChange) {return;}

        // Raised before the tween so a second call returns at once.
        closeTrunChange=true;
        // Unscaled tween, so the slide works even when the game is paused.
        trunChangeWindow.transform.DOLocalMoveX(-1800f, 0.3f).SetUpdate(true);
        StartCoroutine(CloseTrunChangeWindow(0.3f));
    }

    /// <summary>
    /// Closes the mask, hides the window, fades the overlay images out, then after 1.5 s
    /// deactivates the overlay.
    /// </summary>
    IEnumerator CloseTrunChangeWindow(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        // Called after the slide has finished.
        YesOrNoWindow.instance.ShwoWindowMask(trunChangeWindow.transform, false, 0.75f, 0.2f, false);
        trunChangeWindow.SetActive(false);
        trunImageBack.sprite = null;
        // Both fade out over one second; image 1 was already faded in ShowTrunChangeImage.
        trunChangeImage[0].DOColor(new Color(1, 1, 1, 0), 1f).SetUpdate(true);
        trunChangeImage[2].DOColor(new Color(1, 1, 1, 0), 1f).SetUpdate(true);
        // Waits a bit longer than the fade before turning the overlay off.
        yield return new WaitForSeconds(1.5f);
        // This overlay being inactive is what lets ChangeTrunButton accept clicks again.
        trunChangeImage[0].gameObject.SetActive(false);
        // A battle collected during the season starts only after the window is gone.
        if (trunChangeBattleEnemys.Count > 0) {
            TrunChangeBattle();
        }

        // Both flags are reset only after the battle check.
        closeTrunChange = false;
        DateFile.instance.showTrunChange = false;
    }

    //换季触发的战斗，随机读取一个
    public void TrunChangeBattle() {
        // While choosing a new main actor or travelling, nothing happens and the pending battles
        // stay stored for a later call.
        if (DateFile.instance.setNewMianActor||DateFile.instance.doMapMoveing) {
            return;
        }
        
        // Attackers come from one random pending entry; defenders are filled only when there is a
        // single attacker.
        var attackActorList=new List<int>();
        var defendActorList=new List<int>();
        // One pending key is chosen at random; all the others are dropped when the dictionary is
        // cleared below.
        List<int> keys = new List<int>( trunChangeBattleEnemys.Keys );
        // The chosen key is also passed to the battle window as its id.
        int keyId = keys[Random.Range(0, keys.Count)];
        List<int> actors=new List<int>(trunChangeBattleEnemys[keyId]);
        // Duplicate actor ids are removed.
        for (int i = 0; i < actors.Count; i++) {
            int id = actors[i];
            if (!attackActorList.Contains(id)) { attackActorList.Add(id); }
        }
        // All pending battles are cleared, so only one battle per season is fought.
        trunChangeBattleEnemys.Clear();
        // More than five attackers are cut to five by removing random entries, never the first one
        // (index range starts at 1); eight attackers lose three.
        if (attackActorList.Count > 5) {
            for (int i = attackActorList.Count-5,j=0; j < i; j++) {
                // Random.Range with integers excludes Count, so every index is valid.
                attackActorList.Remove(attackActorList[Random.Range(1, attackActorList.Count)]);
            }
        }else if (attackActorList.Count == 1) {
            // With a single attacker, defenders come from field 301 of a preset group: group 60 +
            // |field 20| if field 6 is nonzero, otherwise the group from GetGangValueId.
            int actorId = attackActorList[0];
            // The absolute value is used for the group id.
            int exGangId=Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(actorId,20,false))) ;
            int gangId=DateFile.instance.GetGangValueId(int.Parse(DateFile.instance.GetActorDate(actorId,19,false)),exGangId) ;
            string[] _enemys = null;
            // Field 6 picks between the two preset groups.
            if (int.Parse(DateFile.instance.GetActorDate(actorId,6,false))!=0) {
                _enemys=DateFile.instance.presetGangGroupDateValue[60+exGangId][301].Split('|');
            }
            else {
                _enemys=DateFile.instance.presetGangGroupDateValue[gangId][301].Split('|');
            }
            for (int i = 0; i < _enemys.Length; i++) {
                int _actorId = int.Parse(_enemys[i]);
                if (_actorId != 0) { defendActorList.Add(_actorId); }
            }
        }

        // The battle map comes from field 201 of the main actor's place.
        int startBattleMap =int.Parse(DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 201));
        // An empty defender list is passed as null.
        StartBattle.instance.ShowStartBattleWindow(keyId, 0, startBattleMap, attackActorList, defendActorList.Count > 0 ? defendActorList : null, null);
    }
    
    //设置换季界面
    private void SetTrunChangeWindow() {
        // Old icons are destroyed first so icons never pile up across seasons.
        RemoveTrunChangeWindow();
        // Same image and text rule as ReShowTrunEvent: image index dayTrun - 2, text from the
        // current term.
        int trunNow = DateFile.instance.GetDayTrun(0) - 2;
        int trunBefore = DateFile.instance.GetDayTrun(0);
        trunImageBack.sprite = GetSprites.instance.trunChangeImage[trunNow];
        mianTrunText.text = $"{DateFile.instance.massageDate[8009][1]}{DateFile.instance.solarTermsDate[trunBefore][0]} {DateFile.instance.solarTermsDate[trunBefore][1]}";
        otherTrunText.text = DateFile.instance.solarTermsDate[trunBefore][2];

        // If the main actor's part has field 101 at 0, all collected events are dropped and only
        // the placeholder below is shown.
        if (int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][101]) == 0) {
            changTrunEvents.Clear();
        }
        
        //添加event
        if (changTrunEvents.Count <= 0) {
            // With no events a single id 0 entry is added, so the window always has at least one
            // icon.
            changTrunEvents.Add(new int[1]);
        }

        // Each event array's first value is the event id; trunEventDate gives its image (field
        // 98), name format (field 1) and follow-up event (field 2).
        for (int i = 0; i < changTrunEvents.Count; i++) {
            int trunEventId = changTrunEvents[i][0];
            // Each icon is a fresh clone of the prefab.
            GameObject obj = Instantiate(trunEventIcon, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(trunEventHolder, false);
            // Field 98 picks the icon image.
            obj.GetComponent<Image>().sprite =
                GetSprites.instance.trunEventImage[int.Parse(DateFile.instance.trunEventDate[trunEventId][98])];
            // Field 1 sets how many parameters go into the name: formats 1 and 5 take three, 2 to
            // 4 take four, 6 and 8 to 10 take two, 7 takes one, others none; the event array must
            // hold that many values after the id.
            switch (int.Parse(DateFile.instance.trunEventDate[trunEventId][1])) {
                case 1:
                    obj.name = $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]},{changTrunEvents[i][3]}";
                    break;
                case 2:
                    obj.name =
                        $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]},{changTrunEvents[i][3]},{changTrunEvents[i][4]}";
                    break;
                case 3:
                    obj.name =
                        $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]},{changTrunEvents[i][3]},{changTrunEvents[i][4]}";
                    break;
                case 4:
                    obj.name =
                        $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]},{changTrunEvents[i][3]},{changTrunEvents[i][4]}";
                    break;
                case 5:
                    obj.name =
                        $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]},{changTrunEvents[i][3]}";
                    break;
                case 6:
                    obj.name = $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]}";
                    break;
                case 7:
                    obj.name = $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]}";
                    break;
                case 8:
                    obj.name = $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]}";
                    break;
                case 9:
                    obj.name = $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]}";
                    break;
                case 10:
                    obj.name = $"TrunEventIcon,{trunEventId},{changTrunEvents[i][1]},{changTrunEvents[i][2]}";
                    break;
                default:
                    // Covers format 0 and the placeholder id 0.
                    obj.name = $"TrunEventIcon,{trunEventId}";
                    break;
            }

            // A nonzero field 2 triggers a follow-up event as the icon is built, so it runs once
            // per summary.
            int eventId = int.Parse(DateFile.instance.trunEventDate[trunEventId][2]);
            if (eventId != 0) {
                SetTrunEvent(eventId);
            }
        }
    }
    
    /// <summary>
    /// 删除换季事件图标
    /// </summary>
    private void RemoveTrunChangeWindow() {
        // Unity's Destroy takes effect at the end of the frame, so childCount stays the same
        // during this loop and every child is removed.
        for (int i = 0; i < trunEventHolder.childCount; i++) {
            // The objects are only gone next frame, after the new icons have been added.
            Destroy(trunEventHolder.GetChild(i).gameObject);
        }
    }
    
    /// <summary>
    /// 换季导致的特殊事件
    /// </summary>
    /// <param name="_eventId"></param>
    private void SetTrunEvent(int _eventId) {
        // Only follow-up events 101 and 102 do anything; other ids are ignored.
        switch (_eventId) {
            case 101:
                TrunEvent101();
                break;
            case 102:
                TrunEvent102();
                break;
        }
    }

    /// <summary>
    /// Always places story 10001, and with separate rolls of 60 and 40 percent also 10005 and
    /// 10006, each with its own count.
    /// </summary>
    private void TrunEvent101() {
        // The same trailing arguments are used for all three calls.
        DateFile.instance.AllMapRandSetStory(10001,6,false,1,5);
        // Each roll is independent, so both, one or neither extra story may appear.
        if (UnityEngine.Random.Range(0,100)<60) {
            DateFile.instance.AllMapRandSetStory(10005,4,false,1,5);
        }
        if (UnityEngine.Random.Range(0,100)<40) {
            DateFile.instance.AllMapRandSetStory(10006,2,false,1,5);
        }
    }
    
    /// <summary>
    /// Same pattern as TrunEvent101 with stories 10002, 10003 and 10004 and smaller counts.
    /// </summary>
    private void TrunEvent102() {
        DateFile.instance.AllMapRandSetStory(10002,3,false,1,5);
        if (UnityEngine.Random.Range(0,100)<60) {
            DateFile.instance.AllMapRandSetStory(10003,2,false,1,5);
        }
        if (UnityEngine.Random.Range(0,100)<40) {
            DateFile.instance.AllMapRandSetStory(10004,1,false,1,5);
        }
    }
    
    //更新角色图像
    private void UpdateActorFace(bool mustUpdate) {
        // While a new main actor is being chosen, nothing is updated and needUpdateFace stays set.
        if (DateFile.instance.setNewMianActor) {return;}

        // An empty team list leaves needUpdateFace set, so a forced refresh is retried next frame.
        if (DateFile.instance.acotrTeamDate.Count > 0) {
            // The team list must hold at least five entries, one per slot.
            for (int i = 0; i < actorTeamDate.Length; i++) {
                int actorId = DateFile.instance.acotrTeamDate[i];
                // Without mustUpdate only slots whose actor changed are rebuilt.
                if (mustUpdate || actorTeamDate[i]!=actorId) {
                    actorTeamDate[i] = actorId;
                    if (actorId > 0) {
                        teamActorFace[i].SetActorFace(actorId, false);
                        teamActorFace[i].gameObject.SetActive(true);
                    }else{
                        teamActorFace[i].gameObject.SetActive(false);
                    }
                }
            }
            // Cleared only after all slots are updated.
            DateFile.instance.needUpdateFace = false;
        }
    }
    
    
    /// <summary>
    /// Starts at -1 so the first call counts to 0 and runs at once; afterwards the icons refresh
    /// every tenth LateUpdate.
    /// </summary>
    private int updateTime=-1;
    //状态栏图标显示
    private void UpdateGameStateIcon() {
        // Counter increment for the every-tenth-call throttle.
        updateTime++;
        // Nine calls out of ten return here.
        if (updateTime % 10 != 0) {
            return;
        }
        // Reset to 0 so the counter never grows large.
        updateTime = 0;
        
        // Every icon below describes the main actor.
        int mainActor = DateFile.instance.MianActorID();
        // With actor field 26 above 0, or no main actor, the icons keep their last state.
        if (int.Parse(DateFile.instance.GetActorDate(mainActor, 26, false)) > 0  || mainActor == 0) {
            return;
        }

        // All level icons and the bar are hidden first, then turned on again only after gameLine
        // 10.
        for (int i = 0; i < worldLevelIcon.Length; i++) {
            if (worldLevelIcon[i].activeSelf) {
                worldLevelIcon[i].SetActive(false);
            }
        }
        if (worldXXLevelbarBack.activeSelf) {
            worldXXLevelbarBack.SetActive(false);
        }

        // Before gameLine 10 the level display stays hidden.
        if (DateFile.instance.gameLine >= 10) {
            // The level is capped at 24.
            int level = Mathf.Min(DateFile.instance.GetWorldXXLevel(true), 24);
            // Icon index is level / 4, at most 6: level 13 shows icon 3 with the bar at 13/24 ≈
            // 0.54, and level 24 needs seven icons.
            int index = Mathf.Min(level / 4, 6);
            if (!worldLevelIcon[index].activeSelf) {
                worldLevelIcon[index].SetActive(true);
            }

            // Float division gives a fill from 0 to 1.
            worldXXLevelBar.fillAmount = level / 24f;
            if (!worldXXLevelbarBack.activeSelf) {
                worldXXLevelbarBack.SetActive(true);
            }
        }

        //气血
        if (ActorMenu.instance.Hp(mainActor, false) >= ActorMenu.instance.MaxHp(mainActor) / 2) {
            // Icon 0 shows while Hp is at least half of MaxHp; each icon is only toggled when its
            // state changes.
            if (!gameStateIcon[0].activeSelf) {
                gameStateIcon[0].SetActive(true);
            }
        }
        else {
            if (gameStateIcon[0].activeSelf) {gameStateIcon[0].SetActive(false);}
        }
        //内力
        if (ActorMenu.instance.Sp(mainActor, false) >= ActorMenu.instance.MaxSp(mainActor) / 2) {
            // Same half-of-maximum test for Sp.
            if (!gameStateIcon[1].activeSelf) {
                gameStateIcon[1].SetActive(true);
            }
        }
        else {
            if (gameStateIcon[1].activeSelf) {gameStateIcon[1].SetActive(false);}
        }
        //毒满
        bool poisonMax = false;
        // Icon 2 shows when any of the six poisons is at or above its maximum.
        for (int i = 0; i < 6; i++) {
            if (ActorMenu.instance.Poison(mainActor, i, true) >= ActorMenu.instance.MaxPoison(mainActor, i)) {
                poisonMax=true;
            }
        }

        // Set if any single poison is at its maximum.
        if (poisonMax) {
            if (!gameStateIcon[2].activeSelf) {
                gameStateIcon[2].SetActive(true);
            }
        }else {
            if (gameStateIcon[2].activeSelf) {gameStateIcon[2].SetActive(false);}
        }
        //真气
        if (DateFile.instance.GetActorMianQi(mainActor) >= 2000) {
            // Icon 3 shows from an internal energy value of 2000.
            if (!gameStateIcon[3].activeSelf) {
                gameStateIcon[3].SetActive(true);
            }
        }
        else {
            if (gameStateIcon[3].activeSelf) {gameStateIcon[3].SetActive(false);}
        }


        //背包已满
        if (ActorMenu.instance.GetUseItemSize(mainActor) > ActorMenu.instance.GetMaxItemSize(mainActor)) {
            // Same test ChangeTrunYONMassage uses for the bag warning.
            if (!gameStateIcon[4].activeSelf) {
                gameStateIcon[4].SetActive(true);
            }
        }else {if (gameStateIcon[4].activeSelf) {gameStateIcon[4].SetActive(false);}}
        //仓库已满
        if (ActorMenu.instance.GetUseItemSize(-999) > Warehouse.instance.GetWarehouseMaxSize()) {
            // Same warehouse test as in ChangeTrunYONMassage.
            if (!gameStateIcon[5].activeSelf) {
                gameStateIcon[5].SetActive(true);
            }
        }else {if (gameStateIcon[5].activeSelf) {gameStateIcon[5].SetActive(false);}}

        // Icons 6 and 7 show features 9998 and 9999.
        List<int> mainActorFeature=new List<int>(DateFile.instance.GetActorFeature(mainActor));
        //特性9998
        if (mainActorFeature.Contains(9998)) {
            if (!gameStateIcon[6].activeSelf) {
                gameStateIcon[6].SetActive(true);
            }
        }else {if (gameStateIcon[6].activeSelf) {gameStateIcon[6].SetActive(false);}}
        //特性9999
        if (mainActorFeature.Contains(9999)) {
            if (!gameStateIcon[7].activeSelf) {
                gameStateIcon[7].SetActive(true);
            }
        }else {if (gameStateIcon[7].activeSelf) {gameStateIcon[7].SetActive(false);}}
        //技艺增长
        if (DateFile.instance.addSkillStudyValue > 0) {
            if (!gameStateIcon[8].activeSelf) {
                gameStateIcon[8].SetActive(true);
            }
        }else {if (gameStateIcon[8].activeSelf) {gameStateIcon[8].SetActive(false);}}
        //功法增长
        if (DateFile.instance.addGongFaStudyValue > 0) {
            if (!gameStateIcon[9].activeSelf) {
                gameStateIcon[9].SetActive(true);
            }
        }else {if (gameStateIcon[9].activeSelf) {gameStateIcon[9].SetActive(false);}}
        //奇鸟剧情待出现
        if (DateFile.instance.xxComeTyp < 0) {
            // Negative xxComeTyp: an enemy is announced but not yet on the map.
            if (!gameStateIcon[10].activeSelf) {
                gameStateIcon[10].SetActive(true);
            }
        }else {if (gameStateIcon[10].activeSelf) {gameStateIcon[10].SetActive(false);}}
        //奇鸟敌人已出现
        if (DateFile.instance.xxComeTyp > 0) {
            // Positive xxComeTyp: the enemy is present.
            if (!gameStateIcon[11].activeSelf) {
                gameStateIcon[11].SetActive(true);
            }
        }else {if (gameStateIcon[11].activeSelf) {gameStateIcon[11].SetActive(false);}}
        //炼制
        if (DateFile.instance.makePower) {
            if (!gameStateIcon[12].activeSelf) {
                gameStateIcon[12].SetActive(true);
            }
        }else {if (gameStateIcon[12].activeSelf) {gameStateIcon[12].SetActive(false);}}
        //阅读
        if (DateFile.instance.readPower) {
            if (!gameStateIcon[13].activeSelf) {
                gameStateIcon[13].SetActive(true);
            }
        }else {if (gameStateIcon[13].activeSelf) {gameStateIcon[13].SetActive(false);}}
    }
    
    /// <summary>
    /// Sets the static instance before any Start runs, so other components can use UIDate.instance
    /// there.
    /// </summary>
    private void Awake(){
        // The last UIDate to wake becomes the instance.
        instance=this;
    }

    /// <summary>
    /// Initial UI state; it relies on DateFile, ActorMenu and the main actor's data being
    /// available.
    /// </summary>
    private void Start(){
        // The summary window and the overlay start hidden.
        trunChangeWindow.SetActive(false);
        trunChangeImage[0].gameObject.SetActive(false);
        // The overlay is centred once here.
        trunChangeImage[0].transform.localPosition=new Vector3(0,0,0);
        // Top bar names come from resourceDate[i][1].
        for (int i = 0; i < topResourcesName.Length; i++)
        {
            topResourcesName[i].text=DateFile.instance.resourceDate[i][1];
        }
            
        // Displayed values start at the stored ones, so the first ChangeResource tweens from the
        // real value.
        int[] mianActorResource=ActorMenu.instance.ActorResource(DateFile.instance.MianActorID());
        // Seven entries, resources 0 to 6.
        resourceShow=new int[7];
        resourceShow[0]=mianActorResource[0];
        resourceShow[1]=mianActorResource[1];
        resourceShow[2]=mianActorResource[2];
        resourceShow[3]=mianActorResource[3];
        resourceShow[4]=mianActorResource[4];
        resourceShow[5]=mianActorResource[5];
        resourceShow[6]=mianActorResource[6];
        
        // Manpower first, since money income depends on it.
        UpdateManpower();
        // Then all six income labels.
        for (int i = 0; i < 6; i++)
        {
            UpdateResourceUPText(i);
        }
        // Created here so the list exists before the first season change.
        changTrunEvents=new List<int[]>();
        
        // The clock hand stays still until something sets timeGo.
        timeGo=false;
        // Place labels use the same resourceDate names; culture and stability use rows 8 and 9.
        for (int i = 0; i < placeResources.Length; i++)
        {
            placeResources[i].text=DateFile.instance.resourceDate[i][1];
        }
        // Rows 8 and 9 of resourceDate name culture and stability.
        cultureText.text=DateFile.instance.resourceDate[8][1];
        stableText.text=DateFile.instance.resourceDate[9][1];
        // Draws the date, term and disks for the loaded game.
        UpdateMaxDayTime();
        // Forced so every slot is drawn once, whatever actorTeamDate holds.
        UpdateActorFace(true);
    }

    /// <summary>
    /// Labels show the tweened values, so they move smoothly while a ChangeResource tween runs.
    /// </summary>
    private void Update(){
        // The labels are rewritten every frame, tween or not.
        foodText.text=resourceShow[0].ToString();
        woodText.text=resourceShow[1].ToString();
        stoneText.text=resourceShow[2].ToString();
        silkText.text=resourceShow[3].ToString();
        herbalText.text=resourceShow[4].ToString();
        moneyText.text=resourceShow[5].ToString();
        prestigeText.text=resourceShow[6].ToString();
        // Faces are rebuilt in full only when needUpdateFace is set; otherwise only changed slots.
        UpdateActorFace(DateFile.instance.needUpdateFace);
    }

    /// <summary>
    /// Clock animation and throttled icon refresh run after all Update calls.
    /// </summary>
    private void LateUpdate() {
        // Negative z turns the hand clockwise.
        if (timeGo){timePase.transform.Rotate(new Vector3(0, 0, -100) * Time.deltaTime);}
        
        // Runs its body only on every tenth frame.
        UpdateGameStateIcon();
    }
}
