/*
 * Shows a full-screen loading window with a random tip or illustrated entry, drives its progress
 * bar, and sequences scene changes behind it. LoadingScene picks what to display and fades the
 * window in. It then starts PasseScene, which only animates the bar, or LoadScene, which starts
 * data loading through coroutines or background threads. On a first entry into scene 1, LoadScene
 * also loads the base tables and sprite sets, then waits on the loadingDate, loadSaveDate and
 * loadingBaseDate flags before loading the scene asynchronously. The ending coroutines reset
 * background music selection, clear isLoading and raise loadingEnd, which Update consumes to hide
 * the window; isLoading makes a second request ignored while one is in progress.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    /// <summary>
    /// Singleton handle assigned in Awake; other code reaches the loader through it.
    /// </summary>
    public static Loading instance;
    public GameObject LoadingWindow;
    /// <summary>
    /// Parent of the graphics that fade out first once the target scene is activated, before the
    /// rest of the window fades.
    /// </summary>
    public GameObject loadingImageBack;
    public Text loadingText;
    public Image loadingBar;
    public Text loadingNameText;
    public Text loadingTipsText;
    public Image loadingImage;
    public Text loadingMassageText;
    /// <summary>
    /// Every component under LoadingWindow, cached once in Awake; the fade loops only act on the
    /// entries that are UI Graphics.
    /// </summary>
    private Component[] loadingCompons;
    /// <summary>
    /// Position in the '|'-separated message list shown by the text-only branch; it wraps to 0
    /// after the last entry so repeated loads cycle through the list.
    /// </summary>
    private int loadingTextIndex = 0;
    /// <summary>
    /// Raised by LoadEnd or PasseEnd from a coroutine and consumed by Update, so the window is
    /// hidden on the next frame rather than inside the coroutine.
    /// </summary>
    private bool loadingEnd = false;
    /// <summary>
    /// Displayed progress in percent; LoadingTimeUpdate clamps the text at 100, and the pre-scene
    /// steps cap it at 99 so the bar never shows completion before the scene is ready.
    /// </summary>
    private float loadingTime = 0f;
    /// <summary>
    /// Target percentage the bar animates toward one point per frame.
    /// </summary>
    private float toLoadingTime = 0f;
    /// <summary>
    /// Set for the whole span from LoadingScene to the end coroutine; while true, further
    /// LoadingScene calls return immediately.
    /// </summary>
    private bool isLoading = false;
    /// <summary>
    /// Save slot id read by the two save-loading threads; it must be set before they start.
    /// </summary>
    private int loadingId = 0;
    /// <summary>
    /// Fake progress fraction used only by PasseScene; it is only ever increased.
    /// </summary>
    private float passTime = 0f;
    /// <summary>
    /// Count of save-loading threads still running; LoadScene sets it to 2 and each thread
    /// decrements it once with Interlocked when done.
    /// </summary>
    private int loadSaveDate = 0;
    /// <summary>
    /// True while the tutorial or new-game coroutine is still building data; LoadScene waits for it
    /// to drop before loading the scene.
    /// </summary>
    private bool loadingDate = false;
    /// <summary>
    /// True while the background thread running LoadBaseDate is still filling tables; that thread
    /// clears it as its last step.
    /// </summary>
    private bool loadingBaseDate = false;
    /// <summary>
    /// Handshake flag for LoadNewGame: it is set true before each NewGame routine starts, and the
    /// wait loop only ends once other code sets this public field back to false.
    /// </summary>
    public bool newGameDate = false;
    /// <summary>
    /// Entry point for a transition. sceneId -1 means no scene change, only a timed bar.
    /// loadingDateId picks a save slot when nonzero. teachingId other than -1 builds a tutorial map
    /// instead. teachingEnd shows the tutorial window before finishing. stopBGM fades the music out
    /// before the switch.
    /// </summary>
    public void LoadingScene(int sceneId, int loadingDateId, bool newGame = false, bool stopBGM = true, int teachingId = -1, bool teachingEnd = false)
    {
        // Reentrancy guard; a call made during an active load is dropped without queuing.
        if (this.isLoading)
        {
            return;
        }
        this.isLoading = true;
        // Both progress values restart at 0, and the bar is redrawn at once so a previous 100% is
        // not shown while the window fades in.
        this.loadingTime = 0f;
        this.toLoadingTime = 0f;
        this.LoadingTimeUpdate();
        // Chooses the display: 20 of 100 rolls show a tip, then a second independent roll shows a
        // plain message 10% of the time, so about 8% overall are plain messages and the remaining
        // 72% show an image entry.
        int num = UnityEngine.Random.Range(0, 100);
        if (num < 20)
        {
            this.loadingImage.gameObject.SetActive(false);
            // With no image, the message text is moved to the centre; the image branch moves it
            // down to -95 to leave room above it.
            this.loadingMassageText.rectTransform.localPosition = new Vector3(0f, 0f, 0f);
            // The tips table is loaded lazily on first use; LoadBaseDate also fills it only when
            // it is still null, so either path can create it first.
            if (DateFile.instance.baseTipsDate == null)
            {
                DateFile.instance.baseTipsDate = new Dictionary<int, Dictionary<int, string>>();
                GetSprites.instance.GetDate("BaseTips_Date", DateFile.instance.baseTipsDate, -1);
            }
            List<int> list = new List<int>(DateFile.instance.baseTipsDate.Keys);
            // A random key from the table; field 0 is shown coloured as a heading and field 99
            // below it after a blank line.
            int num2 = list[UnityEngine.Random.Range(0, list.Count)];
            this.loadingMassageText.text = string.Format("{0}\n\n{1}", DateFile.instance.SetColoer(10002, DateFile.instance.baseTipsDate[num2][0], false), DateFile.instance.baseTipsDate[num2][99]);
        }
        else if (UnityEngine.Random.Range(0, 100) < 10)
        {
            this.loadingImage.gameObject.SetActive(false);
            this.loadingMassageText.rectTransform.localPosition = new Vector3(0f, 0f, 0f);
            // Entry 3 of message row 14 holds several messages separated by '|'; one is shown per
            // call, in order.
            string[] array = DateFile.instance.massageDate[14][3].Split(new char[]
            {
                '|'
            });
            this.loadingMassageText.text = array[this.loadingTextIndex];
            this.loadingTextIndex++;
            if (this.loadingTextIndex >= array.Length)
            {
                this.loadingTextIndex = 0;
            }
        }
        else
        {
            this.loadingImage.gameObject.SetActive(true);
            this.loadingMassageText.rectTransform.localPosition = new Vector3(0f, -95f, 0f);
            // Image mode: loadingImageDate is indexed by a random value in 0..Count-1, so its keys
            // are expected to run contiguously from 0.
            if (DateFile.instance.loadingImageDate == null)
            {
                DateFile.instance.loadingImageDate = new Dictionary<int, Dictionary<int, string>>();
                GetSprites.instance.GetDate("LoadingImage_Date", DateFile.instance.loadingImageDate, -1);
            }
            int num3 = UnityEngine.Random.Range(0, DateFile.instance.loadingImageDate.Count);
            // Field 1 of the chosen row lists candidate ids separated by '|'; one is picked at
            // random and parsed as the id used by the branch below. For example, a field of
            // "3|7|12" yields 3, 7 or 12.
            string[] array2 = DateFile.instance.loadingImageDate[num3][1].Split(new char[]
            {
                '|'
            });
            int num4 = int.Parse(array2[UnityEngine.Random.Range(0, array2.Length)]);
            // Each of the four branches shows a different category. Values of num3 outside 0..3
            // match no branch, so the image and text left from the previous load stay in place.
            if (num3 == 0)
            {
                // The cricket sprite sets 0..36 are loaded here if still missing; LoadScene loads
                // the same set under the same null check, so whichever runs first fills it.
                if (GetSprites.instance.cricketImage == null)
                {
                    GetSprites.instance.cricketImage = new Dictionary<int, Sprite[]>();
                    for (int i = 0; i < 37; i++)
                    {
                        GetSprites.instance.cricketImage.Add(i, Resources.LoadAll<Sprite>("Graphics/Cricket/Cricket_" + i));
                    }
                }
                this.loadingImage.GetComponent<RectTransform>().sizeDelta = new Vector2(220f, 220f);
                if (DateFile.instance.cricketDate == null)
                {
                    DateFile.instance.cricketDate = new Dictionary<int, Dictionary<int, string>>();
                    GetSprites.instance.GetDate("Cricket_Date", DateFile.instance.cricketDate, -1);
                }
                // The picture always comes from sheet 36; field 96 of the cricket row selects the
                // sprite index within that sheet.
                this.loadingImage.sprite = GetSprites.instance.cricketImage[36][int.Parse(DateFile.instance.cricketDate[num4][96])];
                this.loadingMassageText.text = string.Format("{0}{1}\n\n{2}", DateFile.instance.SetColoer(10002, DateFile.instance.cricketDate[num4][0], false), DateFile.instance.massageDate[11][2], DateFile.instance.cricketDate[num4][99]);
            }
            if (num3 == 1)
            {
                // Building icons are loaded from the first sheet only when the list is empty;
                // LoadScene later replaces the list with the full set of nine sheets.
                if (GetSprites.instance.buildingSprites.Count <= 0)
                {
                    GetSprites.instance.buildingSprites = new List<Sprite>(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon"));
                }
                this.loadingImage.GetComponent<RectTransform>().sizeDelta = new Vector2(220f, 220f);
                if (DateFile.instance.basehomePlaceDate == null)
                {
                    DateFile.instance.basehomePlaceDate = new Dictionary<int, Dictionary<int, string>>();
                    GetSprites.instance.GetDate("HomePlace_Date", DateFile.instance.basehomePlaceDate, -1);
                }
                // Field 98 of the home-place row is the index into buildingSprites.
                this.loadingImage.sprite = GetSprites.instance.buildingSprites[int.Parse(DateFile.instance.basehomePlaceDate[num4][98])];
                this.loadingMassageText.text = string.Format("{0}{1}\n\n{2}", DateFile.instance.SetColoer(10002, DateFile.instance.basehomePlaceDate[num4][0], false), DateFile.instance.massageDate[11][2], DateFile.instance.basehomePlaceDate[num4][99]);
            }
            if (num3 == 2)
            {
                if (DateFile.instance.baseSkillDate == null)
                {
                    DateFile.instance.baseSkillDate = new Dictionary<int, Dictionary<int, string>>();
                    GetSprites.instance.GetDate("BaseSkill_Date", DateFile.instance.baseSkillDate, -1);
                }
                // Skill pictures use a wider 375x250 frame than the square 220x220 used for
                // crickets and buildings.
                this.loadingImage.GetComponent<RectTransform>().sizeDelta = new Vector2(375f, 250f);
                this.loadingImage.sprite = GetSprites.instance.skillImage[num4];
                this.loadingMassageText.text = string.Format("{0}{1}\n\n{2}", DateFile.instance.SetColoer(10002, DateFile.instance.baseSkillDate[num4][0], false), DateFile.instance.massageDate[11][2], DateFile.instance.baseSkillDate[num4][99]);
            }
            if (num3 == 3)
            {
                if (DateFile.instance.baseSkillDate == null)
                {
                    DateFile.instance.baseSkillDate = new Dictionary<int, Dictionary<int, string>>();
                    GetSprites.instance.GetDate("BaseSkill_Date", DateFile.instance.baseSkillDate, -1);
                }
                this.loadingImage.GetComponent<RectTransform>().sizeDelta = new Vector2(375f, 250f);
                this.loadingImage.sprite = GetSprites.instance.gongFaImage[num4];
                // This branch reads the same skill table as branch 2, offsetting the id by 101,
                // while its picture comes from gongFaImage at the un-offset id.
                this.loadingMassageText.text = string.Format("{0}{1}\n\n{2}", DateFile.instance.SetColoer(10002, DateFile.instance.baseSkillDate[num4 + 101][0], false), DateFile.instance.massageDate[11][2], DateFile.instance.baseSkillDate[num4 + 101][99]);
            }
        }
        this.LoadingWindow.SetActive(true);
        Component[] array3 = this.loadingCompons;
        // Each graphic is first snapped to fully transparent and then faded to opaque over one
        // second; LoadScene and PasseScene wait one second first, so loading starts once the
        // fade-in is done.
        for (int j = 0; j < array3.Length; j++)
        {
            Component component = array3[j];
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 0f, false);
                (component as Graphic).CrossFadeAlpha(1f, 1f, false);
            }
        }
        // sceneId -1 skips all data loading and runs only the timed bar and fade-out.
        if (sceneId == -1)
        {
            base.StartCoroutine(this.PasseScene(1f, stopBGM));
            return;
        }
        // Entering scene 1 first calls DateFile.NewDate, before any save or new-game data is
        // loaded by the coroutine.
        if (sceneId == 1)
        {
            DateFile.instance.NewDate();
        }
        base.StartCoroutine(this.LoadScene(sceneId, loadingDateId, newGame, stopBGM, teachingId, teachingEnd));
    }
    /// <summary>
    /// Maps loadingTime onto the bar and label. For example, 37.6 gives a fill of 0.376 and the
    /// text "38%". Values over 100 fill the bar fully while the text stays at 100%.
    /// </summary>
    private void LoadingTimeUpdate()
    {
        this.loadingBar.fillAmount = this.loadingTime / 100f;
        this.loadingText.text = Mathf.Min(100f, this.loadingTime).ToString("f0") + "%";
    }
    /// <summary>
    /// Each start method runs its loader on a new background thread, so the main thread keeps
    /// rendering the bar; IsBackground keeps these threads from holding the process open on exit.
    /// </summary>
    private void LoadGameDateStart1()
    {
        Thread thread = new Thread(new ThreadStart(this.LoadingDate1));
        thread.IsBackground = true;
        thread.Start();
    }
    private void LoadGameDateStart2()
    {
        Thread thread = new Thread(new ThreadStart(this.LoadingDate2));
        thread.IsBackground = true;
        thread.Start();
    }
    private void LoadGameBaseDateStart()
    {
        Thread thread = new Thread(new ThreadStart(this.LoadingBaseDate));
        thread.IsBackground = true;
        thread.Start();
    }
    /// <summary>
    /// The locks are static, so each kind of load runs at most once at a time across all Loading
    /// instances, even if threads from two transitions overlap.
    /// </summary>
    private static readonly object lockDate1 = new object();
    private static readonly object lockDate2 = new object();
    private static readonly object lockBaseDate = new object();
    private void LoadingDate1()
    {
        lock (Loading.lockDate1)
        {
            this.LoadDate1();
        }
    }
    private void LoadingDate2()
    {
        lock (Loading.lockDate2)
        {
            this.LoadDate2();
        }
    }
    private void LoadingBaseDate()
    {
        lock (Loading.lockBaseDate)
        {
            this.LoadBaseDate();
        }
    }
    /// <summary>
    /// Reads the first group of save sections for loadingId into DateFile, then runs
    /// FixGongLevelActors once those sections are in place. The decrement comes last, so the wait
    /// loop in LoadScene only sees completion after every section here is loaded.
    /// </summary>
    private void LoadDate1()
    {
        DateFile.instance.LoadDate(SaveDateFile.instance.LoadSaveDate(this.loadingId));
        DateFile.instance.LoadGameSetting(SaveDateFile.instance.LoadGameSetting(this.loadingId));
        DateFile.instance.LoadPlaceShowDate(SaveDateFile.instance.LoadPlaceShowDate(this.loadingId));
        DateFile.instance.LoadPlaceResource(SaveDateFile.instance.LoadResource(this.loadingId));
        DateFile.instance.LoadHomeBuildingDate(SaveDateFile.instance.LoadHomeBuildingDate(this.loadingId));
        DateFile.instance.FixGongLevelActors();
        Interlocked.Decrement(ref this.loadSaveDate);
    }
    /// <summary>
    /// Reads the second group of save sections, covering actor lives and world state, in parallel
    /// with LoadDate1. The two groups write different DateFile sections, and the shared counter
    /// reaches 0 only after both have finished.
    /// </summary>
    private void LoadDate2()
    {
        DateFile.instance.LoadActorLife(SaveDateFile.instance.LoadActorLife(this.loadingId));
        DateFile.instance.LoadWorldDate(SaveDateFile.instance.LoadWorldDate(this.loadingId));
        DateFile.instance.LoadWorldMapState(SaveDateFile.instance.LoadWorldMapState(this.loadingId));
        DateFile.instance.LoadWorldMapWorkState(SaveDateFile.instance.LoadWorldMapWorkState(this.loadingId));
        Interlocked.Decrement(ref this.loadSaveDate);
    }
    /// <summary>
    /// Runs on a background thread. Each table here is replaced with a fresh dictionary and
    /// refilled from its named data file, regardless of what was loaded before.
    /// </summary>
    private void LoadBaseDate()
    {
        DateFile.instance.timeWorkBootyDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("TimeWorkBooty_Date", DateFile.instance.timeWorkBootyDate, -1);
        DateFile.instance.ageDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Age_Date", DateFile.instance.ageDate, -1);
        DateFile.instance.solarTermsDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("SolarTerms_Date", DateFile.instance.solarTermsDate, -1);
        DateFile.instance.trunEventDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("TrunEvent_Date", DateFile.instance.trunEventDate, -1);
        DateFile.instance.actorMassageDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ActorMassage_Date", DateFile.instance.actorMassageDate, -1);
        DateFile.instance.placeWorldDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("PalceWorld_Date", DateFile.instance.placeWorldDate, -1);
        DateFile.instance.partWorldMapDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("PartWorldMap_Date", DateFile.instance.partWorldMapDate, -1);
        DateFile.instance.allWorldDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("AllWorldMap_Date", DateFile.instance.allWorldDate, -1);
        DateFile.instance.resourceDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Resource_Date", DateFile.instance.resourceDate, -1);
        DateFile.instance.poisonDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Poison_Date", DateFile.instance.poisonDate, -1);
        DateFile.instance.actorAttrDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ActorAttr_Date", DateFile.instance.actorAttrDate, -1);
        DateFile.instance.presetGangDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("PresetGang_Date", DateFile.instance.presetGangDate, -1);
        DateFile.instance.presetGangGroupDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("GangGroup_Date", DateFile.instance.presetGangGroupDate, -1);
        DateFile.instance.presetGangGroupDateValue = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("GangGroupValue_Date", DateFile.instance.presetGangGroupDateValue, -1);
        DateFile.instance.presetActorDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("PresetActor_Date", DateFile.instance.presetActorDate, -1);
        DateFile.instance.actorFeaturesDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ActorFeature_Date", DateFile.instance.actorFeaturesDate, -1);
        DateFile.instance.talkDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Talk_Date", DateFile.instance.talkDate, -1);
        DateFile.instance.generationDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Generation_Date", DateFile.instance.generationDate, -1);
        DateFile.instance.skillDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Skill_Date", DateFile.instance.skillDate, -1);
        DateFile.instance.baseStoryDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Story_Date", DateFile.instance.baseStoryDate, -1);
        DateFile.instance.storyTerrain = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("StoryTerrain_Date", DateFile.instance.storyTerrain, -1);
        DateFile.instance.storyEventDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("StoryEvent_Date", DateFile.instance.storyEventDate, -1);
        DateFile.instance.storyShopDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("StoryShop_Date", DateFile.instance.storyShopDate, -1);
        DateFile.instance.enemyTeamDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("EnemyTeam_Date", DateFile.instance.enemyTeamDate, -1);
        DateFile.instance.battleTypDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("BattleTyp_Date", DateFile.instance.battleTypDate, -1);
        DateFile.instance.attackTypDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("AttackTyp_Date", DateFile.instance.attackTypDate, -1);
        DateFile.instance.bodyInjuryDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Body_Date", DateFile.instance.bodyInjuryDate, -1);
        DateFile.instance.injuryDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Injury_Date", DateFile.instance.injuryDate, -1);
        DateFile.instance.battleRatedDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("BattleRated_Date", DateFile.instance.battleRatedDate, -1);
        DateFile.instance.abilityDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Ability_Date", DateFile.instance.abilityDate, -1);
        DateFile.instance.homeTypDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("HomeTyp_Date", DateFile.instance.homeTypDate, -1);
        DateFile.instance.eventDate = new Dictionary<int, Dictionary<int, string>>();
        // Event_Date is read with 0 as the last argument, while every other table here passes -1.
        GetSprites.instance.GetDate("Event_Date", DateFile.instance.eventDate, 0);
        DateFile.instance.moodTypDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("MoodTyp_Date", DateFile.instance.moodTypDate, -1);
        DateFile.instance.studyDiskDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("StudyDisk_Date", DateFile.instance.studyDiskDate, -1);
        DateFile.instance.readBookDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ReadBook_Date", DateFile.instance.readBookDate, -1);
        DateFile.instance.makeItemDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("MakeItem_Date", DateFile.instance.makeItemDate, -1);
        DateFile.instance.changeEquipDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ChangeEquip_Date", DateFile.instance.changeEquipDate, -1);
        DateFile.instance.homeShopEventTypDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("HomeShopEventTyp_Date", DateFile.instance.homeShopEventTypDate, -1);
        DateFile.instance.homeShopEventDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("HomeShopEvent_Date", DateFile.instance.homeShopEventDate, -1);
        DateFile.instance.cricketPlaceDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("CricketPlace_Date", DateFile.instance.cricketPlaceDate, -1);
        DateFile.instance.cricketBattleDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("CricketBattle_Date", DateFile.instance.cricketBattleDate, -1);
        DateFile.instance.goodnessDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Goodness_Date", DateFile.instance.goodnessDate, -1);
        DateFile.instance.identityDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Identity_Date", DateFile.instance.identityDate, -1);
        DateFile.instance.battleStateDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("BattleState_Date", DateFile.instance.battleStateDate, -1);
        DateFile.instance.buffAttrDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("BuffAttr_Date", DateFile.instance.buffAttrDate, -1);
        DateFile.instance.aiShopingDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("AIShoping_Date", DateFile.instance.aiShopingDate, -1);
        DateFile.instance.gangEquipDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("GangEquip_Date", DateFile.instance.gangEquipDate, -1);
        DateFile.instance.actorSurnameDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ActorSurname_Date", DateFile.instance.actorSurnameDate, -1);
        DateFile.instance.actorNameDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ActorName_Date", DateFile.instance.actorNameDate, -1);
        DateFile.instance.tipsMassageDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("TipsMassage_Date", DateFile.instance.tipsMassageDate, -1);
        DateFile.instance.qiValueStateDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("QiValueState_Date", DateFile.instance.qiValueStateDate, -1);
        DateFile.instance.battleMapDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("BattleMap_Date", DateFile.instance.battleMapDate, -1);
        DateFile.instance.gongFaFPowerDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("GongFaFPower_Date", DateFile.instance.gongFaFPowerDate, -1);
        DateFile.instance.baseMissionDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("BaseMission_Date", DateFile.instance.baseMissionDate, -1);
        DateFile.instance.enemyRandDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("EnemyRand_Date", DateFile.instance.enemyRandDate, -1);
        DateFile.instance.itemPowerDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ItemPower_Date", DateFile.instance.itemPowerDate, -1);
        DateFile.instance.gameLevelDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("GameLevel_Date", DateFile.instance.gameLevelDate, -1);
        DateFile.instance.teachingDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Teaching_Date", DateFile.instance.teachingDate, -1);
        DateFile.instance.scoreBootyDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ScoreBooty_Date", DateFile.instance.scoreBootyDate, -1);
        DateFile.instance.scoreValueDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("ScoreValue_Date", DateFile.instance.scoreValueDate, -1);
        DateFile.instance.actorFameDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Fame_Date", DateFile.instance.actorFameDate, -1);
        // These five tables may already exist because LoadingScene creates them lazily for the
        // loading display; they are only built here when still null.
        if (DateFile.instance.baseSkillDate == null)
        {
            DateFile.instance.baseSkillDate = new Dictionary<int, Dictionary<int, string>>();
            GetSprites.instance.GetDate("BaseSkill_Date", DateFile.instance.baseSkillDate, -1);
        }
        if (DateFile.instance.baseTipsDate == null)
        {
            DateFile.instance.baseTipsDate = new Dictionary<int, Dictionary<int, string>>();
            GetSprites.instance.GetDate("BaseTips_Date", DateFile.instance.baseTipsDate, -1);
        }
        if (DateFile.instance.loadingImageDate == null)
        {
            DateFile.instance.loadingImageDate = new Dictionary<int, Dictionary<int, string>>();
            GetSprites.instance.GetDate("LoadingImage_Date", DateFile.instance.loadingImageDate, -1);
        }
        if (DateFile.instance.basehomePlaceDate == null)
        {
            DateFile.instance.basehomePlaceDate = new Dictionary<int, Dictionary<int, string>>();
            GetSprites.instance.GetDate("HomePlace_Date", DateFile.instance.basehomePlaceDate, -1);
        }
        if (DateFile.instance.cricketDate == null)
        {
            DateFile.instance.cricketDate = new Dictionary<int, Dictionary<int, string>>();
            GetSprites.instance.GetDate("Cricket_Date", DateFile.instance.cricketDate, -1);
        }
        // Rows from GongFaOtherFPower_Date are merged into gongFaFPowerDate. Dictionary.Add throws
        // on a key that already exists, so the two files must not share keys.
        Dictionary<int, Dictionary<int, string>> dictionary = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("GongFaOtherFPower_Date", dictionary, -1);
        List<int> list = new List<int>(dictionary.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i];
            DateFile.instance.gongFaFPowerDate.Add(key, dictionary[key]);
        }
        // These two calls run after all tables above are filled, since they derive data from what
        // has been loaded.
        DateFile.instance.SetActorNameDate();
        DateFile.instance.GetFaceColor();
        // Fixed table of 14 ids, each mapped to a pair of flags; 304 uses the default array, so
        // both of its flags are false.
        DateFile.instance.socialOnly = new Dictionary<int, bool[]>
        {
            {
                301,
                new bool[]
                {
                    false,
                    true
                }
            },
            {
                302,
                new bool[]
                {
                    true,
                    true
                }
            },
            {
                303,
                new bool[]
                {
                    true,
                    false
                }
            },
            {
                304,
                new bool[2]
            },
            {
                305,
                new bool[]
                {
                    true,
                    false
                }
            },
            {
                306,
                new bool[]
                {
                    false,
                    true
                }
            },
            {
                307,
                new bool[]
                {
                    true,
                    false
                }
            },
            {
                308,
                new bool[]
                {
                    false,
                    true
                }
            },
            {
                309,
                new bool[]
                {
                    false,
                    true
                }
            },
            {
                310,
                new bool[]
                {
                    true,
                    false
                }
            },
            {
                311,
                new bool[]
                {
                    true,
                    false
                }
            },
            {
                312,
                new bool[]
                {
                    true,
                    false
                }
            },
            {
                401,
                new bool[]
                {
                    true,
                    false
                }
            },
            {
                402,
                new bool[]
                {
                    true,
                    false
                }
            }
        };
        // The skill and item tables are the last two loaded before the flag is cleared.
        DateFile.instance.gongFaDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("GongFa_Date", DateFile.instance.gongFaDate, -1);
        DateFile.instance.presetitemDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("Item_Date", DateFile.instance.presetitemDate, -1);
        // Cleared last, so LoadScene's wait loop cannot pass until every table above has been
        // assigned.
        this.loadingBaseDate = false;
    }
    /// <summary>
    /// Builds a new world as a sequence of steps with short pauses between them. The two NewGame
    /// routines are awaited through the newGameDate handshake, so each finishes before the next
    /// step. The new world and settings are saved before loadingDate is released.
    /// </summary>
    private IEnumerator LoadNewGame()
    {
        yield return new WaitForSeconds(1f);
        DateFile.instance.NewGameDate();
        yield return new WaitForSeconds(0.2f);
        // Raised before the routine starts, so the wait below cannot pass early.
        this.newGameDate = true;
        base.StartCoroutine(NewGame.instance.MakeNewGameMianActor());
        while (this.newGameDate)
        {
            yield return DateFile.instance.waitForFrame;
        }
        yield return new WaitForSeconds(0.2f);
        this.newGameDate = true;
        base.StartCoroutine(NewGame.instance.SetNewGameDate());
        while (this.newGameDate)
        {
            yield return DateFile.instance.waitForFrame;
        }
        yield return new WaitForSeconds(0.2f);
        DateFile.instance.MakeHomeMapDate();
        yield return new WaitForSeconds(0.2f);
        SaveDateFile.instance.SaveNewWorldDate();
        SaveDateFile.instance.SaveNewGameSetting();
        // Releases LoadScene's wait loop only after the new world has been saved.
        this.loadingDate = false;
        yield break;
    }
    /// <summary>
    /// Waits one second, then builds the tutorial map; the first argument is passed through
    /// unchanged. Clearing loadingDate lets LoadScene continue.
    /// </summary>
    private IEnumerator LoadGameTeaching(int teachingId)
    {
        yield return new WaitForSeconds(1f);
        MainMenu.instance.MakeTeachingMap(16, teachingId);
        this.loadingDate = false;
        yield break;
    }
    /// <summary>
    /// Main transition sequence. It waits one second for the fade-in, then starts the data source.
    /// On a first entry into scene 1 it loads the base tables and sprites. It waits for every
    /// loader, loads the scene while holding back activation, fills the bar to 100, and fades the
    /// window out in two stages.
    /// </summary>
    private IEnumerator LoadScene(int sceneId, int loadingDateId, bool newGame, bool stopBGM, int teachingId, bool teachingEnd)
    {
        yield return new WaitForSeconds(1f);
        // Only one data source starts: a tutorial id takes precedence over newGame, which takes
        // precedence over a save slot. With none of them, no loader flag is raised and the wait
        // loop below passes at once.
        if (teachingId != -1)
        {
            this.loadingDate = true;
            base.StartCoroutine(this.LoadGameTeaching(teachingId));
        }
        else if (newGame)
        {
            this.loadingDate = true;
            base.StartCoroutine(this.LoadNewGame());
        }
        else if (loadingDateId != 0)
        {
            // The counter is set to 2 before either thread starts, matching the one decrement each
            // thread makes, so the wait loop cannot see 0 before both threads are running.
            this.loadSaveDate = 2;
            this.loadingId = loadingDateId;
            this.LoadGameDateStart1();
            this.LoadGameDateStart2();
        }
        // Heavy one-time loading runs only when DateFile.instance.openGame is false and the target
        // is scene 1. The base tables load on a thread while this coroutine loads sprite sets on
        // the main thread.
        if (!DateFile.instance.openGame && sceneId == 1)
        {
            this.loadingBaseDate = true;
            this.LoadGameBaseDateStart();
            // Each stage bumps the bar by one point, capped at 99, and yields a frame, so the
            // window redraws between the long blocking Resources.LoadAll calls.
            this.loadingTime = Mathf.Min(99f, this.loadingTime + 1f);
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
            GetSprites.instance.trunEventImage = Resources.LoadAll<Sprite>("Graphics/TrunEventImage");
            GetSprites.instance.readStateIcon = Resources.LoadAll<Sprite>("Graphics/HomeMap/ReadBookIcon");
            GetSprites.instance.studyStateImage = Resources.LoadAll<Sprite>("Graphics/HomeMap/StudyStateImage");
            GetSprites.instance.bookPageIcon = Resources.LoadAll<Sprite>("Graphics/HomeMap/StudyBookPage");
            GetSprites.instance.storyPlaceIcon = Resources.LoadAll<Sprite>("Graphics/StoryMap/StoryPlaceIcon");
            GetSprites.instance.itemSprites = Resources.LoadAll<Sprite>("Graphics/ItemIcon/ItemIcon");
            GetSprites.instance.itemBackSprites = Resources.LoadAll<Sprite>("Graphics/ItemIcon/ItemIconBack");
            GetSprites.instance.gongFaSprites = Resources.LoadAll<Sprite>("Graphics/GongFaImage/GongFaIcon");
            GetSprites.instance.gongFaCostSprites = Resources.LoadAll<Sprite>("Graphics/GongFaImage/GongFaCostIcon");
            GetSprites.instance.homeMapSprites = Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeMapBack");
            GetSprites.instance.storyMapTerrain = Resources.LoadAll<Sprite>("Graphics/StoryMap/StoryTerrain");
            GetSprites.instance.storyMapBase = Resources.LoadAll<Sprite>("Graphics/StoryMap/StoryMapBase");
            GetSprites.instance.storyMapArrow = Resources.LoadAll<Sprite>("Graphics/StoryMap/StoryMapArrow");
            GetSprites.instance.mapPlaceIcon = Resources.LoadAll<Sprite>("Graphics/NewGame/CityIcon");
            GetSprites.instance.baseSkillIcon = Resources.LoadAll<Sprite>("Graphics/SkillImage/AllSkillIcon");
            GetSprites.instance.homeTypIcon = Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeMapTypIcon");
            GetSprites.instance.cricketPlaceImage = Resources.LoadAll<Sprite>("Graphics/Cricket/CricketPlaceImage");
            GetSprites.instance.cricketBox = Resources.LoadAll<Sprite>("Graphics/Cricket/CricketBox");
            GetSprites.instance.attSprites = Resources.LoadAll<Sprite>("Graphics/AttIcons");
            GetSprites.instance.injuryIcon = Resources.LoadAll<Sprite>("Graphics/InjuryIcons");
            GetSprites.instance.featureStarIcon = Resources.LoadAll<Sprite>("Graphics/FeatureStarIcon");
            GetSprites.instance.battleTypSprite = Resources.LoadAll<Sprite>("Graphics/BattleTypText");
            GetSprites.instance.battleEndTypImage = Resources.LoadAll<Sprite>("Graphics/BattleEndTyp");
            GetSprites.instance.battleTeamActionIcon = Resources.LoadAll<Sprite>("Graphics/BattleTeamActionIcon");
            GetSprites.instance.battleFristSprite = Resources.LoadAll<Sprite>("Graphics/BattleFirstText");
            this.loadingTime = Mathf.Min(99f, this.loadingTime + 1f);
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
            // The list is rebuilt from the base sheet plus sheets _1 to _8 in order, so an index
            // into buildingSprites counts across all nine sheets in that order.
            GetSprites.instance.buildingSprites.Clear();
            GetSprites.instance.buildingSprites = new List<Sprite>(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon"));
            GetSprites.instance.buildingSprites.AddRange(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon_1"));
            GetSprites.instance.buildingSprites.AddRange(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon_2"));
            GetSprites.instance.buildingSprites.AddRange(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon_3"));
            GetSprites.instance.buildingSprites.AddRange(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon_4"));
            GetSprites.instance.buildingSprites.AddRange(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon_5"));
            GetSprites.instance.buildingSprites.AddRange(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon_6"));
            GetSprites.instance.buildingSprites.AddRange(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon_7"));
            GetSprites.instance.buildingSprites.AddRange(Resources.LoadAll<Sprite>("Graphics/HomeMap/HomeBuildingIcon_8"));
            if (GetSprites.instance.cricketImage == null)
            {
                this.loadingTime = Mathf.Min(99f, this.loadingTime + 1f);
                this.LoadingTimeUpdate();
                yield return DateFile.instance.waitForFrame;
                GetSprites.instance.cricketImage = new Dictionary<int, Sprite[]>();
                for (int i = 0; i < 37; i++)
                {
                    GetSprites.instance.cricketImage.Add(i, Resources.LoadAll<Sprite>("Graphics/Cricket/Cricket_" + i));
                }
            }
            this.loadingTime = Mathf.Min(99f, this.loadingTime + 1f);
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
            // World-map backgrounds are loaded for ids 0..54, each keyed by its number.
            GetSprites.instance.placeBack = new Dictionary<int, Sprite[]>();
            for (int i = 0; i < 55; i++)
            {
                GetSprites.instance.placeBack.Add(i, Resources.LoadAll<Sprite>("Graphics/WorldMap/MianMapBack_" + i));
            }
            this.loadingTime = Mathf.Min(99f, this.loadingTime + 1f);
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
            // The face table must be loaded before the loops below, since its rows give the number
            // of sprite sheets to load.
            GetSprites.instance.actorFaceDate = new Dictionary<int, Dictionary<int, string>>();
            GetSprites.instance.GetDate("ActorFace_Date", GetSprites.instance.actorFaceDate, -1);
            this.loadingTime = Mathf.Min(99f, this.loadingTime + 1f);
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
            GetSprites.instance.actorFace = new Dictionary<int, Dictionary<int, List<Sprite[]>>>();
            GetSprites.instance.actorFaceSmall = new Dictionary<int, Dictionary<int, List<Sprite[]>>>();
            // For each face row in key order, field 99 gives the number of variants j. For each of
            // 14 parts k, the field numbered k gives the number of sheets l to concatenate. For
            // example, if field 99 is 2 and field 3 is 4, part 3 of each variant joins sheets
            // ActorFace_i_j_3_0 to _3. Paths and result keys use the position i, not the row key.
            List<int> faceDateList = new List<int>(GetSprites.instance.actorFaceDate.Keys);
            for (int i = 0; i < faceDateList.Count; i++)
            {
                Dictionary<int, List<Sprite[]>> dictionary = new Dictionary<int, List<Sprite[]>>();
                Dictionary<int, List<Sprite[]>> dictionary2 = new Dictionary<int, List<Sprite[]>>();
                int num = int.Parse(GetSprites.instance.actorFaceDate[faceDateList[i]][99]);
                for (int j = 0; j < num; j++)
                {
                    dictionary.Add(j, new List<Sprite[]>());
                    dictionary2.Add(j, new List<Sprite[]>());
                    for (int k = 0; k < 14; k++)
                    {
                        List<Sprite> list = new List<Sprite>();
                        List<Sprite> list2 = new List<Sprite>();
                        int num2 = int.Parse(GetSprites.instance.actorFaceDate[faceDateList[i]][k]);
                        for (int l = 0; l < num2; l++)
                        {
                            Sprite[] array = Resources.LoadAll<Sprite>(string.Concat(new object[]
                            {
                                "Graphics/ActorFace/ActorFace_",
                                i,
                                "_",
                                j,
                                "_",
                                k,
                                "_",
                                l
                            }));
                            Sprite[] array2 = Resources.LoadAll<Sprite>(string.Concat(new object[]
                            {
                                "Graphics/ActorFaceSmall/ActorFace_",
                                i,
                                "_",
                                j,
                                "_",
                                k,
                                "_",
                                l
                            }));
                            // Full-size and small sheets are appended in step using the full-size
                            // sheet's length, keeping the same indices in both lists.
                            for (int m = 0; m < array.Length; m++)
                            {
                                list.Add(array[m]);
                                list2.Add(array2[m]);
                            }
                        }
                        dictionary[j].Add(list.ToArray());
                        dictionary2[j].Add(list2.ToArray());
                    }
                }
                GetSprites.instance.actorFace.Add(i, dictionary);
                GetSprites.instance.actorFaceSmall.Add(i, dictionary2);
            }
            this.loadingTime = Mathf.Min(99f, this.loadingTime + 1f);
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
            GetSprites.instance.childFace = new Dictionary<int, Dictionary<int, Sprite[]>>();
            GetSprites.instance.childFaceSmall = new Dictionary<int, Dictionary<int, Sprite[]>>();
            // Child faces use the same row order, with field 98 giving the number of child sheets
            // loaded for each row at both sizes.
            for (int i = 0; i < faceDateList.Count; i++)
            {
                Dictionary<int, Sprite[]> dictionary3 = new Dictionary<int, Sprite[]>();
                Dictionary<int, Sprite[]> dictionary4 = new Dictionary<int, Sprite[]>();
                int num3 = int.Parse(GetSprites.instance.actorFaceDate[faceDateList[i]][98]);
                for (int m = 0; m < num3; m++)
                {
                    dictionary3.Add(m, Resources.LoadAll<Sprite>(string.Concat(new object[]
                    {
                        "Graphics/ActorFace/ChildFace_",
                        i,
                        "_",
                        m
                    })));
                    dictionary4.Add(m, Resources.LoadAll<Sprite>(string.Concat(new object[]
                    {
                        "Graphics/ActorFaceSmall/ChildFace_",
                        i,
                        "_",
                        m
                    })));
                }
                GetSprites.instance.childFace.Add(i, dictionary3);
                GetSprites.instance.childFaceSmall.Add(i, dictionary4);
            }
            this.loadingTime = Mathf.Min(99f, this.loadingTime + 1f);
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
        }
        // Waits for every loader started above: the tutorial or new-game coroutine, both save
        // threads and the base-table thread. The bar creeps 0.05 points per frame meanwhile, so 20
        // frames add one percent, capped at 99.
        while (this.loadingDate || this.loadSaveDate > 0 || this.loadingBaseDate)
        {
            this.loadingTime = Mathf.Min(99f, this.loadingTime + 0.05f);
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
        }
        // With allowSceneActivation false, Unity stops reporting progress at 0.9 and does not
        // switch scenes until activation is allowed, which is why the loop below stops at 0.9.
        AsyncOperation loadSceneAsync = SceneManager.LoadSceneAsync(sceneId);
        loadSceneAsync.allowSceneActivation = false;
        // The random seed is set after all data has loaded and before the new scene activates,
        // with newGame passed through.
        DateFile.instance.SetRandSeed(newGame);
        while (loadSceneAsync.progress < 0.9f)
        {
            // The bar chases the real progress one point per frame. For example, a progress of
            // 0.45 sets the target to 45, and the bar steps up one point each frame until it
            // reaches 45.
            this.toLoadingTime = loadSceneAsync.progress * 100f;
            while (this.loadingTime < this.toLoadingTime)
            {
                this.loadingTime += 1f;
                this.LoadingTimeUpdate();
                yield return DateFile.instance.waitForFrame;
            }
            yield return DateFile.instance.waitForFrame;
        }
        // After the 0.9 cutoff the bar is walked up to 100 one point per frame before the scene
        // switch.
        this.toLoadingTime = 100f;
        while (this.loadingTime < this.toLoadingTime)
        {
            this.loadingTime += 1f;
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
        }
        if (stopBGM)
        {
            // When stopBGM is set, music fade-out starts and this waits one second before
            // activating the scene.
            DateFile.instance.SystemAudioStop(2f);
            yield return new WaitForSeconds(1f);
        }
        loadSceneAsync.allowSceneActivation = true;
        // The back panel's graphics fade out over one second first; after three seconds the whole
        // window fades. Components are looked up afresh here, so this uses the back panel's
        // current children rather than the list cached in Awake.
        Component[] backCompons = this.loadingImageBack.GetComponentsInChildren<Component>();
        for (int j = 0; j < backCompons.Length; j++)
        {
            Component component = backCompons[j];
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 1f, false);
            }
        }
        yield return new WaitForSeconds(3f);
        Component[] windowCompons = this.loadingCompons;
        for (int j = 0; j < windowCompons.Length; j++)
        {
            Component component = windowCompons[j];
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 1f, false);
            }
        }
        // At the end of a tutorial the start mask is hidden and the tutorial window is shown, with
        // one more second before finishing.
        if (teachingEnd)
        {
            MainMenu.instance.HidStartMask();
            MainMenu.instance.ShowTeachingWindow();
            yield return new WaitForSeconds(1f);
        }
        base.StartCoroutine(this.LoadEnd(sceneId, newGame));
        yield break;
    }
    /// <summary>
    /// Runs after the window fade. Resetting both BGM selectors to -1 lets the place music be
    /// chosen again. Scene 3 picks music from the current part and place; a new game raises event
    /// 1001 once. isLoading is cleared last, so a new load cannot start during these steps.
    /// </summary>
    private IEnumerator LoadEnd(int sceneId, bool newGame)
    {
        yield return new WaitForSeconds(1f);
        DateFile.instance.setBgmTyp = -1;
        DateFile.instance.setBgmIndex = -1;
        if (sceneId == 3)
        {
            DateFile.instance.UpdatePlaceBgm(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
        }
        if (newGame)
        {
            DateFile.instance.SetEvent(new int[]
            {
                0,
                -1,
                1001
            }, true, true);
        }
        yield return new WaitForSeconds(0.5f);
        this.isLoading = false;
        this.loadingEnd = true;
        yield break;
    }
    /// <summary>
    /// Transition without a scene change: the bar advances in steps of 0.02 toward a 0.9 fraction,
    /// then runs to 100, with the same music stop and two-stage fade as LoadScene. Starting from 0,
    /// about 45 steps reach 0.9, and the bar climbs one point per frame to each target.
    /// </summary>
    private IEnumerator PasseScene(float passeWaitTime, bool stopBGM)
    {
        yield return new WaitForSeconds(passeWaitTime);
        while (this.passTime < 0.9f)
        {
            this.passTime += 0.02f;
            this.toLoadingTime = this.passTime * 100f;
            while (this.loadingTime < this.toLoadingTime)
            {
                this.loadingTime += 1f;
                this.LoadingTimeUpdate();
                yield return DateFile.instance.waitForFrame;
            }
            yield return DateFile.instance.waitForFrame;
        }
        this.toLoadingTime = 100f;
        while (this.loadingTime < this.toLoadingTime)
        {
            this.loadingTime += 1f;
            this.LoadingTimeUpdate();
            yield return DateFile.instance.waitForFrame;
        }
        if (stopBGM)
        {
            DateFile.instance.SystemAudioStop(2f);
            yield return new WaitForSeconds(1f);
        }
        Component[] array = this.loadingImageBack.GetComponentsInChildren<Component>();
        for (int i = 0; i < array.Length; i++)
        {
            Component component = array[i];
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 1f, false);
            }
        }
        yield return new WaitForSeconds(3f);
        Component[] array2 = this.loadingCompons;
        for (int i = 0; i < array2.Length; i++)
        {
            Component component = array2[i];
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 1f, false);
            }
        }
        base.StartCoroutine(this.PasseEnd());
        yield break;
    }
    /// <summary>
    /// Finishes a PasseScene. It resets the BGM selectors, picks place music for the current
    /// location, and calls ChangeMoveNeed with the world map's current values, then frees the
    /// loader half a second later.
    /// </summary>
    private IEnumerator PasseEnd()
    {
        yield return new WaitForSeconds(1f);
        DateFile.instance.setBgmTyp = -1;
        DateFile.instance.setBgmIndex = -1;
        DateFile.instance.UpdatePlaceBgm(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
        WorldMapSystem.instance.ChangeMoveNeed(WorldMapSystem.instance.moveNoNeed, WorldMapSystem.instance.moveNeed, false);
        yield return new WaitForSeconds(0.5f);
        this.isLoading = false;
        this.loadingEnd = true;
        yield break;
    }
    /// <summary>
    /// Only deactivates the window; its graphics were already faded to transparent by the ending
    /// coroutine.
    /// </summary>
    private void CloseWindow()
    {
        this.LoadingWindow.SetActive(false);
    }
    /// <summary>
    /// Caches the window's components once and sets every graphic transparent at once, so the first
    /// LoadingScene fade-in starts from invisible. Graphics added to the window later are not in
    /// the cache and are not faded.
    /// </summary>
    private void Awake()
    {
        Loading.instance = this;
        this.loadingCompons = this.LoadingWindow.GetComponentsInChildren<Component>();
        Component[] array = this.loadingCompons;
        for (int i = 0; i < array.Length; i++)
        {
            Component component = array[i];
            if (component is Graphic)
            {
                (component as Graphic).CrossFadeAlpha(0f, 0f, false);
            }
        }
        this.LoadingWindow.SetActive(false);
    }
    /// <summary>
    /// Resets the time scale to 1, so WaitForSeconds in the loading coroutines runs at normal
    /// speed. Message row 14 entry 4 holds two '|'-separated parts: the first fills the name label
    /// and the second the tips label.
    /// </summary>
    private void Start()
    {
        Time.timeScale = 1f;
        this.loadingNameText.text = DateFile.instance.massageDate[14][4].Split(new char[]
        {
            '|'
        })[0];
        this.loadingTipsText.text = DateFile.instance.massageDate[14][4].Split(new char[]
        {
            '|'
        })[1];
    }
    /// <summary>
    /// The loadingEnd flag is cleared before closing, so the window is hidden only once per
    /// finished load.
    /// </summary>
    private void Update()
    {
        if (this.loadingEnd)
        {
            this.loadingEnd = false;
            this.CloseWindow();
        }
    }
}
