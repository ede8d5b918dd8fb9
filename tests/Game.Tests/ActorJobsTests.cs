using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The actor menu, getting an item or an actor, and score and rebirth, run as a user types
/// them in one new game, in the order a life goes: what each step showed and left is kept for the tests.</summary>
public class ActorJobsTests : IClassFixture<ActorJobsTests.OneLife>
{
    /// <summary>
    /// Built once for the whole class through IClassFixture, so every test reads one played-through
    /// life. Each step relies on the state the step before it left.
    /// </summary>
    public class OneLife
    {
        public readonly string gotItem, gotActor, menu, people, rebirth;
        public readonly int lifeLeft;
        public readonly int mian, itemId, actorId, heir, strength, strengthEquipped, strengthOff, slot301, slot301Off;
        public readonly string strengthChange;
        public readonly bool twinFistEquipable, plainFistEquipable, backGone;
        public readonly Color dragColor, placeLit, placeAfter;
        public readonly int dragsLeft, endSound;
        public readonly bool releaseShown;
        public readonly string released, releasedFame;
        public readonly bool releasedInFamily;
        public readonly List<int> releasedAt, neighbours;
        public readonly int inTeam, offTeam;
        public readonly string teamShown;
        public readonly bool teamShownAtOnce, teamGoneAtOnce;
        public readonly int salveLeft, injuryLeft, oreLeft, oreGiven;
        public readonly List<int> newBuildings;
        public readonly string scoreTitle, scoreHeir, pastLife, pastLifeShown;
        public readonly DateFile.SaveDate saved;
        public readonly int equipped, removed, inSet1, backInSet0, provisions, forgotten;
        public readonly string score, scoreLeft;
        public readonly List<System.Exception> errors;

