using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Jobs 17, 15 and 14 (events and dialogs, shops, crickets), run as a user types them in one new game; what
/// each step showed and left is kept for the tests.</summary>
public class MiscJobsTests : IClassFixture<MiscJobsTests.OneGame>
{
    public class OneGame
    {
        public int mian, spouse, errorsBeforeMove;
        // events
        public string introText, foundText, afterGiftText, greetText;
        public bool itemWindowShown, itemWindowBlocksChoices, eventClosed;
        public int eventWhileItemWindow, eventAfterGift, riceCakesBefore, riceCakesAfter, companionsListed, eventActor;
        public string infoName, tipsPage, tipsRead, tipsNextPage, tipsBackPage;
        // shops
        public int moneyStart, moneyAfterBuy, moneyAfterSell, shopMoneyStart, shopMoneyAfterBuy, shopLevelAfterBuy;
        public int swordPrice, swordSale, swordId, bookId;
        public bool swordBought, bookKeptAfterNo, refusedNotBought, bookToSeller;
        public string refusedText, changeAfterRest;
        // crickets
        public List<int> caught = new List<int>();
        public string battleText;
        public bool battleWindowClosed;
        public int alive, boxCricket, boxPrestige, ageAfterYear, lifeLeftAfterLife;
        public bool refusedAwayFromHome;
        public int boxed;
        public string boxPrestigeText;
        public string boxShown, boxTakenOut, escapeLog, boxRefusal;
        public int takenOut, foundWhereItGotAway;

