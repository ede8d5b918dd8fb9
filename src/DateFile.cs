/*
 * Holds the game's shared state on one component that lives across scene loads: lookup tables read
 * from data files, the save's collections of actors, items, gangs, world, village and battle data,
 * plus time, settings and audio references. Other code reaches it through the static instance,
 * which exists only once Awake has run. Awake publishes the instance and loads the tables it alone
 * reads. It then rebuilds the martial-art power bands from their table, builds the nine level
 * colors and records the screen state. Start then runs the system-setting and new-game-setting
 * routines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class DateFile : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; it stays null until that has run.
    /// </summary>
    public static DateFile instance;

    // 基础数据表：由 GetSprites.GetDate 从 Data/ 读入
    public Dictionary<int, Dictionary<int, string>> massageDate = new Dictionary<int, Dictionary<int, string>>();
    /// <summary>
    /// Unlike massageDate, these tables have no initializer and are null until something assigns
    /// them. Of these, Awake here allocates only storyBuffDate.
    /// </summary>
    public Dictionary<int, Dictionary<int, string>> abilityDate, actorAttrDate, actorFameDate, actorFeaturesDate, actorMassageDate, actorNameDate, actorSurnameDate;
    public Dictionary<int, Dictionary<int, string>> ageDate, aiShopingDate, allWorldDate, attackTypDate, baseMissionDate, baseSkillDate, baseStoryDate, baseTipsDate, basehomePlaceDate;
    public Dictionary<int, Dictionary<int, string>> battleMapDate, battleRatedDate, battleStateDate, battleTypDate, bodyInjuryDate, buffAttrDate, changeEquipDate;
    public Dictionary<int, Dictionary<int, string>> cricketBattleDate, cricketDate, cricketPlaceDate, enemyRandDate, enemyTeamDate, eventDate, gameLevelDate, gangEquipDate;
    public Dictionary<int, Dictionary<int, string>> generationDate, goodnessDate, gongFaDate, gongFaFPowerDate, homeShopEventDate, homeShopEventTypDate, homeTypDate, identityDate;
    public Dictionary<int, Dictionary<int, string>> injuryDate, itemPowerDate, loadingImageDate, makeItemDate, moodTypDate, partWorldMapDate, placeWorldDate, poisonDate;
    public Dictionary<int, Dictionary<int, string>> presetActorDate, presetGangDate, presetGangGroupDate, presetGangGroupDateValue, presetitemDate, qiValueStateDate, readBookDate;
    public Dictionary<int, Dictionary<int, string>> resourceDate, scoreBootyDate, scoreValueDate, skillDate, solarTermsDate, storyBuffDate, storyEventDate, storyShopDate;
    public Dictionary<int, Dictionary<int, string>> storyTerrain, studyDiskDate, talkDate, teachingDate, timeWorkBootyDate, tipsMassageDate, trunEventDate, villageNameDate;
    // 按性别分好的名字（SetActorNameDate 由 actorNameDate 整理）
    public Dictionary<int, List<string>> actorNameList = new Dictionary<int, List<string>>();

    // 存档数据：人物、物品、门派
    public Dictionary<int, Dictionary<int, string>> actorsDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, string>> itemsDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, string>> gangDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, int>> actorItemsDate = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, Dictionary<int, int>> actorInjuryDate = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, Dictionary<int, int[]>> actorGongFas = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int[]>> actorEquipGongFas = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, int[]> actorSkills = new Dictionary<int, int[]>();
    public Dictionary<int, List<int[]>> actorStudyDate = new Dictionary<int, List<int[]>>();
    public Dictionary<int, List<int>> actorBookDate = new Dictionary<int, List<int>>();
    public Dictionary<int, Dictionary<int, int>> actorShopDate = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, Dictionary<int, List<int>>> actorLife = new Dictionary<int, Dictionary<int, List<int>>>();
    public Dictionary<int, List<int[]>> actorLifeMassage = new Dictionary<int, List<int[]>>();
    public Dictionary<int, Dictionary<int, List<int[]>>> actorGetScore = new Dictionary<int, Dictionary<int, List<int[]>>>();
    public Dictionary<int, List<int>> actorsFeatureCache = new Dictionary<int, List<int>>();
    public Dictionary<int, int> actorTalkFavor = new Dictionary<int, int>();
    public Dictionary<int, int[]> actorsPlaceData = new Dictionary<int, int[]>();
    public Dictionary<int, string> actorStateDate = new Dictionary<int, string>();
    public Dictionary<int, Dictionary<int, int>> giveItemsDate = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, Dictionary<int, int>> itemsChangeDate = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, int[]> gongFaBookPages = new Dictionary<int, int[]>();
    public Dictionary<int, int[]> skillBookPages = new Dictionary<int, int[]>();
    public Dictionary<int, Dictionary<int, Dictionary<int, int>>> gangGroupDate = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
    public Dictionary<int, int[]> missionDate = new Dictionary<int, int[]>();
    public Dictionary<int, int[]> cricketBoxDate = new Dictionary<int, int[]>();
    public List<int> acotrTeamDate = new List<int>();
    public List<int> actorFamilyDate = new List<int>();
    public List<int> itemSortLists = new List<int>();
    public List<int> lateDeleteItems = new List<int>();
    public List<string[]> tipsTextList = new List<string[]>();
    /// <summary>
    /// No initializer, so it is null until assigned.
    /// </summary>
    public Dictionary<int, bool[]> socialOnly;

    // 战斗
    public List<int> actorBattlerIdDate = new List<int>();
    public List<int> enemyBattlerIdDate = new List<int>();
    public Dictionary<int, Dictionary<int, int[]>> battleActorsInjurys = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, int[]> battleActorsPoisons = new Dictionary<int, int[]>();
    public Dictionary<int, int> battleActorsMianQi = new Dictionary<int, int>();
    public Dictionary<int, int[]> battleActorsDate = new Dictionary<int, int[]>();
    public Dictionary<int, Dictionary<int, Dictionary<int, int>>> battlerStates = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
    public Dictionary<int, int> enemyFavor = new Dictionary<int, int>();
    public int[] battleEndDate = new int[22];   // 战斗结束后的去留（键 21）；平常的战斗全为 0
    public bool battleStart, battleEndEvent, inToBattle, bgChange, showDamage;
    public int battlePeopleTyp = -1;
    public int grabActorTyp;
    public int gameSpeed = 1;

    // 世界
    public Dictionary<int, Dictionary<int, Dictionary<int, string>>> newWorldDate = new Dictionary<int, Dictionary<int, Dictionary<int, string>>>();
    public Dictionary<int, Dictionary<int, int[]>> baseWorldDate = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int>> baseHomeDate = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, Dictionary<int, int>> mapPlaceShowDate = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, Dictionary<int, int[]>> placeResource = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int[]>> worldMapState = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int>> worldMapWorkState = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, dynamic>>> placeObjectDate = new Dictionary<int, Dictionary<int, Dictionary<int, dynamic>>>();
    public List<int> xxEnemyAtPlace = new List<int>();
    public List<int> xxList = new List<int>();
    public List<int> xxPartIds = new List<int>();
    public Dictionary<int, int[]> xxPointValue = new Dictionary<int, int[]>();
    public int xxComeTyp, xxLevel;
    public Dictionary<int, int> storyBuffs = new Dictionary<int, int>();
    public Dictionary<int, int> storyDebuffs = new Dictionary<int, int>();
    public Dictionary<int, int> storyShopLevel = new Dictionary<int, int>();
    public Dictionary<int, int> storyShopMoney = new Dictionary<int, int>();
    // 地格上的人物（[地区][地格] → 人物，按走进的先后）、主角所在之名、留到 DoEventTrun 的事件
    public Dictionary<int, Dictionary<int, List<int>>> placeActorsDate = new Dictionary<int, Dictionary<int, List<int>>>();
    public string playerSeatName = "";
    public List<int[]> waitEventDate = new List<int[]>();

    // 人力与资源
    public Dictionary<int, Dictionary<int, int[]>> manpowerUseList = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int[]>> backManpowerList = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, int>>> manpowerHomeUseList = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, int>>> manpowerHomeUpList = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, int>>> manpowerHomeRemoveList = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
    public Dictionary<int, Dictionary<int, int[]>> foodUPList = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int[]>> woodUPList = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int[]>> stoneUPList = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int[]>> silkUPList = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int[]>> herbalUPList = new Dictionary<int, Dictionary<int, int[]>>();
    public Dictionary<int, Dictionary<int, int[]>> moneyUPList = new Dictionary<int, Dictionary<int, int[]>>();

    // 太吾村
    public Dictionary<int, Dictionary<int, Dictionary<int, int[]>>> homeBuildingsDate = new Dictionary<int, Dictionary<int, Dictionary<int, int[]>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, int>>> actorsWorkingDate = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, List<int[]>>>> homeShopBootysDate = new Dictionary<int, Dictionary<int, Dictionary<int, List<int[]>>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, List<string[]>>>> homeShopMassagesDate = new Dictionary<int, Dictionary<int, Dictionary<int, List<string[]>>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, List<string[]>>>> homeShopSaveMassagesDate = new Dictionary<int, Dictionary<int, Dictionary<int, List<string[]>>>>();
    public int[] recorderHomeSystemDate = new int[4];
    public int homeTypId, homeFavorAdd, taiWuShop;

    // 时间与状态
    public int mianActorId, mianPartId, mianPlaceId, mianWorldId, oldMianActorId = -1, chooseNewActor = -1, calcingActorID;
    public int year = 1, dayTime, dayTrun, samsara, gameLine;
    public int enemyBorn, enemySize, ageTime, randomHeir, worldResource, birthWorldId;
    public int teachingOpening, teachingId;
    public bool teachingOff, openGame, gameOver, setNewMianActor, showTrunChange, showTaiwuName, needUpdateFace;
    public bool doMapMoveing, playerMoveing, playerInBattleMap, dontChangeSort, makePower, readPower;
    public bool mapHealing1 = true, mapHealing2 = true;
    public int playerMovePartId, playerMovePlaceId, nowSceneEffectID, showSave;
    public int gongFaExperienceP, addGongFaStudyValue, addSkillStudyValue, buyStudyValue, getQuquTrun;
    public int mianActorEquipGongFaIndex;
    public Dictionary<int, Dictionary<int, int[]>> mianActorEquipGongFas = new Dictionary<int, Dictionary<int, int[]>>(); // 主角的各套功法装备(0~4 装备，5 心法通用点)
    /// <summary>
    /// Private, so only DateFile's own members can turn caching on or off.
    /// </summary>
    private bool calcCacheOn; // StartCalcCache/StopCalcCache 期间缓存 GetActorDate
    /// <summary>
    /// Private like the flag above, so only DateFile's own members can fill or clear it.
    /// </summary>
    private Dictionary<long, string> calcCache = new Dictionary<long, string>();
    public int[] gongFaUniversa = new int[4];
    // 功法威力分段(按品级 1~3、4~5、6~7、8~9)：修习%的分界、分界的图标、各段的威力%
    public int[][] GongFaPowerPart = new int[][] { new int[] { 50 }, new int[] { 30, 70 }, new int[] { 25, 50, 75 }, new int[] { 20, 40, 60, 80 } };
    public int[][] GongFaPowerPartIcon = new int[][] { new int[] { 4 }, new int[] { 2, 6 }, new int[] { 1, 4, 6 }, new int[] { 1, 3, 5, 7 } };
    public int[][] GongFaPowerValue = new int[][] { new int[] { 50, 100 }, new int[] { 40, 70, 100 }, new int[] { 30, 55, 80, 100 }, new int[] { 20, 40, 60, 80, 100 } };
    public string gameVersion = "1.0";
    public string playTime = "";
    public string killActorName = "";
    /// <summary>
    /// One shared object, so coroutines can yield it again and again without allocating a new one
    /// each time.
    /// </summary>
    public WaitForEndOfFrame waitForFrame = new WaitForEndOfFrame();
    /// <summary>
    /// Nine keys in order, so index 0 is Alpha1 and index 8 is Alpha9.
    /// </summary>
    public KeyCode[] massageKeyCode = new KeyCode[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9 };

    // 新游戏设定
    public string newActorName = "", newActorSurname = "";
    /// <summary>
    /// These are the starting values of the new-game settings, before Start calls
    /// SetNewGameSetting.
    /// </summary>
    public int newActorGender = 1, newActorGenderChange, newActorAge = 16, newActorAgeTime, newActorBirthday = 1, newActorBirthPlaceId = 1;
    public int newActorBodyTyp, newActorClothesIndex, newActorGoodnessVaule = 500, newActorHomeTypId;
    public int newActorEnemyBorn, newActorEnemySize, newActorXXLevel, newActorRandomHeir, newActorWorldResource;
    /// <summary>
    /// No initializer, so both arrays are null until assigned.
    /// </summary>
    public int[] newActorFaceDate, newActorFaceColorDate;
    public bool newActorHairColorLock, newActorBeardColorLock, newActorEyebrowsColorLock;

    // 颜色
    public Color[] levelColor;
    /// <summary>
    /// No initializer, so it is null until assigned.
    /// </summary>
    public Color[][] faceColor;

    // 系统设置与声音
    public bool BGMOff, SEOff, fullScreen;
    public float BGMVolume = 1f, SEVolume = 1f;
    /// <summary>
    /// Copied from Screen in Awake, so they record the state at startup and do not follow later
    /// changes.
    /// </summary>
    public int screenWidth, screenheight;
    public List<Resolution> gameResolutions = new List<Resolution>();
    public AudioSource audioBGM;
    public AudioClip[] SolarTermsSE;
    public AudioClip[] randBattleBGM;
    public int setBgmTyp = -1, setBgmIndex = -1;
    // 场景里接好的音源与声音（BGM：地点、主菜单、新游戏、特别；音效：系统、攻击、受击）
    public AudioSource audioSE;
    public AudioClip[] placeBGM, menuBGM, newGameBGM, specialBGM;
    public AudioClip[] systemSE, attackSE, battleHitSE;

    /// <summary>
    /// Runs once when the component loads. The instance is set first, so anything reached from here
    /// can already use DateFile.instance. DontDestroyOnLoad keeps this object, and all the data it
    /// holds, through scene changes.
    /// </summary>
    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        // 没有别处读入的表
        GetSprites.instance.GetDate("Massage_Date", massageDate, -1);
        // storyBuffDate has no initializer, so it must be allocated before it is handed to GetDate
        // to fill.
        storyBuffDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("StoryBuff_Date", storyBuffDate, -1);
        // 功法四档品阶（1-3、4-5、6-7、8-9）各自的进度分段、分段标记与各段威力
        Dictionary<int, Dictionary<int, string>> gongFaPowerDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("GongFaPower_Date", gongFaPowerDate, -1);
        // The arrays are sized from the row count, and the rows are then read by keys 0 to
        // Count-1. So the table's ids must run from 0 with no gaps, or gongFaPowerDate[i] throws
        // KeyNotFoundException.
        GongFaPowerPart = new int[gongFaPowerDate.Count][];
        GongFaPowerPartIcon = new int[gongFaPowerDate.Count][];
        GongFaPowerValue = new int[gongFaPowerDate.Count][];
        for (int i = 0; i < gongFaPowerDate.Count; i++)
        {
            // Columns 1, 2 and 3 each hold integers separated by '|', so "30|70" becomes {30, 70}.
            // A missing column throws, and a non-numeric piece makes int.Parse throw
            // FormatException.
            GongFaPowerPart[i] = Array.ConvertAll(gongFaPowerDate[i][1].Split('|'), int.Parse);
            GongFaPowerPartIcon[i] = Array.ConvertAll(gongFaPowerDate[i][2].Split('|'), int.Parse);
            GongFaPowerValue[i] = Array.ConvertAll(gongFaPowerDate[i][3].Split('|'), int.Parse);
        }
        // 物品品级 1-9 的颜色即文字颜色 20002-20010
        levelColor = new Color[9];
        for (int i = 0; i < levelColor.Length; i++)
        {
            // Takes the first entry of text color 20002 + i and converts it with CodeColor: i = 0
            // reads 20002 for level 1, and i = 8 reads 20010 for level 9. GetSprites' textColor
            // must already hold these keys when this Awake runs.
            levelColor[i] = CodeColor(GetSprites.instance.textColor[20002 + i][0]);
        }
        screenWidth = Screen.width;
        screenheight = Screen.height;
        fullScreen = Screen.fullScreen;
    }

    /// <summary>
    /// Unity runs Start after Awake and before this object's first Update, so both setting routines
    /// see the tables and screen values that Awake prepared.
    /// </summary>
    private void Start()
    {
        SetGameSystemSetting();
        SetNewGameSetting();
    }
}
