using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the cricket fights and what people ask of the hero rest on, and the people met on the map, in the
/// world of one new game. The tests run in the order written: the last ones stand in the town the one before walks to.</summary>
[TestCaseOrderer("HomeJobsTests+AsWritten", "Game.Tests")]
public class MiscRulesTests : IClassFixture<MiscRulesTests.World>
{
    public class World
    {
        public World()
        {
            Play.Run("wait 15", "MainMenu.HidStartMask", "wait 2", "MainMenu.ShowStartGameWindow",
                "NewGame.inputSurname.text = Li", "NewGame.inputName.text = Ann", "NewGame.SetAbilityIcon 6", "NewGame.ToNewGame",
                "wait 1", "OnClick.Index", "wait 40", "MassageWindow.CloseMassage", "wait 1");
        }
    }

    /// <summary>
    /// Taking the fixture makes xUnit build the one game before these tests and share it among
    /// them.
    /// </summary>
    public MiscRulesTests(World world) { }

    static DateFile Df { get { return DateFile.instance; } }

    /// <summary>Three crickets of one colour (3 golden: 50 health, 50 bite; 1 black: 20 and 20) for an actor.</summary>
    static int[] Crickets(int actorId, int colorId)
    {
        int[] ids = new int[3];
        for (int i = 0; i < 3; i++)
        {
            ids[i] = Df.MakeNewItem(60001, 0, 0, 50, 20);
            GetQuquWindow.instance.MakeQuqu(ids[i], colorId, 0);
            // The new cricket is handed to the actor, so the fight and the counts see it in that
            // actor's items.
            Df.GetItem(actorId, ids[i], 1, false, -1, 0);
        }
        return ids;
    }

    /// <summary>A cricket fight with the given crickets to its end, opened by talking to the person; the fame the hero won or lost.</summary>
    static int Fight(int enemy, int[] mine)
    {
        int mian = Df.MianActorID();
        // Resource 6 is fame. The fight's result is read as the change in it.
        int fame = ActorMenu.instance.ActorResource(mian)[6];
        Play.Then("ActorMenu.ShowActorMenu false", "wait 1", $"ActorMenu.SetActorAttr {enemy}", "ActorMenu.actorTalkButton.Button.onClick.Invoke",
            "wait 1", "Input.Press Alpha5", "wait 1");
        for (int i = 0; i < 3; i++) Play.Then($"QuquBattleSystem.SetQuqu {i}", $"ActorMenu.UpdateItemInformation {mine[i]}", "QuquBattleSystem.SetQuquId");
        Play.Then("QuquBattleSystem.QuquBattle", "wait 1", "OnClick.Index", "wait 30");
        // Every fight must end with its window closed, or the next steps would act on a stale
        // window.
        Assert.False(QuquBattleSystem.instance.ququBattleWindow.activeSelf);
        return ActorMenu.instance.ActorResource(mian)[6] - fame;
    }

    /// <summary>How many rounds of the last fight the golden crickets won.</summary>
    static int GoldenRounds()
    {
        return QuquBattleSystem.instance.battleMassageText.text.Split('\n').Count(l => l == "Golden cricket wins the round.");
    }

    [Fact]
    public void TheStrongerCricketsWinTheFight()
    {
        int mian = Df.MianActorID();
        UIDate.instance.ChangeResource(mian, 6, 100, false);
        int spouse = Df.actorFamilyDate.First(id => id != mian);
        int[] black = Crickets(spouse, 1);
        Assert.True(Fight(spouse, Crickets(mian, 3)) > 0);
        Assert.True(GoldenRounds() >= 2);
        // Only the black crickets the spouse still holds are taken, so LoseItem is never asked for
        // one that is gone.
        foreach (int id in black.Where(id => Df.GetItemNumber(spouse, id) > 0)) Df.LoseItem(spouse, id, 1, false);
        Crickets(spouse, 3);
        // Sides swapped: the spouse's golden crickets should still win two rounds, and the hero's
        // fame must not rise.
        Assert.True(Fight(spouse, Crickets(mian, 1)) <= 0);
        Assert.True(GoldenRounds() >= 2);
    }

