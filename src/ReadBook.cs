/*
 * Runs a timed book-reading minigame for the main actor. SetReadBookWindow works out the actor
 * value and the same-level flag. StartReadBook and ShowReadBookWindow then play the intro fades,
 * reset the per-session state and slide the window in. While the timer runs, InvokeRepeating calls
 * ChangeReadTime every 0.3 s, which calls UpdateRead. UpdateRead rolls against GetReadObbs and
 * feeds ChangeReadLevel; reaching 100% pays out the page through GetReadBooty and advances through
 * ChangePage. UseIntPower spends the canUseInt budget to put effects on the current page.
 * CloseReadBookWindow ends the session when patience runs out or the last page is passed, then
 * refreshes the HomeSystem windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ReadBook : MonoBehaviour
{
	/// <summary>
	/// Singleton reference, set in Awake.
	/// </summary>
	public static ReadBook instance;

	public RectTransform readBookWindow;

	public Text[] getExpName;

	public Image[] startReadImage;

	public Image[] endReadImage;

	public GameObject closeButton;

	public Text haveSameLevelText;

	public Text bookNameText;

	public GameObject getSkillWindow;

	public Text getSkillNameText;

	public Text PatienceText;

	public Text[] pageNameText;

	public Image[] pageIcon;

	public Text[] readedPageText;

	public Transform[] pageStateHolder;

	public Text bookTypText;

	public Text actorIntText;

	public ActorFace actorFace;

	public Text getExpText;

	public Text getFlevelText;

	public Text readLevelText;

	public Transform readOKBack;

	public Image readOKBar;

	private const int maxReadPageTime = 25;

	public GameObject getIntIcon;

	public Transform getIntIconHolder;

	public Transform getIntIconToHolder;

	public GameObject timePase;

	public GameObject readEyeTweener;

	/// <summary>
	/// Actor value read in SetReadBookWindow and passed to HomeSystem.GetNeedInt, which scales
	/// every effect cost.
	/// </summary>
	private int actorValue;

	/// <summary>
	/// True when the actor already has another gongfa with matching gongFaDate fields 1 and 2 at
	/// FLevel 10 or more; it raises both the per-tick chance and the per-success gain in
	/// GetReadObbs.
	/// </summary>
	private bool haveSameLevel;

	public Button[] intPowerButton;

	public Text[] intPowerIntText;

	/// <summary>
	/// Ten entries, one per page, each holding six ints. Slots 0 to 2 hold the readBookDate ids of
	/// the effects placed on that page, with 0 meaning empty. Slot 4 holds the experience earned
	/// and slot 5 becomes 1 when the page was newly learned this session. GetP sums one slot across
	/// all pages.
	/// </summary>
	private List<int[]> pageState;

	/// <summary>
	/// Re-entry guard: set on the first close request and cleared at the very end of CloseReadBook,
	/// so a second request during the close animation does nothing.
	/// </summary>
	private bool closeBookWindow;

	public bool startRead;

	private readonly int tipsX = -730;

	private readonly int tipsY = -310;

	/// <summary>
	/// Timer ticks spent on the current page. ChangePage resets it, and so do effects whose field 7
	/// is positive. Past 25 ticks, each further tick costs one patience.
	/// </summary>
	private int readPageTime;

	/// <summary>
	/// Base percent chance per tick, reset to 150 in ShowReadBookWindow. Each effect used compounds
	/// it by its field 3 percent.
	/// </summary>
	private int baseReadObbs = 150;

	/// <summary>
	/// Progress on the current page, from 0 to 100. At 100 the page pays out and the book moves to
	/// the next page.
	/// </summary>
	private int readLevel;

	public bool readTimeGo;

	/// <summary>
	/// Countdown in frames before the timer starts by itself, decremented in Update. While it is
	/// above zero, ChangeReadTime skips UpdateRead.
	/// </summary>
	private int readTimeStart;

	/// <summary>
	/// Current page, from 0 to 9, which indexes pageState, pageStateHolder and the stored book-page
	/// arrays.
	/// </summary>
	private int readPageIndex;

	/// <summary>
	/// Upper bound of the spendable budget, taken from BaseAttr(actor, 4, 0). canUseInt starts each
	/// session at half of it.
	/// </summary>
	private int canUseMaxInt;

	private int canUseInt;

	/// <summary>
	/// Starting patience for the session, from GetMaxPatience. The current value is patience, and
	/// reaching 0 closes the window.
	/// </summary>
	private int maxPatience;

	private int patience;

	/// <summary>
	/// Places the window 1200 units above its rest position and builds one paused tween that is not
	/// killed on completion. ShowReadBookWindow plays it forward and CloseReadBook plays the same
	/// tween backward. Independent update lets it run regardless of the time scale.
	/// </summary>
	private void SetTween()
	{
		readBookWindow.transform.localPosition = new Vector3(0f, 1200f, 0f);
		readBookWindow.GetComponent<RectTransform>().DOLocalMoveY(0f, 0.5f).SetUpdate(isIndependentUpdate: true)
			.SetEase(Ease.OutBack)
			.SetAutoKill(autoKillOnCompletion: false)
			.Pause();
	}

	/// <summary>
	/// Entry point for a session. It blocks Esc until ShowReadBookWindow or CloseReadBook releases
	/// it, and spends 10 units through ChangeTime.
	/// </summary>
	public void SetReadBookWindow()
	{
		EscKeyboardHandler.stopEscKey = true;
		int num = 10;
		int num2 = DateFile.instance.MianActorID();
		// Item field 32 of the book is the id of the skill or gongfa it teaches. Later methods
		// re-read it the same way.
		int num3 = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
		UIDate.instance.ChangeTime(changeTrun: false, num);
		haveSameLevel = false;
		int num4 = 0;
		// The actor value key is a base plus a type index. With a type index of 3 it is 504 for
		// the non-17 branch, or 604 when studySkillTyp is 17.
		int num5 = 501;
		if (HomeSystem.instance.studySkillTyp == 17)
		{
			num5 = 601;
			num4 = int.Parse(DateFile.instance.gongFaDate[num3][1]);
			int xv = int.Parse(DateFile.instance.gongFaDate[num3][2]);
			// Looks for a different gongfa of the same type and grade that the actor already has
			// at FLevel 10 or more. The first match sets the flag and ends the search.
			foreach (int key in DateFile.instance.gongFaBookPages.Keys)
			{
				if (key != num3 && int.Parse(DateFile.instance.gongFaDate[key][1]) == num4 && int.Parse(DateFile.instance.gongFaDate[key][2]) == xv && 
					DateFile.instance.GetGongFaFLevel(num2, key) >= 10)
				{
					haveSameLevel = true;
					break;
				}
			}
		}
		else
		{
			num4 = int.Parse(DateFile.instance.skillDate[num3][3]);
		}
		actorValue = DateFile.instance.GetActorValue(num2, num5 + num4);
		haveSameLevelText.gameObject.SetActive(haveSameLevel);
		// The 0.3 s delay runs before the intro images start.
		StartCoroutine(StartReadBook(0.3f));
	}

	/// <summary>
	/// Fades images 0 and 1 in over the first second, then crossfades 1 out and 2 in over the next.
	/// ShowReadBookWindow is scheduled to fire at the 2 s mark, when that crossfade ends.
	/// </summary>
	private IEnumerator StartReadBook(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		startReadImage[0].color = new Color(1f, 1f, 1f, 0f);
		startReadImage[1].color = new Color(1f, 1f, 1f, 0f);
		startReadImage[2].color = new Color(1f, 1f, 1f, 0f);
		startReadImage[0].gameObject.SetActive(value: true);
		startReadImage[0].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true);
		startReadImage[1].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true);
		startReadImage[1].DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetDelay(1f).SetUpdate(isIndependentUpdate: true);
		startReadImage[2].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetDelay(1f).SetUpdate(isIndependentUpdate: true);
		StartCoroutine(ShowReadBookWindow(2f));
		if (DateFile.instance.teachingOpening != 0)
		{
			Teaching.instance.RemoveTeachingWindow(4);
		}
	}

	/// <summary>
	/// endToBattle is passed through so CloseReadBook can call TrunChangeBattle once the exit
	/// animation finishes.
	/// </summary>
	public void CloseReadBookWindow(bool endToBattle = false)
	{
		if (!closeBookWindow)
		{
			closeBookWindow = true;
			EscKeyboardHandler.stopEscKey = true;
			closeButton.SetActive(value: false);
			StartCoroutine(CloseReadBook(0.3f, endToBattle));
		}
	}

	/// <summary>
	/// Order matters here: the timer stops first so UpdateRead cannot fire during the 4 s exit
	/// animation. The Esc lock and the guard are released only after the HomeSystem windows are
	/// refreshed.
	/// </summary>
	private IEnumerator CloseReadBook(float waitTime, bool endToBattle)
	{
		yield return new WaitForSeconds(waitTime);
		startRead = false;
		if (readTimeGo)
		{
			ReadTimeSwitch();
		}
		DateFile.instance.readPower = false;
		TipsWindow.instance.showTipsTime = -100;
		// Book durability: when item field 901 is above 1 the book loses one hp. Otherwise, when
		// field 903 is positive, the item is removed and readBookId is cleared.
		if (int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 901)) > 1)
		{
			DateFile.instance.ChangeItemHp(DateFile.instance.MianActorID(), HomeSystem.instance.readBookId, -1);
		}
		else if (int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 903)) > 0)
		{
			DateFile.instance.LoseItem(DateFile.instance.MianActorID(), HomeSystem.instance.readBookId, 1);
			HomeSystem.instance.readBookId = 0;
		}
		// The end fade mirrors the intro. After 2 s the window tween plays backward, and images 0
		// and 2 fade out over the last half second.
		endReadImage[0].color = new Color(1f, 1f, 1f, 0f);
		endReadImage[1].color = new Color(1f, 1f, 1f, 0f);
		endReadImage[2].color = new Color(1f, 1f, 1f, 0f);
		endReadImage[0].gameObject.SetActive(value: true);
		endReadImage[0].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true);
		endReadImage[1].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true);
		endReadImage[1].DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetDelay(1f).SetUpdate(isIndependentUpdate: true);
		endReadImage[2].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetDelay(1f).SetUpdate(isIndependentUpdate: true);
		yield return new WaitForSeconds(2f);
		readBookWindow.DOPlayBackwards();
		endReadImage[0].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(1.5f).SetUpdate(isIndependentUpdate: true);
		endReadImage[2].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(1.5f).SetUpdate(isIndependentUpdate: true);
		yield return new WaitForSeconds(2f);
		if (endToBattle)
		{
			UIDate.instance.TrunChangeBattle();
		}
		// In teaching mode the book is worn and cleared, event 13308 is queued, the study windows
		// close, and teachingOpening moves on to 401.
		if (DateFile.instance.teachingOpening != 0)
		{
			DateFile.instance.ChangeItemHp(DateFile.instance.MianActorID(), HomeSystem.instance.readBookId, -1);
			HomeSystem.instance.readBookId = 0;
			DateFile.instance.SetEvent(new int[3] { 0, -1, 13308 });
			HomeSystem.instance.CloseStudyWindow();
			HomeSystem.instance.CloseBuildingWindow();
		}
		if (DateFile.instance.teachingOpening != 0)
		{
			DateFile.instance.teachingOpening = 401;
			Teaching.instance.RemoveTeachingWindow(5);
		}
		HomeSystem.instance.UpdateReadBookWindow();
		HomeSystem.instance.UpdateStudySkillWindow();
		HomeSystem.instance.UpdateLevelUPSkillWindow();
		endReadImage[0].gameObject.SetActive(value: false);
		EscKeyboardHandler.stopEscKey = false;
		closeBookWindow = false;
	}

	/// <summary>
	/// Only opens confirmation dialog 510, with text split on '|' from massageDate[7010][2]. It
	/// closes nothing by itself.
	/// </summary>
	public void CloseReadBookWindowButton()
	{
		YesOrNoWindow.instance.SetYesOrNoWindow(510, DateFile.instance.massageDate[7010][2].Split('|')[0], DateFile.instance.massageDate[7010][2].Split('|')[1]);
	}

	/// <summary>
	/// One timer tick. After the increment, readPageTime is at least 1 unless it was negative
	/// before.
	/// </summary>
	private void UpdateRead()
	{
		readPageTime++;
		if (readPageTime <= 0)
		{
			return;
		}
		int num = GetReadObbs(getSpeed: false);
		// Overtime: each tick past 25 shows a tip and costs one patience. In teaching mode, a
		// nonzero chance with 11 or fewer patience left becomes a guaranteed success. If patience
		// hit 0, ChangePatience has already started the close, so the tick stops.
		if (readPageTime > 25)
		{
			TipsWindow.instance.SetTips(0, new string[1] { DateFile.instance.readBookDate[104][98] }, 60, tipsX, tipsY, 400, 100);
			ChangePatience(-1);
			if (DateFile.instance.teachingOpening != 0 && num != 0 && patience <= 11)
			{
				num = 100;
			}
			if (patience <= 0)
			{
				return;
			}
		}
		if (num <= 0)
		{
			TipsWindow.instance.SetTips(0, new string[1] { DateFile.instance.readBookDate[103][98] }, 60, tipsX, tipsY, 400, 100);
		}
		// Random.Range(0, 100) is 0 to 99, so a chance of 30 succeeds 30% of the time and any
		// chance of 100 or more always succeeds. A page restored at 100% or more also forces the
		// call, which pays it out and advances.
		if (UnityEngine.Random.Range(0, 100) < num || readLevel >= 100)
		{
			ChangeReadLevel(GetReadObbs(getSpeed: true));
		}
		else
		{
			readLevelText.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
				.SetEase(Ease.OutBack);
			readLevelText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
				.SetEase(Ease.OutBack);
		}
	}

	/// <summary>
	/// A change of 0 only pulses the label.
	/// </summary>
	private void ChangeReadLevel(int change)
	{
		if (change == 0)
		{
			readLevelText.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
				.SetEase(Ease.OutBack);
			readLevelText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
				.SetEase(Ease.OutBack);
			return;
		}
		// num is the gain actually applied, capped at what remains. From 90 with a change of 25,
		// num is 10 and readLevel becomes 100. From 100 or more, num is 0, so no budget icon is
		// spawned.
		int num = ((readLevel >= 100) ? 0 : Mathf.Min(change, 100 - readLevel));
		readLevel = Mathf.Clamp(readLevel + change, 0, 100);
		if (num != 0)
		{
			StartCoroutine(MakeGetIntIcon(0.1f, num));
		}
		readOKBar.DOFillAmount((float)readLevel / 100f, 0.3f).SetUpdate(isIndependentUpdate: true);
		readLevelText.text = readLevel + "%";
		readLevelText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
			.SetEase(Ease.OutBack);
		readLevelText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
			.SetEase(Ease.OutBack);
		// GetReadBooty must run before ChangePage, because it reads readPageIndex and the current
		// page's effect slots.
		if (readLevel >= 100)
		{
			GetReadBooty();
			ChangePage(1);
		}
	}

	/// <summary>
	/// Converts page progress into spendable budget at one fifth, with at least 1: a change of 10
	/// gives 2 and a change of 3 gives 1.
	/// </summary>
	private IEnumerator MakeGetIntIcon(float waitTime, int change)
	{
		int getInt = Mathf.Max(change / 5, 1);
		yield return new WaitForSeconds(waitTime);
		GameObject icon = UnityEngine.Object.Instantiate(getIntIcon, Vector3.zero, Quaternion.identity);
		Text getIntText = icon.transform.Find("GetIntText").GetComponent<Text>();
		getIntText.text = "+" + getInt;
		// The icon is first parented with local placement, so it appears at getIntIconHolder's
		// origin. It is then reparented keeping its world position, so the later DOLocalMove to
		// zero flies it to getIntIconToHolder.
		icon.transform.SetParent(getIntIconHolder, worldPositionStays: false);
		icon.transform.SetParent(getIntIconToHolder, worldPositionStays: true);
		icon.transform.localScale = new Vector3(0f, 0f, 1f);
		icon.GetComponent<RectTransform>().DOScale(new Vector3(2f, 2f, 1f), 0.1f).SetEase(Ease.OutBack);
		icon.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(0.5f);
		icon.transform.DOLocalMove(new Vector3(0f, 0f, 0f), 0.5f).SetEase(Ease.InBack);
		yield return new WaitForSeconds(0.5f);
		// The budget is credited only after the flight finishes, one second after the coroutine
		// starts.
		UpdateCanUseInt(getInt);
		actorIntText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
			.SetEase(Ease.OutBack);
		actorIntText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
			.SetEase(Ease.OutBack);
		Component[] componentsInChildren = icon.GetComponentsInChildren<Component>();
		foreach (Component component in componentsInChildren)
		{
			if (component is Graphic)
			{
				(component as Graphic).CrossFadeAlpha(0f, 0.5f, ignoreTimeScale: false);
			}
		}
		// The destroy delay matches the 0.5 s alpha fade of every Graphic on the icon.
		UnityEngine.Object.Destroy(icon, 0.5f);
	}

	/// <summary>
	/// Patience never goes below 0. Values under 10 are drawn with colour 20010, and reaching 0
	/// closes the session.
	/// </summary>
	private void ChangePatience(int change)
	{
		if (change != 0)
		{
			patience = Mathf.Max(0, patience + change);
			PatienceText.text = ((patience >= 10) ? patience.ToString() : DateFile.instance.SetColoer(20010, patience.ToString()));
			PatienceText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
				.SetEase(Ease.OutBack);
			PatienceText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
				.SetEase(Ease.OutBack);
			if (patience <= 0)
			{
				CloseReadBookWindow();
			}
		}
	}

	/// <summary>
	/// Any nonzero change resets progress and the overtime counter. The index is clamped to 0 to
	/// 10, so ChangePage(-99) lands on page 0.
	/// </summary>
	private void ChangePage(int change)
	{
		if (change != 0)
		{
			readLevel = 0;
			readPageTime = 0;
			readPageIndex = Mathf.Clamp(readPageIndex + change, 0, 10);
			// Moving past page 9 ends the book. The index is put back to 9 so that later array
			// reads stay in range while the close runs.
			if (readPageIndex >= 10)
			{
				readPageIndex = 9;
				CloseReadBookWindow();
				return;
			}
			int id = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
			if (HomeSystem.instance.studySkillTyp == 17)
			{
				if (DateFile.instance.gongFaBookPages.ContainsKey(id))
				{
					// A negative stored value is saved partial progress and is restored as a
					// percent: -40 resumes the page at 40%.
					int num = DateFile.instance.gongFaBookPages[id][readPageIndex];
					if (num < 0)
					{
						readLevel = Mathf.Abs(num);
					}
				}
			}
			else if (DateFile.instance.skillBookPages.ContainsKey(id))
			{
				int num2 = DateFile.instance.skillBookPages[id][readPageIndex];
				if (num2 < 0)
				{
					readLevel = Mathf.Abs(num2);
				}
			}
			// The marker's x position is -630 + 140 × page, so page 3 is at -210. The bar and the
			// label update only after the marker arrives.
			readOKBack.DOLocalMoveX(-630 + readPageIndex * 140, 0.2f).SetUpdate(isIndependentUpdate: true).OnComplete(delegate
			{
				readOKBar.DOFillAmount((float)readLevel / 100f, 0.2f).SetUpdate(isIndependentUpdate: true);
				readLevelText.text = readLevel + "%";
			});
		}
	}

	/// <summary>
	/// Pays out the page just completed.
	/// </summary>
	private void GetReadBooty()
	{
		int num = DateFile.instance.MianActorID();
		// Percent multiplier: 100 plus readBookDate field 6 of each of the three slots. An empty
		// slot reads readBookDate[0].
		int value = 100;
		for (int i = 0; i < 3; i++)
		{
			int num2 = pageState[readPageIndex][i];
			value += int.Parse(DateFile.instance.readBookDate[num2][6]);
		}
		int num3 = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
		// Experience is item field 34 scaled by that multiplier. For example, 200 with a +50 total
		// gives 200 × 150 / 100 = 300.
		int num4 = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 34)) * value / 100;
		int[] bookPage = DateFile.instance.GetBookPage(HomeSystem.instance.readBookId);
		if (HomeSystem.instance.studySkillTyp == 17)
		{
			if (!DateFile.instance.gongFaBookPages.ContainsKey(num3))
			{
				DateFile.instance.gongFaBookPages.Add(num3, new int[10]);
			}
			int num5 = DateFile.instance.gongFaBookPages[num3][readPageIndex];
			// A stored value other than 1 and above -100 means this page has not yet been learned.
			// Only then are the skill, mianqi and score awards granted and the page marked learned
			// in both pageState and the stored book pages.
			if (num5 != 1 && num5 > -100)
			{
				int num6 = int.Parse(DateFile.instance.gongFaDate[num3][2]);
				int num7 = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 35));
				if (!DateFile.instance.actorGongFas[num].ContainsKey(num3))
				{
					getSkillWindow.SetActive(value: true);
					getSkillNameText.text = DateFile.instance.massageDate[7010][3] + WindowManage.instance.Mut() + DateFile.instance.gongFaDate[num3][0];
					getSkillNameText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
					getSkillNameText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
				}
				// Item field 35 is passed on to ChangeActorGongFa. When it is nonzero, mianqi also
				// changes by 50 × the gongfa grade.
				DateFile.instance.ChangeActorGongFa(num, num3, 0, 0, num7, readOut: true);
				if (num7 != 0)
				{
					ActorMenu.instance.ChangeMianQi(num, 50 * num6, 5);
					TipsWindow.instance.SetTips(0, new string[1] { DateFile.instance.readBookDate[105][98] }, 180, tipsX, tipsY, 400, 100);
				}
				else
				{
					TipsWindow.instance.SetTips(0, new string[1] { DateFile.instance.readBookDate[102][98] }, 180, tipsX, tipsY, 400, 100);
				}
				pageState[readPageIndex][5] = 1;
				DateFile.instance.gongFaBookPages[num3][readPageIndex] = 1;
				getFlevelText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
					getFlevelText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
				DateFile.instance.AddActorScore(303, num6 * 100);
				if (DateFile.instance.GetGongFaLevel(num, num3)[0] >= 100 && DateFile.instance.GetGongFaFLevel(num, num3) >= 10)
				{
					DateFile.instance.AddActorScore(304, num6 * 100);
				}
				if (bookPage[readPageIndex] == 0)
				{
					DateFile.instance.AddActorScore(305, num6 * 100);
				}
			}
			else
			{
				// A page learned before still gives experience, but only a tenth: 300 becomes 30.
				num4 = num4 * 10 / 100;
				TipsWindow.instance.SetTips(0, new string[1] { DateFile.instance.readBookDate[102][98] }, 180, tipsX, tipsY, 400, 100);
			}
			DateFile.instance.gongFaExperienceP += num4;
		}
		else
		{
			// The non-gongfa branch grants the skill through ChangeMianSkill when the actor lacks
			// it. It uses score ids 203 to 205 instead of 303 to 305.
			if (!DateFile.instance.skillBookPages.ContainsKey(num3))
			{
				DateFile.instance.skillBookPages.Add(num3, new int[10]);
			}
			int num8 = DateFile.instance.skillBookPages[num3][readPageIndex];
			if (num8 != 1 && num8 > -100)
			{
				int num9 = int.Parse(DateFile.instance.skillDate[num3][2]);
				if (!DateFile.instance.actorSkills.ContainsKey(num3))
				{
					DateFile.instance.ChangeMianSkill(num3, 0, 0, isOut: true);
					getSkillWindow.SetActive(value: true);
					getSkillNameText.text = DateFile.instance.massageDate[7010][3] + WindowManage.instance.Mut() + DateFile.instance.skillDate[num3][0];
					getSkillNameText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
					getSkillNameText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
				}
				pageState[readPageIndex][5] = 1;
				DateFile.instance.skillBookPages[num3][readPageIndex] = 1;
				getFlevelText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
					getFlevelText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
				DateFile.instance.AddActorScore(203, num9 * 100);
				if (DateFile.instance.GetSkillLevel(num3) >= 100 && DateFile.instance.GetSkillFLevel(num3) >= 10)
				{
					DateFile.instance.AddActorScore(204, num9 * 100);
				}
				if (bookPage[readPageIndex] == 0)
				{
					DateFile.instance.AddActorScore(205, num9 * 100);
				}
			}
			else
			{
				num4 = num4 * 10 / 100;
			}
			TipsWindow.instance.SetTips(0, new string[1] { DateFile.instance.readBookDate[102][98] }, 180, tipsX, tipsY, 400, 100);
			// Both branches add the page's experience to gongFaExperienceP.
			DateFile.instance.gongFaExperienceP += num4;
		}
		// Slot 4 accumulates per-page experience for the "+N" total shown by UpdateGetP.
		pageState[readPageIndex][4] += num4;
		getExpText.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
					getExpText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
		UpdatePageText();
		UpdateGetP();
	}

	/// <summary>
	/// Returns one of two values. With getSpeed set, it gives the readLevel gain per success.
	/// Without it, it gives the percent chance per tick. In teaching mode, pages from index 3 on
	/// return 0.
	/// </summary>
	private int GetReadObbs(bool getSpeed)
	{
		if (DateFile.instance.teachingOpening != 0 && readPageIndex >= 3)
		{
			return 0;
		}
		bool flag = HomeSystem.instance.studySkillTyp == 17;
		int key = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
		int num = ((!flag) ? 0 : int.Parse(DateFile.instance.gongFaDate[key][3]));
		// Stored page states for the book, or ten zeros when the book has no entry yet.
		int[] array = ((!flag) ? (DateFile.instance.skillBookPages.ContainsKey(key) ? DateFile.instance.skillBookPages[key] : new int[10]) : (DateFile.instance.gongFaBookPages.ContainsKey(key) ? DateFile.instance.gongFaBookPages[key] : new int[10]));
		int[] bookPage = DateFile.instance.GetBookPage(HomeSystem.instance.readBookId);
		if (getSpeed)
		{
			// The gain is 50 on an already learned page. Otherwise it is 10, or 20 with
			// haveSameLevel, and 5 when the book page is 0. It is then scaled by the sum of the
			// slots' field 4 percents, for example 10 with +50 gives 15, and it is never below 1.
			int num2 = 50;
			if (array[readPageIndex] != 1 && array[readPageIndex] > -100)
			{
				num2 = (haveSameLevel ? 20 : 10);
				if (bookPage[readPageIndex] == 0)
				{
					num2 = 5;
				}
			}
			int num3 = 0;
			for (int i = 0; i < 3; i++)
			{
				int num4 = pageState[readPageIndex][i];
				num3 += int.Parse(DateFile.instance.readBookDate[num4][4]);
			}
			num2 += num2 * num3 / 100;
			return Mathf.Max(1, num2);
		}
		// The base chance on an unlearned page is baseReadObbs with haveSameLevel. Without it, the
		// base is a fifth, 30 when baseReadObbs is 150, and a thirtieth, 5, when the book page is
		// 0.
		int num5 = baseReadObbs;
		if (array[readPageIndex] != 1 && array[readPageIndex] > -100)
		{
			num5 = (haveSameLevel ? baseReadObbs : (baseReadObbs / 5));
			if (bookPage[readPageIndex] == 0)
			{
				num5 = baseReadObbs / 30;
			}
		}
		int num6 = 0;
		// num is gongFaDate field 3 and is always 0 for skills. Its GetGangPartValue unlocks
		// bonuses in steps. At 400 or more, a page of value 0 doubles the base. At 600 and at 800,
		// +25% each. At 500 or more, a per-num rule keyed on item field 35, actor goodness, actor
		// fields 14 and 17, or the page index applies.
		if (num > 0)
		{
			int gangPartValue = DateFile.instance.GetGangPartValue(num);
			if (gangPartValue >= 400 && bookPage[readPageIndex] == 0)
			{
				num5 *= 2;
			}
			if (gangPartValue >= 600)
			{
				num6 += 25;
			}
			if (gangPartValue >= 800)
			{
				num6 += 25;
			}
			if (gangPartValue >= 500)
			{
				int num7 = DateFile.instance.MianActorID();
				int actorGoodness = DateFile.instance.GetActorGoodness(num7);
				switch (num)
				{
				case 2:
					num6 = ((int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 35)) == 0) ? (num6 + 100) : (num6 - 50));
					break;
				case 13:
					num6 = ((int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 35)) == 1) ? (num6 + 100) : (num6 - 50));
					break;
				case 5:
					num6 = ((actorGoodness == 1 || actorGoodness == 2) ? (num6 + 100) : ((actorGoodness == 3 || actorGoodness == 4) ? (num6 - 50) : num6));
					break;
				case 15:
					num6 = ((actorGoodness == 3 || actorGoodness == 4) ? (num6 + 100) : ((actorGoodness == 1 || actorGoodness == 2) ? (num6 - 50) : num6));
					break;
				case 6:
					num6 -= 50;
					break;
				case 7:
					num6 += 100;
					break;
				case 8:
					num6 = ((int.Parse(DateFile.instance.GetActorDate(num7, 14)) == 1 && int.Parse(DateFile.instance.GetActorDate(num7, 17)) == 0) ? (num6 - 50) : (num6 + 100));
					break;
				case 11:
					num6 = ((int.Parse(DateFile.instance.GetActorDate(num7, 14)) == 2 && int.Parse(DateFile.instance.GetActorDate(num7, 17)) == 0) ? (num6 - 50) : (num6 + 100));
					break;
				case 10:
					// With num 10 the bonus rises with the page: page 0 gives -50 and page 9 gives
					// +85. With num 14, below, it falls from +100 to -35.
					num6 += readPageIndex * 15 - 50;
					break;
				case 14:
					num6 += 100 - readPageIndex * 15;
					break;
				}
			}
		}
		for (int j = 0; j < 3; j++)
		{
			int num8 = pageState[readPageIndex][j];
			int num9 = int.Parse(DateFile.instance.readBookDate[num8][2]);
			// Slot field 2 adds a percent. Values above 100 are rolled uniformly between 50 and
			// the value inclusive.
			num6 += ((num9 > 100) ? UnityEngine.Random.Range(50, num9 + 1) : num9);
			// A positive field 8 adds that percent once for every page of the book already
			// learned.
			if (int.Parse(DateFile.instance.readBookDate[num8][8]) > 0)
			{
				for (int k = 0; k < array.Length; k++)
				{
					if (array[k] == 1 || array[k] <= -100)
					{
						num6 += int.Parse(DateFile.instance.readBookDate[num8][8]);
					}
				}
			}
		}
		// Applies the summed percent to the base: 30 with +50 gives 45. A total below -100 makes
		// the chance negative, which UpdateRead treats as a fail tip and a miss.
		num5 += num5 * num6 / 100;
		return num5;
	}

	/// <summary>
	/// Toggles the read timer and also ends any start countdown. Pausing stops the eye tween and
	/// the repeating ChangeReadTime. Starting schedules ChangeReadTime after 1 s and then every 0.3
	/// s.
	/// </summary>
	public void ReadTimeSwitch()
	{
		readTimeStart = 0;
		if (readTimeGo)
		{
			readEyeTweener.GetComponent<DOTweenAnimation>().DOPause();
			timePase.GetComponent<Image>().sprite = GetSprites.instance.timePaseSprite[0];
			CancelInvoke("ChangeReadTime");
			readTimeGo = false;
			return;
		}
		readEyeTweener.GetComponent<DOTweenAnimation>().DOPlay();
		timePase.GetComponent<Image>().sprite = GetSprites.instance.timePaseSprite[1];
		InvokeRepeating("ChangeReadTime", 1f, 0.3f);
		readTimeGo = true;
		if (DateFile.instance.teachingOpening != 0)
		{
			Teaching.instance.RemoveTeachingWindow(6);
		}
	}

	/// <summary>
	/// Forces the paused state whether or not the timer is running, without the teaching-window
	/// step that ReadTimeSwitch performs on start.
	/// </summary>
	public void TeachingTimeSwitch()
	{
		readTimeGo = false;
		readTimeStart = 0;
		readEyeTweener.GetComponent<DOTweenAnimation>().DOPause();
		timePase.GetComponent<Image>().sprite = GetSprites.instance.timePaseSprite[0];
		CancelInvoke("ChangeReadTime");
	}

	/// <summary>
	/// Ticks are skipped during the start countdown, once patience is gone, and while a yes/no
	/// dialog is shown, so an open confirmation pauses reading.
	/// </summary>
	private void ChangeReadTime()
	{
		if (readTimeStart <= 0 && patience > 0 && !YesOrNoWindow.instance.yesOrNoIsShow)
		{
			UpdateRead();
		}
	}

	/// <summary>
	/// Session setup, run after the intro fades.
	/// </summary>
	public IEnumerator ShowReadBookWindow(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		readPageTime = 0;
		baseReadObbs = 150;
		readLevel = 0;
		readPageIndex = 0;
		int num = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
		if (HomeSystem.instance.studySkillTyp == 17)
		{
			if (DateFile.instance.gongFaBookPages.ContainsKey(num) && DateFile.instance.gongFaBookPages[num][readPageIndex] < 0)
			{
				readLevel = Mathf.Abs(DateFile.instance.gongFaBookPages[num][readPageIndex]);
			}
		}
		else if (DateFile.instance.skillBookPages.ContainsKey(num) && DateFile.instance.skillBookPages[num][readPageIndex] < 0)
		{
			readLevel = Mathf.Abs(DateFile.instance.skillBookPages[num][readPageIndex]);
		}
		readOKBar.fillAmount = (float)readLevel / 100f;
		readLevelText.text = readLevel + "%";
		if (readTimeGo)
		{
			ReadTimeSwitch();
		}
		// 159 frames of countdown before the timer starts by itself. Update shows readTimeStart /
		// 40, so the tip starts at 3.
		readTimeStart = 159;
		// Fresh effect slots for every page. Because each slot is 0, every page-state icon below
		// shows readStateIcon[0].
		pageState = new List<int[]>();
		for (int i = 0; i < 10; i++)
		{
			pageState.Add(new int[6]);
		}
		// Clamps the index to page 0, re-applies any saved progress and moves the marker there.
		ChangePage(-99);
		for (int j = 0; j < pageStateHolder.Length; j++)
		{
			for (int k = 0; k < 3; k++)
			{
				pageStateHolder[j].GetChild(k).name = "PageState," + pageState[j][k];
				pageStateHolder[j].GetChild(k).Find("IconBack").GetComponent<Image>().sprite = GetSprites.instance.readStateIcon[pageState[j][k]];
			}
		}
		int num2 = DateFile.instance.MianActorID();
		maxPatience = GetMaxPatience();
		patience = maxPatience;
		PatienceText.text = patience.ToString();
		getExpName[0].text = DateFile.instance.massageDate[7010][0];
		if (HomeSystem.instance.studySkillTyp == 17)
		{
			getExpName[1].text = DateFile.instance.massageDate[7010][1].Split('|')[0];
			bookTypText.text = DateFile.instance.baseSkillDate[int.Parse(DateFile.instance.gongFaDate[num][1]) + 101][0];
		}
		else
		{
			getExpName[1].text = DateFile.instance.massageDate[7010][1].Split('|')[1];
			bookTypText.text = DateFile.instance.baseSkillDate[int.Parse(DateFile.instance.skillDate[num][3])][0];
		}
		canUseMaxInt = DateFile.instance.BaseAttr(num2, 4, 0);
		// The budget starts at half its maximum: 75 gives 37.
		canUseInt = canUseMaxInt / 2;
		UpdateCanUseInt(0);
		int needInt = HomeSystem.instance.GetNeedInt(actorValue, num);
		// Effect cost is readBookDate[l + 1] field 1 as a percent of needInt: 40 with needInt 50
		// costs 20. UpdateCanUseInt and UseIntPower compute the same cost.
		for (int l = 0; l < intPowerIntText.Length; l++)
		{
			intPowerIntText[l].text = (int.Parse(DateFile.instance.readBookDate[l + 1][1]) * needInt / 100).ToString();
		}
		closeButton.SetActive(DateFile.instance.teachingOpening == 0);
		bookNameText.text = $"{DateFile.instance.massageDate[7009][5]} {DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 0, getName: false)}";
		actorFace.SetActorFace(num2);
		UpdatePageText();
		UpdateGetP();
		getSkillWindow.SetActive(value: false);
		startReadImage[0].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(2f).SetUpdate(isIndependentUpdate: true);
		// When the intro image fades out, ClosestartReadImage sets startRead so Update begins the
		// countdown.
		startReadImage[2].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(2f).SetUpdate(isIndependentUpdate: true).OnComplete(ClosestartReadImage);
		readBookWindow.DOPlayForward();
		// Esc stays blocked during the slide-in, and for the whole session in teaching mode.
		yield return new WaitForSeconds(2.5f);
		if (DateFile.instance.teachingOpening == 0)
		{
			EscKeyboardHandler.stopEscKey = false;
		}
	}

	/// <summary>
	/// Teaching mode fixes patience at 15. Otherwise patience is 30 plus actor resource 4, plus,
	/// for every built place whose baseHomeDate entry is nonzero, basehomePlaceDate field 70 times
	/// the building's array[1] when that field is positive. For example, resource 20 and one
	/// building with 5 × 3 gives 65.
	/// </summary>
	public int GetMaxPatience()
	{
		if (DateFile.instance.teachingOpening != 0)
		{
			return 15;
		}
		int num = 30 + ActorMenu.instance.GetActorResources(DateFile.instance.MianActorID())[4];
		List<int> list = new List<int>(DateFile.instance.baseHomeDate.Keys);
		for (int i = 0; i < list.Count; i++)
		{
			int key = list[i];
			List<int> list2 = new List<int>(DateFile.instance.baseHomeDate[key].Keys);
			for (int j = 0; j < list2.Count; j++)
			{
				int key2 = list2[j];
				if (DateFile.instance.baseHomeDate[key][key2] == 0)
				{
					continue;
				}
				List<int> list3 = new List<int>(DateFile.instance.homeBuildingsDate[key][key2].Keys);
				for (int k = 0; k < list3.Count; k++)
				{
					int key3 = list3[k];
					int[] array = DateFile.instance.homeBuildingsDate[key][key2][key3];
					int num2 = int.Parse(DateFile.instance.basehomePlaceDate[array[0]][70]);
					if (num2 > 0)
					{
						num += num2 * array[1];
					}
				}
			}
		}
		return num;
	}

	/// <summary>
	/// For each page, the label has three cases. A learned page, stored 1 or -100 and below, shows
	/// label 2 with 100%. Otherwise the label is label 0 or label 1 depending on whether bookPage
	/// is 1, followed by the saved percent. The icon index is 1 + bookPage.
	/// </summary>
	private void UpdatePageText()
	{
		int key = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
		int[] array = ((HomeSystem.instance.studySkillTyp != 17) ? (DateFile.instance.skillBookPages.ContainsKey(key) ? DateFile.instance.skillBookPages[key] : new int[10]) : (DateFile.instance.gongFaBookPages.ContainsKey(key) ? DateFile.instance.gongFaBookPages[key] : new int[10]));
		int[] bookPage = DateFile.instance.GetBookPage(HomeSystem.instance.readBookId);
		for (int i = 0; i < pageIcon.Length; i++)
		{
			readedPageText[i].text = ((array[i] == 1 || array[i] <= -100) ? (DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[7009][0].Split('|')[2]) + "\n100%") : ((bookPage[i] == 1) ? (DateFile.instance.SetColoer(20004, DateFile.instance.massageDate[7009][0].Split('|')[0]) + "\n" + Mathf.Abs(array[i]) + "%") : (DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7009][0].Split('|')[1]) + "\n" + Mathf.Abs(array[i]) + "%")));
			pageIcon[i].sprite = GetSprites.instance.bookPageIcon[1 + bookPage[i]];
		}
	}

	private void UpdateGetP()
	{
		int num = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
		int num2 = 0;
		// The current FLevel for the gongfa or the skill.
		num2 = ((HomeSystem.instance.studySkillTyp == 17) ? DateFile.instance.GetGongFaFLevel(DateFile.instance.MianActorID(), num) : DateFile.instance.GetSkillFLevel(num));
		getExpText.text = "+" + GetP(4);
		// The label shows the level before this session and the current level, joined by
		// massageDate[21][1]. FLevel 7 with 2 pages newly learned reads 5 then 7.
		getFlevelText.text = $"{num2 - GetP(5)} {DateFile.instance.massageDate[21][1]} {num2}";
	}

	/// <summary>
	/// Adds value with an upper cap only, because UseIntPower subtracts costs directly. It then
	/// re-enables every effect button the budget covers. In teaching mode buttons 0, 1, 5 and 8
	/// stay locked, and button i maps to readBookDate id i + 1.
	/// </summary>
	private void UpdateCanUseInt(int value)
	{
		canUseInt = Mathf.Min(canUseInt + value, canUseMaxInt);
		actorIntText.text = $"{ActorMenu.instance.Color3(canUseInt, canUseMaxInt)}{canUseInt}</color> / {canUseMaxInt}";
		int key = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
		int needInt = HomeSystem.instance.GetNeedInt(actorValue, key);
		for (int i = 0; i < intPowerButton.Length; i++)
		{
			int num = int.Parse(DateFile.instance.readBookDate[i + 1][1]) * needInt / 100;
			bool flag = DateFile.instance.teachingOpening != 0 && (i == 0 || i == 1 || i == 5 || i == 8);
			intPowerButton[i].interactable = !flag && canUseInt >= num;
		}
	}

	/// <summary>
	/// Does nothing on a finished page, or when the budget is short. Otherwise it fills the first
	/// empty of the three slots on the current page, and with all three slots full nothing is
	/// spent.
	/// </summary>
	public void UseIntPower(int typ)
	{
		if (readLevel >= 100)
		{
			return;
		}
		int key = int.Parse(DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 32));
		int needInt = HomeSystem.instance.GetNeedInt(actorValue, key);
		int num = int.Parse(DateFile.instance.readBookDate[typ][1]) * needInt / 100;
		if (canUseInt >= num)
		{
			for (int i = 0; i < 3; i++)
			{
				if (pageState[readPageIndex][i] == 0)
				{
					canUseInt -= num;
					pageState[readPageIndex][i] = typ;
					Transform child = pageStateHolder[readPageIndex].GetChild(i);
					Transform transform = child.Find("IconBack");
					child.name = "PageState," + pageState[readPageIndex][i];
					transform.GetComponent<Image>().sprite = GetSprites.instance.readStateIcon[pageState[readPageIndex][i]];
					transform.GetComponent<RectTransform>().DOScale(new Vector3(1.8f, 1.8f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
					transform.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetDelay(0.1f).SetUpdate(isIndependentUpdate: true)
						.SetEase(Ease.OutBack);
					TipsWindow.instance.SetTips(0, new string[1] { DateFile.instance.readBookDate[typ][98] }, 300, tipsX, tipsY, 400, 100);
					// Field 5 moves the page: 0 stays, and a positive value skips ahead and drops
					// progress. The effect remains recorded on the page where it was placed.
					ChangePage(int.Parse(DateFile.instance.readBookDate[typ][5]));
					// A negative field 9 takes that percent of current patience, at least 1: 40
					// patience with -25 loses 10, while 2 patience loses 1. A non-negative value
					// is added as is.
					int num2 = int.Parse(DateFile.instance.readBookDate[typ][9]);
					if (num2 < 0)
					{
						ChangePatience(-Mathf.Max(patience * Mathf.Abs(num2) / 100, 1));
					}
					else
					{
						ChangePatience(num2);
					}
					if (int.Parse(DateFile.instance.readBookDate[typ][7]) > 0)
					{
						readPageTime = 0;
					}
					// Compounds for the rest of the session: 150 with +20 becomes 180, and a
					// second +20 makes 216.
					baseReadObbs += baseReadObbs * int.Parse(DateFile.instance.readBookDate[typ][3]) / 100;
					break;
				}
			}
		}
		UpdateCanUseInt(0);
	}

	/// <summary>
	/// Runs when the intro image finishes fading. In teaching mode it withholds startRead and shows
	/// dialog 902, which cannot be closed.
	/// </summary>
	private void ClosestartReadImage()
	{
		startRead = true;
		startReadImage[0].gameObject.SetActive(value: false);
		if (DateFile.instance.teachingOpening != 0)
		{
			startRead = false;
			YesOrNoWindow.instance.SetYesOrNoWindow(902, DateFile.instance.massageDate[8012][0].Split('|')[0], DateFile.instance.massageDate[8012][0].Split('|')[1], backMask: false, canClose: false);
		}
	}

	/// <summary>
	/// Sums one pageState slot over all ten pages: slot 4 gives the session's experience and slot 5
	/// the count of pages newly learned.
	/// </summary>
	private int GetP(int typ)
	{
		int num = 0;
		for (int i = 0; i < pageState.Count; i++)
		{
			num += pageState[i][typ];
		}
		return num;
	}

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Builds the window tween and hides the intro and end images. Page names come from
	/// massageDate[8][0] split on '|', starting at the second part.
	/// </summary>
	private void Start()
	{
		SetTween();
		startReadImage[0].transform.localPosition = new Vector3(0f, 0f, 0f);
		endReadImage[0].transform.localPosition = new Vector3(0f, 0f, 0f);
		startReadImage[0].gameObject.SetActive(value: false);
		endReadImage[0].gameObject.SetActive(value: false);
		haveSameLevelText.text = DateFile.instance.massageDate[672][2];
		for (int i = 0; i < pageNameText.Length; i++)
		{
			pageNameText[i].text = DateFile.instance.massageDate[8][0].Split('|')[i + 1];
		}
	}

	/// <summary>
	/// Only active after the intro. While the countdown runs, it shows the start tip every frame
	/// and starts the timer when the countdown reaches 0. After that, Space toggles the timer.
	/// </summary>
	private void Update()
	{
		if (!startRead)
		{
			return;
		}
		if (readTimeStart > 0)
		{
			readTimeStart--;
			TipsWindow.instance.SetTips(0, new string[1] { DateFile.instance.readBookDate[101][98].Split('|')[0] + DateFile.instance.SetColoer(10003, DateFile.instance.GetItemDate(HomeSystem.instance.readBookId, 0, getName: false)) + DateFile.instance.readBookDate[101][98].Split('|')[1] + DateFile.instance.SetColoer(20003, $" ({readTimeStart / 40})") }, 60, tipsX, tipsY, 400, 100);
			if (readTimeStart <= 0)
			{
				ReadTimeSwitch();
			}
		}
		else if (Input.GetKeyDown(KeyCode.Space))
		{
			ReadTimeSwitch();
		}
	}

	/// <summary>
	/// While the timer runs, spins the time icon clockwise at 100 degrees per second of scaled
	/// time.
	/// </summary>
	private void LateUpdate()
	{
		if (startRead && readTimeGo)
		{
			timePase.transform.Rotate(new Vector3(0f, 0f, -100f) * Time.deltaTime);
		}
	}
}
