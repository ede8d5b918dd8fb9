/*
 * Drives one shared new game through scripted commands to check the fight and the skill contest
 * begun by talking to the spouse, and the battle rules beneath them. The NewWorld fixture builds
 * the game once and records the main actor's and the spouse's IDs. Each constructor copies them;
 * the spouse goes into a static field so the static helpers Talk, PausedBattle and LeaveBattle can
 * reach her. The rule tests open a battle with PausedBattle, drive private BattleSystem methods
 * and fields through Call, Set and Get, and must finish with LeaveBattle. Each test clears
 * Engine.Errors first and asserts it empty last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>A battle and the skill contest against the spouse, opened by talking to her (the actor menu's
/// talk button), in one new game, and the rules the battle rests on. Every test starts from the world map and leaves the
/// game there.</summary>
public class BattleJobsTests : IClassFixture<BattleJobsTests.NewWorld>
{
    public class NewWorld
    {
        public readonly int mian, spouse;

        public NewWorld()
        {
            Play.Run("wait 15", "MainMenu.HidStartMask", "wait 2", "MainMenu.ShowStartGameWindow",
                "NewGame.inputSurname.text = Li", "NewGame.inputName.text = Ann", "NewGame.SetAbilityIcon 6", "NewGame.ToNewGame", "wait 1",
                "OnClick.Index", "wait 40", "Input.Press Alpha2", "wait 1", "GetItemWindow.CloseWindow", "wait 1");
            mian = DateFile.instance.MianActorID();
            // The spouse is the first family member who is not the main actor; First throws if the
            // family holds only the hero.
            spouse = DateFile.instance.actorFamilyDate.First(id => id != mian);
            // the spouse has learnt the gongfa a bandit fights with (fist, breathing, step, guard)
            Play.Then($"DateFile.ChangeActorGongFa {spouse} 101 60", $"DateFile.ChangeActorGongFa {spouse} 103 60",
                $"DateFile.ChangeActorGongFa {spouse} 104 60", $"DateFile.ChangeActorGongFa {spouse} 105 60");
        }
    }

    readonly int mian;
    /// <summary>
    /// Static because the static helper Talk needs it; every constructor sets it from the one
    /// fixture, so the value stays the same across tests.
    /// </summary>
    static int spouse;
    public BattleJobsTests(NewWorld world) { mian = world.mian; spouse = world.spouse; }

    static BattleSystem B { get { return BattleSystem.instance; } }
    static DateFile D { get { return DateFile.instance; } }

    [Fact]
    public void ABattleIsFoughtByAutoBattleToItsEndAndLeavesItsInjuries()
    {
        Engine.Errors.Clear();
        // Read before the battle so that, at the end, the gain shown on the end window can be
        // checked as the exact difference.
        int experience = D.gongFaExperienceP;
        // a charm got on the way, chosen in the start window's item window, is used up a little by the battle
        Play.Then($"DateFile.GetItem {mian} 40004 1 true 0 0", "wait 0.5", "GetItemWindow.CloseWindow", "wait 1");
        // The charm's own item ID is found by matching its preset in field 999; First throws if
        // the hero holds no such item.
        int charm = D.actorItemsDate[mian].Keys.First(id => D.GetItemDate(id, 999) == "40004");
        Talk("Alpha3");
        // The item list is refreshed, the charm is chosen as the item to use and battler type 0 is
        // set; "show" then returns the window's text as "path: text" lines for the asserts to
        // search.
        string start = Play.Then("StartBattle.UpdateItems", "ActorMenu.UpdateItemInformation " + charm, "StartBattle.SetItem",
            "StartBattle.UpdateBattlerTyp 0", "show");
        Assert.Contains("StartBattle/actorName: LiAnn", start);
        Assert.Contains("StartBattle/enemyTeamBattler,0/StartBattleEnemyNameText: " + D.GetActorName(spouse, false, false), start);
        Assert.Equal(charm, StartBattle.instance.actorUseItemId);

        Play.Then("StartBattle.OpenBattleWindow", "BattleSystem.autoBattle.isOn = true", "wait 3");
        Assert.Equal("2", D.GetItemDate(charm, 901));
        int range = B.battleRange;
        bool moved = false;
        // Polls every two seconds for up to 30 rounds until the end window's close button appears;
        // moved becomes true as soon as any sampled battleRange differs from the starting one.
        for (int i = 0; i < 30 && !B.closeBattleEndWindowButton.gameObject.activeSelf; i++)
        {
            Play.Then("wait 2");
            moved |= B.battleRange != range;
        }
        Assert.True(B.closeBattleEndWindowButton.gameObject.activeSelf, "the battle came to its end");
        Assert.True(moved, "the fighters moved");
        // The hero's injuries are copied now, keyed by injury ID with element 0 as the value, so
        // that after the return to the map they can be compared with actorInjuryDate.
        Dictionary<int, int> hurt = D.battleActorsInjurys[mian].ToDictionary(i => i.Key, i => i.Value[0]);
        Assert.True(D.battleActorsInjurys.Where(a => a.Key != mian).Any(a => a.Value.Count > 0) || hurt.Count > 0, "someone was hit");
        string end = Play.Then("show");
        // Takes the text between the first and second '+' of the experience line, e.g.
        // "getExperiencePText: Gain+35" gives 35; int.Parse throws if that part is not a bare
        // number.
        int shown = int.Parse(end.Split('\n').First(l => l.StartsWith("BattleSystem/getExperiencePText: ")).Split('+')[1]);
        Assert.True(shown > 0);
        Assert.Equal(experience + shown, D.gongFaExperienceP);

        // the booty (if the enemy's gear fell to the player) is shown and in the player's bag
        List<int[]> booty = Get<List<int[]>>(B, "battleBooty");
        Assert.Equal(booty.Count, B.battleBootyHolder.childCount);
        foreach (int[] item in booty) Assert.True(D.actorItemsDate[mian].ContainsKey(item[0]));

        Play.Then("BattleSystem.CloseBattleEndWindow", "wait 3");
        Assert.False(B.battleWindow.activeSelf);
        Assert.True(WorldMapSystem.instance.worldMapSystemHolder.gameObject.activeSelf, "back on the map");
        foreach (KeyValuePair<int, int> injury in hurt) Assert.Equal(injury.Value, D.actorInjuryDate[mian][injury.Key]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASkillContestIsAskedAndAnsweredUntilOneSideWins()
    {
        Engine.Errors.Clear();
        SkillBattleSystem s = SkillBattleSystem.instance;
        // Resource index 6 is read as prestige, both before the contest and after it.
        int experience = D.gongFaExperienceP, prestige = ActorMenu.instance.ActorResource(mian)[6];
        Talk("Alpha4");
        Assert.Equal(spouse, D.enemyBattlerIdDate[0]);
        Assert.Equal(10, s.skillTypsId.Count);
        int dropped = s.skillTypsId[0];
        // After one type is picked, the check is that it is gone and the list has dropped from 10
        // to 8.
        Play.Then("SkillBattleSystem.SetChooseTyp 0", "SkillBattleSystem.ShowChooseSkillTyp " + dropped, "wait 4");
        Assert.DoesNotContain(dropped, s.skillTypsId);
        Assert.Equal(8, s.skillTypsId.Count);
        Play.Then("SkillBattleSystem.RandChooseSkillTyp", "wait 4");
        Assert.Single(s.skillTypsId);
        // the nine questions, each named by its skill of the kind
        string[] skills = s.skillName.Take(9).Select(t => t.text).ToArray();
        Assert.Equal(9, skills.Where(n => n != "" && n != "(no skill)").Distinct().Count());

        // as a player reading the buttons: ask when it is your turn, answer what you can, press what you can't, else give up
        int acted = 0;
        // Up to 60 rounds, one second apart. A confirmation window is answered first; otherwise
        // the four buttons are read as ask, press, answer and give up. Asking comes first, then
        // answering, then pressing, and giving up only when nothing else is open; a give-up is not
        // counted in acted.
        for (int i = 0; i < 60 && !s.closeBattleButton.activeInHierarchy; i++)
        {
            bool[] can = s.actorChooseQuestion.Take(4).Select(b => b.interactable).ToArray();
            if (YesOrNoWindow.instance.yesOrNoIsShow && !OnClick.instance.Over) Play.Then("OnClick.Index");
            else if (can[0] && !can[3])
            {
                // Picks the first of the nine skill buttons that can be clicked; First throws if
                // none can.
                int question = Enumerable.Range(0, 9).First(k => s.actorChooseSkill[k].interactable);
                Play.Then("SkillBattleSystem.ActorQuestion " + question, "SkillBattleSystem.UseQusetion true");
                Assert.Contains(s.questionNameText.text.Replace("Question about ", ""), skills);
                acted++;
            }
            else if (can[2]) { Play.Then("SkillBattleSystem.AnQusetion true"); acted++; }
            else if (can[1]) { Play.Then("SkillBattleSystem.ReQusetion true"); acted++; }
            else if (can[3]) Play.Then("SkillBattleSystem.LoseQusetion true");
            Play.Then("wait 1");
        }
        Assert.True(s.closeBattleButton.activeInHierarchy, "the contest came to its end");
        Assert.True(acted > 0);
        string end = Play.Then("show");
        Assert.Contains("SkillBattleSystem/battleEndBodyText: Prestige×", end);
        // The side whose hp reached zero decides the checks. If the enemy's did, both experience
        // and prestige must have risen. Otherwise the hero's hp must be at or below zero and
        // prestige unchanged; experience is not checked then.
        if (Get<int>(s, "enemySkillHp") <= 0)
        {
            Assert.True(D.gongFaExperienceP > experience);
            Assert.True(ActorMenu.instance.ActorResource(mian)[6] > prestige);
        }
        else
        {
            Assert.True(Get<int>(s, "actorSkillHp") <= 0);
            Assert.Equal(prestige, ActorMenu.instance.ActorResource(mian)[6]);
        }

        Play.Then("SkillBattleSystem.CloseSkillBattleWindow", "wait 1");
        Assert.False(s.skillBattleWindow.activeSelf);
        Assert.True(WorldMapSystem.instance.worldMapSystemHolder.gameObject.activeSelf, "back on the map");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABlowHurtsLessAgainstAHigherDefence()
    {
        Engine.Errors.Clear();
        PausedBattle();
        int enemy = D.enemyBattlerIdDate[0];
        // the same blow (the same dice) on the same enemy, before and after its outer and inner defence is raised
        Func<int, int> blow = seed =>
        {
            D.battleActorsInjurys[enemy].Clear();
            UnityEngine.Random.InitState(seed);
            Call(B, "ActionEventAttack", true);
            return D.battleActorsInjurys[enemy].Values.Sum(v => v[0]);
        };
        // Takes the first seed from 1 to 50 whose blow does damage, and throws if none does; blow
        // is then run again with that seed for the plain value.
        int landing = Enumerable.Range(1, 50).First(seed => blow(seed) > 0);
        int plain = blow(landing);
        // Defence fields 81 and 82 are saved, raised to 400 for the guarded blow, then written
        // back before the assert so a failure still leaves them restored.
        string[] defence = { D.GetActorDate(enemy, 81, false), D.GetActorDate(enemy, 82, false) };
        D.actorsDate[enemy][81] = "400";
        D.actorsDate[enemy][82] = "400";
        int guarded = blow(landing);
        D.actorsDate[enemy][81] = defence[0];
        D.actorsDate[enemy][82] = defence[1];
        // guarded must stay above zero, so the higher defence has to lessen the blow, not stop it.
        Assert.True(guarded > 0 && guarded < plain, guarded + " against the higher defence, " + plain + " before");
        LeaveBattle();
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnAimedBlowWoundsThePartAimedAtAndAHeavyWoundMarksIt()
    {
        Engine.Errors.Clear();
        PausedBattle();
        int enemy = D.enemyBattlerIdDate[0];
        foreach (int part in new[] { 4, 6 })
        {
            D.battleActorsInjurys[enemy].Clear();
            // Setting the aimed part and its chance to 100 makes the blow land there; each
            // resulting injury's field 3 must name that part.
            Set(B, "actorChooseAttackPart", part);
            B.attackPartChooseObbs[part] = 100;
            Call(B, "ActionEventAttack", true);
            Assert.NotEmpty(D.battleActorsInjurys[enemy]);
            foreach (int injury in D.battleActorsInjurys[enemy].Keys) Assert.Equal(part.ToString(), D.injuryDate[injury][3]);

            // Field 2 of the part's body-injury row is the injury ID passed to SetDamage as the
            // heavy wound.
            int wound = int.Parse(D.bodyInjuryDate[part][2]);
            Assert.Equal(0, B.battlerDamagePart[enemy][part]);
            Call(B, "SetDamage", false, 0, wound, 400, enemy, mian, 1f, true, false);
            // 400 damage marks the part 400 / 200 = 2, from the 0 checked just before.
            Assert.Equal(400 / 200, B.battlerDamagePart[enemy][part]);
        }
        // Reset to -1 so that later blows in the battle are not aimed.
        Set(B, "actorChooseAttackPart", -1);
        LeaveBattle();
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheEnemyAIUsesItsGongFaOnlyWhenItHoldsItsCosts()
    {
        Engine.Errors.Clear();
        PausedBattle();
        int gongFa = Get<Dictionary<int, int[]>>(B, "enemyAttackGongFas").Keys.First();
        int weapon = B.GetWeaponId(false, -1, false);
        // The range is set to the minimum of the enemy's weapon, and the bars below are filled, so
        // the costs are all the AI lacks.
        B.battleRange = BattleVaule.instance.GetWeaponMinRange(false, weapon);
        // full qi and strength, no more waiting: only the costs are missing
        Set(B, "enemyMagic", 15000f);
        Set(B, "enemyStrength", 15000f);
        foreach (UnityEngine.UI.Image bar in new[] { B.enemyMagicBar, B.enemyStrengthBar })
        {
            // Any running tween on the bar is killed so it cannot overwrite the fill set next.
            DOTween.Kill(bar);
            bar.fillAmount = 1f;
        }
        // Clears AI_WaitGongFa, runs the enemy AI six times and returns the gongfa it chose to
        // use; 0 means none.
        Func<int> think = () =>
        {
            Set(B, "AI_WaitGongFa", 0);
            for (int i = 0; i < 6; i++) Call(B, "UpdateEnemyAI", false);
            return Get<int>(B, "enemyNeedUseGongFa");
        };
        Assert.Equal(0, think());

        for (int c = 11; c <= 13; c++)
        {
            // Columns 11 to 13 each hold "type|count"; for example "2|3" adds three cost icons of
            // type 2 to the enemy.
            string[] cost = D.gongFaDate[gongFa][c].Split('|');
            for (int n = 0; n < int.Parse(cost[1]); n++) Call(B, "AddActionCostIcon", false, int.Parse(cost[0]));
        }
        int held = B.GetActorCost(false).Values.Sum();
        Assert.Equal(gongFa, think());
        Assert.True(B.GetActorCost(false).Values.Sum() < held, "the gongfa spent its costs");
        // once time goes on, the enemy performs it
        Play.Then("BattleSystem.TimePauseButton");
        // Time runs until enemyUseGongFaMaxLevel is set, at most ten one-second waits; it must
        // then equal column 2 of the gongfa's row.
        for (int i = 0; i < 10 && Get<int>(B, "enemyUseGongFaMaxLevel") == 0; i++) Play.Then("wait 1");
        Assert.Equal(int.Parse(D.gongFaDate[gongFa][2]), Get<int>(B, "enemyUseGongFaMaxLevel"));
        // The battle is paused again unless it has ended, because LeaveBattle begins by pressing
        // the pause button.
        if (!Get<bool>(B, "battleEnd")) Play.Then("BattleSystem.TimePauseButton");
        LeaveBattle();
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARunFailsWhenTheEnemyClosesIn()
    {
        Engine.Errors.Clear();
        PausedBattle();
        // Time is let go, a run is started and the fighters are set 90 apart; actorDoingOtherTyp 4
        // marks the run, and moving to 20 must reset it to 0 without ending the battle.
        Play.Then("BattleSystem.TimePauseButton", "BattleSystem.ActorDoRun true", "BattleSystem.battleRange = 90", "wait 0.5");
        Assert.Equal(4, Get<int>(B, "actorDoingOtherTyp"));
        Play.Then("BattleSystem.battleRange = 20");
        Assert.Equal(0, Get<int>(B, "actorDoingOtherTyp"));
        Assert.False(Get<bool>(B, "battleEnd"));
        Play.Then("BattleSystem.TimePauseButton");
        LeaveBattle();
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The spouse talked to and a choice of the talk taken (3 a fight, 4 a skill contest).</summary>
    static void Talk(string key)
    {
        // Opens the actor menu on the spouse, clicks the talk button and presses the key that
        // picks the choice.
        Play.Then("ActorMenu.ShowActorMenu false", "wait 1", $"ActorMenu.SetActorAttr {spouse}", "ActorMenu.actorTalkButton.Button.onClick.Invoke",
            "wait 1", "Input.Press " + key, "wait 1");
    }

    /// <summary>A fight with the spouse opened by talking to her, let go, then paused with the pause button.</summary>
    static void PausedBattle()
    {
        Talk("Alpha3");
        Play.Then("StartBattle.OpenBattleWindow", "wait 2");
        // Waits up to five seconds while the battle's own pause is on, then pauses with the
        // button, so the assert finds a manual pause rather than the automatic one.
        for (int i = 0; i < 10 && B.aotoPause; i++) Play.Then("wait 0.5");
        Play.Then("BattleSystem.TimePauseButton");
        Assert.True(B.timePause && !B.aotoPause);
    }

    /// <summary>Ends the paused battle as if the enemy fled and closes its end window: back on the map.</summary>
    static void LeaveBattle()
    {
        // The button toggles the pause off. BattleEnd(true, 2) is called only if the battle has
        // not already ended, then the end window is awaited for up to 20 seconds.
        Play.Then("BattleSystem.TimePauseButton");
        if (!Get<bool>(B, "battleEnd")) Call(B, "BattleEnd", true, 2);
        for (int i = 0; i < 20 && !B.closeBattleEndWindowButton.gameObject.activeSelf; i++) Play.Then("wait 1");
        Play.Then("BattleSystem.CloseBattleEndWindow", "wait 3");
        Assert.False(B.battleWindow.activeSelf);
    }

    static object Call(object o, string method, params object[] args)
    {
        // Picks the first instance method with this name and this number of parameters, public or
        // not; First throws if there is none, and arguments must fit the parameter types, which is
        // why SetDamage gets 1f.
        MethodInfo m = o.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .First(x => x.Name == method && x.GetParameters().Length == args.Length);
        return m.Invoke(o, args);
    }

    static void Set(object o, string field, object value)
    {
        // GetField returns null for an unknown name, so SetValue then throws a
        // NullReferenceException.
        o.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
    }

    static T Get<T>(object o, string field)
    {
        // The unboxing cast needs T to be the field's exact type, e.g. int for an int field.
        return (T)o.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }
}
