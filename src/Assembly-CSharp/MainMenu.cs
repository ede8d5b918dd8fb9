/*
 * Runs the title screen. Start resets the UI, fills the three save-slot panels, then runs a chain
 * of DOTween tweens in which each step starts from the previous one's OnComplete: logo fades in
 * and out, title fades in, start text blinks. If DateFile.openGame is already set, the logo steps
 * are skipped. Clicking the start mask shrinks the title, fades the mask and plays a random system
 * track. Each frame, Update moves the scrolling strips and LateUpdate re-snaps and wraps them so
 * they loop. The tutorial methods gate the start button on tutorial progress, and MakeTeachingMap
 * fills DateFile's shared state with a fixed small world for the chosen tutorial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Singleton-style component; Awake stores it in instance so other scripts can reach the menu.
/// </summary>
public class MainMenu : MonoBehaviour {
	public static MainMenu instance;
	public GameObject mainMenu;
	public GameObject startGameWindow;
	public GameObject teachingWindow;
	public Text gameVersionText;
	public GameObject deleteButton1;
	public GameObject deleteButton2;
	public GameObject deleteButton3;
	public Text nameText1;
	public Text nameText2;
	public Text nameText3;
	public Text timeText1;
	public Text timeText2;
	public Text timeText3;
	public Text samsaraText1;
	public Text samsaraText2;
	public Text samsaraText3;
	public Text playerSeatText1;
	public Text playerSeatText2;
	public Text playerSeatText3;
	public GameObject actor1Face;
	public GameObject actor2Face;
	public GameObject actor3Face;
	public CanvasGroup logo;
	public Transform gameTitle;
	public GameObject startText;
	public GameObject startMask;
	/// <summary>
	/// Each of the three scroll arrays holds two strip pieces that take turns leading. The middle
	/// pieces are kept 4320 units apart and the edge pieces 3840 apart.
	/// </summary>
	public RectTransform[] scrollMid;
	public RectTransform[] scrollEdge1;
	public RectTransform[] scrollEdge2;
	public Text[] buttonText;

	/// <summary>
	/// The two scrollMid pieces in a random order chosen in Awake. All scroll code uses this array
	/// instead of scrollMid, so which piece leads first varies per launch.
	/// </summary>
	private RectTransform[] newScrollMid;
	/// <summary>
	/// True while the start mask is fading out. HidStartMask checks it so a second click cannot
	/// restart the tweens; CloseStartMask clears it.
	/// </summary>
	private bool showStartMask;
	/// <summary>
	/// Set in Start only when openGame was still false, so the message in CloseStartMask appears
	/// once per run of the game and is then cleared.
	/// </summary>
	private bool showStartMassage;

	public Image[] startGameImage;
	public Text[] loadSetText1;
	public Text[] loadSetText2;
	public Text[] loadSetText3;
	public GameObject[] teachingBack;
	public GameObject[] teachingEnd;
	public Text[] teachingNameText;
	public Text[] teachingMassageText;
	public Text[] teachingTypText;
	public Text[] teachingEndText;
	/// <summary>
	/// Interactable only when tutorials are switched off or teachingId has reached 7; see
	/// UpdateStartGameButton.
	/// </summary>
	public Button startGameButton;
	public Toggle offTeaching;

	public MainMenu() {
	}

	/// <summary>
	/// First link of the intro chain. After a 1 s delay the logo fades in over 1.5 s, then HidLogo
	/// runs.
	/// </summary>
	private void ShowLogo() {
		logo.DOFade(1f, 1.5f).SetEase(Ease.Linear).SetDelay(1f).OnComplete(HidLogo);
	}
	
	/// <summary>
	/// Holds the logo for 1.5 s, then fades it out over 0.5 s before the title appears. That makes
	/// 4.5 s from Start to the title fade.
	/// </summary>
	private void HidLogo() {
		logo.DOFade(0f, 0.5f).SetDelay(1.5f).SetEase(Ease.Linear).OnComplete(ShowMianMenu);
	}
	
	/// <summary>
	/// Title fades in over 1.5 s. Start also calls this directly when the game was already open, so
	/// the logo steps are skipped.
	/// </summary>
	private void ShowMianMenu() {
		gameTitle.GetComponent<CanvasGroup>().DOFade(1f, 1.5f).SetEase(Ease.Linear).OnComplete(ShowStartText);
	}
	
	/// <summary>
	/// The start text is deactivated with alpha 0 in Start, so it must be activated here before its
	/// fade can be seen.
	/// </summary>
	private void ShowStartText() {
		startText.SetActive(true);
		startText.GetComponent<CanvasGroup>().DOFade(1f, 0.5f).SetEase(Ease.Linear).OnComplete(ShowStartMaskButton);
	}
	
	private void ShowStartMaskButton() {
		// A loop count of -1 with Yoyo makes the text fade between visible and hidden every 0.8 s
		// for as long as the tween lives.
		startText.GetComponent<CanvasGroup>().DOFade(0f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		// The mask button becomes clickable only after the whole intro has run, so a click cannot
		// skip into the menu mid-animation.
		startMask.GetComponent<Button>().interactable = true;
	}

	/// <summary>
	/// Bound to the full-screen start mask button; the flag makes repeated clicks no-ops until
	/// CloseStartMask finishes.
	/// </summary>
	public void HidStartMask() {
		if(showStartMask) {
			return;
		}
		showStartMask = true;
		startText.SetActive(false);
		// Move, scale and tint all take 0.25 s. They finish well before the mask fade, which
		// starts after 0.15 s and lasts 1 s.
		gameTitle.DOLocalMoveY(360f, 0.25f).SetEase(Ease.Linear);
		gameTitle.DOScale(new Vector3(0.25f, 0.25f, 1f), 0.25f).SetEase(Ease.Linear);
		gameTitle.GetComponent<Image>().DOColor(new Color(1f, 0.8352941f, 0.59607846f), 0.25f).SetEase(Ease.Linear);
		startMask.GetComponent<CanvasGroup>().DOFade(0f, 1f).SetDelay(0.15f).SetEase(Ease.Linear).OnComplete(CloseStartMask);
	}
		
	/// <summary>
	/// Runs when the mask fade completes. It disables the mask, switches the music, and shows the
	/// first-launch message if one is pending.
	/// </summary>
	private void CloseStartMask() {
		startMask.SetActive(false);
		startMask.GetComponent<Button>().interactable = false;
		// Candidate track indices. Random.Range with ints excludes the upper bound, so the index
		// is 0..6 and each listed value is equally likely.
		int[] array = new int[]{ 0, 1, 2, 3, 4, 6, 7 };
		// The BGM source's volume is set to 0 before the new system track is requested.
		DateFile.instance.audioBGM.volume = 0f;
		DateFile.instance.SystemAudioPlay(2, array[UnityEngine.Random.Range(0, array.Length)], 3f);
		if(showStartMassage) {
			showStartMassage = false;
			// The window is resized before the message is set. The message entry is split on '|'
			// into a title (field 0) and a body (field 1).
			YesOrNoWindow.instance.yesOrNoWindow.sizeDelta = new Vector2(720f, 540f);
			YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[8013][0].Split(new char[]{ '|' })[0], DateFile.instance.massageDate[8013][0].Split(new char[]{ '|' })[1], false, true);
		}
		// Cleared last, so HidStartMask can run again if the mask is ever shown again.
		showStartMask = false;
	}
		
	/// <summary>
	/// Per-frame movement called from Update. Only the leading piece of each pair moves: the one
	/// further along its direction of travel. The middle strip moves right at 1.2 per second, edge1
	/// left at 0.6 and edge2 right at 0.3, scaled by Time.deltaTime. The trailing piece is
	/// re-attached in LateUpdate.
	/// </summary>
	private void SetScrollAnimation() {
		if(newScrollMid[0].localPosition.x > newScrollMid[1].localPosition.x) {
			newScrollMid[0].Translate(Vector3.right * Time.deltaTime * 1.2f);
		} else {
			newScrollMid[1].Translate(Vector3.right * Time.deltaTime * 1.2f);
		}
		if(scrollEdge1[0].localPosition.x < scrollEdge1[1].localPosition.x) {
			scrollEdge1[0].Translate(Vector3.left * Time.deltaTime * 0.6f);
		} else {
			scrollEdge1[1].Translate(Vector3.left * Time.deltaTime * 0.6f);
		}
		if(scrollEdge2[0].localPosition.x > scrollEdge2[1].localPosition.x) {
			scrollEdge2[0].Translate(Vector3.right * Time.deltaTime * 0.3f);
		} else {
			scrollEdge2[1].Translate(Vector3.right * Time.deltaTime * 0.3f);
		}
	}
		
	/// <summary>
	/// Runs in LateUpdate, after the frame's movement. It first snaps each trailing piece to a
	/// fixed offset behind its leader (4320 for the middle strip, 3840 for the edges), then wraps
	/// any piece that has passed its limit. Moving only the leader and re-deriving the follower
	/// keeps the gap exact even when frame times vary.
	/// </summary>
	private void UpdateScrollAnimation() {
		if(newScrollMid[0].localPosition.x > newScrollMid[1].localPosition.x) {
			newScrollMid[1].localPosition = new Vector3(newScrollMid[0].localPosition.x - 4320f, 0f, 0f);
		} else {
			newScrollMid[0].localPosition = new Vector3(newScrollMid[1].localPosition.x - 4320f, 0f, 0f);
		}
		if(scrollEdge1[0].localPosition.x < scrollEdge1[1].localPosition.x) {
			scrollEdge1[1].localPosition = new Vector3(scrollEdge1[0].localPosition.x + 3840f, 0f, 0f);
		} else {
			scrollEdge1[0].localPosition = new Vector3(scrollEdge1[1].localPosition.x + 3840f, 0f, 0f);
		}
		if(scrollEdge2[0].localPosition.x > scrollEdge2[1].localPosition.x) {
			scrollEdge2[1].localPosition = new Vector3(scrollEdge2[0].localPosition.x - 3840f, 0f, 0f);
		} else {
			scrollEdge2[0].localPosition = new Vector3(scrollEdge2[1].localPosition.x - 3840f, 0f, 0f);
		}
		// Wrap targets equal the limit minus two spacings: 3160 − 2×4320 = −5480, and −2920 +
		// 2×3840 = 4760. Example: when the leading middle piece reaches 3160, it jumps to −5480.
		// The other piece sits at −1160 and becomes the leader, and the next snap puts the wrapped
		// piece at −1160 − 4320 = −5480, so there is no visible jump.
		if(newScrollMid[0].localPosition.x >= 3160f) {
			newScrollMid[0].localPosition = new Vector3(-5480f, 0f, 0f);
		}
		if(newScrollMid[1].localPosition.x >= 3160f) {
			newScrollMid[1].localPosition = new Vector3(-5480f, 0f, 0f);
		}
		if(scrollEdge1[0].localPosition.x <= -2920f) {
			scrollEdge1[0].localPosition = new Vector3(4760f, 0f, 0f);
		}
		if(scrollEdge1[1].localPosition.x <= -2920f) {
			scrollEdge1[1].localPosition = new Vector3(4760f, 0f, 0f);
		}
		if(scrollEdge2[0].localPosition.x >= 2920f) {
			scrollEdge2[0].localPosition = new Vector3(-4760f, 0f, 0f);
		}
		if(scrollEdge2[1].localPosition.x >= 2920f) {
			scrollEdge2[1].localPosition = new Vector3(-4760f, 0f, 0f);
		}
	}

	public void ShowSystemSetting() {
		SystemSetting.instance.ShowSystemSettingWindow(false);
	}

	/// <summary>
	/// The path is Application.dataPath + "/SaveFiles" + the save suffix + "/New_Setting.twV0". If
	/// that file is missing, a message is shown, but the window opens either way.
	/// </summary>
	public void ShowStartGameWindow() {
		string path = string.Format("{0}/SaveFiles{1}{2}.twV0", Application.dataPath, SaveDateFile.instance.GetSaveFilesSuffix(), "/New_Setting");
		if(!File.Exists(path)) {
			YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[8012][3].Split(new char[]{ '|' })[0], DateFile.instance.massageDate[8012][3].Split(new char[]{ '|' })[1], false, true);
		}
		startGameWindow.SetActive(true);
	}

	/// <summary>
	/// A teachingId of 6 is advanced to 7 and saved immediately. The start button is then
	/// re-checked, because 7 is the value that unlocks it.
	/// </summary>
	public void ShowTeachingWindow() {
		if(DateFile.instance.teachingId == 6) {
			DateFile.instance.teachingId = 7;
			SaveDateFile.instance.SaveSystemSetting();
			YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[8012][4].Split(new char[]{ '|' })[0], DateFile.instance.massageDate[8012][4].Split(new char[]{ '|' })[1], false, true);
			UpdateStartGameButton();
		}
		// The lesson panels are refreshed before the window is shown. A teachingId of 0 also shows
		// an introductory message on top.
		UpdateTeaching();
		teachingWindow.SetActive(true);
		if(DateFile.instance.teachingId == 0) {
			YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[8012][2].Split(new char[]{ '|' })[0], DateFile.instance.massageDate[8012][2].Split(new char[]{ '|' })[1], false, true);
		}
	}

	/// <summary>
	/// Forwards the chosen slot number to DateFile.Initialize, which handles loading or starting
	/// that slot.
	/// </summary>
	public void SetLoadIndex(int index) {
		DateFile.instance.Initialize(index);
	}

	public void BackToMainWindow() {
		startGameWindow.SetActive(false);
		teachingWindow.SetActive(false);
	}

	/// <summary>
	/// Id 301 tells YesOrNoWindow which action to take on confirm. The title is the second '|'
	/// field of the same entry whose fields label the menu buttons in Start.
	/// </summary>
	public void CloseGame() {
		YesOrNoWindow.instance.SetYesOrNoWindow(301, DateFile.instance.massageDate[14][0].Split(new char[]{ '|' })[1], DateFile.instance.massageDate[14][1], false, true);
	}

	/// <summary>
	/// The slot id is added to 302, so the confirm handler can tell which slot's deletion was
	/// requested.
	/// </summary>
	public void DeleteSaveFile(int id) {
		YesOrNoWindow.instance.SetYesOrNoWindow(302 + id, DateFile.instance.massageDate[15][0], DateFile.instance.massageDate[15][1], false, true);
	}

	/// <summary>
	/// Refreshes the three slot panels with the same steps per slot; a change to one block must be
	/// repeated in the other two. A slot counts as empty when its SaveDate is null or when any of
	/// its name, play time or seat name is null. An empty slot gets placeholder text, a grey start
	/// sprite and no delete button.
	/// </summary>
	public void UpdateSaveDate() {
		DateFile.SaveDate saveDate1 = SaveDateFile.instance.LoadSaveDate(1);
		DateFile.GameSetting gameSetting1 = SaveDateFile.instance.LoadGameSetting(1);
		if(saveDate1 != null && saveDate1._mainActorName == null) {
			saveDate1 = null;
		}
		if(saveDate1 != null && saveDate1._playTime == null) {
			saveDate1 = null;
		}
		if(saveDate1 != null && saveDate1._playerSeatName == null) {
			saveDate1 = null;
		}
		if(saveDate1 != null) {
			// Each GameSetting value indexes a '|'-separated option list. For example, _ageTime 2
			// shows the third label of massageDate[5006][0].
			loadSetText1[0].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][0].Split(new char[]{ '|' })[gameSetting1._ageTime], false);
			loadSetText1[1].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][1].Split(new char[]{ '|' })[gameSetting1._enemyBorn], false);
			loadSetText1[2].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][2].Split(new char[]{ '|' })[gameSetting1._enemySize], false);
			loadSetText1[3].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][3].Split(new char[]{ '|' })[gameSetting1._xxLevel], false);
			loadSetText1[4].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][4].Split(new char[]{ '|' })[gameSetting1._worldResource], false);
			loadSetText1[5].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][5].Split(new char[]{ '|' })[gameSetting1._randomHeir], false);
			actor1Face.SetActive(true);
			// Key 997 of the saved main actor holds its preset id. Keys 17, 995 and 996 are read
			// from the saved actor when present, otherwise from that preset's record; key 305
			// falls back the same way.
			int mainActorId = saveDate1._mianActorId;
			int presetActorId = int.Parse(saveDate1._actorsDate[mainActorId][997]);
			int actorIcon = (!saveDate1._actorsDate[mainActorId].ContainsKey(17)) ? int.Parse(DateFile.instance.presetActorDate[presetActorId][17]) : int.Parse(saveDate1._actorsDate[mainActorId][17]);
			string[] array = (!saveDate1._actorsDate[mainActorId].ContainsKey(995)) ? DateFile.instance.presetActorDate[presetActorId][995].Split(new char[]{ '|' }) : saveDate1._actorsDate[mainActorId][995].Split(new char[]{ '|' });
			string[] array2 = (!saveDate1._actorsDate[mainActorId].ContainsKey(996)) ? DateFile.instance.presetActorDate[presetActorId][996].Split(new char[]{ '|' }) : saveDate1._actorsDate[mainActorId][996].Split(new char[]{ '|' });
			int num = int.Parse((!saveDate1._actorsDate[mainActorId].ContainsKey(305)) ? DateFile.instance.presetActorDate[presetActorId][305] : saveDate1._actorsDate[mainActorId][305]);
			// Both '|' lists are parsed to int arrays of the same length. For example, "3|0|12"
			// becomes {3, 0, 12}. Any non-numeric field throws FormatException.
			int[] last = new int[array.Length];
			for(int i = 0; i < last.Length; i++) {
				last[i] = int.Parse(array[i]);
			}
			int[] clothes = new int[array2.Length];
			for(int j = 0; j < clothes.Length; j++) {
				clothes[j] = int.Parse(array2[j]);
			}
			int weaponId = 0;
			// A value of 0 or less means no weapon. Otherwise the saved item's key 999 gives its
			// preset item, whose key 15 is passed on as weaponId.
			if(num > 0) {
				weaponId = int.Parse(DateFile.instance.presetitemDate[int.Parse(saveDate1._itemsDate[num][999])][15]);
			}
			actor1Face.GetComponent<ActorFace>().UpdateFace(mainActorId, int.Parse(saveDate1._actorsDate[mainActorId][11]), int.Parse(DateFile.instance.presetActorDate[presetActorId][14]), actorIcon, last, clothes, weaponId, false);
			startGameImage[0].sprite = Resources.Load<Sprite>("Graphics/Buttons/StartGameButton");
			deleteButton1.SetActive(true);
			nameText1.text = saveDate1._mainActorName;
			timeText1.text = saveDate1._playTime;
			// The first line wraps the colored year between massageDate[16][1] and [16][3]. The
			// second line is [16][1], the samsara count, then [16][2].
			samsaraText1.text = string.Format("{0}\n{1}{2}{3}", new object[]{ 
					DateFile.instance.SetColoer(20003, DateFile.instance.massageDate[16][1] + DateFile.instance.SetColoer(10002, saveDate1._year.ToString(), false) + DateFile.instance.massageDate[16][3], false),
					DateFile.instance.massageDate[16][1],
					saveDate1._samsara,
					DateFile.instance.massageDate[16][2]
				});
			playerSeatText1.text = DateFile.instance.massageDate[0][2] + saveDate1._playerSeatName;
		} else {
			// Every setting label gets the same placeholder, so the loop covers however many
			// labels the slot has.
			for(int k = 0; k < loadSetText1.Length; k++) {
				loadSetText1[k].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false);
			}
			actor1Face.SetActive(false);
			startGameImage[0].sprite = Resources.Load<Sprite>("Graphics/Buttons/StartGameButton_NoColor");
			deleteButton1.SetActive(false);
			nameText1.text = DateFile.instance.massageDate[16][0];
			timeText1.text = "";
			samsaraText1.text = "";
			playerSeatText1.text = "";
		}
		// Slot 2, built exactly as slot 1.
		DateFile.SaveDate saveDate2 = SaveDateFile.instance.LoadSaveDate(2);
		DateFile.GameSetting gameSetting2 = SaveDateFile.instance.LoadGameSetting(2);
		if(saveDate2 != null && saveDate2._mainActorName == null) {
			saveDate2 = null;
		}
		if(saveDate2 != null && saveDate2._playTime == null) {
			saveDate2 = null;
		}
		if(saveDate2 != null && saveDate2._playerSeatName == null) {
			saveDate2 = null;
		}
		if(saveDate2 != null) {
			loadSetText2[0].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][0].Split(new char[]{ '|' })[gameSetting2._ageTime], false);
			loadSetText2[1].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][1].Split(new char[]{ '|' })[gameSetting2._enemyBorn], false);
			loadSetText2[2].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][2].Split(new char[]{ '|' })[gameSetting2._enemySize], false);
			loadSetText2[3].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][3].Split(new char[]{ '|' })[gameSetting2._xxLevel], false);
			loadSetText2[4].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][4].Split(new char[]{ '|' })[gameSetting2._worldResource], false);
			loadSetText2[5].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][5].Split(new char[]{ '|' })[gameSetting2._randomHeir], false);
			actor2Face.SetActive(true);
			int mainActorId = saveDate2._mianActorId;
			int presetActorId = int.Parse(saveDate2._actorsDate[mainActorId][997]);
			int actorIcon = (!saveDate2._actorsDate[mainActorId].ContainsKey(17)) ? int.Parse(DateFile.instance.presetActorDate[presetActorId][17]) : int.Parse(saveDate2._actorsDate[mainActorId][17]);
			string[] array = (!saveDate2._actorsDate[mainActorId].ContainsKey(995)) ? DateFile.instance.presetActorDate[presetActorId][995].Split(new char[]{ '|' }) : saveDate2._actorsDate[mainActorId][995].Split(new char[]{ '|' });
			string[] array2 = (!saveDate2._actorsDate[mainActorId].ContainsKey(996)) ? DateFile.instance.presetActorDate[presetActorId][996].Split(new char[]{ '|' }) : saveDate2._actorsDate[mainActorId][996].Split(new char[]{ '|' });
			int num = int.Parse((!saveDate2._actorsDate[mainActorId].ContainsKey(305)) ? DateFile.instance.presetActorDate[presetActorId][305] : saveDate2._actorsDate[mainActorId][305]);
			int[] last = new int[array.Length];
			for(int i = 0; i < last.Length; i++) {
				last[i] = int.Parse(array[i]);
			}
			int[] clothes = new int[array2.Length];
			for(int j = 0; j < clothes.Length; j++) {
				clothes[j] = int.Parse(array2[j]);
			}
			int weaponId = 0;
			if(num > 0) {
				weaponId = int.Parse(DateFile.instance.presetitemDate[int.Parse(saveDate2._itemsDate[num][999])][15]);
			}
			actor2Face.GetComponent<ActorFace>().UpdateFace(mainActorId, int.Parse(saveDate2._actorsDate[mainActorId][11]), int.Parse(DateFile.instance.presetActorDate[presetActorId][14]), actorIcon, last, clothes, weaponId, false);
			startGameImage[1].sprite = Resources.Load<Sprite>("Graphics/Buttons/StartGameButton");
			deleteButton2.SetActive(true);
			nameText2.text = saveDate2._mainActorName;
			timeText2.text = saveDate2._playTime;
			samsaraText2.text = string.Format("{0}\n{1}{2}{3}", new object[]{ 
					DateFile.instance.SetColoer(20003, DateFile.instance.massageDate[16][1] + DateFile.instance.SetColoer(10002, saveDate2._year.ToString(), false) + DateFile.instance.massageDate[16][3], false),
					DateFile.instance.massageDate[16][1],
					saveDate2._samsara,
					DateFile.instance.massageDate[16][2]
				});
			playerSeatText2.text = DateFile.instance.massageDate[0][2] + saveDate2._playerSeatName;
		} else {
			for(int k = 0; k < loadSetText2.Length; k++) {
				loadSetText2[k].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false);
			}
			actor2Face.SetActive(false);
			startGameImage[1].sprite = Resources.Load<Sprite>("Graphics/Buttons/StartGameButton_NoColor");
			deleteButton2.SetActive(false);
			nameText2.text = DateFile.instance.massageDate[16][0];
			timeText2.text = "";
			samsaraText2.text = "";
			playerSeatText2.text = "";
		}
		// Slot 3, built exactly as slot 1.
		DateFile.SaveDate saveDate3 = SaveDateFile.instance.LoadSaveDate(3);
		DateFile.GameSetting gameSetting3 = SaveDateFile.instance.LoadGameSetting(3);
		if(saveDate3 != null && saveDate3._mainActorName == null) {
			saveDate3 = null;
		}
		if(saveDate3 != null && saveDate3._playTime == null) {
			saveDate3 = null;
		}
		if(saveDate3 != null && saveDate3._playerSeatName == null) {
			saveDate3 = null;
		}
		if(saveDate3 != null) {
			loadSetText3[0].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][0].Split(new char[]{ '|' })[gameSetting3._ageTime], false);
			loadSetText3[1].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][1].Split(new char[]{ '|' })[gameSetting3._enemyBorn], false);
			loadSetText3[2].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][2].Split(new char[]{ '|' })[gameSetting3._enemySize], false);
			loadSetText3[3].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][3].Split(new char[]{ '|' })[gameSetting3._xxLevel], false);
			loadSetText3[4].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][4].Split(new char[]{ '|' })[gameSetting3._worldResource], false);
			loadSetText3[5].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[5006][5].Split(new char[]{ '|' })[gameSetting3._randomHeir], false);
			actor3Face.SetActive(true);
			int mainActorId = saveDate3._mianActorId;
			int presetActorId = int.Parse(saveDate3._actorsDate[mainActorId][997]);
			int actorIcon = (!saveDate3._actorsDate[mainActorId].ContainsKey(17)) ? int.Parse(DateFile.instance.presetActorDate[presetActorId][17]) : int.Parse(saveDate3._actorsDate[mainActorId][17]);
			string[] array = (!saveDate3._actorsDate[mainActorId].ContainsKey(995)) ? DateFile.instance.presetActorDate[presetActorId][995].Split(new char[]{ '|' }) : saveDate3._actorsDate[mainActorId][995].Split(new char[]{ '|' });
			string[] array2 = (!saveDate3._actorsDate[mainActorId].ContainsKey(996)) ? DateFile.instance.presetActorDate[presetActorId][996].Split(new char[]{ '|' }) : saveDate3._actorsDate[mainActorId][996].Split(new char[]{ '|' });
			int num = int.Parse((!saveDate3._actorsDate[mainActorId].ContainsKey(305)) ? DateFile.instance.presetActorDate[presetActorId][305] : saveDate3._actorsDate[mainActorId][305]);
			int[] last = new int[array.Length];
			for(int i = 0; i < last.Length; i++) {
				last[i] = int.Parse(array[i]);
			}
			int[] clothes = new int[array2.Length];
			for(int j = 0; j < clothes.Length; j++) {
				clothes[j] = int.Parse(array2[j]);
			}
			int weaponId = 0;
			if(num > 0) {
				weaponId = int.Parse(DateFile.instance.presetitemDate[int.Parse(saveDate3._itemsDate[num][999])][15]);
			}
			actor3Face.GetComponent<ActorFace>().UpdateFace(mainActorId, int.Parse(saveDate3._actorsDate[mainActorId][11]), int.Parse(DateFile.instance.presetActorDate[presetActorId][14]), actorIcon, last, clothes, weaponId, false);
			startGameImage[2].sprite = Resources.Load<Sprite>("Graphics/Buttons/StartGameButton");
			deleteButton3.SetActive(true);
			nameText3.text = saveDate3._mainActorName;
			timeText3.text = saveDate3._playTime;
			samsaraText3.text = string.Format("{0}\n{1}{2}{3}", new object[]{ 
					DateFile.instance.SetColoer(20003, DateFile.instance.massageDate[16][1] + DateFile.instance.SetColoer(10002, saveDate3._year.ToString(), false) + DateFile.instance.massageDate[16][3], false),
					DateFile.instance.massageDate[16][1],
					saveDate3._samsara,
					DateFile.instance.massageDate[16][2]
				});
			playerSeatText3.text = DateFile.instance.massageDate[0][2] + saveDate3._playerSeatName;
		} else {
			for(int k = 0; k < loadSetText3.Length; k++) {
				loadSetText3[k].text = DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false);
			}
			actor3Face.SetActive(false);
			startGameImage[2].sprite = Resources.Load<Sprite>("Graphics/Buttons/StartGameButton_NoColor");
			deleteButton3.SetActive(false);
			nameText3.text = DateFile.instance.massageDate[16][0];
			timeText3.text = "";
			samsaraText3.text = "";
			playerSeatText3.text = "";
		}
	}
	
	/// <summary>
	/// Toggle callback. It stores the toggle state in DateFile, then re-evaluates the start button,
	/// because tutorials-off alone can unlock it.
	/// </summary>
	public void SetTeachingOff() {
		DateFile.instance.SetTeachingOff(offTeaching.isOn);
		UpdateStartGameButton();
	}

	/// <summary>
	/// Example: with teachingOff false and teachingId 5 the button is disabled. With teachingId 7,
	/// or with teachingOff true, it is enabled.
	/// </summary>
	public void UpdateStartGameButton() {
		startGameButton.interactable = (DateFile.instance.teachingOff || DateFile.instance.teachingId >= 7);
	}

	/// <summary>
	/// Fills one UI row per teachingDate entry, so every teaching UI array needs at least
	/// teachingDate.Count elements or indexing throws. Only the current lesson's back panel is
	/// shown here; UpdateTeaching later widens that.
	/// </summary>
	private void UpdateTeachingText() {
		for(int i = 0; i < DateFile.instance.teachingDate.Count; i++) {
			teachingBack[i].SetActive(DateFile.instance.teachingId == i);
			teachingNameText[i].text = DateFile.instance.teachingDate[i][0];
			teachingMassageText[i].text = DateFile.instance.teachingDate[i][99];
			teachingTypText[i].text = DateFile.instance.teachingDate[i][97];
			teachingEndText[i].text = DateFile.instance.teachingDate[i][98];
		}
	}

	/// <summary>
	/// Example with teachingId 3: back panels 0–3 are shown and end markers 0–2 are shown, so
	/// lessons below the current one appear finished. The tutorials-off toggle disappears once
	/// teachingId reaches 7.
	/// </summary>
	private void UpdateTeaching() {
		offTeaching.gameObject.SetActive(DateFile.instance.teachingId < 7);
		for(int i = 0; i < DateFile.instance.teachingDate.Count; i++) {
			teachingBack[i].SetActive(DateFile.instance.teachingId >= i);
			teachingEnd[i].SetActive(DateFile.instance.teachingId > i);
		}
	}

	/// <summary>
	/// A nonzero teachingOpening means a tutorial launch is already under way, so repeat clicks are
	/// ignored. The id is stored as (teachingId + 1) × 100; for example, lesson 2 stores 300. Fresh
	/// game data is created before the scene load is requested.
	/// </summary>
	public void OpenTeaching(int teachingId) {
		if(DateFile.instance.teachingOpening != 0) {
			return;
		}
		DateFile.instance.teachingOpening = (teachingId + 1) * 100;
		DateFile.instance.NewGameDate();
		Loading.instance.LoadingScene(3, 0, false, true, teachingId, false);
	}

	/// <summary>
	/// Builds the tutorial world directly in DateFile's shared dictionaries. Several of these use
	/// Dictionary.Add, so calling it again for the same worldId or part without clearing them
	/// throws ArgumentException.
	/// </summary>
	public void MakeTeachingMap(int worldId, int teachingId) {
		// The part id for each lesson comes from world field 101 + teachingId; for example, lesson
		// 2 reads field 103.
		int worldResource = int.Parse(DateFile.instance.allWorldDate[worldId][101 + teachingId]);
		DateFile.instance.birthWorldId = 13;
		DateFile.instance.mianWorldId = worldId;
		DateFile.instance.mianPartId = worldResource;
		DateFile.instance.dayTrun = int.Parse(DateFile.instance.teachingDate[teachingId][1]);
		// The main actor is built from the lesson's preset in teachingDate key 2. The family list
		// is cleared so it holds only this actor, who is also placed in team slot 0.
		int mainActorId = DateFile.instance.MakeNewActor(int.Parse(DateFile.instance.teachingDate[teachingId][2]), false, 0, -1, -1, null, null, null, null, 20);
		DateFile.instance.actorFamilyDate.Clear();
		DateFile.instance.actorFamilyDate.Add(mainActorId);
		DateFile.instance.mianActorId = mainActorId;
		DateFile.instance.dayTime = DateFile.instance.GetMaxDayTime();
		DateFile.instance.acotrTeamDate[0] = mainActorId;
		// A second actor is created from preset 101 and linked to the main actor through AddSocial
		// with value 304.
		DateFile.instance.AddSocial(mainActorId, DateFile.instance.MakeNewActor(101, false, 0, -1, -1, null, null, null, null, 20), 304);
		DateFile.instance.villageNameDate = new Dictionary<int, Dictionary<int, string>>();
		GetSprites.instance.GetDate("VillageName_Date", DateFile.instance.villageNameDate, -1);
		Dictionary<int, int[]> baseDate = new Dictionary<int, int[]>();
		baseDate.Add(worldResource, new int[10]);
		DateFile.instance.baseWorldDate.Add(worldId, baseDate);
		Dictionary<int, string> worldResourcesDate = new Dictionary<int, string>(DateFile.instance.partWorldMapDate[worldResource]);
		// The tile count is mapHeight squared. Tile j lies at row j / mapHeight and column j %
		// mapHeight. The value read as mapWidth is used as the thickness of the border band.
		int mapWidth = int.Parse(worldResourcesDate[96]);
		int mapHeight = int.Parse(worldResourcesDate[98]);
		int number = mapHeight * mapHeight;
		Dictionary<int, Dictionary<int, string>> newDate = new Dictionary<int, Dictionary<int, string>>();
		List<int> scenesDate = new List<int>();
		List<int> villageDate = new List<int>();
		for(int j = 0; j < number; j++) {
			newDate.Add(j, new Dictionary<int, string>());
			newDate[j][999] = worldResourcesDate[97];
			newDate[j][98] = DateFile.instance.partWorldMapDate[worldResource][0];
			newDate[j][84] = UnityEngine.Random.Range(0, 5).ToString();
			// Border-band tiles go to scenesDate and inner tiles to villageDate. Example with
			// mapHeight 10 and mapWidth 1: tiles 0–9, 91–99, column 0 and column 9 are border.
			if(j < mapHeight * mapWidth || j > number - mapHeight * mapWidth || j % mapHeight < mapWidth || j % mapHeight >= mapHeight - mapWidth) {
				scenesDate.Add(j);
			} else {
				villageDate.Add(j);
			}
		}
		// A positive id in part field 6 claims the centre tile: for 100 tiles, (100 − 1) / 2 = 49.
		// That tile gets a fresh record and leaves the village pool.
		int changHuaId = int.Parse(DateFile.instance.partWorldMapDate[worldResource][6]);
		if(changHuaId > 0) {
			int midway = (number - 1) / 2;
			newDate[midway] = new Dictionary<int, string>();
			newDate[midway][999] = changHuaId.ToString();
			villageDate.Remove(midway);
		}
		DateFile.instance.baseWorldDate[worldId][worldResource][0] = 1;
		// newDate is the same dictionary object stored here, so the fixed-tile writes below land
		// in the map that MakePlaceDate will read.
		DateFile.instance.newWorldDate.Add(worldResource, newDate);
		// Fixed lesson tiles get preset type ids in key 999 and are removed from the candidate
		// lists passed to MakePlaceDate. List.Remove simply returns false when the tile is not in
		// that list.
		villageDate.Remove(8);
		DateFile.instance.newWorldDate[worldResource][8] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][8][999] = "20002";
		villageDate.Remove(18);
		DateFile.instance.newWorldDate[worldResource][18] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][18][999] = "12002";
		scenesDate.Remove(19);
		DateFile.instance.newWorldDate[worldResource][19] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][19][999] = "20002";
		scenesDate.Remove(9);
		DateFile.instance.newWorldDate[worldResource][9] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][9][999] = "10001";
		villageDate.Remove(13);
		DateFile.instance.newWorldDate[worldResource][13] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][13][999] = "10004";
		villageDate.Remove(11);
		DateFile.instance.newWorldDate[worldResource][11] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][11][999] = "10005";
		villageDate.Remove(12);
		DateFile.instance.newWorldDate[worldResource][12] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][12][999] = "10004";
		scenesDate.Remove(14);
		DateFile.instance.newWorldDate[worldResource][14] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][14][999] = "10002";
		villageDate.Remove(7);
		DateFile.instance.newWorldDate[worldResource][7] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][7][999] = "12005";
		villageDate.Remove(17);
		DateFile.instance.newWorldDate[worldResource][17] = new Dictionary<int, string>();
		DateFile.instance.newWorldDate[worldResource][17][999] = "12003";
		// The player starts on the centre tile by default. Lessons 0 and 4 start on tile 14
		// instead. Lesson 1 puts "30002" on the centre, and every other id, including 2, 3 and 5,
		// puts "30003" there.
		int midPlace = (number - 1) / 2;
		DateFile.instance.mianPlaceId = midPlace;
		switch(teachingId) {
		case 0:
			DateFile.instance.mianPlaceId = 14;
			break;
		case 1:
			villageDate.Remove(midPlace);
			DateFile.instance.newWorldDate[worldResource][midPlace] = new Dictionary<int, string>();
			DateFile.instance.newWorldDate[worldResource][midPlace][999] = "30002";
			break;
		case 4:
			DateFile.instance.mianPlaceId = 14;
			break;
		default:
			villageDate.Remove(midPlace);
			DateFile.instance.newWorldDate[worldResource][midPlace] = new Dictionary<int, string>();
			DateFile.instance.newWorldDate[worldResource][midPlace][999] = "30003";
			break;
		}
		DateFile.instance.MakePlaceDate(worldId, worldResource, worldResourcesDate, villageDate, scenesDate, DateFile.instance.villageNameDate, false);
		Dictionary<int, int> mapPlaceShowDate = new Dictionary<int, int>();
		Dictionary<int, int> baseHomeDate = new Dictionary<int, int>();
		Dictionary<int, Dictionary<int, int[]>> homeBuildingsDate = new Dictionary<int, Dictionary<int, int[]>>();
		Dictionary<int, int[]> newPlaceResource = new Dictionary<int, int[]>();
		// Second pass over every tile after MakePlaceDate. It records map-show values from key 93
		// and forces the outermost ring to 1. Tiles whose key 89 is 6 are skipped for homes and
		// resources.
		for(int k = 0; k < number; k++) {
			if(int.Parse(DateFile.instance.GetNewMapDate(worldResource, k, 93)) > 0) {
				mapPlaceShowDate.Add(k, int.Parse(DateFile.instance.GetNewMapDate(worldResource, k, 93)));
			}
			if(k < mapHeight || k > number - mapHeight || k % mapHeight < 1 || k % mapHeight >= mapHeight - 1) {
				mapPlaceShowDate[k] = 1;
			}
			if(int.Parse(DateFile.instance.GetNewMapDate(worldResource, k, 89)) == 6) {
				continue;
			}
			// A tile with a nonzero key 31 gets a home. Its building count is key 32 squared, so 3
			// gives 9 empty int[20] slots.
			if(int.Parse(DateFile.instance.GetNewMapDate(worldResource, k, 31)) != 0) {
				baseHomeDate.Add(k, 0);
				Dictionary<int, int[]> homeBuilding = new Dictionary<int, int[]>();
				int buildingNumber = int.Parse(DateFile.instance.GetNewMapDate(worldResource, k, 32)) * int.Parse(DateFile.instance.GetNewMapDate(worldResource, k, 32));
				for(int l = 0; l < buildingNumber; l++) {
					homeBuilding.Add(l, new int[20]);
				}
				homeBuildingsDate.Add(k, homeBuilding);
			}
			// Nine resource types are read from tile keys 1–9. Types 6 and above are rolled only
			// when part field 101 is nonzero; otherwise they stay 0.
			int[] placeResources = new int[9];
			for(int i = 0; i < placeResources.Length; i++) {
				int type = i + 1;
				int maxResource = int.Parse(DateFile.instance.GetNewMapDate(worldResource, k, type));
				int resource = 0;
				if(int.Parse(DateFile.instance.partWorldMapDate[worldResource][101]) != 0 || type < 6) {
					// A negative value means a random amount from |max| / 2 to |max|, times 5. For
					// example, −4 gives Range(2, 5), so 10, 15 or 20.
					if(maxResource < 0) {
						resource = UnityEngine.Random.Range(Mathf.Abs(maxResource) / 2, Mathf.Abs(maxResource) + 1) * 5;
					} else if(maxResource != 0) {
						// A positive value is raised by 5–25 with 35% chance and lowered by 5–25
						// otherwise, never below 0. For example, 50 becomes 55–75 or 25–45.
						resource = Mathf.Max((UnityEngine.Random.Range(0, 100) >= 35) ? (maxResource - (1 + UnityEngine.Random.Range(0, 5)) * 5) : (maxResource + (1 + UnityEngine.Random.Range(0, 5)) * 5), 0);
					}
				}
				int useResource = resource;
				// For types 1–8, a rolled value that differs from the map's value is written back
				// onto the tile. The current amount starts at 75% of the roll (25% for types 7 and
				// 8), then loses a random part of up to 75% of that. Example: roll 40, type 3
				// gives 30 minus 0–21, so 9–30. Type 2 on a part whose field 101 is 0 instead gets
				// 50–75% of the roll. Type 9 keeps the roll unchanged.
				if(type < 9) {
					if(resource != maxResource) {
						DateFile.instance.newWorldDate[worldResource][k][type] = resource.ToString();
					}
					useResource = ((type > 6) ? (resource * 25 / 100) : (resource * 75 / 100));
					useResource = ((type == 2 && int.Parse(DateFile.instance.partWorldMapDate[worldResource][101]) == 0) ? (resource * UnityEngine.Random.Range(50, 76) / 100) : (useResource - UnityEngine.Random.Range(0, useResource * 75 / 100)));
				}
				placeResources[i] = useResource;
			}
			newPlaceResource.Add(k, placeResources);
		}
		// The per-tile results are registered under this part id. MakeHomeMapDate runs only after
		// homeBuildingsDate has been filled.
		DateFile.instance.mapPlaceShowDate.Add(worldResource, mapPlaceShowDate);
		DateFile.instance.placeResource.Add(worldResource, newPlaceResource);
		DateFile.instance.baseHomeDate.Add(worldResource, baseHomeDate);
		DateFile.instance.homeBuildingsDate.Add(worldResource, homeBuildingsDate);
		DateFile.instance.MakeHomeMapDate();
		// Lesson-specific setup. Each case ends by queuing that lesson's opening event for the
		// main actor.
		switch(teachingId) {
		case 0:
			DateFile.instance.dayTime = 3;
			DateFile.instance.SetMapPlaceShow(worldResource, 13, false, 13004, false);
			DateFile.instance.SetMapPlaceShow(worldResource, 12, false, 13009, false);
			DateFile.instance.SetEvent(new int[]{ 0, mainActorId, 13000 }, true, true);
			break;
		case 1:
			// Lesson 1 sets tile 11's first resource amount to that tile's own type-2 map value.
			DateFile.instance.placeResource[worldResource][11][1] = int.Parse(DateFile.instance.GetNewMapDate(worldResource, 11, 2));
			DateFile.instance.SetEvent(new int[]{ 0, mainActorId, 13100 }, true, true);
			break;
		case 2:
			DateFile.instance.SetEvent(new int[]{ 0, mainActorId, 13200 }, true, true);
			break;
		case 3:
			// Skills 64–70 each get ChangeMianSkill(…, 100, 10).
			for (int j = 0; j < 7; j++) {
				DateFile.instance.ChangeMianSkill(64 + j, 100, 10, false);
			}
			DateFile.instance.actorsDate[mainActorId][4] = "50";
			DateFile.instance.gongFaExperienceP = 2125;
			DateFile.instance.SetEvent(new int[]{ 0, mainActorId, 13300 }, true, true);
			break;
		case 4:
			for (int j = 0; j < 7; j++) {
				DateFile.instance.ChangeMianSkill(64 + j, 100, 10, false);
			}
			DateFile.instance.actorsDate[mainActorId][4] = "25";
			DateFile.instance.actorsDate[mainActorId][995] = "2013";
			DateFile.instance.SetEvent(new int[]{ 0, mainActorId, 13400 }, true, true);
			break;
		case 5:
			DateFile.instance.SetEvent(new int[]{ 0, mainActorId, 13500 }, true, true);
			break;
		}
	}

	/// <summary>
	/// Stores the singleton and picks the middle-strip order with a 50% chance. This must happen
	/// before Start positions the pieces through newScrollMid.
	/// </summary>
	private void Awake() {
		instance = this;
		newScrollMid = (UnityEngine.Random.Range(0, 100) < 50) ? new RectTransform[]{ scrollMid[0], scrollMid[1] } : new RectTransform[]{ scrollMid[1], scrollMid[0] };
	}

	private void Start() {
		// timeScale is reset to 1, since both the scroll movement (Time.deltaTime) and the intro
		// tweens depend on scaled time.
		Time.timeScale = 1f;
		startGameWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
		startGameWindow.SetActive(false);
		teachingWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
		teachingWindow.SetActive(false);
		startText.SetActive(false);
		startText.GetComponent<CanvasGroup>().alpha = 0f;
		startText.GetComponent<Text>().text = DateFile.instance.massageDate[0][0];
		startMask.SetActive(true);
		startMask.GetComponent<Button>().interactable = false;
		gameTitle.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
		gameTitle.localPosition = new Vector3(0f, 150f, 0f);
		gameTitle.GetComponent<CanvasGroup>().alpha = 0f;
		logo.transform.localPosition = new Vector3(0f, 0f, 0f);
		logo.alpha = 0f;
		// Slot panels and the start button are filled before the intro begins, so they are ready
		// when the windows open.
		UpdateSaveDate();
		offTeaching.isOn = DateFile.instance.teachingOff;
		UpdateStartGameButton();
		// openGame stays true for the rest of the run, so later returns to this scene skip the
		// logo and the first-launch message.
		if(DateFile.instance.openGame) {
			DateFile.instance.SetGameSystemSetting();
			ShowMianMenu();
		} else {
			showStartMassage = true;
			DateFile.instance.openGame = true;
			ShowLogo();
		}
		// The leader starts at a random x from −1160 to 1159, with its partner the standard 4320
		// behind.
		int scrollMidNum = UnityEngine.Random.Range(-1160, 1160);
		newScrollMid[0].localPosition = new Vector3((float)scrollMidNum, 0f, 0f);
		newScrollMid[1].localPosition = new Vector3((float)(scrollMidNum - 4320), 0f, 0f);
		// Button labels are the '|' fields of massageDate[14][0] in order, so that entry needs at
		// least as many fields as there are buttons.
		for(int i = 0; i < buttonText.Length; i++) {
			buttonText[i].text = DateFile.instance.massageDate[14][0].Split(new char[]{ '|' })[i];
		}
		gameVersionText.text = DateFile.instance.gameVersion;
		UpdateTeachingText();
	}

	/// <summary>
	/// Moves the leading scroll pieces; LateUpdate then re-snaps their partners in the same frame.
	/// </summary>
	private void Update() {
		SetScrollAnimation();
	}

	private void LateUpdate() {
		UpdateScrollAnimation();
	}

}
