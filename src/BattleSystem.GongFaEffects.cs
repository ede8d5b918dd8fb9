/*
 * Resolves the special effects of equipped gongfa during a battle: it rolls whether an effect
 * triggers, applies it, and pops up a floating state label. DefGongfaEffect handles defender
 * effects. It looks up the defender's active effect id and checks it in three independent
 * switches, keyed by defTyp, reAttack and deAttack, each calling GetGongFaDefEffect for the roll
 * and then the shared battle helpers. GetGongFaDefEffect and GetGongFaFEffect read trigger odds
 * and thresholds from DateFile.instance.gongFaFPowerDate and call ShowBattleState. ShowBattleState
 * places a label in a free holder, animates it with DOTween and schedules HideBattleState to
 * destroy it. DefEffect and AttackEffect run these checks at set moments, and GongFaFHeal lowers a
 * chosen injury.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// 战斗系统，战斗场景脚本
/// </summary>
public partial class BattleSystem : MonoBehaviour
{
    // 防御功法触发效果
    private void DefGongfaEffect(bool isActor, int defActorId, int attackerId, int defTyp = 0, bool reAttack = false, bool deAttack = false)
    {
        // The effect belongs to the defending side, so the side flag is inverted: isActor
        // describes the attacker here. Throughout the method, calls made with isActor act on the
        // attacker and calls made with !isActor act on the defender. Zero means no defence effect
        // is active, so nothing below runs.
        int effectId = NowDefEffectId(!isActor, defActorId);
        if (effectId == 0)
        {
            return;
        }
        // The three blocks are independent, so one call can fire a defTyp effect, a reAttack
        // effect and a deAttack effect from the same id if the flags allow. Each case still needs
        // its own roll in GetGongFaDefEffect, which may show the popup itself.
        if (defTyp != 0)
        {
            switch (effectId)
            {
                case 203:
                    // Only defence type 1 triggers this case; the attacker loses the move cost at
                    // index 0.
                    if (defTyp == 1 && GetGongFaDefEffect(203, !isActor, defActorId))
                    {
                        RemoveMoveCost(isActor, 0, true);
                    }
                    break;
                case 5203:
                    if (defTyp == 1 && GetGongFaDefEffect(5203, !isActor, defActorId))
                    {
                        ChangeMoveCost(isActor, 1, 50, true);
                    }
                    break;
                case 213:
                    // Type 3 defences give the defender one random cost icon here, while 5213
                    // below removes one from the attacker instead.
                    if (defTyp == 3 && GetGongFaDefEffect(213, !isActor, defActorId))
                    {
                        RandAddCostIcon(!isActor, 1);
                    }
                    break;
                case 5213:
                    if (defTyp == 3 && GetGongFaDefEffect(5213, !isActor, defActorId))
                    {
                        RandRemoveCostIcon(isActor, 1);
                    }
                    break;
                case 218:
                    // Unlike most cases in this switch, 218 and 5218 ignore the defTyp value and
                    // fire for any nonzero type.
                    if (GetGongFaDefEffect(218, !isActor, defActorId))
                    {
                        RandRemoveBattleState(defActorId, 2, 1);
                    }
                    break;
                case 5218:
                    if (GetGongFaDefEffect(5218, !isActor, defActorId))
                    {
                        RandRemoveBattleState(attackerId, 1, 1);
                    }
                    break;
                case 230:
                    if (defTyp == 2 && GetGongFaDefEffect(230, !isActor, defActorId))
                    {
                        // Collects the indices of the defender's body parts whose damage is above
                        // zero, then lowers one random part by one point. If no part is damaged
                        // nothing changes and no popup is shown.
                        List<int> battlerNoDamagePart = new List<int>();
                        for (int i = 0; i < battlerDamagePart[defActorId].Length; i++)
                        {
                            if (battlerDamagePart[defActorId][i] > 0)
                            {
                                battlerNoDamagePart.Add(i);
                            }
                        }
                        if (battlerNoDamagePart.Count > 0)
                        {
                            ChangeDamagePart(!isActor, defActorId, battlerNoDamagePart[Random.Range(0, battlerNoDamagePart.Count)], -1);
                            ShowBattleState(230, !isActor);
                        }
                    }
                    break;
                case 5230:
                    if (defTyp == 2 && GetGongFaDefEffect(5230, !isActor, defActorId))
                    {
                        List<int> battlerHasDamagePart = new List<int>();
                        for (int i = 0; i < battlerDamagePart[attackerId].Length; i++)
                        {
                            // A part qualifies only while it is below the cap from
                            // GetMaxDamagePart, so the added point never pushes one of the
                            // attacker's parts past that cap.
                            if (battlerDamagePart[attackerId][i] < BattleVaule.instance.GetMaxDamagePart(attackerId))
                            {
                                battlerHasDamagePart.Add(i);
                            }
                        }
                        if (battlerHasDamagePart.Count > 0)
                        {
                            ChangeDamagePart(isActor, attackerId, battlerHasDamagePart[Random.Range(0, battlerHasDamagePart.Count)], 1);
                            ShowBattleState(5230, !isActor);
                        }
                    }
                    break;
                case 236:
                    if (defTyp == 1 && GetGongFaDefEffect(236, !isActor, defActorId))
                    {
                        // The ternary picks the defender's list: with isActor true the attacker is
                        // the actor, so the enemy list is read. A new cost of 100 is added only
                        // while that list holds fewer than three entries, e.g. two entries become
                        // three, three stay three.
                        int moveCostCount = isActor ? BattleVaule.instance.enemyMoveCosts.Count : BattleVaule.instance.actorMoveCosts.Count;
                        if (moveCostCount < 3)
                        {
                            AddMoveCost(!isActor, 0, 100);
                            ShowBattleState(236, !isActor);
                        }
                    }
                    break;
                case 5236:
                    if (defTyp == 1 && GetGongFaDefEffect(5236, !isActor, defActorId))
                    {
                        // apply stays false when the defender has no move costs, so the popup
                        // appears only if at least one entry had defBaseDefScore added to its
                        // element 1.
                        bool apply = false;
                        if (isActor)
                        {
                            for (int i = 0; i < BattleVaule.instance.enemyMoveCosts.Count; i++)
                            {
                                apply = true;
                                BattleVaule.instance.enemyMoveCosts[i][1] += defBaseDefScore;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < BattleVaule.instance.actorMoveCosts.Count; i++)
                            {
                                apply = true;
                                BattleVaule.instance.actorMoveCosts[i][1] += defBaseDefScore;
                            }
                        }
                        if (apply)
                        {
                            ShowBattleState(5236, !isActor);
                        }
                    }
                    break;
                case 249:
                    if (defTyp == 2 && GetGongFaDefEffect(249, !isActor, defActorId))
                    {
                        // Copies the attacker's action cost dictionary so the value read by key
                        // stays available. The random key's value is given to the defender first,
                        // and only then is that key removed from the attacker.
                        SortedDictionary<int, int> actorCosts = isActor ? new SortedDictionary<int, int>(actorActionCost) : new SortedDictionary<int, int>(enemyActionCost);
                        if (actorCosts.Count > 0)
                        {
                            List<int> actionCostsId = new List<int>(actorCosts.Keys);
                            int index = actionCostsId[Random.Range(0, actionCostsId.Count)];
                            AddActionCostIcon(!isActor, actorCosts[index]);
                            RemoveActionCostIcon(isActor, new List<int> { index });
                            ShowBattleState(249, !isActor);
                        }
                    }
                    break;
                case 5249:
                    if (defTyp == 2 && GetGongFaDefEffect(5249, !isActor, defActorId))
                    {
                        // Requires the attacker to have at least one move cost so that removing
                        // index 0 has something to remove; the defender receives a fresh cost of
                        // 100 in exchange.
                        if ((isActor && BattleVaule.instance.actorMoveCosts.Count > 0) || (!isActor && BattleVaule.instance.enemyMoveCosts.Count > 0))
                        {
                            AddMoveCost(!isActor, 0, 100);
                            RemoveMoveCost(isActor, 0, true);
                            ShowBattleState(5249, !isActor);
                        }
                    }
                    break;
                case 258:
                    if (defTyp == 2 && GetGongFaDefEffect(258, !isActor, defActorId))
                    {
                        AddActionCostIcon(isActor, maxDoOtherTime);
                    }
                    break;
                case 5258:
                    if (defTyp == 2 && GetGongFaDefEffect(5258, !isActor, defActorId))
                    {
                        AddMoveCost(isActor, 0, defBaseDetackScore);
                    }
                    break;
                case 292:
                    if (defTyp == 2 && GetGongFaDefEffect(292, !isActor, defActorId))
                    {
                        // Reads the defender's own value, enemyBugSize when the attacker is the
                        // actor. That many points are taken off one random damaged part, e.g. a
                        // value of 3 lowers a part at 5 to 2. A value of zero skips the effect.
                        int effectValue = isActor ? enemyBugSize : actorBugSize;
                        if (effectValue > 0)
                        {
                            List<int> battlerHasDamagePart = new List<int>();
                            for (int i = 0; i < battlerDamagePart[defActorId].Length; i++)
                            {
                                if (battlerDamagePart[defActorId][i] > 0)
                                {
                                    battlerHasDamagePart.Add(i);
                                }
                            }
                            if (battlerHasDamagePart.Count > 0)
                            {
                                ChangeDamagePart(!isActor, defActorId, battlerHasDamagePart[Random.Range(0, battlerHasDamagePart.Count)], -effectValue);
                                ShowBattleState(292, !isActor);
                            }
                        }
                    }
                    break;
                case 5292:
                    if (defTyp == 2 && GetGongFaDefEffect(5292, !isActor, defActorId))
                    {
                        int effectValue = isActor ? enemyBugSize : actorBugSize;
                        if (effectValue > 0)
                        {
                            List<int> battlerQiHasDamagePart = new List<int>();
                            // Same pattern as 292 but over the qi damage parts; defActorId is
                            // passed twice to ChangeQiDamagePart.
                            for (int i = 0; i < battlerQiDamagePart[defActorId].Length; i++)
                            {
                                if (battlerQiDamagePart[defActorId][i] > 0)
                                {
                                    battlerQiHasDamagePart.Add(i);
                                }
                            }
                            if (battlerQiHasDamagePart.Count > 0)
                            {
                                ChangeQiDamagePart(!isActor, defActorId, defActorId, battlerQiHasDamagePart[Random.Range(0, battlerQiHasDamagePart.Count)], -effectValue);
                                ShowBattleState(5292, !isActor);
                            }
                        }
                    }
                    break;
                case 293:
                    if (defTyp == 3 && GetGongFaDefEffect(293, !isActor, defActorId))
                    {
                        // Poison strength is a random 20 to 79 (integer Random.Range excludes 80)
                        // plus six times entry 3 of the defender's gongfa sp array for the
                        // defender's side. For example, an entry of 5 gives 50 to 109. Only the
                        // third argument differs between 293 and 5293.
                        SetPoisonDamage(isActor, attackerId, 5, Random.Range(20, 80) + (isActor ? enemyGongFaSp[defActorId][3] * 6 : actorGongFaSp[defActorId][3] * 6));
                    }
                    break;
                case 5293:
                    if (defTyp == 3 && GetGongFaDefEffect(5293, !isActor, defActorId))
                    {
                        SetPoisonDamage(isActor, attackerId, 4, Random.Range(20, 80) + (isActor ? enemyGongFaSp[defActorId][3] * 6 : actorGongFaSp[defActorId][3] * 6));
                    }
                    break;
                case 299:
                    if (defTyp == 2 && GetGongFaDefEffect(299, !isActor, defActorId))
                    {
                        ChangeActorSp(isActor, 2, -1);
                    }
                    break;
                case 5299:
                    if (defTyp == 2 && GetGongFaDefEffect(5299, !isActor, defActorId))
                    {
                        ChangeActorSp(isActor, 0, -1);
                    }
                    break;
                case 304:
                    if (defTyp == 1 && GetGongFaDefEffect(304, !isActor, defActorId))
                    {
                        // Takes the defender's attack time (enemyAttackTime when the attacker is
                        // the actor) and passes half of it for the defender, e.g. 2.0 becomes 1.0.
                        float actorTime = isActor ? enemyAttackTime : actorAttackTime;
                        ChangeAttackTime(!isActor, actorTime * 50f / 100f);
                    }
                    break;
                case 5304:
                    if (defTyp == 1 && GetGongFaDefEffect(5304, !isActor, defActorId))
                    {
                        AddMoveCost(!isActor, 0, 100);
                    }
                    break;
            }
        }
        // Counterattack effects: only the id and the roll matter here, and defTyp is not checked.
        if (reAttack)
        {
            switch (effectId)
            {
                case 202:
                    if (GetGongFaDefEffect(202, !isActor, defActorId))
                    {
                        // Element 1 holds the maximum and element 0 the current value. Multiplying
                        // before dividing keeps integer precision: max 1000, defBaseDefScore 10
                        // and attackMaxPower 100 restore 100, and the clamp keeps the result
                        // between 0 and 1000.
                        int maxDpValue = battlerDpValue[defActorId][1];
                        battlerDpValue[defActorId][0] = Mathf.Clamp(battlerDpValue[defActorId][0] + (maxDpValue * defBaseDefScore / attackMaxPower), 0, maxDpValue);
                        UpdateDpBar(!isActor, defActorId);
                    }
                    break;
                case 5202:
                    if (GetGongFaDefEffect(5202, !isActor, defActorId))
                    {
                        int maxDpValue = battlerDpValue[attackerId][1];
                        // Mirror of 202: the same amount is taken from the attacker's current
                        // value instead, clamped at zero.
                        battlerDpValue[attackerId][0] = Mathf.Clamp(battlerDpValue[attackerId][0] - (maxDpValue * defBaseDefScore / attackMaxPower), 0, maxDpValue);
                        UpdateDpBar(isActor, attackerId);
                    }
                    break;
                case 223:
                    if (GetGongFaDefEffect(223, !isActor, defActorId))
                    {
                        ReChangeBattleState(defActorId, 2, 1);
                    }
                    break;
                case 5223:
                    if (GetGongFaDefEffect(5223, !isActor, defActorId))
                    {
                        ReChangeBattleState(attackerId, 1, 1);
                    }
                    break;
                case 234:
                    if (GetGongFaDefEffect(234, !isActor, defActorId))
                    {
                        // Subtracting the full maxStrength empties the attacker's strength
                        // whatever its current value; 5234 does the same with maxMagic.
                        UpdateStrength(isActor, -maxStrength);
                    }
                    break;
                case 5234:
                    if (GetGongFaDefEffect(5234, !isActor, defActorId))
                    {
                        UpdateMagic(isActor, -maxMagic);
                    }
                    break;
                case 256:
                    if (GetGongFaDefEffect(256, !isActor, defActorId))
                    {
                        // The 256, 281 and 285 families place a type 2 state with power 100 on the
                        // attacker, using their own state ids.
                        AddBattleState(attackerId, 2, 500256, 100);
                    }
                    break;
                case 5256:
                    if (GetGongFaDefEffect(5256, !isActor, defActorId))
                    {
                        AddBattleState(attackerId, 2, 505256, 100);
                    }
                    break;
                case 281:
                    if (GetGongFaDefEffect(281, !isActor, defActorId))
                    {
                        AddBattleState(attackerId, 2, 500281, 100);
                    }
                    break;
                case 5281:
                    if (GetGongFaDefEffect(5281, !isActor, defActorId))
                    {
                        AddBattleState(attackerId, 2, 505281, 100);
                    }
                    break;
                case 295:
                    if (GetGongFaDefEffect(295, !isActor, defActorId))
                    {
                        // The mian qi change uses an integer roll from maxGongFaPower up to but
                        // not including maxHealPower.
                        ActorMenu.instance.ChangeMianQi(attackerId, Random.Range(maxGongFaPower, maxHealPower), 5);
                        // The state power grows with the attacker's maximum HP and uses integer
                        // division, so MaxHp 300 with defBaseDefScore 10 gives 100 + 30 = 130;
                        // 5295 uses MaxSp the same way.
                        AddBattleState(attackerId, 2, 500295, 100 + ActorMenu.instance.MaxHp(attackerId) / defBaseDefScore);
                    }
                    break;
                case 5295:
                    if (GetGongFaDefEffect(5295, !isActor, defActorId))
                    {
                        ActorMenu.instance.ChangeMianQi(attackerId, Random.Range(maxGongFaPower, maxHealPower), 5);
                        AddBattleState(attackerId, 2, 505295, 100 + ActorMenu.instance.MaxSp(attackerId) / defBaseDefScore);
                    }
                    break;
                case 298:
                    if (GetGongFaDefEffect(298, !isActor, defActorId))
                    {
                        // Moves a fixed 1500 magic from the attacker to the defender. The two
                        // UpdateMagic calls do not depend on how much the attacker actually had;
                        // 5298 does the same with strength.
                        int changeValue = 1500;
                        UpdateMagic(isActor, -changeValue);
                        UpdateMagic(!isActor, changeValue);
                    }
                    break;
                case 5298:
                    if (GetGongFaDefEffect(5298, !isActor, defActorId))
                    {
                        int changeValue = 1500;
                        UpdateStrength(isActor, -changeValue);
                        UpdateStrength(!isActor, changeValue);
                    }
                    break;
            }
        }
        // deAttack effects are also checked without regard to defTyp.
        if (deAttack)
        {
            switch (effectId)
            {
                case 205:
                    if (GetGongFaDefEffect(205, !isActor, defActorId))
                    {
                        List<int> battlerHasDamagePart = new List<int>();
                        for (int i = 0; i < battlerDamagePart[defActorId].Length; i++)
                        {
                            if (battlerDamagePart[defActorId][i] > 0)
                            {
                                battlerHasDamagePart.Add(i);
                            }
                        }
                        if (battlerHasDamagePart.Count > 0)
                        {
                            ChangeDamagePart(!isActor, defActorId, battlerHasDamagePart[Random.Range(0, battlerHasDamagePart.Count)], -1);
                            ShowBattleState(205, !isActor);
                        }
                    }
                    break;
                case 5205:
                    if (GetGongFaDefEffect(5205, !isActor, defActorId))
                    {
                        List<int> battlerNoDamagePart = new List<int>();
                        for (int i = 0; i < battlerDamagePart[attackerId].Length; i++)
                        {
                            if (battlerDamagePart[attackerId][i] < BattleVaule.instance.GetMaxDamagePart(attackerId))
                            {
                                battlerNoDamagePart.Add(i);
                            }
                        }
                        if (battlerNoDamagePart.Count > 0)
                        {
                            ChangeDamagePart(isActor, attackerId, battlerNoDamagePart[Random.Range(0, battlerNoDamagePart.Count)], 1);
                            ShowBattleState(5205, !isActor);
                        }
                    }
                    break;
                case 285:
                    if (GetGongFaDefEffect(285, !isActor, defActorId))
                    {
                        AddBattleState(attackerId, 2, 500285, 100);
                    }
                    break;
                case 5285:
                    if (GetGongFaDefEffect(5285, !isActor, defActorId))
                    {
                        // Same poison formula as 293, but with 0 as the third argument.
                        SetPoisonDamage(isActor, attackerId, 0, Random.Range(20, 80) + (isActor ? enemyGongFaSp[defActorId][3] * 6 : actorGongFaSp[defActorId][3] * 6));
                    }
                    break;
                case 289:
                    if (GetGongFaDefEffect(289, !isActor, defActorId))
                    {
                        RandRemoveCostIcon(isActor, 1);
                    }
                    break;
                case 5289:
                    if (GetGongFaDefEffect(5289, !isActor, defActorId))
                    {
                        RemoveMoveCost(isActor, 0, true);
                    }
                    break;
                case 305:
                    if (GetGongFaDefEffect(305, !isActor, defActorId))
                    {
                        // 305 and 5305 add their state to the defender itself with type 1, whereas
                        // the other state effects in this method target the attacker with type 2.
                        AddBattleState(defActorId, 1, 500305, 100);
                    }
                    break;
                case 5305:
                    if (GetGongFaDefEffect(5305, !isActor, defActorId))
                    {
                        AddBattleState(defActorId, 1, 505305, 100);
                    }
                    break;
            }
        }
    }

    // 对应ID功法有进行特效触发
    public bool GetGongFaDefEffect(int effectId, bool isActor, int actorId, int addObbs = 0)
    {
        // Column 4 is the trigger chance in percent, and values of 100 or more skip the roll.
        // Otherwise Random.Range(0, 100) returns 0 to 99, so a chance of 30 with addObbs 10
        // succeeds on rolls 0 to 39, which is 40 percent.
        int extraEffectProbability = int.Parse(DateFile.instance.gongFaFPowerDate[effectId][4]);
        if (extraEffectProbability >= 100 || Random.Range(0, 100) < extraEffectProbability + addObbs)
        {
            // Column 7, when positive, is a minimum on HP or SP scaled by battleLoseTyp. With HP
            // 50 of 200 and battleLoseTyp 100, nowHp is 25. The effect is refused only when both
            // the HP and SP figures fall below the minimum.
            int extraEffectHpMin = int.Parse(DateFile.instance.gongFaFPowerDate[effectId][7]);
            if (extraEffectHpMin > 0)
            {
                int nowHp = ActorMenu.instance.Hp(actorId, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxHp(actorId);
                int nowSp = ActorMenu.instance.Sp(actorId, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxSp(actorId);
                if (nowHp < extraEffectHpMin && nowSp < extraEffectHpMin)
                {
                    return false;
                }
            }
            // Column 6 equal to 1 asks for a popup. Column 5 equal to 0 shows it on the given
            // side, and any other value shows it on the opposite side.
            if (DateFile.instance.gongFaFPowerDate.ContainsKey(effectId) && int.Parse(DateFile.instance.gongFaFPowerDate[effectId][6]) == 1)
            {
                ShowBattleState(effectId, int.Parse(DateFile.instance.gongFaFPowerDate[effectId][5]) == 0 ? isActor : !isActor);
            }
            return true;
        }
        return false;
    }

    // 对应ID功法战斗内持有有进行特效触发
    public bool GetGongFaFEffect(int effectId, bool isActor, int actorId, int addObbs = 0)
    {
        // Only the fighter currently active for that side can trigger held effects.
        if (actorId != ActorId(isActor, false))
        {
            return false;
        }
        int extraEffectProbability = int.Parse(DateFile.instance.gongFaFPowerDate[effectId][4]);
        if (extraEffectProbability >= 100 || Random.Range(0, 100) < extraEffectProbability + addObbs)
        {
            // Column 3 chooses the source. Type 4 means the effect must be listed in the side's
            // actorOtherEffect or enemyOtherEffect; any other value is used as the key into the
            // equipped gongfa dictionary. The HP/SP minimum is applied only on the type 4 path.
            int extraEffectType = int.Parse(DateFile.instance.gongFaFPowerDate[effectId][3]);
            if (extraEffectType == 4)
            {
                int extraEffectHpMin = int.Parse(DateFile.instance.gongFaFPowerDate[effectId][7]);
                if (extraEffectHpMin > 0)
                {
                    int nowHp = ActorMenu.instance.Hp(actorId, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxHp(actorId);
                    int nowSp = ActorMenu.instance.Sp(actorId, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxSp(actorId);
                    if (nowHp < extraEffectHpMin && nowSp < extraEffectHpMin)
                    {
                        return false;
                    }
                }
                if (isActor)
                {
                    // If the roll succeeds but the id is not in the list, execution falls through
                    // to the final return false.
                    if (actorOtherEffect.Contains(effectId))
                    {
                        if (DateFile.instance.gongFaFPowerDate.ContainsKey(effectId) && int.Parse(DateFile.instance.gongFaFPowerDate[effectId][6]) == 1)
                        {
                            ShowBattleState(effectId, int.Parse(DateFile.instance.gongFaFPowerDate[effectId][5]) == 0 ? isActor : !isActor);
                        }
                        return true;
                    }
                }
                else
                {
                    if (enemyOtherEffect.Contains(effectId))
                    {
                        if (DateFile.instance.gongFaFPowerDate.ContainsKey(effectId) && int.Parse(DateFile.instance.gongFaFPowerDate[effectId][6]) == 1)
                        {
                            ShowBattleState(effectId, int.Parse(DateFile.instance.gongFaFPowerDate[effectId][5]) == 0 ? isActor : !isActor);
                        }
                        return true;
                    }
                }
            }
            else
            {
                // Works on a copy of the equipped gongfa dictionary; the entry for extraEffectType
                // must exist or the indexer throws.
                Dictionary<int, int[]> equipFaList = new Dictionary<int, int[]>(DateFile.instance.GetActorEquipGongFa(actorId));
                for (int i = 0; i < equipFaList[extraEffectType].Length; i++)
                {
                    int gongFaId = equipFaList[extraEffectType][i];
                    // A slot qualifies only if it is filled (id above zero) and its F level is at
                    // least 5.
                    if (gongFaId > 0 && DateFile.instance.GetGongFaFLevel(actorId, gongFaId, false) >= 5)
                    {
                        int curFTyp = DateFile.instance.GetGongFaFTyp(actorId, gongFaId);
                        // F type 2 is skipped. For the other types the effect id comes from
                        // gongFaDate column 103 plus the type, so type 0 reads column 103 and type
                        // 1 reads column 104. The first matching slot returns true; no match
                        // returns false.
                        if (curFTyp != 2)
                        {
                            int curFId = int.Parse(DateFile.instance.gongFaDate[gongFaId][103 + curFTyp]);
                            if (curFId == effectId)
                            {
                                if (DateFile.instance.gongFaFPowerDate.ContainsKey(effectId) && int.Parse(DateFile.instance.gongFaFPowerDate[effectId][6]) == 1)
                                {
                                    ShowBattleState(curFId, int.Parse(DateFile.instance.gongFaFPowerDate[effectId][5]) == 0 ? isActor : !isActor);
                                }
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    // 显示战斗状态
    private void ShowBattleState(int stateId, bool isActor)
    {
        // 战斗状态生成坐标位置范围
        int posWidth = 30;
        int posHeight = 20;
        // Random.Range on ints excludes the upper bound, so the +1 gives offsets from -30 to 30
        // and from -20 to 20 inclusive. After SetParent with worldPositionStays false, this vector
        // acts as the label's local position inside the holder.
        int posX = Random.Range(-posWidth, posWidth + 1);
        int posY = Random.Range(-posHeight, posHeight + 1);
        // battleState index 0 is the actor's prefab and index 1 the enemy's.
        GameObject obj_battleState = Instantiate(battleState[isActor ? 0 : 1], new Vector3(posX, posY, 0f), Quaternion.identity);
        // 生成战斗动态文本信息对象
        obj_battleState.name = "BattleState," + stateId;
        // 指向战斗状态显示挂载点索引
        int holderIndex = Random.Range(0, 3);
        // Starts with a random holder among the first three. If it already has a child, a random
        // empty one among 0 to 2 is picked, then among 3 to 5. If all six are occupied, the first
        // random index is kept and labels stack there, so each holder array needs at least six
        // entries.
        if (isActor)
        {
            if (actorBattleStateHolder[holderIndex].childCount > 0)
            {
                List<int> emptyIndex = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    if (actorBattleStateHolder[i].childCount <= 0)
                    {
                        emptyIndex.Add(i);
                    }
                }
                if (emptyIndex.Count > 0)
                {
                    holderIndex = emptyIndex[Random.Range(0, emptyIndex.Count)];
                }
                else
                {
                    for (int i = 3; i < 6; i++)
                    {
                        if (actorBattleStateHolder[i].childCount <= 0)
                        {
                            emptyIndex.Add(i);
                        }
                    }
                    if (emptyIndex.Count > 0)
                    {
                        holderIndex = emptyIndex[Random.Range(0, emptyIndex.Count)];
                    }
                }
            }
            obj_battleState.transform.SetParent(actorBattleStateHolder[holderIndex], false);
        }
        else
        {
            // Same holder search as above, over the enemy's holders.
            if (enemyBattleStateHolder[holderIndex].childCount > 0)
            {
                List<int> emptyIndex = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    if (enemyBattleStateHolder[i].childCount <= 0)
                    {
                        emptyIndex.Add(i);
                    }
                }
                if (emptyIndex.Count > 0)
                {
                    holderIndex = emptyIndex[Random.Range(0, emptyIndex.Count)];
                }
                else
                {
                    for (int i = 3; i < 6; i++)
                    {
                        if (enemyBattleStateHolder[i].childCount <= 0)
                        {
                            emptyIndex.Add(i);
                        }
                    }
                    if (emptyIndex.Count > 0)
                    {
                        holderIndex = emptyIndex[Random.Range(0, emptyIndex.Count)];
                    }
                }
            }
            obj_battleState.transform.SetParent(enemyBattleStateHolder[holderIndex], false);
        }
        // Column 1 gives the colour and column 0 the name text passed to SetColoer; column 97 is
        // the message text.
        obj_battleState.transform.Find("StateName").GetComponent<Text>().text = DateFile.instance.SetColoer(int.Parse(DateFile.instance.gongFaFPowerDate[stateId][1]), DateFile.instance.gongFaFPowerDate[stateId][0], false);
        obj_battleState.transform.Find("StateMassage").GetComponent<Text>().text = DateFile.instance.gongFaFPowerDate[stateId][97];
        // The label starts at zero scale, pops to double size in 0.1 s, then after a 0.1 s delay
        // settles back to normal size over moveRunTime.
        obj_battleState.transform.localScale = new Vector3(0, 0, 1);
        obj_battleState.GetComponent<RectTransform>().DOScale(new Vector3(2f, 2f, 1f), 0.1f).SetEase(Ease.OutBack);
        obj_battleState.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack).OnComplete(delegate ()
        {
            // The PointerEnter sizes are set only in the completion callback, after the settle
            // tween has brought the scale back to 1.
            obj_battleState.GetComponent<PointerEnter>().changeSize = 1.1f;
            obj_battleState.GetComponent<PointerEnter>().restSize = 1f;
        });
        // 震动效果
        float effectCount = float.Parse(DateFile.instance.gongFaFPowerDate[stateId][2]);
        // Column 2 is a shake strength, and values of 1 or less skip all shaking. The fighter
        // shakes for 0.1 s with strength effectCount × 100, using defBaseDefScore as vibrato. The
        // window shakes for baseLoopTime + effectCount / 10 with strength (effectCount − 1) × 20,
        // so a value of 2 adds 0.2 s and gives strength 20.
        if (effectCount > 1)
        {
            // 武将战斗震动效果
            if (isActor)
            {
                // When otherActorIndex is not -1, otherActor shakes instead of actor. Each
                // completion callback snaps the local position back to zero so the shake leaves no
                // offset, and SetUpdate(true) runs the tween on unscaled time.
                if (otherActorIndex != -1)
                {
                    otherActor.transform.DOShakePosition(0.1f, effectCount * 100f, defBaseDefScore, 90f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(delegate ()
                    {
                        otherActor.transform.localPosition = new Vector3(0f, 0f, 0f);
                    });
                }
                else
                {
                    actor.transform.DOShakePosition(0.1f, effectCount * 100f, defBaseDefScore, 90f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(delegate ()
                    {
                        actor.transform.localPosition = new Vector3(0f, 0f, 0f);
                    });
                }
            }
            else
            {
                if (otherEnemyIndex != -1)
                {
                    otherEnemy.transform.DOShakePosition(0.1f, effectCount * 100f, defBaseDefScore, 90f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(delegate ()
                    {
                        otherEnemy.transform.localPosition = new Vector3(0f, 0f, 0f);
                    });
                }
                else
                {
                    enemy.transform.DOShakePosition(0.1f, effectCount * 100f, defBaseDefScore, 90f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(delegate ()
                    {
                        enemy.transform.localPosition = new Vector3(0f, 0f, 0f);
                    });
                }
            }
            // RestWindowPosition runs when the window shake ends.
            battleWindow.transform.DOShakePosition(baseLoopTime + effectCount / 10f, (effectCount - 1f) * 20f, 20, 90f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(RestWindowPosition);
        }
        // 等待隐藏并删除战斗状态
        StartCoroutine(HideBattleState(obj_battleState, 3f));
    }

    // 等待显示战斗状态信息
    private IEnumerator WaitShowBattleState(int stateId, bool isActor, float waitTime)
    {
        // Counts scaled frame time, so the wait stretches when Time.timeScale is lowered and
        // stalls while it is zero.
        for (float i = 0f; i < waitTime; i += Time.deltaTime)
        {
            yield return null;
        }
        ShowBattleState(stateId, isActor);
        yield break;
    }

    // 等待隐藏并删除战斗状态
    private IEnumerator HideBattleState(GameObject go_battleState, float waitTime)
    {
        float flashSpeed = 0.1f;
        // Both branches destroy the object roughly waitTime plus 0.1 s later. With an existing
        // CanvasGroup, the wait is counted frame by frame, alpha is cut to zero at once, and 0.1 s
        // more passes. Without one, a CanvasGroup is added and DOTween fades it over 0.1 s after a
        // waitTime delay, and the coroutine waits the combined time.
        CanvasGroup canvasGroup = go_battleState.GetComponent<CanvasGroup>();
        if (go_battleState.GetComponent<CanvasGroup>())
        {
            float recordTime = 0f;
            while (recordTime < waitTime)
            {
                yield return null;
                recordTime += Time.deltaTime;
            }
            flashSpeed = 0.1f;
            canvasGroup.alpha = 0f;
        }
        else
        {
            canvasGroup = go_battleState.AddComponent<CanvasGroup>();
            canvasGroup.DOFade(0, flashSpeed).SetDelay(waitTime);
            flashSpeed += waitTime;
        }
        yield return new WaitForSeconds(flashSpeed);
        Destroy(go_battleState);
        yield break;
    }

    // 攻击功法先行效果
    private void AttackEffect(bool isActor)
    {
        // Runs before an attack for the given side. Each check requires actorId to be that side's
        // current fighter and rolls separately, so several effects can fire in one call.
        int actorId = ActorId(isActor, false);
        if (GetGongFaFEffect(238, isActor, actorId))
        {
            // 238 passes half of actorAttackTime and 5238 passes 150 percent of enemyAttackTime,
            // so 2.0 becomes 1.0 and 3.0 respectively.
            ChangeAttackTime(isActor, actorAttackTime * 50f / 100f);
        }
        if (GetGongFaFEffect(5238, isActor, actorId))
        {
            ChangeAttackTime(!isActor, enemyAttackTime * 150f / 100f);
        }
        // 306 and 5306 apply only when actorNeedRange or enemyNeedRange differs from the current
        // battleRange; they shift move time by 3600 in opposite directions.
        if (actorNeedRange != battleRange && GetGongFaFEffect(306, isActor, actorId))
        {
            ChangeMoveTime(isActor, -3600);
        }
        if (enemyNeedRange != battleRange && GetGongFaFEffect(5306, isActor, actorId))
        {
            ChangeMoveTime(!isActor, 3600);
        }
        if (GetGongFaFEffect(5260, isActor, actorId))
        {
            if (isActor ? BattleVaule.instance.enemyMoveCosts.Count > 0 : BattleVaule.instance.actorMoveCosts.Count > 0)
            {
                // Integer Random.Range excludes the count, so the removed index is always valid,
                // and the count check above keeps it from being called on an empty list.
                RemoveMoveCost(!isActor, Random.Range(0, isActor ? BattleVaule.instance.enemyMoveCosts.Count : BattleVaule.instance.actorMoveCosts.Count), false);
                ShowBattleState(5260, isActor);
            }
        }
    }

    // 等待显示防御效果
    private IEnumerator DefEffect(float waitTime, bool isActor)
    {
        // Waits on scaled time, like WaitShowBattleState.
        for (float i = 0f; i < waitTime; i += Time.deltaTime)
        {
            // 返回执行的协程  
            yield return null;
        }
        if (isActor)
        {
            // When isActor is true, each enemy action cost value is fed to DefGongfaEffect as
            // defTyp with the actor as defender. reAttack and deAttack are false, so only the
            // defTyp switch can fire, once per entry.
            for (int i = 0; i < enemyActionCost.Count; i++)
            {
                DefGongfaEffect(false, ActorId(true, false), ActorId(false, false), enemyActionCost.ElementAt(i).Value, false, false);
            }
        }
        else
        {
            for (int i = 0; i < actorActionCost.Count; i++)
            {
                DefGongfaEffect(true, ActorId(false, false), ActorId(true, false), actorActionCost.ElementAt(i).Value, false, false);
            }
        }
        yield break;
    }

    // 对应ID功法内功有进行特效触发
    private bool GongFaFHeal(bool isActor, int actorId, int healPower, int healId = -1, int healPart = -1)
    {
        int id = 0;
        // Keys of the fighter's battle injury table; an empty table returns false without healing.
        List<int> actorInjuryId = new List<int>(DateFile.instance.battleActorsInjurys[actorId].Keys);
        if (actorInjuryId.Count > 0)
        {
            // A specific healId must already be in the table or the call fails; this path does not
            // check that the injury's current amount is positive.
            if (healId != -1)
            {
                if (actorInjuryId.Contains(healId))
                {
                    id = healId;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                List<int> healIds = new List<int>();
                for (int i = 0; i < actorInjuryId.Count; i++)
                {
                    int injuryId = actorInjuryId[i];
                    // Element 1 is the injury's current amount, and only positive amounts qualify.
                    // The candidates are optionally limited to injuries whose injuryDate column 3
                    // matches healPart, and one is then chosen at random.
                    if (DateFile.instance.battleActorsInjurys[actorId][injuryId][1] > 0)
                    {
                        if (healPart == -1 || int.Parse(DateFile.instance.injuryDate[injuryId][3]) == healPart)
                        {
                            healIds.Add(injuryId);
                        }
                    }
                }
                if (healIds.Count > 0)
                {
                    id = healIds[Random.Range(0, healIds.Count)];
                }
                else
                {
                    return false;
                }
            }
            // healPower -1 means healing the injury's whole current amount. Otherwise the power
            // goes through SetPoisonEffect with type 4 when injuryDate column 1 is positive, else
            // type 5 when column 2 is positive, and is used unchanged when neither is.
            if (healPower == -1)
            {
                healPower = DateFile.instance.battleActorsInjurys[actorId][id][1];
            }
            else
            {
                if (int.Parse(DateFile.instance.injuryDate[id][1]) > 0)
                {
                    healPower = SetPoisonEffect(isActor, actorId, 4, healPower, true);
                }
                else if (int.Parse(DateFile.instance.injuryDate[id][2]) > 0)
                {
                    healPower = SetPoisonEffect(isActor, actorId, 5, healPower, true);
                }
            }
            // Applies the heal as a negative change to the chosen injury and reports success.
            ChangeBattleInjury(actorId, id, -healPower);
            return true;
        }
        return false;
    }
}
