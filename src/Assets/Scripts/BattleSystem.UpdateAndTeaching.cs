/*
 * Drives the battle screen once per frame. Update first spins the pause and danger indicators and
 * fills the attack-part timer. It then reads keyboard input for the distance slider and the pause
 * key, and shows or hides the actor-menu buttons depending on pause state. When the battle is
 * running, it advances separate 40-frame counters for the two sides and runs each side's main
 * loop. LateUpdate then refreshes the displays, and the TeachingEvent methods run short fixed
 * sequences of these same calls.
 */
using UnityEngine;

public partial class BattleSystem : MonoBehaviour
{
	private void Update()
	{
		// Nothing runs while the battle window is hidden or the actor menu is open, so opening the
		// menu also freezes the spinning indicators.
		if (!this.battleWindow.activeInHierarchy || ActorMenu.instance.actorMenu.activeInHierarchy)
		{
			return;
		}
		if (this.showGet)
		{
			this.UpdateGet();
		}
		// Danger speeds up the spin in integer steps of 20. For example, Player_Danger 45 gives 1
		// + 45/20 = 3, so the indicator turns -45 degrees per second.
		this.timePauseButton.transform.Rotate(new Vector3(0f, 0f, -100f) * Time.deltaTime);
		this.actorDangerLevel.Rotate(new Vector3(0f, 0f, -15f) * (float)(1 + this.Player_Danger / 20) * Time.deltaTime);
		this.enemyDangerLevel.Rotate(new Vector3(0f, 0f, -15f) * (float)(1 + this.AI_Danger / 20) * Time.deltaTime);
		// Once the battle has ended, only the rotations above keep updating.
		if (this.battleEnd)
		{
			return;
		}
		// While the part window is open and no part has been chosen, the bar gains 0.005 per
		// frame. After about 200 frames it reaches 1 and SetChooseAttackPart is called with -1.
		if (!this.chooseAttack && this.attackPartChooseWindow.activeInHierarchy)
		{
			this.Part7Bar.fillAmount += 0.005f;
			if (this.Part7Bar.fillAmount >= 1f)
			{
				this.SetChooseAttackPart(-1);
			}
		}
		// keyDownTime counts consecutive frames in which any of A, D, Q or E is held, and resets
		// to 0 when none is. From frame 20 on, the held key repeats every frame. Before that, only
		// the frame of the press acts. A and Q raise the value by 1 and 5, D and E lower it by 1
		// and 5, and the result is clamped to 20..90. For example, 88 plus Q gives 93, which is
		// clamped to 90.
		if (this.actorNeedRangeSlider.interactable)
		{
			if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.Q) || Input.GetKey(KeyCode.E))
			{
				this.keyDownTime++;
			}
			else
			{
				this.keyDownTime = 0;
			}
			if (this.keyDownTime >= 20)
			{
				if (Input.GetKey(KeyCode.A))
				{
					int need = Mathf.Clamp(this.actorNeedRange + 1, 20, 90);
					this.SetNeedRange(true, need, false);
				}
				else if (Input.GetKey(KeyCode.D))
				{
					int need2 = Mathf.Clamp(this.actorNeedRange - 1, 20, 90);
					this.SetNeedRange(true, need2, false);
				}
				else if (Input.GetKey(KeyCode.Q))
				{
					int need3 = Mathf.Clamp(this.actorNeedRange + 5, 20, 90);
					this.SetNeedRange(true, need3, false);
				}
				else if (Input.GetKey(KeyCode.E))
				{
					int need4 = Mathf.Clamp(this.actorNeedRange - 5, 20, 90);
					this.SetNeedRange(true, need4, false);
				}
			}
			else if (Input.GetKeyDown(KeyCode.A))
			{
				int need5 = Mathf.Clamp(this.actorNeedRange + 1, 20, 90);
				this.SetNeedRange(true, need5, false);
			}
			else if (Input.GetKeyDown(KeyCode.D))
			{
				int need6 = Mathf.Clamp(this.actorNeedRange - 1, 20, 90);
				this.SetNeedRange(true, need6, false);
			}
			else if (Input.GetKeyDown(KeyCode.Q))
			{
				int need7 = Mathf.Clamp(this.actorNeedRange + 5, 20, 90);
				this.SetNeedRange(true, need7, false);
			}
			else if (Input.GetKeyDown(KeyCode.E))
			{
				int need8 = Mathf.Clamp(this.actorNeedRange - 5, 20, 90);
				this.SetNeedRange(true, need8, false);
			}
			if (Input.GetKeyDown(KeyCode.S))
			{
				this.StopMove();
			}
		}
		if (Input.GetKeyDown(KeyCode.Space))
		{
			this.TimePauseButton();
		}
		// While paused, the menu buttons are shown unless aotoPause is set or enemyTeamId is 2, 3
		// or 4. In those cases the buttons keep their current state. Either way the method returns
		// here, so neither side's loop runs.
		if (!this.battleEnd && this.timePause)
		{
			if (this.aotoPause)
			{
				return;
			}
			if (StartBattle.instance.enemyTeamId == 2 || StartBattle.instance.enemyTeamId == 3 || StartBattle.instance.enemyTeamId == 4)
			{
				return;
			}
			if (!this.showActorMenuButton[0].activeSelf)
			{
				this.showActorMenuButton[0].SetActive(true);
			}
			if (!this.showActorMenuButton[1].activeSelf)
			{
				this.showActorMenuButton[1].SetActive(true);
			}
			return;
		}
		else
		{
			if (this.showActorMenuButton[0].activeSelf)
			{
				this.showActorMenuButton[0].SetActive(false);
			}
			if (this.showActorMenuButton[1].activeSelf)
			{
				this.showActorMenuButton[1].SetActive(false);
			}
			// Battle loops run only after battleGo is set, and only while no move, attack, gongFa
			// or other-fighter pause is active.
			if (!this.battleGo)
			{
				return;
			}
			if (!this.movePause && !this.attackPause && !this.gongFaPause && !this.otherActorInBattle && !this.otherEnemyInBattle)
			{
				// Every 40th frame the counter resets to 0 and periodic effects fire before the
				// main loop. Random.Range(0, 4) yields 0 to 3.
				this.actorBattleTrun++;
				if (this.actorBattleTrun % 40 == 0)
				{
					this.actorBattleTrun = 0;
					if (this.GetGongFaFEffect(30004, false, this.ActorId(false, false), 0))
					{
						this.ShowBattleState(30004, false);
						this.ChangeActorSp(false, UnityEngine.Random.Range(0, 4), 1);
					}
					if (this.GetGongFaFEffect(40004, true, this.ActorId(true, false), 0))
					{
						this.ShowBattleState(40004, true);
						this.ChangeActorSp(true, UnityEngine.Random.Range(0, 4), 1);
					}
					// The branch is chosen by the current defence effect id of the side passed as
					// true. For 318 and 5318, poison amount is a roll of 10..39 plus three times
					// actorGongFaSp[num][0]. For example, a value of 5 with a roll of 20 gives 35.
					int num = this.ActorId(true, false);
					int num2 = this.NowDefEffectId(true, num);
					switch (num2)
					{
					case 278:
						if (this.GetGongFaDefEffect(num2, true, num, 0))
						{
							this.DoHeal(true, 50, false, true);
						}
						break;
					default:
						switch (num2)
						{
						case 5278:
							if (this.GetGongFaDefEffect(num2, true, num, 0))
							{
								this.DoHeal(false, -50, false, true);
							}
							break;
						default:
							switch (num2)
							{
							case 318:
								if (this.GetGongFaDefEffect(num2, true, num, 0))
								{
									this.SetPoisonDamage(false, this.ActorId(false, false), 3, UnityEngine.Random.Range(10, 40) + this.actorGongFaSp[num][0] * 3);
								}
								break;
							case 5318:
								if (this.GetGongFaDefEffect(num2, true, num, 0))
								{
									this.SetPoisonDamage(false, this.ActorId(false, false), 1, UnityEngine.Random.Range(10, 40) + this.actorGongFaSp[num][0] * 3);
								}
								break;
							}
							break;
						}
						break;
					}
				}
				this.MianActorBattleLoop();
			}
			if (!this.movePause && !this.attackPause && !this.gongFaPause && !this.otherActorInBattle && !this.otherEnemyInBattle)
			{
				// This mirrors the block above with the sides swapped and enemyGongFaSp used
				// instead. It also repeats the 30004 and 40004 checks on its own counter.
				this.enemyBattleTrun++;
				if (this.enemyBattleTrun % 40 == 0)
				{
					this.enemyBattleTrun = 0;
					if (this.GetGongFaFEffect(30004, false, this.ActorId(false, false), 0))
					{
						this.ShowBattleState(30004, false);
						this.ChangeActorSp(false, UnityEngine.Random.Range(0, 4), 1);
					}
					if (this.GetGongFaFEffect(40004, true, this.ActorId(true, false), 0))
					{
						this.ShowBattleState(40004, true);
						this.ChangeActorSp(true, UnityEngine.Random.Range(0, 4), 1);
					}
					int num3 = this.ActorId(false, false);
					int num4 = this.NowDefEffectId(false, num3);
					switch (num4)
					{
					case 278:
						if (this.GetGongFaDefEffect(num4, false, num3, 0))
						{
							this.DoHeal(false, 50, false, true);
						}
						break;
					default:
						switch (num4)
						{
						case 5278:
							if (this.GetGongFaDefEffect(num4, false, num3, 0))
							{
								this.DoHeal(true, -50, false, true);
							}
							break;
						default:
							switch (num4)
							{
							case 318:
								if (this.GetGongFaDefEffect(num4, false, num3, 0))
								{
									this.SetPoisonDamage(true, this.ActorId(true, false), 3, UnityEngine.Random.Range(10, 40) + this.enemyGongFaSp[num3][0] * 3);
								}
								break;
							case 5318:
								if (this.GetGongFaDefEffect(num4, false, num3, 0))
								{
									this.SetPoisonDamage(true, this.ActorId(true, false), 1, UnityEngine.Random.Range(10, 40) + this.enemyGongFaSp[num3][0] * 3);
								}
								break;
							}
							break;
						}
						break;
					}
				}
				this.MianEnemyBattleLoop();
			}
			return;
		}
	}

	/// <summary>
	/// The action cost icon updates only while unpaused. The range text shows showBattlerRange in
	/// tenths, so 35 displays as "3.5".
	/// </summary>
	private void LateUpdate()
	{
		if (this.battleEnd || !this.battleWindow.activeInHierarchy || ActorMenu.instance.actorMenu.activeInHierarchy)
		{
			return;
		}
		if (!this.timePause)
		{
			this.UpdateActionCostIcon();
		}
		this.battleRangeText.text = ((float)this.showBattlerRange / 10f).ToString("f1");
		this.UpdateActorRangeShow();
		this.UpdateEnemyRangeShow();
		this.UpdateMoveIcon();
		this.UpdateDoOtherButton();
		this.UpdateWeaponToggle();
		this.SetGongFaToggleCanUse();
	}

	public void TeachingEvent13207_1()
	{
		this.GetActorGongFa();
	}

	/// <summary>
	/// Calls TimeGo first, then the pause toggle.
	/// </summary>
	public void TeachingEvent13209_1()
	{
		this.TimeGo();
		this.TimePauseButton();
	}

	public void TeachingEvent13213_1()
	{
		this.TimeGo();
	}

	/// <summary>
	/// Sets the false side's danger to 1000, then changes damage parts 5 and 6 by 10 on
	/// mianEnemyId.
	/// </summary>
	public void TeachingEvent13214_1()
	{
		this.GetActorGongFa();
		this.AI_SetDanger(false, 1000);
		this.ChangeDamagePart(false, this.mianEnemyId, 5, 10);
		this.ChangeDamagePart(false, this.mianEnemyId, 6, 10);
	}

	/// <summary>
	/// Resuming time also zeroes AI_WaitGongFa.
	/// </summary>
	public void TeachingEvent13414_1()
	{
		this.TimeGo();
		this.AI_WaitGongFa = 0;
	}

	public void TeachingEvent13424_1()
	{
		this.GetActorGongFa();
		this.TimeGo();
	}

	public void TeachingEvent13428_1()
	{
		this.TimeGo();
	}
}
