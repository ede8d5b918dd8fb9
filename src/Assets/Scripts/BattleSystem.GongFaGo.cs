/*
 * Coroutines that stage a martial technique in battle, each starting after a timed wait.
 * GongFaGoReady and GongFaGo play the start and use animations, moving the fighter first when the
 * technique needs a fixed range. AttAndDefValueChange, ShowPowerUpIcon and WaitToThrowDamageText
 * show values, icons and damage numbers with tweens. CloseGongFaNameWindow closes the sequence,
 * applies the after-effects and clears the current technique id. WaitToThrowDamageText can slow
 * Time.timeScale, and HideDamageText restores it by reading the scale saved in the text object's
 * name.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// Fades the technique name, resets actions and hides the value window, then applies progress
	/// and weapon wear for the side that attacked.
	/// </summary>
	private IEnumerator CloseGongFaNameWindow(bool isActor)
	{
		useGongFaMask.CrossFadeAlpha(0f, 1f, true);
		yield return new WaitForSeconds(1.2f);
		CloseGongFaName(isActor);
		// A nonzero changeAttackRange means the distance was changed for this technique, so the
		// fighters are moved back to battleRange.
		if (changeAttackRange != 0)
		{
			ChangeAttackRange(battleRange, isActor, moveRunTime, true, false);
		}
		yield return new WaitForSeconds(0.5f);
		RestTeamAction();
		// The value window grows while its graphics fade over 0.1 seconds, and it is deactivated
		// once that fade ends.
		attAndDefValueWindow.transform.DOScale(new Vector3(5f, 5f, 1f), moveTime).SetEase(Ease.Linear);
		Component[] components = attAndDefValueWindow.GetComponentsInChildren<Component>();
		foreach (Component component in components)
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(0f, 0.1f, false);
			}
		}
		yield return new WaitForSeconds(0.1f);
		attAndDefValueWindow.SetActive(false);
		int actorId = ActorId(isActor, false);
		if (isActor)
		{
			if (StartBattle.instance.battleTyp == 0)
			{
				int gongFaLevel = DateFile.instance.GetGongFaLevel(actorId, actorNowUseingGongFa)[0];
				// The progress roll only applies to the player side in battleTyp 0. For example,
				// attackMaxPower 100, column 2 of the technique is 4 and level is 50: chance = 100
				// - 20 = 80, the threshold is 80 * 100 / 100 = 80, so rolls 0..79 out of 0..99
				// succeed. Higher levels lower the threshold, and the division is integer
				// division.
				int chance = attackMaxPower - int.Parse(DateFile.instance.gongFaDate[actorNowUseingGongFa][2]) * 5;
				if (UnityEngine.Random.Range(0, attackMaxPower) < chance * (150 - gongFaLevel) / attackMaxPower)
				{
					DateFile.instance.ChangeActorGongFa(actorId, actorNowUseingGongFa, 1, 0, 0, true);
					ShowBattleState(10305, isActor);
				}
			}
			// Column 38 of the technique data is the weapon wear; only positive values call
			// EquipBreak, scaled by attackMaxPower.
			int equipBreak = int.Parse(DateFile.instance.gongFaDate[actorNowUseingGongFa][38]);
			if (equipBreak > 0)
			{
				EquipBreak(actorId, GetWeaponId(isActor, -1, false), equipBreak, attackMaxPower);
			}
			// Clearing the id marks that no technique is in use for this side.
			actorNowUseingGongFa = 0;
		}
		else
		{
			// The enemy side gets weapon wear but no progress roll.
			int equipBreak = int.Parse(DateFile.instance.gongFaDate[enemyNowUseingGongFa][38]);
			if (equipBreak > 0)
			{
				EquipBreak(actorId, GetWeaponId(isActor, -1, false), equipBreak, attackMaxPower);
			}
			enemyNowUseingGongFa = 0;
		}
		StopGongFaTime(false);
	}

	/// <summary>
	/// The side that used the technique shows its values first, and the other side follows
	/// colseGongFaNameTime seconds later.
	/// </summary>
	private IEnumerator AttAndDefValueChange(bool isActor, float waitTime, int aBaseStr, int aBaseRel, int aBaseEve, int eBaseStr, int eBaseRel, int eBaseEve, int aStr, int aRel, int aEve, int eStr, int eRel, int eEve)
	{
		yield return new WaitForSeconds(waitTime);
		if (isActor)
		{
			ShowActorAttAndDefValue(aBaseStr, aBaseRel, aBaseEve, aStr, aRel, aEve);
			yield return new WaitForSeconds(colseGongFaNameTime);
			ShowEnemyAttAndDefValue(eBaseStr, eBaseRel, eBaseEve, eStr, eRel, eEve);
		}
		else
		{
			ShowEnemyAttAndDefValue(eBaseStr, eBaseRel, eBaseEve, eStr, eRel, eEve);
			yield return new WaitForSeconds(colseGongFaNameTime);
			ShowActorAttAndDefValue(aBaseStr, aBaseRel, aBaseEve, aStr, aRel, aEve);
		}
	}

	private IEnumerator GongFaGoReady(bool isActor, int gongFaId, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		PlayAnimation(0, GetGongFaStartAnimation(isActor, gongFaId, "_1_1"), false, isActor, false);
	}

	private IEnumerator GongFaGo(bool isActor, int gongFaId, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		int weaponId = GetWeaponId(isActor, -1, false);
		// The range check is inclusive at both ends. When out of range, the use animation plays at
		// once without moving.
		bool outOfRange = battleRange < GetGongFaMinRange(isActor, weaponId, gongFaId) || battleRange > GetGongFaMaxRange(isActor, weaponId, gongFaId);
		if (!outOfRange)
		{
			// Column 501 is a required range. If it is nonzero and differs from battleRange, the
			// fighter moves there first (for example, from 60 to 40), and the animation starts 0.5
			// seconds later in ChangGongFaRange.
			int useRange = int.Parse(DateFile.instance.gongFaDate[gongFaId][501]);
			if (useRange != 0 && useRange != battleRange)
			{
				ChangeAttackRange(useRange, isActor, moveRunTime, false, false);
				StartCoroutine(ChangGongFaRange(isActor, gongFaId, 0.5f));
			}
			else
			{
				ClearAllAnimation(isActor, false, -1);
				PlayAnimation(2, GetGongFaUseAnimation(isActor, gongFaId), false, isActor, false);
			}
		}
		else
		{
			ClearAllAnimation(isActor, false, -1);
			PlayAnimation(2, GetGongFaUseAnimation(isActor, gongFaId), false, isActor, false);
		}
	}

	private IEnumerator ChangGongFaRange(bool isActor, int gongFaId, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		ClearAllAnimation(isActor, false, -1);
		PlayAnimation(2, GetGongFaUseAnimation(isActor, gongFaId), false, isActor, false);
	}

	private IEnumerator ShowPowerUpIcon(float waitTime, GameObject actionIcon, string power, Transform holder, Transform battler)
	{
		yield return new WaitForSeconds(waitTime);
		GameObject icon = UnityEngine.Object.Instantiate(actionIcon, Vector3.zero, Quaternion.identity);
		Text powerUpText = icon.transform.Find("PowerUpText").GetComponent<Text>();
		powerUpText.text = power;
		powerUpText.gameObject.SetActive(true);
		// The icon is parented to holder without keeping its world position, then to battler
		// keeping it, so it sits in battler space at the point given by holder.
		icon.transform.SetParent(holder, false);
		icon.transform.SetParent(battler, true);
		// At battleRange 90 the scale is 1, and it shrinks as the range drops below 90.
		float scale = 1f - (90 - battleRange) / rangeSize;
		icon.transform.localScale = new Vector3(scale, scale, 1f);
		// The icon flies to a random spot within 50 units of the battler's vertical middle.
		icon.transform.DOLocalMove(new Vector3(UnityEngine.Random.Range(-50f, 50f), battler.GetComponent<RectTransform>().sizeDelta.y / 2f + UnityEngine.Random.Range(-50f, 50f), 0f), 0.5f, false).SetEase(Ease.InBack);
		yield return new WaitForSeconds(baseFarSize);
		Component[] components = icon.GetComponentsInChildren<Component>();
		foreach (Component component in components)
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(0f, 1f, false);
			}
		}
		// Destruction waits for the 1 second fade to finish.
		UnityEngine.Object.Destroy(icon, 1f);
	}

	private IEnumerator WiatToOtherBattlerAnimation(float waitTime, bool isActor, int weaponId)
	{
		yield return new WaitForSeconds(waitTime);
		OtherBattlerAttack(isActor, weaponId);
	}

	private IEnumerator WaitToThrowDamageText(GameObject go_damageText, float size, int spriteId, float waitTime, bool isActor, bool shake, string massage)
	{
		yield return DateFile.instance.waitForFrame;
		GameObject textObject = UnityEngine.Object.Instantiate(damageText, new Vector3(UnityEngine.Random.Range(-20f, 20f), UnityEngine.Random.Range(80f, 100f), 0f), Quaternion.identity);
		// Hits larger than smallSize nearly freeze the game for a dramatic pause.
		if (size > smallSize)
		{
			Time.timeScale = 0.001f;
		}
		// The current time scale is saved after the comma so HideDamageText can tell whether it
		// slowed time.
		textObject.name = "Damage," + Time.timeScale;
		if (spriteId == 0)
		{
			textObject.transform.GetChild(0).gameObject.SetActive(false);
		}
		else
		{
			// Negative ids pick poison sprites and positive ids pick injury icons, both shifted by
			// one: -2 gives poisonSprites[1] and 3 gives injuryIcon[2].
			textObject.transform.GetChild(0).GetComponent<Image>().sprite = spriteId < 0 ? GetSprites.instance.poisonSprites[Mathf.Abs(spriteId) - 1] : GetSprites.instance.injuryIcon[spriteId - 1];
		}
		// The throw time falls between 0.01 and 0.10 seconds.
		float throwTime = 0.01f + UnityEngine.Random.Range(0, 91) / 1000f;
		if (isActor)
		{
			textObject.transform.SetParent(battlerActor, false);
			if (shake)
			{
				if (otherActorIndex != -1)
				{
					// SetUpdate(true) makes the shake ignore Time.timeScale, so it still plays
					// while time is slowed. The companion shakes when one is present, otherwise
					// the main fighter does, and the position is reset to zero afterwards.
					otherActor.transform.DOShakePosition(baseLoopTime, size * 10f, defBaseDefScore, 0f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(() =>
					{
						otherActor.transform.localPosition = new Vector3(0f, 0f, 0f);
					});
				}
				else
				{
					actor.transform.DOShakePosition(baseLoopTime, size * 10f, defBaseDefScore, 0f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(() =>
					{
						actor.transform.localPosition = new Vector3(0f, 0f, 0f);
					});
				}
				// Window shake strength is (size - 1) * 20, so size 1 gives no movement, and the
				// duration grows by size / 10.
				battleWindow.transform.DOShakePosition(moveTime + size / 10f, (size - 1f) * 20f, 40, 45f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(RestWindowPosition);
			}
			StartCoroutine(ThrowDamageText(true, textObject, throwTime));
		}
		else
		{
			textObject.transform.SetParent(battlerEnemy, false);
			if (shake)
			{
				if (otherEnemyIndex != -1)
				{
					otherEnemy.transform.DOShakePosition(baseLoopTime, size * 10f, defBaseDefScore, 0f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(() =>
					{
						otherEnemy.transform.localPosition = new Vector3(0f, 0f, 0f);
					});
				}
				else
				{
					enemy.transform.DOShakePosition(baseLoopTime, size * 10f, defBaseDefScore, 0f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(() =>
					{
						enemy.transform.localPosition = new Vector3(0f, 0f, 0f);
					});
				}
				battleWindow.transform.DOShakePosition(moveTime + size / 10f, (size - 1f) * 20f, 40, 45f, false, true).SetDelay(0.01f).SetUpdate(true).OnComplete(RestWindowPosition);
			}
			StartCoroutine(ThrowDamageText(false, textObject, throwTime));
		}
		textObject.GetComponent<Text>().text = massage;
		textObject.transform.localScale = new Vector3(0f, 0f, 1f);
		// The text grows to size minus the same range term used for icons.
		float scale = size - (90 - battleRange) / rangeSize;
		textObject.transform.DOScale(new Vector3(scale, scale, 1f), throwTime).SetEase(Ease.OutBack);
		StartCoroutine(HideDamageText(textObject));
	}

	private IEnumerator HideDamageText(GameObject go_damageText)
	{
		// WaitForSeconds uses scaled time, so at timeScale 0.001 this wait lasts about 0.1 real
		// seconds.
		yield return new WaitForSeconds(0.0001f);
		// Time is restored only when the saved scale differs from baseTimeScale.
		if (Math.Abs(float.Parse(go_damageText.name.Split(new char[] { ',' })[1]) - baseTimeScale) > 0f)
		{
			Time.timeScale = baseTimeScale;
		}
		yield return new WaitForSeconds(damageTextDestroyTime);
		// The graphics fade over damageTextDestroyTime, and the object is destroyed when that fade
		// ends.
		Component[] components = go_damageText.GetComponentsInChildren<Component>();
		foreach (Component component in components)
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(0f, damageTextDestroyTime, false);
			}
		}
		UnityEngine.Object.Destroy(go_damageText, damageTextDestroyTime);
	}

	private IEnumerator ShowBattleStateText(float waitTime, int stateId, bool isActor)
	{
		yield return new WaitForSeconds(waitTime);
		ShowBattleState(stateId, isActor);
	}
}
