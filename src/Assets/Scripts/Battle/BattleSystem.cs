/*
 * Drives one fighter's computer-controlled choices during a battle. isActor selects whose data is
 * read, and lookups for the other side pass !isActor. Each active pass of UpdateEnemyAI works
 * through a fixed priority: retreat or run, healing or poison removal, picking an attack gongfa
 * and weapon slot, answering the opponent's gongfa, then moving toward a wanted range. State
 * carries between passes in the class's AI_ fields. AI_WaitHeal counts up while AI_WaitAttack and
 * AI_WaitGongFa count down and are refilled, and target ranges use -1 for none. Every branch that
 * issues a run, heal, poison removal or gongfa use returns at once, so a pass triggers at most one
 * of these, though a weapon change can come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public partial class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// Many thresholds below have the form AI_MaxX * (base ± 20 * scoreValues / attackMaxPower) /
    /// attackMaxPower, in integer arithmetic. They move as AI_Danger rises: "-" forms shrink and
    /// the one "+" form grows.
    /// </summary>
    private void UpdateEnemyAI(bool isActor)
    {
        // Throttle: calls 1 to 5 return at once, and the 6th runs the body and resets the counter
        // to 0, so the counter never passes 6.
        enemyUpdateAi++;
        if (enemyUpdateAi % 6 != 0)
        {
            return;
        }
        enemyUpdateAi = 0;

        // Computed once and reused by the run, heal and defense branches below.
        bool isDanger = IsDanger(isActor);
        // needRange starts equal to battleRange, meaning no move wanted yet. The midpoint step
        // near the end replaces it only while it still equals battleRange, so the retreat target
        // of 90 set below takes precedence over it.
        int needRange = battleRange;
        bool isMoveToDefRange = false;

        if (enemyBattleCanRun && AI_CanRun && DateFile.instance.enemyBorn >= 1 && isDanger && AI_Danger >= 500)
        {
            // Retreat needs every flag above plus a positive AI_RunTime.
            if (AI_RunTime > 0)
            {
                // At range 90 or more the fighter runs at once. Closer in, each pass spends one
                // AI_RunTime and targets range 90, so once AI_RunTime reaches 0 this branch stops
                // steering the fighter back.
                if (battleRange >= 90)
                {
                    ActorDoRun(isActor);
                    return;
                }
                else
                {
                    AI_RunTime--;
                    isMoveToDefRange = true;
                    needRange = 90;
                }
            }
        }

        // Clears a stale defensive move target once the opponent is no longer using a gongfa.
        if (actorUseGongFaId == 0)
        {
            AI_MoveToDefRange = -1;
        }

        // Clears the target that was set while the opponent was defending, once it stops.
        if (!actorIsDefing)
        {
            AI_MoveToUnAttackRange = -1;
        }

        // Clears the heal move target when no heal wait is running.
        if (AI_WaitHeal <= 0)
        {
            AI_MoveToHealRange = -1;
        }

        // Example: AI_Danger 500 and attackMaxPower 100 give 50. Then 20 * 50 / 100 = 10, so a
        // "(40 - ...)" threshold becomes AI_MaxX * 30 / 100.
        int scoreValues = AI_Danger * attackMaxPower / 1000;
        
        // Read with !isActor, so this is the other side's current weapon, used below to work out
        // the opponent's reach.
        int enemyWeaponId = GetWeaponId(!isActor);

        int actorId = ActorId(isActor);

        bool hasMoveGongFas = enemyMoveGongFas.Count > 0;
        bool hasDefGongFas = enemyDefGongFas.Count > 0;

        // Passed to GongFaCanUse and compared per id with GetGongFaNeedCost, so it is built once
        // and shared by every check in this pass.
        Dictionary<int, int> actorCost = GetActorCost(isActor);

        //--------------自愈和解毒--------------
        if (DateFile.instance.enemyBorn >= 1 && AI_UseDefGongFaId <= 0)
        {
            // The heal section is entered only while no defensive gongfa is pending
            // (AI_UseDefGongFaId 0 or -1).
            bool canHeal = false;
            bool needRemovePoison = false;
            bool removePoisonIsImportant = false;
            
            // Healing and poison removal are considered only in danger and when DoOtherCanUse
            // allows it. Otherwise all three flags stay false and the wait resets below.
            if (isDanger && DoOtherCanUse(isActor))
            {
                canHeal = enemyDoHealSize[actorId] > 0;

                if (enemyDoRemovePoisonSize[actorId] > 0)
                {
                    // Checks six poison kinds by index. Any at or above its maximum sets
                    // needRemovePoison, and indices 4 and 5 also set removePoisonIsImportant,
                    // which puts poison removal ahead of healing in both action blocks below.
                    for (int i = 0; i < 6; i++)
                    {
                        if (ActorMenu.instance.Poison(actorId, i, true) >= ActorMenu.instance.MaxPoison(actorId, i))
                        {
                            needRemovePoison = true;
                            if (i == 4 || i == 5)
                            {
                                removePoisonIsImportant = true;
                            }
                        }
                    }
                }
            }

            if (canHeal || needRemovePoison)
            {
                // Counts the passes during which healing has been pending. The thresholds below
                // compare against it, and it resets to 0 once neither heal nor poison removal is
                // needed.
                AI_WaitHeal++;

                int defGongFaId = 0;
                int moveGongFaId = 0;

                int minRange;
                int maxRange;

                // The opponent's reach comes from its gongfa range while it is using one, and from
                // its weapon range otherwise.
                if (actorUseGongFaId != 0)
                {
                    minRange = GetGongFaMinRange(!isActor, enemyWeaponId, actorUseGongFaId);
                    maxRange = GetGongFaMaxRange(!isActor, enemyWeaponId, actorUseGongFaId);
                }
                else
                {
                    minRange = BattleVaule.instance.GetWeaponMinRange(!isActor, enemyWeaponId);
                    maxRange = BattleVaule.instance.GetWeaponMaxRange(!isActor, enemyWeaponId);
                }

                int moveStartRange = -1;

                // Candidate positions just outside the opponent's reach, widened by
                // defBaseDefScore and clamped to 20..90. An edge already at 20 or below (or 90 or
                // above) gives 0, meaning no candidate. Example: minRange 40, maxRange 60 and
                // defBaseDefScore 10 give 30 and 70.
                int moveStartRange1 = minRange > 20 ? Mathf.Max(minRange - defBaseDefScore, 20) : 0;
                int moveStartRange2 = maxRange < 90 ? Mathf.Min(maxRange + defBaseDefScore, 90) : 0;

                if (moveStartRange1 != 0)
                {
                    // Picks the candidate nearer battleRange, and a tie goes to moveStartRange2.
                    // With the example values and battleRange 45, |45-70| = 25 is more than
                    // |45-30| = 15, so the target is 30.
                    moveStartRange = moveStartRange2 == 0 || Mathf.Abs(battleRange - moveStartRange2) > Mathf.Abs(battleRange - moveStartRange1) ? moveStartRange1 : moveStartRange2;
                } else if (moveStartRange2 != 0)
                {
                    // In this branch moveStartRange1 is 0, so the condition is always true and
                    // moveStartRange2 is chosen.
                    moveStartRange = moveStartRange1 == 0 || Mathf.Abs(battleRange - moveStartRange2) < Mathf.Abs(battleRange - moveStartRange1) ? moveStartRange2 : moveStartRange1;
                }
                
                // Staged by wait length. After the longer wait (base 40) a defensive gongfa is
                // tried; after the shorter one (base 20) a movement gongfa is tried. Example with
                // AI_MaxWaitHeal 100, attackMaxPower 100 and scoreValues 50: these thresholds are
                // 30 and 10 passes.
                if (AI_WaitHeal >= AI_MaxWaitHeal * (40 - 20 * scoreValues / attackMaxPower) / attackMaxPower)
                {
                    // While this fighter's own defense is active the section always returns here.
                    // It heals only once enemyDefGongFa[1] has reached the scaled amount.
                    if (enemyIsDefing)
                    {
                        // Example: GetDefGongFaRund(...) 200, defBaseDetackScore 50 and
                        // attackMaxPower 100 require enemyDefGongFa[1] >= 100.
                        if (BattleVaule.instance.enemyDefGongFa[1] >= BattleVaule.instance.GetDefGongFaRund(BattleVaule.instance.enemyDefGongFa[0]) * defBaseDetackScore / attackMaxPower)
                        {
                            if (removePoisonIsImportant)
                            {
                                ActorDoRemovePoison(isActor);
                                return;
                            }

                            if (canHeal)
                            {
                                ActorDoHeal(isActor);
                                return;
                            }

                            if (needRemovePoison)
                            {
                                ActorDoRemovePoison(isActor);
                                return;
                            }
                        }

                        return;
                    }

                    if (hasDefGongFas)
                    {
                        // A defensive gongfa is picked only while battleRange lies inside the
                        // opponent's reach.
                        if (battleRange <= maxRange && battleRange >= minRange)
                        {
                            defGongFaId = GetDefGongFaScore(isActor, BattleVaule.instance.SetAttackMagic(!isActor, enemyWeaponId), 0, 0, enemyWeaponId);
                        }
                    }
                }
                else if (AI_WaitHeal >= AI_MaxWaitHeal * (20 - 20 * scoreValues / attackMaxPower) / attackMaxPower)
                {
                    // A movement gongfa is picked only when HaveMoveCost reports false and a
                    // target edge exists.
                    if (!BattleVaule.instance.HaveMoveCost(isActor, true, true, false))
                    {
                        if (hasMoveGongFas && moveStartRange != -1)
                        {
                            moveGongFaId = GetMoveGongFa(isActor, moveStartRange);
                        }
                    }
                }
                
                // A defensive choice outranks a movement choice.
                int healGongFaId = 0;
                if (defGongFaId != 0)
                {
                    healGongFaId = defGongFaId;
                }
                else if (moveGongFaId != 0)
                {
                    healGongFaId = moveGongFaId;
                }

                // The target persists across passes and is cleared only when AI_WaitHeal is 0 or
                // healing is no longer needed.
                if (moveStartRange != -1)
                {
                    AI_MoveToHealRange = moveStartRange;
                }

                // Uses the chosen gongfa if affordable, passing the heal target range along with
                // it.
                if (healGongFaId > 0 && GongFaCanUse(isActor, healGongFaId, actorCost))
                {
                    SetAIUseGongFa(isActor, healGongFaId, AI_MoveToHealRange);
                    return;
                }

                // Heals or removes poison once the full wait has passed, the fighter stands at the
                // target, or it is outside the opponent's reach by at least defBaseDefScore.
                // Example: maxRange 60 and defBaseDefScore 10 allow it at battleRange 70 or more.
                if (AI_WaitHeal >= AI_MaxWaitHeal || battleRange == AI_MoveToHealRange || battleRange >= maxRange + defBaseDefScore || battleRange <= minRange - defBaseDefScore)
                {
                    if (removePoisonIsImportant)
                    {
                        ActorDoRemovePoison(isActor);
                        return;
                    }

                    if (canHeal)
                    {
                        ActorDoHeal(isActor);
                        return;
                    }

                    if (needRemovePoison)
                    {
                        ActorDoRemovePoison(isActor);
                        return;
                    }
                }
            }
            else
            {
                // Nothing to heal, so the wait and its target reset together.
                AI_WaitHeal = 0;
                AI_MoveToHealRange = -1;
            }
        }
        //--------------------------------
        
        AI_NeedCost.Clear();
        // 0 and -1 mean no gongfa and no weapon slot chosen. Both are recomputed from scratch each
        // pass.
        AI_ReadyGongFaId = 0;
        AI_NeedUseWeaponIndex = -1;

        int weaponId = 0;
        int minRange1 = 0;
        int maxRange1 = 0;

        // Per-pass buckets. Lists 1 and 2 split gongfas by their chosen slot, 3 holds those usable
        // at the current range, and 4 holds those in a danger range.
        canUseGongFa1.Clear();
        canUseGongFa2.Clear();
        canUseGongFa3.Clear();
        canUseGongFa4.Clear();

        // The copied dictionary shares its int[] values with AI_AttackGongFa, so writes to indices
        // 1 and 2 below change those arrays as well. Index 0 is read as the gongfa's base value, 1
        // as its best slot overall and 2 as its best slot at the current range, with -1 for none.
        Dictionary<int, int[]> sortedAttackGongFa = new Dictionary<int, int[]>(AI_AttackGongFa);
        List<int> sortedAttackGongFaKeys = new List<int>(sortedAttackGongFa.Keys);
        if (sortedAttackGongFaKeys.Count > 0)
        {
            for (int i = 0; i < sortedAttackGongFaKeys.Count; i++)
            {
                int gongFaId = sortedAttackGongFaKeys[i];
                // Column 40 is read as attackSame. It drives the range bonus below and later the
                // move-cost count check.
                int attackSame = int.Parse(DateFile.instance.gongFaDate[gongFaId][40]);

                sortedAttackGongFa[gongFaId][1] = -1;
                sortedAttackGongFa[gongFaId][2] = -1;

                // Columns 11 to 13 each hold two '|'-separated integers. The first is used as a
                // cost id and the second as how many of that id are needed, and a count of 0 or
                // less leaves that cost unused.
                int cost1Id = int.Parse(DateFile.instance.gongFaDate[gongFaId][11].Split('|')[0]);
                int cost2Id = int.Parse(DateFile.instance.gongFaDate[gongFaId][12].Split('|')[0]);
                int cost3Id = int.Parse(DateFile.instance.gongFaDate[gongFaId][13].Split('|')[0]);

                int icost1Id = int.Parse(DateFile.instance.gongFaDate[gongFaId][11].Split('|')[1]);
                int icost2Id = int.Parse(DateFile.instance.gongFaDate[gongFaId][12].Split('|')[1]);
                int icost3Id = int.Parse(DateFile.instance.gongFaDate[gongFaId][13].Split('|')[1]);
                
                int[] use1 = new int[6];
                int[] use2 = new int[6];

                //体格不满足，跳过
                if (enemyBugSize < int.Parse(DateFile.instance.gongFaDate[gongFaId][39]))
                {
                    // A skipped gongfa joins no list, but its indices 1 and 2 were already set to
                    // -1 above.
                    continue;
                }

                // Floored at 1, so a weapon needs item field 901 of at least 1 even when column 38
                // is 0.
                int needStrength = Mathf.Max(int.Parse(DateFile.instance.gongFaDate[gongFaId][38]), 1);

                bool haveWeapon = false;

                // Slots 3 to 5 are tried first with full scoring. Slots 0 to 2 are used only as a
                // fallback when none of these qualify.
                for (int j = 3; j < 6; j++)
                {
                    int jweaponId = GetWeaponId(isActor, j);
                    if (jweaponId == 0 || int.Parse(DateFile.instance.GetItemDate(jweaponId, 901, true)) < needStrength)
                    {
                        continue;
                    }

                    List<int> weaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(jweaponId));

                    // This only checks that each needed cost id appears at least once. Counts are
                    // handled in the scoring below.
                    if ((icost1Id > 0 && !weaponCost.Contains(cost1Id)) ||
                        (icost2Id > 0 && !weaponCost.Contains(cost2Id)) ||
                        icost3Id > 0 && !weaponCost.Contains(cost3Id))
                    {
                        continue;
                    }

                    haveWeapon = true;

                    int weaponMinRange = BattleVaule.instance.GetWeaponMinRange(isActor, jweaponId);
                    int weaponMaxRange = BattleVaule.instance.GetWeaponMaxRange(isActor, jweaponId);
                    
                    // Item field 8 times 1000 makes the base score, which outweighs the smaller
                    // bonuses added below.
                    int score = int.Parse(DateFile.instance.GetItemDate(jweaponId, 8, true)) * 1000;

                    // Expands the costs into a multiset. Example: cost1 "A|2" and cost2 "B|1" give
                    // [A, A, B].
                    List<int> needCost = new List<int>();
                    if (icost1Id > 0)
                    {
                        for (int k = 0; k < icost1Id; k++)
                        {
                            needCost.Add(cost1Id);
                        }
                    }
                    if (icost2Id > 0)
                    {
                        for (int k = 0; k < icost2Id; k++)
                        {
                            needCost.Add(cost2Id);
                        }
                    }
                    if (icost3Id > 0)
                    {
                        for (int k = 0; k < icost3Id; k++)
                        {
                            needCost.Add(cost3Id);
                        }
                    }

                    // Matches each weapon cost against at most one needed entry and removes it.
                    // Example: weapon [A, B, C] against [A, A, B] matches A and B, adding 2 *
                    // weaponCostScore.
                    for (int k = 0; k < weaponCost.Count; k++)
                    {
                        for (int l = 0; l < needCost.Count; l++)
                        {
                            if (needCost[l] == weaponCost[k])
                            {
                                score += weaponCostScore;
                                needCost.Remove(needCost[l]);
                                break;
                            }
                        }
                    }

                    // A further bonus goes to a gongfa with attackSame whose range fully contains
                    // this weapon's range.
                    if (attackSame > 0 && weaponMinRange >= GetGongFaMinRange(isActor, 0, gongFaId) && weaponMaxRange <= GetGongFaMaxRange(isActor, 0, gongFaId))
                    {
                        score += weaponCostScore;
                    }
                    
                    // Weapon power is scaled by attackMaxPower, plus a term from item field 804.
                    int weaponPower = 5000 * DateFile.instance.GetWeaponUsePower(actorId, jweaponId) / attackMaxPower;
                    weaponPower += 500 * int.Parse(DateFile.instance.GetItemDate(jweaponId, 804, true)) / 10;

                    int weaponAttackType1Power = int.Parse(DateFile.instance.GetItemDate(jweaponId, 803, true));
                    // Each of gongfa columns 611 to 613 above 40 rewards its paired item field
                    // above 100 at 500 per full 10. Example: field 803 of 130 gives (30 / 10) *
                    // 500 = 1500.
                    if (int.Parse(DateFile.instance.gongFaDate[gongFaId][613]) > 40 && weaponAttackType1Power > 100)
                    {
                        weaponPower += 500 * ((weaponAttackType1Power - 100) / 10);
                    }
                    int weaponAttackType2Power = int.Parse(DateFile.instance.GetItemDate(jweaponId, 802, true));
                    if (int.Parse(DateFile.instance.gongFaDate[gongFaId][612]) > 40 && weaponAttackType2Power > 100)
                    {
                        weaponPower += 500 * ((weaponAttackType2Power - 100) / 10);
                    }
                    int weaponAttackType3Power = int.Parse(DateFile.instance.GetItemDate(jweaponId, 801, true));
                    if (int.Parse(DateFile.instance.gongFaDate[gongFaId][611]) > 40 && weaponAttackType3Power > 100)
                    {
                        weaponPower += 500 * ((weaponAttackType3Power - 100) / 10);
                    }
                    
                    // Math.Max keeps a negative weaponPower from lowering the score below its
                    // base.
                    use1[j] = Mathf.Max(score, score + weaponPower);

                    // use2 holds only slots whose weapon can hit at the current battleRange.
                    if (battleRange >= weaponMinRange && battleRange <= weaponMaxRange)
                    {
                        use2[j] = Mathf.Max(score, score + weaponPower);
                    }
                }

                // The fallback skips the strength check and scores every matching slot 1. Since
                // the pick below uses a strict comparison, the lowest qualifying index wins.
                if (!haveWeapon)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        int jweaponId = GetWeaponId(isActor, j);

                        List<int> weaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(jweaponId));

                        if ((icost1Id > 0 && !weaponCost.Contains(cost1Id)) ||
                            (icost2Id > 0 && !weaponCost.Contains(cost2Id)) ||
                            icost3Id > 0 && !weaponCost.Contains(cost3Id))
                        {
                            continue;
                        }

                        haveWeapon = true;

                        use1[j] = 1;

                        if (battleRange >= BattleVaule.instance.GetWeaponMinRange(isActor, jweaponId) && battleRange <= BattleVaule.instance.GetWeaponMaxRange(isActor, jweaponId))
                        {
                            use2[j] = 1;
                        }
                    }
                }

                if (haveWeapon)
                {
                    int maxUse1 = 0;
                    // Strict > starting from 0 means ties keep the lowest index and a slot scoring
                    // 0 is never picked, leaving -1.
                    for (int j = 0; j < use1.Length; j++)
                    {
                        if (use1[j] > maxUse1)
                        {
                            maxUse1 = use1[j];
                            sortedAttackGongFa[gongFaId][1] = j;
                        }
                    }

                    int maxUse2 = 0;
                    for (int j = 0; j < use2.Length; j++)
                    {
                        if (use2[j] > maxUse2)
                        {
                            maxUse2 = use2[j];
                            sortedAttackGongFa[gongFaId][2] = j;
                        }
                    }

                    int jWeaponId = GetWeaponId(isActor, sortedAttackGongFa[gongFaId][1]);
                    int jminRange = BattleVaule.instance.GetWeaponMinRange(isActor, jWeaponId);
                    int jmaxRange = BattleVaule.instance.GetWeaponMaxRange(isActor, jWeaponId);

                    // Only one of canUseGongFa1 and canUseGongFa2 feeds the choice below, and
                    // canUseGongFa1 is preferred.
                    if (jWeaponId > 3)
                    {
                        canUseGongFa1.Add(gongFaId);
                    }
                    else
                    {
                        canUseGongFa2.Add(gongFaId);
                    }

                    // In range with its best overall slot.
                    if (battleRange >= jminRange && battleRange <= jmaxRange)
                    {
                        canUseGongFa3.Add(gongFaId);
                    }

                    if (IsDangerRange(isActor, jminRange, jmaxRange))
                    {
                        canUseGongFa4.Add(gongFaId);
                    }
                }
            }

            List<int> potentialAttack = new List<int>();

            // Any entry in canUseGongFa1 excludes all of canUseGongFa2.
            if (canUseGongFa1.Count > 0)
            {
                for (int i = 0; i < canUseGongFa1.Count; i++)
                {
                    potentialAttack.Add(canUseGongFa1[i]);
                }
            } else if (canUseGongFa2.Count > 0)
            {
                for (int i = 0; i < canUseGongFa2.Count; i++)
                {
                    potentialAttack.Add(canUseGongFa2[i]);
                }
            }

            int maxAttackValues = 0;
            
            if (potentialAttack.Count > 0)
            {
                for (int i = 0; i < potentialAttack.Count; i++)
                {
                    int gongFaId = potentialAttack[i];
                    // Example: base 80 in a danger range drops to 40, then a slot usable at the
                    // current range doubles it back to 80. Halving never goes below 1.
                    int defaultAttackValues = sortedAttackGongFa[gongFaId][0];
                    if (canUseGongFa4.Contains(gongFaId))
                    {
                        defaultAttackValues = Mathf.Max(defaultAttackValues / 2, 1);
                    }

                    if (sortedAttackGongFa[gongFaId][2] >= 0)
                    {
                        defaultAttackValues *= 2;
                    }

                    // Strict > means that among equal values the first in key order wins.
                    if (defaultAttackValues > maxAttackValues)
                    {
                        maxAttackValues = defaultAttackValues;
                        AI_ReadyGongFaId = gongFaId;
                    }
                }
            }
            
            if (AI_ReadyGongFaId != 0)
            {
                // AI_NeedCost collects every cost id that actorCost lacks or holds too little of
                // for the chosen gongfa.
                Dictionary<int, int> costNeedCost = GetGongFaNeedCost(isActor, AI_ReadyGongFaId);

                List<int> costNeedCostIds = new List<int>(costNeedCost.Keys);

                for (int i = 0; i < costNeedCostIds.Count; i++)
                {
                    int id = costNeedCostIds[i];
                    if (actorCost.ContainsKey(id) && actorCost[id] >= costNeedCost[id])
                    {
                        continue;
                    }

                    AI_NeedCost.Add(id);
                }

                int attackIndex = sortedAttackGongFa[AI_ReadyGongFaId][1];

                weaponId = GetWeaponId(isActor, attackIndex);
                minRange1 = BattleVaule.instance.GetWeaponMinRange(isActor, weaponId);
                maxRange1 = BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId);

                // Prefers the best overall slot when it is already in range. Otherwise, while the
                // attack wait is still short, it falls back to the best in-range slot.
                if (battleRange >= minRange1 && battleRange <= maxRange1)
                {
                    AI_NeedUseWeaponIndex = attackIndex;
                } else if (AI_WaitAttack < AI_MaxAttackWait * (40 - 20 * scoreValues / attackMaxPower) / attackMaxPower)
                {
                    // Index 2 was only set for an in-range weapon, and the range is checked again
                    // here before use.
                    int useIndex = sortedAttackGongFa[AI_ReadyGongFaId][2];
                    if (useIndex != -1)
                    {
                        int weaponId1 = GetWeaponId(isActor, sortedAttackGongFa[AI_ReadyGongFaId][2]);
                        if (battleRange >= BattleVaule.instance.GetWeaponMinRange(isActor, weaponId1) && battleRange <= BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId1))
                        {
                            AI_NeedUseWeaponIndex = useIndex;
                        }
                    }
                }

                // With no usable slot, switches to the in-range gongfa with the highest base
                // value. maxUse1 of 0 stands for none found.
                if (AI_NeedUseWeaponIndex == -1 && canUseGongFa3.Count > 0)
                {
                    int maxUse1 = 0;
                    int maxUse2 = 0;
                    for (int i = 0; i < canUseGongFa3.Count; i++)
                    {
                        int j = canUseGongFa3[i];
                        if (sortedAttackGongFa[j][0] > maxUse2)
                        {
                            maxUse2 = sortedAttackGongFa[j][0];
                            maxUse1 = j;
                        }
                    }

                    if (maxUse1 != 0)
                    {
                        AI_ReadyGongFaId = maxUse1;
                        AI_NeedUseWeaponIndex = sortedAttackGongFa[AI_ReadyGongFaId][1];
                    }
                }

                // Once the attack wait has run out, ChooseWeapon picks the slot instead.
                if (AI_NeedUseWeaponIndex == -1 && AI_WaitAttack <= 0)
                {
                    AI_NeedUseWeaponIndex = ChooseWeapon(isActor, true, false);
                }
            }
            else if (sortedAttackGongFaKeys.Count > 0)
            {
                // Gongfas exist but none qualified, so AI_SetDanger is called with 1.
                AI_SetDanger(isActor, 1);
            }
        }

        // No attack gongfa was chosen, so a plain weapon attack is planned and its weapon costs
        // become AI_NeedCost.
        if (AI_ReadyGongFaId == 0)
        {
            int emptyAttackIndex = ChooseWeapon(isActor, false, false);
            if (emptyAttackIndex >= 0)
            {
                AI_NeedUseWeaponIndex = emptyAttackIndex;
                weaponId = GetWeaponId(isActor, AI_NeedUseWeaponIndex);
                minRange1 = BattleVaule.instance.GetWeaponMinRange(isActor, weaponId);
                maxRange1 = BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId);
                AI_NeedCost = new List<int>(BattleVaule.instance.GetWeaponCost(weaponId));
                // While the attack wait is still short, the slot index is replaced by
                // ChooseWeapon(true, true). The range and cost stay those of the first pick.
                if (AI_WaitAttack < AI_MaxAttackWait * (60 - 20 * scoreValues / attackMaxPower) / attackMaxPower)
                {
                    AI_NeedUseWeaponIndex = ChooseWeapon(isActor, true, true);
                }
            }
            else
            {
                AI_NeedUseWeaponIndex = ChooseWeapon(isActor, true, true);
                weaponId = GetWeaponId(isActor, AI_NeedUseWeaponIndex);
                minRange1 = BattleVaule.instance.GetWeaponMinRange(isActor, weaponId);
                maxRange1 = BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId);
                AI_NeedCost = new List<int>(BattleVaule.instance.GetWeaponCost(weaponId));
            }
        }

        // The weapon is switched only when that slot's cooldown has run out.
        if (AI_NeedUseWeaponIndex != -1 && enemyWeaponCd[AI_NeedUseWeaponIndex] <= 0)
        {
            ChangeWeapon(isActor, AI_NeedUseWeaponIndex, true);
        }

        if (minRange1 != 0 && maxRange1 != 0)
        {
            if (needRange == battleRange)
            {
                // Aims for the middle of the weapon's range. Example: 30 to 70 gives 30 + 40 / 2 =
                // 50.
                needRange = minRange1 + (maxRange1 - minRange1) / 2;
            }
        }

        // While this fighter's own defense is active, nothing below runs this pass.
        if (enemyIsDefing)
        {
            return;
        }

        // The opponent is defending. Here the code only sets a position, and only for a cautious
        // fighter.
        if (DateFile.instance.enemyBorn >= 2 && actorIsDefing && (isDanger || AI_Danger >= 500 || AI_Calm > AI_Brave))
        {
            int defGongFaId = BattleVaule.instance.actorDefGongFa[0];
            // Columns 51 to 53 of the opponent's defensive gongfa decide whether it warrants
            // moving away.
            if (float.Parse(DateFile.instance.gongFaDate[defGongFaId][51]) > 0 || float.Parse(DateFile.instance.gongFaDate[defGongFaId][52]) > 0 || float.Parse(DateFile.instance.gongFaDate[defGongFaId][53]) > 0)
            {
                if (AI_Calm > AI_Brave && AI_Int > AI_Brave)
                {
                    int minDefRange = GetActorDefRange(!isActor);
                    if (minDefRange < 90)
                    {
                        // Example: minDefRange 40, defBaseDefScore 10 and AI_Calm 21 give 40 +
                        // max(10 - 7, 1) = 43.
                        AI_MoveToUnAttackRange = minDefRange + Mathf.Max((defBaseDefScore - AI_Calm / 3), 1);
                    }
                }
            }
        }
        else
        {
            // Shortens the gongfa wait when StrengthMax holds for the pending defensive or ready
            // attack gongfa.
            if (StrengthMax(isActor, AI_UseDefGongFaId > 0 ? AI_UseDefGongFaId : AI_ReadyGongFaId))
            {
                AI_WaitGongFa = Mathf.Max(0, AI_WaitGongFa - 1);
            }

            // Stays false unless the opponent's gongfa passes the checks below. When false, the
            // defensive choice resets to 0 afterwards.
            bool defGongFaHandled = false;

            if (DateFile.instance.enemyBorn >= 1 && actorUseGongFaId != 0)
            {
                if (int.Parse(DateFile.instance.gongFaDate[actorUseGongFaId][6]) == 1) //防御武功
                {
                    if (isDanger || AI_Danger >= 500 || AI_DangerGongFa.Contains(actorUseGongFaId))
                    {
                        defGongFaHandled = true;

                        // The opponent's remaining use time, capped at min(85 + AI_Int / 3, 95)
                        // percent of its maximum and divided by the opponent's use speed (floored
                        // at 0.01). Example: AI_Int 30 gives the 95 percent cap, and AI_Int 0
                        // gives 85 percent.
                        float maxDanger = Mathf.Min(actorUseGongFaTime,
                                                    actorUseGongFaMaxTime *
                                                    Mathf.Min(85 + AI_Int / 3, 95) / 100) /
                                          Mathf.Max(BattleVaule.instance.GetGongFaUseingSpeed(ActorId(!isActor)), 0.01f);
                        int useDefGongFaMoveRange = -1;

                        int gongFaMinRange = GetGongFaMinRange(!isActor, enemyWeaponId, actorUseGongFaId);
                        int gongFaMaxRange = GetGongFaMaxRange(!isActor, enemyWeaponId, actorUseGongFaId);

                        // A defensive move target is computed only when enemyBorn is 2 or more.
                        // Otherwise it stays -1.
                        if (DateFile.instance.enemyBorn >= 2)
                        {
                            // Same nearer-edge choice as in the heal section, but the margin
                            // shrinks with calm: defBaseDefScore 10 and AI_Calm 15 give a margin
                            // of 5.
                            int moveStartRange1 = gongFaMinRange > 20
                                ? Mathf.Max(gongFaMinRange - Mathf.Max(defBaseDefScore - AI_Calm / 3, 1), 20)
                                : 0;
                            int moveStartRange2 = gongFaMaxRange < 90
                                ? Mathf.Min(gongFaMaxRange + Mathf.Max(defBaseDefScore - AI_Calm / 3, 1), 90)
                                : 0;
            
                            if (moveStartRange1 != 0)
                            {
                                useDefGongFaMoveRange = moveStartRange2 == 0 || Mathf.Abs(battleRange - moveStartRange2) > Mathf.Abs(battleRange - moveStartRange1) ? moveStartRange1 : moveStartRange2;
                            } else if (moveStartRange2 != 0)
                            {
                                useDefGongFaMoveRange = moveStartRange1 == 0 || Mathf.Abs(battleRange - moveStartRange2) < Mathf.Abs(battleRange - moveStartRange1) ? moveStartRange2 : moveStartRange1;
                            }
                        }

                        // A choice is evaluated only while AI_UseDefGongFaId is 0. Once it is -1
                        // (decided on none) or an id, evaluation waits until the reset at the end
                        // of this block returns it to 0.
                        if (maxDanger > 0 && AI_UseDefGongFaId == 0)
                        {
                            int enemyMagicSpeed = BattleVaule.instance.GetMagicSpeed(isActor, actorId, true, 1);
                            int enemyStrengthSpeed = BattleVaule.instance.GetMagicSpeed(isActor, actorId, true, 0);

                            // Each term is 15000 minus a stored value, divided by a speed floored
                            // at 1. The division is done in integers before the result becomes
                            // float. Example: (15000 - 12000) / 300 = 10.
                            float magicNeedSpeed = (15000 - enemyStrength) / Mathf.Max(enemyMagicSpeed, 1);
                            float strengthNeedSpeed = (15000 - enemyMagic) / Mathf.Max(enemyStrengthSpeed, 1);

                            maxDanger = maxDanger - magicNeedSpeed - strengthNeedSpeed;

                            if (maxDanger > 0)
                            {
                                int defGongFaId = 0;
                                float defGongFaMinTime = 0;
                                int moveGongFaId = 0;
                                int moveGongFaDefRange = -1;
                                
                                float moveGongFaMinTime = 0;

                                if (hasDefGongFas)
                                {
                                    // Returns a defensive gongfa id, and only a positive value is
                                    // taken as a choice.
                                    int gongFaScore = GetDefGongFaScore(isActor,
                                                                        BattleVaule.instance.SetGongFaSpDamage(
                                                                            ActorId(!isActor),
                                                                            actorUseGongFaId), actorUseGongFaId, maxDanger, 0, true);

                                    if (gongFaScore > 0)
                                    {
                                        defGongFaId = gongFaScore;
                                        // Its time cost is its maximum use time divided by this
                                        // fighter's use speed, floored at 0.01.
                                        defGongFaMinTime = BattleVaule.instance.GetGongFaMaxUseTime(gongFaScore) /
                                                           Mathf.Max(BattleVaule.instance.GetGongFaUseingSpeed(actorId), 0.01f);

                                        if (float.Parse(DateFile.instance.gongFaDate[gongFaScore][51]) > 0 ||
                                            float.Parse(DateFile.instance.gongFaDate[gongFaScore][52]) > 0 ||
                                            float.Parse(DateFile.instance.gongFaDate[gongFaScore][53]) > 0)
                                        {
                                            // Example: column 55 of 600 gives 20 + (60 - 20) / 2 =
                                            // 40.
                                            moveGongFaDefRange =
                                                20 + (int.Parse(DateFile.instance.gongFaDate[gongFaScore][55]) / 10 - 20) / 2;
                                        }
                                    }
                                }

                                if (hasMoveGongFas && useDefGongFaMoveRange != -1)
                                {
                                    int moveGongFaMoveId = GetMoveGongFa(isActor,
                                                                         useDefGongFaMoveRange, 0, maxDanger, true);

                                    if (moveGongFaMoveId > 0)
                                    {
                                        int gongFaMoveSpeed = BattleVaule.instance.GetMoveSpeed(isActor, actorId, true, true, moveGongFaMoveId);
                                        int gongFaMoveRange = BattleVaule.instance.GetMoveRange(isActor, actorId, true, true, moveGongFaMoveId);

                                        // Steps needed, rounded up. Example: a distance of 20 with
                                        // a move range of 6 gives ceil(3.33) = 4.
                                        int gongFaMoveNum = Mathf.CeilToInt(Mathf.Abs(battleRange - useDefGongFaMoveRange) / (float) Mathf.Max(gongFaMoveRange, 1));
                                        float gongFaMoveSpeed1 = Mathf.Max(maxMoveTime / Mathf.Max(gongFaMoveSpeed, 1), 1);

                                        float moveUseingSpeed = BattleVaule.instance.GetGongFaMaxUseTime(moveGongFaMoveId) / Mathf.Max(BattleVaule.instance.GetGongFaUseingSpeed(actorId), 0.01f);

                                        moveGongFaId = moveGongFaMoveId;
                                        // Total time is the gongfa's use time plus steps times the
                                        // per-step time, which is floored at 1.
                                        moveGongFaMinTime = moveUseingSpeed + gongFaMoveNum * gongFaMoveSpeed1;
                                    }
                                }

                                //只执行一个动作
                                if (defGongFaId != 0 && moveGongFaId != 0)
                                {
                                    // A fighter with more AI_Int + AI_Calm than AI_Will + AI_Brave
                                    // keeps the move, and ties keep the defense.
                                    if (AI_Int + AI_Calm > AI_Will + AI_Brave)
                                    {
                                        defGongFaId = 0;
                                    }
                                    else
                                    {
                                        moveGongFaId = 0;
                                    }
                                }

                                // A chosen defense uses its own move range (possibly -1, which
                                // leaves the target unchanged). Otherwise the edge target computed
                                // above applies.
                                int runMoveDefRange = useDefGongFaMoveRange;

                                if (defGongFaId != 0)
                                {
                                    AI_UseDefGongFaId = defGongFaId;
                                    AI_UseDefGongFaTime = defGongFaMinTime;
                                    runMoveDefRange = moveGongFaDefRange;
                                }
                                else if (moveGongFaId != 0)
                                {
                                    AI_UseDefGongFaId = moveGongFaId;
                                    AI_UseDefGongFaTime = moveGongFaMinTime;
                                }
                                else
                                {
                                    // -1 records that no defense fits, which blocks re-evaluation
                                    // while the opponent's gongfa continues.
                                    AI_UseDefGongFaId = -1;
                                    AI_UseDefGongFaTime = 0;
                                }

                                if (runMoveDefRange != -1)
                                {
                                    AI_MoveToDefRange = runMoveDefRange;
                                }
                            }
                            else
                            {
                                AI_UseDefGongFaId = -1;
                                AI_UseDefGongFaTime = 0;
                            }
                        }
                        else if (battleRange > gongFaMaxRange || battleRange < gongFaMinRange)
                        {
                            // Out of the opponent's reach, the decision is dropped to -1.
                            AI_UseDefGongFaId = -1;
                            AI_UseDefGongFaTime = 0;
                        }
                        else
                        {
                            if (AI_UseDefGongFaId > 0)
                            {
                                // Fires only inside a window just above the planned time. Example:
                                // AI_UseDefGongFaTime 10 fires when maxDanger is more than 10 and
                                // at most 12.
                                if (maxDanger <= AI_UseDefGongFaTime * 120 / 100 && maxDanger > AI_UseDefGongFaTime && GongFaCanUse(isActor, AI_UseDefGongFaId, actorCost))
                                {
                                    SetAIUseGongFa(isActor, AI_UseDefGongFaId, AI_MoveToDefRange);
                                    return;
                                }
                            } else if (useDefGongFaMoveRange != -1 && AI_MoveToDefRange == -1)
                            {
                                // Sets the edge target only when no defensive target exists yet.
                                AI_MoveToDefRange = useDefGongFaMoveRange;
                            }
                        }
                    }
                }
            }

            if (!defGongFaHandled)
            {
                // Returns the choice to 0 so the next qualifying gongfa from the opponent is
                // evaluated fresh.
                AI_UseDefGongFaId = 0;
                AI_UseDefGongFaTime = 0;
            }

            if (AI_UseDefGongFaId <= 0)
            {
                // Column 40 of the ready gongfa, compared below with the count of enemyMoveCosts.
                int gongFaAttackSame = int.Parse(DateFile.instance.gongFaDate[AI_ReadyGongFaId][40]);

                // Example: AI_MaxGongFaWait 100, attackMaxPower 100 and scoreValues 50 give a
                // threshold of 50. Once the wait drops below it and enemyMoveCosts holds fewer
                // than gongFaAttackSame entries, a movement gongfa toward needRange is used first.
                if (AI_WaitGongFa < AI_MaxGongFaWait * (60 - 20 * scoreValues / attackMaxPower) / attackMaxPower && BattleVaule.instance.enemyMoveCosts.Count < gongFaAttackSame)
                {
                    int moveGongFaId = GetMoveGongFa(isActor, needRange, gongFaAttackSame);
                    if (moveGongFaId != 0)
                    {
                        SetAIUseGongFa(isActor, moveGongFaId, needRange);
                        return;
                    }
                }

                if (AI_ReadyGongFaId != 0)
                {
                    // This threshold uses "+", so it rises with danger. With the same example
                    // values it is 90, letting an affordable ready gongfa fire sooner.
                    if (AI_WaitGongFa < AI_MaxGongFaWait * (80 + 20 * scoreValues / attackMaxPower) / attackMaxPower &&
                        GongFaCanUse(isActor, AI_ReadyGongFaId, actorCost))
                    {
                        SetAIUseGongFa(isActor, AI_ReadyGongFaId, needRange, true);
                        return;
                    }
                }

                // Once the gongfa wait is fully spent, any affordable attack gongfa with the
                // highest base value is used.
                if (AI_WaitGongFa <= 0)
                {
                    List<int> canUseGongFa = new List<int>();
                    for (int i = 0; i < sortedAttackGongFaKeys.Count; i++)
                    {
                        int gongFaId = sortedAttackGongFaKeys[i];
                        if (GongFaCanUse(isActor, gongFaId, actorCost))
                        {
                            canUseGongFa.Add(gongFaId);
                        }
                    }

                    if (canUseGongFa.Count > 0)
                    {
                        int maxUse1 = 0;
                        int maxUse2 = 0;
                        for (int i = 0; i < canUseGongFa.Count; i++)
                        {
                            int j = canUseGongFa[i];
                            if (sortedAttackGongFa[j][0] > maxUse2)
                            {
                                maxUse2 = sortedAttackGongFa[j][0];
                                maxUse1 = j;
                            }
                        }

                        if (maxUse1 > 0)
                        {
                            SetAIUseGongFa(isActor, maxUse1, needRange, true);
                            return;
                        }
                    }
                }
            }
        }
            
        // Stores the target in enemyNeedRange. The returned flag gates all movement below.
        bool needMoveToBadXiaoGuo = SetNeedRange(isActor, needRange);
        
        bool needMove = false;
        if (needMoveToBadXiaoGuo && enemyNeedRange != battleRange)
        {
            // A movement gongfa is considered only once enemyMoveTime reaches 5400.
            if (enemyMoveTime >= 5400)
            {
                if (isMoveToDefRange || ((battleRange > enemyNeedRange + 5 || battleRange < enemyNeedRange - 5) && AI_WaitAttack < AI_MaxAttackWait * (60 - 20 * scoreValues / attackMaxPower) / attackMaxPower))
                {
                    int moveGongFaId = GetMoveGongFa(isActor, enemyNeedRange);
                    if (moveGongFaId != 0)
                    {
                        SetAIUseGongFa(isActor, moveGongFaId, enemyNeedRange);
                        return;
                    }
                }
            }

            // A tolerance of 5: with enemyNeedRange 50, battleRange 56 counts as needing to move
            // but 55 does not.
            if (battleRange > enemyNeedRange + 5 || battleRange < enemyNeedRange - 5)
            {
                needMove = true;
            }
        }

        if (needMove || AI_NeedCost.Count > 0)
        {
            // Counts the attack wait down while the fighter is still moving into place or short of
            // costs.
            AI_WaitAttack = Mathf.Max(0, AI_WaitAttack - 1);
        }

        if (AI_ReadyGongFaId != 0)
        {
            if (AI_WaitAttack <= 0 && AI_WaitGongFa <= 0)
            {
                // When both waits are spent with a gongfa ready, both refill to their maximums,
                // starting a new cycle.
                AI_WaitAttack = AI_MaxAttackWait;
                AI_WaitGongFa = AI_MaxGongFaWait;

                if (AI_Danger < 500)
                {
                    // Raises danger only when it is below 500.
                    AI_SetDanger(isActor, defBaseDetackScore);
                }

                AI_SetBadGongFa(isActor, AI_ReadyGongFaId, defBaseDefScore);
            }
        }
    }
}
