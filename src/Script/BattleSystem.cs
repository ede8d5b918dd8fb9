/*
 * Resolves one hit against a battler in the turn-based battle: SetDamage takes a raw injury power
 * and runs it through chains of gongfa effect checks, each of which can cancel, scale or redirect
 * it. Power first goes to the defender's dp pool when the hit carries no part damage, and whatever
 * remains is scaled by an accumulated damageRate, recorded with AddBattleInjury, shown as floating
 * text and reported to the AI helpers. The method can call itself with the sides swapped to deal
 * rebound damage, passing canDefttack false so the rebound cannot bounce again. Shared battle
 * fields such as the actor and enemy sp arrays, action costs and battleRange are read throughout,
 * and several effects change them mid-hit.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// isActor selects the defending side, deferKey and attackerKey are the two battlers' keys,
	/// damageTyp 0 and 1 pick paired effects and injury columns, and getWin is passed through to
	/// the hp/sp bar update at the end.
	/// </summary>
	private void SetDamage(bool isActor, int damageTyp, int injuryId, int injuryPower, int deferKey, int attackerKey, float damageMassageSize, bool canDefttack = true, bool getWin = true)
	{
		// Cleared by effects 30005 and 40005 so that a hit multiplied by them skips the low hp/sp
		// reactions near the end.
		bool canTriggerHurtEffect = true;
		// Index 0 holds the effect id to show when a rebound fires and index 1 the extra rebound
		// rate added to attackMaxPower; an id of 0 means no bonus.
		int[] reboundBonus = new int[2];
		// The defender's single active defence effect id, which selects the branch of each of the
		// switches below.
		int defEffectId = NowDefEffectId(isActor, deferKey);
		// Column 3 of the injury row is the body part; this value decides whether the hit bypasses
		// the dp pool and also adds to damageRate later.
		int partDamageValue = BattleVaule.instance.DamagePartValue(deferKey, int.Parse(DateFile.instance.injuryDate[injuryId][3]));
		// Effect 222 on the attacking side adds a qi-based part value, shown only when it is
		// positive.
		if (GetGongFaFEffect(222, !isActor, attackerKey))
		{
			int qiPartValue = BattleVaule.instance.QiDamagePartValue(deferKey, int.Parse(DateFile.instance.injuryDate[injuryId][3]));
			if (qiPartValue > 0)
			{
				partDamageValue += qiPartValue;
				ShowBattleState(222, isActor);
			}
		}
		// Index 0 of this array gates effects 5204 and 204, and it is passed to GetAttackDef when
		// a rebound is computed.
		int[] defGongFa = (isActor ? BattleVaule.instance.actorDefGongFa : BattleVaule.instance.enemyDefGongFa);
		if (partDamageValue > 0)
		{
			if (defGongFa[0] > 0 && GetGongFaFEffect(5204, isActor, deferKey))
			{
				partDamageValue = 0;
			}
			// The fourth argument is a value derived from battleRange; effects 5250 and 5272 pass
			// opposite range terms.
			if (GetGongFaFEffect(5250, isActor, deferKey, battleRange - 20))
			{
				partDamageValue = 0;
			}
			if (GetGongFaFEffect(5272, isActor, deferKey, 90 - battleRange))
			{
				partDamageValue = 0;
			}
		}
		// Effect 30004 cancels the hit only when all four of the defender's sp values are at least
		// twice the attacker's; one lower value lets it through.
		if (GetGongFaFEffect(30004, isActor, deferKey))
		{
			if (isActor)
			{
				if (actorGongFaSp[deferKey][0] >= enemyGongFaSp[attackerKey][0] * 2 && actorGongFaSp[deferKey][1] >= enemyGongFaSp[attackerKey][1] * 2 && actorGongFaSp[deferKey][2] >= enemyGongFaSp[attackerKey][2] * 2 && actorGongFaSp[deferKey][3] >= enemyGongFaSp[attackerKey][3] * 2)
				{
					ShowBattleState(30004, isActor);
					injuryPower = 0;
				}
			}
			else if (enemyGongFaSp[deferKey][0] >= actorGongFaSp[attackerKey][0] * 2 && enemyGongFaSp[deferKey][1] >= actorGongFaSp[attackerKey][1] * 2 && enemyGongFaSp[deferKey][2] >= actorGongFaSp[attackerKey][2] * 2 && enemyGongFaSp[deferKey][3] >= actorGongFaSp[attackerKey][3] * 2)
			{
				ShowBattleState(30004, isActor);
				injuryPower = 0;
			}
		}
		switch (defEffectId)
		{
		case 226:
			// Cancels the hit when the defender already holds this same injury with a stored value
			// at least as large as the incoming power.
			if (GetGongFaDefEffect(defEffectId, isActor, deferKey) && DateFile.instance.battleActorsInjurys[deferKey].ContainsKey(injuryId) && injuryPower <= DateFile.instance.battleActorsInjurys[deferKey][injuryId][0])
			{
				injuryPower = 0;
				ShowBattleState(defEffectId, isActor);
			}
			break;
		case 262:
			if (GetGongFaDefEffect(defEffectId, isActor, deferKey))
			{
				// Adds defBaseDefScore for each opposing action cost entry equal to
				// maxDoOtherTime, then rolls against that score capped at defBaseDetackScore; with
				// no matching entries the roll can never succeed.
				int passScore = 0;
				if (isActor)
				{
					List<int> enemyCostKeys = new List<int>(enemyActionCost.Keys);
					for (int i = 0; i < enemyCostKeys.Count; i++)
					{
						if (enemyActionCost[enemyCostKeys[i]] == maxDoOtherTime)
						{
							passScore += defBaseDefScore;
						}
					}
				}
				else
				{
					List<int> actorCostKeys = new List<int>(actorActionCost.Keys);
					for (int j = 0; j < actorCostKeys.Count; j++)
					{
						if (actorActionCost[actorCostKeys[j]] == maxDoOtherTime)
						{
							passScore += defBaseDefScore;
						}
					}
				}
				// Random.Range with int bounds excludes the upper bound, so the roll is 0 to
				// attackMaxPower - 1 and the chance is the capped score divided by attackMaxPower.
				if (UnityEngine.Random.Range(0, attackMaxPower) < Mathf.Min(passScore, defBaseDetackScore))
				{
					injuryPower = 0;
					ShowBattleState(defEffectId, isActor);
				}
			}
			break;
		case 5262:
		{
			if (!GetGongFaDefEffect(defEffectId, isActor, deferKey))
			{
				break;
			}
			// Sums the attacker's stored injury values on body part 7; any such injury grants a
			// flat defBaseDefScore plus the total divided by attackMaxPower, capped at
			// defBaseDetackScore.
			int injuryTotal = 0;
			List<int> attackerInjuryKeys = new List<int>(DateFile.instance.battleActorsInjurys[attackerKey].Keys);
			for (int k = 0; k < attackerInjuryKeys.Count; k++)
			{
				int injuryKey = attackerInjuryKeys[k];
				if (int.Parse(DateFile.instance.injuryDate[injuryKey][3]) == 7)
				{
					injuryTotal += DateFile.instance.battleActorsInjurys[attackerKey][injuryKey][0];
				}
			}
			if (UnityEngine.Random.Range(0, attackMaxPower) < Mathf.Min((((injuryTotal > 0) ? defBaseDefScore : 0) + injuryTotal / attackMaxPower), defBaseDetackScore))
			{
				injuryPower = 0;
				ShowBattleState(defEffectId, isActor);
			}
			break;
		}
		case 265:
			// Effects 265 and 5265 only cancel hits whose message size is at most smallSize, and
			// unlike the others they show no battle state.
			if (damageTyp == 1 && damageMassageSize <= smallSize && GetGongFaDefEffect(defEffectId, isActor, deferKey))
			{
				injuryPower = 0;
			}
			break;
		case 5265:
			if (damageTyp == 0 && damageMassageSize <= smallSize && GetGongFaDefEffect(defEffectId, isActor, deferKey))
			{
				injuryPower = 0;
			}
			break;
		}
		// Team id 3 makes the enemy side immune and team id 4 the actor side; any other id changes
		// nothing.
		if (StartBattle.instance.enemyTeamId > 0)
		{
			if (StartBattle.instance.enemyTeamId == 3 && !isActor)
			{
				injuryPower = 0;
			}
			else if (StartBattle.instance.enemyTeamId == 4 && isActor)
			{
				injuryPower = 0;
			}
		}
		// A cancelled or zero hit shows a "0" and returns before any dp loss, injury, rebound or
		// part damage.
		if (injuryPower <= 0)
		{
			string str = DateFile.instance.SetColoer(20002, "0");
			StartCoroutine(UpdateDamageText(isActor, 0, str, smallSize));
			return;
		}
		// The dp pool only absorbs hits with no part damage; hits with part damage skip it and go
		// straight to the injury path.
		if (partDamageValue <= 0)
		{
			int dpValue = battlerDpValue[deferKey][0];
			if (dpValue > 0)
			{
				switch (defEffectId)
				{
				case 208:
					// Effects 208 and 209 cancel a hit no larger than the defender's third sp
					// value times defBaseDefScore; 5208 and 5209 instead arm the rebound bonus.
					if (damageTyp == 1 && GetGongFaDefEffect(defEffectId, isActor, deferKey) && injuryPower <= (isActor ? actorGongFaSp : enemyGongFaSp)[deferKey][2] * defBaseDefScore)
					{
						injuryPower = 0;
						ShowBattleState(defEffectId, isActor);
					}
					break;
				case 5208:
					if (damageTyp == 1 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
					{
						reboundBonus[0] = defEffectId;
						reboundBonus[1] = defBaseDetackScore;
					}
					break;
				case 209:
					if (damageTyp == 0 && GetGongFaDefEffect(defEffectId, isActor, deferKey) && injuryPower <= (isActor ? actorGongFaSp : enemyGongFaSp)[deferKey][2] * defBaseDefScore)
					{
						injuryPower = 0;
						ShowBattleState(defEffectId, isActor);
					}
					break;
				case 5209:
					if (damageTyp == 0 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
					{
						reboundBonus[0] = defEffectId;
						reboundBonus[1] = defBaseDetackScore;
					}
					break;
				}
				// The dp pool absorbs the converted power and only the overflow continues, e.g.
				// 300 after GetDpDamage against a pool of 200 gives dpDamage 200 and leaves 100
				// for the injury path.
				injuryPower = GetDpDamage(injuryPower);
				int dpDamage = Mathf.Min(injuryPower, dpValue);
				injuryPower = Mathf.Max(injuryPower - dpDamage, 0);
				UpdateDpDamage(isActor, dpDamage, deferKey);
				if (DateFile.instance.showDamage)
				{
					// Either the raw dp loss or a rounded-up tenth of it with a percent sign is
					// shown, so 245 displays as 25%.
					StartCoroutine(UpdateDamageText(isActor, int.Parse(DateFile.instance.injuryDate[injuryId][98]) + 1, DateFile.instance.SetColoer(20002, dpDamage.ToString(), false), damageMassageSize));
				}
				else
				{
					StartCoroutine(UpdateDamageText(isActor, int.Parse(DateFile.instance.injuryDate[injuryId][98]) + 1, DateFile.instance.SetColoer(20002, Mathf.CeilToInt(dpDamage / 10f).ToString() + "%", false), damageMassageSize));
				}
				// The last argument scales dpDamage against the second dp value, with Mathf.Max
				// keeping the divisor at least 1 when that value is 0.
				AI_SetDamage(isActor, damageTyp, dpDamage, dpDamage * attackMaxPower / Mathf.Max(battlerDpValue[deferKey][1], 1));
				// The danger value is kept at 1 or more and goes into the slot of the array
				// matching damageTyp.
				int dangerValue = Mathf.Max(1, int.Parse(DateFile.instance.injuryDate[injuryId][damageTyp + 1]) * dpDamage / attackMaxPower);
				AI_SetDangerRanage(isActor, battleRange, (damageTyp == 0) ? new int[2] { dangerValue, 0 } : new int[2] { 0, dangerValue });
			}
		}
		if (injuryPower > 0)
		{
			// Counts, for each side, the action cost entries whose value appears in that side's
			// weapon cost list; if the attacker's count is strictly higher, power is multiplied by
			// attackMaxPower and both rebound and hurt reactions are disabled. Ties do nothing.
			if (GetGongFaFEffect(30005, !isActor, attackerKey))
			{
				List<int> actorWeaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(GetWeaponId(true)));
				List<int> enemyWeaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(GetWeaponId(false)));
				List<int> actorCostKeys = new List<int>(actorActionCost.Keys);
				List<int> enemyCostKeys = new List<int>(enemyActionCost.Keys);
				int actorMatchCount = 0;
				int enemyMatchCount = 0;
				for (int i = 0; i < actorCostKeys.Count; i++)
				{
					if (actorWeaponCost.Contains(actorActionCost[actorCostKeys[i]]))
					{
						actorMatchCount++;
					}
				}
				for (int j = 0; j < enemyCostKeys.Count; j++)
				{
					if (enemyWeaponCost.Contains(enemyActionCost[enemyCostKeys[j]]))
					{
						enemyMatchCount++;
					}
				}
				// With the actor defending, the attacker is the enemy, so the enemy count must
				// exceed the actor count.
				if (isActor)
				{
					if (enemyMatchCount > actorMatchCount)
					{
						ShowBattleState(30005, !isActor);
						canDefttack = false;
						canTriggerHurtEffect = false;
						injuryPower *= attackMaxPower;
					}
				}
				else if (actorMatchCount > enemyMatchCount)
				{
					ShowBattleState(30005, !isActor);
					canDefttack = false;
					canTriggerHurtEffect = false;
					injuryPower *= attackMaxPower;
				}
			}
			// Same count comparison as above but doubling power; when both effects fire the
			// multipliers compound.
			if (GetGongFaFEffect(40005, !isActor, attackerKey))
			{
				List<int> actorWeaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(GetWeaponId(true)));
				List<int> enemyWeaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(GetWeaponId(false)));
				List<int> actorCostKeys = new List<int>(actorActionCost.Keys);
				List<int> enemyCostKeys = new List<int>(enemyActionCost.Keys);
				int actorMatchCount = 0;
				int enemyMatchCount = 0;
				for (int i = 0; i < actorCostKeys.Count; i++)
				{
					if (actorWeaponCost.Contains(actorActionCost[actorCostKeys[i]]))
					{
						actorMatchCount++;
					}
				}
				for (int j = 0; j < enemyCostKeys.Count; j++)
				{
					if (enemyWeaponCost.Contains(enemyActionCost[enemyCostKeys[j]]))
					{
						enemyMatchCount++;
					}
				}
				if (isActor)
				{
					if (enemyMatchCount > actorMatchCount)
					{
						ShowBattleState(40005, !isActor);
						canDefttack = false;
						canTriggerHurtEffect = false;
						injuryPower *= 2;
					}
				}
				else if (actorMatchCount > enemyMatchCount)
				{
					ShowBattleState(40005, !isActor);
					canDefttack = false;
					canTriggerHurtEffect = false;
					injuryPower *= 2;
				}
			}
			// damageRate acts as a rate over attackMaxPower: it starts at attackMaxPower plus the
			// part value and each effect below adds or subtracts points before the scaling step.
			int damageRate = attackMaxPower + partDamageValue;
			int weaponId = GetWeaponId(isActor);
			int otherWeaponId = GetWeaponId(!isActor);
			int weaponEffect = int.Parse(DateFile.instance.GetItemDate(weaponId, 504));
			int otherWeaponEffect = int.Parse(DateFile.instance.GetItemDate(otherWeaponId, 504));
			// Weapon effects 210, 211 and 212 add 30 only when both weapons are of the matching
			// type; both weapons are checked, so if both carry the effect the total is 60.
			if (weaponEffect > 0 || otherWeaponEffect > 0)
			{
				int weaponType = int.Parse(DateFile.instance.GetItemDate(weaponId, 506));
				int otherWeaponType = int.Parse(DateFile.instance.GetItemDate(otherWeaponId, 506));
				switch (weaponEffect)
				{
				case 210:
					if (weaponType == 1 && otherWeaponType == 1)
					{
						damageRate += 30;
					}
					break;
				case 211:
					if (weaponType == 2 && otherWeaponType == 2)
					{
						damageRate += 30;
					}
					break;
				case 212:
					if (weaponType == 3 && otherWeaponType == 3)
					{
						damageRate += 30;
					}
					break;
				}
				switch (otherWeaponEffect)
				{
				case 210:
					if (weaponType == 1 && otherWeaponType == 1)
					{
						damageRate += 30;
					}
					break;
				case 211:
					if (weaponType == 2 && otherWeaponType == 2)
					{
						damageRate += 30;
					}
					break;
				case 212:
					if (weaponType == 3 && otherWeaponType == 3)
					{
						damageRate += 30;
					}
					break;
				}
			}
			// These attacker effects each add 20; each passes a value derived from speed, weight,
			// a stat or qi as the fourth argument.
			if (GetGongFaFEffect(5210, !isActor, attackerKey, BattleVaule.instance.GetMoveSpeed(!isActor, ActorId(!isActor), true, BattleVaule.instance.HaveMoveCost(!isActor)) / defBaseDefScore))
			{
				damageRate += 20;
			}
			if (GetGongFaFEffect(246, !isActor, attackerKey, DateFile.instance.GetEquipWeight(attackerKey) / defBaseDetackScore))
			{
				damageRate += 20;
			}
			if (GetGongFaFEffect(303, !isActor, attackerKey, (900 - int.Parse(DateFile.instance.GetActorDate(attackerKey, maxDoOtherTime))) / 18))
			{
				damageRate += 20;
			}
			if (GetGongFaFEffect(312, !isActor, attackerKey, (DateFile.instance.GetActorMianQi(deferKey) - weaponCostScore) / attackMaxPower))
			{
				damageRate += 20;
			}
			if (GetGongFaFEffect(5312, !isActor, attackerKey, (DateFile.instance.GetActorMianQi(attackerKey) - weaponCostScore) / attackMaxPower))
			{
				damageRate += 20;
			}
			if (GetGongFaFEffect(314, !isActor, attackerKey))
			{
				// Defender hp and sp are scaled by battleLoseTyp over their maxima and the larger
				// rate is kept; the hit rolls above maxRate - 30, so a rate of 30 or less never
				// succeeds.
				int hpRate = ActorMenu.instance.Hp(deferKey, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxHp(deferKey);
				int spRate = ActorMenu.instance.Sp(deferKey, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxSp(deferKey);
				int maxRate = ((hpRate > spRate) ? hpRate : ((spRate > hpRate) ? spRate : hpRate));
				if (UnityEngine.Random.Range(0, attackMaxPower) < maxRate - 30)
				{
					damageRate += 20;
					ShowBattleState(314, !isActor);
				}
			}
			if (GetGongFaFEffect(5314, !isActor, attackerKey))
			{
				int hpRate = ActorMenu.instance.Hp(deferKey, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxHp(deferKey);
				int spRate = ActorMenu.instance.Sp(deferKey, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxSp(deferKey);
				int maxRate = ((hpRate > spRate) ? hpRate : ((spRate > hpRate) ? spRate : hpRate));
				if (UnityEngine.Random.Range(0, attackMaxPower) < maxRate - 30)
				{
					damageRate += 20;
					ShowBattleState(5314, !isActor);
				}
			}
			if (GetGongFaFEffect(316, !isActor, attackerKey))
			{
				// Effect 316 scores the attacker's cost entries whose keys the defender lacks,
				// each value times defBaseDefScore; 5316 below scores the keys both share.
				int costScore = 0;
				Dictionary<int, int> attackerCost = GetActorCost(!isActor);
				Dictionary<int, int> defenderCost = GetActorCost(isActor);
				List<int> attackerCostKeys = new List<int>(attackerCost.Keys);
				List<int> defenderCostKeys = new List<int>(defenderCost.Keys);
				for (int i = 0; i < attackerCostKeys.Count; i++)
				{
					int costKey = attackerCostKeys[i];
					if (!defenderCostKeys.Contains(costKey))
					{
						costScore += attackerCost[costKey] * defBaseDefScore;
					}
				}
				if (UnityEngine.Random.Range(0, attackMaxPower) < costScore)
				{
					damageRate += 20;
					ShowBattleState(316, !isActor);
				}
			}
			if (GetGongFaFEffect(5316, !isActor, attackerKey))
			{
				int costScore = 0;
				Dictionary<int, int> attackerCost = GetActorCost(!isActor);
				Dictionary<int, int> defenderCost = GetActorCost(isActor);
				List<int> attackerCostKeys = new List<int>(attackerCost.Keys);
				List<int> defenderCostKeys = new List<int>(defenderCost.Keys);
				for (int i = 0; i < attackerCostKeys.Count; i++)
				{
					int costKey = attackerCostKeys[i];
					if (defenderCostKeys.Contains(costKey))
					{
						costScore += attackerCost[costKey] * defBaseDefScore;
					}
				}
				if (UnityEngine.Random.Range(0, attackMaxPower) < costScore)
				{
					damageRate += 20;
					ShowBattleState(5316, !isActor);
				}
			}
			// A value of 375 or more in the defender's field 16 adds a twentieth of it, e.g. 400
			// adds 20.
			if (GetGongFaFEffect(20002, isActor, attackerKey))
			{
				int actorStat = int.Parse(DateFile.instance.GetActorDate(deferKey, 16));
				if (actorStat >= 375)
				{
					damageRate += actorStat / 20;
				}
			}
			if (GetGongFaFEffect(30008, !isActor, attackerKey))
			{
				damageRate += attackMaxPower;
			}
			if (GetGongFaFEffect(40008, !isActor, attackerKey))
			{
				damageRate += 30;
			}
			// Effects 30008 and 40008 raise the rate when held by the attacker and lower it when
			// held by the defender, so both sides holding 40008 cancel out.
			if (GetGongFaFEffect(30008, isActor, deferKey))
			{
				damageRate -= defBaseDetackScore;
			}
			if (GetGongFaFEffect(40008, isActor, deferKey))
			{
				damageRate -= 30;
			}
			if (GetGongFaFEffect(210, isActor, deferKey, BattleVaule.instance.GetMoveSpeed(isActor, ActorId(isActor), true, BattleVaule.instance.HaveMoveCost(isActor)) / defBaseDefScore))
			{
				damageRate -= 20;
			}
			if (GetGongFaFEffect(5246, isActor, deferKey, DateFile.instance.GetEquipWeight(deferKey) / defBaseDetackScore))
			{
				damageRate -= 20;
			}
			if (GetGongFaFEffect(5303, isActor, deferKey, (900 - int.Parse(DateFile.instance.GetActorDate(deferKey, maxDoOtherTime))) / 18))
			{
				damageRate -= 20;
			}
			// These reductions apply only while the defender has a gongfa in use; effect 244 also
			// cuts its remaining use time to 80%.
			if ((isActor ? actorUseGongFaId : enemyUseGongFaId) > 0)
			{
				if (damageTyp == 1)
				{
					if (GetGongFaFEffect(201, isActor, deferKey))
					{
						damageRate -= 20;
					}
				}
				else if (damageTyp == 0 && GetGongFaFEffect(5201, isActor, deferKey))
				{
					damageRate -= 20;
				}
				if (GetGongFaFEffect(244, isActor, deferKey))
				{
					if (isActor)
					{
						ChangeGongFaUseTime(isActor, actorUseGongFaTime * 80f / 100f);
					}
					else
					{
						ChangeGongFaUseTime(isActor, enemyUseGongFaTime * 80f / 100f);
					}
				}
			}
			switch (defEffectId)
			{
			case 216:
				if (GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					// Effect 216 subtracts 5 per defender action cost entry and 5216 subtracts 5
					// per entry short of nine, so with 3 entries the cuts are 15 and 30.
					damageRate -= (isActor ? actorActionCost.Count : enemyActionCost.Count) * 5;
				}
				break;
			case 5216:
				if (GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					damageRate -= (9 - (isActor ? actorActionCost.Count : enemyActionCost.Count)) * 5;
				}
				break;
			case 243:
				// Effects 243, 252 and 5274 lower the rate for injuries on body parts 2, 7 and 8;
				// 5243 and 5252 arm the rebound bonus for parts 2 and 7 instead.
				if (int.Parse(DateFile.instance.injuryDate[injuryId][3]) == 2 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					damageRate -= defBaseDetackScore;
				}
				break;
			case 5243:
				if (int.Parse(DateFile.instance.injuryDate[injuryId][3]) == 2 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					reboundBonus[0] = defEffectId;
					reboundBonus[1] = defBaseDetackScore;
				}
				break;
			case 252:
				if (int.Parse(DateFile.instance.injuryDate[injuryId][3]) == 7 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					damageRate -= defBaseDetackScore;
				}
				break;
			case 5252:
				if (int.Parse(DateFile.instance.injuryDate[injuryId][3]) == 7 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					reboundBonus[0] = defEffectId;
					reboundBonus[1] = defBaseDetackScore;
				}
				break;
			case 5274:
				if (int.Parse(DateFile.instance.injuryDate[injuryId][3]) == 8 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					damageRate -= defBaseDetackScore;
				}
				break;
			case 300:
				// Effects 300 and 310 only reduce hits that carry no part damage.
				if (damageTyp == 1 && partDamageValue <= 0 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					damageRate -= defBaseDetackScore;
				}
				break;
			case 310:
				if (damageTyp == 0 && partDamageValue <= 0 && GetGongFaDefEffect(defEffectId, isActor, deferKey))
				{
					damageRate -= defBaseDetackScore;
				}
				break;
			}
			// The rate is floored at 20 before scaling and the result at defBaseDefScore; for
			// example, if attackMaxPower were 100, a rate of 150 turns 400 into 600.
			injuryPower = Mathf.Max(injuryPower * Mathf.Max(20, damageRate) / attackMaxPower, defBaseDefScore);
			// The 5296 check below sees the power already reduced by 296, so a hit can be cut by
			// both.
			if (injuryPower > 1000 && GetGongFaFEffect(296, isActor, deferKey))
			{
				injuryPower = Mathf.Max(injuryPower * defBaseDefScore / attackMaxPower, defBaseDefScore);
			}
			if (injuryPower > 500 && GetGongFaFEffect(5296, isActor, deferKey))
			{
				int injuryPart = int.Parse(DateFile.instance.injuryDate[injuryId][3]);
				if (injuryPart == 3 || injuryPart == 4 || injuryPart == 5 || injuryPart == 6)
				{
					injuryPower = Mathf.Max(injuryPower * defBaseDefScore / attackMaxPower, defBaseDefScore);
					ShowBattleState(5296, isActor);
				}
			}
			// Effect 5244 passes half of the defender's current attack time to ChangeAttackTime.
			if (GetGongFaFEffect(5244, isActor, deferKey))
			{
				if (isActor)
				{
					ChangeAttackTime(isActor, actorAttackTime * 50f / 100f);
				}
				else
				{
					ChangeAttackTime(isActor, enemyAttackTime * 50f / 100f);
				}
			}
			// The effects in this block react only to hits whose message size is at least
			// largeSize.
			if (damageMassageSize >= largeSize)
			{
				if (DateFile.instance.battlerStates[deferKey][2].Count > 0 && GetGongFaFEffect(259, isActor, deferKey))
				{
					RandRemoveBattleState(deferKey, 2);
				}
				if (DateFile.instance.battlerStates[attackerKey][1].Count > 0 && GetGongFaFEffect(5259, isActor, deferKey))
				{
					RandRemoveBattleState(attackerKey, 1);
				}
				switch (defEffectId)
				{
				case 263:
					if (GetGongFaDefEffect(defEffectId, isActor, deferKey))
					{
						ChangeActorSp(isActor, 1, 1);
						ChangeActorSp(isActor, 3, 1);
					}
					break;
				case 5263:
					if (GetGongFaDefEffect(defEffectId, isActor, deferKey))
					{
						ChangeActorSp(isActor, 0, 1);
						ChangeActorSp(isActor, 2, 1);
					}
					break;
				case 307:
					if (GetGongFaDefEffect(defEffectId, isActor, deferKey))
					{
						ChangeActorSp(isActor, UnityEngine.Random.Range(0, 4), 3);
					}
					break;
				case 5307:
					if (GetGongFaDefEffect(defEffectId, isActor, deferKey))
					{
						ReChangeBattleState(deferKey, 2);
					}
					break;
				}
			}
			// Runs before AddBattleInjury, so the 500 threshold is tested against the injury value
			// stored before this hit.
			if (GetGongFaFEffect(5225, isActor, deferKey) && DateFile.instance.battleActorsInjurys[deferKey].ContainsKey(injuryId) && DateFile.instance.battleActorsInjurys[deferKey][injuryId][0] > 500)
			{
				ChangeActorSp(isActor, UnityEngine.Random.Range(0, 4));
				ShowBattleState(5225, isActor);
			}
			// Rebound happens only when allowed and the defending side has no other battler index
			// set.
			if (canDefttack && ((isActor && otherActorIndex == -1) || (!isActor && otherEnemyIndex == -1)))
			{
				// Rebound is a share of the final power, raised by any armed bonus, then reduced
				// by the attack defence clamped between minDamagePower and 200 before rescaling.
				int reboundPower = injuryPower * DefGongFaDetack(isActor, damageTyp) / attackMaxPower;
				if (reboundPower > 0)
				{
					if (reboundBonus[0] > 0)
					{
						reboundPower = reboundPower * (attackMaxPower + reboundBonus[1]) / attackMaxPower;
						ShowBattleState(reboundBonus[0], isActor);
					}
					int attackDef = BattleVaule.instance.GetAttackDef(isActor, deferKey, attackerKey, -1, defGongFa[0], damageTyp);
					reboundPower = reboundPower * Mathf.Clamp(attackMaxPower - attackDef, minDamagePower, 200) / attackMaxPower;
					// The recursive call swaps sides and keys and passes canDefttack false, so the
					// attacker's damage cannot rebound again.
					SetDamage(!isActor, damageTyp, injuryId, reboundPower, attackerKey, deferKey, damageMassageSize, false);
					DefGongfaEffect(!isActor, deferKey, attackerKey);
				}
			}
			// Records the injury, then derives the displayed damage from the injury column for
			// this damageTyp, kept at 1 or more.
			AddBattleInjury(isActor, deferKey, injuryId, injuryPower);
			int damageValue = Mathf.Max(1, int.Parse(DateFile.instance.injuryDate[injuryId][damageTyp + 1]) * injuryPower / attackMaxPower);
			if (DateFile.instance.showDamage)
			{
				// Colour 20010 marks type 0 damage and 20007 type 1.
				StartCoroutine(UpdateDamageText(isActor, int.Parse(DateFile.instance.injuryDate[injuryId][98]) + 1, DateFile.instance.SetColoer((damageTyp == 0) ? 20010 : 20007, damageValue.ToString(), false), damageMassageSize));
			}
			else
			{
				StartCoroutine(UpdateDamageText(isActor, int.Parse(DateFile.instance.injuryDate[injuryId][98]) + 1, DateFile.instance.SetColoer((damageTyp == 0) ? 20010 : 20007, Mathf.CeilToInt(injuryPower / 10f).ToString() + "%", false), damageMassageSize));
			}
			// The AI damage share is measured against max hp for type 0 and max sp for type 1.
			AI_SetDamage(isActor, damageTyp, injuryPower, damageValue * attackMaxPower / ((damageTyp == 0) ? ActorMenu.instance.MaxHp(deferKey) : ActorMenu.instance.MaxSp(deferKey)));
			AI_SetDangerRanage(isActor, battleRange, (damageTyp == 0) ? new int[2] { damageValue, 0 } : new int[2] { 0, damageValue });
			// Uses the other battler index when one is set and 0 otherwise; the hurt reactions
			// below run only for index 0.
			int battlerIndex = (isActor ? ((otherActorIndex != -1) ? otherActorIndex : 0) : ((otherEnemyIndex != -1) ? otherEnemyIndex : 0));
			if (canTriggerHurtEffect && battlerIndex == 0)
			{
				int hpRate = ActorMenu.instance.Hp(deferKey, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxHp(deferKey);
				int spRate = ActorMenu.instance.Sp(deferKey, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxSp(deferKey);
				// When both rates are under attackMaxPower, only 5279 can fire, spending one of
				// the fourth sp value for one heal if either rate reaches defBaseDetackScore;
				// otherwise the branch below runs.
				if (hpRate < attackMaxPower && spRate < attackMaxPower)
				{
					if (hpRate >= defBaseDetackScore || spRate >= defBaseDetackScore)
					{
						int healSp = (isActor ? actorGongFaSp[deferKey][3] : enemyGongFaSp[deferKey][3]);
						if (healSp >= 1 && GetGongFaFEffect(5279, isActor, deferKey))
						{
							ChangeActorSp(isActor, 3, -1);
							GongFaFHeal(isActor, deferKey, -1, -1, -1);
						}
					}
				}
				else
				{
					int healSp = (isActor ? actorGongFaSp[deferKey][3] : enemyGongFaSp[deferKey][3]);
					// Effect 279 needs at least 9 of the fourth sp value and spends exactly 9 for
					// nine heals.
					if (healSp >= 9 && GetGongFaFEffect(279, isActor, deferKey))
					{
						ChangeActorSp(isActor, 3, -9);
						for (int i = 0; i < 9; i++)
						{
							GongFaFHeal(isActor, deferKey, -1, -1, -1);
						}
					}
					if (GetGongFaFEffect(319, isActor, deferKey))
					{
						// Only team slots from index 1 that are active and not dead are
						// candidates; with none, effect 319 does nothing.
						List<int> aliveIndexes = new List<int>();
						if (isActor)
						{
							for (int i = 1; i < teamActors.Length; i++)
							{
								if (teamActors[i].activeSelf && !BattlerIsDead(isActor, i))
								{
									aliveIndexes.Add(i);
								}
							}
						}
						else
						{
							for (int i = 1; i < teamEnemys.Length; i++)
							{
								if (teamEnemys[i].activeSelf && !BattlerIsDead(isActor, i))
								{
									aliveIndexes.Add(i);
								}
							}
						}
						if (aliveIndexes.Count > 0)
						{
							int targetIndex = aliveIndexes[UnityEngine.Random.Range(0, aliveIndexes.Count)];
							int key = (isActor ? DateFile.instance.actorBattlerIdDate[targetIndex] : DateFile.instance.enemyBattlerIdDate[targetIndex]);
							// Both injury lists are snapshotted and healed before any are
							// re-added, so the defender's injuries go to the teammate and the
							// teammate's to the defender without mixing.
							Dictionary<int, int> deferInjurys = new Dictionary<int, int>();
							List<int> deferInjuryKeys = new List<int>(DateFile.instance.battleActorsInjurys[deferKey].Keys);
							for (int i = 0; i < deferInjuryKeys.Count; i++)
							{
								int injuryKey = deferInjuryKeys[i];
								if (DateFile.instance.battleActorsInjurys[deferKey][injuryKey][1] > 0)
								{
									deferInjurys.Add(injuryKey, DateFile.instance.battleActorsInjurys[deferKey][injuryKey][1]);
									GongFaFHeal(isActor, deferKey, -1, injuryKey, -1);
								}
							}
							Dictionary<int, int> targetInjurys = new Dictionary<int, int>();
							List<int> targetInjuryKeys = new List<int>(DateFile.instance.battleActorsInjurys[key].Keys);
							for (int i = 0; i < targetInjuryKeys.Count; i++)
							{
								int injuryKey = targetInjuryKeys[i];
								if (DateFile.instance.battleActorsInjurys[key][injuryKey][1] > 0)
								{
									targetInjurys.Add(injuryKey, DateFile.instance.battleActorsInjurys[key][injuryKey][1]);
									GongFaFHeal(isActor, key, -1, injuryKey, -1);
								}
							}
							List<int> movedDeferKeys = new List<int>(deferInjurys.Keys);
							for (int i = 0; i < movedDeferKeys.Count; i++)
							{
								int injuryKey = movedDeferKeys[i];
								AddBattleInjury(isActor, key, injuryKey, deferInjurys[injuryKey]);
							}
							UpdateActorHpSpBar(targetIndex, isActor, false);
							List<int> movedTargetKeys = new List<int>(targetInjurys.Keys);
							for (int i = 0; i < movedTargetKeys.Count; i++)
							{
								int injuryKey = movedTargetKeys[i];
								AddBattleInjury(isActor, deferKey, injuryKey, targetInjurys[injuryKey]);
							}
							// Sp values 1 to 3 are summed before they are cleared, and the sum is
							// then added to sp value 0.
							int spTotal = 0;
							if (isActor)
							{
								spTotal += actorGongFaSp[deferKey][1];
								spTotal += actorGongFaSp[deferKey][2];
								spTotal += actorGongFaSp[deferKey][3];
								ChangeActorSp(isActor, 1, -actorGongFaSp[deferKey][1]);
								ChangeActorSp(isActor, 2, -actorGongFaSp[deferKey][2]);
								ChangeActorSp(isActor, 3, -actorGongFaSp[deferKey][3]);
							}
							else
							{
								spTotal += enemyGongFaSp[deferKey][1];
								spTotal += enemyGongFaSp[deferKey][2];
								spTotal += enemyGongFaSp[deferKey][3];
								ChangeActorSp(isActor, 1, -enemyGongFaSp[deferKey][1]);
								ChangeActorSp(isActor, 2, -enemyGongFaSp[deferKey][2]);
								ChangeActorSp(isActor, 3, -enemyGongFaSp[deferKey][3]);
							}
							ChangeActorSp(isActor, 0, spTotal);
							ShowBattleState(319, isActor);
						}
					}
					if (GetGongFaFEffect(5319, isActor, deferKey))
					{
						// Effect 5319 takes one point from each of sp values 1 to 3 that is above
						// zero and adds the count to sp value 0.
						int movedSp = 0;
						if (isActor)
						{
							if (actorGongFaSp[deferKey][1] > 0)
							{
								movedSp++;
								ChangeActorSp(isActor, 1, -1);
							}
							if (actorGongFaSp[deferKey][2] > 0)
							{
								movedSp++;
								ChangeActorSp(isActor, 2, -1);
							}
							if (actorGongFaSp[deferKey][3] > 0)
							{
								movedSp++;
								ChangeActorSp(isActor, 3, -1);
							}
						}
						else
						{
							if (enemyGongFaSp[deferKey][1] > 0)
							{
								movedSp++;
								ChangeActorSp(isActor, 1, -1);
							}
							if (enemyGongFaSp[deferKey][2] > 0)
							{
								movedSp++;
								ChangeActorSp(isActor, 2, -1);
							}
							if (enemyGongFaSp[deferKey][3] > 0)
							{
								movedSp++;
								ChangeActorSp(isActor, 3, -1);
							}
						}
						ChangeActorSp(isActor, 0, movedSp);
					}
				}
			}
			UpdateActorHpSpBar(battlerIndex, isActor, getWin);
			// Body part is capped at 7; part damage is power divided by 200 minus the level
			// already held, so only a rise is applied, e.g. 650 against a level of 2 adds 1.
			int damagePart = Mathf.Min(int.Parse(DateFile.instance.injuryDate[injuryId][3]), 7);
			int partDamage = injuryPower / 200 - battlerDamagePart[deferKey][damagePart];
			if (partDamage > 0)
			{
				if (defGongFa[0] > 0 && GetGongFaFEffect(204, isActor, deferKey))
				{
					// Effect 204 returns here, which skips only the part damage since nothing else
					// follows.
					return;
				}
				ChangeDamagePart(isActor, deferKey, damagePart, partDamage);
			}
			else
			{
				// Effects 250 and 5272 shrink the divisor by range terms, e.g. 250 at battleRange
				// 50 gives 170, so 650 reaches level 3.
				int partDivisor = 200;
				if (GetGongFaFEffect(250, !isActor, attackerKey))
				{
					partDivisor -= Mathf.Max(battleRange - 20, 0);
				}
				if (GetGongFaFEffect(5272, !isActor, attackerKey))
				{
					partDivisor -= Mathf.Max(90 - battleRange, 0);
				}
				partDamage = injuryPower / partDivisor - battlerDamagePart[deferKey][damagePart];
				if (partDamage > 0)
				{
					if (defGongFa[0] > 0 && GetGongFaFEffect(204, isActor, deferKey))
					{
						return;
					}
					ChangeDamagePart(isActor, deferKey, damagePart, partDamage);
					// The attacker's effect states are shown only when the smaller divisor
					// actually raised the part level.
					if (GetGongFaFEffect(250, !isActor, attackerKey))
					{
						ShowBattleState(250, !isActor);
					}
					if (GetGongFaFEffect(5272, !isActor, attackerKey))
					{
						ShowBattleState(5272, !isActor);
					}
				}
			}
		}
	}
}
