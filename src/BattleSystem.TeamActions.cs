/*
 * Resolves a side's defence technique, pools teammates' support values and lets a teammate step in
 * with an attack, for both sides of a battle (actor and enemy). Each teammate slot has an action
 * cooldown counting down from 20000 to 0, which drives the fill of its mask.
 * UpdateBattlerTeamActionCd lowers the cooldowns. SetActorTeamAction and SetEnemyTeamAction assign
 * actions only to slots whose cooldown and mask have both reached zero, and RestTeamAction puts
 * spent slots back to 20000. Separately, UpdateBattlerIn builds per-teammate attack timers and,
 * once one passes its threshold, BattlerInAttack runs OtherAttack, which calls OtherBattlerAttack
 * after 0.6 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// Resolves a defence technique of type defTyp (1, 2 or 3) for one side against the other side.
	/// The bonus power comes from column 610 + defTyp of the technique's row, so defTyp 2 reads
	/// column 612.
	/// </summary>
	private void ActionEventDefWindow(bool isActor, int defTyp)
	{
		int num = isActor ? actorNowUseingGongFa : enemyNowUseingGongFa;
		int weaponId = GetWeaponId(isActor);
		int num2 = int.Parse(DateFile.instance.gongFaDate[num][610 + defTyp]);
		bool flag = false;
		// Success needs this side's matching stat to be strictly higher than the opponent's: Bol
		// for 1, Rel for 2, Eve for 3. Ties fail, and any other defTyp stays false.
		switch (defTyp)
		{
		case 1:
			flag = ((!isActor) ? (enemyBol > actorBol) : (actorBol > enemyBol));
			break;
		case 2:
			flag = ((!isActor) ? (enemyRel > actorRel) : (actorRel > enemyRel));
			break;
		case 3:
			flag = ((!isActor) ? (enemyEve > actorEve) : (actorEve > enemyEve));
			break;
		}
		// Being outside the technique's min/max range overrides a won comparison. flag2 also picks
		// the out-of-range message further down.
		bool flag2 = battleRange < GetGongFaMinRange(isActor, weaponId, num) || battleRange > GetGongFaMaxRange(isActor, weaponId, num);
		if (flag2)
		{
			flag = false;
		}
		// On success, the bonus is added to this side's technique power and passed to
		// ActionGongFaDamage.
		if (flag)
		{
			if (isActor)
			{
				actorUseGongFaPower += num2;
			}
			else
			{
				enemyUseGongFaPower += num2;
			}
			ActionGongFaDamage(isActor, num2);
		}
		else if (flag2)
		{
			// Out of range: a fixed message appears over the opponent, with no animation or
			// effect.
			string text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5003][4]);
			StartCoroutine(UpdateDamageText(!isActor, 0, text, 1f));
		}
		else
		{
			// A lost comparison selects one '|'-separated message entry by defTyp - 1, so defTyp 3
			// takes the third entry. It then plays the opponent's matching reaction animation.
			string text2 = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5003][2].Split('|')[defTyp - 1]);
			StartCoroutine(UpdateDamageText(!isActor, 0, text2, 1f));
			switch (defTyp)
			{
			case 1:
				PlayAnimation(0, "H_002", hurt: false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
				break;
			case 2:
				PlayAnimation(0, "H_001", hurt: false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
				break;
			case 3:
				PlayAnimation(0, "H_000", hurt: false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
				break;
			}
			DefGongfaEffect(isActor, ActorId(!isActor), ActorId(isActor, true), defTyp);
			// The opponent is charged move cost only when this side's opposing slot
			// (otherEnemyIndex for the actor, otherActorIndex for the enemy) is -1.
			if ((isActor && otherEnemyIndex == -1) || (!isActor && otherActorIndex == -1))
			{
				AddMoveCost(!isActor, 0, 100);
			}
		}
		Text text3 = isActor ? actorGongFaPowerText : enemyGongFaPowerText;
		int num3 = isActor ? actorUseGongFaPower : enemyUseGongFaPower;
		// The power badge pops to 1.8 scale in 0.1 s, then settles back to 1 over 0.4 s.
		if (isActor)
		{
			actorGongFaPowerBack.DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetEase(Ease.OutBack);
			actorGongFaPowerBack.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
		else
		{
			enemyGongFaPowerBack.DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetEase(Ease.OutBack);
			enemyGongFaPowerBack.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
		// Colour 20002 applies for power of 0 or less, 20003 for 1 to 99 and 20009 for 100 or
		// more. The label index is power / 10 by integer division, so 45 shows entry 4.
		text3.text = DateFile.instance.SetColoer((num3 > 0) ? ((num3 < 100) ? 20003 : 20009) : 20002, DateFile.instance.massageDate[8][4].Split('|')[num3 / 10]);
		text3.GetComponent<RectTransform>().DOScale(new Vector3(3f, 3f, 1f), 0.1f).SetDelay(0.1f).SetEase(Ease.OutBack);
		text3.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.2f)
			.SetEase(Ease.OutBack);
		// Any failure, including out of range, shows battle state 10000 + defTyp - 1 on the
		// opponent. For example, defTyp 2 shows 10001.
		if (!flag)
		{
			ShowBattleState(10000 + defTyp - 1, !isActor);
		}
	}

	/// <summary>
	/// Sums the star counts of ready teammates by kind (array[0] of 1 or 2) and returns the
	/// absolute difference. For example, teammates returning (1,3) and (2,1) give |3 - 1| = 2.
	/// </summary>
	private int GetActionStar(bool isActor, int typ)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		if (isActor)
		{
			// Slot 0 is skipped. Actor slots count only when they hold an id of 0 or more and
			// their cooldown has reached zero.
			for (int i = 1; i < DateFile.instance.actorBattlerIdDate.Count; i++)
			{
				if (DateFile.instance.actorBattlerIdDate[i] >= 0 && teamActorActionCd[i] <= 0f)
				{
					int[] array = ActorMenu.instance.SetTeamActorStar(DateFile.instance.actorBattlerIdDate[i], typ);
					if (array[1] > 0)
					{
						if (array[0] == 1)
						{
							num2 += array[1];
						}
						else if (array[0] == 2)
						{
							num3 += array[1];
						}
					}
				}
			}
			num = Mathf.Abs(num2 - num3);
		}
		else
		{
			for (int j = 1; j < StartBattle.instance.enemyTeamBattler.Length; j++)
			{
				// Enemy slots are limited by the enemy id list's length rather than by an id
				// check.
				if (j < DateFile.instance.enemyBattlerIdDate.Count && teamEnemyActionCd[j] <= 0f)
				{
					int[] array2 = ActorMenu.instance.SetTeamActorStar(DateFile.instance.enemyBattlerIdDate[j], typ);
					if (array2[1] > 0)
					{
						if (array2[0] == 1)
						{
							num2 += array2[1];
						}
						else if (array2[0] == 2)
						{
							num3 += array2[1];
						}
					}
				}
			}
			num = Mathf.Abs(num2 - num3);
		}
		return num;
	}

	/// <summary>
	/// Moves each active teammate's action cooldown toward zero by one tick, scaled by
	/// Time.timeScale.
	/// </summary>
	private void UpdateBattlerTeamActionCd(bool isActor)
	{
		// The rate percentage starts at 100. It gains 50 from this side's effect 229 and loses 50
		// from the opposing side's effect 5229, so it is 50, 100 or 150.
		int num = 100;
		if (GetGongFaFEffect(229, isActor, ActorId(isActor)))
		{
			num += 50;
		}
		if (GetGongFaFEffect(5229, !isActor, ActorId(!isActor)))
		{
			num -= 50;
		}
		if (isActor)
		{
			for (int i = 1; i < teamActors.Length; i++)
			{
				if (teamActors[i].activeSelf)
				{
					// Integer math truncates here. A speed of 40 at 150 percent gives 60, which is
					// subtracted per call times timeScale and floored at 0.
					int num2 = BattleVaule.instance.GetActionCdSpeed(isActor, DateFile.instance.actorBattlerIdDate[i]) * num / 100;
					// A dead teammate is held at the full 20000, so it never becomes ready.
					teamActorActionCd[i] = (BattlerIsDead(isActor, i) ? 20000f : Mathf.Max(0f, teamActorActionCd[i] - (float)num2 * Time.timeScale));
					UpdateTeamActorActionCd(i);
				}
			}
		}
		else
		{
			for (int j = 1; j < teamEnemys.Length; j++)
			{
				if (teamEnemys[j].activeSelf)
				{
					int num3 = BattleVaule.instance.GetActionCdSpeed(isActor, DateFile.instance.enemyBattlerIdDate[j]) * num / 100;
					teamEnemyActionCd[j] = (BattlerIsDead(isActor, j) ? 20000f : Mathf.Max(0f, teamEnemyActionCd[j] - (float)num3 * Time.timeScale));
					UpdateTeamEnemyActionCd(j);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes a slot's action icon and its cooldown mask. The fill is cooldown / 20000 clamped
	/// to 0..1, so 5000 gives 0.25. It tweens over 0.15 s, or is set directly when doFillamoutn is
	/// false.
	/// </summary>
	private void UpdateTeamActorActionCd(int index, bool doFillamoutn = true)
	{
		teamActorActionIcon[index].sprite = GetSprites.instance.battleTeamActionIcon[teamActorActionTyp[index]];
		if (doFillamoutn)
		{
			teamActorActionCdMask[index].DOFillAmount(Mathf.Clamp(teamActorActionCd[index] / 20000f, 0f, 1f), 0.15f).SetEase(Ease.Linear);
		}
		else
		{
			teamActorActionCdMask[index].fillAmount = Mathf.Clamp(teamActorActionCd[index] / 20000f, 0f, 1f);
		}
	}

	private void UpdateTeamEnemyActionCd(int index, bool doFillamoutn = true)
	{
		teamEnemyActionIcon[index].sprite = GetSprites.instance.battleTeamActionIcon[teamEnemyActionTyp[index]];
		if (doFillamoutn)
		{
			teamEnemyActionCDMask[index].DOFillAmount(Mathf.Clamp(teamEnemyActionCd[index] / 20000f, 0f, 1f), 0.15f).SetEase(Ease.Linear);
		}
		else
		{
			teamEnemyActionCDMask[index].fillAmount = Mathf.Clamp(teamEnemyActionCd[index] / 20000f, 0f, 1f);
		}
	}

	/// <summary>
	/// Clears every slot whose action has come due: its cooldown is zero and it still holds a type.
	/// The slot's type goes back to 0 and its cooldown to 20000.
	/// </summary>
	private void RestTeamAction()
	{
		for (int i = 1; i < teamActorActionCd.Length; i++)
		{
			if (teamActors[i].activeInHierarchy && teamActorActionCd[i] <= 0f && teamActorActionTyp[i] != 0)
			{
				teamActorActionTyp[i] = 0;
				teamActorActionCd[i] = 20000f;
				// The fill is set instantly rather than tweened, so the mask reads full at once.
				// That keeps the fillAmount check in SetActorTeamAction from picking the slot up
				// again this frame.
				UpdateTeamActorActionCd(i, doFillamoutn: false);
				teamActorActionIcon[i].GetComponent<RectTransform>().DOScale(new Vector3(0.5f, 0.5f, 1f), 0.1f).SetEase(Ease.OutBack);
			}
		}
		for (int j = 1; j < teamEnemyActionCd.Length; j++)
		{
			if (teamEnemys[j].activeInHierarchy && teamEnemyActionCd[j] <= 0f && teamEnemyActionTyp[j] != 0)
			{
				teamEnemyActionTyp[j] = 0;
				teamEnemyActionCd[j] = 20000f;
				UpdateTeamEnemyActionCd(j, doFillamoutn: false);
				teamEnemyActionIcon[j].GetComponent<RectTransform>().DOScale(new Vector3(0.5f, 0.5f, 1f), 0.1f).SetEase(Ease.InOutBack);
			}
		}
	}

	/// <summary>
	/// Gives actorTyp to every ready actor-side slot and pools the qualifying teammates' values
	/// into actorTeamEve, actorTeamRel and actorTeamBol. A slot qualifies only if it holds an id,
	/// has no type, and has both its cooldown and its mask fill at zero.
	/// </summary>
	private void SetActorTeamAction(int actorTyp, int enemyTyp, bool isActor, bool newAction = false)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		for (int i = 1; i < teamActorActionCd.Length; i++)
		{
			if (DateFile.instance.actorBattlerIdDate[i] >= 0 && teamActorActionTyp[i] == 0 && teamActorActionCdMask[i].fillAmount <= 0f && teamActorActionCd[i] <= 0f)
			{
				teamActorActionTyp[i] = actorTyp;
				int num4 = DateFile.instance.actorBattlerIdDate[i];
				// When isActor, a slot needs stars of kind 1 and adds BaseAttr fields 2, 5 and 0.
				// Otherwise it needs kind 2 and adds GetDeferDefuse values 5, 4 and 3. A slot with
				// no stars of the needed kind has its type reverted to 0.
				if (isActor)
				{
					int[] array = ActorMenu.instance.SetTeamActorStar(num4, 1);
					if (array[1] > 0)
					{
						num += DateFile.instance.BaseAttr(num4, 2, 0);
						num2 += DateFile.instance.BaseAttr(num4, 5, 0);
						num3 += DateFile.instance.BaseAttr(num4, 0, 0);
					}
					else
					{
						teamActorActionTyp[i] = 0;
					}
				}
				else
				{
					int[] array2 = ActorMenu.instance.SetTeamActorStar(num4, 2);
					if (array2[1] > 0)
					{
						num += BattleVaule.instance.GetDeferDefuse(isActor: true, num4, isTeamAttack: true, 5);
						num2 += BattleVaule.instance.GetDeferDefuse(isActor: true, num4, isTeamAttack: true, 4);
						num3 += BattleVaule.instance.GetDeferDefuse(isActor: true, num4, isTeamAttack: true, 3);
					}
					else
					{
						teamActorActionTyp[i] = 0;
					}
				}
				// Each assigned icon pops after teamActionWaitTime. That delay grows by 0.5 s per
				// icon, so several icons appear one after another instead of all at once.
				if (teamActorActionTyp[i] != 0)
				{
					UpdateTeamActorActionCd(i, doFillamoutn: false);
					teamActorActionIcon[i].GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetDelay(teamActionWaitTime)
						.SetEase(Ease.OutBack);
					teamActorActionIcon[i].GetComponent<RectTransform>().DOScale(new Vector3(0.75f, 0.75f, 1f), 0.4f).SetDelay(teamActionWaitTime + 0.1f)
						.SetEase(Ease.OutBack);
					string power = "×0";
					// The floating label shows "×" plus the star count for actorTyp, coloured by
					// kind. With no stars it reads "×0".
					int[] array3 = ActorMenu.instance.SetTeamActorStar(num4, actorTyp);
					if (array3[1] > 0)
					{
						power = DateFile.instance.SetColoer((array3[0] == 1) ? 20005 : 20010, "×" + array3[1]);
					}
					StartCoroutine(MakeActionIcon(teamActionWaitTime, teamActorActionIcon[i].gameObject, teamActorActionIcon[i].transform, battlerActor, power));
					teamActionWaitTime += 0.5f;
				}
			}
		}
		// The team values are overwritten only when some sum is positive. Otherwise the values
		// from the previous call stay as they were.
		if (num > 0 || num2 > 0 || num3 > 0)
		{
			// Scaling depends on the direction. An actor-led action uses effects 233/5233 and an
			// enemy-led one uses 206/5206, giving 50, 100 or 150 percent. For example, sums of
			// 30/20/10 at 150 give 45/30/15.
			int num5 = 100;
			if (isActor)
			{
				if (GetGongFaFEffect(233, isActor: true, ActorId(isActor: true)))
				{
					num5 += 50;
				}
				if (GetGongFaFEffect(5233, isActor: false, ActorId(isActor: false)))
				{
					num5 -= 50;
				}
			}
			else
			{
				if (GetGongFaFEffect(206, isActor: true, ActorId(isActor: true)))
				{
					num5 += 50;
				}
				if (GetGongFaFEffect(5206, isActor: false, ActorId(isActor: false)))
				{
					num5 -= 50;
				}
			}
			actorTeamEve = num * num5 / 100;
			actorTeamRel = num2 * num5 / 100;
			actorTeamBol = num3 * num5 / 100;
		}
		// Chaining passes newAction as false, so the two setters call each other at most once.
		if (newAction)
		{
			SetEnemyTeamAction(actorTyp, enemyTyp, isActor);
		}
	}

	/// <summary>
	/// Mirrors SetActorTeamAction for enemy slots with the roles swapped. When isActor, enemies
	/// need kind 2 and add defence values. Otherwise they need kind 1 and add BaseAttr fields.
	/// </summary>
	private void SetEnemyTeamAction(int actorTyp, int enemyTyp, bool isActor, bool newAction = false)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		for (int i = 1; i < teamEnemyActionCd.Length; i++)
		{
			if (i < DateFile.instance.enemyBattlerIdDate.Count && teamEnemyActionTyp[i] == 0 && teamEnemyActionCDMask[i].fillAmount <= 0f && teamEnemyActionCd[i] <= 0f)
			{
				teamEnemyActionTyp[i] = enemyTyp;
				int num4 = DateFile.instance.enemyBattlerIdDate[i];
				if (isActor)
				{
					int[] array = ActorMenu.instance.SetTeamActorStar(num4, 2);
					if (array[1] > 0)
					{
						num += BattleVaule.instance.GetDeferDefuse(isActor: false, num4, isTeamAttack: true, 5);
						num2 += BattleVaule.instance.GetDeferDefuse(isActor: false, num4, isTeamAttack: true, 4);
						num3 += BattleVaule.instance.GetDeferDefuse(isActor: false, num4, isTeamAttack: true, 3);
					}
					else
					{
						teamEnemyActionTyp[i] = 0;
					}
				}
				else
				{
					int[] array2 = ActorMenu.instance.SetTeamActorStar(num4, 1);
					if (array2[1] > 0)
					{
						num += DateFile.instance.BaseAttr(num4, 2, 0);
						num2 += DateFile.instance.BaseAttr(num4, 5, 0);
						num3 += DateFile.instance.BaseAttr(num4, 0, 0);
					}
					else
					{
						teamEnemyActionTyp[i] = 0;
					}
				}
				if (teamEnemyActionTyp[i] != 0)
				{
					UpdateTeamEnemyActionCd(i, doFillamoutn: false);
					teamEnemyActionIcon[i].GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetDelay(teamActionWaitTime)
						.SetEase(Ease.InOutBack);
					teamEnemyActionIcon[i].GetComponent<RectTransform>().DOScale(new Vector3(0.75f, 0.75f, 1f), 0.4f).SetDelay(teamActionWaitTime + 0.1f)
						.SetEase(Ease.OutBack);
					string power = "×0";
					int[] array3 = ActorMenu.instance.SetTeamActorStar(num4, enemyTyp);
					if (array3[1] > 0)
					{
						power = DateFile.instance.SetColoer((array3[0] == 1) ? 20005 : 20010, "×" + array3[1]);
					}
					StartCoroutine(MakeActionIcon(teamActionWaitTime, teamEnemyActionIcon[i].gameObject, teamEnemyActionIcon[i].transform, battlerEnemy, power));
					teamActionWaitTime += 0.5f;
				}
			}
		}
		if (num > 0 || num2 > 0 || num3 > 0)
		{
			int num5 = 100;
			// The effect sides are swapped from the actor setter: 206 is read on the enemy side
			// and 5206 on the actor side, and 233 and 5233 likewise.
			if (isActor)
			{
				if (GetGongFaFEffect(206, isActor: false, ActorId(isActor: false)))
				{
					num5 += 50;
				}
				if (GetGongFaFEffect(5206, isActor: true, ActorId(isActor: true)))
				{
					num5 -= 50;
				}
			}
			else
			{
				if (GetGongFaFEffect(233, isActor: false, ActorId(isActor: false)))
				{
					num5 += 50;
				}
				if (GetGongFaFEffect(5233, isActor: true, ActorId(isActor: true)))
				{
					num5 -= 50;
				}
			}
			enemyTeamEve = num * num5 / 100;
			enemyTeamRel = num2 * num5 / 100;
			enemyTeamBol = num3 * num5 / 100;
		}
		if (newAction)
		{
			SetActorTeamAction(actorTyp, enemyTyp, isActor);
		}
	}

	/// <summary>
	/// After waitTime, spawns a floating icon that copies the slot icon's sprite and the power
	/// label, aimed at the battler. Unity's null checks skip the spawn if any of the objects was
	/// destroyed during the wait.
	/// </summary>
	private IEnumerator MakeActionIcon(float waitTime, GameObject actionIcon, Transform holder, Transform battler, string power)
	{
		yield return new WaitForSeconds(waitTime);
		if (actionIcon != null && holder != null && battler != null)
		{
			GameObject gameObject = Object.Instantiate(GetSprites.instance.createActionIcon, holder);
			UpdateCreateActionIcon component = gameObject.GetComponent<UpdateCreateActionIcon>();
			component.target = battler;
			component.icon.sprite = actionIcon.GetComponent<Image>().sprite;
			component.power.text = power;
			component.Go();
		}
	}

	/// <summary>
	/// Builds each eligible teammate's attack and defence timers and lets at most one of them step
	/// in with an attack per call.
	/// </summary>
	private void UpdateBattlerIn(bool isActor)
	{
		int num = ActorId(isActor);
		// The threshold is the side's maximum help time, halved by effect 267. For example, 300
		// becomes 150.
		int num2 = isActor ? maxActorHelpTime : maxEnemyHelpTime;
		if (GetGongFaFEffect(267, isActor, num))
		{
			num2 = num2 * 50 / 100;
		}
		if (isActor)
		{
			// Nothing happens while a teammate from this side is already in the fight.
			if (otherActorInBattle)
			{
				return;
			}
			for (int i = 1; i < teamActors.Length; i++)
			{
				// Dead teammates, those whose actor field 11 is 3 or less, and those
				// BattlerIsDanger reports are skipped.
				if (BattlerIsDead(isActor: true, i) || int.Parse(DateFile.instance.GetActorDate(DateFile.instance.actorBattlerIdDate[i], 11, abate: false)) <= 3 || BattlerIsDanger(DateFile.instance.actorBattlerIdDate[i]))
				{
					continue;
				}
				int num3 = DateFile.instance.actorBattlerIdDate[i];
				int[] array = ActorMenu.instance.SetTeamActorStar(num3, 1);
				int[] array2 = ActorMenu.instance.SetTeamActorStar(num3, 2);
				// The gain chance is 20 plus resource 3, multiplied by 1.5 under effect 5301. A
				// resource of 40 gives 60 percent, or 90 percent with the effect.
				int num4 = 20 + ActorMenu.instance.GetActorResources(num3)[3];
				if (GetGongFaFEffect(5301, isActor, num))
				{
					num4 = num4 * 150 / 100;
				}
				int num5 = 20 + ActorMenu.instance.GetActorResources(num3)[4];
				if (GetGongFaFEffect(301, isActor, num))
				{
					num5 = num5 * 150 / 100;
				}
				int num6 = BattleVaule.instance.GetActionCdSpeed(isActor, num3);
				// The gain factor is 20 plus 20 per star when the kind is above 0, otherwise 20. A
				// speed of 50 with 2 stars gives 50 * 60 / 100 = 30 per successful roll.
				int num7 = (array[0] > 0) ? (20 + 20 * array[1]) : 20;
				int num8 = (array2[0] > 0) ? (20 + 20 * array2[1]) : 20;
				actorBattlerAttackTime[i] += ((Random.Range(0, 100) < num4) ? ((float)(num6 * num7 / 100) * Time.timeScale) : 0f);
				actorBattlerDefTime[i] += ((Random.Range(0, 100) < num5) ? ((float)(num6 * num8 / 100) * Time.timeScale) : 0f);
				// A teammate can step in only while the main attack timer is between 20 and 80
				// percent of its maximum. The actor side includes 80 and the enemy side excludes
				// it.
				int num9 = (int)actorAttackTime * 100 / Mathf.Max(actorMaxAttackTime, 1);
				if (!(actorBattlerAttackTime[i] >= (float)num2) || num9 < 20 || num9 > 80)
				{
					continue;
				}
				List<int> list = new List<int>();
				List<int> list2 = new List<int>();
				// Equipped weapons come from actor fields 301 to 303 when they are in range. As a
				// fallback, the indices 0 to 2 are range-checked and used directly as weapon ids.
				for (int j = 0; j < 3; j++)
				{
					int num10 = int.Parse(DateFile.instance.GetActorDate(num3, 301 + j, abate: false));
					if (num10 > 0)
					{
						int weaponMinRange = BattleVaule.instance.GetWeaponMinRange(isActor, num10);
						int weaponMaxRange = BattleVaule.instance.GetWeaponMaxRange(isActor, num10);
						if (battleRange >= weaponMinRange && battleRange <= weaponMaxRange)
						{
							list.Add(num10);
						}
					}
					int num11 = BattleVaule.instance.GetWeaponMinRange(isActor, j);
					int num12 = BattleVaule.instance.GetWeaponMaxRange(isActor, j);
					if (battleRange >= num11 && battleRange <= num12)
					{
						list2.Add(j);
					}
				}
				// Equipped weapons take priority over the fallback indices. When a teammate
				// triggers, every slot, including 0, loses 20 and is clamped to [0, threshold -
				// 20], and the trigger's own timer is zeroed.
				if (list.Count > 0)
				{
					for (int k = 0; k < teamActors.Length; k++)
					{
						actorBattlerAttackTime[k] = Mathf.Clamp(actorBattlerAttackTime[k] - 20f, 0f, num2 - 20);
					}
					actorBattlerAttackTime[i] = 0f;
					BattlerInAttack(isActor, i, list[Random.Range(0, list.Count)]);
					break;
				}
				if (list2.Count > 0)
				{
					for (int l = 0; l < teamActors.Length; l++)
					{
						actorBattlerAttackTime[l] = Mathf.Clamp(actorBattlerAttackTime[l] - 20f, 0f, num2 - 20);
					}
					actorBattlerAttackTime[i] = 0f;
					BattlerInAttack(isActor, i, list2[Random.Range(0, list2.Count)]);
					break;
				}
			}
		}
		else
		{
			if (otherEnemyInBattle)
			{
				return;
			}
			for (int m = 1; m < teamEnemys.Length; m++)
			{
				if (BattlerIsDead(isActor: false, m) || int.Parse(DateFile.instance.GetActorDate(DateFile.instance.enemyBattlerIdDate[m], 11, abate: false)) <= 3 || BattlerIsDanger(DateFile.instance.enemyBattlerIdDate[m]))
				{
					continue;
				}
				int num13 = DateFile.instance.enemyBattlerIdDate[m];
				int[] array3 = ActorMenu.instance.SetTeamActorStar(num13, 1);
				int[] array4 = ActorMenu.instance.SetTeamActorStar(num13, 2);
				int num14 = 20 + ActorMenu.instance.GetActorResources(num13)[3];
				if (GetGongFaFEffect(5301, isActor, num))
				{
					num14 = num14 * 150 / 100;
				}
				int num15 = 20 + ActorMenu.instance.GetActorResources(num13)[4];
				if (GetGongFaFEffect(301, isActor, num))
				{
					num15 = num15 * 150 / 100;
				}
				int num16 = BattleVaule.instance.GetActionCdSpeed(isActor, num13);
				int num17 = (array3[0] > 0) ? (20 + 20 * array3[1]) : 20;
				int num18 = (array4[0] > 0) ? (20 + 20 * array4[1]) : 20;
				enemyBattlerAttackTime[m] += ((Random.Range(0, 100) < num14) ? ((float)(num16 * num17 / 100) * Time.timeScale) : 0f);
				enemyBattlerDefTime[m] += ((Random.Range(0, 100) < num15) ? ((float)(num16 * num18 / 100) * Time.timeScale) : 0f);
				int num19 = (int)enemyAttackTime * 100 / Mathf.Max(enemyMaxAttackTime, 1);
				if (!(enemyBattlerAttackTime[m] >= (float)num2) || num19 < 20 || num19 >= 80)
				{
					continue;
				}
				List<int> list3 = new List<int>();
				List<int> list4 = new List<int>();
				for (int n = 0; n < 3; n++)
				{
					int num20 = int.Parse(DateFile.instance.GetActorDate(num13, 301 + n, abate: false));
					if (num20 > 0)
					{
						int weaponMinRange2 = BattleVaule.instance.GetWeaponMinRange(isActor, num20);
						int weaponMaxRange2 = BattleVaule.instance.GetWeaponMaxRange(isActor, num20);
						if (battleRange >= weaponMinRange2 && battleRange <= weaponMaxRange2)
						{
							list3.Add(num20);
						}
					}
					int num21 = BattleVaule.instance.GetWeaponMinRange(isActor, n);
					int num22 = BattleVaule.instance.GetWeaponMaxRange(isActor, n);
					if (battleRange >= num21 && battleRange <= num22)
					{
						list4.Add(n);
					}
				}
				if (list3.Count > 0)
				{
					for (int num23 = 0; num23 < teamEnemys.Length; num23++)
					{
						enemyBattlerAttackTime[num23] = Mathf.Clamp(enemyBattlerAttackTime[num23] - 20f, 0f, num2 - 20);
					}
					enemyBattlerAttackTime[m] = 0f;
					BattlerInAttack(isActor, m, list3[Random.Range(0, list3.Count)]);
					break;
				}
				if (list4.Count > 0)
				{
					for (int num24 = 0; num24 < teamEnemys.Length; num24++)
					{
						enemyBattlerAttackTime[num24] = Mathf.Clamp(enemyBattlerAttackTime[num24] - 20f, 0f, num2 - 20);
					}
					enemyBattlerAttackTime[m] = 0f;
					BattlerInAttack(isActor, m, list4[Random.Range(0, list4.Count)]);
				}
				// The enemy loop ends at the first teammate that passes the threshold and the
				// progress window, even if neither weapon list had an entry.
				break;
			}
		}
	}

	/// <summary>
	/// Pauses the main attack timer, brings in the attacker, and brings in one random helper from
	/// the other side (HelpBattlers with 35) with weapon -1. The strike itself follows 0.6 s later.
	/// </summary>
	private void BattlerInAttack(bool isActor, int index, int weaponId)
	{
		StopAttackTime(true);
		BattlerIn(false, isActor, index, weaponId);
		List<int> target = new List<int>(HelpBattlers(!isActor, 35));
		if (target.Count > 0)
		{
			BattlerIn(true, !isActor, target[Random.Range(0, target.Count)], -1);
		}
		StartCoroutine(OtherAttack(0.6f, isActor, weaponId));
	}

	/// <summary>
	/// Holds the delayed call so the entrance animations can play before OtherBattlerAttack runs.
	/// </summary>
	private IEnumerator OtherAttack(float waitTime, bool isActor, int weaponId)
	{
		yield return new WaitForSeconds(waitTime);
		OtherBattlerAttack(isActor, weaponId);
	}

	/// <summary>
	/// Sets attack power to 100 and picks a random attack type from the weapon's cost list.
	/// </summary>
	private void OtherBattlerAttack(bool isActor, int weaponId)
	{
		if (isActor)
		{
			actorAttackPower = 100;
			actorAttackWeaponId = weaponId;
			List<int> list = new List<int>(BattleVaule.instance.GetWeaponCost(weaponId));
			actorAttackTyp = list[Random.Range(0, list.Count)];
			int num = int.Parse(DateFile.instance.attackTypDate[actorAttackTyp][6]);
			// Column 6 gives the attack type's required range. When it is nonzero and differs from
			// both the current range and the pending changeAttackRange, the range shifts over 0.4
			// s and the attack animation plays 0.5 s later.
			if (num != 0 && num != battleRange && num != changeAttackRange)
			{
				ChangeAttackRange(num, isActor, 0.4f, true, true);
				StartCoroutine(PlayAttackAnimation(0.5f, isActor, true));
			}
			else
			{
				// When no shift is needed, the animation name is read from column 3 plus the
				// weapon's item field 9.
				PlayAnimation(1, DateFile.instance.attackTypDate[actorAttackTyp][3 + int.Parse(DateFile.instance.GetItemDate(actorAttackWeaponId, 9, true))], hurt: false, isActor, other: true);
			}
		}
		else
		{
			enemyAttackPower = 100;
			enemyAttackWeaponId = weaponId;
			List<int> list2 = new List<int>(BattleVaule.instance.GetWeaponCost(weaponId));
			enemyAttackTyp = list2[Random.Range(0, list2.Count)];
			int num2 = int.Parse(DateFile.instance.attackTypDate[enemyAttackTyp][6]);
			if (num2 != 0 && num2 != battleRange && num2 != changeAttackRange)
			{
				ChangeAttackRange(num2, isActor, 0.4f, true, true);
				StartCoroutine(PlayAttackAnimation(0.5f, isActor, true));
			}
			else
			{
				PlayAnimation(1, DateFile.instance.attackTypDate[enemyAttackTyp][3 + int.Parse(DateFile.instance.GetItemDate(enemyAttackWeaponId, 9, true))], hurt: false, isActor, other: true);
			}
		}
	}
}