        /// <summary>
        /// Every action runs here, in the order a life goes. The tests only read the fields set
        /// along the way.
        /// </summary>
        public OneLife()
        {
            Play.Run("wait 15", "MainMenu.HidStartMask", "wait 2", "MainMenu.ShowStartGameWindow",
                "NewGame.inputSurname.text = Li", "NewGame.inputName.text = Ann", "NewGame.ToNewGame", "wait 1",
                "OnClick.Index", "wait 40");
            DateFile df = DateFile.instance;
            mian = df.MianActorID();
            // First throws if no actor's key 997 reads "101", so the run stops before any test
            // reads a field.
            oldMan = df.actorsDate.Keys.First(id => df.GetActorDate(id, 997, false) == "101");
            // The actor got later must be neither the old man nor already in the family, or
            // GetActor would add no one new.
            actorId = df.actorsDate.Keys.First(id => id != oldMan && !df.actorFamilyDate.Contains(id));
            // It must also differ from actorId, because the two are got together and then handled
            // apart (team, then sent back).
            back = df.actorsDate.Keys.First(id => id != oldMan && id != actorId && !df.actorFamilyDate.Contains(id));
            // the first event answered: the hero talks to the old man and takes his gifts (a wound salve, iron ore, ...)
            Play.Then("Input.Press Alpha1", "wait 1", "Input.Press Alpha1", "wait 1", "GetItemWindow.CloseWindow", "wait 1");

            // an item and an actor got, each shown in its window
            gotItem = Play.Then($"DateFile.GetItem {mian} 10003 1 true 0 0", "wait 1", "show", "GetItemWindow.CloseWindow", "wait 1");
            // The new item's own id differs from its kind 10003, which is kept under key 999; a
            // test expects the id to be 1000000 or more.
            itemId = df.actorItemsDate[mian].Keys.First(id => df.GetItemDate(id, 999) == "10003");
            gotActor = Play.Then($"DateFile.GetActor {actorId},{back},{oldMan} 0", "wait 1", "show", "GetActorWindow.CloseWindow", "wait 1");

            // the menu on the main actor (wounded on the chest), the salve dragged onto the wound, iron ore onto a
            // listed actor; the people page, an item dropped on a weapon place and taken off
            menu = Play.Then($"DateFile.AddInjury {mian} 12 50 false", "ActorMenu.ShowActorMenu false", "wait 1", "show");
            // Read right after the wound is added, so it must still equal the full span; the test
            // expects "lifeLeft / lifeLeft".
            lifeLeft = int.Parse(df.GetActorDate(mian, 13, true)) - int.Parse(df.GetActorDate(mian, 11, false));
            // The salve is used up on injury 12, lowering it from 50 to the 30 the test expects.
            Play.Then("ItemIcon,40001.OnBeginDrag ItemIcon,40001", "injury,12.OnDrop ItemIcon,40001", "wait 1");
            salveLeft = df.GetItemNumber(mian, 40001);
            injuryLeft = df.actorInjuryDate[mian][12];
            // One iron ore goes to the actor sent back later, which leaves one with the main actor
            // and one with that actor.
            Play.Then("ItemIcon,50001.OnBeginDrag ItemIcon,50001", $"Actor,{back}.OnDrop ItemIcon,50001", "wait 1");
            oreLeft = df.GetItemNumber(mian, 50001);
            oreGiven = df.GetItemNumber(back, 50001);
            people = Play.Then("ActorMenu.actorPeopleToggle.isOn = true", "show");
            // an actor dragged from the team list onto team place 1, then off the team: the team panel shows it at once
            teamShown = Play.Then($"ActorMenu.teamDragDes[0].OnDrop ActorDargIcon,{actorId}", "show");
            // Read with no wait between the drop and the check, so the team panel must update
            // within the drop itself.
            inTeam = df.acotrTeamDate[1];
            teamShownAtOnce = ActorMenu.instance.teamManages[1].activeSelf;
            Play.Then("ActorMenu.teamOffBack.OnDrop TeamDrag,1");
            // -1 marks an empty team place.
            offTeam = df.acotrTeamDate[1];
            teamGoneAtOnce = !ActorMenu.instance.teamManages[1].activeSelf;
            // the sword dragged from the list onto its place (lit while it is dragged), then dragged off again
            Play.Then("ActorMenu.actorEquipToggle.isOn = true");
            // Read before the sword goes on, as the base for the expected +10.
            strength = int.Parse(ActorMenu.instance.strText.text);
            Play.Then($"EquipIcon,{itemId}.OnBeginDrag EquipIcon,{itemId}");
            // Read while the drag is under way, before any pointer enters the place: the lit
            // colour comes from the drag's start alone.
            placeLit = ActorMenu.instance.equipDes[0].color;
            dragColor = ActorMenu.instance.equip.GetComponent<SetItem>().itemDrag.dragDesColor;
            Play.Then($"ActorMenu.equipDes[0].OnPointerEnter EquipIcon,{itemId}");
            strengthChange = ActorMenu.instance.baseAttChangeText[0].text;
            // Exit comes before drop, as a user's pointer would; placeAfter must then be back to
            // white.
            Play.Then($"ActorMenu.equipDes[0].OnPointerExit EquipIcon,{itemId}", $"ActorMenu.equipDes[0].OnDrop EquipIcon,{itemId}");
            strengthEquipped = int.Parse(ActorMenu.instance.strText.text);
            slot301 = int.Parse(df.GetActorDate(mian, 301, false));
            placeAfter = ActorMenu.instance.equipDes[0].color;
            // Counts drag colours and "DragIcon" objects still alive after the drop; 0 is
            // expected, so a drop must clean up its drag.
            dragsLeft = Object.FindObjectsOfType<DragColor>().Length + Object.FindObjectsOfType<Transform>().Count(t => t.name == "DragIcon");
            // OnEndDrag follows OnDrop, as in Unity's event order. The end sound is read after it.
            Play.Then("EquipDrag,301,301.OnBeginDrag EquipDrag,301,301", "ActorMenu.equipOffBack.OnDrop EquipDrag,301,301",
                "EquipDrag,301,301.OnEndDrag EquipDrag,301,301");
            endSound = System.Array.IndexOf(df.systemSE, df.audioSE.clip);
            strengthOff = int.Parse(ActorMenu.instance.strText.text);
            slot301Off = int.Parse(df.GetActorDate(mian, 301, false));

            // gongfa learnt (Plain Fist, and Twin Fist that takes two slots), then the first attack slot clicked
            Play.Then($"DateFile.ChangeActorGongFa {mian} 101 100", $"DateFile.ChangeActorGongFa {mian} 107 100",
                "ActorMenu.actorGongFaToggle.isOn = true", "ActorMenu.SetGongFaViewTyp 101", "ActorMenu.SetEquipGongFaTyp 1",
                "ActorMenu.ShowGongFaView true", "ActorMenu.UpdateGongFaInformation 107");
            // Read right after the two-slot gongfa is shown, so the button reflects that gongfa
            // alone.
            twinFistEquipable = ActorMenu.instance.equipGongFaViewButton.GetComponent<Button>().interactable;
            Play.Then("ActorMenu.UpdateGongFaInformation 101");
            plainFistEquipable = ActorMenu.instance.equipGongFaViewButton.GetComponent<Button>().interactable;
            Play.Then("ActorMenu.EquipGongFaButton");
            // [1][0] is the first slot of the kind chosen with SetEquipGongFaTyp 1.
            equipped = df.GetActorEquipGongFa(mian)[1][0];
            Play.Then("ActorMenu.SetGongFaViewTyp 101", "ActorMenu.SetEquipGongFaTyp 1", "ActorMenu.ShowGongFaView true",
                "ActorMenu.RemoveEquipGongFaButton");
            removed = df.GetActorEquipGongFa(mian)[1][0];
            // a second set of equipped gongfa: it starts as the first, is emptied, and the first comes back
            Play.Then("ActorMenu.SetGongFaViewTyp 101", "ActorMenu.SetEquipGongFaTyp 1", "ActorMenu.ShowGongFaView true",
                "ActorMenu.UpdateGongFaInformation 101", "ActorMenu.EquipGongFaButton", "ActorMenu.ChangeEquipGongFa 1",
                "ActorMenu.SetGongFaViewTyp 101", "ActorMenu.SetEquipGongFaTyp 1", "ActorMenu.ShowGongFaView true",
                "ActorMenu.RemoveEquipGongFaButton");
            inSet1 = df.GetActorEquipGongFa(mian)[1][0];
            Play.Then("ActorMenu.ChangeEquipGongFa 0");
            backInSet0 = df.GetActorEquipGongFa(mian)[1][0];

            // the village's old man, who holds a post (actor key 27, from his data row), released (703)
            Play.Then($"ActorMenu.SetActorAttr {oldMan}");
            releaseShown = ActorMenu.instance.releaseActorButton.activeSelf;
            released = Play.Then("ActorMenu.SetReleaseActor", "wait 1", "OnClick.Index", "wait 1", "show");
            releasedInFamily = df.actorFamilyDate.Contains(oldMan);
            releasedAt = df.GetActorAtPlace(oldMan);
            // A released actor must land in the main part (releasedAt[0]) on a place next to the
            // main place (releasedAt[1]).
            neighbours = df.GetWorldMapNeighbor(df.mianPartId, df.mianPlaceId, 0);
            mianPart = df.mianPartId;
            releasedFame = df.GetActorDate(mian, 30, false);
            // Closes the event that follows the release, before the next step opens the menu
            // again.
            Play.Then("Input.Press Alpha1", "wait 1");

            // an actor sent back (702)
            Play.Then($"ActorMenu.SetActorAttr {back}", "ActorMenu.SetActorBack", "wait 1", "OnClick.Index", "wait 1", "Input.Press Alpha1", "wait 1");
            backGone = !df.actorFamilyDate.Contains(back);

            // deeds of a life, the main actor dies, the heir chosen (701), booty taken (802, 803), rebirth (805)
            Play.Then($"DateFile.ChangeActorGongFa {actorId} 101 100", "DateFile.AddActorScore 103 4", "DateFile.AddActorScore 103 4",
                "DateFile.AddActorScore 601 100", "DateFile.AddActorScore 401 30", "DateFile.AddActorScore 203 30",
                "DateFile.AddActorScore 302 30", $"DateFile.RemoveActor {mian} true true", "wait 1",
                "GetActorWindow.CloseWindow", "ActorMenu.ShowActorMenu false", "wait 1", $"ActorMenu.SetActorAttr {actorId}",
                "ActorMenu.SetNewMianActor", "wait 1", "OnClick.Index", "wait 1");
            heir = df.MianActorID();
            score = ActorScore.instance.getScoreMassageText.text;
            scoreTitle = ActorScore.instance.uiText[0].text;
            scoreHeir = ActorScore.instance.scoreBaseMassage.text;
            // Booty 6 is checked through the heir's key 706, booty 2 through new home buildings,
            // and booty 1 through the gongfa forgotten.
            Play.Then("ActorScore.GetScoreBooty 6", "wait 1", "OnClick.Index", "wait 1", "ActorScore.ShowEndMassage", "wait 1", "OnClick.Index", "wait 1");
            provisions = int.Parse(df.GetActorDate(heir, 706, false));
            Play.Then("ActorScore.GetScoreBooty 2", "wait 1", "OnClick.Index", "wait 1", "ActorScore.ShowEndMassage", "wait 1", "OnClick.Index", "wait 1");
            // Keeps only building ids from 1 to 999, ascending; the test looks for one in 1–10 and
            // one in 101–110.
            newBuildings = df.homeBuildingsDate[int.Parse(df.GetGangDate(16, 3))][int.Parse(df.GetGangDate(16, 4))].Values
                .Select(b => b[0]).Where(b => b < 1000 && b > 0).OrderBy(b => b).ToList();
            Play.Then("ActorScore.GetScoreBooty 1", "wait 1", "ActorScore.SetGongFa 0", "ActorScore.UpdateGongFaInformation 101",
                "ActorScore.RemoveChooseGongFa", "wait 1", "OnClick.Index", "wait 1");
            forgotten = df.actorGongFas[heir][101][0];
            scoreLeft = ActorScore.instance.allGetScoreText.text;
            rebirth = Play.Then("ActorScore.ShowEndMassage", "wait 1", "OnClick.Index", "wait 1",
                "ActorScore.CloseActorScoreWindow", "wait 1", "OnClick.Index", "wait 1", "show");
            // the heir's life goes on: the new heir's event closed, a turn ended, which saves the game
            Play.Then("Input.Press Alpha1", "wait 1", "UIDate.ChangeTrunButton", "wait 0.5", "OnClick.Index", "wait 10");
            Play.Settle();
            saved = SaveDateFile.instance.LoadSaveDate(SaveDateFile.instance.dateId);
            // a child born with the dead hero's soul joins: the samsara page shows the past life
            Play.Then($"DateFile.MakeNewChildren {heir} {oldMan} false false 0 0 0 0");
            // The newest actor with a key-801 life list is the child just made. Max throws if no
            // such actor exists.
            int child = df.actorLife.Keys.Where(id => df.GetLifeDateList(id, 801).Count > 0).Max();
            pastLife = df.GetActorName(df.GetLifeDate(child, 801, 0), true);
            Play.Then($"DateFile.GetActor {child} 0", "wait 1");
            // The lowest alpha of any graphic in the window. 1 means nothing was left faded from
            // its last close.
            shownAgainAlpha = GetActorWindow.instance.getActorWindow.GetComponentsInChildren<Graphic>().Min(g => g.crossFadeAlpha);
            Play.Then("GetActorWindow.CloseWindow", "wait 1", "ActorMenu.ShowActorMenu false", "wait 1");
            pastLifeShown = Play.Then($"ActorMenu.SetActorAttr {child}", "show");
            // A copy, so the tests see this life's errors even if Engine.Errors changes later.
            errors = new List<System.Exception>(Engine.Errors);
        }
        public readonly int oldMan, back, mianPart;
        public readonly float shownAgainAlpha;
    }

