/*
 * Drives the home panels for starting a new building, upgrading one, tearing one down or stopping
 * a teardown, and shows the worker assigned to a building. Every window works on the slot held in
 * homeMapPartId, homeMapPlaceId and homeMapbuildingIndex. The Update* methods compute costs,
 * manpower, times and pass flags into fields, and the matching Make* method later reads those
 * fields without checking them again. So a window must be refreshed before its commit runs. Each
 * commit subtracts resources, records manpower in a nested part → place → building-index
 * dictionary in DateFile, writes building values, refreshes the map and selects the first type
 * toggle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public partial class HomeSystem : MonoBehaviour
{
	/// <summary>
	/// Builds the main actor's item list first and then appends actor -999's list. Each list is
	/// sorted on its own, so the combined list is not sorted as a whole.
	/// </summary>
	private void GetItem()
	{
		this.RemoveItems();
		bool firstSelected = false;
		bool hasItem = false;
		int mainActorId = DateFile.instance.MianActorID();
		List<int> itemSort = DateFile.instance.GetItemSort(new List<int>(ActorMenu.instance.GetActorItems(mainActorId, 0).Keys));
		List<int> storedItemSort = DateFile.instance.GetItemSort(new List<int>(ActorMenu.instance.GetActorItems(-999, 0).Keys));
		for (int i = 0; i < storedItemSort.Count; i++)
		{
			itemSort.Add(storedItemSort[i]);
		}
		// Only items whose value at key 301 parses to a positive integer get an icon. A value that
		// is not an integer makes int.Parse throw.
		for (int j = 0; j < itemSort.Count; j++)
		{
			int itemId = itemSort[j];
			if (int.Parse(DateFile.instance.GetItemDate(itemId, 301, true)) > 0)
			{
				hasItem = true;
				GameObject itemObject = UnityEngine.Object.Instantiate<GameObject>(ActorMenu.instance.itemIconNoDrag, Vector3.zero, Quaternion.identity);
				// The name holds the item id after a comma, so the id can be recovered by
				// splitting the name on ','.
				itemObject.name = "Item," + itemId;
				itemObject.transform.SetParent(this.itemHolder, false);
				Image itemBack = itemObject.transform.Find("ItemBack").GetComponent<Image>();
				itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))];
				itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)));
				// Joining the holder's ToggleGroup lets only one item icon be on at a time.
				itemObject.GetComponent<Toggle>().group = this.itemHolder.GetComponent<ToggleGroup>();
				// The count is always read for the main actor, whichever list the item came from.
				itemObject.transform.Find("ItemNumberText").GetComponent<Text>().text = "×" + DateFile.instance.GetItemNumber(mainActorId, itemId);
				GameObject itemIcon = itemObject.transform.Find("ItemIcon").gameObject;
				itemIcon.name = "ItemIcon," + itemId;
				itemIcon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98, true))];
				// Only the first listed item is switched on, and UpdateNewBuildingWindow runs once
				// for it.
				if (!firstSelected)
				{
					firstSelected = true;
					itemObject.GetComponent<Toggle>().isOn = true;
					this.UpdateNewBuildingWindow(itemId);
				}
			}
		}
		// Tab 1 can be clicked only when at least one item was listed.
		this.buildingTyp[1].GetComponent<Toggle>().interactable = hasItem;
	}
	/// <summary>
	/// Destroy is deferred until the end of the frame, so childCount stays the same during the loop
	/// and indexing by i stays valid. Icons that GetItem adds right afterwards exist alongside the
	/// old ones until that frame ends.
	/// </summary>
	private void RemoveItems()
	{
		for (int i = 0; i < this.itemHolder.childCount; i++)
		{
			UnityEngine.Object.Destroy(this.itemHolder.GetChild(i).gameObject);
		}
	}
	/// <summary>
	/// Only opens confirmation dialog 501 with the two texts of massageDate[22]. It changes no
	/// state.
	/// </summary>
	public void StartNewBuilding()
	{
		YesOrNoWindow.instance.SetYesOrNoWindow(501, DateFile.instance.massageDate[22][0], DateFile.instance.massageDate[22][1], false, true);
	}
	/// <summary>
	/// Commits construction using _needResource1, useItemId, useMenpower1, buildingId and
	/// buildingTime1 as they were last set. No requirement is checked again here.
	/// </summary>
	public void MakeNewBuilding()
	{
		int partId = this.homeMapPartId;
		int placeId = this.homeMapPlaceId;
		int buildingIndex = this.homeMapbuildingIndex;
		int mainActorId = DateFile.instance.MianActorID();
		DateFile.instance.SetHomeMapShow(partId, placeId, true);
		List<int> resourceKeys = new List<int>(this._needResource1.Keys);
		if (resourceKeys.Count > 0)
		{
			 for (int i = 0; i < resourceKeys.Count; i++)
			 {
				// Costs are stored as positive numbers and are subtracted by passing the negated
				// value. For example, a cost of 30 becomes ChangeResource(…, -30).
				int amount = -this._needResource1[resourceKeys[i]];
				UIDate.instance.ChangeResource(mainActorId, resourceKeys[i], amount, false);
			 }
		}
		// One unit of the chosen item is taken from the main actor if they hold it, otherwise from
		// actor -999. If neither holds it, nothing is removed.
		if (this.useItemId > 0)
		{
			 if (ActorMenu.instance.GetActorItems(mainActorId, 0).ContainsKey(this.useItemId))
			 {
				DateFile.instance.LoseItem(mainActorId, this.useItemId, 1, true, true);
			 }
			 else
			 {
				  if (ActorMenu.instance.GetActorItems(-999, 0).ContainsKey(this.useItemId))
				  {
					DateFile.instance.LoseItem(-999, this.useItemId, 1, true, true);
				  }
			 }
		}
		// The nested dictionaries are created one level at a time. If the innermost dictionary
		// already has this building index, Dictionary.Add throws ArgumentException.
		if( DateFile.instance.manpowerHomeUseList.ContainsKey(partId))
		{
			if((DateFile.instance.manpowerHomeUseList[partId]).ContainsKey(placeId))
			{
				DateFile.instance.manpowerHomeUseList[partId][placeId].Add(buildingIndex, this.useMenpower1);
			}
			else
			{
				 Dictionary<int, int> value = new Dictionary<int, int>
				 {{
		    	 buildingIndex, 
		    	 this.useMenpower1
				 }};

				 DateFile.instance.manpowerHomeUseList[partId].Add(placeId, value);
			}
		}
		else
		{
			Dictionary<int, int> v = new Dictionary<int, int>
			{{
		    buildingIndex, 
		    this.useMenpower1
			}};
		 
			Dictionary<int, Dictionary<int, int>> value = new Dictionary<int, Dictionary<int, int>>
			{{ 
		    	placeId, 
		    	v
			}}; 
			DateFile.instance.manpowerHomeUseList.Add(partId, value);
		}
		// Slot value 0 gets the building id, values 1 and 2 are set to 1, and value 3 gets the
		// build time. Value 1 is what the upgrade window shows as the current level.
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 0, this.buildingId);
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 1, 1);
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 2, 1);
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 3, this.buildingTime1);
		TipsWindow.instance.SetTips(10, new string[]
		{
			this.BuildingTipsName(partId, placeId),
			DateFile.instance.basehomePlaceDate[this.buildingId][0]
		}, 180, -755f, -380f, 400, 100);
		// Recounts available manpower after the new entry in manpowerHomeUseList.
		UIDate.instance.UpdateManpower();  
		this.UpdateHomePlace(partId, placeId, buildingIndex);
		this.UpdatePlaceSize(partId, placeId);
		UpdateHomeSize(partId, placeId);
		// Turns off the item tab and goes back to tab 0 before GetBuildingMassage redraws the
		// panel.
		this.buildingTyp[1].GetComponent<Toggle>().interactable = false;
		this.buildingTyp[0].GetComponent<Toggle>().isOn = true;
		 this.GetBuildingMassage();
	}
	/// <summary>
	/// Fills the upgrade window and sets the four flags (resourceOk2, menpowerOk2, bildingIdOk2,
	/// bildingLevelOk2) that gate the upgrade button and UpdateCanUpButtonMassage.
	/// </summary>
	public void UpdateBuildingUpWindow()
	{
		int partId = this.homeMapPartId;
		int placeId = this.homeMapPlaceId;
		int buildingIndex = this.homeMapbuildingIndex;
		int[] building = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
		int[] resources = ActorMenu.instance.ActorResource(DateFile.instance.MianActorID());
		// Sets the buildingId field first, because UpdateNeedTime2 and MakeBuildingUp read it.
		this.buildingId = building[0];
		this.buildingUpNameText.text = string.Format("{0}   {1}   {2}   {3}", new object[]
		{
			DateFile.instance.massageDate[3005][1].Split(new char[]
			{
				'|'
			})[0],
			DateFile.instance.SetColoer(10002, DateFile.instance.GetNewMapDate(partId, placeId, 0), false),
			DateFile.instance.massageDate[3005][1].Split(new char[]
			{
				'|'
			})[2],
			DateFile.instance.SetColoer(20009, DateFile.instance.basehomePlaceDate[this.buildingId][0], false)
		});
		// Shows the current level building[1] next to the target level building[1] + 1.
		this.levelChanageText.text = string.Format("{0}  {1}", DateFile.instance.SetColoer(20002, building[1].ToString(), false), DateFile.instance.SetColoer(20004, string.Format("{0}  {1}", DateFile.instance.massageDate[21][1], building[1] + 1), false));
		this.buildingUpMassage.text = string.Format("\n{1}\n\n{0}", DateFile.instance.basehomePlaceDate[this.buildingId][100], DateFile.instance.SetColoer(20002, DateFile.instance.basehomePlaceDate[this.buildingId][99], false));
		// The minimum manpower is the absolute value of entry 21. The sign of entry 21 is read
		// again in UpdateNeedTime2 to scale the time.
		this.needManpower2 = Mathf.Abs(int.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][21]));
		this.buildingUpNeedMenpowerText.text = this.needManpower2.ToString();
		this.useMenpower2 = this.needManpower2;
		this.resourceOk2 = true;
		this._needResource2 = new Dictionary<int, int>();
		for (int i = 0; i < this.buildingUpNeedResourceText.Length; i++)
		{
			// Cost is baseCost * (100 + entry18 * level) / 1000 * 10, which truncates to a
			// multiple of 10. For example, base 250, entry18 20, level 2 gives pct 140, then 35000
			// / 1000 = 35, then 350. A cost under 10 becomes 0, and that resource row is hidden.
			int baseCost = int.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][11 + i]);
			int costPct = 100 + int.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][18]) * building[1];
			int cost = baseCost * costPct / 1000 * 10;
			if (cost > 0)
			{
				this._needResource2.Add(i, cost);
				this.buildingUpNeedResource[i].SetActive(true);
				// A single unaffordable resource clears resourceOk2. The amount held is shown in
				// color 10004 instead of 20004.
				if (cost > resources[i])
				{
					this.resourceOk2 = false;
					this.buildingUpNeedResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, resources[i].ToString(), false), cost);
				}
				else
				{
					this.buildingUpNeedResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, resources[i].ToString(), false), cost);
				}
			}
			else
			{
				this.buildingUpNeedResource[i].SetActive(false);
			}
		}
		// Entry 5 is a '|' list of required neighbour building ids. Each piece must parse as an
		// int, and ids of 0 or less are ignored.
		string[] needBuildingIds = DateFile.instance.basehomePlaceDate[this.buildingId][5].Split(new char[]
		{
			'|'
		});
		// For each positive id, while the flag is still true, the flag is reset and set again only
		// if some neighbour slot holds that building id. Once one requirement fails, the && skips
		// the rest, so every positive id has to be found.
		this.bildingIdOk2 = true;
		for (int j = 0; j < needBuildingIds.Length; j++)
		{
			int needBuildingId = int.Parse(needBuildingIds[j]);
			if (needBuildingId > 0 && this.bildingIdOk2)
			{
				int[] buildingNeighbor = this.GetBuildingNeighbor(partId, placeId, buildingIndex, 1);
				this.bildingIdOk2 = false;
				for (int k = 0; k < buildingNeighbor.Length; k++)
				{
					int neighborIndex = buildingNeighbor[k];
					if (DateFile.instance.homeBuildingsDate[partId][placeId].ContainsKey(neighborIndex))
					{
						if (DateFile.instance.homeBuildingsDate[partId][placeId][neighborIndex][0] == needBuildingId)
						{
							this.bildingIdOk2 = true;
						}
					}
				}
			}
		}
		// Same scan, but the matching neighbour must also have a level strictly above this
		// building's level. For example, upgrading a level 2 building needs the required neighbour
		// at level 3 or more.
		this.bildingLevelOk2 = true;
		for (int l = 0; l < needBuildingIds.Length; l++)
		{
			int needBuildingId = int.Parse(needBuildingIds[l]);
			if ((needBuildingId > 0) && this.bildingLevelOk2)
			{
				int[] buildingNeighbor2 = this.GetBuildingNeighbor(partId, placeId, buildingIndex, 1);
				this.bildingLevelOk2 = false;
				for (int m = 0; m < buildingNeighbor2.Length; m++)
				{
					int neighborIndex = buildingNeighbor2[m];
					if (DateFile.instance.homeBuildingsDate[partId][placeId].ContainsKey(neighborIndex))
					{
						if (DateFile.instance.homeBuildingsDate[partId][placeId][neighborIndex][0] == needBuildingId && DateFile.instance.homeBuildingsDate[partId][placeId][neighborIndex][1] > building[1])
						{
							this.bildingLevelOk2 = true;
						}
					}
				}
			}
		}
		// Runs last because it combines all four flags into the button state.
		this.UpdateNeedTime2();
	}
	/// <summary>
	/// Manpower can be raised up to a hard cap of 20.
	/// </summary>
	public void UesMenpowerUp2()
	{
		if (this.useMenpower2 < 20)
		{
			this.useMenpower2++;
			this.UpdateNeedTime2();
		}
	}
	/// <summary>
	/// Manpower can be lowered but never below the required minimum needManpower2.
	/// </summary>
	public void UesMenpowerDown2()
	{
		if (this.useMenpower2 > this.needManpower2)
		{
			this.useMenpower2--;
			this.UpdateNeedTime2();
		}
	}
	/// <summary>
	/// Recomputes only menpowerOk2. It compares the chosen manpower with the currently available
	/// amount returned by UpdateManpower.
	/// </summary>
	private void UpdateNeedTime2()
	{
		this.menpowerOk2 = true;
		int manpower = UIDate.instance.UpdateManpower();
		if (this.useMenpower2 > manpower)
		{
			this.menpowerOk2 = false;
			this.buildingUpHaveMenpowerText.text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, manpower.ToString(), false), UIDate.instance.GetMaxManpower());
			this.buildingUpUseMenpowerText.text = DateFile.instance.SetColoer(10004, this.useMenpower2.ToString(), false);
		}
		else
		{
			this.buildingUpHaveMenpowerText.text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, manpower.ToString(), false), UIDate.instance.GetMaxManpower());
			this.buildingUpUseMenpowerText.text = this.useMenpower2.ToString();
		}
		// Time starts at the minimum manpower and is multiplied by 20 when entry 21 is negative.
		// Each extra worker above the minimum takes off 1, and the result is never below 1. For
		// example, need 5 with entry 21 = -5 gives 100, and using 8 workers gives 97. With entry
		// 21 = 5 and 20 workers it gives max(5 - 15, 1) = 1.
		int time = this.needManpower2;
		if (int.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][21]) < 0)
		{
			time *= 20;
		}
		time = Mathf.Max(time - (this.useMenpower2 - this.needManpower2), 1);
		this.buildingUpNeedTimeText.text = time.ToString();
		this.buildingTime2 = time;
		// The button states repeat the same limits that UesMenpowerUp2 and UesMenpowerDown2
		// enforce.
		this.buildingUpUseMenpowerUpButton.interactable = (this.useMenpower2 < 20);
		this.buildingUpUseMenpowerDownButton.interactable = (this.useMenpower2 > this.needManpower2);
		// Turns on the children whose sibling index is below useMenpower2, one icon per assigned
		// worker.
		for (int i = 0; i < this.buildingUpUseMenpowerIconHolder.childCount; i++)
		{
			int siblingIndex = this.buildingUpUseMenpowerIconHolder.GetChild(i).transform.GetSiblingIndex();
			this.buildingUpUseMenpowerIconHolder.GetChild(i).gameObject.SetActive(siblingIndex < this.useMenpower2);
		}
		 // The other three flags keep the values from the last UpdateBuildingUpWindow call.
		 this.buildingUpCanBuildingButton.interactable = (this.resourceOk2 && this.menpowerOk2 && this.bildingIdOk2 && this.bildingLevelOk2);
	}
	/// <summary>
	/// Returns one line for each failed flag, taken from '|' pieces 0, 1, 2 and 6 of
	/// massageDate[642][2]. It returns an empty string when all four flags pass.
	/// </summary>
	public string UpdateCanUpButtonMassage()
	{
		string str = "";
		if (!this.resourceOk2)
		{
			str = str + DateFile.instance.massageDate[642][2].Split(new char[]
			{
				'|'
			})[0] + "\n";
		}
		if (!this.menpowerOk2)
		{
			str = str + DateFile.instance.massageDate[642][2].Split(new char[]{'|'})[1] + "\n";
		}
		if (!this.bildingIdOk2)
		{
			str = str + DateFile.instance.massageDate[642][2].Split(new char[]{'|'})[2] + "\n";
		}
		if (!this.bildingLevelOk2)
		{
			str = str + DateFile.instance.massageDate[642][2].Split(new char[]{'|'})[6] + "\n";
		}
		return str;
	}
	/// <summary>
	/// Only opens confirmation dialog 502.
	/// </summary>
	public void StartBuildingUp()
	{
		YesOrNoWindow.instance.SetYesOrNoWindow(502, DateFile.instance.massageDate[23][0], DateFile.instance.massageDate[23][1], false, true);
	}
	/// <summary>
	/// Subtracts _needResource2, records useMenpower2 and stores buildingTime2 in slot value 5. The
	/// level value is not changed here.
	/// </summary>
	public void MakeBuildingUp()
	{
		int partId = this.homeMapPartId;
		int placeId = this.homeMapPlaceId;
		int buildingIndex = this.homeMapbuildingIndex;
		List<int> resourceKeys = new List<int>(this._needResource2.Keys);
		if (resourceKeys.Count > 0)
		{
			for (int i = 0; i < resourceKeys.Count; i++)
			{
				int amount = -this._needResource2[resourceKeys[i]];
				UIDate.instance.ChangeResource(DateFile.instance.MianActorID(), resourceKeys[i], amount, false);
			}
		}
		// Same part → place → building nesting as construction. A building index already in the
		// dictionary makes Add throw.
		if (DateFile.instance.manpowerHomeUpList.ContainsKey(partId))
		{
			if ((DateFile.instance.manpowerHomeUpList[partId]).ContainsKey(placeId))
			{
				DateFile.instance.manpowerHomeUpList[partId][placeId].Add(buildingIndex, this.useMenpower2);
			}
			else
			{
				Dictionary<int, int> value = new Dictionary<int, int>
				{{
		    	buildingIndex, 
		    	this.useMenpower2
				}};
		 		DateFile.instance.manpowerHomeUpList[partId].Add(placeId, value);
			}
		}
		else
		{
			Dictionary<int, int> v = new Dictionary<int, int>
			{{
		    buildingIndex, 
		     this.useMenpower2
			}};
		 
			Dictionary<int, Dictionary<int, int>> value = new Dictionary<int, Dictionary<int, int>>
			{{ 
		    	placeId, 
		    	v
			}}; 
			DateFile.instance.manpowerHomeUpList.Add(partId, value);
		}
		UIDate.instance.UpdateManpower();
		TipsWindow.instance.SetTips(11, new string[]
		{
			this.BuildingTipsName(partId, placeId),
			DateFile.instance.basehomePlaceDate[this.buildingId][0]
		}, 180, -755f, -380f, 400, 100);
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 5, this.buildingTime2);
		this.UpdateHomePlace(partId, placeId, buildingIndex);
		this.UpdatePlaceSize(partId, placeId);
		// Turns off tabs 2 and 3 and returns to tab 0.
		this.buildingTyp[2].GetComponent<Toggle>().interactable = false;
		this.buildingTyp[3].GetComponent<Toggle>().interactable = false;
		this.buildingTyp[0].GetComponent<Toggle>().isOn = true;
		this.GetBuildingMassage();
	}
	/// <summary>
	/// Stores the selected teardown option and recomputes the title and returned resources for it.
	/// </summary>
	public void SetRemoveTyp(int typ)
	{
		this.removeTyp = typ;
		this.UpdateRemoveTyp();
	}
	private void UpdateRemoveTyp()
	{
		int partId = this.homeMapPartId;
		int placeId = this.homeMapPlaceId;
		int buildingIndex = this.homeMapbuildingIndex;
		int[] building = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
		int level = building[1];
		// The title's third piece is '|' segment 3 + removeTyp, so each option needs its own
		// segment.
		this.buildingRemoveNameText.text = string.Format("{0}   {1}   {2}   {3}", new object[]
		{
			DateFile.instance.massageDate[3005][1].Split(new char[]
			{
				'|'
			})[0],
			DateFile.instance.SetColoer(10002, DateFile.instance.GetNewMapDate(partId, placeId, 0), false),
			DateFile.instance.massageDate[3005][1].Split(new char[]
			{
				'|'
			})[3 + this.removeTyp],
			DateFile.instance.SetColoer(20009, DateFile.instance.basehomePlaceDate[this.buildingId][0], false)
		});
		// Appends removeTyp as digits to the text of massageDate[21][1].
		this.levelRemoveText.text = string.Format("{0}  {1}", DateFile.instance.SetColoer(20002, level.ToString(), false), DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[21][1] + this.removeTyp, false));
		this._needResource3 = new Dictionary<int, int>();
		for (int i = 0; i < this.buildingRemoveGetResourceText.Length; i++)
		{
			// Return is entry(11+i) * level, scaled by hpPct, then by entry(19+removeTyp) / 1000
			// and truncated to tens. hpPct is 100 - building[14] * 100 / maxBuildingHp, with a
			// floor of 10, and maxBuildingHp must not be 0. For example, 200 * 3 = 600, with
			// building[14] 25 of 100 hpPct is 75, so 450 * 500 / 1000 = 225, then 2250.
			int baseResource = int.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][11 + i]) * building[1];
			int hpPct = Mathf.Max(100 - building[14] * 100 / this.maxBuildingHp, 10);
			int amount = baseResource * hpPct / 100 * int.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][19 + this.removeTyp]) / 1000 * 10;
			if (amount > 0)
			{
				// Only positive returns are stored in _needResource3 and shown.
				this._needResource3.Add(i, amount);
				this.buildingRemoveGetResource[i].SetActive(true);
				this.buildingRemoveGetResourceText[i].text = amount.ToString();
			}
			else
			{
				this.buildingRemoveGetResource[i].SetActive(false);
			}
		}
	}
	/// <summary>
	/// Every time the window opens, option 0 is selected. Option 1 can be clicked only when entry
	/// 20 is positive and the level is above 1.
	/// </summary>
	public void UpdateBuildingRemoveWindow()
	{
		int partId = this.homeMapPartId;
		int placeId = this.homeMapPlaceId;
		int buildingIndex = this.homeMapbuildingIndex;
		int[] building = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
		// buildingId must be set before UpdateRemoveTyp and UpdateNeedTime3, because both read it.
		this.buildingId = building[0];
		bool interactable = float.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][20]) > 0f && building[1] > 1;
		this.removeTyp = 0;
		this.removeToggle[this.removeTyp].isOn = true;
		this.removeToggle[1].interactable = interactable;
		this.UpdateRemoveTyp();
		this.buildingRemoveMassage.text = string.Format("\n{1}\n\n{0}", DateFile.instance.basehomePlaceDate[this.buildingId][100], DateFile.instance.SetColoer(20002, DateFile.instance.basehomePlaceDate[this.buildingId][99], false));
		this.needManpower3 = Mathf.Abs(int.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][21]));
		this.buildingRemoveNeedMenpowerText.text = this.needManpower3.ToString();
		this.useMenpower3 = this.needManpower3;
		this.UpdateNeedTime3();
	}
	/// <summary>
	/// Same cap of 20 as the upgrade window.
	/// </summary>
	public void UesMenpowerUp3()
	{
		if (this.useMenpower3 < 20)
		{
			this.useMenpower3++;
			this.UpdateNeedTime3();
		}
	}
	public void UesMenpowerDown3()
	{
		if (this.useMenpower3 > this.needManpower3)
		{
			this.useMenpower3--;
			this.UpdateNeedTime3();
		}
	}
	/// <summary>
	/// Same as UpdateNeedTime2, except a negative entry 21 multiplies the time by 3. For example,
	/// need 4 gives 12, and 6 workers give 10. The button depends only on manpower.
	/// </summary>
	private void UpdateNeedTime3()
	{
		this.menpowerOk3 = true;
		int manpower = UIDate.instance.UpdateManpower();
		if (this.useMenpower3 > manpower)
		{
			this.menpowerOk3 = false;
			this.buildingRemoveHaveMenpowerText.text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, manpower.ToString(), false), UIDate.instance.GetMaxManpower());
			this.buildingRemoveUseMenpowerText.text = DateFile.instance.SetColoer(10004, this.useMenpower3.ToString(), false);
		}
		else
		{
			this.buildingRemoveHaveMenpowerText.text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, manpower.ToString(), false), UIDate.instance.GetMaxManpower());
			this.buildingRemoveUseMenpowerText.text = this.useMenpower3.ToString();
		}
		int time = this.needManpower3;
		if (int.Parse(DateFile.instance.basehomePlaceDate[this.buildingId][21]) < 0)
		{
			time *= 3;
		}
		time = Mathf.Max(time - (this.useMenpower3 - this.needManpower3), 1);
		this.buildingRemoveNeedTimeText.text = time.ToString();
		this.buildingTime3 = time;
		this.buildingRemoveUseMenpowerUpButton.interactable = (this.useMenpower3 < 20);
		this.buildingRemoveUseMenpowerDownButton.interactable = (this.useMenpower3 > this.needManpower3);
		for (int i = 0; i < this.buildingRemoveUseMenpowerIconHolder.childCount; i++)
		{
			int siblingIndex = this.buildingRemoveUseMenpowerIconHolder.GetChild(i).transform.GetSiblingIndex();
			this.buildingRemoveUseMenpowerIconHolder.GetChild(i).gameObject.SetActive(siblingIndex < this.useMenpower3);
		}
		this.buildingRemoveCanBuildingButton.interactable = this.menpowerOk3;
	}
	/// <summary>
	/// The dialog 503 texts are chosen by removeTyp from '|' lists.
	/// </summary>
	public void StartBuildingRemove()
	{
		YesOrNoWindow.instance.SetYesOrNoWindow(503, DateFile.instance.massageDate[24][0].Split(new char[]
		{
			'|'
		})[this.removeTyp], DateFile.instance.massageDate[24][1].Split(new char[]
		{
			'|'
		})[this.removeTyp], false, true);
	}
	/// <summary>
	/// Releases the working actor first. If slot value 4 is positive, it clears values 4, 9 and 10.
	/// It then records manpower and stores the time and option in values 6 and 7.
	/// </summary>
	public void MakeBuildingRemove()
	{
		int partId = this.homeMapPartId;
		int placeId = this.homeMapPlaceId;
		int buildingIndex = this.homeMapbuildingIndex;
		int[] building = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
		this.RemoveWorkingActor(true);
		if (building[4] > 0)
		{
			DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 4, 0);
			DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 9, 0);
			DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 10, 0);
		}
		// Same nesting as the other manpower lists. A building index already present makes Add
		// throw.
		if (DateFile.instance.manpowerHomeRemoveList.ContainsKey(partId))
		{
			if ((DateFile.instance.manpowerHomeRemoveList[partId]).ContainsKey(placeId))
			{
				DateFile.instance.manpowerHomeRemoveList[partId][placeId].Add(buildingIndex, this.useMenpower3);
			}
			else
			{
				Dictionary<int, int> value = new Dictionary<int, int>
				{{
		    	buildingIndex, 
		    	this.useMenpower3
				}};

				DateFile.instance.manpowerHomeRemoveList[partId].Add(placeId, value);
			}
		}
		else
		{
			Dictionary<int, int> v = new Dictionary<int, int>
			{{
 
		    buildingIndex, 
		    this.useMenpower3
			}};
		 
			Dictionary<int, Dictionary<int, int>> value = new Dictionary<int, Dictionary<int, int>>
			{{ 
		    	placeId, 
		    	v
			}}; 
			DateFile.instance.manpowerHomeRemoveList.Add(partId, value);
		}
		UIDate.instance.UpdateManpower();
		// The tip id is 12 + removeTyp, so each option uses its own tip.
		TipsWindow.instance.SetTips(12 + this.removeTyp, new string[]
		{
			this.BuildingTipsName(partId, placeId),
			DateFile.instance.basehomePlaceDate[this.buildingId][0]
		}, 180, -755f, -380f, 400, 100);
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 6, this.buildingTime3);
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 7, this.removeTyp);
		this.UpdateHomePlace(partId, placeId, buildingIndex);
		this.UpdatePlaceSize(partId, placeId);
		this.buildingTyp[2].GetComponent<Toggle>().interactable = false;
		this.buildingTyp[3].GetComponent<Toggle>().interactable = false;
		this.buildingTyp[0].GetComponent<Toggle>().isOn = true;
		this.GetBuildingMassage();
		// Unlike the other commits, this one also closes the building window.
		this.CloseBuildingWindow();
	}
	/// <summary>
	/// The dialog 517 texts are chosen by the current removeTyp, which UpdateBuildingRemoveWindow
	/// resets to 0.
	/// </summary>
	public void StopRemoveBuilding()
	{
		YesOrNoWindow.instance.SetYesOrNoWindow(517, DateFile.instance.massageDate[773][2].Split(new char[]
		{
			'|'
		})[this.removeTyp], DateFile.instance.massageDate[773][3].Split(new char[]
		{
			'|'
		})[this.removeTyp], false, true);
	}
	/// <summary>
	/// Clears values 6 and 7 and removes this slot's manpower entry with kind 2. It reads the
	/// building name from the slot itself instead of from buildingId.
	/// </summary>
	public void DoStopRemoveBuilding()
	{
		DateFile.instance.SetHomeBuildingValue(this.homeMapPartId, this.homeMapPlaceId, this.homeMapbuildingIndex, 6, 0);
		DateFile.instance.SetHomeBuildingValue(this.homeMapPartId, this.homeMapPlaceId, this.homeMapbuildingIndex, 7, 0);
		UIDate.instance.RemoveManPowerUse(this.homeMapPartId, this.homeMapPlaceId, this.homeMapbuildingIndex, 2);
		UIDate.instance.UpdateManpower();
		TipsWindow.instance.SetTips(25 + this.removeTyp, new string[]
		{
			this.BuildingTipsName(this.homeMapPartId, this.homeMapPlaceId),
			DateFile.instance.basehomePlaceDate[DateFile.instance.homeBuildingsDate[this.homeMapPartId][this.homeMapPlaceId][this.homeMapbuildingIndex][0]][0]
		}, 180, -755f, -380f, 400, 100);
		// Turns tab 3 back on so the building can be torn down again.
		this.buildingTyp[3].GetComponent<Toggle>().interactable = true;
		this.UpdateHomePlace(this.homeMapPartId, this.homeMapPlaceId, this.homeMapbuildingIndex);
		this.GetBuildingMassage();
	}
	/// <summary>
	/// Shows the worker panel when actorsWorkingDate has an actor at this part, place and index.
	/// Entry 62 chooses between a favour display (positive) and a skill display.
	/// </summary>
	private void UpdateWorkingActor(int partId, int placeId, int buildingIndex)
	{
		int[] building = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
		this.noActorBack.SetActive(true);
		this.actorFaceBack.SetActive(false);
		if (DateFile.instance.actorsWorkingDate.ContainsKey(partId) && DateFile.instance.actorsWorkingDate[partId].ContainsKey(placeId) && DateFile.instance.actorsWorkingDate[partId][placeId].ContainsKey(buildingIndex))
		{
			this.noActorBack.SetActive(false);
			this.actorFaceBack.SetActive(true);
		}
		// With no worker, favor and favorChange stay 0, so the favour bars and text show zero.
		int favor = 0;
		int favorChange = 0;
		int buildingType = int.Parse(DateFile.instance.basehomePlaceDate[building[0]][62]);
		this.buildingMassageText.text = DateFile.instance.massageDate[7019][4];
		if (this.actorFaceBack.activeSelf)
		{
			int actorId = DateFile.instance.actorsWorkingDate[partId][placeId][buildingIndex];
			this.homeActorFace.SetActorFace(actorId, false);
			string actorName = DateFile.instance.GetActorName(actorId, false, false);
			favor = DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), actorId, false, buildingType > 0);
			this.actorName.text = actorName;
			this.actorGoodness.text = DateFile.instance.massageDate[9][0].Split(new char[]
			{
				'|'
			})[DateFile.instance.GetActorGoodness(actorId)];
			this.actorMood.text = ActorMenu.instance.Color2(DateFile.instance.GetActorDate(actorId, 4, false));
			// A favour of -1 shows the text of massageDate[303][2] instead of a number.
			this.actorFavor.text = ((favor != -1) ? ActorMenu.instance.Color5(favor, true, -1) : DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false));
			this.actorSamsara.text = DateFile.instance.GetLifeDateList(actorId, 801, false).Count.ToString();
			this.actorAge.text = DateFile.instance.ShowActorAge(actorId);
			int health = ActorMenu.instance.Health(actorId);
			int maxHealth = ActorMenu.instance.MaxHealth(actorId);
			this.actorHealth.text = string.Format("{0}{1}</color> / {2}", ActorMenu.instance.Color3(health, maxHealth), health, maxHealth);
			this.actorHealthBar.fillAmount = Mathf.Clamp((float)health / (float)maxHealth, 0f, 1f);
			if (buildingType > 0)
			{
				this.favorBack.SetActive(false);
				this.samsaraBack.SetActive(true);
				favorChange = this.GetFavorChange(actorId, building[0], building[1]);
				int mainActorGoodness = DateFile.instance.GetActorGoodness(DateFile.instance.MianActorID());
				int workerGoodness = DateFile.instance.GetActorGoodness(actorId);
				// Relation 0 means equal goodness, 2 means one value is in {1,2} and the other in
				// {3,4}, and 1 covers any other case. For example, main 1 with worker 3 gives 2,
				// and main 0 with worker 1 gives 1.
				int goodnessRelation = 1;
				if (mainActorGoodness == workerGoodness)
				{
					goodnessRelation = 0;
				}
				else
				{
					if ((workerGoodness == 1 || workerGoodness == 2) && (mainActorGoodness == 3 || mainActorGoodness == 4))
					{
						goodnessRelation = 2;
					}
					else
					{
						if ((mainActorGoodness == 1 || mainActorGoodness == 2) && (workerGoodness == 3 || workerGoodness == 4))
						{
							goodnessRelation = 2;
						}
					}
				}
				this.buildingMassageText.text = string.Format("{0}{1}\n{2}{3}", DateFile.instance.SetColoer(10002, actorName, false), DateFile.instance.massageDate[7019][1].Split(new char[]
				{
					'|'
				})[goodnessRelation], DateFile.instance.SetColoer(10002, actorName, false), DateFile.instance.massageDate[7019][0].Split(new char[]
				{
					'|'
				})[DateFile.instance.GetActorMoodLevel(actorId)]);
			}
			else
			{
				this.favorBack.SetActive(true);
				this.samsaraBack.SetActive(false);
			}
		}
		if (buildingType > 0)
		{
			this.skillTypBack.SetActive(false);
			this.favorChangeBack.SetActive(true);
			this.buildingPctNameText.text = DateFile.instance.massageDate[7017][2].Split(new char[]
			{
				'|'
			})[1];
			// Favour fills two bars of 30000 each, and Image.fillAmount clamps to 0–1. For
			// example, 45000 fills bar 1 completely and bar 2 halfway. favorChange is shown
			// divided by 300, so 150 appears as 0.50%.
			this.favorBar1.fillAmount = (float)favor / 30000f;
			this.favorBar2.fillAmount = (float)(favor - 30000) / 30000f;
			this.favorChangeText.text = string.Format("{0} (+{1:f2}% / {2})", ActorMenu.instance.Color5(favor, false, -1), (float)favorChange / 300f, DateFile.instance.massageDate[7006][1]);
		}
		else
		{
			this.favorChangeBack.SetActive(false);
			this.buildingPctNameText.text = DateFile.instance.massageDate[7017][2].Split(new char[]
			{
				'|'
			})[0];
			this.buildingMassageText.text = DateFile.instance.SetColoer(10002, DateFile.instance.GetNewMapDate(partId, placeId, 0), false) + DateFile.instance.SetColoer(10003, DateFile.instance.basehomePlaceDate[building[0]][0], false) + DateFile.instance.massageDate[3005][1].Split(new char[]
			{
				'|'
			})[0] + DateFile.instance.SetColoer(10002, DateFile.instance.GetNewMapDate(partId, placeId, 98), false) + DateFile.instance.massageDate[7019][3].Split(new char[]
			{
				'|'
			})[this.GetHomeShopLevel(partId, placeId, buildingIndex)];
			int actorAttrId = int.Parse(DateFile.instance.basehomePlaceDate[building[0]][33]);
			if (actorAttrId > 0)
			{
				this.skillTypBack.SetActive(true);
				this.buildingSkillIcon.name = "ActorAttr," + actorAttrId;
				// When entry 91 is 0 or less, the bar and the skill text are left as they were.
				int maxPct = int.Parse(DateFile.instance.basehomePlaceDate[building[0]][91]);
				if (maxPct > 0)
				{
					this.buildingPctBar.fillAmount = (float)building[11] / (float)maxPct;
					int levelPct = 0;
					if (this.actorFaceBack.activeSelf)
					{
						levelPct = this.GetBuildingLevelPct(partId, placeId, buildingIndex);
						string workerName = DateFile.instance.GetActorName(DateFile.instance.actorsWorkingDate[partId][placeId][buildingIndex], false, false);
						Text text = this.buildingMassageText;
						text.text += string.Format("\n{0}{1}", DateFile.instance.SetColoer(10002, workerName, false), DateFile.instance.massageDate[7019][2].Split(new char[]
						{
							'|'
						})[(levelPct >= 100) ? 0 : 1]);
					}
					// Both percentages use integer division by maxPct. For example, building[11]
					// 450 with maxPct 1000 gives 45%, and levelPct 120 gives +12%.
					this.skillLevelText.text = string.Format("{0}% (+{1}% / {2})", building[11] * 100 / maxPct, levelPct * 100 / maxPct, DateFile.instance.massageDate[7006][1]);
				}
			}
			else
			{
				this.skillTypBack.SetActive(false);
			}
		}
		// Ends by redrawing the place view for this slot.
		this.UpdateHomePlace(partId, placeId, buildingIndex);
	}
}