    /// <summary>What the people's lives ask of the hero and take from him, handed to the turn as PeopleLifeAI hands them
    /// (event, actor, what it names): each is answered, the thing moves, and the turn ends and saves.</summary>
    [Fact]
    public void WhatPeopleAskOrTakeOfTheHeroIsAnsweredAndTheTurnSaves()
    {
        int mian = Df.MianActorID(), spouse = Df.actorFamilyDate.First(id => id != mian);
        string name = Df.GetActorName(spouse, false, false);
        // GetItem returns the new cake's id, which is used for both owners' counts.
        int cake = Df.GetItem(mian, 40002, 1, true), money = ActorMenu.instance.ActorResource(mian)[5];
        // The events are queued after the turn has begun, so this turn's processing is what shows
        // them.
        Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 1");
        // Entries follow the shape used here: {0, actor, event, actor, item}. For 205 the last two
        // are the resource index and the amount (5 = money, 100).
        UIDate.instance.aiEventDate.Add(new[] { 0, spouse, 207, spouse, cake });
        UIDate.instance.aiEventDate.Add(new[] { 0, spouse, 205, spouse, 5, 100 });
        string ask = Play.Then("wait 10", "show");
        Assert.Contains($"MassageWindow/massageText: {name} is in low spirits and asks you for Rice Cake.", ask);
        Assert.Contains($"MassageWindow/chooseHolder/Choose,20003/ChooseText: 1. Give {name} Rice Cake.", ask);
        Assert.Contains("UIDate/trunSaveText: Saving...", ask);
        string take = Play.Then("Input.Press Alpha1", "wait 1", "show");
        Assert.Equal(new[] { 0, 1 }, new[] { Df.GetItemNumber(mian, cake), Df.GetItemNumber(spouse, cake) });
        Assert.Contains($"MassageWindow/massageText: {name} steals 100 Money from you.", take);
        Play.Then("Input.Press Alpha1", "wait 1");
        Assert.Equal(money - 100, ActorMenu.instance.ActorResource(mian)[5]);
        Assert.False(MassageWindow.instance.evenIsShowing);
        // Pending work is let finish before the save file is looked for.
        Play.Settle();
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "SaveFiles", "Date_0", "TW_Save_Date_0.twV0")));
        Play.Then("UIDate.CloseTrunChangeWindow", "wait 2");
        Assert.Empty(Engine.Errors);
    }

    /// <summary>People in the list of a town's people, clicked, are talked to: one trades at the shop of the town he comes
    /// from, a cricket fight with him, staked on another person of the town by a click, won, brings that person along;
    /// a third is fought.</summary>
    [Fact]
    public void PeopleMetInATownAreTalkedToWonInACricketFightAndFought()
    {
        Play.Then("WorldMapSystem.ShowPartWorldMapWindow 0", "wait 1", "WorldMapSystem.partButton[0].Button.onClick.Invoke", "wait 1", "OnClick.Index", "wait 18");
        Transform list = WorldMapSystem.instance.actorHolder;
        // Each list child is named "Actor,{id}", so the id is the part after the comma.
        int[] people = Enumerable.Range(0, list.childCount).Select(i => int.Parse(list.GetChild(i).name.Split(',')[1]))
            .Where(id => id != Df.MianActorID()).ToArray();
        // Needs at least three people besides the hero, or the indexing throws.
        string name = Df.GetActorName(people[0], false, false), trader = Df.GetActorName(people[1], false, false), staked = Df.GetActorName(people[2], false, false);
        int[] mine = Crickets(Df.MianActorID(), 3);
        string talk = Play.Then($"WorldMapSystem.actorHolder.Actor,{people[1]}.SetPlaceActor.actorButton.OnPointerClick", "wait 1", "show");
        Assert.Contains("MassageWindow/massageTitleText: " + trader, talk);
        Assert.Contains($"MassageWindow/chooseHolder/Choose,9002/ChooseText: 1. Trade with {trader}.", talk);
        Play.Then("Input.Press Alpha1", "wait 1");
        Assert.Equal("General Store - " + trader, ShopSystem.instance.shopNameText.text);
        Assert.Contains(ShopSystem.instance.shopItems.Keys, id => Df.GetItemDate(id, 999, true) == "40002");
        Play.Then("ShopSystem.CloseShopWindow", "wait 1", $"WorldMapSystem.actorHolder.Actor,{people[1]}.SetPlaceActor.actorButton.OnPointerClick", "wait 1",
            "Input.Press Alpha5", "wait 1", $"QuquBattleSystem.actorHolder.Actor,{people[2]}.Toggle.isOn = true");
        Assert.Equal(staked, QuquBattleSystem.instance.bodyActorNameText.text);
        for (int i = 0; i < 3; i++) Play.Then($"QuquBattleSystem.SetQuqu {i}", $"ActorMenu.UpdateItemInformation {mine[i]}", "QuquBattleSystem.SetQuquId");
        string won = Play.Then("QuquBattleSystem.QuquBattle", "wait 1", "OnClick.Index", "wait 30", "show");
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,0/actorNameText,0: " + staked, won);
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,0/getTypText,0: Joined", won);
        Assert.Contains(people[2], Df.actorFamilyDate);
        Play.Then("GetActorWindow.CloseWindow", "wait 1");

        Assert.Contains($"MassageWindow/chooseHolder/Choose,9004/ChooseText: 3. Fight {name}.",
            Play.Then($"WorldMapSystem.actorHolder.Actor,{people[0]}.SetPlaceActor.actorButton.OnPointerClick", "wait 1", "show"));
        string fight = Play.Then("Input.Press Alpha3", "wait 1", "show");
        Assert.Contains("StartBattle/enemyTeamBattler,0/StartBattleEnemyNameText: " + name, fight);
        Play.Then("StartBattle.OpenBattleWindow", "BattleSystem.autoBattle.isOn = true", "wait 3");
        for (int i = 0; i < 40 && !BattleSystem.instance.closeBattleEndWindowButton.gameObject.activeSelf; i++) Play.Then("wait 2");
        Play.Then("BattleSystem.CloseBattleEndWindow", "wait 3");
        Assert.False(BattleSystem.instance.battleWindow.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The hero stands on the list of the town he is in, so its people live their lives about him: a turn there
    /// (their odds of asking held to sure, the hero rich) brings what one of them asks, shown after the turn with its texts and choices,
    /// and giving it wins his favour.</summary>
    [Fact]
    public void TheTownsPeopleAskOfTheHeroAmongThem()
    {
        int mian = Df.MianActorID(), station = Df.baseWorldDate[0][2][1];
        Play.Then($"WorldMapSystem.worldMapPlaces[{station}].MapPlaceButton", $"WorldMapSystem.worldMapPlaces[{station}].MapPlaceButton", "wait 3",
            "MassageWindow.CloseMassage", "wait 1");
        Assert.Contains(mian, Df.GetPlaceActors(2, station));
        Assert.NotNull(WorldMapSystem.instance.actorHolder.Find("Actor," + mian));
        // Resources 0..5 are set high enough for any of them to be asked for.
        for (int r = 0; r < 6; r++) UIDate.instance.ChangeResource(mian, r, 10000, false); // enough of each to be asked for
        // Column 23 is forced to "100" only for this turn. The finally sets it to "10" even if the
        // turn throws, so later tests see that value.
        foreach (var row in Df.goodnessDate.Values) row[23] = "100";
        Random.InitState(3);
        string ask;
        try { ask = Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10", "UIDate.CloseTrunChangeWindow", "wait 2", "show"); }
        finally { foreach (var row in Df.goodnessDate.Values) row[23] = "10"; }
        // The first queued event: slot 1 is the asking person, slot 2 the event id.
        int[] asked = UIDate.instance.aiEventDate[0];
        int person = asked[1], favour = Df.GetActorFavor(false, mian, person, false, false);
        Assert.Contains(person, Df.GetPlaceActors(2, station));
        Assert.Contains("MassageWindow/massageTitleText: " + Df.eventDate[asked[2]][0], ask);
        Assert.Contains("MassageWindow/actorNameText: " + Df.GetActorName(person, false, false), ask);
        Assert.Contains("MassageWindow/chooseHolder/Choose,20009/ChooseText: 2. Refuse.", ask);
        Play.Then("Input.Press Alpha1", "wait 1");
        Assert.True(Df.GetActorFavor(false, mian, person, false, false) > favour);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>A tip goes when its time runs out: gains given together show together, and the next shows alone.</summary>
    [Fact]
    public void ATipGoesWhenItsTimeRunsOut()
    {
        int mian = Df.MianActorID();
        string tip = "TipsWindow/tips/tipsMassage: ";
        // Gains given within one tip's time are joined with " / " in a single tip.
        Assert.Contains(tip + "You got 100 Money. / You got 50 Wood.",
            Play.Then("wait 5", $"UIDate.ChangeResource {mian} 5 100", $"UIDate.ChangeResource {mian} 1 50", "show"));
        Assert.DoesNotContain(tip, Play.Then("wait 5", "show"));
        // The trailing newline shows the new tip holds only this gain.
        Assert.Contains(tip + "You got 10 Money.\n", Play.Then($"UIDate.ChangeResource {mian} 5 10", "show"));
    }
}
