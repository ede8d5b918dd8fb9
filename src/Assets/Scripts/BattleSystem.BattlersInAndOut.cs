/*
 * Moves a reserve team member into and out of combat beside the main fighter on either side, picks
 * which reserves step in, and applies a landed injury with its follow-on effects. BattlerIn tweens
 * the reserve into view, records it in otherActorIndex or otherEnemyIndex and the matching
 * InBattle flag, and settles on a weapon. BattlerOut reverses the tweens and clears the flag only
 * when the face tween ends. HelpBattlers returns reserve slot indices that won their rolls, and
 * SetRealDamage records the injury, shows it, and fires effects based on HP and SP ratios. Each
 * method mirrors the same logic for the actor and enemy sides on isActor.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// When def is true, the member enters as a defender and its wait timer restarts; otherwise
	/// AttackEffect plays. A weaponId of -1 asks the method to choose the weapon itself.
	/// </summary>
	private void BattlerIn(bool def, bool isActor, int index, int weaponId = -1)
	{
		if (isActor)
		{
			this.otherActorInBattle = true;
			this.otherActorIndex = index;
			if (def)
			{
				// HelpBattlers only calls in a healthy member once this timer reaches helpTime, so
				// zeroing it makes the member wait before it can help again.
				this.actorBattlerDefTime[index] = 0f;
				if (this.BattlerIsDead(isActor, index) || this.BattlerIsDanger(this.ActorId(isActor, true)))
				{
					this.ShowBattleState(5317, isActor);
				}
			}
			else
			{
				this.AttackEffect(isActor);
			}
			// The timings line up: the reserve starts sliding in at 0.6s and arrives at 0.9s,
			// which is when the DefEffect coroutine below is timed to run.
			this.actorActorFace[index].transform.DOLocalMoveX(-300f, 0.3f, false).SetEase(Ease.InOutBack);
			this.actor.transform.DOLocalMoveX(-150f, 0.2f, false).SetDelay(0.8f);
			this.ClearAllAnimation(isActor, true, -1);
			this.otherActor.transform.DOLocalMoveX(0f, 0.3f, false).SetDelay(0.6f);
			if (def)
			{
				base.StartCoroutine(this.DefEffect(0.9f, isActor));
			}
			// Reads fields 301 to 303 of the battler's data and keeps the positive ones. For
			// example, values "0", "12" and "5" give {12, 5}. Random.Range with int bounds
			// excludes the maximum, so each weapon has an even chance. If no field is positive,
			// the weapon is 0. A non-numeric field makes int.Parse throw.
			if (weaponId == -1)
			{
				int battlerId = DateFile.instance.actorBattlerIdDate[index];
				List<int> weaponIds = new List<int>();
				for (int i = 0; i < 3; i++)
				{
					int weapon = int.Parse(DateFile.instance.GetActorDate(battlerId, 301 + i, false));
					if (weapon > 0)
					{
						weaponIds.Add(weapon);
					}
				}
				weaponId = ((weaponIds.Count <= 0) ? 0 : weaponIds[UnityEngine.Random.Range(0, weaponIds.Count)]);
			}
			this.otherActorUseWeaponId = weaponId;
		}
		else
		{
			this.otherEnemyInBattle = true;
			this.otherEnemyIndex = index;
			if (def)
			{
				this.enemyBattlerDefTime[index] = 0f;
				if (this.BattlerIsDead(isActor, index) || this.BattlerIsDanger(this.ActorId(isActor, true)))
				{
					this.ShowBattleState(5317, isActor);
				}
			}
			else
			{
				this.AttackEffect(isActor);
			}
			this.enemyActorFace[index].transform.DOLocalMoveX(300f, 0.3f, false).SetEase(Ease.InOutBack);
			this.enemy.transform.DOLocalMoveX(150f, 0.2f, false).SetDelay(0.8f);
			this.ClearAllAnimation(isActor, true, -1);
			this.otherEnemy.transform.DOLocalMoveX(0f, 0.3f, false).SetDelay(0.6f);
			if (def)
			{
				base.StartCoroutine(this.DefEffect(0.9f, isActor));
			}
			if (weaponId == -1)
			{
				int battlerId = DateFile.instance.enemyBattlerIdDate[index];
				List<int> weaponIds = new List<int>();
				for (int j = 0; j < 3; j++)
				{
					int weapon = int.Parse(DateFile.instance.GetActorDate(battlerId, 301 + j, false));
					if (weapon > 0)
					{
						weaponIds.Add(weapon);
					}
				}
				weaponId = ((weaponIds.Count <= 0) ? 0 : weaponIds[UnityEngine.Random.Range(0, weaponIds.Count)]);
			}
			this.otherEnemyUseWeaponId = weaponId;
		}
		// The icons and the weapon image are refreshed for the same side after either branch,
		// using the weaponId that was passed in or picked above.
		int currentActorId = this.ActorId(isActor, true);
		this.UpdateDamagePartIcon(currentActorId);
		this.UpdateQiDamagePartIcon(currentActorId);
		this.UpdateWeaponImage(isActor, true, weaponId, false);
	}

	/// <summary>
	/// The index drops to -1 at once, so SetRealDamage routes damage back to slot 0 straight away.
	/// The InBattle flag stays true until the face tween completes, at about 0.6s (0.3s delay plus
	/// 0.3s). During that time HelpBattlers cannot call in another member.
	/// </summary>
	private void BattlerOut(bool isActor, int index)
	{
		if (isActor)
		{
			this.otherActorIndex = -1;
			// The distances are mirrored: -1800 for the actor side and +1800 for the enemy side
			// slide the reserve off opposite edges.
			this.otherActor.transform.DOLocalMoveX(-1800f, 0.3f, false);
			this.actor.transform.DOLocalMoveX(0f, 0.3f, false).SetDelay(0.2f);
			this.actorActorFace[index].transform.DOLocalMoveX(0f, 0.3f, false).SetDelay(0.3f).SetEase(Ease.InOutBack).OnComplete(delegate()
			{
				this.otherActorInBattle = false;
				this.ClearAllAnimation(isActor, true, -1);
			});
		}
		else
		{
			this.otherEnemyIndex = -1;
			this.otherEnemy.transform.DOLocalMoveX(1800f, 0.3f, false);
			this.enemy.transform.DOLocalMoveX(0f, 0.3f, false).SetDelay(0.2f);
			this.enemyActorFace[index].transform.DOLocalMoveX(0f, 0.3f, false).SetDelay(0.3f).SetEase(Ease.InOutBack).OnComplete(delegate()
			{
				this.otherEnemyInBattle = false;
				this.ClearAllAnimation(isActor, true, -1);
			});
		}
	}

	/// <summary>
	/// Scans slots from 1 upward, because slot 0 is the main fighter. Several members can be
	/// returned at once. The list is empty when the side is defending, already has a reserve in, or
	/// its main fighter is not in danger.
	/// </summary>
	private List<int> HelpBattlers(bool isActor, int level)
	{
		int mainActorId = this.ActorId(isActor, false);
		int helpTime = (!isActor) ? this.maxEnemyHelpTime : this.maxActorHelpTime;
		if (this.GetGongFaFEffect(5267, isActor, mainActorId, 0))
		{
			// Integer halving truncates, so a helpTime of 7 becomes 3.
			helpTime = helpTime * 50 / 100;
		}
		bool helpWhenDanger = this.GetGongFaFEffect(5317, isActor, mainActorId, 0);
		List<int> list = new List<int>();
		if (isActor)
		{
			if (this.actorIsDefing || this.otherActorInBattle || !this.BattlerIsDanger(this.ActorId(isActor, false)))
			{
				return list;
			}
			for (int i = 1; i < this.teamActors.Length; i++)
			{
				if (this.teamActors[i].activeSelf)
				{
					int battlerId = DateFile.instance.actorBattlerIdDate[i];
					// Members whose field 11 parses to 3 or less are never considered.
					if (int.Parse(DateFile.instance.GetActorDate(battlerId, 11, false)) <= 3)
					{
						continue;
					}
					int[] star = ActorMenu.instance.SetTeamActorStar(battlerId, 2);
					if (this.BattlerIsDead(isActor, i) || this.BattlerIsDanger(battlerId))
					{
						if (helpWhenDanger)
						{
							// Members that are dead or in danger join only when helpWhenDanger is
							// set. Their chance is 20, plus 2 times star[1] when star[0] is
							// positive, capped at 35. For example, star[1] = 10 gives 40, which is
							// capped to 35, meaning rolls 0 to 34 of 0 to 99 succeed.
							if (UnityEngine.Random.Range(0, 100) < Mathf.Min((star[0] <= 0) ? 20 : (20 + 2 * star[1]), 35))
							{
								list.Add(i);
							}
						}
					}
					else if (this.actorBattlerDefTime[i] >= (float)helpTime)
					{
						// Two independent rolls must both pass. For example, level 10 plus a
						// resource of 20 gives 30; speed 80 with star[1] = 1 gives a rate of 60
						// and a chance of 48. Together that is about 14%. Any chance of 100 or
						// more always passes.
						int helpChance = level + ActorMenu.instance.GetActorResources(battlerId)[3];
						int speedRate = (star[0] <= 0) ? 35 : (35 + 25 * star[1]);
						int speedChance = BattleVaule.instance.GetActionCdSpeed(isActor, battlerId) * speedRate / 100;
						if (UnityEngine.Random.Range(0, 100) < helpChance && UnityEngine.Random.Range(0, 100) < speedChance)
						{
							list.Add(i);
						}
					}
				}
			}
		}
		else
		{
			if (this.enemyIsDefing || this.otherEnemyInBattle || !this.BattlerIsDanger(this.ActorId(isActor, false)))
			{
				return list;
			}
			for (int j = 1; j < this.teamEnemys.Length; j++)
			{
				if (this.teamEnemys[j].activeSelf)
				{
					int battlerId = DateFile.instance.enemyBattlerIdDate[j];
					if (int.Parse(DateFile.instance.GetActorDate(battlerId, 11, false)) <= 3)
					{
						continue;
					}
					int[] star = ActorMenu.instance.SetTeamActorStar(battlerId, 2);
					if (this.BattlerIsDead(isActor, j) || this.BattlerIsDanger(battlerId))
					{
						if (helpWhenDanger)
						{
							if (UnityEngine.Random.Range(0, 100) < Mathf.Min((star[0] <= 0) ? 20 : (20 + 2 * star[1]), 35))
							{
								list.Add(j);
							}
						}
					}
					else if (this.enemyBattlerDefTime[j] >= (float)helpTime)
					{
						int helpChance = level + ActorMenu.instance.GetActorResources(battlerId)[3];
						int speedRate = (star[0] <= 0) ? 35 : (35 + 25 * star[1]);
						int speedChance = BattleVaule.instance.GetActionCdSpeed(isActor, battlerId) * speedRate / 100;
						if (UnityEngine.Random.Range(0, 100) < helpChance && UnityEngine.Random.Range(0, 100) < speedChance)
						{
							list.Add(j);
						}
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The injury is recorded before the damage is computed. The damage is field damageTyp+1 times
	/// injuryPower divided by 100, with a minimum of 1. For example, 50 × 30 / 100 = 15, while 2 ×
	/// 30 / 100 = 0 is raised to 1.
	/// </summary>
	private void SetRealDamage(bool isActor, int damageTyp, int injuryId, int injuryPower, int actorId, float damageMassageSize, bool getWin = false)
	{
		this.AddBattleInjury(isActor, actorId, injuryId, injuryPower);
		int damage = Mathf.Max(1, int.Parse(DateFile.instance.injuryDate[injuryId][damageTyp + 1]) * injuryPower / 100);
		if (DateFile.instance.showDamage)
		{
			base.StartCoroutine(this.UpdateDamageText(isActor, int.Parse(DateFile.instance.injuryDate[injuryId][98]) + 1, DateFile.instance.SetColoer((damageTyp == 0) ? 20010 : 20007, damage.ToString(), false), damageMassageSize, true));
		}
		else
		{
			// In percent mode the text shows injuryPower divided by 10, rounded up, so a power of
			// 25 displays as "3%".
			base.StartCoroutine(this.UpdateDamageText(isActor, int.Parse(DateFile.instance.injuryDate[injuryId][98]) + 1, DateFile.instance.SetColoer((damageTyp == 0) ? 20010 : 20007, Mathf.CeilToInt((float)injuryPower / 10f) + "%", false), damageMassageSize, true));
		}
		// The damage is passed on as a share of MaxSp when damageTyp is nonzero, and of MaxHp when
		// it is 0. For example, 15 damage against a MaxHp of 300 gives 5.
		this.AI_SetDamage(isActor, damageTyp, injuryPower, damage * 100 / ((damageTyp != 0) ? ActorMenu.instance.MaxSp(actorId) : ActorMenu.instance.MaxHp(actorId)));
		// The damage belongs to the reserve if one is in; otherwise it belongs to slot 0. Only
		// slot 0 runs the threshold effects below.
		int battlerIndex = (!isActor) ? ((this.otherEnemyIndex == -1) ? 0 : this.otherEnemyIndex) : ((this.otherActorIndex == -1) ? 0 : this.otherActorIndex);
		if (battlerIndex == 0)
		{
			// Each ratio is scaled by battleLoseTyp. For example, Hp 600, battleLoseTyp 100 and
			// MaxHp 1000 give 60, which skips the first branch and enters the 50 branch.
			int hpRate = ActorMenu.instance.Hp(actorId, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxHp(actorId);
			int spRate = ActorMenu.instance.Sp(actorId, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxSp(actorId);
			if (hpRate >= 100 || spRate >= 100)
			{
				int healSp = (!isActor) ? this.enemyGongFaSp[actorId][3] : this.actorGongFaSp[actorId][3];
				// Requires at least 9 points in SP slot 3. It spends exactly 9 and runs one heal
				// per point.
				if (healSp >= 9 && this.GetGongFaFEffect(279, isActor, actorId, 0))
				{
					this.ChangeActorSp(isActor, 3, -9);
					for (int i = 0; i < 9; i++)
					{
						this.GongFaFHeal(isActor, actorId, -1, -1, -1);
					}
				}
				// Picks a random active, living teammate. Both injury sets are copied into
				// dictionaries before any AddBattleInjury runs, so each fighter receives only the
				// other's earlier injuries and none that were just transferred.
				if (this.GetGongFaFEffect(319, isActor, actorId, 0))
				{
					List<int> list = new List<int>();
					if (isActor)
					{
						for (int j = 1; j < this.teamActors.Length; j++)
						{
							if (this.teamActors[j].activeSelf && !this.BattlerIsDead(isActor, j))
							{
								list.Add(j);
							}
						}
					}
					else
					{
						for (int k = 1; k < this.teamEnemys.Length; k++)
						{
							if (this.teamEnemys[k].activeSelf && !this.BattlerIsDead(isActor, k))
							{
								list.Add(k);
							}
						}
					}
					if (list.Count > 0)
					{
						int index = list[UnityEngine.Random.Range(0, list.Count)];
						int partnerId = (!isActor) ? DateFile.instance.enemyBattlerIdDate[index] : DateFile.instance.actorBattlerIdDate[index];
						Dictionary<int, int> actorInjurys = new Dictionary<int, int>();
						List<int> actorInjuryKeys = new List<int>(DateFile.instance.battleActorsInjurys[actorId].Keys);
						for (int l = 0; l < actorInjuryKeys.Count; l++)
						{
							int key = actorInjuryKeys[l];
							if (DateFile.instance.battleActorsInjurys[actorId][key][1] > 0)
							{
								actorInjurys.Add(key, DateFile.instance.battleActorsInjurys[actorId][key][1]);
								this.GongFaFHeal(isActor, actorId, -1, key, -1);
							}
						}
						Dictionary<int, int> partnerInjurys = new Dictionary<int, int>();
						List<int> partnerInjuryKeys = new List<int>(DateFile.instance.battleActorsInjurys[partnerId].Keys);
						for (int m = 0; m < partnerInjuryKeys.Count; m++)
						{
							int key2 = partnerInjuryKeys[m];
							if (DateFile.instance.battleActorsInjurys[partnerId][key2][1] > 0)
							{
								partnerInjurys.Add(key2, DateFile.instance.battleActorsInjurys[partnerId][key2][1]);
								this.GongFaFHeal(isActor, partnerId, -1, key2, -1);
							}
						}
						List<int> movedActorKeys = new List<int>(actorInjurys.Keys);
						for (int n = 0; n < movedActorKeys.Count; n++)
						{
							int key3 = movedActorKeys[n];
							this.AddBattleInjury(isActor, partnerId, key3, actorInjurys[key3]);
						}
						// This refreshes the partner's bar. The fighter's own bar is refreshed by
						// the final call, because battlerIndex is 0 here.
						this.UpdateActorHpSpBar(index, isActor, false, false);
						List<int> movedPartnerKeys = new List<int>(partnerInjurys.Keys);
						for (int p = 0; p < movedPartnerKeys.Count; p++)
						{
							int key4 = movedPartnerKeys[p];
							this.AddBattleInjury(isActor, actorId, key4, partnerInjurys[key4]);
						}
						// The sums are read before ChangeActorSp alters the arrays. For example,
						// slots 2, 3 and 1 are emptied and slot 0 gains 6.
						int totalSp = 0;
						if (isActor)
						{
							totalSp += this.actorGongFaSp[actorId][1];
							totalSp += this.actorGongFaSp[actorId][2];
							totalSp += this.actorGongFaSp[actorId][3];
							this.ChangeActorSp(isActor, 1, -this.actorGongFaSp[actorId][1]);
							this.ChangeActorSp(isActor, 2, -this.actorGongFaSp[actorId][2]);
							this.ChangeActorSp(isActor, 3, -this.actorGongFaSp[actorId][3]);
						}
						else
						{
							totalSp += this.enemyGongFaSp[actorId][1];
							totalSp += this.enemyGongFaSp[actorId][2];
							totalSp += this.enemyGongFaSp[actorId][3];
							this.ChangeActorSp(isActor, 1, -this.enemyGongFaSp[actorId][1]);
							this.ChangeActorSp(isActor, 2, -this.enemyGongFaSp[actorId][2]);
							this.ChangeActorSp(isActor, 3, -this.enemyGongFaSp[actorId][3]);
						}
						this.ChangeActorSp(isActor, 0, totalSp);
						this.ShowBattleState(319, isActor);
					}
				}
				// Moves one point from each nonempty slot among 1 to 3 into slot 0. For example,
				// slots 2, 0 and 4 yield 2.
				if (this.GetGongFaFEffect(5319, isActor, actorId, 0))
				{
					int gainedSp = 0;
					if (isActor)
					{
						if (this.actorGongFaSp[actorId][1] > 0)
						{
							gainedSp++;
							this.ChangeActorSp(isActor, 1, -1);
						}
						if (this.actorGongFaSp[actorId][2] > 0)
						{
							gainedSp++;
							this.ChangeActorSp(isActor, 2, -1);
						}
						if (this.actorGongFaSp[actorId][3] > 0)
						{
							gainedSp++;
							this.ChangeActorSp(isActor, 3, -1);
						}
					}
					else
					{
						if (this.enemyGongFaSp[actorId][1] > 0)
						{
							gainedSp++;
							this.ChangeActorSp(isActor, 1, -1);
						}
						if (this.enemyGongFaSp[actorId][2] > 0)
						{
							gainedSp++;
							this.ChangeActorSp(isActor, 2, -1);
						}
						if (this.enemyGongFaSp[actorId][3] > 0)
						{
							gainedSp++;
							this.ChangeActorSp(isActor, 3, -1);
						}
					}
					this.ChangeActorSp(isActor, 0, gainedSp);
				}
			}
			else if ((double)hpRate >= 50.0 || (double)spRate >= 50.0)
			{
				int healSp = (!isActor) ? this.enemyGongFaSp[actorId][3] : this.actorGongFaSp[actorId][3];
				if (healSp >= 1 && this.GetGongFaFEffect(5279, isActor, actorId, 0))
				{
					this.ChangeActorSp(isActor, 3, -1);
					this.GongFaFHeal(isActor, actorId, -1, -1, -1);
				}
			}
		}
		// getWin is forwarded only here, after every effect has changed the HP and SP values.
		this.UpdateActorHpSpBar(battlerIndex, isActor, getWin, false);
	}
}
