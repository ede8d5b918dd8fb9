/*
 * Builds the party panel of the actor menu from the shared game data: the five team slots with
 * faces, names, favor, averaged resources and feature star icons, plus a family list shown in one
 * of five tabbed layouts. SetActorTeam refreshes the slots and then calls SetTeamList, which
 * clears and re-instantiates every list row. Star counts come from SetTeamActorStar, which folds
 * an actor's feature stars into a dominant kind and a count. The TeamListNSort methods run only
 * when SetTeamList is asked to re-sort; they rebuild the shared newTeamList field through
 * SortTeamList, and each call flips its own direction flag. Rows are built in that stored order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class ActorMenu : MonoBehaviour
{
	/// <summary>
	/// Refreshes the five team slots, where a negative id in acotrTeamDate marks an empty slot. The
	/// old star icons are removed before new ones are added. Then the family list is rebuilt
	/// without re-sorting.
	/// </summary>
	public void SetActorTeam()
	{
		for (int i = 0; i < 5; i++)
		{
			this.teamManages[i].SetActive(DateFile.instance.acotrTeamDate[i] >= 0);
		}
		// The averaged team resources fill the resource labels, so teamResourcesText must have at
		// most seven entries.
		int[] resources = this.GetTeamResources(true);
		for (int j = 0; j < this.teamResourcesText.Length; j++)
		{
			this.teamResourcesText[j].text = " " + resources[j];
		}
		this.RemoveTeamFeatureStar();
		for (int k = 0; k < 5; k++)
		{
			int actorId = DateFile.instance.acotrTeamDate[k];
			if (actorId >= 0)
			{
				this.teamActorFace[k].SetActorFace(actorId, false);
				// Slot 0 takes its name from GetActorName(0, ...) rather than from the slot's id,
				// and it has no favor or samsara label. The favor and samsara arrays are indexed k
				// - 1, so they cover slots 1 to 4 only.
				if (k == 0)
				{
					this.teamActorName[k].text = DateFile.instance.GetActorName(0, false, false);
				}
				else
				{
					this.teamActorName[k].text = DateFile.instance.GetActorName(actorId, false, false);
					int favor = DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), actorId, false, false);
					// A favor of -1 gets a fixed colored message in place of the colored favor
					// value.
					this.teamActorFavor[k - 1].text = ((favor != -1) ? Color5(favor, true, -1) : DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false));
					this.teamActorSamsara[k - 1].text = DateFile.instance.GetLifeDateList(actorId, 801, false).Count.ToString();
				}
				// Each call returns {kind, count}. A kind of 0 means no icons, and any other kind
				// picks icon prefab kind - 1 from that category's array.
				int[] attackStar = this.SetTeamActorStar(actorId, 1);
				int[] defStar = this.SetTeamActorStar(actorId, 2);
				int[] planStar = this.SetTeamActorStar(actorId, 3);
				if (attackStar[0] > 0)
				{
					for (int l = 0; l < attackStar[1]; l++)
					{
						GameObject star = UnityEngine.Object.Instantiate<GameObject>(this.actorAttackFeatureStarIcons[attackStar[0] - 1], Vector3.zero, Quaternion.identity);
						star.transform.SetParent(this.actorAttackFeatureStarHolder[k], false);
					}
				}
				if (defStar[0] > 0)
				{
					for (int m = 0; m < defStar[1]; m++)
					{
						GameObject star2 = UnityEngine.Object.Instantiate<GameObject>(this.actorDefFeatureStarIcons[defStar[0] - 1], Vector3.zero, Quaternion.identity);
						star2.transform.SetParent(this.actorDefFeatureStarHolder[k], false);
					}
				}
				if (planStar[0] > 0)
				{
					for (int n = 0; n < planStar[1]; n++)
					{
						GameObject star3 = UnityEngine.Object.Instantiate<GameObject>(this.actorPlanFeatureStarIcons[planStar[0] - 1], Vector3.zero, Quaternion.identity);
						star3.transform.SetParent(this.actorPlanFeatureStarHolder[k], false);
					}
				}
			}
		}
		this.SetTeamList(false);
	}

	/// <summary>
	/// Reads seven consecutive actor-data keys, 2001 to 2007, and clamps each to 0..100. For
	/// example, a stored 130 becomes 100 and -5 becomes 0. The string must parse as an int, or
	/// int.Parse throws.
	/// </summary>
	public int[] GetActorResources(int key)
	{
		int[] resources = new int[7];
		for (int i = 0; i < resources.Length; i++)
		{
			resources[i] = Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(key, 2001 + i, true)), 0, 100);
		}
		return resources;
	}

	/// <summary>
	/// Averages the per-actor resources over a set of actors. In battle, isActor picks the player's
	/// or the enemy's battler list; outside battle it uses the five team slots and ignores isActor.
	/// </summary>
	public int[] GetTeamResources(bool isActor = true)
	{
		int[] resources = new int[7];
		int count = 0;
		if (DateFile.instance.battleStart)
		{
			if (isActor)
			{
				for (int i = 0; i < DateFile.instance.actorBattlerIdDate.Count; i++)
				{
					// Negative ids in the player's battler list are skipped and not counted.
					if (DateFile.instance.actorBattlerIdDate[i] >= 0)
					{
						count++;
						int[] actorResources = this.GetActorResources(DateFile.instance.actorBattlerIdDate[i]);
						for (int j = 0; j < resources.Length; j++)
						{
							resources[j] += actorResources[j];
						}
					}
				}
			}
			else
			{
				// Every enemy battler entry is counted and read, with no check for negative ids.
				for (int k = 0; k < DateFile.instance.enemyBattlerIdDate.Count; k++)
				{
					count++;
					int[] actorResources2 = this.GetActorResources(DateFile.instance.enemyBattlerIdDate[k]);
					for (int l = 0; l < resources.Length; l++)
					{
						resources[l] += actorResources2[l];
					}
				}
			}
		}
		else
		{
			for (int m = 0; m < 5; m++)
			{
				if (DateFile.instance.acotrTeamDate[m] >= 0)
				{
					count++;
					int[] actorResources3 = this.GetActorResources(DateFile.instance.acotrTeamDate[m]);
					for (int n = 0; n < resources.Length; n++)
					{
						resources[n] += actorResources3[n];
					}
				}
			}
		}
		// The result uses integer division, and the divisor is at least 1, so an empty set yields
		// all zeros. For example, two actors with 50 and 75 give 125 / 2 = 62.
		for (int r = 0; r < resources.Length; r++)
		{
			resources[r] /= Mathf.Max(count, 1);
		}
		return resources;
	}

	/// <summary>
	/// Scores an actor's feature stars for category _typ and returns {kind, count}. Stars of value
	/// 1 count as attack, 2 as defense and 3 as bonus, and a negative star subtracts its value from
	/// both attack and defense. For example, stars 1,1,1,2,3,-1 give attack 2, defense 0 and bonus
	/// 1, so the result is {1, 3}.
	/// </summary>
	public int[] SetTeamActorStar(int key, int _typ)
	{
		int attackCount = 0;
		int defCount = 0;
		int bonusCount = 0;
		int[] result = new int[2];
		List<int> features = new List<int>(DateFile.instance.GetActorFeature(key));
		for (int i = 0; i < features.Count; i++)
		{
			List<int> stars = new List<int>(this.GetFeatureStar(features[i], _typ));
			for (int j = 0; j < stars.Count; j++)
			{
				if (stars[j] == 1)
				{
					attackCount++;
				}
				else if (stars[j] == 2)
				{
					defCount++;
				}
				else if (stars[j] == 3)
				{
					bonusCount++;
				}
				else if (stars[j] < 0)
				{
					attackCount += stars[j];
					defCount += stars[j];
				}
			}
		}
		// Negative stars can push the tallies below zero, so they are floored at 0 before the
		// comparison.
		attackCount = Mathf.Max(attackCount, 0);
		defCount = Mathf.Max(defCount, 0);
		// Only the larger tally wins, and the smaller one is subtracted from it. When the two
		// tallies are equal, the result stays {0, 0} and any bonus is discarded.
		if (attackCount > defCount)
		{
			// The count is capped at 8 icons.
			attackCount = Mathf.Clamp(attackCount - defCount + bonusCount, 0, 8);
			result[0] = 1;
			result[1] = attackCount;
		}
		else if (defCount > attackCount)
		{
			// Kind is only ever 1 or 2, even for _typ 3, so each category's icon array needs at
			// least two prefabs.
			defCount = Mathf.Clamp(defCount - attackCount + bonusCount, 0, 8);
			result[0] = 2;
			result[1] = defCount;
		}
		return result;
	}

	/// <summary>
	/// Shows one star per 20 points of each base attribute, and the first star is always visible.
	/// For example, a value of 65 shows children 0 to 2, and a value of 10 shows only child 0. The
	/// stars turn green at 100 or more and red below that.
	/// </summary>
	private void ShowBaseAttrStar(int key)
	{
		for (int i = 0; i < this.baseAttrStarHolder.Length; i++)
		{
			int value = DateFile.instance.GetAttrAgeVaule(key, i);
			for (int j = 0; j < this.baseAttrStarHolder[i].childCount; j++)
			{
				GameObject star = this.baseAttrStarHolder[i].GetChild(j).gameObject;
				star.GetComponent<Image>().color = ((value >= 100) ? Color.green : Color.red);
				star.SetActive(j < value / 20 || j == 0);
			}
		}
	}

	/// <summary>
	/// Destroys every star icon under all three holder sets. Unity's Destroy is deferred to the end
	/// of the frame, so childCount stays stable while these loops run.
	/// </summary>
	private void RemoveTeamFeatureStar()
	{
		for (int i = 0; i < this.actorAttackFeatureStarHolder.Length; i++)
		{
			for (int j = 0; j < this.actorAttackFeatureStarHolder[i].childCount; j++)
			{
				UnityEngine.Object.Destroy(this.actorAttackFeatureStarHolder[i].GetChild(j).gameObject);
			}
		}
		for (int k = 0; k < this.actorDefFeatureStarHolder.Length; k++)
		{
			for (int l = 0; l < this.actorDefFeatureStarHolder[k].childCount; l++)
			{
				UnityEngine.Object.Destroy(this.actorDefFeatureStarHolder[k].GetChild(l).gameObject);
			}
		}
		for (int m = 0; m < this.actorPlanFeatureStarHolder.Length; m++)
		{
			for (int n = 0; n < this.actorPlanFeatureStarHolder[m].childCount; n++)
			{
				UnityEngine.Object.Destroy(this.actorPlanFeatureStarHolder[m].GetChild(n).gameObject);
			}
		}
	}

	/// <summary>
	/// Rebuilds the family list rows for the active tab, and re-sorts first when _sortchanage is
	/// true.
	/// </summary>
	public void SetTeamList(bool _sortchanage)
	{
		this.RemoveTeamList();
		int listTyp = 0;
		// Family members who are also enemy battlers are left out. The i-- re-checks the index
		// that Remove shifted down.
		List<int> family = new List<int>(DateFile.instance.GetFamily(false, true));
		for (int i = 0; i < family.Count; i++)
		{
			int item = family[i];
			if (DateFile.instance.enemyBattlerIdDate.Contains(item))
			{
				family.Remove(item);
				i--;
			}
		}
		// The current order is kept when newTeamList holds exactly the same ids as the filtered
		// family. Any change in membership or count resets it to the family order.
		if (!this.newTeamList.All(new Func<int, bool>(family.Contains)) || this.newTeamList.Count != family.Count)
		{
			this.newTeamList = new List<int>(family);
		}
		// Toggle names carry their tab number after a comma, as in "x,2". If several toggles are
		// on, the last one wins, and if none is on, tab 0 is used.
		for (int j = 0; j < this.teamListToggles.childCount; j++)
		{
			if (this.teamListToggles.GetChild(j).GetComponent<Toggle>().isOn)
			{
				listTyp = int.Parse(this.teamListToggles.GetChild(j).gameObject.name.Split(new char[]
				{
					','
				})[1]);
			}
		}
		// Each sort call also flips that tab's direction flag, so repeated re-sorts alternate
		// between ascending and descending.
		if (_sortchanage)
		{
			switch (listTyp)
			{
			case 0:
				this.TeamList1Sort();
				break;
			case 1:
				this.TeamList2Sort();
				break;
			case 2:
				this.TeamList3Sort();
				break;
			case 3:
				this.TeamList4Sort();
				break;
			case 4:
				this.TeamList5Sort();
				break;
			}
		}
		// Each case instantiates one row prefab per actor in newTeamList under that tab's holder.
		// Every row is then finished by SetTeamListActor.
		switch (listTyp)
		{
		case 0:
			for (int k = 0; k < this.newTeamList.Count; k++)
			{
				int actorId = this.newTeamList[k];
				GameObject row = UnityEngine.Object.Instantiate<GameObject>(this.teamListGameObject[0], Vector3.zero, Quaternion.identity);
				row.transform.SetParent(this.teamListHolder[0], false);
				row.transform.Find("NameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actorId, false, false);
				row.transform.Find("AgeText").GetComponent<Text>().text = DateFile.instance.GetActorDate(actorId, 11, false);
				// Health is shown only when actor-data key 8 parses to 1; otherwise the label
				// shows "???".
				row.transform.Find("HealthText").GetComponent<Text>().text = ((int.Parse(DateFile.instance.GetActorDate(actorId, 8, false)) != 1) ? "???" : string.Format("{0}{1}</color>", this.Color3(this.Health(actorId), this.MaxHealth(actorId)), this.Health(actorId)));
				row.transform.Find("HpText").GetComponent<Text>().text = string.Format("{0}{1}</color>", this.Color1(this.Hp(actorId, true), this.MaxHp(actorId)), this.Hp(actorId, true));
				row.transform.Find("SpText").GetComponent<Text>().text = string.Format("{0}{1}</color>", this.Color1(this.Sp(actorId, true), this.MaxSp(actorId)), this.Sp(actorId, true));
				int favor = DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), actorId, false, false);
				// The main actor, and any actor whose favor is -1, gets the fixed message in place
				// of a favor value.
				row.transform.Find("FavorText").GetComponent<Text>().text = ((actorId != DateFile.instance.MianActorID() && favor != -1) ? this.Color5(favor, true, -1) : DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false));
				row.transform.Find("SamsaraText").GetComponent<Text>().text = DateFile.instance.GetLifeDateList(actorId, 801, false).Count.ToString();
				int[] attackStar = this.SetTeamActorStar(actorId, 1);
				int[] defStar = this.SetTeamActorStar(actorId, 2);
				int[] planStar = this.SetTeamActorStar(actorId, 3);
				if (attackStar[0] > 0)
				{
					for (int l = 0; l < attackStar[1]; l++)
					{
						GameObject star = UnityEngine.Object.Instantiate<GameObject>(this.actorAttackFeatureStarIcons[attackStar[0] - 1], Vector3.zero, Quaternion.identity);
						star.transform.SetParent(row.transform.Find("AttackHolder").transform, false);
					}
				}
				if (defStar[0] > 0)
				{
					for (int m = 0; m < defStar[1]; m++)
					{
						GameObject star2 = UnityEngine.Object.Instantiate<GameObject>(this.actorDefFeatureStarIcons[defStar[0] - 1], Vector3.zero, Quaternion.identity);
						star2.transform.SetParent(row.transform.Find("DefHolder").transform, false);
					}
				}
				if (planStar[0] > 0)
				{
					for (int n = 0; n < planStar[1]; n++)
					{
						GameObject star3 = UnityEngine.Object.Instantiate<GameObject>(this.actorPlanFeatureStarIcons[planStar[0] - 1], Vector3.zero, Quaternion.identity);
						star3.transform.SetParent(row.transform.Find("PlanHolder").transform, false);
					}
				}
				this.SetTeamListActor(actorId, row.transform);
			}
			break;
		case 1:
			for (int k = 0; k < this.newTeamList.Count; k++)
			{
				int actorId = this.newTeamList[k];
				// ActorIsInBattle returns a nonzero value for actors in battle, and this flag is
				// passed to every defense value in the row.
				bool inBattle = DateFile.instance.ActorIsInBattle(actorId) != 0;
				GameObject row = UnityEngine.Object.Instantiate<GameObject>(this.teamListGameObject[1], Vector3.zero, Quaternion.identity);
				row.transform.SetParent(this.teamListHolder[1], false);
				row.transform.Find("NameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actorId, false, false);
				row.transform.Find("StrText").GetComponent<Text>().text = DateFile.instance.BaseAttr(actorId, 0, 0).ToString();
				row.transform.Find("ConText").GetComponent<Text>().text = DateFile.instance.BaseAttr(actorId, 1, 0).ToString();
				row.transform.Find("AgiText").GetComponent<Text>().text = DateFile.instance.BaseAttr(actorId, 2, 0).ToString();
				row.transform.Find("BonText").GetComponent<Text>().text = DateFile.instance.BaseAttr(actorId, 3, 0).ToString();
				row.transform.Find("IntText").GetComponent<Text>().text = DateFile.instance.BaseAttr(actorId, 4, 0).ToString();
				row.transform.Find("PatText").GetComponent<Text>().text = DateFile.instance.BaseAttr(actorId, 5, 0).ToString();
				row.transform.Find("DefText").GetComponent<Text>().text = BattleVaule.instance.GetDeferDefuse(true, actorId, inBattle, 0, 0).ToString();
				row.transform.Find("MefText").GetComponent<Text>().text = BattleVaule.instance.GetDeferDefuse(true, actorId, inBattle, 1, 0).ToString();
				row.transform.Find("DirText").GetComponent<Text>().text = BattleVaule.instance.GetDeferDefuse(true, actorId, inBattle, 2, 0).ToString();
				row.transform.Find("BloText").GetComponent<Text>().text = BattleVaule.instance.GetDeferDefuse(true, actorId, inBattle, 3, 0).ToString();
				row.transform.Find("RelText").GetComponent<Text>().text = BattleVaule.instance.GetDeferDefuse(true, actorId, inBattle, 4, 0).ToString();
				row.transform.Find("EveText").GetComponent<Text>().text = BattleVaule.instance.GetDeferDefuse(true, actorId, inBattle, 5, 0).ToString();
				this.SetTeamListActor(actorId, row.transform);
			}
			break;
		case 2:
			for (int k = 0; k < this.newTeamList.Count; k++)
			{
				int actorId = this.newTeamList[k];
				GameObject row = UnityEngine.Object.Instantiate<GameObject>(this.teamListGameObject[2], Vector3.zero, Quaternion.identity);
				row.transform.SetParent(this.teamListHolder[2], false);
				row.transform.Find("NameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actorId, false, false);
				// Resource columns map by index to GetActorResources, from Food at 0 through
				// Prestige at 6.
				int[] actorResources = this.GetActorResources(actorId);
				row.transform.Find("FoodText").GetComponent<Text>().text = actorResources[0].ToString();
				row.transform.Find("WoodText").GetComponent<Text>().text = actorResources[1].ToString();
				row.transform.Find("StoneText").GetComponent<Text>().text = actorResources[2].ToString();
				row.transform.Find("SilkText").GetComponent<Text>().text = actorResources[3].ToString();
				row.transform.Find("HerbalText").GetComponent<Text>().text = actorResources[4].ToString();
				row.transform.Find("MoneyText").GetComponent<Text>().text = actorResources[5].ToString();
				row.transform.Find("PrestigeText").GetComponent<Text>().text = actorResources[6].ToString();
				this.SetTeamListActor(actorId, row.transform);
			}
			break;
		case 3:
			for (int k = 0; k < this.newTeamList.Count; k++)
			{
				int actorId = this.newTeamList[k];
				GameObject row = UnityEngine.Object.Instantiate<GameObject>(this.teamListGameObject[3], Vector3.zero, Quaternion.identity);
				row.transform.SetParent(this.teamListHolder[3], false);
				row.transform.Find("NameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actorId, false, false);
				// The row prefab must contain children named Skill501Text through Skill516Text.
				// They are filled from the actor-data keys of the same numbers.
				for (int skill = 0; skill < 16; skill++)
				{
					row.transform.Find(string.Format("Skill{0}Text", 501 + skill)).GetComponent<Text>().text = DateFile.instance.GetActorDate(actorId, 501 + skill, true);
				}
				this.SetTeamListActor(actorId, row.transform);
			}
			break;
		case 4:
			for (int k = 0; k < this.newTeamList.Count; k++)
			{
				int actorId = this.newTeamList[k];
				GameObject row = UnityEngine.Object.Instantiate<GameObject>(this.teamListGameObject[4], Vector3.zero, Quaternion.identity);
				row.transform.SetParent(this.teamListHolder[4], false);
				row.transform.Find("NameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actorId, false, false);
				// In the same way, GongFa601Text through GongFa614Text are filled from keys 601 to
				// 614.
				for (int gongFa = 0; gongFa < 14; gongFa++)
				{
					row.transform.Find(string.Format("GongFa{0}Text", 601 + gongFa)).GetComponent<Text>().text = DateFile.instance.GetActorDate(actorId, 601 + gongFa, true);
				}
				this.SetTeamListActor(actorId, row.transform);
			}
			break;
		}
	}

	/// <summary>
	/// Marks whether the actor is in the team or working, and wires the drag icon to every team
	/// drop target. The icon is renamed "ActorDargIcon,&lt;id&gt;", so the actor id can be read
	/// from the object's name.
	/// </summary>
	private void SetTeamListActor(int key, Transform teamListActor)
	{
		teamListActor.Find("IsInTeam").gameObject.SetActive(DateFile.instance.acotrTeamDate.Contains(key));
		teamListActor.Find("IsInWorking").gameObject.SetActive(DateFile.instance.ActorIsWorking(key) != null);
		Transform transform = teamListActor.Find("ActorDargIcon");
		for (int i = 0; i < this.teamDragDes.Length; i++)
		{
			transform.GetComponent<DragObject>().dragDes.Add(this.teamDragDes[i]);
		}
		transform.gameObject.name = "ActorDargIcon," + key;
	}

	/// <summary>
	/// Rebuilds newTeamList for tab 0, ordered by the key named by that tab's active toggle.
	/// </summary>
	private void TeamList1Sort()
	{
		int sortTyp = 0;
		this.sortTeamList1Typ = !this.sortTeamList1Typ;
		for (int i = 0; i < this.list1Toggles.childCount; i++)
		{
			if (this.list1Toggles.GetChild(i).GetComponent<Toggle>().isOn)
			{
				sortTyp = int.Parse(this.list1Toggles.GetChild(i).gameObject.name.Split(new char[]
				{
					','
				})[1]);
			}
		}
		// newTeamList is cleared here and refilled only by SortTeamList, so no branch may return
		// before that call.
		this.newTeamList.Clear();
		Dictionary<int, int> intSort = new Dictionary<int, int>();
		Dictionary<int, string> stringSort = new Dictionary<int, string>();
		List<int> family = new List<int>(DateFile.instance.GetFamily(false, true));
		for (int j = 0; j < family.Count; j++)
		{
			int item = family[j];
			if (DateFile.instance.enemyBattlerIdDate.Contains(item))
			{
				family.Remove(item);
				j--;
			}
		}
		// Key 0 sorts by id, and 5 sorts by the actor-data string using ordinal order. Key 3 sorts
		// by favor. Keys -1 to -3 sort by the star count only and ignore the star kind, and -4 by
		// the count of life entries for key 801. Keys 32 and 33 use Hp and Sp. Any other key
		// parses that actor-data field as an int.
		switch (sortTyp)
		{
		case 0:
			foreach (int actorId in family)
			{
				// Dictionary.Add throws on a duplicate key, so the family list must hold each id
				// once.
				intSort.Add(actorId, actorId);
			}
			break;
		case 3:
			foreach (int actorId in family)
			{
				intSort.Add(actorId, DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), actorId, false, false));
			}
			break;
		case 5:
			foreach (int actorId in family)
			{
				stringSort.Add(actorId, DateFile.instance.GetActorDate(actorId, sortTyp, true));
			}
			break;
		case -1:
			foreach (int actorId in family)
			{
				int[] attackStar = this.SetTeamActorStar(actorId, 1);
				intSort.Add(actorId, attackStar[1]);
			}
			break;
		case -2:
			foreach (int actorId in family)
			{
				int[] defStar = this.SetTeamActorStar(actorId, 2);
				intSort.Add(actorId, defStar[1]);
			}
			break;
		case -3:
			foreach (int actorId in family)
			{
				int[] planStar = this.SetTeamActorStar(actorId, 3);
				intSort.Add(actorId, planStar[1]);
			}
			break;
		case -4:
			foreach (int actorId in family)
			{
				intSort.Add(actorId, DateFile.instance.GetLifeDateList(actorId, 801, false).Count);
			}
			break;
		case 32:
			foreach (int actorId in family)
			{
				intSort.Add(actorId, this.Hp(actorId, true));
			}
			break;
		case 33:
			foreach (int actorId in family)
			{
				intSort.Add(actorId, this.Sp(actorId, true));
			}
			break;
		default:
			foreach (int actorId in family)
			{
				intSort.Add(actorId, int.Parse(DateFile.instance.GetActorDate(actorId, sortTyp, true)));
			}
			break;
		}
		this.SortTeamList(this.sortTeamList1Typ, intSort, stringSort);
	}

	/// <summary>
	/// Key 0 sorts by id and 5 by string. Keys from 81 up map to defense value index sortTyp - 81,
	/// and keys 61 to 80 map to base attribute sortTyp - 61. Other keys fill neither dictionary.
	/// </summary>
	private void TeamList2Sort()
	{
		int sortTyp = 0;
		this.sortTeamList2Typ = !this.sortTeamList2Typ;
		for (int i = 0; i < this.list2Toggles.childCount; i++)
		{
			if (this.list2Toggles.GetChild(i).GetComponent<Toggle>().isOn)
			{
				sortTyp = int.Parse(this.list2Toggles.GetChild(i).gameObject.name.Split(new char[]
				{
					','
				})[1]);
			}
		}
		this.newTeamList.Clear();
		Dictionary<int, int> intSort = new Dictionary<int, int>();
		Dictionary<int, string> stringSort = new Dictionary<int, string>();
		List<int> family = new List<int>(DateFile.instance.GetFamily(false, true));
		for (int j = 0; j < family.Count; j++)
		{
			int item = family[j];
			if (DateFile.instance.enemyBattlerIdDate.Contains(item))
			{
				family.Remove(item);
				j--;
			}
		}
		if (sortTyp == 0)
		{
			foreach (int actorId in family)
			{
				intSort.Add(actorId, actorId);
			}
		}
		else if (sortTyp == 5)
		{
			foreach (int actorId in family)
			{
				stringSort.Add(actorId, DateFile.instance.GetActorDate(actorId, sortTyp, true));
			}
		}
		else if (sortTyp >= 81)
		{
			foreach (int actorId in family)
			{
				intSort.Add(actorId, BattleVaule.instance.GetDeferDefuse(true, actorId, DateFile.instance.ActorIsInBattle(actorId) != 0, sortTyp - 81, 0));
			}
		}
		else if (sortTyp >= 61)
		{
			foreach (int actorId in family)
			{
				intSort.Add(actorId, DateFile.instance.BaseAttr(actorId, sortTyp - 61, 0));
			}
		}
		this.SortTeamList(this.sortTeamList2Typ, intSort, stringSort);
	}

	/// <summary>
	/// Keys other than 0 and 5 index the seven resources as sortTyp - 101, so they must be 101 to
	/// 107.
	/// </summary>
	private void TeamList3Sort()
	{
		int sortTyp = 0;
		this.sortTeamList3Typ = !this.sortTeamList3Typ;
		for (int i = 0; i < this.list3Toggles.childCount; i++)
		{
			if (this.list3Toggles.GetChild(i).GetComponent<Toggle>().isOn)
			{
				sortTyp = int.Parse(this.list3Toggles.GetChild(i).gameObject.name.Split(new char[]
				{
					','
				})[1]);
			}
		}
		this.newTeamList.Clear();
		Dictionary<int, int> intSort = new Dictionary<int, int>();
		Dictionary<int, string> stringSort = new Dictionary<int, string>();
		List<int> family = new List<int>(DateFile.instance.GetFamily(false, true));
		for (int j = 0; j < family.Count; j++)
		{
			int item = family[j];
			if (DateFile.instance.enemyBattlerIdDate.Contains(item))
			{
				family.Remove(item);
				j--;
			}
		}
		if (sortTyp == 0)
		{
			foreach (int actorId in family)
			{
				intSort.Add(actorId, actorId);
			}
		}
		else if (sortTyp == 5)
		{
			foreach (int actorId in family)
			{
				stringSort.Add(actorId, DateFile.instance.GetActorDate(actorId, sortTyp, true));
			}
		}
		else
		{
			foreach (int actorId in family)
			{
				int[] actorResources = this.GetActorResources(actorId);
				intSort.Add(actorId, actorResources[sortTyp - 101]);
			}
		}
		this.SortTeamList(this.sortTeamList3Typ, intSort, stringSort);
	}

	/// <summary>
	/// Keys other than 0 and 5 read the actor-data field with that number and parse it as an int.
	/// </summary>
	private void TeamList4Sort()
	{
		int sortTyp = 0;
		this.sortTeamList4Typ = !this.sortTeamList4Typ;
		for (int i = 0; i < this.list4Toggles.childCount; i++)
		{
			if (this.list4Toggles.GetChild(i).GetComponent<Toggle>().isOn)
			{
				sortTyp = int.Parse(this.list4Toggles.GetChild(i).gameObject.name.Split(new char[]
				{
					','
				})[1]);
			}
		}
		this.newTeamList.Clear();
		Dictionary<int, int> intSort = new Dictionary<int, int>();
		Dictionary<int, string> stringSort = new Dictionary<int, string>();
		List<int> family = new List<int>(DateFile.instance.GetFamily(false, true));
		for (int j = 0; j < family.Count; j++)
		{
			int item = family[j];
			if (DateFile.instance.enemyBattlerIdDate.Contains(item))
			{
				family.Remove(item);
				j--;
			}
		}
		if (sortTyp == 0)
		{
			foreach (int actorId in family)
			{
				intSort.Add(actorId, actorId);
			}
		}
		else if (sortTyp == 5)
		{
			foreach (int actorId in family)
			{
				stringSort.Add(actorId, DateFile.instance.GetActorDate(actorId, sortTyp, true));
			}
		}
		else
		{
			foreach (int actorId in family)
			{
				intSort.Add(actorId, int.Parse(DateFile.instance.GetActorDate(actorId, sortTyp, true)));
			}
		}
		this.SortTeamList(this.sortTeamList4Typ, intSort, stringSort);
	}

	/// <summary>
	/// Uses the same key rules as the skill tab, applied to this tab's own toggles and direction
	/// flag.
	/// </summary>
	private void TeamList5Sort()
	{
		int sortTyp = 0;
		this.sortTeamList5Typ = !this.sortTeamList5Typ;
		for (int i = 0; i < this.list5Toggles.childCount; i++)
		{
			if (this.list5Toggles.GetChild(i).GetComponent<Toggle>().isOn)
			{
				sortTyp = int.Parse(this.list5Toggles.GetChild(i).gameObject.name.Split(new char[]
				{
					','
				})[1]);
			}
		}
		this.newTeamList.Clear();
		Dictionary<int, int> intSort = new Dictionary<int, int>();
		Dictionary<int, string> stringSort = new Dictionary<int, string>();
		List<int> family = new List<int>(DateFile.instance.GetFamily(false, true));
		for (int j = 0; j < family.Count; j++)
		{
			int item = family[j];
			if (DateFile.instance.enemyBattlerIdDate.Contains(item))
			{
				family.Remove(item);
				j--;
			}
		}
		if (sortTyp == 0)
		{
			foreach (int actorId in family)
			{
				intSort.Add(actorId, actorId);
			}
		}
		else if (sortTyp == 5)
		{
			foreach (int actorId in family)
			{
				stringSort.Add(actorId, DateFile.instance.GetActorDate(actorId, sortTyp, true));
			}
		}
		else
		{
			foreach (int actorId in family)
			{
				intSort.Add(actorId, int.Parse(DateFile.instance.GetActorDate(actorId, sortTyp, true)));
			}
		}
		this.SortTeamList(this.sortTeamList5Typ, intSort, stringSort);
	}

	/// <summary>
	/// Appends the sorted ids to newTeamList, so callers must clear the list first. A true
	/// _sortTeamList sorts descending, and false sorts ascending.
	/// </summary>
	private void SortTeamList(bool _sortTeamList, Dictionary<int, int> _intSort, Dictionary<int, string> _stringSort)
	{
		// The string dictionary wins whenever it has entries. Only one of the two dictionaries is
		// filled by any caller.
		if (_stringSort.Count > 0)
		{
			List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>(_stringSort);
			list.Sort((KeyValuePair<int, string> s1, KeyValuePair<int, string> s2) => _sortTeamList ? string.Compare(s2.Value, s1.Value, StringComparison.Ordinal) : string.Compare(s1.Value, s2.Value, StringComparison.Ordinal));
			foreach (KeyValuePair<int, string> keyValuePair in list)
			{
				this.newTeamList.Add(keyValuePair.Key);
			}
		}
		else
		{
			List<KeyValuePair<int, int>> list2 = new List<KeyValuePair<int, int>>(_intSort);
			// List.Sort is not stable, so the order of actors with equal values can vary between
			// sorts.
			list2.Sort(delegate(KeyValuePair<int, int> s1, KeyValuePair<int, int> s2)
			{
				if (!_sortTeamList)
				{
					return s1.Value.CompareTo(s2.Value);
				}
				return s2.Value.CompareTo(s1.Value);
			});
			foreach (KeyValuePair<int, int> keyValuePair2 in list2)
			{
				this.newTeamList.Add(keyValuePair2.Key);
			}
		}
	}

	/// <summary>
	/// Clears the rows of all five tab holders, not only the active one, so switching tabs never
	/// leaves stale rows behind.
	/// </summary>
	private void RemoveTeamList()
	{
		for (int i = 0; i < this.teamListHolder.Length; i++)
		{
			for (int j = 0; j < this.teamListHolder[i].childCount; j++)
			{
				UnityEngine.Object.Destroy(this.teamListHolder[i].GetChild(j).gameObject);
			}
		}
	}
}