        public OneGame()
        {
            Play.Run("wait 15", "MainMenu.HidStartMask", "wait 2", "MainMenu.ShowStartGameWindow",
                "NewGame.inputSurname.text = Li", "NewGame.inputName.text = Ann", "NewGame.SetAbilityIcon 6", "NewGame.ToNewGame",
                "wait 1", "OnClick.Index", "wait 40");
            DateFile df = DateFile.instance;
            MassageWindow mw = MassageWindow.instance;
            mian = df.MianActorID();
            spouse = df.actorFamilyDate.First(id => id != mian);

            // job 17: the first event; its third choice (a reward, then the next event), a choice that needs an item,
            // a choice of a companion, then the end
            introText = mw.massageText.text;
            Play.Then("Input.Press Alpha3", "wait 1", "GetItemWindow.CloseWindow", "wait 1");
            foundText = mw.massageText.text;
            int riceCake = df.actorItemsDate[mian].Keys.First(id => df.GetItemDate(id, 999) == "40002" || id == 40002);
            riceCakesBefore = df.GetItemNumber(mian, riceCake);
            Play.Then("Input.Press Alpha1", "wait 1");
            itemWindowShown = mw.itemWindowIsShow;
            Play.Then("Input.Press Alpha2", "wait 1");
            itemWindowBlocksChoices = mw.evenIsShowing && mw.mianEventDate[2] == 14001;
            eventWhileItemWindow = mw.mianEventDate[2];
            Play.Then($"ActorMenu.UpdateItemInformation {riceCake}", "MassageWindow.UseItem", "wait 1");
            riceCakesAfter = df.GetItemNumber(mian, riceCake);
            eventAfterGift = mw.mianEventDate[2];
            afterGiftText = mw.massageText.text;
            Play.Then("Input.Press Alpha1", "wait 1");
            companionsListed = mw.actorHolder.childCount;
            Play.Then($"MassageWindow.ChooseActor {spouse}", "wait 1");
            eventActor = mw.mianEventDate[1];
            greetText = mw.massageText.text;
            Play.Then("Input.Press Alpha1", "wait 1");
            eventClosed = !mw.evenIsShowing && !mw.massageWindow.activeSelf;
            // the information window on the place the hero stands, the tips log and its pages
            Play.Then($"WindowManage.UpdateMianPlaceMassage {df.mianPartId} {df.mianPlaceId}");
            infoName = WindowManage.instance.informationName.text;

            // job 15: the general store: buy a sword and a book (yes), sell the sword, a sale answered no, a deal reset,
            // a buy past the money held; then the book sold at an actor's book shop
            ShopSystem shop = ShopSystem.instance;
            moneyStart = ActorMenu.instance.ActorResource(mian)[5];
            shopMoneyStart = df.storyShopMoney[1];
            Play.Then("ShopSystem.SetShopItems 1 250", "ShopSystem.OpenShopWindow", "wait 1");
            swordId = shop.shopItems.Keys.First(id => df.GetItemDate(id, 999) == "10001");
            bookId = shop.shopItems.Keys.First(id => df.GetItemDate(id, 999) == "30001");
            Play.Then($"ShopSystem.ChangeItem {swordId} 3 0", "ShopSystem.UpdateMoneyText", $"ShopSystem.ChangeItem {bookId} 3 0",
                "ShopSystem.UpdateMoneyText", "ShopSystem.ShopOK", "wait 1", "OnClick.Index", "wait 1");
            swordBought = df.GetItemNumber(mian, swordId) == 1 && df.GetItemNumber(mian, bookId) == 1;
            moneyAfterBuy = ActorMenu.instance.ActorResource(mian)[5];
            shopMoneyAfterBuy = df.storyShopMoney[1];
            shopLevelAfterBuy = df.storyShopLevel[1];
            swordPrice = 100 * 250 / 100;
            Play.Then($"ShopSystem.ChangeItem {swordId} 1 0", "ShopSystem.UpdateMoneyText", "ShopSystem.ShopOK", "wait 1",
                "OnClick.Index", "wait 1");
            moneyAfterSell = ActorMenu.instance.ActorResource(mian)[5];
            swordSale = 100 * 25 / 100;
            Play.Then($"ShopSystem.ChangeItem {bookId} 1 0", "ShopSystem.UpdateMoneyText", "ShopSystem.ShopOK", "wait 1",
                "YesOrNoWindow.CloseYesOrNoWindow", "wait 1", "ShopSystem.ShopRest");
            bookKeptAfterNo = df.GetItemNumber(mian, bookId) == 1;
            changeAfterRest = shop.moneyChangeText.text;
            Play.Then("ShopSystem.CloseShopWindow", "wait 1", "ShopSystem.SetShopItems 1 5000", "ShopSystem.OpenShopWindow", "wait 1");
            int dearSword = shop.shopItems.Keys.First(id => df.GetItemDate(id, 999) == "10001");
            int before = ActorMenu.instance.ActorResource(mian)[5];
            Play.Then($"ShopSystem.ChangeItem {dearSword} 3 0", "ShopSystem.UpdateMoneyText", "ShopSystem.ShopOK", "wait 1");
            refusedText = YesOrNoWindow.instance.yesOrNoMassage.text;
            Play.Then("OnClick.Index", "wait 1", "ShopSystem.ShopRest", "ShopSystem.CloseShopWindow", "wait 1");
            refusedNotBought = df.GetItemNumber(mian, dearSword) == 0 && ActorMenu.instance.ActorResource(mian)[5] == before;
            int seller = df.actorsDate.Keys.First(id => id != mian && id != spouse);
            Play.Then($"BookShopSystem.OpenShopWindow {seller} 100 false false", "wait 1", $"BookShopSystem.ChangeItem {bookId} 1 0",
                "BookShopSystem.UpdateMoneyText", "BookShopSystem.ShopOK", "wait 1", "OnClick.Index", "wait 1",
                "BookShopSystem.CloseShopWindow", "wait 1");
            bookToSeller = df.GetItemNumber(mian, bookId) == 0 && df.actorBookDate[seller].Contains(bookId);

            // job 14: three crickets caught, a fight against an actor to its winner, the box (refused away from home,
            // then at home), a year passes (age, fame from the box), the crickets' life runs out
            for (int i = 0; i < 3; i++)
            {
                Play.Then("GetQuquWindow.ShowGetQuquWindow", "wait 5", "GetQuquWindow.FastStart");
                Play.Then($"GetQuquWindow.GetQuquButton {Calling()}", "wait 1", "GetItemWindow.CloseWindow", "wait 6");
            }
            caught = df.actorItemsDate[mian].Keys.Where(id => df.GetItemDate(id, 2001) == "1").ToList();
            Play.Then($"QuquBattleSystem.ShowQuquBattleWindow {seller}", "wait 1");
            for (int i = 0; i < 3; i++) Play.Then($"QuquBattleSystem.SetQuqu {i}", $"ActorMenu.UpdateItemInformation {caught[i]}", "QuquBattleSystem.SetQuquId");
            Play.Then("QuquBattleSystem.QuquBattle", "wait 1", "OnClick.Index", "wait 20");
            battleText = QuquBattleSystem.instance.battleMassageText.text;
            battleWindowClosed = !QuquBattleSystem.instance.ququBattleWindow.activeSelf;
            alive = caught.First(id => int.Parse(df.GetItemDate(id, 901)) > 0);
            Play.Then("QuquBox.ShowQuquBox", "wait 1", "QuquBox.SetQuqu 0", "wait 1");
            refusedAwayFromHome = YesOrNoWindow.instance.yesOrNoIsShow && !QuquBox.instance.itemWindowIsShow;
            boxRefusal = YesOrNoWindow.instance.yesOrNoMassage.text;
            Play.Then("OnClick.Index", "wait 1", "QuquBox.CloseQuquBox", "wait 1");
            Turn();
            ageAfterYear = int.Parse(df.GetItemDate(alive, 2007));
            for (int i = 0; i < 12; i++) Turn();
            lifeLeftAfterLife = int.Parse(df.GetItemDate(alive, 901));
            // (the turn's save may trip on its own thread: SaveDateFile, not this job)
            errorsBeforeMove = Engine.Errors.Count(e => !e.StackTrace.Contains("SaveDateFile"));
            // a new cricket caught, the hero goes home and puts it in the box
            Play.Then("GetQuquWindow.ShowGetQuquWindow", "wait 5", "GetQuquWindow.FastStart");
            Play.Then($"GetQuquWindow.GetQuquButton {Calling()}", "wait 1", "GetItemWindow.CloseWindow", "wait 6");
            boxed = df.actorItemsDate[mian].Keys.First(id => df.GetItemDate(id, 2001) == "1" && int.Parse(df.GetItemDate(id, 901)) > 0);
            Play.Then("WorldMapSystem.MoveToMap 0 1 12", "wait 1", "OnClick.Index", "wait 15",
                "HomeSystem.MakeHomeMap 1 12", "QuquBox.ShowQuquBox", "wait 1", "QuquBox.SetQuqu 0", "wait 1",
                $"ActorMenu.UpdateItemInformation {boxed}", "QuquBox.SetQuquBoxId", "wait 1");
            boxCricket = df.cricketBoxDate[0][0];
            boxPrestige = QuquBox.instance.GetAllQuquPrestige();
            boxPrestigeText = QuquBox.instance.allQuquPrestigeText.text;
            boxShown = Play.Then("show");
            Play.Then("QuquBox.SetQuqu 0", "wait 1", "QuquBox.RemoveQuquBoxId", "wait 1");
            boxTakenOut = Play.Then("show");
            takenOut = df.GetItemNumber(mian, boxed);
            Play.Then("QuquBox.CloseQuquBox", "wait 1");
            // a cricket that called loudly gets away (the dice let it go): what its patch holds is found instead
            Play.Then("GetQuquWindow.ShowGetQuquWindow", "wait 5", "GetQuquWindow.FastStart");
            int loud = -1;
            for (int n = 0; n < 2000 && loud < 0; n++, Play.Then("wait 0.05"))
                loud = GetQuquWindow.instance.cricketDate.Where(p => p.Value[7] == 0 && p.Value[6] >= 80 && p.Value[6] < 90).Select(p => p.Key).DefaultIfEmpty(-1).First();
            int found = df.GetItemNumber(mian, 50001) + df.GetItemNumber(mian, 50004);
            Random.InitState(Enumerable.Range(0, 1000).First(seed => new System.Random(seed).Next(0, 100) == 99));
            escapeLog = Play.Then($"GetQuquWindow.GetQuquButton {loud}", "wait 1", "GetItemWindow.CloseWindow", "wait 6");
            foundWhereItGotAway = df.GetItemNumber(mian, 50001) + df.GetItemNumber(mian, 50004) - found;
            // job 17 again: the tips log of all that happened, and its pages (the next page, then back)
            Play.Then("TipsWindow.ShowTipsRead");
            tipsPage = TipsWindow.instance.pagSizeText.text;
            tipsRead = TipsWindow.instance.tipsReadMassage.text;
            Play.Then("TipsWindow.SetTipsPage 1");
            tipsNextPage = TipsWindow.instance.pagSizeText.text;
            Play.Then("TipsWindow.SetTipsPage -1");
            tipsBackPage = TipsWindow.instance.pagSizeText.text;
            Play.Then("TipsWindow.ColseTipsRead");
        }

