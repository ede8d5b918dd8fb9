using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>The home, making and the warehouse, from the start as a player types it, then the rules they rest
/// on and the rules of actors and items. One new game (a craft home: a main hall and a forge) is shared: the old
/// man's gifts taken, the hero walks home to Taiwu Village. The tests run in the order written.</summary>
[TestCaseOrderer("HomeJobsTests+AsWritten", "Game.Tests")]
public class HomeJobsTests : IClassFixture<HomeJobsTests.CraftHome>
{
    /// <summary>
    /// Method metadata tokens follow declaration order, so sorting by them runs the tests as
    /// written. Each test builds on the game the one before left, since they share one fixture.
    /// </summary>
    public class AsWritten : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(c => c.TestMethod.Method.ToRuntimeMethod().MetadataToken);
        }
    }

    /// <summary>
    /// Made once for the whole class; every test plays on this same game.
    /// </summary>
    public class CraftHome
    {
        public CraftHome()
        {
            Home.NewGameAtHome("NewGame.homeTypToggles[1].isOn = true");
        }
    }

    static DateFile D { get { return DateFile.instance; } }
    static HomeSystem H { get { return HomeSystem.instance; } }
    static MakeSystem M { get { return MakeSystem.instance; } }
    static int Hero { get { return D.MianActorID(); } }
    /// <summary>
    /// The tests keep this in a local before a step and call it again after, so a difference such
    /// as `res[0] - 10` is the cost of that step.
    /// </summary>
    static int[] Res { get { return ActorMenu.instance.ActorResource(Hero); } }

    /// <summary>
    /// Taking the fixture makes xUnit build it before the first test; nothing else is kept.
    /// </summary>
    public HomeJobsTests(CraftHome game) { }

    [Fact]
    public void HomeJob_BuildLevelUpRemoveWorkersAndShop()
    {
        int part = Home.Part, place = Home.Place;
        string opened = Play.Then("HomeSystem.ShowHomeSystem true", "wait 1", "show");
        Assert.True(H.homeSystem.activeSelf);
        Assert.Equal(new[] { part, place }, new[] { H.homeMapPartId, H.homeMapPlaceId });
        Assert.Contains($"HomeSystem/homeListHolder/ListHome,{part},{place}/ListHomeNameText: Taiwu Village", opened);
        Assert.Contains($"HomeSystem/HomeMapPlace,{part},{place},{Home.Building(1003)}/buildingLevelText: 1", opened);

        // a farm from the old man's plan on an empty lot: more manpower than there is keeps the button shut
        int lot = Home.Lots.First(kv => kv.Value[0] == 0).Key;
        int[] res = Res;
        Home.Open(lot);
        Assert.Contains("Farm", H.newBuildingNameText.text);
        // One worker more than the home has; the step down below puts it back, so only the plan's
        // own manpower is used.
        Play.Then("HomeSystem.UesMenpowerUp1");
        Assert.False(H.canBuildingButton.interactable);
        Assert.Contains("Not enough manpower", H.UpdateCanBuildingButtonMassage());
        Play.Then("HomeSystem.UesMenpowerDown1");
        Assert.True(H.canBuildingButton.interactable);
        Play.Then("HomeSystem.StartNewBuilding", "wait 1", "OnClick.Index", "wait 1");
        Assert.EndsWith("Taiwu Village starts building Farm.", TipsWindow.instance.tipsMassage.text);
        Assert.Equal(new[] { 1002, 1, 1, 2 }, Home.Lots[lot].Take(4));
        Assert.Equal(new[] { res[0] - 10, res[1] - 10 }, Res.Take(2));
        // The old man's plan (item 70001) is spent by the building; the cost rule test gives a new
        // one for its second farm.
        Assert.DoesNotContain(70001, D.actorItemsDate[Hero].Keys);
        // All manpower is held by the farm until it stands; both units come back after its two
        // turns.
        Assert.Equal(0, UIDate.instance.UpdateManpower());

        // the forge cannot go up: no stone and no manpower left
        Home.Open(Home.Building(1003));
        // Both messages come from one window refresh, so a lot can lack resources and manpower at
        // once.
        Play.Then("HomeSystem.UpdateBuildingUpWindow");
        Assert.False(H.buildingUpCanBuildingButton.interactable);
        Assert.Contains("Not enough resources", H.UpdateCanUpButtonMassage());
        Assert.Contains("Not enough manpower", H.UpdateCanUpButtonMassage());

        // two turns later the farm stands and the manpower is back
        Home.Turn();
        // Each turn takes one from the build turns; the farm stands at 0.
        Assert.Equal(1, Home.Lots[lot][3]);
        Home.Turn();
        Assert.Equal(0, Home.Lots[lot][3]);
        Assert.Equal(2, UIDate.instance.UpdateManpower());

        // the old man of the village works the farm
        Home.Open(lot);
        string workers = Play.Then("HomeSystem.ShowWorkingAcotrWindow", "wait 1", "show");
        int oldMan = Home.OldMan;
        Assert.Contains($"HomeSystem/listActorsHolder/Actor,{oldMan}/listActorNameText:", workers);
        Play.Then($"HomeSystem.SetWorkingActor {oldMan}", "HomeSystem.ChanageWorkingAcotr", "wait 1");
        // Workers are kept by home part, place and lot, the value being the actor id.
        Assert.Equal(oldMan, D.actorsWorkingDate[part][place][lot]);
        Assert.Equal(D.GetActorName(oldMan), H.actorName.text);

        // the farm goes up a level: 10 food and 10 wood, two turns
        res = Res;
        Play.Then("HomeSystem.UpdateBuildingUpWindow", "HomeSystem.StartBuildingUp", "wait 1", "OnClick.Index", "wait 1");
        Assert.EndsWith("Taiwu Village starts raising Farm a level.", TipsWindow.instance.tipsMassage.text);
        Assert.Equal(2, Home.Lots[lot][5]);
        Assert.Equal(new[] { res[0] - 10, res[1] - 10 }, Res.Take(2));
        // the farm's luck (HomeShopEventTyp_Date row 1) held to a sale for this turn: its best luck may bring a guest
        Dictionary<int, string> luck = D.homeShopEventTypDate[1];
        // Value 2 of row 1 decides the sale. Held at `"1"`, the turn always brings one booty entry
        // to check.
        luck[2] = "1";
        Home.Turn();

        // the worked farm sold its food: the booty is taken by a click on it and noted
        List<int[]> booty = D.homeShopBootysDate[part][place][lot];
        Assert.Single(booty);
        Assert.Equal(0, booty[0][0]);
        Home.Open(lot);
        string shop = Play.Then("HomeSystem.UpdateShopMassage", "wait 1", "show");
        Assert.Contains("HomeShopMassageText: Good sale", shop);
        // The amount is read before the click, since taking the booty empties the list.
        int food = Res[0], got = booty[0][2];
        Play.Then("HomeSystem.shopBootyHolder.ShopBooty,0.Button.OnPointerClick", "wait 1");
        Assert.Equal(food + got, Res[0]);
        Assert.Empty(D.homeShopBootysDate[part][place][lot]);
        Assert.Equal("The Farm gives you Food" + got + "</color>", D.homeShopMassagesDate[part][place][lot].Last()[2]);
        // at its best luck the farm brings a guest, who joins when taken (the events of the shop's standing held off that turn)
        luck[1] = luck[2] = "2";
        for (int level = 11; level <= 15; level++) luck[level] = "0";
        Home.Turn();
        // The row is put back right after the turn, before any assert, so a failing assert cannot
        // leave the held luck to later turns.
        luck[1] = "1";
        luck[2] = "1|2";
        for (int level = 11; level <= 15; level++) luck[level] = "1";
        // The level up begun two turns before has ended: level 2 and no up turns left.
        Assert.Equal(new[] { 1002, 2 }, Home.Lots[lot].Take(2));
        Assert.Equal(0, Home.Lots[lot][5]);
        int guest = D.homeShopBootysDate[part][place][lot].Single()[1];
        Home.Open(lot);
        Assert.Contains("HomeShopMassageText: A guest comes to the shop and asks to stay.", Play.Then("HomeSystem.UpdateShopMassage", "wait 1", "show"));
        string joined = Play.Then("HomeSystem.shopBootyHolder.ShopBooty,0.Button.OnPointerClick", "wait 1", "show");
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,0/actorNameText,0: " + D.GetActorName(guest, false, false), joined);
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,0/getTypText,0: Joined", joined);
        Play.Then("GetActorWindow.CloseWindow", "wait 1");

        // the farm is put to be removed (half of the 20 food and 20 wood its two levels cost comes back), then the removal is stopped
        Home.Open(lot);
        Play.Then("HomeSystem.UpdateBuildingRemoveWindow");
        // Two levels of 10 food and 10 wood each cost 20 and 20; half comes back, 10 and 10. No
        // third resource was spent, so its slot stays hidden.
        Assert.Equal(new[] { "10", "10" }, H.buildingRemoveGetResourceText.Take(2).Select(t => t.text));
        Assert.False(H.buildingRemoveGetResource[2].activeSelf);
        Play.Then("HomeSystem.StartBuildingRemove", "wait 1", "OnClick.Index", "wait 1");
        // its tip goes with the building window the removal shuts; the tips log keeps it (tip 12: the home, the building)
        Assert.Equal(new[] { "12", H.BuildingTipsName(part, place), "Farm" }, D.tipsTextList.Last().Where((t, i) => i == 0 || i > 2));
        Assert.Equal(2, Home.Lots[lot][6]);
        Assert.Equal(0, UIDate.instance.UpdateManpower());
        Home.Open(lot);
        Assert.True(H.stopRemoveButton.activeSelf);
        Play.Then("HomeSystem.StopRemoveBuilding", "wait 1", "OnClick.Index", "wait 1");
        // Stopping clears all the turns, so the two manpower come back at once.
        Assert.Equal(new[] { 1002, 2, 1, 0, 0, 0, 0 }, Home.Lots[lot].Take(7));
        Assert.Equal(2, UIDate.instance.UpdateManpower());

        // the worker is sent away
        Play.Then("HomeSystem.RemoveWorkingActor", "wait 1");
        // Checked level by level, so the assert holds whether the emptied inner dictionaries are
        // kept or dropped.
        Assert.False(D.actorsWorkingDate.ContainsKey(part) && D.actorsWorkingDate[part].ContainsKey(place) && D.actorsWorkingDate[part][place].ContainsKey(lot));
        Play.Then("HomeSystem.CloseBuildingWindow", "wait 1", "HomeSystem.CloseHomeSystem", "wait 1");
        Assert.False(H.homeSystem.activeSelf);
        // `Engine.Errors` gathers errors raised while playing; any at all fails the job.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MakingJob_MakeFixChangePoison()
    {
        int forge = Home.Building(1003);
        Play.Then("HomeSystem.ShowHomeSystem true", "wait 1");
        Home.Open(forge);
        Assert.True(H.openMakeWindowButton.activeSelf);
        // `Home.Item` orders by item id, so `hammer` and `hammer2` are always the same two of the
        // hero's hammers.
        int hammer = Home.Item(50003, 0), hammer2 = Home.Item(50003, 1), mortar = Home.Item(50006, 0);
        int[] res = Res;

        // make: the hammer on the iron ore, one measure of wood; a knife comes out. The state tells what is missing at each slot
        Play.Then("MakeSystem.ShowMakeWindow", "wait 1");
        Assert.Contains("No tool", M.makeStateText[1].text);
        Play.Then($"MakeSystem.SetMianItemId {hammer}");
        Assert.Contains("No material", M.makeStateText[2].text);
        Play.Then("MakeSystem.SetSecondItemId 50001");
        Assert.Contains("Choose how much to use", M.makeStateText[3].text);
        Play.Then("MakeSystem.SetUseResourceLevel 1");
        Assert.True(M.startWorkButton[0].interactable);
        Assert.True(M.makeStateBack[0].gameObject.activeSelf);
        Assert.Contains("Ready", M.makeStateText[0].text);
        int ore = D.GetItemNumber(Hero, 50001);
        Play.Then("MakeSystem.StartMake", "wait 1", "OnClick.Index", "wait 1");
        Assert.Equal(ore - 1, D.GetItemNumber(Hero, 50001));
        Assert.Equal(new[] { res[1] - 10, res[5] - 10 }, new[] { Res[1], Res[5] });
        // Value 901 of a tool drops by one each use. The hammer is at 29 after the make and back
        // to 30 when mended, and the mending hammer is then at 29.
        Assert.Equal("29", D.GetItemDate(hammer, 901));
        Assert.True(M.getItemButton.interactable);
        Play.Then("MakeSystem.GetItem", "wait 1");
        // The knife is a new item of preset 10101; the hero holds no other at this point.
        int knife = Home.Item(10101, 0);
        Assert.Equal("Iron Knife", D.GetItemDate(knife, 0));

        // fix: the second hammer mends the first
        Play.Then("MakeSystem.SetMakeWindow 1", $"MakeSystem.SetMianItemId {hammer2}", $"MakeSystem.SetSecondItemId {hammer}", "MakeSystem.SetUseResourceLevel 1",
            "MakeSystem.StartFix", "wait 1", "OnClick.Index", "wait 1");
        Assert.Equal("Fixed", GetItemWindow.instance.getTypText[0].text);
        Assert.Equal("30", D.GetItemDate(hammer, 901));
        Assert.Equal("29", D.GetItemDate(hammer2, 901));

        // change: a whetstone sharpens the knife
        int money = Res[5];
        Play.Then("MakeSystem.SetMakeWindow 2", $"MakeSystem.SetMianItemId {hammer}", $"MakeSystem.SetSecondItemId {knife}", "MakeSystem.SetThirdItemId 50005");
        Assert.True(M.startWorkButton[2].interactable);
        Play.Then("MakeSystem.StartChange", "wait 1", "OnClick.Index", "wait 1");
        Assert.Equal("Changed", GetItemWindow.instance.getTypText[0].text);
        // From the preset's 100 to 110. Each change and each poison costs 5 of resource 5, so 10
        // for the two.
        Assert.Equal("110", D.GetItemDate(knife, 601));
        Assert.Equal("1", D.GetItemDate(knife, 996));
        Assert.Equal(0, D.GetItemNumber(Hero, 50005));
        Assert.Equal(money - 5, Res[5]);

        // poison: the mortar grinds the herb onto the knife
        Play.Then("MakeSystem.SetMakeWindow 3", $"MakeSystem.SetMianItemId {mortar}", $"MakeSystem.SetSecondItemId {knife}", "MakeSystem.SetThirdItemId 50004");
        Assert.True(M.startWorkButton[3].interactable);
        Play.Then("MakeSystem.StartPoison", "wait 1", "OnClick.Index", "wait 1");
        Assert.Equal("Poisoned", GetItemWindow.instance.getTypText[0].text);
        Assert.Equal("100", D.GetItemDate(knife, 71));
        Assert.Equal(0, D.GetItemNumber(Hero, 50004));
        Assert.Equal(money - 10, Res[5]);

        Play.Then("MakeSystem.CloseMakeWindow", "wait 1", "HomeSystem.CloseBuildingWindow", "wait 1", "HomeSystem.CloseHomeSystem", "wait 1");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WarehouseJob_ItemsBothWaysWithinTheLimits()
    {
        Play.Then("HomeSystem.ShowHomeSystem true", "wait 1");
        Home.Open(Home.Building(1001));
        Assert.True(H.warehouseButton.activeSelf);
        string open = Play.Then("Warehouse.OpenWarehouse", "wait 1", "show");
        int max = Warehouse.instance.GetWarehouseMaxSize();
        // 20000 plus 2000 a level of the main hall. At level 1 that is 22000, shown divided by 100
        // as `220.0`.
        Assert.Equal(20000 + 2000 * Home.Lots[Home.Building(1001)][1], max);
        Assert.Contains((max / 100f).ToString("f1"), Warehouse.instance.warehouseItemSize.text);

        // the bag holds more than it may (the end of the turn warns); the heavy things go to the warehouse
        string tooMuch = D.massageDate[7021][1].Split('|')[1];
        Assert.True(ActorMenu.instance.GetUseItemSize(Hero) > ActorMenu.instance.GetMaxItemSize(Hero));
        Assert.Contains(tooMuch, UIDate.instance.ChangeTrunYONMassage(null));
        // The keys are copied first, since each move changes the hero's item dictionary. Value 501
        // is the item's size; -999 holds the warehouse's items.
        foreach (int item in D.actorItemsDate[Hero].Keys.Where(i => int.Parse(D.GetItemDate(i, 501)) >= 100).ToList())
        {
            int n = D.GetItemNumber(Hero, item);
            Play.Then($"Warehouse.ChangeItem ActorItem {item} {n}", "wait 0.1");
            Assert.Equal(0, D.GetItemNumber(Hero, item));
            Assert.Equal(n, D.GetItemNumber(-999, item));
        }
        Assert.True(ActorMenu.instance.GetUseItemSize(Hero) <= ActorMenu.instance.GetMaxItemSize(Hero));
        Assert.DoesNotContain(tooMuch, UIDate.instance.ChangeTrunYONMassage(null));
        int used = ActorMenu.instance.GetUseItemSize(-999);
        Assert.Contains((used / 100f).ToString("f1") + " / " + (max / 100f).ToString("f1"), Warehouse.instance.warehouseItemSize.text);

        // and they come back
        foreach (int item in D.actorItemsDate[-999].Keys.ToList())
        {
            int n = D.GetItemNumber(-999, item), had = D.GetItemNumber(Hero, item);
            Play.Then($"Warehouse.ChangeItem WarehouseItem {item} {n}", "wait 0.1");
            Assert.Equal(had + n, D.GetItemNumber(Hero, item));
        }
        Assert.Empty(D.actorItemsDate[-999]);

        // the ore dragged onto the warehouse's side, then back onto the bag's (its place shown again as the drag begins)
        int ore = D.GetItemNumber(Hero, 50001);
        // The drag must begin before the drop so the dropped item is known. Dropping on the
        // warehouse side hides the bag's description.
        Play.Then("ActorItem,50001.OnBeginDrag ActorItem,50001", "Warehouse.warehouseItemDes.OnDrop ActorItem,50001", "wait 0.1");
        Assert.Equal(new[] { 0, ore }, new[] { D.GetItemNumber(Hero, 50001), D.GetItemNumber(-999, 50001) });
        Assert.False(Warehouse.instance.actorItemDes.gameObject.activeSelf);
        Play.Then("WarehouseItem,50001.OnBeginDrag WarehouseItem,50001");
        Assert.True(Warehouse.instance.actorItemDes.gameObject.activeSelf);
        Play.Then("Warehouse.actorItemDes.OnDrop WarehouseItem,50001", "wait 0.1");
        Assert.Equal(new[] { ore, 0 }, new[] { D.GetItemNumber(Hero, 50001), D.GetItemNumber(-999, 50001) });
        Play.Then("Warehouse.CloseWarehouse", "wait 1", "HomeSystem.CloseBuildingWindow", "wait 1", "HomeSystem.CloseHomeSystem", "wait 1");
        Assert.False(Warehouse.instance.warehouseWindow.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Rule_BuildingCostAndTimeFollowTheirRowAndTheManpower()
    {
        // a new farm costs its row's 10 food and 10 wood and takes its 2 manpower as turns; each extra worker takes a turn off
        int lot = Home.Lots.First(kv => kv.Value[0] == 0).Key;
        // The first farm spent the plan, so a new one is given for this farm.
        D.GetItem(Hero, 70001, 1, true, -1, 0);
        Play.Then("HomeSystem.ShowHomeSystem true", "wait 1");
        Home.Open(lot);
        Assert.Equal("2", H.newNeedTimeText.text);
        Assert.EndsWith(" / 10", H.needResourceText[0].text);
        Assert.EndsWith(" / 10", H.needResourceText[1].text);
        Assert.False(H.needResource[2].activeSelf);
        Play.Then("HomeSystem.UesMenpowerUp1");
        // Each extra worker takes a turn off the two.
        Assert.Equal("1", H.newNeedTimeText.text);
        Play.Then("HomeSystem.UesMenpowerDown1");
        int[] res = Res;
        Play.Then("HomeSystem.StartNewBuilding", "wait 1", "OnClick.Index", "wait 1");
        Assert.Equal(2, Home.Lots[lot][3]);
        Assert.Equal(new[] { res[0] - 10, res[1] - 10 }, Res.Take(2));

        // going up costs 10% more a level, in tens: the main hall's 20 wood and 20 stone are 30 at level 5
        int hall = Home.Building(1001);
        Home.Open(hall);
        Play.Then("HomeSystem.UpdateBuildingUpWindow");
        Assert.EndsWith(" / 20", H.buildingUpNeedResourceText[1].text);
        Assert.EndsWith(" / 20", H.buildingUpNeedResourceText[2].text);
        Assert.False(H.buildingUpNeedResource[0].activeSelf);
        Assert.Equal("2", H.buildingUpNeedTimeText.text);
        // Set back at once after the window is drawn, so the hall stays at level 1 for the tests
        // after.
        Home.Lots[hall][1] = 5;
        Play.Then("HomeSystem.UpdateBuildingUpWindow");
        Home.Lots[hall][1] = 1;
        Assert.EndsWith(" / 30", H.buildingUpNeedResourceText[1].text);
        Assert.EndsWith(" / 30", H.buildingUpNeedResourceText[2].text);
        Play.Then("HomeSystem.CloseBuildingWindow", "wait 1", "HomeSystem.CloseHomeSystem", "wait 1");
    }

    [Fact]
    public void Rule_AMakeLackingItsMaterialsCannotStart()
    {
        Play.Then("HomeSystem.ShowHomeSystem true", "wait 1");
        Home.Open(Home.Building(1003));
        int hammer = Home.Item(50003, 0);
        Play.Then("MakeSystem.ShowMakeWindow", "wait 1", $"MakeSystem.SetMianItemId {hammer}");
        Assert.False(M.startWorkButton[0].interactable);
        Assert.Equal("No material\n", M.buttonMassage);

        // the ore wants 10 wood a measure: with 5 the button stays shut, with 10 it opens
        string wood = D.actorsDate[Hero][402];
        // Value 402 of the hero is changed only inside `try`; the `finally` puts it back even when
        // an assert fails, since the game is shared.
        try
        {
            D.actorsDate[Hero][402] = "5";
            Play.Then("MakeSystem.SetSecondItemId 50001", "MakeSystem.SetUseResourceLevel 1");
            Assert.False(M.startWorkButton[0].interactable);
            Assert.Equal("Not enough resources\n", M.buttonMassage);
            Assert.Contains("Not enough resources", M.makeStateText[3].text);
            D.actorsDate[Hero][402] = "10";
            // The button is not rechecked on its own when the resource changes; the window must be
            // redrawn.
            Play.Then("MakeSystem.UpdateMakeWindow");
            Assert.True(M.startWorkButton[0].interactable);
        }
        finally { D.actorsDate[Hero][402] = wood; }
        Play.Then("MakeSystem.CloseMakeWindow", "wait 1", "HomeSystem.CloseBuildingWindow", "wait 1", "HomeSystem.CloseHomeSystem", "wait 1");
    }

    [Fact]
    public void Rule_AnActorsValueFallsBackToItsPreset()
    {
        // the old man is made from preset 101, which puts him in the Taiwu gang (16) at level 9
        int oldMan = Home.OldMan;
        // The old man has no value 19 of his own, so the read falls back to his preset. Once the
        // own value is removed, the preset's shows again.
        Assert.False(D.actorsDate[oldMan].ContainsKey(19));
        Assert.Equal("16", D.GetActorDate(oldMan, 19, false));
        D.actorsDate[oldMan][19] = "3";
        Assert.Equal("3", D.GetActorDate(oldMan, 19, false));
        D.actorsDate[oldMan].Remove(19);
        Assert.Equal("16", D.GetActorDate(oldMan, 19, false));
        // Set neither on the actor nor on his preset, a value reads as `"0"`.
        Assert.Equal("0", D.GetActorDate(oldMan, 998, false));
    }

    [Fact]
    public void Rule_AnItemsChangedValueStandsOverItsPreset()
    {
        int knife = D.MakeNewItem(10101, 0, 0, 50, 0);
        Assert.Equal("Iron Knife", D.GetItemDate(knife, 0));
        Assert.Equal("100", D.GetItemDate(knife, 601));
        D.ChangItemDate(knife, 601, 15);
        // The change is kept as a delta over the preset, 100 + 15 = 115; the preset itself stays
        // at 100.
        Assert.Equal("115", D.GetItemDate(knife, 601));
        Assert.Equal(15, D.itemsChangeDate[knife][601]);
        Assert.Equal("100", D.GetItemDate(10101, 601));
        // With `false` the value is set outright to 40, not added.
        D.ChangItemDate(knife, 601, 40, false);
        Assert.Equal("40", D.GetItemDate(knife, 601));
        // Deleted so the made knife is not left in the shared game.
        D.DeleteItemDate(knife);
    }

    [Fact]
    public void Rule_ItemsAreGainedAndLost()
    {
        int cakes = D.GetItemNumber(Hero, 40002);
        Assert.Equal(40002, D.GetItem(Hero, 40002, 3));
        Assert.Equal(cakes + 3, D.GetItemNumber(Hero, 40002));
        D.LoseItem(Hero, 40002, 2);
        Assert.Equal(cakes + 1, D.GetItemNumber(Hero, 40002));
        // Losing all that remain drops the key, not just the count.
        D.LoseItem(Hero, 40002, cakes + 1);
        Assert.False(D.actorItemsDate[Hero].ContainsKey(40002));

        // an item of its own kind (no stacking) becomes a new item, and is let go when nobody holds it
        int knife = D.GetItem(Hero, 10101, 1);
        // Unstackable items get ids from 1000000 up, their preset kept in value 999. A lost one
        // waits in `lateDeleteItems`.
        Assert.True(knife >= 1000000);
        Assert.Equal("10101", D.GetItemDate(knife, 999));
        Assert.Equal(1, D.GetItemNumber(Hero, knife));
        D.LoseItem(Hero, knife, 1);
        Assert.Equal(0, D.GetItemNumber(Hero, knife));
        Assert.Contains(knife, D.lateDeleteItems);
    }

    [Fact]
    public void Rule_AGongfasLevelIsItsStudyValue()
    {
        int oldMan = Home.OldMan;
        Assert.Equal(new[] { 0, 0 }, D.GetGongFaLevel(oldMan, 102));
        D.ChangeActorGongFa(oldMan, 102, 30);
        Assert.Equal(30, D.GetGongFaLevel(oldMan, 102)[0]);
        D.ChangeActorGongFa(oldMan, 102, 90);
        // Study values are held to 0..100: 30 + 90 is 100, and 100 - 250 is 0.
        Assert.Equal(100, D.GetGongFaLevel(oldMan, 102)[0]);
        D.ChangeActorGongFa(oldMan, 102, -250);
        Assert.Equal(0, D.GetGongFaLevel(oldMan, 102)[0]);
        // Removed so later tests start without this gongfa.
        D.actorGongFas[oldMan].Remove(102);
    }
}

/// <summary>Study and reading in a study home, the hero married: the old man's book read at the study
/// room, a gongfa studied and levelled up there, then taught to the wife at the main hall.</summary>
[TestCaseOrderer("HomeJobsTests+AsWritten", "Game.Tests")]
public class StudyJobsTests : IClassFixture<StudyJobsTests.StudyHome>
{
    public class StudyHome
    {
        public StudyHome()
        {
            Home.NewGameAtHome("NewGame.homeTypToggles[2].isOn = true", "NewGame.SetAbilityIcon 6");
        }
    }

    static DateFile D { get { return DateFile.instance; } }
    static HomeSystem H { get { return HomeSystem.instance; } }
    static int Hero { get { return D.MianActorID(); } }

    public StudyJobsTests(StudyHome game) { }

    [Fact]
    public void StudyJob_ReadStudyLevelUpAndTeach()
    {
        int book = Home.Item(30001, 0);
        Play.Then("HomeSystem.ShowHomeSystem true", "wait 1");
        Home.Open(Home.Building(1004));
        // The study room works on type 17; the main hall below on 0.
        Assert.Equal(17, H.studySkillTyp);

        // the book read (reading slowly on its false pages) until patience ends: each page read adds the book's 200 gongfa
        // points, the first teaches the gongfa and says so
        Play.Then("HomeSystem.OpenStudyWindow", "wait 1", "HomeSystem.MoveStudyImage 2", "HomeSystem.SetChooseBookWindow", "wait 1");
        Assert.Equal("Item," + book, H.bookHolder.GetChild(0).name);
        Play.Then($"HomeSystem.UpdateBookInformation {book}", "HomeSystem.SetReadBookId", "wait 1");
        Assert.True(H.startReadBookButton.interactable);
        int days = D.dayTime;
        Play.Then("HomeSystem.StartReadBook", "wait 1", "OnClick.Index", "wait 6");
        Assert.Matches(@"^You begin to read Book of Plain Fist in \(\d\)$", Regex.Replace(TipsWindow.instance.tipsMassage.text, "<[^>]+>", ""));
        Play.Then("ReadBook.ReadTimeSwitch");
        Home.ReadToTheEnd();
        // The reading spends ten days.
        Assert.Equal(days - 10, D.dayTime);
        int pages = D.gongFaBookPages[101].Count(p => p == 1);
        Assert.True(pages >= 1);
        // Only pages marked 1 in `gongFaBookPages` were read; each gives 200 points, so three
        // pages give 600.
        Assert.Equal(200 * pages, D.gongFaExperienceP);
        Assert.True(D.actorGongFas[Hero].ContainsKey(101));
        string read = Play.Then("show");
        Assert.Contains("ReadBook/readedPageText,0: Read / 100%", read);
        Assert.Contains("ReadBook/getSkillWindow/getSkillNameText: Learned：Plain Fist", read);
        Play.Then("wait 5", "HomeSystem.CloseStudyWindow", "wait 1");
        Play.Then("HomeSystem.CloseBuildingWindow", "wait 1");
        Home.Turn();

        // the gongfa studied a step: a day and a few points
        Home.Open(Home.Building(1004));
        Play.Then("HomeSystem.OpenStudyWindow", "wait 1", "HomeSystem.MoveStudyImage 0", "HomeSystem.SetStudySkill", "wait 1",
            "HomeSystem.SetGongFa 0", "HomeSystem.UpdateGongFaInformation 101", "HomeSystem.StartStudy", "wait 1");
        int points = D.gongFaExperienceP;
        days = D.dayTime;
        Play.Then("HomeSystem.StudySkillUp", "wait 0.1");
        int level = D.GetGongFaLevel(Hero, 101)[0];
        Assert.InRange(level, 1, 2);
        Assert.True(D.gongFaExperienceP < points);
        Assert.Equal(days - 1, D.dayTime);

        // levelled up through the study window: the disk walked to its end (the points it costs held, however few pages
        // the reading got)
        D.gongFaExperienceP += 1000;
        Play.Then("HomeSystem.MoveStudyImage 1", "HomeSystem.SetStudySkill", "wait 1", "HomeSystem.SetGongFa 0",
            "HomeSystem.UpdateGongFaInformation 101", "HomeSystem.StartStudy", "wait 1");
        Assert.Equal(101, H.levelUPSkillId);
        Assert.True(H.StartLevelUPButton.interactable);
        points = D.gongFaExperienceP;
        int cost = H.useValue;
        UnityEngine.Random.InitState(1); // the disk's tiles and each step's dice: a chance game, held to one that is won
        Play.Then("HomeSystem.StartStudyGongFa", "wait 1", "OnClick.Index", "wait 6");
        Assert.True(Home.WalkStudyDisk());
        Play.Then("wait 1");
        Assert.Equal(508, OnClick.instance.ID);
        Play.Then("OnClick.Index", "wait 6");
        Assert.True(D.GetGongFaLevel(Hero, 101)[0] > level);
        Assert.Equal(points - cost, D.gongFaExperienceP);
        Play.Then("HomeSystem.CloseStudyWindow", "wait 1", "HomeSystem.CloseBuildingWindow", "wait 1");

        // taught to the wife at the main hall (the temple)
        int wife = D.actorFamilyDate.First(a => a != Hero);
        Home.Open(Home.Building(1001));
        Assert.True(H.templeWindowButton.activeSelf);
        string temple = Play.Then("HomeSystem.OpenStudyWindow", "wait 1", "show");
        Assert.Equal(0, H.studySkillTyp);
        Assert.Contains($"HomeSystem/studyActorHolder/StudyActor,{wife}/ActorNameText: {D.GetActorName(wife)}", temple);
        Play.Then($"HomeSystem.SetStudy {wife} 2", "wait 1", "HomeSystem.SetGongFa 0", "HomeSystem.UpdateGongFaInformation 101",
            "HomeSystem.StartStudy", "wait 1", "OnClick.Index", "wait 1");
        // The wife's own level of the gongfa matches the 9 kept here.
        Assert.Equal(new[] { 3, 101, 9 }, D.actorStudyDate[wife][2]);
        Assert.Equal(9, D.GetGongFaLevel(wife, 101)[0]);
        Assert.Equal(1, D.buyStudyValue);
        Play.Then("HomeSystem.CloseStudyWindow", "wait 1", "HomeSystem.CloseBuildingWindow", "wait 1", "HomeSystem.CloseHomeSystem", "wait 1");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Rule_StudyGoesToTheNextLevelUntilAPartEnds()
    {
        Play.Then("HomeSystem.ShowHomeSystem true", "wait 1");
        Home.Open(Home.Building(1004));
        Play.Then("HomeSystem.OpenStudyWindow", "wait 1", "HomeSystem.MoveStudyImage 0", "HomeSystem.SetStudySkill", "wait 1",
            "HomeSystem.SetGongFa 0", "HomeSystem.UpdateGongFaInformation 101", "HomeSystem.StartStudy", "wait 1");
        // The stored array itself, so writing `gongFa[0]` sets the hero's study value directly.
        int[] gongFa = D.actorGongFas[Hero][101];
        int[] parts = D.GongFaPowerPart[0];
        D.gongFaExperienceP = 1000;

        // below the end of a part, a study adds one or two
        gongFa[0] = parts[0] - 3;
        Play.Then("HomeSystem.StudySkillUp", "wait 0.1");
        Assert.InRange(gongFa[0], parts[0] - 2, parts[0] - 1);
        Assert.True(D.gongFaExperienceP < 1000);

        // a step of two from just below the end stops at it (the level up on the disk goes past)
        gongFa[0] = parts[0] - 1;
        // With the last argument `true`, a step past the part's end stops at it; without it the
        // step goes on past.
        D.ChangeActorGongFa(Hero, 101, 2, 0, 0, true);
        Assert.Equal(parts[0], gongFa[0]);
        D.ChangeActorGongFa(Hero, 101, 2);
        Assert.Equal(parts[0] + 2, gongFa[0]);

        // at the end of a part it stops: the level up is needed
        gongFa[0] = parts[0];
        int points = D.gongFaExperienceP;
        Play.Then("HomeSystem.StudySkillUp", "wait 0.1");
        Assert.Equal(parts[0], gongFa[0]);
        Assert.Equal(points, D.gongFaExperienceP);
        Assert.Equal("A barrier in the gongfa", YesOrNoWindow.instance.yesOrNoTitle.text);
        Play.Then("YesOrNoWindow.CloseYesOrNoWindow", "wait 1");

        // too few points, then too few days: each is told
        gongFa[0] = parts[0] - 3;
        D.gongFaExperienceP = 0;
        Play.Then("HomeSystem.StudySkillUp", "wait 0.1");
        Assert.Equal("Not enough insight to study this gongfa.", YesOrNoWindow.instance.yesOrNoMassage.text);
        Play.Then("YesOrNoWindow.CloseYesOrNoWindow", "wait 1");
        int days = D.dayTime;
        D.gongFaExperienceP = 1000;
        // Days are set back before the asserts so a failure cannot leave the game with no days.
        D.dayTime = 0;
        Play.Then("HomeSystem.StudySkillUp", "wait 0.1");
        D.dayTime = days;
        Assert.Equal("Not enough days left.", YesOrNoWindow.instance.yesOrNoMassage.text);
        Assert.Equal(parts[0] - 3, gongFa[0]);
        Play.Then("YesOrNoWindow.CloseYesOrNoWindow", "wait 1", "HomeSystem.CloseStudyWindow", "wait 1", "HomeSystem.CloseBuildingWindow", "wait 1",
            "HomeSystem.CloseHomeSystem", "wait 1");
    }
}

/// <summary>What the home tests share: a new game walked home, the home's lots, a turn passing, the study disk.</summary>
static class Home
{
    static DateFile D { get { return DateFile.instance; } }
    /// <summary>
    /// Values 11, 3 and 4 of gang 16 hold the home's world, part and place.
    /// </summary>
    public static int World { get { return int.Parse(D.GetGangDate(16, 11)); } }
    public static int Part { get { return int.Parse(D.GetGangDate(16, 3)); } }
    public static int Place { get { return int.Parse(D.GetGangDate(16, 4)); } }
    public static Dictionary<int, int[]> Lots { get { return D.homeBuildingsDate[Part][Place]; } }
    /// <summary>
    /// Throws if the home has no building of that id.
    /// </summary>
    public static int Building(int id) { return Lots.First(kv => kv.Value[0] == id).Key; }
    /// <summary>The old man of the first event (preset 101), a villager of Taiwu.</summary>
    public static int OldMan { get { return D.actorsDate.First(kv => kv.Value.ContainsKey(997) && kv.Value[997] == "101").Key; } }

    /// <summary>The n-th item the hero holds of a preset.</summary>
    public static int Item(int preset, int n)
    {
        // Ordered by id so the n-th is the same on every call; throws when fewer than n + 1 are
        // held.
        return D.actorItemsDate[D.MianActorID()].Keys.Where(i => D.GetItemDate(i, 999) == preset.ToString()).OrderBy(i => i).ElementAt(n);
    }

    /// <summary>A new game with the given choices; the old man thanked for his gifts; the walk home.</summary>
    public static void NewGameAtHome(params string[] choices)
    {
        List<string> lines = new List<string> { "wait 15", "MainMenu.HidStartMask", "wait 2", "MainMenu.ShowStartGameWindow",
            "NewGame.inputSurname.text = Li", "NewGame.inputName.text = Ann" };
        lines.AddRange(choices);
        lines.AddRange(new[] { "NewGame.ToNewGame", "wait 1", "OnClick.Index", "wait 15",
            "Input.Press Alpha1", "wait 1", "Input.Press Alpha1", "wait 1", "GetItemWindow.CloseWindow", "wait 1" });
        Play.Run(lines.ToArray());
        Play.Then($"WorldMapSystem.MoveToMap {World} {Part} {Place}", "wait 1", "OnClick.Index", "wait 8");
    }

    /// <summary>The building window of a lot of the home map, as a click on the lot opens it.</summary>
    public static void Open(int lot)
    {
        // An open building window is shut first, so the lot's window opens fresh.
        if (HomeSystem.instance.buildingWindowOpend) Play.Then("HomeSystem.CloseBuildingWindow", "wait 1");
        Play.Then($"HomeSystem.ShowBuildingWindow {Part} {Place} {lot}", "wait 1");
    }

    /// <summary>The turn ended, its window closed.</summary>
    public static void Turn()
    {
        if (HomeSystem.instance.buildingWindowOpend) Play.Then("HomeSystem.CloseBuildingWindow", "wait 1");
        int turn = D.dayTrun, year = D.year;
        Play.Then("UIDate.ChangeTrunButton", "wait 1", "OnClick.Index", "wait 8", "UIDate.CloseTrunChangeWindow", "wait 2");
        // The turn counter alone can return to its old value when a year ends, so the year is
        // compared too.
        Assert.True(D.dayTrun != turn || D.year != year);
    }

    /// <summary>Reads on, as a player watching the pages: a false page is read slowly (the first way of reading) while the
    /// page has room for it; returns when patience ends the reading.</summary>
    public static void ReadToTheEnd()
    {
        ReadBook rb = ReadBook.instance;
        FieldInfo index = typeof(ReadBook).GetField("readPageIndex", BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo state = typeof(ReadBook).GetField("pageState", BindingFlags.NonPublic | BindingFlags.Instance);
        bool started = false;
        // At most 240 waits of half a second, two minutes in all.
        for (int t = 0; t < 240; t++)
        {
            Play.Then("wait 0.5");
            if (!rb.startRead)
            {
                // A wait before the reading begins is not its end; only a stop after a start
                // returns.
                if (started) return;
                continue;
            }
            started = true;
            int page = (int)index.GetValue(rb);
            // A page is false when its book page value is 0. It has room while one of its first
            // three states is 0.
            if (D.GetBookPage(HomeSystem.instance.readBookId)[page] == 0 && ((List<int[]>)state.GetValue(rb))[page].Take(3).Contains(0))
                Play.Then("ReadBook.UseIntPower 1");
        }
    }

    /// <summary>Clicks open tiles of the study disk, each the nearest to its end, until the end can be clicked; then clicks it.</summary>
    public static bool WalkStudyDisk()
    {
        StudyWindow sw = StudyWindow.instance;
        MethodInfo neighbors = typeof(StudyWindow).GetMethod("GetStudyGameobjectNeighbor", BindingFlags.NonPublic | BindingFlags.Instance);
        // The end of the disk is the tile whose value `[0]` is 1.
        int end = Enumerable.Range(0, sw.studyDiskId.Count).First(i => sw.studyDiskId[i][0] == 1);
        // At most 60 clicks; the walk also stops if the window shuts.
        for (int step = 0; step < 60 && sw.studyWindow.gameObject.activeSelf; step++)
        {
            // Value `[3]` 2 marks a tile open to click.
            if (sw.studyDiskId[end][3] == 2)
            {
                Play.Then("StudyWindow.SetStudyButton " + end);
                return true;
            }
            // Distances from the end over tiles not marked 4, which the walk does not cross.
            Dictionary<int, int> dist = new Dictionary<int, int> { { end, 0 } };
            Queue<int> queue = new Queue<int>(new[] { end });
            while (queue.Count > 0)
            {
                int t = queue.Dequeue();
                foreach (int n in (int[])neighbors.Invoke(sw, new object[] { t }))
                    if (n >= 0 && n < sw.studyDiskId.Count && !dist.ContainsKey(n) && sw.studyDiskId[n][3] != 4) { dist[n] = dist[t] + 1; queue.Enqueue(n); }
            }
            int next = Enumerable.Range(0, sw.studyDiskId.Count).Where(i => sw.studyDiskId[i][3] == 2 && dist.ContainsKey(i))
                .OrderBy(i => dist[i]).DefaultIfEmpty(-1).First();
            // No open tile reaches the end, so the disk cannot be won from here.
            if (next < 0) return false;
            Play.Then("StudyWindow.SetStudyButton " + next);
        }
        return false;
    }
}
