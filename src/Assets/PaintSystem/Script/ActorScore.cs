/*
 * Shows an actor's score split into seven categories, lets the player spend it on rewards, and
 * holds world-setting choices until the window closes. SetActorScoreWindow copies the world
 * settings from DateFile into private fields and toggles. ShowActorScoreMassage rebuilds every
 * total and reward button each time something changes. A reward goes through GetScoreBooty, then a
 * confirmation dialog or the study panel, then DoGetScoreBooty or DoRemoveChooseGongFa, and each
 * one is logged in useScore. Closing writes the settings back and grants a resource from the
 * unspent score, or returns to the start menu when showActorId is -1. isShowActorScoreWindow
 * blocks re-entry during the 0.3-second slides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ActorScore : MonoBehaviour
{
	/// <summary>
	/// Singleton assigned in Awake; every method here reads shared game data through
	/// DateFile.instance, and the confirmation dialogs go through YesOrNoWindow.instance.
	/// </summary>
	public static ActorScore instance;
	public GameObject actorScoreWindow;                        //角色分数窗口

	public Text getScoreMassageText;                           //角色分数信息文本
	public Text[] uiText;                                      //各种文本

	public Text[] scoreBootyName;                              //积分奖励名
	public Text[] scoreBootyValue;                             //积分奖励积分
	public Text scoreBaseMassage;                              //积分信息解释
	public Button[] scoreBootyButton;                          //积分奖励获取按钮
	public Text actorName;                                     //角色名
	public ActorFace actorFace;                                //角色头像
	public Toggle[] setAgeTimeToggles;                         //游戏时长选项按钮
	public Toggle[] setEnemyBornToggles;                       //敌人诞生概率选项按钮
	public Toggle[] setEnemySizeToggles;                       //敌人实力选项按钮
	public Toggle[] setXXSpeedToggles;                         //世界治安选项按钮
	public Toggle[] setWorldResourceToggles;                   //世界资源选项按钮
	public Text allGetScoreText;                               //角色获得积分文本
	public RectTransform setStudyWindow;                       //选择研读功法窗口
	public Image setStudyWindowMask;                           //选择研读功法窗口遮罩界面
	public Image gongFaBackImage;                              //功法封面大图
	public GameObject studygongFa;                             //功法按钮预设体
	public Transform gongFaHolder;                             //功法按钮放置处
	public Button setGongFaButton;                             //设定学习功法按钮
	public Transform[] baseMianActorGongFa;                    //角色所熟悉的功法
    public Transform gongFaListHolder;                         //人物功法列表

	/// <summary>
	/// Gongfa id picked in the study panel through UpdateGongFaInformation. SetSetStudyWindow
	/// resets it to 0, and DoRemoveChooseGongFa uses it as the key.
	/// </summary>
	private int chooseStudyId = 0;                             //選中了功法的id
	/// <summary>
	/// These five fields hold the pending world settings. SetActorScoreWindow loads them from
	/// DateFile, the setters below change them, and CloseScoreWindow copies them back only when
	/// showActorId is not -1.
	/// </summary>
	private int setAgeTime = 0;                                //原来的时间偏移
	private int setEnemyBorn = 0;                              //原来的敌人诞生偏移
	private int setEnemySize = 0;                              //原来的敌人实力偏移
	private int setXXLevel = 0;                                //原来的世界治安偏移
    private int setWorldResource = 0;                          //原来的世界资源偏移
	/// <summary>
	/// True while an open or close slide is running, so a second ShowActorScoreWindow call is
	/// ignored. The two coroutines set it back to false after 0.3 s.
	/// </summary>
	private bool isShowActorScoreWindow = false;               //角色分数窗口是否弹出中
	public GameObject[] getImage;                              //积分获得图片
	public Transform getImageHolder;                           //图片动画父物体
	public Text[] getImageName;                                //积分获得名字
	public Text[] getImageMassage;                             //积分获得简介
	/// <summary>
	/// -1 puts the window in a locked mode: scores come from the main actor, only the current
	/// setting toggles stay interactable, reward buttons are disabled, and closing goes back to the
	/// start menu.
	/// </summary>
	private int showActorId = 0;                               //当前角色详情显示的角色id
	/// <summary>
	/// True during the 0.3 s fade-out of the reward image, so ShowEndMassage ignores clicks until
	/// GetImageShowDone clears it.
	/// </summary>
	private bool getImgaeEnd = false;                          //获得分数图片演出结束
	/// <summary>
	/// One-based reward index into scoreBootyDate, recorded by GetScoreBooty once the reward is
	/// affordable.
	/// </summary>
	private int chooseBootyTyp = 0;                            //查看的积分种类
	/// <summary>
	/// Reward types redeemed since the window last opened; ShowActorScoreWindow clears it. Each
	/// entry takes its reward's cost off the available score and disables that reward's button, so
	/// a reward can be taken once per opening.
	/// </summary>
	private List<int> useScore = new List<int>();              //已经兑换过了的积分列表

	/// <summary>
	/// The setters only change the pending values; DateFile stays unchanged until the window is
	/// closed for a real actor.
	/// </summary>
	public void SetAgetTime(int vaule) {
		setAgeTime = vaule;
	}

	public void SetEnemyBorn(int vaule) {
		setEnemyBorn = vaule;
	}

	public void SetEnemySize(int vaule) {
		setEnemySize = vaule;
	}

	public void SetXXLevel(int vaule) {
		setXXLevel = vaule;
	}

    public void SetWorldResource(int vaule)
    {
        setWorldResource = vaule;
    }

    //打开角色分数信息界面
    public void ShowActorScoreWindow(int actorId)
	{
		// Ignore calls made while a slide animation is still running.
		if (isShowActorScoreWindow)
		{
			return;
		}
		isShowActorScoreWindow = true;
		// Clear the redeemed list before the totals are computed, so all earned score shows as
		// unspent.
		useScore.Clear();
		SetActorScoreWindow(actorId);
		DateFile.instance.oldMianActorId = -1;
		actorScoreWindow.SetActive(true);
		// Start 1200 units above and tween down over 0.3 s. SetUpdate(true) runs the tween on
		// unscaled time, so it still moves when the game's time scale is zero.
		actorScoreWindow.transform.localPosition = Vector3.up * 1200f;
		actorScoreWindow.transform.DOLocalMoveY(0f, 0.3f).SetUpdate(true).SetEase(Ease.OutBack);
		TipsWindow.instance.showTipsTime = -100;

		YesOrNoWindow.instance.ShwoWindowMask(actorScoreWindow.transform, true, 0.75f, 0.2f);
		// Uses a realtime wait of the same 0.3 s as the tween to clear the re-entry flag.
		StartCoroutine(ScoreWindowOpened(0.3f));
	}

	IEnumerator ScoreWindowOpened(float waitTime)
	{
		yield return new WaitForSecondsRealtime(waitTime);
		isShowActorScoreWindow = false;
	}

	//确认是否关闭分数界面
	public void CloseActorScoreWindow()
	{
		// In locked mode the window closes at once; otherwise the player must first confirm
		// through dialog 805.
		if (showActorId == -1)
		{
			CloseScoreWindow();
		}
		else
		{
			YesOrNoWindow.instance.SetYesOrNoWindow(805, DateFile.instance.massageDate[23][5].Split('|')[0],
				DateFile.instance.massageDate[23][5].Split('|')[1]);
		}
	}

	//关闭分数信息界面
	public void CloseScoreWindow()
	{
		// Block reopening until the close slide finishes and ScoreWindowCloseed clears the flag.
		isShowActorScoreWindow = true;
		if (showActorId != -1)
		{
			int mainActor = DateFile.instance.MianActorID();
			// Gives the main actor a quarter of the unspent score as resource 6, using integer
			// division: 250 unspent adds 62. The call also refreshes the score texts.
			UIDate.instance.ChangeResource(mainActor, 6, ShowActorScoreMassage() * 25 / 100);
			DateFile.instance.ageTime = setAgeTime;
			DateFile.instance.enemyBorn = setEnemyBorn;
			DateFile.instance.enemySize = setEnemySize;
			DateFile.instance.xxLevel = setXXLevel;
            DateFile.instance.worldResource = setWorldResource;
			// Refreshes the resource displays for indices 0 to 5.
			for (int i = 0; i < 6; i++)
			{
				UIDate.instance.UpdateResourceUPText(i);
			}
		}

		actorScoreWindow.transform.DOLocalMoveY(1200f, 0.3f).SetUpdate(true).SetEase(Ease.OutBack);
		StartCoroutine(ScoreWindowCloseed(0.3f));
	}

	IEnumerator ScoreWindowCloseed(float waitTime)
	{
		yield return new WaitForSecondsRealtime(waitTime);
		isShowActorScoreWindow = false;
		actorScoreWindow.SetActive(false);
		YesOrNoWindow.instance.ShwoWindowMask(actorScoreWindow.transform, false, 0.75f, 0.2f);
		// Only the locked mode leaves the game after the window has hidden.
		if (showActorId == -1)
		{
			DateFile.instance.BackToStartMenu();
		}
	}

	private void SetActorScoreWindow(int actorId)
	{
		showActorId = actorId;
		// Snapshot the current settings. Each setting value is also used as an index into its
		// toggle array, so it must be below that array's length.
		setAgeTime = DateFile.instance.ageTime;
		setEnemyBorn = DateFile.instance.enemyBorn;
		setEnemySize = DateFile.instance.enemySize;
		setXXLevel = DateFile.instance.xxLevel;
        setWorldResource = DateFile.instance.worldResource;

        setAgeTimeToggles[DateFile.instance.ageTime].isOn = true;
		setEnemyBornToggles[DateFile.instance.enemyBorn].isOn = true;
		setEnemySizeToggles[DateFile.instance.enemySize].isOn = true;
		setXXSpeedToggles[DateFile.instance.xxLevel].isOn = true;
        setWorldResourceToggles[DateFile.instance.worldResource].isOn = true;

        // For a real actor every option can be chosen. In locked mode only the option already set
        // stays interactable, which freezes the choice.
        for (int i = 0; i < setAgeTimeToggles.Length; i++)
		{
			setAgeTimeToggles[i].interactable = actorId != -1 || i == DateFile.instance.ageTime;
		}
		for (int i = 0; i < setEnemyBornToggles.Length; i++)
		{
			setEnemyBornToggles[i].interactable = actorId != -1 || i == DateFile.instance.enemyBorn;
		}
		for (int i = 0; i < setEnemySizeToggles.Length; i++)
		{
			setEnemySizeToggles[i].interactable = actorId != -1 || i == DateFile.instance.enemySize;
		}
		for (int i = 0; i < setXXSpeedToggles.Length; i++)
		{
			setXXSpeedToggles[i].interactable = actorId != -1 || i == DateFile.instance.xxLevel;
		}
        for (int i = 0; i < setWorldResourceToggles.Length; i++)
        {
            setWorldResourceToggles[i].interactable = actorId != -1 || i == DateFile.instance.worldResource;
        }

        // Heading with the samsara count, one lower for a real actor: with samsara 3 it shows 2
        // for an actor and 3 in locked mode.
        uiText[0].text = DateFile.instance.massageDate[15][3].Split('|')[0] + DateFile.instance.massageDate[16][1] +
						(actorId != -1 ? (DateFile.instance.samsara - 1) : DateFile.instance.samsara)
						 + DateFile.instance.massageDate[16][2];
		// Locked mode puts the colored name of actor 0 in front of the second message part; a real
		// actor gets the first part.
		scoreBaseMassage.text = actorId == -1 ? (DateFile.instance.SetColoer(20008, DateFile.instance.GetActorName(0, false)) +
						DateFile.instance.massageDate[15][4].Split('|')[1]) :
						DateFile.instance.massageDate[15][4].Split('|')[0];
		// The return value is not needed here; the call fills in the score texts and buttons.
		ShowActorScoreMassage();
	}

	/// <summary>
	/// Returns the unspent score: each category's events are summed per event type, each sum is
	/// capped by a table maximum scaled by the settings, the capped values are added up, and the
	/// costs of redeemed rewards are subtracted. It also rewrites all score texts and button
	/// states.
	/// </summary>
	private int ShowActorScoreMassage()
	{
		// Locked mode shows the main actor's score.
		int actorId = showActorId;
		if (actorId == -1)
		{
			actorId = DateFile.instance.MianActorID();
		}
		actorFace.SetActorFace(actorId, true);
		actorName.text = DateFile.instance.GetActorName(actorId, false);
		uiText[1].text = string.Format("{0}{1}", actorName.text, DateFile.instance.massageDate[15][3].Split('|')[1]);

		// One bucket for each category 1 to 7, stored at typ1 - 1. Category 0 is skipped below,
		// and a category above 7 would fall outside the array.
		int[] getScoreDivision = new int[7];
		string[] getTitles = DateFile.instance.massageDate[15][2].Split('|');   //积分获取途径
		if (DateFile.instance.actorGetScore.ContainsKey(actorId))
		{
			// actorGetScore[actorId][typ1] is a list of pairs: element 0 is the event type,
			// element 1 is the value.
			List<int> actorTypList = new List<int>(DateFile.instance.actorGetScore[actorId].Keys);
			for (int i = 0; i < actorTypList.Count; i++)
			{
				int typ1 = actorTypList[i];
				if (typ1 == 0)
				{
					continue;
				}
				// Sum the values per event type so the cap applies to the total of a type, not to
				// each entry. Two entries of type 5 worth 30 and 40 give 70.
				Dictionary<int, int> getScoreEvents = new Dictionary<int, int>();
				for (int j = 0; j < DateFile.instance.actorGetScore[actorId][typ1].Count; j++)
				{
					int scoreType = DateFile.instance.actorGetScore[actorId][typ1][j][0];
					int scoreValue = DateFile.instance.actorGetScore[actorId][typ1][j][1];
					if (getScoreEvents.ContainsKey(scoreType))
					{
						getScoreEvents[scoreType] += scoreValue;
					}
					else
					{
						getScoreEvents.Add(scoreType, scoreValue);
					}
				}
				List<int> eventsList = new List<int>(getScoreEvents.Keys);
				for (int j = 0; j < eventsList.Count; j++)
				{
					int typ = eventsList[j];
					// Column 3 is the base cap. Column 4 is a '|' list of modifier ids, and each
					// id raises the percentage by the square of one setting times a factor.
					int maxMassage = int.Parse(DateFile.instance.scoreValueDate[typ][3]);
					// Worked example: enemyBorn 2 with modifier "1" gives ap = 100 + 2*2*40 = 260.
					// A base cap of 50 becomes 50*260/100 = 130, so an event total of 150 adds
					// 130.
					int ap = 100;
					string[] adds = DateFile.instance.scoreValueDate[typ][4].Split('|');
					for (int ai = 0; ai < adds.Length; ai++)
					{
						// Modifier ids other than 1 to 4 add nothing.
						switch (int.Parse(adds[ai]))
						{
							case 1:
								ap += DateFile.instance.enemyBorn * DateFile.instance.enemyBorn * 40;
								break;
							case 2:
								ap += DateFile.instance.enemySize * DateFile.instance.enemySize * 10;
								break;
							case 3:
								ap += DateFile.instance.xxLevel * DateFile.instance.xxLevel * 30;
								break;
                            case 4:
                                ap += DateFile.instance.worldResource * DateFile.instance.worldResource * 10;
                                break;
                        }
					}
					maxMassage = maxMassage * ap / 100;
					// Adds the smaller of the summed event value and the scaled cap.
					getScoreDivision[typ1 - 1] += Mathf.Min(getScoreEvents[typ], maxMassage);
				}
			}
		}
		// getTitles must have at least seven entries for this format.
		getScoreMassageText.text = string.Format("{0}{1}\n{2}{3}\n{4}{5}\n{6}{7}\n{8}{9}\n{10}{11}\n{12}{13}\n",
			getTitles[0], getScoreDivision[0], getTitles[1], getScoreDivision[1], 
			getTitles[2], getScoreDivision[2], getTitles[3], getScoreDivision[3],
			getTitles[4], getScoreDivision[4], getTitles[5], getScoreDivision[5],
			getTitles[6], getScoreDivision[6]);
		int allScore = getScoreDivision[0] + getScoreDivision[1] + getScoreDivision[2] + getScoreDivision[3] +
			getScoreDivision[4] + getScoreDivision[5] + getScoreDivision[6];
		getScoreMassageText.text += DateFile.instance.massageDate[15][5] + allScore + "\n\n";
		// The same setting bonuses as above, shown as percentages. A setting of 0 gives 0, and its
		// line is left out.
		int out1 = DateFile.instance.enemyBorn * DateFile.instance.enemyBorn * 40;
		int out2 = DateFile.instance.enemySize * DateFile.instance.enemySize * 10;
		int out3 = DateFile.instance.xxLevel * DateFile.instance.xxLevel * 30;
        int out4 = DateFile.instance.worldResource * DateFile.instance.worldResource * 10;
        if (out1 > 0)
		{
			getScoreMassageText.text += DateFile.instance.massageDate[23][2].Split('|')[0] + DateFile.instance.SetColoer(20005, "+" + out1 + "%\n");
		}
		if (out2 > 0)
		{
			getScoreMassageText.text += DateFile.instance.massageDate[23][2].Split('|')[1] + DateFile.instance.SetColoer(20005, "+" + out2 + "%\n");
		}
		if (out3 > 0)
		{
			getScoreMassageText.text += DateFile.instance.massageDate[23][2].Split('|')[2] + DateFile.instance.SetColoer(20005, "+" + out3 + "%\n");
		}
        if (out4 > 0)
        {
            getScoreMassageText.text += DateFile.instance.massageDate[23][2].Split('|')[3] + DateFile.instance.SetColoer(20005, "+" + out4 + "%\n");
        }

        // Column 1 of scoreBootyDate is the reward's cost, taken off once for each redeemed
        // reward.
        int actorScore = allScore;
		if (useScore.Count > 0)
		{
			for (int i = 0; i < useScore.Count; i++)
			{
				actorScore -= int.Parse(DateFile.instance.scoreBootyDate[useScore[i]][1]);
			}
		}
		// Button i stands for reward i + 1. A redeemed reward shows a fixed label; otherwise its
		// cost is colored 20010 when it exceeds the available score and 20008 when it does not.
		for (int i = 0; i < scoreBootyValue.Length; i++)
		{
			int booty = int.Parse(DateFile.instance.scoreBootyDate[i + 1][1]);
			bool used = useScore.Contains(i + 1);
			scoreBootyValue[i].text = used ?
				DateFile.instance.SetColoer(20003, DateFile.instance.massageDate[23][4]) :
				DateFile.instance.SetColoer(booty > actorScore ? 20010 : 20008, booty.ToString());
			// A button is enabled only outside locked mode, when the reward is affordable and not
			// yet redeemed.
			scoreBootyButton[i].interactable = showActorId != -1 && actorScore >= booty && !used;
		}
		allGetScoreText.text = DateFile.instance.massageDate[23][3] + DateFile.instance.SetColoer(20005, actorScore.ToString());
		// The same unspent value is used by CloseScoreWindow for the payout and by GetScoreBooty
		// for the affordability check.
		return actorScore;
	}

	/// <summary>
	/// Fills the family rows of the study panel. Each row's object name carries its family type
	/// after a comma, and the actor's level for that family is read from actor data key 601 + type.
	/// </summary>
	public void SetSetStudyWindow()
	{
		int actorId = DateFile.instance.MianActorID();
		chooseStudyId = 0;
		setGongFaButton.interactable = false;
		for (int i = 0; i < baseMianActorGongFa.Length; i++)
		{
			Transform beMianGongFa = baseMianActorGongFa[i];
			int famileTyp = int.Parse(beMianGongFa.gameObject.name.Split(',')[1]);
			int gongFaLevel = int.Parse(DateFile.instance.GetActorDate(actorId, 601 + famileTyp));
			// Color step per 10 levels above 20, clamped to 0..8. Level 55 gives (35)/10 = 3, so
			// 20005; level 10 gives -1, clamped to 0, so 20002.
			int colorId = 20002 + Mathf.Clamp((gongFaLevel - 20) / 10, 0, 8);
			GameObject Text1 = beMianGongFa.Find("LevelText").gameObject;
			GameObject Text2 = beMianGongFa.Find("FamilyLevelText").gameObject;
			GameObject Text3 = beMianGongFa.Find("GongFaNumberText").gameObject;
			Text1.GetComponent<Text>().text = DateFile.instance.SetColoer(colorId, DateFile.instance.massageDate[2002][0] + gongFaLevel);
			Text2.GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] +
				DateFile.instance.GetFamilyGongFaLevel(actorId, famileTyp);
			int gongFaNum = DateFile.instance.GetFamilyGongFaLevel(actorId, famileTyp, true);
			Text3.GetComponent<Text>().text = gongFaNum.ToString();
			// Rows for families in which the actor has no gongfa are hidden.
			beMianGongFa.gameObject.SetActive(gongFaNum > 0);
			beMianGongFa.gameObject.GetComponent<Toggle>().isOn = false;
		}
		// Switch every list toggle off first, then switch on only the first active child, so at
		// most one entry starts selected.
		for (int i = 0; i < gongFaListHolder.childCount; i++)
		{
			gongFaListHolder.GetChild(i).GetComponent<Toggle>().isOn = false;
		}
		for (int i = 0; i < gongFaListHolder.childCount; i++)
		{
			GameObject Button = gongFaListHolder.GetChild(i).gameObject;
			if (Button.activeSelf)
			{
				Button.GetComponent<Toggle>().isOn = true;
				break;
			}
		}
	}

	public void CloseSetStudyWindow()
	{
		// The panel slides out and deactivates only in OnComplete, so it stays visible while it
		// moves; the mask fades out the same way.
		setStudyWindow.DOLocalMoveX(2000, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete
			 (() => setStudyWindow.gameObject.SetActive(false));
		setStudyWindowMask.DOFade(0, 0.3f).SetUpdate(true).OnComplete
			 (() => setStudyWindowMask.gameObject.SetActive(false));
	}

	/// <summary>
	/// Replaces the listed buttons with the main actor's gongfa whose gongFaDate column 1 matches
	/// typ. The button and icon names carry the id after a comma, in the same form the family rows
	/// use.
	/// </summary>
	public void SetGongFa(int typ)
	{
		RemoveGongFa();
		gongFaBackImage.sprite = GetSprites.instance.bigGongFaImage[typ];
		int actorId = DateFile.instance.MianActorID();
		List<int> gongFaIds = new List<int>(DateFile.instance.actorGongFas[actorId].Keys);
		for (int i = 0; i < gongFaIds.Count; i++)
		{
			int headId = gongFaIds[i];
			if (int.Parse(DateFile.instance.gongFaDate[headId][1]) == typ)
			{
				GameObject button = Instantiate(studygongFa, Vector3.zero, Quaternion.identity);
				button.name = "GongFa," + headId;
				button.transform.SetParent(gongFaHolder, false);
				button.GetComponent<Toggle>().group = gongFaHolder.GetComponent<ToggleGroup>();
				GameObject icon = button.transform.Find("GongFaIcon").gameObject;
				icon.name = "GongFaIcon," + headId;
				icon.GetComponent<Image>().sprite = GetSprites.instance.gongFaSprites[
					int.Parse(DateFile.instance.gongFaDate[headId][98])];
				button.transform.Find("GongFaNameText").GetComponent<Text>().text = DateFile.instance.gongFaDate[headId][0];
				Text levelText = button.transform.Find("GongFaLevelText").GetComponent<Text>();
				Text fLevelText = button.transform.Find("GongFaFLevelText").GetComponent<Text>();
				levelText.gameObject.SetActive(true);
				fLevelText.gameObject.SetActive(true);
				levelText.text = DateFile.instance.GetGongFaLevel(actorId, headId)[0] + "%";
				fLevelText.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetGongFaFLevel(actorId, headId);
			}
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so childCount stays the same during this loop
	/// and the index walks over every child.
	/// </summary>
	private void RemoveGongFa()
	{
		for (int i = 0; i < gongFaHolder.childCount; i++)
		{
			Destroy(gongFaHolder.GetChild(i).gameObject);
		}
	}

	//选定功法
	public void UpdateGongFaInformation(int gongFaId)
	{
		// Studying is allowed only when the chosen gongfa has a level or an F-level above 0.
		chooseStudyId = gongFaId;
		int actorId = DateFile.instance.MianActorID();
		int gongFaLevel = DateFile.instance.GetGongFaLevel(actorId, gongFaId)[0];
		int gongFaFLevel = DateFile.instance.GetGongFaFLevel(actorId, gongFaId);
		setGongFaButton.interactable = gongFaLevel > 0 || gongFaFLevel > 0;
	}

	//移除功法
	public void RemoveChooseGongFa()
	{
		// Asks for confirmation with dialog 803, using reward 1's name and its text from column
		// 97.
		YesOrNoWindow.instance.SetYesOrNoWindow(803, DateFile.instance.scoreBootyDate[1][0],
			DateFile.instance.scoreBootyDate[1][97]);
	}

	/// <summary>
	/// Zeroes the three stored values of the chosen gongfa, drops its book pages and unequips it.
	/// Then it records reward 1 as used, refreshes the totals, closes the panel and plays reward
	/// 1's image.
	/// </summary>
	public void DoRemoveChooseGongFa()
	{
		int actorId = DateFile.instance.MianActorID();
		DateFile.instance.actorGongFas[actorId][chooseStudyId][0] = 0;
		DateFile.instance.actorGongFas[actorId][chooseStudyId][1] = 0;
		DateFile.instance.actorGongFas[actorId][chooseStudyId][2] = 0;
		DateFile.instance.gongFaBookPages.Remove(chooseStudyId);

		DateFile.instance.RemoveMainActorEquipGongFa(chooseStudyId);

		useScore.Add(1);
		ShowActorScoreMassage();
		CloseSetStudyWindow();
		StartCoroutine(WaitShowMassage(1));
	}

	/// <summary>
	/// Waits 0.3 s of scaled time, then shows only image typ - 1; typ must be between 1 and
	/// getImage.Length.
	/// </summary>
	IEnumerator WaitShowMassage(int typ)
	{
		yield return new WaitForSeconds(0.3f);
		for (int i = 0; i < getImage.Length; i++)
		{
			getImage[i].SetActive(false);
		}
		getImage[typ - 1].SetActive(true);
		getImageHolder.gameObject.SetActive(true);
		// The first CrossFadeAlpha makes each graphic transparent at once, the second fades it in
		// over 0.3 s ignoring time scale.
		Component[] comps = getImageHolder.GetComponentsInChildren<Component>();
		foreach (Component comp in comps)
		{
			if (comp is Graphic)
			{
				(comp as Graphic).CrossFadeAlpha(0f, 0, true);
				(comp as Graphic).CrossFadeAlpha(1f, 0.3f, true);
			}
		}
	}
	//显示积分奖励达成后的图片信息可关闭
	public void GetImageShowOver()
	{
		// Set before the fade so that clicks on the image during it are ignored.
		getImgaeEnd = true;
		Component[] comps = getImageHolder.GetComponentsInChildren<Component>();
		foreach (Component comp in comps)
		{
			if (comp is Graphic)
			{
				(comp as Graphic).CrossFadeAlpha(0f, 0.3f, true);
			}
		}
		StartCoroutine(GetImageShowDone());
	}

	//确定移除积分奖励界面
	public void ShowEndMassage()
	{
		// No confirmation is shown while the reward image is fading out.
		if (getImgaeEnd)
		{
			return;
		}
		YesOrNoWindow.instance.SetYesOrNoWindow(804, DateFile.instance.scoreBootyDate[chooseBootyTyp][96] + 
			DateFile.instance.scoreBootyDate[chooseBootyTyp][0], DateFile.instance.scoreBootyDate[chooseBootyTyp][98], true, false);
	}

	IEnumerator GetImageShowDone()
	{
		yield return new WaitForSeconds(0.3f);
		getImageHolder.gameObject.SetActive(false);
		getImgaeEnd = false;
	}

	//兑换积分奖励
	public void GetScoreBooty(int typ)
	{
		// Recomputes the unspent score, so a click on a stale button still can't spend more than
		// is left.
		int cost = int.Parse(DateFile.instance.scoreBootyDate[typ][1]);
		int allScore = ShowActorScoreMassage();
		if (allScore < cost)
		{
			return;
		}
		chooseBootyTyp = typ;
		// Reward 1 opens the study panel to pick a gongfa; every other reward asks for
		// confirmation through dialog 802.
		if (chooseBootyTyp == 1)
		{
			setStudyWindow.gameObject.SetActive(true);
			setStudyWindow.DOLocalMoveX(0, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
			SetSetStudyWindow();
			setStudyWindowMask.gameObject.SetActive(true);
			setStudyWindowMask.DOFade(0.9f, 0.3f).SetUpdate(true);
		}
		else
		{
			YesOrNoWindow.instance.SetYesOrNoWindow(802, DateFile.instance.scoreBootyDate[typ][0],
				DateFile.instance.scoreBootyDate[typ][97]);
		}
	}

	//给予积分兑换物
	public void DoGetScoreBooty()
	{
		int actorId = DateFile.instance.MianActorID();
		// Applies the reward for chooseBootyTyp 2 to 6; reward 1 is handled by
		// DoRemoveChooseGongFa. Any other value changes nothing but is still recorded below.
		switch (chooseBootyTyp)
		{
			case 2:
				List<int> canGiveBuilding = new List<int>();
				// Columns 3 and 4 of gang 16 select the home building grid; a slot whose element 0
				// is 0 is taken as free.
				int mianGangId16 = int.Parse(DateFile.instance.GetGangDate(16, 3));
				int mianGroupId16 = int.Parse(DateFile.instance.GetGangDate(16, 4));
				List<int> homeList = new List<int>(DateFile.instance.homeBuildingsDate[mianGangId16][mianGroupId16].Keys);
				for (int i = 0; i < homeList.Count; i++)
				{
					int homePlace = homeList[i];
					if (DateFile.instance.homeBuildingsDate[mianGangId16][mianGroupId16][homePlace][0] == 0)
					{
						canGiveBuilding.Add(homePlace);
					}
				}
				if (canGiveBuilding.Count > 0)
				{
					// Random.Range with ints excludes the upper bound, so the first building type
					// is 101 to 110 and its value is 10 to 20. The slot is then removed from the
					// list, so the second building lands on a different slot.
					int place = canGiveBuilding[UnityEngine.Random.Range(0, canGiveBuilding.Count)];
					int typ = 101 + UnityEngine.Random.Range(0, 10);
					DateFile.instance.ResetHomeBuildingDate(mianGangId16, mianGroupId16, place);
					DateFile.instance.SetHomeBuildingValue(mianGangId16, mianGroupId16, place, 0, typ);
					DateFile.instance.SetHomeBuildingValue(mianGangId16, mianGroupId16, place, 1, UnityEngine.Random.Range(10, 21));
					canGiveBuilding.Remove(place);
				}
				if (canGiveBuilding.Count > 0)
				{
					int place = canGiveBuilding[UnityEngine.Random.Range(0, canGiveBuilding.Count)];
					int typ = 1 + UnityEngine.Random.Range(0, 10);
					DateFile.instance.ResetHomeBuildingDate(mianGangId16, mianGroupId16, place);
					DateFile.instance.SetHomeBuildingValue(mianGangId16, mianGroupId16, place, 0, typ);
					DateFile.instance.SetHomeBuildingValue(mianGangId16, mianGroupId16, place, 1, UnityEngine.Random.Range(10, 21));
				}
				break;
			case 3:
				DateFile.instance.makePower = true;
				break;
			case 4:
				DateFile.instance.readPower = true;
				break;
			case 5:
				// Sets the value of every gang in every baseWorldDate entry to 300.
				List<int> wordList = new List<int>(DateFile.instance.baseWorldDate.Keys);
				for (int i = 0; i < wordList.Count; i++)
				{
					int configure = wordList[i];
					List<int> waitGangs = new List<int>(DateFile.instance.baseWorldDate[configure].Keys);
					for (int j = 0; j < waitGangs.Count; j++)
					{
						int waitGang = waitGangs[j];
						DateFile.instance.SetGangValue(configure, waitGang, 300);
					}
				}

				List<int> allGangs = new List<int>(DateFile.instance.gangDate.Keys);
				for (int i = 0; i < allGangs.Count; i++)
				{
					int gangId = allGangs[i];
					// Only gangs whose column 2 is 1 take part; their column 3 and 4 values pick
					// the group.
					if (int.Parse(DateFile.instance.GetGangDate(gangId, 2)) == 1)
					{
						List<int> isWait = new List<int>();
						int canJoinGang = int.Parse(DateFile.instance.GetGangDate(gangId, 3));
						int canJoinGroup = int.Parse(DateFile.instance.GetGangDate(gangId, 4));
						if (DateFile.instance.gangGroupDate.ContainsKey(canJoinGang) &&
							DateFile.instance.gangGroupDate[canJoinGang].ContainsKey(canJoinGroup))
						{
							List<int> places = new List<int>(DateFile.instance.gangGroupDate[canJoinGang][canJoinGroup].Keys);
							for (int j = 0; j < places.Count; j++)
							{
								int place = places[j];
								// Keeps only places whose absolute value is 4, 5 or 6.
								if (Mathf.Abs(place) <= 3 || Mathf.Abs(place) >= 7)
								{
									continue;
								}
								List<int> actorIds = new List<int>(DateFile.instance.GetGangActor(gangId, place));
								for (int k = 0; k < actorIds.Count; k++)
								{
									int waitActorId = actorIds[k];
									if (int.Parse(DateFile.instance.GetActorDate(waitActorId, 47, false)) == 0)
									{
										isWait.Add(waitActorId);
									}
								}
							}
						}
						// Six random draws with repeats allowed. Field 47 is checked again, so an
						// actor drawn twice counts once; at most three actors get field 47 set to
						// "1" and a favor change of 9000, and fewer when draws repeat.
						if (isWait.Count > 0)
						{
							int num = 0;
							for (int j = 0; j < 6; j++)
							{
								int waitActorId = isWait[UnityEngine.Random.Range(0, isWait.Count)];
								if (int.Parse(DateFile.instance.GetActorDate(waitActorId, 47, false)) == 0)
								{
									DateFile.instance.actorsDate[waitActorId][47] = "1";
									DateFile.instance.ChangeFavor(waitActorId, 9000, false);
									num++;
									if (num >= 3)
									{
										break;
									}
								}
							}
						}
					}
				}
				break;
			case 6:
				// With world level 2 the power is 300 + 150*3 = 750, added to actor data 706.
				int power = 300 + 150 * (DateFile.instance.GetWorldXXLevel(false) + 1);
				DateFile.instance.actorsDate[actorId][706] =
					(int.Parse(DateFile.instance.GetActorDate(actorId, 706, false)) + power).ToString();
				break;
		}
		// The reward is recorded before the refresh, so its cost is subtracted and its button
		// disabled.
		useScore.Add(chooseBootyTyp);
		StartCoroutine(WaitShowMassage(chooseBootyTyp));
		ShowActorScoreMassage();
	}

	void Awake()
	{
		// Assigned in Awake so the instance exists before any Start method runs.
		instance = this;
	}

    // Start is called before the first frame update
    void Start()
    {
		// Labels come from scoreBootyDate rows 1 and up; getImageName and getImageMassage need at
		// least as many entries as scoreBootyName.
		actorScoreWindow.SetActive(false);
		for (int i = 0; i < scoreBootyName.Length; i++)
		{
			getImageName[i].text = DateFile.instance.scoreBootyDate[i + 1][0];
			getImageMassage[i].text = DateFile.instance.scoreBootyDate[i + 1][99];
			scoreBootyName[i].text = DateFile.instance.scoreBootyDate[i + 1][0];
		}
		// uiText 0 and 1 are written each time the window opens; the others take the message piece
		// with the same index.
		for (int i = 2; i < uiText.Length; i++)
		{
			uiText[i].text = DateFile.instance.massageDate[15][3].Split('|')[i];
		}
		getImageHolder.gameObject.SetActive(false);
		// Park the study panel at x 2000, the same spot CloseSetStudyWindow slides it to, so
		// GetScoreBooty can slide it in from there.
		setStudyWindow.transform.localPosition = new Vector3(2000, 0, 0);
		setStudyWindow.gameObject.SetActive(false);
		setStudyWindowMask.gameObject.SetActive(false);
	}
}
