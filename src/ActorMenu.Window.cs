/*
 * Opens and closes the actor menu, runs the yes/no prompts for changing the selected actor's place
 * in the family, and supplies the color helpers used by its stat text. ShowActorMenu builds the
 * list of actor ids to show and closes the story windows. It then starts ActorMenuOpend, which
 * waits, resets the tab and panel visibility and hands that list to SetActorList. CloseActorMenu
 * does the reverse: it hides the menu after tearing down the list, injury, item and equipment
 * views. Each Set* method opens a prompt whose text comes from a '|'-split message string, and the
 * matching action method applies the change and closes the menu. The Color* helpers turn numbers
 * into color strings or colored labels through fixed threshold ladders.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public partial class ActorMenu : MonoBehaviour
{
    /// <summary>
    /// Static handle to this menu, through which callers reach it as ActorMenu.instance.
    /// </summary>
    public static ActorMenu instance;
    public UnityEngine.UI.Text actorMenuToggleNameText;
    public Transform actorMenuToggleName;
    public Transform actorToggleLine;
    private int[] equipBase0;
    private int[] equipBase1;
    private int[] equipBase2;
    private int[] equipBase3;
    private int[] equipBase4;
    public UnityEngine.GameObject actorFameName;
    public UnityEngine.GameObject samsaraFameName;
    public UnityEngine.GameObject peopleFameName;
    public UnityEngine.GameObject actorMenu;
    public UnityEngine.UI.Toggle actorTeamToggle;
    public UnityEngine.UI.Toggle actorAttrToggle;
    public UnityEngine.UI.Toggle actorEquipToggle;
    public UnityEngine.UI.Toggle actorPeopleToggle;
    public UnityEngine.UI.Toggle actorGongFaToggle;
    public UnityEngine.UI.Toggle actorMassageToggle;
    public UnityEngine.GameObject closeButton;
    public UnityEngine.GameObject setNewMianActorButton;
    public UnityEngine.GameObject actorBackButton;
    public UnityEngine.GameObject releaseActorButton;
    public UnityEngine.GameObject actorTalkButton;
    public ActorFace[] teamActorFace;
    public UnityEngine.GameObject[] teamManages;
    public UnityEngine.UI.Text[] teamActorName;
    public UnityEngine.UI.Text[] teamActorFavor;
    public UnityEngine.UI.Text[] teamActorSamsara;
    public UnityEngine.UI.Text[] teamAttackText;
    public UnityEngine.UI.Text[] teamDefText;
    public UnityEngine.UI.Text[] teamPlanText;
    public Transform[] actorAttackFeatureStarHolder;
    public Transform[] actorDefFeatureStarHolder;
    public Transform[] actorPlanFeatureStarHolder;
    public Transform[] teamListHolder;
    public UnityEngine.GameObject[] teamListGameObject;
    public Transform teamListToggles;
    public Transform list1Toggles;
    public Transform list2Toggles;
    public Transform list3Toggles;
    public Transform list4Toggles;
    public Transform list5Toggles;
    public UnityEngine.UI.Text[] teamListToggle1Name;
    public UnityEngine.UI.Text[] teamListToggle2Name;
    public UnityEngine.UI.Text[] teamListToggle3Name;
    public UnityEngine.UI.Image[] teamDragDes;
    public UnityEngine.GameObject teamDropEndGameObject;
    public UnityEngine.GameObject teamOffGameObject;
    public UnityEngine.UI.Text[] teamResourcesText;
    public UnityEngine.GameObject[] actorAttackFeatureStarIcons;
    public UnityEngine.GameObject[] actorDefFeatureStarIcons;
    public UnityEngine.GameObject[] actorPlanFeatureStarIcons;
    public RectTransform[] baseAttrStarHolder;
    public RectTransform listActorsHolder;
    public UnityEngine.GameObject listActor;
    public UnityEngine.UI.Text familySizeText;
    public ActorFace mianActorFace;
    public UnityEngine.UI.Text actorGenerationText;
    public UnityEngine.UI.Text actorNameText;
    public UnityEngine.UI.Text charmText;
    public UnityEngine.UI.Text genderText;
    public UnityEngine.UI.Text fameText;
    public UnityEngine.UI.Text ageText;
    public UnityEngine.UI.Text goodnessText;
    public UnityEngine.UI.Text gangText;
    public UnityEngine.UI.Text gangLevelText;
    public UnityEngine.UI.Text[] baseAttrNames;
    public UnityEngine.UI.Text samsaraText;
    public UnityEngine.UI.Text favorText;
    public UnityEngine.UI.Text moodText;
    public UnityEngine.UI.Text strText;
    public UnityEngine.UI.Text conText;
    public UnityEngine.UI.Text agiText;
    public UnityEngine.UI.Text bonText;
    public UnityEngine.UI.Text intText;
    public UnityEngine.UI.Text patText;
    public UnityEngine.UI.Text defText;
    public UnityEngine.UI.Text mefText;
    public UnityEngine.UI.Text dirText;
    public UnityEngine.UI.Text bloText;
    public UnityEngine.UI.Text relText;
    public UnityEngine.UI.Text eveText;
    public RectTransform actorFeatureHolder;
    public UnityEngine.GameObject actorFeature;
    public RectTransform actorFeatureStarHolder;
    public UnityEngine.UI.Text actorTalkText;
    public UnityEngine.UI.Text otherAttText;
    public UnityEngine.GameObject[] gameLevelUpIcon;
    public UnityEngine.GameObject[] gameLevelDownIcon;
    public UnityEngine.UI.Text[] actorValueText;
    public RectTransform samsaraActorsHolder;
    public UnityEngine.GameObject samsaraActor;
    public UnityEngine.UI.Toggle samsaraToggle;
    public UnityEngine.UI.Toggle actorBaseAttrToggle;
    public ActorFace samsaraActorFace;
    public UnityEngine.UI.Text samsaraActorName;
    public UnityEngine.UI.Text samsaraActorGender;
    public UnityEngine.UI.Text samsaraActorChame;
    public UnityEngine.UI.Text samsaraActorGenerationText;
    public UnityEngine.UI.Text samsaraActorGangText;
    public UnityEngine.UI.Text samsaraActorGangLevelText;
    public UnityEngine.UI.Text samsaraActorGoodnessText;
    public UnityEngine.UI.Text samsaraActorFameText;
    public UnityEngine.UI.Text[] samsaraActorAttText;
    public UnityEngine.UI.Text[] samsaraActorAttName;
    public UnityEngine.GameObject samsaraActorSkillButton;
    public UnityEngine.GameObject samsaraActorGongFaButton;
    public Transform[] actorInjuryHolder;
    public UnityEngine.UI.Toggle[] actorInjuryToggles;
    public UnityEngine.GameObject injuryBack;
    public UnityEngine.UI.Text healthText;
    public UnityEngine.UI.Image healthBar;
    public UnityEngine.UI.Text actorMianQiText;
    public RectTransform actorMianQiBack;
    public UnityEngine.UI.Image actorMianQiBar;
    public UnityEngine.GameObject mianQiArrowLeft;
    public UnityEngine.GameObject mianQiArrowRight;
    public RectTransform mianQiLeftAddBar;
    public RectTransform mianQiRightAddBar;
    public UnityEngine.UI.Text hpText;
    public UnityEngine.UI.Image hpBar;
    public UnityEngine.UI.Image battleHpBar;
    public UnityEngine.UI.Text spText;
    public UnityEngine.UI.Image spBar;
    public UnityEngine.UI.Image battleSpBar;
    public UnityEngine.GameObject[] poisonImage;
    public RectTransform[] poisonDef;
    public UnityEngine.UI.Image[] poisonBar;
    public UnityEngine.UI.Image[] battlePoisonBar;
    public UnityEngine.UI.Text[] poisonText;
    public DOTweenAnimation heartImage;
    public DOTweenAnimation heartAnimations;
    public Transform[] skillIcons;
    public Transform[] skillLevelTexts;
    public Transform[] skillNameTexts;
    public Transform[] baseSkill;
    public Transform[] baseMianActorSkill;
    public UnityEngine.GameObject skillNames;
    public RectTransform skillView;
    public UnityEngine.GameObject actorSkillsToggle;
    public UnityEngine.GameObject familySkillsToggle;
    public UnityEngine.UI.Text talentPText;
    public UnityEngine.UI.Text actorSkillDevelopText;
    public UnityEngine.GameObject maxQiBack;
    public DOTweenAnimation maxQiAnimations;
    public Text[] qi5Text;
    public Text allQiText;
    public Text qiLevelText;
    public Text[] qiVauleText;
    public GameObject[] qiGongFa;
    public GameObject[] attackGongFa;
    public GameObject[] positioningGongFa;
    public GameObject[] defGongFa;
    public GameObject[] otherGongFa;
    public GameObject[] qiGongFaBack;
    public GameObject[] attackGongFaBack;
    public GameObject[] positioningGongFaBack;
    public GameObject[] defGongFaBack;
    public GameObject[] otherGongFaBack;
    public GameObject[] qiEquipGongFa;
    public GameObject[] attackEquipGongFa;
    public GameObject[] positioningEquipGongFa;
    public GameObject[] defEquipGongFa;
    public GameObject[] otherEquipGongFa;
    public Image qiGongFaIcon;
    public Text qiGongFaNameText;
    public Text qiGongFaLevelText;
    public Image qiGongFaLevelBar;
    public RectTransform qiGongFaLevel;
    public GameObject[] qiGongFaLevelUniversal;
    public GameObject[] qiGongFaMaxUniversalIcon;
    public GameObject[] qiGongFaUniversalIcon;
    public Button[] universalCanSet;
    public Button[] universalCantSet;
    public Button[] qiValueCanSet;
    public Button[] qiValueCantSet;
    public GameObject[] gongFaCostIcon;
    public Text[] useUniversalText;
    public RectTransform gongFaView;
    public UnityEngine.GameObject closeGongFaViewButton;
    public UnityEngine.GameObject equipGongFaViewButton;
    public UnityEngine.GameObject removeGongFaViewButton;
    public Transform[] baseGongFa;
    public Transform[] baseMianActorGongFa;
    public UnityEngine.UI.Toggle[] equipGongFaTypToggle;
    public UnityEngine.GameObject actorGongFasToggle;
    public UnityEngine.GameObject equipGongFasToggle;
    public UnityEngine.GameObject familyGongFasToggle;
    public UnityEngine.UI.Text experiencePText;
    public UnityEngine.UI.Text actorGongFaDevelopText;
    public Transform gongFaListHolder;
    public Transform gongFaHolder;
    public UnityEngine.GameObject gongFa;
    public UnityEngine.GameObject gongFaNoToggle;
    public UnityEngine.UI.Image gongFaBackImage;
    public UnityEngine.GameObject[] addQivalueIcon;
    public UnityEngine.UI.Text actorMassageText;
    public UnityEngine.UI.Scrollbar actorMassageScrollbar;
    public UnityEngine.UI.Text pagSizeText;
    readonly int maxMassageSize = 40;
    public UnityEngine.UI.Toggle mianActorToggle;
    public ActorFace mianActorPeopleFace;
    public UnityEngine.GameObject actorPeopleFace;
    public Transform[] peopleHolder;
    public Transform[] enemyPeopleHolder;
    public UnityEngine.UI.Text[] peopleNameText;
    public UnityEngine.UI.Text[] enemyPeopleNameText;
    public UnityEngine.UI.ToggleGroup peopleGroup;
    public UnityEngine.UI.Text PeopleActorPlaceText;
    public UnityEngine.UI.Text peopleActorNameText;
    public UnityEngine.UI.Text peopleActorGenerationText;
    public UnityEngine.UI.Text peopleAgeText;
    public UnityEngine.UI.Text peopleGenderText;
    public UnityEngine.UI.Text peopleCharmText;
    public UnityEngine.UI.Text peopleGoodnessText;
    public UnityEngine.UI.Text peopleFameText;
    public UnityEngine.UI.Text peopleGangText;
    public UnityEngine.UI.Text peopleGangLevelText;
    public UnityEngine.UI.Text peopleSamsaraText;
    public UnityEngine.UI.Text peopleFavorText;
    public UnityEngine.UI.Text peopleMoodText;
    public UnityEngine.UI.Text peopleHealthText;
    public UnityEngine.UI.Image peopleHealthBar;
    public ActorFace peopleActorFace;
    public Text[] actorResource;
    public Text[] resourceName;
    public UnityEngine.UI.Text itemActorAge;
    public UnityEngine.UI.Text itemActorHealth;
    public UnityEngine.UI.Image itemActorHealthBar;
    public Transform[] itemsHolder;
    public UnityEngine.GameObject itemIcon;
    public UnityEngine.GameObject itemIconNoToggle;
    public UnityEngine.GameObject itemIconNoDrag;
    public List<UnityEngine.UI.Image> useItemDes;
    public int choseItemId = 0;
    public UnityEngine.UI.Text[] hobbyAndAbhorText;
    public ActorFace itemActorFace;
    public UnityEngine.UI.Text actorItemSize;
    public UnityEngine.UI.Toggle actorSmallInjuryToggle;
    public RectTransform[] equipHolders;
    public UnityEngine.GameObject equip;
    public UnityEngine.GameObject equipOff;
    public UnityEngine.UI.Toggle[] equipToggles;
    public List<UnityEngine.UI.Image> equipDes;
    public UnityEngine.UI.Image[] equipIcons;
    public UnityEngine.UI.Text[] equipNameText;
    public UnityEngine.UI.Text[] equipHpText;
    public UnityEngine.UI.Text equipWeightText;
    public UnityEngine.UI.Text[] baseAttChangeText;
    public UnityEngine.UI.Text[] defAttChangeText;
    public UnityEngine.UI.Text[] maxHspChangeText;
    public UnityEngine.GameObject actorTeam;
    public UnityEngine.GameObject actorEquips;
    public UnityEngine.GameObject actorItems;
    public UnityEngine.GameObject actorSkills;
    public UnityEngine.GameObject skillViewBack;
    public UnityEngine.GameObject actorGongFa;
    public UnityEngine.GameObject actorPeople;
    public UnityEngine.GameObject actorMassage;
    public UnityEngine.GameObject gongFaEquipViewBack;
    public DragObject[] equipDropDes;
    public UnityEngine.UI.Image equipOffBack;
    public DragObject[] teamDropDes;
    public UnityEngine.UI.Image teamOffBack;
    public UnityEngine.UI.Text[] titleNameText;
    private List<int> newTeamList = new List<int>();
    /// <summary>
    /// True when the listed actors are shown as the other side. ShowActorMenu sets it, and it also
    /// decides whether the team toggle can be used. CloseActorMenu resets it to false.
    /// </summary>
    public bool isEnemy;
    /// <summary>
    /// Guard set by ShowActorMenu, which returns at once while it is true, so repeated open
    /// requests cannot start a second opening coroutine.
    /// </summary>
    private bool isShowActorMenu;
    /// <summary>
    /// Actor ids for the current opening. ShowActorMenu clears and refills it, and ActorMenuOpend
    /// passes it to SetActorList.
    /// </summary>
    private List<int> showActors = new List<int>();
    public bool cantChanageTeam;
    public bool teamDropEnd;
    public bool teamOffEnd;
    public bool sortTeamList1Typ;
    public bool sortTeamList2Typ;
    public bool sortTeamList3Typ;
    public bool sortTeamList4Typ;
    public bool sortTeamList5Typ;
    /// <summary>
    /// The actor the prompt and action methods work on (setting a new main actor, sending back,
    /// releasing, talking with teamId -1).
    /// </summary>
    public int acotrId;
    public int itemTyp;
    public int equipTyp;
    public int injuryTyp;
    public int actorMenuIndex = 1;
    public int gongFaViewTyp;
    public int equipGongFaTyp;
    public int equipGongFaId;
    public int GongFaBaseTyp;
    private bool canChooseGongFa;
    private List<string> showMassage = new List<string>();
    private int showMassageIndex;
    public bool itemDes1End;
    public bool itemDes2End;
    public bool itemDes3End;
    public bool equipOffEnd;
    private int[] otherAttrIds = new int[] { 1101, 1102, 1103, 1104, 1105, 71, 72, 73, 92, 93, 94, 95, 96, 1107, 1108, 1106, 23, 1110, 22, 1109, 1111 };
    /// <summary>
    /// Does nothing while the menu is already shown or the player is moving. Otherwise it collects
    /// the ids, settles enemy mode, closes the story windows and schedules the actual opening.
    /// </summary>
    public void ShowActorMenu(bool enemy)
    {
        if (!isShowActorMenu && !DateFile.instance.playerMoveing)
        {
            // While DateFile.instance.setNewMianActor is true the close button is hidden, so the
            // menu cannot be dismissed from this button.
            this.closeButton.SetActive(!DateFile.instance.setNewMianActor);
            // In a battle against enemy team 4 the close button is hidden even when the previous
            // line showed it, and teaching window 0 is removed.
            if (DateFile.instance.battleStart && StartBattle.instance.enemyTeamId == 4)
            {
                Teaching.instance.RemoveTeachingWindow(0);
                this.closeButton.SetActive(false);
            }
            this.isShowActorMenu = true;
            // Cleared on every opening so ids from an earlier opening never carry over into this
            // list.
            this.showActors.Clear();
            if (enemy)
            {
                if (DateFile.instance.battleStart)
                {
                    // Enemy battler ids are copied as they stand, with no filtering of empty
                    // slots.
                    for (int i = 0; i < DateFile.instance.enemyBattlerIdDate.Count; i++)
                    {
                        this.showActors.Add(DateFile.instance.enemyBattlerIdDate[i]);
                    }
                }
                else
                {
                    // Outside battle, the enemy view shows the actors held by the message window.
                    for (int j = 0; j < MassageWindow.instance.massageActors.Count; j++)
                    {
                        this.showActors.Add(MassageWindow.instance.massageActors[j]);
                    }
                }
            }
            else
            {
                if (DateFile.instance.battleStart)
                {
                    // Only positive battler ids are kept, so empty team slots (0 or below) are
                    // left out of the list.
                    for (int k = 0; k < DateFile.instance.actorBattlerIdDate.Count; k++)
                    {
                        int num = DateFile.instance.actorBattlerIdDate[k];
                        if (num > 0)
                        {
                            this.showActors.Add(DateFile.instance.actorBattlerIdDate[k]);
                        }
                    }
                    // If the first listed battler is not the main actor, the view switches to
                    // enemy mode even though enemy was passed as false.
                    if (this.showActors[0] != DateFile.instance.MianActorID())
                    {
                        enemy = true;
                    }
                }
                else
                {
                    // The family list is copied first. Non-positive ids are dropped, and so is any
                    // family member who also appears among the enemy battlers.
                    List<int> list = new List<int>(DateFile.instance.GetFamily(true, true));
                    for (int l = 0; l < list.Count; l++)
                    {
                        int num2 = list[l];
                        if (num2 > 0 && !DateFile.instance.enemyBattlerIdDate.Contains(num2))
                        {
                            this.showActors.Add(list[l]);
                        }
                    }
                }
            }
            this.isEnemy = enemy;
            // The team tab can only be used when the menu shows the player's own side.
            this.actorTeamToggle.interactable = !enemy;
            // Sets the tips window timer to -100, the same value CloseActorMenu writes.
            TipsWindow.instance.showTipsTime = -100f;
            if (StorySystem.instance.itemWindowIsShow)
            {
                StorySystem.instance.CloseItemWindow();
            }
            if (StorySystem.instance.toStoryIsShow)
            {
                StorySystem.instance.ClossToStoryMenu();
            }
            // Outside battle the main GUI is closed and opening waits 0.2 seconds. In battle the
            // wait is 0, but the coroutine still yields once before showing the menu.
            if (!DateFile.instance.battleStart)
            {
                UIMove.instance.CloseGUI();
                base.StartCoroutine(this.ActorMenuOpend(0.2f));
                return;
            }
            base.StartCoroutine(this.ActorMenuOpend(0f));
        }
    }

    /// <summary>
    /// Runs after the delay from ShowActorMenu. It resets which panels and tabs are visible, shows
    /// the menu root and fills the actor list, starting the list at argument 0.
    /// </summary>
    private IEnumerator ActorMenuOpend(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Falls back to the main actor when nothing was collected, so SetActorList always receives
        // at least one id.
        if (this.showActors.Count == 0)
        {
            this.showActors.Add(DateFile.instance.MianActorID());
        }
        // The fame labels and the gongfa panel are hidden, and every tab toggle is shown, before
        // the menu itself is activated.
        this.actorFameName.SetActive(false);
        this.samsaraFameName.SetActive(false);
        this.peopleFameName.SetActive(false);
        this.actorGongFa.SetActive(false);
        this.actorAttrToggle.gameObject.SetActive(true);
        this.actorEquipToggle.gameObject.SetActive(true);
        this.actorPeopleToggle.gameObject.SetActive(true);
        this.actorGongFaToggle.gameObject.SetActive(true);
        this.actorMassageToggle.gameObject.SetActive(true);
        this.actorMenu.SetActive(true);
        this.SetActorList(this.showActors, 0);
        yield break;
    }

    /// <summary>
    /// Clears enemy mode, restores the GUI outside battle, and advances tutorial or battle events
    /// when their conditions hold. It then tears down the menu contents before hiding the root.
    /// </summary>
    public void CloseActorMenu()
    {
        this.isEnemy = false;
        TipsWindow.instance.showTipsTime = -100f;
        if (!DateFile.instance.battleStart)
        {
            UIMove.instance.ShowGUI();
        }
        // When the start-battle window is open against enemy team 4, closing the menu queues
        // message event 13423.
        if (StartBattle.instance.startBattleWindow.activeSelf && StartBattle.instance.enemyTeamId == 4)
        {
            MassageWindow.instance.SetEventWindow(new int[]
            {
                0,
                -1,
                13423
            }, true);
        }
        int num = DateFile.instance.MianActorID();
        // The tutorial moves from step 102 to 103 only once the main actor's field 311 parses to a
        // number above 0. That field must hold an integer, or int.Parse throws.
        if (DateFile.instance.teachingOpening == 102 && int.Parse(DateFile.instance.GetActorDate(num, 311, false)) > 0)
        {
            Teaching.instance.RemoveTeachingWindow(1);
            Teaching.instance.RemoveTeachingWindow(5);
            DateFile.instance.teachingOpening = 103;
            DateFile.instance.SetEvent(new int[]
            {
                0,
                -1,
                13017
            }, true, true);
        }
        // The list, injuries, items and equipment are torn down before the root is hidden, so
        // nothing from this actor stays behind for the next opening.
        this.RemoveActorList();
        this.RemoveActorInjury();
        this.RemoveAllItems();
        this.RemoveAllEquips();
        this.actorMenu.SetActive(false);
        // Calls the shared window-mask helper for this menu's transform with false as its second
        // argument.
        YesOrNoWindow.instance.ShwoWindowMask(this.actorMenu.transform, false, 0.75f, 0.2f, false);
    }

    /// <summary>
    /// The chosen actor is stored on DateFile.instance.chooseNewActor before the prompt opens,
    /// rather than passed along. The prompt body then reads the name from that stored id.
    /// </summary>
    public void SetNewMianActor()
    {
        DateFile.instance.chooseNewActor = this.acotrId;
        // Message 201 entry 3 is split on '|'. Piece 0 is the title, and the body is piece 1 +
        // actor name + piece 2, so the string needs at least three pieces. The prompt is opened
        // with id 701.
        YesOrNoWindow.instance.SetYesOrNoWindow(701, DateFile.instance.massageDate[201][3].Split(new char[]
        {
            '|'
        })[0], DateFile.instance.massageDate[201][3].Split(new char[]
        {
            '|'
        })[1] + DateFile.instance.GetActorName(DateFile.instance.chooseNewActor, false, false) + DateFile.instance.massageDate[201][3].Split(new char[]
        {
            '|'
        })[2], true, true);
    }

    /// <summary>
    /// The switch happens first, so the score window gets DateFile.instance.oldMianActorId as the
    /// previous main actor. Event 17 is then raised and the menu closed.
    /// </summary>
    public void NewMianActor()
    {
        DateFile.instance.SetNewMianActor(false);
        ActorScore.instance.ShowActorScoreWindow(DateFile.instance.oldMianActorId);
        DateFile.instance.SetEvent(new int[]
        {
            0,
            -1,
            17
        }, true, true);
        this.CloseActorMenu();
    }

    /// <summary>
    /// Same prompt pattern as SetNewMianActor, using message 201 entry 4 and prompt id 702, with
    /// the name taken from acotrId.
    /// </summary>
    public void SetActorBack()
    {
        YesOrNoWindow.instance.SetYesOrNoWindow(702, DateFile.instance.massageDate[201][4].Split(new char[]
        {
            '|'
        })[0], DateFile.instance.massageDate[201][4].Split(new char[]
        {
            '|'
        })[1] + DateFile.instance.GetActorName(this.acotrId, false, false) + DateFile.instance.massageDate[201][4].Split(new char[]
        {
            '|'
        })[2], true, true);
    }

    /// <summary>
    /// Makes the selected actor leave the family with code 16 and moves them to a random neighbor
    /// of the main party's place. It then raises event 101 for them, refreshes manpower and closes
    /// the menu.
    /// </summary>
    public void ActorBack()
    {
        DateFile.instance.FamilyActorLeave(this.acotrId, 16);
        List<int> list = new List<int>(DateFile.instance.GetWorldMapNeighbor(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 0));
        // Random.Range with int bounds excludes the upper bound, so with 4 neighbors the index is
        // 0 to 3. An empty neighbor list leaves nothing to pick.
        int d = list[UnityEngine.Random.Range(0, list.Count)];
        DateFile.instance.MoveToPlace(DateFile.instance.mianPartId, d, this.acotrId, false);
        DateFile.instance.SetEvent(new int[]
        {
            0,
            this.acotrId,
            101,
            this.acotrId
        }, true, true);
        UIDate.instance.UpdateManpower();
        this.CloseActorMenu();
    }

    /// <summary>
    /// Same prompt pattern again, using message 201 entry 5 and prompt id 703.
    /// </summary>
    public void SetReleaseActor()
    {
        YesOrNoWindow.instance.SetYesOrNoWindow(703, DateFile.instance.massageDate[201][5].Split(new char[]
        {
            '|'
        })[0], DateFile.instance.massageDate[201][5].Split(new char[]
        {
            '|'
        })[1] + DateFile.instance.GetActorName(this.acotrId, false, false) + DateFile.instance.massageDate[201][5].Split(new char[]
        {
            '|'
        })[2], true, true);
    }

    /// <summary>
    /// Unlike ActorBack, this removes the actor from actorFamilyDate and drops field 27 from their
    /// data directly, then moves them to a random neighboring place.
    /// </summary>
    public void ReleaseActor()
    {
        int num = DateFile.instance.MianActorID();
        DateFile.instance.actorFamilyDate.Remove(this.acotrId);
        DateFile.instance.actorsDate[this.acotrId].Remove(27);
        List<int> list = new List<int>(DateFile.instance.GetWorldMapNeighbor(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 0));
        int d = list[UnityEngine.Random.Range(0, list.Count)];
        DateFile.instance.MoveToPlace(DateFile.instance.mianPartId, d, this.acotrId, false);
        // The release is recorded on the main actor's fame list with entry 107.
        DateFile.instance.SetActorFameList(num, 107, 1, 0);
        // The result of SetBadSocial between the released actor and the main actor picks the
        // event: 119 when it returns true, 118 otherwise.
        if (MassageWindow.instance.SetBadSocial(this.acotrId, num, 401))
        {
            DateFile.instance.SetEvent(new int[]
            {
                0,
                this.acotrId,
                119,
                this.acotrId
            }, true, true);
        }
        else
        {
            DateFile.instance.SetEvent(new int[]
            {
                0,
                this.acotrId,
                118,
                this.acotrId
            }, true, true);
        }
        UIDate.instance.UpdateManpower();
        this.CloseActorMenu();
    }

    /// <summary>
    /// teamId -1 means the currently selected actor; any other value is looked up in acotrTeamDate.
    /// Only a positive id opens a conversation, so an empty team slot does nothing.
    /// </summary>
    public void ActorTalk(int teamId)
    {
        int p;
        if (teamId != -1)
        {
            p = DateFile.instance.acotrTeamDate[teamId];
        }
        else
        {
            p = this.acotrId;
        }
        if (p > 0)
        {
            MassageWindow.instance.SetActorMassage(p);
        }
    }

    /// <summary>
    /// Returns a raw color string: 20002 when both values are zero, 20010 when a ≥ b/2, 10005 when
    /// a &gt; 0, otherwise 20004. The both-zero test must come first, because 0 ≥ 0/2 would
    /// otherwise match. b/2 is integer division: a=3, b=7 gives 3 ≥ 3, so 20010, while a=2, b=10
    /// gives 10005.
    /// </summary>
    public string Color1(int a, int b)
    {
        string result = DateFile.instance.massageDate[20004][0];
        if (a == 0 && b == 0)
        {
            result = DateFile.instance.massageDate[20002][0];
        }
        else if (a >= b / 2)
        {
            result = DateFile.instance.massageDate[20010][0];
        }
        else if (a > 0)
        {
            result = DateFile.instance.massageDate[10005][0];
        }
        return result;
    }

    /// <summary>
    /// Parses text as an integer, so non-numeric text throws. It returns a colored label from
    /// message 25 entry 3, which needs seven '|' pieces.
    /// </summary>
    public string Color2(string text)
    {
        int num = int.Parse(text);
        string result = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[25][3].Split(new char[]
        {
            '|'
        })[0], false);
        // The tests run in order: ≤0 gives piece 1, ≤20 piece 2, ≤40 piece 3, ≥100 piece 4, ≥80
        // piece 5, ≥60 piece 6. Values 41 to 59 keep the default piece 0. For example 70 falls
        // through to ≥60 and gives piece 6 in color 20004.
        if (num <= 0)
        {
            result = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[25][3].Split(new char[]
            {
                '|'
            })[1], false);
        }
        else if (num <= 20)
        {
            result = DateFile.instance.SetColoer(20007, DateFile.instance.massageDate[25][3].Split(new char[]
            {
                '|'
            })[2], false);
        }
        else if (num <= 40)
        {
            result = DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[25][3].Split(new char[]
            {
                '|'
            })[3], false);
        }
        else if (num >= 100)
        {
            result = DateFile.instance.SetColoer(20009, DateFile.instance.massageDate[25][3].Split(new char[]
            {
                '|'
            })[4], false);
        }
        else if (num >= 80)
        {
            result = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[25][3].Split(new char[]
            {
                '|'
            })[5], false);
        }
        else if (num >= 60)
        {
            result = DateFile.instance.SetColoer(20004, DateFile.instance.massageDate[25][3].Split(new char[]
            {
                '|'
            })[6], false);
        }
        return result;
    }

    /// <summary>
    /// Mirror of Color1 for values where lower is worse: 20002 when both are zero, 20010 when a ≤
    /// b/2, 10005 when a &lt; b, otherwise 20004. With b=10, a=5 gives 20010, a=8 gives 10005 and
    /// a=10 gives 20004.
    /// </summary>
    public string Color3(int a, int b)
    {
        string result = DateFile.instance.massageDate[20004][0];
        if (a == 0 && b == 0)
        {
            result = DateFile.instance.massageDate[20002][0];
        }
        else if (a <= b / 2)
        {
            result = DateFile.instance.massageDate[20010][0];
        }
        else if (a < b)
        {
            result = DateFile.instance.massageDate[10005][0];
        }
        return result;
    }

    /// <summary>
    /// 20002 for zero or negative a, otherwise 20004.
    /// </summary>
    private string Color4(int a)
    {
        string result = DateFile.instance.massageDate[20004][0];
        if (a <= 0)
        {
            result = DateFile.instance.massageDate[20002][0];
        }
        return result;
    }

    /// <summary>
    /// a is scaled against b = 30000. The bands end at 7500, 15000, 22500, 37500 and 52500, with a
    /// final band above 52500. level -1 picks the band from a, while levels 0 to 6 force that band
    /// whatever a is. Any other level returns an empty string.
    /// </summary>
    public string Color5(int a, bool otherMassage = true, int level = -1)
    {
        int b = 30000;
        string result = "";
        // With otherMassage true each band shows its piece of message 25 entry 2. With false it
        // shows a/300 as a percentage of 30000 instead, using integer division, so a=20000 gives
        // "66%".
        if ((level == -1 && a <= 0) || level == 0)
        {
            if (otherMassage)
            {
                result = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[25][2].Split(new char[]
                {
                    '|'
                })[0], false);
            }
            else
            {
                result = DateFile.instance.SetColoer(20010, (a / 300).ToString() + "%", false);
            }
        }
        else if ((level == -1 && a <= b * 25 / 100) || level == 1)
        {
            if (otherMassage)
            {
                result = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[25][2].Split(new char[]
                {
                    '|'
                })[1], false);
            }
            else
            {
                result = DateFile.instance.SetColoer(20002, (a / 300).ToString() + "%", false);
            }
        }
        else if ((level == -1 && a <= b * 50 / 100) || level == 2)
        {
            if (otherMassage)
            {
                result = DateFile.instance.SetColoer(20003, DateFile.instance.massageDate[25][2].Split(new char[]
                {
                    '|'
                })[2], false);
            }
            else
            {
                result = DateFile.instance.SetColoer(20003, (a / 300).ToString() + "%", false);
            }
        }
        else if ((level == -1 && a <= b * 75 / 100) || level == 3)
        {
            if (otherMassage)
            {
                result = DateFile.instance.SetColoer(20004, DateFile.instance.massageDate[25][2].Split(new char[]
                {
                    '|'
                })[3], false);
            }
            else
            {
                result = DateFile.instance.SetColoer(20004, (a / 300).ToString() + "%", false);
            }
        }
        else if ((level == -1 && a <= b * 125 / 100) || level == 4)
        {
            if (otherMassage)
            {
                result = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[25][2].Split(new char[]
                {
                    '|'
                })[4], false);
            }
            else
            {
                result = DateFile.instance.SetColoer(20005, (a / 300).ToString() + "%", false);
            }
        }
        else if ((level == -1 && a <= b * 175 / 100) || level == 5)
        {
            if (otherMassage)
            {
                result = DateFile.instance.SetColoer(10006, DateFile.instance.massageDate[25][2].Split(new char[]
                {
                    '|'
                })[5], false);
            }
            else
            {
                result = DateFile.instance.SetColoer(10006, (a / 300).ToString() + "%", false);
            }
        }
        else if ((level == -1 && a > b * 175 / 100) || level == 6)
        {
            if (otherMassage)
            {
                result = DateFile.instance.SetColoer(20009, DateFile.instance.massageDate[25][2].Split(new char[]
                {
                    '|'
                })[6], false);
            }
            else
            {
                result = DateFile.instance.SetColoer(20009, (a / 300).ToString() + "%", false);
            }
        }
        return result;
    }

    /// <summary>
    /// Like Color2 but symmetric around zero, using message 25 entry 4. Values from -24 to 24 keep
    /// piece 0 in 20002.
    /// </summary>
    public string Color7(int a)
    {
        string result = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[25][4].Split(new char[]
        {
            '|'
        })[0], false);
        // Negative thresholds are tested before positive ones. ≤-75 gives piece 1, ≤-50 piece 2
        // and ≤-25 piece 3; ≥75 gives piece 4, ≥50 piece 5 and ≥25 piece 6. For example -60 gives
        // piece 2 in 20007.
        if (a <= -75)
        {
            result = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[25][4].Split(new char[]
            {
                '|'
            })[1], false);
        }
        else if (a <= -50)
        {
            result = DateFile.instance.SetColoer(20007, DateFile.instance.massageDate[25][4].Split(new char[]
            {
                '|'
            })[2], false);
        }
        else if (a <= -25)
        {
            result = DateFile.instance.SetColoer(10005, DateFile.instance.massageDate[25][4].Split(new char[]
            {
                '|'
            })[3], false);
        }
        else if (a >= 75)
        {
            result = DateFile.instance.SetColoer(20009, DateFile.instance.massageDate[25][4].Split(new char[]
            {
                '|'
            })[4], false);
        }
        else if (a >= 50)
        {
            result = DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[25][4].Split(new char[]
            {
                '|'
            })[5], false);
        }
        else if (a >= 25)
        {
            result = DateFile.instance.SetColoer(20004, DateFile.instance.massageDate[25][4].Split(new char[]
            {
                '|'
            })[6], false);
        }
        return result;
    }

    /// <summary>
    /// 20002 when both are zero, 20010 once a reaches b, 10005 from half of b (integer division),
    /// otherwise 20003. With b=10, a=6 gives 10005 and a=10 gives 20010.
    /// </summary>
    public string Color8(int a, int b)
    {
        string result = DateFile.instance.massageDate[20003][0];
        if (a == 0 && b == 0)
        {
            result = DateFile.instance.massageDate[20002][0];
        }
        else if (a >= b)
        {
            result = DateFile.instance.massageDate[20010][0];
        }
        else if (a >= b / 2)
        {
            result = DateFile.instance.massageDate[10005][0];
        }
        return result;
    }

    /// <summary>
    /// Level 1 maps to index 0. Levels of 0 or below clamp to index 0, and levels of 10 or above
    /// clamp to index 8, so levelColor needs at least nine entries.
    /// </summary>
    public Color LevelColor(int level)
    {
        return DateFile.instance.levelColor[Mathf.Clamp(level - 1, 0, 8)];
    }
}
