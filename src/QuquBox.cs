/*
 * Runs a cricket-box panel that reads and edits DateFile.instance.cricketBoxDate, where each slot
 * holds a cricket item id at [0], a box item id at [1] and a value at [2]. SetQuqu or SetQuquBox
 * records the slot and column, then ShowChooseItemWindow lists matching items from the main
 * actor's inventory. SetQuquBoxId or RemoveQuquBoxId then writes the column, swaps items with the
 * inventory, redraws the slot and the prestige total, and closes the picker. While the panel is
 * active, Update advances per-slot call timers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class QuquBox : MonoBehaviour
{
	public static QuquBox instance;

	public Image[] ququBoxImage;

	public Image[] ququImage;

	public Text[] ququNameText;

	public Text[] ququHpText;

	public Button[] setQuquButton;

	public GameObject ququBoxWindow;

	/// <summary>
	/// True only while the opening slide runs, blocking a second ShowQuquBox; OnComplete clears it,
	/// so it does not mean the panel is open.
	/// </summary>
	private bool ququBoxWindowOpen = false;

	public Image[] ququReBar;

	public Text allQuquPrestigeText;

	public Transform itemHolder;

	public GameObject itemWindow;

	public GameObject itemMask;

	public Button useItemButton;

	public Button removeItemButton;

	public GameObject itemCloseButton;

	/// <summary>
	/// Column of cricketBoxDate being edited (0 cricket, 1 box); it also picks the item filter in
	/// GetItem and the empty marker in RemoveQuquBoxId.
	/// </summary>
	private int chooseBoxTyp = 0;

	private int chooseBoxIndex = 0;

	public bool itemWindowIsShow;

	public QuquPlace[] ququCall;

	/// <summary>
	/// Allocated in SetQuquBoxDate with cricketBoxDate.Count entries; UpdateBattleQuquCall indexes
	/// it up to ququCall.Length, so it must be at least that long.
	/// </summary>
	private int[] ququCallTime;

	private const int maxCallSpeed = 600;

	public void ShowQuquBox()
	{
		if (!ququBoxWindowOpen)
		{
			ququBoxWindowOpen = true;
			ququBoxWindow.SetActive(value: true);
			SetQuquBoxDate();
			UpdateAllQuquPrestige();
			// The panel starts above the screen at y 1200 and slides to -20; independent update
			// keeps the tween running while timeScale is 0.
			ququBoxWindow.transform.localPosition = new Vector3(-20f, 1200f, 0f);
			ququBoxWindow.transform.DOLocalMoveY(-20f, 0.3f).SetUpdate(isIndependentUpdate: true).SetEase(Ease.OutSine)
				.OnComplete(delegate
				{
					ququBoxWindowOpen = false;
				});
		}
	}

	public void CloseQuquBox()
	{
		// The panel is deactivated only after the slide-out ends.
		ququBoxWindow.transform.DOLocalMoveY(1200f, 0.3f).SetUpdate(isIndependentUpdate: true).SetEase(Ease.OutSine)
			.OnComplete(delegate
			{
				ququBoxWindow.SetActive(value: false);
			});
	}

	private void SetQuquBoxDate()
	{
		ququCallTime = new int[DateFile.instance.cricketBoxDate.Count];
		for (int i = 0; i < DateFile.instance.cricketBoxDate.Count; i++)
		{
			// Random start between 0 and 299 so the slots do not call in unison.
			ququCallTime[i] = Random.Range(0, 300);
			UpdateQuquBoxDate(i);
		}
	}

	private void UpdateQuquBoxDate(int index)
	{
		int num = DateFile.instance.cricketBoxDate[index][0];
		int num2 = DateFile.instance.cricketBoxDate[index][1];
		// A negative box id means an empty box, and then no cricket can be set.
		setQuquButton[index].interactable = num2 >= 0;
		ququCall[index].gameObject.SetActive(num2 >= 0);
		ququImage[index].name = "Ququ," + num;
		ququBoxImage[index].name = "QuquBox," + num2;
		ququImage[index].sprite = ((num < 0) ? GetSprites.instance.cricketImage[36][0] : DateFile.instance.GetCricketImage(num));
		// Box ids map onto the sprite array by subtracting 70; box id 72 uses cricketBox[2].
		ququBoxImage[index].sprite = ((num2 < 0) ? GetSprites.instance.cricketBox[0] : GetSprites.instance.cricketBox[num2 - 70]);
		// Hidden by default and shown only in the partial case below.
		ququReBar[index].transform.parent.gameObject.SetActive(value: false);
		if (num < 0)
		{
			ququCall[index].gameObject.SetActive(value: false);
			return;
		}
		int num3 = int.Parse(DateFile.instance.GetItemDate(num, 901));
		int num4 = int.Parse(DateFile.instance.GetItemDate(num, 902));
		// The bar appears only when 0 < current < max. Its fill is [2] / 2, so 1 gives half a bar
		// and 2 a full one.
		if (num3 > 0 && num3 < num4)
		{
			ququReBar[index].transform.parent.gameObject.SetActive(value: true);
			ququReBar[index].fillAmount = (float)DateFile.instance.cricketBoxDate[index][2] / 2f;
		}
		ququCall[index].gameObject.SetActive(value: true);
		ququNameText[index].text = DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(num, 8)), DateFile.instance.GetItemDate(num, 0));
		ququHpText[index].text = $"{ActorMenu.instance.Color3(num3, num4)}{num3}</color>/{num4}";
	}

	public void SetQuqu(int index)
	{
		// Editing is allowed only when the home map part and place equal the main part and place;
		// otherwise a message from massageDate[1004] is shown.
		if (HomeSystem.instance.homeMapPartId != DateFile.instance.mianPartId || HomeSystem.instance.homeMapPlaceId != DateFile.instance.mianPlaceId)
		{
			YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[1004][0], DateFile.instance.massageDate[1004][2]);
			return;
		}
		chooseBoxTyp = 0;
		chooseBoxIndex = index;
		ShowChooseItemWindow();
	}

	public void SetQuquBox(int index)
	{
		if (HomeSystem.instance.homeMapPartId != DateFile.instance.mianPartId || HomeSystem.instance.homeMapPlaceId != DateFile.instance.mianPlaceId)
		{
			YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[1004][0], DateFile.instance.massageDate[1004][1]);
			return;
		}
		chooseBoxTyp = 1;
		chooseBoxIndex = index;
		ShowChooseItemWindow();
	}

	private void UpdateAllQuquPrestige()
	{
		// The message text is split at '|' into the text before and after the total, so it needs
		// at least one '|'.
		allQuquPrestigeText.text = $"{DateFile.instance.massageDate[649][2].Split('|')[0]}{GetAllQuquPrestige()}{DateFile.instance.massageDate[649][2].Split('|')[1]}";
	}

	public int GetAllQuquPrestige()
	{
		int num = 0;
		for (int i = 0; i < DateFile.instance.cricketBoxDate.Count; i++)
		{
			int num2 = DateFile.instance.cricketBoxDate[i][0];
			// Only positive ids count, so 0 and the negative empty markers are skipped.
			if (num2 > 0)
			{
				// The box's field 2005 adds a percentage with integer division; prestige 50 with
				// 2005 = 20 gives 50 * 120 / 100 = 60.
				num += DateFile.instance.GetQuquPrestige(num2) * (100 + int.Parse(DateFile.instance.GetItemDate(DateFile.instance.cricketBoxDate[i][1], 2005))) / 100;
			}
		}
		return num;
	}

	private void SetTweener()
	{
		// Builds one paused tween that is kept after it completes, so ShowChooseItemWindow and
		// CloseItemWindow can replay it forward and backward; Start runs this before either can be
		// used.
		Tweener t = itemWindow.GetComponent<RectTransform>().DOLocalMoveX(0f, 0.2f).SetEase(Ease.OutSine)
			.SetUpdate(isIndependentUpdate: true);
		t.SetAutoKill(autoKillOnCompletion: false);
		t.Pause();
	}

	private void ShowChooseItemWindow()
	{
		GetItem();
		itemCloseButton.SetActive(value: true);
		itemWindow.transform.DOPlayForward();
		Component[] componentsInChildren = itemWindow.GetComponentsInChildren<Component>();
		foreach (Component component in componentsInChildren)
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(1f, 0.2f, ignoreTimeScale: true);
			}
		}
		// Starts disabled here.
		useItemButton.interactable = false;
		// For a cricket, removal needs one present. For a box, it needs a box and no cricket, so a
		// box cannot be taken from under a cricket.
		removeItemButton.interactable = ((chooseBoxTyp != 0) ? (DateFile.instance.cricketBoxDate[chooseBoxIndex][1] >= 0 && DateFile.instance.cricketBoxDate[chooseBoxIndex][0] < 0) : (DateFile.instance.cricketBoxDate[chooseBoxIndex][0] >= 0));
		useItemButton.gameObject.SetActive(value: true);
		removeItemButton.gameObject.SetActive(value: true);
		itemMask.SetActive(value: true);
		itemWindowIsShow = true;
	}

	public void CloseItemWindow()
	{
		itemCloseButton.SetActive(value: false);
		itemWindow.transform.DOPlayBackwards();
		Component[] componentsInChildren = itemWindow.GetComponentsInChildren<Component>();
		foreach (Component component in componentsInChildren)
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(0f, 0.2f, ignoreTimeScale: true);
			}
		}
		useItemButton.gameObject.SetActive(value: false);
		removeItemButton.gameObject.SetActive(value: false);
		itemMask.SetActive(value: false);
		itemWindowIsShow = false;
	}

	private void GetItem()
	{
		// Destroy is deferred to the end of the frame, so walking children by index still visits
		// each old icon.
		RemoveItems();
		int num = DateFile.instance.MianActorID();
		System.Collections.Generic.List<int> itemSort = DateFile.instance.GetItemSort(new System.Collections.Generic.List<int>(ActorMenu.instance.GetActorItems(num).Keys));
		for (int i = 0; i < itemSort.Count; i++)
		{
			int num2 = itemSort[i];
			// Cricket mode lists items whose field 2001 is 1; box mode lists items whose field 5
			// is 33.
			if ((chooseBoxTyp == 0 && int.Parse(DateFile.instance.GetItemDate(num2, 2001)) == 1) || (chooseBoxTyp == 1 && int.Parse(DateFile.instance.GetItemDate(num2, 5)) == 33))
			{
				GameObject gameObject = Object.Instantiate(ActorMenu.instance.itemIconNoDrag, Vector3.zero, Quaternion.identity);
				gameObject.name = "Item," + num2;
				gameObject.transform.SetParent(itemHolder, worldPositionStays: false);
				gameObject.GetComponent<Toggle>().group = itemHolder.GetComponent<ToggleGroup>();
				Image component = gameObject.transform.Find("ItemBack").GetComponent<Image>();
				component.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(num2, 4))];
				component.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(num2, 8)));
				// Items with field 6 > 0 show a stack count; others show current/max from fields
				// 901/902.
				if (int.Parse(DateFile.instance.GetItemDate(num2, 6)) > 0)
				{
					gameObject.transform.Find("ItemNumberText").GetComponent<Text>().text = "×" + DateFile.instance.GetItemNumber(num, num2);
				}
				else
				{
					int num3 = int.Parse(DateFile.instance.GetItemDate(num2, 901));
					int num4 = int.Parse(DateFile.instance.GetItemDate(num2, 902));
					gameObject.transform.Find("ItemNumberText").GetComponent<Text>().text = $"{ActorMenu.instance.Color3(num3, num4)}{num3}</color>/{num4}";
				}
				GameObject gameObject2 = gameObject.transform.Find("ItemIcon").gameObject;
				gameObject2.name = "ItemIcon," + num2;
				gameObject2.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(num2, 98))];
			}
		}
	}

	private void RemoveItems()
	{
		for (int i = 0; i < itemHolder.childCount; i++)
		{
			Object.Destroy(itemHolder.GetChild(i).gameObject);
		}
	}

	public void SetQuquBoxId()
	{
		int choseItemId = ActorMenu.instance.choseItemId;
		// Any previous occupant goes back to the main actor before it is overwritten.
		if (DateFile.instance.cricketBoxDate[chooseBoxIndex][chooseBoxTyp] >= 0)
		{
			DateFile.instance.GetItem(DateFile.instance.MianActorID(), DateFile.instance.cricketBoxDate[chooseBoxIndex][chooseBoxTyp]);
		}
		DateFile.instance.cricketBoxDate[chooseBoxIndex][chooseBoxTyp] = choseItemId;
		DateFile.instance.LoseItem(DateFile.instance.MianActorID(), choseItemId);
		// Any change resets [2], which hides the bar on the next redraw.
		DateFile.instance.cricketBoxDate[chooseBoxIndex][2] = 0;
		UpdateQuquBoxDate(chooseBoxIndex);
		UpdateAllQuquPrestige();
		CloseItemWindow();
	}

	public void RemoveQuquBoxId()
	{
		// There is no occupancy check here; removeItemButton's interactable rule only allows this
		// when the column holds an item.
		DateFile.instance.GetItem(DateFile.instance.MianActorID(), DateFile.instance.cricketBoxDate[chooseBoxIndex][chooseBoxTyp]);
		// Writes -97 for a cricket and -96 for a box; both are negative, so every reader treats
		// the column as empty.
		DateFile.instance.cricketBoxDate[chooseBoxIndex][chooseBoxTyp] = -97 + chooseBoxTyp;
		DateFile.instance.cricketBoxDate[chooseBoxIndex][2] = 0;
		UpdateQuquBoxDate(chooseBoxIndex);
		UpdateAllQuquPrestige();
		CloseItemWindow();
	}

	private void UpdateBattleQuquCall()
	{
		for (int i = 0; i < ququCall.Length; i++)
		{
			int num = DateFile.instance.cricketBoxDate[i][0];
			// Only slots whose cricket has 901 above 0 advance.
			if (num > 0 && int.Parse(DateFile.instance.GetItemDate(num, 901)) > 0)
			{
				// Each frame adds 1 to 5. The limit is 600 + 100 × field 8, so field 8 = 3 needs
				// 900, about 300 frames at an average of 3.
				ququCallTime[i] += 1 + Random.Range(0, 5);
				if (ququCallTime[i] >= 600 + int.Parse(DateFile.instance.GetItemDate(num, 8)) * 100)
				{
					ququCallTime[i] = Random.Range(0, 300);
					ququCall[i].UpdateBattleQuquCall(num);
					ququCall[i].CallvolumeRest(0.6f, 0.6f);
				}
			}
		}
	}
    private void Awake()
    {
		instance = this;

	}
    // Start is called before the first frame update
    void Start()
    {
		// The tween must exist before the picker opens, and the panel starts hidden so the first
		// ShowQuquBox slides it in.
		SetTweener();
		ququBoxWindow.SetActive(false);
	}

    // Update is called once per frame
    void Update()
    {
        // Timers advance once per frame only while the panel is visible, so the call rate follows
        // the frame rate.
        if(ququBoxWindow.activeInHierarchy)
		{
			UpdateBattleQuquCall();


        }
    }
}
