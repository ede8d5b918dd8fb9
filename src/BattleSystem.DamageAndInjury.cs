/*
 * Runs the on-screen hit feedback and the per-battler wound state during a battle. Floating damage
 * icons are spawned and animated with DOTween in unscaled time. Injuries live in
 * DateFile.instance.battleActorsInjurys as two-value arrays. External and qi damage-part counters
 * live in battlerDamagePart and battlerQiDamagePart and are mirrored into four rows of icons.
 * Poison flows in a loop: SetPoisonDamage stores poison and refreshes the icon, UpdatePoisonIcon
 * counts down turns while a bar is full, and SetPoisonEffect then deals damage that re-enters
 * SetPoisonDamage. Most steps are switched by numbered gong fa effects, checked through
 * GetGongFaFEffect and GetGongFaDefEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// coroutine that floats an icon with optional text down from a random point near the side's
	/// round text, fades it out, then destroys it. It uses roundText or roundTextTra depending on
	/// whether gameSpeed is non-zero.
	/// </summary>
	private IEnumerator UpdateDamageText(bool isActor, int spriteId, string massage, float size = 1f, bool shake = false)
	{
		string prefabName = ((!isActor) ? "EnemyDamagePrefab" : "DamagePrefab");
		// x is the parent's x minus a float in [-width, width], and y is the parent's y minus an
		// int in [0, height). For example, a parent at (100, 200) with rect 50x40 gives x in
		// 50..150 and y in 161..200.
		Vector3 startPos = ((!isActor) ? new Vector3((DateFile.instance.gameSpeed != 0) ? (SelectDate.instance.enemyRoundText.transform.parent.GetComponent<RectTransform>().localPosition.x - (float)UnityEngine.Random.Range(-SelectDate.instance.enemyRoundText.transform.parent.GetComponent<RectTransform>().rect.width, SelectDate.instance.enemyRoundText.transform.parent.GetComponent<RectTransform>().rect.width)) : (SelectDate.instance.enemyRoundTextTra.parent.GetComponent<RectTransform>().localPosition.x - (float)UnityEngine.Random.Range(-SelectDate.instance.enemyRoundTextTra.parent.GetComponent<RectTransform>().rect.width, SelectDate.instance.enemyRoundTextTra.parent.GetComponent<RectTransform>().rect.width)), (DateFile.instance.gameSpeed != 0) ? (SelectDate.instance.enemyRoundText.transform.parent.GetComponent<RectTransform>().localPosition.y - (float)UnityEngine.Random.Range(0, (int)SelectDate.instance.enemyRoundText.transform.parent.GetComponent<RectTransform>().rect.height)) : (SelectDate.instance.enemyRoundTextTra.parent.GetComponent<RectTransform>().localPosition.y - (float)UnityEngine.Random.Range(0, (int)SelectDate.instance.enemyRoundTextTra.parent.GetComponent<RectTransform>().rect.height)), 0f) : new Vector3((DateFile.instance.gameSpeed != 0) ? (SelectDate.instance.roundText.transform.parent.GetComponent<RectTransform>().localPosition.x - (float)UnityEngine.Random.Range(-SelectDate.instance.roundText.transform.parent.GetComponent<RectTransform>().rect.width, SelectDate.instance.roundText.transform.parent.GetComponent<RectTransform>().rect.width)) : (SelectDate.instance.roundTextTra.parent.GetComponent<RectTransform>().localPosition.x - (float)UnityEngine.Random.Range(-SelectDate.instance.roundTextTra.parent.GetComponent<RectTransform>().rect.width, SelectDate.instance.roundTextTra.parent.GetComponent<RectTransform>().rect.width)), (DateFile.instance.gameSpeed != 0) ? (SelectDate.instance.roundText.transform.parent.GetComponent<RectTransform>().localPosition.y - (float)UnityEngine.Random.Range(0, (int)SelectDate.instance.roundText.transform.parent.GetComponent<RectTransform>().rect.height)) : (SelectDate.instance.roundTextTra.parent.GetComponent<RectTransform>().localPosition.y - (float)UnityEngine.Random.Range(0, (int)SelectDate.instance.roundTextTra.parent.GetComponent<RectTransform>().rect.height)), 0f));
		// the end point lies 150 units straight below the start; only the difference is used, as a
		// relative move at the tween below.
		Vector3 finalPos = new Vector3(startPos.x, startPos.y - 150f, 0f);
		GameObject go_damageText = ResManager.inst.LoadPrefab(prefabName);
		// scale, rotation and local position are all set after parenting, so where the prefab was
		// loaded does not matter.
		go_damageText.transform.SetParent((!isActor) ? SelectDate.instance.enemyRoundText.transform.parent : SelectDate.instance.roundText.transform.parent);
		go_damageText.transform.localScale = new Vector3(size, size, 1f);
		if (shake)
		{
			// the int Range gives a tilt from -15 to 15 degrees.
			go_damageText.transform.eulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-15, 16));
		}
		else
		{
			go_damageText.transform.eulerAngles = new Vector3(0f, 0f, 0f);
		}
		go_damageText.transform.localPosition = startPos;
		// sets the object as last sibling and returns damageTextDestroyTime, since no extra time
		// is added.
		float waitTime = SetOrderInLayer(go_damageText, spriteId, 0f);
		// the sprite name is the id as text; SetPoisonDamage passes -(typ+1), so poison types load
		// icons such as "-1" and "-3".
		go_damageText.transform.GetChild(0).GetComponent<Image>().sprite = ResManager.inst.LoadSprite("DamageIcon", spriteId.ToString());
		// icons with ids of 20000 or more are drawn at three times the sprite's pixel size, others
		// at native size.
		if (spriteId >= 20000)
		{
			go_damageText.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(go_damageText.transform.GetChild(0).GetComponent<Image>().sprite.rect.width * 3f, go_damageText.transform.GetChild(0).GetComponent<Image>().sprite.rect.height * 3f);
		}
		else
		{
			go_damageText.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(go_damageText.transform.GetChild(0).GetComponent<Image>().sprite.rect.width, go_damageText.transform.GetChild(0).GetComponent<Image>().sprite.rect.height);
		}
		// an empty message hides the text child so only the icon shows.
		if (massage != "")
		{
			go_damageText.transform.GetChild(1).GetComponent<Text>().enabled = true;
			go_damageText.transform.GetChild(1).GetComponent<Text>().text = massage;
		}
		else
		{
			go_damageText.transform.GetChild(1).GetComponent<Text>().enabled = false;
		}
		// only the icon child moves, by (0, -150) relative to where it starts; SetUpdate(true)
		// keeps the tween running when Time.timeScale is changed.
		go_damageText.transform.GetChild(0).GetComponent<RectTransform>().DOLocalMove(finalPos - startPos, waitTime).SetRelative(true).SetEase(Ease.OutCirc)
			.SetUpdate(isIndependentUpdate: true);
		// the zero-length fade snaps alpha to 1 before the real fade, so a reused prefab with a
		// lower alpha still starts visible.
		go_damageText.GetComponent<CanvasGroup>().DOFade(1f, 0f).SetUpdate(isIndependentUpdate: true);
		go_damageText.GetComponent<CanvasGroup>().DOFade(0f, waitTime).SetEase(Ease.OutCirc).SetUpdate(isIndependentUpdate: true);
		// the real-time wait is scaled by gameSpeed, while the tweens themselves last waitTime.
		yield return new WaitForSecondsRealtime(waitTime * (float)DateFile.instance.gameSpeed);
		UnityEngine.Object.Destroy(go_damageText);
	}

	// puts a new damage text over those still shown and gives how long it shows
	private float SetOrderInLayer(GameObject go_damageText, int spriteId, float addTime)
	{
		go_damageText.transform.SetAsLastSibling();
		return damageTextDestroyTime + addTime;
	}

	/// <summary>
	/// tosses the icon child sideways in an arc after a 0.1 s delay scaled by gameSpeed. The child
	/// rises 0 to 50 units over the first half, then falls back to local y 0, tilting with its
	/// height. The object is not destroyed here.
	/// </summary>
	private IEnumerator ThrowDamageText(bool isActor, GameObject go_damageText, float waitTime)
	{
		yield return new WaitForSecondsRealtime(0.1f * (float)DateFile.instance.gameSpeed);
		Vector3 finalPos = new Vector3(0f, UnityEngine.Random.Range(150f, 200f), 0f);
		// the float Range is inclusive, so the sideways offset can be anywhere from -250 to 251.
		float randomX = UnityEngine.Random.Range(-250f, 251f);
		// for the enemy side the sideways move is mirrored and the tilt sign flips, so both sides
		// throw toward the opposite direction.
		bool vector = !isActor;
		go_damageText.transform.GetChild(0).GetComponent<RectTransform>().DOLocalMoveX(vector ? (0f - randomX) : randomX, waitTime).SetRelative(true).SetUpdate(isIndependentUpdate: true)
			.OnUpdate(delegate
			{
				RectTransform component = go_damageText.transform.GetChild(0).GetComponent<RectTransform>();
				float direction = vector ? 1f : (-1f);
				// the tilt in degrees equals the gap between the child's local y and the root's
				// local y, taken positive or negative by side.
				component.eulerAngles = new Vector3(0f, 0f, direction * (component.transform.localPosition.y - go_damageText.transform.localPosition.y));
			});
		go_damageText.transform.GetChild(0).GetComponent<RectTransform>().DOLocalMoveY(UnityEngine.Random.Range(0f, 50f), waitTime / 2f).SetRelative(true)
			.SetUpdate(isIndependentUpdate: true)
			.SetEase(Ease.OutCubic)
			.OnComplete(delegate
			{
				float y = go_damageText.transform.GetChild(0).GetComponent<RectTransform>().localPosition.y;
				// moving by minus the current local y lands the child exactly at local y 0,
				// whatever height the first half reached.
				go_damageText.transform.GetChild(0).GetComponent<RectTransform>().DOLocalMoveY(0f - y, waitTime / 2f).SetRelative(true).SetUpdate(isIndependentUpdate: true)
					.SetEase(Ease.InCirc);
			});
		yield return new WaitForSecondsRealtime(waitTime * (float)DateFile.instance.gameSpeed);
	}

	/// <summary>
	/// puts battleWindow back at its parent's origin.
	/// </summary>
	private void RestWindowPosition()
	{
		battleWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// adds a new injury as [power, power], or grows an existing one through ChangeBattleInjury
	/// instead of adding a duplicate key.
	/// </summary>
	private void AddBattleInjury(bool isActor, int actorId, int injuryId, int injuryPower)
	{
		if (DateFile.instance.battleActorsInjurys[actorId].ContainsKey(injuryId))
		{
			ChangeBattleInjury(actorId, injuryId, injuryPower);
			return;
		}
		// with effect 225, adding an injury first heals the weakest other injury whose first value
		// is strictly below the new power. For example, with existing values 40 and 20 and a new
		// power of 50, the 20 is healed.
		if (GetGongFaFEffect(225, isActor, actorId))
		{
			int healInjuryId = 0;
			// -1 marks that no candidate has been seen yet, and a healInjuryId of 0 means none was
			// found.
			int minPower = -1;
			// the loop reads from a copy of the keys.
			List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[actorId].Keys);
			for (int i = 0; i < injuryIds.Count; i++)
			{
				int otherInjuryId = injuryIds[i];
				if (otherInjuryId != injuryId)
				{
					int power = DateFile.instance.battleActorsInjurys[actorId][otherInjuryId][0];
					if ((power < minPower || minPower == -1) && power < injuryPower)
					{
						healInjuryId = otherInjuryId;
						minPower = power;
					}
				}
			}
			if (healInjuryId != 0)
			{
				GongFaFHeal(isActor, actorId, -1, healInjuryId);
				ShowBattleState(225, isActor);
			}
		}
		DateFile.instance.battleActorsInjurys[actorId].Add(injuryId, new int[2] { injuryPower, injuryPower });
	}

	/// <summary>
	/// adds value to both slots of an existing injury and drops the injury once the first slot
	/// reaches 0 or less. An absent id does nothing.
	/// </summary>
	private void ChangeBattleInjury(int actorId, int injuryId, int value)
	{
		if (DateFile.instance.battleActorsInjurys[actorId].ContainsKey(injuryId))
		{
			// a negative change is limited so the second slot never goes below 0. For example,
			// [30, 20] with -50 becomes a change of -20, giving [10, 0], and the injury is kept.
			value = Mathf.Max(value, -DateFile.instance.battleActorsInjurys[actorId][injuryId][1]);
			DateFile.instance.battleActorsInjurys[actorId][injuryId][0] += value;
			DateFile.instance.battleActorsInjurys[actorId][injuryId][1] += value;
			if (DateFile.instance.battleActorsInjurys[actorId][injuryId][0] <= 0)
			{
				DateFile.instance.battleActorsInjurys[actorId].Remove(injuryId);
			}
		}
	}

	/// <summary>
	/// raises or lowers one external damage-part counter and refreshes its icons; a value of 0
	/// changes nothing.
	/// </summary>
	private void ChangeDamagePart(bool isActor, int actorId, int typ, int value)
	{
		if (value > 0)
		{
			int maxDamagePart = BattleVaule.instance.GetMaxDamagePart(actorId);
			// increases are capped at the battler's GetMaxDamagePart.
			battlerDamagePart[actorId][typ] = Mathf.Min(battlerDamagePart[actorId][typ] + value, maxDamagePart);
			if (GetGongFaFEffect(280, isActor, actorId))
			{
				// adds 1 to a random sp slot 0 to 3 when a roll in [0, attackMaxPower) falls under
				// defBaseDetackScore, otherwise subtracts 1. For example, 30 out of 100 gives a
				// 30% chance of +1.
				ChangeActorSp(isActor, UnityEngine.Random.Range(0, 4), (UnityEngine.Random.Range(0, attackMaxPower) < defBaseDetackScore) ? 1 : (-1));
			}
			int damagePart = battlerDamagePart[actorId][typ];
			// with effect 5297, a part that reaches 7 or its maximum is cleared back to 0.
			if (damagePart >= 7 || damagePart >= maxDamagePart)
			{
				if (GetGongFaFEffect(5297, isActor, actorId))
				{
					battlerDamagePart[actorId][typ] = 0;
				}
			}
			UpdateDamagePartIcon(actorId);
		}
		else if (value < 0)
		{
			// decreases stop at 0.
			battlerDamagePart[actorId][typ] = Mathf.Max(battlerDamagePart[actorId][typ] + value, 0);
			UpdateDamagePartIcon(actorId);
		}
	}

	/// <summary>
	/// qi version of ChangeDamagePart, filtered first by the defender's current defence effect.
	/// NowDefEffectId returns 0 for anyone but the side's current battler, so only that battler's
	/// effect applies.
	/// </summary>
	private void ChangeQiDamagePart(bool isActor, int attackerId, int deferId, int typ, int value = 1)
	{
		switch (NowDefEffectId(isActor, deferId))
		{
		case 224:
			if (GetGongFaDefEffect(224, isActor, deferId))
			{
				// effect 224 flips the sign, so a hit lowers the counter instead.
				value = -value;
			}
			break;
		case 5224:
			if (GetGongFaDefEffect(5224, isActor, deferId))
			{
				// effect 5224 sends the whole change back onto the attacker, with the sides and
				// ids swapped, and skips the rest.
				ChangeQiDamagePart(!isActor, deferId, attackerId, typ, value);
				return;
			}
			break;
		case 5300:
		{
			if (value > 0 && GetGongFaDefEffect(5300, isActor, deferId))
			{
				// poisons the attacker with type 2 for 20 to 79 plus six times the defender's
				// GongFaSp slot 3. For example, a slot value of 5 gives 50 to 109.
				SetPoisonDamage(!isActor, attackerId, 2, UnityEngine.Random.Range(20, 80) + (isActor ? (actorGongFaSp[deferId][3] * 6) : (enemyGongFaSp[deferId][3] * 6)));
			}
			break;
		}
		}
		if (value > 0)
		{
			int maxQiDamagePart = BattleVaule.instance.GetMaxQiDamagePart(deferId);
			battlerQiDamagePart[deferId][typ] = Mathf.Min(battlerQiDamagePart[deferId][typ] + value, maxQiDamagePart);
			// attacker effect 5222 adds 1 more to a random qi part that is below the maximum.
			if (GetGongFaFEffect(5222, !isActor, attackerId))
			{
				List<int> parts = new List<int>();
				for (int i = 0; i < 7; i++)
				{
					// parts 0 to 2 always qualify; parts 3 to 6 qualify only when actor data 31+i
					// parses to 1.
					if ((i < 3 || i > 6 || int.Parse(DateFile.instance.GetActorDate(deferId, 31 + i, false)) == 1) && battlerQiDamagePart[deferId][i] < maxQiDamagePart)
					{
						parts.Add(i);
					}
				}
				if (parts.Count > 0)
				{
					int index = parts[UnityEngine.Random.Range(0, parts.Count)];
					battlerQiDamagePart[deferId][index] = Mathf.Min(battlerQiDamagePart[deferId][index] + 1, maxQiDamagePart);
					ShowBattleState(5222, !isActor);
				}
			}
			if (GetGongFaFEffect(5280, isActor, deferId))
			{
				ChangeActorSp(isActor, UnityEngine.Random.Range(0, 4), (UnityEngine.Random.Range(0, attackMaxPower) < defBaseDetackScore) ? 1 : (-1));
			}
			int qiDamagePart = battlerQiDamagePart[deferId][typ];
			// with effect 297, a qi part that reaches 7 or its maximum is cleared to 0.
			if (qiDamagePart >= 7 || qiDamagePart >= maxQiDamagePart)
			{
				if (GetGongFaFEffect(297, isActor, deferId))
				{
					battlerQiDamagePart[deferId][typ] = 0;
				}
			}
			UpdateQiDamagePartIcon(deferId);
		}
		else if (value < 0)
		{
			battlerQiDamagePart[deferId][typ] = Mathf.Max(battlerQiDamagePart[deferId][typ] + value, 0);
			UpdateQiDamagePartIcon(deferId);
		}
	}

	/// <summary>
	/// shows each positive damage part on one of four icon rows, chosen by side and by whether the
	/// actor is the side's current battler. Side is read from membership in enemyBattlerIdDate. The
	/// loop length comes from the icon array, so the battler's counters must be at least that long.
	/// </summary>
	private void UpdateDamagePartIcon(int actorId)
	{
		bool isActorSide = !DateFile.instance.enemyBattlerIdDate.Contains(actorId);
		bool isOther = isActorSide && actorId != ActorId(true, false) || !isActorSide && actorId != ActorId(false, false);
		if (isActorSide)
		{
			if (isOther)
			{
				for (int i = 0; i < otherActorDamagePart.Length; i++)
				{
					if (battlerDamagePart[actorId][i] > 0)
					{
						otherActorDamagePart[i].SetActive(value: true);
						// the size grows 0.05 per point from 0.8 up to 1.3. For example, 4 points
						// gives 1.0, and 10 or more gives 1.3; hover enlarges the icon by a
						// further 0.2.
						float scale = 0.8f + Mathf.Min((float)battlerDamagePart[actorId][i] * 0.05f, 0.5f);
						otherActorDamagePart[i].transform.localScale = new Vector3(scale, scale, 1f);
						otherActorDamagePart[i].GetComponent<PointerEnter>().changeSize = scale + 0.2f;
						otherActorDamagePart[i].GetComponent<PointerEnter>().restSize = scale;
					}
					else
					{
						otherActorDamagePart[i].SetActive(value: false);
					}
				}
			}
			else
			{
				for (int j = 0; j < actorDamagePart.Length; j++)
				{
					if (battlerDamagePart[actorId][j] > 0)
					{
						actorDamagePart[j].SetActive(value: true);
						float scale = 0.8f + Mathf.Min((float)battlerDamagePart[actorId][j] * 0.05f, 0.5f);
						actorDamagePart[j].transform.localScale = new Vector3(scale, scale, 1f);
						actorDamagePart[j].GetComponent<PointerEnter>().changeSize = scale + 0.2f;
						actorDamagePart[j].GetComponent<PointerEnter>().restSize = scale;
					}
					else
					{
						actorDamagePart[j].SetActive(value: false);
					}
				}
			}
		}
		else if (isOther)
		{
			for (int k = 0; k < otherEnemyDamagePart.Length; k++)
			{
				if (battlerDamagePart[actorId][k] > 0)
				{
					otherEnemyDamagePart[k].SetActive(value: true);
					float scale = 0.8f + Mathf.Min((float)battlerDamagePart[actorId][k] * 0.05f, 0.5f);
					otherEnemyDamagePart[k].transform.localScale = new Vector3(scale, scale, 1f);
					otherEnemyDamagePart[k].GetComponent<PointerEnter>().changeSize = scale + 0.2f;
					otherEnemyDamagePart[k].GetComponent<PointerEnter>().restSize = scale;
				}
				else
				{
					otherEnemyDamagePart[k].SetActive(value: false);
				}
			}
		}
		else
		{
			for (int l = 0; l < enemyDamagePart.Length; l++)
			{
				if (battlerDamagePart[actorId][l] > 0)
				{
					enemyDamagePart[l].SetActive(value: true);
					float scale = 0.8f + Mathf.Min((float)battlerDamagePart[actorId][l] * 0.05f, 0.5f);
					enemyDamagePart[l].transform.localScale = new Vector3(scale, scale, 1f);
					enemyDamagePart[l].GetComponent<PointerEnter>().changeSize = scale + 0.2f;
					enemyDamagePart[l].GetComponent<PointerEnter>().restSize = scale;
				}
				else
				{
					enemyDamagePart[l].SetActive(value: false);
				}
			}
		}
	}

	/// <summary>
	/// same layout and sizing as UpdateDamagePartIcon, applied to the qi counters and the qi icon
	/// rows.
	/// </summary>
	private void UpdateQiDamagePartIcon(int actorId)
	{
		bool isActorSide = !DateFile.instance.enemyBattlerIdDate.Contains(actorId);
		bool isOther = isActorSide && actorId != ActorId(true, false) || !isActorSide && actorId != ActorId(false, false);
		if (isActorSide)
		{
			if (isOther)
			{
				for (int i = 0; i < otherActorQiDamagePart.Length; i++)
				{
					if (battlerQiDamagePart[actorId][i] > 0)
					{
						otherActorQiDamagePart[i].SetActive(value: true);
						float scale = 0.8f + Mathf.Min((float)battlerQiDamagePart[actorId][i] * 0.05f, 0.5f);
						otherActorQiDamagePart[i].transform.localScale = new Vector3(scale, scale, 1f);
						otherActorQiDamagePart[i].GetComponent<PointerEnter>().changeSize = scale + 0.2f;
						otherActorQiDamagePart[i].GetComponent<PointerEnter>().restSize = scale;
					}
					else
					{
						otherActorQiDamagePart[i].SetActive(value: false);
					}
				}
			}
			else
			{
				for (int j = 0; j < actorQiDamagePart.Length; j++)
				{
					if (battlerQiDamagePart[actorId][j] > 0)
					{
						actorQiDamagePart[j].SetActive(value: true);
						float scale = 0.8f + Mathf.Min((float)battlerQiDamagePart[actorId][j] * 0.05f, 0.5f);
						actorQiDamagePart[j].transform.localScale = new Vector3(scale, scale, 1f);
						actorQiDamagePart[j].GetComponent<PointerEnter>().changeSize = scale + 0.2f;
						actorQiDamagePart[j].GetComponent<PointerEnter>().restSize = scale;
					}
					else
					{
						actorQiDamagePart[j].SetActive(value: false);
					}
				}
			}
		}
		else if (isOther)
		{
			for (int k = 0; k < otherEnemyQiDamagePart.Length; k++)
			{
				if (battlerQiDamagePart[actorId][k] > 0)
				{
					otherEnemyQiDamagePart[k].SetActive(value: true);
					float scale = 0.8f + Mathf.Min((float)battlerQiDamagePart[actorId][k] * 0.05f, 0.5f);
					otherEnemyQiDamagePart[k].transform.localScale = new Vector3(scale, scale, 1f);
					otherEnemyQiDamagePart[k].GetComponent<PointerEnter>().changeSize = scale + 0.2f;
					otherEnemyQiDamagePart[k].GetComponent<PointerEnter>().restSize = scale;
				}
				else
				{
					otherEnemyQiDamagePart[k].SetActive(value: false);
				}
			}
		}
		else
		{
			for (int l = 0; l < enemyQiDamagePart.Length; l++)
			{
				if (battlerQiDamagePart[actorId][l] > 0)
				{
					enemyQiDamagePart[l].SetActive(value: true);
					float scale = 0.8f + Mathf.Min((float)battlerQiDamagePart[actorId][l] * 0.05f, 0.5f);
					enemyQiDamagePart[l].transform.localScale = new Vector3(scale, scale, 1f);
					enemyQiDamagePart[l].GetComponent<PointerEnter>().changeSize = scale + 0.2f;
					enemyQiDamagePart[l].GetComponent<PointerEnter>().restSize = scale;
				}
				else
				{
					enemyQiDamagePart[l].SetActive(value: false);
				}
			}
		}
	}

	/// <summary>
	/// keeps the poison turn countdown and icons in step with the poison values. A typ of -1
	/// refreshes every type and resets all countdowns; a typ beyond maxPoisonTrun does nothing.
	/// </summary>
	private void UpdatePoisonIcon(bool isActor, int typ, int value)
	{
		if (typ >= maxPoisonTrun.Length)
		{
			return;
		}
		int battlerId = ActorId(isActor);
		if (isActor)
		{
			// the full refresh shows an icon wherever poison has reached its maximum and resets
			// the countdowns to full.
			if (typ == -1)
			{
				for (int i = 0; i < actorPoisonTrunText.Length; i++)
				{
					int poisonValue = ActorMenu.instance.Poison(battlerId, i);
					int maxPoisonValue = ActorMenu.instance.MaxPoison(battlerId, i);
					actorPoisonIcon[i].SetActive(poisonValue >= maxPoisonValue);
					actorPoisonTrun[i] = maxPoisonTrun[i];
					actorPoisonTrunText[i].text = actorPoisonTrun[i].ToString();
				}
				return;
			}
			int actorPoison = ActorMenu.instance.Poison(battlerId, typ);
			int actorMaxPoison = ActorMenu.instance.MaxPoison(battlerId, typ);
			bool actorPoisoned = actorPoison >= actorMaxPoison;
			// only a full poison bar ticks down. For example, with a maximum of 3 turns and value
			// 1 per call, it goes 3, 2, 1, 0; at 0 it fires SetPoisonEffect and restarts at 3.
			if (actorPoisoned)
			{
				if (value > 0)
				{
					actorPoisonTrun[typ] -= value;
					if (actorPoisonTrun[typ] <= 0)
					{
						actorPoisonTrun[typ] = maxPoisonTrun[typ];
						SetPoisonEffect(isActor, battlerId, typ);
					}
				}
			}
			else
			{
				// a bar that is no longer full gets its countdown reset.
				actorPoisonTrun[typ] = maxPoisonTrun[typ];
			}
			actorPoisonIcon[typ].SetActive(actorPoisoned);
			actorPoisonTrunText[typ].text = actorPoisonTrun[typ].ToString();
			return;
		}
		if (typ == -1)
		{
			for (int j = 0; j < enemyPoisonTrunText.Length; j++)
			{
				int poisonValue = ActorMenu.instance.Poison(battlerId, j);
				int maxPoisonValue = ActorMenu.instance.MaxPoison(battlerId, j);
				enemyPoisonIcon[j].SetActive(poisonValue >= maxPoisonValue);
				enemyPoisonTrun[j] = maxPoisonTrun[j];
				enemyPoisonTrunText[j].text = enemyPoisonTrun[j].ToString();
			}
			return;
		}
		int enemyPoison = ActorMenu.instance.Poison(battlerId, typ);
		int enemyMaxPoison = ActorMenu.instance.MaxPoison(battlerId, typ);
		bool enemyPoisoned = enemyPoison >= enemyMaxPoison;
		if (enemyPoisoned)
		{
			if (value > 0)
			{
				enemyPoisonTrun[typ] -= value;
				if (enemyPoisonTrun[typ] <= 0)
				{
					enemyPoisonTrun[typ] = maxPoisonTrun[typ];
					SetPoisonEffect(isActor, battlerId, typ);
				}
			}
		}
		else
		{
			enemyPoisonTrun[typ] = maxPoisonTrun[typ];
		}
		enemyPoisonIcon[typ].SetActive(enemyPoisoned);
		enemyPoisonTrunText[typ].text = enemyPoisonTrun[typ].ToString();
	}

	/// <summary>
	/// applies one poison type's effect when that poison is at or above its maximum and returns
	/// changeValue, which is scaled only for types 4 and 5. With inBattle false, only the
	/// changeValue scaling runs.
	/// </summary>
	private int SetPoisonEffect(bool isActor, int actorId, int poisonId, int changeValue = 0, bool inBattle = true)
	{
		int poison = ActorMenu.instance.Poison(actorId, poisonId);
		int maxPoison = ActorMenu.instance.MaxPoison(actorId, poisonId);
		if (poison >= maxPoison)
		{
			int enemyId = ActorId(!isActor);
			int realDamageTyp = -1;
			int realDamageId = 0;
			int poisonDamageRate = 10;
			int powerRate = 100;
			// power is the fill percentage, capped at 500. For example, 300 out of 200 gives 150,
			// and enemy effect 294 raises that to 225 while own effect 5220 lowers it.
			int poisonPower = Mathf.Min(poison * 100 / Mathf.Max(maxPoison, 1), 500);
			if (inBattle)
			{
				if (GetGongFaFEffect(294, !isActor, enemyId))
				{
					powerRate += 50;
				}
				if (GetGongFaFEffect(5220, isActor, actorId))
				{
					powerRate -= 50;
				}
			}
			poisonPower = poisonPower * powerRate / 100;
			switch (poisonId)
			{
			case 0:
				realDamageTyp = 0;
				// the real-damage id steps with power/150, clamped to 1..3, so types 0 and 1 give
				// ids 49 to 51 and 52 to 54.
				realDamageId = 48 + Mathf.Clamp(poisonPower / 150, 1, 3);
				ShowBattleState(10101, isActor);
				break;
			case 1:
				realDamageTyp = 1;
				realDamageId = 51 + Mathf.Clamp(poisonPower / 150, 1, 3);
				ShowBattleState(10102, isActor);
				break;
			case 2:
			{
				poisonDamageRate = 20;
				List<int> injuries = new List<int>();
				List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[actorId].Keys);
				// only injuries whose injuryDate column 2 is positive can be worsened; type 3
				// below uses column 1.
				for (int k = 0; k < injuryIds.Count; k++)
				{
					if (int.Parse(DateFile.instance.injuryDate[injuryIds[k]][2]) > 0)
					{
						injuries.Add(injuryIds[k]);
					}
				}
				if (injuries.Count > 0)
				{
					int count = Mathf.Min(3, injuries.Count);
					// up to three random picks, which may repeat, each grow by [0] times
					// (power/10) percent. For example, 40 at power 150 grows by 6.
					for (int m = 0; m < count; m++)
					{
						int index = injuries[UnityEngine.Random.Range(0, injuries.Count)];
						ChangeBattleInjury(actorId, index, DateFile.instance.battleActorsInjurys[actorId][index][0] * (poisonPower / 10) / 100);
					}
					ShowBattleState(10103, isActor);
					UpdateActorHpSpBar(0, isActor, true, false);
				}
				break;
			}
			case 3:
			{
				poisonDamageRate = 20;
				List<int> injuries = new List<int>();
				List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[actorId].Keys);
				for (int i = 0; i < injuryIds.Count; i++)
				{
					if (int.Parse(DateFile.instance.injuryDate[injuryIds[i]][1]) > 0)
					{
						injuries.Add(injuryIds[i]);
					}
				}
				if (injuries.Count > 0)
				{
					int count = Mathf.Min(3, injuries.Count);
					for (int j = 0; j < count; j++)
					{
						int index2 = injuries[UnityEngine.Random.Range(0, injuries.Count)];
						ChangeBattleInjury(actorId, index2, DateFile.instance.battleActorsInjurys[actorId][index2][0] * (poisonPower / 10) / 100);
					}
					ShowBattleState(10104, isActor);
					UpdateActorHpSpBar(0, isActor, true, false);
				}
				break;
			}
			case 4:
				poisonDamageRate = 60;
				// scales changeValue to max(100 - power/5, 10) percent. For example, power 150
				// keeps 70%, and power 500 or more keeps 10%.
				changeValue = changeValue * Mathf.Max(100 - poisonPower / 5, 10) / 100;
				if (inBattle)
				{
					ShowBattleState(10105, isActor);
				}
				break;
			case 5:
				poisonDamageRate = 60;
				changeValue = changeValue * Mathf.Max(100 - poisonPower / 5, 10) / 100;
				if (inBattle)
				{
					ShowBattleState(10106, isActor);
				}
				break;
			}
			if (inBattle)
			{
				// the poison damage is the poison amount times the type's rate, which is 10% by
				// default, 20% for types 2 and 3 and 60% for types 4 and 5; enemy effect 5294
				// multiplies it by 1.5.
				int value = poison * poisonDamageRate / 100;
				if (GetGongFaFEffect(5294, !isActor, enemyId))
				{
					value = value * 150 / 100;
				}
				if (GetGongFaFEffect(277, !isActor, enemyId))
				{
					ChangeActorSp(!isActor, 3, 1);
				}
				if (GetGongFaFEffect(5277, isActor, actorId))
				{
					ChangeActorSp(isActor, 3, 1);
				}
				if (GetGongFaFEffect(288, !isActor, enemyId))
				{
					ChangeBugSize(!isActor, 1);
				}
				if (GetGongFaFEffect(5288, isActor, actorId))
				{
					ChangeBugSize(isActor, 1);
				}
				// SetPoisonDamage refreshes the icon with a value of 0, which never advances the
				// countdown, so this cannot set off another tick.
				SetPoisonDamage(isActor, actorId, int.Parse(DateFile.instance.poisonDate[poisonId][1]), value);
				if (realDamageTyp != -1)
				{
					SetRealDamage(isActor, realDamageTyp, realDamageId, poisonPower, actorId, mediumSize);
				}
			}
		}
		return changeValue;
	}

	/// <summary>
	/// adds poison of type typ to the store, kept at 0 or more. Only positive amounts are reduced
	/// by defences and shown as floating text.
	/// </summary>
	private void SetPoisonDamage(bool isActor, int actorId, int typ, int value)
	{
		int damageRate = 100;
		if (value > 0)
		{
			switch (NowDefEffectId(isActor, actorId))
			{
			case 5226:
				// effect 5226 cancels any dose no larger than the poison already held.
				if (GetGongFaDefEffect(5226, isActor, actorId) && value <= DateFile.instance.battleActorsPoisons[actorId][typ])
				{
					value = 0;
					ShowBattleState(5226, isActor);
				}
				break;
			case 274:
				if (GetGongFaDefEffect(274, isActor, actorId))
				{
					damageRate -= 40;
				}
				break;
			}
			if (GetGongFaFEffect(220, isActor, actorId))
			{
				damageRate -= 40;
			}
			// the reductions stack, with a floor of 20%. For example, 274 and 220 together leave
			// 20%, so 50 becomes 10.
			value = value * Mathf.Max(damageRate, 20) / 100;
			string massage = DateFile.instance.SetColoer(20004, value.ToString());
			StartCoroutine(UpdateDamageText(isActor, -(typ + 1), massage, smallSize, shake: true));
		}
		DateFile.instance.battleActorsPoisons[actorId][typ] = Mathf.Max(DateFile.instance.battleActorsPoisons[actorId][typ] + value, 0);
		UpdatePoisonIcon(isActor, typ, 0);
	}

	/// <summary>
	/// returns slot 2 of the side's defence gong fa array, or 0 when actorId is not that side's
	/// current battler.
	/// </summary>
	public int NowDefEffectId(bool isActor, int actorId)
	{
		if (actorId != ActorId(isActor))
		{
			return 0;
		}
		return isActor ? BattleVaule.instance.actorDefGongFa[2] : BattleVaule.instance.enemyDefGongFa[2];
	}

	/// <summary>
	/// returns 0 below level 5 or when the type is 2; otherwise it reads gongFaDate column 103 plus
	/// the type. For example, type 0 reads column 103 and type 1 reads column 104.
	/// </summary>
	public int GetDefEffectId(int defActorId, int defGongFaId)
	{
		if (DateFile.instance.GetGongFaFLevel(defActorId, defGongFaId) < 5)
		{
			return 0;
		}
		int gongFaFTyp = DateFile.instance.GetGongFaFTyp(defActorId, defGongFaId);
		if (gongFaFTyp != 2)
		{
			return int.Parse(DateFile.instance.gongFaDate[defGongFaId][103 + gongFaFTyp]);
		}
		return 0;
	}
}