    readonly OneLife life;
    public ActorJobsTests(OneLife life) { this.life = life; }

    [Fact]
    public void GettingAnItemOrAnActorShowsItAndAddsIt()
    {
        Assert.Contains("GetItemWindow/getItemWindow/itemBack,0/itemNameText,0: Heavy Sword", life.gotItem);
        Assert.Contains("GetItemWindow/getItemWindow/itemBack,0/getTypText,0: Found", life.gotItem);
        // the old man's eight gifts shown before leave no row behind, and the bag's item is not sent to the warehouse
        Assert.DoesNotContain("GetItemWindow/getItemWindow/itemBack,1/", life.gotItem);
        Assert.DoesNotContain("toWarehouseText", life.gotItem);
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,0/actorNameText,0: " + DateFile.instance.GetActorName(life.actorId), life.gotActor);
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,0/getTypText,0: Joined", life.gotActor);
        Assert.Contains("GetActorWindow/getActorWindow/actorBack,2/actorNameText,2: " + DateFile.instance.GetActorName(life.oldMan), life.gotActor);
        Assert.DoesNotContain("GetActorWindow/getActorWindow/actorBack,3/", life.gotActor);
        // faded out when it closed, the window shows again in full the next time
        Assert.Equal(1f, life.shownAgainAlpha);
        Assert.True(life.itemId >= 1000000);
        Assert.Empty(life.errors);
    }

