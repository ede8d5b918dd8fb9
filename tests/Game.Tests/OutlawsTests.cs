using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Who seeks the hero out after a turn: a person who hates him, and the outlaws of River Plain's camp, in one
/// new game. The dice are held from its start (the world) and from each test's start (the turns; loading the world
/// scene seeds them anew). The tests run in the order written.</summary>
[TestCaseOrderer("HomeJobsTests+AsWritten", "Game.Tests")]
public class OutlawsTests : IClassFixture<OutlawsTests.World>
{
    public class World
    {
        /// <summary>The rules tests' new game, its world made with the dice held.</summary>
        public World()
        {
            // Seeded before the world is made, so the same world comes each run.
            Random.InitState(7);
            new MiscRulesTests.World();
        }
    }

    public OutlawsTests(World world) { }

    static DateFile Df { get { return DateFile.instance; } }

    /// <summary>Turns until one ends in a battle; the battle start window's texts.</summary>
    static string TurnsToABattle()
    {
        // Gives up after six turns with an empty string, which fails the asserts that follow.
        for (int t = 0; t < 6; t++)
        {
            Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10");
            // Answers up to three queued events with choice 1 so the turn window can close.
            for (int k = 0; k < 3 && MassageWindow.instance.evenIsShowing; k++) Play.Then("Input.Press Alpha1", "wait 1");
            string shown = Play.Then("UIDate.CloseTrunChangeWindow", "wait 3", "show");
            if (StartBattle.instance.startBattleWindow.activeSelf) return shown;
        }
        return "";
    }

    /// <summary>The battle in the start window fought by auto battle to its end and closed; what the screen shows then.</summary>
    static string Fight()
    {
        Play.Then("StartBattle.OpenBattleWindow", "BattleSystem.autoBattle.isOn = true", "wait 3");
        // Waits up to 40 × 2 s = 80 s for the battle to end.
        for (int i = 0; i < 40 && !BattleSystem.instance.closeBattleEndWindowButton.gameObject.activeSelf; i++) Play.Then("wait 2");
        return Play.Then("BattleSystem.CloseBattleEndWindow", "wait 3", "show");
    }

