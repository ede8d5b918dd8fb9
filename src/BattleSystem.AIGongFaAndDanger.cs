/*
 * Battle AI helpers that rank a side's attack, defense and movement gongfa by additive integer
 * scores, judge danger from HP/SP ratios and range-based danger tables, and handle enemy switching
 * and scene setup. Every helper takes an isActor flag that picks the player-side or enemy-side
 * fields, and ActorId maps that flag to an actor. GetGongFaScore writes its result into
 * Player_AttackGongFa or AI_AttackGongFa. The defense and move pickers instead return the
 * best-scoring id, or 0 when no candidate scores above zero. Most ratios are scaled by
 * attackMaxPower, which acts as the full-scale value. Awake publishes the singleton, and Start
 * hides the windows and hooks the Spine animation callbacks.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// 获取攻击功法得分表
    /// </summary>
    private void GetGongFaScore(bool isActor)
    {
        int actorId = ActorId(isActor);
        Dictionary<int, int[]> _AttackGongFa = new Dictionary<int, int[]>();
        // Keys are copied into a list so they can be indexed by position. When the side has no
        // attack gongfa the method returns at once, and the previously stored score table is left
        // as it was.
        List<int> keyList = new List<int>((isActor ? actorAttackGongFas : enemyAttackGongFas).Keys);
        if (keyList.Count <= 0) return;

        int MaxGongFaNum = 500;
        // The danger value picks how far into the key list scoring starts: higher danger starts
        // earlier and scores more entries. Example with danger 100 and 4 keys: startIndex = 500 -
        // 100 = 400, the bucket size is 500 / 4 = 125, so star2 = 400 / 125 = 3 and only the last
        // key is scored. At danger 500, star2 is 0 and all keys are scored.
        int startIndex = MaxGongFaNum - Mathf.Clamp(isActor ? Player_Danger : AI_Danger, 1, MaxGongFaNum);
        // star2 can reach the key count. With 3 keys and danger 1, 499 / 166 gives 3, so no entry
        // is scored and the stored table ends up empty.
        int star2 = startIndex / (MaxGongFaNum / keyList.Count);
        // 遍历功法
        for (int i = star2; i < keyList.Count; i++)
        {
            int id = keyList[i];
            // Slot 0 accumulates the score. Slots 1 and 2 start at -1 and are not written in this
            // method.
            _AttackGongFa.Add(id, new int[3] { 0, -1, -1 });
            // 10000 1位伤害类型 1位减少伤害类型
            _AttackGongFa[id][0] += (isActor ? AI_DefPower - AI_MefPower : Player_DefPower - Player_MefPower) > 0 ? 5000 * BattleVaule.instance.SetGongFaSpDamage(actorId, id) / attackMaxPower : 0;
            _AttackGongFa[id][0] += (isActor ? AI_MefPower - AI_DefPower : Player_MefPower - Player_DefPower) > 0 ? 5000 * (attackMaxPower - BattleVaule.instance.SetGongFaSpDamage(actorId, id)) / attackMaxPower : 0;
            // 10000 2位命中
            int EveHit = BattleVaule.instance.SetGongFaValue(isActor, actorId, true, id, 603, -1);
            float IsEveHit = Mathf.Clamp(EveHit / (float)Mathf.Max(1, isActor ? AI_EveDef : Player_EveDef) * Mathf.Max(attackMaxPower, 200 - int.Parse(DateFile.instance.gongFaDate[id][613]) * 2) / attackMaxPower, 0, 1);
            _AttackGongFa[id][0] += EveHit == -1 ? 2500 : Convert.ToInt32(2500 * IsEveHit);
            int RelHit = BattleVaule.instance.SetGongFaValue(isActor, actorId, true, id, 602, -1);
            float IsRelHit = Mathf.Clamp(RelHit / (float)Mathf.Max(1, isActor ? AI_RelDef : Player_RelDef) * Mathf.Max(attackMaxPower, 200 - int.Parse(DateFile.instance.gongFaDate[id][612]) * 2) / attackMaxPower, 0, 1);
            _AttackGongFa[id][0] += RelHit == -1 ? 2500 : Convert.ToInt32(2500 * IsRelHit);
            int BolHit = BattleVaule.instance.SetGongFaValue(isActor, actorId, true, id, 601, -1);
            float IsBolHit = Mathf.Clamp(BolHit / (float)Mathf.Max(1, isActor ? AI_BolDef : Player_BolDef) * Mathf.Max(attackMaxPower, 200 - int.Parse(DateFile.instance.gongFaDate[id][611]) * 2) / attackMaxPower, 0, 1);
            _AttackGongFa[id][0] += BolHit == -1 ? 2500 : Convert.ToInt32(2500 * IsBolHit);
            // 生效概率
            if (isActor)
            {
                // Slot 2 of the side's own attack gongfa entry is added as-is.
                _AttackGongFa[id][0] += actorAttackGongFas[id][2];
                // A positive column 37 value earns a flat 1000. If the gongfa is listed in the
                // side's bad-gongfa table, it earns that only when the listed value has reached
                // the column value. The whole score is then scaled by the listed value /
                // attackMaxPower, so a listed value of half attackMaxPower halves the score.
                int GongFaWait = int.Parse(DateFile.instance.gongFaDate[id][37]);
                if (Player_BadGongFa.ContainsKey(id))
                {
                    int Hp = Player_BadGongFa[id];
                    if (GongFaWait > 0 && Hp >= GongFaWait) _AttackGongFa[id][0] += 1000;
                    _AttackGongFa[id][0] = _AttackGongFa[id][0] * Hp / attackMaxPower;
                }
                else if (GongFaWait > 0) _AttackGongFa[id][0] += 1000;
            }
            else
            {
                _AttackGongFa[id][0] += enemyAttackGongFas[id][2];
                // Same rules as the player branch, reading the enemy tables.
                int GongFaWait = int.Parse(DateFile.instance.gongFaDate[id][37]);
                if (AI_BadGongFa.ContainsKey(id))
                {
                    int Hp = AI_BadGongFa[id];
                    if (GongFaWait > 0 && Hp >= GongFaWait) _AttackGongFa[id][0] += 1000;
                    _AttackGongFa[id][0] = _AttackGongFa[id][0] * Hp / attackMaxPower;
                }
                else if (GongFaWait > 0) _AttackGongFa[id][0] += 1000;
            }
        }
        if (isActor)
        {
            // The stored table is cleared and refilled with cloned arrays, so it shares no array
            // instances with the local dictionary.
            Player_AttackGongFa.Clear();
            List<int> _keyList = new List<int>(_AttackGongFa.Keys);
            for (int p = 0; p < _keyList.Count; p++) Player_AttackGongFa.Add(_keyList[p], (int[])_AttackGongFa[_keyList[p]].Clone());
        }
        else
        {
            AI_AttackGongFa.Clear();
            List<int> _keyList = new List<int>(_AttackGongFa.Keys);
            for (int p = 0; p < _keyList.Count; p++) AI_AttackGongFa.Add(_keyList[p], (int[])_AttackGongFa[_keyList[p]].Clone());
        }
    }
    /// <summary>
    ///  获取防御功法得分表
    /// </summary>
    /// 
    /// <param name="magic">攻击功法类型</param>
    /// <param name="useGongFaId">敌人当前使用的功法</param>
    private int GetDefGongFaScore(bool isActor, int magic, int useGongFaId, float useGongFaTime, int weaponId, bool canUse = false)
    {
        // When entry 1 of the side's defense-gongfa array in BattleVaule is positive, nothing is
        // scored and 0 is returned.
        if ((isActor ? BattleVaule.instance.actorDefGongFa[1] : BattleVaule.instance.enemyDefGongFa[1]) > 0) return 0;
        // 计算功法得分
        Dictionary<int, int> scoreBoard = new Dictionary<int, int>();
        int actorId = ActorId(isActor);
        int targetId = ActorId(!isActor);
        // 防御值
        int gangDefDefuse = BattleVaule.instance.GetDeferDefuse(isActor, actorId, true, 0, 0);
        int gangMefDefuse = BattleVaule.instance.GetDeferDefuse(isActor, actorId, true, 1, 0);
        int gangSpDefuse = BattleVaule.instance.GetDeferDefuse(isActor, actorId, true, 3, 0);
        int gangHpDefuse = BattleVaule.instance.GetDeferDefuse(isActor, actorId, true, 4, 0);
        int gangDefDeHit = BattleVaule.instance.GetDeferDefuse(isActor, actorId, true, 5, 0);
        List<int> weaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(weaponId));
        // 攻击类型值
        int BolHit = 0;
        int RelHit = 0;
        int EveHit = 0;
        // With an incoming gongfa, the opponent's three hit values are read for it with the given
        // weapon. Otherwise they stay 0 and the weapon's cost types decide the flags below.
        if (useGongFaId != 0)
        {
            EveHit = BattleVaule.instance.SetGongFaValue(!isActor, targetId, true, useGongFaId, 601, weaponId);
            RelHit = BattleVaule.instance.SetGongFaValue(!isActor, targetId, true, useGongFaId, 602, weaponId);
            BolHit = BattleVaule.instance.SetGongFaValue(!isActor, targetId, true, useGongFaId, 603, weaponId);
        }
        bool canEveCost = false;
        // A hit kind counts when the incoming gongfa has a positive value for it. With no gongfa,
        // it counts when any cost type of the weapon has attack-type column 1 equal to 1 (2 and 3
        // for the next two flags).
        if (useGongFaId != 0)
        {
            canEveCost = EveHit > 0;
        }
        else
        {
            // 检查是否可以使用以该攻击类型为消耗为权重的防御功法
            for (int i = 0; i < weaponCost.Count; i++)
            {
                if (int.Parse(DateFile.instance.attackTypDate[weaponCost[i]][1]) == 1)
                {
                    canEveCost = true;
                    break;
                }
            }
        }
        bool canRelCost = false;
        if (useGongFaId != 0)
        {
            canRelCost = RelHit > 0;
        }
        else
        {
            // 检查是否可以使用以该攻击类型为消耗为权重的防御功法
            for (int i = 0; i < weaponCost.Count; i++)
            {
                if (int.Parse(DateFile.instance.attackTypDate[weaponCost[i]][1]) == 2)
                {
                    canRelCost = true;
                    break;
                }
            }
        }
        bool canBolCost = false;
        if (useGongFaId != 0)
        {
            canBolCost = BolHit > 0;
        }
        else
        {
            // 检查是否可以使用以该攻击类型为消耗为权重的防御功法
            for (int i = 0; i < weaponCost.Count; i++)
            {
                if (int.Parse(DateFile.instance.attackTypDate[weaponCost[i]][1]) == 3)
                {
                    canBolCost = true;
                    break;
                }
            }
        }
        // 对普通攻击的防御功法使用率
        int eveHit = useGongFaId != 0 ? (EveHit * 120 / attackMaxPower) : (isActor ? AI_BolHit : Player_BolHit);
        int relHit = useGongFaId != 0 ? (RelHit * 120 / attackMaxPower) : (isActor ? AI_RelHit : Player_RelHit);
        int bolHit = useGongFaId != 0 ? (BolHit * 120 / attackMaxPower) : (isActor ? AI_EveHit : Player_EveHit);
        int hpDamage = isActor ? Player_HpDamage : AI_HpDamage;
        int spDamage = isActor ? Player_SpDamage : AI_SpDamage;
        // 选择最佳的防御功法
        List<int> defGongFaKey = isActor ? new List<int>(actorDefGongFas.Keys) : new List<int>(enemyDefGongFas.Keys);
        for (int j = 0; j < defGongFaKey.Count; j++)
        {
            int gongFaId = defGongFaKey[j];
            // 检查是否可用
            if (!canUse && !GongFaCanUse(isActor, gongFaId, GetActorCost(isActor))) continue;
            // 检查防御功法是否可用，如果在使用其它功法就不会看其他功法持续时间
            if (useGongFaId != 0)
            {
                // While a gongfa is incoming, a candidate is skipped if its duration at the
                // current use speed (speed floored at 0.01) is at least useGongFaTime. It is also
                // skipped if GetDefGongFaRund / defDefScore is less than the time left over.
                float gongFaLast = BattleVaule.instance.GetGongFaMaxUseTime(gongFaId) / Mathf.Max(BattleVaule.instance.GetGongFaUseingSpeed(actorId), 0.01f);
                if (gongFaLast >= useGongFaTime) continue;
                if (BattleVaule.instance.GetDefGongFaRund(gongFaId) / defDefScore < useGongFaTime - gongFaLast) continue;
            }
            scoreBoard.Add(gongFaId, 0);
            // 任何时候都考虑减伤
            scoreBoard[gongFaId] += (isActor ? actorDefGongFas[gongFaId] : enemyDefGongFas[gongFaId])[2];
            #region 功法减伤 & 攻击类型
            // 根据伤害类型选择优先级
            if (magic < attackMaxPower)
            {
                // 是否拥有减伤
                if (float.Parse(DateFile.instance.gongFaDate[gongFaId][41]) > 0 || float.Parse(DateFile.instance.gongFaDate[gongFaId][43]) > 0 && gangDefDefuse > 0)
                {
                    int newGangDefDefuse = (gangDefDefuse * (attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 43)) / attackMaxPower) + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 41);
                    scoreBoard[gongFaId] += (newGangDefDefuse - gangDefDefuse) * defBaseDefScore;
                    // When HP damage outweighs SP damage, a share of defDefScore is added. For
                    // hpDamage 300 and spDamage 100 the share is (attackMaxPower - attackMaxPower
                    // / 3) / attackMaxPower, about two thirds.
                    if (hpDamage > spDamage)
                    {
                        scoreBoard[gongFaId] += defDefScore * (attackMaxPower - spDamage * attackMaxPower / hpDamage) / attackMaxPower;
                    }
                }
            }
            if (magic > 0)
            {
                // Same precedence and formula as the Def branch, using columns 42 and 44 and the
                // Mef defense value.
                if (float.Parse(DateFile.instance.gongFaDate[gongFaId][42]) > 0 || float.Parse(DateFile.instance.gongFaDate[gongFaId][44]) > 0 && gangMefDefuse > 0)
                {
                    int newGangMefDefuse = gangMefDefuse * (attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 44)) / attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 42);
                    scoreBoard[gongFaId] += (newGangMefDefuse - gangMefDefuse) * defBaseDefScore;
                    if (spDamage > hpDamage)
                    {
                        scoreBoard[gongFaId] += defDefScore * (attackMaxPower - hpDamage * attackMaxPower / spDamage) / attackMaxPower;
                    }
                }
            }
            // 是否在攻击范围内
            bool inAttackRange = battleRange <= int.Parse(DateFile.instance.gongFaDate[gongFaId][55]) / defBaseDefScore;
            // 反击概率
            int gangDefoCue = BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 51);
            // Each covered hit kind adds 5000 when its improved defense beats both the old value
            // and the incoming threshold. It adds a further 2000 × value 51 / attackMaxPower when
            // in range with a positive column 51. The counter bonus can therefore be counted once
            // per kind, up to three times.
            if (canEveCost)
            {
                int newGangSpDefuse = gangSpDefuse * (attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 48)) / attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 45);
                if (newGangSpDefuse > gangSpDefuse && newGangSpDefuse > eveHit)
                {
                    scoreBoard[gongFaId] += 5000;
                    // 其他考虑，是否可以反击
                    if (inAttackRange && float.Parse(DateFile.instance.gongFaDate[gongFaId][51]) > 0)
                    {
                        scoreBoard[gongFaId] += 2000 * gangDefoCue / attackMaxPower;
                    }
                }
            }
            if (canRelCost)
            {
                int newGangHpDefuse = gangHpDefuse * (attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 49)) / attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 46);
                if (newGangHpDefuse > gangHpDefuse && newGangHpDefuse > relHit)
                {
                    scoreBoard[gongFaId] += 5000;
                    if (inAttackRange && float.Parse(DateFile.instance.gongFaDate[gongFaId][51]) > 0)
                    {
                        scoreBoard[gongFaId] += 2000 * gangDefoCue / attackMaxPower;
                    }
                }
            }
            if (canBolCost)
            {
                // This kind scales by the value read with defBaseDetackScore as its key, then adds
                // value 47.
                int newGangDefDeHit = gangDefDeHit * (attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, defBaseDetackScore)) / attackMaxPower + BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 47);
                if (newGangDefDeHit > gangDefDeHit && newGangDefDeHit > bolHit)
                {
                    scoreBoard[gongFaId] += 5000;
                    // 其他考虑，是否可以反击
                    if (inAttackRange && float.Parse(DateFile.instance.gongFaDate[gongFaId][51]) > 0)
                    {
                        scoreBoard[gongFaId] += 2000 * gangDefoCue / attackMaxPower;
                    }
                }
            }
            if (inAttackRange)
            {
                // In range, columns 52 and 53 each add defBaseDetackScore × their value /
                // attackMaxPower. Each also adds up to 2000, weighted toward the Def side by
                // (attackMaxPower - magic) or toward the Mef side by magic.
                if (float.Parse(DateFile.instance.gongFaDate[gongFaId][52]) > 0 && magic < attackMaxPower)
                {
                    int gangDefUp = BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 52);
                    scoreBoard[gongFaId] += defBaseDetackScore * gangDefUp / attackMaxPower;
                    scoreBoard[gongFaId] += 2000 * (attackMaxPower - magic) / attackMaxPower;
                }
                if (float.Parse(DateFile.instance.gongFaDate[gongFaId][53]) > 0 && magic > 0)
                {
                    int gangDefHpUp = BattleVaule.instance.SetGongFaValue(isActor, actorId, true, gongFaId, 53);
                    scoreBoard[gongFaId] += defBaseDetackScore * gangDefHpUp / attackMaxPower;
                    scoreBoard[gongFaId] += 2000 * magic / attackMaxPower;
                }
            }
            #endregion
        }
        // The best score wins by strict comparison, so ties keep the earliest key. If every score
        // is 0 or below, the method returns 0, meaning no defense gongfa.
        int maxKey = 0;
        int maxScore = 0;
        List<int> scoreKey = new List<int>(scoreBoard.Keys);
        for (int j = 0; j < scoreKey.Count; j++)
        {
            int key = scoreKey[j];
            if (scoreBoard[key] > maxScore)
            {
                maxScore = scoreBoard[key];
                maxKey = key;
            }
        }
        return maxKey;
    }
    /// <summary>
    /// 获取移动功法得分表
    /// </summary>
    /// <param name="isActor">是否是角色侧</param>
    /// <param name="moveToRange">角色前往的距离</param>
    /// <param name="legGongFa">敌人正在使用的功法</param>
    /// <param name="useGongFaTime">敌人使用功法的时间</param>
    private int GetMoveGongFa(bool isActor, int moveToRange, int legGongFa = 0, float useGongFaTime = 0, bool canUse = false)
    {
        bool canMove = BattleVaule.instance.HaveMoveCost(isActor, true, false, true);
        // Math.Abs(x) <= 0 holds only for zero. So with no incoming gongfa time and movement cost
        // available, no move gongfa is picked.
        if (Math.Abs(useGongFaTime) <= 0 && canMove)
            return 0;
        int actorId = ActorId(isActor);
        // 默认走路功法
        int _Speed = BattleVaule.instance.GetMoveSpeed(isActor, actorId, true, canMove, 0);
        int _Range = BattleVaule.instance.GetMoveRange(isActor, actorId, true, canMove, 0);
        if (_Speed <= 0 || _Range <= 0)
            return 0;
        // 要前往的距离
        int battleMoveToRange = Mathf.Abs(battleRange - moveToRange);
        Dictionary<int, int> scoreBoard = new Dictionary<int, int>();
        List<int> moveGongFaKey = isActor ? new List<int>(actorMoveGongFas.Keys) : new List<int>(enemyMoveGongFas.Keys);
        for (int i = 0; i < moveGongFaKey.Count; i++)
        {
            int gongFaId = moveGongFaKey[i];
            // 检查是否可用
            if (!canUse && !GongFaCanUse(isActor, gongFaId, GetActorCost(isActor))) continue;
            int upSpeed = BattleVaule.instance.GetMoveSpeed(isActor, actorId, true, true, gongFaId);
            int upRange = BattleVaule.instance.GetMoveRange(isActor, actorId, true, true, gongFaId);
            // 检查是否是行走功法
            if (upSpeed <= 0 || upRange <= 0) continue;
            // 检查行走功法是否应该使用
            int upRund = BattleVaule.instance.GetMoveGongFaRund(gongFaId);
            // Candidates whose GetMoveGongFaRund is below legGongFa are dropped, so legGongFa
            // works as a minimum.
            if (upRund < legGongFa) continue;
            // 检查行走功法是否可用，如果在使用其它功法就不会看其他功法持续时间
            if (useGongFaTime > 0)
            {
                // While a gongfa is incoming, the candidate must finish before useGongFaTime and
                // must take enough steps in the time left. Example: distance 25 and upRange 10
                // need 3 steps. With last 6 and a step cost of 2 it can take 3 steps, so it stays
                // only if upRund is also at least 3.
                float gongFaLast = BattleVaule.instance.GetGongFaMaxUseTime(gongFaId) / Mathf.Max(BattleVaule.instance.GetGongFaUseingSpeed(actorId), 0.01f);
                if (gongFaLast >= useGongFaTime) continue;
                // 已经使用的时间
                float last = useGongFaTime - gongFaLast;
                // 动一步需要的时间
                float oneMoveCost = Mathf.Max(maxMoveTime / Mathf.Max(upSpeed, 1), 1);
                // 在动到消耗最大距离之前使用完功法总共需要的时间
                int hasUseUupRange = Mathf.FloorToInt(last / oneMoveCost);
                // 需要的消耗
                int needMoveCost = Mathf.CeilToInt(battleMoveToRange / (float)Mathf.Max(upRange, 1));
                if (needMoveCost > Mathf.Min(hasUseUupRange, upRund)) continue;
            }
            scoreBoard.Add(gongFaId, 0);
            // Each rund is worth 500. With a positive legGongFa the score stops here, so
            // candidates are ranked by rund alone.
            scoreBoard[gongFaId] += 500 * upRund;
            if (legGongFa > 0) continue;
            scoreBoard[gongFaId] += (isActor ? actorMoveGongFas[gongFaId] : enemyMoveGongFas[gongFaId])[2];
            // 1位更快，更远
            if (upSpeed > _Speed) scoreBoard[gongFaId] += 5000 * (upSpeed * defBaseDetackScore / _Speed) / attackMaxPower;
            if (upRange > _Range) scoreBoard[gongFaId] += 2500 * (upRange * defBaseDetackScore / _Range) / attackMaxPower;
            if (battleMoveToRange > _Range) scoreBoard[gongFaId] += 2500 * (battleMoveToRange * defBaseDetackScore / Mathf.Max(_Range, 1)) / attackMaxPower;
        }
        // Same strict best-score pick as the defense picker; 0 means no move gongfa.
        int maxKey = 0;
        int maxScore = 0;
        List<int> scoreKey = new List<int>(scoreBoard.Keys);
        for (int j = 0; j < scoreKey.Count; j++)
        {
            int key = scoreKey[j];
            if (scoreBoard[key] > maxScore)
            {
                maxScore = scoreBoard[key];
                maxKey = key;
            }
        }
        return maxKey;
    }

    /// <summary>
    /// 设置要使用的功法
    /// </summary>
    /// <param name="gongFaId">功法ID</param>
    /// <param name="needRange">需要的距离</param>
    /// <param name="restGongFaWait">是否重置等待功法时间</param>
    private void SetAIUseGongFa(bool isActor, int gongFaId, int needRange, bool restGongFaWait = false)
    {
        // The else binds to the inner if, so a wait reset happens only when restGongFaWait is
        // true, and then on the matching side's timer.
        if (restGongFaWait) if (isActor) Player_WaitGongFa = Player_MaxGongFaWait; else AI_WaitGongFa = AI_MaxGongFaWait;
        // The needed range is set before the gongfa id.
        SetNeedRange(isActor, needRange);
        SetUseGongFa(isActor, gongFaId);
    }
    /// <summary>
    /// 危险判断
    /// </summary>
    private bool IsDanger(bool isActor)
    {
        int actorId = ActorId(isActor);
        // HP and SP become fractions of attackMaxPower, with maxima floored at 1. The result is
        // true when either is at or above defBaseDetackScore × battleLoseTyp / attackMaxPower.
        int hp = ActorMenu.instance.Hp(actorId, true) * attackMaxPower / Mathf.Max(1, ActorMenu.instance.MaxHp(actorId));
        int sp = ActorMenu.instance.Sp(actorId, true) * attackMaxPower / Mathf.Max(1, ActorMenu.instance.MaxSp(actorId));
        int maxBattleLoseType = defBaseDetackScore * StartBattle.instance.battleLoseTyp / attackMaxPower;
        return hp >= maxBattleLoseType || sp >= maxBattleLoseType;
    }
    /// <summary>
    /// 角色安危判断
    /// </summary>
    private bool BattlerIsDanger(int actorId)
    {
        int hp = ActorMenu.instance.Hp(actorId, true) * attackMaxPower / Mathf.Max(1, ActorMenu.instance.MaxHp(actorId));
        int sp = ActorMenu.instance.Sp(actorId, true) * attackMaxPower / Mathf.Max(1, ActorMenu.instance.MaxSp(actorId));
        // The threshold share is defBaseDetackScore plus actor resource 4, clamped to
        // defBaseDetackScore..80, then scaled by battleLoseTyp / attackMaxPower.
        int maxBattleLoseType = Mathf.Clamp(defBaseDetackScore + ActorMenu.instance.GetActorResources(actorId)[4], defBaseDetackScore, 80) * StartBattle.instance.battleLoseTyp / attackMaxPower;
        // For the main enemy, three actor or gang data checks can return true before the HP/SP
        // test.
        if (actorId == mianEnemyId)
        {
            if (int.Parse(DateFile.instance.GetActorDate(actorId, 6, false)) == 1)
                return true;
            if (int.Parse(DateFile.instance.GetActorDate(actorId, 11, false)) <= 14)
                return true;
            // A gang id of 0 skips the gang lookup.
            int gangId = int.Parse(DateFile.instance.GetActorDate(actorId, 19, false));
            if (gangId != 0 && int.Parse(DateFile.instance.GetGangDate(gangId, 12)) == 1)
                return true;
        }
        return hp >= maxBattleLoseType || sp >= maxBattleLoseType;
    }
    /// <summary>
    /// 距离判断
    /// </summary>
    /// <param name="minRange">最小距离</param>
    /// <param name="maxRange">最大距离</param>
    private bool IsDangerRange(bool isActor, int minRange, int maxRange)
    {
        int actorId = ActorId(isActor);
        // The side's range table is copied. It is keyed by range, with HP danger in slot 0 and SP
        // danger in slot 1.
        Dictionary<int, int[]> DangerRange = new Dictionary<int, int[]>(isActor ? Player_DangerRange : AI_DangerRange);
        int dangerHp = 0;
        int dangerSp = 0;
        List<int> keyList = new List<int>(DangerRange.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            int range = keyList[i];
            // Both bounds are exclusive: a range equal to minRange or maxRange is not counted.
            if (range > minRange && range < maxRange)
            {
                dangerHp += DangerRange[range][0];
                dangerSp += DangerRange[range][1];
            }
        }
        // The summed danger is compared as a percentage of max HP or SP. For dangerHp 300 and
        // MaxHp 1000 that is 30, tested against maxDoOtherTime × battleLoseTyp / attackMaxPower.
        int maxBattleLoseType = maxDoOtherTime * StartBattle.instance.battleLoseTyp / attackMaxPower;
        return (dangerHp > 0 && dangerHp * 100f / Mathf.Max(1, ActorMenu.instance.MaxHp(actorId)) >= maxBattleLoseType) || (dangerSp > 0 && dangerSp * 100f / Mathf.Max(1, ActorMenu.instance.MaxSp(actorId)) >= maxBattleLoseType);
    }
    /// <summary>
    /// 测试用
    /// </summary>
    private void ShowAIDate(bool isActor)
    {
        // Debug readout that writes the side's AI state into its test text; weapon ranges are
        // divided by 10 for display.
        if (isActor)
        {
            int weaponId = GetWeaponId(isActor, Player_NeedUseWeaponIndex);
            testPlayerDateText.text = string.Format("危险:{0}\n等待功法:{1}\n等待攻击:{2}\n等待治疗：{3}/{4}\n要使用的功法:{5}\n要使用的武器:{6}\n{7}~{8}\n要前往的防御距离:{9}\n要前往的疗伤距离:{10}\n要前往的回避距离:{11}\n逃跑计时：{12}",
                Player_Danger,
                Player_WaitGongFa,
                Player_WaitAttack,
                Player_WaitHeal,
                Player_MaxWaitHeal,
                DateFile.instance.gongFaDate[Player_ReadyGongFaId][0],
                DateFile.instance.GetItemDate(weaponId, 0, false),
                BattleVaule.instance.GetWeaponMinRange(isActor, weaponId) / 10f,
                BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId) / 10f,
                Player_MoveToDefRange,
                Player_MoveToHealRange,
                Player_MoveToUnAttackRange,
                Player_RunTime);
        }
        else
        {
            int weaponId = GetWeaponId(isActor, AI_NeedUseWeaponIndex);
            testAiDateText.text = string.Format("危险:{0}\n等待功法:{1}\n等待攻击:{2}\n等待治疗：{3}/{4}\n要使用的功法:{5}\n要使用的武器:{6}\n{7}~{8}\n要前往的防御距离:{9}\n要前往的疗伤距离:{10}\n要前往的回避距离:{11}\n逃跑计时：{12}",
                AI_Danger,
                AI_WaitGongFa,
                AI_WaitAttack,
                AI_WaitHeal,
                AI_MaxWaitHeal,
                DateFile.instance.gongFaDate[AI_ReadyGongFaId][0],
                DateFile.instance.GetItemDate(weaponId, 0, false),
                BattleVaule.instance.GetWeaponMinRange(isActor, weaponId) / 10f,
                BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId) / 10f,
                AI_MoveToDefRange,
                AI_MoveToHealRange,
                AI_MoveToUnAttackRange,
                AI_RunTime);
        }
    }
    /// <summary>
    /// 角色逃跑后切换敌人
    /// </summary>
    /// <param name="index">横板ID</param>
    private void ChangeEnemy(int index)
    {
        // The pause lasts 5 plus the ShowBaseGongFaState result. Face 0 slides out from 1.2 s and
        // finishes at 1.8 s, exactly when the face at index slides in. The enemy body moves off
        // alongside face 0, then SetNewEnemy(index) is started as a coroutine.
        changeEnemyIndex = 0;
        TimePause(1f, true, 5f + ShowBaseGongFaState(false, false));
        CloseGongFaName(false);
        ClearAllAnimation(false, false, -1);
        PlayAnimation(0, "C_005", false, false, false);
        enemyChangeWeaponAddPower = -1;
        enemyChangeWeaponPowerText.text = "";
        enemyWeaponUp.SetActive(false);
        enemyActorFace[0].transform.DOLocalMoveX(300f, 0.6f).SetDelay(1.2f).SetEase(Ease.InOutBack);
        enemyActorFace[index].transform.DOLocalMoveX(150f, 0.6f).SetDelay(1.8f).SetEase(Ease.InOutBack);
        enemy.transform.DOLocalMoveX(1800f, 0.6f).SetDelay(1.2f);
        StartCoroutine(SetNewEnemy(index));
    }

    private void Awake()
    {
        // Publishes this component as the shared static instance.
        instance = this;
    }
    private void Start()
    {
        battleWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
        battleWindow.SetActive(false);
        autoBattleText.text = DateFile.instance.battleTypDate[2001][0];
        timePauseText.text = DateFile.instance.massageDate[5][2];

        battleEndWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
        battleEndWindow.transform.localScale = new Vector3(5f, 5f, 1f);
        // All Graphic children are faded to alpha 0 instantly while the window is still active.
        // This step must come before SetActive(false), since GetComponentsInChildren skips
        // inactive objects by default.
        Component[] btnTexts = battleEndWindow.GetComponentsInChildren<Component>();
        foreach (Component textCom in btnTexts)
        {
            if (textCom is Graphic graphic)
            {
                graphic.CrossFadeAlpha(0f, 0f, true);
            }
        }
        battleEndWindow.SetActive(false);
        // Labels come from one message entry split on '|'. That entry must have at least as many
        // pieces as battleEndName has elements.
        for (int i = 0; i < battleEndName.Length; i++)
        {
            battleEndName[i].text = DateFile.instance.massageDate[5005][0].Split('|')[i];
        }

        battleEndMask.transform.localPosition = new Vector3(0f, 0f, 0f);
        battleEndMask.alpha = 0f;
        battleEndMask.gameObject.SetActive(false);
        // Both need-range sliders share the 20..90 range.
        actorNeedRangeSlider.minValue = 20f;
        actorNeedRangeSlider.maxValue = 90f;
        enemyNeedRangeSlider.minValue = 20f;
        enemyNeedRangeSlider.maxValue = 90f;
        // Each of the four Spine skeletons gets its own event and completion handler, and all play
        // at 1.2x speed.
        actor.AnimationState.Event += ActorActionEvent;
        enemy.AnimationState.Event += EnemyActionEvent;
        otherActor.AnimationState.Event += OtherActorActionEvent;
        otherEnemy.AnimationState.Event += OtherEnemyActionEvent;
        actor.AnimationState.Complete += ActorActionEnd;
        enemy.AnimationState.Complete += EnemyActionEnd;
        otherActor.AnimationState.Complete += OtherActorActionEnd;
        otherEnemy.AnimationState.Complete += OtherEnemyActionEnd;
        actor.AnimationState.TimeScale = 1.2f;
        enemy.AnimationState.TimeScale = 1.2f;
        otherActor.AnimationState.TimeScale = 1.2f;
        otherEnemy.AnimationState.TimeScale = 1.2f;
    }
}