    [Fact]
    public void ActorMenuShowsTheActorItemsGongfaAndTeam()
    {
        Assert.Contains("ActorMenu/actorNameText: LiAnn", life.menu);
        // health: the years left of the lifespan (full at the start); hp: the wound's damage of the most
        Assert.Contains($"ActorMenu/healthText: {life.lifeLeft} / {life.lifeLeft}", life.menu);
        Match hp = Regex.Match(life.menu, @"ActorMenu/hpText: (\d+) / (\d+)");
        Assert.True(hp.Success);
        // The wound must have taken some hp but not all: 1 ≤ hp ≤ most − 1.
        Assert.InRange(int.Parse(hp.Groups[1].Value), 1, int.Parse(hp.Groups[2].Value) - 1);
        Assert.Contains("ActorMenu/poisonText,0: 0", life.menu);
        Assert.Contains("ActorMenu/listActorsHolder/Actor," + life.actorId + "/listActorNameText: ", life.menu);
        Assert.Contains("ActorMenu/teamManages,0/teamActorName,0: LiAnn", life.menu);
        Assert.Contains("ActorMenu/peopleNameText,0: Kin (0)", life.people);
        Assert.Equal(0, life.salveLeft);
        Assert.Equal(30, life.injuryLeft);
        Assert.Equal(1, life.oreLeft);
        Assert.Equal(1, life.oreGiven);
        Assert.Equal(life.actorId, life.inTeam);
        Assert.Contains("ActorMenu/teamManages,1/teamActorName,1: " + DateFile.instance.GetActorName(life.actorId), life.teamShown);
        Assert.True(life.teamShownAtOnce);
        Assert.Equal(-1, life.offTeam);
        Assert.True(life.teamGoneAtOnce);
        Assert.Equal(life.itemId, life.slot301);
        Assert.Equal(0, life.slot301Off);
        Assert.Equal(101, life.equipped);
        Assert.Equal(0, life.removed);
        Assert.Equal(0, life.inSet1);
        Assert.Equal(101, life.backInSet0);
        Assert.True(life.backGone);
        Assert.Empty(life.errors);
    }

