/*
 * Drives the home storage window that moves items between the main actor's inventory and a store
 * read and written as actor id -999. OpenWarehouse slides the panel in and fills both sides.
 * UpdateActorItems rebuilds one side's icon list for a category, reusing child icons and hiding
 * spares, and shows weight used against capacity. ChangeItem transfers items between the two
 * holders and refreshes both lists, but only while the shown home map is the main actor's
 * location. Drag-end flags raised elsewhere are consumed in LateUpdate, which hides the
 * description panels and refreshes once when needUpdate is set.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Warehouse : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so the component can be reached without a reference.
	/// </summary>
	public static Warehouse instance;

	public GameObject warehouseWindow;

	public Text actorItemSize;

	public Text warehouseItemSize;

	public Transform[] actorItemHolder;

	public Transform[] warehouseItemHolder;

	public Toggle[] actorItemToggle;

	public Toggle[] warehouseItemToggle;

	public Image actorItemDes;

	public Image warehouseItemDes;

	public GameObject warehouseItemIcon;

	/// <summary>
	/// True while an open or close tween runs, so a second call to OpenWarehouse does nothing until
	/// the tween finishes.
	/// </summary>
	private bool warehouseWindowOpen;

	/// <summary>
	/// Re-entrancy guard so ChangeItem cannot start a second transfer while one is in progress.
	/// </summary>
	private bool itemChangeing;

	public bool needUpdate;

	public bool actorDropEnd;

	public bool warehouseDropEnd;

	/// <summary>
	/// Shown category of the actor list; 0 means all, and it also indexes actorItemHolder and
	/// actorItemToggle.
	/// </summary>
	public int actorItemTyp;

	public int warehouseItemTyp;

	/// <summary>
	/// Starts at 20000 and, for each building in a nonzero home slot whose place type has a nonzero
	/// field 63, adds array[1] * 2000; e.g. one such building with array[1] = 3 gives 26000, shown
	/// as 260.0.
	/// </summary>
	public int GetWarehouseMaxSize()
	{
		int num = 20000;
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
						if (int.Parse(DateFile.instance.basehomePlaceDate[array[0]][63]) != 0)
						{
							num += array[1] * 2000;
						}
					}
				}
			}
		}
		return num;
	}

	public void OpenWarehouse()
	{
		if (!this.warehouseWindowOpen)
		{
			this.warehouseWindowOpen = true;
			this.warehouseWindow.SetActive(true);
			this.actorItemToggle[0].isOn = true;
			this.warehouseItemToggle[0].isOn = true;
			this.UpdateActorItems(true, 0);
			this.UpdateActorItems(false, 0);
			// Starts above the screen at y 1200 and tweens to -20; SetUpdate(true) runs the tween
			// on unscaled time, so it plays even when timeScale is 0.
			this.warehouseWindow.transform.localPosition = new Vector3(-20f, 1200f, 0f);
			this.warehouseWindow.transform.DOLocalMoveY(-20f, 0.3f, false).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(delegate()
			{
				this.warehouseWindowOpen = false;
			});
		}
	}

	public void CloseWarehouse()
	{
		// Set before the tween so OpenWarehouse stays blocked until the icons are destroyed and
		// the window hidden.
		this.warehouseWindowOpen = true;
		this.warehouseWindow.transform.DOLocalMoveY(1200f, 0.3f, false).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(delegate()
		{
			this.RemoveAllActorItems();
			this.RemoveAllWarehouseItems();
			this.warehouseWindowOpen = false;
			this.warehouseWindow.SetActive(false);
		});
		// At tutorial step 203, once the main actor holds both items 5003 and 1000002, tutorial
		// window 7 is replaced by 8.
		if (DateFile.instance.teachingOpening == 203)
		{
			List<int> list = new List<int>(ActorMenu.instance.GetActorItems(DateFile.instance.MianActorID(), 0).Keys);
			if (list.Contains(5003) && list.Contains(1000002))
			{
				Teaching.instance.RemoveTeachingWindow(7);
				Teaching.instance.SetTeachingWindow(8);
			}
		}
	}

	/// <summary>
	/// actor picks the side to rebuild; typ is the category tab, matched against item field 4, with
	/// 0 showing everything.
	/// </summary>
	public void UpdateActorItems(bool actor, int typ)
	{
		int num = 0;
		if (actor)
		{
			int num2 = DateFile.instance.MianActorID();
			// If a specific category was shown and typ differs, typ's toggle is turned on so the
			// visible tab follows.
			if (this.actorItemTyp != 0 && this.actorItemTyp != typ)
			{
				this.actorItemToggle[typ].isOn = true;
			}
			this.actorItemTyp = typ;
			bool act = HomeSystem.instance.homeMapPartId != DateFile.instance.mianPartId || HomeSystem.instance.homeMapPlaceId != DateFile.instance.mianPlaceId;
			// Children are reused by position: the nth matching item takes child n-1 if present,
			// else a new icon is created; e.g. 5 children and 3 matches leave children 3 and 4
			// hidden.
			int childCount = this.actorItemHolder[typ].childCount;
			List<int> itemSort = DateFile.instance.GetItemSort(new List<int>(ActorMenu.instance.GetActorItems(num2, 0).Keys));
			for (int i = 0; i < itemSort.Count; i++)
			{
				int num3 = itemSort[i];
				if (typ == 0 || typ == int.Parse(DateFile.instance.GetItemDate(num3, 4, true)))
				{
					num++;
					GameObject gameObject = null;
					if (childCount >= num)
					{
						gameObject = this.actorItemHolder[typ].GetChild(num - 1).gameObject;
						gameObject.SetActive(true);
					}
					else
					{
						gameObject = UnityEngine.Object.Instantiate<GameObject>(this.warehouseItemIcon, Vector3.zero, Quaternion.identity);
						gameObject.transform.SetParent(this.actorItemHolder[typ], false);
					}
					// The prefix matches the changTyp value ChangeItem tests for.
					gameObject.name = "ActorItem," + num3;
					gameObject.GetComponent<SetItem>().SetWarehouseItemIcon(num2, num3, int.Parse(DateFile.instance.GetItemDate(num3, 3, true)) != 1 || act, this.warehouseItemDes, 201);
				}
			}
			if (childCount > num)
			{
				for (int j = num; j < childCount; j++)
				{
					this.actorItemHolder[typ].GetChild(j).gameObject.SetActive(false);
				}
			}
			int maxItemSize = ActorMenu.instance.GetMaxItemSize(num2);
			int useItemSize = ActorMenu.instance.GetUseItemSize(num2);
			// Sizes are in hundredths and shown with one decimal, e.g. 1250 of 3000 prints 12.5 /
			// 30.0; Color8 supplies the opening tag that </color> closes.
			this.actorItemSize.text = string.Format("{0}{3}{1} / {2}</color>", new object[]
			{
				ActorMenu.instance.Color8(useItemSize, maxItemSize),
				((float)useItemSize / 100f).ToString("f1"),
				((float)maxItemSize / 100f).ToString("f1"),
				DateFile.instance.massageDate[807][2].Split(new char[]
				{
					'|'
				})[0]
			});
		}
		else
		{
			int num4 = -999;
			if (this.warehouseItemTyp != 0 && this.warehouseItemTyp != typ)
			{
				this.warehouseItemToggle[typ].isOn = true;
			}
			this.warehouseItemTyp = typ;
			bool act2 = HomeSystem.instance.homeMapPartId != DateFile.instance.mianPartId || HomeSystem.instance.homeMapPlaceId != DateFile.instance.mianPlaceId;
			int childCount2 = this.warehouseItemHolder[typ].childCount;
			List<int> itemSort2 = DateFile.instance.GetItemSort(new List<int>(ActorMenu.instance.GetActorItems(num4, 0).Keys));
			for (int k = 0; k < itemSort2.Count; k++)
			{
				int num5 = itemSort2[k];
				if (typ == 0 || typ == int.Parse(DateFile.instance.GetItemDate(num5, 4, true)))
				{
					num++;
					GameObject gameObject2 = null;
					if (childCount2 >= num)
					{
						gameObject2 = this.warehouseItemHolder[typ].GetChild(num - 1).gameObject;
						gameObject2.SetActive(true);
					}
					else
					{
						gameObject2 = UnityEngine.Object.Instantiate<GameObject>(this.warehouseItemIcon, Vector3.zero, Quaternion.identity);
						gameObject2.transform.SetParent(this.warehouseItemHolder[typ], false);
					}
					gameObject2.name = "WarehouseItem," + num5;
					// Warehouse icons get act2 alone, without the item field 3 check applied on
					// the actor side.
					gameObject2.GetComponent<SetItem>().SetWarehouseItemIcon(num4, num5, act2, this.actorItemDes, 202);
				}
			}
			if (childCount2 > num)
			{
				for (int l = num; l < childCount2; l++)
				{
					this.warehouseItemHolder[typ].GetChild(l).gameObject.SetActive(false);
				}
			}
			// Capacity is recomputed from home buildings on every refresh; the label uses the
			// second '|' part of message 807.
			int warehouseMaxSize = this.GetWarehouseMaxSize();
			int useItemSize2 = ActorMenu.instance.GetUseItemSize(-999);
			this.warehouseItemSize.text = string.Format("{0}{3}{1} / {2}</color>", new object[]
			{
				ActorMenu.instance.Color8(useItemSize2, warehouseMaxSize),
				((float)useItemSize2 / 100f).ToString("f1"),
				((float)warehouseMaxSize / 100f).ToString("f1"),
				DateFile.instance.massageDate[807][2].Split(new char[]
				{
					'|'
				})[1]
			});
			HomeSystem.instance.UpdateButtonText();
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount stays fixed during the loop and
	/// every child is removed.
	/// </summary>
	private void RemoveAllActorItems()
	{
		for (int i = 0; i < this.actorItemHolder.Length; i++)
		{
			for (int j = 0; j < this.actorItemHolder[i].childCount; j++)
			{
				UnityEngine.Object.Destroy(this.actorItemHolder[i].GetChild(j).gameObject);
			}
		}
	}

	private void RemoveAllWarehouseItems()
	{
		for (int i = 0; i < this.warehouseItemHolder.Length; i++)
		{
			for (int j = 0; j < this.warehouseItemHolder[i].childCount; j++)
			{
				UnityEngine.Object.Destroy(this.warehouseItemHolder[i].GetChild(j).gameObject);
			}
		}
	}

	private void Awake()
	{
		Warehouse.instance = this;
	}

	private void Start()
	{
		this.warehouseWindow.SetActive(false);
	}

	/// <summary>
	/// Handling the drop flags here, after all Update calls, hides the description panel and
	/// refreshes both lists at most once per flag.
	/// </summary>
	private void LateUpdate()
	{
		if (this.actorDropEnd)
		{
			this.actorDropEnd = false;
			this.actorItemDes.gameObject.SetActive(false);
			if (this.needUpdate)
			{
				this.needUpdate = false;
				this.UpdateActorItems(true, this.actorItemTyp);
				this.UpdateActorItems(false, this.warehouseItemTyp);
			}
		}
		if (this.warehouseDropEnd)
		{
			this.warehouseDropEnd = false;
			this.warehouseItemDes.gameObject.SetActive(false);
			if (this.needUpdate)
			{
				this.needUpdate = false;
				this.UpdateActorItems(true, this.actorItemTyp);
				this.UpdateActorItems(false, this.warehouseItemTyp);
			}
		}
	}

	/// <summary>
	/// changTyp "ActorItem" moves number of itemId from the main actor to the warehouse; any other
	/// value moves it the other way.
	/// </summary>
	public void ChangeItem(string changTyp, int itemId, int number = 1)
	{
		if (this.itemChangeing || HomeSystem.instance.homeMapPartId != DateFile.instance.mianPartId || HomeSystem.instance.homeMapPlaceId != DateFile.instance.mianPlaceId)
		{
			return;
		}
		this.itemChangeing = true;
		if (changTyp == "ActorItem")
		{
			// If the receiving side is filtered, it switches to the item's category so the moved
			// item is visible.
			if (!this.warehouseItemToggle[0].isOn)
			{
				this.warehouseItemToggle[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))].isOn = true;
			}
			DateFile.instance.ChangeTwoActorItem(DateFile.instance.MianActorID(), -999, itemId, number, -1);
		}
		else
		{
			if (!this.actorItemToggle[0].isOn)
			{
				this.actorItemToggle[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))].isOn = true;
			}
			DateFile.instance.ChangeTwoActorItem(-999, DateFile.instance.MianActorID(), itemId, number, -1);
		}
		// Both sides are rebuilt with their current categories before the guard is released.
		this.UpdateActorItems(true, this.actorItemTyp);
		this.UpdateActorItems(false, this.warehouseItemTyp);
		this.itemChangeing = false;
	}
}
