/*
 * Resolves one gongfa hit between the two battle sides and starts the timed side actions: run,
 * heal, remove poison and rage. ActionGongFaDamage first checks range and power. It then picks a
 * weighted hit part and lets weapon and armor contest hardness and toughness, which may break
 * either item. After that it sums percentage modifiers from equipped gongfa and defense effects,
 * splits the result into strength and magic damage, applies poison, and passes each part to
 * SetDamage. The ActorDo methods write the per-side fields DoOtherTyp, DoOtherPower,
 * DoOtherMaxTime and DoOtherTime, with the bar image taken from battleUseImage[type - 1].
 * DoOtherCanUse and UpdateDoOtherButton read that same state to decide whether another action may
 * start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// Applies one hit from the side given by isActor to the other side. basePower works as a
	/// percentage: it scales the final damage and the poison, and it picks the hit tier (100 and up
	/// is large, 50 to 99 is medium, below 50 is small). Results go out through coroutines and
	/// SetDamage; nothing is returned.
	/// </summary>
	private void ActionGongFaDamage(bool isActor, int basePower)
	{
		// The gongfa comes from the attacking side's field. From here on, every call with !isActor
		// targets the defender.
		int gongFaId = (!isActor) ? enemyNowUseingGongFa : actorNowUseingGongFa;
		// When column 1 of the gongfa row is 5, weaponId stays 0, so weapon table reads use item
		// 0. The item in actor slot 307 then supplies the foot bonus and the poison source
		// instead.
		bool usesFeet = int.Parse(DateFile.instance.gongFaDate[gongFaId][1]) == 5;
		int weaponId = (!usesFeet) ? GetWeaponId(isActor, -1) : 0;
		// Both range ends are inclusive. Outside them, only a message is shown over the defender:
		// no hit part is rolled and no effect fires.
		if (battleRange < GetGongFaMinRange(isActor, weaponId, gongFaId) || battleRange > GetGongFaMaxRange(isActor, weaponId, gongFaId))
		{
			string rangeText = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5003][4]);
			base.StartCoroutine(UpdateDamageText(!isActor, 0, rangeText, 1f));
		}
		else if (basePower <= 0)
		{
			// Zero or negative power shows "0" and stops before any roll, equipment check or
			// poison.
			float waitTime = smallSize;
			string zeroText = DateFile.instance.SetColoer(20002, "0");
			base.StartCoroutine(UpdateDamageText(!isActor, 0, zeroText, waitTime, true));
		}
		else
		{
			int attackerId = ActorId(isActor);
			int defenderId = ActorId(!isActor);
			int defEffectId = NowDefEffectId(!isActor, defenderId);
			float textSize = smallSize;
			// Builds a weighted pool of parts 0 to 9, adding part i as many times as column 21+i
			// of the gongfa row. Example: weights 3 for part 0 and 1 for part 2 give part 0 three
			// chances in four. Parts 3 to 6 are eligible only while the defender's actor value
			// 31+i equals 1.
			List<int> hitParts = new List<int>();
			for (int i = 0; i < 10; i++)
			{
				if (i >= 3 && i <= 6 && int.Parse(DateFile.instance.GetActorDate(defenderId, 31 + i)) != 1)
				{
					continue;
				}
				for (int j = 0; j < int.Parse(DateFile.instance.gongFaDate[gongFaId][21 + i]); j++)
				{
					hitParts.Add(i);
				}
			}
			// An empty pool, where every weight is zero or excluded, falls back to part 0.
			int hitPart = (hitParts.Count <= 0) ? 0 : hitParts[Random.Range(0, hitParts.Count)];
			// These attacker effects on parts 0, 1 and 2 fire before armor is checked, even when
			// the hit later deals no damage.
			if (hitPart == 0 || hitPart == 1)
			{
				if (GetGongFaFEffect(273, isActor, attackerId))
				{
					ChangeDamagePart(!isActor, defenderId, hitPart, 1);
				}
			}
			if (hitPart == 2 && GetGongFaFEffect(275, isActor, attackerId))
			{
				ChangeActorSp(isActor, Random.Range(0, 4));
			}
			if (hitPart == 2 && GetGongFaFEffect(5275, isActor, attackerId))
			{
				ChangeActorSp(!isActor, Random.Range(0, 4), -1);
			}
			// Weapon hardness (601) and toughness (603) are read here. remainingHardness starts at
			// full weapon hardness and is lowered by armor; it later scales the strength share.
			int weaponHardness = int.Parse(DateFile.instance.GetItemDate(weaponId, 601));
			int weaponToughness = int.Parse(DateFile.instance.GetItemDate(weaponId, 603));
			int remainingHardness = weaponHardness;
			// The four flags can only become true when the defender's armor breaks against the
			// weapon and its column 504 matches the listed value.
			bool reduceStrengthDamage = false;
			bool reflectStrengthDamage = false;
			bool reduceMagicDamage = false;
			bool reflectMagicDamage = false;
			int armorId = 0;
			// Column 98 of the body part row names the defender's armor slot. A value of 0 skips
			// the whole armor contest, so hardness stays full and nothing can break.
			int armorSlot = int.Parse(DateFile.instance.bodyInjuryDate[hitPart][98]);
			if (armorSlot != 0)
			{
				int armorHardness = 0;
				int armorToughness = 0;
				bool breakArmor = false;
				bool doubleArmorHardness = false;
				// The defender's active defense effect is applied before the armor item's own
				// stats are added. Only 5268 marks the armor to break instead of strengthening it,
				// and that happens only if an armor item is equipped.
				switch (defEffectId)
				{
				case 245:
					if (GetGongFaDefEffect(defEffectId, !isActor, defenderId))
					{
						armorHardness += 1000;
						ShowBattleState(defEffectId, !isActor);
					}
					break;
				case 5245:
					if (GetGongFaDefEffect(defEffectId, !isActor, defenderId))
					{
						armorToughness += 1000;
						ShowBattleState(defEffectId, !isActor);
					}
					break;
				case 268:
					if (GetGongFaDefEffect(defEffectId, !isActor, defenderId))
					{
						doubleArmorHardness = true;
						ShowBattleState(defEffectId, !isActor);
					}
					break;
				case 5268:
					if (GetGongFaDefEffect(defEffectId, !isActor, defenderId))
					{
						breakArmor = true;
					}
					break;
				}
				// With an empty slot, armorId stays 0. Only toughness added by a defense effect
				// can still matter, in the check below this block.
				armorId = int.Parse(DateFile.instance.GetActorDate(defenderId, armorSlot));
				if (armorId != 0)
				{
					armorHardness += int.Parse(DateFile.instance.GetItemDate(armorId, 601));
					// Doubling comes after the defense bonus, so 245 combined with doubling gives
					// (1000 + item hardness) * 2.
					if (doubleArmorHardness)
					{
						armorHardness *= 2;
					}
					int armorEffect = int.Parse(DateFile.instance.GetItemDate(armorId, 504));
					if (armorEffect > 0)
					{
						switch (armorEffect)
						{
						case 301:
							// Armor effects 301 and 304 add half of a GetDeferDefuse value, with
							// the fourth argument differing between the two.
							armorHardness += BattleVaule.instance.GetDeferDefuse(isActor, defenderId, true) / 2;
							break;
						case 304:
							armorHardness += BattleVaule.instance.GetDeferDefuse(isActor, defenderId, true, 1) / 2;
							break;
						}
					}
					// 266 clears armor hardness only when the weapon is already harder. 5266
					// always clears it, but also calls EquipBreak on the attacker's own weapon
					// with 100.
					if (armorHardness < weaponHardness && GetGongFaFEffect(266, isActor, attackerId))
					{
						armorHardness = 0;
					}
					if (GetGongFaFEffect(5266, isActor, attackerId))
					{
						armorHardness = 0;
						EquipBreak(attackerId, weaponId, 2, 100);
					}
					// breakArmor sets remainingHardness to 0 before the subtraction below, so the
					// Max keeps it at 0 whatever the armor is.
					if (breakArmor)
					{
						remainingHardness = 0;
						EquipBreak(defenderId, armorId, 1, 100);
						ShowBattleState(5268, !isActor);
					}
					// Example: weapon hardness 80 against armor 30 leaves 50; against armor 100 it
					// leaves 0.
					remainingHardness = Mathf.Max(0, remainingHardness - armorHardness);
					armorToughness += int.Parse(DateFile.instance.GetItemDate(armorId, 603));
					if (armorEffect > 0)
					{
						switch (armorEffect)
						{
						case 305:
							armorToughness += BattleVaule.instance.GetDeferDefuse(isActor, defenderId, true) / 2;
							break;
						case 308:
							armorToughness += BattleVaule.instance.GetDeferDefuse(isActor, defenderId, true, 1) / 2;
							break;
						}
					}
					// The test is strict, and it uses armor hardness after any clearing by 266 or
					// 5266. The armor effect flags follow the return value of EquipBreak.
					if (weaponHardness > armorHardness)
					{
						bool armorBroken = EquipBreak(defenderId, armorId, 1, 20);
						if (armorEffect > 0)
						{
							switch (armorEffect)
							{
							case 302:
								reduceStrengthDamage = armorBroken;
								break;
							case 303:
								reflectStrengthDamage = armorBroken;
								break;
							case 306:
								reduceMagicDamage = armorBroken;
								break;
							case 307:
								reflectMagicDamage = armorBroken;
								break;
							}
						}
					}
				}
				// This test sits outside the armorId check, so toughness from defense effect 5245
				// alone can put the attacker's weapon at risk even with no armor item.
				if (armorToughness > weaponToughness)
				{
					EquipBreak(attackerId, weaponId, 1, 20);
				}
			}
			// Weapon damage is split by magicPercent, and the strength share is scaled between 50%
			// and 100% by the fraction of hardness left. Example: 200 damage at 30% magic gives 60
			// magic; 140 strength times (50 + 50*50/80 = 81)% gives 113.
			int weaponDamage = BattleVaule.instance.GetWeaponDamage(isActor, attackerId, true, weaponId);
			int magicPercent = BattleVaule.instance.SetAttackMagic(isActor, weaponId);
			int magicDamage = weaponDamage * magicPercent / 100;
			// Max(1, weaponHardness) prevents division by zero when weapon hardness is 0, such as
			// for item 0.
			int strengthDamage = weaponDamage * (100 - magicPercent) / 100 * (50 + remainingHardness * 50 / Mathf.Max(1, weaponHardness)) / 100;
			// Bonuses and penalties add up here in percentage points and are applied to
			// gongFaPower once, further down.
			int gongFaPercent = 100;
			int gongFaPower = BattleVaule.instance.SetGongFaValue(isActor, attackerId, true, gongFaId, 604, weaponId);
			if (GetGongFaFEffect(235, isActor, attackerId))
			{
				gongFaPercent += 30;
			}
			if (usesFeet)
			{
				int footItemId = int.Parse(DateFile.instance.GetActorDate(attackerId, 307));
				// The foot item counts only when its id is positive and its column 901 is
				// positive.
				if (footItemId > 0 && int.Parse(DateFile.instance.GetItemDate(footItemId, 901)) > 0)
				{
					gongFaPercent += DateFile.instance.GetFootDamage(footItemId);
				}
			}
			bool attackQiBonus = false;
			bool defendQiPenalty = false;
			// The defender's qi type is mapped through column 201 of qiValueStateDate before it is
			// compared with the power rows.
			int defenderQiTyp = int.Parse(DateFile.instance.qiValueStateDate[DateFile.instance.GetActorQiTyp(defenderId)][201]);
			Dictionary<int, int[]> attackerGongFas = DateFile.instance.GetActorEquipGongFa(attackerId);
			// Only equipped gongfa at level 5 or above, and of a type other than 2, are
			// considered; the power row comes from column 103+type. Column 6 of that row holds two
			// values joined by "&". The first must match column 4 of the current gongfa and the
			// second the defender's qi. Each matching entry adds 30, but the state is shown once.
			for (int k = 0; k < attackerGongFas[0].Length; k++)
			{
				int equipGongFaId = attackerGongFas[0][k];
				if (equipGongFaId <= 0 || DateFile.instance.GetGongFaFLevel(attackerId, equipGongFaId) < 5)
				{
					continue;
				}
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(attackerId, equipGongFaId);
				if (gongFaFTyp != 2)
				{
					int powerId = int.Parse(DateFile.instance.gongFaDate[equipGongFaId][103 + gongFaFTyp]);
					int requiredTyp = int.Parse(DateFile.instance.gongFaFPowerDate[powerId][6].Split('&')[0]);
					if (requiredTyp > 0 && int.Parse(DateFile.instance.gongFaDate[gongFaId][4]) == requiredTyp)
					{
						int requiredQiTyp = int.Parse(DateFile.instance.gongFaFPowerDate[powerId][6].Split('&')[1]);
						if (requiredQiTyp > 0 && defenderQiTyp == requiredQiTyp)
						{
							attackQiBonus = true;
							gongFaPercent += 30;
						}
					}
				}
			}
			if (attackQiBonus)
			{
				ShowBattleState(10011, isActor);
			}
			// Mirrors the attacker loop for the defender, but reads column 5 with its two parts in
			// the opposite order; each match subtracts 30.
			Dictionary<int, int[]> defenderGongFas = DateFile.instance.GetActorEquipGongFa(defenderId);
			for (int l = 0; l < defenderGongFas[0].Length; l++)
			{
				int equipGongFaId = defenderGongFas[0][l];
				if (equipGongFaId <= 0 || DateFile.instance.GetGongFaFLevel(defenderId, equipGongFaId) < 5)
				{
					continue;
				}
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(defenderId, equipGongFaId);
				if (gongFaFTyp != 2)
				{
					int powerId = int.Parse(DateFile.instance.gongFaDate[equipGongFaId][103 + gongFaFTyp]);
					int requiredQiTyp = int.Parse(DateFile.instance.gongFaFPowerDate[powerId][5].Split('&')[0]);
					if (requiredQiTyp > 0 && defenderQiTyp == requiredQiTyp)
					{
						int requiredTyp = int.Parse(DateFile.instance.gongFaFPowerDate[powerId][5].Split('&')[1]);
						if (requiredTyp > 0 && int.Parse(DateFile.instance.gongFaDate[gongFaId][4]) == requiredTyp)
						{
							defendQiPenalty = true;
							gongFaPercent -= 30;
						}
					}
				}
			}
			if (defendQiPenalty)
			{
				ShowBattleState(10012, !isActor);
			}
			// 254 and 5254 depend on the attacker's type for the current gongfa (1 and 0). 282
			// applies to parts 0 and 1, and 5282 to parts 3 to 6.
			switch (defEffectId)
			{
			case 254:
				if (DateFile.instance.GetGongFaFTyp(attackerId, gongFaId) == 1 && GetGongFaDefEffect(defEffectId, !isActor, defenderId))
				{
					gongFaPercent -= 40;
				}
				break;
			case 5254:
				if (DateFile.instance.GetGongFaFTyp(attackerId, gongFaId) == 0 && GetGongFaDefEffect(defEffectId, !isActor, defenderId))
				{
					gongFaPercent -= 40;
				}
				break;
			case 282:
				if ((hitPart == 0 || hitPart == 1) && GetGongFaDefEffect(defEffectId, !isActor, defenderId))
				{
					gongFaPercent -= 30;
				}
				break;
			case 5282:
				if (hitPart >= 3 && hitPart <= 6 && GetGongFaDefEffect(defEffectId, !isActor, defenderId))
				{
					gongFaPercent -= 30;
				}
				break;
			}
			// For each of the six poison values, adds one point per 50, capped at 10 per type, for
			// at most +60. 290 reads the defender's poisons and 5290 the attacker's own.
			if (GetGongFaFEffect(290, isActor, attackerId))
			{
				for (int m = 0; m < 6; m++)
				{
					gongFaPercent += Mathf.Min(DateFile.instance.battleActorsPoisons[defenderId][m] / 50, 10);
				}
			}
			if (GetGongFaFEffect(5290, isActor, attackerId))
			{
				for (int n = 0; n < 6; n++)
				{
					gongFaPercent += Mathf.Min(DateFile.instance.battleActorsPoisons[attackerId][n] / 50, 10);
				}
			}
			// Integer math: power 500 at 130% becomes 650. A negative percent makes power
			// negative, and the clamps below then zero both shares.
			gongFaPower = gongFaPower * gongFaPercent / 100;
			// Both overrides come after the percent step. The second replaces the value outright
			// on player attacks when enemyTeamId is 4.
			if (StartBattle.instance.enemyTeamId == 2 && DateFile.instance.teachingOpening == 303)
			{
				gongFaPower *= 10;
			}
			if (StartBattle.instance.enemyTeamId == 4 && isActor)
			{
				gongFaPower = 10000;
			}
			// spPercent splits gongfa power between magic (spPercent) and strength (the rest).
			// Each share is clamped to 0..power, then scaled by attacker value 96 for magic and 95
			// for strength as percentages. Example: power 650 at 40 gives 260 magic and 390
			// strength before that scaling.
			int spPercent = BattleVaule.instance.SetGongFaSpDamage(ActorId(isActor, doneAny: false), gongFaId);
			int totalMagicDamage = (magicDamage + Mathf.Clamp(gongFaPower * spPercent / 100, 0, gongFaPower)) * int.Parse(DateFile.instance.GetActorDate(attackerId, 96)) / 100;
			int totalStrengthDamage = (strengthDamage + Mathf.Clamp(gongFaPower * (100 - spPercent) / 100, 0, gongFaPower)) * int.Parse(DateFile.instance.GetActorDate(attackerId, 95)) / 100;
			// Halving from a broken armor's effect applies only when that part is positive.
			if (reduceStrengthDamage && totalStrengthDamage > 0)
			{
				totalStrengthDamage = totalStrengthDamage * 50 / 100;
				ShowBattleState(10301, !isActor);
			}
			if (reduceMagicDamage && totalMagicDamage > 0)
			{
				totalMagicDamage = totalMagicDamage * 50 / 100;
				ShowBattleState(10303, !isActor);
			}
			// If both parts are zero or less, it shows "0" and returns before qi damage, poison
			// and the hit sound.
			if (totalStrengthDamage <= 0 && totalMagicDamage <= 0)
			{
				string zeroText = DateFile.instance.SetColoer(20002, "0");
				base.StartCoroutine(UpdateDamageText(!isActor, 0, zeroText, textSize, true));
				return;
			}
			// Needs column 37 to be positive and basePower to reach it. Parts above 6 are replaced
			// by a random part 0 to 6, since the integer Random.Range excludes its upper bound.
			int qiDamageNeed = int.Parse(DateFile.instance.gongFaDate[gongFaId][37]);
			if (qiDamageNeed > 0 && basePower >= qiDamageNeed)
			{
				ChangeQiDamagePart(isActor, attackerId, defenderId, (hitPart <= 6) ? hitPart : Random.Range(0, 7));
			}
			// For poison types 0 to 5, collects positive values from three sources, each scaled by
			// basePower: the gongfa, the weapon or foot item, and the defender's armor (read with
			// !isActor).
			Dictionary<int, int> gongFaPoisons = new Dictionary<int, int>();
			Dictionary<int, int> weaponPoisons = new Dictionary<int, int>();
			Dictionary<int, int> armorPoisons = new Dictionary<int, int>();
			for (int poisonTyp = 0; poisonTyp < 6; poisonTyp++)
			{
				int gongFaPoison = BattleVaule.instance.GetAttackPoison(isActor, 0, poisonTyp, gongFaId);
				if (gongFaPoison > 0)
				{
					gongFaPoisons.Add(poisonTyp, gongFaPoison * basePower / 100);
				}
				int poisonItemId = ((!usesFeet) ? weaponId : int.Parse(DateFile.instance.GetActorDate(attackerId, 307)));
				int weaponPoison = BattleVaule.instance.GetAttackPoison(isActor, poisonItemId, poisonTyp, 0);
				if (weaponPoison > 0)
				{
					weaponPoisons.Add(poisonTyp, weaponPoison * basePower / 100);
				}
				int armorPoison = BattleVaule.instance.GetAttackPoison(!isActor, armorId, poisonTyp, 0);
				if (armorPoison > 0)
				{
					armorPoisons.Add(poisonTyp, armorPoison * basePower / 100);
				}
			}
			// One gongfa poison type is chosen at random, and weapon poison of the same type is
			// added to it. Weapon poison alone is used only when the gongfa has none. Armor poison
			// goes back to the attacker on its own roll.
			if (gongFaPoisons.Count > 0)
			{
				List<int> poisonTyps = new List<int>(gongFaPoisons.Keys);
				int chosenTyp = poisonTyps[Random.Range(0, poisonTyps.Count)];
				int poisonValue = gongFaPoisons[chosenTyp];
				if (weaponPoisons.ContainsKey(chosenTyp))
				{
					poisonValue += weaponPoisons[chosenTyp];
				}
				SetPoisonDamage(!isActor, defenderId, chosenTyp, poisonValue);
			}
			else if (weaponPoisons.Count > 0)
			{
				List<int> poisonTyps = new List<int>(weaponPoisons.Keys);
				int chosenTyp = poisonTyps[Random.Range(0, poisonTyps.Count)];
				SetPoisonDamage(!isActor, defenderId, chosenTyp, weaponPoisons[chosenTyp]);
			}
			if (armorPoisons.Count > 0)
			{
				List<int> poisonTyps = new List<int>(armorPoisons.Keys);
				int chosenTyp = poisonTyps[Random.Range(0, poisonTyps.Count)];
				SetPoisonDamage(isActor, attackerId, chosenTyp, armorPoisons[chosenTyp]);
			}
			// heavyHit forces the large tier on parts 0 and 1 when the part's DamagePartValue is
			// positive and the attacker has 5273.
			bool heavyHit = (hitPart == 0 || hitPart == 1) && BattleVaule.instance.DamagePartValue(defenderId, hitPart) > 0 && GetGongFaFEffect(5273, isActor, attackerId);
			List<string> injuryIds = new List<string>();
			if (totalStrengthDamage > 0)
			{
				// Defense type 0 is clamped into a multiplier of 25% to 300%, then basePower is
				// applied, with at least 1 damage. Example: 390 against defense 40 gives 234; at
				// basePower 80 that becomes 187.
				int attackDef = BattleVaule.instance.GetAttackDef(isActor, attackerId, defenderId, weaponId, gongFaId, 0);
				int hitDamage = Mathf.Max(totalStrengthDamage * Mathf.Clamp(100 - attackDef, 25, 300) / 100 * basePower / 100, 1);
				AI_SetDef(!isActor, attackDef);
				// The tier picks injury list column 3, 2 or 1 of the body part row, plus the
				// animation and text size. The list holds ids separated by "|", and one is drawn
				// at random.
				if (basePower >= 100 || heavyHit)
				{
					textSize = largeSize;
					injuryIds = new List<string>(DateFile.instance.bodyInjuryDate[hitPart][3].Split('|'));
					// The last argument is true when the defending side has a helper index set.
					PlayAnimation(0, "H_005", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
					AI_SetDangerGongFa(!isActor, gongFaId);
				}
				else if (basePower >= 50)
				{
					textSize = mediumSize;
					injuryIds = new List<string>(DateFile.instance.bodyInjuryDate[hitPart][2].Split('|'));
					PlayAnimation(0, "H_004", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
					AI_SetDangerGongFa(!isActor, gongFaId);
				}
				else
				{
					injuryIds = new List<string>(DateFile.instance.bodyInjuryDate[hitPart][1].Split('|'));
					PlayAnimation(0, "H_003", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
				}
				int injuryId = int.Parse(injuryIds[Random.Range(0, injuryIds.Count)]);
				int damage = hitDamage;
				// Reflection and the counters 30009 and 40009 hit the attacker before the
				// defender's main SetDamage. At spPercent 50 the counters are skipped. At 40,
				// 30009 gives |50+100| = 150% and 40009 gives 75%; at 60 they give 50% and 25%.
				if (reflectStrengthDamage && damage > 0)
				{
					SetDamage(isActor, 0, injuryId, damage * 30 / 100, attackerId, defenderId, textSize);
					ShowBattleState(10302, !isActor);
				}
				if (spPercent != 50)
				{
					if (GetGongFaFEffect(30009, !isActor, defenderId))
					{
						SetDamage(isActor, 0, injuryId, damage * Mathf.Abs(50 + (50 - spPercent) * 10) / 100, attackerId, defenderId, textSize);
					}
					if (GetGongFaFEffect(40009, !isActor, defenderId))
					{
						SetDamage(isActor, 0, injuryId, damage * Mathf.Abs(25 + (50 - spPercent) * 5) / 100, attackerId, defenderId, textSize);
					}
				}
				// The defender's run handling is called before its damage is applied.
				AttackEndActorDoRun(!isActor);
				SetDamage(!isActor, 0, injuryId, damage, defenderId, attackerId, textSize, true);
			}
			// Same as the strength branch, using defense type 1, injury columns 13, 12 and 11, and
			// reflect state 10304. A small magic tier does not reset textSize, so it keeps any
			// size the strength branch set.
			if (totalMagicDamage > 0)
			{
				int attackDef = BattleVaule.instance.GetAttackDef(isActor, attackerId, defenderId, weaponId, gongFaId, 1);
				int hitDamage = Mathf.Max(totalMagicDamage * Mathf.Clamp(100 - attackDef, 25, 300) / 100 * basePower / 100, 1);
				AI_SetDef(!isActor, attackDef, 1);
				if (basePower >= 100 || heavyHit)
				{
					textSize = largeSize;
					injuryIds = new List<string>(DateFile.instance.bodyInjuryDate[hitPart][13].Split('|'));
					PlayAnimation(0, "H_005", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
					AI_SetDangerGongFa(!isActor, gongFaId);
				}
				else if (basePower >= 50)
				{
					textSize = mediumSize;
					injuryIds = new List<string>(DateFile.instance.bodyInjuryDate[hitPart][12].Split('|'));
					PlayAnimation(0, "H_004", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
					AI_SetDangerGongFa(!isActor, gongFaId);
				}
				else
				{
					injuryIds = new List<string>(DateFile.instance.bodyInjuryDate[hitPart][11].Split('|'));
					PlayAnimation(0, "H_003", false, !isActor, (isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1));
				}
				int injuryId = int.Parse(injuryIds[Random.Range(0, injuryIds.Count)]);
				int damage = hitDamage;
				if (reflectMagicDamage && damage > 0)
				{
					SetDamage(isActor, 1, injuryId, damage * 30 / 100, attackerId, defenderId, textSize);
					ShowBattleState(10304, !isActor);
				}
				if (spPercent != 50)
				{
					if (GetGongFaFEffect(30009, !isActor, defenderId))
					{
						SetDamage(isActor, 1, injuryId, damage * Mathf.Abs(50 + (50 - spPercent) * 10) / 100, attackerId, defenderId, textSize);
					}
					if (GetGongFaFEffect(40009, !isActor, defenderId))
					{
						SetDamage(isActor, 1, injuryId, damage * Mathf.Abs(25 + (50 - spPercent) * 5) / 100, attackerId, defenderId, textSize);
					}
				}
				AttackEndActorDoRun(!isActor);
				SetDamage(!isActor, 1, injuryId, damage, defenderId, attackerId, textSize, true);
			}
			// The hit sound comes from column 508 of the weapon item and plays only when damage
			// went through.
			DateFile.instance.PlayeBattleHitSE(int.Parse(DateFile.instance.GetItemDate(weaponId, 508)));
		}
	}

	/// <summary>
	/// When the opposing side has a helper, that helper leaves after 0.5 seconds; the attacker's
	/// gongfa name window then closes.
	/// </summary>
	private void ActionEventUseGongFaEnd(bool isActor)
	{
		if ((isActor && otherEnemyIndex != -1) || (!isActor && otherActorIndex != -1))
		{
			base.StartCoroutine(DefGongFaBattlerOut(0.5f, !isActor));
		}
		base.StartCoroutine(CloseGongFaNameWindow(isActor));
	}

	// the helper who came in to take the gongfa leaves again
	private System.Collections.IEnumerator DefGongFaBattlerOut(float waitTime, bool isActor)
	{
		// The helper index is chosen from the side passed in, and ActionEventUseGongFaEnd passes
		// the defender.
		return OtherBattlerOut(isActor, isActor ? otherActorIndex : otherEnemyIndex, waitTime, false);
	}

	/// <summary>
	/// Type 4. The bar length is 600 minus move speed, with a floor of 200: speed 250 gives 350,
	/// and speed 500 or more gives 200.
	/// </summary>
	public void ActorDoRun(bool isActor)
	{
		if (isActor)
		{
			actorDoOtherTyp = 4;
			actorOtherDoImage.sprite = GetSprites.instance.battleUseImage[actorDoOtherTyp - 1];
			actorOtherDoBar.fillAmount = 0f;
			actorDoOtherMaxTime = Mathf.Max(600 - BattleVaule.instance.GetMoveSpeed(isActor, ActorId(isActor, doneAny: false), true, BattleVaule.instance.HaveMoveCost(isActor, true, false, false), 0), 200);
			actorDoOtherTime = 0f;
		}
		else
		{
			enemyDoOtherTyp = 4;
			enemyOtherDoImage.sprite = GetSprites.instance.battleUseImage[enemyDoOtherTyp - 1];
			enemyOtherDoBar.fillAmount = 0f;
			enemyDoOtherMaxTime = Mathf.Max(600 - BattleVaule.instance.GetMoveSpeed(isActor, ActorId(isActor, doneAny: false), true, BattleVaule.instance.HaveMoveCost(isActor, true, false, false), 0), 200);
			enemyDoOtherTime = 0f;
		}
	}

	/// <summary>
	/// Type 1 uses one heal charge keyed by the acting actor id. Power is actor value 23, raised by
	/// the actor's own power column 141 and lowered by the opponent's column 142, under the same
	/// level and type filter as the damage code.
	/// </summary>
	public void ActorDoHeal(bool isActor)
	{
		int actorId = ActorId(isActor, doneAny: false);
		int otherId = ActorId(!isActor, doneAny: false);
		if (isActor)
		{
			actorDoOtherTyp = 1;
			actorDoHealSize[actorId]--;
			actorOtherDoImage.sprite = GetSprites.instance.battleUseImage[actorDoOtherTyp - 1];
			actorOtherDoBar.fillAmount = 0f;
			actorDoOtherPower = int.Parse(DateFile.instance.GetActorDate(actorId, 23));
			int healPercent = 100;
			Dictionary<int, int[]> ownGongFas = DateFile.instance.GetActorEquipGongFa(actorId);
			for (int i = 0; i < ownGongFas[0].Length; i++)
			{
				int equipGongFaId = ownGongFas[0][i];
				if (equipGongFaId <= 0 || DateFile.instance.GetGongFaFLevel(actorId, equipGongFaId) < 5)
				{
					continue;
				}
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(actorId, equipGongFaId);
				if (gongFaFTyp != 2)
				{
					healPercent += int.Parse(DateFile.instance.gongFaFPowerDate[int.Parse(DateFile.instance.gongFaDate[equipGongFaId][103 + gongFaFTyp])][141]);
				}
			}
			Dictionary<int, int[]> otherGongFas = DateFile.instance.GetActorEquipGongFa(otherId);
			for (int j = 0; j < otherGongFas[0].Length; j++)
			{
				int equipGongFaId = otherGongFas[0][j];
				if (equipGongFaId <= 0 || DateFile.instance.GetGongFaFLevel(otherId, equipGongFaId) < 5)
				{
					continue;
				}
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(otherId, equipGongFaId);
				if (gongFaFTyp != 2)
				{
					healPercent -= int.Parse(DateFile.instance.gongFaFPowerDate[int.Parse(DateFile.instance.gongFaDate[equipGongFaId][103 + gongFaFTyp])][142]);
				}
			}
			actorDoOtherPower = actorDoOtherPower * healPercent / 100;
			// Example: power 400 at 120% gives 480, and 15 * (600 - 240) / 100 = 54. Power of 1000
			// or more hits the floor of 100, which gives 15.
			actorDoOtherMaxTime = 15 * Mathf.Max(600 - actorDoOtherPower / 2, 100) / 100;
			actorDoOtherTime = 0f;
		}
		else
		{
			enemyDoOtherTyp = 1;
			enemyDoHealSize[actorId]--;
			enemyOtherDoImage.sprite = GetSprites.instance.battleUseImage[enemyDoOtherTyp - 1];
			enemyOtherDoBar.fillAmount = 0f;
			enemyDoOtherPower = int.Parse(DateFile.instance.GetActorDate(actorId, 23));
			int healPercent = 100;
			Dictionary<int, int[]> ownGongFas = DateFile.instance.GetActorEquipGongFa(actorId);
			for (int k = 0; k < ownGongFas[0].Length; k++)
			{
				int equipGongFaId = ownGongFas[0][k];
				if (equipGongFaId <= 0 || DateFile.instance.GetGongFaFLevel(actorId, equipGongFaId) < 5)
				{
					continue;
				}
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(actorId, equipGongFaId);
				if (gongFaFTyp != 2)
				{
					healPercent += int.Parse(DateFile.instance.gongFaFPowerDate[int.Parse(DateFile.instance.gongFaDate[equipGongFaId][103 + gongFaFTyp])][141]);
				}
			}
			Dictionary<int, int[]> otherGongFas = DateFile.instance.GetActorEquipGongFa(otherId);
			for (int l = 0; l < otherGongFas[0].Length; l++)
			{
				int equipGongFaId = otherGongFas[0][l];
				if (equipGongFaId <= 0 || DateFile.instance.GetGongFaFLevel(otherId, equipGongFaId) < 5)
				{
					continue;
				}
				int gongFaFTyp = DateFile.instance.GetGongFaFTyp(otherId, equipGongFaId);
				if (gongFaFTyp != 2)
				{
					healPercent -= int.Parse(DateFile.instance.gongFaFPowerDate[int.Parse(DateFile.instance.gongFaDate[equipGongFaId][103 + gongFaFTyp])][142]);
				}
			}
			enemyDoOtherPower = enemyDoOtherPower * healPercent / 100;
			enemyDoOtherMaxTime = 15 * Mathf.Max(600 - enemyDoOtherPower / 2, 100) / 100;
			enemyDoOtherTime = 0f;
		}
	}

	/// <summary>
	/// Type 2 uses one remove-poison charge. Power is actor value 1110 with no percent modifiers,
	/// and the time formula matches heal.
	/// </summary>
	public void ActorDoRemovePoison(bool isActor)
	{
		int actorId = ActorId(isActor, doneAny: false);
		if (isActor)
		{
			actorDoOtherTyp = 2;
			actorDoRemovePoisonSize[actorId]--;
			actorOtherDoImage.sprite = GetSprites.instance.battleUseImage[actorDoOtherTyp - 1];
			actorOtherDoBar.fillAmount = 0f;
			actorDoOtherPower = int.Parse(DateFile.instance.GetActorDate(actorId, 1110));
			actorDoOtherMaxTime = 15 * Mathf.Max(600 - actorDoOtherPower / 2, 100) / 100;
			actorDoOtherTime = 0f;
		}
		else
		{
			enemyDoOtherTyp = 2;
			enemyDoRemovePoisonSize[actorId]--;
			enemyOtherDoImage.sprite = GetSprites.instance.battleUseImage[enemyDoOtherTyp - 1];
			enemyOtherDoBar.fillAmount = 0f;
			enemyDoOtherPower = int.Parse(DateFile.instance.GetActorDate(actorId, 1110));
			enemyDoOtherMaxTime = 15 * Mathf.Max(600 - enemyDoOtherPower / 2, 100) / 100;
			enemyDoOtherTime = 0f;
		}
	}

	/// <summary>
	/// Type 3 uses one rage charge. spSize = ceil(30000 / (magic + strength)) clamped to 1..3: a
	/// sum of 12000 gives 3, 20000 gives 2, and 30000 or more gives 1.
	/// </summary>
	public void ActorDoRage(bool isActor)
	{
		int actorId = ActorId(isActor, doneAny: false);
		if (isActor)
		{
			actorDoOtherTyp = 3;
			actorDoRageSize[actorId]--;
			actorOtherDoImage.sprite = GetSprites.instance.battleUseImage[actorDoOtherTyp - 1];
			actorOtherDoBar.fillAmount = 0f;
			int spSize = Mathf.Clamp(Mathf.CeilToInt(30000f / (actorMagic + actorStrength)), 1, 3);
			// Each unit by which RandChangeSp falls short of spSize costs 35, and a full result
			// gives 100. The time is fixed at 15.
			actorDoOtherPower = Mathf.Min(100 - 35 * (spSize - RandChangeSp(isActor, spSize, true)), 100);
			actorDoOtherMaxTime = 15;
			actorDoOtherTime = 0f;
		}
		else
		{
			enemyDoOtherTyp = 3;
			enemyDoRageSize[actorId]--;
			enemyOtherDoImage.sprite = GetSprites.instance.battleUseImage[enemyDoOtherTyp - 1];
			enemyOtherDoBar.fillAmount = 0f;
			int spSize = Mathf.Clamp(Mathf.CeilToInt(30000f / (enemyMagic + enemyStrength)), 1, 3);
			enemyDoOtherPower = Mathf.Min(100 - 35 * (spSize - RandChangeSp(isActor, spSize, true)), 100);
			enemyDoOtherMaxTime = 15;
			enemyDoOtherTime = 0f;
		}
	}

	/// <summary>
	/// A new side action may start only when no gongfa is queued or in use and no side action is
	/// set or running.
	/// </summary>
	private bool DoOtherCanUse(bool isActor)
	{
		if (isActor)
		{
			return actorNeedUseGongFa == 0 && actorUseGongFaId == 0 && actorDoOtherTyp == 0 && actorDoingOtherTyp == 0;
		}
		return enemyNeedUseGongFa == 0 && enemyUseGongFaId == 0 && enemyDoOtherTyp == 0 && enemyDoingOtherTyp == 0;
	}

	private void UpdateDoOtherButton()
	{
		int key = ActorId(true, doneAny: false);
		// Count text uses color 20010 at zero or below and 20003 otherwise.
		doHealSizeText.text = DateFile.instance.SetColoer((actorDoHealSize[key] <= 0) ? 20010 : 20003, actorDoHealSize[key].ToString());
		doRemovePoisonSizeText.text = DateFile.instance.SetColoer((actorDoRemovePoisonSize[key] <= 0) ? 20010 : 20003, actorDoRemovePoisonSize[key].ToString());
		// Repeats the player condition of DoOtherCanUse and also needs battleGo. Running
		// additionally needs actorBattleCanRun and a range of at least 90.
		bool interactable = battleGo && actorNeedUseGongFa == 0 && actorUseGongFaId == 0 && actorDoOtherTyp == 0 && actorDoingOtherTyp == 0;
		doHealButton.interactable = interactable && actorDoHealSize[key] > 0;
		doRemovePoisonButton.interactable = interactable && actorDoRemovePoisonSize[key] > 0;
		battlerRunButton.interactable = interactable && actorBattleCanRun && battleRange >= 90;
		// The bars follow DoingOtherTyp, not the DoOtherTyp that the ActorDo methods set.
		actorOtherDoBar.gameObject.SetActive(actorDoingOtherTyp > 0);
		enemyOtherDoBar.gameObject.SetActive(enemyDoingOtherTyp > 0);
	}
}
