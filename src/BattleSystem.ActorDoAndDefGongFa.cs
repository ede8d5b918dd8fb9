/*
 * Runs each side's timed side actions, its defensive technique state and the attack-versus-defence
 * value window; most methods take a bool that selects the player side (true) or the enemy side
 * (false) and mirror fields named actor… and enemy…. UpdateActorDo and UpdateDefGongFaRund advance
 * once per call, scaled by Time.timeScale. When their counters run out they reset state, either by
 * zeroing the fields and playing the idle C_008 animation or by calling SetBattlerDefGongFa with
 * zeros. Defence state lives in BattleVaule's actorDefGongFa and enemyDefGongFa arrays of
 * [technique id, remaining duration, effect id]: SetBattlerDefGongFa writes them, and
 * DefGongFaAttack and DefGongFaDetack read them. ShowGongFaDef works out three hit-versus-defence
 * contests, shows them, then starts the coroutines that play the technique.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
using System.Linq;
using System;

public partial class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// Advances one side's pending side action by Time.timeScale per call and applies it once the
    /// counter reaches the max time: type 1 heals, 2 removes poison, 3 restores magic and strength,
    /// and 4 ends the battle. Example: a max time of 90 at timeScale 1 completes on the 90th call,
    /// with the bar at 0.5 after 45 calls. Type 4 is cancelled instead whenever battleRange is 20
    /// or less. After a completed or cancelled action, other than a battle end, the four fields
    /// return to 0 and C_008 plays.
    /// </summary>
    private void UpdateActorDo(bool isActor)
	{
		if (isActor)
		{
			if (actorDoingOtherTyp > 0)
			{
				if (actorDoingOtherTyp == 4 && battleRange <= 20)
				{
					ShowBattleState(10004, isActor);
					actorDoingOtherTyp = 0;
					actorDoOtherPower = 0;
					actorDoOtherTime = 0;
					actorDoOtherMaxTime = 0;
					ClearAllAnimation(isActor, false, -1);
					PlayAnimation(0, "C_008", false, isActor, false);
					return;
				}
				// Scaling by Time.timeScale ties the wait to game speed; a timeScale of 0 freezes
				// the counter.
				actorDoOtherTime += 1f * Time.timeScale;
				actorOtherDoBar.fillAmount = actorDoOtherTime / (float)actorDoOtherMaxTime;
				if (actorDoOtherTime >= (float)actorDoOtherMaxTime)
				{
					switch (actorDoingOtherTyp)
					{
						case 1:
							DoHeal(isActor, actorDoOtherPower, true, true);
							break;
						case 2:
							DoRemovePoison(isActor, actorDoOtherPower, true);
							break;
						case 3:
							DoRage(isActor, actorDoOtherPower);
							break;
						case 4:
							// Type 4 returns before the reset below, so the fields stay as they
							// are once the battle ends; the player's completion calls
							// BattleEnd(false, 1), while the enemy's calls BattleEnd(true, 2).
							BattleEnd(false, 1);
							return;
					}
					// Setting the type back to 0 is what stops later calls from entering this
					// block again.
					actorDoingOtherTyp = 0;
					actorDoOtherPower = 0;
					actorDoOtherTime = 0;
					actorDoOtherMaxTime = 0;
					ClearAllAnimation(isActor, false, -1);
					PlayAnimation(0, "C_008", false, isActor, false);
					return;
				}
			}
		}
		else if (enemyDoingOtherTyp > 0)
		{
			if (enemyDoingOtherTyp == 4 && battleRange <= 20)
			{
				ShowBattleState(10004, isActor);
				enemyDoingOtherTyp = 0;
				enemyDoOtherPower = 0;
				enemyDoOtherTime = 0;
				enemyDoOtherMaxTime = 0;
				ClearAllAnimation(isActor, false, -1);
				PlayAnimation(0, "C_008", false, isActor, false);
				return;
			}
			enemyDoOtherTime += 1f * Time.timeScale;
			enemyOtherDoBar.fillAmount = enemyDoOtherTime / (float)enemyDoOtherMaxTime;
			if (enemyDoOtherTime >= (float)enemyDoOtherMaxTime)
			{
				switch (enemyDoingOtherTyp)
				{
					case 1:
						DoHeal(isActor, enemyDoOtherPower, true, true);
						break;
					case 2:
						DoRemovePoison(isActor, enemyDoOtherPower, true);
						break;
					case 3:
						DoRage(isActor, enemyDoOtherPower);
						break;
					case 4:
						BattleEnd(true, 2);
						return;
				}
				enemyDoingOtherTyp = 0;
				enemyDoOtherPower = 0;
				enemyDoOtherTime = 0;
				enemyDoOtherMaxTime = 0;
				ClearAllAnimation(isActor, false, -1);
				PlayAnimation(0, "C_008", false, isActor, false);
				return;
			}
		}
	}
	/// <summary>
	/// Cancels only the enemy's type 4 action, and only when StartBattle's useFirstTyp is 4. It
	/// uses the same reset and idle animation as the range cancel in UpdateActorDo; the player's
	/// side is not touched here.
	/// </summary>
	private void AttackEndActorDoRun(bool isActor)
	{
		if (!isActor && StartBattle.instance.useFirstTyp == 4 && enemyDoingOtherTyp == 4)
		{
			ShowBattleState(10004, false);
			enemyDoingOtherTyp = 0;
			enemyDoOtherPower = 0;
			enemyDoOtherTime = 0;
			enemyDoOtherMaxTime = 0;
			ClearAllAnimation(false, false, -1);
			PlayAnimation(0, "C_008", false, false, false);
		}
	}
	/// <summary>
	/// Lowers every battle injury of the side's fighter by a heal amount. For each injury it picks
	/// the outer amount when injury data column 1 is above 0, and the inner amount otherwise.
	/// </summary>
	private void DoHeal(bool isActor, int power, bool showState = true, bool poison = true)
	{
		if (showState)
		{
			ShowBattleState(10006, isActor);
		}
		int actorId = ActorId(isActor, false);
		bool hasOuterInjury = false;
		bool hasInnerInjury = false;
		// Takes a snapshot of the injury ids so both loops walk a fixed list even if
		// ChangeBattleInjury changes the dictionary.
		List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[actorId].Keys);
		// With power 0 or below neither flag is set, so both amounts stay equal to power and
		// SetPoisonEffect is never called.
		if (power > 0)
		{
			for (int i = 0; i < injuryIds.Count; i++)
			{
				int injuryId = injuryIds[i];
				if (int.Parse(DateFile.instance.injuryDate[injuryId][1]) > 0)
				{
					hasOuterInjury = true;
				}
				else if (int.Parse(DateFile.instance.injuryDate[injuryId][2]) > 0)
				{
					hasInnerInjury = true;
				}
			}
		}
		// SetPoisonEffect is consulted only when at least one injury of that kind exists, with 4
		// for outer and 5 for inner; otherwise the raw power is kept, and no injury of that kind
		// will use it.
		int outerHeal = (hasOuterInjury ? SetPoisonEffect(isActor, actorId, 4, power, poison) : power);
		int innerHeal = (hasInnerInjury ? SetPoisonEffect(isActor, actorId, 5, power, poison) : power);
		int j = 0;
		while (j < injuryIds.Count)
		{
			int healInjuryId = injuryIds[j];
			// The amount is negated so ChangeBattleInjury lowers the injury; an injury whose
			// column 1 is 0 takes the inner amount even when its column 2 is also 0.
			ChangeBattleInjury(actorId, healInjuryId, -(int.Parse(DateFile.instance.injuryDate[healInjuryId][1]) > 0 ? outerHeal : innerHeal));
			j++;
		}
		UpdateActorHpSpBar(0, isActor, true, false);
	}
	/// <summary>
	/// Removes the same share, power / attackMaxPower, of each of the six poison slots' maximum,
	/// clamping each slot at 0. Example with attackMaxPower 100: power 25 and a slot maximum of 400
	/// remove 100, so a slot at 60 drops to 0 rather than -40. Multiplying before dividing keeps
	/// precision, but integer division still truncates, so a small power can remove nothing.
	/// </summary>
	private void DoRemovePoison(bool isActor, int power, bool showState = true)
	{
		if (showState)
		{
			ShowBattleState(10007, isActor);
		}
		int actorId = ActorId(isActor, false);
		for (int i = 0; i < 6; i++)
		{
			int removeValue = ActorMenu.instance.MaxPoison(actorId, i) * power / attackMaxPower;
			DateFile.instance.battleActorsPoisons[actorId][i] = Mathf.Max(DateFile.instance.battleActorsPoisons[actorId][i] - removeValue, 0);
		}
		UpdatePoisonIcon(isActor, -1, 0);
	}
	/// <summary>
	/// Restores magic and strength by the same power / attackMaxPower share of their maximums. For
	/// example, power 30 of 100 with a max strength of 500 adds 150. Unlike the other two, this
	/// action always shows its state banner.
	/// </summary>
	private void DoRage(bool isActor, int power)
	{
		ShowBattleState(10008, isActor);
		UpdateMagic(isActor, maxMagic * power / attackMaxPower);
		UpdateStrength(isActor, maxStrength * power / attackMaxPower);
	}
	/// <summary>
	/// Lets the side being hit counter with its active defence technique; that side is the one
	/// opposite isActor. The technique counters only when SetGongFaValue with column 51 gives a
	/// positive power, duration remains, battleRange is within column 55 divided by
	/// defBaseDefScore, and column 44 + defTyp or 47 + defTyp is positive. On success the defending
	/// side's reattack flag is set, then StartAttack runs for that side with the computed power.
	/// </summary>
	private void DefGongFaAttack(bool isActor, int defTyp)
	{
		int defenderId = ActorId(!isActor, false);
		if (isActor)
		{
			int enemyDefGongFaId = BattleVaule.instance.enemyDefGongFa[0];
			if (enemyDefGongFaId != 0)
			{
				int enemyAttackPower = BattleVaule.instance.SetGongFaValue(!isActor, defenderId, true, enemyDefGongFaId, 51, -1);
				// Range example: a column 55 value of 600 with defBaseDefScore 100 allows a
				// counter only at battleRange 6 or less; integer division drops any remainder.
				if (enemyAttackPower > 0 && BattleVaule.instance.enemyDefGongFa[1] > 0 && battleRange <= int.Parse(DateFile.instance.gongFaDate[enemyDefGongFaId][55]) / defBaseDefScore && (float.Parse(DateFile.instance.gongFaDate[enemyDefGongFaId][44 + defTyp]) > 0f || float.Parse(DateFile.instance.gongFaDate[enemyDefGongFaId][47 + defTyp]) > 0f))
				{
					enemyReAttack = true;
					StartAttack(!isActor, enemyAttackPower, true);
					DefGongfaEffect(isActor, defenderId, ActorId(isActor, true), 0, true, false);
				}
			}
		}
		else
		{
			int actorDefGongFaId = BattleVaule.instance.actorDefGongFa[0];
			if (actorDefGongFaId != 0)
			{
				int actorAttackPower = BattleVaule.instance.SetGongFaValue(!isActor, defenderId, true, actorDefGongFaId, 51, -1);
				if (actorAttackPower > 0 && BattleVaule.instance.actorDefGongFa[1] > 0 && battleRange <= int.Parse(DateFile.instance.gongFaDate[actorDefGongFaId][55]) / defBaseDefScore && (float.Parse(DateFile.instance.gongFaDate[actorDefGongFaId][44 + defTyp]) > 0f || float.Parse(DateFile.instance.gongFaDate[actorDefGongFaId][47 + defTyp]) > 0f))
				{
					actorReAttack = true;
					StartAttack(!isActor, actorAttackPower, true);
					DefGongfaEffect(isActor, defenderId, ActorId(isActor, true), 0, true, false);
				}
			}
		}
	}
	/// <summary>
	/// Returns the power of the side's own active defence technique from column 52 + typ. It
	/// returns 0 when no technique is set, the duration is used up, the value is not positive, or
	/// battleRange exceeds the same range limit that counters use.
	/// </summary>
	private int DefGongFaDetack(bool isActor, int typ)
	{
		int result = 0;
		int[] defGongFa = (isActor ? BattleVaule.instance.actorDefGongFa : BattleVaule.instance.enemyDefGongFa);
		if (defGongFa[0] != 0 && defGongFa[1] > 0)
		{
			int detackPower = BattleVaule.instance.SetGongFaValue(isActor, ActorId(isActor, false), true, defGongFa[0], 52 + typ, -1);
			if (detackPower > 0 && battleRange <= int.Parse(DateFile.instance.gongFaDate[defGongFa[0]][55]) / defBaseDefScore)
			{
				result = detackPower;
			}
		}
		return result;
	}
	/// <summary>
	/// Installs or clears a side's defence technique. A positive rund stores [id, rund, effect id],
	/// shows the range label, icon and half-filled bars, and scales the panel in. A rund of 0 or
	/// below replaces the array with zeros, scales the panel to 0 and returns the side to C_008;
	/// UpdateDefGongFaRund ends a defence this way with (0, 0, side). The label runs from 2.0 to
	/// range / 10, so range 45 shows "2.0~4.5", coloured 20008 while battleRange lies in 20..range
	/// and 20010 otherwise.
	/// </summary>
	private void SetBattlerDefGongFa(int gongFaId, int rund, bool isActor)
	{
		if (isActor)
		{
			actorDefRangeText.text = "";
			// GetDefEffectId runs before the rund check, so it is also called with the id passed
			// when clearing.
			BattleVaule.instance.actorDefGongFa = new int[]
			{
				gongFaId,
				rund,
				GetDefEffectId(ActorId(isActor, false), gongFaId)
			};
			if (BattleVaule.instance.actorDefGongFa[1] > 0)
			{
				int actorDefRange = int.Parse(DateFile.instance.gongFaDate[gongFaId][55]) / defBaseDefScore;
				if (actorDefRange > 0)
				{
					actorDefRangeText.text = DateFile.instance.SetColoer((battleRange >= 20 && battleRange <= actorDefRange) ? 20008 : 20010, string.Format("{0}~{1}", "2.0", ((float)actorDefRange / 10f).ToString("f1")), false);
				}
				actorDefGongFaIcon.sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[gongFaId][98])];
				for (int i = 0; i < actorDefGongFaBar.Length; i++)
				{
					// 0.5 is the full-duration fill; UpdateDefGongFaRund maps the remaining
					// duration onto 0.25..0.5.
					actorDefGongFaBar[i].fillAmount = 0.5f;
				}
				// SetUpdate(true) runs the tween on unscaled time, so the panel still animates
				// when Time.timeScale is 0.
				actorDefGongFa.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
				return;
			}
			BattleVaule.instance.actorDefGongFa = new int[3];
			actorDefGongFa.transform.DOScale(new Vector3(0f, 0f, 1f), 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
			ClearAllAnimation(isActor, false, -1);
			PlayAnimation(0, "C_008", false, isActor, false);
			return;
		}
		else
		{
			enemyDefRangeText.text = "";
			BattleVaule.instance.enemyDefGongFa = new int[]
			{
				gongFaId,
				rund,
				GetDefEffectId(ActorId(isActor, false), gongFaId)
			};
			if (BattleVaule.instance.enemyDefGongFa[1] > 0)
			{
				int enemyDefRange = int.Parse(DateFile.instance.gongFaDate[gongFaId][55]) / defBaseDefScore;
				if (enemyDefRange > 0)
				{
					enemyDefRangeText.text = DateFile.instance.SetColoer((battleRange >= 20 && battleRange <= enemyDefRange) ? 20008 : 20010, string.Format("{0}~{1}", "2.0", ((float)enemyDefRange / 10f).ToString("f1")), false);
				}
				enemyDefGongFaIcon.sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[gongFaId][98])];
				for (int j = 0; j < enemyDefGongFaBar.Length; j++)
				{
					enemyDefGongFaBar[j].fillAmount = 0.5f;
				}
				enemyDefGongFa.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
				return;
			}
			BattleVaule.instance.enemyDefGongFa = new int[3];
			enemyDefGongFa.transform.DOScale(new Vector3(0f, 0f, 1f), 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
			ClearAllAnimation(isActor, false, -1);
			PlayAnimation(0, "C_008", false, isActor, false);
			return;
		}
	}
	/// <summary>
	/// Ticks a side's defence duration down by timeScale × 10000 per call while a technique is
	/// active, and keeps the IsDefing flag in step. Example: a total of 300000 at timeScale 1 lasts
	/// 30 calls; after 15 calls the remaining 150000 sets the bars to 0.25 + 0.25 × 0.5 = 0.375.
	/// Once the remainder reaches 0 or below, SetBattlerDefGongFa(0, 0, side) clears the technique
	/// and hides the panel.
	/// </summary>
	private void UpdateDefGongFaRund(bool isActor)
	{
		if (isActor)
		{
			if (BattleVaule.instance.actorDefGongFa[0] != 0 && BattleVaule.instance.actorDefGongFa[1] > 0)
			{
				actorIsDefing = true;
				float defGongFaRund = BattleVaule.instance.GetDefGongFaRund(BattleVaule.instance.actorDefGongFa[0]);
				// Convert.ToInt32 rounds to the nearest integer, so timeScale 0.5 removes 5000 per
				// call.
				BattleVaule.instance.actorDefGongFa[1] -= Convert.ToInt32(Time.timeScale * 10000f);
				for (int i = 0; i < actorDefGongFaBar.Length; i++)
				{
					actorDefGongFaBar[i].fillAmount = 0.25f + 0.25f * ((float)BattleVaule.instance.actorDefGongFa[1] / defGongFaRund);
				}
				if (BattleVaule.instance.actorDefGongFa[1] <= 0)
				{
					SetBattlerDefGongFa(0, 0, true);
					return;
				}
			}
			else
			{
				actorIsDefing = false;
			}
			return;
		}
		if (BattleVaule.instance.enemyDefGongFa[0] != 0 && BattleVaule.instance.enemyDefGongFa[1] > 0)
		{
			enemyIsDefing = true;
			float enemyDefGongFaRund = BattleVaule.instance.GetDefGongFaRund(BattleVaule.instance.enemyDefGongFa[0]);
			BattleVaule.instance.enemyDefGongFa[1] -= Convert.ToInt32(Time.timeScale * 10000f);
			for (int j = 0; j < enemyDefGongFaBar.Length; j++)
			{
				enemyDefGongFaBar[j].fillAmount = 0.25f + 0.25f * ((float)BattleVaule.instance.enemyDefGongFa[1] / enemyDefGongFaRund);
			}
			if (BattleVaule.instance.enemyDefGongFa[1] > 0)
			{
				return;
			}
			SetBattlerDefGongFa(0, 0, false);
			return;
		}
		else
		{
			enemyIsDefing = false;
			return;
		}
	}
	/// <summary>
	/// Opens the attack-versus-defence window for an attack by the isActor side with gongFaId,
	/// fills in three contests and starts the coroutines that resolve and play the attack. Each
	/// contest sets the attacker's SetGongFaValue (603, 602, 601) against the defender's
	/// GetDeferDefuse (5, 4, 3), each plus luck. The stored totals also add team bonuses; the shown
	/// values leave those bonuses out and pass them to AttAndDefValueChange separately.
	/// </summary>
	private void ShowGongFaDef(bool isActor, int gongFaId)
	{
		// Candidates come from the defending side; one is picked at random below to step in.
		List<int> otherBattlers = new List<int>(HelpBattlers(!isActor, defBaseDetackScore));
		if (isActor)
		{
			for (int i = 0; i < 3; i++)
			{
				// Message 5002 holds six '|'-separated labels: the attacking side gets the first
				// three, the defending side the last three, and the arrow scale is mirrored to
				// match.
				actorValueName[i].text = DateFile.instance.massageDate[5002][0].Split(new char[]
				{
					'|'
				})[i];
				enemyValueName[i].text = DateFile.instance.massageDate[5002][0].Split(new char[]
				{
					'|'
				})[i + 3];
				valueArorr[i].rectTransform.localScale = new Vector3(-1f, 1f, 1f);
			}
			actorUseGongFaPower = 0;
			if (otherBattlers.Count > 0)
			{
				// Random.Range with int bounds excludes the upper bound, so this is always a valid
				// index. With no candidates the index keeps its previous value, and the entrance
				// below runs only if that value is not -1.
				otherEnemyIndex = otherBattlers[UnityEngine.Random.Range(0, otherBattlers.Count)];
			}
		}
		else
		{
			for (int j = 0; j < 3; j++)
			{
				actorValueName[j].text = DateFile.instance.massageDate[5002][0].Split(new char[]
				{
					'|'
				})[j + 3];
				enemyValueName[j].text = DateFile.instance.massageDate[5002][0].Split(new char[]
				{
					'|'
				})[j];
				valueArorr[j].rectTransform.localScale = new Vector3(1f, 1f, 1f);
			}
			enemyUseGongFaPower = 0;
			if (otherBattlers.Count > 0)
			{
				otherActorIndex = otherBattlers[UnityEngine.Random.Range(0, otherBattlers.Count)];
			}
		}
		// The contest and team fields are zeroed so that no total from a previous attack carries
		// into this one.
		actorEve = 0;
		actorRel = 0;
		actorBol = 0;
		enemyEve = 0;
		enemyRel = 0;
		enemyBol = 0;
		actorTeamEve = 0;
		actorTeamRel = 0;
		actorTeamBol = 0;
		enemyTeamEve = 0;
		enemyTeamRel = 0;
		enemyTeamBol = 0;
		int actorEveValue = 0;
		int actorRelValue = 0;
		int actorStrValue = 0;
		int enemyStrValue = 0;
		int enemyRelValue = 0;
		int enemyEveValue = 0;
		// A technique whose column 1 equals 5 is evaluated with weapon id 0 instead of the
		// equipped weapon.
		bool noWeapon = int.Parse(DateFile.instance.gongFaDate[gongFaId][1]) == 5;
		int weaponId = (noWeapon ? 0 : GetWeaponId(isActor, -1, false));
		int defenderId = ActorId(!isActor, true);
		int attackerId = ActorId(isActor, false);
		teamActionWaitTime = 0.6f;
		// The attacking side always gets action 1 and the defending side action 2; the same codes
		// select the action star used for the team bonuses.
		int actorAction = (isActor ? 1 : 2);
		int enemyAction = (isActor ? 2 : 1);
		if (isActor)
		{
			SetActorTeamAction(actorAction, enemyAction, isActor, true);
		}
		else
		{
			SetEnemyTeamAction(actorAction, enemyAction, isActor, true);
		}
		int eveDef = BattleVaule.instance.GetDeferDefuse(!isActor, defenderId, true, 5, 0);
		int eveHit = BattleVaule.instance.SetGongFaValue(isActor, attackerId, true, gongFaId, 603, weaponId);
		// Team bonus = team value × action star × defBaseDefScore / attackMaxPower; for example, a
		// team value of 20 with star 3, defBaseDefScore 100 and attackMaxPower 100 adds 60.
		int actorTeamEveAdd = actorTeamEve * GetActionStar(true, actorAction) * defBaseDefScore / attackMaxPower;
		int enemyTeamEveAdd = enemyTeamEve * GetActionStar(false, enemyAction) * defBaseDefScore / attackMaxPower;
		if (isActor)
		{
			enemyEveValue = eveDef + enemyLuck;
			// A hit value of -1 is shown as the text of message 303, and it makes the attacker's
			// total the defender's total plus defBaseDefScore, a guaranteed lead. Example: eveDef
			// 80, enemy luck 5 and a team bonus of 10 give enemyEve 95, so a -1 hit sets actorEve
			// to 95 + defBaseDefScore.
			actorEveValue = ((eveHit == -1) ? -1 : (eveHit + actorLuck));
			enemyEve = eveDef + enemyTeamEveAdd + enemyLuck;
			actorEve = ((eveHit == -1) ? (enemyEve + defBaseDefScore) : (eveHit + actorTeamEveAdd + actorLuck));
		}
		else
		{
			actorEveValue = eveDef + actorLuck;
			enemyEveValue = ((eveHit == -1) ? -1 : (eveHit + enemyLuck));
			actorEve = eveDef + actorTeamEveAdd + actorLuck;
			enemyEve = ((eveHit == -1) ? (actorEve + defBaseDefScore) : (eveHit + enemyTeamEveAdd + enemyLuck));
		}
		// The same pattern repeats for the second contest (defence 4, hit 602) and the third
		// (defence 3, hit 601, shown as the Str values).
		int relDef = BattleVaule.instance.GetDeferDefuse(!isActor, defenderId, true, 4, 0);
		int relHit = BattleVaule.instance.SetGongFaValue(isActor, attackerId, true, gongFaId, 602, weaponId);
		int actorTeamRelAdd = actorTeamRel * GetActionStar(true, actorAction) * defBaseDefScore / attackMaxPower;
		int enemyTeamRelAdd = enemyTeamRel * GetActionStar(false, enemyAction) * defBaseDefScore / attackMaxPower;
		if (isActor)
		{
			enemyRelValue = relDef + enemyLuck;
			actorRelValue = ((relHit == -1) ? -1 : (relHit + actorLuck));
			enemyRel = relDef + enemyTeamRelAdd + enemyLuck;
			actorRel = ((relHit == -1) ? (enemyRel + defBaseDefScore) : (relHit + actorTeamRelAdd + actorLuck));
		}
		else
		{
			actorRelValue = relDef + actorLuck;
			enemyRelValue = ((relHit == -1) ? -1 : (relHit + enemyLuck));
			actorRel = relDef + actorTeamRelAdd + actorLuck;
			enemyRel = ((relHit == -1) ? (actorRel + defBaseDefScore) : (relHit + enemyTeamRelAdd + enemyLuck));
		}
		int bolDef = BattleVaule.instance.GetDeferDefuse(!isActor, defenderId, true, 3, 0);
		int bolHit = BattleVaule.instance.SetGongFaValue(isActor, attackerId, true, gongFaId, 601, weaponId);
		int actorTeamBolAdd = actorTeamBol * GetActionStar(true, actorAction) * defBaseDefScore / attackMaxPower;
		int enemyTeamBolAdd = enemyTeamBol * GetActionStar(false, enemyAction) * defBaseDefScore / attackMaxPower;
		if (isActor)
		{
			enemyStrValue = bolDef + enemyLuck;
			actorStrValue = ((bolHit == -1) ? -1 : (bolHit + actorLuck));
			enemyBol = bolDef + enemyTeamBolAdd + enemyLuck;
			actorBol = ((bolHit == -1) ? (enemyBol + defBaseDefScore) : (bolHit + actorTeamBolAdd + actorLuck));
		}
		else
		{
			actorStrValue = bolDef + actorLuck;
			enemyStrValue = ((bolHit == -1) ? -1 : (bolHit + enemyLuck));
			actorBol = bolDef + actorTeamBolAdd + actorLuck;
			enemyBol = ((bolHit == -1) ? (actorBol + defBaseDefScore) : (bolHit + enemyTeamBolAdd + enemyLuck));
		}
		// Pops the window from 5× scale down to 1 while each active Graphic child is set to alpha
		// 0 at once and faded back in over the same 0.1 s.
		attAndDefValueWindow.transform.localScale = new Vector3(5f, 5f, 1f);
		attAndDefValueWindow.SetActive(true);
		attAndDefValueWindow.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.OutQuad);
		foreach (Component component in attAndDefValueWindow.GetComponentsInChildren<Component>(false))
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(0f, 0f, false);
				(component as Graphic).CrossFadeAlpha(1f, 0.1f, false);
			}
		}
		actorStrValueText.text = ((actorStrValue == -1) ? DateFile.instance.massageDate[303][2] : actorStrValue.ToString());
		actorRelValueText.text = ((actorRelValue == -1) ? DateFile.instance.massageDate[303][2] : actorRelValue.ToString());
		actorEveValueText.text = ((actorEveValue == -1) ? DateFile.instance.massageDate[303][2] : actorEveValue.ToString());
		enemyStrValueText.text = ((enemyStrValue == -1) ? DateFile.instance.massageDate[303][2] : enemyStrValue.ToString());
		enemyRelValueText.text = ((enemyRelValue == -1) ? DateFile.instance.massageDate[303][2] : enemyRelValue.ToString());
		enemyEveValueText.text = ((enemyEveValue == -1) ? DateFile.instance.massageDate[303][2] : enemyEveValue.ToString());
		// The AI setters receive the raw values, without luck or team bonuses.
		AI_SetBolDef(!isActor, bolDef);
		AI_SetBolHit(isActor, bolHit);
		AI_SetRelDef(!isActor, relDef);
		AI_SetRelHit(isActor, relHit);
		AI_SetEveDef(!isActor, eveDef);
		AI_SetEveHit(isActor, eveHit);
		if (isActor)
		{
			if (otherEnemyIndex != -1)
			{
				// A helper entering adds moveRunTime to the wait, so the value change and the
				// attack are scheduled after its move.
				teamActionWaitTime += moveRunTime;
				BattlerIn(true, !isActor, otherEnemyIndex, -1);
			}
		}
		else if (otherActorIndex != -1)
		{
			teamActionWaitTime += moveRunTime;
			BattlerIn(true, !isActor, otherActorIndex, -1);
		}
		StartCoroutine(AttAndDefValueChange(isActor, teamActionWaitTime, actorStrValue, actorRelValue, actorEveValue, enemyStrValue, enemyRelValue, enemyEveValue, actorTeamBolAdd, actorTeamRelAdd, actorTeamEveAdd, enemyTeamBolAdd, enemyTeamRelAdd, enemyTeamEveAdd));
		// goWaitTime is 0.6 s later than the value-change wait. A start animation other than C_006
		// first starts GongFaGoReady and pushes GongFaGo back another 0.1 s.
		float goWaitTime = teamActionWaitTime + 0.6f;
		if (DateFile.instance.gongFaDate[gongFaId][95] != "C_006")
		{
			StartCoroutine(GongFaGoReady(isActor, gongFaId, goWaitTime));
			goWaitTime += 0.1f;
		}
		StartCoroutine(GongFaGo(isActor, gongFaId, goWaitTime));
	}
	/// <summary>
	/// Replaces each of the player's three shown values with base plus bonus in colour 20005, then
	/// pulses it to 1.8× and back over moveRunTime. This happens only when the base is not -1, so
	/// the no-hit text stays, and the bonus is positive. Example: base 40 and bonus 12 show 52.
	/// </summary>
	private void ShowActorAttAndDefValue(int aBaseStr, int aBaseRel, int aBaseEve, int aStr, int aRel, int aEve)
	{
		if (aBaseStr != -1 && aStr > 0)
		{
			this.actorStrValueText.text = DateFile.instance.SetColoer(20005, (aBaseStr + aStr).ToString(), false);
			this.actorStrValueText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetEase(Ease.OutBack);
			this.actorStrValueText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), this.moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
		if (aBaseRel != -1 && aRel > 0)
		{
			this.actorRelValueText.text = DateFile.instance.SetColoer(20005, (aBaseRel + aRel).ToString(), false);
			this.actorRelValueText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetEase(Ease.OutBack);
			this.actorRelValueText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), this.moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
		if (aBaseEve != -1 && aEve > 0)
		{
			this.actorEveValueText.text = DateFile.instance.SetColoer(20005, (aBaseEve + aEve).ToString(), false);
			this.actorEveValueText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetEase(Ease.OutBack);
			this.actorEveValueText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), this.moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
	}
	/// <summary>
	/// Enemy-side counterpart of the method above, with the same conditions, colour and pulse.
	/// </summary>
	private void ShowEnemyAttAndDefValue(int eBaseStr, int eBaseRel, int eBaseEve, int eStr, int eRel, int eEve)
	{
		if (eBaseStr != -1 && eStr > 0)
		{
			this.enemyStrValueText.text = DateFile.instance.SetColoer(20005, (eBaseStr + eStr).ToString(), false);
			this.enemyStrValueText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetEase(Ease.OutBack);
			this.enemyStrValueText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), this.moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
		if (eBaseRel != -1 && eRel > 0)
		{
			this.enemyRelValueText.text = DateFile.instance.SetColoer(20005, (eBaseRel + eRel).ToString(), false);
			this.enemyRelValueText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetEase(Ease.OutBack);
			this.enemyRelValueText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), this.moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
		if (eBaseEve != -1 && eEve > 0)
		{
			this.enemyEveValueText.text = DateFile.instance.SetColoer(20005, (eBaseEve + eEve).ToString(), false);
			this.enemyEveValueText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetEase(Ease.OutBack);
			this.enemyEveValueText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), this.moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
	}
	/// <summary>
	/// Picks the use animation from column 96, swapping S_130801 for S_130301 when the current
	/// weapon's item data 5 is 4, and S_130301 for S_130801 when it is 12. Both checks test the id
	/// parsed before any swap, so the two swaps cannot chain. The text left after removing "S_"
	/// must parse as an integer.
	/// </summary>
	private string GetGongFaUseAnimation(bool isActor, int gongFaId)
	{
		string animation = DateFile.instance.gongFaDate[gongFaId][96];
		int weaponId = this.GetWeaponId(isActor, -1, false);
		int animationId = int.Parse(animation.Replace("S_", ""));
		if (animationId == 130801 && int.Parse(DateFile.instance.GetItemDate(weaponId, 5, true)) == 4)
		{
			animation = "S_130301";
		}
		if (animationId == 130301 && int.Parse(DateFile.instance.GetItemDate(weaponId, 5, true)) == 12)
		{
			animation = "S_130801";
		}
		return animation;
	}
	/// <summary>
	/// Builds the start animation from column 95 plus the suffix add, except C_006, which takes no
	/// suffix. C_1308 becomes C_1303 for weapon data 4, and C_1303 becomes C_1308 for 12. The
	/// second check reads the possibly swapped name, but the first swap happens only for 4, so it
	/// is never swapped back. Example: "C_1308" with add "A" and weapon data 4 returns "C_1303A".
	/// </summary>
	private string GetGongFaStartAnimation(bool isActor, int gongFaId, string add)
	{
		int weaponId = this.GetWeaponId(isActor, -1, false);
		string animation = (DateFile.instance.gongFaDate[gongFaId][95] == "C_006") ? "C_006" : (DateFile.instance.gongFaDate[gongFaId][95] + add);
		if (animation == "C_1308" + add && int.Parse(DateFile.instance.GetItemDate(weaponId, 5, true)) == 4)
		{
			animation = "C_1303" + add;
		}
		if (animation == "C_1303" + add && int.Parse(DateFile.instance.GetItemDate(weaponId, 5, true)) == 12)
		{
			animation = "C_1308" + add;
		}
		return animation;
	}
}
