/*
 * Shows a pop-up for received items. The public ShowGetItemWindow overloads fill one slot per item
 * through SetGetItem, then the private ShowGetItemWindow resets the panel, adds a mask through
 * YesOrNoWindow and slides the panel down from above the screen. CloseWindow shrinks and fades the
 * panel, and the CloseWindowDone coroutine hides it and removes the mask. CloseWindow runs either
 * from code or when Space is pressed. The slot arrays are parallel, so each must be at least as
 * long as itemBack.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GetItemWindow : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it is null until this component has awoken.
	/// </summary>
	public static GetItemWindow instance;

	public GameObject getItemWindow;

	public GameObject[] itemBack;

	public Image[] mianGetItemLight;

	public Image[] itemIcon;

	public Image[] itemNameBack;

	public Text[] itemNameText;

	public Text[] itemHpText;

	public Text[] getTypText;

	public GameObject[] toWarehouseTextBack;

	public Text[] toWarehouseText;

	/// <summary>
	/// True from the start of a close animation until CloseWindowDone ends, so further close
	/// requests in that span are ignored.
	/// </summary>
	private bool windowCloseing;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// Parks the panel at y 1200, the same height the show tween starts from.
		getItemWindow.transform.localPosition = new Vector3(0f, 1200f, 0f);
		getItemWindow.SetActive(false);
		for (int i = 0; i < toWarehouseText.Length; i++)
		{
			toWarehouseText[i].text = DateFile.instance.massageDate[807][3];
		}
	}

	/// <summary>
	/// Each int[] holds an item id at [0] and a count at [1]. Slots past itemId.Count are hidden,
	/// and items past itemBack.Length are not shown.
	/// </summary>
	public void ShowGetItemWindow(bool toWarehouse, List<int[]> itemId, int getTyp)
	{
		for (int i = 0; i < itemBack.Length; i++)
		{
			if (i < itemId.Count)
			{
				itemBack[i].SetActive(true);
				SetGetItem(i, itemId[i][0], getTyp, itemId[i][1]);
				toWarehouseTextBack[i].SetActive(toWarehouse);
			}
			else
			{
				itemBack[i].SetActive(false);
			}
		}
		ShowGetItemWindow();
	}

	/// <summary>
	/// Single-item form: only slot 0 is filled and every other slot is hidden.
	/// </summary>
	public void ShowGetItemWindow(bool toWarehouse, int itemId, int getTyp, int getSize)
	{
		for (int i = 0; i < itemBack.Length; i++)
		{
			if (i == 0)
			{
				itemBack[i].SetActive(true);
				SetGetItem(i, itemId, getTyp, getSize);
				toWarehouseTextBack[i].SetActive(toWarehouse);
			}
			else
			{
				itemBack[i].SetActive(false);
			}
		}
		ShowGetItemWindow();
	}

	/// <summary>
	/// If item field 2001 parses to 1, a cricket image is shown at 180x180; otherwise the sprite
	/// indexed by field 98 is shown at 100x100. Field 8 tints the light, the name back and the
	/// name. getTyp indexes the '|'-separated list in massageDate[301][2], so a value past its end
	/// throws.
	/// </summary>
	private void SetGetItem(int index, int itemId, int getTyp, int getSize)
	{
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 2001)) == 1)
		{
			itemIcon[index].rectTransform.sizeDelta = new Vector2(180f, 180f);
			itemIcon[index].sprite = DateFile.instance.GetCricketImage(itemId);
		}
		else
		{
			itemIcon[index].rectTransform.sizeDelta = new Vector2(100f, 100f);
			itemIcon[index].sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98))];
		}
		itemIcon[index].sprite = ((int.Parse(DateFile.instance.GetItemDate(itemId, 2001)) == 1) ? DateFile.instance.GetCricketImage(itemId) : GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98))]);
		itemIcon[index].name = "Item," + itemId;
		int num = int.Parse(DateFile.instance.GetItemDate(itemId, 8));
		mianGetItemLight[index].color = ActorMenu.instance.LevelColor(num);
		itemNameBack[index].color = ActorMenu.instance.LevelColor(num);
		itemNameText[index].color = ActorMenu.instance.LevelColor(num);
		itemNameText[index].text = DateFile.instance.GetItemDate(itemId, 0);
		getTypText[index].text = DateFile.instance.massageDate[301][2].Split('|')[getTyp];
		// Field 6 above zero shows a count such as "×3". Otherwise fields 901 and 902 show as
		// "a/b", with a coloured first number whose tag comes from Color3 and is closed by
		// "</color>".
		if (int.Parse(DateFile.instance.GetItemDate(itemId, 6)) > 0)
		{
			itemHpText[index].text = "×" + getSize;
		}
		else
		{
			int num2 = int.Parse(DateFile.instance.GetItemDate(itemId, 901));
			int num3 = int.Parse(DateFile.instance.GetItemDate(itemId, 902));
			itemHpText[index].text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(num2, num3), num2, num3);
		}
	}

	private void ShowGetItemWindow()
	{
		YesOrNoWindow.instance.ShwoWindowMask(getItemWindow.transform, true, 0.75f, 0.2f);
		// Alpha is reset to 1 at once because CloseWindow fades every graphic to 0, which would
		// leave the next show invisible.
		Component[] componentsInChildren = getItemWindow.GetComponentsInChildren<Component>();
		foreach (Component component in componentsInChildren)
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(1f, 0f, ignoreTimeScale: true);
			}
		}
		// Restores the scale that CloseWindow tweens down to zero.
		getItemWindow.transform.localScale = new Vector3(1f, 1f, 1f);
		getItemWindow.transform.localPosition = new Vector3(0f, 1200f, 0f);
		getItemWindow.SetActive(true);
		// Unscaled update lets the slide run even while the time scale is 0.
		getItemWindow.transform.DOLocalMoveY(0f, 0.3f).SetUpdate(isIndependentUpdate: true);
	}

	public void CloseWindow()
	{
		if (!windowCloseing)
		{
			windowCloseing = true;
			getItemWindow.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InOutBack).SetUpdate(isIndependentUpdate: true);
			Component[] componentsInChildren = getItemWindow.GetComponentsInChildren<Component>();
			foreach (Component component in componentsInChildren)
			{
				if (component is Graphic)
				{
					(component as Graphic).CrossFadeAlpha(0f, 0.2f, ignoreTimeScale: true);
				}
			}
			// The wait matches the 0.3 s scale tween, which is longer than the 0.2 s fade.
			StartCoroutine(CloseWindowDone(0.3f));
		}
	}

	private IEnumerator CloseWindowDone(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		windowCloseing = false;
		getItemWindow.SetActive(false);
		YesOrNoWindow.instance.ShwoWindowMask(getItemWindow.transform, false, 0.75f, 0.2f);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			CloseWindow();
		}
	}
}