    /// <summary>A townsperson who hates the hero and is told to seek him out (what PeopleLifeAI does when one comes to
    /// hate him) finds him in his town: a battle against him opens after the turn (team 102), and after it the turns go on.</summary>
    [Fact]
    public void OneWhoHatesTheHeroFindsHimAndFightsAfterTheTurn()
    {
        Play.Then("WorldMapSystem.ShowPartWorldMapWindow 0", "wait 1", "WorldMapSystem.partButton[0].Button.onClick.Invoke", "wait 1", "OnClick.Index", "wait 18");
        int mian = Df.MianActorID();
        int foe = Df.GetPlaceActors(Df.mianPartId, Df.mianPlaceId).First(id => id != mian && int.Parse(Df.GetActorDate(id, 11, false)) > 14);
        Df.AddSocial(foe, mian, 402);
        Df.SetMoveToActor(foe, mian, 701);
        // Seeded after the travel above, since loading the world scene reseeds the dice.
        Random.InitState(1);
        string start = TurnsToABattle();
        Assert.Equal(102, StartBattle.instance.enemyTeamId);
        Assert.Contains("StartBattle/enemyTeamBattler,0/StartBattleEnemyNameText: " + Df.GetActorName(foe, false, false), start);
        Fight();
        int turn = Df.dayTrun;
        Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10", "UIDate.CloseTrunChangeWindow", "wait 3");
        Assert.NotEqual(turn, Df.dayTrun);
        Assert.False(UIDate.instance.trunChangeWindow.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>In River Plain the camp's outlaws (actor key 6 = 1) come to the hero's place over the turns, and one robs
    /// him: the theft is shown after the turn with its choice, and answering it takes what was stolen.</summary>
    [Fact]
    public void TheCampsOutlawsComeToTheHeroAndRobHim()
    {
        int mian = Df.MianActorID(), station = Df.baseWorldDate[0][2][1];
        for (int r = 0; r < 7; r++) UIDate.instance.ChangeResource(mian, r, 10000, false); // enough to travel and be worth robbing
        // the battle before sent the hero out of the town; a region is left from its stronghold, reached on foot
        Play.Then($"WorldMapSystem.worldMapPlaces[{station}].MapPlaceButton", $"WorldMapSystem.worldMapPlaces[{station}].MapPlaceButton", "wait 3",
            "MassageWindow.CloseMassage", "wait 1", "WorldMapSystem.ShowPartWorldMapWindow 0", "wait 1", "WorldMapSystem.partButton[1].Button.onClick.Invoke",
            "wait 1", "OnClick.Index", "wait 18");
        // Seeded again after the travel, for the same reason as the first test.
        Random.InitState(7);
        int[] theft = null;
        string shown = "";
        for (int t = 0; t < 6 && theft == null; t++)
        {
            // The turn window is left open while looking for the theft, so the dump still holds
            // the theft's texts.
            shown = Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10", "show");
            // 205 is the theft event, as queued by hand in the rules tests.
            theft = UIDate.instance.aiEventDate.FirstOrDefault(e => e[2] == 205);
            if (theft == null) Play.Then("UIDate.CloseTrunChangeWindow", "wait 3");
        }
        Assert.NotNull(theft);
        // Read before the choice is answered; answering takes theft[5] of resource theft[4].
        int thief = theft[1], stolen = ActorMenu.instance.ActorResource(mian)[theft[4]];
        Assert.Equal(new[] { "17", "1" }, new[] { Df.GetActorDate(thief, 19, false), Df.GetActorDate(thief, 6, false) }); // an outlaw of the camp
        Assert.Contains(thief, Df.GetPlaceActors(Df.mianPartId, Df.mianPlaceId));
        Assert.Contains("MassageWindow/massageTitleText: A thief", shown);
        Assert.Contains($"MassageWindow/massageText: {Df.GetActorName(thief, false, false)} steals {theft[5]} {Df.resourceDate[theft[4]][0]} from you.", shown);
        Assert.Contains("MassageWindow/chooseHolder/Choose,20002/ChooseText: 1. Go on.", shown);
        Play.Then("Input.Press Alpha1", "wait 1", "UIDate.CloseTrunChangeWindow", "wait 3");
        Assert.Equal(stolen - theft[5], ActorMenu.instance.ActorResource(mian)[theft[4]]);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>An outlaw talked to and beaten in a fight (team 5) may ask to follow the hero (event 252, at the team's
    /// odds and his level's), and joins him through the get-actor window.</summary>
    [Fact]
    public void ABeatenOutlawAsksToFollowAndJoins()
    {
        // Relies on the previous test having brought the hero to River Plain. First throws if no
        // matching outlaw is at his place.
        int outlaw = Df.GetPlaceActors(Df.mianPartId, Df.mianPlaceId).First(id => Df.GetActorDate(id, 6, false) == "1" && Df.GetActorDate(id, 20, false) == "9");
        string name = Df.GetActorName(outlaw, false, false);
        // the place chosen anew shows its lists; the outlaws are in the list of enemies
        Play.Then($"WorldMapSystem.worldMapPlaces[{(Df.mianPlaceId == 0 ? 1 : 0)}].MapPlaceButton", $"WorldMapSystem.worldMapPlaces[{Df.mianPlaceId}].MapPlaceButton",
            "WorldMapSystem.placeActorToggle[1].isOn = true");
        Assert.Contains("MassageWindow/chooseHolder/Choose,9004/ChooseText: 2. Fight " + name + ".",
            Play.Then($"WorldMapSystem.actorHolder.Actor,{outlaw}.SetPlaceActor.actorButton.OnPointerClick", "wait 1", "show"));
        Play.Then("Input.Press Alpha2", "wait 1");
        Assert.Equal(5, StartBattle.instance.enemyTeamId);
        // Seeded before the fight so the beaten outlaw's ask comes every run.
        Random.InitState(3);
        Fight();
        string asked = Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10", "show"); // what waits for the turn's end
        Assert.Contains($"MassageWindow/massageText: {name} was beaten by you and asks to follow you.", asked);
        Assert.Contains($"MassageWindow/chooseHolder/Choose,20010/ChooseText: 1. Take {name} along.", asked);
        string joined = Play.Then("Input.Press Alpha1", "wait 1", "show");
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,0/actorNameText,0: " + name, joined);
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,0/getTypText,0: Joined", joined);
        Assert.Contains(outlaw, Df.actorFamilyDate);
        Assert.Empty(Engine.Errors);
    }
}