    [Fact]
    public void AnActorOfTheMainGroupIsReleased()
    {
        Assert.True(life.releaseShown);
        Assert.Contains("YesOrNoWindow/yesOrNoMassage: Send " + DateFile.instance.GetActorName(life.oldMan) + " away?", life.released);
        Assert.Contains("MassageWindow/massageTitleText: Set free", life.released);
        Assert.False(life.releasedInFamily);
        Assert.Equal(life.mianPart, life.releasedAt[0]);
        Assert.Contains(life.releasedAt[1], life.neighbours);
        Assert.StartsWith("107&1&", life.releasedFame);
        Assert.Empty(life.errors);
    }

    [Fact]
    public void ADragLightsThePlacesThatTakeItUntilItEnds()
    {
        Assert.Equal(life.dragColor, life.placeLit);
        Assert.NotEqual(life.dragColor, life.placeAfter);
        Assert.Equal(Color.white, life.placeAfter);
        Assert.Equal(0, life.dragsLeft);
        // 1 is the end sound's index in df.systemSE.
        Assert.Equal(1, life.endSound);
    }

    [Fact]
    public void ScoreAndRebirthPassToTheHeir()
    {
        Assert.Equal(life.actorId, life.heir);
        Assert.Equal("No. 1 life", life.scoreTitle);
        Assert.Equal("An heir takes up the way of this life.", life.scoreHeir);
        // One death and rebirth moves samsara from 1 to 2.
        Assert.Equal(2, DateFile.instance.samsara);
        Assert.True(life.provisions > 0);
        Assert.Contains(life.newBuildings, b => b >= 1 && b <= 10);
        Assert.Contains(life.newBuildings, b => b >= 101 && b <= 110);
        Assert.Equal(life.heir, life.saved._mianActorId);
        Assert.Equal(2, life.saved._samsara);
        Assert.Contains("/samsaraActorName: " + life.pastLife, life.pastLifeShown);
        Assert.Equal(0, life.forgotten);
        Assert.False(ActorScore.instance.actorScoreWindow.activeSelf);
        Assert.Empty(life.errors);
    }

    [Fact]
    public void EquippingPastTheLimitIsRefused()
    {
        // no qi gongfa opens one attack slot: a gongfa of two slots does not fit there, one of one slot does
        Assert.False(life.twinFistEquipable);
        Assert.True(life.plainFistEquipable);
    }

    [Fact]
    public void AnItemShowsAndMakesItsAttributeChange()
    {
        Assert.Contains("+10", life.strengthChange);
        Assert.Equal(life.strength + 10, life.strengthEquipped);
        Assert.Equal(life.strength, life.strengthOff);
    }

    [Fact]
    public void TheScoreOfALifeCountsEachKindOfDeedUpToItsMost()
    {
        // fights 4 + 4; travels 100, home 30, making 30, studies 30, each kind counted up to 10
        Assert.Contains("Fights8", life.score);
        Assert.Contains("Travels10", life.score);
        Assert.Contains("Home10", life.score);
        Assert.Contains("Making10", life.score);
        Assert.Contains("Total score: 48", life.score);
        Assert.EndsWith("8</color>", life.scoreLeft);
    }
}
