/*
 * Builds and shows the window that comes before a battle. ShowStartBattleWindow records the enemy
 * team row, battle type and map, then calls UpdateStartBattle while the window is still hidden,
 * and opens it 0.25 s later. UpdateStartBattle reads the row
 * DateFile.instance.enemyTeamDate[enemyTeamId] to choose and create up to five enemy battlers. It
 * also fills the player side, sets favor and experience, and derives the enemy's plan level and
 * optional item. UpdateBattlePlan turns the player's star icons, chosen item and chosen
 * battle-type toggle into firstLevel and compares it with enemyplanLevel to decide who moves
 * first. OpenBattleWindow spends both sides' items and hands over to BattleSystem.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections.Generic;
using System;

/// <summary>
/// One scene component reached through the static instance. Start must run before the window is
/// opened, because it builds the paused tweens that the open and close methods play forward and
/// backwards.
/// </summary>
public class StartBattle : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other components can only use it after this object has awoken.
    /// </summary>
    public static StartBattle instance;
    public GameObject startBattleWindow;
    public RectTransform startActor;
    public RectTransform startEnemy;
    public RectTransform startTitle;
    public RectTransform startTypButton;
    public Image battleTitle;
    public Text actorName;
    public Text enemyName;
    public Text actorFirstLevel;
    public Text enemyFirstLevel;
    public Image actorFirst;
    public Image enemyFirst;
    /// <summary>
    /// Enemy slots, indexed by battler position; index 0 is the leader and gets the boss icon in
    /// UpdateBattler. enemyPlanHolder and enemyActorFace use the same indices.
    /// </summary>
    public GameObject[] enemyTeamBattler;
    /// <summary>
    /// Player slots, indexed like DateFile.instance.actorBattlerIdDate; a slot whose id is negative
    /// is hidden.
    /// </summary>
    public GameObject[] actorTeamBattler;
    public Transform[] actorPlanHolder;
    public Transform[] enemyPlanHolder;
    public Text actorPlanSize;
    public Text enemyPlanSize;
    public Text itemUseFirstLevelText;
    /// <summary>
    /// firstLevelUse1 and firstBattleTyp1 are parallel per battle-type index and read costs from
    /// battleTypDate rows 0, 1, 2…; the "2" arrays read rows 100, 101, 102…. UpdateBattlePlan shows
    /// set 1 when the player's red total is at least the blue total, and set 2 otherwise.
    /// </summary>
    public Text[] firstLevelUse1;
    public Toggle[] firstBattleTyp1;
    public Text[] firstLevelUse2;
    public Toggle[] firstBattleTyp2;
    /// <summary>
    /// True between UpdateItems and CloseItemWindow.
    /// </summary>
    public bool itemWindowIsShow;
    public Image useItemIcon;
    public GameObject itemWindow;
    public Transform itemHolder;
    public Button useItemButton;
    public Button removeItemButton;
    public GameObject itemMask;
    public GameObject itemIcon;
    public Image enemyUseItemIcon;
    public Text enemyUseItemCost;
    public GameObject mianBack;
    public GameObject battleTypButton1;
    public GameObject battleTypButton2;
    public Button startBattleButton;
    public Button showActorButton;
    public Button showEnemyButton;
    public GameObject showActorButtonText;
    public GameObject showEnemyButtonText;
    public Image battleMianBack;
    public Image battleBaseBack;
    public Image battleMiddleBack;
    public Image battleLeftBack;
    public Image battleBottomBack;
    public Image startBattleMianBack;
    public Image startBattleBaseBack;
    public Image startBattleMiddleBack;
    public Image startBattleLeftBack;
    public Image startBattleBottomBack;
    /// <summary>
    /// Both arrays have two entries, one per side. UpdateStartBattle shows either the lose icons or
    /// the dead icons, depending on battleLoseTyp.
    /// </summary>
    public GameObject[] loseIcon;
    public GameObject[] deadIcon;
    public ActorFace[] actorActorFace;
    public ActorFace[] enemyActorFace;
    /// <summary>
    /// Suffix of the "Graphics/BattleSystem/BattleBack_" resource folder. Column 14 of the team row
    /// overrides it unless that column holds -1.
    /// </summary>
    public int battleMapTyp = 0;

    /// <summary>
    /// 0 when the player's firstLevel is above enemyplanLevel, 1 when below, 2 when equal; set at
    /// the end of UpdateBattlePlan.
    /// </summary>
    public int actorFirstTyp = 0;

    /// <summary>
    /// Column 8 of the team row. When it is above zero, every enemy after the leader adds a quarter
    /// of its experience to battleGetExp.
    /// </summary>
    public int changeEnemyObbs = 0;

    /// <summary>
    /// Column 402 of the chosen item, or 0 with no item; UpdateBattlePlan subtracts it from
    /// firstLevel.
    /// </summary>
    public int itemUseFirstLevel = 0;

    /// <summary>
    /// Holds the value last passed to UpdateBattlerTyp.
    /// </summary>
    public int useFirstTyp = 0;

    /// <summary>
    /// Player's remaining plan level after the item cost and the selected battle-type cost. It is
    /// compared with enemyplanLevel.
    /// </summary>
    public int firstLevel = 0;

    /// <summary>
    /// 0 means no item. A positive id is spent from the main actor's items in OpenBattleWindow.
    /// </summary>
    public int actorUseItemId = 0;

    /// <summary>
    /// Item the enemy leader spends at battle start; 0 means none.
    /// </summary>
    public int enemyUseItemId = 0;

    /// <summary>
    /// True only during the 0.25 s between ShowStartBattleWindow and StartBattleWindowOpend, so
    /// repeated calls in that gap are ignored.
    /// </summary>
    private bool startBattleIsShow = false;

    /// <summary>
    /// Absolute difference of the enemy's red and blue star totals, minus the cost of the enemy's
    /// item if it chose one.
    /// </summary>
    private int enemyplanLevel = 0;

    /// <summary>
    /// Key into enemyTeamDate. Teams 2, 3 and 4 disable the show buttons and the non-default battle
    /// types, and team 4 also starts the teaching event.
    /// </summary>
    public int enemyTeamId = 0;

    /// <summary>
    /// Index into battleTypSprite, used only when battleLoseTyp is below 100.
    /// </summary>
    public int battleTyp = 0;

    /// <summary>
    /// Column 23 of the team row. A value of 100 or more shows sprite 3 and the dead icons; lower
    /// values show the lose icons.
    /// </summary>
    public int battleLoseTyp = 100;

    /// <summary>
    /// Starts at 100 for each setup, then grows by the enemies' experience and is scaled by column
    /// 16.
    /// </summary>
    public int battleGetExp = 0;

    // the enemy the last battle ended with
    public static int battleEndActor;

    // the battle map's row of DateFile.battleMapDate while a battle is fought on the map
    public Dictionary<int, string> battleMapData;

    public int monsterSetTime = 0;

    // battles follow each other without the player: each end goes back to the start window
    public bool automaticBattle = false;

    public Sprite[] battleBackgroundSprites;

    public Sprite[] battleBackgroundWhiteSprites;

    /// <summary>
    /// A null list tells UpdateStartBattle to roll enemies from the team row. The stored value is
    /// passed back by BackSelect, so a repeated battle rolls again or reuses the same ids.
    /// </summary>
    private List<int> mianEnemyIds = new List<int>();

    private List<int> otherEnemyIds = new List<int>();

    /// <summary>
    /// Null means the player side is copied from the five slots of acotrTeamDate.
    /// </summary>
    private int[] mianActorIds = new int[5];
    private void SetStartActor()
    {
        // Slides the player panel to local x -480 in 0.2 s. The tween is paused and not
        // auto-killed, so opening plays it forward and closing plays the same tween backwards;
        // SetUpdate(true) makes it ignore Time.timeScale.
        startActor.DOLocalMoveX(-480, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).SetAutoKill(false).Pause();
    }

    private void SetStartEnemy()
    {
        // Same as the player panel but toward x +480.
        startEnemy.DOLocalMoveX(480, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).SetAutoKill(false).Pause();
    }

    private void SetItemWindow()
    {
        // Slides the item window to x 0 from the x 1500 set in Start. It has no SetUpdate(true),
        // so it follows Time.timeScale, unlike the other four tweens.
        itemWindow.GetComponent<RectTransform>().DOLocalMoveX(0, 0.2f).SetEase(Ease.OutBack).SetAutoKill(false).Pause();
    }

    private void SetStartTitle()
    {
        // Moves the title to local y 300, replayed like the other paused tweens.
        startTitle.DOLocalMoveY(300, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).SetAutoKill(false).Pause();
    }

    private void SetStartTypButton()
    {
        // Moves the battle-type buttons to local y 0.
        startTypButton.DOLocalMoveY(0, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).SetAutoKill(false).Pause();
    }

    /// <summary>
    /// Null lists mean the enemy and player ids come from the team row and the current team.
    /// BackSelect passes the stored values back in.
    /// </summary>
    public void ShowStartBattleWindow(int teamId, int typ, int mapTyp, List<int> mianEIds = null, List<int> otherEIds = null, int[] mianAIds = null)
    {
        // Only one setup may be pending at a time; see startBattleIsShow.
        if (!this.startBattleIsShow)
        {
            // Battle data is reset before anything below writes new battlers into DateFile.
            DateFile.instance.ResetBattleDate();
            this.startBattleIsShow = true;
            DateFile.instance.battleStart = true;
            DateFile.instance.inToBattle = false;
            this.enemyTeamId = teamId;
            this.battleTyp = typ;
            this.mianEnemyIds = mianEIds;
            this.otherEnemyIds = otherEIds;
            this.mianActorIds = mianAIds;
            // Column 14 decides the map. For example, "-1" with mapTyp 3 gives battleMapTyp 3,
            // while "5" gives 5 whatever mapTyp is.
            int num = int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][14]);
            this.battleMapTyp = ((num == -1) ? mapTyp : num);
            // Teams 2, 3 and 4 lock both show buttons. For team 4 the actor button is unlocked
            // again by ShowTeachingEvent.
            if (this.enemyTeamId == 2 || this.enemyTeamId == 3 || this.enemyTeamId == 4)
            {
                this.showActorButton.interactable = false;
                this.showEnemyButton.interactable = false;
                this.showActorButtonText.SetActive(false);
                this.showEnemyButtonText.SetActive(false);
            }
            else
            {
                this.showActorButton.interactable = true;
                this.showEnemyButton.interactable = true;
                this.showActorButtonText.SetActive(true);
                this.showEnemyButtonText.SetActive(true);
            }
            // All battle data and labels are built here, before the window becomes visible.
            this.UpdateStartBattle();
            if (StorySystem.instance.itemWindowIsShow)
            {
                StorySystem.instance.CloseItemWindow();
            }
            if (StorySystem.instance.toStoryIsShow)
            {
                StorySystem.instance.ClossToStoryMenu();
            }
            UIMove.instance.CloseGUI();
            // The window only opens after 0.25 s, once the other menus and the GUI closed above
            // have had time to go.
            base.Invoke("StartBattleWindowOpend", 0.25f);
        }
    }

    private void StartBattleWindowOpend()
    {
        // Clears the re-entry guard, so a later ShowStartBattleWindow (for example from
        // BackSelect) is accepted.
        this.startBattleIsShow = false;
        YesOrNoWindow.instance.ShwoWindowMask(this.startBattleWindow.transform, true);
        // CrossFadeAlpha changes each Graphic's CanvasRenderer alpha: first jump to 0 instantly,
        // then fade to 1 over 0.2 s, so the background fades in with the sliding panels.
        Component[] componentsInChildren = this.mianBack.GetComponentsInChildren(typeof(Graphic));
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            if (componentsInChildren[i] is Graphic)
            {
                (componentsInChildren[i] as Graphic).CrossFadeAlpha(0f, 0f, true);
                (componentsInChildren[i] as Graphic).CrossFadeAlpha(1f, 0.2f, true);
            }
        }
        // The window is activated before the tweens are played forward.
        this.startBattleWindow.SetActive(true);
        this.startActor.DOPlayForward();
        this.startEnemy.DOPlayForward();
        this.startTitle.DOPlayForward();
        this.startTypButton.DOPlayForward();
        DateFile.instance.SystemAudioPlay(4, 0, 1f);
        // The home screen is closed, and the world map is hidden only when neither home nor story
        // is still active.
        if (HomeSystem.instance.homeSystem.activeSelf)
        {
            HomeSystem.instance.CloseHomeSystem();
        }
        if (!HomeSystem.instance.homeSystem.activeSelf && !StorySystem.instance.storySystem.activeSelf)
        {
            WorldMapSystem.instance.worldMapSystemHolder.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reverses the opening: the mask goes off, graphics fade out over 0.2 s and the four tweens
    /// play backwards. The object is deactivated 0.5 s later, after the 0.2 s tweens have finished.
    /// </summary>
    public void CloseStartBattleWindow()
    {
        YesOrNoWindow.instance.ShwoWindowMask(this.startBattleWindow.transform, false);
        Component[] componentsInChildren = this.mianBack.GetComponentsInChildren(typeof(Graphic));
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            if (componentsInChildren[i] is Graphic)
            {
                (componentsInChildren[i] as Graphic).CrossFadeAlpha(0f, 0.2f, true);
            }
        }
        this.startActor.DOPlayBackwards();
        this.startEnemy.DOPlayBackwards();
        this.startTitle.DOPlayBackwards();
        this.startTypButton.DOPlayBackwards();
        base.Invoke("StartBattleWindowClosed", 0.5f);
    }

    /// <summary>
    /// Runs from the Invoke in CloseStartBattleWindow.
    /// </summary>
    private void StartBattleWindowClosed()
    {
        this.startBattleWindow.SetActive(false);
    }

    /// <summary>
    /// Builds all battle data for enemyTeamId in a fixed order. Enemy and player ids are filled
    /// first, then favor, faces and bars, then experience, then the enemy's plan level and item,
    /// and last the player's plan through UpdateBattlePlan, which needs the final enemyplanLevel.
    /// </summary>
    private void UpdateStartBattle()
    {
        // Star icons from the previous setup are removed before UpdateBattler adds new ones.
        this.RemoveStarIcon();
        DateFile.instance.enemyBattlerIdDate.Clear();
        DateFile.instance.actorBattlerIdDate.Clear();
        BattleSystem.instance.BaseInitialize();
        // Removes the temporary actors -11 to -15. These are the ids -11 - i given below to
        // enemies generated for the first five positions, so a repeated setup starts without them.
        DateFile.instance.RemoveActor(new List<int>
        {
            -11,
            -12,
            -13,
            -14,
            -15
        }, true, false);
        // battleLoseTyp is read from column 23 of the team row.
        this.battleLoseTyp = int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][23]);
        if (this.battleLoseTyp >= 100)
        {
            this.battleTitle.sprite = GetSprites.instance.battleTypSprite[3];
            for (int i = 0; i < 2; i++)
            {
                this.loseIcon[i].SetActive(false);
                this.deadIcon[i].SetActive(true);
            }
        }
        else
        {
            this.battleTitle.sprite = GetSprites.instance.battleTypSprite[this.battleTyp];
            for (int j = 0; j < 2; j++)
            {
                this.loseIcon[j].SetActive(true);
                this.deadIcon[j].SetActive(false);
            }
        }
        // The folder must hold at least five sprites. Indices 0 to 4 go to the main, left, bottom,
        // base and middle backgrounds, on both the battle window and this start window.
        Sprite[] array = (Sprite[])Resources.LoadAll<Sprite>("Graphics/BattleSystem/BattleBack_" + this.battleMapTyp).Clone();
        this.battleMianBack.sprite = array[0];
        this.battleLeftBack.sprite = array[1];
        this.battleBottomBack.sprite = array[2];
        this.battleBaseBack.sprite = array[3];
        this.battleMiddleBack.sprite = array[4];
        this.startBattleMianBack.sprite = array[0];
        this.startBattleLeftBack.sprite = array[1];
        this.startBattleBottomBack.sprite = array[2];
        this.startBattleBaseBack.sprite = array[3];
        this.startBattleMiddleBack.sprite = array[4];
        List<int> enemyIds = new List<int>();
        // Rolled case. Column 1 holds "|"-separated preset ids and column 12 holds "min|max"
        // counts, both clamped to the number of ids.
        if (this.mianEnemyIds == null)
        {
            List<string> teamIds = new List<string>(DateFile.instance.enemyTeamDate[this.enemyTeamId][1].Split(new char[] { '|' }));
            // For example, column 1 "10|11|12" with column 12 "1|3" gives minSize 1 and maxSize 3.
            // One random id is taken, then each of the two extra tries succeeds with a 35% chance.
            // Taken entries are removed, so no entry is picked twice.
            int minSize = Mathf.Min(teamIds.Count, int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][12].Split(new char[] { '|' })[0]));
            int maxSize = Mathf.Min(teamIds.Count, int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][12].Split(new char[] { '|' })[1]));
            // A minimum of 0 takes every listed id in order and ignores the maximum.
            if (minSize != 0)
            {
                for (int i = 0; i < minSize; i++)
                {
                    int index = UnityEngine.Random.Range(0, teamIds.Count);
                    enemyIds.Add(int.Parse(teamIds[index]));
                    teamIds.Remove(teamIds[index]);
                }
                if (maxSize > minSize)
                {
                    int extraSize = maxSize - minSize;
                    for (int i = 0; i < extraSize; i++)
                    {
                        // Each extra enemy beyond the minimum has a 35 in 100 chance of joining.
                        if (UnityEngine.Random.Range(0, 100) < 35)
                        {
                            int index = UnityEngine.Random.Range(0, teamIds.Count);
                            enemyIds.Add(int.Parse(teamIds[index]));
                            teamIds.Remove(teamIds[index]);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < teamIds.Count; i++)
                {
                    enemyIds.Add(int.Parse(teamIds[i]));
                }
            }
        }
        else
        {
            // Given main enemies are copied in order, with no roll.
            for (int i = 0; i < this.mianEnemyIds.Count; i++)
            {
                enemyIds.Add(this.mianEnemyIds[i]);
            }
        }
        // Column 10 is the percent chance for each positive extra enemy id.
        int otherEnemyOdds = int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][10]);
        if (this.otherEnemyIds == null)
        {
            // Column 2 holds extra ids. A negative id -n always adds xxList[n-1], 0 is skipped,
            // and a positive id joins with otherEnemyOdds percent. For example, "-2|0|7" at 50
            // adds xxList[1] and adds 7 when Random.Range(0,100) is below 50.
            string[] otherIds = DateFile.instance.enemyTeamDate[this.enemyTeamId][2].Split(new char[] { '|' });
            for (int i = 0; i < otherIds.Length; i++)
            {
                int otherId = int.Parse(otherIds[i]);
                if (otherId < 0)
                {
                    enemyIds.Add(DateFile.instance.xxList[Mathf.Abs(otherId) - 1]);
                }
                else if (otherId != 0 && UnityEngine.Random.Range(0, 100) < otherEnemyOdds)
                {
                    enemyIds.Add(otherId);
                }
            }
        }
        else
        {
            // Same rule as above, applied to the caller's list.
            for (int i = 0; i < this.otherEnemyIds.Count; i++)
            {
                int otherId = this.otherEnemyIds[i];
                if (otherId < 0)
                {
                    enemyIds.Add(DateFile.instance.xxList[Mathf.Abs(otherId) - 1]);
                }
                else if (otherId != 0 && UnityEngine.Random.Range(0, 100) < otherEnemyOdds)
                {
                    enemyIds.Add(otherId);
                }
            }
        }
        // Column 7 is the level passed to MakeXXEnemy, lowered by one unless it is 0: 0 stays 0, 1
        // becomes 0, 3 becomes 2.
        int xxLevel = int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][7]);
        xxLevel = ((xxLevel != 0) ? (xxLevel - 1) : 0);
        for (int i = 0; i < enemyIds.Count; i++)
        {
            int enemyId = enemyIds[i];
            // Actor data column 6 equal to 2 makes a new enemy through MakeXXEnemy. The last
            // argument is true only when column 15 of the team row is 0.
            if (int.Parse(DateFile.instance.GetActorDate(enemyId, 6, false)) == 2)
            {
                DateFile.instance.enemyBattlerIdDate.Add(DateFile.instance.MakeXXEnemy(enemyId, xxLevel, int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][15]) == 0));
            }
            else if (int.Parse(DateFile.instance.GetActorDate(enemyId, 8, false)) == 1)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (DateFile.instance.acotrTeamDate[j] == enemyId)
                    {
                        DateFile.instance.acotrTeamDate[j] = -1;
                    }
                }
                DateFile.instance.enemyBattlerIdDate.Add(enemyId);
            }
            else if (enemyId != 0)
            {
                // Other non-zero ids are presets. When the preset's column 8 is a key of
                // enemyRandDate a random enemy is made, otherwise a new actor; both get the
                // temporary id -11 - i.
                if (DateFile.instance.enemyRandDate.ContainsKey(int.Parse(DateFile.instance.presetActorDate[enemyId][8])))
                {
                    DateFile.instance.enemyBattlerIdDate.Add(DateFile.instance.MakeRandEnemy(enemyId, -11 - i));
                }
                else
                {
                    DateFile.instance.enemyBattlerIdDate.Add(DateFile.instance.MakeNewActor(enemyId, int.Parse(DateFile.instance.presetActorDate[enemyId][7]) == 1, -11 - i, -1, -1, null, null, null, null, 20));
                }
            }
            // At most five enemy battlers are created; any remaining ids are ignored.
            if (DateFile.instance.enemyBattlerIdDate.Count >= 5)
            {
                break;
            }
        }
        // Player slots keep their positions, with -1 marking an empty slot. UpdateBattler and
        // UpdateBattlePlan rely on these indices matching actorTeamBattler.
        if (this.mianActorIds == null)
        {
            for (int i = 0; i < 5; i++)
            {
                DateFile.instance.actorBattlerIdDate.Add(DateFile.instance.acotrTeamDate[i]);
            }
        }
        else
        {
            for (int i = 0; i < this.mianActorIds.Length; i++)
            {
                DateFile.instance.actorBattlerIdDate.Add(this.mianActorIds[i]);
            }
        }
        DateFile.instance.enemyFavor.Clear();
        // Column 9 is a percent of 30000, and each enemy then varies by -20% to +20%. For example,
        // 50 gives 15000, and a roll of -20 gives 15000 - 3000 = 12000.
        int baseFavor = 30000 * int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][9]) / 100;
        for (int i = 0; i < DateFile.instance.enemyBattlerIdDate.Count; i++)
        {
            int enemyId = DateFile.instance.enemyBattlerIdDate[i];
            int favor = baseFavor + baseFavor * UnityEngine.Random.Range(-20, 21) / 100;
            DateFile.instance.enemyFavor.Add(enemyId, favor);
        }
        // 更新角色信息
        this.UpdateBattler();
        // 获取敌人的经验值
        battleGetExp = 100;
        // Column 8 of the team row is read into changeEnemyObbs here; it is used for the
        // experience sum just below.
        changeEnemyObbs = int.Parse(DateFile.instance.enemyTeamDate[enemyTeamId][8]);
        // The leader adds its full GetActorExp value, and others add 25% only when changeEnemyObbs
        // is positive. For example, leader 200 and one other 80 give 100 + 200 + 20 = 320.
        for (int i = 0; i < DateFile.instance.enemyBattlerIdDate.Count; i++)
        {
            int _exp = GetActorExp(DateFile.instance.enemyBattlerIdDate[i]);
            if (i == 0) 
            {
                battleGetExp += _exp;
            } 
            else 
            {
                if (this.changeEnemyObbs > 0)
                {
                    battleGetExp += _exp * 25 / 100;
                }
            }
        }
        // Column 16 scales the sum as a percent; for example, 320 at 150 becomes 480.
        battleGetExp = battleGetExp * int.Parse(DateFile.instance.enemyTeamDate[enemyTeamId][16]) / 100;
        int redPlanLevel = 0;
        int bluePlanLevel = 0;
        int[] _planInt = new int[2];
        // The leader's stars count once for every plan slot not filled by an enemy. For example,
        // two enemies give 6 - 2 = 4.
        int _enemyPlanSize = 6 - DateFile.instance.enemyBattlerIdDate.Count;
        this.enemyPlanSize.text = "×" + _enemyPlanSize;
        for (int i = 0; i < this.enemyTeamBattler.Length; i++)
        {
            if (i < DateFile.instance.enemyBattlerIdDate.Count)
            {
                // Index 0 of the result chooses the total: 1 counts into redPlanLevel and 2 into
                // bluePlanLevel. Index 1 is the star count.
                _planInt = ActorMenu.instance.SetTeamActorStar(DateFile.instance.enemyBattlerIdDate[i], 3);
                if (_planInt[1] > 0)
                {
                    if (_planInt[0] == 1)
                    {
                        // With four free slots, a leader with 3 red stars adds 12 and a second
                        // enemy with 5 blue stars adds 5, so enemyplanLevel becomes 7.
                        redPlanLevel += ((i != 0) ? _planInt[1] : (_planInt[1] * _enemyPlanSize));
                    }
                    else if (_planInt[0] == 2)
                    {
                        bluePlanLevel += ((i != 0) ? _planInt[1] : (_planInt[1] * _enemyPlanSize));
                    }
                }
            }
        }
        this.enemyplanLevel = Mathf.Abs(redPlanLevel - bluePlanLevel);
        // Index 0 is always the free "-0" option. Other costs are enemyplanLevel times the row's
        // column 1 percent, at least 1: 7 at 30 gives 2, and 7 at 10 gives 0, shown as 1.
        for (int i = 0; i < this.firstLevelUse1.Length; i++)
        {
            this.firstLevelUse1[i].text = ((i == 0) ? "-0" : ("-" + Mathf.Max(1, this.enemyplanLevel * int.Parse(DateFile.instance.battleTypDate[i][1]) / 100)));
            this.firstBattleTyp1[i].isOn = false;
            this.firstLevelUse2[i].text = ((i == 0) ? "-0" : ("-" + Mathf.Max(1, this.enemyplanLevel * int.Parse(DateFile.instance.battleTypDate[100 + i][1]) / 100)));
            this.firstBattleTyp2[i].isOn = false;
        }
        // Both toggle sets default to the free type 0.
        this.firstBattleTyp1[0].isOn = true;
        this.firstBattleTyp2[0].isOn = true;
        this.enemyUseItemId = 0;
        this.enemyUseItemIcon.sprite = GetSprites.instance.itemSprites[0];
        this.enemyUseItemCost.text = "-0";
        // Column 11 lets the enemy leader use an item. Candidates are the leader's positive item
        // ids whose column 401 is 1 and whose column 402 cost fits within enemyplanLevel.
        if (int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][11]) != 0)
        {
            List<int> list = new List<int>();
            List<int> list2 = new List<int>(DateFile.instance.actorItemsDate[DateFile.instance.enemyBattlerIdDate[0]].Keys);
            for (int i = 0; i < list2.Count; i++)
            {
                int num = list2[i];
                if (num > 0 && int.Parse(DateFile.instance.GetItemDate(num, 401, true)) == 1 && this.enemyplanLevel >= int.Parse(DateFile.instance.GetItemDate(num, 402, true)))
                {
                    list.Add(num);
                }
            }
            if (list.Count > 0)
            {
                this.enemyUseItemId = list[UnityEngine.Random.Range(0, list.Count)];
                this.enemyUseItemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(this.enemyUseItemId, 98, true))];
                int num2 = int.Parse(DateFile.instance.GetItemDate(this.enemyUseItemId, 402, true));
                // The item's cost is taken off the enemy level; for example, 7 with a cost of 3
                // leaves 4.
                this.enemyplanLevel -= num2;
                this.enemyUseItemCost.text = "-" + num2;
            }
        }
        this.enemyFirstLevel.text = "×" + this.enemyplanLevel;
        // Must run after enemyplanLevel is final, because the player's type costs and the
        // first-move comparison use it.
        this.UpdateBattlePlan();
        // The item window's graphics start fully transparent and only fade in through UpdateItems.
        Component[] componentsInChildren2 = this.itemWindow.GetComponentsInChildren(typeof(Graphic));
        for (int i = 0; i < componentsInChildren2.Length; i++)
        {
            if (componentsInChildren2[i] is Graphic)
            {
                (componentsInChildren2[i] as Graphic).CrossFadeAlpha(0f, 0f, true);
            }
        }
        // Clearing the player's item also runs UpdateBattlePlan again with no item cost.
        this.actorUseItemId = 0;
        this.UpdateUseItemId();
        // Team 4 keeps the start button locked and opens the teaching event after 1 s.
        if (this.enemyTeamId == 4)
        {
            this.startBattleButton.interactable = false;
            base.Invoke("ShowTeachingEvent", 1f);
        }
    }

    /// <summary>
    /// Unlocks the actor button that ShowStartBattleWindow locked for team 4, then opens the event
    /// window.
    /// </summary>
    private void ShowTeachingEvent()
    {
        this.showActorButton.interactable = true;
        this.showActorButtonText.SetActive(true);
        MassageWindow.instance.SetEventWindow(new int[]
        {
            0,
            -1,
            13421
        }, true);
    }

    /// <summary>
    /// Experience from one actor. The sum is max GongFa sp of four kinds times 40, column 8 of each
    /// item in slots 301–310 times 100, and column 901 times 500. The sum is then scaled by a
    /// factor, clamped at 0, and divided by 40.
    /// </summary>
    private int GetActorExp(int actorId)
    {
        int num = 0;
        num += DateFile.instance.GetMaxGongFaSp(actorId, 0, true) * 40;
        num += DateFile.instance.GetMaxGongFaSp(actorId, 1, true) * 40;
        num += DateFile.instance.GetMaxGongFaSp(actorId, 2, true) * 40;
        num += DateFile.instance.GetMaxGongFaSp(actorId, 3, true) * 40;
        for (int i = 0; i < 10; i++)
        {
            int num2 = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i, false));
            if (num2 > 0)
            {
                num += int.Parse(DateFile.instance.GetItemDate(num2, 8, true)) * 100;
            }
        }
        num += int.Parse(DateFile.instance.GetActorDate(actorId, 901, false)) * 500;
        int num3 = 0;
        int num4 = 0;
        for (int j = 0; j < 6; j++)
        {
            num3 += ActorMenu.instance.Poison(actorId, j, true);
            num4 += ActorMenu.instance.MaxPoison(actorId, j);
        }
        int num5 = 100;
        // The factor starts at 100 and loses the poison ratio and the hp+sp ratio in percent.
        // Mathf.Max(…, 1) avoids dividing by zero. For example, a sum of 4000 with ratios 0 and 25
        // gives 4000 * 75 / 100 / 40 = 75.
        num5 -= num3 * 100 / Mathf.Max(num4, 1);
        num5 -= (ActorMenu.instance.Hp(actorId, true) + ActorMenu.instance.Sp(actorId, true)) * 100 / Mathf.Max(ActorMenu.instance.MaxHp(actorId) + ActorMenu.instance.MaxSp(actorId), 1);
        num = num * Mathf.Max(num5, 0) / 100;
        return Mathf.Max(num / 40, 0);
    }

    /// <summary>
    /// Recomputes the player's side from the current battlers, chosen item and selected type
    /// toggle. It must rerun whenever any of these change, as UpdateBattlerTyp and UpdateUseItemId
    /// do.
    /// </summary>
    private void UpdateBattlePlan()
    {
        int num = 0;
        int num2 = 0;
        int[] array = new int[2];
        int num3 = 0;
        for (int i = 0; i < DateFile.instance.actorBattlerIdDate.Count; i++)
        {
            if (DateFile.instance.actorBattlerIdDate[i] >= 0)
            {
                num3++;
            }
        }
        // Only slots with non-negative ids count. Three battlers leave 6 - 3 = 3, and the battler
        // in slot 0 has its stars multiplied by that.
        int num4 = 6 - num3;
        this.actorPlanSize.text = "×" + num4;
        for (int j = 0; j < DateFile.instance.actorBattlerIdDate.Count; j++)
        {
            if (DateFile.instance.actorBattlerIdDate[j] >= 0)
            {
                array = ActorMenu.instance.SetTeamActorStar(DateFile.instance.actorBattlerIdDate[j], 3);
                if (array[1] > 0)
                {
                    if (array[0] == 1)
                    {
                        num += ((j != 0) ? array[1] : (array[1] * num4));
                    }
                    else if (array[0] == 2)
                    {
                        num2 += ((j != 0) ? array[1] : (array[1] * num4));
                    }
                }
            }
        }
        // firstLevel is the red-blue difference less the item cost. It can go negative when the
        // item costs more than the difference.
        this.firstLevel = Mathf.Abs(num - num2);
        this.firstLevel -= this.itemUseFirstLevel;
        int num5 = 0;
        // A non-zero column 97 locks battle type 1; teams 2 to 4 lock every type except 0.
        bool flag = int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][97]) != 0;
        bool flag2 = this.enemyTeamId == 2 || this.enemyTeamId == 3 || this.enemyTeamId == 4;
        // The colour that leads decides which toggle set is shown. Red at least equal to blue uses
        // set 1 and battleTypDate rows 0, 1…; otherwise set 2 and rows 100, 101….
        if (num >= num2)
        {
            this.battleTypButton1.SetActive(true);
            this.battleTypButton2.SetActive(false);
            for (int j = 0; j < this.firstBattleTyp1.Length; j++)
            {
                int num6 = (j == 0) ? 0 : Mathf.Max(1, this.enemyplanLevel * int.Parse(DateFile.instance.battleTypDate[j][1]) / 100);
                if (j != 0 && flag2)
                {
                    this.firstBattleTyp1[j].interactable = false;
                }
                else
                {
                    // The selected toggle is locked and its cost recorded. The other toggles are
                    // locked when firstLevel, before that cost is taken, cannot pay for them.
                    if (this.firstBattleTyp1[j].isOn)
                    {
                        num5 = num6;
                        this.firstBattleTyp1[j].interactable = false;
                    }
                    else if (this.firstLevel < num6)
                    {
                        this.firstBattleTyp1[j].interactable = false;
                    }
                    else if (flag && j == 1)
                    {
                        this.firstBattleTyp1[j].interactable = false;
                    }
                    else
                    {
                        this.firstBattleTyp1[j].interactable = true;
                    }
                }
            }
        }
        else
        {
            this.battleTypButton1.SetActive(false);
            this.battleTypButton2.SetActive(true);
            for (int j = 0; j < this.firstBattleTyp2.Length; j++)
            {
                int num7 = (j == 0) ? 0 : Mathf.Max(1, this.enemyplanLevel * int.Parse(DateFile.instance.battleTypDate[100 + j][1]) / 100);
                if (j != 0 && flag2)
                {
                    this.firstBattleTyp2[j].interactable = false;
                }
                else
                {
                    if (this.firstBattleTyp2[j].isOn)
                    {
                        num5 = num7;
                        this.firstBattleTyp2[j].interactable = false;
                    }
                    else if (this.firstLevel < num7)
                    {
                        this.firstBattleTyp2[j].interactable = false;
                    }
                    else if (flag && j == 1)
                    {
                        this.firstBattleTyp2[j].interactable = false;
                    }
                    else
                    {
                        this.firstBattleTyp2[j].interactable = true;
                    }
                }
            }
        }
        // The selected type's cost is taken only after all toggles were judged.
        this.firstLevel -= num5;
        this.actorFirstLevel.text = "×" + this.firstLevel;
        // For example, firstLevel 5 against enemyplanLevel 4 gives actorFirstTyp 0, with sprite 0
        // on the player side and sprite 1 on the enemy side.
        if (this.firstLevel == this.enemyplanLevel)
        {
            this.actorFirstTyp = 2;
            this.actorFirst.sprite = GetSprites.instance.battleFristSprite[2];
            this.enemyFirst.sprite = GetSprites.instance.battleFristSprite[2];
        }
        else if (this.firstLevel > this.enemyplanLevel)
        {
            this.actorFirstTyp = 0;
            this.actorFirst.sprite = GetSprites.instance.battleFristSprite[0];
            this.enemyFirst.sprite = GetSprites.instance.battleFristSprite[1];
        }
        else
        {
            this.actorFirstTyp = 1;
            this.actorFirst.sprite = GetSprites.instance.battleFristSprite[1];
            this.enemyFirst.sprite = GetSprites.instance.battleFristSprite[0];
        }
    }

    /// <summary>
    /// The isOn state of the toggles is what UpdateBattlePlan reads to find the chosen type.
    /// </summary>
    public void UpdateBattlerTyp(int _typ)
    {
        this.useFirstTyp = _typ;
        this.UpdateBattlePlan();
    }

    /// <summary>
    /// Refreshes faces only for occupied player slots.
    /// </summary>
    public void UpdateBattlerFace()
    {
        for (int i = 0; i < DateFile.instance.actorBattlerIdDate.Count; i++)
        {
            int num = DateFile.instance.actorBattlerIdDate[i];
            if (num >= 0)
            {
                this.actorActorFace[i].SetActorFace(num, false);
            }
        }
    }

    /// <summary>
    /// Prepares each battler for the fight. It equips GongFa, adds 8-entry damage and Qi damage
    /// arrays with entry 7 set to 100 to the BattleSystem dictionaries, sets the face and name, and
    /// builds one star icon per counted star. Dictionary.Add means each battler id may appear once
    /// across both sides.
    /// </summary>
    private void UpdateBattler()
    {
        for (int i = 0; i < this.enemyTeamBattler.Length; i++)
        {
            if (i < DateFile.instance.enemyBattlerIdDate.Count)
            {
                int num = DateFile.instance.enemyBattlerIdDate[i];
                DateFile.instance.SetActorEquipGongFa(num, false, false);
                BattleSystem.instance.battlerDamagePart.Add(num, new int[8]);
                BattleSystem.instance.battlerDamagePart[num][7] = 100;
                BattleSystem.instance.battlerQiDamagePart.Add(num, new int[8]);
                BattleSystem.instance.battlerQiDamagePart[num][7] = 100;
                this.enemyActorFace[i].SetActorFace(num, false);
                this.enemyTeamBattler[i].transform.Find("StartBattleEnemyNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(num, false, false);
                // Only the enemy in slot 0 shows the boss icon.
                this.enemyTeamBattler[i].transform.Find("BossIcon").gameObject.SetActive(i == 0);
                this.enemyTeamBattler[i].SetActive(true);
                int[] array = ActorMenu.instance.SetTeamActorStar(DateFile.instance.enemyBattlerIdDate[i], 3);
                if (array[0] > 0)
                {
                    for (int j = 0; j < array[1]; j++)
                    {
                        // The star prefab is chosen by colour: index 0 of the result minus 1.
                        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ActorMenu.instance.actorPlanFeatureStarIcons[array[0] - 1], Vector3.zero, Quaternion.identity);
                        gameObject.transform.SetParent(this.enemyPlanHolder[i], false);
                    }
                }
            }
            else
            {
                this.enemyTeamBattler[i].SetActive(false);
            }
        }
        // The player's slot 0 name goes to actorName; other slots use their own name text.
        this.actorName.text = DateFile.instance.GetActorName(DateFile.instance.actorBattlerIdDate[0], false, false);
        for (int i = 0; i < DateFile.instance.actorBattlerIdDate.Count; i++)
        {
            int num = DateFile.instance.actorBattlerIdDate[i];
            if (num >= 0)
            {
                DateFile.instance.SetActorEquipGongFa(num, false, false);
                BattleSystem.instance.battlerDamagePart.Add(num, new int[8]);
                BattleSystem.instance.battlerDamagePart[num][7] = 100;
                BattleSystem.instance.battlerQiDamagePart.Add(num, new int[8]);
                BattleSystem.instance.battlerQiDamagePart[num][7] = 100;
                this.actorActorFace[i].SetActorFace(num, false);
                if (i != 0)
                {
                    this.actorTeamBattler[i].transform.Find("StartBattleActorNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(num, false, false);
                }
                this.actorTeamBattler[i].SetActive(true);
                int[] array = ActorMenu.instance.SetTeamActorStar(num, 3);
                if (array[0] > 0)
                {
                    for (int j = 0; j < array[1]; j++)
                    {
                        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ActorMenu.instance.actorPlanFeatureStarIcons[array[0] - 1], Vector3.zero, Quaternion.identity);
                        gameObject.transform.SetParent(this.actorPlanHolder[i], false);
                    }
                }
            }
            else
            {
                this.actorTeamBattler[i].SetActive(false);
            }
        }
        // Injury, poison and bars are set up after the slots are filled.
        this.UpdateActorHSQP();
    }

    /// <summary>
    /// Object.Destroy only takes effect at the end of the frame, so childCount stays fixed and the
    /// index loop reaches every child.
    /// </summary>
    private void RemoveStarIcon()
    {
        for (int i = 0; i < this.enemyPlanHolder.Length; i++)
        {
            for (int j = 0; j < this.enemyPlanHolder[i].childCount; j++)
            {
                UnityEngine.Object.Destroy(this.enemyPlanHolder[i].GetChild(j).gameObject);
            }
        }
        for (int i = 0; i < this.actorPlanHolder.Length; i++)
        {
            for (int j = 0; j < this.actorPlanHolder[i].childCount; j++)
            {
                UnityEngine.Object.Destroy(this.actorPlanHolder[i].GetChild(j).gameObject);
            }
        }
    }

    /// <summary>
    /// Starts a fresh per-battle state for each battler. Each injury becomes a new {value, 0} pair
    /// copied from actorInjuryDate, six poison slots start at 0, and MianQi starts at 0. HP and SP
    /// bars fill to the current/max ratio, with the max clamped to at least 1.
    /// </summary>
    public void UpdateActorHSQP()
    {
        DateFile.instance.battleActorsInjurys.Clear();
        DateFile.instance.battleActorsPoisons.Clear();
        DateFile.instance.battleActorsMianQi.Clear();
        // 初始化敌人状态
        for (int i = 0; i < this.enemyTeamBattler.Length; i++)
        {
            if (i < DateFile.instance.enemyBattlerIdDate.Count)
            {
                int num = DateFile.instance.enemyBattlerIdDate[i];
                DateFile.instance.battleActorsInjurys.Add(num, new Dictionary<int, int[]>());
                List<int> list = new List<int>(DateFile.instance.actorInjuryDate[num].Keys);
                for (int j = 0; j < list.Count; j++)
                {
                    int key = list[j];
                    DateFile.instance.battleActorsInjurys[num].Add(key, new int[]
                    {
                        DateFile.instance.actorInjuryDate[num][key],
                        0
                    });
                }
                DateFile.instance.battleActorsPoisons.Add(num, new int[6]);
                DateFile.instance.battleActorsMianQi.Add(num, 0);
                // For example, Hp 30 of MaxHp 120 gives a fill of 0.25.
                this.enemyTeamBattler[i].transform.Find("HpBarBack").Find("HpBar").GetComponent<Image>().fillAmount = (float)ActorMenu.instance.Hp(num, true) / (float)Mathf.Max(1, ActorMenu.instance.MaxHp(num));
                this.enemyTeamBattler[i].transform.Find("SpBarBack").Find("SpBar").GetComponent<Image>().fillAmount = (float)ActorMenu.instance.Sp(num, true) / (float)Mathf.Max(1, ActorMenu.instance.MaxSp(num));
            }
        }
        // 初始化已方角色状态
        for (int i = 0; i < DateFile.instance.actorBattlerIdDate.Count; i++)
        {
            int num = DateFile.instance.actorBattlerIdDate[i];
            if (num >= 0)
            {
                DateFile.instance.battleActorsInjurys.Add(num, new Dictionary<int, int[]>());
                List<int> list2 = new List<int>(DateFile.instance.actorInjuryDate[num].Keys);
                for (int j = 0; j < list2.Count; j++)
                {
                    int key2 = list2[j];
                    DateFile.instance.battleActorsInjurys[num].Add(key2, new int[]
                    {
                        DateFile.instance.actorInjuryDate[num][key2],
                        0
                    });
                }
                DateFile.instance.battleActorsPoisons.Add(num, new int[6]);
                DateFile.instance.battleActorsMianQi.Add(num, 0);
                this.actorTeamBattler[i].transform.Find("HpBarBack").Find("HpBar").GetComponent<Image>().fillAmount = (float)ActorMenu.instance.Hp(num, true) / (float)Mathf.Max(1, ActorMenu.instance.MaxHp(num));
                this.actorTeamBattler[i].transform.Find("SpBarBack").Find("SpBar").GetComponent<Image>().fillAmount = (float)ActorMenu.instance.Sp(num, true) / (float)Mathf.Max(1, ActorMenu.instance.MaxSp(num));
            }
        }
    }

    /// <summary>
    /// Rebuilds the list and slides and fades the window in. The use button starts locked, and the
    /// remove button is usable only when an item is already chosen.
    /// </summary>
    public void UpdateItems()
    {
        this.GetItem();
        this.itemWindow.transform.DOPlayForward();
        Component[] componentsInChildren = this.itemWindow.GetComponentsInChildren(typeof(Graphic));
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            if (componentsInChildren[i] is Graphic)
            {
                (componentsInChildren[i] as Graphic).CrossFadeAlpha(1f, 0.2f, true);
            }
        }
        this.useItemButton.interactable = false;
        this.removeItemButton.interactable = (this.actorUseItemId > 0);
        this.useItemButton.gameObject.SetActive(true);
        this.removeItemButton.gameObject.SetActive(true);
        this.itemMask.SetActive(true);
        this.itemWindowIsShow = true;
    }

    /// <summary>
    /// Mirrors UpdateItems: the window slides back, fades out, and the buttons and mask are hidden.
    /// </summary>
    public void CloseItemWindow()
    {
        this.itemWindow.transform.DOPlayBackwards();
        Component[] componentsInChildren = this.itemWindow.GetComponentsInChildren(typeof(Graphic));
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            if (componentsInChildren[i] is Graphic)
            {
                (componentsInChildren[i] as Graphic).CrossFadeAlpha(0f, 0.2f, true);
            }
        }
        this.useItemButton.gameObject.SetActive(false);
        this.removeItemButton.gameObject.SetActive(false);
        this.itemMask.SetActive(false);
        this.itemWindowIsShow = false;
    }

    /// <summary>
    /// Lists the main actor's items in GetItemSort order. An item is shown when its column 902 is
    /// not positive or its column 901 is positive, and its column 401 is non-zero.
    /// </summary>
    private void GetItem()
    {
        this.RemoveItems();
        int num = DateFile.instance.MianActorID();
        List<int> itemSort = DateFile.instance.GetItemSort(new List<int>(ActorMenu.instance.GetActorItems(num, 0).Keys));
        for (int i = 0; i < itemSort.Count; i++)
        {
            int num2 = itemSort[i];
            int num3 = int.Parse(DateFile.instance.GetItemDate(num2, 901, true));
            int num4 = int.Parse(DateFile.instance.GetItemDate(num2, 902, true));
            if (num4 <= 0 || num3 > 0)
            {
                int num5 = int.Parse(DateFile.instance.GetItemDate(num2, 401, true));
                if (num5 != 0)
                {
                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.itemIcon, Vector3.zero, Quaternion.identity);
                    // The item id is embedded after the comma in both object names, "Item,id" and
                    // "ItemIcon,id".
                    gameObject.name = "Item," + num2;
                    gameObject.transform.SetParent(this.itemHolder, false);
                    gameObject.GetComponent<Toggle>().group = this.itemHolder.GetComponent<ToggleGroup>();
                    Image component = gameObject.transform.Find("ItemBack").GetComponent<Image>();
                    component.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(num2, 4, true))];
                    component.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(num2, 8, true)));
                    // Items with a positive column 6 show the count the actor holds; others show
                    // column 901 over column 902, coloured by Color3.
                    if (int.Parse(DateFile.instance.GetItemDate(num2, 6, true)) > 0)
                    {
                        gameObject.transform.Find("ItemNumberText").GetComponent<Text>().text = "×" + DateFile.instance.GetItemNumber(num, num2);
                    }
                    else
                    {
                        gameObject.transform.Find("ItemNumberText").GetComponent<Text>().text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(num3, num4), num3, num4);
                    }
                    GameObject gameObject2 = gameObject.transform.Find("ItemIcon").gameObject;
                    gameObject2.name = "ItemIcon," + num2;
                    gameObject2.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(num2, 98, true))];
                    int num6 = int.Parse(DateFile.instance.GetItemDate(num2, 402, true));
                    // The cost is shown in one colour when it exceeds the current firstLevel and
                    // in another when it does not.
                    gameObject.transform.Find("FirstLevelText").GetComponent<Text>().text = ((num6 > this.firstLevel) ? DateFile.instance.SetColoer(20010, "-" + num6, false) : DateFile.instance.SetColoer(20004, "-" + num6, false));
                }
            }
        }
    }

    /// <summary>
    /// Same end-of-frame Destroy pattern as RemoveStarIcon.
    /// </summary>
    private void RemoveItems()
    {
        for (int i = 0; i < this.itemHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.itemHolder.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Takes the item last chosen in ActorMenu, recomputes the plan and closes the window.
    /// </summary>
    public void SetItem()
    {
        this.actorUseItemId = ActorMenu.instance.choseItemId;
        this.UpdateUseItemId();
        this.CloseItemWindow();
    }

    public void RemoveItem()
    {
        this.actorUseItemId = 0;
        this.UpdateUseItemId();
        this.CloseItemWindow();
    }

    /// <summary>
    /// Item id 0 gives cost 0 and sprite 0. UpdateBattlePlan then rebuilds firstLevel with the new
    /// cost.
    /// </summary>
    public void UpdateUseItemId()
    {
        this.useItemIcon.sprite = this.GetItemIcon(this.actorUseItemId);
        this.itemUseFirstLevel = ((this.actorUseItemId == 0) ? 0 : int.Parse(DateFile.instance.GetItemDate(this.actorUseItemId, 402, true)));
        this.itemUseFirstLevelText.text = "-" + this.itemUseFirstLevel;
        this.UpdateBattlePlan();
    }

    /// <summary>
    /// Column 98 of the item indexes itemSprites; id 0 falls back to sprite 0.
    /// </summary>
    private Sprite GetItemIcon(int id)
    {
        return (id != 0) ? GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(id, 98, true))] : GetSprites.instance.itemSprites[0];
    }

    /// <summary>
    /// inToBattle is cleared by ShowStartBattleWindow, so each setup can start the fight only once.
    /// Each side's chosen item goes through SetItemPoison and then ChangeItemHp by -1, the player's
    /// from the main actor and the enemy's from battler 0.
    /// </summary>
    public void OpenBattleWindow()
    {
        if (DateFile.instance.inToBattle)
        {
            return;
        }
        DateFile.instance.inToBattle = true;
        TipsWindow.instance.showTipsTime = -100;
        this.CloseStartBattleWindow();
        if (this.actorUseItemId > 0)
        {
            int num = DateFile.instance.MianActorID();
            DateFile.instance.SetItemPoison(num, this.actorUseItemId);
            DateFile.instance.ChangeItemHp(num, this.actorUseItemId, -1, 0, true);
        }
        if (this.enemyUseItemId > 0)
        {
            int num2 = DateFile.instance.enemyBattlerIdDate[0];
            DateFile.instance.SetItemPoison(num2, this.enemyUseItemId);
            DateFile.instance.ChangeItemHp(num2, this.enemyUseItemId, -1, 0, true);
        }
        BattleSystem.instance.ShowBattleWindow();
    }

    /// <summary>
    /// Hides both battle-type sets and the item buttons.
    /// </summary>
    public void HideBattleSystemButtons()
    {
        this.battleTypButton1.SetActive(false);
        this.battleTypButton2.SetActive(false);
        this.useItemButton.gameObject.SetActive(false);
        this.removeItemButton.gameObject.SetActive(false);
    }

    // back to the start window of the same battle, for the next one
    public void BackSelect()
    {
        // Rebuilds the same team, type and map. Lists that were null are rolled again, so the
        // enemies may differ.
        this.ShowStartBattleWindow(this.enemyTeamId, this.battleTyp, this.battleMapTyp, this.mianEnemyIds, this.otherEnemyIds, this.mianActorIds);
    }

    /// <summary>
    /// The static instance is set here, before any Start runs.
    /// </summary>
    private void Awake()
    {
        StartBattle.instance = this;
    }

    /// <summary>
    /// Builds the five paused tweens once. The item window is placed at x 1500 before its tween is
    /// built, and the window is hidden until ShowStartBattleWindow opens it.
    /// </summary>
    private void Start()
    {
        this.SetStartActor();
        this.SetStartEnemy();
        this.SetStartTitle();
        this.SetStartTypButton();
        this.itemWindow.transform.localPosition = new Vector3(1500f, 20f, 0f);
        this.SetItemWindow();
        this.startBattleWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
        this.startBattleWindow.SetActive(false);
        // The item buttons stay hidden until UpdateItems shows them.
        this.useItemButton.gameObject.SetActive(false);
        this.removeItemButton.gameObject.SetActive(false);
    }
}
