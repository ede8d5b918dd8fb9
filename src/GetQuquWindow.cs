/*
 * Runs a timed cricket-catching minigame and builds the caught cricket's stored item data.
 * ShowGetQuquWindow plays an intro fade and then SetGetQuquWindow, which fills each place slot in
 * cricketDate with randomly drawn, weighted data. LateUpdate then runs a countdown
 * (startFirstTime), a catching phase (startGetQuqu) and an ending phase (getQuquEnd), one per
 * frame, with getQuquEnd taking precedence. GetQuquButton gives the player one attempt, and
 * GetQuqu, MakeQuqu and QuquAddInjurys write the resulting item's keys into DateFile.
 * CloseGetQuquWindow, CloseEndGetQuquImage and CloseGetQuquWindowDone are chained through tween
 * callbacks and end by firing the stored event.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GetQuquWindow : MonoBehaviour
{
	/// <summary>
	/// Reads the item's color row (key 2002) and part row (key 2003) from cricketDate. A part of 0
	/// contributes 0. Index 1 takes the larger value, 94 and 95 scale the larger value by prestige,
	/// and other indices add both. Example for 94: values 40 and 20 with prestige 100 give
	/// 40*150/500*5 = 60. Integer division truncates the result to a multiple of 5. When injurys is
	/// true, each injury entry in key 2004 that equals index lowers the result to max(30%,
	/// value-1), or value-5 for index 11 or 12. For example, 60 on index 11 becomes 55.
	/// </summary>
	public int GetQuquDate(int itemId, int index, bool injurys = true)
	{
		int num = 0;
		int num2 = int.Parse(DateFile.instance.GetItemDate(itemId, 2002, true));
		int num3 = int.Parse(DateFile.instance.GetItemDate(itemId, 2003, true));
		int num4 = int.Parse(DateFile.instance.cricketDate[num2][index]);
		int num5 = (num3 > 0) ? int.Parse(DateFile.instance.cricketDate[num3][index]) : 0;
		if (index != 1)
		{
			switch (index)
			{
			case 94:
				num = (((num4 >= num5) ? num4 : num5) * (100 + DateFile.instance.GetQuquPrestige(itemId) / 2) / 500 * 5);
				break;
			case 95:
				num = (((num4 >= num5) ? num4 : num5) * (100 + DateFile.instance.GetQuquPrestige(itemId)) / 500 * 5);
				break;
			default:
				num = num4 + num5;
				break;
			}
		}
		else
		{
			num = ((num4 >= num5) ? num4 : num5);
		}
		if (injurys)
		{
			foreach (string text in DateFile.instance.GetItemDate(itemId, 2004, true).Split(new char[]
			{
				'|'
			}))
			{
				int num6 = int.Parse(text);
				if (num6 != 0 && num6 == index)
				{
					num = Mathf.Max(num * 30 / 100, num - ((index == 11 || index == 12) ? 5 : 1));
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Appends one '|'-separated injury code to key 2004. There is a 35% chance of 21–23, otherwise
	/// 11–12, since the integer Random.Range excludes its upper bound. These codes are what
	/// GetQuquDate matches against its index.
	/// </summary>
	public void QuquAddInjurys(int itemId)
	{
		string text = DateFile.instance.GetItemDate(itemId, 2004, true);
		if (UnityEngine.Random.Range(0, 100) < 35)
		{
			text = text + "|" + (21 + UnityEngine.Random.Range(0, 3));
			DateFile.instance.itemsDate[itemId][2004] = text;
		}
		else
		{
			text = text + "|" + (11 + UnityEngine.Random.Range(0, 2));
			DateFile.instance.itemsDate[itemId][2004] = text;
		}
	}

	/// <summary>
	/// Starts the window 1200 units above its rest position and builds a 0.5s OutBack slide that
	/// ignores timescale. The tween is kept alive and paused so DOPlayForward and DOPlayBackwards
	/// on the window transform can replay it on each open and close.
	/// </summary>
	private void SetTween()
	{
		this.getQuquWindow.transform.localPosition = new Vector3(0f, 1200f, 0f);
		Tweener tweener = this.getQuquWindow.GetComponent<RectTransform>().DOLocalMoveY(0f, 0.5f, false).SetUpdate(true).SetEase(Ease.OutBack);
		tweener.SetAutoKill(false);
		tweener.Pause<Tweener>();
	}

	/// <summary>
	/// Images 0 and 1 fade in over 1s. Image 1 then fades out while image 2 fades in over the next
	/// second, and that completion starts SetGetQuquWindow. Only image 0 is activated here. The
	/// event id is kept until CloseGetQuquWindowDone fires it.
	/// </summary>
	public void ShowGetQuquWindow(int eventId = 0)
	{
		this.endEventId = eventId;
		TipsWindow.instance.showTipsTime = -100;
		YesOrNoWindow.instance.ShwoWindowMask(this.getQuquWindow.transform, true, 0.75f, 0.2f, false);
		this.startGetQuquImage[0].color = new Color(1f, 1f, 1f, 0f);
		this.startGetQuquImage[1].color = new Color(1f, 1f, 1f, 0f);
		this.startGetQuquImage[2].color = new Color(1f, 1f, 1f, 0f);
		this.startGetQuquImage[0].gameObject.SetActive(true);
		this.startGetQuquImage[0].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(true);
		this.startGetQuquImage[1].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(true);
		this.startGetQuquImage[1].DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetUpdate(true).SetDelay(1f);
		this.startGetQuquImage[2].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(true).SetDelay(1f).OnComplete(delegate
		{
			this.SetGetQuquWindow();
		});
	}

	/// <summary>
	/// Clearing both phase flags stops LateUpdate from counting, so the close runs once. The ending
	/// images repeat the intro fade sequence and chain into CloseEndGetQuquImage.
	/// </summary>
	private void CloseGetQuquWindow()
	{
		this.getQuquEnd = false;
		this.startGetQuqu = false;
		this.endGetQuquImage[0].color = new Color(1f, 1f, 1f, 0f);
		this.endGetQuquImage[1].color = new Color(1f, 1f, 1f, 0f);
		this.endGetQuquImage[2].color = new Color(1f, 1f, 1f, 0f);
		this.endGetQuquImage[0].gameObject.SetActive(true);
		this.endGetQuquImage[0].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(true);
		this.endGetQuquImage[1].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(true);
		this.endGetQuquImage[1].DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetUpdate(true).SetDelay(1f);
		this.endGetQuquImage[2].DOColor(new Color(1f, 1f, 1f, 1f), 1f).SetUpdate(true).SetDelay(1f).OnComplete(delegate
		{
			this.CloseEndGetQuquImage();
		});
	}

	/// <summary>
	/// Slides the window back out by reversing the shared tween, then fades the ending images after
	/// 2s and finishes in CloseGetQuquWindowDone.
	/// </summary>
	private void CloseEndGetQuquImage()
	{
		this.getQuquWindow.transform.DOPlayBackwards();
		this.endGetQuquImage[0].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetUpdate(true).SetDelay(2f);
		this.endGetQuquImage[2].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetUpdate(true).SetDelay(2f).OnComplete(delegate
		{
			this.CloseGetQuquWindowDone();
		});
	}

	private void CloseGetQuquWindowDone()
	{
		TipsWindow.instance.showTipsTime = -100;
		this.getQuquWindow.SetActive(false);
		this.endGetQuquImage[0].gameObject.SetActive(false);
		// An id of 0 means no follow-up event. The id is reset after firing so a later open
		// without an id does not repeat it.
		if (this.endEventId != 0)
		{
			DateFile.instance.SetEvent(new int[]
			{
				0,
				-1,
				this.endEventId
			}, true, true);
			this.endEventId = 0;
		}
		YesOrNoWindow.instance.ShwoWindowMask(this.getQuquWindow.transform, false, 0.75f, 0.2f, false);
	}

	/// <summary>
	/// Resets both timers, then builds weighted pools by adding each key as many times as its
	/// weight column. list2 holds places weighted by column 11, list4 holds cricket rows flagged in
	/// column 4, and list5 holds rows flagged in column 5, with list4 and list5 both weighted by
	/// column 6. Each place image gets an int[9] record. In that record, [0] is the place, [1] is
	/// the color, [2] is the part, [3] is the level, [4] is a time in 557–1858 and [5] is 1–3.
	/// </summary>
	private void SetGetQuquWindow()
	{
		this.getQuquTime = maxGetQuquTime;
		this.UpdateGetQuquTime();
		this.startTime = maxStartTime;
		this.UpdateStartTime();
		List<int> list = new List<int>(DateFile.instance.cricketPlaceDate.Keys);
		List<int> list2 = new List<int>();
		for (int i = 0; i < list.Count; i++)
		{
			int num = list[i];
			for (int j = 0; j < int.Parse(DateFile.instance.cricketPlaceDate[num][11]); j++)
			{
				list2.Add(num);
			}
		}
		List<int> list3 = new List<int>(DateFile.instance.cricketDate.Keys);
		List<int> list4 = new List<int>();
		for (int k = 0; k < list3.Count; k++)
		{
			int num2 = list3[k];
			if (int.Parse(DateFile.instance.cricketDate[num2][4]) == 1)
			{
				for (int l = 0; l < int.Parse(DateFile.instance.cricketDate[num2][6]); l++)
				{
					list4.Add(num2);
				}
			}
		}
		List<int> list5 = new List<int>();
		for (int m = 0; m < list3.Count; m++)
		{
			int num3 = list3[m];
			if (int.Parse(DateFile.instance.cricketDate[num3][5]) == 1)
			{
				for (int n = 0; n < int.Parse(DateFile.instance.cricketDate[num3][6]); n++)
				{
					list5.Add(num3);
				}
			}
		}
		// One randomly chosen slot (num4) may roll for a special cricket and is protected from
		// having [5] cleared below.
		int num4 = UnityEngine.Random.Range(0, this.placeImage.Length);
		this.cricketDate = new Dictionary<int, int[]>();
		for (int num5 = 0; num5 < this.placeImage.Length; num5++)
		{
			this.placeImage[num5].rectTransform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			this.cricketDate.Add(num5, new int[9]);
			int num6 = list2[UnityEngine.Random.Range(0, list2.Count)];
			this.placeImage[num5].sprite = GetSprites.instance.cricketPlaceImage[num6];
			this.cricketDate[num5][0] = num6;
			this.cricketDate[num5][4] = UnityEngine.Random.Range(557, maxGetQuquTime);
			this.cricketDate[num5][5] = 1 + UnityEngine.Random.Range(0, 3);
			int num7 = 0;
			List<int> list6 = new List<int>();
			// Draws a group 1–7 weighted by the place's columns 1 to 7. Group 7 gives an empty
			// slot with color and part 0 and the level from cricketDate row 0.
			for (int num8 = 0; num8 < 7; num8++)
			{
				for (int num9 = 0; num9 < int.Parse(DateFile.instance.cricketPlaceDate[num6][num8 + 1]); num9++)
				{
					list6.Add(num8 + 1);
				}
			}
			num7 = list6[UnityEngine.Random.Range(0, list6.Count)];
			if (num7 == 7)
			{
				this.cricketDate[num5][1] = 0;
				this.cricketDate[num5][2] = 0;
				this.cricketDate[num5][3] = int.Parse(DateFile.instance.cricketDate[0][1]);
			}
			else
			{
				List<int> list7 = new List<int>();
				for (int num10 = 0; num10 < list3.Count; num10++)
				{
					int num11 = list3[num10];
					if (int.Parse(DateFile.instance.cricketDate[num11][3]) == num7)
					{
						for (int num12 = 0; num12 < int.Parse(DateFile.instance.cricketDate[num11][6]); num12++)
						{
							list7.Add(num11);
						}
					}
				}
				int num13 = list7[UnityEngine.Random.Range(0, list7.Count)];
				this.cricketDate[num5][1] = num13;
				int num14 = list4[UnityEngine.Random.Range(0, list4.Count)];
				this.cricketDate[num5][2] = num14;
				// The level is the integer average of the color and part column 1. For example, 3
				// and 6 give 4.
				this.cricketDate[num5][3] = (int.Parse(DateFile.instance.cricketDate[num13][1]) + int.Parse(DateFile.instance.cricketDate[num14][1])) / 2;
				if (num5 == num4)
				{
					// num15 combines the running getQuquTrun total, offset by 50, with story buff
					// minus debuff -7. It is multiplied by the color's column 8 to give a percent
					// chance. For example, num15 70 with 0.1 gives 7%. A second roll of num15/10
					// percent, 7% here, picks from list5. Otherwise the first row whose column 7
					// matches the group is used, and 0 remains if none matches.
					int num15 = DateFile.instance.getQuquTrun - 50 + DateFile.instance.storyBuffs[-7] - DateFile.instance.storyDebuffs[-7];
					float num16 = float.Parse(DateFile.instance.cricketDate[num13][8]) * (float)num15;
					Debug.Log(num16);
					if (UnityEngine.Random.Range(0f, 100f) < num16)
					{
						int num17 = 0;
						if (UnityEngine.Random.Range(0, 100) < num15 / 10)
						{
							num17 = list5[UnityEngine.Random.Range(0, list5.Count)];
						}
						else
						{
							for (int num18 = 0; num18 < list3.Count; num18++)
							{
								int num19 = list3[num18];
								if (int.Parse(DateFile.instance.cricketDate[num19][7]) == num7)
								{
									num17 = num19;
									break;
								}
							}
						}
						this.cricketDate[num5][1] = num17;
						this.cricketDate[num5][2] = 0;
						this.cricketDate[num5][3] = int.Parse(DateFile.instance.cricketDate[num17][1]);
					}
				}
			}
		}
		// Picks a random slot 2–6 times and moves its [4] into 1301–1858. The same slot can be hit
		// repeatedly.
		int num20 = 2 + UnityEngine.Random.Range(0, 5);
		for (int num21 = 0; num21 < num20; num21++)
		{
			this.cricketDate[UnityEngine.Random.Range(0, this.cricketDate.Count)][4] = UnityEngine.Random.Range(1301, maxGetQuquTime);
		}
		// Makes 6–14 random picks that set [5] to 0, skipping the special slot, so repeats leave
		// fewer slots cleared.
		int num22 = 6 + UnityEngine.Random.Range(0, 9);
		for (int num23 = 0; num23 < num22; num23++)
		{
			int num24 = UnityEngine.Random.Range(0, this.cricketDate.Count);
			if (num24 != num4)
			{
				this.cricketDate[num24][5] = 0;
			}
		}
		// The intro overlay fades 2s after the window opens. Its completion sets startFirstTime,
		// which starts the LateUpdate countdown.
		this.startGetQuquImage[0].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetUpdate(true).SetDelay(2f);
		this.startGetQuquImage[2].DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetUpdate(true).SetDelay(2f).OnComplete(delegate
		{
			this.CloseStartGetQuquImage();
		});
		this.getQuquWindow.SetActive(true);
		this.startTimeBack.SetActive(true);
		this.getQuquWindow.transform.DOPlayForward();
	}

	/// <summary>
	/// Called every catching frame. Each QuquPlace receives its slot index, which is also its key
	/// in cricketDate.
	/// </summary>
	private void UpdateCricketCall()
	{
		for (int i = 0; i < this.placeImage.Length; i++)
		{
			this.placeImage[i].GetComponent<QuquPlace>().UpdateCricketCall(i);
		}
	}

	private void CloseStartGetQuquImage()
	{
		this.startFirstTime = true;
		this.startGetQuquImage[0].gameObject.SetActive(false);
	}

	/// <summary>
	/// Setting the countdown to 0 makes UpdateStartTime switch straight into the catching phase.
	/// </summary>
	public void FastStart()
	{
		this.startTime = 0;
		this.UpdateStartTime();
	}

	private void UpdateStartTime()
	{
		// Shows startTime/30 with integer division, so 119 displays as 3.
		this.startTimeText.text = (this.startTime / 30).ToString();
		if (this.startTime <= 0)
		{
			this.startFirstTime = false;
			this.startTimeBack.SetActive(false);
			this.startGetQuqu = true;
		}
	}

	private void UpdateGetQuquTime()
	{
		// Values at or below 600 are passed through SetColoer with id 20010. The text always shows
		// getQuquTime/60 truncated.
		if (this.getQuquTime <= 600)
		{
			this.getQuquTimeText.text = DateFile.instance.SetColoer(20010, (this.getQuquTime / 60).ToString(), false);
		}
		else
		{
			this.getQuquTimeText.text = (this.getQuquTime / 60).ToString();
		}
		this.getQuquTimeBar.fillAmount = (float)this.getQuquTime / maxGetQuquTime;
		if (this.getQuquTime <= 0)
		{
			this.getQuquEnd = true;
		}
	}

	/// <summary>
	/// Accepted only during the countdown or the catching phase. Both flags are cleared at once, so
	/// each session allows one attempt.
	/// </summary>
	public void GetQuquButton(int index)
	{
		if (!this.startGetQuqu && !this.startFirstTime)
		{
			return;
		}
		this.startGetQuqu = false;
		this.startFirstTime = false;
		// Success percent is 10 + [6] - min([3]*5, 40), halved when [6] is below highLevel. For
		// example, [6] 90 and level 4 give 80%, while [6] 50 and level 2 give 50 halved to 25.
		int num = 10 + this.cricketDate[index][6] - Mathf.Min(this.cricketDate[index][3] * 5, 40);
		Debug.Log(string.Concat(new object[]
		{
			index,
			":",
			this.cricketDate[index][6],
			"|",
			num
		}));
		if (UnityEngine.Random.Range(0, 100) < ((this.cricketDate[index][6] >= this.highLevel) ? num : (num / 2)))
		{
			this.GetQuqu(index);
		}
		else if (this.cricketDate[index][6] >= this.highLevel)
		{
			// A failed attempt at or above highLevel gives one random item id from the place's
			// column 101 list instead.
			string[] array = DateFile.instance.cricketPlaceDate[this.cricketDate[index][0]][101].Split(new char[]
			{
				'|'
			});
			int i = int.Parse(array[UnityEngine.Random.Range(0, array.Length)]);
			DateFile.instance.GetItem(DateFile.instance.MianActorID(), i, 1, true, 0, 0);
		}
		else
		{
			TipsWindow.instance.SetTips(22, new string[]
			{
				""
			}, 300, -755f, -380f, 400, 100);
		}
		// Setting getQuquEnd on any outcome lets LateUpdate close the window once the item window
		// is gone.
		this.getQuquEnd = true;
	}

	private void GetQuqu(int index)
	{
		int num = DateFile.instance.MianActorID();
		// Creates the item from the place's column 102 template and applies the slot's color and
		// part. Its index-93 value is added to getQuquTrun, which raises the special roll in later
		// sessions, and feeds the score.
		int num2 = DateFile.instance.MakeNewItem(int.Parse(DateFile.instance.cricketPlaceDate[this.cricketDate[index][0]][102]), 0, 0, 50, 20);
		int colorId = this.cricketDate[index][1];
		int partId = this.cricketDate[index][2];
		this.MakeQuqu(num2, colorId, partId);
		int ququDate = this.GetQuquDate(num2, 93, true);
		DateFile.instance.getQuquTrun += ququDate;
		DateFile.instance.AddActorScore(501, 100 + Mathf.Abs(ququDate) * 5);
		// Key 8 gives a percent chance of num3*2. On that roll, the cricket loses 1 HP, gains an
		// injury and comes with extra item 96.
		int num3 = int.Parse(DateFile.instance.GetItemDate(num2, 8, true));
		if (UnityEngine.Random.Range(0, 100) < num3 * 2)
		{
			DateFile.instance.ChangeItemHp(num, num2, -1, 0, true);
			this.QuquAddInjurys(num2);
			DateFile.instance.GetItem(num, new List<int[]>
			{
				new int[]
				{
					num2,
					1
				},
				new int[]
				{
					96,
					UnityEngine.Random.Range(1, num3)
				}
			}, false, 0, 0);
		}
		else if (UnityEngine.Random.Range(0, 100) < 10)
		{
			// Otherwise there is a 10% chance of a second random cricket from
			// MakRandQuqu((num3-1)*3). Both crickets then lose half of their key 901 value.
			int num4 = DateFile.instance.MakRandQuqu((num3 - 1) * 3);
			DateFile.instance.ChangeItemHp(num, num2, -(int.Parse(DateFile.instance.GetItemDate(num2, 901, true)) / 2), 0, true);
			DateFile.instance.ChangeItemHp(num, num4, -(int.Parse(DateFile.instance.GetItemDate(num4, 901, true)) / 2), 0, true);
			DateFile.instance.GetItem(num, new List<int[]>
			{
				new int[]
				{
					num2,
					1
				},
				new int[]
				{
					num4,
					1
				}
			}, false, 0, 0);
		}
		else
		{
			DateFile.instance.GetItem(num, num2, 1, false, 0, 0);
		}
	}

	/// <summary>
	/// Writes color and part first because the GetQuquDate calls below read them back. HP is key 8
	/// plus index 11 over 20, jittered by ±35%. For example, 20 becomes 13–27. That value is stored
	/// in both 901 and 902. Key 2007 is 0–20% of the index-98 value.
	/// </summary>
	public void MakeQuqu(int itemId, int colorId, int partId)
	{
		DateFile.instance.itemsDate[itemId][2002] = colorId.ToString();
		DateFile.instance.itemsDate[itemId][2003] = partId.ToString();
		int num = int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)) + this.GetQuquDate(itemId, 11, true) / 20;
		num += UnityEngine.Random.Range(-(num * 35 / 100), num * 35 / 100 + 1);
		DateFile.instance.itemsDate[itemId][902] = num.ToString();
		DateFile.instance.itemsDate[itemId][901] = num.ToString();
		DateFile.instance.itemsDate[itemId][2007] = (this.GetQuquDate(itemId, 98, true) * UnityEngine.Random.Range(0, 21) / 100).ToString();
		// Up to min(3, HP-1) rolls at 10% each, each costing 1 HP and adding an injury.
		for (int i = 0; i < Mathf.Min(3, num - 1); i++)
		{
			if (UnityEngine.Random.Range(0, 100) < 10)
			{
				DateFile.instance.ChangeItemHp(DateFile.instance.MianActorID(), itemId, -1, 0, true);
				this.QuquAddInjurys(itemId);
			}
		}
	}

	private void Awake()
	{
		GetQuquWindow.instance = this;
	}

	/// <summary>
	/// Builds the paused slide tween once and hides the window, overlays and countdown until
	/// ShowGetQuquWindow runs.
	/// </summary>
	private void Start()
	{
		this.SetTween();
		this.getQuquWindow.SetActive(false);
		this.startGetQuquImage[0].gameObject.SetActive(false);
		this.endGetQuquImage[0].gameObject.SetActive(false);
		this.startGetQuquImage[0].transform.localPosition = new Vector3(0f, 0f, 0f);
		this.endGetQuquImage[0].transform.localPosition = new Vector3(0f, 0f, 0f);
		this.startTimeBack.SetActive(false);
	}

	/// <summary>
	/// Handles one phase per frame. While ending, the place call volumes are reset every frame.
	/// Closing waits until GetItemWindow is no longer shown, and CloseGetQuquWindow then clears
	/// getQuquEnd so it runs once.
	/// </summary>
	private void LateUpdate()
	{
		if (this.getQuquEnd)
		{
			for (int i = 0; i < this.placeImage.Length; i++)
			{
				this.placeImage[i].GetComponent<QuquPlace>().CallvolumeRest(0f, 1f);
			}
			if (!GetItemWindow.instance.getItemWindow.activeInHierarchy)
			{
				this.CloseGetQuquWindow();
				return;
			}
		}
		else if (this.startFirstTime)
		{
			this.startTime--;
			this.UpdateStartTime();
			return;
		}
		else if (this.startGetQuqu)
		{
			this.getQuquTime--;
			this.UpdateGetQuquTime();
			this.UpdateCricketCall();
		}
	}

	public static GetQuquWindow instance;

	public GameObject getQuquWindow;

	public Image getQuquTimeBar;

	public Text getQuquTimeText;

	public GameObject startTimeBack;

	public Text startTimeText;

	/// <summary>
	/// Catching length in LateUpdate ticks. It is shown as ticks/60 and used as the exclusive upper
	/// bound for slot times.
	/// </summary>
	private const int maxGetQuquTime = 1859;

	/// <summary>
	/// Countdown length in LateUpdate ticks, shown as ticks/30.
	/// </summary>
	private const int maxStartTime = 119;

	public Image[] placeImage;

	public Image[] startGetQuquImage;

	public Image[] endGetQuquImage;

	private bool startGetQuqu = false;

	private bool startFirstTime = false;

	private int endEventId = 0;

	private int startTime = 0;

	public int getQuquTime = 0;

	/// <summary>
	/// Per-place slot records keyed by placeImage index. They are rebuilt on each SetGetQuquWindow.
	/// </summary>
	public Dictionary<int, int[]> cricketDate = new Dictionary<int, int[]>();

	private bool getQuquEnd = false;

	/// <summary>
	/// Threshold on slot [6] that gives the full success chance and the consolation item on
	/// failure.
	/// </summary>
	public int highLevel = 80;
}