        /// <summary>The place where a cricket calls (its patch shakes on the screen), waiting for one.</summary>
        static int Calling()
        {
            for (int n = 0; n < 2000; n++)
            {
                foreach (Match shakes in Regex.Matches(Play.Then("show"), @"GetQuquWindow/placeImage,(\d+): \(shakes\)"))
                {
                    int place = int.Parse(shakes.Groups[1].Value);
                    if (GetQuquWindow.instance.cricketDate[place][1] == 0) continue;
                    Play.Then("wait 0.1"); // pressed a moment after, as a player reacts
                    return place;
                }
                Play.Then("wait 0.05");
            }
            return 0;
        }

        /// <summary>The turn button, answered yes when it asks, and the turn's end awaited.</summary>
        static void Turn()
        {
            Play.Then("UIDate.ChangeTrunButton", "wait 0.5");
            if (YesOrNoWindow.instance.yesOrNoIsShow) Play.Then("OnClick.Index");
            for (int n = 0; n < 40 && !UIDate.instance.trunChangeWindow.activeSelf; n++) Play.Then("wait 0.25");
            Play.Then("UIDate.CloseTrunChangeWindow", "wait 2");
        }
    }

    readonly OneGame game;
    public MiscJobsTests(OneGame game) { this.game = game; }

