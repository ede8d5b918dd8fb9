/*
 * Runs the action of a confirm button, picked by ID, through calls into other singleton systems.
 * It then closes the yes-or-no window and restores that window's size. Awake stores the most
 * recently awakened component in the static instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnClick : MonoBehaviour
{
    public static OnClick instance;

    /// <summary>
    /// Selects the action in Index. An ID with no case runs no action, but the window is still
    /// closed.
    /// </summary>
    public int ID;
    public bool Over;
    public void Index()
    {
        if (!Over)
        {
            // Set before the action runs, so any later call to Index on this component does
            // nothing. Nothing in this class clears it.
            Over = true;
            switch (ID)
            {
                case 151:
                    WorldMapSystem.instance.RemoveWorkingDate();
                    break;
                case 152:
                    WorldMapSystem.instance.DoManpowerWork();
                    break;
                case 153:
                    WorldMapSystem.instance.DoMapHealing(0);
                    break;
                case 154:
                    WorldMapSystem.instance.DoMapHealing(1);
                    break;
                case 155:
                    WorldMapSystem.instance.IconRemoveWorkingDate();
                    break;
                case 201:
                    UIDate.instance.ChangeTrun(true);
                    break;
                case 301:
                    Application.Quit();
                    break;
                case 302:
                    // Cases 302 to 304 delete file 1, 2 or 3. Each then refreshes the main menu's
                    // save list so the removed file no longer shows.
                    SaveDateFile.instance.DeleteFile(1);
                    MainMenu.instance.UpdateSaveDate();
                    break;
                case 303:
                    SaveDateFile.instance.DeleteFile(2);
                    MainMenu.instance.UpdateSaveDate();
                    break;
                case 304:
                    SaveDateFile.instance.DeleteFile(3);
                    MainMenu.instance.UpdateSaveDate();
                    break;
                case 305:
                    Loading.instance.LoadingScene(3, 0, true, true);
                    break;
                case 306:
                    DateFile.instance.BackToStartMenu();
                    break;
                case 401:
                    StorySystem.instance.StoryEnd();
                    break;
                case 402:
                    StorySystem.instance.StartSotryMove();
                    break;
                case 403:
                    StorySystem.instance.SetPlanCost(false);
                    break;
                case 405:
                    ShopSystem.instance.ShopingEnd();
                    break;
                case 406:
                    BookShopSystem.instance.ShopingEnd();
                    break;
                case 407:
                    // The story entry at the story system's current part and place is cleared
                    // first, and only then is the story ended.
                    DateFile.instance.SetStory(false, StorySystem.instance.storySystemPartId, StorySystem.instance.storySystemPlaceId);
                    StorySystem.instance.StoryEnd();
                    break;
                case 501:
                    HomeSystem.instance.MakeNewBuilding();
                    break;
                case 502:
                    HomeSystem.instance.MakeBuildingUp();
                    break;
                case 503:
                    HomeSystem.instance.MakeBuildingRemove();
                    break;
                case 504:
                    HomeSystem.instance.Study();
                    break;
                case 506:
                    StudyWindow.instance.SetStudyWindow();
                    break;
                case 507:
                    // Event 13310 is queued only when teachingOpening is non-zero. The study
                    // window closes in both cases.
                    if(DateFile.instance.teachingOpening != 0)
                    {
                        DateFile.instance.SetEvent(new int[3] { 0, -1, 13310 }, true, true);
                    }
                    StudyWindow.instance.CloseStudyWindow();
                    break;
                case 508:
                    StudyWindow.instance.StudyEnd();
                    break;
                case 509:
                    ReadBook.instance.SetReadBookWindow();
                    break;
                case 510:
                    ReadBook.instance.CloseReadBookWindow();
                    break;
                case 511:
                    MakeSystem.instance.StartMakeItem();
                    break;
                case 512:
                    MakeSystem.instance.StartFixItem();
                    break;
                case 513:
                    MakeSystem.instance.StartChangeItem();
                    break;
                case 514:
                    MakeSystem.instance.StartPoisonItem();
                    break;
                case 515:
                    QuquBattleSystem.instance.StartQuquBattle();
                    break;
                case 516:
                    // surrender is set before the close call, so it already holds while
                    // CloseQuquBattleWindow runs.
                    QuquBattleSystem.instance.surrender = true;
                    QuquBattleSystem.instance.CloseQuquBattleWindow();
                    break;
                case 517:
                    HomeSystem.instance.DoStopRemoveBuilding();
                    break;
                case 601:
                    WorldMapSystem.instance.StartMoveToNewMap();
                    break;
                case 701:
                    ActorMenu.instance.NewMianActor();
                    break;
                case 702:
                    ActorMenu.instance.ActorBack();
                    break;
                case 703:
                    ActorMenu.instance.ReleaseActor();
                    break;
                case 801:
                    // The enemy-question routine runs as a coroutine owned by this component. It
                    // stops if this object is disabled or destroyed.
                    StartCoroutine(SkillBattleSystem.instance.EnemySetQusetion(1));
                    break;
                case 802:
                    ActorScore.instance.DoGetScoreBooty();
                    break;
                case 803:
                    ActorScore.instance.DoRemoveChooseGongFa();
                    break;
                case 804:
                    ActorScore.instance.GetImageShowOver();
                    break;
                case 805:
                    ActorScore.instance.CloseScoreWindow();
                    break;
                case 901:
                    // teachingOpening is set to 402 before event 13309 is queued. After that, both
                    // home windows are closed.
                    DateFile.instance.teachingOpening = 402;
                    DateFile.instance.SetEvent(new int[3] { 0, -1, 13309 }, true, true);
                    HomeSystem.instance.CloseStudyWindow();
                    HomeSystem.instance.CloseBuildingWindow();
                    break;
                case 902:
                    // startRead is set before TeachingTimeSwitch is called. Teaching windows 5 and
                    // 6 are then shown in that order.
                    ReadBook.instance.startRead = true;
                    ReadBook.instance.TeachingTimeSwitch();
                    Teaching.instance.SetTeachingWindow(5);
                    Teaching.instance.SetTeachingWindow(6);
                    break;
                case 903:
                    Teaching.instance.SetTeachingWindow(11);
                    break;
            }
            // Reached after every ID, including ones with no case, so the dialog closes whenever
            // an action has run.
            YesOrNoWindow.instance.CloseYesOrNoWindow();
            // Puts the dialog back to 720 by 280, so the next caller starts from that size
            // whatever it was changed to.
            YesOrNoWindow.instance.yesOrNoWindow.sizeDelta = new Vector2(720f, 280f);
        }
    }
    private void Awake()
    {
        // With several OnClick components, the one that awoke last holds the static reference.
        instance = this;
    }
}
