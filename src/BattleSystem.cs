/*
 * Keeps the state of a two-sided battle screen in Unity. This includes public UI and Spine
 * skeleton fields, which Unity serializes and shows in the Inspector. It also includes caps for
 * gauges and timers, and mirrored actor and enemy fields for range, weapons, skill casts, healing,
 * poison, rewards and the decision data of an AI side and a player side. All of it is plain
 * instance state of one partial class, so every BattleSystem method reads and writes it directly.
 * ActorId turns a side flag into a battler id by indexing DateFile.instance's id lists, and it
 * takes the helper slot when one is set. BaseInitialize returns per-battle counters, sentinels and
 * containers to their starting values, and it discards whatever those containers held before the
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public partial class BattleSystem : MonoBehaviour
{

	/// <summary>
	/// One static slot for the whole program: whichever code assigns it decides which BattleSystem
	/// other classes reach through BattleSystem.instance. Reading it before any assignment gives
	/// null.
	/// </summary>
	public static BattleSystem instance;
	public GameObject battleWindow;
	/// <summary>
	/// Fixed caps for timers and gauges. As const members they cannot change at run time and are
	/// the same for every instance.
	/// </summary>
	private const int maxMoveTime = 18000;
	private const int maxMagic = 15000;
	private const int maxStrength = 15000;
	private const int maxWeaponCd = 30000;
	private const int maxActionCd = 20000;

	private const int minDamagePower = 25;
	private const int maxAttackPower = 200;
	/// <summary>
	/// Unlike the const caps around it, this is an instance field. It can therefore differ between
	/// instances or be changed while the game runs.
	/// </summary>
	private int maxGongFaPower = 300;
	/// <summary>
	/// Maps an int key to an int array. BaseInitialize replaces it with a new empty dictionary, so
	/// entries never carry over from one battle into the next through this field.
	/// </summary>
	public Dictionary<int, int[]> battlerDpValue;
	public Image actorDpBar;
	public Image enemyDpBar;
	public GameObject[] showActorMenuButton;
	public GameObject[] xxPoint;
	int getXXPoint = 0;
	bool actorBattleCanRun = false;
	bool enemyBattleCanRun = false;
	int battleDefAttack = -1;
    bool battleGo = false;
    private int actorLuck = 0;
    private int enemyLuck = 0;

	bool battleFirst = false;
	bool battleEnd;
	bool isFreeze = false;

	public bool timePause = false;
	private float baseTimeScale = 1f;
	public Image timePauseBar;
	public GameObject timePauseButton;
	public GameObject timePauseBack;
	public Text timePauseText;

	public bool aotoPause = false;
	bool movePause = false;
	bool attackPause = false;
	bool gongFaPause = false;

	private const float baseLoopTime = 0.15f;

	public SkeletonAnimation actor;
	public SkeletonAnimation enemy;
	public SkeletonAnimation otherActor;
	public SkeletonAnimation otherEnemy;

	/// <summary>
	/// Spine track indices. A SkeletonAnimation plays one animation per track, and higher tracks
	/// are applied after lower ones. Attack, skill and death animations on tracks 1 to 3 therefore
	/// layer over whatever runs on base track 0.
	/// </summary>
	private const int baseTrackId = 0;
	private const int attackTrackId = 1;
	private const int gongFaTrackId = 2;
	private const int deadTrackId = 3;

	public Text battleRangeText;
	public RectTransform battleRangeLine;
	public RectTransform battlerActor;
	public RectTransform battlerEnemy;

	public int battleRange = 0;
	int showBattlerRange = 0;
	private float rangeSize = 350f;
	/// <summary>
	/// readonly, not const. It can only be set here or in a constructor, but unlike a const it is
	/// stored in each instance.
	/// </summary>
	private readonly int rangeLineXSize = 10;

	private float moveTime = 0.2f;
	private float moveRunTime = 0.4f;

	public int actorNeedRange = 60;
	public int enemyNeedRange = 60;
	public Slider actorNeedRangeSlider;
	public Slider enemyNeedRangeSlider;
	public Text actorNeedRangeText;
	public Text enemyNeedRangeText;
	public Transform[] battleStateHolder;
	public RectTransform BattleBaseBack;
	public RectTransform BattleMiddleBack;
	public RectTransform BattleLeftBack;
	public RectTransform BattleRightBack;
	public RectTransform BattleBottomBack;

	/// <summary>
	/// Only the battler size is const. The far and back sizes are ordinary fields and can be
	/// changed per instance.
	/// </summary>
	private const float baseBattlerSize = 0.5f;
	private float baseFarSize = 0.8f;
	private float baseBackSize = 0.75f;

	public GameObject actorMoveBackIcon;
	public GameObject actorMoveGoinIcon;
	public GameObject enemyMoveBackIcon;
	public GameObject enemyMoveGoinIcon;
	public Image[] actorMoveCostIcon;
	public Image[] enemyMoveCostIcon;
	public int actorAddAttackRange = 0;
	public int enemyAddAttackRange = 0;
	/// <summary>
	/// Both move-cost caps are readonly and stay at 3 after construction.
	/// </summary>
	private readonly int actorMaxMoveCost = 3;
	private readonly int enemyMaxMoveCost = 3;

	/// <summary>
	/// These per-side collections are created once at declaration. BaseInitialize does not replace
	/// them, so their contents are not reset by that call.
	/// </summary>
	Dictionary<int, int[]> actorAttackGongFas = new Dictionary<int, int[]>();
	Dictionary<int, int[]> actorMoveGongFas = new Dictionary<int, int[]>();
	Dictionary<int, int[]> actorDefGongFas = new Dictionary<int, int[]>();
	List<int> actorOtherEffect = new List<int>();
	public Dictionary<int, int[]> enemyGongFas = new Dictionary<int, int[]>();
	Dictionary<int, int[]> enemyAttackGongFas = new Dictionary<int, int[]>();
	Dictionary<int, int[]> enemyMoveGongFas = new Dictionary<int, int[]>();
	Dictionary<int, int[]> enemyDefGongFas = new Dictionary<int, int[]>();
	List<int> enemyOtherEffect = new List<int>();

	private float actorAttackTime = 0f;
	private float enemyAttackTime = 0f;
	private int actorMaxAttackTime = 0;
	private int enemyMaxAttackTime = 0;

	private float actorMoveTime = 0f;
	private float enemyMoveTime = 0f;

	/// <summary>
	/// Starts at -1, a value kept apart from a real array index.
	/// </summary>
	int actorNeedUseWeapon = -1;
	public ActorFace[] actorActorFace;
	public RectTransform otherGongFaRange;
	/// <summary>
	/// Both change-weapon power fields start at -1, and BaseInitialize sets them back to -1 for
	/// each battle.
	/// </summary>
	public int actorChangeWeaponAddPower = -1;
	public int enemyChangeWeaponAddPower = -1;
	private int actorChangeWeaponSize = 0;
	private int enemyChangeWeaponSize = 0;

	int actorAttackMinRange = 0;
	int actorAttackMaxRange = 0;
	int enemyAttackMinRange = 0;
	int enemyAttackMaxRange = 0;
	private int actorRangeColor = 0;
	int enemyRangeColor = 0;
	public RectTransform moveGongFaRange;
	public RectTransform defGongFaRange;
	private readonly float rotateTime = 0.3f;
	public GameObject[] teamActors;
	public Text[] teamActorName;
	public Transform[] teamActorAttackStarHolder;
	public Transform[] teamActorDefStarHolder;
	public Image[] teamActorHpBar;
	public Image[] teamActorSpBar;
	int actorBugSize;
	public GameObject actorBugIcon;
	public Text actorBugSizeText;
	public Transform[] actorGongFaHolder;
	public GameObject[] battleGongFa;
	public GameObject[] weaponBreakImage;
	public ActorFace[] enemyActorFace;
	public GameObject[] teamEnemys;
	public Text[] teamEnemyName;
	public Transform[] teamEnemyAttackStarHolder;
	public Transform[] teamEnemyDefStarHolder;
	public Image[] teamEnemyHpBar;
	public Image[] teamEnemySpBar;
	int mianEnemyId;
	private int enemyBugSize;
	public GameObject enemyBugIcon;
	public Text enemyBugSizeText;
	public GameObject actorDpIcon;
	public GameObject enemyDpIcon;
	public Text autoBattleText;
	public Image actorAttackTimeBar;
	public Image enemyAttackTimeBar;
	public Image actorMoveTimeBar;
	public Image enemyMoveTimeBar;
	public Dictionary<int, int[]> actorGongFaSp;
	public Dictionary<int, int[]> enemyGongFaSp;
	public Text[] actorGongFaSpText;
	public Text[] enemyGongFaSpText;
	public Text[] actorMaxSpText;
	public Text[] enemyMaxSpText;

	public Text actorQiLevelText;
	public Text enemyQiLevelText;
	public Image actorMagicBar;
	public Image actorStrengthBar;
	public Image enemyMagicBar;
	public Image enemyStrengthBar;
	private float actorMagic;
	private float actorStrength;
	private float enemyMagic;
	private float enemyStrength;
	public Image[] chanageWeaponCdMask;
	public Toggle[] actorWeapons;
	public Image[] actorWeaponIcon;
	public Transform actorChanageWeaponWindow;
	public Text actorChanageWeaponWindowText;
	public Text actorAttackRangeText;
	public Transform enemyChanageWeaponWindow;
	public Text enemyChanageWeaponWindowText;
	public Text enemyAttackRangeText;
	public Image actorUseWeaponImage;
	public Image enemyUseWeaponImage;
	public Text actorUseWeaponHpText;
	public Text enemyUseWeaponHpText;
	public GameObject actorUseWeaponBreakIcon;
	public GameObject enemyUseWeaponBreakIcon;
	int actorUseWeaponIndex;
	/// <summary>
	/// Declared without an array. It stays null until some code assigns one, and indexing it before
	/// then throws NullReferenceException.
	/// </summary>
	float[] actorWeaponCd;
	int enemyUseWeaponIndex;
	float[] enemyWeaponCd;
	public Text[] actorWeaponMoveObbsText;
	public Text[] enemyWeaponMoveObbsText;
	public Text actorChangeWeaponPowerText;
	public Text enemyChangeWeaponPowerText;
	public Text actorChangeWeaponSizeText;
	public Text enemyChangeWeaponSizeText;
	public GameObject actorWeaponUp;
	public GameObject enemyWeaponUp;
	public GameObject actorCantAttackBack;
	public GameObject enemyCantAttackBack;
	public Text actorDefRangeText;
	public Text enemyDefRangeText;
    public GameObject costIcon;
	public Image[] actorWeaponCostIcon;
	public RectTransform actorCostDisk;
	int actorCostIndex = 0;
	public RectTransform[] actorCostIconBack;
	public Transform actorActionCostHolder;
	public Image[] enemyWeaponCostIcon;
	public RectTransform enemyCostDisk;
	int enemyCostIndex = 0;
	public RectTransform[] enemyCostIconBack;
	public Transform enemyActionCostHolder;
	/// <summary>
	/// SortedDictionary keeps its keys in ascending order, so enumerating it yields entries from
	/// the lowest key up. BaseInitialize gives each side a fresh empty one.
	/// </summary>
	SortedDictionary<int, int> actorActionCost;
	int[] actorWeaponCost;
	int actorCostDiskIndex = 0;
	SortedDictionary<int, int> enemyActionCost;
	int[] enemyWeaponCost;
	int enemyCostDiskIndex = 0;

	public Image Part7Bar;
	public GameObject attackPartChooseWindow;
	public GameObject attackPartChooseMask;
	public Button[] attackPartChooseButton;
	public Text[] attackPartChooseText;
	public Image[] chooseCostIcons;
	public int[] attackPartChooseObbs;
	int[] choosePartGetCost;
	int actorAttackPower = 100;
	int enemyAttackPower = 100;
	int actorChooseObbs = 0;
	int enemyChooseObbs = 0;
	int actorChooseAttackPart = -1;
	int enemyChooseAttackPart = -1;
	bool chooseAttack = false;
	int attackMaxPower = 100;

	int actorAttackTyp = 0;
	int enemyAttackTyp = 0;
	int actorAttackWeaponId = 0;
	int enemyAttackWeaponId = 0;
	int changeAttackRange = 0;
	public RectTransform actorGongFaNameBack;
	public RectTransform enemyGongFaNameBack;
	public Transform actorGongFaPowerBack;
	public Transform enemyGongFaPowerBack;
	public Text actorGongFaPowerText;
	public Text enemyGongFaPowerText;
	public Text actorGongFaName;
	public Text enemyGongFaName;
	public Image[] actorUseGongFaTimeBar;
	public Image[] enemyUseGongFaTimeBar;
	float actorUseGongFaTime = 0f;
	float enemyUseGongFaTime = 0f;
	int actorUseGongFaMaxTime = 0;
	int enemyUseGongFaMaxTime = 0;
	int actorNeedUseGongFa = 0;
	int enemyNeedUseGongFa = 0;
	public int actorUseGongFaId = 0;
	public int enemyUseGongFaId = 0;
	int actorNowUseingGongFa = 0;
	int enemyNowUseingGongFa = 0;
	int actorUseGongFaMaxLevel = 0;
	int enemyUseGongFaMaxLevel = 0;
	public Graphic useGongFaMask;
	/// <summary>
	/// A const float, so it can be used anywhere in the class without an instance value.
	/// </summary>
	const float colseGongFaNameTime = 0.3f;

	bool actorCanGetMoreTurn = true;
	bool enemyCanGetMoreTurn = true;

	int actorMoreTurn = 0;
	int enemyMoreTurn = 0;

	bool actorGetCost = false;
	bool enemyGetCost = false;

	/// <summary>
	/// Six per-side int-to-int maps, all replaced with new empty dictionaries by BaseInitialize.
	/// </summary>
	Dictionary<int, int> actorDoHealSize;
	Dictionary<int, int> actorDoRemovePoisonSize;
	Dictionary<int, int> actorDoRageSize;
	Dictionary<int, int> enemyDoHealSize;
	Dictionary<int, int> enemyDoRemovePoisonSize;
	Dictionary<int, int> enemyDoRageSize;
	int actorDoOtherTyp = 0;
	int enemyDoOtherTyp = 0;
	int actorDoingOtherTyp = 0;
	int enemyDoingOtherTyp = 0;
	float actorDoOtherTime = 0f;
	float enemyDoOtherTime = 0f;
	int actorDoOtherMaxTime = 0;
	int enemyDoOtherMaxTime = 0;
	int actorDoOtherPower = 0;
	int enemyDoOtherPower = 0;
	public Text doHealSizeText;
	public Text doRemovePoisonSizeText;
	public Button doHealButton;
	public Button doRemovePoisonButton;
	public Button battlerRunButton;
	public Image actorOtherDoImage;
	public Image enemyOtherDoImage;
	public Image actorOtherDoBar;
	public Image enemyOtherDoBar;
	private int maxDoOtherTime = 15;
	private const int maxHealPower = 600;
	/// <summary>
	/// Sixteen entries, indices 0 to 15, with values that never decrease along the array. Reading
	/// any index outside 0..15 throws IndexOutOfRangeException.
	/// </summary>
	int[] GongFaFEffect20007Goodness = new int[]
	{ 0, 0, 125, 375, 375, 375, 625, 625, 625, 625, 625, 875, 875, 875, 875, 875 };

	bool actorReAttack = false;
	bool enemyReAttack = false;

	bool actorIsDefing = false;
	bool enemyIsDefing = false;
	int actorUseGongFaPower = 0;
	int enemyUseGongFaPower = 0;

	bool otherActorInBattle = false;
	bool otherEnemyInBattle = false;
	/// <summary>
	/// -1 means no helper slot is selected. ActorId checks for exactly this value to fall back to
	/// entry 0 of the id list, and BaseInitialize restores it.
	/// </summary>
	public int otherActorIndex = -1;
	public int otherEnemyIndex = -1;
	int maxActorHelpTime = 0;
	int maxEnemyHelpTime = 0;
	int otherActorUseWeaponId = 0;
	int otherEnemyUseWeaponId = 0;
	public Transform[] saveBattlerTransform;
	/// <summary>
	/// Three readonly scale steps. Each is larger than the one before: 1, 1.6, 2.2.
	/// </summary>
	private readonly float smallSize = 1f;
	private readonly float mediumSize = 1.6f;
	private readonly float largeSize = 2.2f;

	public GameObject actorDefGongFa;
	public GameObject enemyDefGongFa;
	public Image actorDefGongFaIcon;
	public Image enemyDefGongFaIcon;
	public Image[] actorDefGongFaBar;
	public Image[] enemyDefGongFaBar;

	int actorBol;
	int actorEve;
	int actorRel;
	int enemyBol;
	int enemyEve;
	int enemyRel;
	int actorTeamEve;
	int actorTeamRel;
	int actorTeamBol;
	int enemyTeamEve;
	int enemyTeamRel;
	int enemyTeamBol;

	public GameObject attAndDefValueWindow;
	public Text actorStrValueText;
	public Text actorRelValueText;
	public Text actorEveValueText;
	public Text enemyStrValueText;
	public Text enemyRelValueText;
	public Text enemyEveValueText;
	public Text[] actorValueName;
	public Text[] enemyValueName;
	public Image[] valueArorr;

	public Image[] teamActorActionIcon;
	public Image[] teamActorActionCdMask;
	public Image[] teamEnemyActionIcon;
	public Image[] teamEnemyActionCDMask;
	int[] teamActorActionTyp;
	float[] teamActorActionCd;
	int[] teamEnemyActionTyp;
	float[] teamEnemyActionCd;

	float teamActionWaitTime = 0f;

	float[] actorBattlerAttackTime;
	float[] enemyBattlerAttackTime;
	float[] actorBattlerDefTime;
	float[] enemyBattlerDefTime;

	public GameObject damageText;
	public GameObject[] actorDamagePart;
	public GameObject[] otherActorDamagePart;
	public GameObject[] enemyDamagePart;
	public GameObject[] otherEnemyDamagePart;
	public GameObject[] actorQiDamagePart;
	public GameObject[] otherActorQiDamagePart;
	public GameObject[] enemyQiDamagePart;
	public GameObject[] otherEnemyQiDamagePart;
	public Dictionary<int, int[]> battlerDamagePart;
	public Dictionary<int, int[]> battlerQiDamagePart;

	public GameObject[] actorPoisonIcon;
	public GameObject[] enemyPoisonIcon;
	public Text[] actorPoisonTrunText;
	public Text[] enemyPoisonTrunText;
	/// <summary>
	/// Allocated elsewhere, so null until assigned.
	/// </summary>
	int[] actorPoisonTrun;
	int[] enemyPoisonTrun;
	/// <summary>
	/// readonly only stops the field from pointing at another array. The two elements themselves
	/// can still be overwritten.
	/// </summary>
	readonly int[] maxPoisonTrun = new int[] { 2, 3 };
	/// <summary>
	/// const int and const float limits, fixed for all instances.
	/// </summary>
	const int damagePartMin = 200;
	const float damageTextDestroyTime = 1.25f;

	public GameObject[] battleState;
	public Transform[] actorBattleStateHolder;
	public Transform[] enemyBattleStateHolder;
	public GameObject[] actorXXStateBack;
	public GameObject[] enemyXXStateBack;
	public GameObject actorXXStateIcon;
	public GameObject enemyXXStateIcon;
	public Text actorXXStateName;
	public Text enemyXXStateName;
	public GameObject[] actorBattleStateIcon;
	public GameObject[] enemyBattleStateIcon;

	public CanvasGroup battleEndMask;
	public Text[] battleEndName;
	public GameObject battleEndWindow;
	public Transform battleBootyHolder;
	public GameObject[] bootyActors;
	public Button closeBattleEndWindowButton;
	public Image battleEndTypImage;
	public Text getExperiencePText;
	public Text getFameText;
	public Text getPrestigeText;
	/// <summary>
	/// Reward tallies and the end-of-battle result start at zero. The paired newGet fields are kept
	/// as separate counters beside them.
	/// </summary>
	int battleEndTyp = 0;
	int getExperienceP = 0;
	int getFame = 0;
	int getPrestige = 0;
	int newGetExperienceP = 0;
	int newGetFame = 0;
	int newGetPrestige = 0;
	bool closeButton = false;
	bool showGet = false;
	/// <summary>
	/// These collections have no initializer here, and BaseInitialize only replaces enemyValue
	/// among them. The others are null until assigned.
	/// </summary>
	List<int> joinEnemy;
	List<int[]> battleBooty;
	Dictionary<int, int[]> enemyValue;
	public Transform battleRatedHolder;
	public GameObject battleRatedBack;
	Dictionary<int, int> battleRated;

	public GameObject battleBootyIcon;
	public GameObject bootyIcon;
	public ActorFace[] bootyActorFace;
	public GameObject bookHolder;
	public GameObject battleRatedIcon;
	public bool hideSSH = false;
	public GameObject spriteEff1;
	public GameObject spriteEff2;
	public GameObject spriteEff3;
	public GameObject showBootyItemEff;
	public RawImage textUpdateBackGround;
	List<int> battleActors = new List<int>();
	public List<GameObject> battleActorIcons = new List<GameObject>();
	bool playingDoc = false;
	int[] event20Battle;
	// the battle's own actor, its enemy at the end, the player's part and the enemy team, as the other pieces hold them
	int actorId { get { return ActorId(true, false); } }
	/// <summary>
	/// Only a renamed view of mianEnemyId; nothing else goes into the value.
	/// </summary>
	int battleEndActor { get { return mianEnemyId; } }
	/// <summary>
	/// Each read goes through DateFile.instance again. If that static is null at the time, the
	/// getter throws NullReferenceException.
	/// </summary>
	int playerPId { get { return DateFile.instance.mianPartId; } }
	/// <summary>
	/// Returns the List object itself, not a copy. Adding to or removing from the result changes
	/// DateFile.instance.enemyBattlerIdDate.
	/// </summary>
	List<int> enemyBattlerIdDate { get { return DateFile.instance.enemyBattlerIdDate; } }

	/// <summary>
	/// Decision state for the AI-controlled side. The Player_ fields further down repeat the same
	/// set, name for name, for the other side.
	/// </summary>
	List<int> AI_NeedCost;
	int AI_Will;
	int AI_Brave;
	int AI_Int;
	int AI_Calm;
	int AI_MaxGongFaWait;
	int AI_MaxAttackWait;
	/// <summary>
	/// The four move-target and weapon-index fields start at -1 rather than 0. This keeps an unset
	/// value apart from a real range or slot 0.
	/// </summary>
	int AI_MoveToDefRange = -1;
	int AI_MoveToUnAttackRange = -1;
	int AI_MoveToHealRange = -1;
	int AI_NeedUseWeaponIndex = -1;
	private bool AI_CanRun = false;
	public int AI_Danger;
	int AI_UseDefGongFaId = 0;
	float AI_UseDefGongFaTime = 0f;
	int AI_EveDef;
	int AI_RelDef;
	int AI_BolDef;
	int AI_EveHit;
	int AI_RelHit;
	int AI_BolHit;
	int AI_DefPower;
	int AI_MefPower;
	int AI_HpDamage;
	int AI_SpDamage;
	Dictionary<int, int[]> AI_DangerRange;
	List<int> AI_DangerGongFa;
	int AI_RunTime = 0;
	int AI_WaitGongFa;
	int AI_WaitAttack;
	Dictionary<int, int> AI_BadGongFa;
	int AI_MaxWaitHeal;
	int AI_WaitHeal;
	int AI_ReadyGongFaId;
	Dictionary<int, int[]> AI_AttackGongFa;

	/// <summary>
	/// Mirror of the AI_ block above, with the same types and the same -1 defaults, for the player
	/// side.
	/// </summary>
	List<int> Player_NeedCost;
	int Player_Will;
	int Player_Brave;
	int Player_Int;
	int Player_Calm;
	int Player_MaxGongFaWait;
	int Player_MaxAttackWait;
	int Player_MoveToDefRange = -1;
	int Player_MoveToUnAttackRange = -1;
	int Player_MoveToHealRange = -1;
	int Player_NeedUseWeaponIndex = -1;
	private bool Player_CanRun = false;
	public int Player_Danger;
	int Player_UseDefGongFaId = 0;
	float Player_UseDefGongFaTime = 0f;
	int Player_EveDef;
	int Player_RelDef;
	int Player_BolDef;
	int Player_EveHit;
	int Player_RelHit;
	int Player_BolHit;
	int Player_DefPower;
	int Player_MefPower;
	int Player_HpDamage;
	int Player_SpDamage;
	Dictionary<int, int[]> Player_DangerRange;
	List<int> Player_DangerGongFa;
	int Player_RunTime = 0;
	int Player_WaitGongFa;
	int Player_WaitAttack;
	Dictionary<int, int> Player_BadGongFa;
	int Player_MaxWaitHeal;
	int Player_WaitHeal;
	int Player_ReadyGongFaId;
	Dictionary<int, int[]> Player_AttackGongFa;
	/// <summary>
	/// const interval value. actorUpdateAi and enemyUpdateAi start at -1, and BaseInitialize sets
	/// them back to -1.
	/// </summary>
	const int updateTime = 6;
	int actorUpdateAi = -1;
	int enemyUpdateAi = -1;

	public Toggle autoBattle;
	public Transform actorDangerLevel;
	public Transform enemyDangerLevel;


    List<int> canUseGongFa1;
    List<int> canUseGongFa2;
    List<int> canUseGongFa3;
    List<int> canUseGongFa4;

    /// <summary>
    /// Weights for scoring weapons, skills, defence and movement. Most are const, but
    /// defBaseDefScore, defDefScore and defBaseDetackScore are instance fields and can change at
    /// run time.
    /// </summary>
    const int weaponCostScore = 3000;
    const int weaponDefScore = 500;
    const int weaponGradeScore = 1000;
    const int weaponUsePowerScore = 5000;
    const int gongFaDamageScore = 5000;
    const int gongFaDefScore = 2500;
    const int qiDamageScore = 1000;
    int defBaseDefScore = 10;
    int defDefScore = 10000;
    int defBaseDetackScore = 50;
    const int defDetackScore = 2000;

    const int defScore = 5000;
    const int defAttackScore = 2000;
    const int moveSpeedScore = 5000;
    const int moveRangeScore = 2500;
    const int moveRundScore = 500;
    public Text testAiDateText;
    public Text testPlayerDateText;

    int changeEnemyIndex = 0;
	int keyDownTime = 0;

	/// <summary>
	/// Per-side turn counters. Both start at 0 and BaseInitialize zeroes them again.
	/// </summary>
	int actorBattleTrun = 0;
	int enemyBattleTrun = 0;

	/// <summary>
	/// Picks a battler id from one side's id list. With doneAny true and a helper index set, it
	/// returns that helper's entry; otherwise it returns entry 0. For example, ActorId(true) with
	/// otherActorIndex 2 returns actorBattlerIdDate[2]. With otherActorIndex -1 it returns
	/// actorBattlerIdDate[0], and ActorId(true, false) always returns actorBattlerIdDate[0].
	/// </summary>
	public int ActorId(bool isActor, bool doneAny = true)
    {
		if (isActor)
        {
			// The && short-circuits. When doneAny is false, otherActorIndex is not even compared,
			// and index 0 is used.
			return doneAny && otherActorIndex != -1 ? DateFile.instance.actorBattlerIdDate[otherActorIndex] : DateFile.instance.actorBattlerIdDate[0];
		}
		else
        {
			// Same rule for the enemy side. enemyBattlerIdDate is a List<int>, so an empty list or
			// a stored index at or beyond Count throws ArgumentOutOfRangeException.
			return doneAny && otherEnemyIndex != -1 ? DateFile.instance.enemyBattlerIdDate[otherEnemyIndex] : DateFile.instance.enemyBattlerIdDate[0];
		}
	}
	/// <summary>
	/// Resets per-battle state. Counters go to 0, helper and AI markers go to -1, and the state
	/// containers get new empty instances. Because the containers are replaced rather than cleared,
	/// any other reference still held to an old dictionary keeps its old contents.
	/// DateFile.instance and BattleVaule.instance must both be non-null here, or the call throws
	/// NullReferenceException before finishing.
	/// </summary>
	public void BaseInitialize()
    {
		actorBattleTrun = 0;
		enemyBattleTrun = 0;
		otherActorInBattle = false;
		otherEnemyInBattle = false;
		otherActorIndex = -1;
		otherEnemyIndex = -1;
		actorUpdateAi = -1;
		enemyUpdateAi = -1;
		// Unlike the fields below, this container is cleared in place. Every holder of a reference
		// to DateFile.instance.battlerStates sees it empty afterwards.
		DateFile.instance.battlerStates.Clear();
		// New lists replace BattleVaule's move-cost lists. Code holding the previous list objects
		// keeps seeing the old entries.
		BattleVaule.instance.actorMoveCosts = new List<int[]>();
		BattleVaule.instance.enemyMoveCosts = new List<int[]>();
		// Fresh int[3] arrays, so all three defence slots for each side start at 0.
		BattleVaule.instance.actorDefGongFa = new int[3];
		BattleVaule.instance.enemyDefGongFa = new int[3];
		// New SortedDictionary instances keep per-side action costs in ascending key order from an
		// empty start.
		actorActionCost = new SortedDictionary<int, int>();
		enemyActionCost = new SortedDictionary<int, int>();
		enemyValue = new Dictionary<int, int[]>();
		battlerDpValue = new Dictionary<int, int[]>();
		actorDoHealSize = new Dictionary<int, int>();
		actorDoRemovePoisonSize = new Dictionary<int, int>();
		actorDoRageSize = new Dictionary<int, int>();
		actorGongFaSp = new Dictionary<int, int[]>();
		enemyDoHealSize = new Dictionary<int, int>();
		enemyDoRemovePoisonSize = new Dictionary<int, int>();
		enemyDoRageSize = new Dictionary<int, int>();
		enemyGongFaSp = new Dictionary<int, int[]>();
		battlerDamagePart = new Dictionary<int, int[]>();
		battlerQiDamagePart = new Dictionary<int, int[]>();
		// Restores the -1 marker for both change-weapon power fields, matching their declared
		// start value.
		actorChangeWeaponAddPower = -1;
		enemyChangeWeaponAddPower = -1;
		actorChangeWeaponSize = 0;
		enemyChangeWeaponSize = 0;
		// Zeroes the highest skill level recorded for each side, so a level from an earlier battle
		// does not carry into this one.
		actorUseGongFaMaxLevel = 0;
		enemyUseGongFaMaxLevel = 0;
	}
}