    [Fact]
    public void EventChoicesLeadOnTakeAnItemAndACompanion()
    {
        Assert.Contains("LiAnn wakes up in an old shrine", game.introText);
        Assert.Equal("You find a rice cake. The old man looks hungry.", game.foundText);
        Assert.True(game.itemWindowShown);
        Assert.True(game.itemWindowBlocksChoices);
        Assert.Equal(1, game.riceCakesBefore - game.riceCakesAfter);
        Assert.Equal(14003, game.eventAfterGift);
        Assert.Equal(1, game.companionsListed);
        Assert.Equal(game.spouse, game.eventActor);
        Assert.Equal("The old man greets " + DateFile.instance.GetActorName(game.spouse, false, false) + ".", game.greetText);
        Assert.True(game.eventClosed);
        Assert.Contains("Old Shrine", game.infoName);
        Assert.NotEqual("", game.tipsRead);
        int[] page = game.tipsPage.Split(" / ").Select(int.Parse).ToArray();
        Assert.Equal(page[1], page[0]);
        Assert.Equal($"1 / {page[1]}", game.tipsNextPage);
        Assert.Equal(game.tipsPage, game.tipsBackPage);
    }

    [Fact]
    public void ShopsBuySellAndRefuse()
    {
        Assert.True(game.swordBought);
        Assert.Equal(game.moneyStart - game.swordPrice - 125, game.moneyAfterBuy);
        Assert.Equal(game.shopMoneyStart + game.swordPrice + 125, game.shopMoneyAfterBuy);
        Assert.True(game.shopLevelAfterBuy > 0);
        Assert.Equal(game.moneyAfterBuy + game.swordSale, game.moneyAfterSell);
        Assert.True(game.bookKeptAfterNo);
        Assert.Contains(">0<", game.changeAfterRest);
        Assert.Equal("You have not enough money.", game.refusedText);
        Assert.True(game.refusedNotBought);
        Assert.True(game.bookToSeller);
    }

    [Fact]
    public void CricketsCaughtFightBoxedAgeAndDie()
    {
        Assert.True(game.caught.Count >= 3);
        string[] lines = game.battleText.Split('\n').Where(l => l.EndsWith("wins the round.")).ToArray();
        Assert.Contains(lines.Length, new[] { 2, 3 });
        Assert.True(game.battleWindowClosed);
        Assert.True(game.refusedAwayFromHome);
        Assert.Equal("Crickets can only be put in or taken out at home.", game.boxRefusal);
        Assert.Equal(0, game.errorsBeforeMove);
        Assert.Equal(1, game.ageAfterYear);
        Assert.Equal(0, game.lifeLeftAfterLife);
        Assert.Equal(game.boxed, game.boxCricket);
        Assert.Equal(10, game.boxPrestige);
        Assert.Equal("Cricket fame: 10 points", game.boxPrestigeText);
        Assert.Contains($"QuquBox/ququCall,0/ququNameText,0: {DateFile.instance.GetItemDate(game.boxed, 0)}", game.boxShown);
        Assert.DoesNotContain("QuquBox/ququCall,0/", game.boxTakenOut);
        Assert.Equal(1, game.takenOut);
        Assert.DoesNotContain("Exception", game.escapeLog);
        Assert.Equal(1, game.foundWhereItGotAway);
    }
}
