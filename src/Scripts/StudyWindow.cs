/*
 * Runs a 98-cell board minigame for raising one skill. StartStudy plays an intro fade, then
 * ShowStudyWindow rolls each cell's type, odds, power and state into studyDiskId, places a start
 * cell and an end cell, and makes the start's neighbours selectable. Each click goes through
 * SetStudyButton, which rolls against GetStudyObbs, records the cell in studyDiskOk, moves the
 * selectable frontier, applies penalties past the turn limit and redraws the board. GetStudyPower
 * and GetStudyBaseMaxPower turn the successful clicks into the level gain that StudyEnd applies.
 * EscKeyboardHandler.stopEscKey is held true while the opening and closing animations run.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reached through the static instance set in Awake. ShowStudyWindow resets the per-session state:
/// studyDiskId, studyDiskOk, diskIdObbs and showDanger.
/// </summary>
public class StudyWindow : MonoBehaviour
{
	public static StudyWindow instance;

	public RectTransform studyWindow;

	/// <summary>
	/// Indexes of clicked cells in click order, failures included. The start cell is never added.
	/// GetStudyTurn, GetStudyPower's chain bonus and the frontier logic all depend on this order.
	/// </summary>
	public List<int> studyDiskOk;

	/// <summary>
	/// One int[4] per board cell. [0] is the disk type: 0 is the start, 1 is the end, 2 is a plain
	/// cell, and 101 and up come from SetStudyDiskId. [1] is the base odds, [2] is the base power,
	/// and [3] is the state: 0 hidden, 1 shown, 2 selectable, 3 succeeded, 4 failed.
	/// </summary>
	public List<int[]> studyDiskId;

	public GameObject closeButton;

	public Text studyTypNameText;

	public Text studySkillNameText;

	public Text studyStateText;

	public Text studyTurnText;

	public Image studyStateImage;

	public Image actorHpBar;

	public Image actorSpBar;

	public Text actorHpText;

	public Text actorSpText;

	public Text skillLevelText;

	public Text skillLevelChangeText;

	public Image[] startStudyImage;

	public Image[] endStudyImage;

	public GameObject[] studyGameobject;

	public Button[] chooseButton;

	public Image[] chooseImage;

	public Text[] studyGamgeobjectNameText;

	public Text[] studyObbsText;

	public Text[] studyPowerText;

	public GameObject dangerImage;

	public Text[] uiTitles;

	/// <summary>
	/// Set while a CloseStudy coroutine runs, so repeated close requests don't start overlapping
	/// exit animations.
	/// </summary>
	private bool closeStudyWindow;

	/// <summary>
	/// Makes the over-limit event window appear at most once per board.
	/// </summary>
	private bool showDanger;

	/// <summary>
	/// Percent chance that the next rolled cell gets a special type. SetStudyDiskId raises it by 7
	/// on each miss and resets it on a hit.
	/// </summary>
	private int diskIdObbs = 10;

	private void SetTween()
	{
		// The window starts 1200 units up and slides to 0. The tween is kept alive and paused so
		// DOPlayForward and DOPlayBackwards can reuse it for opening and closing.
		studyWindow.transform.localPosition = new Vector3(0f, 1200f, 0f);
		studyWindow.GetComponent<RectTransform>().DOLocalMoveY(0f, 0.3f).SetUpdate(isIndependentUpdate: true).SetEase(Ease.OutBack)
			.SetAutoKill(autoKillOnCompletion: false)
			.Pause();
	}

	public void SetStudyWindow()
	{
		// Esc stays blocked until ShowStudyWindow finishes its final wait.
		EscKeyboardHandler.stopEscKey = true;
		StartCoroutine(StartStudy(0.3f));
	}

	private IEnumerator StartStudy(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// The alphas are zeroed first so the fades start from invisible even if a previous session
		// left them visible.
		startStudyImage[0].color = new Color(1f, 1f, 1f, 0f);
		startStudyImage[1].color = new Color(1f, 1f, 1f, 0f);
		startStudyImage[2].color = new Color(1f, 1f, 1f, 0f);
		startStudyImage[0].gameObject.SetActive(value: true);
		// SetUpdate(true) lets these fades run regardless of Time.timeScale. Image 1 fades in and
		// then out again, while image 2 fades in during the second second.
		startStudyImage[0].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true);
		startStudyImage[1].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true);
		startStudyImage[1].DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetUpdate(isIndependentUpdate: true)
			.SetDelay(1f);
		startStudyImage[2].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true)
			.SetDelay(1f);
		UIDate.instance.ChangeTime(changeTrun: false, 20);
		// During the teaching flow, teachingOpening is advanced and teaching window 10 is removed.
		if (DateFile.instance.teachingOpening != 0)
		{
			DateFile.instance.teachingOpening = 403;
			Teaching.instance.RemoveTeachingWindow(10);
		}
		// Matches the two seconds of intro fades before the board is built.
		yield return new WaitForSeconds(2f);
		StartCoroutine(ShowStudyWindow());
	}

	private IEnumerator ShowStudyWindow()
	{
		int actorId = DateFile.instance.MianActorID();
		studyDiskOk = new List<int>();
		studyDiskId = new List<int[]>();
		// diskIdObbs starts at 0, so the first rolled cell can never be special.
		diskIdObbs = 0;
		showDanger = false;
		int mianSkillLevel = 0;
		int mianSkillValue = 0;
		if (HomeSystem.instance.studySkillTyp == 17)
		{
			// The base odds grow as field 2 of the data row shrinks. For example, a value of 7
			// gives 30 + 3*5 = 45.
			mianSkillLevel = 30 + (10 - int.Parse(DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][2])) * 5;
			mianSkillValue = DateFile.instance.addGongFaStudyValue;
			if (DateFile.instance.GetActorFeature(actorId).Contains(5002))
			{
				mianSkillValue += 20;
			}
			int num = int.Parse(DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][3]);
			if (num > 0)
			{
				int gangPartValue = DateFile.instance.GetGangPartValue(num);
				if (gangPartValue >= 700)
				{
					mianSkillValue += 15;
				}
				if (gangPartValue >= 900)
				{
					mianSkillValue += 15;
				}
			}
		}
		else
		{
			mianSkillLevel = 30 + (10 - int.Parse(DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][2])) * 5;
			mianSkillValue = DateFile.instance.addSkillStudyValue;
			if (DateFile.instance.GetActorFeature(actorId).Contains(5001))
			{
				mianSkillValue += 20;
			}
		}
		// The sum is capped at 90. For example, a level of 45, a study value of 20 and attribute 4
		// equal to 250 (250/10 = 25) give 90. The attribute's share is capped at 30.
		int num2 = Mathf.Min(mianSkillLevel + mianSkillValue + Mathf.Min(DateFile.instance.BaseAttr(actorId, 4) / 10, 30), 90);
		for (int j = 0; j < 98; j++)
		{
			studyDiskId.Add(new int[4]);
			studyDiskId[j][0] = SetStudyDiskId();
			// Each cell varies by -15 to +15 around the shared value, capped at 100.
			studyDiskId[j][1] = Mathf.Min(num2 + Random.Range(-15, 16), 100);
			studyDiskId[j][2] = SetStudyDiskPower();
			// A cell starts shown if its power is 3 or more, if it is a special type and wins a
			// 50% roll, or if it wins a 10% roll. Otherwise it stays hidden.
			studyDiskId[j][3] = ((studyDiskId[j][2] >= 3 || (studyDiskId[j][0] > 100 && Random.Range(0, 100) < 50) || Random.Range(0, 100) < 10) ? 1 : 0);
		}
		// Start and end go in opposite regions: either start in 0..23 with end in 84..97, or start
		// in 32..55 with end in 56..69. These overwrite whatever was rolled. Odds of 150 make
		// GetStudyObbs return 100 for both.
		bool num3 = Random.Range(0, 100) < 50;
		int num4 = ((!num3) ? Random.Range(32, 56) : Random.Range(0, 24));
		studyDiskId[num4][0] = 0;
		studyDiskId[num4][1] = 150;
		studyDiskId[num4][2] = 0;
		studyDiskId[num4][3] = 3;
		int num5 = (num3 ? Random.Range(84, 98) : Random.Range(56, 70));
		studyDiskId[num5][0] = 1;
		studyDiskId[num5][1] = 150;
		studyDiskId[num5][2] = 0;
		studyDiskId[num5][3] = 1;
		// Only the start's neighbours become selectable. A -1 entry marks a missing neighbour.
		int[] studyGameobjectNeighbor = GetStudyGameobjectNeighbor(num4);
		foreach (int num6 in studyGameobjectNeighbor)
		{
			if (num6 >= 0)
			{
				studyDiskId[num6][3] = 2;
			}
		}
		UpdateStudyGameobject();
		UpdateStudy();
		// The intro images fade after the board is shown. CloseStartStudyImage deactivates the
		// container once image 0 is done.
		startStudyImage[0].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(2f).SetUpdate(isIndependentUpdate: true)
			.OnComplete(CloseStartStudyImage);
		startStudyImage[2].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(2f).SetUpdate(isIndependentUpdate: true);
		closeButton.SetActive(value: true);
		studyWindow.DOPlayForward();
		// Covers the 0.3s slide plus the 2.5s of intro fade-out before Esc is allowed again.
		yield return new WaitForSeconds(2.5f);
		EscKeyboardHandler.stopEscKey = false;
	}

	private void CloseStartStudyImage()
	{
		startStudyImage[0].gameObject.SetActive(value: false);
		if (DateFile.instance.teachingOpening != 0)
		{
			// Teaching only: shows dialog 903, using the two '|'-separated parts of message 8012
			// field 1.
			YesOrNoWindow.instance.SetYesOrNoWindow(903, DateFile.instance.massageDate[8012][1].Split('|')[0], DateFile.instance.massageDate[8012][1].Split('|')[1], false, true);
		}
	}

	public void TeachingSetMassage()
	{
		if (DateFile.instance.teachingOpening != 0)
		{
			Teaching.instance.SetTeachingWindow(11);
		}
	}

	public void StudyEnd()
	{
		int actorId = DateFile.instance.MianActorID();
		// Spends HomeSystem.useValue from gongFaExperienceP whichever study type is active.
		DateFile.instance.gongFaExperienceP -= HomeSystem.instance.useValue;
		if (HomeSystem.instance.studySkillTyp == 17)
		{
			int num = int.Parse(DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][2]);
			DateFile.instance.addGongFaStudyValue = 0;
			// The gain applied is the same total that UpdateStudy shows as "+N".
			DateFile.instance.ChangeActorGongFa(actorId, HomeSystem.instance.levelUPSkillId, GetStudyMaxPower());
			DateFile.instance.AddActorScore(302, num * 100);
			// A second score is granted only when the level reaches 100 and the F-level reaches 10
			// after the gain.
			if (DateFile.instance.GetGongFaLevel(actorId, HomeSystem.instance.levelUPSkillId)[0] >= 100 && DateFile.instance.GetGongFaFLevel(actorId, HomeSystem.instance.levelUPSkillId) >= 10)
			{
				DateFile.instance.AddActorScore(304, num * 100);
			}
		}
		else
		{
			int num2 = int.Parse(DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][2]);
			DateFile.instance.addSkillStudyValue = 0;
			DateFile.instance.ChangeMianSkill(HomeSystem.instance.levelUPSkillId, GetStudyMaxPower());
			DateFile.instance.AddActorScore(202, num2 * 100);
			if (DateFile.instance.GetSkillLevel(HomeSystem.instance.levelUPSkillId) >= 100 && DateFile.instance.GetSkillFLevel(HomeSystem.instance.levelUPSkillId) >= 10)
			{
				DateFile.instance.AddActorScore(204, num2 * 100);
			}
		}
		if (DateFile.instance.teachingOpening != 0)
		{
			DateFile.instance.SetEvent(new int[3] { 0, -1, 13311 });
		}
		// This is the path that applies the gain. The close paths inside SetStudyButton call
		// CloseStudyWindow directly and skip it.
		CloseStudyWindow();
	}

	public void CloseStudyWindow()
	{
		// Calls made while already closing are ignored. CloseStudy clears the flag at its end.
		if (!closeStudyWindow)
		{
			closeStudyWindow = true;
			EscKeyboardHandler.stopEscKey = true;
			closeButton.SetActive(value: false);
			StartCoroutine(CloseStudy(0.3f));
		}
	}

	private IEnumerator CloseStudy(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		endStudyImage[0].color = new Color(1f, 1f, 1f, 0f);
		endStudyImage[1].color = new Color(1f, 1f, 1f, 0f);
		endStudyImage[2].color = new Color(1f, 1f, 1f, 0f);
		endStudyImage[0].gameObject.SetActive(value: true);
		endStudyImage[0].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true);
		endStudyImage[1].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true);
		endStudyImage[1].DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetUpdate(isIndependentUpdate: true)
			.SetDelay(1f);
		endStudyImage[2].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(isIndependentUpdate: true)
			.SetDelay(1f);
		yield return new WaitForSeconds(2f);
		// Reverses the paused tween from SetTween, sliding the window back to y = 1200.
		studyWindow.DOPlayBackwards();
		endStudyImage[0].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(1.5f).SetUpdate(isIndependentUpdate: true);
		endStudyImage[2].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(1.5f).SetUpdate(isIndependentUpdate: true);
		// Refreshes the HomeSystem windows so they show the state left after the study.
		HomeSystem.instance.UpdateStudySkillWindow();
		HomeSystem.instance.UpdateLevelUPSkillWindow();
		HomeSystem.instance.UpdateReadBookWindow();
		yield return new WaitForSeconds(2f);
		endStudyImage[0].gameObject.SetActive(value: false);
		if (DateFile.instance.teachingOpening != 0)
		{
			Teaching.instance.RemoveTeachingWindow(1);
			Teaching.instance.RemoveTeachingWindow(2);
			HomeSystem.instance.CloseStudyWindow();
			HomeSystem.instance.CloseBuildingWindow();
		}
		EscKeyboardHandler.stopEscKey = false;
		// Clearing the flag last keeps CloseStudyWindow ignored for the whole exit animation.
		closeStudyWindow = false;
	}

	public void CloseStudyWindowButton()
	{
		string text = DateFile.instance.massageDate[7008][1].Split('|')[0];
		string text2 = DateFile.instance.massageDate[7008][1].Split('|')[1];
		// The close button asks for confirmation with dialog 507 instead of closing directly.
		YesOrNoWindow.instance.SetYesOrNoWindow(507, text, text2, false, true);
	}

	private void UpdateStudyGameobject()
	{
		for (int i = 0; i < 98; i++)
		{
			// Hidden cells (state 0) show no image, name, odds or power.
			chooseImage[i].gameObject.SetActive(studyDiskId[i][3] > 0);
			// Start cells and end cells are coloured by type, with the end cell tinted blue only
			// while selectable. Other cells are coloured by state 1 to 4.
			if (studyDiskId[i][0] == 0)
			{
				chooseImage[i].color = new Color(0.7254902f, 0.49019608f, 0.29411766f, 20f / 51f);
			}
			else if (studyDiskId[i][0] == 1)
			{
				if (studyDiskId[i][3] == 2)
				{
					chooseImage[i].color = new Color(0.49019608f, 0.7254902f, 1f, 20f / 51f);
				}
				else
				{
					chooseImage[i].color = new Color(0.7254902f, 0.49019608f, 0.29411766f, 20f / 51f);
				}
			}
			else
			{
				switch (studyDiskId[i][3])
				{
				case 1:
					chooseImage[i].color = new Color(0.5882353f, 0.5882353f, 0.5882353f, 2f / 51f);
					break;
				case 2:
					chooseImage[i].color = new Color(0.49019608f, 0.7254902f, 1f, 10f / 51f);
					break;
				case 3:
					chooseImage[i].color = new Color(0.39215687f, 0.78431374f, 0f, 10f / 51f);
					break;
				case 4:
					chooseImage[i].color = new Color(1f, 0f, 0f, 10f / 51f);
					break;
				}
			}
			studyGamgeobjectNameText[i].gameObject.SetActive(studyDiskId[i][3] > 0);
			studyGamgeobjectNameText[i].text = DateFile.instance.SetColoer(int.Parse(DateFile.instance.studyDiskDate[studyDiskId[i][0]][201]), DateFile.instance.studyDiskDate[studyDiskId[i][0]][0]);
			int studyObbs = GetStudyObbs(i);
			studyObbsText[i].gameObject.SetActive(studyDiskId[i][3] > 0);
			// Start and end cells show a text from the skill's data row (column 12 or 13, or 70 or
			// 71) instead of a percentage.
			if (studyDiskId[i][0] == 0 || studyDiskId[i][0] == 1)
			{
				studyObbsText[i].text = ((HomeSystem.instance.studySkillTyp != 17) ? DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][12 + studyDiskId[i][0]] : DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][70 + studyDiskId[i][0]]);
			}
			else
			{
				studyObbsText[i].text = ((studyObbs <= 0) ? DateFile.instance.SetColoer(20002, studyObbs + "%") : DateFile.instance.SetColoer(20003, studyObbs + "%"));
			}
			// Power is shown as 0 when the odds are 0 or less, which avoids calling GetStudyPower
			// for unreachable cells.
			int num = ((studyObbs <= 0) ? 0 : GetStudyPower(i));
			studyPowerText[i].gameObject.SetActive(studyDiskId[i][3] > 0 && studyDiskId[i][0] >= 2);
			studyPowerText[i].text = ((num <= 0) ? DateFile.instance.SetColoer(20002, "+" + num) : DateFile.instance.SetColoer(20004, "+" + num));
			// Renaming the button stores the cell index after the comma in its name.
			chooseButton[i].name = "ChooseButton," + i;
		}
	}

	public void SetStudyButton(int index)
	{
		int actorId = DateFile.instance.MianActorID();
		int studyObbs = GetStudyObbs(index);
		// Clicks are ignored unless the cell is selectable and has positive odds.
		if (studyDiskId[index][3] != 2 || studyObbs <= 0)
		{
			return;
		}
		// Clicking the end cell only opens confirmation dialog 508. It does not roll and does not
		// count as a turn.
		if (studyDiskId[index][0] == 1)
		{
			string text = DateFile.instance.massageDate[7008][2].Split('|')[0];
			string text2 = DateFile.instance.massageDate[7008][2].Split('|')[1];
			YesOrNoWindow.instance.SetYesOrNoWindow(508, text, text2, false, true);
			return;
		}
		// For example, odds of 70 succeed when the roll is 0..69. A success opens the untouched
		// neighbours. A failure only marks the cell.
		if (Random.Range(0, 100) < studyObbs)
		{
			studyDiskId[index][3] = 3;
			int[] studyGameobjectNeighbor = GetStudyGameobjectNeighbor(index);
			foreach (int num in studyGameobjectNeighbor)
			{
				if (num >= 0 && studyDiskId[num][3] != 3 && studyDiskId[num][3] != 4)
				{
					studyDiskId[num][3] = 2;
				}
			}
		}
		else
		{
			studyDiskId[index][3] = 4;
		}
		// The cell is recorded before the turn and power totals are recomputed, so they include
		// this click.
		studyDiskOk.Add(index);
		// After the second success, the frontier shrinks to the neighbours of the latest success.
		// Until then, selectable cells accumulate from the start cell and the first success.
		if (GetStudyTurn(getOKSize: true) > 1)
		{
			int num2 = 0;
			for (int num3 = studyDiskOk.Count - 1; num3 >= 0; num3--)
			{
				if (studyDiskId[studyDiskOk[num3]][3] == 3)
				{
					num2 = studyDiskOk[num3];
					break;
				}
			}
			for (int j = 0; j < studyDiskId.Count; j++)
			{
				if (studyDiskId[j][3] == 2)
				{
					studyDiskId[j][3] = 1;
				}
			}
			int[] studyGameobjectNeighbor2 = GetStudyGameobjectNeighbor(num2);
			foreach (int num4 in studyGameobjectNeighbor2)
			{
				if (num4 >= 0 && studyDiskId[num4][3] != 3 && studyDiskId[num4][3] != 4)
				{
					studyDiskId[num4][3] = 2;
				}
			}
		}
		// Field 10 of the clicked type reveals up to that many random hidden cells. The reveal is
		// capped by the number of hidden cells left.
		if (int.Parse(DateFile.instance.studyDiskDate[studyDiskId[index][0]][10]) > 0)
		{
			List<int> list = new List<int>();
			for (int l = 0; l < studyDiskId.Count; l++)
			{
				if (studyDiskId[l][3] == 0)
				{
					list.Add(l);
				}
			}
			if (list.Count > 0)
			{
				int num5 = Mathf.Min(int.Parse(DateFile.instance.studyDiskDate[studyDiskId[index][0]][10]), list.Count);
				for (int m = 0; m < num5; m++)
				{
					int index2 = Random.Range(0, list.Count);
					studyDiskId[list[index2]][3] = 1;
					list.RemoveAt(index2);
				}
			}
		}
		int studyTurn = GetStudyTurn();
		int maxStudyTurn = GetMaxStudyTurn();
		// Penalty for exceeding the turn limit. num7 is the tolerance, raised by nearby home
		// buildings whose field 68 is positive, scaled by the building's value at index 1.
		if (studyTurn > maxStudyTurn)
		{
			int num6 = studyTurn - maxStudyTurn;
			int num7 = 0;
			int num8 = 0;
			int num9 = 9;
			string[] array;
			if (HomeSystem.instance.studySkillTyp == 17)
			{
				num7 = int.Parse(DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][68]);
				num8 = int.Parse(DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][67]);
				array = DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][69].Split('|');
			}
			else
			{
				num7 = int.Parse(DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][10]);
				num8 = int.Parse(DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][9]);
				array = DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][11].Split('|');
			}
			if (array.Length > 0)
			{
				num9 = int.Parse(array[Random.Range(0, array.Length)]);
			}
			int homeMapPartId = HomeSystem.instance.homeMapPartId;
			int homeMapPlaceId = HomeSystem.instance.homeMapPlaceId;
			int homeMapbuildingIndex = HomeSystem.instance.homeMapbuildingIndex;
			// Looks at the neighbours of the building the study happens in.
			int[] buildingNeighbor = HomeSystem.instance.GetBuildingNeighbor(homeMapPartId, homeMapPlaceId, homeMapbuildingIndex, 1);
			foreach (int key in buildingNeighbor)
			{
				if (DateFile.instance.homeBuildingsDate[homeMapPartId][homeMapPlaceId].ContainsKey(key))
				{
					int[] array2 = DateFile.instance.homeBuildingsDate[homeMapPartId][homeMapPlaceId][key];
					int num10 = array2[0];
					int num11 = int.Parse(DateFile.instance.basehomePlaceDate[num10][68]);
					if (num10 > 0 && num11 > 0)
					{
						num7 += num11 * array2[1];
					}
				}
			}
			int num12 = 1;
			List<string> list2 = new List<string>();
			// Severity is 1 up to half the tolerance, 2 up to the full tolerance, and 3 beyond it.
			// Each severity picks its injury list from a different column of bodyInjuryDate.
			if (num6 <= num7 / 2)
			{
				list2 = new List<string>(DateFile.instance.bodyInjuryDate[num9][1 + num8 * 10].Split('|'));
			}
			else if (num6 <= num7)
			{
				num12 = 2;
				list2 = new List<string>(DateFile.instance.bodyInjuryDate[num9][2 + num8 * 10].Split('|'));
			}
			else
			{
				num12 = 3;
				list2 = new List<string>(DateFile.instance.bodyInjuryDate[num9][3 + num8 * 10].Split('|'));
			}
			int index3 = int.Parse(list2[Random.Range(0, list2.Count)]);
			// The penalty grows with the square of the excess: 1 over gives 25, and 2 over gives
			// 100, scaled again by severity for ChangeMianQi.
			int num13 = num6 * num6 * 25;
			ActorMenu.instance.ChangeMianQi(actorId, num12 * num13, 5);
			DateFile.instance.AddInjury(actorId, index3, num13, false);
		}
		UpdateStudyGameobject();
		UpdateStudy();
		// The board closes without StudyEnd when Hp or Sp reaches its maximum.
		if (ActorMenu.instance.Hp(actorId, battle: false) >= ActorMenu.instance.MaxHp(actorId) || ActorMenu.instance.Sp(actorId, battle: false) >= ActorMenu.instance.MaxSp(actorId))
		{
			if (DateFile.instance.teachingOpening != 0)
			{
				DateFile.instance.SetEvent(new int[3] { 0, -1, 13310 });
			}
			CloseStudyWindow();
			return;
		}
		// The board also closes when no selectable cell remains.
		bool flag = true;
		for (int num14 = 0; num14 < studyDiskId.Count; num14++)
		{
			if (studyDiskId[num14][3] == 2)
			{
				flag = false;
			}
		}
		if (flag)
		{
			if (DateFile.instance.teachingOpening != 0)
			{
				DateFile.instance.SetEvent(new int[3] { 0, -1, 13310 });
			}
			CloseStudyWindow();
		}
		else if (studyTurn > maxStudyTurn && !showDanger)
		{
			// Shows event 4 the first time the turn count exceeds the limit.
			showDanger = true;
			MassageWindow.instance.SetEventWindow(new int[3] { 0, -1, 4 });
		}
	}

	private void UpdateStudy()
	{
		int num = 0;
		int actorId = DateFile.instance.MianActorID();
		if (HomeSystem.instance.studySkillTyp == 17)
		{
			studyTypNameText.text = DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][72];
			studySkillNameText.text = DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][0];
			num = DateFile.instance.GetGongFaLevel(actorId, HomeSystem.instance.levelUPSkillId)[0];
		}
		else
		{
			studyTypNameText.text = DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][14];
			studySkillNameText.text = DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][0];
			num = DateFile.instance.GetSkillLevel(HomeSystem.instance.levelUPSkillId);
		}
		int num2 = 0;
		int studyTurn = GetStudyTurn();
		int maxStudyTurn = GetMaxStudyTurn();
		// Stage 0 to 4 by turn count. With a limit of 20: 0 turns is stage 0, 5 is 1, 10 is 2, 20
		// is 3, and 21 is 4. Stage 4 shows dangerImage.
		if (studyTurn > 0)
		{
			num2++;
			if (studyTurn >= maxStudyTurn / 2)
			{
				num2++;
				if (studyTurn >= maxStudyTurn)
				{
					num2++;
					if (studyTurn > maxStudyTurn)
					{
						num2++;
					}
				}
			}
		}
		// colorId, massage 7008 field 0 and studyStateImage are all indexed by the stage, so each
		// needs five entries.
		int[] colorId = new int[5] { 20002, 20003, 20008, 20009, 20010 };
		studyStateText.text = DateFile.instance.SetColoer(colorId[num2], DateFile.instance.massageDate[7008][0].Split('|')[num2]);
		studyStateImage.sprite = GetSprites.instance.studyStateImage[num2];
		studyTurnText.text = string.Format("{0} / {1}", DateFile.instance.SetColoer(colorId[num2], studyTurn.ToString()), maxStudyTurn);
		dangerImage.SetActive(num2 >= 4);
		int num3 = ActorMenu.instance.Hp(actorId);
		int num4 = ActorMenu.instance.MaxHp(actorId);
		int num5 = ActorMenu.instance.Sp(actorId);
		int num6 = ActorMenu.instance.MaxSp(actorId);
		actorHpText.text = $"{ActorMenu.instance.Color1(num3, num4)}{num3}</color> / {num4}";
		actorHpBar.fillAmount = (float)num3 / (float)num4;
		actorSpText.text = $"{ActorMenu.instance.Color1(num5, num6)}{num5}</color> / {num6}";
		actorSpBar.fillAmount = (float)num5 / (float)num6;
		int studyMaxPower = GetStudyMaxPower();
		// GetStudyMaxPower only clamps the base sum to 0, so the colour changes only when the sum
		// of successful powers is negative.
		skillLevelText.text = DateFile.instance.SetColoer((studyMaxPower < GetStudyBaseMaxPower()) ? 20010 : 20004, "+" + studyMaxPower);
		skillLevelChangeText.text = $"{num} {DateFile.instance.massageDate[21][1]} {Mathf.Min(num + studyMaxPower, 100)}";
	}

	/// <summary>
	/// Sums field 1 of each clicked cell's type. Negative values count only for successful cells,
	/// and the total is clamped at 0. With getOKSize set, it counts successful clicks instead.
	/// </summary>
	private int GetStudyTurn(bool getOKSize = false)
	{
		int num = 0;
		for (int i = 0; i < studyDiskOk.Count; i++)
		{
			if (getOKSize)
			{
				if (studyDiskId[studyDiskOk[i]][3] == 3)
				{
					num++;
				}
				continue;
			}
			int num2 = int.Parse(DateFile.instance.studyDiskDate[studyDiskId[studyDiskOk[i]][0]][1]);
			if ((num2 < 0 && studyDiskId[studyDiskOk[i]][3] == 3) || num2 >= 0)
			{
				num += int.Parse(DateFile.instance.studyDiskDate[studyDiskId[studyDiskOk[i]][0]][1]);
			}
		}
		return Mathf.Max(0, num);
	}

	private int GetMaxStudyTurn()
	{
		int actorId = DateFile.instance.MianActorID();
		int num = 0;
		int needLevel = 0;
		if (HomeSystem.instance.studySkillTyp == 17)
		{
			int num2 = int.Parse(DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][1]);
			num = int.Parse(DateFile.instance.GetActorDate(actorId, 601 + num2));
			// The need grows with the current level. For example, a base of 50, a factor of 0.5
			// and level 30 give 65. Convert.ToInt32 rounds halves to even.
			needLevel = int.Parse(DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][63]) + System.Convert.ToInt32(float.Parse(DateFile.instance.gongFaDate[HomeSystem.instance.levelUPSkillId][64]) * (float)DateFile.instance.GetGongFaLevel(actorId, HomeSystem.instance.levelUPSkillId)[0]);
		}
		else
		{
			int num3 = int.Parse(DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][3]);
			num = int.Parse(DateFile.instance.GetActorDate(actorId, 501 + num3));
			needLevel = int.Parse(DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][5]) + System.Convert.ToInt32(float.Parse(DateFile.instance.skillDate[HomeSystem.instance.levelUPSkillId][6]) * (float)DateFile.instance.GetSkillLevel(HomeSystem.instance.levelUPSkillId));
		}
		return MaxStudyTurn(num, needLevel);
	}

	/// <summary>
	/// Returns 20 when the actor meets the need. At or above half the need, it returns
	/// 15*actor/need. Below half, it returns 10*actor/need. The result is never below 1. For
	/// example, with a need of 100, an actor at 60 gets 9, and an actor at 5 gets 1.
	/// </summary>
	public int MaxStudyTurn(int actorLevel, int needLevel)
	{
		int num = 0;
		if (actorLevel >= needLevel)
		{
			num = 20;
		}
		else if (actorLevel >= needLevel / 2)
		{
			num += Mathf.Min(15 * actorLevel / Mathf.Max(1, needLevel), 15);
		}
		else
		{
			num += Mathf.Min(10 * actorLevel / Mathf.Max(1, needLevel), 10);
		}
		return Mathf.Max(1, num);
	}

	/// <summary>
	/// Odds over 100 return 100 directly. Otherwise the base odds are scaled by the type's field
	/// 101 percent, then by the neighbours' summed field 102 percent. For example, 60 with +10%
	/// gives 66, and +20% more gives 79.2, which rounds to 79.
	/// </summary>
	public int GetStudyObbs(int index)
	{
		if (studyDiskId[index][1] > 100)
		{
			return 100;
		}
		int num = studyDiskId[index][0];
		float num2 = studyDiskId[index][1];
		num2 += num2 * (float)int.Parse(DateFile.instance.studyDiskDate[num][101]) / 100f;
		int num3 = 0;
		int[] studyGameobjectNeighbor = GetStudyGameobjectNeighbor(index);
		foreach (int num4 in studyGameobjectNeighbor)
		{
			if (num4 >= 0)
			{
				// If the last clicked cell is a neighbour and its type has a positive field 9,
				// that value replaces the computed odds entirely.
				if (studyDiskOk.Count > 0 && num4 == studyDiskOk[studyDiskOk.Count - 1] && int.Parse(DateFile.instance.studyDiskDate[studyDiskId[studyDiskOk[studyDiskOk.Count - 1]][0]][9]) > 0)
				{
					return int.Parse(DateFile.instance.studyDiskDate[studyDiskId[studyDiskOk[studyDiskOk.Count - 1]][0]][9]);
				}
				num3 += int.Parse(DateFile.instance.studyDiskDate[studyDiskId[num4][0]][102]);
			}
		}
		num2 += num2 * (float)num3 / 100f;
		return Mathf.Clamp(System.Convert.ToInt32(num2), 0, 100);
	}

	/// <summary>
	/// Power is the base power scaled by the type's field 2 percent. It then gets a summed
	/// percentage bonus from three sources. The first is excess turns times field 6. The second is
	/// successes times field 7. The third is each neighbour's field 3, plus field 4 per successful
	/// neighbour and field 5 per failed one.
	/// </summary>
	public int GetStudyPower(int index)
	{
		if (studyDiskId[index][2] <= 0 || GetStudyObbs(index) <= 0)
		{
			return 0;
		}
		int num = studyDiskId[index][0];
		float num2 = studyDiskId[index][2];
		num2 += num2 * (float)int.Parse(DateFile.instance.studyDiskDate[num][2]) / 100f;
		int num3 = 0;
		num3 += Mathf.Max(0, GetStudyTurn() - GetMaxStudyTurn()) * int.Parse(DateFile.instance.studyDiskDate[num][6]);
		num3 += GetStudyTurn(getOKSize: true) * int.Parse(DateFile.instance.studyDiskDate[num][7]);
		int[] studyGameobjectNeighbor = GetStudyGameobjectNeighbor(index);
		foreach (int num4 in studyGameobjectNeighbor)
		{
			if (num4 >= 0)
			{
				int num5 = studyDiskId[num4][0];
				num3 += int.Parse(DateFile.instance.studyDiskDate[num5][3]);
				if (studyDiskId[num4][3] == 3)
				{
					num3 += int.Parse(DateFile.instance.studyDiskDate[num][4]);
				}
				if (studyDiskId[num4][3] == 4)
				{
					num3 += int.Parse(DateFile.instance.studyDiskDate[num][5]);
				}
			}
		}
		num2 += num2 * (float)num3 / 100f;
		// When field 8 is positive, a cell clicked after the first also gains that percent of the
		// previous click's power. This recurses back along studyDiskOk, with integer division on
		// each step.
		if (studyDiskOk.Count > 1 && int.Parse(DateFile.instance.studyDiskDate[num][8]) > 0)
		{
			for (int j = 1; j < studyDiskOk.Count; j++)
			{
				if (studyDiskOk[j] == index)
				{
					num2 += (float)(GetStudyPower(studyDiskOk[j - 1]) * int.Parse(DateFile.instance.studyDiskDate[num][8]) / 100);
					break;
				}
			}
		}
		return Mathf.Max(0, System.Convert.ToInt32(num2));
	}

	private int GetStudyBaseMaxPower()
	{
		int num = 0;
		for (int i = 0; i < studyDiskOk.Count; i++)
		{
			if (studyDiskId[studyDiskOk[i]][3] == 3)
			{
				num += GetStudyPower(studyDiskOk[i]);
			}
		}
		return num;
	}

	/// <summary>
	/// The gain applied by StudyEnd and shown by UpdateStudy. It is the sum of successful cell
	/// powers, floored at 0.
	/// </summary>
	private int GetStudyMaxPower()
	{
		int studyBaseMaxPower = GetStudyBaseMaxPower();
		return Mathf.Max(0, studyBaseMaxPower);
	}

	/// <summary>
	/// Special types are 98 + Random.Range(3, count), which gives 101 up to 97 + count. The k-th
	/// cell after a hit has a 7*(k-1)% chance of being special, so the 16th is certain.
	/// </summary>
	private int SetStudyDiskId()
	{
		int result = 2;
		if (Random.Range(0, 100) < diskIdObbs)
		{
			diskIdObbs = 0;
			result = 98 + Random.Range(3, DateFile.instance.studyDiskDate.Count);
		}
		else
		{
			diskIdObbs += 7;
		}
		return result;
	}

	/// <summary>
	/// Power is 1 with 80% chance, 2 with 18%, and 3 with 2%.
	/// </summary>
	private int SetStudyDiskPower()
	{
		int result = 1;
		if (Random.Range(0, 100) < 20)
		{
			result++;
			if (Random.Range(0, 100) < 10)
			{
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// Slots 0 and 3 are the same-index neighbours at -1 and +1. Slots 1, 2, 4 and 5 cross between
	/// the 0..55 and 56..97 ranges. For example, 10 maps to 64, 65, 58 and 57, and 58 maps back to
	/// 10, 11, 3 and 2. SetNeighborId then blanks out slots that don't exist.
	/// </summary>
	private int[] GetStudyGameobjectNeighbor(int index)
	{
		int[] array = new int[6];
		array[0] = index - 1;
		array[3] = index + 1;
		if (index <= 55)
		{
			array[1] = index + 55 - index / 8;
			array[2] = index + 56 - index / 8;
			array[4] = index + 49 - index / 8;
			array[5] = index + 48 - index / 8;
		}
		else
		{
			array[1] = index - 48 + (index - 56) / 7;
			array[2] = index - 47 + (index - 56) / 7;
			array[4] = index - 55 + (index - 56) / 7;
			array[5] = index - 56 + (index - 56) / 7;
		}
		SetNeighborId(index, array);
		return array;
	}

	/// <summary>
	/// Reads the slot numbers after '|' in the cell object's name. It sets those slots to -1, and a
	/// negative entry leaves every slot untouched.
	/// </summary>
	private void SetNeighborId(int index, int[] neighbor)
	{
		string[] array = studyGameobject[index].name.Split('|')[1].Split(',');
		foreach (string s in array)
		{
			int num = int.Parse(s);
			if (num >= 0)
			{
				neighbor[num] = -1;
			}
		}
	}

	private void Start()
	{
		// Prepares the reusable window tween and hides the intro and outro images until a session
		// starts.
		SetTween();
		startStudyImage[0].transform.localPosition = new Vector3(0f, 0f, 0f);
		endStudyImage[0].transform.localPosition = new Vector3(0f, 0f, 0f);
		startStudyImage[0].gameObject.SetActive(value: false);
		endStudyImage[0].gameObject.SetActive(value: false);
		for (int i = 0; i < uiTitles.Length; i++)
		{
			uiTitles[i].text = DateFile.instance.massageDate[3013][0].Split('|')[i];
		}
	}

	private void Awake()
	{
		// Assigned in Awake so other components can use instance before Start runs.
		instance = this;
	}
}
