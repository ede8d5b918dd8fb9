/*
 * Keeps the battle status layer of this component: it worsens stored injuries, staggers pop-ups
 * for active GongFa effects, and keeps the per-actor state dictionaries in
 * DateFile.instance.battlerStates in step with the three state icons per side. Adding, removing
 * and moving states follow a linked state id recursively and refresh the icons through
 * UpdateBattleStateIcon. BattleEnd runs once per battle behind the battleEnd flag. It applies
 * post-battle health loss, heals and poison removal, then resolves the run, win or loss outcome
 * with loot. Finally it turns the battleRated entries into experience, fame, prestige and book
 * progress and opens the end window after a computed delay.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Timeline;
public partial class BattleSystem : MonoBehaviour {
	/// <summary>
	/// Picks one random injury of the actor that still has a positive value and, when worsenPart is
	/// not -1, whose injuryDate column 3 equals that part. It then changes it by a share of its own
	/// value. Returns false when the actor has no injuries or none qualify, true once a change was
	/// applied.
	/// </summary>
	private bool GongFaFWorsen (int actorId, int worsenPower, int worsenPart = -1) {
		int j = 0;
		// The key list is copied first, so the dictionary can be read while candidates are
		// collected without touching its key collection.
		List<int> list = new List<int> (DateFile.instance.battleActorsInjurys [actorId].Keys);
		if (list.Count > 0) {
			List<int> list2 = new List<int> ();
			for (int i = 0; i < list.Count; i++) {
				int num = list [i];
				// Only injuries whose first slot is above zero are candidates; healed entries are
				// skipped.
				if (DateFile.instance.battleActorsInjurys [actorId] [num] [0] > 0) {
					if (worsenPart == -1 || int.Parse (DateFile.instance.injuryDate [num] [3]) == worsenPart) {
						list2.Add (num);
					}
				}
			}
			if (list2.Count > 0) {
				j = list2 [UnityEngine.Random.Range (0, list2.Count)];
			} else {
				return false;
			}
			// The change is proportional to the current value. With a current value of 40 and
			// worsenPower equal to half of attackMaxPower, the change passed on is 20.
			ChangeBattleInjury (actorId, j, DateFile.instance.battleActorsInjurys [actorId] [j] [0] * worsenPower / attackMaxPower);
			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Checks a fixed sequence of effect ids for this side and, when showState is set, starts a
	/// delayed pop-up for each active one. Each pop-up is half a second after the previous one. The
	/// returned float is the delay after the last counted effect, so callers can schedule what
	/// follows. For example, two active effects show at 0.5 and 1.0 seconds and 1.5 is returned.
	/// With showState false nothing is shown, but most effects still advance the delay.
	/// </summary>
	private float ShowBaseGongFaState (bool isActor, bool showState = true) {
		float result;
		// Step size and starting delay are the same value, so the first pop-up already waits one
		// step.
		float num = 0.5f;
		int num2 = ActorId (isActor);
		float num3 = num;
        if (this.GetGongFaFEffect(212,isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(212, isActor, num3));
            }
            num3 += num;
        }
        if (this.GetGongFaFEffect(5212,isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(5212, isActor, num3));
            }
            num3 += num;
        }
        if (this.GetGongFaFEffect(229,isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(229, isActor, num3));
            }
            num3 += num;
        }
        if (this.GetGongFaFEffect(5229,isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(5229, isActor, num3));
            }
            num3 += num;
        }
        if (this.GetGongFaFEffect(231, isActor, num2, 0))
        {
            if (showState)
			{
                base.StartCoroutine(this.WaitShowBattleState(231, isActor, num3));
            }
			num3 += num;
        }
        if (this.GetGongFaFEffect(5231, isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(5231, isActor, num3));
            }
            num3 += num;
        }
        if (this.GetGongFaFEffect(241, isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(241, isActor, num3));
            }
            num3 += num;
        }
        if (this.GetGongFaFEffect(5241, isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(5241, isActor, num3));
            }
            num3 += num;
        }
        if (this.GetGongFaFEffect(257, isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(257, isActor, num3));
            }
            num3 += num;
        }
        if (this.GetGongFaFEffect(5257, isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(5257, isActor, num3));
            }
            num3 += num;
        }
        // For this effect and its 5264 twin, both the pop-up and the delay increase happen only
        // while showing states. They also require all three actor slots 301 to 303 to hold items
        // whose item field 5 values are pairwise different.
        if (this.GetGongFaFEffect(264, isActor, num2, 0))
        {
            if (showState)
            {
                int equipID = int.Parse(DateFile.instance.GetActorDate(num2, 301, false));
                int equipID2 = int.Parse(DateFile.instance.GetActorDate(num2, 302, false));
                int equipID3 = int.Parse(DateFile.instance.GetActorDate(num2, 303, false));
                if (equipID > 0 && equipID2 > 0 && equipID3 > 0)
                {
                    int num4 = int.Parse(DateFile.instance.GetItemDate(equipID, 5, true));
                    int num5 = int.Parse(DateFile.instance.GetItemDate(equipID2, 5, true));
                    int num6 = int.Parse(DateFile.instance.GetItemDate(equipID3, 5, true));
                    // Three pairwise checks together mean the three field-5 values are all
                    // distinct.
                    if (num4 != num5 && num4 != num6 && num5 != num6)
                    {
                        base.StartCoroutine(this.WaitShowBattleState(264, isActor, num3));
                        num3 += num;
                    }
                }
            }
        }
        if (this.GetGongFaFEffect(5264, isActor, num2, 0))
        {
            if (showState)
            {
                int equipID4 = int.Parse(DateFile.instance.GetActorDate(num2, 301, false));
                int equipID5 = int.Parse(DateFile.instance.GetActorDate(num2, 302, false));
                int equipID6 = int.Parse(DateFile.instance.GetActorDate(num2, 303, false));
                if (equipID4 > 0 && equipID5 > 0 && equipID6 > 0)
                {
                    int num7 = int.Parse(DateFile.instance.GetItemDate(equipID4, 5, true));
                    int num8 = int.Parse(DateFile.instance.GetItemDate(equipID5, 5, true));
                    int num9 = int.Parse(DateFile.instance.GetItemDate(equipID6, 5, true));
                    if (num7 != num8 && num7 != num9 && num8 != num9)
                    {
                        base.StartCoroutine(this.WaitShowBattleState(5264, isActor, num3));
                        num3 += num;
                    }
                }
            }
        }
        if (this.GetGongFaFEffect(267, isActor, num2, 0))
        {
            if (showState)
            {
                base.StartCoroutine(this.WaitShowBattleState(267, isActor, num3));
            }
            num3 += num;
        }
		if (GetGongFaFEffect (5267, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (5267, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (270, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (270, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (5270, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (5270, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (271, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (271, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (5271, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (5271, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (301, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (301, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (5301, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (5301, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (302, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (302, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (5302, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (5302, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (308, isActor, num2, 0))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (308, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (5308, isActor, num2, 0))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (5308, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (20001, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (20001, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (20002, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (20002, isActor, num3));
			}
			num3 += num;
		}
        // This effect also has a game side effect, and only when showState is true: it raises a
        // random damage part of the opposing side by 3.
        if (GetGongFaFEffect(20003, isActor, num2))
        {
            if (showState)
            {
                int num10 = ActorId(!isActor);
                List<int> list = new List<int>();
                // Only parts still below the opponent's maximum are eligible, so no part is pushed
                // from a full value.
                for (int i = 0; i < battlerDamagePart[num10].Length; i++)
                {
                    if (battlerDamagePart[num10][i] < BattleVaule.instance.GetMaxDamagePart(num10))
                    {
                        list.Add(i);
                    }
                }
                if (list.Count > 0)
                {
                    // When every part is already at the maximum, the list is empty and no part
                    // changes, but the pop-up still shows.
                    ChangeDamagePart(!isActor, num10, list[UnityEngine.Random.Range(0, list.Count)], 3);
                }
                base.StartCoroutine(this.WaitShowBattleState(20003, isActor, num3));
            }
            num3 += num;
        }
		if (GetGongFaFEffect (20004, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (20004, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (20005, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (20005, isActor, num3));
			}
			num3 += num;
		}
		if (GetGongFaFEffect (20008, isActor, num2))
		{
			if (showState) {
				base.StartCoroutine (WaitShowBattleState (20008, isActor, num3));
			}
			num3 += num;
		}
		// The value after the last counted effect becomes the return value, which is one step
		// beyond the last pop-up delay.
		result = num3;
		return result;
	}



	/// <summary>
	/// Shows or hides this side's XX state panel. It looks only when either of two ratios reaches
	/// defBaseDetackScore. Each ratio is the current Hp or Sp value scaled by battleLoseTyp over
	/// the maximum. The first effect id found in the side's effect list, counting from the side's
	/// base id, names the icon and label.
	/// </summary>
	private void UpdateXXStateIcon (bool isActor) {
		bool flag = false;
		int num = ActorId (isActor);
		// Integer ratio scaled by battleLoseTyp. Hp 30 of MaxHp 60 with battleLoseTyp 100 gives
		// 50, which is then compared with defBaseDetackScore.
		int num2 = ActorMenu.instance.Hp (num, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxHp (num);
		int num3 = ActorMenu.instance.Sp (num, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxSp (num);
		if (isActor) {
			// The actor side scans ids from 40001 and the enemy side from 30001, each for
			// defBaseDefScore ids.
			if (num2 >= defBaseDetackScore || num3 >= defBaseDetackScore) {
				// The loop stops at the first match, so lower ids take priority when several are
				// present.
				for (int i = 0; i < defBaseDefScore; i++) {
					int num4 = 40001 + i;
					if (actorOtherEffect.Contains (num4)) {
						flag = true;
						actorXXStateIcon.name = "ActorBattleState," + num4;
						actorXXStateName.text = DateFile.instance.gongFaFPowerDate [num4] [0];
						break;
					}
				}
			}
			// Every background object follows the single flag, so the panel is hidden whenever no
			// match was found or the ratios were too low.
			for (int j = 0; j < actorXXStateBack.Length; j++) {
				actorXXStateBack [j].SetActive (flag);
			}
		} else {
			if (num2 >= defBaseDetackScore || num3 >= defBaseDetackScore) {
				for (int k = 0; k < defBaseDefScore; k++) {
					int num5 = 30001 + k;
					if (enemyOtherEffect.Contains (num5)) {
						flag = true;
						enemyXXStateIcon.name = "EnemyBattleState," + num5;
						enemyXXStateName.text = DateFile.instance.gongFaFPowerDate [num5] [0];
						break;
					}
				}
			}
			for (int l = 0; l < enemyXXStateBack.Length; l++) {
				enemyXXStateBack [l].SetActive (flag);
			}
		}
	}
	/// <summary>
	/// Sets a state's power for one actor and state type, overwriting any earlier power rather than
	/// adding to it. The state is applied only when both the state id and the actor are known.
	/// Column 1 of the state data names a linked state that receives the same power through
	/// recursion. The icons are refreshed even when nothing was applied.
	/// </summary>
	private void AddBattleState (int actorId, int typ, int stateId, int power) {
		if (DateFile.instance.battleStateDate.ContainsKey (stateId) && DateFile.instance.battlerStates.ContainsKey (actorId)) {
			// Overwrite and insert are split because Dictionary.Add throws on an existing key.
			if (DateFile.instance.battlerStates [actorId] [typ].ContainsKey (stateId)) {
				DateFile.instance.battlerStates [actorId] [typ] [stateId] = power;
			} else {
				DateFile.instance.battlerStates [actorId] [typ].Add (stateId, power);
			}
			// A zero in column 1 ends the chain; any other value applies the linked state with the
			// same type and power.
			int num = int.Parse (DateFile.instance.battleStateDate [stateId] [1]);
			if (num != 0) {
				AddBattleState (actorId, typ, num, power);
			}
			// States with a non-zero value in either of these two columns change the bars, so both
			// sides' Hp/Sp bars are redrawn at once.
			if (int.Parse (DateFile.instance.battleStateDate [stateId] [50032]) != 0 || int.Parse (DateFile.instance.battleStateDate [stateId] [50033]) != 0) {
				UpdateActorHpSpBar (0, true, false);
				UpdateActorHpSpBar (0, false, false);
			}
		}
		// Runs at every recursion level, so a chain of n linked states refreshes the icons n
		// times.
		UpdateBattleStateIcon ();
	}
	/// <summary>
	/// Removes a state and then, recursively, its linked state from column 1. It does nothing when
	/// the state id, the actor or the entry is missing, and the icons are refreshed in every case.
	/// </summary>
	private void RemoveBattleState (int actorId, int typ, int stateId) {
		if (DateFile.instance.battleStateDate.ContainsKey (stateId) && DateFile.instance.battlerStates.ContainsKey (actorId) && DateFile.instance.battlerStates [actorId] [typ].ContainsKey (stateId)) {
			DateFile.instance.battlerStates [actorId] [typ].Remove (stateId);
			int num = int.Parse (DateFile.instance.battleStateDate [stateId] [1]);
			if (num != 0) {
				RemoveBattleState (actorId, typ, num);
			}
		}
		UpdateBattleStateIcon ();
	}
	/// <summary>
	/// Scales an existing state's power by power / attackMaxPower, for example power 60 with
	/// attackMaxPower 100 turns 50 into 30. Unlike add and remove, it neither follows linked states
	/// nor refreshes icons.
	/// </summary>
	private void ChangeBattleState (int actorId, int typ, int stateId, int power) {
		if (DateFile.instance.battleStateDate.ContainsKey (stateId) && DateFile.instance.battlerStates.ContainsKey (actorId) && DateFile.instance.battlerStates [actorId] [typ].ContainsKey (stateId)) {
			DateFile.instance.battlerStates [actorId] [typ] [stateId] = DateFile.instance.battlerStates [actorId] [typ] [stateId] * power / attackMaxPower;
		}
	}
	/// <summary>
	/// Moves up to size randomly chosen states from type typ to the opposite type, negating their
	/// power on the way.
	/// </summary>
	private void ReChangeBattleState (int actorId, int typ, int size = 1) {
		// Type 1 maps to 2, and every other type, including 0 and 2, maps to 1.
		int typ2 = (typ != 1) ? 1 : 2;
		for (int i = 0; i < size; i++) {
			List<int> list = new List<int> (DateFile.instance.battlerStates [actorId] [typ].Keys);
			if (list.Count > 0) {
				int num = list [UnityEngine.Random.Range (0, list.Count)];
				// The add happens before the remove, so the power is read while the source entry
				// still exists.
				AddBattleState (actorId, typ2, num, -DateFile.instance.battlerStates [actorId] [typ] [num]);
				RemoveBattleState (actorId, typ, num);
			} else {
				// Leaves as soon as the source type is empty, skipping the final icon refresh;
				// each earlier add and remove has already refreshed the icons.
				return;
			}
		}
		UpdateBattleStateIcon ();
	}
	/// <summary>
	/// Drops up to size random states of one type, stopping early when none remain. Linked states
	/// are dropped with them through RemoveBattleState.
	/// </summary>
	private void RandRemoveBattleState (int actorId, int typ, int size = 1) {
		for (int i = 0; i < size; i++) {
			List<int> list = new List<int> (DateFile.instance.battlerStates [actorId] [typ].Keys);
			if (list.Count > 0) {
				RemoveBattleState (actorId, typ, list [UnityEngine.Random.Range (0, list.Count)]);
			} else {
				return;
			}
		}
		UpdateBattleStateIcon ();
	}
	/// <summary>
	/// Each side has one icon per state type, indexes 0 to 2, shown only while that type holds at
	/// least one state. The ContainsKey check hides the icons of actors without a state record.
	/// </summary>
	private void UpdateBattleStateIcon () {
		int key = ActorId (true);
		int key2 = ActorId (false);
		// Assumes both icon arrays and each actor's state array hold at least three entries.
		for (int i = 0; i < 3; i++) {
			actorBattleStateIcon [i].SetActive (DateFile.instance.battlerStates.ContainsKey (key) && DateFile.instance.battlerStates [key] [i].Count > 0);
			enemyBattleStateIcon [i].SetActive (DateFile.instance.battlerStates.ContainsKey (key2) && DateFile.instance.battlerStates [key2] [i].Count > 0);
		}
	}
    /// <summary>
    /// Settles the battle. actorRun is 1 when the player ran and 2 when the enemy ran; any other
    /// value falls back to actorWin. Before the outcome it applies lasting health loss, heals and
    /// poison removal for battle type 0. The outcome branch sets end type, rated entries, loot and
    /// animations. The rated entries are then converted into rewards, and the end window opens
    /// after num26 seconds.
    /// </summary>
    private void BattleEnd(bool actorWin, int actorRun = 0)
    {
        // Guard flag: a second call after the battle ended returns at once, so rewards and loot
        // are applied once.
        if (battleEnd)
        {
            return;
        }
        battleEnd = true;
        actorNeedUseGongFa = 0;
        enemyNeedUseGongFa = 0;
        actorUseGongFaId = 0;
        enemyUseGongFaId = 0;
        actorNowUseingGongFa = 0;
        enemyNowUseingGongFa = 0;
        // Paused time is resumed through TimeGo before timePause is forced to true, so the pause
        // ends in one known state whatever it was before.
        if (timePause)
        {
            TimeGo();
        }
        
        timePause = true;
		
		useGongFaMask.CrossFadeAlpha (0f, 1f, true);
		int num = ActorId (true);
		// Base level of the main enemy: defBaseDefScore minus the absolute value of actor field
		// 20. A non-zero team column 7 replaces it. The value drives fame and prestige below and
		// is passed to the end window.
		int num2 = defBaseDefScore - Mathf.Abs (int.Parse (DateFile.instance.GetActorDate (mianEnemyId, 20, false)));
		int num3 = int.Parse (DateFile.instance.enemyTeamDate [StartBattle.instance.enemyTeamId] [7]);
		if (num3 != 0) {
			num2 = num3;
		}
		StopAttackTime (true);
		StopGongFaTime (true);
		int num4 = 0;
		int num5 = 0;
		// Only battle type 0 counts battlers and carries Hp, Sp, poison, heal and poison-removal
		// results into each battler's health.
		if (StartBattle.instance.battleTyp == 0) {
			AddBattleRated (4);
			// num4 counts only positive ids in the player's battler list, while num5 below takes
			// the full length of the enemy list.
			for (int i = 0; i < DateFile.instance.actorBattlerIdDate.Count; i++) {
				int num6 = DateFile.instance.actorBattlerIdDate [i];
				if (num6 > 0) {
					num4++;
					int num7 = ActorMenu.instance.Health (num6);
					int num8 = ActorMenu.instance.Hp (num6, true);
					// Threshold is the share battleLoseTyp / attackMaxPower of MaxHp. Health drops
					// by how many whole thresholds Hp reaches, at least 1. For example, a
					// threshold of 50 with Hp 120 costs 2 health.
					int num9 = ActorMenu.instance.MaxHp (num6) * StartBattle.instance.battleLoseTyp / attackMaxPower;
					if (num8 >= num9) {
						num7 -= Mathf.Max (num8 / num9, 1);
					}
					int num10 = ActorMenu.instance.Sp (num6, true);
					int num11 = ActorMenu.instance.MaxSp (num6) * StartBattle.instance.battleLoseTyp / attackMaxPower;
					if (num10 >= num11) {
						num7 -= Mathf.Max (num10 / num11, 1);
					}
					// On the player side each of the six poison kinds at or above its maximum
					// costs exactly one health. The enemy loop below subtracts poison /
					// max(MaxPoison, 1) instead.
					for (int j = 0; j < 6; j++) {
						int num12 = ActorMenu.instance.Poison (num6, j, true);
						if (num12 > 0) {
							int num13 = ActorMenu.instance.MaxPoison (num6, j);
							if (num12 >= num13) {
								num7--;
							}
						}
					}
					// Heals and poison removals counted during battle are applied here. The player
					// side also records a rated entry for each and scales the amount by
					// defBaseDetackScore / attackMaxPower, which the enemy side does not.
					int num14 = actorDoHealSize [num6];
					if (num14 > 0) {
						AddBattleRated (501);
						DoHeal (true, int.Parse (DateFile.instance.GetActorDate (num6, 23, true)) * num14 * defBaseDetackScore / attackMaxPower);
					}
					int num15 = actorDoRemovePoisonSize [num6];
					if (num15 > 0) {
						AddBattleRated (502);
						DoRemovePoison (true, int.Parse (DateFile.instance.GetActorDate (num6, 1110, true)) * num15 * defBaseDetackScore / attackMaxPower);
					}
					UpdateActorInjurys (num6, num7);
				}
			}
			num5 += DateFile.instance.enemyBattlerIdDate.Count;
			for (int k = 0; k < DateFile.instance.enemyBattlerIdDate.Count; k++) {
				int num16 = DateFile.instance.enemyBattlerIdDate [k];
				if (num16 > 0) {
					int num17 = ActorMenu.instance.Health (num16);
					int num18 = ActorMenu.instance.Hp (num16, true);
					int num19 = ActorMenu.instance.MaxHp (num16) * StartBattle.instance.battleLoseTyp / attackMaxPower;
					if (num18 >= num19) {
						num17 -= Mathf.Max (num18 / num19, 1);
					}
					int num20 = ActorMenu.instance.Sp (num16, true);
					int num21 = ActorMenu.instance.MaxSp (num16) * StartBattle.instance.battleLoseTyp / attackMaxPower;
					if (num20 >= num21) {
						num17 -= Mathf.Max (num20 / num21, 1);
					}
					for (int l = 0; l < 6; l++) {
						int num22 = ActorMenu.instance.Poison (num16, l, true);
						if (num22 > 0) {
							int num23 = ActorMenu.instance.MaxPoison (num16, l);
							if (num22 >= num23) {
								// Example: poison 90 against a maximum of 30 costs this enemy 3
								// health.
								num17 -= num22 / Mathf.Max (num23, 1);
							}
						}
					}
					int num24 = enemyDoHealSize [num16];
					if (num24 > 0) {
						DoHeal (false, int.Parse (DateFile.instance.GetActorDate (num16, 23, true)) * num24);
					}
					int num25 = enemyDoRemovePoisonSize [num16];
					if (num25 > 0) {
						DoRemovePoison (false, int.Parse (DateFile.instance.GetActorDate (num16, 1110, true)) * num25);
					}
					UpdateActorInjurys (num16, num17);
				}
			}
		}
		
		// Both lists are reset before the outcome branch. The loot loop skips every enemy present
		// in joinEnemy, and battleBooty collects only the items taken in this call.
		joinEnemy = new List<int> ();
		
		battleBooty = new List<int[]> ();
		// Delay before the audio stops and the end window opens: 3 seconds normally, 2 after
		// either side ran. It grows by damageTextDestroyTime when loot icons are shown.
		float num26 = 3f;
		if (actorRun == 1) //玩家逃跑
		{
			battleEndTyp = 2;
			int num27 = int.Parse (DateFile.instance.enemyTeamDate [StartBattle.instance.enemyTeamId] [5]);
			if (num27 != 0) {
				AddBattleRated (num27);
			}
			ClearAllAnimation (true);
			PlayAnimation (3, "C_004", false, true);
			actor.transform.DOLocalMoveX (-1800f, 1.2f, false).SetDelay (moveTime);
			num26 = 2f;
		} else if (actorRun == 2)
        {//敌人逃跑
			AddWinBattleRated (num4, num5);
			ClearAllAnimation ();
			PlayAnimation (3, "C_004");
			enemy.transform.DOLocalMoveX (1800f, 1.2f, false).SetDelay (moveTime);
			num26 = 2f;
		} 
		else if (actorWin)
        {//角色胜利
			// The team column at index maxDoOtherTime marks a special team. Beating it records
			// rated entry 602 and sets a value in xxPointValue, keyed by the main enemy's field
			// 997, to 2 or 4 depending on the world XX level.
			if (int.Parse (DateFile.instance.enemyTeamDate [StartBattle.instance.enemyTeamId] [maxDoOtherTime]) == 1)
            {
				AddBattleRated (602);
				DateFile.instance.xxPointValue [int.Parse (DateFile.instance.GetActorDate (mianEnemyId, 997, false))] [1] = ((DateFile.instance.GetWorldXXLevel (false) < 6) ? 2 : 4);
			}
			// A positive team column 17 awards score 102 when the player's field 901 does not
			// exceed it.
			int num28 = int.Parse (DateFile.instance.enemyTeamDate [StartBattle.instance.enemyTeamId] [17]);
			if (num28 > 0 && int.Parse (DateFile.instance.GetActorDate (num, 901, false)) <= num28) {
				DateFile.instance.AddActorScore (102, attackMaxPower);
			}
			if (StartBattle.instance.battleTyp == 0)
            {
				EnemyJoin ();
				int num29 = int.Parse (DateFile.instance.enemyTeamDate [StartBattle.instance.enemyTeamId] [3]);
				if (num29 > 0) {
					int num30 = int.Parse (DateFile.instance.GetActorDate (num, 311, false));
					// Loot factor starts at attackMaxPower, plus field 92 of the item in player
					// slot 311 if any.
					int num31 = ((num30 <= 0) ? attackMaxPower : (attackMaxPower + int.Parse (DateFile.instance.GetItemDate (num30, 92, true))));
					for (int m = 0; m < 3; m++) {
						int num32 = int.Parse (DateFile.instance.GetActorDate (num, 308 + m, false));
						if (num32 > 0) {
							num31 += int.Parse (DateFile.instance.GetItemDate (num32, 92, true));
						}
					}
					// Luck and the story buff/debuff pair at key -3 also shift the loot factor,
					// and nothing keeps the total positive.
					num31 += actorLuck;
					num31 += DateFile.instance.storyBuffs [-3] - DateFile.instance.storyDebuffs [-3];
					for (int n = 0; n < DateFile.instance.enemyBattlerIdDate.Count; n++) {
						int num33 = DateFile.instance.enemyBattlerIdDate [n];
						if (joinEnemy.Contains (num33)) {
							continue;
						}
						// The main enemy rolls at full weight, attackMaxPower, and other enemies
						// at the weight defBaseDetackScore.
						int num34 = ((num33 != mianEnemyId) ? defBaseDetackScore : attackMaxPower);
						List<int> list = new List<int> ();
						for (int num35 = 0; num35 < 12; num35++) {
							int num36 = int.Parse (DateFile.instance.GetActorDate (num33, 301 + num35, false));
							if (num36 > 0 && int.Parse (DateFile.instance.GetItemDate (num36, 3, true)) == 1) {
								// Drop chance is the item's field 997 scaled twice, first by the
								// loot factor and then by team column 3, each over attackMaxPower.
								// The roll then applies the enemy weight.
								int num37 = int.Parse (DateFile.instance.GetItemDate (num36, 997, true)) * num31 / attackMaxPower * num29 / attackMaxPower;
								// Each of the enemy's twelve slots from 301 is rolled separately,
								// and only items whose field 3 is 1 take part.
								if (UnityEngine.Random.Range (0, attackMaxPower) < num37 * num34 / attackMaxPower) {
									list.Add (num36);
								}
							}
						}
						if (list.Count > 0) {
							// From all equipped items that passed their roll, one at random is
							// transferred as a single item.
							int num38 = list [UnityEngine.Random.Range (0, list.Count)];
							DateFile.instance.ChangeTwoActorItem (num33, num, num38, 1);
							battleBooty.Add (new int[] { num38, 1 });
						}
						Dictionary<int, int> dictionary = new Dictionary<int, int> ();
						List<int> list2 = new List<int> (DateFile.instance.actorItemsDate [num33].Keys);
						for (int num39 = 0; num39 < list2.Count; num39++) {
							int num40 = list2 [num39];
							if (num40 > 0 && int.Parse (DateFile.instance.GetItemDate (num40, 3, true)) == 1) {
								int num41 = int.Parse (DateFile.instance.GetItemDate (num40, 997, true)) * num31 / attackMaxPower * num29 / attackMaxPower;
								if (UnityEngine.Random.Range (0, attackMaxPower) < num41 * num34 / attackMaxPower) {
									int itemNumber = DateFile.instance.GetItemNumber (num33, num40);
									// Amount taken is random between a fifth of the stack and the
									// whole stack, kept in 1..stack. A stack of 10 gives 2 to 10,
									// a stack of 3 gives 0 to 3 clamped to 1 to 3.
									dictionary.Add (num40, Mathf.Clamp (UnityEngine.Random.Range (itemNumber / 5, itemNumber + 1), 1, itemNumber));
								}
							}
						}
						if (dictionary.Count > 0) {
							List<int> list3 = new List<int> (dictionary.Keys);
							// At most three inventory picks. Pick k succeeds with chance
							// (attackMaxPower - 20k) / attackMaxPower, and a picked item is
							// removed from the list so it cannot repeat.
							int num42 = Mathf.Min (3, list3.Count);
							for (int num43 = 0; num43 < num42; num43++) {
								// A failed roll does not shrink the list, so later picks can still
								// succeed.
								if (UnityEngine.Random.Range (0, attackMaxPower) < attackMaxPower - num43 * 20) {
									int index = UnityEngine.Random.Range (0, list3.Count);
									int num44 = list3 [index];
									int num45 = dictionary [num44];
									list3.Remove (list3 [index]);
									DateFile.instance.ChangeTwoActorItem (num33, num, num44, num45);
									battleBooty.Add (new int[]
									{
										num44,
										num45
									});
								}
							}
						}
						// Enemies with negative ids lose all equipment and every remaining item
						// after looting.
						if (num33 < 0) {
							for (int num46 = 0; num46 < 12; num46++) {
								DateFile.instance.SetActorEquip (num33, 301 + num46, 0);
							}
							List<int> list4 = new List<int> (DateFile.instance.actorItemsDate [num33].Keys);
							for (int num47 = 0; num47 < list4.Count; num47++) {
								int num48 = list4 [num47];
								DateFile.instance.LoseItem (num33, num48, DateFile.instance.actorItemsDate [num33] [num48], true, true);
							}
						}
					}
					if (int.Parse (DateFile.instance.enemyTeamDate [StartBattle.instance.enemyTeamId] [maxDoOtherTime]) == 1) {
						// The special team's reward item id is 20101 plus the main enemy's field
						// 997 minus 2001; for example, 2003 yields item 20103.
						int num49 = int.Parse (DateFile.instance.GetActorDate (mianEnemyId, 997, false)) - 2001;
						int item = DateFile.instance.GetItem (num, 20101 + num49, 1, true, -1, 0);
						battleBooty.Add (new int[]
						{
							item,
							1
						});
					}
					// The end delay grows once by the icon lifetime. Each icon gets a small random
					// offset up to 0.25 seconds, so the icons do not appear at the same instant.
					if (battleBooty.Count > 0) {
						num26 += damageTextDestroyTime;
						for (int num50 = 0; num50 < battleBooty.Count; num50++) {
							base.StartCoroutine (ShowBootyIcon (battleBooty [num50] [0], damageTextDestroyTime + UnityEngine.Random.Range (0f, 0.25f), num26 + 1f));
						}
					}
				}
			}
			AddWinBattleRated (num4, num5);
			ClearAllAnimation ();
			PlayAnimation (3, "C_005");
		} 
		else  //角色失败
        {
			battleEndTyp = 1;
			AddBattleRated (0);
			ClearAllAnimation (true);
			PlayAnimation (3, "C_005", false, true);
		}
		int num51 = 0;
		int num52 = 0;
		int num53 = 0;
		bool flag = false;
		// Key list copied so the rated dictionary can be read while looping over it.
		List<int> list5 = new List<int> (battleRated.Keys);
		for (int num54 = 0; num54 < list5.Count; num54++)
        {
			int num55 = list5 [num54];
			// Only entries with value 1 add experience (column 1), study value (column 4) and book
			// progress (column 7).
			if (battleRated [num55] == 1)
            {
				num51 += int.Parse (DateFile.instance.battleRatedDate [num55] [1]);
				num52 += int.Parse (DateFile.instance.battleRatedDate [num55] [4]);
				num53 += int.Parse (DateFile.instance.battleRatedDate [num55] [7]);
				// Fame and prestige are counted only when the current part's map column 101 is
				// non-zero.
				if (int.Parse (DateFile.instance.partWorldMapDate [DateFile.instance.mianPartId] [101]) != 0)
                {
					int num56 = int.Parse (DateFile.instance.battleRatedDate [num55] [2]);
					if (num56 != 0)
                    {
						DateFile.instance.SetActorFameList (num, num56, 1);
					}
					// Fame grows with the square of the enemy level: level 4 with column 6 equal
					// to 2 gives 32, plus defBaseDefScore.
					int num57 = num2 * num2 * int.Parse (DateFile.instance.battleRatedDate [num55] [6]);
					if (num57 > 0)
                    {
						getFame += defBaseDefScore + num57;
					}
					int num58 = int.Parse (DateFile.instance.battleRatedDate [num55] [3]);
					// A non-negative column 3 is added as it stands. A negative one is turned into
					// prestige by GetPrestinge with its absolute value and the enemy level.
					if (num58 >= 0)
						getPrestige += int.Parse (DateFile.instance.battleRatedDate [num55] [3]);
					else
						getPrestige += DateFile.instance.GetPrestinge (Mathf.Abs (num58), num2);
				}
			}
			
			// Column 5 is checked for every rated key, whatever its stored value, and one match
			// awards score 101 once.
			if (int.Parse (DateFile.instance.battleRatedDate [num55] [5]) == 1) {
				flag = true;
			}
		}
		if (flag) {
			DateFile.instance.AddActorScore (101, attackMaxPower);
		}
		// Experience is the battle's base experience times the summed column 1, floored at 0, over
		// attackMaxPower. The GongFa pool then receives it scaled by the story buff/debuff at key
		// -4, never below zero.
		getExperienceP = StartBattle.instance.battleGetExp * Mathf.Max (num51, 0) / attackMaxPower;
		DateFile.instance.gongFaExperienceP += getExperienceP * Mathf.Max (attackMaxPower + DateFile.instance.storyBuffs [-4] - DateFile.instance.storyDebuffs [-4], 0) / attackMaxPower;
		UIDate.instance.ChangeResource (DateFile.instance.MianActorID (), 6, getPrestige);
		if (getFame > 0) {
			// The full fame total goes to SetGangValue, and only afterwards is getFame divided by
			// defBaseDefScore.
			DateFile.instance.SetGangValue (DateFile.instance.mianWorldId, DateFile.instance.mianPartId, getFame);
			getFame /= defBaseDefScore;
		}
		if (getXXPoint > 0) {
			DateFile.instance.actorsDate [num] [901] = (int.Parse (DateFile.instance.GetActorDate (num, 901, false)) + getXXPoint).ToString ();
		}
		// Study value keeps the highest value reached, not a sum.
		if (num52 > DateFile.instance.addGongFaStudyValue) {
			DateFile.instance.addGongFaStudyValue = num52;
		}
		// Book progress needs a win and positive progress. Each of player slots 308 to 310 holding
		// an item with field 31 equal to 17 advances its GongFa id in field 32 by one page.
		if (actorWin && num53 > 0)
        {
			bool flag2 = false;
			for (int num59 = 0; num59 < 3; num59++)
            {
				int num60 = int.Parse (DateFile.instance.GetActorDate (num, 308 + num59, false));
				int num61 = int.Parse (DateFile.instance.GetItemDate (num60, 31, true));
				// The pages array for a GongFa is created on first use with defBaseDefScore
				// entries, all zero.
				if (num60 > 0 && num61 == 17)
                {
					int num62 = int.Parse (DateFile.instance.GetItemDate (num60, 32, true));
					if (!DateFile.instance.gongFaBookPages.ContainsKey (num62))
                    {
						DateFile.instance.gongFaBookPages.Add (num62, new int[defBaseDefScore]);
					}
					for (int num63 = 0; num63 < DateFile.instance.gongFaBookPages [num62].Length; num63++)
                    {
						int num64 = DateFile.instance.gongFaBookPages [num62] [num63];
						// Page value 1 means done and values at or below -100 are skipped. The
						// first page outside these is worked on, and the loop breaks after it
						// whether or not progress was made.
						if (num64 != 1 && num64 > -100)
                        {
							bool flag3 = DateFile.instance.GetBookPage (num60) [num63] == 0;
							int num65 = int.Parse (DateFile.instance.GetItemDate (num60, 8, true));
							int gongFaBookAddValue = DateFile.instance.GetGongFaBookAddValue (num60, num62, num53, num63);
							// If the item's own page at this index is 0, progress is cut to a
							// twentieth.
							int num66 = (!flag3) ? gongFaBookAddValue : (gongFaBookAddValue / 20);
							if (num66 > 0)
                            {
								int num67 = int.Parse (DateFile.instance.GetItemDate (num60, 35, true));
								if (num67 != 0)
                                {
									ActorMenu.instance.ChangeMianQi (num, defBaseDetackScore * gongFaBookAddValue / attackMaxPower * num65, 5);
								}
								// Progress counts down toward -100. A page at -90 given 15 is
								// clamped to -100, then marked 1, the GongFa is learned and scores
								// 303 and possibly 304 and 305 are added.
								DateFile.instance.gongFaBookPages [num62] [num63] = Mathf.Max (num64 - num66, -100);
								// Reaching the floor completes the page; the learned GongFa uses
								// field 35 of the item as an extra argument.
								if (DateFile.instance.gongFaBookPages [num62] [num63] <= -100)
                                {
									DateFile.instance.gongFaBookPages [num62] [num63] = 1;
									DateFile.instance.ChangeActorGongFa (num, num62, 0, 0, num67);
									DateFile.instance.AddActorScore (303, num65 * attackMaxPower);
									if (DateFile.instance.GetGongFaLevel (num, num62) [0] >= attackMaxPower && DateFile.instance.GetGongFaFLevel (num, num62, false) >= defBaseDefScore)
                                    {
										DateFile.instance.AddActorScore (304, num65 * attackMaxPower);
									}
									if (flag3)
                                    {
										DateFile.instance.AddActorScore (305, num65 * attackMaxPower);
									}
								}
								flag2 = true;
							}
							// One page per item per battle: the break also runs when progress was
							// zero.
							break;
						}
					}
				}
			}
			if (flag2)
				AddBattleRated (701);
		}

		DateFile.instance.SystemAudioStop (num26);
		// Audio stops and the end window opens after the same delay, so loot icons and animations
		// finish first; the enemy level is passed along.
		base.StartCoroutine (BattleEndWindow (num26, num2));
	}
}
