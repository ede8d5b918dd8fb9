/*
 * Sets up and refreshes the enemy side of a battle and runs the per-step loops for both sides, as
 * part of the BattleSystem class. GetEnemy resets the enemy's timers, costs and defence state. On
 * a new battle it first seeds per-battler tables for every id in
 * DateFile.instance.enemyBattlerIdDate, then fills the UI and gongfa and weapon data through
 * SetEnemyDate, GetEnemyGongFa and GetEnemyWeapon. MianActorBattleLoop and MianEnemyBattleLoop
 * each advance one step: they start a queued gongfa, advance one in progress, or run the AI,
 * attack, cooldown and move updates. HP/SP bar refreshes lead into the win checks and enemy
 * switching, while the sp and dp helpers keep their counters at zero or above and redraw them
 * after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// Callers here pass slots 3 to 5; for those the item id is read from the player battler's
	/// field 298 + index. The break mark shows only when the item has a positive maximum (field
	/// 902) and its current value (field 901) is zero or less. For example, max 100 and current 0
	/// shows it, while any item with max 0 keeps it hidden.
	/// </summary>
	private void UpdateWeaponHp(int index)
	{
		int itemId = (index >= 3) ? int.Parse(DateFile.instance.GetActorDate(ActorId(true, false), 298 + index, false)) : index;
		int itemHp = int.Parse(DateFile.instance.GetItemDate(itemId, 901, true));
		int itemMaxHp = int.Parse(DateFile.instance.GetItemDate(itemId, 902, true));
		if (itemMaxHp > 0)
		{
			weaponBreakImage[index - 3].gameObject.SetActive(itemHp <= 0);
			return;
		}
		weaponBreakImage[index - 3].gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears all six toggles, refreshes the icon and break mark of slots 3 to 5, and selects the
	/// first of those slots that holds an item. For example, if slot 3 is empty and slot 4 is
	/// filled, weaponIndex becomes 4; with all three empty it falls back to slot 0.
	/// </summary>
	private void GetActorWeapon()
	{
		int weaponIndex = 0;
		bool noWeapon = true;
		for (int i = 0; i < 3; i++)
		{
			actorWeapons[i].isOn = false;
		}
		for (int j = 3; j < 6; j++)
		{
			actorWeapons[j].isOn = false;
			int itemId = int.Parse(DateFile.instance.GetActorDate(ActorId(true, false), 298 + j, false));
			UpdateWeaponHp(j);
			// An empty slot (item id 0 or below) shows sprite 0 instead of reading field 98 of an
			// item.
			actorWeaponIcon[j].sprite = GetSprites.instance.itemSprites[(itemId > 0) ? int.Parse(DateFile.instance.GetItemDate(itemId, 98, true)) : 0];
			if (noWeapon && itemId > 0)
			{
				noWeapon = false;
				weaponIndex = j;
			}
		}
		if (noWeapon)
		{
			weaponIndex = 0;
		}
		// The toggle is set before ChangeWeapon so the UI already matches the weapon being
		// selected.
		actorWeapons[weaponIndex].isOn = true;
		ChangeWeapon(true, weaponIndex, false);
	}

	private void GetEnemy(bool newBattle)
	{
		// Animations are cleared and C_000 is played before any enemy state is reset, for both a
		// new battle and a switch.
		ClearAllAnimation(false, false, -1);
		PlayAnimation(0, "C_000", true, false, false);
		enemyUseWeaponIndex = 0;
		// Six cooldown and cost entries, one per weapon slot index 0 to 5.
		enemyWeaponCd = new float[6];
		enemyWeaponCost = new int[6];
		if (newBattle)
		{
			// Team action state is seeded only for a new battle, with five slots each starting at
			// a cooldown of 20000.
			teamEnemyActionTyp = new int[5];
			teamEnemyActionCd = new float[]
			{
				20000f,
				20000f,
				20000f,
				20000f,
				20000f
			};
			enemyMagic = 0f;
			enemyStrength = 0f;
			enemyMagicBar.fillAmount = 0f;
			enemyStrengthBar.fillAmount = 0f;
			// startPower is 30 higher when battleFirst is false, plus column 3 of the battle type
			// row. The products are integer divisions before the float cast: with maxMagic 9000,
			// startPower 45 and attackMaxPower 100, magic starts at 4050.
			int startPower = (battleFirst ? 0 : 30) + int.Parse(DateFile.instance.battleTypDate[StartBattle.instance.useFirstTyp][3]);
			UpdateMagic(false, (float)(maxMagic * startPower / attackMaxPower));
			UpdateStrength(false, (float)(maxStrength * startPower / attackMaxPower));
			// The first battler in the list is recorded as mianEnemyId, which later decides the
			// boss icon and the end-of-battle checks.
			mianEnemyId = DateFile.instance.enemyBattlerIdDate[0];
			for (int i = 0; i < DateFile.instance.enemyBattlerIdDate.Count; i++)
			{
				int battlerId = DateFile.instance.enemyBattlerIdDate[i];
				// Dictionary.Add throws if the id already has an entry, so these tables must not
				// yet hold any of these battlers when a new battle starts.
				enemyGongFaSp.Add(battlerId, new int[]
				{
					DateFile.instance.GetMaxGongFaSp(battlerId, 0, true),
					DateFile.instance.GetMaxGongFaSp(battlerId, 1, true),
					DateFile.instance.GetMaxGongFaSp(battlerId, 2, true),
					DateFile.instance.GetMaxGongFaSp(battlerId, 3, true),
					0
				});
				DateFile.instance.battlerStates.Add(battlerId, new Dictionary<int, Dictionary<int, int>>());
				Dictionary<int, int> states0 = new Dictionary<int, int>();
				Dictionary<int, int> states1 = new Dictionary<int, int>();
				Dictionary<int, int> states2 = new Dictionary<int, int>();
				DateFile.instance.battlerStates[battlerId].Add(0, states0);
				DateFile.instance.battlerStates[battlerId].Add(1, states1);
				DateFile.instance.battlerStates[battlerId].Add(2, states2);
				// Only the first battler gets the state from enemyUseItemId, added at full power
				// attackMaxPower.
				if (i == 0 && StartBattle.instance.enemyUseItemId > 0)
				{
					AddBattleState(battlerId, 0, int.Parse(DateFile.instance.GetItemDate(StartBattle.instance.enemyUseItemId, 999, true)), attackMaxPower);
				}
				// Entry 0 is current dp and entry 1 is max dp. With maxDp 1000, defBaseDetackScore
				// 50 and attackMaxPower 100, current starts at 500; battle type 103 starts it from
				// minDamagePower instead.
				battlerDpValue.Add(battlerId, new int[2]);
				int maxDp = BattleVaule.instance.GetMaxDp(false, battlerId);
				battlerDpValue[battlerId][0] = ((StartBattle.instance.useFirstTyp == 103) ? (maxDp * minDamagePower / attackMaxPower) : (maxDp * defBaseDetackScore / attackMaxPower));
				battlerDpValue[battlerId][1] = maxDp;
				// Heal size is actor value 509 divided by attackMaxPower, clamped between a floor
				// and 3. The floor is 1 when field 23 is positive, otherwise 0. For example, value
				// 250 gives 2, while value 50 gives 0, which becomes 1 if field 23 is positive.
				enemyDoHealSize.Add(battlerId, Mathf.Clamp(DateFile.instance.GetActorValue(battlerId, 509, true) / attackMaxPower, (int.Parse(DateFile.instance.GetActorDate(battlerId, 23, true)) > 0) ? 1 : 0, 3));
				enemyDoRemovePoisonSize.Add(battlerId, Mathf.Clamp(DateFile.instance.GetActorValue(battlerId, 510, true) / attackMaxPower, (int.Parse(DateFile.instance.GetActorDate(battlerId, 1110, true)) > 0) ? 1 : 0, 3));
				// An enemyBorn of 0 or 1 caps both sizes at that value, so 0 switches healing and
				// poison removal off.
				if (DateFile.instance.enemyBorn <= 1)
				{
					enemyDoHealSize[battlerId] = Mathf.Min(enemyDoHealSize[battlerId], DateFile.instance.enemyBorn);
					enemyDoRemovePoisonSize[battlerId] = Mathf.Min(enemyDoRemovePoisonSize[battlerId], DateFile.instance.enemyBorn);
				}
				enemyDoRageSize.Add(battlerId, 1);
				// Keys are copied into a list before looping. battlerDamagePart is indexed here
				// rather than created, so it must already hold this battler.
				List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[battlerId].Keys);
				for (int j = 0; j < injuryIds.Count; j++)
				{
					int injuryId = injuryIds[j];
					// Each 200 points of the injury's first value is one damage step, and the part
					// index is capped at 7. Part damage only rises: an injury of 650 gives 3,
					// which replaces a stored 2, capped by GetMaxDamagePart.
					int damageSize = DateFile.instance.battleActorsInjurys[battlerId][injuryId][0] / 200;
					int partIndex = Mathf.Min(int.Parse(DateFile.instance.injuryDate[injuryId][3]), 7);
					if (damageSize > 0 && damageSize > battlerDamagePart[battlerId][partIndex])
					{
						battlerDamagePart[battlerId][partIndex] = Mathf.Min(damageSize, BattleVaule.instance.GetMaxDamagePart(battlerId));
					}
				}
			}
		}
		// Everything below applies to whichever enemy is currently in front, whether this is a new
		// battle or a switch.
		int enemyId = ActorId(false, false);
		UpdateXXPoint(enemyId);
		// Computed once per enemy id as [sum of the four max sp values, sum of item field 8 over
		// the nine equip slots, actor field 901]. The cached value is kept if the enemy returns
		// later.
		if (!enemyValue.ContainsKey(enemyId))
		{
			int gongFaSpTotal = DateFile.instance.GetMaxGongFaSp(enemyId, 0, false) + DateFile.instance.GetMaxGongFaSp(enemyId, 1, false) + DateFile.instance.GetMaxGongFaSp(enemyId, 2, false) + DateFile.instance.GetMaxGongFaSp(enemyId, 3, false);
			int[] equipSlots = new int[]
			{
				301,
				302,
				303,
				304,
				306,
				307,
				308,
				309,
				310
			};
			int itemValueTotal = 0;
			for (int k = 0; k < equipSlots.Length; k++)
			{
				int itemId = int.Parse(DateFile.instance.GetActorDate(enemyId, equipSlots[k], false));
				if (itemId > 0)
				{
					itemValueTotal += int.Parse(DateFile.instance.GetItemDate(itemId, 8, true));
				}
			}
			enemyValue.Add(enemyId, new int[]
			{
				gongFaSpTotal,
				itemValueTotal,
				int.Parse(DateFile.instance.GetActorDate(enemyId, 901, false))
			});
		}
		enemyQiLevelText.text = DateFile.instance.GetActorDate(enemyId, 901, false);
		for (int l = 0; l < enemyMaxSpText.Length; l++)
		{
			// Reads enemyGongFaSp for the front enemy, which exists only if that battler was
			// seeded in a new battle.
			enemyMaxSpText[l].text = enemyGongFaSp[enemyId][l].ToString();
		}
		enemyAttackTimeBar.fillAmount = 0f;
		enemyMoreTurn = 0;
		enemyUseGongFaId = 0;
		enemyUseGongFaTime = 0f;
		enemyNeedUseGongFa = 0;
		enemyNowUseingGongFa = 0;
		enemyMoveTime = 18000f;
		enemyMoveTimeBar.fillAmount = 0f;
		BattleVaule.instance.enemyMoveCosts.Clear();
		// The enemy starts with 2 move costs when battleFirst is set and 3 otherwise, each at full
		// power.
		int moveCostCount = battleFirst ? 2 : 3;
		for (int m = 0; m < moveCostCount; m++)
		{
			AddMoveCost(false, 0, attackMaxPower);
		}
		enemyAttackRangeText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
		enemyIsDefing = false;
		BattleVaule.instance.enemyDefGongFa[0] = 0;
		BattleVaule.instance.enemyDefGongFa[1] = 0;
		BattleVaule.instance.enemyDefGongFa[2] = 0;
		for (int n = 0; n < enemyDefGongFaBar.Length; n++)
		{
			enemyDefGongFaBar[n].fillAmount = 0.5f;
		}
		// The defence gongfa display is hidden by scaling it to zero, and its bars are reset to
		// half.
		enemyDefGongFa.transform.localScale = new Vector3(0f, 0f, 1f);
		enemyCostIndex = 0;
		enemyCostDiskIndex = 0;
		for (int iconIndex = 0; iconIndex < enemyCostIconBack.Length; iconIndex++)
		{
			enemyCostIconBack[iconIndex].eulerAngles = new Vector3(0f, 0f, 0f);
		}
		// The action cost list is cleared and its icons reset before the gongfa and weapon are
		// loaded.
		enemyActionCost.Clear();
		RestActionCostIcon(false);
		SetEnemyDate();
		GetEnemyGongFa();
		GetEnemyWeapon();
		// Cooldowns are zeroed after GetEnemyWeapon, so every slot begins at zero whatever the
		// weapon change left in them.
		for (int cdIndex = 0; cdIndex < enemyWeaponCd.Length; cdIndex++)
		{
			enemyWeaponCd[cdIndex] = 0f;
		}
		enemyDoOtherTyp = 0;
		enemyDoingOtherTyp = 0;
		enemyDoOtherTime = 0f;
		enemyDoOtherMaxTime = 0;
		enemyDoOtherPower = 0;
		UpdateDamagePartIcon(enemyId);
		UpdateQiDamagePartIcon(enemyId);
		UpdateDpBar(false, enemyId);
		UpdateActorGongFaSp(false);
		UpdateBattleStateIcon();
		UpdateMove(false, attackMaxPower);
	}

	/// <summary>
	/// Clears the old star icons, then fills each team slot that has a battler with face, name,
	/// stars, boss mark and bars, and hides slots past the battler count. Only slots above 0 are
	/// activated here, and only those get a team action cooldown refresh.
	/// </summary>
	private void SetEnemyDate()
	{
		RemoveEnemyStar();
		for (int i = 0; i < teamEnemys.Length; i++)
		{
			if (i < DateFile.instance.enemyBattlerIdDate.Count)
			{
				int enemyId = DateFile.instance.enemyBattlerIdDate[i];
				enemyActorFace[i].SetActorFace(enemyId, false);
				teamEnemyName[i].text = DateFile.instance.GetActorName(enemyId, false, false);
				// The first element picks the icon prefab (used minus one) and the second is how
				// many copies to add; a first element of 0 adds none.
				int[] attackStar = ActorMenu.instance.SetTeamActorStar(enemyId, 1);
				if (attackStar[0] > 0)
				{
					for (int j = 0; j < attackStar[1]; j++)
					{
						GameObject attackStarIcon = UnityEngine.Object.Instantiate<GameObject>(ActorMenu.instance.actorAttackFeatureStarIcons[attackStar[0] - 1], Vector3.zero, Quaternion.identity);
						attackStarIcon.transform.SetParent(teamEnemyAttackStarHolder[i], false);
					}
				}
				int[] defStar = ActorMenu.instance.SetTeamActorStar(enemyId, 2);
				if (defStar[0] > 0)
				{
					for (int k = 0; k < defStar[1]; k++)
					{
						GameObject defStarIcon = UnityEngine.Object.Instantiate<GameObject>(ActorMenu.instance.actorDefFeatureStarIcons[defStar[0] - 1], Vector3.zero, Quaternion.identity);
						defStarIcon.transform.SetParent(teamEnemyDefStarHolder[i], false);
					}
				}
				if (i > 0)
				{
					teamEnemys[i].SetActive(true);
					UpdateTeamEnemyActionCd(i, true);
				}
				teamEnemys[i].transform.Find("BossIcon").gameObject.SetActive(enemyId == mianEnemyId);
				// getWin is true, so the win and switch checks in UpdateActorHpSpBar also run
				// here, subject to their battleGo condition.
				UpdateActorHpSpBar(i, false, true, false);
			}
			else
			{
				teamEnemys[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Unity's Object.Destroy takes effect at the end of the frame, so childCount does not shrink
	/// while the loop walks the children by index.
	/// </summary>
	private void RemoveEnemyStar()
	{
		for (int i = 0; i < teamEnemyAttackStarHolder.Length; i++)
		{
			for (int j = 0; j < teamEnemyAttackStarHolder[i].childCount; j++)
			{
				UnityEngine.Object.Destroy(teamEnemyAttackStarHolder[i].GetChild(j).gameObject);
			}
		}
		for (int k = 0; k < teamEnemyDefStarHolder.Length; k++)
		{
			for (int l = 0; l < teamEnemyDefStarHolder[k].childCount; l++)
			{
				UnityEngine.Object.Destroy(teamEnemyDefStarHolder[k].GetChild(l).gameObject);
			}
		}
	}

	/// <summary>
	/// Rebuilds every enemy gongfa table from scratch for the front enemy by reading groups 1 to 4
	/// across nine slots. For attack, move and defence gongfa each entry is [level, F level, base
	/// score times defBaseDefScore plus gongFaDate column 14].
	/// </summary>
	private void GetEnemyGongFa()
	{
		enemyBugSize = 0;
		enemyGongFas = new Dictionary<int, int[]>();
		enemyAttackGongFas = new Dictionary<int, int[]>();
		enemyMoveGongFas = new Dictionary<int, int[]>();
		enemyDefGongFas = new Dictionary<int, int[]>();
		enemyOtherEffect = new List<int>();
		int enemyId = ActorId(false, false);
		Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(enemyId);
		for (int i = 0; i < 9; i++)
		{
			int attackGongFaId = actorEquipGongFa[1][i];
			int moveGongFaId = actorEquipGongFa[2][i];
			int defGongFaId = actorEquipGongFa[3][i];
			int otherGongFaId = actorEquipGongFa[4][i];
			if (attackGongFaId > 0)
			{
				int[] attackValue = new int[3];
				attackValue[0] = DateFile.instance.GetGongFaLevel(enemyId, attackGongFaId)[0];
				attackValue[1] = DateFile.instance.GetGongFaFLevel(enemyId, attackGongFaId, false);
				attackValue[2] = DateFile.instance.GetGongFaBaseScore(enemyId, attackGongFaId) * defBaseDefScore + int.Parse(DateFile.instance.gongFaDate[attackGongFaId][14]);
				enemyAttackGongFas.Add(attackGongFaId, attackValue);
				// The same array object goes into both dictionaries, so a change made through one
				// is seen through the other. Add throws if an id appears in more than one group or
				// slot.
				enemyGongFas.Add(attackGongFaId, attackValue);
				// enemyBugSize counts attack gongfa whose column 39 is positive; the count drives
				// the bug icon and ChangeBugSize.
				if (int.Parse(DateFile.instance.gongFaDate[attackGongFaId][39]) > 0)
				{
					enemyBugSize++;
				}
			}
			if (moveGongFaId > 0)
			{
				int[] moveValue = new int[]
				{
					DateFile.instance.GetGongFaLevel(enemyId, moveGongFaId)[0],
					DateFile.instance.GetGongFaFLevel(enemyId, moveGongFaId, false),
					DateFile.instance.GetGongFaBaseScore(enemyId, moveGongFaId) * defBaseDefScore + int.Parse(DateFile.instance.gongFaDate[moveGongFaId][14])
				};
				enemyMoveGongFas.Add(moveGongFaId, moveValue);
				enemyGongFas.Add(moveGongFaId, moveValue);
			}
			if (defGongFaId > 0)
			{
				int[] defValue = new int[]
				{
					DateFile.instance.GetGongFaLevel(enemyId, defGongFaId)[0],
					DateFile.instance.GetGongFaFLevel(enemyId, defGongFaId, false),
					DateFile.instance.GetGongFaBaseScore(enemyId, defGongFaId) * defBaseDefScore + int.Parse(DateFile.instance.gongFaDate[defGongFaId][14])
				};
				enemyDefGongFas.Add(defGongFaId, defValue);
				enemyGongFas.Add(defGongFaId, defValue);
			}
			// Group 4 gongfa add an effect only at F level 5 or more and an F type other than 2.
			// The column read is 103 + fTyp, so fTyp 1 reads column 104.
			if (otherGongFaId > 0 && DateFile.instance.GetGongFaFLevel(enemyId, otherGongFaId, false) >= 5)
			{
				int fTyp = DateFile.instance.GetGongFaFTyp(enemyId, otherGongFaId);
				if (fTyp != 2)
				{
					enemyOtherEffect.Add(int.Parse(DateFile.instance.gongFaDate[otherGongFaId][103 + fTyp]));
				}
			}
		}
		enemyBugIcon.SetActive(enemyBugSize > 0);
		ChangeBugSize(false, enemyBugSize);
	}

	/// <summary>
	/// Same first-filled-slot rule as GetActorWeapon, falling back to slot 0, but it sets no
	/// toggles or icons.
	/// </summary>
	private void GetEnemyWeapon()
	{
		int index = 0;
		bool noWeapon = true;
		for (int i = 3; i < 6; i++)
		{
			int itemId = int.Parse(DateFile.instance.GetActorDate(ActorId(false, false), 298 + i, false));
			if (noWeapon && itemId > 0)
			{
				noWeapon = false;
				index = i;
			}
		}
		if (noWeapon)
		{
			index = 0;
		}
		ChangeWeapon(false, index, false);
	}

	/// <summary>
	/// Does nothing once battleEnd is set. Rates divide by the maximum floored at 1 to avoid
	/// dividing by zero. When initialize is true the bars are set at once; otherwise DOTween fills
	/// them over 0.25 s.
	/// </summary>
	private void UpdateActorHpSpBar(int index, bool isActor, bool getWin, bool initialize = false)
	{
		if (battleEnd)
		{
			return;
		}
		if (isActor)
		{
			int actorId = DateFile.instance.actorBattlerIdDate[index];
			float hpRate = (float)ActorMenu.instance.Hp(actorId, true) / Mathf.Max(1f, (float)ActorMenu.instance.MaxHp(actorId));
			float spRate = (float)ActorMenu.instance.Sp(actorId, true) / Mathf.Max(1f, (float)ActorMenu.instance.MaxSp(actorId));
			if (initialize)
			{
				teamActorHpBar[index].fillAmount = hpRate;
				teamActorSpBar[index].fillAmount = spRate;
			}
			else
			{
				teamActorHpBar[index].DOFillAmount(hpRate, 0.25f);
				teamActorSpBar[index].DOFillAmount(spRate, 0.25f);
			}
		}
		else
		{
			int enemyId = DateFile.instance.enemyBattlerIdDate[index];
			float hpRate = (float)ActorMenu.instance.Hp(enemyId, true) / Mathf.Max(1f, (float)ActorMenu.instance.MaxHp(enemyId));
			float spRate = (float)ActorMenu.instance.Sp(enemyId, true) / Mathf.Max(1f, (float)ActorMenu.instance.MaxSp(enemyId));
			if (initialize)
			{
				teamEnemyHpBar[index].fillAmount = hpRate;
				teamEnemySpBar[index].fillAmount = spRate;
			}
			else
			{
				teamEnemyHpBar[index].DOFillAmount(hpRate, 0.25f);
				teamEnemySpBar[index].DOFillAmount(spRate, 0.25f);
			}
			// Runs only when the team row's column at index maxDoOtherTime is 1 and actor field 6
			// is 2. Each of three flags is set once, when HP or SP rate reaches 0.25, 0.5 or
			// baseBackSize, and each newly set flag adds one to getXXPoint.
			if (int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][maxDoOtherTime]) == 1 && int.Parse(DateFile.instance.GetActorDate(enemyId, 6, false)) == 2)
			{
				int xxPointId = int.Parse(DateFile.instance.GetActorDate(enemyId, 997, false));
				if (DateFile.instance.xxPointValue[xxPointId][0] == 0 && (hpRate >= 0.25f || spRate >= 0.25f))
				{
					DateFile.instance.xxPointValue[xxPointId][0] = 1;
					getXXPoint++;
				}
				if (DateFile.instance.xxPointValue[xxPointId][1] == 0 && (hpRate >= 0.5f || spRate >= 0.5f))
				{
					// The second flag stores 3 instead of 1 when GetWorldXXLevel is 6 or more.
					DateFile.instance.xxPointValue[xxPointId][1] = ((DateFile.instance.GetWorldXXLevel(false) >= 6) ? 3 : 1);
					getXXPoint++;
				}
				if (DateFile.instance.xxPointValue[xxPointId][2] == 0 && (hpRate >= baseBackSize || spRate >= baseBackSize))
				{
					DateFile.instance.xxPointValue[xxPointId][2] = 1;
					getXXPoint++;
				}
				UpdateXXPoint(enemyId);
			}
			if (getWin)
			{
				int nowEnemyId = ActorId(isActor, false);
				// Switching is considered only for slot 0, during battleGo, with a positive
				// changeEnemyObbs, more than one battler, and the front enemy in danger.
				if (index == 0 && battleGo && StartBattle.instance.changeEnemyObbs > 0 && DateFile.instance.enemyBattlerIdDate.Count > 1 && BattlerIsDanger(nowEnemyId))
				{
					// If the endangered front enemy is the boss and has lost, the battle ends at
					// once and no switch is picked.
					if (nowEnemyId == mianEnemyId && BattlerIsDead(isActor, 0))
					{
						BattleEnd(!isActor, 0);
						return;
					}
					List<int> canChangeIndexes = new List<int>();
					List<int> fastChangeIndexes = new List<int>();
					int mainEnemyIndex = 0;
					for (int i = 1; i < DateFile.instance.enemyBattlerIdDate.Count; i++)
					{
						int battlerId = DateFile.instance.enemyBattlerIdDate[i];
						if (battlerId == mianEnemyId)
						{
							mainEnemyIndex = i;
						}
						// Candidates are slots 1 and up with field 11 above 3 that are neither
						// lost nor in danger. Random.Range(int, int) excludes its maximum, so with
						// speed 20 and attackMaxPower 100 a candidate joins the fast list on 0 to
						// 39, a 40% chance.
						if (int.Parse(DateFile.instance.GetActorDate(battlerId, 11, false)) > 3 && !BattlerIsDead(isActor, i) && !BattlerIsDanger(battlerId))
						{
							canChangeIndexes.Add(i);
							float actionCdSpeed = BattleVaule.instance.GetActionCdSpeed(isActor, battlerId);
							if ((float)Random.Range(0, attackMaxPower) < actionCdSpeed * 2f)
							{
								fastChangeIndexes.Add(i);
							}
						}
					}
					// Fast candidates are preferred, then any candidate, then the boss's slot if
					// the front enemy is not the boss. Each choice sets changeEnemyIndex, which
					// MianEnemyBattleLoop acts on in its next step, and returns early so the later
					// checks and icon updates are skipped.
					if (fastChangeIndexes.Count > 0)
					{
						actorCanGetMoreTurn = false;
						changeEnemyIndex = fastChangeIndexes[Random.Range(0, fastChangeIndexes.Count)];
						return;
					}
					if (canChangeIndexes.Count > 0)
					{
						actorCanGetMoreTurn = false;
						changeEnemyIndex = canChangeIndexes[Random.Range(0, canChangeIndexes.Count)];
						return;
					}
					if (nowEnemyId != mianEnemyId)
					{
						actorCanGetMoreTurn = false;
						changeEnemyIndex = mainEnemyIndex;
						return;
					}
				}
			}
		}
		// For either side, a lost front battler ends the battle, with !isActor passed as the first
		// argument.
		if (getWin && index == 0 && battleGo && BattlerIsDead(isActor, 0))
		{
			BattleEnd(!isActor, 0);
			return;
		}
		// A battleDefAttack of 0 ends the battle with true as the first argument, whichever side
		// is refreshing.
		if (battleDefAttack == 0)
		{
			BattleEnd(true, 0);
			return;
		}
		SetAddAttackRange(isActor);
		UpdateXXStateIcon(isActor);
	}

	/// <summary>
	/// An inactive team slot counts as lost. Otherwise a battler loses when Hp or Sp reaches max
	/// times battleLoseTyp / attackMaxPower, computed in integers. With MaxHp 500, battleLoseTyp 60
	/// and attackMaxPower 100, an Hp of 300 counts as lost.
	/// </summary>
	private bool BattlerIsDead(bool isActor, int index)
	{
		bool hpLose = false;
		bool spLose = false;
		if (isActor)
		{
			if (!teamActors[index].activeSelf)
			{
				return true;
			}
			int actorId = DateFile.instance.actorBattlerIdDate[index];
			hpLose = (ActorMenu.instance.Hp(actorId, true) >= ActorMenu.instance.MaxHp(actorId) * StartBattle.instance.battleLoseTyp / attackMaxPower);
			spLose = (ActorMenu.instance.Sp(actorId, true) >= ActorMenu.instance.MaxSp(actorId) * StartBattle.instance.battleLoseTyp / attackMaxPower);
			// Effect 5319 cancels the loss while sp slots 1, 2 and 3 are all positive; slot 0 is
			// not checked. It also shows the state on every call that reaches it.
			if ((hpLose || spLose) && GetGongFaFEffect(5319, isActor, actorId, 0) && actorGongFaSp[actorId][1] > 0 && actorGongFaSp[actorId][2] > 0 && actorGongFaSp[actorId][3] > 0)
			{
				ShowBattleState(5319, isActor);
				return false;
			}
		}
		else
		{
			if (!teamEnemys[index].activeSelf)
			{
				return true;
			}
			int enemyId = DateFile.instance.enemyBattlerIdDate[index];
			hpLose = (ActorMenu.instance.Hp(enemyId, true) >= ActorMenu.instance.MaxHp(enemyId) * StartBattle.instance.battleLoseTyp / attackMaxPower);
			spLose = (ActorMenu.instance.Sp(enemyId, true) >= ActorMenu.instance.MaxSp(enemyId) * StartBattle.instance.battleLoseTyp / attackMaxPower);
			if ((hpLose || spLose) && GetGongFaFEffect(5319, isActor, enemyId, 0) && enemyGongFaSp[enemyId][1] > 0 && enemyGongFaSp[enemyId][2] > 0 && enemyGongFaSp[enemyId][3] > 0)
			{
				ShowBattleState(5319, isActor);
				return false;
			}
		}
		return hpLose || spLose;
	}

	/// <summary>
	/// Scales dp damage by range band: range 30 or less takes the full amount, up to
	/// defBaseDetackScore takes 65/attackMaxPower, and beyond that 35/attackMaxPower. With damage
	/// 200, range 50 and attackMaxPower 100 in the middle band, the result is 130, with integer
	/// truncation.
	/// </summary>
	private int GetDpDamage(int dpDamage)
	{
		int damage = dpDamage * ((this.battleRange <= 30) ? this.attackMaxPower : ((this.battleRange <= this.defBaseDetackScore) ? 65 : 35)) / this.attackMaxPower;
		return damage;
	}

	private void UpdateDpDamage(bool isActor, int dpDamage, int actorId)
	{
		int defEffectId = this.NowDefEffectId(isActor, actorId);
		if (defEffectId != 0)
		{
			if (defEffectId == 5242)
			{
				// Defence effect 5242 can cancel positive dp damage; negative damage still
				// restores dp.
				if (dpDamage > 0 && this.GetGongFaDefEffect(defEffectId, isActor, actorId, 0))
				{
					dpDamage = 0;
				}
			}
		}
		// hadDp is read before the change so effects 247 and 5247 fire only when dp goes from
		// positive to zero, not when it was already empty. The clamp keeps dp between 0 and its
		// stored max.
		bool hadDp = this.battlerDpValue[actorId][0] > 0;
		this.battlerDpValue[actorId][0] = Mathf.Clamp(this.battlerDpValue[actorId][0] - dpDamage, 0, this.battlerDpValue[actorId][1]);
		if (hadDp && this.battlerDpValue[actorId][0] <= 0)
		{
			if (this.GetGongFaFEffect(247, isActor, actorId, 0))
			{
				this.ShowBattleState(247, isActor);
			}
			if (this.GetGongFaFEffect(5247, isActor, actorId, 0))
			{
				this.ShowBattleState(5247, isActor);
			}
		}
		this.UpdateDpBar(isActor, actorId);
	}

	private void UpdateDpBar(bool isActor, int actorId)
	{
		// Only the battler currently in front on that side is drawn; dp changes to others just
		// update the table.
		if (actorId != this.ActorId(isActor, false))
		{
			return;
		}
		if (isActor)
		{
			this.actorDpIcon.SetActive(this.battlerDpValue[actorId][0] <= 0);
			this.actorDpBar.fillAmount = (float)this.battlerDpValue[actorId][0] / (float)this.battlerDpValue[actorId][1];
			return;
		}
		this.enemyDpIcon.SetActive(this.battlerDpValue[actorId][0] <= 0);
		this.enemyDpBar.fillAmount = (float)this.battlerDpValue[actorId][0] / (float)this.battlerDpValue[actorId][1];
	}

	/// <summary>
	/// Works through one priority per step. A queued gongfa starts with its full use time and the
	/// queue is cleared. A gongfa in progress advances. Otherwise any pending weapon change (-1
	/// means none) is applied once before other actions.
	/// </summary>
	private void MianActorBattleLoop()
	{
		this.UpdateBattlerTeamActionCd(true);
		if (this.actorNeedUseGongFa != 0)
		{
			this.actorUseGongFaId = this.actorNeedUseGongFa;
			this.actorUseGongFaMaxTime = BattleVaule.instance.GetGongFaMaxUseTime(this.actorUseGongFaId);
			this.actorUseGongFaTime = (float)this.actorUseGongFaMaxTime;
			this.actorNeedUseGongFa = 0;
			this.UseGongFaStart(true, this.actorUseGongFaId);
			return;
		}
		else if (this.actorUseGongFaId != 0)
		{
			this.UpdateGongFaUseTime(true);
		}
		else
		{
			if (this.actorNeedUseWeapon != -1)
			{
				this.ChangeWeapon(true, this.actorNeedUseWeapon, true);
				this.actorNeedUseWeapon = -1;
			}
			// A pending other action becomes the current one and starts C_006, taking the whole
			// step; an ongoing one advances with defence but skips the AI, attack and move
			// updates.
			if (this.actorDoOtherTyp > 0)
			{
				this.actorDoingOtherTyp = this.actorDoOtherTyp;
				this.actorDoOtherTyp = 0;
				this.PlayAnimation(0, "C_006", false, true, false);
				return;
			}
			if (this.actorDoingOtherTyp > 0)
			{
				this.UpdateActorDo(true);
				this.UpdateDefGongFaRund(true);
				return;
			}
			this.UpdatePlayerAI(true);
			this.UpdateDefGongFaRund(true);
			this.UpdateAttack(true);
			this.UpdateBattlerWeaponCd(true);
			// While defending, move advances at defBaseDetackScore instead of attackMaxPower,
			// magic and strength do not regenerate, and the return skips UpdateBattlerIn.
			if (this.actorIsDefing)
			{
				this.UpdateMove(true, (float)this.defBaseDetackScore);
				return;
			}
			this.UpdateBattlerMagicAndStrength(true, (float)this.attackMaxPower);
			this.UpdateMove(true, (float)this.attackMaxPower);
		}
		this.UpdateBattlerIn(true);
	}

	/// <summary>
	/// Mirrors MianActorBattleLoop but has no weapon queue. The whole step is skipped for team 2
	/// unless teachingOpening is 303, and a pending switch above 0 uses the whole step through
	/// ChangeEnemy.
	/// </summary>
	private void MianEnemyBattleLoop()
	{
		if (StartBattle.instance.enemyTeamId == 2 && DateFile.instance.teachingOpening != 303)
		{
			return;
		}
		if (this.changeEnemyIndex > 0)
		{
			this.ChangeEnemy(this.changeEnemyIndex);
			return;
		}
		this.UpdateBattlerTeamActionCd(false);
		if (this.enemyNeedUseGongFa != 0)
		{
			this.enemyUseGongFaId = this.enemyNeedUseGongFa;
			this.enemyUseGongFaMaxTime = BattleVaule.instance.GetGongFaMaxUseTime(this.enemyUseGongFaId);
			this.enemyUseGongFaTime = (float)this.enemyUseGongFaMaxTime;
			this.enemyNeedUseGongFa = 0;
			this.UseGongFaStart(false, this.enemyUseGongFaId);
			return;
		}
		else if (this.enemyUseGongFaId != 0)
		{
			this.UpdateGongFaUseTime(false);
		}
		else
		{
			if (this.enemyDoOtherTyp > 0)
			{
				this.enemyDoingOtherTyp = this.enemyDoOtherTyp;
				this.enemyDoOtherTyp = 0;
				this.PlayAnimation(0, "C_006", false, false, false);
				return;
			}
			if (this.enemyDoingOtherTyp > 0)
			{
				this.UpdateActorDo(false);
				this.UpdateDefGongFaRund(false);
				return;
			}
			this.UpdateEnemyAI(false);
			this.UpdateDefGongFaRund(false);
			this.UpdateAttack(false);
			this.UpdateBattlerWeaponCd(false);
			if (this.enemyIsDefing)
			{
				this.UpdateMove(false, (float)this.defBaseDetackScore);
				return;
			}
			this.UpdateBattlerMagicAndStrength(false, (float)this.attackMaxPower);
			this.UpdateMove(false, (float)this.attackMaxPower);
		}
		this.UpdateBattlerIn(false);
	}

	/// <summary>
	/// Changes one sp slot of the front battler on the given side and never lets it go below zero.
	/// </summary>
	private void ChangeActorSp(bool isActor, int index, int value = 1)
	{
		int actorId = this.ActorId(isActor, false);
		int defEffectId = this.NowDefEffectId(isActor, actorId);
		if (defEffectId != 0)
		{
			// Defence effect 242 can turn a loss into zero. Because value is changed before the
			// later checks, a blocked loss also skips effect 5283.
			if (defEffectId == 242)
			{
				if (value < 0 && this.GetGongFaDefEffect(defEffectId, isActor, actorId, 0))
				{
					value = 0;
				}
			}
		}
		if (isActor)
		{
			this.actorGongFaSp[actorId][index] = Mathf.Max(this.actorGongFaSp[actorId][index] + value, 0);
		}
		else
		{
			this.enemyGongFaSp[actorId][index] = Mathf.Max(this.enemyGongFaSp[actorId][index] + value, 0);
		}
		// Effect 283 adds one random cost icon drawn from the current weapon's cost list on any
		// gain; effect 5283 adds 4500 to both magic and strength on any loss.
		if (value > 0 && this.GetGongFaFEffect(283, isActor, actorId, 0))
		{
			List<int> weaponCosts = new List<int>(BattleVaule.instance.GetWeaponCost(this.GetWeaponId(isActor, -1, false)));
			this.AddActionCostIcon(isActor, weaponCosts[UnityEngine.Random.Range(0, weaponCosts.Count)]);
		}
		if (value < 0 && this.GetGongFaFEffect(5283, isActor, actorId, 0))
		{
			this.UpdateMagic(isActor, 4500f);
			this.UpdateStrength(isActor, 4500f);
		}
		this.UpdateActorGongFaSp(isActor);
	}

	/// <summary>
	/// Gathers the slots holding points and their total, and caps the change at that total. With
	/// change set it removes points one at a time from random slots, dropping a slot once it
	/// empties. For example, sp [2,0,1,0] and size 5 gives 3 and empties every slot. With change
	/// false it only reports the count.
	/// </summary>
	private int RandChangeSp(bool isActor, int size, bool change)
	{
		int spTotal = 0;
		int changeSize = 0;
		int actorId = this.ActorId(isActor, false);
		List<int> spIndexes = new List<int>();
		if (isActor)
		{
			for (int i = 0; i < this.actorGongFaSp[actorId].Length; i++)
			{
				if (this.actorGongFaSp[actorId][i] > 0)
				{
					spTotal += this.actorGongFaSp[actorId][i];
					spIndexes.Add(i);
				}
			}
			if (spIndexes.Count > 0)
			{
				changeSize = Mathf.Min(size, spTotal);
				if (change)
				{
					for (int j = 0; j < changeSize; j++)
					{
						int spIndex = spIndexes[UnityEngine.Random.Range(0, spIndexes.Count)];
						this.ChangeActorSp(isActor, spIndex, -1);
						if (this.actorGongFaSp[actorId][spIndex] <= 0)
						{
							spIndexes.Remove(spIndex);
						}
					}
				}
			}
		}
		else
		{
			// The loop covers the whole array, so the enemy's fifth slot is included even though
			// UpdateActorGongFaSp shows only four.
			for (int k = 0; k < this.enemyGongFaSp[actorId].Length; k++)
			{
				if (this.enemyGongFaSp[actorId][k] > 0)
				{
					spTotal += this.enemyGongFaSp[actorId][k];
					spIndexes.Add(k);
				}
			}
			if (spIndexes.Count > 0)
			{
				changeSize = Mathf.Min(size, spTotal);
				if (change)
				{
					for (int l = 0; l < changeSize; l++)
					{
						int spIndex = spIndexes[UnityEngine.Random.Range(0, spIndexes.Count)];
						this.ChangeActorSp(isActor, spIndex, -1);
						if (this.enemyGongFaSp[actorId][spIndex] <= 0)
						{
							spIndexes.Remove(spIndex);
						}
					}
				}
			}
		}
		this.UpdateActorGongFaSp(isActor);
		return changeSize;
	}

	/// <summary>
	/// Shows the first four sp counts of the front battler, with each number popping to 2.4 scale
	/// over 0.1 s, then settling back to 1 over moveRunTime after a 0.1 s delay.
	/// </summary>
	private void UpdateActorGongFaSp(bool isActor)
	{
		if (isActor)
		{
			for (int i = 0; i < 4; i++)
			{
				this.actorGongFaSpText[i].text = this.actorGongFaSp[this.ActorId(true, false)][i].ToString();
				this.actorGongFaSpText[i].rectTransform.DOScale(new Vector3(2.4f, 2.4f, 1f), 0.1f).SetEase(Ease.OutBack);
				this.actorGongFaSpText[i].rectTransform.DOScale(new Vector3(1f, 1f, 1f), (float)this.moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
			}
			return;
		}
		for (int j = 0; j < 4; j++)
		{
			this.enemyGongFaSpText[j].text = this.enemyGongFaSp[this.ActorId(false, false)][j].ToString();
			this.enemyGongFaSpText[j].rectTransform.DOScale(new Vector3(2.4f, 2.4f, 1f), 0.1f).SetEase(Ease.OutBack);
			this.enemyGongFaSpText[j].rectTransform.DOScale(new Vector3(1f, 1f, 1f), (float)this.moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
		}
	}
}
