/*
 * Manages each side's action-cost icons and its attack cycle during a battle. Held costs live in
 * actorActionCost and enemyActionCost, which map a running index to an attack type; that index is
 * also part of the icon object's name, so the add, remove and layout methods must keep the
 * dictionaries and the holder children in step. An attack starts when UpdateAttack's countdown
 * reaches zero, passes through StartAttack (with an optional helper swap) to CommonAttack and an
 * animation. ActionEventEndAttack then grants costs and may chain a follow-up through
 * MoreAttackTurn or a counter through StartAttack with isReAttack; otherwise it restarts the
 * countdowns through GoAttackTime. Each coroutine checks isFreeze after its wait and skips its
 * work while that flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class BattleSystem : MonoBehaviour
{
	// 费用光环旋转
	private void CostDiskRotate(bool isActor)
	{
		// 费用光环
		if (isActor)
		{
			actorAttackTimeBar.fillAmount = 0f;
			// 光环旋转
			actorCostDiskIndex++;
			// The disk has six positions, so the index wraps from 5 back to 0; CommonAttack reads
			// actorWeaponCost at this index, so the rotation decides the next attack type.
			if (actorCostDiskIndex >= 6)
			{
				actorCostDiskIndex = 0;
			}
			// Each step turns the actor disk 60 degrees from a 30-degree start: index 0 gives 30,
			// 1 gives -30, and 5 gives -270.
			float z = (float)(30 - actorCostDiskIndex * 60);
			// SetUpdate(true) puts the tween on unscaled time, so it still plays while
			// Time.timeScale is 0.
			actorCostDisk.DOLocalRotate(new Vector3(0f, 0f, z), rotateTime, RotateMode.Fast).SetUpdate(true).SetEase(Ease.OutBack);
			for (int i = 0; i < actorCostIconBack.Length; i++)
			{
				// The icon backs take the opposite angle so they cancel the disk's turn, and they
				// use half the duration.
				actorCostIconBack[i].DOLocalRotate(new Vector3(0f, 0f, -z), rotateTime / 2f, RotateMode.Fast).SetUpdate(true);
			}
		}
		else
		{
			enemyAttackTimeBar.fillAmount = 0f;
			// 光环旋转
			enemyCostDiskIndex++;
			if (enemyCostDiskIndex >= 6)
			{
				enemyCostDiskIndex = 0;
			}
			// The enemy disk turns the other way: index 1 gives 90 and 5 gives 330.
			float z = (float)(30 + enemyCostDiskIndex * 60);
			enemyCostDisk.DOLocalRotate(new Vector3(0f, 0f, z), rotateTime, RotateMode.Fast).SetUpdate(true).SetEase(Ease.OutBack);
			for (int i = 0; i < enemyCostIconBack.Length; i++)
			{
				enemyCostIconBack[i].DOLocalRotate(new Vector3(0f, 0f, -z), rotateTime / 2f, RotateMode.Fast).SetUpdate(true);
			}
		}
	}

	// 清空费用
	private void RestActionCostIcon(bool isActor)
	{
		// 费用图标
		if (isActor)
		{
			// Destroy takes effect at the end of the frame, so childCount does not shrink during
			// the loop and GetChild(i) reaches every child.
			for (int i = 0; i < actorActionCostHolder.childCount; i++)
			{
				UnityEngine.Object.Destroy(actorActionCostHolder.GetChild(i).gameObject);
			}
		}
		else
		{
			for (int i = 0; i < enemyActionCostHolder.childCount; i++)
			{
				UnityEngine.Object.Destroy(enemyActionCostHolder.GetChild(i).gameObject);
			}
		}
	}

	// 增加费用
	private void AddActionCostIcon(bool isActor, int typ)
	{
		// Spawns one icon for attack type typ and stores it under the side's running index. It
		// then applies the effects that depend on the count, and drops one entry once more than
		// nine are held.
		if (isActor)
		{
			// 增加费用
			GameObject gameObject = UnityEngine.Object.Instantiate(costIcon, new Vector3(0f, 40f, 0f), Quaternion.identity);
			// The name carries the dictionary key so that RemoveActionCostIcon and
			// UpdateActionCostIcon can Find the icon; the index must be unused, because
			// Dictionary.Add throws on a duplicate key.
			gameObject.name = "ActionCostIcon," + actorCostIndex;
			// The sprite index is parsed from column 98 of the attack type's row; a non-numeric
			// cell makes int.Parse throw.
			gameObject.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[int.Parse(DateFile.instance.attackTypDate[typ][98])];
			// With worldPositionStays false, the spawn position (0, 40, 0) becomes the local
			// offset under the holder.
			gameObject.transform.SetParent(actorActionCostHolder, false);
			actorActionCost.Add(actorCostIndex, typ);
			int id = ActorId(isActor, false);
			// Effect 217 is checked only on the add that brings the count to exactly seven, so it
			// fires again only after the count drops and climbs back. Effect 5217 is checked on
			// every add while the count is seven or less.
			if (actorActionCost.Count == 7)
			{
				if (GetGongFaFEffect(217, isActor, id))
				{
					ShowBattleState(217, isActor);
				}
			}
			if (actorActionCost.Count <= 7)
			{
				if (GetGongFaFEffect(5217, isActor, id))
				{
					UpdateMagic(isActor, 1500f);
					UpdateStrength(isActor, 1500f);
				}
			}
			// The wait counter is reset to its maximum when the added type is listed in
			// Player_NeedCost, or when that list is empty.
			if (Player_NeedCost.Contains(typ) || Player_NeedCost.Count <= 0)
			{
				Player_WaitAttack = Player_MaxAttackWait;
			}
			UpdatePoisonIcon(isActor, 1, 1);
			// 超过增加量，就移除一个
			actorCostIndex++;
			// With ten entries after this add, the first key in the dictionary's enumeration order
			// is removed, which brings the count back to nine.
			if (actorActionCost.Count > 9)
			{
				List<int> list = new List<int>(actorActionCost.Keys);
				RemoveActionCostIcon(true, new List<int>
				{
					list[0]
				});
			}
			// 教程开关
			if (StartBattle.instance.enemyTeamId == 4 && DateFile.instance.teachingOpening == 500 && actorActionCost.Count >= 9)
			{
				// Moving teachingOpening to 501 stops this branch from running again; time is then
				// paused and the message window opens.
				DateFile.instance.teachingOpening = 501;
				TimePause(0f, true, 0f);
				MassageWindow.instance.SetEventWindow(new int[]
				{
					0,
					-1,
					13424
				}, true);
			}
		}
		else
		{
			// 增加费用
			GameObject gameObject = UnityEngine.Object.Instantiate(costIcon, new Vector3(0f, 40f, 0f), Quaternion.identity);
			gameObject.name = "ActionCostIcon," + enemyCostIndex;
			gameObject.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[int.Parse(DateFile.instance.attackTypDate[typ][98])];
			gameObject.transform.SetParent(enemyActionCostHolder, false);
			// Uses the same key and name scheme as the actor side, but with enemyCostIndex.
			enemyActionCost.Add(enemyCostIndex, typ);
			int id = ActorId(isActor, false);
			if (enemyActionCost.Count == 7)
			{
				if (GetGongFaFEffect(217, isActor, id))
				{
					ShowBattleState(217, isActor);
				}
			}
			if (enemyActionCost.Count <= 7)
			{
				if (GetGongFaFEffect(5217, isActor, id))
				{
					UpdateMagic(isActor, 1500f);
					UpdateStrength(isActor, 1500f);
				}
			}
			// AI_WaitAttack resets under the same rule as Player_WaitAttack.
			if (AI_NeedCost.Contains(typ) || AI_NeedCost.Count <= 0)
			{
				AI_WaitAttack = AI_MaxAttackWait;
			}
			UpdatePoisonIcon(isActor, 1, 1);
			// 超过增加量，就移除一个
			enemyCostIndex++;
			// The enemy side is also capped at nine, but it has no teachingOpening step.
			if (enemyActionCost.Count > 9)
			{
				List<int> list2 = new List<int>(enemyActionCost.Keys);
				RemoveActionCostIcon(false, new List<int>
				{
					list2[0]
				});
			}
		}
	}

	// 减少费用
	private void RemoveActionCostIcon(bool isActor, List<int> keys)
	{
		// Each key is removed from the dictionary and its icon is found by name and destroyed.
		// Every key passed must have an icon, because Find returns null for a missing name and
		// reading .gameObject would then throw.
		if (isActor)
		{
			for (int i = 0; i < keys.Count; i++)
			{
				actorActionCost.Remove(keys[i]);
				UnityEngine.Object.Destroy(actorActionCostHolder.Find("ActionCostIcon," + keys[i]).gameObject);
			}
		}
		else
		{
			for (int i = 0; i < keys.Count; i++)
			{
				enemyActionCost.Remove(keys[i]);
				UnityEngine.Object.Destroy(enemyActionCostHolder.Find("ActionCostIcon," + keys[i]).gameObject);
			}
		}
	}

	// 随机增加费用
	private void RandAddCostIcon(bool isActor, int addSize)
	{
		// Each of the addSize draws takes a uniform entry of actorWeaponCost (the int overload of
		// Random.Range excludes its max), so types can repeat. A zero or negative addSize adds
		// nothing.
		if (isActor)
		{
			// 增加费用
			for (int i = 0; i < addSize; i++)
			{
				AddActionCostIcon(isActor, actorWeaponCost[Random.Range(0, actorWeaponCost.Length)]);
			}
		}
		else
		{
			// 增加费用
			for (int j = 0; j < addSize; j++)
			{
				AddActionCostIcon(isActor, enemyWeaponCost[Random.Range(0, enemyWeaponCost.Length)]);
			}
		}
	}

	// 随机移除费用
	private void RandRemoveCostIcon(bool isActor, int removeSize)
	{
		if (isActor)
		{
			// 移除费用
			removeSize = Mathf.Min(removeSize, actorActionCost.Count);
			// The request is capped at the held count, and the key list is rebuilt on each pass
			// because the previous pass removed a key. For example, asking for 5 while holding 3
			// removes all 3.
			for (int i = 0; i < removeSize; i++)
			{
				List<int> list = new List<int>(actorActionCost.Keys);
				RemoveActionCostIcon(isActor, new List<int>
				{
					list[Random.Range(0, list.Count)]
				});
			}
		}
		else
		{
			// 移除费用
			removeSize = Mathf.Min(removeSize, enemyActionCost.Count);
			for (int i = 0; i < removeSize; i++)
			{
				List<int> list2 = new List<int>(enemyActionCost.Keys);
				RemoveActionCostIcon(isActor, new List<int>
				{
					list2[Random.Range(0, list2.Count)]
				});
			}
		}
	}

	// 获取角色战斗费用
	public Dictionary<int, int> GetActorCost(bool isActor)
	{
		// Builds a count of held icons per attack type; for example, held {10:2, 11:3, 12:2} gives
		// {2:2, 3:1}. With no icons the result is empty.
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		if (isActor)
		{
			List<int> list = new List<int>(actorActionCost.Keys);
			for (int i = 0; i < list.Count; i++)
			{
				if (dictionary.ContainsKey(actorActionCost[list[i]]))
				{
					dictionary[actorActionCost[list[i]]]++;
				}
				else
				{
					dictionary.Add(actorActionCost[list[i]], 1);
				}
			}
		}
		else
		{
			List<int> list2 = new List<int>(enemyActionCost.Keys);
			for (int j = 0; j < list2.Count; j++)
			{
				if (dictionary.ContainsKey(enemyActionCost[list2[j]]))
				{
					dictionary[enemyActionCost[list2[j]]]++;
				}
				else
				{
					dictionary.Add(enemyActionCost[list2[j]], 1);
				}
			}
		}
		return dictionary;
	}

	// 更新攻击费用键图标
	private void UpdateActionCostIcon()
	{
		// Icons whose type the current weapon accepts are drawn white, and the rest are tinted
		// with moveRunTime on every channel. Each icon then slides to its slot in enumeration
		// order, 30 units apart upward from -285; the third icon (i = 2) goes to -225.
		int startY = -285;
		List<int> list = new List<int>(BattleVaule.instance.GetWeaponCost(GetWeaponId(true)));
		List<int> list2 = new List<int>(actorActionCost.Keys);
		for (int i = 0; i < list2.Count; i++)
		{
			GameObject gameObject = actorActionCostHolder.Find("ActionCostIcon," + list2[i]).gameObject;
			if (list.Contains(actorActionCost[list2[i]]))
			{
				gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f);
			}
			else
			{
				gameObject.GetComponent<Image>().color = new Color(moveRunTime, moveRunTime, moveRunTime);
			}
			// 移动到排列位置
			if (Math.Abs(gameObject.transform.localPosition.y - (startY + i * 30)) > 0f)
			{
				gameObject.transform.DOKill(false);
				gameObject.transform.DOLocalMoveY(startY + i * 30, moveTime, false).SetEase(Ease.Linear);
			}
		}
		// The enemy icons get the same tint and layout, checked against the enemy weapon's costs.
		List<int> list3 = new List<int>(BattleVaule.instance.GetWeaponCost(GetWeaponId(false)));
		List<int> list4 = new List<int>(enemyActionCost.Keys);
		for (int j = 0; j < list4.Count; j++)
		{
			GameObject gameObject2 = enemyActionCostHolder.Find("ActionCostIcon," + list4[j]).gameObject;
			if (list3.Contains(enemyActionCost[list4[j]]))
			{
				gameObject2.GetComponent<Image>().color = new Color(1f, 1f, 1f);
			}
			else
			{
				gameObject2.GetComponent<Image>().color = new Color(moveRunTime, moveRunTime, moveRunTime);
			}
			// 移动到排列位置
			if (Math.Abs(gameObject2.transform.localPosition.y - (startY + j * 30)) > 0f)
			{
				gameObject2.transform.DOKill(false);
				gameObject2.transform.DOLocalMoveY(startY + j * 30, moveTime, false).SetEase(Ease.Linear);
			}
		}
	}

	// 变化虫子图标
	private void ChangeBugSize(bool isActor, int value)
	{
		if (isActor)
		{
			// The count is floored at zero; for example, 2 with value -5 gives 0.
			actorBugSize = Mathf.Max(actorBugSize + value, 0);
		}
		else
		{
			enemyBugSize = Mathf.Max(enemyBugSize + value, 0);
		}
		UpdateGugSize(isActor);
	}

	// 更新虫子图标
	private void UpdateGugSize(bool isActor)
	{
		if (isActor)
		{
			// The icon is only switched on here, so at zero it keeps showing with the zero-count
			// colour code.
			if (actorBugSize > 0 && !actorBugIcon.activeSelf)
			{
				actorBugIcon.SetActive(true);
			}
			actorBugSizeText.text = DateFile.instance.SetColoer((actorBugSize > 0) ? 20003 : 20010, actorBugSize.ToString(), false);
		}
		else
		{
			if (enemyBugSize > 0 && !enemyBugIcon.activeSelf)
			{
				enemyBugIcon.SetActive(true);
			}
			enemyBugSizeText.text = DateFile.instance.SetColoer((enemyBugSize > 0) ? 20003 : 20010, enemyBugSize.ToString(), false);
		}
	}

	// 攻击选择
	public void SetChooseAttackPart(int typ)
	{
		// The chooseAttack flag makes the first click count; later clicks are ignored until
		// AttackPartChooseEnd clears the flag, which it skips while isFreeze is set.
		if (chooseAttack)
		{
			return;
		}
		chooseAttack = true;
		actorChooseAttackPart = typ;
		// 选择框
		attackPartChooseWindow.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1f), 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
		attackPartChooseWindow.GetComponent<RectTransform>().DOScale(new Vector3(0f, 0f, 1f), 0.1f).SetDelay(0.1f).SetUpdate(true).SetEase(Ease.Linear);
		// Time.timeScale is set back to baseTimeScale before the wait, and the wait itself runs in
		// real time.
		Time.timeScale = baseTimeScale;
		// 等待攻击动画
		StartCoroutine(AttackPartChooseEnd(moveTime));
	}

	// 等待攻击动画
	IEnumerator AttackPartChooseEnd(float waitTime)
	{
		// A realtime wait is not stretched by Time.timeScale. Afterwards the window is hidden, the
		// flag is cleared, time resumes, and the actor's countdown gets one tick.
		yield return new WaitForSecondsRealtime(waitTime);
		if (!isFreeze)
		{
			attackPartChooseMask.SetActive(false);
			attackPartChooseWindow.SetActive(false);
			chooseAttack = false;
			TimeGo();
			ActionEventAttack(true);
			UpdateAttack(true);
		}
		yield break;
	}

	// 攻击选择键图标
	private void SetAttPartChooseButton(int weaponId)
	{
		// 随机获取战斗消耗
		List<int> list = new List<int>(BattleVaule.instance.GetWeaponCost(weaponId));
		// The weapon's costs are shuffled by taking a random remaining entry each pass. At least
		// six entries are needed, because list2[0] to list2[5] are read below and chooseCostIcons
		// is indexed across the whole list.
		List<int> list2 = new List<int>();
		while (list.Count > 0)
		{
			int index = Random.Range(0, list.Count);
			list2.Add(list[index]);
			list.Remove(list[index]);
		}
		// Part 2 gets -1, so choosing it grants no chosen type and ActionEventEndAttack falls back
		// to the attack's own type; the six shuffled costs fill parts 0, 1 and 3 to 6.
		choosePartGetCost[0] = list2[0];
		choosePartGetCost[1] = list2[1];
		choosePartGetCost[2] = -1;
		choosePartGetCost[3] = list2[2];
		choosePartGetCost[4] = list2[3];
		choosePartGetCost[5] = list2[4];
		choosePartGetCost[6] = list2[5];
		for (int i = 0; i < list2.Count; i++)
		{
			chooseCostIcons[i].sprite = GetSprites.instance.gongFaCostSprites[int.Parse(DateFile.instance.attackTypDate[list2[i]][98])];
		}
		// 部位伤效果浮动
		for (int j = 0; j < attackPartChooseObbs.Length; j++)
		{
			// Each shown rate is the part's column-97 value plus a random offset from -20 to 20
			// inclusive; for example, 50 with an offset of -7 shows 43%.
			attackPartChooseObbs[j] = Random.Range(-20, 21);
			attackPartChooseText[j].text = int.Parse(DateFile.instance.bodyInjuryDate[j][97]) + attackPartChooseObbs[j] + "%";
		}
		Part7Bar.fillAmount = 0f;
		attackPartChooseMask.SetActive(true);
		attackPartChooseWindow.SetActive(true);
		// 部位按钮激活
		for (int k = 3; k < 7; k++)
		{
			// Buttons 3 to 6 are enabled only when actor fields 34 to 37 (31 + k) of
			// ActorId(false, true) parse to 1.
			attackPartChooseButton[k].interactable = (int.Parse(DateFile.instance.GetActorDate(ActorId(false, true), 31 + k, false)) == 1);
		}
		// The window opens by popping to 1.8, then easing to full size over moveTime on unscaled
		// time.
		attackPartChooseWindow.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
		attackPartChooseWindow.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), moveTime).SetDelay(0.1f).SetUpdate(true).SetEase(Ease.OutBack);
	}

	// 更新攻击
	private void UpdateAttack(bool isActor)
	{
		// The countdown only runs while battleRange lies inside the weapon's min and max range.
		// Each call subtracts attack speed / 100 times Time.timeScale, so speed 150 at scale 1
		// takes off 1.5. At zero the countdown reloads to its maximum and an attack starts at
		// attackMaxPower.
		int weaponId = GetWeaponId(isActor);
		if (isActor)
		{
			// 教程开关
			if (StartBattle.instance.enemyTeamId == 2 && DateFile.instance.teachingOpening == maxGongFaPower)
			{
				// While enemyTeamId is 2 and teachingOpening equals maxGongFaPower, the actor's
				// countdown and bar are not touched.
				return;
			}
			if (BattleVaule.instance.GetWeaponMinRange(isActor, weaponId) <= battleRange && BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId) >= battleRange)
			{
				actorAttackTime -= BattleVaule.instance.GetAttackSpeed(isActor) / 100f * Time.timeScale;
				if (actorAttackTime <= 0f)
				{
					actorAttackTime = actorMaxAttackTime;
					StartAttack(isActor, attackMaxPower, false);
				}
			}
			// The fill shows elapsed time as a fraction; a maximum of 100 with 25 left gives 0.75.
			actorAttackTimeBar.fillAmount = (actorMaxAttackTime - actorAttackTime) / actorMaxAttackTime;
		}
		else
		{
			if (BattleVaule.instance.GetWeaponMinRange(isActor, weaponId) <= battleRange && BattleVaule.instance.GetWeaponMaxRange(isActor, weaponId) >= battleRange)
			{
				enemyAttackTime -= BattleVaule.instance.GetAttackSpeed(isActor) / 100f * Time.timeScale;
				if (enemyAttackTime <= 0f)
				{
					enemyAttackTime = enemyMaxAttackTime;
					StartAttack(isActor, attackMaxPower, false);
				}
			}
			enemyAttackTimeBar.fillAmount = (enemyMaxAttackTime - enemyAttackTime) / enemyMaxAttackTime;
		}
	}

	// 改变当前攻击时间
	private void ChangeAttackTime(bool isActor, float value)
	{
		if (isActor)
		{
			// The clamp keeps the value at 1 or above, so this call never starts an attack itself;
			// the next UpdateAttack tick does that.
			actorAttackTime = Mathf.Clamp(value, 1f, actorMaxAttackTime);
			actorAttackTimeBar.fillAmount = (actorMaxAttackTime - actorAttackTime) / (float)actorMaxAttackTime;
		}
		else
		{
			enemyAttackTime = Mathf.Clamp(value, 1f, enemyMaxAttackTime);
			enemyAttackTimeBar.fillAmount = (enemyMaxAttackTime - enemyAttackTime) / (float)enemyMaxAttackTime;
		}
	}

	// 开始攻击
	private void StartAttack(bool isActor, int attackPower = 100, bool isReAttack = false)
	{
		// StopAttackTime(true) is called before anything else; GoAttackTime and OtherBattlerOut
		// later call StopAttackTime(false).
		StopAttackTime(true);
		if (isActor)
		{
			actorAttackPower = attackPower;
		}
		else
		{
			enemyAttackPower = attackPower;
		}
		// Counters (isReAttack) skip the helper check and go straight to CommonAttack.
		if (!isReAttack)
		{
			// 重置改变攻击距离
			changeAttackRange = 0;
			// 获取可以上场协助的其他战斗人员
			List<int> list = new List<int>(HelpBattlers(!isActor, minDamagePower));
			// When the defending side has helpers, one is picked at random and brought in, and
			// OtherDefAttack runs CommonAttack after moveRunTime. The return stops CommonAttack
			// from also running now.
			if (list.Count > 0)
			{
				BattlerIn(true, !isActor, list[Random.Range(0, list.Count)], -1);
				// 替代前置动作
				StartCoroutine(OtherDefAttack(moveRunTime, isActor));
				return;
			}
		}
		// 普通前置动作
		CommonAttack(isActor);
	}

	// 切换角色防御
	IEnumerator OtherDefAttack(float waitTime, bool isActor)
	{
		yield return new WaitForSeconds(waitTime);
		if (!isFreeze)
		{
			// Destroys child 1 of saved battler slot 1 for an actor attack, or slot 0 for an enemy
			// attack.
			UnityEngine.Object.Destroy(saveBattlerTransform[isActor ? 1 : 0].GetChild(1).gameObject);
			// 攻击测试与动画
			CommonAttack(isActor);
		}
		yield break;
	}

	// 普通攻击
	private void CommonAttack(bool isActor)
	{
		if (isActor)
		{
			actorAttackTyp = actorWeaponCost[actorCostDiskIndex];
			actorAttackWeaponId = GetWeaponId(isActor);
			// 改变攻击距离
			int num = int.Parse(DateFile.instance.attackTypDate[actorAttackTyp][6]);
			// When column 6 gives a nonzero range that differs from both battleRange and
			// changeAttackRange, and this is not a counter, the range is moved first and the
			// animation waits 0.55 s. Otherwise it plays at once.
			if (!actorReAttack && num != 0 && num != battleRange && num != changeAttackRange)
			{
				ChangeAttackRange(num, isActor, moveRunTime, true, false);
				StartCoroutine(PlayAttackAnimation(0.55f, isActor));
				return;
			}
			// The animation cell is column 3 plus the weapon's item field 9, so the weapon data
			// chooses among the columns that follow column 3.
			PlayAnimation(1, DateFile.instance.attackTypDate[actorAttackTyp][3 + int.Parse(DateFile.instance.GetItemDate(actorAttackWeaponId, 9))], false, isActor);
		}
		else
		{
			enemyAttackTyp = enemyWeaponCost[enemyCostDiskIndex];
			enemyAttackWeaponId = GetWeaponId(isActor);
			// 改变攻击距离
			int num2 = int.Parse(DateFile.instance.attackTypDate[enemyAttackTyp][6]);
			if (!enemyReAttack && num2 != 0 && num2 != battleRange && num2 != changeAttackRange)
			{
				ChangeAttackRange(num2, isActor, moveRunTime, true, false);
				StartCoroutine(PlayAttackAnimation(0.55f, isActor));
				return;
			}
			PlayAnimation(1, DateFile.instance.attackTypDate[enemyAttackTyp][3 + int.Parse(DateFile.instance.GetItemDate(enemyAttackWeaponId, 9))], false, isActor);
		}
	}

	// 播放攻击动画
	IEnumerator PlayAttackAnimation(float waitTime, bool isActor, bool other = false)
	{
		yield return new WaitForSeconds(waitTime);
		// The two branches differ only in the last PlayAnimation argument, which follows other.
		if (other)
		{
			PlayAnimation(1, DateFile.instance.attackTypDate[isActor ? actorAttackTyp : enemyAttackTyp][3 + int.Parse(DateFile.instance.GetItemDate(isActor ? actorAttackWeaponId : enemyAttackWeaponId, 9))], false, isActor, true);
		}
		else
		{
			PlayAnimation(1, DateFile.instance.attackTypDate[isActor ? actorAttackTyp : enemyAttackTyp][3 + int.Parse(DateFile.instance.GetItemDate(isActor ? actorAttackWeaponId : enemyAttackWeaponId, 9))], false, isActor, false);
		}
		yield break;
	}

	// 结束攻击动作
	private void ActionEventEndAttack(bool isActor)
	{
		bool moreTurn = false;
		bool isOtherBattler = false;
		int id = ActorId(isActor, false);
		int id2 = ActorId(!isActor, false);
		if (isActor)
		{
			int key = actorAttackTyp;
			// 增加费用
			if (actorGetCost)
			{
				// A chosen part replaces the granted type unless its slot holds -1; for example,
				// part 4 grants choosePartGetCost[4], while part 2 keeps actorAttackTyp.
				if (actorChooseAttackPart >= 0 && choosePartGetCost[actorChooseAttackPart] >= 0)
				{
					key = choosePartGetCost[actorChooseAttackPart];
				}
				AddActionCostIcon(isActor, key);
				// 其他战斗人员没有，值为-1
				if (otherActorIndex == -1)
				{
					// Effect 211's extra icon and the follow-up chance apply only when
					// otherActorIndex is -1.
					if (GetGongFaFEffect(211, isActor, id))
					{
						AddActionCostIcon(isActor, key);
					}
					if (actorCanGetMoreTurn)
					{
						moreTurn = MoreAttackTurn(isActor);
					}
				}
			}
			actorChooseAttackPart = -1;
			// 其他战斗人员攻击
			if (otherActorIndex != -1)
			{
				// Unless the enemy is countering, a helper's attack ends here: the helper leaves
				// after 0.1 s, any enemy helper leaves after moveRunTime, and the return skips the
				// follow-up and counter logic.
				isOtherBattler = true;
				if (!enemyReAttack)
				{
					// 副职移出战斗
					StartCoroutine(OtherBattlerOut(isActor, otherActorIndex, 0.1f, true));
					if (otherEnemyIndex != -1)
					{
						StartCoroutine(OtherBattlerOut(!isActor, otherEnemyIndex, moveRunTime, false));
					}
					return;
				}
			}
			else if (!moreTurn)
			{
				// 旋转费用光环
				CostDiskRotate(isActor);
			}
		}
		else
		{
			int key2 = enemyAttackTyp;
			// 增加费用
			if (enemyGetCost)
			{
				if (enemyChooseAttackPart >= 0)
				{
					// AI准备使用的心法
					if (AI_ReadyGongFaId != 0)
					{
						// With a prepared AI skill, the grant is steered to a type that the skill
						// needs more of and the AI weapon accepts. For example, if it needs {3:2}
						// while holding one 3 and the weapon takes 3, type 3 is granted; if no
						// type qualifies, the attack's own type stays.
						List<int> list = new List<int>();
						Dictionary<int, int> actorCost = GetActorCost(isActor);
						List<int> list2 = new List<int>(BattleVaule.instance.GetWeaponCost(GetWeaponId(isActor)));
						// 心法所需的键位
						Dictionary<int, int> gongFaNeedCost = GetGongFaNeedCost(isActor, AI_ReadyGongFaId);
						List<int> list3 = new List<int>(gongFaNeedCost.Keys);
						// 如果携带的数量不足心法量，就在该键位找一个未携带的
						for (int j = 0; j < list3.Count; j++)
						{
							int key3 = list3[j];
							int num = gongFaNeedCost[key3];
							if (actorCost.ContainsKey(key3) && actorCost[key3] >= num)
							{
								continue;
							}
							// 是否为可以带的键位
							if (list2.Contains(key3))
							{
								list.Add(key3);
							}
						}
						if (list.Count > 0)
						{
							key2 = list[Random.Range(0, list.Count)];
						}
					}
				}
				AddActionCostIcon(isActor, key2);
				// 其他战斗人员没有，值为-1
				if (otherEnemyIndex == -1)
				{
					if (GetGongFaFEffect(211, isActor, id))
					{
						AddActionCostIcon(isActor, key2);
					}
					if (enemyCanGetMoreTurn)
					{
						moreTurn = MoreAttackTurn(isActor);
					}
				}
			}
			enemyChooseAttackPart = -1;
			// 其他战斗人员攻击
			if (otherEnemyIndex != -1)
			{
				isOtherBattler = true;
				if (!actorReAttack)
				{
					// 副职移出战斗
					StartCoroutine(OtherBattlerOut(isActor, otherEnemyIndex, 0.1f, true));
					if (otherActorIndex != -1)
					{
						StartCoroutine(OtherBattlerOut(!isActor, otherActorIndex, moveRunTime, false));
					}
					return;
				}
			}
			else if (!moreTurn)
			{
				// 旋转费用光环
				CostDiskRotate(isActor);
			}
		}
		if (moreTurn)
		{
			// 追击伤害衰减效果
			int weaponId = GetWeaponId(isActor);
			// The multiplier is attackMaxPower + (1000 - 2 * field 507) / 20, clamped to 75..125.
			// With attackMaxPower 100 and field 507 equal to 600, it is 100 + (-200) / 20 = 90, so
			// power 100 becomes 90, and each further follow-up compounds the change.
			int followUpPower = Mathf.Clamp(
				attackMaxPower + (1000 - int.Parse(DateFile.instance.GetItemDate(weaponId, 507))*2) / 20,
				75,
				125
			);
			if (isActor)
			{
				actorAttackPower = actorAttackPower * followUpPower / attackMaxPower;
			}
			else
			{
				enemyAttackPower = enemyAttackPower * followUpPower / attackMaxPower;
			}
			// 普通前置动作
			CommonAttack(isActor);
			return;
		}
		if (isActor)
		{
			// data is true only when this turn had no follow-up. Effects 30001 (power 1000) and
			// 40001 (power 500) on the defender then give a counter, provided neither side is
			// already countering.
			bool data = actorMoreTurn == 0;
			actorMoreTurn = 0;
			actorReAttack = false;
			if (otherEnemyIndex != -1)
			{
				StartCoroutine(OtherBattlerOut(!isActor, otherEnemyIndex, colseGongFaNameTime, true));
			}
			else
			{
				if (data && !actorReAttack && !enemyReAttack && GetGongFaFEffect(30001, !isActor, id2))
				{
					enemyReAttack = true;
					StartAttack(!isActor, 1000, true);
				}
				else if (data && !actorReAttack && !enemyReAttack && GetGongFaFEffect(40001, !isActor, id2))
				{
					enemyReAttack = true;
					StartAttack(!isActor, 500, true);
				}
				else if (!enemyReAttack)
				{
					// Resuming waits 0.1 s, or 0.45 s when the range was changed, because the
					// range is moved back alongside the wait.
					float waitAttackTime = 0.1f;
					if (changeAttackRange != 0)
					{
						waitAttackTime += 0.35f;
						ChangeAttackRange(battleRange, isActor, moveTime, true, isOtherBattler);
					}
					StartCoroutine(GoAttackTime(waitAttackTime));
				}
			}
		}
		else
		{
			bool data2 = enemyMoreTurn == 0;
			enemyMoreTurn = 0;
			enemyReAttack = false;
			if (otherActorIndex != -1)
			{
				StartCoroutine(OtherBattlerOut(!isActor, otherActorIndex, colseGongFaNameTime, true));
			}
			else
			{
				// The enemy branch uses power 500 for 30001 and maxGongFaPower for 40001.
				if (data2 && !actorReAttack && !enemyReAttack && GetGongFaFEffect(30001, !isActor, id2))
				{
					actorReAttack = true;
					StartAttack(!isActor, 500, true);
				}
				else if (data2 && !actorReAttack && !enemyReAttack && GetGongFaFEffect(40001, !isActor, id2))
				{
					actorReAttack = true;
					StartAttack(!isActor, maxGongFaPower, true);
				}
				else if (!actorReAttack)
				{
					float waitAttackTime2 = 0.1f;
					if (changeAttackRange != 0)
					{
						waitAttackTime2 += 0.35f;
						ChangeAttackRange(battleRange, isActor, moveTime, true, isOtherBattler);
					}
					StartCoroutine(GoAttackTime(waitAttackTime2));
				}
			}
		}
	}

	// 重置攻击时间
	IEnumerator GoAttackTime(float waitAttackTime)
	{
		// After the delay, both countdowns get one tick at once.
		yield return new WaitForSeconds(waitAttackTime);
		if (!isFreeze)
		{
			StopAttackTime(false);
			UpdateAttack(true);
			UpdateAttack(false);
		}
		yield break;
	}

	// 副战斗人员移出战斗
	IEnumerator OtherBattlerOut(bool isActor, int index, float waitOutTime, bool changeRange)
	{
		yield return new WaitForSeconds(waitOutTime);
		if (!isFreeze)
		{
			// changeRange is true for the leaving helper itself; the opposite side's helper leaves
			// with changeRange false.
			if (changeRange)
			{
				// 重置攻击距离
				ChangeAttackRange(battleRange, isActor, moveTime);
			}
			BattlerOut(isActor, index);
			StopAttackTime(false);
		}
		yield break;
	}

	// 连续技
	private bool MoreAttackTurn(bool isActor)
	{
		// The chance starts at 250 when the back battler has state key 1 and effect 5309, and at
		// 150 otherwise. It loses 20n + 5n² after n follow-ups and is then scaled by weapon field
		// 14 over attackMaxPower. With base 150, n = 2, field 100 and attackMaxPower 100, it is
		// 150 - 40 - 20 = 90.
		int backBattlerId = ActorId(isActor, true);
		// 已连动数量
		int num = isActor ? actorMoreTurn : enemyMoreTurn;
		// 连击基础几率
		int num2 = DateFile.instance.battlerStates[backBattlerId][0].ContainsKey(1) && GetGongFaFEffect(5309, isActor, backBattlerId) ? 250 : 150;
		// 连击几率随已连动数量衰减
		num2 = int.Parse(DateFile.instance.GetItemDate(GetWeaponId(isActor), 14)) * (num2 - num * 20 - num * num * 5) / attackMaxPower;
		int backBattlerId2 = ActorId(!isActor, false);
		int num3 = NowDefEffectId(!isActor, backBattlerId2);
		// 防御破绽
		switch (num3)
		{
		// 判定防御心法
		case 311:
			// When defense effect 311 holds for the defender, it cancels the follow-up chance.
			if (GetGongFaDefEffect(num3, !isActor, backBattlerId2, 0))
			{
				num2 = 0;
			}
			break;
		}
		if (isActor)
		{
			// A side that is countering never chains follow-ups.
			if (actorReAttack)
			{
				num2 = 0;
			}
			// 教程开关
			if (StartBattle.instance.enemyTeamId == 2 && DateFile.instance.teachingOpening == 302)
			{
				// With enemyTeamId 2 and teachingOpening 302, the first two follow-ups are
				// certain, and the third is refused while TeachingStartGongFa is scheduled.
				if (actorMoreTurn >= 2)
				{
					num2 = 0;
					StartCoroutine(TeachingStartGongFa(0.9f));
				}
				else
				{
					num2 = attackMaxPower;
				}
			}
		}
		else
		{
			if (enemyReAttack)
			{
				num2 = 0;
			}
			// 教程开关
			if (StartBattle.instance.enemyTeamId == 2 && DateFile.instance.teachingOpening == 303)
			{
				if (enemyMoreTurn >= 3)
				{
					num2 = 0;
				}
				else
				{
					num2 = attackMaxPower;
				}
			}
			// 连击战斗
			else if (StartBattle.instance.enemyTeamId == 3)
			{
				// Battles with enemyTeamId 3 force exactly two enemy follow-ups.
				if (enemyMoreTurn >= 2)
				{
					num2 = 0;
				}
				else
				{
					num2 = attackMaxPower;
				}
			}
		}
		// Random.Range returns an int in [0, attackMaxPower), so a chance of attackMaxPower always
		// succeeds, while zero or a negative chance from a large n never does.
		if (Random.Range(0, attackMaxPower) < num2)
		{
			if (isActor)
			{
				actorMoreTurn++;
			}
			else
			{
				enemyMoreTurn++;
			}
			return true;
		}
		return false;
	}
}
