using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The world map, time passing and stories, from the start as a player types it. One new game is
/// shared: its first event answered (leaving the shrine with a rice cake), it stands in the start glade. The tests run
/// in the order written: the world map job travels into the province and sets people to work there, the first turn
/// of the game is the time job's, the story job walks a story; the rule tests follow.</summary>
[TestCaseOrderer("HomeJobsTests+AsWritten", "Game.Tests")]
public class WorldJobsTests : IClassFixture<WorldJobsTests.NewGame>
{
    public class NewGame
    {
        public NewGame()
        {
            Play.Run("wait 15", "MainMenu.HidStartMask", "wait 2", "MainMenu.ShowStartGameWindow",
                "NewGame.inputSurname.text = Li", "NewGame.inputName.text = Ann", "NewGame.ToNewGame", "wait 1", "OnClick.Index", "wait 15",
                "Input.Press Alpha2", "wait 1", "GetItemWindow.CloseWindow", "wait 1");
        }
    }

    static DateFile D { get { return DateFile.instance; } }
    static int Money { get { return ActorMenu.instance.ActorResource(D.MianActorID())[5]; } }
    static string Click(int placeId) { return "WorldMapSystem.worldMapPlaces[" + placeId + "].MapPlaceButton"; }

    public WorldJobsTests(NewGame game) { }

