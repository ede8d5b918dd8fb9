/*
 * Runs the automatic combat decisions for one side of a battle. UpdatePlayerAI acts on every sixth
 * call, and only while the auto-battle toggle is on. Each pass tries the options in a fixed order:
 * running away, then healing or removing poison, then choosing an attack GongFa and a weapon, then
 * guarding against the enemy's current GongFa, and finally moving to a wanted range. Most branches
 * issue a single action, such as SetAIUseGongFa, ActorDoHeal or ActorDoRun, and return at once.
 * The Player_* fields keep wait counters, planned GongFa and target ranges from one pass to the
 * next. ChooseWeapon scores weapon slots for the attack and fallback steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BattleSystem : MonoBehaviour
{

    /// <summary>
    /// Makes at most one AI decision per effective tick for the side given by isActor; helpers are
    /// called with !isActor to read the opponent.
    /// </summary>
    private void UpdatePlayerAI(bool isActor)
    {
        // Throttle: the counter rises on every call and the rest of the method runs only when it
        // reaches a multiple of 6, after which it resets to 0, so five of every six calls return
        // here.
        this.actorUpdateAi += 1;
        if (this.actorUpdateAi % 6 != 0)
        {
            return;
        }
        this.actorUpdateAi = 0;
        // Danger is evaluated before the auto-battle check, so IsDanger is called on every sixth
        // call even when auto battle is off.
        bool isDanger = this.IsDanger(isActor);
        if (!this.autoBattle.isOn)
        {
            return;
        }
        // Starts as the current range, which means "no move wanted"; it changes only for running
        // here or for the weapon midpoint further down.
        int targetRange = this.battleRange;
        bool wantRun = false;
        // Running needs every listed condition, including Player_Danger at 500 or more; each
        // attempt uses one Player_RunTime, which caps the number of run attempts.
        if (this.actorBattleCanRun && this.Player_CanRun && DateFile.instance.enemyBorn >= 1 && isDanger && this.Player_Danger >= 500 && this.Player_RunTime > 0)
        {
            this.Player_RunTime--;
            // At range 90 or beyond the actor runs immediately; otherwise the rest of the pass
            // steers toward range 90 first.
            if (this.battleRange >= 90)
            {
                this.ActorDoRun(isActor);
                return;
            }
            wantRun = true;
            targetRange = 90;
        }
        // Drops stale movement targets: the defend target when the enemy casts nothing, the
        // un-attack target when the enemy isn't defending, and the heal target when no heal is
        // pending.
        if (this.enemyUseGongFaId == 0)
        {
            this.Player_MoveToDefRange = -1;
        }
        if (!this.enemyIsDefing)
        {
            this.Player_MoveToUnAttackRange = -1;
        }
        if (this.Player_WaitHeal <= 0)
        {
            this.Player_MoveToHealRange = -1;
        }
        // Converts Player_Danger to a percentage of 1000, e.g. 750 gives 75; the wait thresholds
        // below shrink or grow with this value.
        int dangerRate = this.Player_Danger * 100 / 1000;
        int enemyWeaponId = this.GetWeaponId(!isActor, -1, false);
        int actorId = this.ActorId(isActor, false);
        bool hasMoveGongFa = this.actorMoveGongFas.Count > 0;
        bool hasDefGongFa = this.actorDefGongFas.Count > 0;
        // Snapshot of the actor's available costs, used by every GongFaCanUse check in this pass.
        Dictionary<int, int> actorCost = this.GetActorCost(isActor);
        // Healing is considered only when enemyBorn is at least 1 and no defensive GongFa is
        // planned (Player_UseDefGongFaId is 0 or -1).
        if (DateFile.instance.enemyBorn >= 1 && this.Player_UseDefGongFaId <= 0)
        {
            bool needHeal = false;
            bool needRemovePoison = false;
            bool needRemoveBadPoison = false;
            // Needs are looked at only when in danger and DoOtherCanUse allows it; a poison counts
            // when its level has reached its maximum for that type.
            if (isDanger && this.DoOtherCanUse(isActor))
            {
                needHeal = (this.actorDoHealSize[actorId] > 0);
                if (this.actorDoRemovePoisonSize[actorId] > 0)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        if (ActorMenu.instance.Poison(actorId, i, true) >= ActorMenu.instance.MaxPoison(actorId, i))
                        {
                            needRemovePoison = true;
                            // Poison types 4 and 5 set needRemoveBadPoison, which is handled
                            // before healing in every branch below.
                            if (i == 4 || i == 5)
                            {
                                needRemoveBadPoison = true;
                            }
                        }
                    }
                }
            }
            if (needHeal || needRemovePoison)
            {
                // Player_WaitHeal counts passes spent wanting to heal; it is checked against
                // fractions of Player_MaxWaitHeal below and reset to 0 once nothing needs
                // treating.
                this.Player_WaitHeal++;
                int defGongFaId = 0;
                int moveGongFaId = 0;
                int enemyMinRange = 0;
                int enemyMaxRange = 0;
                // Enemy reach is the range of the GongFa being cast if there is one, otherwise the
                // range of the enemy's weapon.
                if (this.enemyUseGongFaId != 0)
                {
                    enemyMinRange = this.GetGongFaMinRange(!isActor, enemyWeaponId, this.enemyUseGongFaId);
                    enemyMaxRange = this.GetGongFaMaxRange(!isActor, enemyWeaponId, this.enemyUseGongFaId);
                }
                else
                {
                    enemyMinRange = BattleVaule.instance.GetWeaponMinRange(!isActor, enemyWeaponId);
                    enemyMaxRange = BattleVaule.instance.GetWeaponMaxRange(!isActor, enemyWeaponId);
                }
                int healRange = -1;
                // Candidate heal spots lie just outside enemy reach: 10 below its minimum (never
                // under 20) or 10 above its maximum (never over 90); 0 means no such spot.
                int nearRange = (enemyMinRange > 20) ? Mathf.Max(enemyMinRange - 10, 20) : 0;
                int farRange = (enemyMaxRange < 90) ? Mathf.Min(enemyMaxRange + 10, 90) : 0;
                // The nearer candidate to battleRange wins, e.g. enemy reach 40–70 at range 45
                // gives near 30 and far 80; 45 is 15 from 30 and 35 from 80, so healRange is 30.
                // With no candidate it stays -1.
                if (nearRange != 0)
                {
                    healRange = ((farRange == 0 || Mathf.Abs(this.battleRange - farRange) > Mathf.Abs(this.battleRange - nearRange)) ? nearRange : farRange);
                }
                else if (farRange != 0)
                {
                    healRange = ((nearRange == 0 || Mathf.Abs(this.battleRange - farRange) < Mathf.Abs(this.battleRange - nearRange)) ? farRange : nearRange);
                }
                // Upper threshold is 40% of the max wait at zero danger, falling to 20% at
                // dangerRate 100; e.g. max 100 with dangerRate 50 gives 100*(40-10)/100 = 30
                // passes.
                if (this.Player_WaitHeal >= this.Player_MaxWaitHeal * (40 - 20 * dangerRate / 100) / 100)
                {
                    // While already defending, treatment happens only after actorDefGongFa[1]
                    // reaches half of GetDefGongFaRund for actorDefGongFa[0]; otherwise the pass
                    // ends, waiting.
                    if (this.actorIsDefing)
                    {
                        if (BattleVaule.instance.actorDefGongFa[1] >= BattleVaule.instance.GetDefGongFaRund(BattleVaule.instance.actorDefGongFa[0]) * 50 / 100)
                        {
                            if (needRemoveBadPoison)
                            {
                                this.ActorDoRemovePoison(isActor);
                                return;
                            }
                            if (needHeal)
                            {
                                this.ActorDoHeal(isActor);
                                return;
                            }
                            if (needRemovePoison)
                            {
                                this.ActorDoRemovePoison(isActor);
                                return;
                            }
                        }
                        return;
                    }
                    else if (hasDefGongFa && this.battleRange <= enemyMaxRange && this.battleRange >= enemyMinRange)
                    {
                        defGongFaId = this.GetDefGongFaScore(isActor, BattleVaule.instance.SetAttackMagic(!isActor, enemyWeaponId), 0, 0f, enemyWeaponId, false);
                    }
                }
                else if (this.Player_WaitHeal >= this.Player_MaxWaitHeal * (20 - 20 * dangerRate / 100) / 100)
                {
                    if (!BattleVaule.instance.HaveMoveCost(isActor, true, true, false) && hasMoveGongFa && healRange != -1)
                    {
                        moveGongFaId = this.GetMoveGongFa(isActor, healRange, 0, 0f, false);
                    }
                }
                // A defensive GongFa takes priority over a movement GongFa when both were found.
                int healGongFaId = 0;
                if (defGongFaId != 0)
                {
                    healGongFaId = defGongFaId;
                }
                else if (moveGongFaId != 0)
                {
                    healGongFaId = moveGongFaId;
                }
                if (healRange != -1)
                {
                    this.Player_MoveToHealRange = healRange;
                }
                // The chosen GongFa is cast only if affordable now; it is aimed at the stored heal
                // range, which may be -1 when no heal spot exists.
                if (healGongFaId > 0 && this.GongFaCanUse(isActor, healGongFaId, actorCost))
                {
                    this.SetAIUseGongFa(isActor, healGongFaId, this.Player_MoveToHealRange, false);
                    return;
                }
                // Treatment happens once the full wait has passed, the actor is at the heal spot,
                // or the actor is at least 10 outside enemy reach on either side.
                if (this.Player_WaitHeal >= this.Player_MaxWaitHeal || this.battleRange == this.Player_MoveToHealRange || this.battleRange >= enemyMaxRange + 10 || this.battleRange <= enemyMinRange - 10)
                {
                    if (needRemoveBadPoison)
                    {
                        this.ActorDoRemovePoison(isActor);
                        return;
                    }
                    if (needHeal)
                    {
                        this.ActorDoHeal(isActor);
                        return;
                    }
                    if (needRemovePoison)
                    {
                        this.ActorDoRemovePoison(isActor);
                        return;
                    }
                }
            }
            else
            {
                this.Player_WaitHeal = 0;
                this.Player_MoveToHealRange = -1;
            }
        }
        // Attack planning: results from the previous pass are cleared. canUseGongFa1 and
        // canUseGongFa2 split GongFa by their best weapon, canUseGongFa3 holds those whose best
        // weapon reaches the current range, and canUseGongFa4 holds those whose best range
        // IsDangerRange flags.
        this.Player_NeedCost.Clear();
        this.Player_ReadyGongFaId = 0;
        this.Player_NeedUseWeaponIndex = -1;
        int readyWeaponId = 0;
        int readyMinRange = 0;
        int readyMaxRange = 0;
        this.canUseGongFa1.Clear();
        this.canUseGongFa2.Clear();
        this.canUseGongFa3.Clear();
        this.canUseGongFa4.Clear();
        // Only the dictionary is copied; its int[] values are shared, so the slot indices written
        // to [1] and [2] also change Player_AttackGongFa. In each array, [0] is the GongFa's
        // score, [1] its best weapon slot and [2] its best slot that reaches the current range.
        Dictionary<int, int[]> attackGongFas = new Dictionary<int, int[]>(this.Player_AttackGongFa);
        List<int> attackGongFaIds = new List<int>(attackGongFas.Keys);
        if (attackGongFaIds.Count > 0)
        {
            for (int j = 0; j < attackGongFaIds.Count; j++)
            {
                int gongFaId = attackGongFaIds[j];
                // Field 40 is used as a count of move costs, compared with actorMoveCosts.Count
                // further down.
                int needMoveCost = int.Parse(DateFile.instance.gongFaDate[gongFaId][40]);
                // Both slot choices reset to -1 each pass and remain -1 for GongFa skipped by the
                // check below.
                attackGongFas[gongFaId][1] = -1;
                attackGongFas[gongFaId][2] = -1;
                // Fields 11–13 each hold "type|size", split on '|'; for example "2|3" would give
                // type 2 and size 3. A size of 0 or less means that cost is not required.
                int costType1 = int.Parse(DateFile.instance.gongFaDate[gongFaId][11].Split(new char[]
                {
                    '|'
                })[0]);
                int costType2 = int.Parse(DateFile.instance.gongFaDate[gongFaId][12].Split(new char[]
                {
                    '|'
                })[0]);
                int costType3 = int.Parse(DateFile.instance.gongFaDate[gongFaId][13].Split(new char[]
                {
                    '|'
                })[0]);
                int costSize1 = int.Parse(DateFile.instance.gongFaDate[gongFaId][11].Split(new char[]
                {
                    '|'
                })[1]);
                int costSize2 = int.Parse(DateFile.instance.gongFaDate[gongFaId][12].Split(new char[]
                {
                    '|'
                })[1]);
                int costSize3 = int.Parse(DateFile.instance.gongFaDate[gongFaId][13].Split(new char[]
                {
                    '|'
                })[1]);
                int[] weaponScores = new int[6];
                int[] inRangeWeaponScores = new int[6];
                // GongFa whose field 39 exceeds actorBugSize are skipped entirely and never become
                // candidates.
                if (this.actorBugSize < int.Parse(DateFile.instance.gongFaDate[gongFaId][39]))
                {
                    continue;
                }
                // Weapons need at least this much of item field 901, and never less than 1.
                int needDurability = Mathf.Max(int.Parse(DateFile.instance.gongFaDate[gongFaId][38]), 1);
                bool hasWeapon = false;
                // Slots 3–5 are scored first; slots 0–2 are tried only when none of these fits.
                for (int k = 3; k < 6; k++)
                {
                    int slotWeaponId = this.GetWeaponId(isActor, k, false);
                    if (slotWeaponId != 0 && int.Parse(DateFile.instance.GetItemDate(slotWeaponId, 901, true)) >= needDurability)
                    {
                        List<int> weaponCosts = new List<int>(BattleVaule.instance.GetWeaponCost(slotWeaponId));
                        // A weapon fits only if its cost list contains every cost type the GongFa
                        // requires with a positive size.
                        if ((costSize1 <= 0 || weaponCosts.Contains(costType1)) && (costSize2 <= 0 || weaponCosts.Contains(costType2)) && (costSize3 <= 0 || weaponCosts.Contains(costType3)))
                        {
                            hasWeapon = true;
                            int minDefGongFaRange = BattleVaule.instance.GetWeaponMinRange(isActor, slotWeaponId);
                            int maxDefGongFaRange = BattleVaule.instance.GetWeaponMaxRange(isActor, slotWeaponId);
                            // Base score is item field 8 times 1000; the loops below then add 3000
                            // for each required cost unit the weapon's cost list can pay.
                            int score = int.Parse(DateFile.instance.GetItemDate(slotWeaponId, 8, true)) * 1000;
                            List<int> needCosts = new List<int>();
                            if (costSize1 > 0)
                            {
                                for (int l = 0; l < costSize1; l++)
                                {
                                    needCosts.Add(costType1);
                                }
                            }
                            if (costSize2 > 0)
                            {
                                for (int m = 0; m < costSize2; m++)
                                {
                                    needCosts.Add(costType2);
                                }
                            }
                            if (costSize3 > 0)
                            {
                                for (int n = 0; n < costSize3; n++)
                                {
                                    needCosts.Add(costType3);
                                }
                            }
                            // Each weapon cost entry matches at most one needed unit, and a
                            // matched unit is removed so it isn't counted again; e.g. needs
                            // [A,A,B] against weapon costs [A,B,C] add 6000.
                            for (int costIndex = 0; costIndex < weaponCosts.Count; costIndex++)
                            {
                                for (int needIndex = 0; needIndex < needCosts.Count; needIndex++)
                                {
                                    if (needCosts[needIndex] == weaponCosts[costIndex])
                                    {
                                        score += 3000;
                                        needCosts.Remove(needCosts[needIndex]);
                                        break;
                                    }
                                }
                            }
                            // A GongFa that needs move costs earns 3000 more when the weapon's
                            // range lies inside the GongFa's own range.
                            if (needMoveCost > 0 && minDefGongFaRange >= this.GetGongFaMinRange(isActor, 0, gongFaId) && maxDefGongFaRange <= this.GetGongFaMaxRange(isActor, 0, gongFaId))
                            {
                                score += 3000;
                            }
                            // Power adds 50 per point of usage power and 50 per point of item
                            // field 804.
                            int powerScore = 5000 * DateFile.instance.GetWeaponUsePower(actorId, slotWeaponId) / 100;
                            powerScore += 500 * int.Parse(DateFile.instance.GetItemDate(slotWeaponId, 804, true)) / 10;
                            int weaponBonus3 = int.Parse(DateFile.instance.GetItemDate(slotWeaponId, 803, true));
                            // Each of item fields 801–803 above 100 adds 500 per full 10 over 100,
                            // but only when the matching GongFa field 611–613 exceeds 40; e.g.
                            // field 803 of 135 with field 613 of 50 adds 500*3 = 1500.
                            if (int.Parse(DateFile.instance.gongFaDate[gongFaId][613]) > 40 && weaponBonus3 > 100)
                            {
                                powerScore += 500 * ((weaponBonus3 - 100) / 10);
                            }
                            int weaponBonus2 = int.Parse(DateFile.instance.GetItemDate(slotWeaponId, 802, true));
                            if (int.Parse(DateFile.instance.gongFaDate[gongFaId][612]) > 40 && weaponBonus2 > 100)
                            {
                                powerScore += 500 * ((weaponBonus2 - 100) / 10);
                            }
                            int weaponBonus1 = int.Parse(DateFile.instance.GetItemDate(slotWeaponId, 801, true));
                            if (int.Parse(DateFile.instance.gongFaDate[gongFaId][611]) > 40 && weaponBonus1 > 100)
                            {
                                powerScore += 500 * ((weaponBonus1 - 100) / 10);
                            }
                            // Taking the max keeps a negative power total from lowering the score
                            // below its base.
                            weaponScores[k] = Mathf.Max(score, score + powerScore);
                            if (this.battleRange >= minDefGongFaRange && this.battleRange <= maxDefGongFaRange)
                            {
                                inRangeWeaponScores[k] = Mathf.Max(score, score + powerScore);
                            }
                        }
                    }
                }
                if (!hasWeapon)
                {
                    // Fallback slots 0–2 skip the durability check and get a flat score of 1.
                    for (int slot = 0; slot < 3; slot++)
                    {
                        int baseWeaponId = this.GetWeaponId(isActor, slot, false);
                        List<int> baseWeaponCosts = new List<int>(BattleVaule.instance.GetWeaponCost(baseWeaponId));
                        if ((costSize1 <= 0 || baseWeaponCosts.Contains(costType1)) && (costSize2 <= 0 || baseWeaponCosts.Contains(costType2)) && (costSize3 <= 0 || baseWeaponCosts.Contains(costType3)))
                        {
                            hasWeapon = true;
                            weaponScores[slot] = 1;
                            if (this.battleRange >= BattleVaule.instance.GetWeaponMinRange(isActor, baseWeaponId) && this.battleRange <= BattleVaule.instance.GetWeaponMaxRange(isActor, baseWeaponId))
                            {
                                inRangeWeaponScores[slot] = 1;
                            }
                        }
                    }
                }
                if (hasWeapon)
                {
                    // Strict > means ties keep the lower slot, and [1] stays -1 if every score is
                    // 0.
                    int bestScore = 0;
                    for (int slotIndex = 0; slotIndex < weaponScores.Length; slotIndex++)
                    {
                        if (weaponScores[slotIndex] > bestScore)
                        {
                            bestScore = weaponScores[slotIndex];
                            attackGongFas[gongFaId][1] = slotIndex;
                        }
                    }
                    int bestInRangeScore = 0;
                    for (int rangeIndex = 0; rangeIndex < inRangeWeaponScores.Length; rangeIndex++)
                    {
                        if (inRangeWeaponScores[rangeIndex] > bestInRangeScore)
                        {
                            bestInRangeScore = inRangeWeaponScores[rangeIndex];
                            attackGongFas[gongFaId][2] = rangeIndex;
                        }
                    }
                    // The range used for the canUseGongFa3 and canUseGongFa4 tests is the range of
                    // the best weapon overall, not the best in-range one.
                    int bestWeaponId = this.GetWeaponId(isActor, attackGongFas[gongFaId][1], false);
                    int bestMinRange = BattleVaule.instance.GetWeaponMinRange(isActor, bestWeaponId);
                    int bestMaxRange = BattleVaule.instance.GetWeaponMaxRange(isActor, bestWeaponId);
                    // The split between the first two lists compares the weapon id, not the slot
                    // index, with 3.
                    if (bestWeaponId > 3)
                    {
                        this.canUseGongFa1.Add(gongFaId);
                    }
                    else
                    {
                        this.canUseGongFa2.Add(gongFaId);
                    }
                    if (this.battleRange >= bestMinRange && this.battleRange <= bestMaxRange)
                    {
                        this.canUseGongFa3.Add(gongFaId);
                    }
                    if (this.IsDangerRange(isActor, bestMinRange, bestMaxRange))
                    {
                        this.canUseGongFa4.Add(gongFaId);
                    }
                }
            }
            // Candidates come from canUseGongFa1 when it has any entries; otherwise they come from
            // canUseGongFa2.
            List<int> candidates = new List<int>();
            if (this.canUseGongFa1.Count > 0)
            {
                for (int c1 = 0; c1 < this.canUseGongFa1.Count; c1++)
                {
                    candidates.Add(this.canUseGongFa1[c1]);
                }
            }
            else if (this.canUseGongFa2.Count > 0)
            {
                for (int c2 = 0; c2 < this.canUseGongFa2.Count; c2++)
                {
                    candidates.Add(this.canUseGongFa2[c2]);
                }
            }
            int bestGongFaScore = 0;
            if (candidates.Count > 0)
            {
                // A candidate's score is halved (never below 1) when its best range is flagged
                // dangerous, and doubled when some weapon reaches the current range; e.g. 40
                // becomes 20, then 40 again.
                for (int c3 = 0; c3 < candidates.Count; c3++)
                {
                    int candidateId = candidates[c3];
                    int candidateScore = attackGongFas[candidateId][0];
                    if (this.canUseGongFa4.Contains(candidateId))
                    {
                        candidateScore = Mathf.Max(candidateScore / 2, 1);
                    }
                    if (attackGongFas[candidateId][2] >= 0)
                    {
                        candidateScore *= 2;
                    }
                    if (candidateScore > bestGongFaScore)
                    {
                        bestGongFaScore = candidateScore;
                        this.Player_ReadyGongFaId = candidateId;
                    }
                }
            }
            // Player_NeedCost lists each cost type the ready GongFa needs that the actor is
            // missing or doesn't have enough of.
            if (this.Player_ReadyGongFaId != 0)
            {
                Dictionary<int, int> gongFaNeedCost = this.GetGongFaNeedCost(isActor, this.Player_ReadyGongFaId);
                List<int> needCostTypes = new List<int>(gongFaNeedCost.Keys);
                for (int costTypeIndex = 0; costTypeIndex < needCostTypes.Count; costTypeIndex++)
                {
                    int costType = needCostTypes[costTypeIndex];
                    if (actorCost.ContainsKey(costType))
                    {
                        int haveCost = actorCost[costType];
                        if (haveCost >= gongFaNeedCost[costType])
                        {
                            continue;
                        }
                    }
                    this.Player_NeedCost.Add(costType);
                }
                int readyWeaponIndex = attackGongFas[this.Player_ReadyGongFaId][1];
                readyWeaponId = this.GetWeaponId(isActor, readyWeaponIndex, false);
                readyMinRange = BattleVaule.instance.GetWeaponMinRange(isActor, readyWeaponId);
                readyMaxRange = BattleVaule.instance.GetWeaponMaxRange(isActor, readyWeaponId);
                // The best weapon is used when it reaches the current range; otherwise the
                // in-range slot is used, but only while Player_WaitAttack is still below 40–20% of
                // its maximum.
                if (this.battleRange >= readyMinRange && this.battleRange <= readyMaxRange)
                {
                    this.Player_NeedUseWeaponIndex = readyWeaponIndex;
                }
                else if (this.Player_WaitAttack < this.Player_MaxAttackWait * (40 - 20 * dangerRate / 100) / 100)
                {
                    int inRangeWeaponIndex = attackGongFas[this.Player_ReadyGongFaId][2];
                    if (inRangeWeaponIndex != -1)
                    {
                        int inRangeWeaponId = this.GetWeaponId(isActor, attackGongFas[this.Player_ReadyGongFaId][2], false);
                        if (this.battleRange >= BattleVaule.instance.GetWeaponMinRange(isActor, inRangeWeaponId) && this.battleRange <= BattleVaule.instance.GetWeaponMaxRange(isActor, inRangeWeaponId))
                        {
                            this.Player_NeedUseWeaponIndex = inRangeWeaponIndex;
                        }
                    }
                }
                // If no slot has been picked yet, the ready GongFa switches to the highest-scoring
                // one in canUseGongFa3, whose best weapon already reaches the current range.
                if (this.Player_NeedUseWeaponIndex == -1 && this.canUseGongFa3.Count > 0)
                {
                    int bestInRangeGongFaId = 0;
                    int bestInRangeGongFaScore = 0;
                    for (int c4 = 0; c4 < this.canUseGongFa3.Count; c4++)
                    {
                        int inRangeGongFaId = this.canUseGongFa3[c4];
                        if (attackGongFas[inRangeGongFaId][0] > bestInRangeGongFaScore)
                        {
                            bestInRangeGongFaScore = attackGongFas[inRangeGongFaId][0];
                            bestInRangeGongFaId = inRangeGongFaId;
                        }
                    }
                    if (bestInRangeGongFaId != 0)
                    {
                        this.Player_ReadyGongFaId = bestInRangeGongFaId;
                        this.Player_NeedUseWeaponIndex = attackGongFas[this.Player_ReadyGongFaId][1];
                    }
                }
                // Once the attack wait runs out, any durable weapon in range is taken, even one
                // that doesn't suit the ready GongFa.
                if (this.Player_NeedUseWeaponIndex == -1 && this.Player_WaitAttack <= 0)
                {
                    this.Player_NeedUseWeaponIndex = this.ChooseWeapon(isActor, true, false);
                }
            }
            else if (attackGongFaIds.Count > 0)
            {
                this.AI_SetDanger(isActor, 1);
            }
        }
        // No attack GongFa is ready: the best durable slot 3–5 is picked regardless of range, and
        // its cost list becomes Player_NeedCost.
        if (this.Player_ReadyGongFaId == 0)
        {
            int weaponIndex = this.ChooseWeapon(isActor, false, false);
            if (weaponIndex >= 0)
            {
                this.Player_NeedUseWeaponIndex = weaponIndex;
                readyWeaponId = this.GetWeaponId(isActor, this.Player_NeedUseWeaponIndex, false);
                readyMinRange = BattleVaule.instance.GetWeaponMinRange(isActor, readyWeaponId);
                readyMaxRange = BattleVaule.instance.GetWeaponMaxRange(isActor, readyWeaponId);
                this.Player_NeedCost = new List<int>(BattleVaule.instance.GetWeaponCost(readyWeaponId));
                // While the attack wait is under 60–40% of its max, the pick is replaced by a
                // weapon in range; this may return -1 when none reaches.
                if (this.Player_WaitAttack < this.Player_MaxAttackWait * (60 - 20 * dangerRate / 100) / 100)
                {
                    this.Player_NeedUseWeaponIndex = this.ChooseWeapon(isActor, true, true);
                }
            }
            else
            {
                // When no slot 3–5 qualifies, an in-range weapon from any slot is taken directly.
                this.Player_NeedUseWeaponIndex = this.ChooseWeapon(isActor, true, true);
                readyWeaponId = this.GetWeaponId(isActor, this.Player_NeedUseWeaponIndex, false);
                readyMinRange = BattleVaule.instance.GetWeaponMinRange(isActor, readyWeaponId);
                readyMaxRange = BattleVaule.instance.GetWeaponMaxRange(isActor, readyWeaponId);
                this.Player_NeedCost = new List<int>(BattleVaule.instance.GetWeaponCost(readyWeaponId));
            }
        }
        // The weapon is switched only when the chosen slot's cooldown has run out.
        if (this.Player_NeedUseWeaponIndex != -1 && this.actorWeaponCd[this.Player_NeedUseWeaponIndex] <= 0f)
        {
            this.ChangeWeapon(isActor, this.Player_NeedUseWeaponIndex, true);
        }
        // Without another goal, the actor aims for the middle of the ready weapon's range, e.g.
        // 30–70 gives 30 + 40/2 = 50.
        if (readyMinRange != 0 && readyMaxRange != 0 && targetRange == this.battleRange)
        {
            targetRange = readyMinRange + (readyMaxRange - readyMinRange) / 2;
        }
        // While defending, no movement or attack is started.
        if (this.actorIsDefing)
        {
            return;
        }
        // When the enemy is defending and the actor is cautious, it may stand just beyond the
        // enemy's defence range. The margin is 10 - Calm/3, but at least 1, so Calm 15 gives range
        // + 5.
        if (DateFile.instance.enemyBorn >= 2 && this.enemyIsDefing && (isDanger || this.Player_Danger >= 500 || this.Player_Calm > this.Player_Brave))
        {
            int enemyDefGongFaId = BattleVaule.instance.enemyDefGongFa[0];
            if ((float.Parse(DateFile.instance.gongFaDate[enemyDefGongFaId][51]) > 0f || float.Parse(DateFile.instance.gongFaDate[enemyDefGongFaId][52]) > 0f || float.Parse(DateFile.instance.gongFaDate[enemyDefGongFaId][53]) > 0f) && this.Player_Calm > this.Player_Brave && this.Player_Int > this.Player_Brave)
            {
                int actorDefRange = this.GetActorDefRange(!isActor);
                if (actorDefRange < 90)
                {
                    this.Player_MoveToUnAttackRange = actorDefRange + Mathf.Max(10 - this.Player_Calm / 3, 1);
                }
            }
        }
        else
        {
            // Player_WaitGongFa counts down by one on each pass in which StrengthMax holds for the
            // planned defensive or ready GongFa.
            if (this.StrengthMax(isActor, (this.Player_UseDefGongFaId > 0) ? this.Player_UseDefGongFaId : this.Player_ReadyGongFaId))
            {
                this.Player_WaitGongFa = Mathf.Max(0, this.Player_WaitGongFa - 1);
            }
            // This reacts only to an enemy GongFa whose field 6 equals 1, and only when in danger
            // or when that GongFa is listed in Player_DangerGongFa.
            if (DateFile.instance.enemyBorn >= 1 && this.enemyUseGongFaId != 0 && int.Parse(DateFile.instance.gongFaDate[this.enemyUseGongFaId][6]) == 1 && (isDanger || this.Player_Danger >= 500 || this.Player_DangerGongFa.Contains(this.enemyUseGongFaId)))
            {
                // Estimates the enemy cast time left: the remaining time is capped at (85 +
                // Int/3)% of the maximum, at most 95%, then divided by the enemy's use speed
                // (floor 0.01). E.g. maximum 1000 with Int 15 caps at 900; at speed 1.5 that gives
                // 600.
                float enemyUseTime = Mathf.Min(this.enemyUseGongFaTime, (float)(this.enemyUseGongFaMaxTime * Mathf.Min(85 + this.Player_Int / 3, 95) / 100)) / Mathf.Max(BattleVaule.instance.GetGongFaUseingSpeed(this.ActorId(!isActor, false)), 0.01f);
                int defRange = -1;
                int gongFaMinRange = this.GetGongFaMinRange(!isActor, enemyWeaponId, this.enemyUseGongFaId);
                int gongFaMaxRange = this.GetGongFaMaxRange(!isActor, enemyWeaponId, this.enemyUseGongFaId);
                if (DateFile.instance.enemyBorn >= 2)
                {
                    // Dodge spots are built like the heal spots but with a margin of 10 - Calm/3
                    // (at least 1), and only when enemyBorn is at least 2.
                    int defNearRange = (gongFaMinRange > 20) ? Mathf.Max(gongFaMinRange - Mathf.Max(10 - this.Player_Calm / 3, 1), 20) : 0;
                    int defFarRange = (gongFaMaxRange < 90) ? Mathf.Min(gongFaMaxRange + Mathf.Max(10 - this.Player_Calm / 3, 1), 90) : 0;
                    if (defNearRange != 0)
                    {
                        defRange = ((defFarRange == 0 || Mathf.Abs(this.battleRange - defFarRange) > Mathf.Abs(this.battleRange - defNearRange)) ? defNearRange : defFarRange);
                    }
                    else if (defFarRange != 0)
                    {
                        defRange = ((defNearRange == 0 || Mathf.Abs(this.battleRange - defFarRange) < Mathf.Abs(this.battleRange - defNearRange)) ? defFarRange : defNearRange);
                    }
                }
                // A defence is planned only when time is left and none is planned yet: 0 means
                // unplanned, while -1 means already decided that none fits.
                if (enemyUseTime > 0f && this.Player_UseDefGongFaId == 0)
                {
                    // Subtracts the time needed to refill strength and magic up to 15000 at their
                    // speeds; only the time left after that is available for a response.
                    float strengthTime = (15000f - this.actorStrength) / (float)Mathf.Max(BattleVaule.instance.GetMagicSpeed(isActor, actorId, true, 1), 1);
                    float magicTime = (15000f - this.actorMagic) / (float)Mathf.Max(BattleVaule.instance.GetMagicSpeed(isActor, actorId, true, 0), 1);
                    enemyUseTime -= strengthTime + magicTime;
                    if (enemyUseTime > 0f)
                    {
                        int useDefGongFaId = 0;
                        float useDefGongFaTime = 0f;
                        int defGongFaRange = -1;
                        int useMoveGongFaId = 0;
                        float useMoveGongFaTime = 0f;
                        if (hasDefGongFa)
                        {
                            // The returned value is used as the defensive GongFa id; its duration
                            // is its max use time divided by the actor's use speed.
                            int defGongFaScore = this.GetDefGongFaScore(isActor, BattleVaule.instance.SetGongFaSpDamage(this.ActorId(!isActor, false), this.enemyUseGongFaId), this.enemyUseGongFaId, enemyUseTime, 0, true);
                            if (defGongFaScore > 0)
                            {
                                useDefGongFaId = defGongFaScore;
                                useDefGongFaTime = (float)BattleVaule.instance.GetGongFaMaxUseTime(defGongFaScore) / Mathf.Max(BattleVaule.instance.GetGongFaUseingSpeed(actorId), 0.01f);
                                if (float.Parse(DateFile.instance.gongFaDate[defGongFaScore][51]) > 0f || float.Parse(DateFile.instance.gongFaDate[defGongFaScore][52]) > 0f || float.Parse(DateFile.instance.gongFaDate[defGongFaScore][53]) > 0f)
                                {
                                    // For a GongFa with a positive field 51–53, the stand range is
                                    // 20 + (field55/10 - 20)/2; e.g. field 55 of 600 gives 20 + 20
                                    // = 40.
                                    defGongFaRange = 20 + (int.Parse(DateFile.instance.gongFaDate[defGongFaScore][55]) / 10 - 20) / 2;
                                }
                            }
                        }
                        if (hasMoveGongFa && defRange != -1)
                        {
                            int moveGongFa = this.GetMoveGongFa(isActor, defRange, 0, enemyUseTime, true);
                            if (moveGongFa > 0)
                            {
                                int moveSpeed = BattleVaule.instance.GetMoveSpeed(isActor, actorId, true, true, moveGongFa);
                                int moveRange = BattleVaule.instance.GetMoveRange(isActor, actorId, true, true, moveGongFa);
                                // Dodge time is the GongFa's use time plus one step per moveRange
                                // of distance, each step taking 18000/moveSpeed; e.g. distance 25,
                                // move range 10 and speed 120 give 3 steps of 150, adding 450.
                                int moveSteps = Mathf.CeilToInt((float)Mathf.Abs(this.battleRange - defRange) / (float)Mathf.Max(moveRange, 1));
                                float stepTime = (float)Mathf.Max(18000 / Mathf.Max(moveSpeed, 1), 1);
                                float useTime = (float)BattleVaule.instance.GetGongFaMaxUseTime(moveGongFa) / Mathf.Max(BattleVaule.instance.GetGongFaUseingSpeed(actorId), 0.01f);
                                useMoveGongFaId = moveGongFa;
                                useMoveGongFaTime = useTime + (float)((float)moveSteps * stepTime);
                            }
                        }
                        if (useDefGongFaId != 0 && useMoveGongFaId != 0)
                        {
                            // When both responses exist, Int + Calm above Will + Brave keeps the
                            // movement GongFa; otherwise the defensive GongFa is kept.
                            if (this.Player_Int + this.Player_Calm > this.Player_Will + this.Player_Brave)
                            {
                                useDefGongFaId = 0;
                            }
                            else
                            {
                                useMoveGongFaId = 0;
                            }
                        }
                        int moveToDefRange = defRange;
                        if (useDefGongFaId != 0)
                        {
                            this.Player_UseDefGongFaId = useDefGongFaId;
                            this.Player_UseDefGongFaTime = useDefGongFaTime;
                            // A defensive GongFa replaces the dodge spot with its own stand range,
                            // which is -1 when fields 51–53 aren't positive, so no move target is
                            // then stored.
                            moveToDefRange = defGongFaRange;
                        }
                        else if (useMoveGongFaId != 0)
                        {
                            this.Player_UseDefGongFaId = useMoveGongFaId;
                            this.Player_UseDefGongFaTime = useMoveGongFaTime;
                        }
                        else
                        {
                            // -1 records that nothing fits and blocks re-planning, since planning
                            // needs 0, until the enemy cast ends or moves out of range.
                            this.Player_UseDefGongFaId = -1;
                            this.Player_UseDefGongFaTime = 0f;
                        }
                        if (moveToDefRange != -1)
                        {
                            this.Player_MoveToDefRange = moveToDefRange;
                        }
                    }
                    else
                    {
                        this.Player_UseDefGongFaId = -1;
                        this.Player_UseDefGongFaTime = 0f;
                    }
                }
                else if (this.battleRange > gongFaMaxRange || this.battleRange < gongFaMinRange)
                {
                    this.Player_UseDefGongFaId = -1;
                    this.Player_UseDefGongFaTime = 0f;
                }
                else if (this.Player_UseDefGongFaId > 0)
                {
                    // The planned GongFa fires once the enemy time left is inside (T, 1.2T], where
                    // T is its own duration; e.g. T = 500 fires when between 500 and 600.
                    if (enemyUseTime <= this.Player_UseDefGongFaTime * 120f / 100f && enemyUseTime > this.Player_UseDefGongFaTime && this.GongFaCanUse(isActor, this.Player_UseDefGongFaId, actorCost))
                    {
                        this.SetAIUseGongFa(isActor, this.Player_UseDefGongFaId, this.Player_MoveToDefRange, false);
                        return;
                    }
                }
                else if (defRange != -1 && this.Player_MoveToDefRange == -1)
                {
                    this.Player_MoveToDefRange = defRange;
                }
            }
            else
            {
                this.Player_UseDefGongFaId = 0;
                this.Player_UseDefGongFaTime = 0f;
            }
            // Offence runs only when no defensive GongFa is planned.
            if (this.Player_UseDefGongFaId <= 0)
            {
                int readyMoveCost = int.Parse(DateFile.instance.gongFaDate[this.Player_ReadyGongFaId][40]);
                // A movement GongFa is used first to build up move costs when fewer are held than
                // the ready GongFa's field 40 asks for, while the GongFa wait is under 60–40% of
                // its max.
                if (this.Player_WaitGongFa < this.Player_MaxGongFaWait * (60 - 20 * dangerRate / 100) / 100 && BattleVaule.instance.actorMoveCosts.Count < readyMoveCost)
                {
                    int readyMoveGongFa = this.GetMoveGongFa(isActor, targetRange, readyMoveCost, 0f, false);
                    if (readyMoveGongFa != 0)
                    {
                        this.SetAIUseGongFa(isActor, readyMoveGongFa, targetRange, false);
                        return;
                    }
                }
                // The cast threshold grows with danger, from 80% to 100% of the max GongFa wait.
                if (this.Player_ReadyGongFaId != 0 && this.Player_WaitGongFa < this.Player_MaxGongFaWait * (80 + 20 * dangerRate / 100) / 100 && this.GongFaCanUse(isActor, this.Player_ReadyGongFaId, actorCost))
                {
                    this.SetAIUseGongFa(isActor, this.Player_ReadyGongFaId, targetRange, true);
                    return;
                }
                // Once the GongFa wait is exhausted, the highest-scoring affordable attack GongFa
                // is cast instead, even if it is not the ready one.
                if (this.Player_WaitGongFa <= 0)
                {
                    List<int> usableGongFaIds = new List<int>();
                    for (int u = 0; u < attackGongFaIds.Count; u++)
                    {
                        int usableId = attackGongFaIds[u];
                        if (this.GongFaCanUse(isActor, usableId, actorCost))
                        {
                            usableGongFaIds.Add(usableId);
                        }
                    }
                    if (usableGongFaIds.Count > 0)
                    {
                        int bestUsableId = 0;
                        int bestUsableScore = 0;
                        for (int b = 0; b < usableGongFaIds.Count; b++)
                        {
                            int index = usableGongFaIds[b];
                            if (attackGongFas[index][0] > bestUsableScore)
                            {
                                bestUsableScore = attackGongFas[index][0];
                                bestUsableId = index;
                            }
                        }
                        if (bestUsableId > 0)
                        {
                            this.SetAIUseGongFa(isActor, bestUsableId, targetRange, true);
                            return;
                        }
                    }
                }
            }
        }
        // Movement comes last and needs at least 5400 move time. It also needs either running, or
        // being more than 5 from the needed range while the attack wait is under 60–40% of its
        // max.
        bool hasNeedRange = this.SetNeedRange(isActor, targetRange, false);
        bool outOfRange = false;
        if (hasNeedRange && this.actorNeedRange != this.battleRange)
        {
            if (this.actorMoveTime >= 5400f && (wantRun || ((this.battleRange > this.actorNeedRange + 5 || this.battleRange < this.actorNeedRange - 5) && this.Player_WaitAttack < this.Player_MaxAttackWait * (60 - 20 * dangerRate / 100) / 100)))
            {
                int needRangeMoveGongFa = this.GetMoveGongFa(isActor, this.actorNeedRange, 0, 0f, false);
                if (needRangeMoveGongFa != 0)
                {
                    this.SetAIUseGongFa(isActor, needRangeMoveGongFa, this.actorNeedRange, false);
                    return;
                }
            }
            if (this.battleRange > this.actorNeedRange + 5 || this.battleRange < this.actorNeedRange - 5)
            {
                outOfRange = true;
            }
        }
        // The attack wait counts down only while out of range by more than 5 or short of a cost.
        if (outOfRange || this.Player_NeedCost.Count > 0)
        {
            this.Player_WaitAttack = Mathf.Max(0, this.Player_WaitAttack - 1);
        }
        // When both waits run out with a GongFa still ready, both reset to their maximums. Danger
        // rises by 50 if under 500, and the GongFa is marked bad by 10, so a stalled plan is
        // penalised.
        if (this.Player_ReadyGongFaId != 0 && this.Player_WaitAttack <= 0 && this.Player_WaitGongFa <= 0)
        {
            this.Player_WaitAttack = this.Player_MaxAttackWait;
            this.Player_WaitGongFa = this.Player_MaxGongFaWait;
            if (this.Player_Danger < 500)
            {
                this.AI_SetDanger(isActor, 50);
            }
            this.AI_SetBadGongFa(isActor, this.Player_ReadyGongFaId, 10);
        }
    }

    /// <summary>
    /// Returns the weapon slot with the highest score, or -1 if none scores above 0. Slots 3–5 need
    /// item field 901 above 0, and only weapons reaching the current range count when inBattleRange
    /// is true. Slots 0–2 are tried only when getOtherWeapon is set and no slot 3–5 qualified, and
    /// only if they reach the current range. The score is 50 per point of usage power plus 1000
    /// times item field 8; ties keep the lower slot.
    /// </summary>
    private int ChooseWeapon(bool isActor, bool inBattleRange, bool getOtherWeapon = false)
    {
        bool flag = false;
        int[] array = new int[6];
        for (int i = 3; i < 6; i++)
        {
            int weaponId = this.GetWeaponId(isActor, i, false);
            if (weaponId != 0 && int.Parse(DateFile.instance.GetItemDate(weaponId, 901, true)) > 0)
            {
                if (inBattleRange)
                {
                    int weaponMinRange = BattleVaule.instance.GetWeaponMinRange(isActor, weaponId);
                    int weaponMaxRange = BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId);
                    if (this.battleRange >= weaponMinRange && this.battleRange <= weaponMaxRange)
                    {
                        flag = true;
                        array[i] = 5000 * DateFile.instance.GetWeaponUsePower(this.ActorId(isActor, false), weaponId) / 100 + int.Parse(DateFile.instance.GetItemDate(weaponId, 8, true)) * 1000;
                    }
                }
                else
                {
                    flag = true;
                    array[i] = 5000 * DateFile.instance.GetWeaponUsePower(this.ActorId(isActor, false), weaponId) / 100 + int.Parse(DateFile.instance.GetItemDate(weaponId, 8, true)) * 1000;
                }
            }
        }
        if (getOtherWeapon && !flag)
        {
            for (int j = 0; j < 3; j++)
            {
                int weaponId2 = this.GetWeaponId(isActor, j, false);
                if (this.battleRange >= BattleVaule.instance.GetWeaponMinRange(isActor, weaponId2) && this.battleRange <= BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId2))
                {
                    array[j] = 5000 * DateFile.instance.GetWeaponUsePower(this.ActorId(isActor, false), weaponId2) / 100 + int.Parse(DateFile.instance.GetItemDate(weaponId2, 8, true)) * 1000;
                }
            }
        }
        int result = -1;
        int num = 0;
        for (int k = 0; k < array.Length; k++)
        {
            if (array[k] > num)
            {
                num = array[k];
                result = k;
            }
        }
        return result;
    }
}
