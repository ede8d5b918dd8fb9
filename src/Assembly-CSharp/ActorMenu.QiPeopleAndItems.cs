/*
 * Drives several parts of a character panel: the main actor's equipped slot grid in
 * actorEquipGongFas, four point allocations stored in actor fields 902 to 905, a paged list of
 * life-event messages, face icons for relation lists, attribute texts, and the carried-item grid
 * with its size total. All persistent state lives in DateFile.instance. The methods here write to
 * it first and then redraw through SetActorEquipQiGongFa, GetQi, ShowMassage or the item holders.
 * SetGongFaViewTyp and SetEquipGongFaTyp must run before the equip and remove buttons, because
 * those buttons derive their row and slot from the two fields. ShowActorMassage must fill
 * showMassage before SetMassagePage pages through it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ActorMenu : MonoBehaviour {
	/// <summary>
	/// Returns the slot view to its closed state: re-enables every type toggle, puts the view back
	/// at x = 1600, plays its DOTween tweens backwards and hides the close button.
	/// </summary>
	public void RestGongFaView()
	{
		for (int index = 0; index < this.equipGongFaTypToggle.Length; ++index)
		{
			this.equipGongFaTypToggle[index].interactable = true;
		}
		this.gongFaView.GetComponent<RectTransform>().anchoredPosition = new Vector3(1600f, 0f, 0f);
		this.gongFaView.DOPlayBackwards();
		this.closeGongFaViewButton.SetActive(false);
	}

	/// <summary>
	/// Stored only; EquipGongFaButton and RemoveEquipGongFaButton turn it into a slot index.
	/// </summary>
	public void SetEquipGongFaTyp(int typ)
	{
		this.equipGongFaTyp = typ;
	}

	/// <summary>
	/// Stored only; the two slot buttons use it, minus 100, as the row of actorEquipGongFas.
	/// </summary>
	public void SetGongFaViewTyp(int typ)
	{
		this.gongFaViewTyp = typ;
	}

	public void EquipGongFaButton()
	{
		int num = DateFile.instance.MianActorID();
		// The row is the view type minus 100, so view 100 writes row 0 and view 103 writes row 3.
		int num2 = this.gongFaViewTyp - 100;
		// Row 0 uses equipGongFaTyp as the slot index directly, while the other rows shift it down
		// by one. For example, view 102 with type 1 gives slot 0 of row 2.
		int num3 = this.equipGongFaTyp - ((this.gongFaViewTyp == 100) ? 0 : 1);
		DateFile.instance.actorEquipGongFas[num][num2][num3] = this.equipGongFaId;
		// Row 0 slot 0 acts as the master slot. Changing it zeroes all four gongFaUniversa
		// counters, slots 1 to 3 of row 0 and slots 0 to 8 of rows 1 to 4, so each of those rows
		// needs at least nine entries.
		if (num2 == 0 && num3 == 0)
		{
			for (int index = 0; index < 4; ++index)
			{
				DateFile.instance.gongFaUniversa[index] = 0;
			}
			for (int index = 1; index < 4; ++index)
			{
				DateFile.instance.actorEquipGongFas[num][0][index] = 0;
			}
			for (int index = 0; index < 9; ++index)
			{
				DateFile.instance.actorEquipGongFas[num][1][index] = 0;
				DateFile.instance.actorEquipGongFas[num][2][index] = 0;
				DateFile.instance.actorEquipGongFas[num][3][index] = 0;
				DateFile.instance.actorEquipGongFas[num][4][index] = 0;
			}
		}
		else
		{
			// Column 7 of the equipped entry's gongFaDate row is how many consecutive slots it
			// covers. With a value of 3 placed in slot 2, slots 3 and 4 are zeroed, so the row
			// must have room up to slot num3 + num4 - 1.
			int num4 = int.Parse(DateFile.instance.gongFaDate[this.equipGongFaId][7]);
			if (num4 > 1)
			{
				for (int index = 1; index < num4; ++index)
				{
					DateFile.instance.actorEquipGongFas[num][num2][num3 + index] = 0;
				}
			}
		}
		// The array is written first and then pushed through SetMianActorEquipGongFa, so the
		// redraw that follows reads the new contents.
		DateFile.instance.SetMianActorEquipGongFa();
		this.SetActorEquipQiGongFa(num);
		this.CloseGongFaView();
	}

	/// <summary>
	/// Uses the same row and slot arithmetic as EquipGongFaButton. Outside the master slot it
	/// zeroes only the chosen slot, with no multi-slot clearing.
	/// </summary>
	public void RemoveEquipGongFaButton()
	{
		int num = DateFile.instance.MianActorID();
		int num2 = this.gongFaViewTyp - 100;
		int num3 = this.equipGongFaTyp - ((this.gongFaViewTyp == 100) ? 0 : 1);
		DateFile.instance.actorEquipGongFas[num][num2][num3] = 0;
		if (num2 == 0 && num3 == 0)
		{
			for (int index = 0; index < 4; ++index)
			{
				DateFile.instance.gongFaUniversa[index] = 0;
			}
			for (int index = 1; index < 4; ++index)
			{
				DateFile.instance.actorEquipGongFas[num][0][index] = 0;
			}
			for (int index = 0; index < 9; ++index)
			{
				DateFile.instance.actorEquipGongFas[num][1][index] = 0;
				DateFile.instance.actorEquipGongFas[num][2][index] = 0;
				DateFile.instance.actorEquipGongFas[num][3][index] = 0;
				DateFile.instance.actorEquipGongFas[num][4][index] = 0;
			}
		}
		DateFile.instance.SetMianActorEquipGongFa();
		this.SetActorEquipQiGongFa(num);
		this.CloseGongFaView();
	}

	public void SetQiGongFaUniversal(int typ)
	{
		// While the battle-start window is open and enemyTeamId is 4, the counter is left
		// unchanged.
		if (StartBattle.instance.startBattleWindow.activeSelf && StartBattle.instance.enemyTeamId == 4)
		{
			return;
		}
		// Raises the counter of group typ by one with no upper bound here; the later redraw reads
		// the new count.
		DateFile.instance.gongFaUniversa[typ]++;
		DateFile.instance.SetMianActorEquipGongFa();
		this.SetActorEquipQiGongFa(DateFile.instance.MianActorID());
	}

	public void RemoveQiGongFaUniversal(int typ)
	{
		int num = DateFile.instance.MianActorID();
		// Works on a copy of the actor's equip dictionary, so the reads below see the layout as it
		// was before the clearing.
		Dictionary<int, int[]> dictionary = new Dictionary<int, int[]>(DateFile.instance.GetActorEquipGongFa(num));
		// The entry in row 0 slot 0 selects which gongFaDate row supplies the base counts.
		int num2 = dictionary[0][0];
		List<int[]> list = new List<int[]>()
		{
			this.equipBase1,
			this.equipBase2,
			this.equipBase3,
			this.equipBase4
		};
		// Finds the last slot that the current counter unlocks: the base count from column 921 +
		// typ, plus the counter, minus one. For example, a base of 3 and a counter of 2 give index
		// 4.
		int num3 = int.Parse(DateFile.instance.gongFaDate[num2][921 + typ]) + DateFile.instance.gongFaUniversa[typ] - 1;
		int num4 = list[typ][num3];
		// A negative value in the base table marks a linked group. Every position in row typ + 1
		// whose base value has the same absolute value is cleared, so -5 and 5 entries are emptied
		// together.
		if (num4 < 0)
		{
			for (int index = 0; index < list[typ].Length; ++index)
			{
				if (Mathf.Abs(num4) == Mathf.Abs(list[typ][index]))
				{
					DateFile.instance.actorEquipGongFas[num][typ + 1][index] = 0;
				}
			}
		}
		else if (dictionary[typ + 1][num3] > 0)
		{
			// An unlinked position is cleared only when something is equipped there.
			DateFile.instance.actorEquipGongFas[num][typ + 1][num3] = 0;
		}
		// The counter is lowered only after the slot has been freed, because the index above
		// depends on its old value.
		DateFile.instance.gongFaUniversa[typ]--;
		DateFile.instance.SetMianActorEquipGongFa();
		this.SetActorEquipQiGongFa(num);
	}

	public void SetQiValue(int typ)
	{
		int key = DateFile.instance.MianActorID();
		int num = 9999;
		for (int index = 0; index < 4; ++index)
		{
			int num2 = int.Parse(DateFile.instance.GetActorDate(key, 902 + index, false));
			if (num2 < num)
			{
				num = num2;
			}
		}
		// The next level is the current value plus one. Its cost is n + n*n/100 in integer math,
		// so raising from 59 to 60 costs 60 + 36 = 96.
		int num3 = int.Parse(DateFile.instance.GetActorDate(key, 902 + typ, false)) + 1;
		// GetQi returns the unspent points, and it also refreshes the value texts and button
		// states as a side effect.
		if (this.GetQi(key) >= num3 + num3 * num3 / 100)
		{
			// Actor fields are stored as strings, so the new level is written back with ToString.
			DateFile.instance.actorsDate[key][902 + typ] = num3.ToString();
			int qi = this.GetQi(key);
			this.allQiText.text = string.Format("{0}{1}</color> / {2}", this.Color4(qi), qi, this.GetAllQi(key));
		}
		// In the battle-start window with enemyTeamId 4, Teaching windows 3, 4 and 5 are removed
		// once fields 902, 903 and 904 reach exactly 60, 35 and 50, and shown otherwise.
		if (StartBattle.instance.startBattleWindow.activeSelf && StartBattle.instance.enemyTeamId == 4)
		{
			switch (typ)
			{
			case 0:
				if (int.Parse(DateFile.instance.actorsDate[key][902]) == 60)
				{
					Teaching.instance.RemoveTeachingWindow(3);
				}
				else
				{
					Teaching.instance.SetTeachingWindow(3);
				}
				break;
			case 1:
				if (int.Parse(DateFile.instance.actorsDate[key][903]) == 35)
				{
					Teaching.instance.RemoveTeachingWindow(4);
				}
				else
				{
					Teaching.instance.SetTeachingWindow(4);
				}
				break;
			case 2:
				if (int.Parse(DateFile.instance.actorsDate[key][904]) == 50)
				{
					Teaching.instance.RemoveTeachingWindow(5);
				}
				else
				{
					Teaching.instance.SetTeachingWindow(5);
				}
				break;
			}
			// Only when all three targets match are the close button and window 7 shown and window
			// 6 removed; any other state reverses all three.
			if (int.Parse(DateFile.instance.actorsDate[key][902]) == 60 && int.Parse(DateFile.instance.actorsDate[key][903]) == 35 && int.Parse(DateFile.instance.actorsDate[key][904]) == 50)
			{
				this.closeButton.SetActive(true);
				Teaching.instance.RemoveTeachingWindow(6);
				Teaching.instance.SetTeachingWindow(7);
				return;
			}
			this.closeButton.SetActive(false);
			Teaching.instance.SetTeachingWindow(6);
			Teaching.instance.RemoveTeachingWindow(7);
		}
	}

	public void RemoveQiValue(int typ)
	{
		int key = DateFile.instance.MianActorID();
		int num = int.Parse(DateFile.instance.GetActorDate(key, 902 + typ, false));
		// A value of 0 is never lowered, so fields 902 to 905 stay at zero or above.
		if (num > 0)
		{
			DateFile.instance.actorsDate[key][902 + typ] = (num - 1).ToString();
			int qi = this.GetQi(key);
			this.allQiText.text = string.Format("{0}{1}</color> / {2}", this.Color4(qi), qi, this.GetAllQi(key));
		}
		// Repeats the same Teaching-window checks as SetQiValue, so raising and lowering keep the
		// windows in step.
		if (StartBattle.instance.startBattleWindow.activeSelf && StartBattle.instance.enemyTeamId == 4)
		{
			switch (typ)
			{
			case 0:
				if (int.Parse(DateFile.instance.actorsDate[key][902]) == 60)
				{
					Teaching.instance.RemoveTeachingWindow(3);
				}
				else
				{
					Teaching.instance.SetTeachingWindow(3);
				}
				break;
			case 1:
				if (int.Parse(DateFile.instance.actorsDate[key][903]) == 35)
				{
					Teaching.instance.RemoveTeachingWindow(4);
				}
				else
				{
					Teaching.instance.SetTeachingWindow(4);
				}
				break;
			case 2:
				if (int.Parse(DateFile.instance.actorsDate[key][904]) == 50)
				{
					Teaching.instance.RemoveTeachingWindow(5);
				}
				else
				{
					Teaching.instance.SetTeachingWindow(5);
				}
				break;
			}
			if (int.Parse(DateFile.instance.actorsDate[key][902]) == 60 && int.Parse(DateFile.instance.actorsDate[key][903]) == 35 && int.Parse(DateFile.instance.actorsDate[key][904]) == 50)
			{
				this.closeButton.SetActive(true);
				Teaching.instance.RemoveTeachingWindow(6);
				Teaching.instance.SetTeachingWindow(7);
				return;
			}
			this.closeButton.SetActive(false);
			Teaching.instance.SetTeachingWindow(6);
			Teaching.instance.RemoveTeachingWindow(7);
		}
	}

	private int GetQi(int key)
	{
		// Starts from the full budget and subtracts the cumulative cost of each of the four
		// levels.
		int num = this.GetAllQi(key);
		for (int index = 0; index < 4; ++index)
		{
			int num2 = int.Parse(DateFile.instance.GetActorDate(key, 902 + index, false));
			this.qiVauleText[index].text = num2.ToString();
			for (int index2 = 1; index2 < num2 + 1; ++index2)
			{
				// Level v costs the sum of i + i*i/100 for i from 1 to v. For example, v = 3 costs
				// 1 + 2 + 3 = 6, and v = 10 costs 55 + 1 = 56, since i*i/100 first becomes 1 at i
				// = 10.
				num -= index2 + index2 * index2 / 100;
			}
		}
		for (int index = 0; index < 4; ++index)
		{
			int num3 = int.Parse(DateFile.instance.GetActorDate(key, 902 + index, false)) + 1;
			// The raise button works only if the remainder covers the next level's cost and
			// inToBattle is false; the lower button needs a value above 0 and also requires
			// inToBattle to be false.
			this.qiValueCanSet[index].interactable = !(num < num3 + num3 * num3 / 100 || DateFile.instance.inToBattle);
			this.qiValueCantSet[index].interactable = (int.Parse(DateFile.instance.GetActorDate(key, 902 + index, false)) > 0 && !DateFile.instance.inToBattle);
		}
		return num;
	}

	public int GetAllQi(int key)
	{
		// Field 706 packs two numbers. The last digit sets how many icons are shown, and the rest
		// is a base amount, so 123 shows 3 icons and adds a base of 12.
		int num = int.Parse(DateFile.instance.GetActorDate(key, 706, false));
		int num2 = num % 10;
		for (int index = 0; index < this.addQivalueIcon.Length; ++index)
		{
			this.addQivalueIcon[index].SetActive(num2 > index);
		}
		int num3 = num / 10;
		int[] array = (int[])DateFile.instance.GetActorAllQi(key).Clone();
		// The first five entries of GetActorAllQi are shown in qi5Text and added to the base to
		// form the total.
		for (int index = 0; index < 5; ++index)
		{
			this.qi5Text[index].text = array[index].ToString();
			num3 += array[index];
		}
		return num3;
	}

	public void ChangeEquipGongFa(int index)
	{
		// Switching sets is ignored while inToBattle is set.
		if (DateFile.instance.inToBattle)
		{
			return;
		}
		// The index is stored before GetMianActorEquipGongFa loads that set, and the redraw then
		// shows it.
		DateFile.instance.mianActorEquipGongFaIndex = index;
		DateFile.instance.GetMianActorEquipGongFa(index);
		this.SetActorEquipQiGongFa(DateFile.instance.MianActorID());
	}

	private void ShowActorMassage(int key)
	{
		this.showMassage.Clear();
		int num = DateFile.instance.MianActorID();
		List<string> list = this.showMassage;
		// The header line fills the three pieces of massageDate[8010][1] around the coloured
		// solar-term name taken from actor field 25 and the actor's name.
		object[] array = new object[5]
		{
			DateFile.instance.massageDate[8010][1].Split('|')[0],
			null,
			null,
			null,
			null
		};
		array[1] = DateFile.instance.SetColoer(10002, DateFile.instance.solarTermsDate[int.Parse(DateFile.instance.GetActorDate(key, 25, false))][102], false);
		array[2] = DateFile.instance.massageDate[8010][1].Split('|')[1];
		array[3] = DateFile.instance.GetActorName(key, false, true);
		array[4] = DateFile.instance.massageDate[8010][1].Split('|')[2];
		list.Add(string.Format(DateFile.instance.SetColoer(20002, "·", false) + " {0}{1}{2}{3}{4}\n", array));
		if (DateFile.instance.actorLifeMassage.ContainsKey(key))
		{
			for (int index = 0; index < DateFile.instance.actorLifeMassage[key].Count; ++index)
			{
				// Each record holds a message type at [0], a number at [1] shown coloured between
				// massageDate[16][1] and [16][3], a solar-term index at [2], map coordinates at
				// [3] and [4], and arguments from [5] onward.
				int[] array2 = DateFile.instance.actorLifeMassage[key][index];
				int num2 = array2[0];
				// Column 2 of the message type gives one kind code per argument, matched by
				// position to array2[5] onward; column 99 gives fixed text pieces.
				string[] strArray = DateFile.instance.actorMassageDate[num2][2].Split('|');
				string[] strArray2 = DateFile.instance.actorMassageDate[num2][99].Split('|');
				List<string> list2 = new List<string>();
				list2.Add(DateFile.instance.massageDate[16][1] + DateFile.instance.SetColoer(10002, array2[1].ToString(), false) + DateFile.instance.massageDate[16][3]);
				list2.Add(DateFile.instance.SetColoer(20002, DateFile.instance.solarTermsDate[array2[2]][0], false));
				// For anyone other than the main actor, a favor below 30000 times column 4 divided
				// by 100 hides the details. For example, a column value of 50 sets the threshold
				// at 15000.
				if (key != num && DateFile.instance.GetActorFavor(false, num, key, false, false) < 30000 * int.Parse(DateFile.instance.actorMassageDate[num2][4]) / 100)
				{
					list2.Add(DateFile.instance.SetColoer(10001, DateFile.instance.massageDate[12][2], false));
					this.showMassage.Add(string.Format(DateFile.instance.SetColoer(20002, "·", false) + " {0}{1}：{2}\n", list2.ToArray()));
				}
				else
				{
					// The list order fixes the placeholder numbers: {0} is the number, {1} the
					// solar term, {2} the place, then the column-99 pieces, then the arguments.
					// The template in column 1 depends on that order.
					list2.Add(DateFile.instance.SetColoer(10001, DateFile.instance.GetNewMapDate(array2[3], array2[4], 98) + DateFile.instance.GetNewMapDate(array2[3], array2[4], 0), false));
					for (int index2 = 0; index2 < strArray2.Length; ++index2)
					{
						list2.Add(strArray2[index2]);
					}
					for (int index2 = 5; index2 < array2.Length; ++index2)
					{
						int num3 = array2[index2];
						// Kind 0 is an actor name, 1 an item, 2 an entry from gongFaDate, 3 a
						// resource, 4 a gang name, and 5 a preset gang-group value. Other codes
						// add nothing, which shifts the later placeholders.
						switch (int.Parse(strArray[index2 - 5]))
						{
						case 0:
							list2.Add(DateFile.instance.SetColoer((int.Parse(DateFile.instance.GetActorDate(num3, 26, false)) > 0) ? 20010 : 10002, DateFile.instance.GetActorName(num3, false, false), false));
							break;
						case 1:
							list2.Add(DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(num3, 8, true)), DateFile.instance.GetItemDate(num3, 0, false), false) + DateFile.instance.massageDate[10][0].Split('|')[1]);
							break;
						case 2:
							list2.Add(DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.gongFaDate[num3][2]), DateFile.instance.massageDate[10][0].Split('|')[0] + DateFile.instance.gongFaDate[num3][0] + DateFile.instance.massageDate[10][0].Split('|')[1], false));
							break;
						case 3:
							list2.Add(DateFile.instance.SetColoer(20008, DateFile.instance.resourceDate[num3][0], false));
							break;
						case 4:
							list2.Add(DateFile.instance.SetColoer(20008, DateFile.instance.GetGangDate(num3, 0), false));
							break;
						case 5:
							// A positive id reads column 1001. A negative id reads 1001 plus field
							// 14 of the viewed actor, and the colour comes from that actor's field
							// 20, not from the argument.
							list2.Add(DateFile.instance.SetColoer(20011 - Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(key, 20, false))), DateFile.instance.presetGangGroupDateValue[Mathf.Abs(num3)][(num3 > 0) ? 1001 : (1001 + int.Parse(DateFile.instance.GetActorDate(key, 14, false)))], false));
							break;
						}
					}
					this.showMassage.Add(string.Format(DateFile.instance.SetColoer(20002, "·", false) + " {0}{1}：" + DateFile.instance.actorMassageDate[num2][1] + "\n", list2.ToArray()));
				}
			}
		}
		int num4 = int.Parse(DateFile.instance.GetActorDate(key, 26, false));
		// When field 26 is above zero, a closing line shows field 11 between the two halves of
		// massageDate[8010][2].
		if (num4 > 0)
		{
			this.showMassage.Add(string.Format("■ {0}{1}{2}\n", DateFile.instance.massageDate[8010][2].Split('|')[0], DateFile.instance.SetColoer(10002, DateFile.instance.GetActorDate(key, 11, false), false), DateFile.instance.massageDate[8010][2].Split('|')[1]));
		}
		// Every rebuild restarts at the first page.
		this.showMassageIndex = 0;
		this.ShowMassage(this.showMassageIndex);
	}

	private void ShowMassage(int baseIndex)
	{
		// The page covers messages start to end - 1, with end clipped to the list size.
		int num = baseIndex * this.maxMassageSize;
		int num2 = Mathf.Min(this.showMassage.Count, num + this.maxMassageSize);
		string str = "";
		for (int index = num; index < num2; ++index)
		{
			// Builds a template such as "{40}{41}...{79}", so formatting against the whole array
			// prints only this page's slice.
			str = str + "{" + index + "}";
		}
		for (int index = num; index < num2; ++index)
		{
			this.actorMassageText.text = string.Format(str, this.showMassage.ToArray());
		}
		// The page total is the count divided by 40, rounded up, with a minimum of 1, so 95
		// messages give 3 pages.
		this.pagSizeText.text = string.Format("{0} / {1}", num / this.maxMassageSize + 1, Mathf.Max(Mathf.CeilToInt((float)this.showMassage.Count / 40f), 1));
	}

	public void SetMassagePage(int value)
	{
		// This is the index of the last page; paging wraps between it and page 0.
		int num = Mathf.Max(Mathf.CeilToInt((float)this.showMassage.Count / 40f), 1) - 1;
		// A negative value steps back and wraps from the first page to the last; a positive value
		// steps forward and wraps back to 0; zero does nothing.
		if (value < 0)
		{
			if (this.showMassageIndex > 0)
			{
				this.showMassageIndex--;
				this.ShowMassage(this.showMassageIndex);
				return;
			}
			if (this.showMassageIndex <= 0)
			{
				this.showMassageIndex = num;
				this.ShowMassage(this.showMassageIndex);
				return;
			}
		}
		else if (value > 0)
		{
			if (this.showMassageIndex < num)
			{
				this.showMassageIndex++;
				this.ShowMassage(this.showMassageIndex);
				return;
			}
			if (this.showMassageIndex >= num)
			{
				this.showMassageIndex = 0;
				this.ShowMassage(this.showMassageIndex);
			}
		}
	}

	private void ShowActorPeople(int key)
	{
		// The actor key is embedded in the toggle's name after a comma, the same way item icons
		// carry their id.
		this.mianActorToggle.name = "MianPeopleActor," + key;
		this.mianActorToggle.isOn = true;
		this.SetActorPeopleAttr(key);
		this.mianActorPeopleFace.SetActorFace(key, false);
		// Old icons are cleared before new ones are made; Destroy takes effect only at the end of
		// the frame, so both sets briefly coexist.
		this.RemovePeopleActorList();
		// Relation categories 301 to 312 each get one face icon per listed actor, all in one
		// toggle group, plus a label showing the count.
		for (int index = 0; index < 12; ++index)
		{
			int num = 0;
			if (DateFile.instance.HaveLifeDate(key, 301 + index))
			{
				List<int> list = new List<int>(DateFile.instance.GetActorSocial(key, 301 + index, true, true));
				if (list.Count > 0)
				{
					num = list.Count;
					for (int index2 = 0; index2 < list.Count; ++index2)
					{
						int num2 = list[index2];
						GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.actorPeopleFace, Vector3.zero, Quaternion.identity);
						gameObject.name = "Actor," + num2;
						gameObject.transform.SetParent(this.peopleHolder[index], false);
						gameObject.GetComponent<Toggle>().group = this.peopleGroup;
						gameObject.transform.Find("FaceMask").Find("MianActorFace").GetComponent<ActorFace>().SetActorFace(num2, false);
					}
				}
			}
			this.peopleNameText[index].text = string.Format("{0} {1}", DateFile.instance.massageDate[8008][3].Split('|')[index], DateFile.instance.SetColoer(10001, "(" + num + ")", false));
		}
		// Categories 401 and 402 go into the separate enemy holders, with labels taken from
		// massageDate[8008][5].
		for (int index = 0; index < 2; ++index)
		{
			int num3 = 0;
			if (DateFile.instance.HaveLifeDate(key, 401 + index))
			{
				List<int> list2 = new List<int>(DateFile.instance.GetActorSocial(key, 401 + index, true, true));
				if (list2.Count > 0)
				{
					num3 = list2.Count;
					for (int index2 = 0; index2 < list2.Count; ++index2)
					{
						int num4 = list2[index2];
						GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.actorPeopleFace, Vector3.zero, Quaternion.identity);
						gameObject.name = "Actor," + num4;
						gameObject.transform.SetParent(this.enemyPeopleHolder[index], false);
						gameObject.GetComponent<Toggle>().group = this.peopleGroup;
						gameObject.transform.Find("FaceMask").Find("MianActorFace").GetComponent<ActorFace>().SetActorFace(num4, false);
					}
				}
			}
			this.enemyPeopleNameText[index].text = string.Format("{0} {1}", DateFile.instance.massageDate[8008][5].Split('|')[index], DateFile.instance.SetColoer(10001, "(" + num3 + ")", false));
		}
	}

	private void RemovePeopleActorList()
	{
		for (int index = 0; index < this.peopleHolder.Length; ++index)
		{
			// Because Destroy is deferred, childCount does not shrink while this loop runs, so
			// every child is reached.
			for (int index2 = 0; index2 < this.peopleHolder[index].childCount; ++index2)
			{
				UnityEngine.Object.Destroy(this.peopleHolder[index].GetChild(index2).gameObject);
			}
		}
		for (int index = 0; index < this.enemyPeopleHolder.Length; ++index)
		{
			for (int index2 = 0; index2 < this.enemyPeopleHolder[index].childCount; ++index2)
			{
				UnityEngine.Object.Destroy(this.enemyPeopleHolder[index].GetChild(index2).gameObject);
			}
		}
	}

	public void SetActorPeopleAttr(int key)
	{
		int num = DateFile.instance.MianActorID();
		int num2 = int.Parse(DateFile.instance.GetActorDate(key, 19, false));
		int num3 = int.Parse(DateFile.instance.GetActorDate(key, 20, false));
		// A negative field 20 reads the group-value column offset by field 14; otherwise column
		// 1001 is used.
		int num4 = (num3 < 0) ? (1001 + int.Parse(DateFile.instance.GetActorDate(key, 14, false))) : 1001;
		int gangValueId = DateFile.instance.GetGangValueId(num2, num3);
		int num5 = DateFile.instance.GetActorFavor(false, num, key, false, false);
		this.peopleActorFace.SetActorFace(key, false);
		// When field 8 is not 1, health and location are masked with placeholder text.
		if (int.Parse(DateFile.instance.GetActorDate(key, 8, false)) != 1)
		{
			this.peopleHealthText.text = "??? / ???";
			this.peopleHealthBar.fillAmount = 1f;
			this.PeopleActorPlaceText.text = DateFile.instance.massageDate[8010][3].Split('|')[1];
		}
		else
		{
			int num6 = 0;
			int num7 = 0;
			// Health is read only when field 26 is 0; otherwise both values stay 0.
			bool flag = int.Parse(DateFile.instance.GetActorDate(key, 26, false)) == 0;
			if (flag)
			{
				num6 = this.Health(key);
				num7 = this.MaxHealth(key);
			}
			this.peopleHealthText.text = string.Format("{0}{1}</color> / {2}", this.Color3(num6, num7), num6, num7);
			this.peopleHealthBar.fillAmount = Mathf.Clamp((float)num6 / (float)num7, 0f, 1f);
			List<int> list = new List<int>(DateFile.instance.GetActorAtPlace(key));
			// GetActorAtPlace supplies the map part at [0] and the tile at [1]. The label prefix
			// is piece 0 or piece 2, depending on the field-26 check.
			this.PeopleActorPlaceText.text = string.Format("{0}{1}-\n{2}{3}", new object[]
			{
				DateFile.instance.massageDate[8010][3].Split('|')[flag ? 0 : 2],
				DateFile.instance.partWorldMapDate[list[0]][0],
				DateFile.instance.GetNewMapDate(list[0], list[1], 98),
				DateFile.instance.GetNewMapDate(list[0], list[1], 0)
			});
		}
		this.peopleAgeText.text = DateFile.instance.ShowActorAge(key);
		this.peopleActorNameText.text = DateFile.instance.GetActorName(key, true, false);
		this.peopleActorGenerationText.text = DateFile.instance.generationDate[int.Parse(DateFile.instance.GetActorDate(key, 1, false))][0];
		this.peopleGenderText.text = DateFile.instance.massageDate[7][0].Split('|')[int.Parse(DateFile.instance.GetActorDate(key, 14, false))];
		string str;
		// An actor with field 11 at or below 14 gets piece 0. One with field 8 equal to 1 and
		// field 305 equal to 0 gets piece 1. Otherwise the text comes from row field14 - 1,
		// bucketed by field 15 / 100 and clamped to 0 to 9, so 750 picks piece 7.
		if (int.Parse(DateFile.instance.GetActorDate(key, 11, false)) <= 14)
		{
			str = DateFile.instance.massageDate[25][5].Split('|')[0];
		}
		else if (int.Parse(DateFile.instance.GetActorDate(key, 8, false)) == 1 && int.Parse(DateFile.instance.GetActorDate(key, 305, false)) == 0)
		{
			str = DateFile.instance.massageDate[25][5].Split('|')[1];
		}
		else
		{
			str = DateFile.instance.massageDate[25][int.Parse(DateFile.instance.GetActorDate(key, 14, false)) - 1].Split('|')[Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(key, 15, true)) / 100, 0, 9)];
		}
		this.peopleCharmText.text = str;
		this.peopleGoodnessText.text = DateFile.instance.massageDate[9][0].Split('|')[DateFile.instance.GetActorGoodness(key)];
		this.peopleFameName.name = "FameIcon,19," + key;
		this.peopleFameText.text = this.Color7(DateFile.instance.GetActorFame(key));
		this.peopleGangText.text = DateFile.instance.GetGangDate(num2, 0);
		this.peopleGangLevelText.text = DateFile.instance.SetColoer(20011 - Mathf.Abs(num3), DateFile.instance.presetGangGroupDateValue[gangValueId][num4], false);
		this.peopleSamsaraText.text = DateFile.instance.GetLifeDateList(key, 801, false).Count.ToString();
		// The main actor, or a favor of -1, shows fixed text instead of a favor value.
		this.peopleFavorText.text = ((key == num || num5 == -1) ? DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false) : this.Color5(num5, true, -1));
		this.peopleMoodText.text = this.Color2(DateFile.instance.GetActorDate(key, 4, false));
	}

	public int GetMaxItemSize(int key)
	{
		// Capacity is counted in hundredths. The gang-group column 713 value is multiplied by 100,
		// so 5 becomes 500.
		int gangValueId = DateFile.instance.GetGangValueId(int.Parse(DateFile.instance.GetActorDate(key, 19, false)), int.Parse(DateFile.instance.GetActorDate(key, 20, false)));
		int num = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][713]);
		int num2 = num * 100;
		// Items equipped in fields 311 and 308 to 310 add their field 908 value; an empty field (0
		// or less) adds nothing.
		int num3 = int.Parse(DateFile.instance.GetActorDate(key, 311, false));
		if (num3 > 0)
		{
			num2 += int.Parse(DateFile.instance.GetItemDate(num3, 908, true));
		}
		for (int index = 0; index < 3; ++index)
		{
			int num4 = int.Parse(DateFile.instance.GetActorDate(key, 308 + index, false));
			if (num4 > 0)
			{
				num2 += int.Parse(DateFile.instance.GetItemDate(num4, 908, true));
			}
		}
		return num2;
	}

	public int GetUseItemSize(int key)
	{
		int num = 0;
		List<int> list = new List<int>(DateFile.instance.actorItemsDate[key].Keys);
		for (int index = 0; index < list.Count; ++index)
		{
			int num2 = list[index];
			if (num2 > 0)
			{
				// Each positive item id contributes field 501 times the count held, in the same
				// hundredths as GetMaxItemSize.
				num += int.Parse(DateFile.instance.GetItemDate(num2, 501, true)) * DateFile.instance.GetItemNumber(key, num2);
			}
		}
		return num;
	}

	public Dictionary<int, int> GetActorItems(int key, int typ = 0)
	{
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		List<int> list = new List<int>(DateFile.instance.actorItemsDate[key].Keys);
		for (int index = 0; index < list.Count; ++index)
		{
			int num = list[index];
			int itemNumber = DateFile.instance.GetItemNumber(key, num);
			int num2 = int.Parse(DateFile.instance.GetItemDate(num, 4, true));
			// Entries need a positive id and a positive count. A typ of 0 accepts all items. Any
			// other typ must equal item field 4, except that typ 4 also accepts field-4 value 5
			// items whose field 1 is above zero.
			if (num > 0 && itemNumber > 0 && (typ == 0 || num2 == typ || (typ == 4 && num2 == 5 && int.Parse(DateFile.instance.GetItemDate(num, 1, true)) > 0)))
			{
				dictionary.Add(num, itemNumber);
			}
		}
		return dictionary;
	}

	public void UpdateItems(int key, int typ)
	{
		this.itemTyp = typ;
		this.itemActorFace.SetActorFace(key, false);
		this.itemActorAge.text = DateFile.instance.ShowActorAge(key);
		int favor = DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), key, false, true);
		// Existing children of this holder are reused in order and only missing ones are
		// instantiated, so repeated calls avoid recreating icons.
		Transform transform = this.itemsHolder[typ].transform;
		int num = 0;
		int childCount = transform.childCount;
		List<int> itemSort = DateFile.instance.GetItemSort(new List<int>(this.GetActorItems(key, 0).Keys));
		for (int index = 0; index < itemSort.Count; ++index)
		{
			int num2 = itemSort[index];
			// The item matching StorySystem.instance.useFoodId is skipped.
			if (num2 != StorySystem.instance.useFoodId && (typ == 0 || typ == int.Parse(DateFile.instance.GetItemDate(num2, 4, true))))
			{
				num++;
				GameObject gameObject = null;
				if (childCount >= num)
				{
					gameObject = transform.GetChild(num - 1).gameObject;
					gameObject.SetActive(true);
				}
				else
				{
					gameObject = UnityEngine.Object.Instantiate<GameObject>(this.itemIconNoToggle, Vector3.zero, Quaternion.identity);
					gameObject.transform.SetParent(transform, false);
				}
				// The name encodes the id, and the second pass parses it back with Split(',').
				gameObject.name = "Item," + num2;
				gameObject.GetComponent<SetItem>().SetActorMenuItemIcon(key, num2, favor, this.injuryTyp);
			}
		}
		// This pass runs over every active child after all icons have their ids, since SetItemAdd
		// receives the whole holder.
		for (int index = 0; index < transform.childCount; ++index)
		{
			GameObject gameObject = transform.GetChild(index).gameObject;
			if (!(gameObject == null) && gameObject.activeSelf)
			{
				gameObject.GetComponent<SetItem>().SetItemAdd(key, int.Parse(gameObject.name.Split(',')[1]), transform);
			}
		}
		// Surplus icons from an earlier, longer list are hidden, not destroyed.
		if (childCount > num)
		{
			for (int index = num; index < childCount; ++index)
			{
				transform.GetChild(index).gameObject.SetActive(false);
			}
		}
		if (this.isEnemy)
		{
			this.actorItemSize.text = DateFile.instance.SetColoer(20003, "- / -", false);
			return;
		}
		int maxItemSize = this.GetMaxItemSize(key);
		int useItemSize = this.GetUseItemSize(key);
		// Hundredths are shown with one decimal, so 1250 appears as 12.5. The {3} prefix sits
		// between the colour tag and the used amount.
		this.actorItemSize.text = string.Format("{0}{3}{1} / {2}</color>", this.Color8(useItemSize, maxItemSize), ((float)useItemSize / 100f).ToString("f1"), ((float)maxItemSize / 100f).ToString("f1"), DateFile.instance.massageDate[807][2].Split('|')[0]);
	}

	private void RemoveAllItems()
	{
		// Destroys every icon in all holders, so the next UpdateItems has to instantiate them
		// again.
		for (int index = 0; index < this.itemsHolder.Length; ++index)
		{
			for (int index2 = 0; index2 < this.itemsHolder[index].childCount; ++index2)
			{
				UnityEngine.Object.Destroy(this.itemsHolder[index].GetChild(index2).gameObject);
			}
		}
	}

	public void UpdateItemInformation(int id)
	{
		// The id is stored first, and then the use button of each open item window is enabled.
		this.choseItemId = id;
		if (MassageWindow.instance.itemWindowIsShow)
		{
			MassageWindow.instance.useItemButton.interactable = true;
		}
		if (HomeSystem.instance.buildingWindowOpend)
		{
			HomeSystem.instance.UpdateNewBuildingWindow(id);
		}
		if (StorySystem.instance.itemWindowIsShow)
		{
			StorySystem.instance.useItemButton.interactable = true;
		}
		if (StartBattle.instance.itemWindowIsShow)
		{
			// In battle, the item is usable only if its field 402 is no greater than
			// StartBattle.instance.firstLevel.
			StartBattle.instance.useItemButton.interactable = (int.Parse(DateFile.instance.GetItemDate(id, 402, true)) <= StartBattle.instance.firstLevel);
		}
		if (QuquBattleSystem.instance.itemWindowIsShow)
		{
			QuquBattleSystem.instance.useItemButton.interactable = true;
		}
		if (QuquBox.instance.itemWindowIsShow)
		{
			QuquBox.instance.useItemButton.interactable = true;
		}
	}

	public int[] ActorResource(int key)
	{
		// Reads eight consecutive actor fields, 401 to 408, as integers.
		int[] array = new int[8];
		for (int index = 0; index < array.Length; ++index)
		{
			array[index] = int.Parse(DateFile.instance.GetActorDate(key, 401 + index, false));
		}
		return array;
	}

	public void UpdateActorResource(int key)
	{
		int[] array = this.ActorResource(key);
		// The loop runs over actorResource, so that array must not be longer than the eight values
		// read.
		for (int index = 0; index < this.actorResource.Length; ++index)
		{
			this.actorResource[index].text = array[index].ToString();
		}
	}
}
