/*
 * Resolves one attack between the actor and enemy sides and works out skill costs and usability.
 * ActionEventAttack runs a fixed sequence: a hit roll from hit against defence, an optional aimed
 * body-part roll (which calls ChooseAttackPartPower on success), a weighted random body part
 * otherwise, skill-effect overrides, armour and weapon-break checks, and finally the body and qi
 * damage split passed to SetDamage. SetGongFaNeedMagic and SetGongFaNeedStrength divide one
 * skill's use cost between qi and strength. GongFaCanUse combines range, state and held cost
 * icons, drawing on GetGongFaNeedCost and the two range helpers, and SetGongFaToggleCanUse applies
 * it to the actor's skill buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Random = UnityEngine.Random;

public partial class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// Applies the side effects of an aimed hit on part partId to the side given by isActor
    /// (callers pass the defender). Columns 201 to 205 of the part row each trigger only when
    /// positive. Column 201 scales maxMoveTime: a value of half attackMaxPower adds half of
    /// maxMoveTime. Column 202 is a percentage of that side's current attack time, so 50 adds half
    /// of it. Column 203 removes that many random cost icons. Columns 204 and 205 drain qi and
    /// strength as fractions of their maximums. deferKey is not read.
    /// </summary>
    void ChooseAttackPartPower(bool isActor, int deferKey, int partId)
    {
        // A part with no injury row has no effects, and the method returns before any column is
        // parsed.
        if (!DateFile.instance.bodyInjuryDate.ContainsKey(partId))
        {
            return;
        }
        int mag = int.Parse(DateFile.instance.bodyInjuryDate[partId][201]);
        if (mag > 0)
        {
            ChangeMoveTime(isActor, maxMoveTime * mag / attackMaxPower);
        }
        int atk = int.Parse(DateFile.instance.bodyInjuryDate[partId][202]);
        if (atk > 0)
        {
            if (isActor)
            {
                ChangeAttackTime(isActor, actorAttackTime * atk / 100);
            }
            else
            {
                ChangeAttackTime(isActor, enemyAttackTime * atk / 100);
            }
        }
        int need = int.Parse(DateFile.instance.bodyInjuryDate[partId][203]);
        if (need > 0)
        {
            RandRemoveCostIcon(isActor, need);
        }
        int qi = int.Parse(DateFile.instance.bodyInjuryDate[partId][204]);
        if (qi > 0)
        {
            // The values are negated, so positive table entries always drain the side and never
            // restore it.
            UpdateMagic(isActor, -maxMagic * qi / attackMaxPower);
        }
        int li = int.Parse(DateFile.instance.bodyInjuryDate[partId][205]);
        if (li > 0)
        {
            UpdateStrength(isActor, -maxStrength * li / attackMaxPower);
        }
    }
    /// <summary>
    /// Each local is fixed by a later stage: hit and power by the roll, part and needHit by aiming,
    /// the break flags by the armour check, and bigSize by full-power hits. Every stage after the
    /// first roll can reverse hit, so a step must not be moved earlier than the stage whose result
    /// it reads.
    /// </summary>
    void ActionEventAttack(bool isActor)
    {
        bool hit = false;
        bool needHit = false;
        float bigSize = smallSize;
        int power = 0;
        int part = -1;
        int actionTyp = isActor ? actorAttackTyp : enemyAttackTyp;
        int weaponId = isActor ? actorAttackWeaponId : enemyAttackWeaponId;
        int attackPower = isActor ? actorAttackPower : enemyAttackPower;
        int defTyp = int.Parse(DateFile.instance.attackTypDate[actionTyp][1]);
        int attackerKey = ActorId(isActor, true);
        int defenderKey = ActorId(!isActor, true);
        int defEffectFId = NowDefEffectId(!isActor, defenderKey);
        // Three conditions must all hold here: the defender has state key 1, the defender's own
        // weapon lists this attack type among its costs, and effect 309 is active. When they do,
        // the defender gains a cost icon of the attacker's type before the hit is resolved.
        if (DateFile.instance.battlerStates[defenderKey][0].ContainsKey(1) && BattleVaule.instance.GetWeaponCost(GetWeaponId(!isActor, -1, false)).Contains(actionTyp) && GetGongFaFEffect(309, !isActor, defenderKey, 0))
        {
            AddActionCostIcon(!isActor, actionTyp);
        }
        if (defTyp == 0)
        {
            //防御类无条件成功
            hit = true;
            power = attackMaxPower;
        }
        else
        {
            // Both sides add their luck. Hit uses the weapon's hit for defTyp, while the
            // defender's defence reads index defTyp + 2.
            int attackHit = BattleVaule.instance.GetWeaponHit(isActor, attackerKey, true, weaponId, defTyp)
                + (isActor ? actorLuck : enemyLuck);
            int deferDefuse = BattleVaule.instance.GetDeferDefuse(!isActor, defenderKey, true, defTyp + 2, 0)
                + (isActor ? enemyLuck : actorLuck);
            // Only defTyp 1 to 3 report to the AI. Any other non-zero value still rolls, but it
            // leaves the AI estimates untouched.
            switch (defTyp)
            {
                case 1:
                    AI_SetBolDef(!isActor, deferDefuse);
                    AI_SetBolHit(isActor, attackHit);
                    break;
                case 2:
                    AI_SetRelDef(!isActor, deferDefuse);
                    AI_SetRelHit(isActor, attackHit);
                    break;
                case 3:
                    AI_SetEveDef(!isActor, deferDefuse);
                    AI_SetEveHit(isActor, attackHit);
                    break;
            }
            // power rises with the hit-to-defence ratio. Equal values give defBaseDetackScore,
            // twice the defence gives twice that, and the result is capped at attackMaxPower.
            // Max(1, …) stops a zero defence from dividing by zero.
            power = Mathf.Clamp(attackHit * defBaseDetackScore / Mathf.Max(1, deferDefuse), 0, attackMaxPower);
            // The chance never drops below defBaseDefScore out of attackMaxPower, so an attack
            // keeps that floor chance even when power clamps to 0.
            hit = Random.Range(0, attackMaxPower) < Mathf.Max(power, defBaseDefScore);
        }
        // The side's get-cost flag is cleared here for every attack. It is set again only by a hit
        // that survives to the damage stage, and effect 5310 can clear it there.
        if (isActor)
        {
            // This override only affects actor attacks whose defence type is not 1.
            if (StartBattle.instance.enemyTeamId == 2 && defTyp != 1)
            {
                //敌方为暗器队
                hit = false;
            }
            actorGetCost = false;
        }
        else
        {
            enemyGetCost = false;
        }
        // A forced hit is not final: a failed aimed-part roll, effects 282 and 5282, and later
        // steps can still turn it into a miss.
        if (StartBattle.instance.enemyTeamId == 4)
        {
            //敌方为武术队
            hit = true;
        }
        //选择攻击部位
        if (isActor)
        {
            // Aiming replaces the normal hit result. The chance is the part's column 97 plus the
            // player's per-part bonus in attackPartChooseObbs. Success sets needHit, which later
            // skips armour. Failure is a miss even if the earlier roll hit.
            if (actorChooseAttackPart >= 0)
            {
                int needHitObb = int.Parse(DateFile.instance.bodyInjuryDate[actorChooseAttackPart][97]) + attackPartChooseObbs[actorChooseAttackPart];
                switch (defEffectFId)
                {
                    case 5311:
                        //不可击中选中部位
                        if (GetGongFaDefEffect(defEffectFId, !isActor, defenderKey, 0))
                        {
                            needHitObb = 0;
                        }
                        break;
                }
                // The second, independent roll only counts when effect 219 is active, so that
                // effect gives the attacker a reroll at the same odds.
                if (Random.Range(0, attackMaxPower) < needHitObb 
                    || Random.Range(0, attackMaxPower) < needHitObb && GetGongFaFEffect(219, isActor, attackerKey, 0)) //无情剑
                {
                    needHit = true;
                    part = actorChooseAttackPart;
                    ShowBattleState(10003, isActor);
                    // The part effects go to the defender, !isActor, and that happens before the
                    // hit can still be cancelled by 282 or 5282 below.
                    ChooseAttackPartPower(!isActor, defenderKey, part);
                    if (GetGongFaFEffect(221, isActor, attackerKey, 0))//无相手
                    {
                        if (GongFaFHeal(isActor, attackerKey, defBaseDetackScore, -1, -1))
                        {
                            ShowBattleState(221, isActor);
                        }
                    }
                    if (GetGongFaFEffect(5221, isActor, attackerKey, 0))//残渊掌
                    {
                        if (GongFaFWorsen(defenderKey, 20, part))
                        {
                            ShowBattleState(5221, isActor);
                        }
                    }
                    hit = true;
                }
                else
                {
                    hit = false;
                }
            }
        }
        else
        {
            // The enemy branch only runs while enemyChooseAttackPart is already zero or more. The
            // target then prefers defender parts that have body damage, falls back to parts that
            // have qi damage, and picks at random only when neither has any.
            if (enemyChooseAttackPart >= 0)
            {
                List<int> canHit = new List<int>();
                for (int i = 0; i < 7; i++)
                {
                    if (battlerDamagePart[defenderKey][i] > 0)
                    {
                        canHit.Add(i);
                    }
                }
                if (canHit.Count <= 0)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        if (battlerQiDamagePart[defenderKey][i] > 0)
                        {
                            canHit.Add(i);
                        }
                    }
                }
                // Random.Range(-1, 7) gives -1 to 6. A -1 is stored, so this attack falls through
                // to the random part below, and later enemy attacks skip aiming until the field is
                // set to zero or more again.
                enemyChooseAttackPart = canHit.Count > 0 ? canHit[Random.Range(0, canHit.Count)] : Random.Range(-1, 7);
                if (enemyChooseAttackPart >= 0)
                {
                    // Unlike the actor branch, no per-part choice bonus is added to the enemy's
                    // chance.
                    int needHitObb = int.Parse(DateFile.instance.bodyInjuryDate[enemyChooseAttackPart][97]);
                    switch (defEffectFId)
                    {
                        case 5311:
                            //不可击中选中部位
                            if (GetGongFaDefEffect(defEffectFId, !isActor, defenderKey, 0))
                            {
                                needHitObb = 0;
                            }
                            break;
                    }
                    if (Random.Range(0, attackMaxPower) < needHitObb
                        || Random.Range(0, attackMaxPower) < needHitObb && GetGongFaFEffect(219, isActor, attackerKey, 0))
                    {
                        needHit = true;
                        part = enemyChooseAttackPart;
                        ShowBattleState(10003, isActor);
                        ChooseAttackPartPower(!isActor, defenderKey, part);
                        if (GetGongFaFEffect(221, isActor, attackerKey, 0))//无相手
                        {
                            if (GongFaFHeal(isActor, attackerKey, defBaseDetackScore, -1, -1))
                            {
                                ShowBattleState(221, isActor);
                            }
                        }
                        if (GetGongFaFEffect(5221, isActor, attackerKey, 0))//残渊掌
                        {
                            if (GongFaFWorsen(defenderKey, 20, part))
                            {
                                ShowBattleState(5221, isActor);
                            }
                        }
                        hit = true;
                    }
                    else
                    {
                        hit = false;
                    }
                }
            }
        }
        // When no part was aimed at, a part is drawn by weight: part i is entered once for each
        // count in column 11 + i of the attack type. For example, counts 2, 1 and 0 for parts 0 to
        // 2 give the list [0, 0, 1], so part 0 comes up two times in three. An empty list leaves
        // part 0.
        if (part == -1)
        {
            part = 0;
            List<int> costList = new List<int>();
            //验证部位能否攻击
            for (int i = 0; i < defBaseDefScore; i++)
            {
                //隐藏的身体部位
                if (i >= 3 && i <= 6 && int.Parse(DateFile.instance.GetActorDate(defenderKey, 31 + i, false)) != 1)
                {
                    // Parts 3 to 6 are skipped unless the defender's actor data at 31 + i is
                    // exactly 1.
                    continue;
                }
                int want = int.Parse(DateFile.instance.attackTypDate[actionTyp][11 + i]);
                for (int j = 0; j < want; j++)
                {
                    costList.Add(i);
                }
            }
            if (costList.Count > 0)
            {
                part = costList[Random.Range(0, costList.Count)];
            }
        }
        if (hit)
        {
            //格挡功法效果: 282: 锁穴不破
            switch (defEffectFId)
            {
                // Effect 282 only protects parts 0 and 1, and 5282 only protects parts 3 to 6.
                // Both need the defence effect check to pass.
                case 282:
                    if (part == 0 || part == 1)
                    {
                        if (GetGongFaDefEffect(defEffectFId, !isActor, defenderKey, 0))
                        {
                            hit = false;
                        }
                    }
                    break;
                case 5282:
                    if (part == 3 || part == 4 || part == 5 || part == 6)
                    {
                        if (GetGongFaDefEffect(defEffectFId, !isActor, defenderKey, 0))
                        {
                            hit = false;
                        }
                    }
                    break;
            }
        }
        if (!hit)
        {
            // Effect 286 rescues a miss only when the attacker holds at least three icons of this
            // same attack type.
            if (GetGongFaFEffect(286, isActor, attackerKey, 0))//装弹
            {
                //命中失败时若持有三个同类支招则命中
                Dictionary<int, int> costs = GetActorCost(isActor);
                if (costs.ContainsKey(actionTyp) && costs[actionTyp] >= 3)
                {
                    hit = true;
                    ShowBattleState(286, isActor);
                }
            }
            // Effect 5286 turns a miss into a hit whenever the attacker holds fewer than three
            // action-cost icons, with no further roll and no state shown.
            int actionCount = isActor ? actorActionCost.Count : enemyActionCost.Count;
            //功法效果: 5286: 残渊天衣
            if (actionCount < 3 && GetGongFaFEffect(5286, isActor, attackerKey, 0))
            {
                hit = true;
            }
        }
        if (hit)
        {
            if (isActor)
            {
                // This replaces any aimed or drawn part. Part 5 is chosen with a chance of
                // defBaseDetackScore out of attackMaxPower, and part 6 otherwise. The enemy branch
                // does the same with parts 3 and 4.
                if (StartBattle.instance.enemyTeamId == 2)
                {
                    //敌方为暗器队
                    part = Random.Range(0, attackMaxPower) < defBaseDetackScore ? 5 : 6;
                }
                actorGetCost = true;
                //格挡功法效果: 5310: 残渊轻羽
                switch (defEffectFId)
                {
                    case 5310:
                        if (GetGongFaDefEffect(defEffectFId, !isActor, defenderKey, 0))
                        {
                            actorGetCost = false;
                        }
                        break;
                }
            }
            else
            {
                if (StartBattle.instance.enemyTeamId == 2)
                {
                    //敌方为暗器队
                    part = Random.Range(0, attackMaxPower) < defBaseDetackScore ? 3 : 4;
                }
                enemyGetCost = true;
                switch (defEffectFId)
                {
                    case 5310:
                        if (GetGongFaDefEffect(defEffectFId, !isActor, defenderKey, 0))
                        {
                            enemyGetCost = false;
                        }
                        break;
                }
            }
            if (part == 0 || part == 1)
            {
                // Effect 273 only applies on parts 0 and 1 and calls ChangeDamagePart on the
                // defender with a value of 1.
                if (GetGongFaFEffect(273, isActor, attackerKey, 0))//把玩
                {
                    //失血量转为气血加成
                    ChangeDamagePart(!isActor, defenderKey, part, 1);
                }
            }
            if (part == 2 && GetGongFaFEffect(275, isActor, attackerKey, 0))//赐福
            {
                // Random.Range(0, 4) picks one of the four sp slots, 0 to 3. Effect 275 adds to
                // the attacker and 5275 removes from the defender.
                ChangeActorSp(isActor, Random.Range(0, 4), 1);
            }
            if (part == 2 && GetGongFaFEffect(5275, isActor, attackerKey, 0))//无我
            {
                ChangeActorSp(!isActor, Random.Range(0, 4), -1);
            }
            // Both values come from the attacking weapon's columns 601 and 603. damageLess starts
            // at the full 601 value and is cut below by the defender's shield.
            int defArmor = int.Parse(DateFile.instance.GetItemDate(weaponId, 601, true));
            int deAmor = int.Parse(DateFile.instance.GetItemDate(weaponId, 603, true));
            //伤守值
            int damageLess = defArmor;
            bool armorBreakB = false, armorBreakL = false, weaponBreakB = false, weaponBreakL = false;
            int hitEquipId = 0;
            // Aimed hits set equipFree to 0 and skip the whole equipment block, so they ignore
            // armour and never trigger equipment breaks. Otherwise column 98 of the part gives the
            // actor-data key of the equipment slot.
            int equipFree = needHit ? 0 : int.Parse(DateFile.instance.bodyInjuryDate[part][98]);//防具装备栏位
            if (equipFree != 0)
            {
                // Effects 245 and 5245 add 1000 before the slot is read. If the slot is empty the
                // shield bonus has no effect, but the decorum bonus still reaches the weapon-break
                // check below.
                int shield = 0, decorum = 0;
                switch (defEffectFId)
                {
                    //诸相非有
                    case 245:
                        if (GetGongFaDefEffect(defEffectFId, !isActor, defenderKey, 0))
                        {
                            shield += 1000;
                            ShowBattleState(defEffectFId, !isActor);
                        }
                        break;
                    case 5245://空劫
                        if (GetGongFaDefEffect(defEffectFId, !isActor, defenderKey, 0))
                        {
                            decorum += 1000;
                            ShowBattleState(defEffectFId, !isActor);
                        }
                        break;
                }
                hitEquipId = int.Parse(DateFile.instance.GetActorDate(defenderKey, equipFree, false));
                if (hitEquipId != 0)
                {
                    shield += int.Parse(DateFile.instance.GetItemDate(hitEquipId, 601, true));
                    int equipTyp = int.Parse(DateFile.instance.GetItemDate(hitEquipId, 504, true));
                    // Equipment types 301 and 304 add half of the defender's defence values at
                    // indexes 0 and 1 to the shield.
                    switch (equipTyp)
                    {
                        case 301:
                            shield += BattleVaule.instance.GetDeferDefuse(isActor, defenderKey, true, 0, 0) / 2;
                            break;
                        case 304:
                            shield += BattleVaule.instance.GetDeferDefuse(isActor, defenderKey, true, 1, 0) / 2;
                            break;
                    }
                    // Effect 266 removes the shield only when it is already below the weapon's 601
                    // value. Effect 5266 removes it unconditionally.
                    if (shield < defArmor && GetGongFaFEffect(266, isActor, attackerKey, 0))
                    {
                        shield = 0;
                    }
                    if (GetGongFaFEffect(5266, isActor, attackerKey, 0))
                    {
                        shield = 0;
                    }
                    // For example, a weapon 601 value of 80 against a shield of 50 leaves
                    // damageLess at 30. A shield of 80 or more makes it 0.
                    damageLess = Mathf.Max(0, damageLess - shield);
                    decorum += int.Parse(DateFile.instance.GetItemDate(hitEquipId, 603, true));
                    switch (equipTyp)
                    {
                        case 305:
                            decorum += BattleVaule.instance.GetDeferDefuse(isActor, defenderKey, true, 0, 0) / 2;
                            break;
                        case 308:
                            decorum += BattleVaule.instance.GetDeferDefuse(isActor, defenderKey, true, 1, 0) / 2;
                            break;
                    }
                    // An equipment break is only attempted when the weapon's value exceeds the
                    // shield, and the flag is set only if EquipBreak returns true. Types 302 and
                    // 306 cancel body and qi damage. Types 303 and 307 reflect part of that damage
                    // back to the attacker.
                    if (defArmor > shield)
                    {
                        bool damageBreak = EquipBreak(ActorId(!isActor, true), hitEquipId, 1, 20);
                        switch (equipTyp)
                        {
                            case 302:
                                armorBreakB = damageBreak;
                                break;
                            case 303:
                                weaponBreakB = damageBreak;
                                break;
                            case 306:
                                armorBreakL = damageBreak;
                                break;
                            case 307:
                                weaponBreakL = damageBreak;
                                break;
                        }
                    }
                }
                // Decorum above the weapon's 603 value attempts to break the attacker's own
                // weapon. The result is not used.
                if (decorum > deAmor)
                {
                    EquipBreak(attackerKey, weaponId, 1, 20);
                }
            }
            //攻击力
            int damageMore = BattleVaule.instance.GetWeaponDamage(isActor, attackerKey, true, weaponId) * attackPower / attackMaxPower;
            int magicPower = BattleVaule.instance.SetAttackMagic(isActor, weaponId);
            //真气威力
            int qiDamage = damageMore * magicPower / attackMaxPower;
            qiDamage = qiDamage * int.Parse(DateFile.instance.GetActorDate(attackerKey, 96, true)) / attackMaxPower;
            //伤血量 = 攻击值 * （伤血防具比例 + 伤气量 * 伤血防具比例） * 攻防敌我血量影响 * 攻击力
            int bodyDamage = damageMore * (attackMaxPower - magicPower) / attackMaxPower * (defBaseDetackScore + damageLess * defBaseDetackScore / Mathf.Max(1, defArmor)) / attackMaxPower;
            bodyDamage = bodyDamage * int.Parse(DateFile.instance.GetActorDate(attackerKey, 95, true)) / attackMaxPower;
            if (armorBreakB && bodyDamage > 0)
            {
                bodyDamage = 0;
                ShowBattleState(10301, !isActor);
            }
            if (armorBreakL && qiDamage > 0)
            {
                qiDamage = 0;
                ShowBattleState(10303, !isActor);
            }
            // When both damages are zero, a "0" is shown and the method returns early. This skips
            // poison, hit sound and the UpdateWeaponChangePower call at the end.
            if (bodyDamage <= 0 && qiDamage <= 0)
            {
                string zero = DateFile.instance.SetColoer(20002, "0", false);
                StartCoroutine(UpdateDamageText(!isActor, 0, zero, bigSize, true));
                return;
            }
            else
            {
                Dictionary<int, int> poisonSkill = new Dictionary<int, int>();
                Dictionary<int, int> poisonEquip = new Dictionary<int, int>();
                // Poison types 0 to 5 are checked on both sides. The attacker's poison is scaled
                // by attack power, while poison from the defender's struck equipment is applied
                // unscaled to the attacker. One random type is applied from each side.
                for (int i = 0; i < 6; i++)
                {
                    int su = BattleVaule.instance.GetAttackPoison(isActor, weaponId, i, 0);
                    if (su > 0)
                    {
                        poisonSkill.Add(i, su * attackPower / attackMaxPower);
                    }
                    int sur = BattleVaule.instance.GetAttackPoison(!isActor, hitEquipId, i, 0);
                    if (sur > 0)
                    {
                        poisonEquip.Add(i, sur);
                    }
                }
                if (poisonSkill.Count > 0)
                {
                    List<int> poisonIds = new List<int>(poisonSkill.Keys);
                    int poisonId = poisonIds[Random.Range(0, poisonIds.Count)];
                    SetPoisonDamage(!isActor, defenderKey, poisonId, poisonSkill[poisonId]);
                }
                if (poisonEquip.Count > 0)
                {
                    List<int> poisonIds = new List<int>(poisonEquip.Keys);
                    int poisonId = poisonIds[Random.Range(0, poisonIds.Count)];
                    SetPoisonDamage(isActor, attackerKey, poisonId, poisonEquip[poisonId]);
                }
                List<string> damageTyps = new List<string>();
                if (bodyDamage > 0)
                {
                    int def = BattleVaule.instance.GetAttackDef(isActor, attackerKey, defenderKey, weaponId, 0, 0);
                    // Defence cuts damage through the clamp: the share kept is (attackMaxPower −
                    // def), at least minDamagePower and at most 200, out of attackMaxPower. It is
                    // then scaled by hit power, so a half-power hit deals half. A damaging hit
                    // always deals at least 1.
                    int bodyHp = Mathf.Max(bodyDamage * Mathf.Clamp(attackMaxPower - def, minDamagePower, 200) / attackMaxPower * power / attackMaxPower, 1);
                    AI_SetDef(!isActor, def, 0);
                    // A full-power hit draws its injury list from column 2, plays H_004 and
                    // enlarges the text. Otherwise column 1 and H_003 are used. bigSize stays
                    // medium for the qi part as well.
                    if (power >= attackMaxPower)
                    {
                        bigSize = mediumSize;
                        damageTyps = new List<string>(DateFile.instance.bodyInjuryDate[part][2].Split('|'));
                        PlayAnimation(0, "H_004", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
                    }
                    else
                    {
                        damageTyps = new List<string>(DateFile.instance.bodyInjuryDate[part][1].Split('|'));
                        PlayAnimation(0, "H_003", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
                    }
                    int ran = int.Parse(damageTyps[Random.Range(0, damageTyps.Count)]);
                    int actualBodyHp = bodyHp;//实际扣除气血
                    // A broken weapon-type item reflects 60 out of attackMaxPower of the body
                    // damage back to the attacker. The defender still takes the full amount below.
                    if (weaponBreakB)
                    {
                        if (actualBodyHp > 0)
                        {
                            SetDamage(isActor, 0, ran, actualBodyHp * 60 / attackMaxPower, attackerKey, defenderKey, bigSize, false, true);
                            ShowBattleState(10302, !isActor);
                        }
                    }
                    //功法效果: 30009: 气势磅礴
                    if (magicPower != defBaseDetackScore)
                    {
                        if (GetGongFaFEffect(30009, !isActor, defenderKey, 0))
                        {
                            // Effect 30009 on the defender reflects extra damage whenever
                            // magicPower differs from defBaseDetackScore. Abs keeps the amount
                            // positive whichever side magicPower falls on, and the further it is,
                            // the larger the reflection.
                            int add = actualBodyHp * Mathf.Abs(defBaseDetackScore + (defBaseDetackScore - magicPower) * defBaseDefScore) / attackMaxPower;
                            SetDamage(isActor, 0, ran, add, attackerKey, defenderKey, bigSize, false, true);
                        }
                    }
                    //功法效果: 40009: 气势磅礴
                    if (magicPower != defBaseDetackScore)
                    {
                        if (GetGongFaFEffect(40009, !isActor, defenderKey, 0))
                        {
                            // Effect 40009 uses the same idea with base minDamagePower and a
                            // factor of 5 per point of difference.
                            int add = actualBodyHp * Mathf.Abs(minDamagePower + (defBaseDetackScore - magicPower) * 5) / attackMaxPower;
                            SetDamage(isActor, 0, ran, add, attackerKey, defenderKey, bigSize, false, true);
                        }
                    }
                    // The reflected SetDamage calls pass false and this final call passes true in
                    // the same argument position. The defender's run handling is called before its
                    // own damage is applied.
                    AttackEndActorDoRun(!isActor);
                    SetDamage(!isActor, 0, ran, actualBodyHp, defenderKey, attackerKey, bigSize, true, true);
                }
                if (qiDamage > 0)
                {
                    // The qi part repeats the body steps, with defence index 1, injury columns 11
                    // and 12, and sound effect ids 10303 and 10304.
                    int def = BattleVaule.instance.GetAttackDef(isActor, attackerKey, defenderKey, weaponId, 0, 1);
                    int qiHp = Mathf.Max(qiDamage * Mathf.Clamp(attackMaxPower - def, minDamagePower, 200) / attackMaxPower * power / attackMaxPower, 1);
                    AI_SetDef(!isActor, def, 1);
                    if (power >= attackMaxPower)
                    {
                        bigSize = mediumSize;
                        damageTyps = new List<string>(DateFile.instance.bodyInjuryDate[part][12].Split('|'));
                        PlayAnimation(0, "H_004", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
                    }
                    else
                    {
                        damageTyps = new List<string>(DateFile.instance.bodyInjuryDate[part][11].Split('|'));
                        PlayAnimation(0, "H_003", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
                    }
                    int ran = int.Parse(damageTyps[Random.Range(0, damageTyps.Count)]);
                    int actualQiHp = qiHp;//实际扣除气血
                    if (weaponBreakL)
                    {
                        if (actualQiHp > 0)
                        {
                            SetDamage(isActor, 1, ran, actualQiHp * 60 / attackMaxPower, attackerKey, defenderKey, bigSize, false, true);
                            ShowBattleState(10304, !isActor);
                        }
                    }
                    //功法效果: 30009: 气势磅礴
                    if (magicPower != defBaseDetackScore)
                    {
                        if (GetGongFaFEffect(30009, !isActor, defenderKey, 0))
                        {
                            int add = actualQiHp * Mathf.Abs(defBaseDetackScore + (defBaseDetackScore - magicPower) * defBaseDefScore) / attackMaxPower;
                            SetDamage(isActor, 1, ran, add, attackerKey, defenderKey, bigSize, false, true);
                        }
                    }
                    //功法效果: 40009: 气势磅礴
                    if (magicPower != defBaseDetackScore)
                    {
                        if (GetGongFaFEffect(40009, !isActor, defenderKey, 0))
                        {
                            int add = actualQiHp * Mathf.Abs(minDamagePower + (defBaseDetackScore - magicPower) * 5) / attackMaxPower;
                            SetDamage(isActor, 1, ran, add, attackerKey, defenderKey, bigSize, false, true);
                        }
                    }
                    AttackEndActorDoRun(!isActor);
                    SetDamage(!isActor, 1, ran, actualQiHp, defenderKey, attackerKey, bigSize, true, true);
                }
                // The hit sound comes from the weapon's column 508 and plays only on hits that
                // dealt damage.
                DateFile.instance.PlayeBattleHitSE(int.Parse(DateFile.instance.GetItemDate(weaponId, 508, true)));
            }
        }
        else
        {
            // defTyp 0 can still reach this branch through a failed aimed roll or a cancelling
            // effect. The check stops the message lookup from indexing at -1.
            if (defTyp > 0)
            {
                StartCoroutine(UpdateDamageText(!isActor, 0, DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5003][2].Split('|')[defTyp - 1], false), 1, false));
            }
            switch (defTyp)
            {
                case 1:
                    PlayAnimation(0, "H_002", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
                    break;
                case 2:
                    PlayAnimation(0, "H_001", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
                    break;
                case 3:
                    PlayAnimation(0, "H_000", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
                    //3.0 开局教学招架
                    if (StartBattle.instance.enemyTeamId == 2 && DateFile.instance.teachingOpening == 301)
                    {
                        StartCoroutine(TeachingAttackDef(1.5f));
                    }
                    break;
            }
            // DefGongfaEffect runs on every miss. The block after it only runs when the defending
            // side's other index is -1.
            DefGongfaEffect(isActor, defenderKey, attackerKey, defTyp, false, false);
            if ((isActor && otherEnemyIndex == -1) || (!isActor && otherActorIndex == -1))
            {
                //防御增加内劲
                AddMoveCost(!isActor, 0, attackMaxPower);
                DefGongFaAttack(isActor, defTyp);
                if (GetGongFaFEffect(214, !isActor, defenderKey, 0))
                {
                    UpdateMagic(isActor, -1500);
                    UpdateStrength(isActor, -1500);
                }
                if (GetGongFaFEffect(5214, !isActor, defenderKey, 0))//无拘
                {
                    UpdateMagic(!isActor, 1500);
                    UpdateStrength(!isActor, 1500);
                }
            }
        }
        // This runs for hits and misses alike, but never after the zero-damage early return.
        if ((isActor && otherActorIndex == -1) || (!isActor && otherEnemyIndex == -1))
        {
            UpdateWeaponChangePower(isActor);
        }
    }
    /// <summary>
    /// The qi cost is maxMagic times the use need times the qi share from SetGongFaSpDamage, each
    /// divided by attackMaxPower in turn. That result is scaled by the actor's data 1103 less any
    /// discounts. For example, need and share both at attackMaxPower give maxMagic, and 1103 at
    /// half attackMaxPower halves it. The result is clamped to 0 to maxMagic.
    /// </summary>
    int SetGongFaNeedMagic(bool isActor, int gongFaId)
    {
        int key = ActorId(isActor, false);
        int qi = maxMagic * (DateFile.instance.GetGongFaUseNeed(key, gongFaId) * BattleVaule.instance.SetGongFaSpDamage(key, gongFaId) / attackMaxPower) / attackMaxPower;
        int magicNeed = int.Parse(DateFile.instance.GetActorDate(key, 1103, true));
        // The dictionary constructor copies the equipped-skill map, so this loop never edits the
        // stored map. A map without key 0 throws KeyNotFoundException.
        Dictionary<int, int[]> gongFas = new Dictionary<int, int[]>(DateFile.instance.GetActorEquipGongFa(key));
        for (int i = 0; i < gongFas[0].Length; i++)
        {
            int gongFaFId = gongFas[0][i];
            // A discount requires a skill at level 5 or higher whose kind is not 2. That kind
            // selects the power row through column 103 + kind.
            if (gongFaFId > 0 && DateFile.instance.GetGongFaFLevel(key, gongFaFId, false) >= 5)
            {
                int kind = DateFile.instance.GetGongFaFTyp(key, gongFaFId);
                if (kind != 2)
                {
                    int powerId = int.Parse(DateFile.instance.gongFaDate[gongFaFId][103 + kind]);
                    // Column 4 of the power row holds "id&amount". The amount is subtracted only
                    // when the id matches column 4 of the skill being costed, and several matching
                    // skills stack their discounts.
                    int needMagic = int.Parse(DateFile.instance.gongFaFPowerDate[powerId][4].Split('&')[1]);
                    if (needMagic > 0)
                    {
                        int needMagicGongFaId = int.Parse(DateFile.instance.gongFaFPowerDate[powerId][4].Split('&')[0]);
                        if (needMagicGongFaId == int.Parse(DateFile.instance.gongFaDate[gongFaId][4]))
                        {
                            magicNeed -= needMagic;
                        }
                    }
                }
            }
        }
        qi = qi * magicNeed / attackMaxPower;
        return Mathf.Clamp(qi, 0, maxMagic);
    }
    /// <summary>
    /// This mirrors SetGongFaNeedMagic but takes the complement of the SetGongFaSpDamage share. For
    /// example, a share of one quarter of attackMaxPower makes qi pay a quarter of the need and
    /// strength the other three quarters. Actor data 1104 scales the result, and it is clamped to 0
    /// to maxStrength.
    /// </summary>
    int SetGongFaNeedStrength(bool isActor, int gongFaId)
    {
        int key = ActorId(isActor, false);
        int spNeed = DateFile.instance.GetGongFaUseNeed(key, gongFaId);
        int power = maxStrength * (spNeed - spNeed * BattleVaule.instance.SetGongFaSpDamage(key, gongFaId) / attackMaxPower) / attackMaxPower;
        int strengthNeed = int.Parse(DateFile.instance.GetActorDate(key, 1104, true));
        Dictionary<int, int[]> gongFas = new Dictionary<int, int[]>(DateFile.instance.GetActorEquipGongFa(key));
        for (int i = 0; i < gongFas[0].Length; i++)
        {
            int gongFaFId = gongFas[0][i];
            if (gongFaFId > 0 && DateFile.instance.GetGongFaFLevel(key, gongFaFId, false) >= 5)
            {
                int kind = DateFile.instance.GetGongFaFTyp(key, gongFaFId);
                if (kind != 2)
                {
                    int powerId = int.Parse(DateFile.instance.gongFaDate[gongFaFId][103 + kind]);
                    int needStrength = int.Parse(DateFile.instance.gongFaFPowerDate[powerId][4].Split('&')[1]);
                    if (needStrength > 0)
                    {
                        int needStrengthGongFaId = int.Parse(DateFile.instance.gongFaFPowerDate[powerId][4].Split('&')[0]);
                        if (needStrengthGongFaId == int.Parse(DateFile.instance.gongFaDate[gongFaId][4]))
                        {
                            strengthNeed -= needStrength;
                        }
                    }
                }
            }
        }
        power = power * strengthNeed / attackMaxPower;
        return Mathf.Clamp(power, 0, maxStrength);
    }
    /// <summary>
    /// Skills of type 5 (column 1) use the range of weapon id 0 rather than the equipped weapon.
    /// Column 31 divided by defBaseDefScore widens both ends. For example, a minimum of 40 with
    /// column 31 at three times defBaseDefScore gives 37. Both ends are clamped to 20 to 90.
    /// </summary>
    int GetGongFaMinRange(bool isActor, int weaponId, int gongFaId)
    {
        int weapongRange = int.Parse(DateFile.instance.gongFaDate[gongFaId][1]) == 5 ? BattleVaule.instance.GetWeaponMinRange(isActor, 0) : BattleVaule.instance.GetWeaponMinRange(isActor, weaponId);
        return Mathf.Clamp(weapongRange - (int.Parse(DateFile.instance.gongFaDate[gongFaId][31]) / defBaseDefScore), 20, 90);
    }
    int GetGongFaMaxRange(bool isActor, int weaponId, int gongFaId)
    {
        int weapongRange = int.Parse(DateFile.instance.gongFaDate[gongFaId][1]) == 5 ? BattleVaule.instance.GetWeaponMaxRange(isActor, 0) : BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId);
        return Mathf.Clamp(weapongRange + (int.Parse(DateFile.instance.gongFaDate[gongFaId][31]) / defBaseDefScore), 20, 90);
    }
    /// <summary>
    /// Returns false for id 0, and on any blocking state: StrengthMax failing, a global pause,
    /// another action, defending, or a skill already in use or queued. It also returns false for a
    /// range outside the skill's limits, too few move costs (column 40) or too small a count
    /// (column 39). Finally, a weapon whose 902 value is non-zero blocks the skill when its 901
    /// value is below the skill's column 38.
    /// </summary>
    bool GongFaCanUse(bool isActor, int _gongFaId, Dictionary<int, int> _costs)
    {
        if (_gongFaId == 0)
        {
            return false;
        }
        int weaponId = GetWeaponId(isActor, -1, false);
        int usingGongFa = 0, gongFaNeed = 0;
        bool defing = false, doing = false;
        if (isActor)
        {
            usingGongFa = actorUseGongFaId;
            gongFaNeed = actorNeedUseGongFa;
            defing = actorIsDefing;
            doing = actorDoingOtherTyp > 0 || actorDoOtherTyp > 0;
        }
        else
        {
            usingGongFa = enemyUseGongFaId;
            gongFaNeed = enemyNeedUseGongFa;
            defing = enemyIsDefing;
            doing = enemyDoingOtherTyp > 0 || enemyDoOtherTyp > 0;
        }
        if (!StrengthMax(isActor, _gongFaId) || gongFaPause || doing || defing || usingGongFa > 0 || gongFaNeed > 0
            || battleRange < GetGongFaMinRange(isActor, weaponId, _gongFaId) 
            || battleRange > GetGongFaMaxRange(isActor, weaponId, _gongFaId)
            || (isActor ? BattleVaule.instance.actorMoveCosts.Count : BattleVaule.instance.enemyMoveCosts.Count) < int.Parse(DateFile.instance.gongFaDate[_gongFaId][40]) //需求班点
            || (isActor ? actorBugSize : enemyBugSize) < int.Parse(DateFile.instance.gongFaDate[_gongFaId][39]) //需求班次
            || (int.Parse(DateFile.instance.GetItemDate(weaponId, 902, true)) != 0 && int.Parse(DateFile.instance.GetItemDate(weaponId, 901, true)) < int.Parse(DateFile.instance.gongFaDate[_gongFaId][38])) //功法武器类型
            )
        {
            return false;
        }
        else
        {
            // Every needed cost type must be both held in _costs in at least the needed number and
            // listed among the weapon's cost types. A skill with no needs passes.
            List<int> weaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(weaponId));
            Dictionary<int, int> needs = GetGongFaNeedCost(isActor, _gongFaId);
            List<int> needCost = new List<int>(needs.Keys);
            for (int i = 0; i < needCost.Count; i++)
            {
                int actionTypId = needCost[i];
                int needCount = needs[actionTypId];
                if (!_costs.ContainsKey(actionTypId) || _costs[actionTypId] < needCount || !weaponCost.Contains(actionTypId))
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Columns 11 to 13 each hold "type|count", and entries with count 0 are skipped. Each discount
    /// keeps the count at 1 or more. For example, an actor count of 3 for type 0 with effect 302
    /// against team 4 goes 3 to 2, then to 1. Two columns naming the same type make Add throw
    /// ArgumentException.
    /// </summary>
    Dictionary<int, int> GetGongFaNeedCost(bool isActor, int gongFaId)
    {
        int teamKey = ActorId(isActor, false);
        Dictionary<int, int> needs = new Dictionary<int, int>();
        for (int j = 0; j < 3; j++)
        {
            int cost = int.Parse(DateFile.instance.gongFaDate[gongFaId][11 + j].Split('|')[0]);
            int num = int.Parse(DateFile.instance.gongFaDate[gongFaId][11 + j].Split('|')[1]);
            if (num > 0)
            {
                //功法效果:302: 留手
                if (cost == 0 || cost == 1 || cost == 2)
                {
                    if (GetGongFaFEffect(302, isActor, teamKey, 0))
                    {
                        num = Mathf.Max(num - 1, 1);
                    }
                }
                //功法效果:241: 行劫
                if (cost == 3 || cost == 4 || cost == 5)
                {
                    if (GetGongFaFEffect(241, isActor, teamKey, 0))
                    {
                        num = Mathf.Max(num - 1, 1);
                    }
                }
                //传言:百战必胜
                if (StartBattle.instance.enemyTeamId == 4 && isActor)
                {
                    num = Mathf.Max(num - 2, 1);
                }
                //功法效果: 308: 慈航渡
                if (cost == 6 || cost == 7 || cost == 8)
                {
                    if (GetGongFaFEffect(308, isActor, teamKey, 0))
                    {
                        num = Mathf.Max(num - 1, 1);
                    }
                }
                needs.Add(cost, num);
            }
        }
        return needs;
    }
    /// <summary>
    /// Only the actor's buttons are updated. Each child's name is split on commas and field 1 is
    /// taken as the skill id. That id locates the "GongFaIcon,&lt;id&gt;" child, whose button is
    /// enabled according to GongFaCanUse. GetActorCost is read again for each button.
    /// </summary>
    void SetGongFaToggleCanUse()
    {
        for (int i = 0; i < actorGongFaHolder.Length; i++)
        {
            //当前班次
            for (int j = 0; j < actorGongFaHolder[i].childCount; j++)
            {
                Transform gongfaBtnTrans = actorGongFaHolder[i].GetChild(j);
                int gongFaId = int.Parse(gongfaBtnTrans.name.Split(',')[1]);
                gongfaBtnTrans.Find("GongFaIcon," + gongFaId).GetComponent<Button>().interactable = GongFaCanUse(true, gongFaId, GetActorCost(true));
            }
        }
    }
}
