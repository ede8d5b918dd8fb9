/*
 * Shows a popup for newly obtained actors, filling one slot per id with portrait, age, health,
 * name and other text from DateFile and ActorMenu, then sliding the panel down from above.
 * YesOrNoWindow shows a mask behind the panel on open and removes it once closing finishes.
 * Closing, from CloseWindow or the Space key, shrinks the panel and fades its graphics, and a
 * coroutine deactivates it after 0.3 seconds. The tweens run on unscaled time.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GetActorWindow : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so other code can reach this window without a reference.
	/// </summary>
	public static GetActorWindow instance;

	public GameObject getActorWindow;

	public ActorFace[] actorFace;

	public Text[] getTypText;

	public Image[] getTypBack;

	public GameObject[] actorBack;

	public Text[] actorAgeText;

	public Text[] actorHealthText;

	public Image[] actorHealthBar;

	public Text[] actorNameText;

	public Text[] actorGenderText;

	public Text[] actorCharmText;

	public Text[] actorGoodnessText;

	public Text[] actorSamsaraText;

	public GameObject[] getActorLightBack;

	public Image[] getActorLight;

	/// <summary>
	/// True from the start of a close until CloseWindowDone runs, so repeated calls don't stack
	/// tweens or coroutines.
	/// </summary>
	private bool windowCloseing;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// Parks the panel at the same off-screen point the slide-in starts from.
		getActorWindow.transform.localPosition = new Vector3(0f, 1200f, 0f);
		getActorWindow.SetActive(false);
	}

	public void ShowGetActorWindow(System.Collections.Generic.List<int> actorId, int getTyp)
	{
		YesOrNoWindow.instance.ShwoWindowMask(getActorWindow.transform, true, 0.75f, 0.2f);
		// Three parallel tables indexed by getTyp, so getTyp must be 0 to 4: label colour code,
		// label background level and light level. A light level of 1 hides the light and darkens
		// the portrait; getTyp 1 gives background level 9 but light level 1.
		int[] array = new int[5] { 20005, 20010, 20002, 20009, 20008 };
		int[] array2 = new int[5] { 4, 9, 1, 8, 6 };
		int[] array3 = new int[5] { 4, 1, 1, 8, 6 };
		// Slots past actorId.Count are hidden, and ids beyond the slot count are ignored.
		for (int i = 0; i < actorBack.Length; i++)
		{
			if (i < actorId.Count)
			{
				actorBack[i].SetActive(true);
				getTypBack[i].color = ActorMenu.instance.LevelColor(array2[getTyp]);
				getActorLightBack[i].SetActive(array3[getTyp] != 1);
				getActorLight[i].color = ActorMenu.instance.LevelColor(array3[getTyp]);
				actorFace[i].SetActorFace(actorId[i]);
				getTypText[i].text = DateFile.instance.SetColoer(array[getTyp], DateFile.instance.massageDate[7020][0].Split('|')[getTyp]);
				actorAgeText[i].text = DateFile.instance.ShowActorAge(actorId[i]);
				int num = ActorMenu.instance.MaxHealth(actorId[i]);
				// Clamping keeps text and bar within range: health 120 with max 100 shows 100 /
				// 100 and a full bar.
				int num2 = Mathf.Clamp(ActorMenu.instance.Health(actorId[i]), 0, num);
				actorHealthText[i].text = string.Format("{0}{1}</color> / {2}", ActorMenu.instance.Color3(num2, num), num2, num);
				actorHealthBar[i].fillAmount = Mathf.Clamp((float)num2 / (float)num, 0f, 1f);
				actorNameText[i].text = DateFile.instance.GetActorName(actorId[i]);
				actorGenderText[i].text = DateFile.instance.massageDate[7][0].Split('|')[int.Parse(DateFile.instance.GetActorDate(actorId[i], 14, false))];
				// First branch when field 11 is at most 14, second when field 8 is 1 and field 305
				// is 0, otherwise the row picked by field 14 minus one, indexed by field 15 / 100
				// clamped to 0–9, so 450 gives entry 4.
				actorCharmText[i].text = ((int.Parse(DateFile.instance.GetActorDate(actorId[i], 11, false)) <= 14) ? DateFile.instance.massageDate[25][5].Split('|')[0] : ((int.Parse(DateFile.instance.GetActorDate(actorId[i], 8, false)) == 1 && int.Parse(DateFile.instance.GetActorDate(actorId[i], 305, false)) == 0) ? DateFile.instance.massageDate[25][5].Split('|')[1] : DateFile.instance.massageDate[25][int.Parse(DateFile.instance.GetActorDate(actorId[i], 14, false)) - 1].Split('|')[Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(actorId[i], 15)) / 100, 0, 9)]));
				actorGoodnessText[i].text = DateFile.instance.massageDate[9][0].Split('|')[DateFile.instance.GetActorGoodness(actorId[i])];
				actorSamsaraText[i].text = DateFile.instance.GetLifeDateList(actorId[i], 801).Count.ToString();
				if (array3[getTyp] != 1)
				{
					continue;
				}
				// Each child Image of the portrait fades to black over 0.6 s after a 0.6 s delay.
				for (int j = 0; j < actorFace[i].transform.childCount; j++)
				{
					actorFace[i].transform.GetChild(j).GetComponent<Image>().DOColor(new Color(0f, 0f, 0f), 0.6f).SetDelay(0.6f)
						.SetUpdate(isIndependentUpdate: true);
				}
			}
			else
			{
				actorBack[i].SetActive(false);
			}
		}
		// Restores full alpha at once, inactive children included, undoing the fade from
		// CloseWindow.
		foreach (Graphic graphic in getActorWindow.GetComponentsInChildren<Graphic>(true))
		{
			graphic.CrossFadeAlpha(1f, 0f, ignoreTimeScale: true);
		}
		// Undoes the zero scale left by the previous close.
		getActorWindow.transform.localScale = new Vector3(1f, 1f, 1f);
		getActorWindow.transform.localPosition = new Vector3(0f, 1200f, 0f);
		getActorWindow.SetActive(true);
		getActorWindow.transform.DOLocalMoveY(0f, 0.3f).SetUpdate(isIndependentUpdate: true);
	}

	public void CloseWindow()
	{
		if (!windowCloseing)
		{
			windowCloseing = true;
			getActorWindow.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InOutBack).SetUpdate(isIndependentUpdate: true);
			Component[] componentsInChildren = getActorWindow.GetComponentsInChildren<Component>();
			foreach (Component component in componentsInChildren)
			{
				if (component is Graphic)
				{
					(component as Graphic).CrossFadeAlpha(0f, 0.2f, ignoreTimeScale: true);
				}
			}
			// Waits as long as the scale tween before hiding the panel.
			StartCoroutine(CloseWindowDone(0.3f));
		}
	}

	private IEnumerator CloseWindowDone(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		windowCloseing = false;
		getActorWindow.SetActive(false);
		YesOrNoWindow.instance.ShwoWindowMask(getActorWindow.transform, false, 0.75f, 0.2f);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			CloseWindow();
		}
	}
}
