/*
 * Fills one item slot's UI from item data in DateFile: the background sprite and level color, the
 * icon, a stack count or durability text, a price, and a "cannot take" marker. It also sets up the
 * slot's DragObject with its drop targets and a drag type. Each Set method serves one screen
 * (shop, book shop, warehouse, actor menu, equipment), and a caller picks one per slot. Object
 * names carry the item id as comma-separated text, which other code reads back with Split(',')[1].
 * SetItemAdd reads sibling slots in a holder, so those siblings must already be named and set up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SetItem : MonoBehaviour
{
	public Image itemBack;

	public Image itemIcon;

	/// <summary>
	/// Drop-target image that a sibling slot's SetItemAdd adds to its own dragDes when both items
	/// share the same field-999 value.
	/// </summary>
	public Image itemDragDes;

	public Text itemNumber;

	public Text itemMoneyText;

	public GameObject notakeIcon;

	/// <summary>
	/// Holds the list of drop targets (dragDes) and the drag type (dragObjectTyp) that the Set
	/// methods rewrite.
	/// </summary>
	public DragObject itemDrag;

	public Button itemButton;

	/// <summary>
	/// Shop slot. A sellable item gets drag type 301 + desIndex (desIndex 2 gives 303) and the
	/// single target dragDes; any other item gets type 0 and no targets.
	/// </summary>
	public void SetShopItemIcon(int itemId, int itemSize, int desIndex, int changeTyp, int itemMoney, Image dragDes)
	{
		this.itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))];
		this.itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)));
		// Cleared first because slots are reused, so targets from an earlier item would otherwise
		// stay.
		this.itemDrag.dragDes.Clear();
		this.itemIcon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98, true))];
		// Field 3 equal to 1 marks a takeable item; any other value shows notakeIcon.
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) != 1)
		{
			this.notakeIcon.SetActive(true);
			this.itemDrag.dragObjectTyp = 0;
		}
		else
		{
			this.notakeIcon.SetActive(false);
			this.itemDrag.dragDes.Add(dragDes);
			this.itemDrag.dragObjectTyp = 301 + desIndex;
		}
		// A positive field 6 shows the stack size passed in; otherwise it shows durability
		// min/max. For 30 and 100 the text is Color3's prefix, then "30</color>/100".
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 6, true)) > 0)
		{
			this.itemNumber.text = "×" + itemSize;
		}
		else
		{
			int actorLifeMin = int.Parse(DateFile.instance.GetItemDate(itemId, 901, true));
			int actorLifeMax = int.Parse(DateFile.instance.GetItemDate(itemId, 902, true));
			this.itemNumber.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(actorLifeMin, actorLifeMax), actorLifeMin, actorLifeMax);
		}
		this.itemMoneyText.text = itemMoney.ToString();
		// Encodes id, desIndex and changeTyp; itemId 12, desIndex 1 and changeTyp 0 give
		// "ItemIcon,12,1,0".
		this.itemIcon.name = "ItemIcon," + itemId + "," + desIndex + "," + changeTyp;
	}

	/// <summary>
	/// Book-shop variant of SetShopItemIcon. canSell false also blocks the item, and the drag type
	/// starts at 306 instead of 301.
	/// </summary>
	public void SetBookShopItemIcon(int itemId, int itemSize, int desIndex, int changeTyp, int itemMoney, Image dragDes, bool canSell, bool needFavor)
	{
		this.itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))];
		this.itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)));
		this.itemDrag.dragDes.Clear();
		this.itemIcon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98, true))];
		// Set before the check so that the blocked branch can overwrite it. That branch swaps
		// changeTyp for a reason tag, for example "ItemIcon,5,0,NeedFavor" when needFavor is true.
		this.itemIcon.name = "ItemIcon," + itemId + "," + desIndex + "," + changeTyp;
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) != 1 || !canSell)
		{
			this.notakeIcon.SetActive(true);
			this.itemIcon.name = "ItemIcon," + itemId + "," + desIndex + ((!needFavor) ? ",NeedGongFa" : ",NeedFavor");
			this.itemDrag.dragObjectTyp = 0;
		}
		else
		{
			this.notakeIcon.SetActive(false);
			this.itemDrag.dragDes.Add(dragDes);
			this.itemDrag.dragObjectTyp = 306 + desIndex;
		}
		int countTyp = int.Parse(DateFile.instance.GetItemDate(itemId, 6, true));
		if (countTyp > 0)
		{
			this.itemNumber.text = "×" + itemSize;
		}
		else
		{
			int actorLifeMin = int.Parse(DateFile.instance.GetItemDate(itemId, 901, true));
			int actorLifeMax = int.Parse(DateFile.instance.GetItemDate(itemId, 902, true));
			this.itemNumber.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(actorLifeMin, actorLifeMax), actorLifeMin, actorLifeMax);
		}
		this.itemMoneyText.text = itemMoney.ToString();
	}

	/// <summary>
	/// Warehouse slot. dragDes is cleared only when a target is passed, so a call without one keeps
	/// the old targets. An itemDragTyp of -1 leaves dragObjectTyp unchanged.
	/// </summary>
	public void SetWarehouseItemIcon(int actorId, int itemId, bool cantTake, Image itemDragDes = null, int itemDragTyp = -1)
	{
		this.itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))];
		this.itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)));
		if (itemDragDes != null)
		{
			this.itemDrag.dragDes.Clear();
		}
		this.itemIcon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98, true))];
		if (cantTake)
		{
			this.notakeIcon.SetActive(true);
			// itemButton may be unassigned on some slots, hence the null checks around
			// interactable.
			if (this.itemButton != null)
			{
				this.itemButton.interactable = false;
			}
			if (itemDragTyp != -1)
			{
				this.itemDrag.dragObjectTyp = 0;
			}
		}
		else
		{
			this.notakeIcon.SetActive(false);
			if (this.itemButton != null)
			{
				this.itemButton.interactable = true;
			}
			if (itemDragDes != null)
			{
				this.itemDrag.dragDes.Add(itemDragDes);
			}
			if (itemDragTyp != -1)
			{
				this.itemDrag.dragObjectTyp = itemDragTyp;
			}
		}
		int countTyp = int.Parse(DateFile.instance.GetItemDate(itemId, 6, true));
		if (countTyp > 0)
		{
			// The count comes from the actor's current holdings rather than a passed size.
			this.itemNumber.text = "×" + DateFile.instance.GetItemNumber(actorId, itemId);
		}
		else
		{
			int actorLifeMin = int.Parse(DateFile.instance.GetItemDate(itemId, 901, true));
			int actorLifeMax = int.Parse(DateFile.instance.GetItemDate(itemId, 902, true));
			this.itemNumber.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(actorLifeMin, actorLifeMax), actorLifeMin, actorLifeMax);
		}
		this.itemIcon.name = "ItemIcon," + itemId;
	}

	/// <summary>
	/// Actor-menu slot: builds every drop target for the item into a local list, then copies it
	/// into dragDes.
	/// </summary>
	public void SetActorMenuItemIcon(int actorId, int itemId, int actorFavor, int injuryTyp)
	{
		this.itemIcon.name = "ItemIcon," + itemId;
		this.itemBack.name = "DorpDes," + itemId;
		this.itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))];
		this.itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)));
		this.itemIcon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98, true))];
		this.itemDrag.dragDes.Clear();
		// Default type 2. The branches below override it in order (injury 8, then 5, then 6), so
		// the last match wins: an item with field 13 > 0 and field 39 < 0 ends as 6.
		this.itemDrag.dragObjectTyp = 2;
		List<Image> list = new List<Image>();
		// flag means the item can be handed over. flag2 means it is recorded in giveItemsDate for
		// this actor.
		bool flag = int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) == 1;
		bool flag2 = DateFile.instance.giveItemsDate.ContainsKey(actorId) && DateFile.instance.giveItemsDate[actorId].ContainsKey(itemId);
		if (flag)
		{
			// The handover is allowed for a given item, the main actor, a nonzero actor field 27,
			// or item field 101 at most actorFavor (101 = 50 with favor 60 passes). Every other
			// actor in listActorsHolder then becomes a target, matched by the id parsed from its
			// name.
			if (flag2 || actorId == DateFile.instance.MianActorID() || int.Parse(DateFile.instance.GetActorDate(actorId, 27, false)) != 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 101, true)) <= actorFavor)
			{
				for (int i = 0; i < ActorMenu.instance.listActorsHolder.childCount; i++)
				{
					if (int.Parse(ActorMenu.instance.listActorsHolder.GetChild(i).name.Split(',')[1]) != actorId)
					{
						list.Add(ActorMenu.instance.listActorsHolder.GetChild(i).GetComponent<Image>());
					}
				}
			}
			else
			{
				flag = false;
			}
		}
		// Red marks a locked item. Only the given-item branch below switches it to green.
		this.notakeIcon.GetComponent<Image>().color = Color.red;
		// Only the main actor gets the use targets: useItemDes[4], then [5] when more than one is
		// held, and [6] when fields 42 and 901 are both positive.
		if (actorId == DateFile.instance.MianActorID())
		{
			if (flag)
			{
				list.Add(ActorMenu.instance.useItemDes[4]);
				if (DateFile.instance.GetItemNumber(actorId, itemId) > 1)
				{
					list.Add(ActorMenu.instance.useItemDes[5]);
				}
			}
			if (int.Parse(DateFile.instance.GetItemDate(itemId, 42, true)) > 0 && int.Parse(DateFile.instance.GetItemDate(itemId, 901, true)) > 0)
			{
				list.Add(ActorMenu.instance.useItemDes[6]);
			}
		}
		else if (flag2)
		{
			// Clearing flag here only shows the green marker; the actor targets already added stay
			// in the list.
			flag = false;
			this.notakeIcon.GetComponent<Image>().color = Color.green;
		}
		this.notakeIcon.SetActive(!flag);
		// A negative field 11 targets visible injury entries whose injuryDate index 1 is positive.
		// The block for field 12 below does the same with index 2.
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 11, true)) < 0)
		{
			for (int j = 0; j < ActorMenu.instance.actorInjuryHolder[injuryTyp].childCount; j++)
			{
				if (ActorMenu.instance.actorInjuryHolder[injuryTyp].GetChild(j).gameObject.activeSelf)
				{
					Image component = ActorMenu.instance.actorInjuryHolder[injuryTyp].GetChild(j).GetComponent<Image>();
					if (int.Parse(DateFile.instance.injuryDate[int.Parse(component.name.Split(',')[1])][1]) > 0)
					{
						list.Add(component);
					}
				}
			}
			this.itemDrag.dragObjectTyp = 8;
		}
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 12, true)) < 0)
		{
			for (int k = 0; k < ActorMenu.instance.actorInjuryHolder[injuryTyp].childCount; k++)
			{
				if (ActorMenu.instance.actorInjuryHolder[injuryTyp].GetChild(k).gameObject.activeSelf)
				{
					Image component2 = ActorMenu.instance.actorInjuryHolder[injuryTyp].GetChild(k).GetComponent<Image>();
					if (int.Parse(DateFile.instance.injuryDate[int.Parse(component2.name.Split(',')[1])][2]) > 0)
					{
						list.Add(component2);
					}
				}
			}
			this.itemDrag.dragObjectTyp = 8;
		}
		// Any negative field from 61 to 66, or any positive one from 71 to 76, adds the
		// useItemDes[0] target.
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 61, true)) < 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 62, true)) < 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 63, true)) < 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 64, true)) < 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 65, true)) < 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 66, true)) < 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 71, true)) > 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 72, true)) > 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 73, true)) > 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 74, true)) > 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 75, true)) > 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 76, true)) > 0)
		{
			list.Add(ActorMenu.instance.useItemDes[0]);
		}
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 13, true)) > 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 2012, true)) > 0)
		{
			list.Add(ActorMenu.instance.useItemDes[1]);
			this.itemDrag.dragObjectTyp = 5;
		}
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 39, true)) < 0)
		{
			list.Add(ActorMenu.instance.useItemDes[2]);
			this.itemDrag.dragObjectTyp = 6;
		}
		if (list.Count > 0)
		{
			for (int l = 0; l < list.Count; l++)
			{
				this.itemDrag.dragDes.Add(list[l]);
			}
		}
		int countTyp = int.Parse(DateFile.instance.GetItemDate(itemId, 6, true));
		if (countTyp > 0)
		{
			this.itemNumber.text = "×" + DateFile.instance.GetItemNumber(actorId, itemId);
		}
		else
		{
			int actorLifeMin = int.Parse(DateFile.instance.GetItemDate(itemId, 901, true));
			int actorLifeMax = int.Parse(DateFile.instance.GetItemDate(itemId, 902, true));
			this.itemNumber.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(actorLifeMin, actorLifeMax), actorLifeMin, actorLifeMax);
		}
	}

	/// <summary>
	/// Equipment slot, which always shows durability. Field 2 is a '|'-separated list of equipDes
	/// indices, so "0|3" adds equipDes[0] and equipDes[3].
	/// </summary>
	public void SetActorEquipIcon(int itemId)
	{
		this.itemDrag.dragDes.Clear();
		this.itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))];
		this.itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)));
		this.itemIcon.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98, true))];
		int actorLifeMin = int.Parse(DateFile.instance.GetItemDate(itemId, 901, true));
		int actorLifeMax = int.Parse(DateFile.instance.GetItemDate(itemId, 902, true));
		this.itemNumber.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(actorLifeMin, actorLifeMax), actorLifeMin, actorLifeMax);
		string[] array = DateFile.instance.GetItemDate(itemId, 2, true).Split('|');
		foreach (string text in array)
		{
			this.itemDrag.dragDes.Add(ActorMenu.instance.equipDes[int.Parse(text)]);
		}
		// Uses the "EquipIcon," prefix, unlike the other methods.
		this.itemIcon.name = "EquipIcon," + itemId;
	}

	/// <summary>
	/// Adds sibling slots as extra drop targets without clearing dragDes, so it appends to what an
	/// earlier Set call built. It runs only when field 909 is nonzero.
	/// </summary>
	public void SetItemAdd(int actorId, int itemId, Transform actorAllItemHolder)
	{
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 909, true)) != 0)
		{
			if (actorId == DateFile.instance.MianActorID())
			{
				// For the main actor, every other child whose item has the same field-999 value
				// adds its itemDragDes. Each child name must hold an id at index 1.
				for (int i = 0; i < actorAllItemHolder.childCount; i++)
				{
					GameObject gameObject = actorAllItemHolder.GetChild(i).gameObject;
					int num = int.Parse(gameObject.name.Split(',')[1]);
					if (num != itemId && int.Parse(DateFile.instance.GetItemDate(num, 999, true)) == int.Parse(DateFile.instance.GetItemDate(itemId, 999, true)))
					{
						this.itemDrag.dragDes.Add(gameObject.GetComponent<SetItem>().itemDragDes);
					}
				}
				// Returns so that the main actor never reaches the given-item rule below.
				return;
			}
			// For other actors, this item and each matching sibling must both appear in
			// giveItemsDate for that actor.
			if (DateFile.instance.giveItemsDate.ContainsKey(actorId) && DateFile.instance.giveItemsDate[actorId].ContainsKey(itemId))
			{
				for (int j = 0; j < actorAllItemHolder.childCount; j++)
				{
					GameObject gameObject2 = actorAllItemHolder.GetChild(j).gameObject;
					int num2 = int.Parse(gameObject2.name.Split(',')[1]);
					if (num2 != itemId && DateFile.instance.giveItemsDate[actorId].ContainsKey(num2) && int.Parse(DateFile.instance.GetItemDate(num2, 999, true)) == int.Parse(DateFile.instance.GetItemDate(itemId, 999, true)))
					{
						this.itemDrag.dragDes.Add(gameObject2.GetComponent<SetItem>().itemDragDes);
					}
				}
			}
		}
	}
}