    [Fact]
    public void WorldMapJob_TravelMoveWorkHeal()
    {
        Assert.Equal(new[] { 15, 9999 }, new[] { D.mianWorldId, D.mianPartId });
        int days = D.dayTime, money = Money;

        // the part map of the province, then its first part's button (a MoveToNewMap): asked, then the journey
        string partMap = Play.Then("WorldMapSystem.ShowPartWorldMapWindow 0", "wait 1", "show");
        Assert.Contains("WorldMapSystem/partNameText,0: North Hills", partMap);
        Assert.Equal("partWorldButton,0,2,0", WorldMapSystem.instance.partButton[0].name);
        int[] need = WorldMapSystem.instance.GetMoveTime(0, 2);
        string ask = Play.Then("WorldMapSystem.partButton[0].Button.onClick.Invoke", "wait 1", "show");
        Assert.Equal(601, OnClick.instance.ID);
        Assert.Contains($"It takes {need[0]} days and {need[1]} money to travel to Pine ProvinceNorth Hills - Pine Town?", ask);
        string arrived = Play.Then("OnClick.Index", "wait 18", "show");
        int station = D.baseWorldDate[0][2][1];
        Assert.Equal(new[] { 0, 2, station }, new[] { D.mianWorldId, D.mianPartId, D.mianPlaceId });
        Assert.Equal(days - need[0], D.dayTime);
        Assert.Equal(money - need[1], Money);
        Assert.False(WorldMapSystem.instance.partWorldMapWindow.activeSelf);
        // the place and its resources shown
        Assert.Contains("UIDate/moveMapPlaceName: Pine / Pine Town", arrived);
        Assert.Contains("UIDate/placeFoodText: " + D.GetPlaceResource(2, station)[0], arrived);
        Assert.True(WorldMapSystem.instance.inToPlaceHomeButton.interactable);
        // the place's home entered from the map (its list and first lot shown in place of the map), then left
        string home = Play.Then("WorldMapSystem.InToPlaceHome", "wait 1", "show");
        Assert.Contains($"HomeSystem/homeListHolder/ListHome,2,{station}/ListHomeNameText: Pine Town", home);
        Assert.True(HomeSystem.instance.buildingWindowOpend);
        Assert.False(WorldMapSystem.instance.worldMapSystemHolder.gameObject.activeSelf);
        Play.Then("HomeSystem.CloseBuildingWindow", "wait 1", "HomeSystem.CloseHomeSystem", "wait 1");

        // people set to gather food here (they stay for the turn)
        Play.Then("WorldMapSystem.LookToChoosePlace", "wait 0.5", "WorldMapSystem.WorkButton 0", "WorldMapSystem.ChooseManpowerWork", "wait 0.5", "OnClick.Index", "wait 0.5");
        Assert.Equal(1, D.worldMapWorkState[2][station]);
        Assert.True(D.foodUPList[2].ContainsKey(station));

        // a step to a neighbour: chosen, then gone to, for the days its ground needs
        int next = WorldMapSystem.instance.playerNeighbor.First(p => p != D.baseWorldDate[0][2][1] && D.HaveShow(2, p) > 0);
        days = D.dayTime;
        Play.Then(Click(next), Click(next), "wait 1");
        Assert.Equal(next, D.mianPlaceId);
        Assert.Equal(days - D.GetMapMoveNeed(2, next), D.dayTime);
        Assert.Equal(D.baseHomeDate[2].ContainsKey(next), WorldMapSystem.instance.inToPlaceHomeButton.interactable);

        // people set to earn money here, then called back: they walk home for a turn (the part is not the home's)
        Play.Then("WorldMapSystem.LookToChoosePlace", "wait 0.5", "WorldMapSystem.WorkButton 5", "WorldMapSystem.ChooseManpowerWork", "wait 0.5", "OnClick.Index", "wait 0.5");
        Assert.Equal(6, D.worldMapWorkState[2][next]);
        string recall = Play.Then("WorldMapSystem.RemoveWorking", "wait 0.5", "show");
        Assert.Equal(151, OnClick.instance.ID);
        Assert.Contains("YesOrNoWindow/yesOrNoMassage: Do you want to call the workers back?", recall);
        Play.Then("OnClick.Index", "wait 0.5");
        Assert.False(D.HaveWork(2, next));
        Assert.Equal(new[] { 1, 1 }, D.backManpowerList[2][next]);
        Assert.Equal(0, UIDate.instance.GetUseManPower());

        // a far place: chosen, its path found and drawn, then walked step by step
        int far = Enumerable.Range(0, 25).First(p => Math.Abs(p % 5 - next % 5) + Math.Abs(p / 5 - next / 5) >= 3
            && Pathfinding.FindPath(next, p, true, false).Count >= 3);
        Play.Then(Click(far));
        List<Node> path = Pathfinding.FindPath(next, far, true, false);
        int steps = path.Count, cost = path.Last().costToHere;
        Assert.Equal(far, WorldMapSystem.instance.targetPlaceId);
        days = D.dayTime;
        Play.Then(Click(far), "wait " + (steps * 0.5 + 1));
        Assert.Equal(far, D.mianPlaceId);
        Assert.Equal(days - cost, D.dayTime);

        // healing: refused without herbs, as the code says; with them, the herbs are spent and the button is used up
        string refused = Play.Then("WorldMapSystem.MapHealing 0", "wait 0.5", "show");
        Assert.Equal(-1, OnClick.instance.ID);
        Assert.Contains("YesOrNoWindow/yesOrNoMassage: You need 60 herbs.", refused);
        Play.Then("YesOrNoWindow.CloseYesOrNoWindow", "wait 0.5", "UIDate.ChangeResource 10000 4 60", "WorldMapSystem.MapHealing 0", "wait 0.5");
        Assert.Equal(153, OnClick.instance.ID);
        Play.Then("OnClick.Index", "wait 2");
        Assert.Equal(0, ActorMenu.instance.ActorResource(D.MianActorID())[4]);
        Assert.False(D.mapHealing1);
        Assert.False(WorldMapSystem.instance.mapHealingButton[0].interactable);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TimeJob_TheTurnPasses()
    {
        int station = D.baseWorldDate[0][2][1];
        int food = ActorMenu.instance.ActorResource(D.MianActorID())[0];
        int gain = UIDate.instance.GetWorkPower(0, 2, station);
        Assert.True(gain > 0);
        Dictionary<int, int> ages = D.actorsDate.Keys.ToDictionary(a => a, a => int.Parse(D.GetActorDate(a, 11, false)));
        int cricket = D.GetItem(D.MianActorID(), 60001, 1, true);
        D.itemsDate[cricket][2001] = "1";
        D.itemsDate[cricket][2002] = "1";
        D.itemsDate[cricket][2003] = "0";
        Assert.True(D.dayTime < D.GetMaxDayTime());

        // days are left: the turn is asked for, then passes into the summer solstice
        string ask = Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "show");
        Assert.Equal(201, OnClick.instance.ID);
        Assert.Contains("YesOrNoWindow/yesOrNoMassage: Days are left in this turn. / Do you want to end this turn?", ask);
        string turn = Play.Then("OnClick.Index", "wait 10", "show");
        Assert.Equal(new[] { 1, 10, 30 }, new[] { D.year, D.dayTrun, D.dayTime });
        Assert.True(UIDate.instance.trunChangeWindow.activeSelf);
        Assert.Contains("UIDate/mianTrunText: Now: Summer Solstice Summer", turn);

        // the worked place's food gained, the workers called back home again
        Assert.Equal(food + gain, ActorMenu.instance.ActorResource(D.MianActorID())[0]);
        Assert.False(D.backManpowerList.ContainsKey(2));
        Assert.Equal(1, UIDate.instance.GetUseManPower());
        // the hero and everyone on the map lived the turn; those born in this turn are a year older
        Assert.Contains(D.MianActorID(), UIDate.instance.allActors);
        Assert.True(UIDate.instance.allActors.Count > 10);
        foreach (int actor in UIDate.instance.allActors.Where(a => D.GetActorDate(a, 26, false) == "0"))
        {
            bool birthday = D.GetDayTrun(int.Parse(D.GetActorDate(actor, 25, false))) == 10;
            Assert.Equal(ages[actor] + (birthday ? 1 : 0), int.Parse(D.GetActorDate(actor, 11, false)));
        }
        // the cricket a year older, and at its lifespan (1) dead
        Assert.Equal(new[] { "1", "0" }, new[] { D.itemsDate[cricket][2007], D.itemsDate[cricket][901] });
        // the season's turn event put new stories on the map
        Assert.Equal(6, D.worldMapState.Values.SelectMany(p => p.Values).Count(s => s[0] == 10001));
        // the healing of the place is there again
        Assert.True(D.mapHealing1);
        Play.Then("UIDate.CloseTrunChangeWindow", "wait 2");
        Assert.False(UIDate.instance.trunChangeWindow.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StoryJob_EnterWalkAndReward()
    {
        int place = D.mianPlaceId;
        Play.Then($"DateFile.SetStory true 2 {place} 10001 5", Click(place));
        Assert.True(WorldMapSystem.instance.openToStoryButton.interactable);
        string menu = Play.Then("WorldMapSystem.OpenToStory", "wait 1", "show");
        Assert.Contains("StorySystem/storyName: Old ruins", menu);
        Assert.False(StorySystem.instance.openStoryButton.interactable);

        // the food for the way, chosen from the bag
        Play.Then("StorySystem.UpdateItems -1", "wait 0.5");
        Assert.Equal("Item,40002", StorySystem.instance.itemHolder.GetChild(0).name);
        Play.Then("ActorMenu.choseItemId = 40002", "StorySystem.SetItem", "wait 0.5");
        Assert.Equal(40002, StorySystem.instance.useFoodId);
        Assert.True(StorySystem.instance.openStoryButton.interactable);
        int days = D.dayTime, money = Money;
        Play.Then("StorySystem.OpenStory", "wait 1");
        Assert.True(StorySystem.instance.storySystem.activeSelf);
        Assert.Equal(days - 2, D.dayTime);

        // the disk turned until the end of the road (the first turn asks to go in)
        Play.Then("StorySystem.SotryDiskRotation", "wait 0.5");
        Assert.Equal(402, OnClick.instance.ID);
        Play.Then("OnClick.Index", "wait 2.7");
        for (int i = 0; i < 60 && !MassageWindow.instance.evenIsShowing; i++) Play.Then("StorySystem.SotryDiskRotation", "wait 2.7");
        Assert.Equal(10001, MassageWindow.instance.mianEventDate[2]);

        // the reward taken, then the story left: it is gone from the map and the food eaten
        Play.Then("Input.Press Alpha1", "wait 1", "GetItemWindow.CloseWindow", "wait 1", "StorySystem.CloseStory", "wait 0.5");
        Assert.Equal(407, OnClick.instance.ID);
        Play.Then("OnClick.Index", "wait 1");
        Assert.False(StorySystem.instance.storySystem.activeSelf);
        Assert.False(D.HaveStory(2, place));
        Assert.True(Money >= money + 200);
        Assert.Equal(new[] { 40001 }, D.actorItemsDate[D.MianActorID()].Keys.Where(i => i >= 40000 && i < 50000).ToArray());
        Assert.Empty(Engine.Errors);
    }

    /// <summary>An actor of the given age and a lifespan of 80 whose birthday falls in the next turn; returns that turn.</summary>
    static int BirthdayNextTurn(int actor, int age)
    {
        int next = D.dayTrun - 2 <= 0 ? D.GetMaxTrun() : D.dayTrun - 2;
        D.actorsDate[actor][25] = D.GetDayTrun(next).ToString();
        D.actorsDate[actor][13] = D.actorsDate[actor][12] = "80";
        D.actorsDate[actor][11] = age.ToString();
        return next;
    }

    /// <summary>On an actor's birthday turn the years are counted against the lifespan: reaching it ends the life,
    /// a year short of it only makes one a year older.</summary>
    [Fact]
    public void AgeingToTheLifespanEndsALife()
    {
        List<int> people = D.placeActorsDate[2].Values.SelectMany(a => a).Where(a => D.HaveActor(2, D.actorsPlaceData[a][1], true, false, false, false).Contains(a)).Take(2).ToList();
        int next = BirthdayNextTurn(people[0], 79);
        BirthdayNextTurn(people[1], 78);

        Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10", "UIDate.CloseTrunChangeWindow", "wait 2");

        Assert.Equal(next, D.dayTrun);
        Assert.NotEqual("0", D.GetActorDate(people[0], 26, false));
        Assert.DoesNotContain(people[0], D.HaveActor(2, D.actorsPlaceData[people[0]][1], true, true, true, true));
        Assert.Equal("0", D.GetActorDate(people[1], 26, false));
        Assert.Equal("79", D.GetActorDate(people[1], 11, false));
        Assert.Equal(1, ActorMenu.instance.Health(people[1]));
    }

    /// <summary>The path to a place goes round a place not yet seen, costs what its steps cost, and there is none when
    /// a whole column is unseen.</summary>
    [Fact]
    public void APathGoesRoundAClosedPlace()
    {
        Dictionary<int, int> seen = new Dictionary<int, int>(D.mapPlaceShowDate[2]);
        int row = D.mianPlaceId == 13 ? 3 : 2;
        int from = row * 5 + 1, closed = row * 5 + 2, to = row * 5 + 3;
        try
        {
            for (int p = 0; p < 25; p++) D.mapPlaceShowDate[2][p] = 1;
            Assert.Equal(new[] { closed, to }, Pathfinding.FindPath(from, to, true, false).Select(n => n.placeId));

            D.mapPlaceShowDate[2][closed] = 0;
            List<Node> path = Pathfinding.FindPath(from, to, true, false);
            List<int> places = path.Select(n => n.placeId).ToList();
            Assert.Equal(4, places.Count);
            Assert.DoesNotContain(closed, places);
            Assert.Equal(to, places.Last());
            int at = from;
            foreach (int p in places)
            {
                Assert.Contains(p, D.GetWorldMapNeighbor(2, at, 0));
                at = p;
            }
            Assert.Equal(places.Sum(p => D.GetMapMoveNeed(2, p)), path.Last().costToHere);

            for (int y = 0; y < 5; y++) D.mapPlaceShowDate[2][y * 5 + 2] = 0;
            Assert.Empty(Pathfinding.FindPath(from, to, true, false));
        }
        finally
        {
            D.mapPlaceShowDate[2] = seen;
        }
    }

    /// <summary>A step needing more days than are left is refused and the turn is offered instead; after the turn the
    /// step is taken.</summary>
    [Fact]
    public void AMoveWithTooFewDaysLeftIsRefused()
    {
        int here = D.mianPlaceId;
        int there = WorldMapSystem.instance.playerNeighbor.First(p => D.HaveShow(2, p) > 0);
        D.dayTime = D.GetMapMoveNeed(2, there) - 1;

        string refused = Play.Then(Click(there), Click(there), "wait 0.5", "show");

        Assert.Equal(here, D.mianPlaceId);
        Assert.Equal(201, OnClick.instance.ID);
        Assert.Contains("YesOrNoWindow/yesOrNoMassage: Not enough days left this turn to go there. / Days are left in this turn. / Do you want to end this turn?", refused);
        Play.Then("OnClick.Index", "wait 6", "UIDate.CloseTrunChangeWindow", "wait 2", Click(there), "wait 1");
        Assert.Equal(there, D.mianPlaceId);
        Assert.Equal(D.GetMaxDayTime() - D.GetMapMoveNeed(2, there), D.dayTime);
    }

    /// <summary>Moving people between places keeps the places' lists, who is where and the map's count in step.</summary>
    [Fact]
    public void APlaceMoveUpdatesWhoIsWhere()
    {
        int from = D.placeActorsDate[2].First(p => D.HaveActor(2, p.Key, true, false, false, false).Count >= 2).Key;
        List<int> people = D.HaveActor(2, from, true, false, false, false);
        int a = people[0], b = people[1];
        int to = Enumerable.Range(0, 25).First(p => p != D.mianPlaceId && D.HaveShow(2, p) > 0 && D.GetPlaceActors(2, p).Count == 0);

        D.MoveToPlace(2, to, a, true);
        Assert.DoesNotContain(a, D.GetPlaceActors(2, from));
        Assert.Equal(new[] { a }, D.GetPlaceActors(2, to));
        Assert.Equal(new[] { 2, to }, D.GetActorAtPlace(a));

        D.MoveInPlace(2, to, b, a, true, false);
        Assert.Equal(new[] { a, b }, D.GetPlaceActors(2, to));
        Assert.Equal("2", WorldMapSystem.instance.worldMapPlaces[to].actorSizeText.text);
        D.MoveInPlace(2, to, a, -1, true, true);
        Assert.Equal(new[] { a, b }, D.GetPlaceActors(2, to));
        D.MoveInPlace(2, to, b, -1, true, true);
        Assert.Equal(new[] { b, a }, D.GetPlaceActors(2, to));

        D.MoveOutPlace(2, to, a);
        Assert.Equal(new[] { b }, D.GetPlaceActors(2, to));
        int gang = int.Parse(D.GetActorDate(a, 19, false));
        Assert.Equal(new[] { int.Parse(D.GetGangDate(gang, 3)), int.Parse(D.GetGangDate(gang, 4)) }, D.GetActorAtPlace(a));

        D.MoveToPlace(2, from, a, true);
        D.MoveToPlace(2, from, b, true);
        Assert.Empty(D.GetPlaceActors(2, to));
        Assert.Equal(new[] { 2, from }, D.GetActorAtPlace(b));
    }

    /// <summary>A hero who dies of age with no one in the family who can take up the way: the turn ends unsaved as the
    /// game's end, the score window says the way ends here, and its close leads back to the main menu.</summary>
    [Fact]
    public void AHeroWhoDiesWithNoHeirEndsTheWay()
    {
        int mian = D.MianActorID();
        D.actorFamilyDate.RemoveAll(a => a != mian);
        BirthdayNextTurn(mian, 79);

        string end = Play.Then("UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10", "show");
        Assert.True(ActorScore.instance.actorScoreWindow.activeSelf);
        Assert.Contains("ActorScore/scoreBaseMassage: LiAnn leaves no heir: the way ends here.", end);
        Assert.Contains("UIDate/trunSaveText: The game is over", end);
        Play.Then("ActorScore.CloseActorScoreWindow", "wait 15");
        Assert.True(MainMenu.instance && !WorldMapSystem.instance, "back at the main menu");
        Assert.Empty(Engine.Errors);
    }
}
