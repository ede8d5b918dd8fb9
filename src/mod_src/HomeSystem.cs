/*
 * Runs the periodic trade cycle of home shop buildings and the build-a-new-building window.
 * UpdateShop adds progress to a shop each call, and when that progress reaches the type's trade
 * frequency it picks an event, either a plain one or one tied to a world map place found by
 * scoring gang locations. It then hands the event to AddHomeShopEvent, which shifts the shop's
 * level, may train the working actor, grants rewards into homeShopBootysDate and logs a message
 * through AddHomeShopMassage. The window methods share the *Ok1 flags: UpdateNewBuildingWindow
 * sets most of them, UpdateNeedTime1 sets menpowerOk1 and enables the build button, and
 * UpdateCanBuildingButtonMassage turns the failed flags into text.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.IO.Compression;
using System.Linq;
public partial class HomeSystem : MonoBehaviour {
	//更新商店
	public void UpdateShop(int partId, int placeId, int buildingIndex)
	{
		// shopDate holds the building's record: index 0 is the place type id used to index
		// basehomePlaceDate, 11 is accumulated trade progress, 12 counts events and 13 is the
		// signed level value.
		int[] shopDate = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
		// Building types whose column 91 is zero or negative never accumulate progress and never
		// trigger events.
		int tradeFrequency = int.Parse(DateFile.instance.basehomePlaceDate[shopDate[0]][91]);
		if (tradeFrequency > 0)
		{
			// Each call adds the building level percentage to the progress; the check below then
			// compares shopDate[11] against tradeFrequency.
			DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 11, shopDate[11] + GetBuildingLevelPct(partId, placeId, buildingIndex));
			if (shopDate[11] >= tradeFrequency)
			{
				// Only tradeFrequency is subtracted, so surplus progress carries over to the next
				// cycle instead of being lost.
				DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 11, shopDate[11] - tradeFrequency);
				//增加一个未知买卖随机事件
				if (int.Parse(DateFile.instance.basehomePlaceDate[shopDate[0]][86]) == 1)
				{
					TipsWindow.instance.SetTips(23, new string[] { BuildingTipsName(partId, placeId), DateFile.instance.basehomePlaceDate[shopDate[0]][0] }, 300, -755f, -380f, 400, 100);
				}
				else
				{
					TipsWindow.instance.SetTips(7, new string[] { BuildingTipsName(partId, placeId), DateFile.instance.basehomePlaceDate[shopDate[0]][0] }, 300, -755f, -380f, 400, 100);
				}
				int hostilityNeed = int.Parse(DateFile.instance.basehomePlaceDate[shopDate[0]][94]);
				// hostilityNeed of -1 selects an event with no map place; any other value searches
				// gang locations, and a positive value also names the map column and resource slot
				// (hostilityNeed - 1) for the particular kind.
				if (hostilityNeed == -1)
				{
					int eventTypId = int.Parse(DateFile.instance.basehomePlaceDate[shopDate[0]][96]);
					int shopPct = GetBuildingLevelPct(partId, placeId, buildingIndex);
					// Rarity tier from two rolls: with shopPct 60, a first roll under 60 gives
					// tier 2 when a second roll is under 15 (60*25/100) and tier 1 otherwise; a
					// first roll of 60 or more gives tier 3 when a second roll is under 30 and
					// tier 4 otherwise.
					int rare = UnityEngine.Random.Range(0, 100) < shopPct ? (UnityEngine.Random.Range(0, 100) < shopPct * 25 / 100 ? 2 : 1) : (UnityEngine.Random.Range(0, 100) < shopPct * 50 / 100 ? 3 : 4);
					string[] eventIdList = DateFile.instance.homeShopEventTypDate[eventTypId][rare].Split(new char[] { '|' });
					int eventId = int.Parse(eventIdList[UnityEngine.Random.Range(0, eventIdList.Length)]);
					int level = GetHomeShopLevel(partId, placeId, buildingIndex);
					// The chance of swapping in a level-specific event is 20 at level 3; below 3
					// it is 20 while shopPct is under 100 and 10 after, and above 3 the two values
					// are reversed.
					int pct = 20;
					if(level < 3)
                    {
						pct = shopPct < 100 ? 20 : 10;

					}
					else if(level > 3)
                    {
						pct = shopPct < 100 ? 10 : 20;
					}
					if (UnityEngine.Random.Range(0, 100) < pct)
					{
						// Levels 0 to 6 map to event table columns 11 to 17; an id of 0 in that
						// list keeps the rarity-based event.
						string[] levelEventIdList = DateFile.instance.homeShopEventTypDate[eventTypId][(level + 11)].Split(new char[] { '|' });
						if (levelEventIdList.Length > 0)
						{
							int levelEventId = int.Parse(levelEventIdList[UnityEngine.Random.Range(0, levelEventIdList.Length)]);
							if (levelEventId != 0)
                            {
								eventId = levelEventId;
							}
							
						}
					}
					// With no map place the building level percentage is passed as placeMark,
					// which scales rewards in AddHomeShopEvent.
					AddHomeShopEvent(partId, placeId, buildingIndex, -1, -1, eventId, shopPct);

				}
				else
				{
					int goodsGangKind = int.Parse(DateFile.instance.basehomePlaceDate[shopDate[0]][92]);
					int tradeGangKind = int.Parse(DateFile.instance.basehomePlaceDate[shopDate[0]][93]);
					int particularGangKind = int.Parse(DateFile.instance.basehomePlaceDate[shopDate[0]][95]);
					// Candidate places keyed by world part then place id, each holding the
					// averaged mark of the kinds this shop type requires.
					Dictionary<int, Dictionary<int, int>> gangMapList = new Dictionary<int, Dictionary<int, int>>();
					List<int> gangIdList = new List<int>(DateFile.instance.gangDate.Keys);
					for (int i = 0; i < gangIdList.Count; i++)
					{
						int gangId = gangIdList[i];
						int partId1 = int.Parse(DateFile.instance.GetGangDate(gangId, 3));
						// Gangs whose world part entry has 0 in its first column are skipped.
						if (DateFile.instance.baseWorldDate[int.Parse(DateFile.instance.GetGangDate(gangId, 11))][partId1][0] == 0)
						{
							continue;
						}
						int placeId1 = int.Parse(DateFile.instance.GetGangDate(gangId, 4));
						int newGangKind = int.Parse(DateFile.instance.GetNewMapDate(partId1, placeId1, 7));
						int newTradeKind = int.Parse(DateFile.instance.GetNewMapDate(partId1, placeId1, 8));
						int newParticularKind = hostilityNeed > 0 ? int.Parse(DateFile.instance.GetNewMapDate(partId1, placeId1, hostilityNeed)) : 0;
						// A place is dropped when the shop requires a kind (nonzero column 92, 93
						// or 95) that the place's map data lacks.
						if ((goodsGangKind != 0 && newGangKind == 0) || (tradeGangKind != 0 && newTradeKind == 0) || (particularGangKind != 0 && newParticularKind == 0))
						{
							continue;
						}
						int[] placeMark = DateFile.instance.GetPlaceResource(partId1, placeId1);
						int MarkIndex = 0;
						int goodsMark = -1;
						if (goodsGangKind != 0)
						{
							MarkIndex++;
							// A positive kind divides the place resource plus 20 to 30 by the
							// kind: resource 40 with roll 25 and kind 50 gives 65*100/50 = 130; a
							// negative kind uses (resource - 100): 40 with kind -50 gives
							// -60*100/-50 = 120.
							goodsMark = goodsGangKind > 0 ? (placeMark[6] + UnityEngine.Random.Range(20, 31)) * 100 / goodsGangKind : (placeMark[6] - 100) * 100 / goodsGangKind;
						}
						int tradeMark = -1;
						if (tradeGangKind != 0)
						{
							MarkIndex++;
							tradeMark = tradeGangKind > 0 ? (placeMark[7] + UnityEngine.Random.Range(20, 31)) * 100 / tradeGangKind : (placeMark[7] - 100) * 100 / tradeGangKind;
						}
						int particularMark = -1;
						if (particularGangKind != 0)
						{
							MarkIndex++;
							particularMark = particularGangKind > 0 ? (placeMark[hostilityNeed - 1] + UnityEngine.Random.Range(20, 31)) * 100 / particularGangKind : (placeMark[hostilityNeed - 1] - 100) * 100 / particularGangKind;
						}
						// The sum of the three marks is divided by the number of enabled kinds;
						// with none enabled the mark is 100.
						int mark = MarkIndex == 0 ? 100 : (goodsMark + tradeMark + particularMark) / MarkIndex;
						// Each enabled kind must pass a roll under twice its mark, so a mark of 50
						// or more always passes; a kind left at -1 skips its roll.
						if (UnityEngine.Random.Range(0, 100) < goodsMark * 2 || goodsMark == -1)
						{
							if (UnityEngine.Random.Range(0, 100) < tradeMark * 2 || tradeMark == -1)
							{
								if (UnityEngine.Random.Range(0, 100) < particularMark * 2 || particularMark == -1)
								{
									if (gangMapList.ContainsKey(partId1))
									{
										gangMapList[partId1].Add(placeId1, mark);
									}
									else
									{
										Dictionary<int, int> item = new Dictionary<int, int>
											{
												{ placeId1, mark }
											};
										gangMapList.Add(partId1, item);
									}
								}
							}
						}
					}
					int eventTypId0 = int.Parse(DateFile.instance.basehomePlaceDate[shopDate[0]][96]);

					if (gangMapList.Count > 0)
					{
						List<int> partIdList = new List<int>(gangMapList.Keys);
						// The place is picked by choosing a random world part first and then a
						// random place inside it, so parts with few candidates are not outweighed
						// by parts with many.
						int partId2 = partIdList[UnityEngine.Random.Range(0, partIdList.Count)];
						List<int> placeIdList = new List<int>(gangMapList[partId2].Keys);
						int placeId2 = placeIdList[UnityEngine.Random.Range(0, placeIdList.Count)];
						int useItemMark = gangMapList[partId2][placeId2];
						int shopPct = GetBuildingLevelPct(partId, placeId, buildingIndex);
						// This rarity split differs from the no-place branch: with shopPct 60 a
						// first roll under 60 gives tier 2 under 9 (60*15/100) else 1, and
						// otherwise tier 4 under 18 else tier 3.
						int rare = UnityEngine.Random.Range(0, 100) < shopPct ? (UnityEngine.Random.Range(0, 100) < shopPct * 15 / 100 ? 2 : 1) : (UnityEngine.Random.Range(0, 100) < shopPct * 30 / 100 ? 4 : 3);
						string[] eventIdList = DateFile.instance.homeShopEventTypDate[eventTypId0][rare].Split(new char[] { '|' });
						int eventId = int.Parse(eventIdList[UnityEngine.Random.Range(0, eventIdList.Length)]);
						int level = GetHomeShopLevel(partId, placeId, buildingIndex);
						int pct = 20;
						if (level < 3)
						{
							pct = shopPct < 100 ? 20 : 10;

						}
						else if (level > 3)
						{
							pct = shopPct < 100 ? 10 : 20;
						}
						if (UnityEngine.Random.Range(0, 100) < pct)
						{
							string[] levelEventIdList = DateFile.instance.homeShopEventTypDate[eventTypId0][(level + 11)].Split(new char[] { '|' });
							if (levelEventIdList.Length > 0)
							{
								int levelEventId = int.Parse(levelEventIdList[UnityEngine.Random.Range(0, levelEventIdList.Length)]);
								if (levelEventId != 0)
								{
									eventId = levelEventId;
								}

							}
						}
						// The chosen place's mark becomes placeMark, and its ids let the event
						// message name the place.
						AddHomeShopEvent(partId, placeId, buildingIndex, partId2, placeId2, eventId, useItemMark);
					}
					else
					{
						// When no place survives the filters, the fixed event id in column 5 of
						// the event type is used with placeMark 0.
						AddHomeShopEvent(partId, placeId, buildingIndex, -1, -1, int.Parse(DateFile.instance.homeShopEventTypDate[eventTypId0][5]), 0);
					}

				}

			}
		}
	}
	public string BuildingTipsName(int partId, int placeId)
	{
		// Concatenates the world part name with the place name for tips and messages.
		string returnString = DateFile.instance.partWorldMapDate[partId][0] + DateFile.instance.GetNewMapDate(partId, placeId, 0);
		return returnString;
	}
	private void ChangeHomeShopLevel(int partId, int placeId, int buildingIndex, int value) {
		int level = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex][13];
		// The stored level value moves by the event's change and is held within plus or minus
		// maxShopLevel.
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 13, Mathf.Clamp(level + value, -maxShopLevel, maxShopLevel));
	}
	//获得商店等级，根据好感度：6星：500以上，5星：300以上，4星：100以上，3星：-100以上，2星：-300以上，1星：-500以上，0星：-500以下
	private int GetHomeShopLevel(int partId, int placeId, int buildingIndex)
	{
		// Integer division puts each 200 points of the stored value into one step, offset by
		// maxShopLevel + 100, and the result is clamped to the 0 to 6 range used by the level
		// event columns.
		int returnInt = Mathf.Clamp((DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex][13] + maxShopLevel + 100) / 200, 0, 6);
		return returnInt;
	}
	//添加商店事件
	void AddHomeShopEvent(int partId, int placeId, int buildingIndex, int eventPartId, int eventPlaceId, int eventId, int placeMark)
	{ //这里的placeMark是包含有两个意思的，使用地块时代表地块的这项加权mark，无地块使用时代表传入的属性加权mark
		// placeMark is a place's averaged mark when the event uses a map place and the building
		// level percentage otherwise; it is capped at 200 wherever rewards use it.
		int[] shopDate = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
		int shopTypeId = shopDate[0];
		int useItemMark = shopDate[1];
		// Increments the building's event counter in slot 12 before any reward work, so it counts
		// every event, including those that grant nothing.
		DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 12, shopDate[12] + 1);
		int changeLevel = int.Parse(DateFile.instance.homeShopEventDate[eventId][1]);
		ChangeHomeShopLevel(partId, placeId, buildingIndex, changeLevel);
		string shopLevelMassage = "";
		// Only changes of 1, 2, -1 and -2 pick a message segment; any other change, including 0,
		// adds no level text.
		switch (changeLevel) {
			case 1:
				shopLevelMassage = DateFile.instance.SetColoer(10002, DateFile.instance.basehomePlaceDate[shopTypeId][0]) + DateFile.instance.massageDate[7022][0].Split('|')[0];
				break;
			case 2:
				shopLevelMassage = DateFile.instance.SetColoer(10002, DateFile.instance.basehomePlaceDate[shopTypeId][0]) + DateFile.instance.massageDate[7022][0].Split('|')[1];
				break;
			case -1:
				shopLevelMassage = DateFile.instance.SetColoer(10002, DateFile.instance.basehomePlaceDate[shopTypeId][0]) + DateFile.instance.massageDate[7022][0].Split('|')[2];
				break;
			case -2:
				shopLevelMassage = DateFile.instance.SetColoer(10002, DateFile.instance.basehomePlaceDate[shopTypeId][0]) + DateFile.instance.massageDate[7022][0].Split('|')[3];
				break;
		}
		// Evaluated left to right in integers: tradeFrequency 100, useItemMark 2 and changeLevel 1
		// give 100 + 100/50*2*75/100 = 103.
		DateFile.instance.AddActorScore(0403, 100 + int.Parse(DateFile.instance.basehomePlaceDate[shopTypeId][91]) / 50 * useItemMark * (50 + changeLevel * 25) / 100);
		int JKPct = int.Parse(DateFile.instance.homeShopEventDate[eventId][14]);
		int JKEId = int.Parse(DateFile.instance.basehomePlaceDate[shopTypeId][33]);
		// The event's column 14 is the percent chance to raise the working actor's attribute
		// JKEId; the skill named in the message is JKEId - 501.
		if (JKPct > 0 && UnityEngine.Random.Range(0, 100) < JKPct) {
			int JKSkillId = JKEId - 501;
			// Type value 18 picks one of 14 attributes at random, 601 to 614, paired with skill
			// ids 101 to 114.
			if (JKEId == 18)
			{
				int saiI = UnityEngine.Random.Range(0, 14);
				JKEId = 601 + saiI;
				JKSkillId = 101 + saiI;
			}
			// Reads the actor assigned to this building; it must have an entry in
			// actorsWorkingDate or this lookup fails.
			int workingActorID = DateFile.instance.actorsWorkingDate[partId][placeId][buildingIndex];
			DateFile.instance.actorsDate[workingActorID][JKEId] = (int.Parse(DateFile.instance.actorsDate[workingActorID][JKEId]) + 1).ToString();
			shopLevelMassage = shopLevelMassage + string.Format("{0}{1}{2}{3}", DateFile.instance.SetColoer(10002, DateFile.instance.GetActorName(workingActorID, false, false)), DateFile.instance.massageDate[7018][3].Split(new char[] { '|' })[0], DateFile.instance.baseSkillDate[JKSkillId][0], DateFile.instance.massageDate[7018][3].Split(new char[] { '|' })[1]);
		}
		string eventGoodMassagr = "";
		bool eventOk = false;

		// Columns 11, 12, 13 and 15 are parallel '|' lists read by the same index i: reward kind,
		// content, amount and roll count.
		string[] itemKind = DateFile.instance.homeShopEventDate[eventId][11].Split('|');
		string[] alllist = DateFile.instance.homeShopEventDate[eventId][12].Split('|');
		string[] numberlist = DateFile.instance.homeShopEventDate[eventId][13].Split('|');
		string[] huoseth = DateFile.instance.homeShopEventDate[eventId][15].Split('|');
		for (int i = 0; i < itemKind.Length; i++)
		{
			int getItemKind = int.Parse(itemKind[i]);
			if (getItemKind > 0)
			{
				eventOk = true;
				int[] getThis = new int[3];
				switch (getItemKind)
				{
					case 1:////数量物品
						int howList = int.Parse(alllist[i]) - 1;
						// Resource amount: base 100 with useItemMark 5 and placeMark 150 gives
						// 100*120/100 = 120, then 120*150/100 = 180; it is never below 1.
						int howNumber = Mathf.Max(1, int.Parse(numberlist[i]) * (80 + useItemMark * 8) / 100 * Mathf.Min(placeMark, 200) / 100);
						getThis[0] = 0;
						getThis[1] = howList;
						getThis[2] = howNumber;
						// Entries after the first are joined with a separator from massageDate;
						// the resource name comes from the segment at howList and the suffix from
						// segment 7.
						eventGoodMassagr = eventGoodMassagr + string.Format("{0}{1}{2}{3}", (eventGoodMassagr + "").Length == 0 ? "" : DateFile.instance.massageDate[10][5], DateFile.instance.massageDate[7018][0].Split('|')[howList], howNumber, DateFile.instance.massageDate[7018][0].Split('|')[7]);
						break;
					case 2://物品
						string[] thisItem = alllist[i].Split('&');
						int getItem = 0;
						int getItemDelPct = 60;//1次对应2%，最大60
						int getItemTimes = int.Parse(huoseth[i]);
						// Per-roll chance: 5 rolls with useItemMark 3 and placeMark 100 give 10 +
						// 5*3/3*100/100 = 15, capped at 60.
						int getItemMark = Mathf.Min((getItemTimes * 2) + (getItemTimes * useItemMark / 3 * Mathf.Min(placeMark, 200) / 100), getItemDelPct);
						for (int saiI = 0; saiI < getItemTimes; saiI++)
						{
							if (UnityEngine.Random.Range(0, 100) < getItemMark)
							{
								getItem++;////决定拿几个物品
							}
						}
						getThis[0] = 1;
						// Each successful roll adds 1 to the chosen base item id, so luck moves
						// the reward to a following id in the item table.
						int getItemId = int.Parse(thisItem[UnityEngine.Random.Range(0, thisItem.Length)]) + getItem;
						// Items whose column 6 is 1 are granted by id with the listed count;
						// others are created as a new single instance.
						if (int.Parse(DateFile.instance.GetItemDate(getItemId, 6)) == 1)
						{
							getThis[1] = getItemId;
							getThis[2] = int.Parse(numberlist[i]);
						}
						else
						{
							getThis[1] = DateFile.instance.MakeNewItem(getItemId, 0, 0, 50, 20);
							getThis[2] = 1;
						}
						eventGoodMassagr = eventGoodMassagr + string.Format("{0}{1}", (eventGoodMassagr + "").Length == 0 ? "" : DateFile.instance.massageDate[10][5], string.Format("{0}×{1}", DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(getThis[1], 8)), DateFile.instance.GetItemDate(getThis[1], 0, false)), getThis[2]));
						break;
					case 3://门客
						int JKGangId = UnityEngine.Random.Range(0, 15) + 1;
						// Picks a random gang from 1 to 15 and a home building from a random row 1
						// to 15 of placeWorldDate, offset by 0 or 1.
						int MKWorldBuildingId = int.Parse(DateFile.instance.placeWorldDate[UnityEngine.Random.Range(1, 16)][87]) + UnityEngine.Random.Range(0, 2);
						int MKValueId = DateFile.instance.GetGangValueId(JKGangId, Mathf.Clamp(DateFile.instance.MakeRandActorLevel(), 1, 9));
						string[] MKLifeDate = DateFile.instance.presetGangGroupDateValue[MKValueId][741].Split('|');
						string[] MKBaseDate = DateFile.instance.presetGangGroupDateValue[MKValueId][721].Split('|');
						string[] MKFavorDate = DateFile.instance.presetGangGroupDateValue[MKValueId][731].Split('|');
						// The new actor gets a random age of 15 to 30 and the preset life, base
						// and favor lists of the gang and a level clamped to 1 to 9.
						int getMKId = DateFile.instance.MakeNewActor(MKWorldBuildingId, true, 0, UnityEngine.Random.Range(15, 31), -1, MKLifeDate, MKBaseDate, MKFavorDate, null, 20);
						DateFile.instance.actorsDate[getMKId][9] = JKGangId.ToString();
						DateFile.instance.ChangeFavor(getMKId, 6000, false, false);
						int sort = int.Parse(huoseth[i]);
						int minList = sort + useItemMark;
						// The trained attribute is rolled between sort + useItemMark and sort +
						// 3*useItemMark inclusive; with sort 10 and useItemMark 2 that is 10 to
						// 16.
						int maxList = sort + useItemMark * 3;
						if (JKEId == 18)
						{
							// For type 18 five random attributes from 601 to 614 are set, and a
							// repeated pick overwrites the earlier value.
							for (int saiI = 0; saiI < 5; saiI++)
							{
								int getJKSkillId = UnityEngine.Random.Range(601, 615);
								DateFile.instance.actorsDate[getMKId][getJKSkillId] = UnityEngine.Random.Range(minList, maxList + 1).ToString();
							}
						}
						else
						{
							DateFile.instance.actorsDate[getMKId][JKEId] = UnityEngine.Random.Range(minList, maxList + 1).ToString();
						}
						getThis[0] = 2;
						getThis[1] = getMKId;
						getThis[2] = 3;
						// Clearing eventOk keeps the reward wrapper text off unless a later entry
						// in the list sets it again.
						eventOk = false;
						break;
					case 4:
						int ququNumber = 0;
						int ququDelPct = 90;
						int ququTimes = int.Parse(huoseth[i]);
						// Cricket grade roll: 10 rolls with useItemMark 3 give a per-roll chance
						// of 10/2 + 10*3/6 = 10, capped at 90; the success count goes to
						// MakRandQuqu.
						int ququMark = Mathf.Min(ququTimes / 2 + ququTimes * useItemMark / 6, ququDelPct);
						for (int saiI = 0; saiI < ququTimes; saiI++)
						{
							if (UnityEngine.Random.Range(0, 100) < ququMark)
							{
								ququNumber++;
							}
						}
						getThis[0] = 1;
						getThis[1] = DateFile.instance.MakRandQuqu(ququNumber);
						getThis[2] = 1;
						eventGoodMassagr = eventGoodMassagr + string.Format("{0}{1}", (eventGoodMassagr + "").Length == 0 ? "" : DateFile.instance.massageDate[10][5], string.Format("{0}×{1}", DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(getThis[1], 8)), DateFile.instance.GetItemDate(getThis[1], 0, false)), getThis[2]));
						break;
				}
				// Appends the reward to the list for this building, creating any missing part,
				// place or building level of the nested map first.
				if (DateFile.instance.homeShopBootysDate.ContainsKey(partId))
				{
					if (DateFile.instance.homeShopBootysDate[partId].ContainsKey(placeId))
					{
						if (DateFile.instance.homeShopBootysDate[partId][placeId].ContainsKey(buildingIndex))
						{
							DateFile.instance.homeShopBootysDate[partId][placeId][buildingIndex].Add(getThis);
						}
						else
						{
							List<int[]> item = new List<int[]>
							{
								getThis
							};
							DateFile.instance.homeShopBootysDate[partId][placeId].Add(buildingIndex, item);
						}
					}
					else
					{

						List<int[]> item0 = new List<int[]>
						{
							getThis
						};
						Dictionary<int, List<int[]>> item = new Dictionary<int, List<int[]>>
						{
							{ buildingIndex, item0 }
						};
						DateFile.instance.homeShopBootysDate[partId].Add(placeId, item);
					}
				}
				else
				{
					List<int[]> item0 = new List<int[]>
					{
						getThis
					};
					Dictionary<int, List<int[]>> item = new Dictionary<int, List<int[]>>
					{
						{ buildingIndex, item0 }
					};
					Dictionary<int, Dictionary<int, List<int[]>>> item1 = new Dictionary<int, Dictionary<int, List<int[]>>>
					{
						{ placeId, item }
					};
					DateFile.instance.homeShopBootysDate.Add(partId, item1);
				}
			}
		}
		// Only when at least one entry left eventOk set is the reward list framed by the two
		// segments of massageDate[7022][1].
		if (eventOk)
		{
			eventGoodMassagr = string.Format("{0}{1}{2}", DateFile.instance.massageDate[7022][1].Split('|')[0], eventGoodMassagr, DateFile.instance.massageDate[7022][1].Split('|')[1]);
		}
		// The place text is built only when both event ids are real; the -1 pair used for
		// placeless events yields an empty string.
		string eventPlaceString = eventPartId != -1 && eventPlaceId != -1 ? (DateFile.instance.GetNewMapDate(eventPartId, eventPlaceId, 98) + DateFile.instance.GetNewMapDate(eventPartId, eventPlaceId, 0)) : "";
		// Event column 16 of 1 splits column 98 into two halves around the coloured place name;
		// otherwise the name and column 98 are simply joined.
		string eventString = int.Parse(DateFile.instance.homeShopEventDate[eventId][16]) == 1 ? string.Format("{0}{1}{2}{3}", DateFile.instance.homeShopEventDate[eventId][0], DateFile.instance.homeShopEventDate[eventId][98].Split('|')[0], DateFile.instance.SetColoer(10002, eventPlaceString), DateFile.instance.homeShopEventDate[eventId][98].Split('|')[1]): DateFile.instance.homeShopEventDate[eventId][0] + DateFile.instance.homeShopEventDate[eventId][98];
		// Each log entry is year, solar term name and the combined event, level and reward text.
		string[] eventString0 = new string[] { DateFile.instance.year.ToString(), DateFile.instance.solarTermsDate[DateFile.instance.GetDayTrun(0)][99], string.Format("{0}{1}{2}", eventString, shopLevelMassage, eventGoodMassagr) };
		AddHomeShopMassage(partId, placeId, buildingIndex, eventString0);
	}
	public void AddHomeShopMassage(int partId, int placeId, int buildingIndex, string[] massageDate)
	{
		// Stores the entry in homeShopMassagesDate and then homeShopSaveMassagesDate, creating
		// missing levels in each; both lists receive the same array instance.
		if (DateFile.instance.homeShopMassagesDate.ContainsKey(partId))
		{
			if (DateFile.instance.homeShopMassagesDate[partId].ContainsKey(placeId))
			{
				if (DateFile.instance.homeShopMassagesDate[partId][placeId].ContainsKey(buildingIndex))
				{
					DateFile.instance.homeShopMassagesDate[partId][placeId][buildingIndex].Add(massageDate);
				}
				else
				{
					List<string[]> item0 = new List<string[]>
						{
							massageDate
						};
					DateFile.instance.homeShopMassagesDate[partId][placeId].Add(buildingIndex, item0);
				}
			}
			else
			{

				List<string[]> item0 = new List<string[]>
					{
						massageDate
					};
				Dictionary<int, List<string[]>> item = new Dictionary<int, List<string[]>>
					{
						{ buildingIndex, item0 }
					};
				DateFile.instance.homeShopMassagesDate[partId].Add(placeId, item);
			}
		}
		else
		{
			List<string[]> item0 = new List<string[]>
					{
						massageDate
					};
			Dictionary<int, List<string[]>> item = new Dictionary<int, List<string[]>>
					{
						{ buildingIndex, item0 }
					};
			Dictionary<int, Dictionary<int, List<string[]>>> item1 = new Dictionary<int, Dictionary<int, List<string[]>>>
					{
						{ placeId, item }
					};
			DateFile.instance.homeShopMassagesDate.Add(partId, item1);
		}

		if (DateFile.instance.homeShopSaveMassagesDate.ContainsKey(partId))
		{
			if (DateFile.instance.homeShopSaveMassagesDate[partId].ContainsKey(placeId))
			{
				if (DateFile.instance.homeShopSaveMassagesDate[partId][placeId].ContainsKey(buildingIndex))
				{
					DateFile.instance.homeShopSaveMassagesDate[partId][placeId][buildingIndex].Add(massageDate);
				}
				else
				{
					List<string[]> item0 = new List<string[]>
						{
							massageDate
						};
					DateFile.instance.homeShopSaveMassagesDate[partId][placeId].Add(buildingIndex, item0);
				}
			}
			else
			{

				List<string[]> item0 = new List<string[]>
					{
						massageDate
					};
				Dictionary<int, List<string[]>> item = new Dictionary<int, List<string[]>>
					{
						{ buildingIndex, item0 }
					};
				DateFile.instance.homeShopSaveMassagesDate[partId].Add(placeId, item);
			}
		}
		else
		{
			List<string[]> item0 = new List<string[]>
					{
						massageDate
					};
			Dictionary<int, List<string[]>> item = new Dictionary<int, List<string[]>>
					{
						{ buildingIndex, item0 }
					};
			Dictionary<int, Dictionary<int, List<string[]>>> item1 = new Dictionary<int, Dictionary<int, List<string[]>>>
					{
						{ placeId, item }
					};
			DateFile.instance.homeShopSaveMassagesDate.Add(partId, item1);
		}
	}
	//更新新建筑窗口
	public void UpdateNewBuildingWindow(int id)
	{
		// Resets every check flag to true before re-evaluating them, so nothing carries over from
		// a previous item.
		useItemId = id;
		int homeCityPartId = homeMapPartId;
		int homeCityPlaceId = homeMapPlaceId;
		int homeCityBuildingIndex = homeMapbuildingIndex;
		resourceOk1 = true;
		bildingIdOk1 = true;
		buildingSizeOk1 = true;
		onBuildingOk1 = true;
		canBuildingOk1 = true;
		// The item's column 301 gives the building type that the rest of the window reads from
		// basehomePlaceDate.
		buildingId = int.Parse(DateFile.instance.GetItemDate(id, 301));
		newBuildingNameText.text = string.Format("{0}   {1}   {2}   {3}", DateFile.instance.massageDate[3005][1].Split('|')[0], DateFile.instance.SetColoer(10002, DateFile.instance.GetNewMapDate(homeCityPartId, homeCityPlaceId, 0)), DateFile.instance.massageDate[3005][1].Split('|')[1], DateFile.instance.SetColoer(20009, DateFile.instance.basehomePlaceDate[buildingId][0]));
		newBuildingMassage.text = string.Format("\n{1}\n\n{0}", DateFile.instance.basehomePlaceDate[buildingId][100], DateFile.instance.SetColoer(20002, DateFile.instance.basehomePlaceDate[buildingId][99]));
		// The absolute value of column 21 is the minimum workforce; its sign is read again in
		// UpdateNeedTime1 to decide the time multiplier.
		needManpower1 = Mathf.Abs(int.Parse(DateFile.instance.basehomePlaceDate[buildingId][21]));
		needMenpowerText.text = needManpower1.ToString();
		useMenpower1 = needManpower1;
		_needResource1 = new Dictionary<int, int>();
		int[] playerResource = ActorMenu.instance.ActorResource(DateFile.instance.MianActorID());
		// One slot per resource text: column 11 + i is the required amount, and any shortfall
		// clears resourceOk1 and colours the owned amount differently.
		for (int i = 0; i < needResourceText.Length; i++)
		{
			int itemNeed = int.Parse(DateFile.instance.basehomePlaceDate[buildingId][11 + i]);
			if (itemNeed > 0)
			{
				_needResource1.Add(i, itemNeed);
				needResource[i].SetActive(true);
				if (itemNeed > playerResource[i])
				{
					resourceOk1 = false;
					needResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, playerResource[i].ToString()), itemNeed);
				}
				else
				{
					needResourceText[i].text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, playerResource[i].ToString()), itemNeed);
				}
			}
			else
			{
				needResource[i].SetActive(false);
			}
		}
		// Every positive kind in column 5 needs at least one adjacent building of that type; the
		// flag is reset per kind, and the loop stops at the first kind with no match.
		string[] needNeighbor = DateFile.instance.basehomePlaceDate[buildingId][5].Split('|');
		for (int i = 0; i < needNeighbor.Length; i++)
		{
			int buildingKind = int.Parse(needNeighbor[i]);
			if (buildingKind > 0)
			{
				bildingIdOk1 = false;
				foreach (int Index in GetBuildingNeighbor(homeCityPartId, homeCityPlaceId, homeCityBuildingIndex, 1))
				{
					if (DateFile.instance.homeBuildingsDate[homeCityPartId][homeCityPlaceId].ContainsKey(Index))
					{
						if (DateFile.instance.homeBuildingsDate[homeCityPartId][homeCityPlaceId][Index][0] == buildingKind)
						{
							bildingIdOk1 = true;
						}
					}
				}
			}
			if (!bildingIdOk1)
			{
				break;
			}
		}
		if (GetNowBuilding(homeCityPartId, homeCityPlaceId) >= GetMaxBuilding(homeCityPartId, homeCityPlaceId))
		{
			buildingSizeOk1 = false;
		}
		// A nonzero column 8 allows only one building of this type per place.
		if (int.Parse(DateFile.instance.basehomePlaceDate[buildingId][8]) != 0)
		{
			List<int> buildingList = new List<int>(DateFile.instance.homeBuildingsDate[homeCityPartId][homeCityPlaceId].Keys);
			for (int i = 0; i < buildingList.Count; i++)
			{
				int tryBuildingId = DateFile.instance.homeBuildingsDate[homeCityPartId][homeCityPlaceId][buildingList[i]][0];
				if (tryBuildingId == buildingId)
				{
					onBuildingOk1 = false;
				}
			}
		}
		// Unless column 44 is 1, a place whose baseHomeDate entry is 0 cannot take this building.
		if (int.Parse(DateFile.instance.basehomePlaceDate[buildingId][44]) != 1 && DateFile.instance.baseHomeDate[homeCityPartId][homeCityPlaceId] == 0)
		{
			canBuildingOk1 = false;
		}
		UpdateNeedTime1();
	}
	//使用人口添加
	public void UesMenpowerUp1()
	{
		// Workforce assignment is capped at 20 and matches the check that disables the up button.
		if (useMenpower1 < 20)
		{
			useMenpower1++;
			UpdateNeedTime1();
		}
	}
	//使用人口减少
	public void UesMenpowerDown1()
	{
		// Cannot drop below the building's minimum workforce.
		if (useMenpower1 > needManpower1)
		{
			useMenpower1--;
			UpdateNeedTime1();
		}
	}
	//更新消耗时间
	void UpdateNeedTime1()
	{
		// Compares the assigned workforce with the current free workforce from UIDate and colours
		// both counts by the result.
		menpowerOk1 = true;
		int havePeople = UIDate.instance.UpdateManpower();
		if (useMenpower1 > havePeople)
		{
			menpowerOk1 = false;
			haveMenpowerText.text = string.Format("{0} / {1}", DateFile.instance.SetColoer(10004, havePeople.ToString()), UIDate.instance.GetMaxManpower());
			useMenpowerText.text = DateFile.instance.SetColoer(10004, useMenpower1.ToString());
		}
		else
		{
			haveMenpowerText.text = string.Format("{0} / {1}", DateFile.instance.SetColoer(20004, havePeople.ToString()), UIDate.instance.GetMaxManpower());
			useMenpowerText.text = useMenpower1.ToString();
		}
		// Time equals the minimum workforce, times 20 when column 21 is negative, minus each
		// worker above the minimum: need 3 with column 21 of -3 gives 60, and 5 workers give 58;
		// with column 21 of 3 the result is 1, never lower.
		int thisNeedTime = needManpower1;
		if (int.Parse(DateFile.instance.basehomePlaceDate[buildingId][21]) < 0)
		{
			thisNeedTime *= 20;
		}
		thisNeedTime = Mathf.Max(thisNeedTime - (useMenpower1 - needManpower1), 1);
		newNeedTimeText.text = thisNeedTime.ToString();
		buildingTime1 = thisNeedTime;
		useMenpowerUpButton.interactable = !(useMenpower1 >= 20);
		useMenpowerDownButton.interactable = useMenpower1 > needManpower1;
		// Shows as many workforce icons as assigned workers, counting children by sibling order.
		for (int i = 0; i < useMenpowerIconHolder.childCount; i++)
		{
			int useMenpowerSibl = useMenpowerIconHolder.GetChild(i).transform.GetSiblingIndex();
			useMenpowerIconHolder.GetChild(i).gameObject.SetActive(!(useMenpowerSibl >= useMenpower1));
		}
		// Building is allowed only when all six checks pass.
		canBuildingButton.interactable = resourceOk1 && menpowerOk1 && bildingIdOk1 && buildingSizeOk1 && onBuildingOk1 && canBuildingOk1;
	}
	//修改建造按钮文本
	public string UpdateCanBuildingButtonMassage()
	{
		// Builds one line per failed check, in flag order, from the matching segment of
		// massageDate[642][2]; all checks passing returns an empty string.
		string canBuildingButtonText = "";
		if (!resourceOk1)
		{
			canBuildingButtonText = canBuildingButtonText + DateFile.instance.massageDate[642][2].Split('|')[0] + "\n";
		}
		if (!menpowerOk1)
		{
			canBuildingButtonText = canBuildingButtonText + DateFile.instance.massageDate[642][2].Split('|')[1] + "\n";
		}
		if (!bildingIdOk1)
		{
			canBuildingButtonText = canBuildingButtonText + DateFile.instance.massageDate[642][2].Split('|')[2] + "\n";
		}
		if (!buildingSizeOk1)
		{
			canBuildingButtonText = canBuildingButtonText + DateFile.instance.massageDate[642][2].Split('|')[3] + "\n";
		}
		if (!onBuildingOk1)
		{
			canBuildingButtonText = canBuildingButtonText + DateFile.instance.massageDate[642][2].Split('|')[4] + "\n";
		}
		if (!canBuildingOk1)
		{
			canBuildingButtonText = canBuildingButtonText + DateFile.instance.massageDate[642][2].Split('|')[5] + "\n";
		}
		string returnString = canBuildingButtonText;
		return returnString;
	}
}
