/*
 * Runs a one-on-one skill duel in a Unity UI window. The duel moves through three stages: choosing
 * which of sixteen skill types to fight in, alternating question rounds, then rewards and a
 * follow-up event. ShowSkillBattleWindow builds the rosters through UpdateSkillBattle and fills a
 * ten-type pool from both sides' rankings; the player and EnemyChoose strike types until one
 * remains, or a type is forced. StartSkillBattle derives nine move values per side, the round
 * methods pass turns through enemy coroutines, and SetBattlerHp ends the duel at zero points. All
 * of these share the pool, revealed list, current move, bid and meters, so calls must follow that
 * order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

public class SkillBattleSystem : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts reach the window through this field; a second
    /// SkillBattleSystem in the scene would overwrite it.
    /// </summary>
    public static SkillBattleSystem instance;
    //气泡提示宽度
    private const int tipsW = 300;

    /// <summary>
    /// Type id of the fought skill type, set by StartSkillBattle; SkillBattleWindowClosed passes it
    /// to two of the follow-up events.
    /// </summary>
    public int battleSkillTyp = 0;
    /// <summary>
    /// Who opens the rounds: 0 the player, 1 the enemy, 2 a coin flip in StartSkillBattle; written
    /// by UpdateBattlePlan from comparing firstLevel with enemyplanLevel.
    /// </summary>
    public int actorFirstTyp = 0;

    /// <summary>
    /// True only from the start of ShowSkillBattleWindow until SkillBattleWindowOpend runs 0.25 s
    /// later, so repeated open calls during the opening are ignored.
    /// </summary>
    private bool skillBattleIsShow = false;

    public GameObject skillBattleWindow;

    public RectTransform startActor;
    public RectTransform startEnemy;
    public RectTransform startTitle;

    public Text actorFirstLevel;
    public Text enemyFirstLevel;
    public Image actorFirst;
    public Image enemyFirst;

    public GameObject actorBattleTyp;
    public GameObject enemyBattleTyp;
    public Text actorBattleTypText;
    public Text enemyBattleTypText;

    public Image chooseSkillImage;

    /// <summary>
    /// Enemy team standing, the absolute difference of its two star totals, computed once per
    /// battle in UpdateSkillBattle.
    /// </summary>
    private int enemyplanLevel = 0;
    /// <summary>
    /// Cost of the next reveal in ShowSkill; starts at 1 and grows by one after each reveal.
    /// </summary>
    private int needUseFirst = 0;
    /// <summary>
    /// Sum of reveal costs already paid; UpdateBattlePlan subtracts it from firstLevel.
    /// </summary>
    private int actorUseFirst = 0;

    public Text actorPlanSize;
    public Text enemyPlanSize;
    /// <summary>
    /// Player points left for reveals: the player team's star difference minus actorUseFirst.
    /// </summary>
    private int firstLevel = 0;

    public Button randChooseBack;
    public Button useCostBack;
    public Text useCostText;

    public GameObject[] enemyTeamBattler;
    public GameObject[] actorTeamBattler;

    public Transform[] actorPlanHolder;
    public Transform[] enemyPlanHolder;

    public ActorFace[] actorActorFace;
    public ActorFace[] enemyActorFace;

    /// <summary>
    /// Team record index plus optional explicit enemy lists; a null list makes UpdateSkillBattle
    /// draw those members from the team record instead.
    /// </summary>
    private int enemyTeamId = 0;
    private List<int> mianEnemyIds = new List<int>();
    private List<int> otherEnemyIds = new List<int>();

    /// <summary>
    /// The player's strongest types (of its top three, those at 100 or more); EnemyChoose may drop
    /// one of them from its strike candidates.
    /// </summary>
    private List<int> actorSkillValue = new List<int>();
    /// <summary>
    /// Pool of type ids still in contention: ten at the start, shrinking by strikes to one entry,
    /// which GetActorExp and the rewards read as skillTypsId[0].
    /// </summary>
    public List<int> skillTypsId = new List<int>();
    /// <summary>
    /// Type ids whose identity the icons reveal; types outside the pool are added at the start so
    /// they show as excluded.
    /// </summary>
    public List<int> showSkillTypsId = new List<int>();

    /// <summary>
    /// Bid for the current question, kept within 0..1000 by QuestionPowerChange.
    /// </summary>
    private int questionPower = 0;

    public RectTransform skill9Back;
    public GameObject skillChooseBack;
    public GameObject allChooseMask;

    public GameObject[] skillTypIcons;
    public GameObject[] skillMaskIcons;
    public GameObject[] skillShowMaskIcons;
    public Text[] skillTypName;

    public Text battleStateText;

    public GameObject[] actorVp;
    public GameObject[] actorPlan;

    /// <summary>
    /// Ten points each once the rounds start; pip i of a side stays visible while that side's
    /// points exceed i.
    /// </summary>
    int actorSkillHp = 0;
    int enemySkillHp = 0;

    public Image actorVp1Bar;
    public Image actorVp2Bar;
    public Image enemyVp1Bar;
    public Image enemyVp2Bar;
    public Image[] actorSkillP;
    public Image[] enemySkillP;

    public Text[] skillName;
    public Text[] skillFLevel;

    public GameObject morePowerIcon;
    public GameObject questionWindow;
    public Slider questionPowerSlider;
    public Text questionPowerText;
    public Text questionNameText;
    public Button questionPowerUpButton;
    public Button questionPowerDownButton;
    public Button[] actorChooseSkill;
    public Button[] actorChooseQuestion;
    public Button[] enemyChooseQuestion;

    /// <summary>
    /// 0 makes a type click a strike, 1 only a reveal; see ShowChooseSkillTyp.
    /// </summary>
    int chooseTyp = 0;
    /// <summary>
    /// Move index 0..8 within the fought type that is currently being asked.
    /// </summary>
    int nowSkillIndex = 0;
    /// <summary>
    /// Four meters clamped to 0..100 by UpdateVp; the enemy coroutines use them as percentage odds.
    /// </summary>
    int actorVp1 = 0;
    int actorVp2 = 0;
    int enemyVp1 = 0;
    int enemyVp2 = 0;

    /// <summary>
    /// Nine move values per side built by StartSkillBattle; answers compare them with
    /// questionPower.
    /// </summary>
    int[] actorSkillBattleValue;
    int[] enemySkillBattleValue;

    /// <summary>
    /// Id of the first enemy battler, the only opponent whose values drive the duel and the
    /// rewards.
    /// </summary>
    int mianEnemyId = 0;

    /// <summary>
    /// Move indices already asked, so ChooseQuestion and EnemySetQusetion skip them.
    /// </summary>
    List<int> useedSkillIndex;

    /// <summary>
    /// Set by SetBattlerHp when a side reaches zero; the round handlers return at once while it is
    /// set.
    /// </summary>
    bool battleEnd = false;

    public GameObject battleEndWindow;

    public GameObject closeBattleButton;

    public Image battleEndTypImage;
    public Text battleEndBodyName;
    public Text battleEndBodyText;

    /// <summary>
    /// 0 for a win, 1 for a loss; SkillBattleWindowClosed reads the follow-up from team field 101
    /// plus this value.
    /// </summary>
    int skillBattleEndTyp = 0;

    /// <summary>
    /// Re-entry guard for ShowChooseSkillTyp.
    /// </summary>
    bool chooseSkillTyping = false;
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // The four slide tweens are built once, paused and not auto-killed, so DOPlayForward and
        // DOPlayBackwards on the same targets replay them every battle; SetUpdate(true) runs them
        // on unscaled time.
        SetStartActor();
        SetStartEnemy();
        SetStartTitle();
        SetChooseSkill();
        skillBattleWindow.transform.localPosition = new Vector3(0, 0, 0);
        skillBattleWindow.SetActive(false);
        allChooseMask.SetActive(false);

        // The end window starts at scale 5 with every Graphic faded to zero alpha, which
        // BattleEndWindow tweens back to scale 1 and full alpha.
        battleEndWindow.transform.localPosition = new Vector3(0, 0, 0);
        battleEndWindow.transform.localScale = new Vector3(5, 5, 1);
        Component[] com = battleEndWindow.GetComponentsInChildren<Component>();
        foreach (Component c in com)
        {
            if (c is Graphic)
            {
                (c as Graphic).CrossFadeAlpha(0, 0, true);
            }
        }
        battleEndWindow.SetActive(false);
    }
    void SetStartActor()
    {
        Tweener startTween = startActor.DOLocalMoveX(-630f, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        startTween.SetAutoKill(false);
        startTween.Pause();
    }
    void SetStartEnemy()
    {
        Tweener startTween = startEnemy.DOLocalMoveX(630f, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        startTween.SetAutoKill(false);
        startTween.Pause();
    }
    void SetStartTitle()
    {
        Tweener startTween = startTitle.DOLocalMoveY(350f, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        startTween.SetAutoKill(false);
        startTween.Pause();
    }
    void SetChooseSkill()
    {
        Tweener startTween = skill9Back.DOLocalMoveY(-280f, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);
        startTween.SetAutoKill(false);
        startTween.Pause();
    }
    /// <summary>
    /// Adds value to one of four meters, clamps it to 0..100 and shows value/100 as the bar fill,
    /// tweened over one second when anim is set; typ 1 selects the first meter and any other typ
    /// the second. Example: a meter at 30 plus 90 becomes 100 and a full bar, and adding -100
    /// always yields 0, which is how ShowSkillBattleWindow clears all four.
    /// </summary>
    void UpdateVp(bool anim, bool isActor, int typ, int value)
    {
        if (anim)
        {
            if (isActor)
            {
                if (typ == 1)
                {
                    this.actorVp1 = Mathf.Clamp(this.actorVp1 + value, 0, 100);
                    this.actorVp1Bar.DOFillAmount((float)this.actorVp1 / 100f, 1f);
                }
                else
                {
                    this.actorVp2 = Mathf.Clamp(this.actorVp2 + value, 0, 100);
                    this.actorVp2Bar.DOFillAmount((float)this.actorVp2 / 100f, 1f);
                }
            }
            else
            {
                if (typ == 1)
                {
                    this.enemyVp1 = Mathf.Clamp(this.enemyVp1 + value, 0, 100);
                    this.enemyVp1Bar.DOFillAmount((float)this.enemyVp1 / 100f, 1f);
                }
                else
                {
                    this.enemyVp2 = Mathf.Clamp(this.enemyVp2 + value, 0, 100);
                    this.enemyVp2Bar.DOFillAmount((float)this.enemyVp2 / 100f, 1f);
                }
            }
        }
        else
        {
            if (isActor)
            {
                if (typ == 1)
                {
                    this.actorVp1 = Mathf.Clamp(this.actorVp1 + value, 0, 100);
                    this.actorVp1Bar.fillAmount = (float)this.actorVp1 / 100f;
                }
                else
                {
                    this.actorVp2 = Mathf.Clamp(this.actorVp2 + value, 0, 100);
                    this.actorVp2Bar.fillAmount = (float)this.actorVp2 / 100f;
                }
            }
            else
            {
                if (typ == 1)
                {
                    this.enemyVp1 = Mathf.Clamp(this.enemyVp1 + value, 0, 100);
                    this.enemyVp1Bar.fillAmount = (float)this.enemyVp1 / 100f;
                }
                else
                {
                    this.enemyVp2 = Mathf.Clamp(this.enemyVp2 + value, 0, 100);
                    this.enemyVp2Bar.fillAmount = (float)this.enemyVp2 / 100f;
                }
            }
        }
    }
    /// <summary>
    /// Opens a duel against team teamId. mianEIds and otherEIds replace the team record's lists
    /// when given, and a baseSkillTyp other than -1 skips the strike phase and fights that type.
    /// </summary>
    public void ShowSkillBattleWindow(int teamId, List<int> mianEIds = null, List<int> otherEIds = null, int baseSkillTyp = -1)
    {
        if (!this.skillBattleIsShow)
        {
            DateFile.instance.ResetBattleDate();
            this.skillBattleIsShow = true;
            this.battleEnd = false;
            DateFile.instance.battleStart = true;
            //隐藏功法卡片
            actorVp[0].SetActive(false);
            actorVp[1].SetActive(false);
            actorPlan[0].SetActive(true);
            actorPlan[1].SetActive(true);

            questionWindow.SetActive(false);

            skillChooseBack.SetActive(true);
            useCostBack.gameObject.SetActive(true);
            randChooseBack.gameObject.SetActive(true);
            actorFirst.gameObject.SetActive(true);
            enemyFirst.gameObject.SetActive(true);
            actorBattleTyp.SetActive(false);
            enemyBattleTyp.SetActive(false);

            // These must be stored before UpdateSkillBattle, which reads all three to build the
            // enemy roster.
            this.enemyTeamId = teamId;
            this.mianEnemyIds = mianEIds;
            this.otherEnemyIds = otherEIds;

            // UpdateSkillBattle runs before mianEnemyId is read because it refills
            // enemyBattlerIdDate, whose first entry becomes the opponent.
            this.showSkillTypsId = new List<int>();
            this.actorSkillValue = new List<int>();
            this.UpdateSkillBattle();
            int mianActorID = DateFile.instance.MianActorID();
            mianEnemyId = DateFile.instance.enemyBattlerIdDate[0];
            //刷新体力/精力
            UpdateVp(false, true, 1, -100);
            UpdateVp(false, true, 2, -100);
            UpdateVp(false, false, 1, -100);
            UpdateVp(false, false, 2, -100);
            Dictionary<int, int> actorSkill = new Dictionary<int, int>();
            Dictionary<int, int> enemySkill = new Dictionary<int, int>();
            // Reads the sixteen values at keys 501..516 for both sides; key offset i is the type
            // id i used in every later list.
            for (int i = 0; i < 16; i++)
            {
                actorSkill.Add(i, DateFile.instance.GetActorValue(mianActorID, 501 + i, true));
                enemySkill.Add(i, DateFile.instance.GetActorValue(mianEnemyId, 501 + i, true));
            }
            // Sorting descending and rebuilding dictionaries lets their Keys lists serve as
            // rankings, strongest first; List.Sort is unstable, so ties keep no guaranteed order.
            List<KeyValuePair<int, int>> aList = new List<KeyValuePair<int, int>>(actorSkill);
            aList.Sort((delegate (KeyValuePair<int, int> s1, KeyValuePair<int, int> s2) { return s2.Value.CompareTo(s1.Value); }));
            List<KeyValuePair<int, int>> eList = new List<KeyValuePair<int, int>>(enemySkill);
            eList.Sort((delegate (KeyValuePair<int, int> s1, KeyValuePair<int, int> s2) { return s2.Value.CompareTo(s1.Value); }));

            Dictionary<int, int> dictActor = new Dictionary<int, int>();
            foreach (KeyValuePair<int, int> item in aList)
            {
                dictActor.Add(item.Key, item.Value);
            }
            Dictionary<int, int> dictEnemy = new Dictionary<int, int>();
            foreach (KeyValuePair<int, int> item in eList)
            {
                dictEnemy.Add(item.Key, item.Value);
            }
            skillTypsId = new List<int>();
            // A forced type becomes the whole pool, all sixteen types are revealed, choice input
            // is masked and the rounds start after three seconds.
            if (baseSkillTyp != -1)
            {
                skillTypsId.Add(baseSkillTyp);
                for (int i = 0; i < 16; i++)
                {
                    showSkillTypsId.Add(i);
                }
                string text = string.Format("{0}{1}{2}", DateFile.instance.massageDate[901][1].Split('|')[0], DateFile.instance.baseSkillDate[baseSkillTyp][0], DateFile.instance.massageDate[901][1].Split('|')[1]);
                battleStateText.text = DateFile.instance.SetColoer(20008, text);
                this.allChooseMask.SetActive(true);
                StartCoroutine(this.StartSkillBattle(3f, baseSkillTyp));
            }
            else
            {
                List<int> actorSkillsKey = new List<int>(dictActor.Keys);
                List<int> enemySkillsKey = new List<int>(dictEnemy.Keys);
                // Pool = the player's five strongest types, then enemy types in the enemy's
                // ranking until ten distinct ids. Example: player top five 3, 7, 1, 0, 12 and
                // enemy ranking 7, 2, 3, 9, 5… add 2, 9, 5 and the next two new ids, skipping 7
                // and 3. With sixteen distinct ids and at most five overlaps, the loop always
                // reaches ten.
                for (int i = 0; i < 5; i++)
                {
                    int id = actorSkillsKey[i];
                    if (!skillTypsId.Contains(id))
                    {
                        skillTypsId.Add(id);
                    }
                }
                int num = 0;
                while (this.skillTypsId.Count < 10)
                {
                    int id = enemySkillsKey[num];
                    if (!skillTypsId.Contains(id))
                    {
                        skillTypsId.Add(id);
                    }
                    num++;
                }
                // The six types outside the pool are revealed at once so their icons read as
                // excluded.
                for (int i = 0; i < 16; i++)
                {
                    if (!skillTypsId.Contains(i))
                    {
                        showSkillTypsId.Add(i);
                    }
                }
                this.allChooseMask.SetActive(false);
                battleStateText.text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[901][0].Split('|')[0]);
                // Of the player's three strongest types, those at 100 or more are revealed and
                // remembered in actorSkillValue for EnemyChoose.
                for (int i = 0; i < 3; i++)
                {
                    int id = actorSkillsKey[i];
                    if (dictActor[id] >= 100)
                    {
                        actorSkillValue.Add(id);
                        showSkillTypsId.Add(id);
                    }
                }
            }
            // Reset shuffles the icons; UpdateBattlePlan then sets the reveal cost display and who
            // opens.
            this.UpdateSkillTypIcon(true);
            this.UpdateBattlePlan();

            TipsWindow.instance.showTipsTime = -100;
            //关闭物品界面
            if (StorySystem.instance.itemWindowIsShow)
            {
                StorySystem.instance.CloseItemWindow();
            }
            //事件菜单打开时，隐藏
            if (StorySystem.instance.toStoryIsShow)
            {
                StorySystem.instance.ClossToStoryMenu();
            }
            // Other windows are closed first; the duel window itself appears when
            // SkillBattleWindowOpend runs a quarter second later.
            UIMove.instance.CloseGUI();
            Invoke("SkillBattleWindowOpend", 0.25f);
        }
    }
    /// <summary>
    /// Finishes opening: clears the re-entry flag, shows the mask and window, plays the slide-in
    /// tweens built in Start and puts the end window back at its large starting scale.
    /// </summary>
    void SkillBattleWindowOpend()
    {
        this.skillBattleIsShow = false;
        TipsWindow.instance.showTipsTime = -100;
        YesOrNoWindow.instance.ShwoWindowMask(this.skillBattleWindow.transform, true, 0.75f, 0.2f, false);
        this.chooseSkillImage.gameObject.SetActive(false);

        this.battleEndWindow.transform.localScale = new Vector3(5, 5, 1);
        this.battleEndWindow.SetActive(false);

        this.skillBattleWindow.SetActive(true);
        this.startActor.DOPlayForward();
        this.startEnemy.DOPlayForward();
        this.startTitle.DOPlayForward();
        DateFile.instance.SystemAudioPlay(4, 2, 1f);

        // The world map holder is hidden only when neither the home view nor the story view is
        // active.
        if (!HomeSystem.instance.homeSystem.activeSelf && !StorySystem.instance.storySystem.activeSelf)
        {
            WorldMapSystem.instance.worldMapSystemHolder.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// typ 0 is a win and 1 a loss, as SetBattlerHp passes them. After two seconds the closing tip
    /// appears at the x the player's tips use (-440) on a win and the enemy's (160) on a loss. Two
    /// seconds later the window zooms from 5 to 1 and fades in, and SkillBattleWin fills its text
    /// once those 0.25 s tweens end.
    /// </summary>
    IEnumerator BattleEndWindow(int typ)
    {
        yield return new WaitForSeconds(2f);
        if (typ == 0)
        {
            TipsWindow.instance.SetTips(0, new string[] { ShowSkillMassage(4) }, 240, -440f, -10f, tipsW, 100);
        }
        else
        {
            TipsWindow.instance.SetTips(0, new string[] { ShowSkillMassage(4) }, 240, 160f, -10f, tipsW, 100);
        }
        yield return new WaitForSeconds(2f);
        TipsWindow.instance.showTipsTime = -100;
        //写入title
        this.battleEndBodyText.text = "";
        this.battleEndBodyName.text = DateFile.instance.massageDate[8004][1].Split('|')[0];
        this.battleEndTypImage.sprite = GetSprites.instance.battleEndTypImage[typ];

        this.battleEndWindow.SetActive(true);
        this.battleEndWindow.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutQuad);
        Component[] com = battleEndWindow.GetComponentsInChildren<Component>();
        foreach (Component c in com)
        {
            if (c is Graphic)
            {
                (c as Graphic).CrossFadeAlpha(1, 0.25f, true);
            }
        }
        StartCoroutine(this.SkillBattleWin(0.25f, typ));
    }
    /// <summary>
    /// Applies and describes the outcome. a and b are the two goodness values, c is 10 minus the
    /// absolute enemy field 20, d = c*20 is the resource reward and e the experience from
    /// GetActorExp. Example: field 20 of -3 gives c = 7 and d = 140.
    /// </summary>
    IEnumerator SkillBattleWin(float waitTime, int typ)
    {
        yield return new WaitForSeconds(waitTime);
        // Stored for SkillBattleWindowClosed, which picks the follow-up from it.
        this.skillBattleEndTyp = typ;
        int mianActorID = DateFile.instance.MianActorID();
        int a = DateFile.instance.GetActorGoodness(mianActorID);
        int b = DateFile.instance.GetActorGoodness(this.mianEnemyId);
        int c = 10 - Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 20, false)));
        int d = c * 20;
        int e = this.GetActorExp(this.mianEnemyId);
        bool isFriend = int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 8, false)) == 1;
        // On a win the default text is written first; goodness 0 and 4 rewrite it with the boosted
        // number plus a goodness line, while 1 to 3 append their line.
        if (typ == 0)
        {
            this.battleEndBodyText.text = string.Format("{0}×{1}\n{2}×{3}\n\n",
                DateFile.instance.SetColoer(20007, DateFile.instance.massageDate[7010][5]),
                d,
                DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7010][0]),
                e);
            // Example: e = 800 with a = 0 becomes 1200; d = 140 with a = 4 becomes 210.
            switch (a)
            {
                case 0:
                    e = e * 150 / 100;
                    this.battleEndBodyText.text = string.Format("{0}×{1}\n{2}×{3}\n\n{4}",
                        DateFile.instance.SetColoer(20007, DateFile.instance.massageDate[7010][5]),
                        d,
                        DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7010][0]),
                        e,
                        DateFile.instance.massageDate[908][2].Split('|')[a]);
                    break;
                case 1:
                    if (isFriend)
                    {
                        DateFile.instance.ChangeFavor(this.mianEnemyId, 600);
                        this.battleEndBodyText.text += DateFile.instance.massageDate[908][2].Split('|')[a];
                    }
                    break;
                case 2:
                    DateFile.instance.SetActorFameList(mianActorID, 407, 1);
                    this.battleEndBodyText.text += DateFile.instance.massageDate[908][2].Split('|')[a];
                    break;
                case 3:
                    DateFile.instance.SetActorMood(mianActorID, 3, 100);
                    this.battleEndBodyText.text += DateFile.instance.massageDate[908][2].Split('|')[a];
                    break;
                case 4:
                    d = d * 150 / 100;
                    this.battleEndBodyText.text = string.Format("{0}×{1}\n{2}×{3}\n\n{4}",
                        DateFile.instance.SetColoer(20007, DateFile.instance.massageDate[7010][5]),
                        d,
                        DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7010][0]),
                        e,
                        DateFile.instance.massageDate[908][2].Split('|')[a]);
                    break;
                default:
                    break;
            }
            // The enemy's goodness b adds a line only at 3 or 4 and only when isFriend; b - 3
            // picks the first or second piece of the message.
            switch (b)
            {
                case 3:
                    if (isFriend)
                    {
                        DateFile.instance.SetActorMood(this.mianEnemyId, -3, 100);
                        this.battleEndBodyText.text += "\n" + DateFile.instance.massageDate[908][5].Split('|')[b - 3];
                    }
                    break;
                case 4:
                    if (isFriend)
                    {
                        // Enemy field 12 drops by one with a floor of 0 and is stored back as
                        // text.
                        DateFile.instance.actorsDate[this.mianEnemyId][12] = Mathf.Max(int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 12, false)) - 1, 0).ToString();
                        this.battleEndBodyText.text += "\n" + DateFile.instance.massageDate[908][5].Split('|')[b - 3];
                    }
                    break;
                default:
                    break;
            }
            //战斗获得经验
            DateFile.instance.gongFaExperienceP += e * Mathf.Max(100 + DateFile.instance.storyBuffs[-4] - DateFile.instance.storyDebuffs[-4], 0) / 100;
            // The experience grant just above was scaled by (100 + buff - debuff) percent with a
            // floor of zero, so e = 800 with a buff of 20 adds 960; the resource reward d follows.
            UIDate.instance.ChangeResource(mianActorID, 6, d);

            //取巧
            if (int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 19, false)) == 17)
            {
                // Gang value rises by 10 + 2c², which is 108 for c = 7.
                DateFile.instance.SetGangValue(DateFile.instance.mianWorldId, DateFile.instance.mianPartId, 10 + c * c * 2);
                this.battleEndBodyText.text += "\n" + DateFile.instance.massageDate[756][2];
            }

            //偷师
            int skillId = this.skillTypsId[0];
            // deltaV is the enemy's value in the fought type as a percentage of the player's, with
            // the divisor floored at 1: enemy 300 against player 200 gives 150.
            int deltaV = DateFile.instance.GetActorValue(this.mianEnemyId, 501 + skillId, true) * 100 / Mathf.Max(DateFile.instance.GetActorValue(mianActorID, 501 + skillId, true), 1);
            if (deltaV > 0)
            {
                bool success = false;
                // Each of the three items in fields 308..310 can advance one book page; empty ids,
                // non-positive item types and item type 17 are skipped.
                for (int index = 0; index < 3; index++)
                {
                    int id = int.Parse(DateFile.instance.GetActorDate(mianActorID, 308 + index, false));
                    int itemType = int.Parse(DateFile.instance.GetItemDate(id, 31, true));
                    if (id <= 0 || itemType <= 0 || itemType == 17)
                    {
                        continue;
                    }
                    int sBookId = int.Parse(DateFile.instance.GetItemDate(id, 32, true));
                    // A missing progress entry is created as ten pages at 0.
                    if (!DateFile.instance.skillBookPages.ContainsKey(sBookId))
                    {
                        DateFile.instance.skillBookPages.Add(sBookId, new int[10]);
                    }
                    // Only the first page whose progress is neither 1 nor at or below -100 is
                    // touched; the break after it ends the page search even when delta is 0.
                    for (int index1 = 0; index1 < DateFile.instance.skillBookPages[sBookId].Length; index1++)
                    {
                        int step = DateFile.instance.skillBookPages[sBookId][index1];
                        if (step != 1 && step > -100)
                        {
                            // When GetBookPage reports 0 for the page it counts as a bonus page
                            // and gains only a twentieth: addValue 60 gives 3, while 10 gives 0
                            // and no progress.
                            bool bonus = DateFile.instance.GetBookPage(id)[index1] == 0;
                            int quality = int.Parse(DateFile.instance.GetItemDate(id, 8, true));
                            int addValue = DateFile.instance.GetSkillBookAddValue(id, deltaV);
                            int delta = bonus ? addValue / 20 : addValue;
                            if (delta > 0)
                            {
                                // Progress counts down toward -100. Reaching it sets the page to
                                // 1, which the search above then skips, learns the skill if it is
                                // absent and adds scores scaled by item quality.
                                DateFile.instance.skillBookPages[sBookId][index1] = Mathf.Max(step - delta, -100);
                                if (DateFile.instance.skillBookPages[sBookId][index1] <= -100)
                                {
                                    DateFile.instance.skillBookPages[sBookId][index1] = 1;
                                    if (!DateFile.instance.actorSkills.ContainsKey(sBookId))
                                    {
                                        DateFile.instance.ChangeMianSkill(sBookId, 0, 0, true);
                                    }
                                    DateFile.instance.AddActorScore(203, quality * 100);
                                    if (DateFile.instance.GetSkillLevel(sBookId) >= 100 && DateFile.instance.GetSkillFLevel(sBookId) >= 10)
                                    {
                                        DateFile.instance.AddActorScore(204, quality * 100);
                                    }
                                    if (bonus)
                                    {
                                        DateFile.instance.AddActorScore(205, quality * 100);
                                    }
                                }
                                // success reports any progress, not only completed pages.
                                success = true;
                            }
                            break;
                        }
                    }
                }
                if (success)
                {
                    this.battleEndBodyText.text += "\n" + DateFile.instance.massageDate[909][0];
                }
            }
        }
        else
        {
            // On a loss both reward numbers show as 0, and only goodness 0 grants experience, at a
            // quarter of e, so e = 800 grants 200 before the buff scaling.
            this.battleEndBodyText.text = string.Format("{0}×{1}\n{2}×{3}\n\n",
                DateFile.instance.SetColoer(20007, DateFile.instance.massageDate[7010][5]),
                DateFile.instance.SetColoer(20002, "0"),
                DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7010][0]),
                DateFile.instance.SetColoer(20002, "0"));
            switch (a)
            {
                case 0:
                    e = e * 25 / 100;
                    this.battleEndBodyText.text = string.Format("{0}×{1}\n{2}×{3}\n\n{4}",
                        DateFile.instance.SetColoer(20007, DateFile.instance.massageDate[7010][5]),
                        DateFile.instance.SetColoer(20002, "0"),
                        DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7010][0]),
                        e,
                        DateFile.instance.massageDate[908][3].Split('|')[a]);
                    //战斗获得经验
                    DateFile.instance.gongFaExperienceP += e * Mathf.Max(100 + DateFile.instance.storyBuffs[-4] - DateFile.instance.storyDebuffs[-4], 0) / 100;
                    break;
                case 1:
                    if (isFriend)
                    {
                        DateFile.instance.ChangeFavor(this.mianEnemyId, 300);
                        this.battleEndBodyText.text += DateFile.instance.massageDate[908][3].Split('|')[a];
                    }
                    break;
                case 2:
                    if (isFriend)
                    {
                        // On a loss, goodness 2 changes the enemy's fame entry, not the player's,
                        // and only when isFriend.
                        DateFile.instance.SetActorFameList(this.mianEnemyId, 407, 1);
                        this.battleEndBodyText.text += DateFile.instance.massageDate[908][3].Split('|')[a];
                    }
                    break;
                case 3:
                    DateFile.instance.SetActorMood(mianActorID, -3, 100);
                    this.battleEndBodyText.text += DateFile.instance.massageDate[908][3].Split('|')[a];
                    break;
                case 4:
                    // Player field 12 drops by one with a floor of 0.
                    DateFile.instance.actorsDate[mianActorID][12] = Mathf.Max(int.Parse(DateFile.instance.GetActorDate(mianActorID, 12, false)) - 1, 0).ToString();
                    this.battleEndBodyText.text += DateFile.instance.massageDate[908][3].Split('|')[a];
                    break;
                default:
                    break;
            }
            // Enemy goodness 3 or 4 with isFriend raises the enemy's mood or its resource 6 by 30.
            switch (b)
            {
                case 3:
                    if (isFriend)
                    {
                        DateFile.instance.SetActorMood(this.mianEnemyId, 3, 100);
                        this.battleEndBodyText.text += "\n" + DateFile.instance.massageDate[908][4].Split('|')[b - 3];
                    }
                    break;
                case 4:
                    if (isFriend)
                    {
                        UIDate.instance.ChangeResource(this.mianEnemyId, 6, 30);
                        this.battleEndBodyText.text += "\n" + DateFile.instance.massageDate[908][4].Split('|')[b - 3];
                    }
                    break;
                default:
                    break;
            }
        }
        // The close button appears only now, so the rewards are applied before
        // SkillBattleWindowClosed can run.
        this.closeBattleButton.SetActive(true);
        yield break;
    }

    /// <summary>
    /// Hides the question box and mask, plays the slide tweens backward and finishes closing at
    /// once through SkillBattleWindowClosed.
    /// </summary>
    public void CloseSkillBattleWindow()
    {
        this.questionWindow.SetActive(false);
        YesOrNoWindow.instance.ShwoWindowMask(this.skillBattleWindow.transform, false, 0.75f, 0.2f, false);
        this.startActor.DOPlayBackwards();
        this.startEnemy.DOPlayBackwards();
        this.startTitle.DOPlayBackwards();
        this.skill9Back.DOPlayBackwards();
        SkillBattleWindowClosed();
    }
    void SkillBattleWindowClosed()
    {
        this.skillBattleWindow.SetActive(false);
        this.battleEndWindow.SetActive(false);
        UIMove.instance.ShowGUI();

        // Team field 101 (win) or 102 (loss) holds "event&follow-up". Event 0 does nothing; -1
        // removes the opponent; any other id sets battleEndEvent and queues that event, shaped by
        // the optional follow-up number.
        string[] s = DateFile.instance.enemyTeamDate[this.enemyTeamId][101 + this.skillBattleEndTyp].Split('&');
        int endText = int.Parse(s[0]);
        if (endText != 0)
        {
            // The event's actor is the opponent itself when its field 8 is 1, otherwise the id in
            // its field 997.
            int actor = ((int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 8)) != 1) ? int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 997)) : this.mianEnemyId);
            int mActor = DateFile.instance.MianActorID();
            if (endText == -1)
            {
                // Only actors whose field 8 is not 1 are moved out of the place, and those whose
                // field 19 is 18 are placed again elsewhere on the map.
                if (int.Parse(DateFile.instance.GetActorDate(actor, 8, false)) != 1)
                {
                    DateFile.instance.MoveOutPlace(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, actor);
                    if (int.Parse(DateFile.instance.GetActorDate(actor, 19)) == 18)
                    {
                        DateFile.instance.AllMapRandSetEnemy(DateFile.instance.mianPartId, actor, 0, false, false, false);
                    }
                }
                WorldMapSystem.instance.UpdatePlaceActor(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
            }
            else
            {
                DateFile.instance.battleEndEvent = true;
                //对战斗胜利或对手败退时执行自动事件
                if (s.Length > 1)
                {
                    //后置动态效果
                    int moveValue = int.Parse(s[1]);
                    switch (moveValue)
                    {
                        case 1:
                            DateFile.instance.SetEvent(new int[] { 0, actor, endText, actor });
                            break;
                        case 2:
                            // Follow-up 2 checks whether the player still holds robItemId, in the
                            // item list or in one of the twelve fields 301..312, and switches to
                            // event 9173 when not.
                            bool find = ActorMenu.instance.GetActorItems(mActor, 0).ContainsKey(MassageWindow.instance.robItemId);
                            if (!find)
                            {
                                for (int i = 0; i < 12; i++)
                                {
                                    if (int.Parse(DateFile.instance.GetActorDate(mActor, 301 + i)) == MassageWindow.instance.robItemId)
                                    {
                                        find = true;
                                        break;
                                    }
                                }
                            }
                            DateFile.instance.SetEvent(new int[] { 0, actor, find ? endText : 9173, actor, MassageWindow.instance.robItemId });
                            break;
                        case 3:
                            // Follow-up 3 sets the actor's field 47 to 1, adds a score and shows
                            // the icon before passing the fought type to the event.
                            DateFile.instance.actorsDate[actor][47] = "1";
                            DateFile.instance.AddActorScore(8, 100);
                            MassageWindow.instance.actorGoodIcon.SetActive(true);
                            DateFile.instance.SetEvent(new int[] { 0, actor, endText, actor, this.battleSkillTyp });
                            break;
                        case 4:
                            DateFile.instance.SetEvent(new int[] { 0, actor, endText, actor, this.battleSkillTyp });
                            break;
                        case 5:
                            if (int.Parse(DateFile.instance.GetActorDate(actor, 8, false)) != 1)
                            {
                                DateFile.instance.MoveOutPlace(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, actor);
                                if (int.Parse(DateFile.instance.GetActorDate(actor, 19)) == 18)
                                {
                                    DateFile.instance.AllMapRandSetEnemy(DateFile.instance.mianPartId, actor, 0, false, false, false);
                                }
                            }
                            WorldMapSystem.instance.UpdatePlaceActor(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
                            DateFile.instance.SetEvent(new int[] { 0, actor, endText, actor });
                            break;
                        case 6:
                            // Follow-up 6 sets field 16 to 250 before the event.
                            DateFile.instance.actorsDate[actor][16] = "250";
                            DateFile.instance.SetEvent(new int[] { 0, actor, endText, actor });
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Without a follow-up number the event runs with actor -1.
                    DateFile.instance.SetEvent(new int[] { 0, -1, endText });
                }
            }
        }
        // Battle data is reset and the music and place actors are refreshed in every case, event 0
        // included.
        DateFile.instance.ResetBattleDate();
        DateFile.instance.UpdatePlaceBgm(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
        //刷新城市
        WorldMapSystem.instance.UpdatePlaceActor(WorldMapSystem.instance.choosePartId, WorldMapSystem.instance.choosePlaceId);
    }

    /// <summary>
    /// Redraws the sixteen type icons from skillTypsId and showSkillTypsId; reset also shuffles
    /// icon order and hides all twenty pips.
    /// </summary>
    void UpdateSkillTypIcon(bool reset)
    {
        if (reset)
        {
            for (int i = 0; i < 16; i++)
            {
                // Each icon moves to a random sibling index; the type id is read from the parent's
                // name below, so the shuffle changes only the layout.
                skillTypIcons[i].transform.SetSiblingIndex(Random.Range(0, 16));
            }
            for (int i = 0; i < 10; i++)
            {
                actorSkillP[i].gameObject.SetActive(false);
                enemySkillP[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < 16; i++)
        {
            // The type id is the second comma field of the mask icon's parent name; the show-mask
            // and name at the same index use that id, so the three arrays must be ordered alike.
            int a = int.Parse(skillMaskIcons[i].transform.parent.name.Split(',')[1]);
            bool pickSkillType = skillTypsId.Contains(a);//玩家选择了这个功法
            bool showSkillType = showSkillTypsId.Contains(a);//玩家看到了这个功法
            skillMaskIcons[i].SetActive(!pickSkillType);
            skillShowMaskIcons[i].SetActive(!showSkillType);
            // In the pool and revealed: the real name; in the pool but hidden: placeholder
            // massageDate[5][4]; outside the pool: massageDate[5][3].
            if (pickSkillType)
            {
                if (showSkillType)
                {
                    skillTypName[i].text = DateFile.instance.baseSkillDate[a][0];
                }
                else
                {
                    skillTypName[i].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5][4]);
                }
            }
            else
            {
                skillTypName[i].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5][3]);
            }
        }
    }

    public void SetChooseTyp(int typ)
    {
        this.chooseTyp = typ;
    }

    /// <summary>
    /// Handles a click on a type icon. In strike mode the type is revealed and removed from the
    /// pool. The pool starts at ten and the sides strike in turn, so while each player strike
    /// removes a type, the player strikes from even counts and the enemy from odd ones. Only a
    /// player strike can leave one type, which starts the rounds after a second. Mode 1 only
    /// reveals.
    /// </summary>
    public void ShowChooseSkillTyp(int typId)
    {
        if (this.chooseSkillTyping)
        {
            return;
        }
        // The flag is cleared before returning, so it only blocks calls made while this one runs.
        this.chooseSkillTyping = true;
        switch (this.chooseTyp)
        {
            case 0:
                this.showSkillTypsId.Add(typId);
                this.skillTypsId.Remove(typId);
                string yesText = string.Format("{0}{1}{2}",DateFile.instance.massageDate[831][2].Split('|')[0], DateFile.instance.baseSkillDate[typId][0],DateFile.instance.massageDate[831][2].Split('|')[1]);
                TipsWindow.instance.SetTips(0, new string[] { yesText }, 180, -440f, -10f, 180, 100);
                if (this.skillTypsId.Count == 1)
                {
                    int baseSkillTyp = skillTypsId[0];
                    string text = string.Format("{0}{1}{2}", DateFile.instance.massageDate[901][1].Split('|')[0], DateFile.instance.baseSkillDate[baseSkillTyp][0], DateFile.instance.massageDate[901][1].Split('|')[1]);
                    battleStateText.text = DateFile.instance.SetColoer(20008, text);
                    StartCoroutine(this.StartSkillBattle(1f, baseSkillTyp));
                }
                else
                {
                    this.EnemyChooseSkillTyp();
                }
                break;
            case 1:
                this.showSkillTypsId.Add(typId);
                break;
        }
        this.UpdateSkillTypIcon(false);

        this.chooseSkillTyping = false;
    }

    /// <summary>
    /// Ends the strike phase at once: takes the pool type with the highest enemy value, reveals all
    /// sixteen, makes it the only pool entry and starts the rounds after a second.
    /// </summary>
    public void RandChooseSkillTyp()
    {
        this.allChooseMask.SetActive(true);
        int skillI = this.skillTypsId[Random.Range(0, this.skillTypsId.Count)];
        List<int> s = new List<int>(this.skillTypsId);
        //优先使用敌人更擅长的
        int v = 0;
        for (int i = 0; i < s.Count; i++)
        {
            int skillId = s[i];
            int v1 = DateFile.instance.GetActorValue(this.mianEnemyId, 501 + skillId, true);
            // Ties with the best so far replace it on a coin flip, and values of 0 tie with the
            // starting v. Example: pool 2, 5, 9 with enemy values 40, 70, 70 ends on 5 or 9 with
            // equal odds; if every value is below 0, the random starting pick stays.
            if (v1 > v || (v1 == v && Random.Range(0, 100) < 50))
            {
                v = v1;
                skillI = skillId;
            }
        }
        this.showSkillTypsId = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };
        this.skillTypsId = new List<int>() { skillI };
        this.UpdateSkillTypIcon(false);
        string text = string.Format("{0}{1}{2}", DateFile.instance.massageDate[901][1].Split('|')[0], DateFile.instance.baseSkillDate[skillI][0], DateFile.instance.massageDate[901][1].Split('|')[1]);
        battleStateText.text = DateFile.instance.SetColoer(20008, text);
        StartCoroutine(this.StartSkillBattle(1f, skillI));
    }

    /// <summary>
    /// Masks input and lets the enemy strike after a delay: 75% of the time 0.5–1 s, otherwise
    /// Random.Range(1, 4) in its int form, so 1, 2 or 3 s.
    /// </summary>
    private void EnemyChooseSkillTyp()
    {
        this.allChooseMask.SetActive(true);
        this.battleStateText.text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[901][0].Split('|')[1]);
        StartCoroutine(this.EnemyChoose((Random.Range(0, 100) < 75) ? Random.Range(0.5f, 1f) : Random.Range(1, 4)));
    }
    /// <summary>
    /// The enemy strikes the pool type it is weakest in, ties by coin flip, reveals it and hands
    /// the turn back.
    /// </summary>
    IEnumerator EnemyChoose(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        int skillId = this.skillTypsId[Random.Range(0, this.skillTypsId.Count)];
        List<int> s = new List<int>(this.skillTypsId);
        int[] resources = ActorMenu.instance.GetActorResources(mianEnemyId);
        // num3 is a third of the enemy's six resources. With 90 - num3 percent odds, one of the
        // player's strong types leaves the candidates and cannot be struck this turn; Remove does
        // nothing if that type has already left the pool. Resources totalling 60 give num3 = 20
        // and 70% odds; num3 of 90 or more never does it.
        int num3 = (resources[0] + resources[1] + resources[2] + resources[3] + resources[4] + resources[5]) / 3;
        if (this.actorSkillValue.Count > 0 && Random.Range(0, 100) < 90 - num3)
        {
            s.Remove(this.actorSkillValue[Random.Range(0, this.actorSkillValue.Count)]);
        }
        // Starting at 9999 makes the first candidate the initial choice unless its value reaches
        // 9999.
        int v = 9999;
        for (int i = 0; i < s.Count; i++)
        {
            int num6 = s[i];
            int v1 = DateFile.instance.GetActorValue(this.mianEnemyId, 501 + num6, true);
            if (v1 < v || (v1 == v && Random.Range(0, 100) < 50))
            {
                v = v1;
                skillId = num6;
            }
        }
        this.showSkillTypsId.Add(skillId);
        this.skillTypsId.Remove(skillId);
        this.UpdateSkillTypIcon(false);
        string text = string.Format("{0}{1}{2}", DateFile.instance.massageDate[831][2].Split('|')[0], DateFile.instance.baseSkillDate[skillId][0], DateFile.instance.massageDate[831][2].Split('|')[1]);
        TipsWindow.instance.SetTips(0, new string[] { text }, 180, 260f, -10f, 180, 100);
        this.battleStateText.text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[901][0].Split('|')[0]);
        this.allChooseMask.SetActive(false);
        yield break;
    }
    /// <summary>
    /// Fixes the fought type and derives nine move values per side; after waitTime it plays the
    /// reveal and pip animations and opens the first round.
    /// </summary>
    IEnumerator StartSkillBattle(float waitTime, int chooseSkill)
    {
        this.battleSkillTyp = chooseSkill;
        this.useedSkillIndex = new List<int>();
        this.actorSkillBattleValue = new int[9];
        this.enemySkillBattleValue = new int[9];
        int mianActorID = DateFile.instance.MianActorID();
        // aBlend = 10 - |enemy field 20|. The first aBlend + enemyBorn + 1 moves use the enemy's
        // boosted value min(enemyValue × (100 + 10·aBlend) / 100, 1000), and the rest use its raw
        // field eValue.
        int aBlend = 10 - Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 20, false)));
        int enemyValue = DateFile.instance.GetActorValue(this.mianEnemyId, 501 + this.battleSkillTyp, true);
        int eBlend = 100 + aBlend * 10;
        int aValue = int.Parse(DateFile.instance.GetActorDate(mianActorID, 501 + this.battleSkillTyp, true));
        int eValue = int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 501 + this.battleSkillTyp, true));
        for (int skillIndex = 0; skillIndex < 9; skillIndex++)
        {
            int id = int.Parse(DateFile.instance.baseSkillDate[this.battleSkillTyp][skillIndex + 1]);
            // Player move value = level × FLevel of that move's skill plus the raw field, capped
            // at 1000, and each side is then scaled to 80–90% (91 is exclusive). Example: level
            // 50, FLevel 10 and field 200 give 700, which becomes 595 at 85%; with aBlend 4,
            // enemyValue 300 becomes 420 and then 357.
            int actorSkillValue = Mathf.Min(DateFile.instance.GetSkillLevel(id) * DateFile.instance.GetSkillFLevel(id) + aValue, 1000);
            int enemySkillValue = eValue;
            if (skillIndex <= aBlend + DateFile.instance.enemyBorn)
            {
                enemySkillValue = Mathf.Min(enemyValue * eBlend / 100, 1000);
            }
            this.actorSkillBattleValue[skillIndex] = actorSkillValue * Random.Range(80, 91) / 100;
            this.enemySkillBattleValue[skillIndex] = enemySkillValue * Random.Range(80, 91) / 100;

            this.skillName[skillIndex].text = DateFile.instance.skillDate[id][0];
            this.skillFLevel[skillIndex].text = actorSkillBattleValue[skillIndex].ToString();
        }
        // The fought type is revealed here if it was still hidden.
        if (!this.showSkillTypsId.Contains(this.battleSkillTyp))
        {
            this.showSkillTypsId.Add(this.battleSkillTyp);
            this.UpdateSkillTypIcon(false);
        }
        yield return new WaitForSeconds(waitTime);

        this.useCostBack.gameObject.SetActive(false);
        this.randChooseBack.gameObject.SetActive(false);
        this.skillChooseBack.SetActive(false);
        this.chooseSkillImage.sprite = GetSprites.instance.bigSkillImage[this.battleSkillTyp];
        this.chooseSkillImage.gameObject.SetActive(true);
        // Every Graphic under the big image is made transparent and then faded in over a second.
        Component[] com = chooseSkillImage.GetComponentsInChildren<Component>();
        foreach (Component c in com)
        {
            if (c is Graphic)
            {
                (c as Graphic).CrossFadeAlpha(0, 0f, true);
                (c as Graphic).CrossFadeAlpha(1, 1f, true);
            }
        }
        //招式就位
        for (int i = 0; i < 10; i++)
        {
            // The pips pop in one pair every 0.1 s, all showing the fought type's icon.
            this.actorSkillP[i].sprite = GetSprites.instance.baseSkillIcon[this.battleSkillTyp];
            this.actorSkillP[i].gameObject.SetActive(true);
            this.actorSkillP[i].GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetEase(Ease.OutBack);
            this.actorSkillP[i].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
            this.enemySkillP[i].sprite = GetSprites.instance.baseSkillIcon[this.battleSkillTyp];
            this.enemySkillP[i].gameObject.SetActive(true);
            this.enemySkillP[i].GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetEase(Ease.OutBack);
            this.enemySkillP[i].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1f);

        // Both sides start with ten points, matching the ten pips per side.
        this.actorSkillHp = 10;
        this.enemySkillHp = 10;
        // actorFirstTyp 2 resolves by a coin flip; 0 means the player asks first.
        int num = (this.actorFirstTyp == 2) ? Random.Range(0, 2) : this.actorFirstTyp;
        bool actorFrist = num == 0;

        this.questionWindow.SetActive(true);
        this.actorVp[0].SetActive(true);
        this.actorVp[1].SetActive(true);
        this.actorPlan[0].SetActive(false);
        this.actorPlan[1].SetActive(false);
        int aGoodness = DateFile.instance.GetActorGoodness(mianActorID);
        int eGoodness = DateFile.instance.GetActorGoodness(this.mianEnemyId);
        // The meters rise from zero by three times the side's goodness entries 205 and 206.
        this.UpdateVp(true, true, 1, int.Parse(DateFile.instance.goodnessDate[aGoodness][205]) * 3);
        this.UpdateVp(true, true, 2, int.Parse(DateFile.instance.goodnessDate[aGoodness][206]) * 3);
        this.UpdateVp(true, false, 1, int.Parse(DateFile.instance.goodnessDate[eGoodness][205]) * 3);
        this.UpdateVp(true, false, 2, int.Parse(DateFile.instance.goodnessDate[eGoodness][206]) * 3);
        // The bid resets to 0 before ActorSetQuestion loads the first free move's value.
        this.questionPowerSlider.value = 0f;
        this.SetQuestionPower();
        // The asker gets the power controls and its first button; all of the other side's buttons
        // go off.
        if (actorFrist)
        {
            this.CanSetPower(true);
            this.SetQuestionTyp(0);
            this.SetQuestionTyp(1);
            this.ActorSetQuestion(0);
        }
        else
        {
            this.CanSetPower(false);
            this.SetQuestionTyp(2);
            this.SetQuestionTyp(3);
            this.ActorSetQuestion(-1);
        }
        this.ChooseQuestion(actorFrist);
        this.skill9Back.DOPlayForward();
        this.actorFirst.gameObject.SetActive(false);
        this.enemyFirst.gameObject.SetActive(false);
        this.actorBattleTyp.SetActive(true);
        this.actorBattleTyp.GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetEase(Ease.OutBack);
        this.actorBattleTyp.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
        this.enemyBattleTyp.SetActive(true);
        this.enemyBattleTyp.GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetEase(Ease.OutBack);
        this.enemyBattleTyp.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
        if (actorFrist)
        {
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[0];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.battleStateText.text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[901][3].Split('|')[0]);
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[908][1].Split('|')[0], DateFile.instance.massageDate[908][1].Split('|')[1], false, true);
        }
        else
        {
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[0];
            this.battleStateText.text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[901][3].Split('|')[1]);
            YesOrNoWindow.instance.SetYesOrNoWindow(801, DateFile.instance.massageDate[908][1].Split('|')[2], DateFile.instance.massageDate[908][1].Split('|')[3], false, false);
        }
        yield break;
    }

    /// <summary>
    /// Reads the slider into questionPower, then QuestionPowerChange(0) clamps it and refreshes the
    /// display.
    /// </summary>
    public void SetQuestionPower()
    {
        this.questionPower = System.Convert.ToInt32(this.questionPowerSlider.value);
        this.QuestionPowerChange(0);
    }

    /// <summary>
    /// Shifts the bid by value within 0..1000 and flags it when it exceeds the player's value for
    /// the current move; the down and up buttons disable at the ends. Example: player value 400
    /// with a bid of 450 shows the icon and the alternate colour.
    /// </summary>
    public void QuestionPowerChange(int value)
    {
        this.questionPower = Mathf.Clamp(this.questionPower + value, 0, 1000);
        bool actorMorePower = actorSkillBattleValue[nowSkillIndex] < this.questionPower;
        this.morePowerIcon.SetActive(actorMorePower);
        this.questionPowerDownButton.interactable = questionPower > 0;
        this.questionPowerUpButton.interactable = questionPower < 1000;
        this.questionPowerText.text = DateFile.instance.SetColoer(actorMorePower ? 20010 : 20008, this.questionPower.ToString());
        this.questionPowerText.GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetEase(Ease.OutBack);
        this.questionPowerText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Button i asks move i; used moves stay disabled, and on = false disables them all.
    /// </summary>
    void ChooseQuestion(bool on)
    {
        for (int i = 0; i < actorChooseSkill.Length; i++)
        {
            actorChooseSkill[i].interactable = on && !useedSkillIndex.Contains(i);
        }
    }

    /// <summary>
    /// 0 玩家 牵企能
    /// 1 敌人 牵企不能
    /// 2 敌人 牵企能
    /// 3 玩家 牵企不能
    /// 4 敌人 回答能
    /// 5 玩家 回答能
    /// 6 敌人 质询能
    /// 7 玩家 质询能
    /// 8 敌人 安答能
    /// 9 玩家 安答能
    /// </summary>
    void SetQuestionTyp(int typ)
    {
        switch (typ)
        {
            case 0:
                actorChooseQuestion[0].interactable = true;
                actorChooseQuestion[1].interactable = false;
                actorChooseQuestion[2].interactable = false;
                actorChooseQuestion[3].interactable = false;
                break;
            case 1:
                enemyChooseQuestion[0].interactable = false;
                enemyChooseQuestion[1].interactable = false;
                enemyChooseQuestion[2].interactable = false;
                enemyChooseQuestion[3].interactable = false;
                break;
            case 2:
                enemyChooseQuestion[0].interactable = true;
                enemyChooseQuestion[1].interactable = false;
                enemyChooseQuestion[2].interactable = false;
                enemyChooseQuestion[3].interactable = false;
                break;
            case 3:
                actorChooseQuestion[0].interactable = false;
                actorChooseQuestion[1].interactable = false;
                actorChooseQuestion[2].interactable = false;
                actorChooseQuestion[3].interactable = false;
                break;
            case 4:
                enemyChooseQuestion[0].interactable = false;
                enemyChooseQuestion[1].interactable = true;
                enemyChooseQuestion[2].interactable = true;
                enemyChooseQuestion[3].interactable = true;
                break;
            case 5:
                actorChooseQuestion[0].interactable = false;
                actorChooseQuestion[1].interactable = true;
                // Button 2 opens only when the player's own value for the move reaches the bid.
                actorChooseQuestion[2].interactable = actorSkillBattleValue[nowSkillIndex] >= this.questionPower;
                actorChooseQuestion[3].interactable = true;
                break;
            case 6:
                enemyChooseQuestion[0].interactable = false;
                enemyChooseQuestion[1].interactable = false;
                enemyChooseQuestion[2].interactable = true;
                enemyChooseQuestion[3].interactable = true;
                break;
            case 7:
                actorChooseQuestion[0].interactable = false;
                actorChooseQuestion[1].interactable = false;
                actorChooseQuestion[2].interactable = actorSkillBattleValue[nowSkillIndex] >= this.questionPower;
                actorChooseQuestion[3].interactable = true;
                break;
            case 8:
                enemyChooseQuestion[0].interactable = true;
                enemyChooseQuestion[1].interactable = false;
                enemyChooseQuestion[2].interactable = false;
                enemyChooseQuestion[3].interactable = true;
                break;
            case 9:
                actorChooseQuestion[0].interactable = true;
                actorChooseQuestion[1].interactable = false;
                actorChooseQuestion[2].interactable = false;
                actorChooseQuestion[3].interactable = true;
                break;
            default:
                break;
        }
    }
    void CanSetPower(bool can)
    {
        if (can)
        {
            this.questionPowerSlider.interactable = true;
            this.questionPowerDownButton.interactable = this.questionPower > 0;
            this.questionPowerUpButton.interactable = this.questionPower < 1000;
        }
        else
        {
            this.questionPowerSlider.interactable = false;
            this.questionPowerDownButton.interactable = false;
            this.questionPowerUpButton.interactable = false;
        }
    }
    /// <summary>
    /// 玩家牵企能
    /// </summary>
    void ActorSetQuestion(int skillIndex, bool actor = true)
    {
        // -1 only shows the waiting label and leaves the bid at 0; any other index selects that
        // move. The enemy path (actor false) also leaves 0 for the caller to overwrite.
        int questionPower = 0;
        if (skillIndex == -1)
        {
            this.questionNameText.text = DateFile.instance.massageDate[690][2];
        }
        else
        {
            this.nowSkillIndex = skillIndex;
            // Index 0 stands for the first unused move, so the opening calls land on a free move:
            // with moves 0 and 1 used it picks 2.
            if (this.nowSkillIndex == 0)
            {
                for (int i = 0; i < 9; i++)
                {
                    if (!this.useedSkillIndex.Contains(i))
                    {
                        this.nowSkillIndex = i;
                        break;
                    }
                }
            }
            int id = int.Parse(DateFile.instance.baseSkillDate[this.battleSkillTyp][this.nowSkillIndex + 1]);
            this.questionNameText.text = string.Format("{0}{1}{2}",DateFile.instance.massageDate[689][2].Split('|')[0], DateFile.instance.skillDate[id][0],DateFile.instance.massageDate[689][2].Split('|')[1]);
            if (actor)
            {
                questionPower = this.actorSkillBattleValue[this.nowSkillIndex];
            }
        }
        // Setting the slider and then calling SetQuestionPower copies the value into
        // questionPower.
        this.questionPowerSlider.value = questionPower;
        this.SetQuestionPower();
    }

    /// <summary>
    /// Public counterpart that selects a move and loads a player value as the bid; index 0 again
    /// maps to the first unused move, while the bid is read for skillIndex as passed.
    /// </summary>
    public void ActorQuestion(int skillIndex)
    {
        int questionPower = this.actorSkillBattleValue[skillIndex];
        if (skillIndex == -1)
        {
            this.questionNameText.text = DateFile.instance.massageDate[690][2];
        }
        else
        {
            this.nowSkillIndex = skillIndex;
            if (this.nowSkillIndex == 0)
            {
                for (int i = 0; i < 9; i++)
                {
                    if (!this.useedSkillIndex.Contains(i))
                    {
                        this.nowSkillIndex = i;
                        break;
                    }
                }
            }
            int id = int.Parse(DateFile.instance.baseSkillDate[this.battleSkillTyp][this.nowSkillIndex + 1]);
            this.questionNameText.text = string.Format("{0}{1}{2}",DateFile.instance.massageDate[689][2].Split('|')[0], DateFile.instance.skillDate[id][0],DateFile.instance.massageDate[689][2].Split('|')[1]);
        }
        this.questionPowerSlider.value = questionPower;
        this.SetQuestionPower();
    }

    /// <summary>
    /// Commits the current move and bid as a question. With isActor true the player asks, power
    /// locks, the enemy's buttons 1–3 light up and EnemyAnswer decides after three seconds. With
    /// false the enemy asked, and the player's buttons 1–3 wait for a click. Either way the move is
    /// marked used and move selection closes.
    /// </summary>
    public void UseQusetion(bool isActor)
    {
        if (battleEnd)
        {
            return;
        }
        if (isActor)
        {
            this.CanSetPower(false);
            this.SetQuestionTyp(3);
            this.SetQuestionTyp(4);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[0];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.battleStateText.text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[901][4].Split('|')[1]);
            TipsWindow.instance.SetTips(0, new string[] { this.ShowSkillMassage(0) }, 240, -440f, -10f, tipsW, 100);
            StartCoroutine(this.EnemyAnswer(3f));
        }
        else
        {
            this.CanSetPower(false);
            this.SetQuestionTyp(1);
            this.SetQuestionTyp(5);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.enemyBattleTypText.text =DateFile.instance.massageDate[901][2].Split('|')[0];
            this.battleStateText.text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[901][4].Split('|')[0]);
            TipsWindow.instance.SetTips(0, new string[] { this.ShowSkillMassage(0) }, 240, 160f, -10f, tipsW, 100);
        }
        // EnemyAnAnswer can ask the same move again, so the check keeps the used list free of
        // duplicates.
        if (!this.useedSkillIndex.Contains(this.nowSkillIndex))
        {
            useedSkillIndex.Add(this.nowSkillIndex);
        }
        ChooseQuestion(false);
    }

    /// <summary>
    /// The side isActor counters instead of answering. The other side's first meter rises by its
    /// goodness entry 205, and the acting side's second meter falls by its own. A player counter is
    /// judged by EnemyReAnswer after three seconds.
    /// </summary>
    public void ReQusetion(bool isActor)
    {
        if (battleEnd)
        {
            return;
        }
        int mianActorID = DateFile.instance.MianActorID();
        int emianActorID = this.mianEnemyId;

        if (isActor)
        {
            this.CanSetPower(false);
            this.SetQuestionTyp(3);
            this.SetQuestionTyp(6);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[1];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.battleStateText.text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[901][4].Split('|')[1]);
            TipsWindow.instance.SetTips(0, new string[] { this.ShowSkillMassage(2) }, 240, -440f, -10f, tipsW, 100);
            StartCoroutine(this.EnemyReAnswer(3f));
        }
        else
        {
            // The swap keeps mianActorID as the acting side, so the meter changes below read the
            // right goodness: entries of 8 for the other side and 5 for the actor give +8 and -5.
            mianActorID = this.mianEnemyId;
            emianActorID = DateFile.instance.MianActorID();
            this.CanSetPower(false);
            this.SetQuestionTyp(1);
            this.SetQuestionTyp(7);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[1];
            this.battleStateText.text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[901][4].Split('|')[0]);
            TipsWindow.instance.SetTips(0, new string[] { this.ShowSkillMassage(2) }, 240, 160f, -10f, tipsW,100);
        }
        this.UpdateVp(true, !isActor, 1, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(emianActorID)][205]));
        this.UpdateVp(true, isActor, 2, -int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(mianActorID)][205]));
    }

    /// <summary>
    /// The side isActor answers: the other side loses one point first, which can end the battle,
    /// and the answerer gets the next choice. After a player answer EnemyAnAnswer picks the enemy's
    /// reply; after an enemy answer the player's buttons 0 and 3 and the power controls open.
    /// </summary>
    public void AnQusetion(bool isActor)
    {
        if (battleEnd)
        {
            return;
        }
        int mianActorID = DateFile.instance.MianActorID();
        int emianActorID = this.mianEnemyId;
        this.SetBattlerHp(!isActor, 1);
        if (isActor)
        {
            this.SetQuestionTyp(3);
            this.SetQuestionTyp(8);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[2];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.battleStateText.text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[901][4].Split('|')[1]);
            TipsWindow.instance.SetTips(0, new string[] { this.ShowSkillMassage(1) }, 240, -440f, -10f, tipsW, 100);
            // If the point just taken ended the battle, the enemy does not reply.
            if (!this.battleEnd)
            {
                this.CanSetPower(false);
                StartCoroutine(this.EnemyAnAnswer(3f));
            }
        }
        else
        {
            mianActorID = this.mianEnemyId;
            emianActorID = DateFile.instance.MianActorID();
            this.SetQuestionTyp(1);
            this.SetQuestionTyp(9);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.enemyBattleTypText.text =DateFile.instance.massageDate[901][2].Split('|')[2];
            this.battleStateText.text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[901][4].Split('|')[0]);
            TipsWindow.instance.SetTips(0, new string[] { this.ShowSkillMassage(1) }, 240, 160f, -10f, tipsW, 100);
            if (!this.battleEnd)
            {
                this.CanSetPower(true);
            }
        }
        // The meters change only if that point did not end the battle: the other side's second
        // meter rises by its entry 206 and the answerer's first falls by its own.
        if (!this.battleEnd)
        {
            this.UpdateVp(true, !isActor, 2, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(emianActorID)][206]));
            this.UpdateVp(true, isActor, 1, -int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(mianActorID)][206]));
        }
    }

    /// <summary>
    /// The side isActor concedes. The other side's two meters fall by twice its entries 206 and
    /// 205, the conceder's rise by twice its own 205 and 206, and the conceder loses three points.
    /// SetBattlerHp then either ends the battle or gives the other side the next question.
    /// </summary>
    public void LoseQusetion(bool isActor)
    {
        if (battleEnd)
        {
            return;
        }
        int mianActorID = DateFile.instance.MianActorID();
        int emianActorID = this.mianEnemyId;

        if (isActor)
        {
            this.CanSetPower(false);
            this.SetQuestionTyp(1);
            this.SetQuestionTyp(3);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[3];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            TipsWindow.instance.SetTips(0, new string[] { this.ShowSkillMassage(3) }, 240, -440f, -10f, tipsW, 100);
        }
        else
        {
            mianActorID = this.mianEnemyId;
            emianActorID = DateFile.instance.MianActorID();
            this.CanSetPower(false);
            this.SetQuestionTyp(1);
            this.SetQuestionTyp(3);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[3];
            TipsWindow.instance.SetTips(0, new string[] { this.ShowSkillMassage(3) }, 240, 160f, -10f, tipsW, 100);
        }
        this.UpdateVp(true, !isActor, 1, -int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(emianActorID)][206]) * 2);
        this.UpdateVp(true, !isActor, 2, -int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(emianActorID)][205]) * 2);
        this.UpdateVp(true, isActor, 1, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(mianActorID)][205]) * 2);
        this.UpdateVp(true, isActor, 2, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(mianActorID)][206]) * 2);

        SetBattlerHp(isActor, 3, true);
    }

    /// <summary>
    /// Opens a new round with isActor as the asker, set up as in the first round.
    /// </summary>
    IEnumerator LoseQusetionDone(bool isActor, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (isActor)
        {
            this.CanSetPower(true);
            this.SetQuestionTyp(0);
            this.SetQuestionTyp(1);
            this.ActorSetQuestion(0);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[0];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.battleStateText.text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[901][3].Split('|')[0]);
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[908][1].Split('|')[0], DateFile.instance.massageDate[908][1].Split('|')[1], false, true);
        }
        else
        {
            this.CanSetPower(false);
            this.SetQuestionTyp(2);
            this.SetQuestionTyp(3);
            this.ActorSetQuestion(-1);
            this.actorBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[4];
            this.enemyBattleTypText.text = DateFile.instance.massageDate[901][2].Split('|')[0];
            this.battleStateText.text = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[901][3].Split('|')[1]);
            YesOrNoWindow.instance.SetYesOrNoWindow(801, DateFile.instance.massageDate[908][1].Split('|')[2], DateFile.instance.massageDate[908][1].Split('|')[3], false, false);
        }
        this.ChooseQuestion(isActor);
        yield break;
    }

    /// <summary>
    /// Takes vlaue points from one side and shows as many pips as remain: pip i is visible while
    /// points exceed i, so 10 - 3 = 7 leaves pips 0–6. The player's total is checked first, a loss
    /// giving end type 1 and the enemy's a win, type 0; otherwise newTrun starts the next round
    /// with the opponent asking after three seconds.
    /// </summary>
    void SetBattlerHp(bool isActor, int vlaue, bool newTrun = false)
    {
        if (vlaue != 0)
        {
            if (isActor)
            {
                this.actorSkillHp -= vlaue;
                for (int i = 0; i < 10; i++)
                {
                    this.actorSkillP[i].gameObject.SetActive(this.actorSkillHp > i);
                    if (this.actorSkillHp > i)
                    {
                        this.actorSkillP[i].GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetEase(Ease.OutBack);
                        this.actorSkillP[i].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
                    }
                }
            }
            else
            {
                this.enemySkillHp -= vlaue;
                for (int i = 0; i < 10; i++)
                {
                    this.enemySkillP[i].gameObject.SetActive(this.enemySkillHp > i);
                    if (this.enemySkillHp > i)
                    {
                        this.enemySkillP[i].GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetEase(Ease.OutBack);
                        this.enemySkillP[i].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
                    }
                }
            }

        }
        if (this.actorSkillHp <= 0)
        {
            battleEnd = true;
            StartCoroutine(BattleEndWindow(1));
        }
        else if (this.enemySkillHp <= 0)
        {
            battleEnd = true;
            StartCoroutine(BattleEndWindow(0));
        }
        else if (newTrun)
        {
            StartCoroutine(this.LoseQusetionDone(!isActor, 3f));
        }
    }
    /// <summary>
    /// The enemy asks: among unused moves it takes its highest value, keeping the random starting
    /// pick if none is above 0. It then bids that value, reshaped by the player's meters.
    /// </summary>
    public IEnumerator EnemySetQusetion(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.battleStateText.text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[901][3].Split('|')[1]);
        List<int> s = new List<int>();
        for (int i = 0; i < 9; i++)
        {
            if (!this.useedSkillIndex.Contains(i))
            {
                s.Add(i);
            }
        }
        int v = 0;
        int skillIndex = s[Random.Range(0, s.Count)];
        for (int i = 0; i < s.Count; i++)
        {
            int ind = s[i];
            if (this.enemySkillBattleValue[ind] > v)
            {
                v = this.enemySkillBattleValue[ind];
                skillIndex = ind;
            }
        }
        ActorSetQuestion(skillIndex, false);
        // With actorVp1 percent odds the bid drops to 50–99%; failing that, with actorVp2 percent
        // odds it rises to 100–149%. Example: 400 with actorVp1 at 30 becomes 200–396 three times
        // in ten.
        if (Random.Range(0, 100) < this.actorVp1)
        {
            v = v * Random.Range(50, 100) / 100;
        }
        else if (Random.Range(0, 100) < this.actorVp2)
        {
            v = v * Random.Range(100, 150) / 100;
        }
        this.questionPowerSlider.value = v;
        this.SetQuestionPower();
        this.UseQusetion(false);
    }
    /// <summary>
    /// The enemy answers if its value for the move reaches the bid; otherwise it counters with v
    /// percent odds and concedes when that roll fails.
    /// </summary>
    IEnumerator EnemyAnswer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        int v = this.enemyVp1;
        // v starts at enemyVp1, plus a bonus when the player bid above its own move value: value
        // 300 and bid 600 add 80 - 40 = 40.
        if (this.questionPower > this.actorSkillBattleValue[this.nowSkillIndex])
        {
            v += Mathf.Max(80 - actorSkillBattleValue[nowSkillIndex] * 80 / this.questionPower, 0);
        }
        if (this.enemySkillBattleValue[this.nowSkillIndex] >= this.questionPower)
        {
            this.AnQusetion(false);
        }
        else if (UnityEngine.Random.Range(0, 100) < v)
        {
            this.ReQusetion(false);
        }
        else
        {
            this.LoseQusetion(false);
        }
        yield break;
    }
    /// <summary>
    /// After a player counter the enemy can only answer, when its value reaches the bid, or
    /// concede.
    /// </summary>
    IEnumerator EnemyReAnswer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (this.enemySkillBattleValue[this.nowSkillIndex] >= this.questionPower)
        {
            this.AnQusetion(false);
        }
        else
        {
            this.LoseQusetion(false);
        }
        yield break;
    }
    /// <summary>
    /// After the player answered, the enemy concedes with enemyVp2 percent odds; otherwise it tries
    /// to raise the bid on the same move.
    /// </summary>
    IEnumerator EnemyAnAnswer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (Random.Range(0, 100) < this.enemyVp2)
        {
            this.LoseQusetion(false);
        }
        else
        {
            int skillValue = this.questionPower;
            int enemyValue = this.enemySkillBattleValue[this.nowSkillIndex];
            // With actorVp2 percent odds the raise adds 50–100% of the enemy value, capped at
            // 1000. Otherwise a raise happens only while the bid is below the enemy value, capped
            // at that value, and in any other case there is none. Example: bid 200, enemy 500 and
            // 70% give 550, capped to 500, which beats 200 and is asked through UseQusetion.
            if (Random.Range(0, 100) < this.actorVp2)
            {
                skillValue = Mathf.Clamp(this.questionPower + enemyValue * Random.Range(50, 101) / 100, 0, 1000);
            }
            else if (this.questionPower < enemyValue)
            {
                skillValue = Mathf.Clamp(this.questionPower + enemyValue * Random.Range(50, 101) / 100, 0, enemyValue);
            }
            else
            {
                skillValue = 0;
            }
            // A raise that does not exceed the current bid counts as conceding.
            if (skillValue > this.questionPower)
            {
                this.questionPowerSlider.value = skillValue;
                this.SetQuestionPower();
                this.UseQusetion(false);
            }
            else
            {
                this.LoseQusetion(false);
            }
        }
        yield break;
    }
    /// <summary>
    /// Builds a tip from piece typ of two pipe lists. Types 0–3 come from UseQusetion, AnQusetion,
    /// ReQusetion and LoseQusetion and insert field 1001 of the current move's skill; 4, the
    /// closing tip, does not.
    /// </summary>
    string ShowSkillMassage(int typ)
    {
        if (typ == 4)
        {
            return string.Format("{0}{1}",DateFile.instance.massageDate[901][5].Split('|')[typ],DateFile.instance.massageDate[908][0].Split('|')[typ]);
        }
        return string.Format("{0}{1}{2}",DateFile.instance.massageDate[901][5].Split('|')[typ],DateFile.instance.skillDate[int.Parse(DateFile.instance.baseSkillDate[this.battleSkillTyp][this.nowSkillIndex+1])][1001],DateFile.instance.massageDate[908][0].Split('|')[typ]);
    }

    /// <summary>
    /// Spends points to reveal a random hidden pool type. Each reveal costs needUseFirst, then the
    /// cost grows by one and the paid total goes to actorUseFirst, which UpdateBattlePlan
    /// subtracts. Example: 5 points pay 1 and then 2, leaving 2, so the third reveal at cost 3 is
    /// refused.
    /// </summary>
    public void ShowSkill()
    {
        if (this.firstLevel < this.needUseFirst)
        {
            return;
        }
        List<int> list = new List<int>();
        for (int i = 0; i < this.skillTypsId.Count; i++)
        {
            // 对应类型未翻开
            if (!this.showSkillTypsId.Contains(this.skillTypsId[i]))
            {
                list.Add(this.skillTypsId[i]);
            }
        }
        if (list.Count <= 0)
        {
            return;
        }
        this.actorUseFirst += this.needUseFirst;
        this.needUseFirst++;
        int skillId = list[Random.Range(0, list.Count)];
        this.showSkillTypsId.Add(skillId);
        this.UpdateSkillTypIcon(false);
        // Refreshing the plan can change who opens, since the reduced firstLevel is compared with
        // enemyplanLevel again.
        this.UpdateBattlePlan();
    }

    /// <summary>
    /// Rebuilds both battler lists and the enemy standing for a new battle. Generated enemies get
    /// ids -11 - i, so the five ids -11..-15 from an earlier battle are removed first.
    /// </summary>
    public void UpdateSkillBattle()
    {
        this.actorUseFirst = 0;
        this.needUseFirst = 1;
        this.RemoveStarIcon();
        DateFile.instance.enemyBattlerIdDate.Clear();
        DateFile.instance.actorBattlerIdDate.Clear();
        DateFile.instance.RemoveActor(new List<int>
        {
            -11,
            -12,
            -13,
            -14,
            -15
        }, true, false);
        List<int> list = new List<int>();
        if (this.mianEnemyIds == null)
        {
            // Without explicit main enemies, team field 1 lists candidates and field 12 "min|max"
            // bounds them: min distinct draws, then each of max - min extra slots filled with 35%
            // odds, and min 0 takes all. Five candidates with "2|4" give two sure members and up
            // to two more; both bounds are capped at the list size, so draws never exhaust it.
            List<string> list2 = new List<string>(DateFile.instance.enemyTeamDate[this.enemyTeamId][1].Split('|'));
            int num = Mathf.Min(list2.Count, int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][12].Split('|')[0]));
            int num2 = Mathf.Min(list2.Count, int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][12].Split('|')[1]));
            if (num != 0)
            {
                for (int i = 0; i < num; i++)
                {
                    int index = Random.Range(0, list2.Count);
                    list.Add(int.Parse(list2[index]));
                    list2.Remove(list2[index]);
                }
                if (num2 > num)
                {
                    for (int i = num2 - num; i > 0; i--)
                    {
                        if (Random.Range(0, 100) < 35)
                        {
                            int index = Random.Range(0, list2.Count);
                            list.Add(int.Parse(list2[index]));
                            list2.Remove(list2[index]);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < list2.Count; i++)
                {
                    list.Add(int.Parse(list2[i]));
                }
            }
        }
        else
        {
            for (int i = 0; i < this.mianEnemyIds.Count; i++)
            {
                list.Add(this.mianEnemyIds[i]);
            }
        }
        // Each nonzero secondary id joins with team field 10 as the percent odds.
        int num3 = int.Parse(DateFile.instance.enemyTeamDate[this.enemyTeamId][10]);
        if (this.otherEnemyIds == null)
        {
            string[] array = DateFile.instance.enemyTeamDate[this.enemyTeamId][2].Split('|');
            for (int i = 0; i < array.Length; i++)
            {
                int num4 = int.Parse(array[i]);
                if (num4 != 0 && Random.Range(0, 100) < num3)
                {
                    list.Add(num4);
                }
            }
        }
        else
        {
            for (int i = 0; i < this.otherEnemyIds.Count; i++)
            {
                int num4 = this.otherEnemyIds[i];
                if (num4 != 0 && Random.Range(0, 100) < num3)
                {
                    list.Add(num4);
                }
            }
        }
        for (int i = 0; i < list.Count; i++)
        {
            int actor = list[i];
            // An id whose field 8 is 1 is used as it is and taken out of the player's five team
            // slots. Other nonzero ids are built from preset data, randomly when the preset's
            // field 8 is a key of enemyRandDate. At most five battlers are kept.
            if (int.Parse(DateFile.instance.GetActorDate(actor, 8, false)) == 1)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (DateFile.instance.acotrTeamDate[j] == actor)
                    {
                        DateFile.instance.acotrTeamDate[j] = -1;
                    }
                }
                DateFile.instance.enemyBattlerIdDate.Add(actor);
            }
            else if (actor != 0)
            {
                if (DateFile.instance.enemyRandDate.ContainsKey(int.Parse(DateFile.instance.presetActorDate[actor][8])))
                {
                    DateFile.instance.enemyBattlerIdDate.Add(DateFile.instance.MakeRandEnemy(actor, -11 - i));
                }
                else
                {
                    DateFile.instance.enemyBattlerIdDate.Add(DateFile.instance.MakeNewActor(actor, int.Parse(DateFile.instance.presetActorDate[actor][7]) == 1, -11 - i, -1, -1, null, null, null, null, 20));
                }
            }
            if (DateFile.instance.enemyBattlerIdDate.Count >= 5)
            {
                break;
            }
        }

        // The player's side is always the five team slots, with -1 marking an empty one.
        for (int i = 0; i < 5; i++)
        {
            DateFile.instance.actorBattlerIdDate.Add(DateFile.instance.acotrTeamDate[i]);
        }

        UpdateBattler();
        int num5 = 0;
        int num6 = 0;
        int[] array2 = new int[2];
        // Smaller teams weigh the leader more: the first battler's stars count times 6 minus the
        // team size. Example: with three enemies, a leader with two type-1 stars gives 6, a second
        // with one type-2 star gives 1 and a third with one type-1 star gives 1, so the standing
        // is |7 - 1| = 6.
        int num7 = 6 - DateFile.instance.enemyBattlerIdDate.Count;
        enemyPlanSize.text = "×" + num7;
        for (int i = 0; i < enemyTeamBattler.Length; i++)
        {
            if (i < DateFile.instance.enemyBattlerIdDate.Count)
            {
                array2 = ActorMenu.instance.SetTeamActorStar(DateFile.instance.enemyBattlerIdDate[i], 3);
                if (array2[1] > 0)
                {
                    if (array2[0] == 1)
                    {
                        num5 += ((((i == 0)) ? (array2[1] * num7) : (array2[1])));
                    }
                    else if (array2[0] == 2)
                    {
                        num6 += ((((i == 0)) ? (array2[1] * num7) : (array2[1])));
                    }
                }
            }
        }
        this.enemyplanLevel = Mathf.Abs(num5 - num6);
        enemyFirstLevel.text = "×" + enemyplanLevel;
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays fixed while the loop
    /// indexes the children.
    /// </summary>
    void RemoveStarIcon()
    {
        for (int i = 0; i < this.enemyPlanHolder.Length; i++)
        {
            for (int j = 0; j < this.enemyPlanHolder[i].childCount; j++)
            {
                Destroy(this.enemyPlanHolder[i].GetChild(j).gameObject);
            }
        }
        for (int i = 0; i < this.actorPlanHolder.Length; i++)
        {
            for (int j = 0; j < this.actorPlanHolder[i].childCount; j++)
            {
                Destroy(this.actorPlanHolder[i].GetChild(j).gameObject);
            }
        }
    }
    /// <summary>
    /// Computes the player's standing as UpdateSkillBattle does, counting only non-negative slots,
    /// and subtracts the reveal costs paid. It then updates the reveal and random-choice buttons
    /// and sets actorFirstTyp by comparing with the enemy's standing.
    /// </summary>
    void UpdateBattlePlan()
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
        int num4 = 6 - num3;
        actorPlanSize.text = "×" + num4;
        for (int i = 0; i < DateFile.instance.actorBattlerIdDate.Count; i++)
        {
            if (DateFile.instance.actorBattlerIdDate[i] >= 0)
            {
                array = ActorMenu.instance.SetTeamActorStar(DateFile.instance.actorBattlerIdDate[i], 3);
                if (array[1] > 0)
                {
                    if (array[0] == 1)
                    {
                        num += ((((i == 0)) ? (array[1] * num4) : (array[1])));
                    }
                    else if (array[0] == 2)
                    {
                        num2 += ((((i == 0)) ? (array[1] * num4) : (array[1])));
                    }
                }
            }
        }
        this.firstLevel = Mathf.Abs(num - num2);
        this.firstLevel -= this.actorUseFirst;
        actorFirstLevel.text = "×" + firstLevel;
        List<int> list3 = new List<int>();
        for (int i = 0; i < this.skillTypsId.Count; i++)
        {
            if (!this.showSkillTypsId.Contains(this.skillTypsId[i]))
            {
                list3.Add(this.skillTypsId[i]);
            }
        }
        // Random choice stays available while any pool type is hidden; the reveal button also
        // needs firstLevel to cover needUseFirst.
        this.randChooseBack.interactable = list3.Count > 0;
        this.useCostBack.interactable = (this.firstLevel >= this.needUseFirst && list3.Count > 0);
        this.useCostText.text = DateFile.instance.SetColoer((list3.Count <= 0) ? 10001 : ((this.firstLevel >= this.needUseFirst) ? 20008 : 20010), "-" + this.needUseFirst);
        // Equal standing means a coin flip, a higher standing means the player opens and a lower
        // one the enemy.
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
    /// Fills portraits, names and star icons: one icon per star is instantiated from the prefab for
    /// that star type, the type minus one indexing actorPlanFeatureStarIcons. Slots without a
    /// battler are hidden.
    /// </summary>
    void UpdateBattler()
    {
        for (int i = 0; i < this.enemyTeamBattler.Length; i++)
        {
            if (i < DateFile.instance.enemyBattlerIdDate.Count)
            {
                int actorId = DateFile.instance.enemyBattlerIdDate[i];
                enemyActorFace[i].SetActorFace(actorId,false);
                enemyTeamBattler[i].transform.Find("StartBattleEnemyNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actorId,false);
                this.enemyTeamBattler[i].SetActive(true);
                //刷新一星到三星
                int[] actorPlanStar = ActorMenu.instance.SetTeamActorStar(DateFile.instance.enemyBattlerIdDate[i], 3);
                if (actorPlanStar[0] > 0)
                {
                    for (int j = 0; j < actorPlanStar[1]; j++)
                    {
                        GameObject plan = Instantiate(ActorMenu.instance.actorPlanFeatureStarIcons[actorPlanStar[0] - 1], Vector3.zero, Quaternion.identity);
                        plan.transform.SetParent(enemyPlanHolder[i],false);
                    }
                }
            }
            else
            {
                this.enemyTeamBattler[i].SetActive(false);
            }
        }
        for (int i = 0; i < DateFile.instance.actorBattlerIdDate.Count; i++)
        {
            int actorId = DateFile.instance.actorBattlerIdDate[i];
            if (actorId >= 0)
            {
                actorActorFace[i].SetActorFace(actorId,false);
                actorTeamBattler[i].transform.Find("StartBattleActorNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actorId,false);
                this.actorTeamBattler[i].SetActive(true);
                //刷新一星到三星
                int[] actorPlanStar = ActorMenu.instance.SetTeamActorStar(actorId, 3);
                if (actorPlanStar[0] > 0)
                {
                    for (int j = 0; j < actorPlanStar[1]; j++)
                    {
                        GameObject plan = Instantiate(ActorMenu.instance.actorPlanFeatureStarIcons[actorPlanStar[0] - 1], Vector3.zero, Quaternion.identity);
                        plan.transform.SetParent(actorPlanHolder[i],false);
                    }
                }
            }
            else
            {
                this.actorTeamBattler[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Experience = (100 + enemy value in the fought type)² / 200, floored at 0, so a value of 300
    /// gives 400² / 200 = 800. When the enemy is at least as strong there, addSkillStudyValue is
    /// raised to at least five per remaining point and a score is added.
    /// </summary>
    private int GetActorExp(int actorId)
    {
        int mianActorID = DateFile.instance.MianActorID();
        int exp = 100;
        int baseSkillId = skillTypsId[0];
        int enemyValue = DateFile.instance.GetActorValue(actorId, 501 + baseSkillId, true);
        exp += enemyValue;
        if (enemyValue >= DateFile.instance.GetActorValue(mianActorID, 501 + baseSkillId, true))
        {
            int num3 = this.actorSkillHp * 5;
            if (num3 > DateFile.instance.addSkillStudyValue)
            {
                DateFile.instance.addSkillStudyValue = num3;
            }
            DateFile.instance.AddActorScore(206, 100);
        }
        exp = exp * exp / 200;
        return Mathf.Max(exp, 0);
    }
}
