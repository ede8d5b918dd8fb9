/*
 * Drives the study and reading panels of the home screen and a few home-map helpers.
 * GetMaxStudyNeedCost and GetNeedInt turn DateFile tables and the main actor's stats into cost
 * figures. UpdateLevelUPSkillWindow and UpdateReadBookWindow display those figures and decide
 * whether the start buttons can be pressed. Selection and removal methods first set levelUPSkillId
 * or readBookId and then call the matching update. GetBuildingNeighbor supplies grid adjacency for
 * the neighbour discount, and a flag and array pair lets GetAllBuildingNeedResource reuse its
 * totals between the Start and Stop cache calls. Awake publishes the instance, and Start positions
 * the panels, fills the fixed labels and hides the windows.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class HomeSystem : MonoBehaviour
{
	//获取研读功法所需最大状态值
	private int[] GetMaxStudyNeedCost(int skillId, int skillLevel, int partId, int placeId, int buildingIndex, int neighborTyp, int StudyTyp)
	{
		// When teachingOpening divided by 100 is 4 (for example 400 to 499), fixed values are
		// returned. The cost is 25 for neighborTyp 66 and 2500 otherwise, and the percentage is
		// always 100.
		if (DateFile.instance.teachingOpening / 100 == 4)
		{
			if (neighborTyp == 66)
				return new int[] { 25, 100 };
			else
				return new int[] { 2500, 100 };
		}

		int needAttrId = 0;
		int neighborOffset = 0;
		int needBuildingPerfer = 0;
		int minNeed = 100;//百分比
		int needSkillType = 0;
		int mianActorId = DateFile.instance.MianActorID();
		// If column 65 of the building type equals 17, the gongFaDate columns, attributes from 601
		// and neighbour offset 101 are used. Otherwise the skillDate columns, attributes from 501
		// and offset 1 are used.
		if (int.Parse(DateFile.instance.basehomePlaceDate[DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex][0]][65]) == 17)
		{
			needAttrId = int.Parse(DateFile.instance.gongFaDate[skillId][1]);
			needBuildingPerfer = int.Parse(DateFile.instance.gongFaDate[skillId][66]);
			needSkillType = int.Parse(DateFile.instance.gongFaDate[skillId][2]);
			neighborOffset = 101;
			int nowValue = int.Parse(DateFile.instance.GetActorDate(mianActorId, 601 + needAttrId, true));
			int needBaseValue = int.Parse(DateFile.instance.gongFaDate[skillId][63]) + System.Convert.ToInt32(float.Parse(DateFile.instance.gongFaDate[skillId][64]) * skillLevel);
			// minNeed starts at 100 and shifts by half the gap between the required value and the
			// actor's value. For example, a need of 80 with 40 held gives 100 + 20 = 120. Holding
			// more than needed lowers it, and integer division truncates toward zero.
			minNeed += (needBaseValue - nowValue) / 2;
		}
		else
		{
			needAttrId = int.Parse(DateFile.instance.skillDate[skillId][3]);
			needBuildingPerfer = int.Parse(DateFile.instance.skillDate[skillId][8]);
			needSkillType = int.Parse(DateFile.instance.skillDate[skillId][2]);
			neighborOffset = 1;
			int nowValue = int.Parse(DateFile.instance.GetActorDate(mianActorId, 501 + needAttrId, true));
			int needBaseValue = int.Parse(DateFile.instance.skillDate[skillId][5]) + System.Convert.ToInt32(float.Parse(DateFile.instance.skillDate[skillId][6]) * skillLevel);
			minNeed += (needBaseValue - nowValue) / 2;
		}
		int neighborBonus = 0;
		// Edge cells come back as -1, and off-grid or empty cells are missing from the dictionary.
		// ContainsKey skips all of these.
		int[] neighbors = GetBuildingNeighbor(partId, placeId, buildingIndex);
		for (int i = 0; i < neighbors.Length; i++)
		{
			int neighborIndex = neighbors[i];
			if (DateFile.instance.homeBuildingsDate[partId][placeId].ContainsKey(neighborIndex))
			{
				int[] neighborData = DateFile.instance.homeBuildingsDate[partId][placeId][neighborIndex];
				int neighborId = neighborData[0];
				// A neighbour counts when its column neighborTyp minus the offset equals the
				// required attribute. Each such neighbour adds 5 per level (its element 1) to the
				// discount.
				if (neighborId > 0 && (int.Parse(DateFile.instance.basehomePlaceDate[neighborId][neighborTyp]) - neighborOffset) == needAttrId)
				{
					//临近同类建筑，按等级减少需求
					neighborBonus += neighborData[1] * 5;
				}
			}
		}

		int maxStudyNeedCost = 0;//最大偏差对应100%消耗

		// StudyTyp 0 gives a multiplier of 10, and any other value gives 350.
		int divFlag = StudyTyp == 0 ? 10 : 350;
		int[] divv = new int[0];
		// A needSkillType outside 1 to 9 leaves divv empty, which makes maxStudyNeedCost 0 and the
		// returned cost 0.
		switch (needSkillType)
		{
			case 1:
			case 2:
			case 3:
				divv = DateFile.instance.GongFaPowerPart[0];
				break;
			case 4:
			case 5:
				divv = DateFile.instance.GongFaPowerPart[1];
				break;
			case 6:
			case 7:
				divv = DateFile.instance.GongFaPowerPart[2];
				break;
			case 8:
			case 9:
				divv = DateFile.instance.GongFaPowerPart[3];
				break;
		}
		// The highest tier is the default. The loop then picks the first tier whose threshold is
		// at least skillLevel. For example, thresholds {30, 60, 100} with level 45 give tier 2.
		maxStudyNeedCost = needBuildingPerfer * divFlag * divv.Length;
		for (int d = 0; d < divv.Length; d++)
		{
			if (skillLevel <= divv[d])
			{
				maxStudyNeedCost = needBuildingPerfer * divFlag * (d + 1);
				break;
			}
		}

		// However many matching neighbours there are, the percentage never drops below 25.
		int newMinNeed = Mathf.Max(minNeed - neighborBonus, 25);
		// Integer division happens before the multiply by 5, so the cost is a multiple of 5. For
		// example, 7000 * 120 / 1000 = 840, and 840 * 5 = 4200. Element 1 is the percentage that
		// the window shows.
		return new int[] { Mathf.Max(maxStudyNeedCost * newMinNeed / 1000 * 5, 0), newMinNeed };
	}
	//更新升级功法窗口
	public void UpdateLevelUPSkillWindow()
	{
		int mainActorId = DateFile.instance.MianActorID();
		int nowHp = ActorMenu.instance.Hp(mainActorId, true);
		int maxHp = ActorMenu.instance.MaxHp(mainActorId);
		int nowSp = ActorMenu.instance.Sp(mainActorId, true);
		int maxSp = ActorMenu.instance.MaxSp(mainActorId);
		int useExp = 0;
		int useExpVal = DateFile.instance.gongFaExperienceP;
		levelUPNameText[0].text = DateFile.instance.massageDate[7007][1];
		int needDayTime = 20;
		// This default text shows a cost of 0. useExp stays 0 when no skill is selected.
		levelUPUseExpText.text = DateFile.instance.SetColoer(20002, string.Format("{1} / {0}", 0, useExpVal), false);
		if (levelUPSkillId > 0)
		{
			removeLevelUPButton.interactable = true;
			LevelUPBaseBack.SetActive(true);
			int nowLevel = 0;
			int needAttrId = 0;
			int needValue = 0;
			int needBaseValue = 0;
			int[] maxStudyNeedCost = new int[2];
			if (studySkillTyp == 17)
			{
				nowLevel = DateFile.instance.GetGongFaLevel(mainActorId, levelUPSkillId)[0];
				levelUPIcon.transform.parent.name = "GongFaIcon," + levelUPSkillId;
				levelUPIcon.tag = "GongFaIcon";
				levelUPIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[levelUPSkillId][98])];
				levelUPName.text = DateFile.instance.gongFaDate[levelUPSkillId][0];
				levelUPFLevelText.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetGongFaFLevel(mainActorId, levelUPSkillId, false);
				// Both branches pass neighborTyp 67 and StudyTyp 1, so the multiplier inside is
				// 350.
				maxStudyNeedCost = GetMaxStudyNeedCost(levelUPSkillId, nowLevel, homeMapPartId, homeMapPlaceId, homeMapbuildingIndex, 67, 1);
				useExp = maxStudyNeedCost[0];
				needAttrId = int.Parse(DateFile.instance.gongFaDate[levelUPSkillId][1]);
				needValue = int.Parse(DateFile.instance.GetActorDate(mainActorId, 601 + needAttrId, true));
				needBaseValue = int.Parse(DateFile.instance.gongFaDate[levelUPSkillId][63]) + System.Convert.ToInt32(float.Parse(DateFile.instance.gongFaDate[levelUPSkillId][64]) * nowLevel);
				levelUPTypText.text = DateFile.instance.baseSkillDate[needAttrId + 101][0];
			}
			else
			{
				nowLevel = DateFile.instance.GetSkillLevel(levelUPSkillId);
				levelUPIcon.name = "GongFaIcon," + levelUPSkillId;
				levelUPIcon.tag = "StudySkillIcon";
				levelUPIcon.GetComponent<Image>().sprite = GetSprites.instance.baseSkillIcon[int.Parse(DateFile.instance.skillDate[levelUPSkillId][3])];
				levelUPName.text = DateFile.instance.skillDate[levelUPSkillId][0];
				levelUPFLevelText.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetSkillFLevel(levelUPSkillId);
				maxStudyNeedCost = GetMaxStudyNeedCost(levelUPSkillId, nowLevel, homeMapPartId, homeMapPlaceId, homeMapbuildingIndex, 67, 1);
				useExp = maxStudyNeedCost[0];
				needAttrId = int.Parse(DateFile.instance.skillDate[levelUPSkillId][3]);
				needValue = int.Parse(DateFile.instance.GetActorDate(mainActorId, 501 + needAttrId, true));
				needBaseValue = int.Parse(DateFile.instance.skillDate[levelUPSkillId][5]) + System.Convert.ToInt32(float.Parse(DateFile.instance.skillDate[levelUPSkillId][6]) * nowLevel);
				levelUPTypText.text = DateFile.instance.baseSkillDate[needAttrId][0];
			}
			// Starting needs a level below 100 and at least 20 dayTime. The cost must be nonzero
			// and covered by gongFaExperienceP, and HP and SP must each be strictly below their
			// maximum.
			StartLevelUPButton.interactable = (nowLevel < 100 && DateFile.instance.dayTime >= needDayTime && useExp > 0 && useExpVal >= useExp && nowHp < maxHp && nowSp < maxSp);
			if (nowLevel < 100)
			{
				// The colour code depends on affordability. At level 100 the default 0-cost text
				// set above stays.
				levelUPUseExpText.text = DateFile.instance.SetColoer((useExpVal >= useExp) ? 20004 : 20010, string.Format("{1} / {0}  {2}", useExp, useExpVal, DateFile.instance.SetColoer(20002, "(" + maxStudyNeedCost[1] + "%)", false)), false);
			}
			levelUPSizeText.text = StudyWindow.instance.MaxStudyTurn(needValue, needBaseValue).ToString();
			levelUPLevelText.text = nowLevel + "%";
			levelUPNeedLevelText.text = string.Format("{0}{1}</color> / {2}", ActorMenu.instance.Color3(needValue, needBaseValue), needValue, needBaseValue);
			// In tutorial step 402, selecting a skill swaps tutorial window 9 for 10, and clearing
			// it swaps back.
			if (DateFile.instance.teachingOpening == 402)
			{
				Teaching.instance.RemoveTeachingWindow(9);
				Teaching.instance.SetTeachingWindow(10);
			}
		}
		else
		{
			StartLevelUPButton.interactable = false;
			removeLevelUPButton.interactable = false;
			LevelUPBaseBack.SetActive(false);
			levelUPTypText.text = DateFile.instance.massageDate[7006][0];
			levelUPSizeText.text = "0";
			levelUPNeedLevelText.text = DateFile.instance.SetColoer(20002, "0 / 0", false);
			if (DateFile.instance.teachingOpening == 402)
			{
				Teaching.instance.RemoveTeachingWindow(10);
				Teaching.instance.SetTeachingWindow(9);
			}
		}
		// useValue keeps the cost last displayed, which is 0 when nothing is chosen.
		useValue = useExp;
		levelUPActorLevelText.text = DateFile.instance.SetColoer((DateFile.instance.dayTime >= needDayTime) ? 20005 : 20010, DateFile.instance.dayTime + " / " + needDayTime, false);
		levelUPHpText.text = string.Format("{0}{1}</color> / {2}", ActorMenu.instance.Color1(nowHp, maxHp), nowHp, maxHp);
		levelUPHpBar.fillAmount = (float)nowHp / (float)maxHp;
		levelUPSpText.text = string.Format("{0}{1}</color> / {2}", ActorMenu.instance.Color1(nowSp, maxSp), nowSp, maxSp);
		levelUPSpBar.fillAmount = (float)nowSp / (float)maxSp;
	}

	//取消升级功法
	public void RemoveLevelUPSkill()
	{
		// Clearing the id and redrawing puts the window into its empty state.
		levelUPSkillId = 0;
		UpdateLevelUPSkillWindow();
	}

	//开始研习功法
	public void StartStudyGongFa()
	{
		// During any tutorial the study window opens directly. Otherwise confirmation dialog 506
		// is shown, with two texts taken from the '|'-separated message 7007 column 2.
		if (DateFile.instance.teachingOpening > 0)
		{
			StudyWindow.instance.SetStudyWindow();
			return;
		}
		YesOrNoWindow.instance.SetYesOrNoWindow(506, DateFile.instance.massageDate[7007][2].Split(new char[]
		{
			'|'
		})[0], DateFile.instance.massageDate[7007][2].Split(new char[]
		{
			'|'
		})[1], false, true);
	}

	//更新查看书籍窗口
	public void UpdateReadBookWindow()
	{
		// Book columns 901 and 902 are read later as the current and maximum values. Reading needs
		// 10 dayTime.
		int readNeedValue = 0;
		int readNeedInt = 0;
		int mainActorId = DateFile.instance.MianActorID();
		int needDayTime = 10;
		if (readBookId > 0)
		{
			removeReadBookButton.interactable = true;
			readBookBaseBack.SetActive(true);
			int needAttrId = 0;
			int needValue = 0;
			int nowLevel = 0;
			int nowFLevel = 0;
			// Column 32 of the book item gives the skill it teaches. GetBookPage gives the state
			// of each page of this copy.
			int realSkillId = int.Parse(DateFile.instance.GetItemDate(readBookId, 32, true));
			int[] pageNow = DateFile.instance.GetBookPage(readBookId);
			// Ten zeros stand in when the skill has no recorded reading progress.
			int[] readedPage = new int[10];
			if (studySkillTyp == 17)
			{
				if (DateFile.instance.gongFaBookPages.ContainsKey(realSkillId))
				{
					readedPage = DateFile.instance.gongFaBookPages[realSkillId];
				}
				needAttrId = int.Parse(DateFile.instance.gongFaDate[realSkillId][1]);
				needValue = DateFile.instance.GetActorValue(mainActorId, 601 + needAttrId, true);
				nowLevel = DateFile.instance.GetGongFaLevel(mainActorId, realSkillId)[0];
				nowFLevel = DateFile.instance.GetGongFaFLevel(mainActorId, realSkillId, false);
				readBookIcon.transform.parent.name = "GongFaIcon," + realSkillId;
				readBookIcon.tag = "GongFaIcon";
				readBookIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[realSkillId][98])];
				readBookFLevelText.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetGongFaFLevel(mainActorId, realSkillId, false);
				bookTypText.text = DateFile.instance.baseSkillDate[needAttrId + 101][0];
			}
			else
			{
				if (DateFile.instance.skillBookPages.ContainsKey(realSkillId))
				{
					readedPage = DateFile.instance.skillBookPages[realSkillId];
				}
				needAttrId = int.Parse(DateFile.instance.skillDate[realSkillId][3]);
				needValue = DateFile.instance.GetActorValue(mainActorId, 501 + needAttrId, true);
				nowLevel = DateFile.instance.GetSkillLevel(realSkillId);
				nowFLevel = DateFile.instance.GetSkillFLevel(realSkillId);
				readBookIcon.name = "GongFaIcon," + realSkillId;
				readBookIcon.tag = "StudySkillIcon";
				readBookIcon.GetComponent<Image>().sprite = GetSprites.instance.baseSkillIcon[int.Parse(DateFile.instance.skillDate[realSkillId][3])];
				readBookFLevelText.text = (DateFile.instance.actorSkills.ContainsKey(realSkillId) ? (DateFile.instance.massageDate[2003][0] + DateFile.instance.GetSkillFLevel(realSkillId)) : (DateFile.instance.massageDate[2003][0] + "0"));
				bookTypText.text = DateFile.instance.baseSkillDate[needAttrId][0];
			}
			readBookName.text = DateFile.instance.GetItemDate(readBookId, 0, true);
			readBookLevelText.text = nowLevel + "%";
			readBookFLevelText.text = DateFile.instance.massageDate[2003][0] + nowFLevel;
			needIntText.text = GetNeedInt(needValue, realSkillId) + "%";

			readNeedValue = int.Parse(DateFile.instance.GetItemDate(readBookId, 901, true));
			readNeedInt = int.Parse(DateFile.instance.GetItemDate(readBookId, 902, true));
			// Reading can start only when column 901 of the book is above 0 and dayTime is at
			// least 10.
			startReadBookButton.interactable = (readNeedValue > 0 && DateFile.instance.dayTime >= needDayTime);
			for (int i = 0; i < pageIcon.Length; i++)
			{
				// A read page with value 1 or at most -100 shows label segment 2 and 100%.
				// Otherwise the label is segment 0 if the copy's page is 1 and segment 1 if not,
				// each followed by the absolute progress. Both arrays need at least
				// pageIcon.Length entries.
				readedPageText[i].text = ((readedPage[i] == 1 || readedPage[i] <= -100) ? (DateFile.instance.SetColoer(20005, DateFile.instance.massageDate[7009][0].Split(new char[]
				{
					'|'
				})[2], false) + "\n100%") : ((pageNow[i] == 1) ? (DateFile.instance.SetColoer(20004, DateFile.instance.massageDate[7009][0].Split(new char[]
				{
					'|'
				})[0], false) + "\n" + Mathf.Abs(readedPage[i]) + "%") : (DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[7009][0].Split(new char[]
				{
					'|'
				})[1], false) + "\n" + Mathf.Abs(readedPage[i]) + "%")));
				// The page sprite index is offset by one, so a page value of 0 picks sprite 1.
				// Sprite 0 is kept for the empty state.
				pageIcon[i].sprite = GetSprites.instance.bookPageIcon[1 + pageNow[i]];
			}
			readTurnText.text = string.Format("{0}{1}</color> / {2}", ActorMenu.instance.Color3(readNeedValue, readNeedInt), readNeedValue, readNeedInt);
			// In tutorial step 400, tutorial windows 3 and 4 swap depending on whether a book is
			// chosen.
			if (DateFile.instance.teachingOpening == 400)
			{
				Teaching.instance.RemoveTeachingWindow(3);
				Teaching.instance.SetTeachingWindow(4);
			}
		}
		else
		{
			startReadBookButton.interactable = false;
			removeReadBookButton.interactable = false;
			readBookBaseBack.SetActive(false);
			bookTypText.text = DateFile.instance.massageDate[7006][0];
			needIntText.text = DateFile.instance.SetColoer(20002, "100%", false);
			for (int j = 0; j < pageIcon.Length; j++)
			{
				pageIcon[j].sprite = GetSprites.instance.bookPageIcon[0];
				readedPageText[j].text = DateFile.instance.massageDate[7006][0];
			}
			readTurnText.text = DateFile.instance.SetColoer(20002, "0 / 0", false);
			if (DateFile.instance.teachingOpening == 400)
			{
				Teaching.instance.RemoveTeachingWindow(4);
				Teaching.instance.SetTeachingWindow(3);
			}
		}

		actorIntText.text = DateFile.instance.SetColoer(DateFile.instance.dayTime >= needDayTime ? 20005 : 20010, DateFile.instance.dayTime + " / " + needDayTime, false);
	}

	//计算阅读所需消耗百分比
	public int GetNeedInt(int actorValue, int readSkillId)
	{
		// Any tutorial, or a skill id of 0, gives a flat 100.
		if (DateFile.instance.teachingOpening != 0)
		{
			return 100;
		}
		if (readSkillId == 0)
		{
			return 100;
		}
		int num = 100;
		// ratio is actorValue * 100 / the required value (skillDate column 15 or gongFaDate column
		// 73), capped at 100, and the result is 100 + 900 - 10 * ratio. For example, ratio 50
		// gives 500, and ratio 100 gives 100.
		num += ((studySkillTyp != 17) ? (900 - 1000 * Mathf.Min(actorValue * 100 / int.Parse(DateFile.instance.skillDate[readSkillId][15]), 100) / 100) : (900 - 1000 * Mathf.Min(actorValue * 100 / int.Parse(DateFile.instance.gongFaDate[readSkillId][73]), 100) / 100));
		// When readPower is set, 0 is returned before the floor of 50 is applied.
		if (DateFile.instance.readPower)
		{
			return (0);
		}
		return Mathf.Max(50, num);
	}

	//左侧列表打开选择书籍窗口
	public void SetChooseBookWindow()
	{
		bookWindow.SetActive(true);
		// SetUpdate(true) runs the slide on unscaled time, so it still animates while timeScale is
		// 0.
		bookWindow.GetComponent<RectTransform>().DOLocalMoveY(0f, 0.2f, false).SetUpdate(true).SetEase(Ease.OutBack);
		SetBook();
		// The confirm button stays disabled until UpdateBookInformation picks a book whose column
		// 901 is above 0.
		chooseBookButton.interactable = false;
		setBookWindowMask.gameObject.SetActive(true);
		setBookWindowMask.DOFade(0.6f, 0.3f).SetUpdate(true);
	}

	//关闭选择书籍窗口
	public void CloseBookWindow()
	{
		// Each object is deactivated only in OnComplete, so it stays visible while it slides or
		// fades out.
		bookWindow.GetComponent<RectTransform>().DOLocalMoveY(1200f, 0.2f, false).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(delegate ()
			{
				this.bookWindow.SetActive(false);
			}
		);
		setBookWindowMask.DOFade(0f, 0.3f).SetUpdate(true).OnComplete(delegate ()
			{
				this.setBookWindowMask.gameObject.SetActive(false);
			}
		);
	}

	//设置所有母本列表
	private void SetBook()
	{
		RemoveBook();
		int mainActorId = DateFile.instance.MianActorID();
		// The candidates are inventory items from GetActorItems with argument 5, plus the books in
		// slots 308 to 310 whose column 31 equals studySkillTyp.
		List<int> list = new List<int>(ActorMenu.instance.GetActorItems(mainActorId, 5).Keys);
		for (int i = 0; i < 3; i++)
		{
			int bookId = int.Parse(DateFile.instance.GetActorDate(mainActorId, 308 + i, false));
			if (bookId > 0 && int.Parse(DateFile.instance.GetItemDate(bookId, 31, true)) == studySkillTyp)
			{
				list.Add(bookId);
			}
		}
		List<int> sorts = DateFile.instance.GetItemSort(list);
		for (int index = 0; index < sorts.Count; index++)
		{
			int id = sorts[index];
			// The inventory items have not been filtered yet, so column 31 is checked again here.
			if (int.Parse(DateFile.instance.GetItemDate(id, 31, true)) == studySkillTyp)
			{
				GameObject bookObject = Instantiate<GameObject>(bookIcon, Vector3.zero, Quaternion.identity);
				bookObject.name = "Item," + id;
				bookObject.transform.SetParent(bookHolder, false);
				// The shared ToggleGroup lets only one book be selected at a time.
				bookObject.GetComponent<Toggle>().group = bookHolder.GetComponent<ToggleGroup>();
				Image itemBack = bookObject.transform.Find("ItemBack").GetComponent<Image>();
				itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(id, 4, true))];
				itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(id, 8, true)));
				GameObject itemIcon = bookObject.transform.Find("ItemIcon").gameObject;
				itemIcon.name = "ItemIcon," + id;
				itemIcon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(id, 98, true))];
				int nowDurability = int.Parse(DateFile.instance.GetItemDate(id, 901, true));
				int maxDurability = int.Parse(DateFile.instance.GetItemDate(id, 902, true));
				bookObject.transform.Find("ItemHpText").GetComponent<Text>().text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(nowDurability, maxDurability), nowDurability, maxDurability);
				int[] bookPage = DateFile.instance.GetBookPage(id);
				Transform pageBack = bookObject.transform.Find("PageBack");
				for (int i = 0; i < pageBack.childCount; i++)
				{
					// Pages with value 1 are tinted green. bookPage needs at least as many entries
					// as PageBack has children.
					if (bookPage[i] == 1)
					{
						pageBack.GetChild(i).GetComponent<Image>().color = new UnityEngine.Color(0.39215687f, 0.78431374f, 0f, 1f);
					}
				}
			}
		}
	}

	//移除母本列表
	private void RemoveBook()
	{
		for (int i = 0; i < bookHolder.childCount; i++)
		{
			// Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
			// and the indices stay valid during the loop.
			Destroy(bookHolder.GetChild(i).gameObject);
		}
	}

	//选择母本
	public void UpdateBookInformation(int id)
	{
		// Only the id is stored here. The read window is redrawn when SetReadBookId confirms the
		// choice.
		readBookId = id;

		chooseBookButton.interactable = int.Parse(DateFile.instance.GetItemDate(readBookId, 901, true)) > 0;
	}

	//确认选择书籍
	public void SetReadBookId()
	{
		UpdateReadBookWindow();
		CloseBookWindow();
	}

	//移除阅读id
	public void RemoveReadBook()
	{
		readBookId = 0;
		UpdateReadBookWindow();
	}

	//开始阅读
	public void StartReadBook()
	{
		// This follows the same pattern as StartStudyGongFa: a direct window during a tutorial,
		// and otherwise dialog 509 with texts from message 7009 column 1.
		if (DateFile.instance.teachingOpening > 0)
		{
			ReadBook.instance.SetReadBookWindow();
			return;
		}
		YesOrNoWindow.instance.SetYesOrNoWindow(509, DateFile.instance.massageDate[7009][1].Split(new char[]
		{
			'|'
		})[0], DateFile.instance.massageDate[7009][1].Split(new char[]
		{
			'|'
		})[1], false, true);
	}

	//获取建筑邻近地块
	public int[] GetBuildingNeighbor(int partId, int placeId, int buildingIndex, int size = 1)
	{
		// line is the row width from map column 32. Cells are numbered row by row, so ±1 is
		// horizontal and ±line is vertical.
		int line = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 32));
		if (size > 1)
		{
			// The twelve cells are the four orthogonal cells, the four diagonals, and then the
			// cells two steps away horizontally and vertically.
			int[] array = new int[]
			{
				buildingIndex - 1,
				buildingIndex + 1,
				buildingIndex - line,
				buildingIndex + line,
				buildingIndex - line - 1,
				buildingIndex - line + 1,
				buildingIndex + line - 1,
				buildingIndex + line + 1,
				buildingIndex - 2,
				buildingIndex + 2,
				buildingIndex - line * 2,
				buildingIndex + line * 2
			};
			if (buildingIndex % line == 0)
			{
				array[0] = -1;
				array[4] = -1;
				array[6] = -1;
				array[8] = -1;
			}
			if ((buildingIndex + 1) % line == 0)
			{
				array[1] = -1;
				array[5] = -1;
				array[7] = -1;
				array[9] = -1;
			}
			// One column from the left edge, only the two-step-left cell would wrap. Vertical
			// entries are never bounds-checked here.
			if ((buildingIndex - 1) % line == 0)
			{
				array[8] = -1;
			}
			if ((buildingIndex + 2) % line == 0)
			{
				array[9] = -1;
			}
			return array;
		}
		// size 1 returns the four orthogonal cells, with the same wrap masking.
		int[] array2 = new int[]
		{
			buildingIndex - 1,
			buildingIndex + 1,
			buildingIndex - line,
			buildingIndex + line
		};
		if (buildingIndex % line == 0)
		{
			array2[0] = -1;
		}
		if ((buildingIndex + 1) % line == 0)
		{
			array2[1] = -1;
		}
		return array2;
	}

	//开始建筑所有资源消耗缓存
	public void StartAllBuildingNeedResourceCache()
	{
		// While this flag is set, the next GetAllBuildingNeedResource call stores its totals and
		// later calls reuse them.
		cacheCalcResourceUPValue = true;
	}

	//停止
	public void StopAllBuildingNeedResourceCache()
	{
		cacheCalcResourceUPValue = false;
		// Clearing the array means a later cache session starts from fresh totals.
		cacheCalcBaseNeed = null;
	}

	//获取可使用的所有建筑的消耗储存值
	public int[] GetAllBuildingNeedResource()
	{
		// A cache hit returns the same array instance, so a caller that changes it also changes
		// the cached totals.
		if (cacheCalcResourceUPValue && cacheCalcBaseNeed != null)
		{
			return cacheCalcBaseNeed;
		}
		// There are six slots indexed by resourceTyp - 1, so the types expected are 1 to 6.
		int[] restNeed = new int[6];
		foreach (int partId in DateFile.instance.baseHomeDate.Keys)
		{
			Dictionary<int, int> places = DateFile.instance.baseHomeDate[partId];
			foreach (int mapAreaIndex in places.Keys)
			{
				// Places whose baseHomeDate value is 0 are skipped.
				if (places[mapAreaIndex] != 0)
				{
					bool isTaiWu = IsTaiWu(partId, mapAreaIndex);
					Dictionary<int, int[]> buildings = DateFile.instance.homeBuildingsDate[partId][mapAreaIndex];
					foreach (int buildingIndex in buildings.Keys)
					{
						int[] building = buildings[buildingIndex];
						int resourceTyp = int.Parse(DateFile.instance.basehomePlaceDate[building[0]][73]);
						// A building counts only when column 73 of its type is positive and its
						// elements 3 and 6 are both 0 or less.
						if (resourceTyp > 0 && building[3] <= 0 && building[6] <= 0)
						{
							// The amount is column 74, doubled away from the home place. For
							// example, 30 counts as 60.
							restNeed[resourceTyp - 1] += int.Parse(DateFile.instance.basehomePlaceDate[building[0]][74]) * (isTaiWu ? 1 : 2);
						}
					}
				}
			}
		}
		if (cacheCalcResourceUPValue)
		{
			cacheCalcBaseNeed = restNeed;
		}
		return restNeed;
	}

	//获取建筑资源需求值
	public int GetBuildingNeedResource(int partId, int placeId, int buildingIndex)
	{
		int[] building = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
		int buildingId = building[0];
		// This is the same doubling rule for a single building, without the checks on elements 3
		// and 6.
		int needResource = int.Parse(DateFile.instance.basehomePlaceDate[buildingId][74]) * (IsTaiWu(partId, placeId) ? 1 : 2);
		return needResource;
	}

	//判定是否本故里
	private bool IsTaiWu(int partId, int placeId)
	{
		// The place counts as home when column 96 of its map data equals 1.
		bool result = int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 96)) == 1;
		return result;
	}

	//查看家族技能
	public void ShowSkillView()
	{
		// A second call hides the view and restores the home-view size buttons.
		if (skillView.activeSelf)
		{
			for (int i = 0; i < skillViewSizeButton.Length; i++)
			{
				skillViewSizeButton[i].SetActive(false);
				homeViewSizeButton[i].SetActive(true);
			}
			skillView.SetActive(false);
			return;
		}
		SetFamilySkill();
		for (int j = 0; j < skillViewSizeButton.Length; j++)
		{
			skillViewSizeButton[j].SetActive(true);
			homeViewSizeButton[j].SetActive(false);
		}
		skillView.SetActive(true);
		if (!skillNames.activeSelf)
		{
			// The names panel is enabled through a coroutine, one frame later.
			StartCoroutine(ShowSkillViewName());
		}
	}

	//显示技能名称
	private IEnumerator ShowSkillViewName()
	{
		// Enabling waits until the end of the frame before the names are shown and reset to the
		// origin.
		yield return new WaitForEndOfFrame();
		skillNames.SetActive(true);
		skillNames.transform.localPosition = new Vector3(0f, 0f, 0f);
		yield break;
	}

	//设置家族技能
	private void SetFamilySkill()
	{
		int mainActorId = DateFile.instance.MianActorID();
		for (int i = 0; i < baseHomeActorSkill.Length; i++)
		{
			Transform skillBack = baseHomeActorSkill[i];
			// The skill type id is the second comma-separated part of the object name. For
			// example, "Skill,3" gives 3.
			int skillTypId = int.Parse(skillBack.gameObject.name.Split(new char[]
			{
				','
			})[1]);
			int value = int.Parse(DateFile.instance.GetActorDate(mainActorId, 501 + skillTypId, true));
			skillBack.Find("FamilyLevelText").GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + DateFile.instance.GetFamilySkillLevel(skillTypId, false);
			// The colour code is 20002 + clamp((value - 20) / 10, 0, 8). For example, a value of
			// 55 gives 20005.
			skillBack.Find("LevelText").GetComponent<Text>().text = DateFile.instance.SetColoer(20002 + Mathf.Clamp((value - 20) / 10, 0, 8), DateFile.instance.massageDate[2002][0] + value, false);
		}
		for (int j = 0; j < skillLevelTexts.Length; j++)
		{
			int skillTypId = int.Parse(skillLevelTexts[j].name.Split(new char[]
			{
				','
			})[1]);
			for (int k = 0; k < 9; k++)
			{
				// Columns 1 to 9 of baseSkillDate list the nine skills of each type.
				int skillId = int.Parse(DateFile.instance.baseSkillDate[skillTypId][1 + k]);
				GameObject levelText = skillLevelTexts[j].Find("SkillLevelText," + k).gameObject;
				if (DateFile.instance.actorSkills.ContainsKey(skillId))
				{
					levelText.GetComponent<Text>().text = string.Format("{0}%  {1}", DateFile.instance.GetSkillLevel(skillId), DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[2003][0] + DateFile.instance.GetSkillFLevel(skillId), false));
				}
				else
				{
					// Skills the actor has not learned show a blank level.
					levelText.GetComponent<Text>().text = "";
				}
			}
		}
	}

	private void Awake()
	{
		// The static instance is set in Awake, before any Start method runs.
		instance = this;
	}

	private void Start()
	{
		// Windows moved to 1200, 1800 or 2000 start off-screen and are tweened into view later.
		skillView.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		homeSystem.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		SkillStudyWindow.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		newBuildingWindowBack.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		buildingUPWindowBack.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		removeBuildingWindowBack.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		shopWindowBack.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		favorChangeBack.transform.localPosition = new UnityEngine.Vector3(25f, -300f, 0f);
		noActorBack.transform.localPosition = new UnityEngine.Vector3(25f, -25f, 0f);
		gongfaBack.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		buildingWindow.anchoredPosition = new UnityEngine.Vector3(1800f, 25f, 0f);
		setStudyWindow.transform.localPosition = new UnityEngine.Vector3(2000f, 0f, 0f);
		bookWindow.transform.localPosition = new UnityEngine.Vector3(0f, 1200f, 0f);
		studyWindow.transform.localPosition = new UnityEngine.Vector3(-20f, 1200f, 0f);
		for (int i = 0; i < uiTitles.Length; i++)
		{
			// Each title takes segment i of message 3005, so there must be at least
			// uiTitles.Length segments.
			uiTitles[i].text = DateFile.instance.massageDate[3005][0].Split(new char[]
			{
				'|'
			})[i];
		}
		for (int j = 0; j < pageNameText.Length; j++)
		{
			// Page names skip segment 0 of message 8.
			pageNameText[j].text = DateFile.instance.massageDate[8][0].Split(new char[]
			{
				'|'
			})[j + 1];
		}
		for (int k = 0; k < baseHomeActorSkill.Length; k++)
		{
			Transform t = baseHomeActorSkill[k];
			t.Find("NameText").GetComponent<Text>().text = DateFile.instance.baseSkillDate[int.Parse(t.gameObject.name.Split(new char[]
			{
				','
			})[1])][0];
		}
		for (int l = 0; l < skillNameTexts.Length; l++)
		{
			int skillTypId = int.Parse(skillNameTexts[l].name.Split(new char[]
			{
				','
			})[1]);
			for (int i2 = 0; i2 < 9; i2++)
			{
				skillNameTexts[l].Find("SkillName," + i2).Find("Text," + i2).GetComponent<Text>().text = DateFile.instance.skillDate[int.Parse(DateFile.instance.baseSkillDate[skillTypId][1 + i2])][0];
			}
		}
		// The windows are hidden only after their labels are filled, and then the home map display
		// is refreshed.
		setStudyWindow.gameObject.SetActive(false);
		setStudyWindowMask.gameObject.SetActive(false);
		setBookWindowMask.gameObject.SetActive(false);
		bookWindow.SetActive(false);
		homeSystem.SetActive(false);
		buildingWindow.gameObject.SetActive(false);
		actorListWindow.SetActive(false);
		studyWindow.SetActive(false);
		DateFile.instance.UpdateHomeMapShow();
	}


}
