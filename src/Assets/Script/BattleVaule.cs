/*
 * Computes the combat numbers for both sides of a battle. The player side is isActor true and the
 * enemy side is isActor false. Almost every method reads string cells from DateFile.instance
 * tables, parses them to ints and builds a percent modifier that starts at 100. That modifier is
 * raised or lowered by equipped GongFa, Qi levels and effects that BattleSystem.instance reports,
 * then applied to the base value with integer division, followed by flat additions. Enemy-side
 * results are then scaled by SetGameLevelValue. QiPower, QiAddValue and QiDamagePartValue are
 * shared helpers reused by the defense, movement, attack-speed, weapon and GongFa value paths.
 * In-battle queries also read the public move-cost and defence-GongFa fields, which this class
 * only reads and never writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleVaule : MonoBehaviour
{
	/// <summary>
	/// Scales baseValue by a percent taken from the gameLevelDate row selected by
	/// DateFile.instance.enemyBorn, at column typ. For example, a base of 200 with a cell of 150
	/// gives 300. The multiply happens before the divide, so the fraction truncates only once.
	/// </summary>
	public int SetGameLevelValue(int typ, int baseValue)
	{
		return baseValue * int.Parse(DateFile.instance.gameLevelDate[DateFile.instance.enemyBorn][typ]) / 100;
	}

	/// <summary>
	/// Returns a percent centred on 100, so callers add QiPower - 100 to their own 100-based
	/// modifier. The table part comes from ageDate, using the row qiLevel clamped to 0..100 and
	/// column 201 + qiTyp. It is then scaled by num2, which starts at 100 and is adjusted by every
	/// equipped GongFa that qualifies. qiTyp indexes qiPowerChangeValue, so it must be 0..3.
	/// </summary>
	public int QiPower(int actorId, int qiLevel, int qiTyp)
	{
		int num = int.Parse(DateFile.instance.ageDate[Mathf.Clamp(qiLevel, 0, 100)][201 + qiTyp]);
		int num2 = 100;
		// Only list 0 of the actor's equipped GongFa is scanned. An id of 0 marks an empty slot
		// and is skipped.
		foreach (int num3 in DateFile.instance.GetActorEquipGongFa(actorId)[0])
		{
			if (num3 > 0 && DateFile.instance.GetGongFaFLevel(actorId, num3, false) >= 5)
			{
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(actorId, num3);
				// GongFa whose F type is 2 never contribute. For other types, column 103 + type of
				// the GongFa row holds the key into the F power data.
				if (gongFaFTyp != 2)
				{
					int num4 = int.Parse(DateFile.instance.gongFaDate[num3][103 + gongFaFTyp]);
					int[] gongFaFPowerDateArr = DateFile.instance.GetGongFaFPowerDateArr(num4, 101);
					int num5 = gongFaFPowerDateArr[1];
					if (num5 > 0)
					{
						int num6 = gongFaFPowerDateArr[0];
						if (qiTyp == num6)
						{
							// The bonus applies only when the 101 entry names this qiTyp. Worked
							// example: qiLevel 47, qiTyp 2 (change value 10) and strength 50 give
							// 47/10 = 4, then 4*10*50/100 = 20, so num2 becomes 120. The step uses
							// the unclamped qiLevel.
							num2 += qiLevel / 10 * this.qiPowerChangeValue[qiTyp] * num5 / 100;
						}
					}
					int[] gongFaFPowerDateArr2 = DateFile.instance.GetGongFaFPowerDateArr(num4, 102);
					int num7 = gongFaFPowerDateArr2[1];
					if (num7 > 0)
					{
						int num8 = gongFaFPowerDateArr2[0];
						// The 102 entry works the other way round from the 101 entry: it lowers
						// num2 for every Qi type except the one it names.
						if (qiTyp != num8)
						{
							num2 -= qiLevel / 10 * this.qiPowerChangeValue[qiTyp] * num7 / 100;
						}
					}
				}
			}
		}
		// num2 is floored at 0, so a large penalty can zero the table part but never turn it
		// negative. Worked example: a cell of 30 with num2 120 gives 36, and the method returns
		// 136.
		num = num * Mathf.Max(num2, 0) / 100;
		return 100 + num;
	}

	/// <summary>
	/// Follows the same GongFa scan as QiPower but reads column 205 + qiTyp and uses qiChangeValue.
	/// It returns a flat amount with no 100 added. Callers add it after their percent modifier has
	/// been applied.
	/// </summary>
	public int QiAddValue(int actorId, int qiLevel, int qiTyp)
	{
		int num = int.Parse(DateFile.instance.ageDate[Mathf.Clamp(qiLevel, 0, 100)][205 + qiTyp]);
		int num2 = 100;
		foreach (int num3 in DateFile.instance.GetActorEquipGongFa(actorId)[0])
		{
			if (num3 > 0 && DateFile.instance.GetGongFaFLevel(actorId, num3, false) >= 5)
			{
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(actorId, num3);
				if (gongFaFTyp != 2)
				{
					int num4 = int.Parse(DateFile.instance.gongFaDate[num3][103 + gongFaFTyp]);
					int[] gongFaFPowerDateArr = DateFile.instance.GetGongFaFPowerDateArr(num4, 101);
					int num5 = gongFaFPowerDateArr[1];
					if (num5 > 0)
					{
						int num6 = gongFaFPowerDateArr[0];
						if (qiTyp == num6)
						{
							num2 += qiLevel / 10 * this.qiChangeValue[qiTyp] * num5 / 100;
						}
					}
					int[] gongFaFPowerDateArr2 = DateFile.instance.GetGongFaFPowerDateArr(num4, 102);
					int num7 = gongFaFPowerDateArr2[1];
					if (num7 > 0)
					{
						int num8 = gongFaFPowerDateArr2[0];
						if (qiTyp != num8)
						{
							num2 -= qiLevel / 10 * this.qiChangeValue[qiTyp] * num7 / 100;
						}
					}
				}
			}
		}
		num = num * Mathf.Max(num2, 0) / 100;
		return num;
	}

	/// <summary>
	/// The in-battle defence values for typ 0 and typ 1 are averaged, 30 is added, and the result
	/// is scaled by actor cell 22 as a percent (negative cells count as 0). The result is clamped
	/// to 0..5000. For example, defences 60 and 80 give 100, and a cell of 150 then yields 150.
	/// </summary>
	public int GetMaxDp(bool isActor, int key)
	{
		int num = 30 + (this.GetDeferDefuse(isActor, key, true, 0, 0) + this.GetDeferDefuse(isActor, key, true, 1, 0)) / 2;
		return Mathf.Clamp(num * Mathf.Max(0, int.Parse(DateFile.instance.GetActorDate(key, 22, true))) / 100, 0, 5000);
	}

	/// <summary>
	/// The base is actor cell 1101 + typ. A base of 0 returns 0 at once and skips the floor of 10
	/// applied at the end.
	/// </summary>
	public int GetMagicSpeed(bool isActor, int actorId, bool inBattle, int typ = 0)
	{
		int num = int.Parse(DateFile.instance.GetActorDate(actorId, 1101 + typ, true));
		if (num == 0)
		{
			return 0;
		}
		if (inBattle)
		{
			Dictionary<int, int> actorCost = BattleSystem.instance.GetActorCost(isActor);
			// Each cost count under keys 2, 5 and 8 adds a flat 5 per point, but only while the
			// matching GongFa F effect is active for this fighter.
			if (actorCost.ContainsKey(2) && BattleSystem.instance.GetGongFaFEffect(5302, isActor, actorId, 0))
			{
				num += 5 * actorCost[2];
			}
			if (actorCost.ContainsKey(5) && BattleSystem.instance.GetGongFaFEffect(5241, isActor, actorId, 0))
			{
				num += 5 * actorCost[5];
			}
			if (actorCost.ContainsKey(8) && BattleSystem.instance.GetGongFaFEffect(5308, isActor, actorId, 0))
			{
				num += 5 * actorCost[8];
			}
			// These two checks use the opponent's effects and the opponent's current weapon range.
			// When both apply, the speed falls to 40% and then to 60% of that, leaving 24%.
			if (BattleSystem.instance.GetGongFaFEffect(30003, !isActor, BattleSystem.instance.ActorId(!isActor, false), 0))
			{
				int weaponId = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
				if (BattleSystem.instance.battleRange >= this.GetWeaponMinRange(!isActor, weaponId) && BattleSystem.instance.battleRange <= this.GetWeaponMaxRange(!isActor, weaponId))
				{
					num = num * 40 / 100;
				}
			}
			if (BattleSystem.instance.GetGongFaFEffect(40003, !isActor, BattleSystem.instance.ActorId(!isActor, false), 0))
			{
				int weaponId2 = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
				if (BattleSystem.instance.battleRange >= this.GetWeaponMinRange(!isActor, weaponId2) && BattleSystem.instance.battleRange <= this.GetWeaponMaxRange(!isActor, weaponId2))
				{
					num = num * 60 / 100;
				}
			}
			// The Qi damage value for part typ is used as a percent reduction. Then the side's
			// Danger value adds danger*120/1000 percent. For example, Danger 500 adds 60%,
			// multiplying by 160/100.
			num = num * (100 - this.QiDamagePartValue(actorId, typ)) / 100;
			num = num * (100 + ((!isActor) ? BattleSystem.instance.AI_Danger : BattleSystem.instance.Player_Danger) * 120 / 1000) / 100;
		}
		return Mathf.Max(10, num);
	}

	/// <summary>
	/// Forwards with addValue 0. Its third argument, isTeamAttack, is passed through as inBattle.
	/// </summary>
	public int GetDeferDefuse(bool isActor, int actorId, bool isTeamAttack, int typ)
	{
		return this.GetDeferDefuse(isActor, actorId, isTeamAttack, typ, 0);
	}

	/// <summary>
	/// The result is built in stages. The base comes from DefAttr. A percent num2 is raised by Qi
	/// power and by in-battle effects, then applied. The flat QiAddValue is added, the enemy side
	/// is scaled by game level, and finally the current defence GongFa's percent and flat values
	/// are applied. Types 0 and 1 draw on Qi type 2 with the max GongFa sp of kind 2, and type 2
	/// draws on Qi type 3 with kind 3. Other types get no Qi terms.
	/// </summary>
	public int GetDeferDefuse(bool isActor, int actorId, bool inBattle, int typ = 0, int addValue = 0)
	{
		int num = DateFile.instance.DefAttr(actorId, typ, addValue);
		int maxGongFaSp = DateFile.instance.GetMaxGongFaSp(actorId, 2, true);
		int maxGongFaSp2 = DateFile.instance.GetMaxGongFaSp(actorId, 3, true);
		int num2 = 100;
		switch (typ)
		{
		case 0:
			num2 += this.QiPower(actorId, maxGongFaSp, 2) - 100;
			break;
		case 1:
			num2 += this.QiPower(actorId, maxGongFaSp, 2) - 100;
			break;
		case 2:
			num2 += this.QiPower(actorId, maxGongFaSp2, 3) - 100;
			break;
		}
		if (inBattle)
		{
			if (typ == 3 || typ == 4 || typ == 5)
			{
				// Adds +20 once if effect 212 is active and any cost entry has a count of 3 or
				// more. The loop stops at the first such entry.
				bool flag = false;
				if (BattleSystem.instance.GetGongFaFEffect(212, isActor, actorId, 0))
				{
					Dictionary<int, int> actorCost = BattleSystem.instance.GetActorCost(isActor);
					List<int> list = new List<int>(actorCost.Keys);
					for (int i = 0; i < list.Count; i++)
					{
						if (actorCost[list[i]] >= 3)
						{
							flag = true;
							break;
						}
					}
				}
				if (flag)
				{
					num2 += 20;
				}
				// Effect 30007 adds 100 per entry in this side's move-cost list whose second value
				// is at least 100. Effect 40007, just below, adds 20 per such entry. Both can
				// apply together.
				if (BattleSystem.instance.GetGongFaFEffect(30007, isActor, actorId, 0))
				{
					int num3 = 0;
					if (isActor)
					{
						for (int j = 0; j < this.actorMoveCosts.Count; j++)
						{
							if (this.actorMoveCosts[j][1] >= 100)
							{
								num3++;
							}
						}
					}
					else
					{
						for (int k = 0; k < this.enemyMoveCosts.Count; k++)
						{
							if (this.enemyMoveCosts[k][1] >= 100)
							{
								num3++;
							}
						}
					}
					if (num3 > 0)
					{
						num2 += num3 * 100;
					}
				}
				if (BattleSystem.instance.GetGongFaFEffect(40007, isActor, actorId, 0))
				{
					int num4 = 0;
					if (isActor)
					{
						for (int l = 0; l < this.actorMoveCosts.Count; l++)
						{
							if (this.actorMoveCosts[l][1] >= 100)
							{
								num4++;
							}
						}
					}
					else
					{
						for (int m = 0; m < this.enemyMoveCosts.Count; m++)
						{
							if (this.enemyMoveCosts[m][1] >= 100)
							{
								num4++;
							}
						}
					}
					if (num4 > 0)
					{
						num2 += num4 * 20;
					}
				}
				// Column 504 of this side's weapon picks a case from 101 to 112. Each case
				// compares the opponent weapon's column 5 (or column 506 for cases 110..112) with
				// fixed values and adds 30 on a match. A zero or negative cell skips every check.
				int weaponId = BattleSystem.instance.GetWeaponId(isActor, -1, false);
				int num5 = int.Parse(DateFile.instance.GetItemDate(weaponId, 504, true));
				if (num5 > 0)
				{
					int weaponId2 = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
					int num6 = int.Parse(DateFile.instance.GetItemDate(weaponId2, 5, true));
					int num7 = int.Parse(DateFile.instance.GetItemDate(weaponId2, 506, true));
					switch (num5)
					{
					case 101:
						if (num6 == 5)
						{
							num2 += 30;
						}
						break;
					case 102:
						if (num6 == 9)
						{
							num2 += 30;
						}
						break;
					case 103:
						if (num6 == 10)
						{
							num2 += 30;
						}
						break;
					case 104:
						if (num6 == 39)
						{
							num2 += 30;
						}
						break;
					case 105:
						if (num6 == 11)
						{
							num2 += 30;
						}
						break;
					case 106:
						if (num6 == 7 || num6 == 8)
						{
							num2 += 30;
						}
						break;
					case 107:
						if (num6 == 1 || num6 == 3 || num6 == 38)
						{
							num2 += 30;
						}
						break;
					case 108:
						if (num6 == 2 || num6 == 6 || num6 == 40)
						{
							num2 += 30;
						}
						break;
					case 109:
						if (num6 == 4 || num6 == 12)
						{
							num2 += 30;
						}
						break;
					case 110:
						if (num7 == 1)
						{
							num2 += 30;
						}
						break;
					case 111:
						if (num7 == 2)
						{
							num2 += 30;
						}
						break;
					case 112:
						if (num7 == 3)
						{
							num2 += 30;
						}
						break;
					}
				}
			}
			// The life entry 501 is clamped to 0..200. Above 100, and while the opponent has
			// effect 20008, num2 is multiplied by (80 - v/5)%. For example, 150 gives 50%, so the
			// modifier is halved, and 200 gives 40%. Type 2 is exempt.
			if (typ != 2 && DateFile.instance.HaveLifeDate(actorId, 501))
			{
				int num8 = Mathf.Clamp(DateFile.instance.actorLife[actorId][501][0], 0, 200);
				if (num8 > 100 && BattleSystem.instance.GetGongFaFEffect(20008, !isActor, BattleSystem.instance.ActorId(!isActor, false), 0))
				{
					num2 = num2 * (80 - num8 / 5) / 100;
				}
			}
			if (typ == 0 || typ == 1 || typ == 2)
			{
				// The halving for a dp of zero or less comes after all the additive bonuses, so it
				// halves the whole modifier for types 0 to 2.
				if (BattleSystem.instance.battlerDpValue[actorId][0] <= 0)
				{
					num2 = num2 * 50 / 100;
				}
			}
		}
		num = num * num2 / 100;
		switch (typ)
		{
		case 0:
			num += this.QiAddValue(actorId, maxGongFaSp, 2);
			break;
		case 1:
			num += this.QiAddValue(actorId, maxGongFaSp, 2);
			break;
		case 2:
			num += this.QiAddValue(actorId, maxGongFaSp2, 3);
			break;
		}
		// Only the enemy side is scaled. Types 0 and 1 use game-level column 6, and types 3 to 5
		// use column 4. Type 2 is left unscaled.
		if (!isActor)
		{
			if (typ == 0 || typ == 1)
			{
				num = this.SetGameLevelValue(6, num);
			}
			if (typ == 3 || typ == 4 || typ == 5)
			{
				num = this.SetGameLevelValue(4, num);
			}
		}
		if (inBattle)
		{
			int num9 = 100;
			int num10 = 0;
			int num11 = BattleSystem.instance.ActorId(true, false);
			int num12 = BattleSystem.instance.ActorId(false, false);
			// The defence GongFa bonus applies only when actorId is the side's current fighter
			// from ActorId(side, false), slot 0 holds an id and slot 1 is above 0. Types 0 and 1
			// read percent column typ+43 and flat column typ+41, so type 1 uses 44 and 42. Types 3
			// to 5 read typ+45 and typ+42, so type 3 uses 48 and 45. Type 2 gets nothing.
			if ((isActor && actorId == num11) || (!isActor && actorId == num12))
			{
				if (isActor)
				{
					if (this.actorDefGongFa[0] != 0 && this.actorDefGongFa[1] > 0)
					{
						if (typ == 0 || typ == 1)
						{
							num9 += this.SetGongFaValue(isActor, actorId, inBattle, this.actorDefGongFa[0], typ + 43, -1);
							num10 += this.SetGongFaValue(isActor, actorId, inBattle, this.actorDefGongFa[0], typ + 41, -1);
						}
						else if (typ == 3 || typ == 4 || typ == 5)
						{
							num9 += this.SetGongFaValue(isActor, actorId, inBattle, this.actorDefGongFa[0], typ + 45, -1);
							num10 += this.SetGongFaValue(isActor, actorId, inBattle, this.actorDefGongFa[0], typ + 42, -1);
						}
					}
				}
				else if (this.enemyDefGongFa[0] != 0 && this.enemyDefGongFa[1] > 0)
				{
					if (typ == 0 || typ == 1)
					{
						num9 += this.SetGongFaValue(isActor, actorId, inBattle, this.enemyDefGongFa[0], typ + 43, -1);
						num10 += this.SetGongFaValue(isActor, actorId, inBattle, this.enemyDefGongFa[0], typ + 41, -1);
					}
					else if (typ == 3 || typ == 4 || typ == 5)
					{
						num9 += this.SetGongFaValue(isActor, actorId, inBattle, this.enemyDefGongFa[0], typ + 45, -1);
						num10 += this.SetGongFaValue(isActor, actorId, inBattle, this.enemyDefGongFa[0], typ + 42, -1);
					}
				}
			}
			// The percent from the defence GongFa is applied before its flat part is added. The
			// final result is floored at 0.
			num = num * num9 / 100 + num10;
		}
		return Mathf.Max(0, num);
	}

	/// <summary>
	/// Returns a signed percent of the defence: positive when defence exceeds attack, and negative
	/// (a break) when attack exceeds it. Both sides start at 100. Defence adds the defender's
	/// GetDeferDefuse for defTyp. Attack adds GetWeaponDestroy when weaponId is not -1, and the
	/// GongFa value at column 614 + defTyp when gongFaId is above 0.
	/// </summary>
	public int GetAttackDef(bool isActor, int attackActorId, int defActorId, int weaponId, int gongFaId, int defTyp)
	{
		int defValue = 100 + this.GetDeferDefuse(!isActor, defActorId, true, defTyp, 0);
		int attackValue = 100 + ((weaponId != -1) ? this.GetWeaponDestroy(isActor, attackActorId, weaponId, defTyp) : 0) + ((gongFaId > 0) ? this.SetGongFaValue(isActor, attackActorId, true, gongFaId, 614 + defTyp, -1) : 0);
		int attackPower = 100;
		if (BattleSystem.instance.GetGongFaFEffect(20004, isActor, attackActorId, 0))
		{
			// Defender mood cell 4 boosts the attack when it is far from 50. For example, 20 gives
			// +30 and 75 gives +25, while 41 to 59 change nothing.
			int defMood = int.Parse(DateFile.instance.GetActorDate(defActorId, 4, false));
			if (defMood <= 40)
			{
				attackPower += 50 - defMood;
			}
			else if (defMood >= 60)
			{
				attackPower += defMood - 50;
			}
		}
		attackValue = attackValue * attackPower / 100;
		int attackRank = int.Parse(DateFile.instance.GetActorDate(attackActorId, 901, false));
		int defRank = int.Parse(DateFile.instance.GetActorDate(defActorId, 901, false));
		// A rank gap in cell 901 favours only the higher side. Each step adds 50% to attack for a
		// higher-ranked attacker, or 20% to defence for a higher-ranked defender.
		if (attackRank > defRank)
		{
			attackValue = Mathf.Max(attackValue * (100 + (attackRank - defRank) * 50) / 100, 0);
		}
		else if (defRank > attackRank)
		{
			defValue = Mathf.Max(defValue * (100 + (defRank - attackRank) * 20) / 100, 0);
		}
		int defEffectId = BattleSystem.instance.NowDefEffectId(!isActor, defActorId);
		// The defender's active defence effect can cancel attack type 0 (227) or type 1 (5227). It
		// can also average the defence (228) or the attack (5228) with the value for the other
		// type. The other type is 1 when defTyp is 0, and 0 in every other case.
		switch (defEffectId)
		{
		case 227:
			if (defTyp == 0 && BattleSystem.instance.GetGongFaDefEffect(defEffectId, !isActor, defActorId, 0))
			{
				attackValue = 0;
			}
			break;
		case 5227:
			if (defTyp == 1 && BattleSystem.instance.GetGongFaDefEffect(defEffectId, !isActor, defActorId, 0))
			{
				attackValue = 0;
			}
			break;
		case 228:
			if (BattleSystem.instance.GetGongFaDefEffect(defEffectId, !isActor, defActorId, 0))
			{
				int otherTyp = (defTyp == 0) ? 1 : 0;
				defValue = (defValue + 100 + this.GetDeferDefuse(!isActor, defActorId, true, otherTyp, 0)) / 2;
			}
			break;
		case 5228:
			if (BattleSystem.instance.GetGongFaDefEffect(defEffectId, !isActor, defActorId, 0))
			{
				int otherTyp2 = (defTyp == 0) ? 1 : 0;
				int otherAttackValue = 100 + ((weaponId != -1) ? this.GetWeaponDestroy(isActor, attackActorId, weaponId, otherTyp2) : 0) + ((gongFaId > 0) ? this.SetGongFaValue(isActor, attackActorId, true, gongFaId, 614 + otherTyp2, -1) : 0);
				attackValue = (attackValue + otherAttackValue) / 2;
			}
			break;
		}
		int difference = defValue - attackValue;
		int magic = 0;
		int rate = 40;
		// On a break, the rate starts at 40. A magic value from 20 to 80 adds 60 - |magic-50|*1.2,
		// so magic 50 gives a rate of 100 and magic 20 gives 64. Weapon-only attacks use half of
		// the rate, and a non-break uses 100.
		bool broken = difference < 0;
		if (broken)
		{
			if (gongFaId > 0)
			{
				magic = this.SetGongFaSpDamage(attackActorId, gongFaId);
			}
			else if (weaponId != -1)
			{
				magic = this.SetAttackMagic(isActor, weaponId);
			}
			if (magic >= 20 && magic <= 80)
			{
				rate += 60 - Mathf.Abs(magic - 50) * 120 / 100;
			}
		}
		int finalRate = broken ? ((gongFaId > 0) ? rate : rate / 2) : 100;
		// Worked example: defence 200 and attack 300 give a difference of -100, or -50%. With rate
		// 100 from a GongFa the result is -50, and a weapon-only attack at half that rate gives
		// -25. With defence 300 and attack 200, the result is 33. The Max guard prevents dividing
		// by 0 or a negative defence.
		return difference * 100 / Mathf.Max(defValue, 1) * finalRate / 100;
	}

	/// <summary>
	/// The equipment part is a random int from a quarter of item cell 71 + poisonTyp up to the full
	/// cell, inclusive, because UnityEngine.Random.Range's int upper bound is exclusive. For
	/// example, 40 gives 10..40. The GongFa part is computed for the side's current fighter, and
	/// the enemy side is scaled by game-level column 7.
	/// </summary>
	public int GetAttackPoison(bool isActor, int equipId, int poisonTyp, int gongFaId = 0)
	{
		int num = 0;
		if (equipId > 0)
		{
			int num2 = int.Parse(DateFile.instance.GetItemDate(equipId, 71 + poisonTyp, true));
			num += UnityEngine.Random.Range(num2 * 25 / 100, num2 + 1);
		}
		if (gongFaId > 0)
		{
			num += this.SetGongFaValue(isActor, BattleSystem.instance.ActorId(isActor, false), true, gongFaId, 81 + poisonTyp, -1);
		}
		if (!isActor)
		{
			num = this.SetGameLevelValue(7, num);
		}
		return num;
	}

	/// <summary>
	/// Takes the favor between the side's current fighter and key, divided by 1000, with a floor of
	/// 1. For example, 25000 gives 25, and anything below 2000 gives 1. The first bool passed to
	/// GetActorFavor is the opposite of isActor.
	/// </summary>
	public int GetActionCdSpeed(bool isActor, int key)
	{
		int num = (isActor ? DateFile.instance.GetActorFavor(false, BattleSystem.instance.ActorId(true, false), key, false, false) : DateFile.instance.GetActorFavor(true, BattleSystem.instance.ActorId(false, false), key, false, false)) / 1000;
		return Mathf.Max(1, num);
	}

	/// <summary>
	/// The default is 10. Each qualifying equipped GongFa with a positive cell 122 overwrites it,
	/// so the last one in slot order wins rather than the largest.
	/// </summary>
	public int GetMaxQiDamagePart(int actorId)
	{
		int num = 10;
		Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(actorId);
		for (int i = 0; i < actorEquipGongFa[0].Length; i++)
		{
			int num2 = actorEquipGongFa[0][i];
			if (num2 > 0 && DateFile.instance.GetGongFaFLevel(actorId, num2, false) >= 5)
			{
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(actorId, num2);
				if (gongFaFTyp != 2)
				{
					int num3 = int.Parse(DateFile.instance.gongFaFPowerDate[int.Parse(DateFile.instance.gongFaDate[num2][103 + gongFaFTyp])][122]);
					if (num3 > 0)
					{
						num = num3;
					}
				}
			}
		}
		return num;
	}

	/// <summary>
	/// The part index is capped at 7 and the recorded count at 9. The count is multiplied by
	/// bodyInjuryDate cell 102 for that part. power starts at 100, or 50 when actor cell 6 equals
	/// 2, and each qualifying GongFa subtracts its cell 121. For example, count 4 times 5 is 20,
	/// and with power 70 the result is 14. Callers use this as a percent to remove.
	/// </summary>
	public int QiDamagePartValue(int actorId, int typ)
	{
		int part = Mathf.Min(typ, 7);
		int value = Mathf.Min(BattleSystem.instance.battlerQiDamagePart[actorId][part], 9) * int.Parse(DateFile.instance.bodyInjuryDate[part][102]);
		int power = 100;
		if (int.Parse(DateFile.instance.GetActorDate(actorId, 6, false)) == 2)
		{
			power = 50;
		}
		Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(actorId);
		for (int i = 0; i < actorEquipGongFa[0].Length; i++)
		{
			int gongFaId = actorEquipGongFa[0][i];
			if (gongFaId > 0 && DateFile.instance.GetGongFaFLevel(actorId, gongFaId, false) >= 5)
			{
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(actorId, gongFaId);
				if (gongFaFTyp != 2)
				{
					power -= int.Parse(DateFile.instance.gongFaFPowerDate[int.Parse(DateFile.instance.gongFaDate[gongFaId][103 + gongFaFTyp])][121]);
				}
			}
		}
		value = value * power / 100;
		return value;
	}

	/// <summary>
	/// Follows the same last-positive-wins scan as GetMaxQiDamagePart, reading cell 132 instead of
	/// 122.
	/// </summary>
	public int GetMaxDamagePart(int actorId)
	{
		int num = 10;
		Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(actorId);
		for (int i = 0; i < actorEquipGongFa[0].Length; i++)
		{
			int num2 = actorEquipGongFa[0][i];
			if (num2 > 0 && DateFile.instance.GetGongFaFLevel(actorId, num2, false) >= 5)
			{
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(actorId, num2);
				if (gongFaFTyp != 2)
				{
					int num3 = int.Parse(DateFile.instance.gongFaFPowerDate[int.Parse(DateFile.instance.gongFaDate[num2][103 + gongFaFTyp])][132]);
					if (num3 > 0)
					{
						num = num3;
					}
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Mirrors QiDamagePartValue, but uses battlerDamagePart capped at 10, body-injury cell 103 and
	/// GongFa cell 131.
	/// </summary>
	public int DamagePartValue(int actorId, int typ)
	{
		int part = Mathf.Min(typ, 7);
		int value = Mathf.Min(BattleSystem.instance.battlerDamagePart[actorId][part], 10) * int.Parse(DateFile.instance.bodyInjuryDate[part][103]);
		int power = 100;
		if (int.Parse(DateFile.instance.GetActorDate(actorId, 6, false)) == 2)
		{
			power = 50;
		}
		Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(actorId);
		for (int i = 0; i < actorEquipGongFa[0].Length; i++)
		{
			int gongFaId = actorEquipGongFa[0][i];
			if (gongFaId > 0 && DateFile.instance.GetGongFaFLevel(actorId, gongFaId, false) >= 5)
			{
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(actorId, gongFaId);
				if (gongFaFTyp != 2)
				{
					power -= int.Parse(DateFile.instance.gongFaFPowerDate[int.Parse(DateFile.instance.gongFaDate[gongFaId][103 + gongFaFTyp])][131]);
				}
			}
		}
		value = value * power / 100;
		return value;
	}

	/// <summary>
	/// Outside battle, always returns true. In battle, the side's move-cost list must be non-empty,
	/// otherwise the result is false. Only entry 0 is checked. Its first value must be above 0 when
	/// isMoveGongFa is set, and its second value must be at least 100 when noBadCost is set.
	/// </summary>
	public bool HaveMoveCost(bool isActor, bool inBattle = true, bool noBadCost = false, bool isMoveGongFa = false)
	{
		if (!inBattle)
		{
			return true;
		}
		if (isActor)
		{
			if (this.actorMoveCosts.Count > 0)
			{
				if (isMoveGongFa && this.actorMoveCosts[0][0] <= 0)
				{
					return false;
				}
				if (noBadCost && this.actorMoveCosts[0][1] < 100)
				{
					return false;
				}
				return true;
			}
		}
		else if (this.enemyMoveCosts.Count > 0)
		{
			if (isMoveGongFa && this.enemyMoveCosts[0][0] <= 0)
			{
				return false;
			}
			if (noBadCost && this.enemyMoveCosts[0][1] < 100)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The base is actor cell 1109, and a base of 0 or less returns 0 at once. The Qi type 1 power
	/// and flat add apply only with haveMoveCost. The flat bonuses just below are also gated by
	/// haveMoveCost. Effects belonging to the opponent apply in any battle.
	/// </summary>
	public int GetMoveSpeed(bool isActor, int actorId, bool inBattle, bool haveMoveCost, int moveGongFaId = 0)
	{
		int num = int.Parse(DateFile.instance.GetActorDate(actorId, 1109, true));
		if (num <= 0)
		{
			return 0;
		}
		int num2 = 100;
		int maxGongFaSp = DateFile.instance.GetMaxGongFaSp(actorId, 1, true);
		if (haveMoveCost)
		{
			num2 += this.QiPower(actorId, maxGongFaSp, 1) - 100;
		}
		if (inBattle)
		{
			if (haveMoveCost)
			{
				Dictionary<int, int> actorCost = BattleSystem.instance.GetActorCost(isActor);
				if (actorCost.ContainsKey(1) && BattleSystem.instance.GetGongFaFEffect(5302, isActor, actorId, 0))
				{
					// Each cost count under keys 1, 4 and 7 adds 20 per point, but only while the
					// matching effect 5302, 5241 or 5308 is active.
					num += 20 * actorCost[1];
				}
				if (actorCost.ContainsKey(4) && BattleSystem.instance.GetGongFaFEffect(5241, isActor, actorId, 0))
				{
					num += 20 * actorCost[4];
				}
				if (actorCost.ContainsKey(7) && BattleSystem.instance.GetGongFaFEffect(5308, isActor, actorId, 0))
				{
					num += 20 * actorCost[7];
				}
				if (BattleSystem.instance.GetGongFaFEffect(5247, isActor, actorId, 0))
				{
					if (BattleSystem.instance.battlerDpValue[actorId][0] <= 0)
					{
						num += 90;
					}
				}
				if (BattleSystem.instance.GetGongFaFEffect(5264, isActor, actorId, 0))
				{
					// Gives +40 when all three slots 301 to 303 hold an item and their column-5
					// values are pairwise different.
					int num3 = int.Parse(DateFile.instance.GetActorDate(actorId, 301, false));
					int num4 = int.Parse(DateFile.instance.GetActorDate(actorId, 302, false));
					int num5 = int.Parse(DateFile.instance.GetActorDate(actorId, 303, false));
					if (num3 > 0 && num4 > 0 && num5 > 0)
					{
						int num6 = int.Parse(DateFile.instance.GetItemDate(num3, 5, true));
						int num7 = int.Parse(DateFile.instance.GetItemDate(num4, 5, true));
						int num8 = int.Parse(DateFile.instance.GetItemDate(num5, 5, true));
						if (num6 != num7 && num6 != num8 && num7 != num8)
						{
							num += 40;
						}
					}
				}
			}
			int actorId2 = BattleSystem.instance.ActorId(!isActor, false);
			// Subtracts 60 while the opposite side is using a GongFa: enemyUseGongFaId when this
			// is the player side. Effect 5257 then subtracts (cell 15 - 500)/10 of the opponent,
			// so 700 takes away 20 and 300 adds 20.
			if (((isActor) ? BattleSystem.instance.enemyUseGongFaId : BattleSystem.instance.actorUseGongFaId) > 0 && BattleSystem.instance.GetGongFaFEffect(251, !isActor, actorId2, 0))
			{
				num -= 60;
			}
			if (BattleSystem.instance.GetGongFaFEffect(5257, !isActor, actorId2, 0))
			{
				num -= (int.Parse(DateFile.instance.GetActorDate(actorId2, 15, true)) - 500) / 10;
			}
			if (BattleSystem.instance.GetGongFaFEffect(20007, !isActor, actorId2, 0))
			{
				if (DateFile.instance.GetActorGoodness(actorId) == DateFile.instance.GetActorGoodness(actorId2))
				{
					// Effect 20007 cuts the percent modifier, not the base, to a fifth when both
					// fighters report the same goodness.
					num2 = num2 * 20 / 100;
				}
			}
		}
		num = num * num2 / 100;
		if (haveMoveCost)
		{
			num += this.QiAddValue(actorId, maxGongFaSp, 1);
		}
		int equipWeight = DateFile.instance.GetEquipWeight(actorId);
		int actorMaxWeight = DateFile.instance.GetActorMaxWeight(actorId);
		// The weight penalty is normally 20% at full load. The player side uses 40% once over its
		// maximum. For example, weight 50 of 100 gives 90%, and weight 150 of 100 with factor 40
		// gives 40%. The multiplier is clamped to 10..100.
		int num9 = (isActor && equipWeight > actorMaxWeight) ? 40 : 20;
		num = num * Mathf.Clamp(100 - equipWeight * num9 / actorMaxWeight, 10, 100) / 100;
		if (!isActor)
		{
			num = this.SetGameLevelValue(2, num);
		}
		if (inBattle)
		{
			int num10 = 100;
			int num11 = 0;
			if (moveGongFaId != 0 || haveMoveCost)
			{
				if (isActor)
				{
					// With moveGongFaId 0 and haveMoveCost true, the GongFa id comes from entry 0
					// of the side's move-cost list, so that list must then be non-empty. Percent
					// column 33 and flat column 32 are then applied.
					int gongFaId = (moveGongFaId != 0) ? moveGongFaId : this.actorMoveCosts[0][0];
					num10 += this.SetGongFaValue(isActor, actorId, inBattle, gongFaId, 33, -1);
					num11 += this.SetGongFaValue(isActor, actorId, inBattle, gongFaId, 32, -1);
				}
				else
				{
					int gongFaId2 = (moveGongFaId != 0) ? moveGongFaId : this.enemyMoveCosts[0][0];
					num10 += this.SetGongFaValue(isActor, actorId, inBattle, gongFaId2, 33, -1);
					num11 += this.SetGongFaValue(isActor, actorId, inBattle, gongFaId2, 32, -1);
				}
			}
			num = num * num10 / 100 + num11;
			if (isActor)
			{
				if (this.actorMoveCosts.Count > 0)
				{
					// The second value of the first move-cost entry scales the speed as a percent.
					// For example, 50 halves it.
					num = num * this.actorMoveCosts[0][1] / 100;
				}
			}
			else if (this.enemyMoveCosts.Count > 0)
			{
				num = num * this.enemyMoveCosts[0][1] / 100;
			}
			if (BattleSystem.instance.GetGongFaFEffect(30003, !isActor, BattleSystem.instance.ActorId(!isActor, false), 0))
			{
				int weaponId = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
				if (BattleSystem.instance.battleRange >= this.GetWeaponMinRange(!isActor, weaponId) && BattleSystem.instance.battleRange <= this.GetWeaponMaxRange(!isActor, weaponId))
				{
					num = num * 40 / 100;
				}
			}
			if (BattleSystem.instance.GetGongFaFEffect(40003, !isActor, BattleSystem.instance.ActorId(!isActor, false), 0))
			{
				int weaponId2 = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
				if (BattleSystem.instance.battleRange >= this.GetWeaponMinRange(!isActor, weaponId2) && BattleSystem.instance.battleRange <= this.GetWeaponMaxRange(!isActor, weaponId2))
				{
					num = num * 60 / 100;
				}
			}
			// The Qi damage values for parts 5 and 6 together form the percent removed.
			num = num * (100 - (this.QiDamagePartValue(actorId, 5) + this.QiDamagePartValue(actorId, 6))) / 100;
			// When enemyTeamId is 2, speed is forced to 0 if battleRange is at most 40 or
			// teachingOpening is not 300. Otherwise it is raised by half.
			if (StartBattle.instance.enemyTeamId == 2)
			{
				if (BattleSystem.instance.battleRange <= 40 || DateFile.instance.teachingOpening != 300)
				{
					num = 0;
				}
				else
				{
					num = num * 150 / 100;
				}
			}
		}
		return Mathf.Max(0, num);
	}

	/// <summary>
	/// The base is actor cell 1111. In battle, the move GongFa adds percent column 35 and flat
	/// column 34, and the first move-cost entry scales the result as in GetMoveSpeed. The value is
	/// then divided by 10 and floored at 0. For example, 300 raised by 20% is 360, a cost of 50
	/// halves it to 180, and the result is 18.
	/// </summary>
	public int GetMoveRange(bool isActor, int actorId, bool inBattle, bool haveMoveCost, int moveGongFaId = 0)
	{
		int num = int.Parse(DateFile.instance.GetActorDate(actorId, 1111, true));
		if (inBattle)
		{
			int num2 = 100;
			int num3 = 0;
			if (moveGongFaId != 0 || haveMoveCost)
			{
				if (isActor)
				{
					int gongFaId = (moveGongFaId != 0) ? moveGongFaId : this.actorMoveCosts[0][0];
					num2 += this.SetGongFaValue(isActor, actorId, inBattle, gongFaId, 35, -1);
					num3 += this.SetGongFaValue(isActor, actorId, inBattle, gongFaId, 34, -1);
				}
				else
				{
					int gongFaId2 = (moveGongFaId != 0) ? moveGongFaId : this.enemyMoveCosts[0][0];
					num2 += this.SetGongFaValue(isActor, actorId, inBattle, gongFaId2, 35, -1);
					num3 += this.SetGongFaValue(isActor, actorId, inBattle, gongFaId2, 34, -1);
				}
			}
			num = num * num2 / 100 + num3;
			if (isActor)
			{
				if (this.actorMoveCosts.Count > 0)
				{
					num = num * this.actorMoveCosts[0][1] / 100;
				}
			}
			else if (this.enemyMoveCosts.Count > 0)
			{
				num = num * this.enemyMoveCosts[0][1] / 100;
			}
		}
		return Mathf.Max(0, num / 10);
	}

	/// <summary>
	/// Turns a GongFa table cell into a usable number. The float cell at index is multiplied by a
	/// power chosen from the actor's GongFa level. That power is scaled by base power (floor 20)
	/// and use power, then modified by the actor and the battle. When actorId is 0 the actor
	/// modifiers are skipped.
	/// </summary>
	public int SetGongFaValue(bool isActor, int actorId, bool inBattle, int gongFaId, int index, int weaponId = -1)
	{
		int num = 0;
		float num2 = float.Parse(DateFile.instance.gongFaDate[gongFaId][index]);
		int num3 = DateFile.instance.GetGongFaLevel(actorId, gongFaId)[0];
		int[] array = new int[0];
		int[] array2 = new int[0];
		// GongFa cell 2 must be from 1 to 9. It maps pairs of values (1-3, 4-5, 6-7, 8-9) to one
		// of four threshold/value tables. Any other value leaves both arrays empty, and reading
		// array2[0] then throws.
		switch (int.Parse(DateFile.instance.gongFaDate[gongFaId][2]))
		{
		case 1:
		case 2:
		case 3:
			array = DateFile.instance.GongFaPowerPart[0];
			array2 = DateFile.instance.GongFaPowerValue[0];
			break;
		case 4:
		case 5:
			array = DateFile.instance.GongFaPowerPart[1];
			array2 = DateFile.instance.GongFaPowerValue[1];
			break;
		case 6:
		case 7:
			array = DateFile.instance.GongFaPowerPart[2];
			array2 = DateFile.instance.GongFaPowerValue[2];
			break;
		case 8:
		case 9:
			array = DateFile.instance.GongFaPowerPart[3];
			array2 = DateFile.instance.GongFaPowerValue[3];
			break;
		}
		// Takes the value after the last threshold the level exceeds. For example, thresholds
		// [3,6] with values [a,b,c] and level 5 select b, and level 2 selects a.
		int num4 = array2[0];
		for (int i = 0; i < array.Length; i++)
		{
			if (num3 > array[i])
			{
				num4 = array2[i + 1];
			}
		}
		num4 = Mathf.Max(num4 * DateFile.instance.GetGongFaBasePower(actorId, gongFaId) / 100, 20);
		// Convert.ToInt32 rounds the float product to the nearest int, with halves going to the
		// even neighbour.
		num = Convert.ToInt32(num2 * num4);
		// For indexes 601 to 603, a negative product returns -1 at once, before use power or any
		// actor modifier.
		if ((index == 601 || index == 602 || index == 603) && num < 0)
		{
			return -1;
		}
		num = num * DateFile.instance.GetGongFaUsePower(actorId, gongFaId, -1) / 100;
		if (actorId == 0)
		{
			return num;
		}
		if (index == 601 || index == 602 || index == 603)
		{
			num += DateFile.instance.AttAttr(actorId, index - 601, 0);
		}
		int num5 = 100;
		int maxGongFaSp = DateFile.instance.GetMaxGongFaSp(actorId, 0, true);
		// Indexes 601 to 603 take their percent from actor cells 92 to 94. Indexes 614 and 615
		// take theirs from cells 97 and 98 plus the Qi type 0 power, using the max GongFa sp of
		// kind 0.
		switch (index)
		{
		case 601:
			num5 += int.Parse(DateFile.instance.GetActorDate(actorId, 92, true)) - 100;
			break;
		case 602:
			num5 += int.Parse(DateFile.instance.GetActorDate(actorId, 93, true)) - 100;
			break;
		case 603:
			num5 += int.Parse(DateFile.instance.GetActorDate(actorId, 94, true)) - 100;
			break;
		case 614:
			num5 += int.Parse(DateFile.instance.GetActorDate(actorId, 97, true)) - 100;
			num5 += this.QiPower(actorId, maxGongFaSp, 0) - 100;
			break;
		case 615:
			num5 += int.Parse(DateFile.instance.GetActorDate(actorId, 98, true)) - 100;
			num5 += this.QiPower(actorId, maxGongFaSp, 0) - 100;
			break;
		}
		if ((index == 601 || index == 602 || index == 603 || index == 604) && inBattle)
		{
			// For indexes 601 to 604 in battle, the weapon's cell at index + 200 adds its percent
			// offset, but only when weaponId is 0 or more.
			if (weaponId >= 0)
			{
				num5 += int.Parse(DateFile.instance.GetItemDate(weaponId, index + 200, true)) - 100;
			}
			if (index == 601 || index == 602 || index == 603)
			{
				bool flag = false;
				// Effect 5212 gives +20 only when no cost entry has a count above 1. An empty cost
				// dictionary also qualifies.
				if (BattleSystem.instance.GetGongFaFEffect(5212, isActor, actorId, 0))
				{
					flag = true;
					Dictionary<int, int> actorCost = BattleSystem.instance.GetActorCost(isActor);
					List<int> list = new List<int>(actorCost.Keys);
					for (int j = 0; j < list.Count; j++)
					{
						if (actorCost[list[j]] > 1)
						{
							flag = false;
						}
					}
				}
				if (flag)
				{
					num5 += 20;
				}
				if (weaponId >= 0)
				{
					// Here the column-504 value is matched against 2 to 13, while GetDeferDefuse
					// matches 101 to 112. Each matching opponent weapon still adds 30.
					int num6 = int.Parse(DateFile.instance.GetItemDate(weaponId, 504, true));
					if (num6 > 0)
					{
						int weaponId2 = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
						int num7 = int.Parse(DateFile.instance.GetItemDate(weaponId2, 5, true));
						int num8 = int.Parse(DateFile.instance.GetItemDate(weaponId2, 506, true));
						switch (num6)
						{
						case 2:
							if (num7 == 5)
							{
								num5 += 30;
							}
							break;
						case 3:
							if (num7 == 9)
							{
								num5 += 30;
							}
							break;
						case 4:
							if (num7 == 10)
							{
								num5 += 30;
							}
							break;
						case 5:
							if (num7 == 39)
							{
								num5 += 30;
							}
							break;
						case 6:
							if (num7 == 11)
							{
								num5 += 30;
							}
							break;
						case 7:
							if (num7 == 7 || num7 == 8)
							{
								num5 += 30;
							}
							break;
						case 8:
							if (num7 == 1 || num7 == 3 || num7 == 38)
							{
								num5 += 30;
							}
							break;
						case 9:
							if (num7 == 2 || num7 == 6 || num7 == 40)
							{
								num5 += 30;
							}
							break;
						case 10:
							if (num7 == 4 || num7 == 12)
							{
								num5 += 30;
							}
							break;
						case 11:
							if (num8 == 1)
							{
								num5 += 30;
							}
							break;
						case 12:
							if (num8 == 2)
							{
								num5 += 30;
							}
							break;
						case 13:
							if (num8 == 3)
							{
								num5 += 30;
							}
							break;
						}
					}
				}
			}
		}
		num = num * num5 / 100;
		// Indexes 614 and 615 add the flat Qi type 0 amount after the percent step. The enemy side
		// is then scaled by game-level column 3 (for 601 to 603) or column 5 (for 614 and 615).
		if (index == 614 || index == 615)
		{
			num += this.QiAddValue(actorId, maxGongFaSp, 0);
		}
		if (!isActor)
		{
			if (index == 601 || index == 602 || index == 603)
			{
				num = this.SetGameLevelValue(3, num);
			}
			if (index == 614 || index == 615)
			{
				num = this.SetGameLevelValue(5, num);
			}
		}
		// A positive table cell floors the result at 0. A zero or negative cell returns the result
		// unchanged, so it may be negative.
		return (num2 > 0f) ? Mathf.Max(num, 0) : num;
	}

	/// <summary>
	/// Adds GongFa cell 8 to actor cell 1105 and clamps the sum to 0..100. The multiply and divide
	/// by 100 leave the sum as it is.
	/// </summary>
	public int SetGongFaSpDamage(int actorId, int gongFaId)
	{
		int num = int.Parse(DateFile.instance.gongFaDate[gongFaId][8]);
		int num2 = int.Parse(DateFile.instance.GetActorDate(actorId, 1105, true));
		int num3 = 100 * (num + num2) / 100;
		return Mathf.Clamp(num3, 0, 100);
	}

	/// <summary>
	/// The base is 40 when GongFa cell 6 equals 1, otherwise 20. A quarter of cell 10, at least 1,
	/// is added. For example, a cell of 20 adds 5, giving 25 or 45.
	/// </summary>
	public int GetGongFaMaxUseTime(int gongFaId)
	{
		return ((int.Parse(DateFile.instance.gongFaDate[gongFaId][6]) == 1) ? 40 : 20) + Mathf.Max(int.Parse(DateFile.instance.gongFaDate[gongFaId][10]) * 25 / 100, 1);
	}

	/// <summary>
	/// Actor cell 1106 minus the Qi damage value for part 2, read as a percent of Time.timeScale.
	/// For example, 120 - 20 gives 1.0 times the time scale.
	/// </summary>
	public float GetGongFaUseingSpeed(int actorId)
	{
		return Time.timeScale * (int.Parse(DateFile.instance.GetActorDate(actorId, 1106, true)) - this.QiDamagePartValue(actorId, 2)) / 100f;
	}

	/// <summary>
	/// 80% of GongFa cell 54, at least 1, multiplied by 10000. For example, 50 gives 400000, and a
	/// cell of 1 still gives 10000.
	/// </summary>
	public int GetDefGongFaRund(int gongFaId)
	{
		int num = Mathf.Max(int.Parse(DateFile.instance.gongFaDate[gongFaId][54]) * 80 / 100, 1) * 10000;
		return num;
	}

	public int GetMoveGongFaRund(int gongFaId)
	{
		return int.Parse(DateFile.instance.gongFaDate[gongFaId][36]);
	}

	/// <summary>
	/// Starts at 250. Flat bonuses come from cost keys 0, 3 and 6 (20 per point) and from several
	/// GongFa effects. Opponent effects then subtract, the total is multiplied by
	/// GetAttackSpeedPower as a percent, and it is halved when enemyTeamId is 2. The result is
	/// floored at 0.
	/// </summary>
	public int GetAttackSpeed(bool isActor)
	{
		int num = 250;
		int actorId = BattleSystem.instance.ActorId(isActor, false);
		int actorId2 = BattleSystem.instance.ActorId(!isActor, false);
		Dictionary<int, int> actorCost = BattleSystem.instance.GetActorCost(isActor);
		if (actorCost.ContainsKey(0) && BattleSystem.instance.GetGongFaFEffect(5302, isActor, actorId, 0))
		{
			num += 20 * actorCost[0];
		}
		if (actorCost.ContainsKey(3) && BattleSystem.instance.GetGongFaFEffect(5241, isActor, actorId, 0))
		{
			num += 20 * actorCost[3];
		}
		if (actorCost.ContainsKey(6) && BattleSystem.instance.GetGongFaFEffect(5308, isActor, actorId, 0))
		{
			num += 20 * actorCost[6];
		}
		if (BattleSystem.instance.GetGongFaFEffect(247, isActor, actorId, 0))
		{
			if (BattleSystem.instance.battlerDpValue[actorId][0] <= 0)
			{
				num += 90;
			}
		}
		if (BattleSystem.instance.GetGongFaFEffect(20001, isActor, actorId, 0))
		{
			// Effect 20001 adds 15 plus the opponent's absolute fame, but only at fame -25 or
			// below. For example, -40 adds 55.
			int actorFame = DateFile.instance.GetActorFame(actorId2);
			if (actorFame <= -25)
			{
				num += 15 + Mathf.Abs(actorFame);
			}
		}
		if (BattleSystem.instance.GetGongFaFEffect(264, isActor, actorId, 0))
		{
			int num2 = int.Parse(DateFile.instance.GetActorDate(actorId, 301, false));
			int num3 = int.Parse(DateFile.instance.GetActorDate(actorId, 302, false));
			int num4 = int.Parse(DateFile.instance.GetActorDate(actorId, 303, false));
			if (num2 > 0 && num3 > 0 && num4 > 0)
			{
				int num5 = int.Parse(DateFile.instance.GetItemDate(num2, 5, true));
				int num6 = int.Parse(DateFile.instance.GetItemDate(num3, 5, true));
				int num7 = int.Parse(DateFile.instance.GetItemDate(num4, 5, true));
				if (num5 != num6 && num5 != num7 && num6 != num7)
				{
					num += 40;
				}
			}
		}
		// Effect 5251 subtracts 60 while the opposite side is using a GongFa. Effect 257 then
		// subtracts (cell 15 - 500)/10 of the opponent.
		if (((isActor) ? BattleSystem.instance.enemyUseGongFaId : BattleSystem.instance.actorUseGongFaId) > 0 && BattleSystem.instance.GetGongFaFEffect(5251, !isActor, actorId2, 0))
		{
			num -= 60;
		}
		if (BattleSystem.instance.GetGongFaFEffect(257, !isActor, actorId2, 0))
		{
			num -= (int.Parse(DateFile.instance.GetActorDate(actorId2, 15, true)) - 500) / 10;
		}
		num = num * this.GetAttackSpeedPower(isActor, actorId, true) / 100;
		if (StartBattle.instance.enemyTeamId == 2)
		{
			num /= 2;
		}
		return Mathf.Max(num, 0);
	}

	/// <summary>
	/// The base is actor cell 1107. The enemy side adds the game-level column 1 offset from 100, so
	/// a cell of 120 adds 20. In battle, the opponent's range effects and the Qi damage values for
	/// parts 3 and 4 reduce it. The result is floored at 10.
	/// </summary>
	public int GetAttackSpeedPower(bool isActor, int actorId, bool inBattle)
	{
		int num = int.Parse(DateFile.instance.GetActorDate(actorId, 1107, true));
		if (!isActor)
		{
			num += this.SetGameLevelValue(1, 100) - 100;
		}
		if (inBattle)
		{
			if (BattleSystem.instance.GetGongFaFEffect(30003, !isActor, BattleSystem.instance.ActorId(!isActor, false), 0))
			{
				int weaponId = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
				if (BattleSystem.instance.battleRange >= this.GetWeaponMinRange(!isActor, weaponId) && BattleSystem.instance.battleRange <= this.GetWeaponMaxRange(!isActor, weaponId))
				{
					num = num * 40 / 100;
				}
			}
			if (BattleSystem.instance.GetGongFaFEffect(40003, !isActor, BattleSystem.instance.ActorId(!isActor, false), 0))
			{
				int weaponId2 = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
				if (BattleSystem.instance.battleRange >= this.GetWeaponMinRange(!isActor, weaponId2) && BattleSystem.instance.battleRange <= this.GetWeaponMaxRange(!isActor, weaponId2))
				{
					num = num * 60 / 100;
				}
			}
			num = num * (100 - (this.QiDamagePartValue(actorId, 3) + this.QiDamagePartValue(actorId, 4))) / 100;
		}
		return Mathf.Max(num, 10);
	}

	/// <summary>
	/// 50 plus 15% of item cell 507, clamped to 50..500. For example, 400 gives 110.
	/// </summary>
	public int GetAttackNeedTime(int weaponId)
	{
		int num = 50 + int.Parse(DateFile.instance.GetItemDate(weaponId, 507, true)) * 15 / 100;
		return Mathf.Clamp(num, 50, 500);
	}

	/// <summary>
	/// Unlike the other lookups, this calls ActorId with true as its second argument. It takes item
	/// cell 10 plus actor cell 1105 scaled by item cell 17 as a percent, clamped to 0..100. For
	/// example, 30 + 80*50/100 gives 70.
	/// </summary>
	public int SetAttackMagic(bool isActor, int weaponId)
	{
		int num = BattleSystem.instance.ActorId(isActor, true);
		int num2 = int.Parse(DateFile.instance.GetItemDate(weaponId, 10, true));
		int num3 = int.Parse(DateFile.instance.GetActorDate(num, 1105, true)) * int.Parse(DateFile.instance.GetItemDate(weaponId, 17, true)) / 100;
		int num4 = 100 * (num2 + num3) / 100;
		return Mathf.Clamp(num4, 0, 100);
	}

	public int GetWeaponHit(bool isActor, int actorId, bool inBattle, int weaponId, int typ)
	{
		// Item cell 700 + typ is scaled by weapon use power. Types 1 to 3 also add AttAttr(typ -
		// 1) and a percent from actor cells 92 to 94. Any other typ gets neither.
		int num = int.Parse(DateFile.instance.GetItemDate(weaponId, 700 + typ, true)) * DateFile.instance.GetWeaponUsePower(actorId, weaponId) / 100;
		int num2 = 100;
		switch (typ)
		{
		case 1:
			num += DateFile.instance.AttAttr(actorId, 0, 0);
			num2 += int.Parse(DateFile.instance.GetActorDate(actorId, 92, true)) - 100;
			break;
		case 2:
			num += DateFile.instance.AttAttr(actorId, 1, 0);
			num2 += int.Parse(DateFile.instance.GetActorDate(actorId, 93, true)) - 100;
			break;
		case 3:
			num += DateFile.instance.AttAttr(actorId, 2, 0);
			num2 += int.Parse(DateFile.instance.GetActorDate(actorId, 94, true)) - 100;
			break;
		}
		if (inBattle)
		{
			// Effect 270 averages cell 700 + typ over the items present in slots 301 to 303. It
			// replaces the base only if that average is higher. The average is not scaled by use
			// power.
			if (BattleSystem.instance.GetGongFaFEffect(270, isActor, actorId, 0))
			{
				int num3 = 0;
				int num4 = 0;
				for (int i = 0; i < 3; i++)
				{
					int num5 = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i, false));
					if (num5 > 0)
					{
						num4++;
						num3 += int.Parse(DateFile.instance.GetItemDate(num5, 700 + typ, true));
					}
				}
				if (num4 > 0)
				{
					num3 /= num4;
					if (num < num3)
					{
						num = num3;
					}
				}
			}
			if (isActor)
			{
				// A weapon-change power of 0 or more replaces 100 in the modifier as an offset. A
				// negative value is ignored.
				if (BattleSystem.instance.actorChangeWeaponAddPower >= 0)
				{
					num2 += BattleSystem.instance.actorChangeWeaponAddPower - 100;
				}
			}
			else if (BattleSystem.instance.enemyChangeWeaponAddPower >= 0)
			{
				num2 += BattleSystem.instance.enemyChangeWeaponAddPower - 100;
			}
			bool flag = false;
			if (BattleSystem.instance.GetGongFaFEffect(5212, isActor, actorId, 0))
			{
				flag = true;
				Dictionary<int, int> actorCost = BattleSystem.instance.GetActorCost(isActor);
				List<int> list = new List<int>(actorCost.Keys);
				for (int j = 0; j < list.Count; j++)
				{
					if (actorCost[list[j]] > 1)
					{
						flag = false;
					}
				}
			}
			if (flag)
			{
				num2 += 20;
			}
			int num6 = int.Parse(DateFile.instance.GetItemDate(weaponId, 504, true));
			if (num6 > 0)
			{
				int weaponId2 = BattleSystem.instance.GetWeaponId(!isActor, -1, false);
				int num7 = int.Parse(DateFile.instance.GetItemDate(weaponId2, 5, true));
				int num8 = int.Parse(DateFile.instance.GetItemDate(weaponId2, 506, true));
				switch (num6)
				{
				case 2:
					if (num7 == 5)
					{
						num2 += 30;
					}
					break;
				case 3:
					if (num7 == 9)
					{
						num2 += 30;
					}
					break;
				case 4:
					if (num7 == 10)
					{
						num2 += 30;
					}
					break;
				case 5:
					if (num7 == 39)
					{
						num2 += 30;
					}
					break;
				case 6:
					if (num7 == 11)
					{
						num2 += 30;
					}
					break;
				case 7:
					if (num7 == 7 || num7 == 8)
					{
						num2 += 30;
					}
					break;
				case 8:
					if (num7 == 1 || num7 == 3 || num7 == 38)
					{
						num2 += 30;
					}
					break;
				case 9:
					if (num7 == 2 || num7 == 6 || num7 == 40)
					{
						num2 += 30;
					}
					break;
				case 10:
					if (num7 == 4 || num7 == 12)
					{
						num2 += 30;
					}
					break;
				case 11:
					if (num8 == 1)
					{
						num2 += 30;
					}
					break;
				case 12:
					if (num8 == 2)
					{
						num2 += 30;
					}
					break;
				case 13:
					if (num8 == 3)
					{
						num2 += 30;
					}
					break;
				}
			}
			int actorId2 = BattleSystem.instance.ActorId(!isActor, false);
			int num9 = BattleSystem.instance.NowDefEffectId(!isActor, actorId2);
			// The defender's active defence effect 239 removes 50 from the percent. The enemy side
			// is then scaled by game-level column 3, and the result is floored at 0.
			if (num9 == 239)
			{
				if (BattleSystem.instance.GetGongFaDefEffect(num9, !isActor, actorId2, 0))
				{
					num2 -= 50;
				}
			}
		}
		num = num * num2 / 100;
		if (!isActor)
		{
			num = this.SetGameLevelValue(3, num);
		}
		return Mathf.Max(0, num);
	}

	/// <summary>
	/// Item cell 602 is scaled by use power and then taken at 75%. Effect 5270 can raise the base
	/// to the three-slot average. The opponent's defence effect 5239 lowers the percent to 25. For
	/// example, 200 gives 150, or 50 while 5239 is active.
	/// </summary>
	public int GetWeaponDamage(bool isActor, int actorId, bool inBattle, int weaponId)
	{
		int num = int.Parse(DateFile.instance.GetItemDate(weaponId, 602, true)) * DateFile.instance.GetWeaponUsePower(actorId, weaponId) / 100;
		int num2 = 75;
		if (inBattle)
		{
			if (BattleSystem.instance.GetGongFaFEffect(5270, isActor, actorId, 0))
			{
				int num3 = 0;
				int num4 = 0;
				for (int i = 0; i < 3; i++)
				{
					int num5 = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i, false));
					if (num5 > 0)
					{
						num4++;
						num3 += int.Parse(DateFile.instance.GetItemDate(num5, 602, true));
					}
				}
				if (num4 > 0)
				{
					num3 /= num4;
					if (num < num3)
					{
						num = num3;
					}
				}
			}
			int actorId2 = BattleSystem.instance.ActorId(!isActor, false);
			int num6 = BattleSystem.instance.NowDefEffectId(!isActor, actorId2);
			if (num6 == 5239)
			{
				if (BattleSystem.instance.GetGongFaDefEffect(num6, !isActor, actorId2, 0))
				{
					num2 -= 50;
				}
			}
		}
		return Mathf.Max(0, num * num2 / 100);
	}

	/// <summary>
	/// Item cell 604 + typ is scaled by use power. It is then multiplied by actor cell 97 + typ
	/// plus the Qi type 0 power offset, and the flat Qi type 0 amount is added. Enemies are scaled
	/// by game-level column 5, and the result is floored at 0.
	/// </summary>
	public int GetWeaponDestroy(bool isActor, int actorId, int weaponId, int typ)
	{
		int num = int.Parse(DateFile.instance.GetItemDate(weaponId, 604 + typ, true)) * DateFile.instance.GetWeaponUsePower(actorId, weaponId) / 100;
		int num2 = int.Parse(DateFile.instance.GetActorDate(actorId, 97 + typ, true));
		int maxGongFaSp = DateFile.instance.GetMaxGongFaSp(actorId, 0, true);
		num2 += this.QiPower(actorId, maxGongFaSp, 0) - 100;
		num = num * num2 / 100;
		num += this.QiAddValue(actorId, maxGongFaSp, 0);
		if (!isActor)
		{
			num = this.SetGameLevelValue(5, num);
		}
		return Mathf.Max(0, num);
	}

	public int GetWeaponCd(bool isActor, int weaponId)
	{
		int actorId = BattleSystem.instance.ActorId(isActor, false);
		// 40 plus the amount by which 400 exceeds 40% of item cell 501. The result is then taken
		// as a percent of actor cell 1108, with a floor of 1. For example, 500 gives 240, which
		// cell 1108 at 50 halves to 120. Cells of 1000 or more leave 40.
		int num = 40 + Mathf.Max(400 - int.Parse(DateFile.instance.GetItemDate(weaponId, 501, true)) * 40 / 100, 0);
		num = num * int.Parse(DateFile.instance.GetActorDate(actorId, 1108, true)) / 100;
		return Mathf.Max(1, num);
	}

	public List<int> GetWeaponCost(int weaponId)
	{
		// Splits item cell 7 on '|' and skips empty pieces, so "1||3|" gives [1, 3]. Any non-empty
		// piece that is not an integer makes int.Parse throw.
		string[] array = DateFile.instance.GetItemDate(weaponId, 7, true).Split(new char[]
		{
			'|'
		});
		List<int> list = new List<int>();
		for (int i = 0; i < array.Length; i++)
		{
			if (!((array[i] + "").Length == 0))
			{
				list.Add(int.Parse(array[i]));
			}
		}
		return list;
	}

	/// <summary>
	/// Item cell 502 divided by 10, minus the side's extra attack range, with a floor of 20. For
	/// example, 400 with an extra range of 5 gives 35.
	/// </summary>
	public int GetWeaponMinRange(bool isActor, int weaponId)
	{
		int num = (isActor ? BattleSystem.instance.actorAddAttackRange : BattleSystem.instance.enemyAddAttackRange);
		int num2 = int.Parse(DateFile.instance.GetItemDate(weaponId, 502, true)) / 10 - num;
		return Mathf.Max(num2, 20);
	}

	/// <summary>
	/// Item cell 503 divided by 10, plus the side's extra attack range, capped at 90. Several speed
	/// methods compare battleRange against this range and GetWeaponMinRange.
	/// </summary>
	public int GetWeaponMaxRange(bool isActor, int weaponId)
	{
		int num = (isActor ? BattleSystem.instance.actorAddAttackRange : BattleSystem.instance.enemyAddAttackRange);
		int num2 = int.Parse(DateFile.instance.GetItemDate(weaponId, 503, true)) / 10 + num;
		return Mathf.Min(num2, 90);
	}

	public int GetWeaponAttackAnim(int weaponId)
	{
		return int.Parse(DateFile.instance.GetItemDate(weaponId, 9, true));
	}

	private void Awake()
	{
		// Stores this component in the static instance. A later Awake on another instance
		// overwrites it.
		BattleVaule.instance = this;
	}

	public static BattleVaule instance;

	private const int speedSize = 50;

	private const int attackSpeed = 250;

	private const int maxDp = 5000;

	/// <summary>
	/// Indexed by qiTyp 0 to 3 in QiPower. It sets how many percent each full 10 Qi levels move the
	/// power modifier, before the GongFa strength is applied.
	/// </summary>
	private readonly int[] qiPowerChangeValue = new int[]
	{
		15,
		5,
		10,
		10
	};

	/// <summary>
	/// Does the same for QiAddValue, with different per-type steps from qiPowerChangeValue.
	/// </summary>
	private readonly int[] qiChangeValue = new int[]
	{
		10,
		5,
		15,
		10
	};

	/// <summary>
	/// Read by GetDeferDefuse for the player side. Slot 0 is the defence GongFa id, and slot 1 must
	/// be above 0 for it to count. enemyDefGongFa plays the same role for the enemy.
	/// </summary>
	public int[] actorDefGongFa = new int[3];

	public int[] enemyDefGongFa = new int[3];

	/// <summary>
	/// Each entry is read as a pair. Value 0 is the move GongFa id used by GetMoveSpeed and
	/// GetMoveRange. Value 1 is a percent that scales speed and range, where 100 or more counts for
	/// HaveMoveCost's noBadCost and for effects 30007 and 40007. Only entry 0 feeds speed, range
	/// and HaveMoveCost.
	/// </summary>
	public List<int[]> actorMoveCosts = new List<int[]>();

	public List<int[]> enemyMoveCosts = new List<int[]>();
}
