/*
 * Plays one new game through scripted input steps, records what events, shops, cricket catching,
 * fights and the cricket box showed and changed, and checks it in three tests. The nested fixture
 * does all the playing in its constructor, so xUnit builds it once and the three facts only read
 * its fields, in any order. Each Play.Then call continues the same session from where the previous
 * one stopped, so the steps depend on one another: the crickets caught early are fought and boxed
 * later, and the sword and book bought are then sold.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Events and dialogs, shops and crickets, run as a user types them in one new game: the
/// windows open from an event's choice or from talking to a person; what each step showed and left is kept for the tests.</summary>
public class MiscJobsTests : IClassFixture<MiscJobsTests.OneGame>
{
    /// <summary>
    /// Built once for the whole class through IClassFixture; a step that throws in its constructor
    /// fails all three tests.
    /// </summary>
    public class OneGame
    {
        /// <summary>
        /// Actor ids of the hero and the spouse, and the engine's error count taken after the year
        /// of turns.
        /// </summary>
        public int mian, spouse, errorsBeforeMove;
        // events
        public string introText, foundText, afterGiftText, greetText;
        public bool itemWindowShown, itemWindowBlocksChoices, eventClosed;
        public int eventWhileItemWindow, eventAfterGift, riceCakesBefore, riceCakesAfter, companionsListed, eventActor;
        public string infoName, tipsPage, tipsRead, tipsNextPage, tipsBackPage;
        // shops
        public int moneyStart, moneyAfterBuy, moneyAfterSell, shopMoneyStart, shopMoneyAfterBuy, shopLevelAfterBuy;
        public int bought, swordSale, swordId, bookId;
        public bool swordBought, bookKeptAfterNo, bookToSeller, bookBoughtBack;
        public string talkText, shopName, bookShopName, changeAfterRest, fameTip;
        // crickets
        public List<int> caught = new List<int>();
        public string catchEventText, battleText, ququEnemy;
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
            // The spouse is the first family id that is not the hero; First throws if the family
            // holds no one else.
            spouse = df.actorFamilyDate.First(id => id != mian);

            // four crickets caught from the first event's fourth choice (the event after it comes back each time)
            introText = mw.massageText.text;
            // Each round presses the event's fourth choice, waits for a cricket to call, presses
            // its place and closes the reward window, after which the event comes back for the
            // next round.
            for (int i = 0; i < 4; i++)
            {
                Play.Then("Input.Press Alpha4", "wait 5", "GetQuquWindow.FastStart");
                Play.Then($"GetQuquWindow.GetQuquButton {Calling()}", "wait 1", "GetItemWindow.CloseWindow", "wait 6");
            }
            // a cricket that called loudly gets away (the dice let it go): what its patch holds is found instead
            Play.Then("Input.Press Alpha4", "wait 5", "GetQuquWindow.FastStart");
            int loud = -1;
            // Polls up to 2000 times, 0.05 apart, for a cricket entry whose field 7 is 0 and whose
            // field 6 lies from 80 to 89; DefaultIfEmpty keeps loud at -1 while none matches, so
            // the loop goes on.
            for (int n = 0; n < 2000 && loud < 0; n++, Play.Then("wait 0.05"))
                loud = GetQuquWindow.instance.cricketDate.Where(p => p.Value[7] == 0 && p.Value[6] >= 80 && p.Value[6] < 90).Select(p => p.Key).DefaultIfEmpty(-1).First();
            // Counts items 50001 and 50004 before the press, so the difference taken after it is
            // what the patch gave.
            int found = df.GetItemNumber(mian, 50001) + df.GetItemNumber(mian, 50004);
            // Seeds Unity's Random with the first seed below 1000 whose first System.Random draw
            // from 0 to 99 is 99.
            Random.InitState(Enumerable.Range(0, 1000).First(seed => new System.Random(seed).Next(0, 100) == 99));
            escapeLog = Play.Then($"GetQuquWindow.GetQuquButton {loud}", "wait 1", "GetItemWindow.CloseWindow", "wait 6");
            foundWhereItGotAway = df.GetItemNumber(mian, 50001) + df.GetItemNumber(mian, 50004) - found;
            // Every hero item whose field 2001 reads "1" counts as caught; later steps index its
            // first four entries.
            caught = df.actorItemsDate[mian].Keys.Where(id => df.GetItemDate(id, 2001) == "1").ToList();
            catchEventText = mw.massageText.text;

            // the event after the catching; its third choice (a reward, then the next event), a choice that needs
            // an item, a choice of a companion, then the end
            Play.Then("Input.Press Alpha3", "wait 1", "GetItemWindow.CloseWindow", "wait 1");
            foundText = mw.massageText.text;
            // First throws unless the hero holds an item whose field 999 is "40002" or whose id is
            // 40002.
            int riceCake = df.actorItemsDate[mian].Keys.First(id => df.GetItemDate(id, 999) == "40002" || id == 40002);
            riceCakesBefore = df.GetItemNumber(mian, riceCake);
            Play.Then("Input.Press Alpha1", "wait 1");
            itemWindowShown = mw.itemWindowIsShow;
            // Pressing the second choice while the item window is open is expected to leave the
            // event at 14001.
            Play.Then("Input.Press Alpha2", "wait 1");
            itemWindowBlocksChoices = mw.evenIsShowing && mw.mianEventDate[2] == 14001;
            eventWhileItemWindow = mw.mianEventDate[2];
            // Selects the rice cake in the actor menu and uses it on the event; the counts before
            // and after should differ by one.
            Play.Then($"ActorMenu.UpdateItemInformation {riceCake}", "MassageWindow.UseItem", "wait 1");
            riceCakesAfter = df.GetItemNumber(mian, riceCake);
            eventAfterGift = mw.mianEventDate[2];
            afterGiftText = mw.massageText.text;
            Play.Then("Input.Press Alpha1", "wait 1");
            companionsListed = mw.actorHolder.childCount;
            // Ticks the spouse's toggle in the companion list; the event's actor slot should then
            // hold the spouse.
            Play.Then($"MassageWindow.actorHolder.Actor,{spouse}.Toggle.isOn = true", "wait 1");
            eventActor = mw.mianEventDate[1];
            greetText = mw.massageText.text;
            Play.Then("Input.Press Alpha1", "wait 1");
            eventClosed = !mw.evenIsShowing && !mw.massageWindow.activeSelf;
            // the information window on the place the hero stands, the tips log and its pages
            Play.Then($"WindowManage.UpdateMianPlaceMassage {df.mianPartId} {df.mianPlaceId}");
            infoName = WindowManage.instance.informationName.text;

            // talking to the spouse (the actor menu's talk button), then trade: buy a sword and a book (yes), sell the
            // sword, a sale answered no, a deal reset; then the book sold at the spouse's book shop and bought back
            ShopSystem shop = ShopSystem.instance;
            // Money is entry 5 of the hero's resources; the shop's own money and level are read
            // under key 1 of the story shop tables.
            moneyStart = ActorMenu.instance.ActorResource(mian)[5];
            shopMoneyStart = df.storyShopMoney[1];
            // Opens the talk menu on the spouse; reused below with more steps appended, so each
            // visit starts from a fresh talk.
            string[] talk = { "ActorMenu.ShowActorMenu false", "wait 1", $"ActorMenu.SetActorAttr {spouse}", "ActorMenu.actorTalkButton.Button.onClick.Invoke", "wait 1" };
            talkText = Play.Then(talk.Concat(new[] { "show" }).ToArray());
            Play.Then("Input.Press Alpha1", "wait 1");
            shopName = shop.shopNameText.text;
            swordId = shop.shopItems.Keys.First(id => df.GetItemDate(id, 999) == "10001");
            bookId = shop.shopItems.Keys.First(id => df.GetItemDate(id, 999) == "30001");
            Play.Then($"ItemIcon,{swordId},3,0.Button.OnPointerClick", $"ItemIcon,{bookId},3,0.Button.OnPointerClick");
            // The two clicks stage the purchase and the change text shows a negative amount, so
            // its negation is the price: "<b>-120</b>" reads -120 and bought is 120.
            bought = -Shown(shop.moneyChangeText);
            // ShopOK asks for confirmation and OnClick.Index answers yes.
            Play.Then("ShopSystem.ShopOK", "wait 1", "OnClick.Index", "wait 1");
            swordBought = df.GetItemNumber(mian, swordId) == 1 && df.GetItemNumber(mian, bookId) == 1;
            moneyAfterBuy = ActorMenu.instance.ActorResource(mian)[5];
            shopMoneyAfterBuy = df.storyShopMoney[1];
            shopLevelAfterBuy = df.storyShopLevel[1];
            Play.Then($"ItemIcon,{swordId},1,0.Button.OnPointerClick");
            swordSale = Shown(shop.moneyChangeText);
            Play.Then("ShopSystem.ShopOK", "wait 1", "OnClick.Index", "wait 1");
            moneyAfterSell = ActorMenu.instance.ActorResource(mian)[5];
            // The book is offered for sale but the question is closed without yes, then ShopRest
            // clears the pending deal, so the book stays and the change text returns to zero.
            Play.Then($"ItemIcon,{bookId},1,0.Button.OnPointerClick", "ShopSystem.ShopOK", "wait 1",
                "YesOrNoWindow.CloseYesOrNoWindow", "wait 1", "ShopSystem.ShopRest");
            bookKeptAfterNo = df.GetItemNumber(mian, bookId) == 1;
            changeAfterRest = shop.moneyChangeText.text;
            Play.Then("ShopSystem.CloseShopWindow", "wait 1");
            // A new talk picks the second choice, the book shop, and sells the book to the spouse.
            Play.Then(talk.Concat(new[] { "Input.Press Alpha2", "wait 1",
                $"ItemIcon,{bookId},1,0.Button.OnPointerClick", "BookShopSystem.ShopOK", "wait 1", "OnClick.Index", "wait 1",
                "BookShopSystem.CloseShopWindow", "wait 1" }).ToArray());
            bookShopName = BookShopSystem.instance.shopNameText.text;
            bookToSeller = df.GetItemNumber(mian, bookId) == 0 && df.actorBookDate[spouse].Contains(bookId);
            // books are paid in fame: the fame a contest or the cricket box would bring, then the book bought back
            UIDate.instance.ChangeResource(mian, 6, 100);
            Play.Then(talk.Concat(new[] { "Input.Press Alpha2", "wait 1", $"ItemIcon,{bookId},3,0.Button.OnPointerClick",
                "BookShopSystem.ShopOK", "wait 1", "OnClick.Index", "wait 1", "BookShopSystem.CloseShopWindow", "wait 1" }).ToArray());
            // ContainsKey guards the lookup in case the spouse's book entry is gone once the book
            // is bought back.
            bookBoughtBack = df.GetItemNumber(mian, bookId) == 1 && !(df.actorBookDate.ContainsKey(spouse) && df.actorBookDate[spouse].Contains(bookId));
            Play.Then("TipsWindow.ShowTipsRead");
            fameTip = TipsWindow.instance.tipsReadMassage.text;
            Play.Then("TipsWindow.ColseTipsRead");

            // a cricket fight against the spouse (talk: crickets) to its winner, the box (refused away from home,
            // then at home), a year passes (age, fame from the box), the crickets' life runs out
            Play.Then(talk.Concat(new[] { "Input.Press Alpha5", "wait 1" }).ToArray());
            ququEnemy = QuquBattleSystem.instance.enemyActorId == spouse ? "spouse" : QuquBattleSystem.instance.enemyActorId.ToString();
            // Puts the first three caught crickets into fight slots 0 to 2; the fourth stays out
            // for the box.
            for (int i = 0; i < 3; i++) Play.Then($"QuquBattleSystem.SetQuqu {i}", $"ActorMenu.UpdateItemInformation {caught[i]}", "QuquBattleSystem.SetQuquId");
            Play.Then("QuquBattleSystem.QuquBattle", "wait 1", "OnClick.Index", "wait 20");
            battleText = QuquBattleSystem.instance.battleMassageText.text;
            battleWindowClosed = !QuquBattleSystem.instance.ququBattleWindow.activeSelf;
            // After the fight, the first caught cricket with field 901 above zero is followed
            // through the year; First throws if none has any left.
            alive = caught.First(id => int.Parse(df.GetItemDate(id, 901)) > 0);
            Play.Then("QuquBox.ShowQuquBox", "wait 1", "QuquBox.SetQuqu 0", "wait 1");
            // Away from home, filling box slot 0 is expected to raise a yes/no window with the
            // refusal instead of the box's item window.
            refusedAwayFromHome = YesOrNoWindow.instance.yesOrNoIsShow && !QuquBox.instance.itemWindowIsShow;
            boxRefusal = YesOrNoWindow.instance.yesOrNoMassage.text;
            Play.Then("OnClick.Index", "wait 1", "QuquBox.CloseQuquBox", "wait 1");
            // the hero goes home and puts the fourth cricket (not in the fight) in the box
            boxed = caught[3];
            // Moves to the home map, confirms, builds the home map and puts the fourth cricket
            // into slot 0 of the box.
            Play.Then("WorldMapSystem.MoveToMap 0 1 12", "wait 1", "OnClick.Index", "wait 15",
                "HomeSystem.MakeHomeMap 1 12", "QuquBox.ShowQuquBox", "wait 1", "QuquBox.SetQuqu 0", "wait 1",
                $"ActorMenu.UpdateItemInformation {boxed}", "QuquBox.SetQuquBoxId", "wait 1");
            boxCricket = df.cricketBoxDate[0][0];
            boxPrestige = QuquBox.instance.GetAllQuquPrestige();
            boxPrestigeText = QuquBox.instance.allQuquPrestigeText.text;
            boxShown = Play.Then("show");
            // Takes the cricket back out of slot 0; the dump should then no longer list it and the
            // hero should hold it again.
            Play.Then("QuquBox.SetQuqu 0", "wait 1", "QuquBox.RemoveQuquBoxId", "wait 1");
            boxTakenOut = Play.Then("show");
            takenOut = df.GetItemNumber(mian, boxed);
            Play.Then("QuquBox.CloseQuquBox", "wait 1");
            // One turn gives the age after a year; twelve more should run the cricket's life down
            // to zero.
            Turn();
            ageAfterYear = int.Parse(df.GetItemDate(alive, 2007));
            for (int i = 0; i < 12; i++) Turn();
            lifeLeftAfterLife = int.Parse(df.GetItemDate(alive, 901));
            errorsBeforeMove = Engine.Errors.Count;
            // the tips log of all that happened, and its pages (the next page, then back)
            Play.Then("TipsWindow.ShowTipsRead");
            // The page text reads "current / total"; it is read on opening, after one page forward
            // and after one back.
            tipsPage = TipsWindow.instance.pagSizeText.text;
            tipsRead = TipsWindow.instance.tipsReadMassage.text;
            Play.Then("TipsWindow.SetTipsPage 1");
            tipsNextPage = TipsWindow.instance.pagSizeText.text;
            Play.Then("TipsWindow.SetTipsPage -1");
            tipsBackPage = TipsWindow.instance.pagSizeText.text;
            Play.Then("TipsWindow.ColseTipsRead");
        }

        /// <summary>The number a text shows (without its colour).</summary>
        static int Shown(UnityEngine.UI.Text text)
        {
            // Strips every tag before parsing; int.Parse throws if anything besides the number
            // remains.
            return int.Parse(System.Text.RegularExpressions.Regex.Replace(text.text, "<[^>]+>", ""));
        }

        /// <summary>The place where a cricket calls (its patch shakes on the screen), waiting for one.</summary>
        static int Calling()
        {
            // Scans the screen dump up to 2000 times, 0.05 apart, for a shaking place image,
            // skipping places whose cricket entry has field 1 at 0; if none shows, place 0 is
            // returned.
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
            // Yes is pressed only if the turn asks; then it waits up to 40 steps of 0.25 for the
            // turn window before closing it.
            if (YesOrNoWindow.instance.yesOrNoIsShow) Play.Then("OnClick.Index");
            for (int n = 0; n < 40 && !UIDate.instance.trunChangeWindow.activeSelf; n++) Play.Then("wait 0.25");
            Play.Then("UIDate.CloseTrunChangeWindow", "wait 2");
        }
    }

    readonly OneGame game;
    /// <summary>
    /// xUnit passes the one shared fixture into every test instance.
    /// </summary>
    public MiscJobsTests(OneGame game) { this.game = game; }

    [Fact]
    public void EventChoicesLeadOnTakeAnItemAndACompanion()
    {
        // The intro and the greeting carry the typed surname and name joined without a space.
        Assert.Contains("LiAnn wakes up in an old shrine", game.introText);
        Assert.Equal("LiAnn comes back into the shrine. The old man is still waiting.", game.catchEventText);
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
        // For "5 / 5", page is {5, 5}: the log opens on its last page, the next page wraps to "1 /
        // 5", and going back returns to "5 / 5".
        int[] page = game.tipsPage.Split(" / ").Select(int.Parse).ToArray();
        Assert.Equal(page[1], page[0]);
        Assert.Equal($"1 / {page[1]}", game.tipsNextPage);
        Assert.Equal(game.tipsPage, game.tipsBackPage);
    }

    [Fact]
    public void ShopsBuySellAndRefuse()
    {
        string spouse = DateFile.instance.GetActorName(game.spouse, false, false);
        // Each of the five talk choices must appear, naming the spouse, on a dump line marked
        // Choose.
        foreach (string choice in new[] { "1. Trade with ", "2. Look at the books of ", "3. Fight ", "4. Hold a skill contest with ", "5. Let your crickets fight those of " })
            Assert.Contains("Choose,", game.talkText.Split('\n').First(l => l.Contains(choice + spouse)));
        Assert.Equal("General Store - " + spouse, game.shopName);
        Assert.True(game.swordBought);
        Assert.True(game.bought > 0);
        // The price leaves the hero's money and arrives in the shop's, the same amount on both
        // sides.
        Assert.Equal(game.moneyStart - game.bought, game.moneyAfterBuy);
        Assert.Equal(game.shopMoneyStart + game.bought, game.shopMoneyAfterBuy);
        Assert.True(game.shopLevelAfterBuy > 0);
        Assert.True(game.swordSale > 0);
        Assert.Equal(game.moneyAfterBuy + game.swordSale, game.moneyAfterSell);
        Assert.True(game.bookKeptAfterNo);
        // After the reset the change text keeps its tags but holds 0 between them.
        Assert.Contains(">0<", game.changeAfterRest);
        Assert.Equal(spouse, game.bookShopName);
        Assert.True(game.bookToSeller);
        Assert.True(game.bookBoughtBack);
        Assert.Contains("You got 100 Fame.", game.fameTip);
    }

    [Fact]
    public void CricketsCaughtFightBoxedAgeAndDie()
    {
        Assert.True(game.caught.Count >= 4);
        Assert.Equal("spouse", game.ququEnemy);
        // Counts the round-win lines of the fight log; with three crickets a side the fight is
        // expected to end after two or three rounds.
        string[] lines = game.battleText.Split('\n').Where(l => l.EndsWith("wins the round.")).ToArray();
        Assert.Contains(lines.Length, new[] { 2, 3 });
        Assert.True(game.battleWindowClosed);
        Assert.True(game.refusedAwayFromHome);
        Assert.Equal("Crickets can only be put in or taken out at home.", game.boxRefusal);
        // No engine errors up to the end of the turns; one year ages the cricket to 1 and twelve
        // more leave it no life.
        Assert.Equal(0, game.errorsBeforeMove);
        Assert.Equal(1, game.ageAfterYear);
        Assert.Equal(0, game.lifeLeftAfterLife);
        Assert.Equal(game.boxed, game.boxCricket);
        // One boxed cricket is expected to bring 10 fame, the same number the box's text shows.
        Assert.Equal(10, game.boxPrestige);
        Assert.Equal("Cricket fame: 10 points", game.boxPrestigeText);
        Assert.Contains($"QuquBox/ququCall,0/ququNameText,0: {DateFile.instance.GetItemDate(game.boxed, 0)}", game.boxShown);
        Assert.DoesNotContain("QuquBox/ququCall,0/", game.boxTakenOut);
        Assert.Equal(1, game.takenOut);
        Assert.DoesNotContain("Exception", game.escapeLog);
        Assert.Equal(1, game.foundWhereItGotAway);
    }
}
