using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The tutorials from the main menu, and missions: the moving tutorial to its end and back to the menu,
/// missions added and removed on its way; then the working, fighting, studying, qi and trading tutorials to their end.</summary>
public class TutorialTests
{
    static DateFile D { get { return DateFile.instance; } }
    static MassageWindow Mw { get { return MassageWindow.instance; } }
    static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    [Fact]
    public void TutorialsRunFromTheMenuThroughTheirStepsToTheirEnd()
    {
        // tutorial 0: walk, find the places, take the horse, put it on in the actor menu
        Play.Run("wait 15", "MainMenu.HidStartMask", "wait 2", "MainMenu.ShowTeachingWindow", "OnClick.Index", "wait 0.5",
            "MainMenu.OpenTeaching 0");
        Until(() => Loaded("Main"));
        Assert.Equal("Main", Scene);
        Assert.Equal(100, D.teachingOpening);
        Assert.Equal(13000, Mw.mianEventDate[2]);
        Assert.Equal("Click a place on the map to walk there.", Mw.massageText.text);
        Play.Then("Input.Press Alpha1", "wait 0.5");
        Assert.Equal(13004, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 0.5", "WorldMapSystem.worldMapPlaces[13].MapPlaceButton",
            "WorldMapSystem.worldMapPlaces[13].MapPlaceButton", "wait 2");
        Assert.Equal(13, D.mianPlaceId);
        Assert.Equal(13009, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 0.5", "GetItemWindow.CloseWindow", "wait 0.5");
        Assert.Equal(101, D.teachingOpening);
        int hero = D.MianActorID(), part;
        int horse = D.actorItemsDate[hero].Keys.Single(id => D.GetItemDate(id, 999) == "80001");

        // missions come and go on the way
        string shown = Play.Then("MissionSystem.AddMission 1", "MissionSystem.AddMission 2", "wait 0.5", "show");
        Assert.Contains("MissionText,1: Light Trial", shown);
        Assert.Contains("MissionText,2: Keep your family safe", shown);
        Play.Then("MissionSystem.NewActorRemoveMission", "wait 0.5");
        Assert.Equal(new[] { 1 }, D.missionDate.Keys);
        Play.Then("MissionSystem.RemoveMission 1", "wait 0.5");
        Assert.Empty(D.missionDate);
        Assert.Equal(0, MissionSystem.instance.missionHolder.childCount);

        Play.Then("ActorMenu.ShowActorMenu false", "wait 0.5", "ActorMenu.actorEquipToggle.isOn = true", "wait 0.5",
            $"ActorMenu.equipDes[10].OnDrop EquipIcon,{horse}", "wait 0.5");
        Assert.Equal(102, D.teachingOpening);
        Assert.Equal(horse.ToString(), D.GetActorDate(hero, 311, false));
        Play.Then("ActorMenu.CloseActorMenu", "wait 0.5");
        Assert.Equal(103, D.teachingOpening);
        Assert.Equal(13017, Mw.mianEventDate[2]);
        EndTutorial();
        Assert.Equal("Menu", Scene);
        Assert.Equal(0, D.teachingOpening);
        Assert.Equal(1, D.teachingId);
        Assert.True(MainMenu.instance.teachingWindow.activeSelf);
        Assert.True(MainMenu.instance.teachingEnd[0].activeSelf);
        Assert.False(MainMenu.instance.teachingEnd[1].activeSelf);

        // tutorial 1: gather wood at the pond, walk back, take the kit out of the warehouse, make a knife at the forge
        OpenTutorial(1);
        Assert.Equal(200, D.teachingOpening);
        Assert.Equal(13100, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 0.5", "WorldMapSystem.worldMapPlaces[13].MapPlaceButton",
            "WorldMapSystem.worldMapPlaces[13].MapPlaceButton", "wait 0.5");
        Assert.Equal(13106, Mw.mianEventDate[2]);
        Assert.Equal(12, D.mianPlaceId);
        Play.Then("Input.Press Alpha1", "wait 0.5", "WorldMapSystem.worldMapPlaces[11].MapPlaceButton",
            "WorldMapSystem.worldMapPlaces[11].MapPlaceButton", "wait 0.5");
        Assert.Equal(201, D.teachingOpening);
        Play.Then("WorldMapSystem.LookToChoosePlace", "wait 0.5", "WorldMapSystem.WorkButton 1");
        Assert.Equal(202, D.teachingOpening);
        Until(() => Mw.evenIsShowing);
        Assert.Equal(13107, Mw.mianEventDate[2]);
        Assert.Equal(1, D.GetItemNumber(D.MianActorID(), 3003));
        Play.Then("GetItemWindow.CloseWindow", "wait 0.5", "Input.Press Alpha1", "wait 0.5");
        // the kit's four items shown together
        Assert.Equal(new[] { true, true, true, true, false }, GetItemWindow.instance.itemBack.Take(5).Select(b => b.activeSelf));
        Play.Then("GetItemWindow.CloseWindow", "wait 0.5");
        int hammer = D.actorItemsDate[-999].Keys.Single(id => D.GetItemDate(id, 999) == "50003");
        Assert.Equal(1000002, hammer);
        Play.Then("WorldMapSystem.worldMapPlaces[12].MapPlaceButton", "WorldMapSystem.worldMapPlaces[12].MapPlaceButton", "wait 0.5");
        Assert.Equal(203, D.teachingOpening);
        part = D.mianPartId;
        Dictionary<int, int[]> lots = D.homeBuildingsDate[part][12];
        int hall = lots.First(b => b.Value[0] == 1001).Key, forge = lots.First(b => b.Value[0] == 1003).Key;
        Play.Then("WorldMapSystem.InToPlaceHome", "wait 0.5", "HomeSystem.CloseBuildingWindow", "wait 0.5",
            $"HomeSystem.ShowBuildingWindow {part} 12 {hall}", "wait 0.5", "Warehouse.OpenWarehouse", "wait 0.5",
            $"Warehouse.ChangeItem WarehouseItem {hammer} 1", "Warehouse.ChangeItem WarehouseItem 5003 1", "Warehouse.CloseWarehouse", "wait 0.5",
            "HomeSystem.CloseBuildingWindow", "wait 0.5", $"HomeSystem.ShowBuildingWindow {part} 12 {forge}", "wait 0.5",
            "MakeSystem.ShowMakeWindow", "wait 0.5", $"MakeSystem.SetMianItemId {hammer}", "MakeSystem.SetSecondItemId 5003",
            "MakeSystem.SetUseResourceLevel 1", "MakeSystem.StartMake", "wait 0.5", "OnClick.Index", "wait 0.5");
        Assert.Equal(204, D.teachingOpening);
        Play.Then("MakeSystem.GetItem", "wait 0.5");
        Assert.Equal(13115, Mw.mianEventDate[2]);
        Assert.Contains(D.actorItemsDate[D.MianActorID()].Keys, id => D.GetItemDate(id, 999) == "5004");
        EndTutorial();
        Assert.Equal(2, D.teachingId);

        // tutorial 2: the event starts a fight with a bandit; the range set to 4.0, the walk in, blows and the fight's own
        // tutorial events (a blocked blow, three blows in a row, the gongfa lesson), to the fight's end
        OpenTutorial(2);
        Assert.Equal(300, D.teachingOpening);
        Assert.Equal(13200, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 1");
        Assert.Equal(2, StartBattle.instance.enemyTeamId);
        Play.Then("StartBattle.OpenBattleWindow", "wait 0.5", "BattleSystem.actorNeedRangeSlider.value = 40", "BattleSystem.SetActorMoveTyp", "wait 0.5");
        Assert.Equal(13222, Mw.mianEventDate[2]);
        Assert.Equal(new[] { 13222, 13209, 13210, 13213, 13214 }, Fight(13230));
        Assert.Equal(303, D.teachingOpening);
        EndTutorial();
        Assert.Equal(3, D.teachingId);

        // tutorial 3: read the book in the hut's study room, practise its gongfa to a barrier, level it up on the disk
        OpenTutorial(3);
        Assert.Equal(400, D.teachingOpening);
        Assert.Equal(13300, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 0.5", "GetItemWindow.CloseWindow", "wait 0.5");
        part = D.mianPartId;
        int lot = D.homeBuildingsDate[part][12].First(b => b.Value[0] == 1004).Key;
        int book = D.actorItemsDate[D.MianActorID()].Keys.Single(id => D.GetItemDate(id, 999) == "30003");
        string study = $"HomeSystem.ShowBuildingWindow {part} 12 {lot}";
        Play.Then("WorldMapSystem.worldMapPlaces[12].MapPlaceButton", "wait 0.5", "WorldMapSystem.InToPlaceHome", "wait 0.5",
            "HomeSystem.CloseBuildingWindow", "wait 0.5", study, "wait 0.5", "HomeSystem.OpenStudyWindow", "wait 0.5",
            "HomeSystem.SetChooseBookWindow", "wait 0.5", $"Item,{book}.Toggle.isOn = true", "HomeSystem.SetReadBookId", "wait 0.5",
            "HomeSystem.StartReadBook");
        Until(() => OnClick.instance.ID == 902 && !OnClick.instance.Over);
        Play.Then("OnClick.Index", "ReadBook.ReadTimeSwitch");
        Until(() => Mw.evenIsShowing);
        Assert.Equal(401, D.teachingOpening);
        Assert.Equal(13308, Mw.mianEventDate[2]);
        Assert.True(D.actorGongFas[D.MianActorID()].ContainsKey(101), "the gongfa learnt from the book");
        string[] gongFa = { study, "wait 0.5", "HomeSystem.OpenStudyWindow", "wait 0.5", "HomeSystem.SetStudySkill", "wait 0.5",
            "HomeSystem.baseMianActorGongFa[0].Toggle.isOn = true", "GongFa,101.Toggle.isOn = true", "HomeSystem.StartStudy", "wait 0.5" };
        Play.Then("Input.Press Alpha1", "wait 0.5");
        Play.Then(gongFa);
        for (int i = 0; i < 40 && !(YesOrNoWindow.instance.yesOrNoIsShow && OnClick.instance.ID == 901); i++)
            Play.Then("HomeSystem.StudySkillUp", "wait 0.1");
        Until(() => !OnClick.instance.Over);
        Play.Then("OnClick.Index", "wait 0.5");
        Assert.Equal(402, D.teachingOpening);
        Assert.Equal(13309, Mw.mianEventDate[2]);
        // the disk walked; a study that breaks off sends the hero back to try again
        Play.Then("Input.Press Alpha1", "wait 0.5");
        for (int i = 0; i < 5 && Mw.mianEventDate[2] != 13311; i++)
        {
            Play.Then(gongFa);
            Play.Then("HomeSystem.StartStudyGongFa");
            Until(() => OnClick.instance.ID == 903 && !OnClick.instance.Over);
            Play.Then("OnClick.Index");
            Assert.Equal(403, D.teachingOpening);
            if (Home.WalkStudyDisk())
            {
                Until(() => OnClick.instance.ID == 508 && !OnClick.instance.Over);
                Play.Then("OnClick.Index");
            }
            Until(() => Mw.evenIsShowing && !HomeSystem.instance.buildingWindowOpend);
            if (Mw.mianEventDate[2] == 13310)
            {
                Play.Then("Input.Press Alpha1", "wait 0.5");
                Assert.Equal(402, D.teachingOpening);
            }
        }
        Assert.Equal(13311, Mw.mianEventDate[2]);
        EndTutorial();
        Assert.Equal("Menu", Scene);
        Assert.Equal(4, D.teachingId);

        // tutorial 4: the event opens the fight's start window; its event sends the hero to the actor menu to set the qi
        // (the menu closes only at 60 / 35 / 50); the next event starts the fight, to its end
        OpenTutorial(4);
        Assert.Equal(13400, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 2");
        Assert.Equal(13421, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 0.5", "ActorMenu.ShowActorMenu false", "wait 1");
        Assert.False(ActorMenu.instance.closeButton.activeSelf);
        foreach (int[] qi in new[] { new[] { 0, 60 }, new[] { 1, 35 }, new[] { 2, 50 } })
            for (int i = 0; i < qi[1]; i++) Play.Then("ActorMenu.SetQiValue " + qi[0]);
        Assert.True(ActorMenu.instance.closeButton.activeSelf);
        Play.Then("ActorMenu.CloseActorMenu", "wait 0.5");
        Assert.Equal(13423, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 1");
        Assert.True(BattleSystem.instance.battleWindow.activeSelf);
        Fight(13430);
        EndTutorial();
        Assert.Equal(5, D.teachingId);

        // tutorial 5: the event opens the shop and holds its choice while the shop is open; a sword too dear, a rice cake
        OpenTutorial(5);
        Assert.Equal(13500, Mw.mianEventDate[2]);
        Play.Then("Input.Press Alpha1", "wait 1");
        ShopSystem shop = ShopSystem.instance;
        Assert.True(shop.shopWindow.activeSelf);
        hero = D.MianActorID();
        int sword = shop.shopItems.Keys.First(id => D.GetItemDate(id, 999) == "10001");
        Play.Then($"ItemIcon,{sword},3,0.Button.OnPointerClick", "ShopSystem.ShopOK", "wait 1");
        Assert.Equal("You have not enough money.", YesOrNoWindow.instance.yesOrNoMassage.text);
        Play.Then("OnClick.Index", "wait 1", "ShopSystem.ShopRest", "Input.Press Alpha1", "wait 0.5");
        Assert.Equal(13502, Mw.mianEventDate[2]);
        Play.Then("ItemIcon,40002,3,0.Button.OnPointerClick", "ShopSystem.ShopOK", "wait 1", "OnClick.Index", "wait 1",
            "ShopSystem.CloseShopWindow", "wait 1");
        Assert.Equal(0, D.GetItemNumber(hero, sword));
        Assert.Equal(1, D.GetItemNumber(hero, 40002));
        EndTutorial();
        // all six done: the menu says so as it shows the tutorial list again
        Assert.Equal(7, D.teachingId);
        Assert.Equal("You can start a new game now.", YesOrNoWindow.instance.yesOrNoMassage.text);
        Assert.All(MainMenu.instance.teachingEnd, end => Assert.True(end.activeSelf));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>A tutorial opened from the menu's list, its world awaited.</summary>
    static void OpenTutorial(int teachingId)
    {
        Play.Then("MainMenu.OpenTeaching " + teachingId);
        Until(() => Loaded("Main"));
    }

    /// <summary>The tutorial's last event answered, and the way back to the menu awaited.</summary>
    static void EndTutorial()
    {
        Play.Then("Input.Press Alpha1");
        Until(() => Loaded("Menu"));
    }

    /// <summary>A tutorial's fight as a player goes through it: each event answered, time let go when it is paused, the
    /// sword's gongfa used when the fight waits for it, the end window closed; until the tutorial's last event. The events shown.</summary>
    static List<int> Fight(int last)
    {
        BattleSystem b = BattleSystem.instance;
        List<int> shown = new List<int>();
        for (int i = 0; i < 300 && !(Mw.evenIsShowing && Mw.mianEventDate[2] == last); i++)
        {
            if (Mw.evenIsShowing)
            {
                shown.Add(Mw.mianEventDate[2]);
                Play.Then("Input.Press Alpha1", "wait 0.5");
                continue;
            }
            if (b.closeBattleEndWindowButton.gameObject.activeSelf) Play.Then("BattleSystem.CloseBattleEndWindow", "wait 3");
            else if (b.timePause && !b.aotoPause) Play.Then("BattleSystem.TimePauseButton");
            if (b.aotoPause && b.actorGongFaHolder[0].GetComponentsInChildren<Button>().Any(t => t.name == "GongFaIcon,102" && t.interactable))
                Play.Then("GongFaIcon,102.Button.OnPointerClick");
            Play.Then("wait 0.5");
        }
        Assert.Equal(last, Mw.mianEventDate[2]);
        return shown;
    }

    /// <summary>The scene is loaded and the loading window gone.</summary>
    static bool Loaded(string scene)
    {
        return Scene == scene && !Loading.instance.LoadingWindow.activeSelf;
    }

    /// <summary>Time passes (a quarter second at a time, at most a minute) until the screen shows what is awaited.</summary>
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 240 && !done(); i++) Play.Then("wait 0.25");
    }
}
