/*
 * Runs a book-trading window between the main actor and a shop actor. Outside callers stage trades
 * through ChangeItem into buy and sell dictionaries. UpdateMoneyText totals the prices and
 * rebuilds four icon panels through SetItems. Nothing changes in inventories or money until
 * ShopingEnd applies the staged trade. OpenShopWindow must run first, because it creates the
 * dictionaries the other methods read. Sales come either from the main actor's inventory or from
 * the -999 inventory, chosen by changeItemTyp; public drop flags let LateUpdate hide drag hints
 * and refresh the window once.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BookShopSystem : MonoBehaviour
{
	void Awake()
	{
		// Publishes this component through the static instance used by other code.
		instance = this;
	}

	void Start()
	{
		// Each label takes the '|'-separated piece at its own index, so the message must have at
		// least as many pieces as shopUiText has labels.
		for (int i = 0; i < this.shopUiText.Length; i++)
		{
			this.shopUiText[i].text = DateFile.instance.massageDate[3005][3].Split('|')[i];
		}
	}

	public void OpenShopWindow(int actorId, int moneyCost, bool needFavor, bool needGongFa)
	{
		// shopWindowOpen is true only while the open or close tween runs, so this ignores repeat
		// calls during an animation rather than while the window is shown.
		if (this.shopWindowOpen)
		{
			return;
		}
		this.shopActorId = actorId;
		this.shopNeedFavor = needFavor;
		this.shopWindowOpen = true;
		this.shopWindow.SetActive(true);
		YesOrNoWindow.instance.ShwoWindowMask(this.shopWindow.transform, true, 0.75f, 0.2f, false);
		this.shopSystemCost = moneyCost;
		this.shopNameText.text = DateFile.instance.GetActorName(this.shopActorId, false, false);
		// Every opening starts on the main actor's inventory as the selling source.
		this.changeItemTyp = 0;
		this.changeItemTypToggle[0].isOn = true;
		bool interactable = false;
		// The -999 source toggle is enabled only if the current place holds a building whose type
		// id matches one of the two listed here.
		if (DateFile.instance.baseHomeDate.ContainsKey(DateFile.instance.mianPartId) && DateFile.instance.baseHomeDate[DateFile.instance.mianPartId].ContainsKey(DateFile.instance.mianPlaceId))
		{
			List<int> list = new List<int>(DateFile.instance.homeBuildingsDate[DateFile.instance.mianPartId][DateFile.instance.mianPlaceId].Keys);
			for (int i = 0; i < list.Count; i++)
			{
				int[] array = DateFile.instance.homeBuildingsDate[DateFile.instance.mianPartId][DateFile.instance.mianPlaceId][list[i]];
				if (array[0] == 1007 || array[0] == 1004)
				{
					interactable = true;
					break;
				}
			}
		}
		this.changeItemTypToggle[1].interactable = interactable;
		this.buyItems = new Dictionary<int, int>();
		this.sellItems = new Dictionary<int, int>();
		this.wSellItems = new Dictionary<int, int>();
		this.shopItems = new Dictionary<int, int>();
		// canSellItems is filtered by the favor and GongFa flags and decides what may be traded,
		// while shopItems lists the actor's full book set with a count of 1 each, so some stock
		// can be shown but not traded.
		this.canSellItems = new List<int>(DateFile.instance.GetActorBook(this.shopActorId, needFavor, needGongFa));
		List<int> list2 = new List<int>(DateFile.instance.GetActorBook(this.shopActorId, false, false));
		for (int j = 0; j < list2.Count; j++)
		{
			this.shopItems.Add(list2[j], 1);
		}
		this.UpdateMoneyText();
		// The window starts 1200 units above centre and eases down; SetUpdate(true) lets the tween
		// run while time is scaled.
		this.shopWindow.transform.localPosition = new Vector3(0f, 1200f, 0f);
		this.shopWindow.transform.DOLocalMoveY(0f, 0.3f, false).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(delegate()
		{
			this.shopWindowOpen = false;
		});
	}

	public void CloseShopWindow()
	{
		// Blocks OpenShopWindow until the slide-out completes; icon objects are destroyed only
		// after the window is off screen.
		this.shopWindowOpen = true;
		this.shopWindow.transform.DOLocalMoveY(1200f, 0.3f, false).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(delegate()
		{
			this.RemoveAllActorItems();
			this.RemoveAllShopItems();
			this.shopWindowOpen = false;
			this.shopWindow.SetActive(false);
			YesOrNoWindow.instance.ShwoWindowMask(this.shopWindow.transform, false, 0.75f, 0.2f, false);
		});
	}

	public void ShopRest()
	{
		// Clears staged trades only; shopItems keeps whatever ShopingEnd already changed.
		this.buyItems.Clear();
		this.sellItems.Clear();
		this.wSellItems.Clear();
		this.UpdateMoneyText();
	}

	public void ShopOK()
	{
		int[] array = ActorMenu.instance.ActorResource(DateFile.instance.MianActorID());
		int[] array2 = ActorMenu.instance.ActorResource(this.shopActorId);
		// A positive net means the player pays and a negative net means the shop pays; resource
		// index 6 is the value shown as money.
		int num = this.GetBuyItemMoney() - this.GetSellItemMoney();
		if (num < 0 && Mathf.Abs(num) > array2[6])
		{
			// This shop-short case uses the same window id 406 as the normal confirmation, while
			// the player-short case below uses -1; a negative total is later capped at the shop's
			// funds in ShopingEnd.
			YesOrNoWindow.instance.SetYesOrNoWindow(406, DateFile.instance.massageDate[3006][4].Split('|')[0], DateFile.instance.massageDate[3006][4].Split('|')[1], true, true);
		}
		else if (num > 0 && num > array[6])
		{
			YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[3006][4].Split('|')[0], DateFile.instance.massageDate[3006][4].Split('|')[2], true, true);
		}
		else
		{
			// Builds the confirm text from the prompt, a pay or receive word chosen by the sign of
			// num, the coloured absolute amount, and a closing piece.
			string text = string.Format("{0}{1}{2}{3}", new object[]
			{
				DateFile.instance.massageDate[3006][4].Split('|')[3],
				(num > 0) ? DateFile.instance.massageDate[3005][5].Split('|')[1] : DateFile.instance.massageDate[3005][5].Split('|')[0],
				DateFile.instance.SetColoer(20008, Mathf.Abs(num).ToString(), false),
				DateFile.instance.massageDate[3006][4].Split('|')[4]
			});
			YesOrNoWindow.instance.SetYesOrNoWindow(406, DateFile.instance.massageDate[3006][4].Split('|')[0], text, true, true);
		}
	}

	public void ShopingEnd()
	{
		int num = this.GetBuyItemMoney() - this.GetSellItemMoney();
		// Bought books go to the main actor or to the -999 inventory, whichever source is
		// currently selected.
		int actorId = (this.changeItemTyp == 0) ? DateFile.instance.MianActorID() : -999;
		List<int> list = new List<int>(this.buyItems.Keys);
		for (int i = 0; i < list.Count; i++)
		{
			int num2 = list[i];
			DateFile.instance.GetItem(actorId, num2, this.buyItems[num2], false, -1, 0);
			// Once a book's stock reaches zero it also leaves actorBookDate, and the shop actor's
			// entry is dropped when its list empties.
			this.shopItems[num2] -= this.buyItems[num2];
			if (this.shopItems[num2] <= 0)
			{
				this.shopItems.Remove(num2);
				if (DateFile.instance.actorBookDate.ContainsKey(this.shopActorId))
				{
					DateFile.instance.actorBookDate[this.shopActorId].Remove(num2);
					if (DateFile.instance.actorBookDate[this.shopActorId].Count <= 0)
					{
						DateFile.instance.actorBookDate.Remove(this.shopActorId);
					}
				}
			}
		}
		int actorId2 = DateFile.instance.MianActorID();
		List<int> list2 = new List<int>(this.sellItems.Keys);
		for (int j = 0; j < list2.Count; j++)
		{
			int num3 = list2[j];
			DateFile.instance.LoseItem(actorId2, num3, this.sellItems[num3], false, true);
			// Sold books join the shop actor's book data and appear in shopItems with the sold
			// count, so they can be bought back in the same session.
			DateFile.instance.SetActorBook(this.shopActorId, num3, 0);
			this.shopItems.Add(num3, this.sellItems[num3]);
		}
		List<int> list3 = new List<int>(this.wSellItems.Keys);
		for (int k = 0; k < list3.Count; k++)
		{
			int num4 = list3[k];
			DateFile.instance.LoseItem(-999, num4, this.wSellItems[num4], false, true);
			DateFile.instance.SetActorBook(this.shopActorId, num4, 0);
			this.shopItems.Add(num4, this.wSellItems[num4]);
		}
		// Caps the shop's payout at its money. For example, selling 300 to a shop holding 200
		// gives num = max(-300, -200) = -200, so the player gains only 200.
		if (num < 0)
		{
			num = Mathf.Max(num, -ActorMenu.instance.ActorResource(this.shopActorId)[6]);
		}
		UIDate.instance.ChangeResource(this.shopActorId, 6, num, false);
		UIDate.instance.ChangeResource(actorId2, 6, -num, false);
		// Clears the staging and refreshes totals and panels for the new inventories.
		this.ShopRest();
	}

	public void UpdateMoneyText()
	{
		int actorId = (this.changeItemTyp == 0) ? DateFile.instance.MianActorID() : -999;
		int num = ActorMenu.instance.ActorResource(DateFile.instance.MianActorID())[6];
		int num2 = ActorMenu.instance.ActorResource(this.shopActorId)[6];
		this.shopMoneyText.text = num2.ToString();
		this.actorMoneyText.text = num.ToString();
		// Capacity comes from the main actor for source 0 and from Warehouse for source 1, while
		// usage is read for the same source id.
		int num3 = (this.changeItemTyp == 0) ? ActorMenu.instance.GetMaxItemSize(actorId) : Warehouse.instance.GetWarehouseMaxSize();
		int useItemSize = ActorMenu.instance.GetUseItemSize(actorId);
		// Sizes are stored in hundredths and shown with one decimal, so 1250 reads as 12.5.
		this.actorItemSizeText.text = string.Format("{0}{3}{1} / {2}</color>", new object[]
		{
			ActorMenu.instance.Color8(useItemSize, num3),
			((float)useItemSize / 100f).ToString("f1"),
			((float)num3 / 100f).ToString("f1"),
			DateFile.instance.massageDate[807][2].Split('|')[this.changeItemTyp]
		});
		int num4 = this.GetBuyItemMoney() - this.GetSellItemMoney();
		// The colour warns when the cost exceeds the player's money. The sign is from the player's
		// view: net 150 with 100 in hand shows "-150" in the warning colour, and a net of -80
		// shows "+80".
		this.moneyChangeText.text = DateFile.instance.SetColoer((num4 > num) ? 20010 : ((num4 == 0) ? 20002 : 20007), ((num4 > 0) ? "-" : ((num4 < 0) ? "+" : "")) + Mathf.Abs(num4), false);
		bool flag = this.buyItems.Count > 0 || this.sellItems.Count > 0 || this.wSellItems.Count > 0;
		this.shopOkButton.interactable = flag;
		this.shopRestButton.interactable = flag;
		this.SetItems(false);
		this.SetItems(true);
		// Re-enables ChangeItem, which blocks further changes from the moment one is staged until
		// this refresh.
		this.itemChangeIng = false;
	}

	/// <summary>
	/// With actor true, rebuilds the player's inventory and sell panels; otherwise rebuilds the
	/// shop stock and buy panels. Existing icons are reused in order and extras are hidden.
	/// </summary>
	public void SetItems(bool actor)
	{
		int num = 0;
		int num2 = DateFile.instance.MianActorID();
		if (actor)
		{
			int num3 = 0;
			int childCount = this.actorItemHolder.childCount;
			int childCount2 = this.sellItemHolder.childCount;
			List<int> list = new List<int>(this.sellItems.Keys);
			List<int> list2 = new List<int>(ActorMenu.instance.GetActorItems(num2, 0).Keys);
			List<int> itemSort = DateFile.instance.GetItemSort(list2);
			for (int i = 0; i < itemSort.Count; i++)
			{
				int num4 = itemSort[i];
				int num5 = DateFile.instance.GetItemNumber(num2, num4);
				int num6 = this.BaseSellItemMoney(num4);
				// Staged items always get a sell-panel icon. If the whole stack is staged they
				// leave the inventory panel; otherwise only the remainder stays there.
				if (list.Contains(num4))
				{
					num3++;
					this.MakeItem(num4, this.sellItems[num4], num6, 0, this.sellItemHolder, 0, childCount2, num3);
					if (this.sellItems[num4] >= DateFile.instance.GetItemNumber(num2, num4))
					{
						continue;
					}
					num5 -= this.sellItems[num4];
				}
				// Only items matching both item-data values here are listed and made tradeable.
				// They are added to canSellItems even when their source is not the one currently
				// shown.
				if (int.Parse(DateFile.instance.GetItemDate(num4, 5, true)) == 21 && int.Parse(DateFile.instance.GetItemDate(num4, 31, true)) == 17)
				{
					if (!this.canSellItems.Contains(num4))
					{
						this.canSellItems.Add(num4);
					}
					if (this.changeItemTyp == 0)
					{
						num++;
						this.MakeItem(num4, num5, num6, 1, this.actorItemHolder, 0, childCount, num);
					}
				}
			}
			List<int> list3 = new List<int>(this.wSellItems.Keys);
			List<int> list4 = new List<int>(ActorMenu.instance.GetActorItems(-999, 0).Keys);
			List<int> itemSort2 = DateFile.instance.GetItemSort(list4);
			// Same pass for the -999 inventory; num and num3 keep counting on from the first loop,
			// so both sources share the same two panels.
			for (int j = 0; j < itemSort2.Count; j++)
			{
				int num7 = itemSort2[j];
				int num8 = DateFile.instance.GetItemNumber(-999, num7);
				int num9 = this.BaseSellItemMoney(num7);
				if (list3.Contains(num7))
				{
					num3++;
					this.MakeItem(num7, this.wSellItems[num7], num9, 0, this.sellItemHolder, 1, childCount2, num3);
					if (this.wSellItems[num7] >= DateFile.instance.GetItemNumber(-999, num7))
					{
						continue;
					}
					num8 -= this.wSellItems[num7];
				}
				if (int.Parse(DateFile.instance.GetItemDate(num7, 5, true)) == 21 && int.Parse(DateFile.instance.GetItemDate(num7, 31, true)) == 17)
				{
					if (!this.canSellItems.Contains(num7))
					{
						this.canSellItems.Add(num7);
					}
					if (this.changeItemTyp == 1)
					{
						num++;
						this.MakeItem(num7, num8, num9, 1, this.actorItemHolder, 1, childCount, num);
					}
				}
			}
			// Hides leftover icons from an earlier, longer list instead of destroying them.
			if (childCount > num)
			{
				for (int k = num; k < childCount; k++)
				{
					this.actorItemHolder.GetChild(k).gameObject.SetActive(false);
				}
			}
			if (childCount2 > num3)
			{
				for (int l = num3; l < childCount2; l++)
				{
					this.sellItemHolder.GetChild(l).gameObject.SetActive(false);
				}
			}
			return;
		}
		// The shop-side pass reuses num, which is still 0 here, as the shop panel count.
		int num10 = 0;
		int childCount3 = this.shopItemHolder.childCount;
		int childCount4 = this.buyItemHolder.childCount;
		List<int> list5 = new List<int>(this.buyItems.Keys);
		List<int> list6 = new List<int>(this.shopItems.Keys);
		for (int m = 0; m < list6.Count; m++)
		{
			int num11 = list6[m];
			int num12 = this.shopItems[num11];
			int num13 = this.BaseBuyItemMoney(num11);
			if (list5.Contains(num11))
			{
				num10++;
				this.MakeItem(num11, this.buyItems[num11], num13, 2, this.buyItemHolder, 0, childCount4, num10);
				if (this.buyItems[num11] >= this.shopItems[num11])
				{
					continue;
				}
				num12 -= this.buyItems[num11];
			}
			if (int.Parse(DateFile.instance.GetItemDate(num11, 5, true)) == 21 && int.Parse(DateFile.instance.GetItemDate(num11, 31, true)) == 17)
			{
				num++;
				this.MakeItem(num11, num12, num13, 3, this.shopItemHolder, 0, childCount3, num);
			}
		}
		if (childCount3 > num)
		{
			for (int n = num; n < childCount3; n++)
			{
				this.shopItemHolder.GetChild(n).gameObject.SetActive(false);
			}
		}
		if (childCount4 > num10)
		{
			for (int num14 = num10; num14 < childCount4; num14++)
			{
				this.buyItemHolder.GetChild(num14).gameObject.SetActive(false);
			}
		}
	}

	private void MakeItem(int itemId, int itemSize, int itemMoney, int desIndex, Transform holder, int changeTyp, int showSize, int doShowSize)
	{
		GameObject gameObject = null;
		// showSize is the child count before the pass, so slot doShowSize reuses an existing child
		// and later slots are appended. For example, with 3 children and 5 items, items 1 to 3
		// reuse children 0 to 2 and items 4 and 5 are instantiated.
		if (showSize >= doShowSize)
		{
			gameObject = holder.GetChild(doShowSize - 1).gameObject;
			gameObject.SetActive(true);
		}
		else
		{
			gameObject = UnityEngine.Object.Instantiate<GameObject>(this.itemIcon, Vector3.zero, Quaternion.identity);
			gameObject.transform.SetParent(holder, false);
		}
		// The name encodes item id, panel index and source, separated by commas.
		gameObject.name = string.Concat(new object[]
		{
			"Item,",
			itemId,
			",",
			desIndex,
			",",
			changeTyp
		});
		// desIndex also picks which dragItemDes image the icon receives.
		gameObject.GetComponent<SetItem>().SetBookShopItemIcon(itemId, itemSize, desIndex, changeTyp, itemMoney, this.dragItemDes[desIndex], this.canSellItems.Contains(itemId), this.shopNeedFavor);
	}

	private void RemoveAllActorItems()
	{
		for (int i = 0; i < this.actorItemHolder.childCount; i++)
		{
			UnityEngine.Object.Destroy(this.actorItemHolder.GetChild(i).gameObject);
		}
		for (int j = 0; j < this.sellItemHolder.childCount; j++)
		{
			UnityEngine.Object.Destroy(this.sellItemHolder.GetChild(j).gameObject);
		}
	}

	private void RemoveAllShopItems()
	{
		for (int i = 0; i < this.shopItemHolder.childCount; i++)
		{
			UnityEngine.Object.Destroy(this.shopItemHolder.GetChild(i).gameObject);
		}
		for (int j = 0; j < this.buyItemHolder.childCount; j++)
		{
			UnityEngine.Object.Destroy(this.buyItemHolder.GetChild(j).gameObject);
		}
	}

	private int BaseSellItemMoney(int itemId)
	{
		// Sell price is item value 904 scaled by 25% plus favor/2400 percent, using integer
		// division. With value 1000 and favor 24000 that gives 1000 × 35 / 100 = 350.
		int result = int.Parse(DateFile.instance.GetItemDate(itemId, 904, true)) * (25 + DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), this.shopActorId, false, false) / 2400) / 100;
		return result;
	}

	private int BaseBuyItemMoney(int itemId)
	{
		// Starts from the shop's cost percentage and lowers it for every building in every home
		// place whose baseHomeDate value is nonzero.
		int num = this.shopSystemCost;
		List<int> list = new List<int>(DateFile.instance.baseHomeDate.Keys);
		for (int i = 0; i < list.Count; i++)
		{
			int key = list[i];
			List<int> list2 = new List<int>(DateFile.instance.baseHomeDate[key].Keys);
			for (int j = 0; j < list2.Count; j++)
			{
				int key2 = list2[j];
				if (DateFile.instance.baseHomeDate[key][key2] != 0)
				{
					List<int> list3 = new List<int>(DateFile.instance.homeBuildingsDate[key][key2].Keys);
					for (int k = 0; k < list3.Count; k++)
					{
						int key3 = list3[k];
						int[] array = DateFile.instance.homeBuildingsDate[key][key2][key3];
						int num2 = int.Parse(DateFile.instance.basehomePlaceDate[array[0]][81]);
						if (num2 > 0)
						{
							// Each building whose place data field 81 is positive removes 25 plus
							// array[1] times that field. For example, cost 150, array[1] = 2 and
							// field 10 leave 150 − 45 = 105.
							num -= 25 + array[1] * num2;
						}
					}
				}
			}
		}
		// The percentage never drops below 50, so enough buildings halve the price at most. At
		// 105%, an item of value 1000 costs 1050.
		int result = int.Parse(DateFile.instance.GetItemDate(itemId, 904, true)) * Mathf.Max(num, 50) / 100;
		return result;
	}

	private int GetBuyItemMoney()
	{
		int num = 0;
		List<int> list = new List<int>(this.buyItems.Keys);
		for (int i = 0; i < list.Count; i++)
		{
			int itemId = list[i];
			// Items whose data field 6 is 0 are priced once whatever their staged count; others
			// are priced per unit.
			int num2 = (int.Parse(DateFile.instance.GetItemDate(itemId, 6, true)) == 0) ? 1 : this.buyItems[itemId];
			num += this.BaseBuyItemMoney(list[i]) * num2;
		}
		int result = num;
		return result;
	}

	private int GetSellItemMoney()
	{
		int num = 0;
		List<int> list = new List<int>(this.sellItems.Keys);
		for (int i = 0; i < list.Count; i++)
		{
			int itemId = list[i];
			int num2 = (int.Parse(DateFile.instance.GetItemDate(itemId, 6, true)) == 0) ? 1 : this.sellItems[itemId];
			num += this.BaseSellItemMoney(itemId) * num2;
		}
		List<int> list2 = new List<int>(this.wSellItems.Keys);
		for (int j = 0; j < list2.Count; j++)
		{
			int itemId2 = list2[j];
			int num3 = (int.Parse(DateFile.instance.GetItemDate(itemId2, 6, true)) == 0) ? 1 : this.wSellItems[itemId2];
			num += this.BaseSellItemMoney(itemId2) * num3;
		}
		int result = num;
		return result;
	}

	public void ChangeItem(int itemId, int typ, int changeTyp, int number = 1)
	{
		if (this.itemChangeIng)
		{
			return;
		}
		// Only items whose data field 3 is 1, and that are listed in canSellItems, can be staged.
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) != 1)
		{
			return;
		}
		if (!this.canSellItems.Contains(itemId))
		{
			return;
		}
		this.itemChangeIng = true;
		// When flag is true, or number is -99, the whole stack moves at once instead of the given
		// count.
		bool flag = int.Parse(DateFile.instance.GetItemDate(itemId, 6, true)) == 0;
		switch (typ)
		{
			// Case 0 takes an item back out of the sell panel; changeTyp picks the main-actor or
			// -999 dictionary.
			case 0:
			{
				if (changeTyp == 0)
				{
					if (flag || number == -99)
					{
						number = this.sellItems[itemId];
					}
					this.sellItems[itemId] -= number;
					if (this.sellItems[itemId] <= 0)
					{
						this.sellItems.Remove(itemId);
					}
				}
				else
				{
					if (flag || number == -99)
					{
						number = this.wSellItems[itemId];
					}
					this.wSellItems[itemId] -= number;
					if (this.wSellItems[itemId] <= 0)
					{
						this.wSellItems.Remove(itemId);
					}
				}
				// Switches the source toggle to the inventory the returned item belongs to.
				if (this.changeItemTyp != changeTyp)
				{
					this.changeItemTypToggle[changeTyp].isOn = true;
				}
				break;
			}
			// Case 1 stages a sale. A whole-stack move replaces the staged count with the full
			// amount held instead of adding to it.
			case 1:
			{
				if (changeTyp == 0)
				{
					if (flag || number == -99)
					{
						number = DateFile.instance.GetItemNumber((changeTyp == 0) ? DateFile.instance.MianActorID() : -999, itemId);
						this.sellItems[itemId] = number;
					}
					else if (this.sellItems.ContainsKey(itemId))
					{
						this.sellItems[itemId] += number;
					}
					else
					{
						this.sellItems.Add(itemId, number);
					}
				}
				else if (flag || number == -99)
				{
					number = DateFile.instance.GetItemNumber((changeTyp == 0) ? DateFile.instance.MianActorID() : -999, itemId);
					this.wSellItems[itemId] = number;
				}
				else if (this.wSellItems.ContainsKey(itemId))
				{
					this.wSellItems[itemId] += number;
				}
				else
				{
					this.wSellItems.Add(itemId, number);
				}
				break;
			}
			// Case 2 removes from the buy list and case 3 adds to it; a whole-stack buy takes the
			// shop's full stock count.
			case 2:
			{
				if (flag || number == -99)
				{
					number = this.buyItems[itemId];
				}
				this.buyItems[itemId] -= number;
				if (this.buyItems[itemId] <= 0)
				{
					this.buyItems.Remove(itemId);
				}
				break;
			}
			case 3:
			{
				if (flag || number == -99)
				{
					number = this.shopItems[itemId];
					this.buyItems[itemId] = number;
				}
				else if (this.buyItems.ContainsKey(itemId))
				{
					this.buyItems[itemId] += number;
				}
				else
				{
					this.buyItems.Add(itemId, number);
				}
				break;
			}
		}
	}

	private void LateUpdate()
	{
		// Outside code sets these flags when a drop ends; each hides its drag hint. needUpdate is
		// consumed by the first handled flag, so the window refreshes at most once per frame.
		if (this.actorItemDropEnd)
		{
			this.actorItemDropEnd = false;
			this.dragItemDes[0].gameObject.SetActive(false);
			if (this.needUpdate)
			{
				this.needUpdate = false;
				this.UpdateMoneyText();
			}
		}
		if (this.sellItemDropEnd)
		{
			this.sellItemDropEnd = false;
			this.dragItemDes[1].gameObject.SetActive(false);
			if (this.needUpdate)
			{
				this.needUpdate = false;
				this.UpdateMoneyText();
			}
		}
		if (this.shopItemDropEnd)
		{
			this.shopItemDropEnd = false;
			this.dragItemDes[2].gameObject.SetActive(false);
			if (this.needUpdate)
			{
				this.needUpdate = false;
				this.UpdateMoneyText();
			}
		}
		if (this.buyItemDropEnd)
		{
			this.buyItemDropEnd = false;
			this.dragItemDes[3].gameObject.SetActive(false);
			// Ending a drop onto the buy side resets the source to the main actor's inventory.
			if (this.changeItemTyp == 1)
			{
				this.changeItemTypToggle[0].isOn = true;
			}
			if (this.needUpdate)
			{
				this.needUpdate = false;
				this.UpdateMoneyText();
			}
		}
	}

	public void ChangeItemTyp(int typ)
	{
		this.changeItemTyp = typ;
		// Rebuilds the player side for the new source, then refreshes totals and capacity, which
		// rebuilds both sides again.
		this.SetItems(true);
		this.UpdateMoneyText();
	}

    public static BookShopSystem instance;

	/// <summary>
	/// Item ids that ChangeItem accepts; SetItems adds matching items and the icons show whether an
	/// item is listed.
	/// </summary>
	private List<int> canSellItems;

	/// <summary>
	/// Shop stock as item id to count; ShopingEnd changes it, while ShopRest leaves it untouched.
	/// </summary>
	private Dictionary<int, int> shopItems;

	private Dictionary<int, int> buyItems;

	private Dictionary<int, int> sellItems;

	/// <summary>
	/// Staged sales from the -999 inventory, separate from sellItems, which holds staged sales from
	/// the main actor.
	/// </summary>
	private Dictionary<int, int> wSellItems;

	/// <summary>
	/// Base buy-price percentage given to OpenShopWindow, reduced by buildings in BaseBuyItemMoney.
	/// </summary>
	private int shopSystemCost = 0;

	private int shopActorId = 0;

	public GameObject shopWindow;

	public Text[] shopUiText;

	public Text shopNameText;

	public Text shopMoneyText;

	public Text actorMoneyText;

	public Text actorItemSizeText;

	public Text moneyChangeText;

	public Button shopOkButton;

	public Button shopRestButton;

	public Transform actorItemHolder;

	public Transform shopItemHolder;

	public Transform buyItemHolder;

	public Transform sellItemHolder;

	public GameObject itemIcon;

	public Image[] dragItemDes;

	public Toggle[] changeItemTypToggle;

	private bool shopWindowOpen = false;

	private bool shopNeedFavor = false;

	private bool itemChangeIng = false;

	public bool needUpdate = false;

	public bool actorItemDropEnd = false;

	public bool actorEquipDropEnd = false;

	public bool sellItemDropEnd = false;

	public bool shopItemDropEnd = false;

	public bool buyItemDropEnd = false;

	/// <summary>
	/// Selected selling source: 0 is the main actor's inventory and 1 is the -999 inventory.
	/// </summary>
	private int changeItemTyp = 0;
}
