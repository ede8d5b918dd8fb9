/*
 * Sets up a battle screen and drives its clock, its animations and its fighting range.
 * ShowBattleWindow resets all per-battle state through Initialize and SetAnimation, picks who acts
 * first, loads both sides and scales their heal and poison-removal values by gongfa effects, then
 * starts an automatic pause that TimeAutoGo ends in real time. Pausing works through
 * Time.timeScale and the timePause, aotoPause and battleEnd flags, which also gate the pause
 * button and the actor menu. Spine events go through ActionEvent by event name, and finished
 * tracks go through CompleteEvent, which restores idle and ends attacks or gongfa uses by
 * animation-name prefix. Range changes tween the range line, the battler scale and the background
 * layers together.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public partial class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// Must run before GetActor and GetEnemy, since it clears every per-battle flag, timer, reward
	/// and window that ShowBattleWindow and later calls read. Enemy team values are read from the
	/// row for StartBattle.instance.enemyTeamId.
	/// </summary>
	private void Initialize()
	{
		this.getXXPoint = 0;
		this.actorPoisonTrun = new int[2];
		this.enemyPoisonTrun = new int[2];
		this.UpdatePoisonIcon(true, -1, 0);
		this.UpdatePoisonIcon(false, -1, 0);
		this.showActorMenuButton[0].SetActive(false);
		this.showActorMenuButton[1].SetActive(false);
		this.actorCantAttackBack.SetActive(false);
		this.enemyCantAttackBack.SetActive(false);
		// A nonzero column 5 lets both sides run, and useFirstTyp 104 then takes that away from
		// the enemy only. For example, "0" leaves both sides unable to run.
		bool actorBattleCanRun = int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][5]) != 0;
		this.actorBattleCanRun = actorBattleCanRun;
		this.enemyBattleCanRun = actorBattleCanRun;
		// Column 6 is used only for battleTyp 2; any other battle type gets -1.
		this.battleDefAttack = ((StartBattle.instance.battleTyp == 2) ? int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][6]) : -1);
		if (StartBattle.instance.useFirstTyp == 104)
		{
			this.enemyBattleCanRun = false;
		}
		this.timePauseBack.SetActive(false);
		this.battleGo = false;
		this.battleEnd = false;
		this.timePause = false;
		this.aotoPause = false;
		this.movePause = false;
		this.attackPause = false;
		this.gongFaPause = false;
		this.actorReAttack = false;
		this.enemyReAttack = false;
		this.chooseAttack = false;
		// Both text arrays need at least four entries.
		for (int i = 0; i < 4; i++)
		{
			this.actorGongFaSpText[i].text = "";
			this.enemyGongFaSpText[i].text = "";
		}
		this.actorDangerLevel.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		this.enemyDangerLevel.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		this.actorNeedUseWeapon = -1;
		// Fresh arrays of five zeros per side, so no timing from an earlier battle carries over.
		this.actorBattlerAttackTime = new float[5];
		this.enemyBattlerAttackTime = new float[5];
		this.actorBattlerDefTime = new float[5];
		this.enemyBattlerDefTime = new float[5];
		// Both sides start at 7500. useFirstTyp 2 lowers only the actor's value to 5000, and 102
		// sets only the enemy's value to defDefScore.
		this.maxActorHelpTime = 7500;
		this.maxEnemyHelpTime = 7500;
		if (StartBattle.instance.useFirstTyp == 2)
		{
			this.maxActorHelpTime = 5000;
		}
		if (StartBattle.instance.useFirstTyp == 102)
		{
			this.maxEnemyHelpTime = this.defDefScore;
		}
		// Range starts at 90 with the line at half width, and UpdateBattleRange below tweens both
		// from there.
		this.battleRange = 90;
		this.battleRangeLine.sizeDelta = new Vector2(0.5f * (float)this.rangeLineXSize, 2f);
		this.battlerActor.localScale = new Vector3(0.5f, 0.5f, 1f);
		this.battlerEnemy.localScale = new Vector3(0.5f, 0.5f, 1f);
		this.BattleBaseBack.localScale = new Vector3(this.baseFarSize, this.baseFarSize, 1f);
		this.BattleMiddleBack.localScale = new Vector3(this.baseBackSize, this.baseBackSize, 1f);
		this.BattleLeftBack.localScale = new Vector3(this.baseBackSize, this.baseBackSize, 1f);
		this.BattleRightBack.localScale = new Vector3(-0.75f, this.baseBackSize, 1f);
		this.BattleBottomBack.localScale = new Vector3(this.baseBackSize, this.baseBackSize, 1f);
		this.BattleLeftBack.localPosition = new Vector3(-500f, -220f, 0f);
		this.BattleRightBack.localPosition = new Vector3(500f, -220f, 0f);
		int rangeSize = 0;
		// A positive column 97 sets the starting range directly. Otherwise column 2 of the battle
		// type row is divided by defBaseDefScore with integer division. For example, 50 / 10 gives
		// 5, which UpdateBattleRange then clamps up to 20.
		int AISize = int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][97]);
		if (AISize > 0)
		{
			rangeSize = AISize;
		}
		else
		{
			rangeSize = int.Parse(DateFile.instance.battleTypDate[StartBattle.instance.useFirstTyp][2]) / this.defBaseDefScore;
		}
		this.UpdateBattleRange(rangeSize, true, 1f, -1);
		this.SetNeedRange(true, rangeSize, true);
		this.SetNeedRange(false, rangeSize, true);
		this.showGet = false;
		this.getExperienceP = 0;
		this.getFame = 0;
		this.getPrestige = 0;
		this.newGetExperienceP = 0;
		this.newGetFame = 0;
		this.newGetPrestige = 0;
		this.getExperiencePText.text = "+" + 0;
		this.getFameText.text = "+" + 0;
		this.getPrestigeText.text = "+" + 0;
		// Destroy takes effect only at the end of the frame, so childCount stays fixed during the
		// loop and every child is reached by index.
		for (int j = 0; j < this.battleRatedHolder.childCount; j++)
		{
			UnityEngine.Object.Destroy(this.battleRatedHolder.GetChild(j).gameObject);
		}
		for (int k = 0; k < this.battleBootyHolder.childCount; k++)
		{
			UnityEngine.Object.Destroy(this.battleBootyHolder.GetChild(k).gameObject);
		}
		for (int l = 0; l < this.bootyActors.Length; l++)
		{
			this.bootyActors[l].SetActive(false);
		}
		this.battleEndWindow.transform.localScale = new Vector3(5f, 5f, 1f);
		this.battleEndWindow.SetActive(false);
		// Rebuilt for each battle, starting with every rated entry whose column 71 is 1.
		this.battleRated = new Dictionary<int, int>();
		List<int> list = new List<int>(DateFile.instance.battleRatedDate.Keys);
		for (int m = 0; m < list.Count; m++)
		{
			if (int.Parse(DateFile.instance.battleRatedDate[list[m]][71]) == 1)
			{
				this.AddBattleRated(list[m]);
			}
		}
		this.actor.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.enemy.transform.localPosition = new Vector3(0f, 0f, 0f);
		// The extra battlers are moved 1800 units off to each side.
		this.otherActor.transform.localPosition = new Vector3(-1800f, 0f, 0f);
		this.otherEnemy.transform.localPosition = new Vector3(1800f, 0f, 0f);
		this.actorChangeWeaponPowerText.text = "";
		this.enemyChangeWeaponPowerText.text = "";
		this.actorWeaponUp.SetActive(false);
		this.enemyWeaponUp.SetActive(false);
		this.actorChangeWeaponSizeText.text = "0";
		this.enemyChangeWeaponSizeText.text = "0";
		this.attAndDefValueWindow.SetActive(false);
		this.attackPartChooseWindow.SetActive(false);
		this.attackPartChooseMask.SetActive(false);
		// Seven slots each for part odds and part costs, all zero at start.
		this.attackPartChooseObbs = new int[7];
		this.choosePartGetCost = new int[7];
		this.actorChooseObbs = 0;
		this.enemyChooseObbs = 0;
		this.actorChooseAttackPart = -1;
		this.enemyChooseAttackPart = -1;
		this.changeEnemyIndex = 0;
	}

	/// <summary>
	/// Collapses the weapon-change and gongfa name panels to zero width, and the power panels and
	/// texts to zero size. Action icons from index 1 on are set to half scale, and index 0 is left
	/// as it is.
	/// </summary>
	private void SetAnimation()
	{
		this.actorChanageWeaponWindow.localScale = new Vector3(0f, 1f, 1f);
		this.enemyChanageWeaponWindow.localScale = new Vector3(0f, 1f, 1f);
		this.actorGongFaNameBack.localScale = new Vector3(0f, 1f, 1f);
		this.enemyGongFaNameBack.localScale = new Vector3(0f, 1f, 1f);
		this.actorGongFaPowerBack.localScale = new Vector3(0f, 0f, 1f);
		this.enemyGongFaPowerBack.localScale = new Vector3(0f, 0f, 1f);
		this.actorGongFaPowerText.transform.localScale = new Vector3(0f, 0f, 1f);
		this.enemyGongFaPowerText.transform.localScale = new Vector3(0f, 0f, 1f);
		for (int i = 1; i < this.teamActorActionIcon.Length; i++)
		{
			this.teamActorActionIcon[i].transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		}
		for (int i = 1; i < this.teamEnemyActionIcon.Length; i++)
		{
			this.teamEnemyActionIcon[i].transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		}
	}

	/// <summary>
	/// Hides every xxPoint, then shows only the slots whose xxPointValue entry is 0. The lookup
	/// uses the enemy's actor field 997 as its row, and it runs only when the team row's column at
	/// index maxDoOtherTime is 1 and the enemy's actor field 6 is 2.
	/// </summary>
	private void UpdateXXPoint(int enemyId)
	{
		for (int i = 0; i < this.xxPoint.Length; i++)
		{
			this.xxPoint[i].SetActive(false);
		}
		if (int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][this.maxDoOtherTime]) == 1 && int.Parse(DateFile.instance.GetActorDate(enemyId, 6, false)) == 2)
		{
			int index = int.Parse(DateFile.instance.GetActorDate(enemyId, 997, false));
			for (int j = 0; j < this.xxPoint.Length; j++)
			{
				this.xxPoint[j].SetActive(DateFile.instance.xxPointValue[index][j] == 0);
			}
		}
	}

	/// <summary>
	/// The order of calls matters: state is reset before either side is loaded, and luck is read
	/// before the first-turn roll uses it.
	/// </summary>
	public void ShowBattleWindow()
	{
		this.Initialize();
		this.SetAnimation();
		this.actorLuck = ActorMenu.instance.GetTeamResources(true)[6];
		this.enemyLuck = ActorMenu.instance.GetTeamResources(false)[6];
		// For actorFirstTyp 2, an integer is drawn from 0 up to attackMaxPower - 1. The actor goes
		// first when that roll is below defBaseDetackScore + actorLuck - enemyLuck: with 100, 50,
		// 10 and 0, that is a 60% chance. Otherwise only actorFirstTyp 0 makes the actor go first.
		this.battleFirst = ((StartBattle.instance.actorFirstTyp == 2) ? (UnityEngine.Random.Range(0, this.attackMaxPower) < this.defBaseDetackScore + this.actorLuck - this.enemyLuck) : (StartBattle.instance.actorFirstTyp == 0));
		this.GetActor();
		this.GetEnemy(true);
		int actorId = this.ActorId(true, false);
		// Effect 271 adds 33/attackMaxPower of each heal size, with a minimum of 1. With
		// attackMaxPower 100, 20 becomes 26 and 2 becomes 3. The keys are copied first so the
		// dictionary is not changed while its own key collection is being enumerated.
		if (this.GetGongFaFEffect(271, true, actorId, 0))
		{
			List<int> actorHealKeys = new List<int>(this.actorDoHealSize.Keys);
			for (int i = 0; i < actorHealKeys.Count; i++)
			{
				this.actorDoHealSize[actorHealKeys[i]] += Mathf.Max(this.actorDoHealSize[actorHealKeys[i]] * 33 / this.attackMaxPower, 1);
			}
		}
		// Effect 5271 raises poison-removal sizes by the same rule.
		if (this.GetGongFaFEffect(5271, true, actorId, 0))
		{
			List<int> actorPoisonKeys = new List<int>(this.actorDoRemovePoisonSize.Keys);
			for (int j = 0; j < actorPoisonKeys.Count; j++)
			{
				this.actorDoRemovePoisonSize[actorPoisonKeys[j]] += Mathf.Max(this.actorDoRemovePoisonSize[actorPoisonKeys[j]] * 33 / this.attackMaxPower, 1);
			}
		}
		// Repeats both raises for the enemy's own dictionaries.
		int enemyId = this.ActorId(false, false);
		if (this.GetGongFaFEffect(271, false, enemyId, 0))
		{
			List<int> enemyHealKeys = new List<int>(this.enemyDoHealSize.Keys);
			for (int k = 0; k < enemyHealKeys.Count; k++)
			{
				this.enemyDoHealSize[enemyHealKeys[k]] += Mathf.Max(this.enemyDoHealSize[enemyHealKeys[k]] * 33 / this.attackMaxPower, 1);
			}
		}
		if (this.GetGongFaFEffect(5271, false, enemyId, 0))
		{
			List<int> enemyPoisonKeys = new List<int>(this.enemyDoRemovePoisonSize.Keys);
			for (int l = 0; l < enemyPoisonKeys.Count; l++)
			{
				this.enemyDoRemovePoisonSize[enemyPoisonKeys[l]] += Mathf.Max(this.enemyDoRemovePoisonSize[enemyPoisonKeys[l]] * 33 / this.attackMaxPower, 1);
			}
		}
		// Runs after both sides are loaded, since it reads their gongfa effects, HP and SP.
		this.SetAddAttackRange(true);
		this.SetAddAttackRange(false);
		this.EnemyBaseAIDate();
		this.battleWindow.SetActive(true);
		this.BattleAudioPlay();
		// This is an automatic pause with timeScale 1, so the game keeps running while the button
		// and menu are locked. It lasts 2 seconds plus the longer of the two sides' base gongfa
		// display times.
		this.TimePause(1f, true, 2f + Mathf.Max(this.ShowBaseGongFaState(true, true), this.ShowBaseGongFaState(false, true)));
		// The mask turns fully opaque at once and then fades out over 2 seconds, ignoring
		// timeScale.
		this.useGongFaMask.CrossFadeAlpha(1f, 0f, true);
		this.useGongFaMask.CrossFadeAlpha(0f, 2f, true);
	}

	/// <summary>
	/// Does nothing after the battle ends or during an automatic pause; otherwise it toggles
	/// between paused and running.
	/// </summary>
	public void TimePauseButton()
	{
		if (this.battleEnd)
		{
			return;
		}
		if (this.aotoPause)
		{
			return;
		}
		if (this.timePause)
		{
			this.TimeGo();
			return;
		}
		this.TimePause(0f, false, 0f);
	}

	/// <summary>
	/// With a timeScale of 0 the game freezes. With auto set, aotoPause locks the button and menu
	/// until TimeGo, and only a positive autoTime starts the bar and the timed resume. With
	/// autoTime 0, as in ActionEvent's part choice, only a TimeGo call lifts the pause.
	/// </summary>
	private void TimePause(float timeScale = 0f, bool auto = false, float autoTime = 0f)
	{
		this.timePause = true;
		this.timePauseBack.SetActive(true);
		this.timePauseButton.GetComponent<Image>().sprite = GetSprites.instance.timePaseSprite[0];
		Time.timeScale = timeScale;
		if (auto)
		{
			this.aotoPause = true;
			if (autoTime > 0f)
			{
				this.timePauseBar.fillAmount = 1f;
				// SetUpdate(true) runs the bar on unscaled time, so it drains even at a timeScale
				// of 0.
				this.timePauseBar.DOFillAmount(0f, autoTime).SetUpdate(true).SetEase(Ease.Linear);
				base.StartCoroutine(this.TimeAutoGo(autoTime));
			}
		}
	}

	/// <summary>
	/// Resumes at baseTimeScale, which is 1.2 rather than 1 while a move is running. It also sets
	/// battleGo and, for enemy team 2, closes teaching windows 2 and 3.
	/// </summary>
	private void TimeGo()
	{
		this.timePause = false;
		this.aotoPause = false;
		this.battleGo = true;
		this.timePauseBack.SetActive(false);
		this.timePauseButton.GetComponent<Image>().sprite = GetSprites.instance.timePaseSprite[1];
		Time.timeScale = this.baseTimeScale;
		if (StartBattle.instance.enemyTeamId == 2)
		{
			Teaching.instance.RemoveTeachingWindow(2);
			Teaching.instance.RemoveTeachingWindow(3);
		}
	}

	/// <summary>
	/// A realtime wait, so a timeScale of 0 cannot stall the resume.
	/// </summary>
	private IEnumerator TimeAutoGo(float waitTime)
	{
		yield return new WaitForSecondsRealtime(waitTime);
		this.TimeGo();
		yield break;
	}

	/// <summary>
	/// Opens only outside enemy teams 2 to 4, and only during a pause started by hand that has not
	/// timed out and with the battle still running.
	/// </summary>
	public void ShowBattleActorMenu(bool isEnemy)
	{
		if (StartBattle.instance.enemyTeamId != 2 && StartBattle.instance.enemyTeamId != 3 && StartBattle.instance.enemyTeamId != 4)
		{
			if (!this.timePause)
			{
				return;
			}
			if (this.aotoPause)
			{
				return;
			}
			if (this.battleEnd)
			{
				return;
			}
			ActorMenu.instance.ShowActorMenu(isEnemy);
		}
	}

	private void StopAttackTime(bool on)
	{
		this.attackPause = on;
	}

	private void StopGongFaTime(bool on)
	{
		this.gongFaPause = on;
	}

	/// <summary>
	/// Makes both the current and the base time scale 1.2 until MoveTimeGo puts them back to 1
	/// after its real-time wait.
	/// </summary>
	private void StopMoveTime()
	{
		this.baseTimeScale = 1.2f;
		Time.timeScale = this.baseTimeScale;
		this.movePause = true;
	}

	private IEnumerator MoveTimeGo(float waitTime)
	{
		yield return new WaitForSecondsRealtime(waitTime);
		this.baseTimeScale = 1f;
		Time.timeScale = this.baseTimeScale;
		this.movePause = false;
		yield break;
	}

	/// <summary>
	/// Column 98 set to 0 picks a random battle track; any other value n picks index n - 1, so "3"
	/// plays index 2.
	/// </summary>
	private void BattleAudioPlay()
	{
		int music = int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][98]);
		DateFile.instance.SystemAudioPlay(1, (music == 0) ? UnityEngine.Random.Range(0, DateFile.instance.randBattleBGM.Length) : (music - 1), 1f);
	}

	/// <summary>
	/// Each of the four Spine event handlers forwards the animation and event names with its own
	/// side and other flags.
	/// </summary>
	private void ActorActionEvent(TrackEntry trackEntry, Spine.Event actionEvent)
	{
		this.ActionEvent(trackEntry.Animation.Name, actionEvent.Data.Name, true, false);
	}

	private void OtherActorActionEvent(TrackEntry trackEntry, Spine.Event actionEvent)
	{
		this.ActionEvent(trackEntry.Animation.Name, actionEvent.Data.Name, true, true);
	}

	private void EnemyActionEvent(TrackEntry trackEntry, Spine.Event actionEvent)
	{
		this.ActionEvent(trackEntry.Animation.Name, actionEvent.Data.Name, false, false);
	}

	private void OtherEnemyActionEvent(TrackEntry trackEntry, Spine.Event actionEvent)
	{
		this.ActionEvent(trackEntry.Animation.Name, actionEvent.Data.Name, false, true);
	}

	/// <summary>
	/// After the battle ends, battleEndTyp 1 ignores actor completions and 0 ignores enemy ones.
	/// Only names with fewer than four '_' parts are handled. "A_001" restores idle and ends an
	/// attack, an "S" prefix ends a gongfa use, and "C_005" keeps its final pose.
	/// </summary>
	private void CompleteEvent(string trackName, bool isActor, bool other)
	{
		if (this.battleEnd && ((isActor && this.battleEndTyp == 1) || (!isActor && this.battleEndTyp == 0)))
		{
			return;
		}
		if (trackName.Split(new char[]
		{
			'_'
		}).Length < 4)
		{
			if (trackName != "C_005")
			{
				this.PlayAnimation(0, this.GetIdleTyp(isActor, other), true, isActor, other);
			}
			if (!this.battleEnd)
			{
				if (trackName.Split(new char[]
				{
					'_'
				})[0] == "A")
				{
					this.ActionEventEndAttack(isActor);
				}
				if (trackName.Split(new char[]
				{
					'_'
				})[0] == "S")
				{
					this.ActionEventUseGongFaEnd(isActor);
				}
			}
		}
	}

	/// <summary>
	/// Acts only on non-looping entries, and clears the track only when nothing is queued after it.
	/// The same holds for the other three end handlers.
	/// </summary>
	private void ActorActionEnd(TrackEntry trackEntry)
	{
		if (!trackEntry.Loop)
		{
			if (trackEntry.Next == null)
			{
				this.actor.AnimationState.ClearTrack(trackEntry.TrackIndex);
			}
			this.CompleteEvent(trackEntry.Animation.Name, true, false);
		}
	}

	private void OtherActorActionEnd(TrackEntry trackEntry)
	{
		if (!trackEntry.Loop)
		{
			if (trackEntry.Next == null)
			{
				this.otherActor.AnimationState.ClearTrack(trackEntry.TrackIndex);
			}
			this.CompleteEvent(trackEntry.Animation.Name, true, true);
		}
	}

	private void EnemyActionEnd(TrackEntry trackEntry)
	{
		if (!trackEntry.Loop)
		{
			if (trackEntry.Next == null)
			{
				this.enemy.AnimationState.ClearTrack(trackEntry.TrackIndex);
			}
			this.CompleteEvent(trackEntry.Animation.Name, false, false);
		}
	}

	private void OtherEnemyActionEnd(TrackEntry trackEntry)
	{
		if (!trackEntry.Loop)
		{
			if (trackEntry.Next == null)
			{
				this.otherEnemy.AnimationState.ClearTrack(trackEntry.TrackIndex);
			}
			this.CompleteEvent(trackEntry.Animation.Name, false, true);
		}
	}

	/// <summary>
	/// Event names not listed here are ignored. act1 to act3 open the defence window with 3, 2 or 1
	/// and read gongfa columns 502, 503 or 504 for the range.
	/// </summary>
	private void ActionEvent(string animationName, string eventName, bool isActor, bool other)
	{
		switch (eventName)
		{
		case "act0":
			if (!other)
			{
				if (isActor)
				{
					// Odds apply only when column 2 of the current cost's attack type row is 1,
					// and they build up by the weapon's item field 14 on each hit. At 200, the
					// first roll out of 800 succeeds 25% of the time, and the second roll counts
					// only with effect 5219.
					if (int.Parse(DateFile.instance.attackTypDate[this.actorWeaponCost[this.actorCostDiskIndex]][2]) == 1)
					{
						int weaponId = this.GetWeaponId(isActor, -1, false);
						this.actorChooseObbs += int.Parse(DateFile.instance.GetItemDate(weaponId, 14, true));
						// For enemy team 2, the actor's odds are cleared before every roll.
						if (StartBattle.instance.enemyTeamId == 2)
						{
							this.actorChooseObbs = 0;
						}
						if (UnityEngine.Random.Range(0, 800) < this.actorChooseObbs || (UnityEngine.Random.Range(0, 800) < this.actorChooseObbs && this.GetGongFaFEffect(5219, isActor, this.ActorId(isActor, false), 0)))
						{
							// On success, the game pauses with no timer and shows the part choice.
							// The return then skips ActionEventAttack for this event.
							this.actorChooseObbs = 0;
							this.TimePause(0f, true, 0f);
							this.SetAttPartChooseButton(weaponId);
							return;
						}
					}
				}
				else if (int.Parse(DateFile.instance.attackTypDate[this.enemyWeaponCost[this.enemyCostDiskIndex]][2]) == 1)
				{
					// An enemy success only sets part 0 and resets its odds; the attack still goes
					// ahead without a pause.
					this.enemyChooseObbs += int.Parse(DateFile.instance.GetItemDate(this.GetWeaponId(isActor, -1, false), 14, true));
					if (UnityEngine.Random.Range(0, 800) < this.enemyChooseObbs || (UnityEngine.Random.Range(0, 800) < this.enemyChooseObbs && this.GetGongFaFEffect(5219, isActor, this.ActorId(isActor, false), 0)))
					{
						this.enemyChooseObbs = 0;
						this.enemyChooseAttackPart = 0;
					}
				}
			}
			this.ActionEventAttack(isActor);
			return;
		case "act4":
			this.ActionEventGongFaAttack(isActor);
			return;
		case "act3":
			this.ActionEventDefWindow(isActor, 1);
			base.StartCoroutine(this.CangeGongFaRange(isActor, animationName, 504));
			return;
		case "act2":
			this.ActionEventDefWindow(isActor, 2);
			base.StartCoroutine(this.CangeGongFaRange(isActor, animationName, 503));
			return;
		case "act1":
			this.ActionEventDefWindow(isActor, 3);
			base.StartCoroutine(this.CangeGongFaRange(isActor, animationName, 502));
			return;
		case "act5":
			this.UpdateWeaponImage(isActor, other, -1, true);
			return;
		}
	}

	/// <summary>
	/// Only names longer than 9 characters play C_061 in a loop at a tenth of the speed, waiting
	/// each physics step until its track time reaches 36, or 72 for six or more '_' parts. The
	/// range is applied only if the battle has not ended.
	/// </summary>
	private IEnumerator CangeGongFaRange(bool isActor, string animationName, int typ)
	{
		if (animationName.Length > 9)
		{
			float range = 36f;
			if (animationName.Split(new char[]
			{
				'_'
			}).Length >= 6)
			{
				range = 72f;
			}
			if (isActor)
			{
				this.PlayAnimation(0, "C_061", true, isActor, false);
				this.actor.timeScale = 0.1f;
				while (this.actor.AnimationState.GetCurrent(0).TrackTime < range)
				{
					yield return new WaitForFixedUpdate();
				}
				this.actor.timeScale = 1f;
			}
			else
			{
				this.PlayAnimation(0, "C_061", true, isActor, false);
				this.enemy.timeScale = 0.1f;
				while (this.enemy.AnimationState.GetCurrent(0).TrackTime < range)
				{
					yield return new WaitForFixedUpdate();
				}
				this.enemy.timeScale = 1f;
			}
		}
		if (this.battleEnd)
		{
			yield break;
		}
		this.ActionEventUseGongFa(isActor, true, this.ActorId(isActor, false), typ);
		// Effect 5043 skips both the damage text and the hit sound.
		if (!this.GetGongFaFEffect(5043, isActor, this.ActorId(isActor, false), 0))
		{
			this.PlayeGongFaEffectSE(this.ShowGongFaEffect(0, isActor, true), isActor);
		}
		yield break;
	}

	// a hit of the gongfa moves the fight to the range its data gives for that hit (typ: 502-504), if any
	private void ActionEventUseGongFa(bool isActor, bool move, int actorId, int typ)
	{
		int gongFaId = isActor ? this.actorNowUseingGongFa : this.enemyNowUseingGongFa;
		int range = int.Parse(DateFile.instance.gongFaDate[gongFaId][typ]);
		// A value of 0 in the gongfa column means no move, and a value equal to the current range
		// is skipped as well.
		if (range != 0 && range != this.battleRange)
		{
			this.ChangeAttackRange(range, isActor, this.moveRunTime, move, false);
		}
	}

	// shows the gongfa's hit on its target and gives the hit sound of the weapon it is used with
	private int ShowGongFaEffect(int spriteId, bool isActor, bool shake)
	{
		// The text appears on the opposite side from the user, and the return value is the
		// weapon's item field 508.
		base.StartCoroutine(this.UpdateDamageText(!isActor, spriteId, "", this.smallSize, shake));
		return int.Parse(DateFile.instance.GetItemDate(this.GetWeaponId(isActor, -1, false), 508, true));
	}

	private void PlayeGongFaEffectSE(int se, bool isActor)
	{
		DateFile.instance.PlayeBattleHitSE(se);
	}

	/// <summary>
	/// hurt is passed to Spine as the loop flag. Only track 0 is cleared, whichever index is then
	/// set.
	/// </summary>
	private void PlayAnimation(int index, string animationName, bool hurt = false, bool isActor = false, bool other = false)
	{
		this.ClearAllAnimation(isActor, other, 0);
		if (isActor)
		{
			if (other)
			{
				this.otherActor.AnimationState.SetAnimation(index, animationName, hurt);
			}
			else
			{
				this.actor.AnimationState.SetAnimation(index, animationName, hurt);
			}
		}
		else if (other)
		{
			this.otherEnemy.AnimationState.SetAnimation(index, animationName, hurt);
		}
		else
		{
			this.enemy.AnimationState.SetAnimation(index, animationName, hurt);
		}
		// Track 1 also plays an attack sound from column 101 plus the weapon's item field 509, so
		// a field value of 2 reads column 103.
		if (index == 1)
		{
			if (isActor)
			{
				DateFile.instance.PlayeAttackSE(int.Parse(DateFile.instance.attackTypDate[this.actorAttackTyp][101 + int.Parse(DateFile.instance.GetItemDate(this.actorAttackWeaponId, 509, true))]));
				return;
			}
			DateFile.instance.PlayeAttackSE(int.Parse(DateFile.instance.attackTypDate[this.enemyAttackTyp][101 + int.Parse(DateFile.instance.GetItemDate(this.enemyAttackWeaponId, 509, true))]));
		}
	}

	/// <summary>
	/// A track of -1 clears every track. In both cases the skeleton returns to its setup pose and
	/// the weapon image is refreshed.
	/// </summary>
	private void ClearAllAnimation(bool isActor = false, bool other = false, int track = -1)
	{
		if (isActor)
		{
			if (other)
			{
				if (track == -1)
				{
					this.otherActor.AnimationState.ClearTracks();
				}
				else
				{
					this.otherActor.AnimationState.ClearTrack(track);
				}
				this.otherActor.Skeleton.SetToSetupPose();
			}
			else
			{
				if (track == -1)
				{
					this.actor.AnimationState.ClearTracks();
				}
				else
				{
					this.actor.AnimationState.ClearTrack(track);
				}
				this.actor.Skeleton.SetToSetupPose();
			}
		}
		else if (other)
		{
			if (track == -1)
			{
				this.otherEnemy.AnimationState.ClearTracks();
			}
			else
			{
				this.otherEnemy.AnimationState.ClearTrack(track);
			}
			this.otherEnemy.Skeleton.SetToSetupPose();
		}
		else
		{
			if (track == -1)
			{
				this.enemy.AnimationState.ClearTracks();
			}
			else
			{
				this.enemy.AnimationState.ClearTrack(track);
			}
			this.enemy.Skeleton.SetToSetupPose();
		}
		this.UpdateWeaponImage(isActor, other, -1, false);
	}

	/// <summary>
	/// Always returns "C_000" for the extra battlers. For the main battlers, an active gongfa's
	/// column 95 is used: "C_006" maps to "C_007", and any other name gets "_1" added.
	/// </summary>
	private string GetIdleTyp(bool isActor, bool other = false)
	{
		string result = "C_000";
		if (!other)
		{
			if (isActor)
			{
				if (this.actorUseGongFaId != 0)
				{
					result = ((DateFile.instance.gongFaDate[this.actorUseGongFaId][95] == "C_006") ? "C_007" : (DateFile.instance.gongFaDate[this.actorUseGongFaId][95] + "_1"));
					int weaponId = this.GetWeaponId(isActor, -1, false);
					// Weapon field 5 equal to 4 turns C_1308_1 into C_1303_1, and 12 does the
					// reverse. The second check cannot undo the first, since the field cannot be
					// both values.
					if (result == "C_1308_1" && int.Parse(DateFile.instance.GetItemDate(weaponId, 5, true)) == 4)
					{
						result = "C_1303_1";
					}
					if (result == "C_1303_1" && int.Parse(DateFile.instance.GetItemDate(weaponId, 5, true)) == 12)
					{
						result = "C_1308_1";
					}
				}
				else if (this.actorDoingOtherTyp > 0)
				{
					result = "C_007";
				}
				else if (BattleVaule.instance.actorDefGongFa[0] != 0)
				{
					result = "C_007";
				}
			}
			else if (this.enemyUseGongFaId != 0)
			{
				result = ((DateFile.instance.gongFaDate[this.enemyUseGongFaId][95] == "C_006") ? "C_007" : (DateFile.instance.gongFaDate[this.enemyUseGongFaId][95] + "_1"));
				int weaponId2 = this.GetWeaponId(isActor, -1, false);
				if (result == "C_1308_1" && int.Parse(DateFile.instance.GetItemDate(weaponId2, 5, true)) == 4)
				{
					result = "C_1303_1";
				}
				if (result == "C_1303_1" && int.Parse(DateFile.instance.GetItemDate(weaponId2, 5, true)) == 12)
				{
					result = "C_1308_1";
				}
			}
			else if (this.enemyDoingOtherTyp > 0)
			{
				result = "C_007";
			}
			else if (BattleVaule.instance.enemyDefGongFa[0] != 0)
			{
				result = "C_007";
			}
		}
		return result;
	}

	/// <summary>
	/// Effect 20005 takes the larger of HP and SP, each scaled by battleLoseTyp over its maximum.
	/// It divides that by maxDoOtherTime before multiplying by 5, so 60 over 10 gives 30. Effect
	/// 30006 or 40006 overrides the result with 90.
	/// </summary>
	private void SetAddAttackRange(bool isActor)
	{
		int id = this.ActorId(isActor, false);
		int addRange = 0;
		if (this.GetGongFaFEffect(20005, isActor, id, 0))
		{
			int hpRate = ActorMenu.instance.Hp(id, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxHp(id);
			int spRate = ActorMenu.instance.Sp(id, true) * StartBattle.instance.battleLoseTyp / ActorMenu.instance.MaxSp(id);
			int rateRange = ((hpRate > spRate) ? hpRate : ((spRate > hpRate) ? spRate : hpRate)) / this.maxDoOtherTime * 5;
			if (rateRange > addRange)
			{
				addRange = rateRange;
			}
		}
		if (this.GetGongFaFEffect(30006, isActor, id, 0) || this.GetGongFaFEffect(40006, isActor, id, 0))
		{
			addRange = 90;
		}
		if (isActor)
		{
			this.actorAddAttackRange = addRange;
			return;
		}
		this.enemyAddAttackRange = addRange;
	}

	public void UpdateBattleRange(int range, bool isActor, float time, int moveTyp)
	{
		// Clamped to 20 to 90, so 95 becomes 90 and 10 becomes 20.
		this.battleRange = Mathf.Clamp(range, 20, 90);
		// A moveTyp of -1 changes only the visuals, with no time speed-up and no step animation.
		if (moveTyp != -1)
		{
			this.StopMoveTime();
			base.StartCoroutine(this.MoveTimeGo(time));
		}
		DOTween.To(() => this.showBattlerRange, delegate(int i)
		{
			this.showBattlerRange = i;
		}, this.battleRange, time);
		this.battleRangeLine.DOSizeDelta(new Vector2((float)(this.battleRange * this.rangeLineXSize), 2f), time, false);
		// Battlers are half size at range 90 and grow by (90 - range) / rangeSize as the range
		// shrinks.
		float battlerSize = 0.5f + (float)(90 - this.battleRange) / this.rangeSize;
		this.battlerActor.DOScale(new Vector3(battlerSize, battlerSize, 1f), time);
		this.battlerEnemy.DOScale(new Vector3(battlerSize, battlerSize, 1f), time);
		this.UpdateBattleBack(this.battleRange, time);
		this.UpdateStateSize(battlerSize);
		if (StartBattle.instance.enemyTeamId == 2 && DateFile.instance.teachingOpening == this.maxGongFaPower && this.battleRange <= 40)
		{
			base.StartCoroutine(this.TeachingMove(time));
		}
		switch (moveTyp)
		{
		case 0:
			// A shown range above the new range picks C_001 for moveTyp 0 or C_003 for moveTyp 1.
			this.PlayAnimation(0, (this.showBattlerRange > this.battleRange) ? "C_001" : "C_002", false, isActor, false);
			return;
		case 1:
			this.PlayAnimation(0, (this.showBattlerRange > this.battleRange) ? "C_003" : "C_004", false, isActor, false);
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Changes only the visuals and changeAttackRange, not battleRange, and applies no clamp. A
	/// changeAttackRange of 0 means no earlier change, so battleRange is used as the old value.
	/// </summary>
	private void ChangeAttackRange(int range, bool isActor, float time, bool move = true, bool other = false)
	{
		int oldRange = (this.changeAttackRange == 0) ? this.battleRange : this.changeAttackRange;
		this.changeAttackRange = range;
		this.battleRangeLine.DOSizeDelta(new Vector2((float)(range * this.rangeLineXSize), 2f), time, false);
		float battlerSize = 0.5f + (float)(90 - range) / this.rangeSize;
		this.battlerActor.DOScale(new Vector3(battlerSize, battlerSize, 1f), time);
		this.battlerEnemy.DOScale(new Vector3(battlerSize, battlerSize, 1f), time);
		this.UpdateBattleBack(range, time);
		this.UpdateStateSize(battlerSize);
		if (other)
		{
			return;
		}
		if (!move)
		{
			return;
		}
		// Steps of 20 or less use C_001 or C_002, and bigger steps use C_003 or C_004. For
		// example, going from 90 to 60 is a step of 30 and plays C_003.
		if (Mathf.Abs(oldRange - range) <= 20)
		{
			this.PlayAnimation(0, (oldRange > range) ? "C_001" : "C_002", false, isActor, false);
			return;
		}
		this.PlayAnimation(0, (oldRange > range) ? "C_003" : "C_004", false, isActor, false);
	}

	private void UpdateBattleBack(int range, float time)
	{
		// The far layer grows by (90 - range) / rangeSize and the others by (90 - range) / 280,
		// each capped at 1. The right layer keeps a negative x scale so it stays mirrored.
		float farSize = Mathf.Min(this.baseFarSize + (float)(90 - range) / this.rangeSize, 1f);
		this.BattleBaseBack.DOScale(new Vector3(farSize, farSize, 1f), time);
		float backSize = Mathf.Min(this.baseBackSize + (float)(90 - range) / 280f, 1f);
		this.BattleMiddleBack.DOScale(new Vector3(backSize, backSize, 1f), time);
		this.BattleLeftBack.DOScale(new Vector3(backSize, backSize, 1f), time);
		this.BattleRightBack.DOScale(new Vector3(-backSize, backSize, 1f), time);
		this.BattleBottomBack.DOScale(new Vector3(backSize, backSize, 1f), time);
		// The side layers slide 2 units inward per range point, so range 40 puts them at -400 and
		// 400.
		this.BattleLeftBack.DOLocalMoveX((float)(-500 + (90 - range) * 2), time, false);
		this.BattleRightBack.DOLocalMoveX((float)(500 - (90 - range) * 2), time, false);
	}

	private void UpdateStateSize(float battlerSize)
	{
		// Counter-scales the state icons against the battler size: a battler at 0.5 gives icons at
		// 2 and a battler at 1 gives icons at 1. The 0.5 floor caps the icon scale at 2.
		float stateSize = 1f / Mathf.Max(battlerSize, 0.5f);
		for (int i = 0; i < this.battleStateHolder.Length; i++)
		{
			this.battleStateHolder[i].transform.localScale = new Vector3(stateSize, stateSize, 1f);
		}
	}

	/// <summary>
	/// The timer counts down from 18000 and resets while the battler stands at its needed range.
	/// Speed 300 at power 100 with attackMaxPower 100 removes 300 per call at timeScale 1, so a
	/// step lands after 60 calls. A timeScale of 0 freezes the countdown.
	/// </summary>
	private void UpdateMove(bool isActor, float power = 100)
	{
		if (isActor)
		{
			if (this.battleRange == this.actorNeedRange)
			{
				this.actorMoveTime = 18000f;
			}
			else
			{
				this.actorMoveTime -= (float)BattleVaule.instance.GetMoveSpeed(isActor, this.ActorId(isActor, false), true, BattleVaule.instance.HaveMoveCost(isActor, true, false, false), 0) * (float)power / (float)this.attackMaxPower * Time.timeScale;
				if (this.actorMoveTime <= 0f)
				{
					this.actorMoveTime = 18000f;
					this.UpdateBattlerMove(isActor, this.attackMaxPower);
				}
			}
			// The bar shows the elapsed fraction of the countdown.
			this.actorMoveTimeBar.fillAmount = (18000f - this.actorMoveTime) / 18000f;
			return;
		}
		if (this.battleRange == this.enemyNeedRange)
		{
			this.enemyMoveTime = 18000f;
		}
		else
		{
			this.enemyMoveTime -= (float)BattleVaule.instance.GetMoveSpeed(isActor, this.ActorId(isActor, false), true, BattleVaule.instance.HaveMoveCost(isActor, true, false, false), 0) * (float)power / (float)this.attackMaxPower * Time.timeScale;
			if (this.enemyMoveTime <= 0f)
			{
				this.enemyMoveTime = 18000f;
				this.UpdateBattlerMove(isActor, this.attackMaxPower);
			}
		}
		this.enemyMoveTimeBar.fillAmount = (18000f - this.enemyMoveTime) / 18000f;
	}

	private void ChangeMoveTime(bool isActor, int addValue)
	{
		if (isActor)
		{
			// The clamp keeps the timer at 1 or above, so a move is never fired here: 500 plus
			// -1000 gives 1, and the next UpdateMove call fires the move.
			this.actorMoveTime = Mathf.Clamp(this.actorMoveTime + (float)addValue, 1f, 18000f);
			this.actorMoveTimeBar.fillAmount = (18000f - this.actorMoveTime) / 18000f;
			return;
		}
		this.enemyMoveTime = Mathf.Clamp(this.enemyMoveTime + (float)addValue, 1f, 18000f);
		this.enemyMoveTimeBar.fillAmount = (18000f - this.enemyMoveTime) / 18000f;
	}
}
