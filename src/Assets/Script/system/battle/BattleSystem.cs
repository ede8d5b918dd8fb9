/*
 * Runs the casting of a gongFa for either side of a battle, with every method taking isActor to
 * choose between the paired actor and enemy fields. SetUseGongFa records the chosen id and pays
 * its costs: magic, strength, action-cost icons, move costs and bug size. UseGongFaStart and
 * ShowGongFaName begin the visible cast. UpdateGongFaUseTime counts down the pending cast and,
 * when it reaches zero, hands the id to UseGongFa. UseGongFa applies self-side and passive
 * effects, then branches on column 6 of the gongFaDate row into the attack path, SetMoveGongFa or
 * SetDefGongFa. Every table lookup goes through DateFile rows whose string cells are read with
 * int.Parse, so a missing key or non-numeric cell throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public partial class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// Records the chosen gongFa for one side and deducts everything it costs. The costs come from
    /// the Set…Need and GetGongFaNeedCost helpers and from columns 39 and 40 of the gongFaDate row.
    /// </summary>
    public void SetUseGongFa(bool isActor, int gongFaId)
    {
        if (isActor)
        {
            actorNeedUseGongFa = gongFaId;
            // With enemy team 2 and an actor cast, the paused battle is resumed and teaching
            // windows 4 to 6 are closed; enemy casts never reach this.
            if (StartBattle.instance.enemyTeamId == 2)
            {
                TimeGo();
                Teaching.instance.RemoveTeachingWindow(4);
                Teaching.instance.RemoveTeachingWindow(5);
                Teaching.instance.RemoveTeachingWindow(6);
            }
        }
        else
        {
            enemyNeedUseGongFa = gongFaId;
        }
        // The need helpers return positive amounts, so they are negated here to spend magic and
        // strength.
        UpdateMagic(isActor, -SetGongFaNeedMagic(isActor, gongFaId));
        UpdateStrength(isActor, -SetGongFaNeedStrength(isActor, gongFaId));
        // num is the caster's actor id, used below for the passive-effect check 5211.
        int num = ActorId(isActor, false);
        List<int> list = new List<int>();
        // Snapshot of this side's current action-cost icon keys; each entry's value in the cost
        // dictionary is the icon's cost type.
        List<int> list2 = isActor ? new List<int>(actorActionCost.Keys) : new List<int>(enemyActionCost.Keys);
        // Maps cost type to how many icons of that type this gongFa consumes.
        Dictionary<int, int> gongFaNeedCost = GetGongFaNeedCost(isActor, gongFaId);
        List<int> list3 = new List<int>(gongFaNeedCost.Keys);
        // For each needed type, the loop walks the icon keys in snapshot order and collects up to
        // the needed count whose type matches. Example: need {1:2} with icons {10:1, 11:0, 12:1,
        // 13:1} collects keys 10 and 12 and stops. If too few icons match, only those found are
        // taken and no error is raised.
        for (int i = 0; i < list3.Count; i++)
        {
            int num2 = list3[i];
            int num3 = gongFaNeedCost[num2];
            if (isActor)
            {
                for (int j = 0; j < list2.Count; j++)
                {
                    // The remaining count reaching zero ends the scan for this type, so no more
                    // icons than required are collected.
                    if (num3 <= 0)
                    {
                        break;
                    }
                    if (actorActionCost[list2[j]] == num2)
                    {
                        list.Add(list2[j]);
                        num3--;
                    }
                }
            }
            else
            {
                for (int k = 0; k < list2.Count; k++)
                {
                    if (num3 <= 0)
                    {
                        break;
                    }
                    if (enemyActionCost[list2[k]] == num2)
                    {
                        list.Add(list2[k]);
                        num3--;
                    }
                }
            }
        }
        // Icons are only gathered in the loop and removed here afterwards, so the dictionaries are
        // not modified while being scanned.
        if (list.Count > 0)
        {
            // With passive effect 5211 the caster keeps one randomly chosen icon of the collected
            // set. Example: three collected icons become two removed.
            if (GetGongFaFEffect(5211, isActor, num, 0))
            {
                list.Remove(list[UnityEngine.Random.Range(0, list.Count)]);
            }
            // Re-checked because dropping an icon can empty a one-item list.
            if (list.Count > 0)
            {
                RemoveActionCostIcon(isActor, list);
            }
        }
        // Column 40 holds how many move costs to remove. Each call removes one, and a zero or
        // negative value removes none.
        int num4 = int.Parse(DateFile.instance.gongFaDate[gongFaId][40]);
        if (num4 > 0)
        {
            for (int l = 0; l < num4; l++)
            {
                RemoveMoveCost(isActor, 0, false);
            }
        }
        // Column 39 is subtracted from this side's bug size.
        ChangeBugSize(isActor, -int.Parse(DateFile.instance.gongFaDate[gongFaId][39]));
    }

    /// <summary>
    /// Starts the visible cast: fires start-of-cast passive effects, shows the name banner and
    /// plays the first start animation with suffix "_0".
    /// </summary>
    private void UseGongFaStart(bool isActor, int gongFaId)
    {
        int num = ActorId(isActor, false);
        // Column 6 equal to 1 is the same category that UseGongFa treats as the attack branch.
        // Only there do effects 207 and 5207 act on the opponent's move cost and cost icons.
        if (int.Parse(DateFile.instance.gongFaDate[gongFaId][6]) == 1)
        {
            if (GetGongFaFEffect(207, isActor, num, 0))
            {
                ChangeMoveCost(!isActor, -1, 50, false);
            }
            if (GetGongFaFEffect(5207, isActor, num, 0))
            {
                RandRemoveCostIcon(!isActor, 3);
            }
        }
        // States 251 and 5251 are only displayed here; any gameplay they carry is handled
        // elsewhere.
        if (GetGongFaFEffect(251, isActor, num, 0))
        {
            ShowBattleState(251, isActor);
        }
        if (GetGongFaFEffect(5251, isActor, num, 0))
        {
            ShowBattleState(5251, isActor);
        }
        ShowGongFaName(isActor, gongFaId);
        PlayAnimation(0, GetGongFaStartAnimation(isActor, gongFaId, "_0"), false, isActor, false);
    }

    /// <summary>
    /// Shows the name banner for a starting cast. Each branch first snaps all Graphic children to
    /// zero alpha so the later fade always starts from invisible. It then resets the time bars and
    /// the power text, scales the banner back to full size, and fades the graphics in.
    /// </summary>
    private void ShowGongFaName(bool isActor, int gongFaId)
    {
        if (isActor)
        {
            // GetComponentsInChildren also returns components on the banner object itself, so its
            // own Graphic is faded too.
            Component[] componentsInChildren = actorGongFaNameBack.GetComponentsInChildren<Component>();
            foreach (Component component in componentsInChildren)
            {
                if (component is Graphic)
                {
                    (component as Graphic).CrossFadeAlpha(0f, 0f, false);
                }
            }
            // Both time-bar layers start empty; UpdateGongFaUseTime fills them as the cast
            // progresses.
            actorUseGongFaTimeBar[0].fillAmount = 0f;
            actorUseGongFaTimeBar[1].fillAmount = 0f;
            // Power text is collapsed to zero scale, hiding it until something scales it back up.
            actorGongFaPowerText.transform.localScale = new Vector3(0f, 0f, 1f);
            // Column 0 of the gongFaDate row is the text shown in the banner.
            actorGongFaName.text = DateFile.instance.gongFaDate[gongFaId][0];
            // OutBack overshoots slightly past full scale before settling, over moveTime seconds.
            actorGongFaNameBack.DOScale(new Vector3(1f, 1f, 1f), moveTime).SetEase(Ease.OutBack);
            // Same component array as above, now faded to full alpha over colseGongFaNameTime.
            foreach (Component component2 in componentsInChildren)
            {
                if (component2 is Graphic)
                {
                    (component2 as Graphic).CrossFadeAlpha(1f, colseGongFaNameTime, false);
                }
            }
        }
        else
        {
            Component[] componentsInChildren = enemyGongFaNameBack.GetComponentsInChildren<Component>();
            foreach (Component component in componentsInChildren)
            {
                if (component is Graphic)
                {
                    (component as Graphic).CrossFadeAlpha(0f, 0f, false);
                }
            }
            // The second layer copies the first, which was just set to 0, so both bars end empty
            // as on the actor side.
            enemyUseGongFaTimeBar[0].fillAmount = 0f;
            enemyUseGongFaTimeBar[1].fillAmount = enemyUseGongFaTimeBar[0].fillAmount;
            enemyGongFaPowerText.transform.localScale = new Vector3(0f, 0f, 1f);
            enemyGongFaName.text = DateFile.instance.gongFaDate[gongFaId][0];
            enemyGongFaNameBack.DOScale(new Vector3(1f, 1f, 1f), moveTime).SetEase(Ease.OutBack);
            foreach (Component component2 in componentsInChildren)
            {
                if (component2 is Graphic)
                {
                    (component2 as Graphic).CrossFadeAlpha(1f, colseGongFaNameTime, false);
                }
            }
        }
    }

    /// <summary>
    /// Hides the banner: the power panel shrinks fully in 0.1s, the name banner collapses
    /// horizontally only (y stays 1) over colseGongFaNameTime, and its graphics fade out over
    /// moveTime. The durations are the reverse of ShowGongFaName's, so scale and fade end at
    /// different times.
    /// </summary>
    private void CloseGongFaName(bool isActor)
    {
        if (isActor)
        {
            actorGongFaPowerBack.DOScale(new Vector3(0f, 0f, 1f), 0.1f);
            actorGongFaNameBack.DOScale(new Vector3(0f, 1f, 1f), colseGongFaNameTime).SetEase(Ease.OutBack);
            Component[] componentsInChildren = actorGongFaNameBack.GetComponentsInChildren<Component>();
            foreach (Component component in componentsInChildren)
            {
                if (component is Graphic)
                {
                    (component as Graphic).CrossFadeAlpha(0f, moveTime, false);
                }
            }
        }
        else
        {
            enemyGongFaPowerBack.DOScale(new Vector3(0f, 0f, 1f), 0.1f);
            enemyGongFaNameBack.DOScale(new Vector3(0f, 1f, 1f), colseGongFaNameTime).SetEase(Ease.OutBack);
            Component[] componentsInChildren = enemyGongFaNameBack.GetComponentsInChildren<Component>();
            foreach (Component component in componentsInChildren)
            {
                if (component is Graphic)
                {
                    (component as Graphic).CrossFadeAlpha(0f, moveTime, false);
                }
            }
        }
    }

    /// <summary>
    /// Advances one side's cast countdown by the caster's speed from BattleVaule and shows elapsed
    /// progress on both bar layers. A cast fires only when a pending id exists and the remaining
    /// time is at or below zero.
    /// </summary>
    private void UpdateGongFaUseTime(bool isActor)
    {
        int num = ActorId(isActor, false);
        if (isActor)
        {
            // Example: max time 100, remaining 40, speed 15 leaves 25, giving a fill of (100 - 25)
            // / 100 = 0.75.
            actorUseGongFaTime -= BattleVaule.instance.GetGongFaUseingSpeed(num);
            // Once remaining time goes negative the ratio exceeds 1, and the UI Image clamps
            // fillAmount to 0..1.
            actorUseGongFaTimeBar[0].fillAmount = (actorUseGongFaMaxTime - actorUseGongFaTime) / actorUseGongFaMaxTime;
            actorUseGongFaTimeBar[1].fillAmount = actorUseGongFaTimeBar[0].fillAmount;
            // The pending id is moved into actorNowUseingGongFa and cleared before UseGongFa runs.
            // Later ticks therefore see id 0 and the same cast cannot fire twice.
            if (actorUseGongFaId > 0 && actorUseGongFaTime <= 0f)
            {
                actorNowUseingGongFa = actorUseGongFaId;
                actorUseGongFaId = 0;
                // Later attack handling reads actorNowUseingGongFa, so it must hold the id before
                // UseGongFa is called.
                UseGongFa(isActor, actorNowUseingGongFa);
            }
        }
        else
        {
            enemyUseGongFaTime -= BattleVaule.instance.GetGongFaUseingSpeed(num);
            enemyUseGongFaTimeBar[0].fillAmount = (enemyUseGongFaMaxTime - enemyUseGongFaTime) / enemyUseGongFaMaxTime;
            enemyUseGongFaTimeBar[1].fillAmount = enemyUseGongFaTimeBar[0].fillAmount;
            if (enemyUseGongFaId > 0 && enemyUseGongFaTime <= 0f)
            {
                enemyNowUseingGongFa = enemyUseGongFaId;
                enemyUseGongFaId = 0;
                UseGongFa(isActor, enemyNowUseingGongFa);
            }
        }
    }

    /// <summary>
    /// Sets a side's remaining cast time directly. The clamp to at least 1 means this path never
    /// triggers the cast; firing only happens through UpdateGongFaUseTime.
    /// </summary>
    private void ChangeGongFaUseTime(bool isActor, float value)
    {
        if (isActor)
        {
            // Example: value -5 with max 60 clamps to 1, giving a fill of 59/60; value 200 clamps
            // to 60, giving a fill of 0.
            actorUseGongFaTime = Mathf.Clamp(value, 1f, actorUseGongFaMaxTime);
            actorUseGongFaTimeBar[0].fillAmount = (actorUseGongFaMaxTime - actorUseGongFaTime) / actorUseGongFaMaxTime;
            actorUseGongFaTimeBar[1].fillAmount = actorUseGongFaTimeBar[0].fillAmount;
        }
        else
        {
            enemyUseGongFaTime = Mathf.Clamp(value, 1f, enemyUseGongFaMaxTime);
            enemyUseGongFaTimeBar[0].fillAmount = (enemyUseGongFaMaxTime - enemyUseGongFaTime) / enemyUseGongFaMaxTime;
            enemyUseGongFaTimeBar[1].fillAmount = enemyUseGongFaTimeBar[0].fillAmount;
        }
    }

    /// <summary>
    /// Resolves a finished cast. It first applies self damage when the caster's qi state matches
    /// the gongFa, and adds bonus value from level-5+ equipped gongFa of type 1. The summed value
    /// goes to ChangeMianQi. After that, the battle-end check, max-level tracking and effect 5235
    /// run, then the method dispatches on column 6 of the gongFaDate row.
    /// </summary>
    private void UseGongFa(bool isActor, int gongFaId)
    {
        // Skill time is stopped before any effect resolves.
        StopGongFaTime(true);
        // num accumulates the total passed to ChangeMianQi at the end of the self-side phase.
        int num = 0;
        int num2 = ActorId(isActor, false);
        // num2 is the caster and num3 the opposing actor; both ids are reused in every branch
        // below.
        int num3 = ActorId(!isActor, true);
        // Column 2 feeds the per-side maximum level tracking further down.
        int num4 = int.Parse(DateFile.instance.gongFaDate[gongFaId][2]);
        // Column 7 is the multiplier for every random roll added to num.
        int num5 = int.Parse(DateFile.instance.gongFaDate[gongFaId][7]);
        int actorQiTyp = DateFile.instance.GetActorQiTyp(num2);
        // When the caster's qi state column 5 equals column 4 of the gongFa, the caster injures
        // itself.
        if (int.Parse(DateFile.instance.qiValueStateDate[actorQiTyp][5]) == int.Parse(DateFile.instance.gongFaDate[gongFaId][4]))
        {
            // Column 69 is a '|' list of bodyInjuryDate row ids; one is chosen uniformly.
            string[] array = DateFile.instance.gongFaDate[gongFaId][69].Split('|');
            int num6 = int.Parse(array[UnityEngine.Random.Range(0, array.Length)]);
            // Column 103 of the qi state selects which injury column (10 + value) to draw from and
            // also the display size: 2 gives medium, 3 large, anything else small.
            int num7 = int.Parse(DateFile.instance.qiValueStateDate[actorQiTyp][103]);
            List<string> list = new List<string>(DateFile.instance.bodyInjuryDate[num6][10 + num7].Split('|'));
            int num8 = int.Parse(list[UnityEngine.Random.Range(0, list.Count)]);
            // Integer Random.Range excludes its maximum, so the roll is 100..200. Example: num5 =
            // 2 gives 200..400 damage, which is also added to num.
            int num9 = num5 * UnityEngine.Random.Range(100, 201);
            num += num9;
            // The first argument is isActor, not !isActor, so this damage lands on the caster's
            // own side.
            SetRealDamage(isActor, 1, num8, num9, num2, (num7 == 2) ? mediumSize : ((num7 == 3) ? largeSize : smallSize), false);
            ShowBattleState(10009, isActor);
        }
        bool flag = false;
        // Only group 0 of the equipped gongFa lists is scanned, and empty slots (id 0 or less) are
        // skipped.
        Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(num2);
        for (int i = 0; i < actorEquipGongFa[0].Length; i++)
        {
            int num10 = actorEquipGongFa[0][i];
            // Bonuses come only from equipped gongFa at level 5 or higher whose type is 1.
            if (num10 > 0 && DateFile.instance.GetGongFaFLevel(num2, num10, false) >= 5)
            {
                int gongFaFTyp = DateFile.instance.GetGongFaFTyp(num2, num10);
                if (gongFaFTyp == 1)
                {
                    // 103 + type (column 104 here) gives the gongFaFPowerDate row, whose columns
                    // 301 and 302 are matched against the current gongFa.
                    int num11 = int.Parse(DateFile.instance.gongFaDate[num10][103 + gongFaFTyp]);
                    int num12 = int.Parse(DateFile.instance.gongFaFPowerDate[num11][301]);
                    // Column 301 equal to 0 disables this match; otherwise it must equal column 3
                    // of the cast gongFa.
                    if (num12 != 0 && int.Parse(DateFile.instance.gongFaDate[gongFaId][3]) == num12)
                    {
                        flag = true;
                        // Each match adds 50..100 times the multiplier. Example: num5 = 3 with
                        // both matches on one equipped gongFa adds 300..600.
                        num += num5 * UnityEngine.Random.Range(50, 101);
                    }
                    int num13 = int.Parse(DateFile.instance.gongFaFPowerDate[num11][302]);
                    // Column 302 of -1 disables this match, and 6 matches any value of column 4.
                    if (num13 != -1 && (int.Parse(DateFile.instance.gongFaDate[gongFaId][4]) == num13 || num13 == 6))
                    {
                        flag = true;
                        num += num5 * UnityEngine.Random.Range(50, 101);
                    }
                }
            }
        }
        if (num > 0)
        {
            // State 10010 shows only when an equipped-gongFa match contributed; self damage alone
            // leaves it hidden.
            if (flag)
            {
                ShowBattleState(10010, isActor);
            }
            ActorMenu.instance.ChangeMianQi(num2, num, 5);
        }
        // The self damage above may have ended the battle, and nothing after this point should run
        // once it has.
        if (battleEnd)
        {
            return;
        }
        // Tracks the highest column-2 value each side has cast this battle.
        if (isActor)
        {
            if (num4 > actorUseGongFaMaxLevel)
            {
                actorUseGongFaMaxLevel = num4;
            }
        }
        else if (num4 > enemyUseGongFaMaxLevel)
        {
            enemyUseGongFaMaxLevel = num4;
        }
        // Effect 5235 lowers one randomly chosen positive entry among the caster's 7 qi damage
        // parts by 1; with no positive entry nothing happens.
        if (GetGongFaFEffect(5235, isActor, num2, 0))
        {
            List<int> list2 = new List<int>();
            for (int j = 0; j < 7; j++)
            {
                if (battlerQiDamagePart[num2][j] > 0)
                {
                    list2.Add(j);
                }
            }
            if (list2.Count > 0)
            {
                ShowBattleState(5235, isActor);
                ChangeQiDamagePart(isActor, num2, num2, list2[UnityEngine.Random.Range(0, list2.Count)], -1);
            }
        }
        // Column 6 picks the branch: 1 for attack, 2 for move, 3 for defence. Any other value runs
        // nothing beyond the steps above.
        switch (int.Parse(DateFile.instance.gongFaDate[gongFaId][6]))
        {
            case 1:
                {
                    // The third argument true makes the mask fade ignore Time.timeScale.
                    useGongFaMask.CrossFadeAlpha(0.6f, 1f, true);
                    // While enemy defensive attacks remain, the state shown counts down with them.
                    // Example: battleDefAttack 2 shows 10204 and 1 shows 10205;
                    // ActionEventGongFaAttack decrements the counter.
                    if (!isActor && battleDefAttack > 0)
                    {
                        ShowBattleState(10206 - battleDefAttack, false);
                    }
                    // The defender's active defence effect reacts first, using the defender's side
                    // and id.
                    int num14 = NowDefEffectId(!isActor, num3);
                    switch (num14)
                    {
                        case 287:
                            if (GetGongFaDefEffect(num14, !isActor, num3, 0))
                            {
                                // Adds to a random one of the defender's 4 sp slots an amount of
                                // actor value 514 / 50, at least 1.
                                ChangeActorSp(!isActor, UnityEngine.Random.Range(0, 4), Mathf.Max(DateFile.instance.GetActorValue(num3, 514, true) / 50, 1));
                            }
                            break;
                        case 5287:
                            if (GetGongFaDefEffect(num14, !isActor, num3, 0))
                            {
                                AddBattleState(num3, 1, 505287, DateFile.instance.GetActorValue(num3, 514, true));
                            }
                            break;
                    }
                    // Effect 276 picks one of the defender's 6 poison types that is at or above
                    // its maximum and triggers its poison effect; with none full, nothing happens.
                    if (GetGongFaFEffect(276, isActor, num2, 0))
                    {
                        List<int> list3 = new List<int>();
                        for (int k = 0; k < 6; k++)
                        {
                            if (ActorMenu.instance.Poison(num3, k, true) >= ActorMenu.instance.MaxPoison(num3, k))
                            {
                                list3.Add(k);
                            }
                        }
                        if (list3.Count > 0)
                        {
                            ShowBattleState(276, isActor);
                            SetPoisonEffect(!isActor, num3, list3[UnityEngine.Random.Range(0, list3.Count)], 0, true);
                        }
                    }
                    // Column 15 of the actor data is compared in both directions. The higher side,
                    // if it has the effect (261 for the caster, 5261 for the defender), deals
                    // 50..300 damage to the other at part 45 plus column 7.
                    if (int.Parse(DateFile.instance.GetActorDate(num2, 15, true)) > int.Parse(DateFile.instance.GetActorDate(num3, 15, true)) && GetGongFaFEffect(261, isActor, num2, 0))
                    {
                        int num15 = int.Parse(DateFile.instance.gongFaDate[gongFaId][7]);
                        SetRealDamage(!isActor, 1, 45 + num15, UnityEngine.Random.Range(50, 301), num3, (num15 == 2) ? mediumSize : ((num15 == 3) ? largeSize : smallSize), false);
                    }
                    if (int.Parse(DateFile.instance.GetActorDate(num3, 15, true)) > int.Parse(DateFile.instance.GetActorDate(num2, 15, true)) && GetGongFaFEffect(5261, !isActor, num3, 0))
                    {
                        int num16 = int.Parse(DateFile.instance.gongFaDate[gongFaId][7]);
                        SetRealDamage(isActor, 1, 45 + num16, UnityEngine.Random.Range(50, 301), num2, (num16 == 2) ? mediumSize : ((num16 == 3) ? largeSize : smallSize), false);
                    }
                    // The difference in life-date-801 list counts sets the number of hits, and
                    // none land when the caster's list is not longer. Example: 5 versus 2 gives 3
                    // hits.
                    if (GetGongFaFEffect(30010, isActor, num2, 0))
                    {
                        int count = DateFile.instance.GetLifeDateList(num2, 801, false).Count;
                        int count2 = DateFile.instance.GetLifeDateList(num3, 801, false).Count;
                        int num17 = count - count2;
                        if (num17 > 0)
                        {
                            ShowBattleState(30010, isActor);
                            for (int l = 0; l < num17; l++)
                            {
                                // A roll of 50 or more picks type 1 at part 60, otherwise type 0
                                // at part 57, so each hit is a coin flip.
                                int num18 = (UnityEngine.Random.Range(0, 100) >= 50) ? 1 : 0;
                                SetRealDamage(!isActor, num18, (num18 == 0) ? 57 : 60, UnityEngine.Random.Range(300, 600), num3, largeSize, false);
                            }
                        }
                    }
                    // Same as 30010 but with half the damage range (150..299), and it displays
                    // state 30010 rather than its own id.
                    if (GetGongFaFEffect(40010, isActor, num2, 0))
                    {
                        int count3 = DateFile.instance.GetLifeDateList(num2, 801, false).Count;
                        int count4 = DateFile.instance.GetLifeDateList(num3, 801, false).Count;
                        int num19 = count3 - count4;
                        if (num19 > 0)
                        {
                            ShowBattleState(30010, isActor);
                            for (int m = 0; m < num19; m++)
                            {
                                int num20 = (UnityEngine.Random.Range(0, 100) >= 50) ? 1 : 0;
                                SetRealDamage(!isActor, num20, (num20 == 0) ? 57 : 60, UnityEngine.Random.Range(150, 300), num3, largeSize, false);
                            }
                        }
                    }
                    // The damage above can end the battle, so later effects stop here.
                    if (battleEnd)
                    {
                        return;
                    }
                    if (DateFile.instance.HaveLifeDate(num3, 501))
                    {
                        // The life-501 value is clamped to 0..200 and must exceed 100 for effect
                        // 20006.
                        int num21 = Mathf.Clamp(DateFile.instance.actorLife[num3][501][0], 0, 200);
                        if (num21 > 100 && GetGongFaFEffect(20006, isActor, num2, 0))
                        {
                            // Example: value 160 gives 160 * 160 / 80 = 320, then 320..640 poison
                            // of a random type.
                            int num22 = num21 * num21 / 80;
                            SetPoisonDamage(!isActor, num3, UnityEngine.Random.Range(0, 6), UnityEngine.Random.Range(num22, num22 * 2 + 1));
                        }
                    }
                    if (GetGongFaFEffect(5276, isActor, num2, 0))
                    {
                        for (int n = 0; n < 6; n++)
                        {
                            // Effect 5276 moves 20% of each of the caster's 6 poisons to the
                            // defender using integer division. Example: 47 moves 9, and values
                            // below 5 move nothing.
                            int num23 = DateFile.instance.battleActorsPoisons[num2][n];
                            SetPoisonDamage(!isActor, num3, n, num23 * 20 / 100);
                            SetPoisonDamage(isActor, num2, n, -(num23 * 20 / 100));
                        }
                    }
                    if (GetGongFaFEffect(20009, isActor, num2, 0))
                    {
                        // Effect 20009 takes up to 3 points from one random sp slot of the
                        // opponent. Example: an opponent slot at 2 transfers 2, and at 0 transfers
                        // nothing.
                        int num24 = UnityEngine.Random.Range(0, 4);
                        int num25 = isActor ? enemyGongFaSp[num3][num24] : actorGongFaSp[num3][num24];
                        int num26 = Mathf.Min(3, num25);
                        ChangeActorSp(isActor, num24, num26);
                        ChangeActorSp(!isActor, num24, -num26);
                    }
                    // Against enemy team 4, an actor attack pauses time and opens a fixed event
                    // window.
                    if (StartBattle.instance.enemyTeamId == 4 && isActor)
                    {
                        TimePause(0f, true, 0f);
                        MassageWindow.instance.SetEventWindow(new int[]
                        {
                            0,
                            -1,
                            13428
                        }, true);
                    }
                    ShowGongFaDef(isActor, gongFaId);
                    break;
                }
            case 2:
                SetMoveGongFa(isActor, gongFaId);
                break;
            // A defence cast is set up first so that NowDefEffectId reads the new effect; each
            // case below then applies once when GetGongFaDefEffect allows it.
            case 3:
                {
                    SetDefGongFa(isActor, gongFaId);
                    int num27 = NowDefEffectId(isActor, num2);
                    switch (num27)
                    {
                        case 232:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                bool flag2 = false;
                                // Effect 232 adds 1 to each of the caster's 4 sp slots below its
                                // maximum; the state shows only if one changed.
                                for (int num28 = 0; num28 < 4; num28++)
                                {
                                    int num29 = isActor ? actorGongFaSp[num2][num28] : enemyGongFaSp[num2][num28];
                                    if (num29 < DateFile.instance.GetMaxGongFaSp(num2, num28, false))
                                    {
                                        flag2 = true;
                                        ChangeActorSp(isActor, num28, 1);
                                    }
                                }
                                if (flag2)
                                {
                                    ShowBattleState(num27, isActor);
                                    break;
                                }
                            }
                            break;
                        case 5232:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                bool flag3 = false;
                                for (int num30 = 0; num30 < 4; num30++)
                                {
                                    // Effect 5232 trims each opponent sp slot above its maximum by
                                    // 1.
                                    int num31 = isActor ? enemyGongFaSp[num3][num30] : actorGongFaSp[num3][num30];
                                    if (num31 > DateFile.instance.GetMaxGongFaSp(num3, num30, false))
                                    {
                                        flag3 = true;
                                        ChangeActorSp(!isActor, num30, -1);
                                    }
                                }
                                if (flag3)
                                {
                                    ShowBattleState(num27, isActor);
                                    break;
                                }
                            }
                            break;
                        case 248:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                // Effects 248 and 5248 convert current dp into sp (slot 0 or 2) as
                                // a tenth of the dp percentage, then empty dp. Example: 30 of 60
                                // gives 30 * 100 / 60 / 10 = 5.
                                int num32 = battlerDpValue[num2][0];
                                if (num32 > 0)
                                {
                                    ChangeActorSp(isActor, 0, num32 * 100 / Mathf.Max(battlerDpValue[num2][1], 1) / 10);
                                    battlerDpValue[num2][0] = 0;
                                    UpdateDpBar(isActor, num2);
                                    ShowBattleState(num27, isActor);
                                    break;
                                }
                            }
                            break;
                        case 5248:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                int num33 = battlerDpValue[num2][0];
                                if (num33 > 0)
                                {
                                    ChangeActorSp(isActor, 2, num33 * 100 / Mathf.Max(battlerDpValue[num2][1], 1) / 10);
                                    battlerDpValue[num2][0] = 0;
                                    UpdateDpBar(isActor, num2);
                                    ShowBattleState(num27, isActor);
                                    break;
                                }
                            }
                            break;
                        case 255:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                bool flag4 = false;
                                // Three passes each move one point from a random positive damage
                                // part of the caster to the same part of the opponent. The list is
                                // rebuilt each pass, so parts emptied earlier are skipped.
                                for (int num34 = 0; num34 < 3; num34++)
                                {
                                    List<int> list4 = new List<int>();
                                    for (int num35 = 0; num35 < battlerDamagePart[num2].Length; num35++)
                                    {
                                        if (battlerDamagePart[num2][num35] > 0)
                                        {
                                            list4.Add(num35);
                                        }
                                    }
                                    if (list4.Count > 0)
                                    {
                                        int num36 = list4[UnityEngine.Random.Range(0, list4.Count)];
                                        ChangeDamagePart(isActor, num2, num36, -1);
                                        ChangeDamagePart(!isActor, num3, num36, 1);
                                        flag4 = true;
                                    }
                                }
                                if (flag4)
                                {
                                    // The state is shown on the opponent's side because the
                                    // opponent receives the moved damage.
                                    ShowBattleState(255, !isActor);
                                    break;
                                }
                            }
                            break;
                        case 5255:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                bool flag5 = false;
                                for (int num37 = 0; num37 < 3; num37++)
                                {
                                    List<int> list5 = new List<int>();
                                    // Same three transfers using qi damage parts;
                                    // ChangeQiDamagePart receives the caster's id as source on
                                    // both calls.
                                    for (int num38 = 0; num38 < battlerQiDamagePart[num2].Length; num38++)
                                    {
                                        if (battlerQiDamagePart[num2][num38] > 0)
                                        {
                                            list5.Add(num38);
                                        }
                                    }
                                    if (list5.Count > 0)
                                    {
                                        int num39 = list5[UnityEngine.Random.Range(0, list5.Count)];
                                        ChangeQiDamagePart(isActor, num2, num2, num39, -1);
                                        ChangeQiDamagePart(!isActor, num2, num3, num39, 1);
                                        flag5 = true;
                                    }
                                }
                                if (flag5)
                                {
                                    ShowBattleState(5255, !isActor);
                                    break;
                                }
                            }
                            break;
                        case 269:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                bool flag6 = false;
                                for (int num40 = 0; num40 < 3; num40++)
                                {
                                    // Effects 269 and 5269 check the three equipment slots in
                                    // actor columns 308..310. Each item with column 901 above 0 is
                                    // damaged by EquipBreak.
                                    int num41 = int.Parse(DateFile.instance.GetActorDate(num2, 308 + num40, false));
                                    if (num41 > 0 && int.Parse(DateFile.instance.GetItemDate(num41, 901, true)) > 0)
                                    {
                                        // Item column 506 values 0..3 map to sp slots 1, 0, 3, 2;
                                        // other values skip the item without breaking it.
                                        switch (int.Parse(DateFile.instance.GetItemDate(num41, 506, true)))
                                        {
                                            case 0:
                                                flag6 = true;
                                                EquipBreak(num2, num41, 1, 100);
                                                ChangeActorSp(isActor, 1, 1);
                                                break;
                                            case 1:
                                                flag6 = true;
                                                EquipBreak(num2, num41, 1, 100);
                                                ChangeActorSp(isActor, 0, 1);
                                                break;
                                            case 2:
                                                flag6 = true;
                                                EquipBreak(num2, num41, 1, 100);
                                                ChangeActorSp(isActor, 3, 1);
                                                break;
                                            case 3:
                                                flag6 = true;
                                                EquipBreak(num2, num41, 1, 100);
                                                ChangeActorSp(isActor, 2, 1);
                                                break;
                                        }
                                    }
                                }
                                if (flag6)
                                {
                                    ShowBattleState(num27, isActor);
                                    break;
                                }
                            }
                            break;
                        case 5269:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                bool flag7 = false;
                                for (int num42 = 0; num42 < 3; num42++)
                                {
                                    int num43 = int.Parse(DateFile.instance.GetActorDate(num2, 308 + num42, false));
                                    if (num43 > 0 && int.Parse(DateFile.instance.GetItemDate(num43, 901, true)) > 0)
                                    {
                                        switch (int.Parse(DateFile.instance.GetItemDate(num43, 506, true)))
                                        {
                                            case 0:
                                                flag7 = true;
                                                EquipBreak(num2, num43, 1, 100);
                                                // 5269 uses the same mapping but removes 1 from the
                                                // opponent's slot instead of adding to the caster's.
                                                ChangeActorSp(!isActor, 1, -1);
                                                break;
                                            case 1:
                                                flag7 = true;
                                                EquipBreak(num2, num43, 1, 100);
                                                ChangeActorSp(!isActor, 0, -1);
                                                break;
                                            case 2:
                                                flag7 = true;
                                                EquipBreak(num2, num43, 1, 100);
                                                ChangeActorSp(!isActor, 3, -1);
                                                break;
                                            case 3:
                                                flag7 = true;
                                                EquipBreak(num2, num43, 1, 100);
                                                ChangeActorSp(!isActor, 2, -1);
                                                break;
                                        }
                                    }
                                }
                                if (flag7)
                                {
                                    ShowBattleState(num27, isActor);
                                    break;
                                }
                            }
                            break;
                        case 284:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                ChangeActorSp(isActor, 2, 2);
                                break;
                            }
                            break;
                        case 5284:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                ChangeActorSp(isActor, 0, 2);
                                break;
                            }
                            break;
                        case 291:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                // Effects 291 and 5291 act only when the opponent's bug size is
                                // positive.
                                int num44 = isActor ? enemyBugSize : actorBugSize;
                                if (num44 > 0)
                                {
                                    ChangeBugSize(!isActor, -3);
                                    ShowBattleState(num27, isActor);
                                    break;
                                }
                            }
                            break;
                        case 5291:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                int num45 = isActor ? enemyBugSize : actorBugSize;
                                if (num45 > 0)
                                {
                                    // Part is 55 plus bug size / 3, capped at 2, and the amount is
                                    // size * 100. Example: size 4 gives part 56 and 400; size 9
                                    // gives part 57 and 900.
                                    AddBattleInjury(!isActor, num3, 55 + Mathf.Min(num45 / 3, 2), num45 * 100);
                                    ShowBattleState(num27, isActor);
                                    break;
                                }
                            }
                            break;
                        case 313:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                // Value is 50 plus 250 minus five times the defender's resource 3,
                                // floored at 50. Example: 20 gives 200, and 50 or more gives 50.
                                AddBattleState(num3, 2, 500313, 50 + Mathf.Max(250 - ActorMenu.instance.GetActorResources(num3)[3] * 5, 0));
                                break;
                            }
                            break;
                        case 5313:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                AddBattleState(num3, 2, 505313, 50 + Mathf.Max(250 - ActorMenu.instance.GetActorResources(num3)[3] * 5, 0));
                                break;
                            }
                            break;
                        case 315:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                if (isActor)
                                {
                                    // Effects 315 and 5315 set the opponent's needed range to 20
                                    // or 90, then update the opponent's movement at 100.
                                    enemyNeedRange = 20;
                                }
                                else
                                {
                                    actorNeedRange = 20;
                                }
                                UpdateBattlerMove(!isActor, 100);
                                break;
                            }
                            break;
                        case 5315:
                            if (GetGongFaDefEffect(num27, isActor, num2, 0))
                            {
                                if (isActor)
                                {
                                    enemyNeedRange = 90;
                                }
                                else
                                {
                                    actorNeedRange = 90;
                                }
                                UpdateBattlerMove(!isActor, 100);
                                break;
                            }
                            break;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// A move cast adds its move cost at 100, replaces current animations with C_008 and ends the
    /// cast event.
    /// </summary>
    private void SetMoveGongFa(bool isActor, int gongFaId)
    {
        AddMoveCost(isActor, gongFaId, 100);
        ClearAllAnimation(isActor, false, -1);
        PlayAnimation(0, "C_008", false, isActor, false);
        ActionEventUseGongFaEnd(isActor);
    }

    private void SetDefGongFa(bool isActor, int gongFaId)
    {
        // The round count comes from BattleVaule for this gongFa.
        SetBattlerDefGongFa(gongFaId, BattleVaule.instance.GetDefGongFaRund(gongFaId), isActor);
        ActionEventUseGongFaEnd(isActor);
    }

    /// <summary>
    /// Resolves an attack hit. Enemy hits consume one defensive-attack charge and raise AI danger,
    /// the AI is told the gongFa and its clamped power, damage is applied, and both sides' bars
    /// plus weapon power are refreshed.
    /// </summary>
    private void ActionEventGongFaAttack(bool isActor)
    {
        // Decrementing here makes the next UseGongFa show the next state in the 10206 - count
        // sequence.
        if (!isActor && battleDefAttack > 0)
        {
            AI_SetDanger(isActor, 200);
            battleDefAttack--;
        }
        int num = isActor ? actorNowUseingGongFa : enemyNowUseingGongFa;
        int num2 = isActor ? actorUseGongFaPower : enemyUseGongFaPower;
        // The AI receives power clamped to 10..100, while ActionGongFaDamage receives the raw
        // value.
        AI_SetBadGongFa(isActor, num, Mathf.Clamp(num2, 10, 100));
        ActionGongFaDamage(isActor, num2);
        // Both sides are refreshed because damage effects can change either side.
        UpdateActorHpSpBar(0, true, true, false);
        UpdateActorHpSpBar(0, false, true, false);
        UpdateWeaponChangePower(isActor);
    }
}
