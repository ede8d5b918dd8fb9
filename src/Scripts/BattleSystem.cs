/*
 * Timed coroutines that drive battle presentation and flow: each waits its given seconds, then
 * acts once and ends. They spawn loot icons, swap the active enemy, pause for tutorial event
 * windows, and run the start-of-turn effect checks. They also run the end-of-battle sequence:
 * BattleEndWindow shows the result and hands off to ShowBattleRated, and CloseBattleEnd hides it
 * and chains into BattleEndDone. Most of them read or write shared DateFile.instance battle data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// Spawns one item icon under battlerEnemy after waitTime, takes its sprites and back colour
	/// from the item's data fields, throws it with a physics impulse and destroys it after
	/// destroyTime; each field is passed through int.Parse, so a non-numeric value throws.
	/// </summary>
	private IEnumerator MakeBootyOut(int itemId, float waitTime, float destroyTime)
	{
		yield return new WaitForSeconds(waitTime);
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.bootyIcon, Vector3.zero, Quaternion.identity);
		gameObject.transform.SetParent(this.battlerEnemy, false);
		GameObject gameObject2 = gameObject.transform.Find("ItemIcon").gameObject;
		gameObject2.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98, true))];
		Image component = gameObject.transform.Find("ItemBack").GetComponent<Image>();
		component.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))];
		component.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)));
		// Direction roll: an integer in [0, attackMaxPower) below defBaseDetackScore sends the
		// icon left. With attackMaxPower 100 and defBaseDetackScore 30, about 30% go left.
		// Horizontal speed is 240–340 and upward speed is 440–540.
		gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(240f, 340f) * (float)((UnityEngine.Random.Range(0, this.attackMaxPower) < this.defBaseDetackScore) ? -1 : 1), UnityEngine.Random.Range(440f, 540f)));
		UnityEngine.Object.Destroy(gameObject, destroyTime);
		yield break;
	}

	/// <summary>
	/// Swaps slot 0 with slot index so the chosen battler becomes active; for example [7,9,4] with
	/// index 2 becomes [4,9,7]. GetEnemy, the poison icons and AI_Value are then refreshed for the
	/// new enemy.
	/// </summary>
	private IEnumerator SetNewEnemy(int index)
	{
		yield return new WaitForSeconds(2.4f);
		int num = DateFile.instance.enemyBattlerIdDate[0];
		int num2 = DateFile.instance.enemyBattlerIdDate[index];
		DateFile.instance.enemyBattlerIdDate[0] = num2;
		DateFile.instance.enemyBattlerIdDate[index] = num;
		this.GetEnemy(false);
		this.UpdatePoisonIcon(false, -1, 0);
		this.AI_Value();
		// Both faces slide back to local x 0, and the incoming slot-0 face starts 0.6s later.
		this.enemyActorFace[0].transform.DOLocalMoveX(0f, 0.6f, false).SetDelay(0.6f).SetEase(Ease.InOutBack);
		this.enemyActorFace[index].transform.DOLocalMoveX(0f, 0.6f, false).SetEase(Ease.InOutBack);
		this.enemy.transform.DOLocalMoveX(0f, 0.6f, false);
		this.ClearAllAnimation(false, false, -1);
		this.PlayAnimation(0, "C_003", false, false, false);
		// Further turns stay blocked for 2s plus the duration returned by ShowBaseGongFaState.
		yield return new WaitForSeconds(2f + this.ShowBaseGongFaState(false, true));
		this.actorCanGetMoreTurn = true;
		yield break;
	}

	/// <summary>
	/// Tutorial step: time is frozen through TimePause before the event window opens. This step
	/// adds 0.5s to the wait, unlike the two steps that follow it.
	/// </summary>
	private IEnumerator TeachingMove(float waitTime)
	{
		yield return new WaitForSeconds(waitTime + 0.5f);
		this.TimePause(0f, true, 0f);
		MassageWindow.instance.SetEventWindow(new int[]
		{
			0,
			-1,
			13209
		}, true);
		yield break;
	}

	private IEnumerator TeachingAttackDef(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		this.TimePause(0f, true, 0f);
		MassageWindow.instance.SetEventWindow(new int[]
		{
			0,
			-1,
			13210
		}, true);
		yield break;
	}

	private IEnumerator TeachingStartGongFa(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		this.TimePause(0f, true, 0f);
		MassageWindow.instance.SetEventWindow(new int[]
		{
			0,
			-1,
			13214
		}, true);
		yield break;
	}

	/// <summary>
	/// The mask fade starts after a 1s delay. BattleEndDone is scheduled 1s out, so it runs as that
	/// fade begins.
	/// </summary>
	private IEnumerator CloseBattleEnd(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		this.closeButton = false;
		this.battleEndWindow.SetActive(false);
		this.battleWindow.SetActive(false);
		TipsWindow.instance.showTipsTime = -100;
		this.battleEndMask.DOFade(0f, 0.25f).SetDelay(1f).SetEase(Ease.Linear);
		base.StartCoroutine(this.BattleEndDone(1f));
		yield break;
	}

	/// <summary>
	/// SetupBattleEndEvent is called before ResetBattleDate, so it runs while battle data has not
	/// yet been reset.
	/// </summary>
	private IEnumerator BattleEndDone(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		this.battleEndMask.gameObject.SetActive(false);
		UIMove.instance.ShowGUI();
		this.SetupBattleEndEvent();
		DateFile.instance.ResetBattleDate();
		DateFile.instance.UpdatePlaceBgm(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
		WorldMapSystem.instance.UpdatePlaceActor(WorldMapSystem.instance.choosePartId, WorldMapSystem.instance.choosePlaceId);
		yield break;
	}

	private IEnumerator BattleShow(float waitTime, GameObject go_battleState)
	{
		yield return new WaitForSeconds(waitTime);
		// PointerEnter's changeSize and restSize are zeroed when the 2x InBack scale starts.
		go_battleState.GetComponent<RectTransform>().DOScale(new Vector3(2f, 2f, 1f), 0.6f).SetEase(Ease.InBack).OnStart(delegate
		{
			go_battleState.GetComponent<PointerEnter>().changeSize = 0f;
			go_battleState.GetComponent<PointerEnter>().restSize = 0f;
		});
		Component[] componentsInChildren = go_battleState.GetComponentsInChildren<Component>();
		foreach (Component component in componentsInChildren)
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(0f, 0.6f, false);
			}
		}
		// The destroy delay equals the 0.6s length of the tween and the fades.
		UnityEngine.Object.Destroy(go_battleState, 0.6f);
		yield break;
	}

	/// <summary>
	/// actorId is the acting side and actorId2 the opponent. Each effect check below is
	/// independent, so several may fire in one call.
	/// </summary>
	private IEnumerator ShowBaseState(float waitTime, bool isActor)
	{
		yield return new WaitForSeconds(waitTime);
		int actorId = this.ActorId(isActor, false);
		int actorId2 = this.ActorId(!isActor, false);
		if (this.GetGongFaFEffect(215, isActor, actorId, 0))
		{
			List<int> list = new List<int>();
			// Collects this side's parts with damage above 0 and lowers one random part by 1.
			for (int i = 0; i < this.battlerDamagePart[actorId].Length; i++)
			{
				if (this.battlerDamagePart[actorId][i] > 0)
				{
					list.Add(i);
				}
			}
			if (list.Count > 0)
			{
				this.ChangeDamagePart(isActor, actorId, list[UnityEngine.Random.Range(0, list.Count)], -1);
				this.ShowBattleState(215, isActor);
			}
		}
		if (this.GetGongFaFEffect(5215, isActor, actorId, 0))
		{
			List<int> list2 = new List<int>();
			// Collects opponent parts still below GetMaxDamagePart and raises one random part by
			// 1.
			for (int j = 0; j < this.battlerDamagePart[actorId2].Length; j++)
			{
				if (this.battlerDamagePart[actorId2][j] < BattleVaule.instance.GetMaxDamagePart(actorId2))
				{
					list2.Add(j);
				}
			}
			if (list2.Count > 0)
			{
				this.ChangeDamagePart(!isActor, actorId2, list2[UnityEngine.Random.Range(0, list2.Count)], 1);
				this.ShowBattleState(5215, isActor);
			}
		}
		// The Count test ensures RandRemoveBattleState runs only when that state list has entries.
		if (DateFile.instance.battlerStates[actorId][0x2].Count > 0 && this.GetGongFaFEffect(253, isActor, actorId, 0))
		{
			this.RandRemoveBattleState(actorId, 0x2, 1);
		}
		if (DateFile.instance.battlerStates[actorId2][0x1].Count > 0 && this.GetGongFaFEffect(5253, isActor, actorId, 0))
		{
			this.RandRemoveBattleState(actorId2, 0x1, 1);
		}
		if (this.GetGongFaFEffect(260, isActor, actorId, 0))
		{
			if (isActor)
			{
				// The move cost is added only while that side's list holds fewer than 3 entries.
				if (BattleVaule.instance.actorMoveCosts.Count < 3)
				{
					this.AddMoveCost(isActor, 0, this.attackMaxPower);
					this.ShowBattleState(260, isActor);
				}
			}
			else if (BattleVaule.instance.enemyMoveCosts.Count < 3)
			{
				this.AddMoveCost(isActor, 0, this.attackMaxPower);
				this.ShowBattleState(260, isActor);
			}
		}
		if (this.GetGongFaFEffect(317, isActor, actorId, 0))
		{
			List<int> list3 = new List<int>();
			// Keys are copied into a list so they can be indexed. Injuries whose entry [1] is
			// above 0 are candidates; one is picked, its [1] value is passed to AddBattleInjury
			// for ActorId(isActor, true), and then GongFaFHeal runs for it.
			List<int> list4 = new List<int>(DateFile.instance.battleActorsInjurys[actorId].Keys);
			for (int k = 0; k < list4.Count; k++)
			{
				int num = list4[k];
				if (DateFile.instance.battleActorsInjurys[actorId][num][1] > 0)
				{
					list3.Add(num);
				}
			}
			if (list3.Count > 0)
			{
				int num2 = list3[UnityEngine.Random.Range(0, list3.Count)];
				this.AddBattleInjury(isActor, this.ActorId(isActor, true), num2, DateFile.instance.battleActorsInjurys[actorId][num2][1]);
				this.GongFaFHeal(isActor, actorId, -1, num2, -1);
				this.ShowBattleState(317, isActor);
			}
		}
		yield break;
	}

	private IEnumerator BattleEndWindow(float waitTime, int enemyLevel)
	{
		yield return new WaitForSeconds(waitTime);
		// battleEndTyp indexes the result sprite array directly.
		this.battleEndTypImage.sprite = GetSprites.instance.battleEndTypImage[this.battleEndTyp];
		this.battleEndWindow.SetActive(true);
		this.battleEndWindow.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutQuad);
		Component[] componentsInChildren = this.battleEndWindow.GetComponentsInChildren<Component>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Component component = componentsInChildren[i];
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(1f, 0.25f, true);
			}
		}
		// ShowBattleRated waits the same 0.25s that the scale and fade take.
		base.StartCoroutine(this.ShowBattleRated(0.25f, enemyLevel));
		yield break;
	}
}
