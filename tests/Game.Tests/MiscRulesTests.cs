using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the events, shops and cricket fights rest on, each in the world of one new game.</summary>
public class MiscRulesTests : IClassFixture<MiscRulesTests.World>
{
    public class World
    {
        public World()
        {
            Play.Run("wait 15", "MainMenu.HidStartMask", "wait 2", "MainMenu.ShowStartGameWindow",
                "NewGame.inputSurname.text = Li", "NewGame.inputName.text = Ann", "NewGame.ToNewGame", "wait 1",
                "OnClick.Index", "wait 40", "MassageWindow.CloseMassage", "wait 1");
        }
    }

    public MiscRulesTests(World world) { }

    static DateFile Df { get { return DateFile.instance; } }

    /// <summary>Shows an event and waits for its window.</summary>
    static void ShowEvent(int eventId)
    {
        if (GetItemWindow.instance.getItemWindow.activeSelf) Play.Then("GetItemWindow.CloseWindow", "wait 1");
        if (MassageWindow.instance.evenIsShowing) Play.Then("MassageWindow.CloseMassage", "wait 1");
        Df.SetEvent(new[] { 0, -1, eventId }, true, true);
        Play.Then("wait 1");
    }

    /// <summary>Presses the number key of the choice that names the event.</summary>
    static void Choose(int eventId)
    {
        Transform choice = Enumerable.Range(0, MassageWindow.instance.chooseHolder.childCount)
            .Select(i => MassageWindow.instance.chooseHolder.GetChild(i)).First(c => c.name == "Choose," + eventId);
        Play.Then("Input.Press Alpha" + (choice.GetSiblingIndex() + 1), "wait 1");
    }

    [Fact]
    public void AnEventChoiceLeadsToTheEventItNames()
    {
        ShowEvent(1001);
        Choose(1002);
        int next = int.Parse(Df.eventDate[1002][7]);
        Assert.Equal(1004, next);
        Assert.Equal(next, MassageWindow.instance.mianEventDate[2]);
        Assert.Equal(Df.eventDate[next][3], MassageWindow.instance.massageText.text);
        Choose(1005);
        Assert.False(MassageWindow.instance.evenIsShowing);
    }

    [Fact]
    public void AnEventChoiceThatNeedsAnItemWaitsForTheItemAndTakesIt()
    {
        int mian = Df.MianActorID();
        Df.GetItem(mian, 40001, 2, false, -1, 0);
        ShowEvent(14001);
        Choose(14002);
        Assert.True(MassageWindow.instance.itemWindowIsShow);
        Assert.Equal(14001, MassageWindow.instance.mianEventDate[2]);
        Choose(9999);
        Play.Then("MassageWindow.CloseItemsWindow", "wait 1");
        Assert.Equal(14001, MassageWindow.instance.mianEventDate[2]);
        Assert.True(MassageWindow.instance.evenIsShowing);

        Choose(14002);
        int salves = Df.GetItemNumber(mian, 40001);
        Play.Then("ActorMenu.UpdateItemInformation 40001", "MassageWindow.UseItem", "wait 1");
        Assert.Equal(salves - 1, Df.GetItemNumber(mian, 40001));
        Assert.Equal(14003, MassageWindow.instance.mianEventDate[2]);
    }

    [Fact]
    public void ASalesPriceFollowsTheShopsFame()
    {
        int mian = Df.MianActorID();
        Df.storyShopLevel[1] = 2000;
        int sword = Df.MakeNewItem(10001, 0, 0, 50, 20);
        Df.GetItem(mian, sword, 1, false, -1, 0);
        Play.Then("ShopSystem.SetShopItems 1 250", "ShopSystem.OpenShopWindow", "wait 1");
        int book = ShopSystem.instance.shopItems.Keys.First(id => Df.GetItemDate(id, 999) == "30001");
        int money = ActorMenu.instance.ActorResource(mian)[5];
        int shopMoney = Df.storyShopMoney[1];
        Play.Then($"ShopSystem.ChangeItem {sword} 1 0", "ShopSystem.UpdateMoneyText", $"ShopSystem.ChangeItem {book} 3 0",
            "ShopSystem.UpdateMoneyText", "ShopSystem.ShopOK", "wait 1", "OnClick.Index", "wait 1", "ShopSystem.CloseShopWindow", "wait 1");
        int sale = 100 * (25 + 2000 / 200) / 100;
        int price = 50 * (250 - 100 * 2000 / 5000) / 100;
        Assert.Equal(35, sale);
        Assert.Equal(105, price);
        Assert.Equal(money + sale - price, ActorMenu.instance.ActorResource(mian)[5]);
        Assert.Equal(shopMoney - sale + price, Df.storyShopMoney[1]);
        Assert.Equal(0, Df.GetItemNumber(mian, sword));
        Assert.Equal(1, Df.GetItemNumber(mian, book));
    }

    /// <summary>Three crickets of one colour (3 golden: 50 health, 50 bite; 1 black: 20 and 20) for an actor.</summary>
    static int[] Crickets(int actorId, int colorId)
    {
        int[] ids = new int[3];
        for (int i = 0; i < 3; i++)
        {
            ids[i] = Df.MakeNewItem(60001, 0, 0, 50, 20);
            GetQuquWindow.instance.MakeQuqu(ids[i], colorId, 0);
            Df.GetItem(actorId, ids[i], 1, false, -1, 0);
        }
        return ids;
    }

    /// <summary>A cricket fight with the given crickets to its end; the fame the hero won or lost.</summary>
    static int Fight(int enemy, int[] mine)
    {
        int mian = Df.MianActorID();
        int fame = ActorMenu.instance.ActorResource(mian)[6];
        Play.Then($"QuquBattleSystem.ShowQuquBattleWindow {enemy}", "wait 1");
        for (int i = 0; i < 3; i++) Play.Then($"QuquBattleSystem.SetQuqu {i}", $"ActorMenu.UpdateItemInformation {mine[i]}", "QuquBattleSystem.SetQuquId");
        Play.Then("QuquBattleSystem.QuquBattle", "wait 1", "OnClick.Index", "wait 30");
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
        int[] enemies = Df.actorsDate.Keys.Where(id => id != mian).Take(2).ToArray();
        Crickets(enemies[0], 1);
        Assert.True(Fight(enemies[0], Crickets(mian, 3)) > 0);
        Assert.True(GoldenRounds() >= 2);
        Crickets(enemies[1], 3);
        Assert.True(Fight(enemies[1], Crickets(mian, 1)) <= 0);
        Assert.True(GoldenRounds() >= 2);
    }
}
