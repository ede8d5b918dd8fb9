/*
 * Builds the actor panel for one actor, filling labels, icons and bars from `DateFile.instance`,
 * and works out the health, HP, SP, mianqi and poison values that those bars show. `SetActorAttr`
 * is the entry point: it switches on the open tab (`actorMenuIndex`), fills that tab and then
 * refreshes the shared base attributes. The injury, HP and SP helpers read one of two injury
 * stores: the battle store while the actor is in battle, and the persistent store otherwise. The
 * `Change*` methods write a new value back into `actorsDate` and then redraw the matching widgets,
 * so those writes go through them rather than straight into the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class ActorMenu : MonoBehaviour
{
	/// <summary>
	/// Stores the key in `acotrId` and fills only the tab picked by `actorMenuIndex` (1 to 7). Any
	/// other index fills no tab but still refreshes the base attributes. The tab-2 equipment view
	/// is the one case that skips `UpdateBaseAttr`.
	/// </summary>
	public void SetActorAttr(int key)
	{
		this.acotrId = key;
		int mainActorId = DateFile.instance.MianActorID();
		bool showBaseAttr = true;
		switch (this.actorMenuIndex)
		{
		case 1:
			this.mianActorFace.SetActorFace(key, false);
			this.actorNameText.text = DateFile.instance.GetActorName(key, true, false);
			// Actor fields are read back as strings, so most lookups parse them with `int.Parse`,
			// and a non-numeric field throws here.
			this.actorGenerationText.text = DateFile.instance.generationDate[int.Parse(DateFile.instance.GetActorDate(key, 1, false))][0];
			this.ageText.text = DateFile.instance.ShowActorAge(key);
			this.genderText.text = DateFile.instance.massageDate[7][0].Split(new char[]
			{
				'|'
			})[int.Parse(DateFile.instance.GetActorDate(key, 14, false))];
			// Charm text has three branches. If field 11 is 14 or less, it uses entry 0 of row
			// 25/5. Otherwise, if field 8 is 1 and field 305 is 0, it uses entry 1 of that row.
			// Otherwise it uses the row for field 14 minus 1, at column field 15 / 100 clamped to
			// 0..9. For example, a field 15 of 650 gives column 6, and 1200 gives column 9.
			this.charmText.text = ((int.Parse(DateFile.instance.GetActorDate(key, 11, false)) <= 14) ? DateFile.instance.massageDate[25][5].Split(new char[]
			{
				'|'
			})[0] : ((int.Parse(DateFile.instance.GetActorDate(key, 8, false)) == 1 && int.Parse(DateFile.instance.GetActorDate(key, 305, false)) == 0) ? DateFile.instance.massageDate[25][5].Split(new char[]
			{
				'|'
			})[1] : DateFile.instance.massageDate[25][int.Parse(DateFile.instance.GetActorDate(key, 14, false)) - 1].Split(new char[]
			{
				'|'
			})[Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(key, 15, true)) / 100, 0, 9)]));
			this.goodnessText.text = DateFile.instance.massageDate[9][0].Split(new char[]
			{
				'|'
			})[DateFile.instance.GetActorGoodness(key)];
			// The object name carries the actor key after a comma-separated prefix, so other code
			// can find the actor from the icon's name.
			this.actorFameName.name = "FameIcon,19," + key;
			this.fameText.text = this.Color7(DateFile.instance.GetActorFame(key));
			int gangId = int.Parse(DateFile.instance.GetActorDate(key, 19, false));
			int gangLevel = int.Parse(DateFile.instance.GetActorDate(key, 20, false));
			// A negative gang level picks a per-field-14 name column (1001 plus field 14); a level
			// of zero or above always uses column 1001.
			int gangNameIndex = (gangLevel < 0) ? (1001 + int.Parse(DateFile.instance.GetActorDate(key, 14, false))) : 1001;
			int gangValueId = DateFile.instance.GetGangValueId(gangId, gangLevel);
			int favor = DateFile.instance.GetActorFavor(false, mainActorId, key, false, false);
			this.gangText.text = DateFile.instance.GetGangDate(gangId, 0);
			// When the gang value id is 0 the colour is 20002; otherwise it is 20011 minus the
			// absolute level. For example, level -3 gives colour 20008.
			this.gangLevelText.text = DateFile.instance.SetColoer((gangValueId == 0) ? 20002 : (20011 - Mathf.Abs(gangLevel)), DateFile.instance.presetGangGroupDateValue[gangValueId][gangNameIndex], false);
			// The main actor viewing itself, or a favor of -1, shows a fixed message in colour
			// 20002 instead of a coloured favor value.
			this.favorText.text = ((key == mainActorId || favor == -1) ? DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false) : this.Color5(favor, true, -1));
			this.moodText.text = this.Color2(DateFile.instance.GetActorDate(key, 4, false));
			this.samsaraText.text = DateFile.instance.GetLifeDateList(key, 801, false).Count.ToString();
			// Old feature icons are removed before new ones are made, so reopening the tab does
			// not stack icons.
			this.RemoveActorFeature();
			List<int> features = new List<int>(DateFile.instance.GetActorFeature(key));
			for (int i = 0; i < features.Count; i++)
			{
				int featureId = features[i];
				// Features whose column 95 is 1 get no icon.
				if (int.Parse(DateFile.instance.actorFeaturesDate[featureId][95]) != 1)
				{
					GameObject featureIcon = UnityEngine.Object.Instantiate<GameObject>(this.actorFeature, Vector3.zero, Quaternion.identity);
					featureIcon.transform.SetParent(this.actorFeatureHolder, false);
					featureIcon.name = "ActorFeatureIcon," + featureId;
					featureIcon.transform.Find("ActorFeatureNameText").GetComponent<Text>().text = DateFile.instance.actorFeaturesDate[featureId][0];
					// `GetFeatureStar` is called once per star group (1, 2, 3). A positive star n
					// uses prefab n-1, any negative star uses prefab 3, and zero adds nothing.
					List<int> attackStars = new List<int>(this.GetFeatureStar(featureId, 1));
					for (int j = 0; j < attackStars.Count; j++)
					{
						int attackStar = attackStars[j];
						if (attackStar > 0)
						{
							GameObject starIcon = UnityEngine.Object.Instantiate<GameObject>(this.actorAttackFeatureStarIcons[attackStar - 1], Vector3.zero, Quaternion.identity);
							starIcon.transform.SetParent(featureIcon.transform.Find("ActorFeatureStarHolder"), false);
						}
						else if (attackStar < 0)
						{
							GameObject starIcon = UnityEngine.Object.Instantiate<GameObject>(this.actorAttackFeatureStarIcons[3], Vector3.zero, Quaternion.identity);
							starIcon.transform.SetParent(featureIcon.transform.Find("ActorFeatureStarHolder"), false);
						}
					}
					List<int> defStars = new List<int>(this.GetFeatureStar(featureId, 2));
					for (int k = 0; k < defStars.Count; k++)
					{
						int defStar = defStars[k];
						if (defStar > 0)
						{
							GameObject starIcon = UnityEngine.Object.Instantiate<GameObject>(this.actorDefFeatureStarIcons[defStar - 1], Vector3.zero, Quaternion.identity);
							starIcon.transform.SetParent(featureIcon.transform.Find("ActorFeatureStarHolder"), false);
						}
						else if (defStar < 0)
						{
							GameObject starIcon = UnityEngine.Object.Instantiate<GameObject>(this.actorDefFeatureStarIcons[3], Vector3.zero, Quaternion.identity);
							starIcon.transform.SetParent(featureIcon.transform.Find("ActorFeatureStarHolder"), false);
						}
					}
					List<int> planStars = new List<int>(this.GetFeatureStar(featureId, 3));
					for (int l = 0; l < planStars.Count; l++)
					{
						int planStar = planStars[l];
						if (planStar > 0)
						{
							GameObject starIcon = UnityEngine.Object.Instantiate<GameObject>(this.actorPlanFeatureStarIcons[planStar - 1], Vector3.zero, Quaternion.identity);
							starIcon.transform.SetParent(featureIcon.transform.Find("ActorFeatureStarHolder"), false);
						}
						else if (planStar < 0)
						{
							GameObject starIcon = UnityEngine.Object.Instantiate<GameObject>(this.actorPlanFeatureStarIcons[3], Vector3.zero, Quaternion.identity);
							starIcon.transform.SetParent(featureIcon.transform.Find("ActorFeatureStarHolder"), false);
						}
					}
				}
			}
			List<int> talks = new List<int>(this.GetActorTalk(key));
			// `Random.Range` with int bounds excludes the upper bound, so the index always falls
			// inside the list. With no talk entries, a fixed message is shown instead.
			this.actorTalkText.text = ((talks.Count > 0) ? DateFile.instance.talkDate[talks[UnityEngine.Random.Range(0, talks.Count)]][0] : DateFile.instance.massageDate[11][1]);
			break;
		case 2:
			this.UpdateEquips(key, this.equipTyp);
			// The equipment view leaves the base attributes alone, so the `UpdateBaseAttr` call
			// below is skipped.
			showBaseAttr = false;
			break;
		case 3:
			this.UpdateActorResource(key);
			// Hobby and dislike names show only when their reveal field (207 or 208) is 1, or for
			// the main actor. Otherwise a placeholder message is shown.
			this.hobbyAndAbhorText[0].text = ((int.Parse(DateFile.instance.GetActorDate(key, 207, false)) == 1 || key == mainActorId) ? DateFile.instance.massageDate[301][0].Split(new char[]
			{
				'|'
			})[int.Parse(DateFile.instance.GetActorDate(key, 202, false))] : DateFile.instance.massageDate[301][1]);
			this.hobbyAndAbhorText[1].text = ((int.Parse(DateFile.instance.GetActorDate(key, 208, false)) == 1 || key == mainActorId) ? DateFile.instance.massageDate[301][0].Split(new char[]
			{
				'|'
			})[int.Parse(DateFile.instance.GetActorDate(key, 203, false))] : DateFile.instance.massageDate[301][1]);
			break;
		case 4:
			this.GetSkillLevel(key);
			if (key == mainActorId)
			{
				this.SetFamilySkill();
			}
			break;
		case 5:
			this.GetGongFaLevel(key);
			if (key == mainActorId)
			{
				// For the main actor, the saved equip index is selected first, so the equipped
				// gongfa loaded next matches the selected toggle.
				this.equipGongFaTypToggle[DateFile.instance.mianActorEquipGongFaIndex].isOn = true;
				DateFile.instance.GetMianActorEquipGongFa(DateFile.instance.mianActorEquipGongFaIndex);
				this.SetActorEquipQiGongFa(key);
			}
			if (this.familyGongFasToggle.GetComponent<Toggle>().isOn)
			{
				this.UpdateGongFaView(false);
			}
			break;
		case 6:
			this.ShowActorMassage(key);
			break;
		case 7:
			this.ShowActorPeople(key);
			break;
		}
		if (showBaseAttr)
		{
			this.UpdateBaseAttr(key);
		}
		// If the gongfa detail view is open, it is reset so it does not keep showing data from the
		// previous actor.
		if (this.closeGongFaViewButton.activeSelf)
		{
			this.RestGongFaView();
		}
	}

	/// <summary>
	/// Fills the samsara detail panel for one past-life actor with the same name, gender, charm,
	/// gang, goodness and fame rules as tab 1, plus field values 61 onward.
	/// </summary>
	public void ShowSamsaraActor(int key)
	{
		this.samsaraActorFace.SetActorFace(key, true);
		this.samsaraActorGenerationText.text = DateFile.instance.generationDate[int.Parse(DateFile.instance.GetActorDate(key, 1, false))][0];
		this.samsaraActorName.text = DateFile.instance.GetActorName(key, true, false);
		this.samsaraActorGender.text = DateFile.instance.massageDate[7][0].Split(new char[]
		{
			'|'
		})[int.Parse(DateFile.instance.GetActorDate(key, 14, false))];
		this.samsaraActorChame.text = ((int.Parse(DateFile.instance.GetActorDate(key, 11, false)) <= 14) ? DateFile.instance.massageDate[25][5].Split(new char[]
		{
			'|'
		})[0] : ((int.Parse(DateFile.instance.GetActorDate(key, 8, false)) == 1 && int.Parse(DateFile.instance.GetActorDate(key, 305, false)) == 0) ? DateFile.instance.massageDate[25][5].Split(new char[]
		{
			'|'
		})[1] : DateFile.instance.massageDate[25][int.Parse(DateFile.instance.GetActorDate(key, 14, false)) - 1].Split(new char[]
		{
			'|'
		})[Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(key, 15, false)) / 100, 0, 9)]));
		int gangId = int.Parse(DateFile.instance.GetActorDate(key, 19, false));
		int gangLevel = int.Parse(DateFile.instance.GetActorDate(key, 20, false));
		int gangNameIndex = (gangLevel < 0) ? (1001 + int.Parse(DateFile.instance.GetActorDate(key, 14, false))) : 1001;
		int gangValueId = DateFile.instance.GetGangValueId(gangId, gangLevel);
		this.samsaraActorGangText.text = DateFile.instance.GetGangDate(gangId, 0);
		this.samsaraActorGangLevelText.text = DateFile.instance.SetColoer((gangValueId == 0) ? 20002 : (20011 - Mathf.Abs(gangLevel)), DateFile.instance.presetGangGroupDateValue[gangValueId][gangNameIndex], false);
		this.samsaraActorGoodnessText.text = DateFile.instance.massageDate[9][0].Split(new char[]
		{
			'|'
		})[DateFile.instance.GetActorGoodness(key)];
		this.samsaraFameName.name = "FameIcon,19," + key;
		this.samsaraActorFameText.text = this.Color7(DateFile.instance.GetActorFame(key));
		for (int i = 0; i < this.samsaraActorAttText.Length; i++)
		{
			// Each label i shows field 61+i, so the label count decides how many fields are read.
			this.samsaraActorAttText[i].text = int.Parse(DateFile.instance.GetActorDate(key, 61 + i, false)).ToString();
		}
		// Button names carry a kind number and the actor key, in the same comma-separated form as
		// the fame icon.
		this.samsaraActorSkillButton.name = "SkillMassageButton,100," + key;
		this.samsaraActorGongFaButton.name = "GongFaMassageButton,101," + key;
	}

	/// <summary>
	/// Rebuilds the samsara list from life records 801 of the actor. It makes one toggle per record
	/// in the holder's `ToggleGroup` and switches the first one on; with no records, the list stays
	/// empty.
	/// </summary>
	private void UpdateSamsaraActor(int key)
	{
		this.RemoveSamsaraActor();
		List<int> samsaraActors = new List<int>(DateFile.instance.GetLifeDateList(key, 801, false));
		for (int i = 0; i < samsaraActors.Count; i++)
		{
			int actorId = samsaraActors[i];
			GameObject actorIcon = UnityEngine.Object.Instantiate<GameObject>(this.samsaraActor, Vector3.zero, Quaternion.identity);
			actorIcon.name = "Actor," + actorId;
			actorIcon.transform.SetParent(this.samsaraActorsHolder, false);
			actorIcon.GetComponent<Toggle>().group = this.samsaraActorsHolder.GetComponent<ToggleGroup>();
			actorIcon.GetComponent<SetSamsaraActor>().SetActor(actorId);
			if (i == 0)
			{
				actorIcon.GetComponent<Toggle>().isOn = true;
			}
		}
	}

	/// <summary>
	/// `Destroy` runs at the end of the frame, so the children stay in place while the loop walks
	/// them by index.
	/// </summary>
	private void RemoveSamsaraActor()
	{
		for (int i = 0; i < this.samsaraActorsHolder.childCount; i++)
		{
			UnityEngine.Object.Destroy(this.samsaraActorsHolder.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Rebuilds the injury icons for category `typ`. Any `typ` of 7 or above shows every injury. In
	/// battle it reads the battle injury store (power at index 0); otherwise it reads the
	/// persistent store. It then refreshes HP, SP and the item list, because those depend on the
	/// same injuries.
	/// </summary>
	public void GetActorInjury(int key, int typ)
	{
		this.RemoveActorInjury();
		// The chosen category is kept in `injuryTyp`.
		this.injuryTyp = typ;
		if (DateFile.instance.ActorIsInBattle(key) != 0)
		{
			List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[key].Keys);
			for (int i = 0; i < injuryIds.Count; i++)
			{
				int injuryId = injuryIds[i];
				if (int.Parse(DateFile.instance.injuryDate[injuryId][3]) == typ || typ >= 7)
				{
					this.SetInjuryIcon(typ, injuryId, DateFile.instance.battleActorsInjurys[key][injuryId][0]);
				}
			}
		}
		else
		{
			List<int> injuryIds = new List<int>(DateFile.instance.actorInjuryDate[key].Keys);
			for (int j = 0; j < injuryIds.Count; j++)
			{
				int injuryId = injuryIds[j];
				if (int.Parse(DateFile.instance.injuryDate[injuryId][3]) == typ || typ >= 7)
				{
					this.SetInjuryIcon(typ, injuryId, DateFile.instance.actorInjuryDate[key][injuryId]);
				}
			}
		}
		this.ChangeHp(key);
		this.ChangeSp(key);
		this.UpdateItems(key, this.itemTyp);
	}

	/// <summary>
	/// Places one injury icon in holder `Min(typ, 7)`. The icon shows the column 1 value scaled by
	/// power in colour 20010 if column 1 is positive, and otherwise the column 2 value in colour
	/// 20007. Either value is at least 1.
	/// </summary>
	private void SetInjuryIcon(int typ, int injuryId, int injuryPower)
	{
		GameObject injuryIcon = UnityEngine.Object.Instantiate<GameObject>(this.injuryBack, Vector3.zero, Quaternion.identity);
		injuryIcon.name = "injury," + injuryId;
		injuryIcon.transform.Find("InjuryIcon").GetComponent<Image>().sprite = GetSprites.instance.injuryIcon[int.Parse(DateFile.instance.injuryDate[injuryId][98])];
		injuryIcon.transform.SetParent(this.actorInjuryHolder[Mathf.Min(typ, 7)], false);
		injuryIcon.transform.Find("HpSpText").GetComponent<Text>().text = ((int.Parse(DateFile.instance.injuryDate[injuryId][1]) > 0) ? DateFile.instance.SetColoer(20010, Mathf.Max(1, int.Parse(DateFile.instance.injuryDate[injuryId][1]) * injuryPower / 100).ToString(), false) : DateFile.instance.SetColoer(20007, Mathf.Max(1, int.Parse(DateFile.instance.injuryDate[injuryId][2]) * injuryPower / 100).ToString(), false));
	}

	private void RemoveActorInjury()
	{
		for (int i = 0; i < this.actorInjuryHolder.Length; i++)
		{
			for (int j = 0; j < this.actorInjuryHolder[i].childCount; j++)
			{
				// Deactivating first hides the icon at once, because `Destroy` only takes effect
				// at the end of the frame.
				this.actorInjuryHolder[i].GetChild(j).gameObject.SetActive(false);
				UnityEngine.Object.Destroy(this.actorInjuryHolder[i].GetChild(j).gameObject);
			}
		}
	}

	/// <summary>
	/// Returns one injury's share of the damage column `damageTyp`. Non-positive base values give
	/// 0. For injury categories 3 to 6, the share counts only when actor fields 34 to 37 (in that
	/// order) equal 1. The result is base × power / 100, with a floor of 1. For example, base 30 at
	/// power 50 gives 15, and base 1 at power 50 gives 0, which is raised to 1.
	/// </summary>
	private int GetInjuryDamage(int key, int damageTyp, int typ, int injuryId, int injuryPower)
	{
		int baseDamage = int.Parse(DateFile.instance.injuryDate[injuryId][damageTyp]);
		int result;
		if (baseDamage <= 0)
		{
			result = 0;
		}
		else
		{
			bool applies = true;
			switch (typ)
			{
			case 3:
				applies = (int.Parse(DateFile.instance.GetActorDate(key, 34, false)) == 1);
				break;
			case 4:
				applies = (int.Parse(DateFile.instance.GetActorDate(key, 35, false)) == 1);
				break;
			case 5:
				applies = (int.Parse(DateFile.instance.GetActorDate(key, 36, false)) == 1);
				break;
			case 6:
				applies = (int.Parse(DateFile.instance.GetActorDate(key, 37, false)) == 1);
				break;
			}
			if (applies)
			{
				result = Mathf.Max(1, int.Parse(DateFile.instance.injuryDate[injuryId][damageTyp]) * injuryPower / 100);
			}
			else
			{
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Health is field 12, clamped to the range 0..`MaxHealth`.
	/// </summary>
	public int Health(int key)
	{
		int health = int.Parse(DateFile.instance.GetActorDate(key, 12, false));
		return Mathf.Clamp(health, 0, this.MaxHealth(key));
	}

	public int MaxHealth(int key)
	{
		// Maximum health is field 13 minus field 11, floored at 1 so later divisions by it are
		// never by zero.
		int maxHealth = int.Parse(DateFile.instance.GetActorDate(key, 13, true)) - int.Parse(DateFile.instance.GetActorDate(key, 11, false));
		return Mathf.Max(maxHealth, 1);
	}

	/// <summary>
	/// Adds `value` to health and redraws both the main and item-panel bars. A positive value
	/// smaller than the missing health is cut to a fifth, with a minimum of 1. For example, 50/100
	/// healed by 20 gives 54, while a heal of 60 (larger than the 50 gap) is applied in full and
	/// clamped to 100. Calling with the default 0 only redraws.
	/// </summary>
	public void ChangeHealth(int key, int value = 0)
	{
		int health = this.Health(key);
		int maxValue = this.MaxHealth(key);
		if (value > 0 && maxValue - health > value)
		{
			value = Mathf.Max(value / 5, 1);
		}
		int newHealth = Mathf.Clamp(health + value, 0, maxValue);
		DateFile.instance.actorsDate[key][12] = newHealth.ToString();
		// When field 8 is not 1, the real numbers are hidden behind "??? / ???" and a full bar.
		// The stored value is still updated.
		if (int.Parse(DateFile.instance.GetActorDate(key, 8, false)) != 1)
		{
			this.healthText.text = "??? / ???";
			this.healthBar.fillAmount = 1f;
		}
		else
		{
			this.healthText.text = string.Format("{0}{1}</color> / {2}", new object[]
			{
				this.Color3(newHealth, maxValue),
				newHealth,
				maxValue
			});
			this.healthBar.fillAmount = Mathf.Clamp((float)newHealth / (float)maxValue, 0f, 1f);
		}
		// The item panel copies the main panel's text and fill, so it must be set after them.
		this.itemActorHealth.text = this.healthText.text;
		this.itemActorHealthBar.fillAmount = this.healthBar.fillAmount;
	}

	/// <summary>
	/// Adds `value` to mianqi, which is stored in field 39 and clamped to 0..8000. A loss smaller
	/// than the current amount is divided by `cut`. For example, 3000 with -500 and cut 5 becomes
	/// 2900, while 300 with -500 drops to 0.
	/// </summary>
	public void ChangeMianQi(int key, int value, int cut = 5)
	{
		int actorMianQi = DateFile.instance.GetActorMianQi(key);
		if (value < 0 && actorMianQi > Mathf.Abs(value))
		{
			value /= cut;
		}
		DateFile.instance.actorsDate[key][39] = Mathf.Clamp(actorMianQi + value, 0, 8000).ToString();
		this.UpdateMianQi(key, cut);
	}

	/// <summary>
	/// Redraws the mianqi bar, its stage label and colour, and the expected-change arrows. It then
	/// refreshes the six base-attribute labels and their stars.
	/// </summary>
	private void UpdateMianQi(int key, int cut)
	{
		int actorMianQi = DateFile.instance.GetActorMianQi(key);
		// The stage is mianqi / 2000, so the 0..8000 range gives stages 0 to 4, each with its own
		// label row in `ageDate` and its own background colour.
		int stage = actorMianQi / 2000;
		this.actorMianQiText.text = DateFile.instance.SetColoer(int.Parse(DateFile.instance.ageDate[stage][303]), DateFile.instance.ageDate[stage][301], false);
		this.actorMianQiBar.fillAmount = (float)actorMianQi / 8000f;
		// The marker moves along a 400-unit track in step with the fill. For example, 4000 mianqi
		// gives a fill of 0.5 and a position of x = 200.
		this.actorMianQiBack.localPosition = new Vector3(400f * this.actorMianQiBar.fillAmount, 35f, 0f);
		float colorScale = 255f;
		switch (stage)
		{
		case 0:
			this.actorMianQiBack.GetComponent<Image>().color = new Color(46f / colorScale, 56f / colorScale, 36f / colorScale);
			break;
		case 1:
			this.actorMianQiBack.GetComponent<Image>().color = new Color(10f / colorScale, 80f / colorScale, 80f / colorScale);
			break;
		case 2:
			this.actorMianQiBack.GetComponent<Image>().color = new Color(69f / colorScale, 53f / colorScale, 17f / colorScale);
			break;
		case 3:
			this.actorMianQiBack.GetComponent<Image>().color = new Color(57f / colorScale, 40f / colorScale, 62f / colorScale);
			break;
		case 4:
			this.actorMianQiBack.GetComponent<Image>().color = new Color(66f / colorScale, 29f / colorScale, 29f / colorScale);
			break;
		}
		int max = Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(key, this.maxMassageSize, true)), 0, 8000);
		int deferDefuse = BattleVaule.instance.GetDeferDefuse(!this.isEnemy, key, DateFile.instance.ActorIsInBattle(key) != 0, 2, 0);
		// The preview uses the same rule as `MianQiAutoChange`. Recovery is a fifth of the clamped
		// maximum while below it, minus the value from `GetDeferDefuse`, and a loss smaller than
		// the current amount is divided by `cut`.
		int recover = (actorMianQi >= max) ? 0 : (max / 5);
		int change = recover - deferDefuse;
		if (change < 0 && actorMianQi > Mathf.Abs(change))
		{
			change /= cut;
		}
		this.mianQiArrowLeft.SetActive(actorMianQi > 0 && change < 0);
		this.mianQiLeftAddBar.gameObject.SetActive(this.mianQiArrowLeft.activeSelf);
		if (this.mianQiArrowLeft.activeSelf)
		{
			this.mianQiArrowLeft.transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestart(false);
			this.mianQiLeftAddBar.transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestart(false);
			// The left bar width is the loss / 20, capped at the current mianqi / 20, so it never
			// shows more than can be lost.
			this.mianQiLeftAddBar.sizeDelta = new Vector2(Mathf.Min((float)Mathf.Abs(change) / 20f, (float)actorMianQi / 20f), 5f);
		}
		this.mianQiArrowRight.SetActive(change > 0);
		this.mianQiRightAddBar.gameObject.SetActive(this.mianQiArrowRight.activeSelf);
		if (this.mianQiArrowRight.activeSelf)
		{
			this.mianQiArrowRight.transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestart(false);
			this.mianQiRightAddBar.transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestart(false);
			// The right bar width is the gain / 20, capped by the room left to 8000. For example,
			// a max of 4000, a current of 1000 and a `GetDeferDefuse` result of 300 give a change
			// of 500, so the width is min(25, 350) = 25.
			this.mianQiRightAddBar.sizeDelta = new Vector2(Mathf.Min((float)change / 20f, (float)(8000 - actorMianQi) / 20f), 5f);
		}
		Text[] attrTexts = new Text[]
		{
			this.strText,
			this.conText,
			this.agiText,
			this.bonText,
			this.intText,
			this.patText
		};
		for (int i = 0; i < attrTexts.Length; i++)
		{
			// The six labels follow `BaseAttr` indices 0 to 5, so the array order must match those
			// indices.
			attrTexts[i].text = DateFile.instance.BaseAttr(key, i, 0).ToString();
		}
		this.ShowBaseAttrStar(key);
	}

	/// <summary>
	/// Applies one step of mianqi drift: recovery of a fifth of the maximum while below it, minus
	/// the `GetDeferDefuse` result. Cut 2 halves losses that are smaller than the current amount,
	/// and the redraw previews with the same cut.
	/// </summary>
	public void MianQiAutoChange(int key)
	{
		int max = Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(key, this.maxMassageSize, true)), 0, 8000);
		int deferDefuse = (DateFile.instance.GetActorMianQi(key) >= max) ? 0 : (max / 5);
		this.ChangeMianQi(key, deferDefuse - BattleVaule.instance.GetDeferDefuse(!this.isEnemy, key, DateFile.instance.ActorIsInBattle(key) != 0, 2, 0), 2);
	}

	/// <summary>
	/// HP loss is the sum of column 1 of every injury, through `GetInjuryDamage`. With `battle`
	/// false, or outside battle, it uses the persistent injuries even if battle ones exist.
	/// </summary>
	public int Hp(int key, bool battle = true)
	{
		int hp = 0;
		if (battle && DateFile.instance.ActorIsInBattle(key) != 0)
		{
			List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[key].Keys);
			for (int i = 0; i < injuryIds.Count; i++)
			{
				int injuryId = injuryIds[i];
				hp += this.GetInjuryDamage(key, 1, int.Parse(DateFile.instance.injuryDate[injuryId][3]), injuryId, DateFile.instance.battleActorsInjurys[key][injuryId][0]);
			}
		}
		else
		{
			List<int> injuryIds = new List<int>(DateFile.instance.actorInjuryDate[key].Keys);
			for (int j = 0; j < injuryIds.Count; j++)
			{
				int injuryId = injuryIds[j];
				hp += this.GetInjuryDamage(key, 1, int.Parse(DateFile.instance.injuryDate[injuryId][3]), injuryId, DateFile.instance.actorInjuryDate[key][injuryId]);
			}
		}
		return Mathf.Max(0, hp);
	}

	public int MaxHp(int key)
	{
		int maxHp = int.Parse(DateFile.instance.GetActorDate(key, 32, true));
		maxHp += DateFile.instance.BaseAttr(key, 1, 0);
		// The four `GetMaxGongFaSp` values are summed and divided by 3 with integer division. The
		// result is multiplied by a column of the actor's `qiValueStateDate` row.
		int gongFaSp = (DateFile.instance.GetMaxGongFaSp(key, 0, false) + DateFile.instance.GetMaxGongFaSp(key, 1, false) + DateFile.instance.GetMaxGongFaSp(key, 2, false) + DateFile.instance.GetMaxGongFaSp(key, 3, false)) / 3;
		maxHp += gongFaSp * int.Parse(DateFile.instance.qiValueStateDate[DateFile.instance.GetActorQiTyp(key)][6]);
		// For each i from 0 to 3, when field 34+i is not 1, the maximum is scaled by (100 -
		// `bodyInjuryDate`[3+i][99])%. For example, 200 with a 20 entry becomes 160, and the
		// reductions compound.
		for (int i = 0; i < 4; i++)
		{
			if (int.Parse(DateFile.instance.GetActorDate(key, 34 + i, false)) != 1)
			{
				maxHp = maxHp * (100 - int.Parse(DateFile.instance.bodyInjuryDate[3 + i][99])) / 100;
			}
		}
		// The floor of 10 keeps the bar ratios finite even after heavy reductions.
		return Mathf.Max(10, maxHp);
	}

	/// <summary>
	/// In battle, the base bar shows the persistent loss and the battle bar shows the battle loss,
	/// both over the same maximum. The text shows the battle value.
	/// </summary>
	public void ChangeHp(int key)
	{
		if (DateFile.instance.ActorIsInBattle(key) != 0)
		{
			this.battleHpBar.gameObject.SetActive(true);
			int hp = this.Hp(key, true);
			int maxHp = this.MaxHp(key);
			// `Max(1f, ...)` guards the ratio, and `Clamp` keeps the fill in 0..1 when the loss
			// exceeds the maximum.
			this.hpBar.fillAmount = Mathf.Clamp((float)this.Hp(key, false) / Mathf.Max(1f, (float)maxHp), 0f, 1f);
			this.battleHpBar.fillAmount = Mathf.Clamp((float)hp / Mathf.Max(1f, (float)maxHp), 0f, 1f);
			this.hpText.text = string.Format("{0}{1}</color> / {2}", new object[]
			{
				this.Color1(hp, maxHp),
				hp,
				maxHp
			});
		}
		else
		{
			this.battleHpBar.gameObject.SetActive(false);
			int hp = this.Hp(key, false);
			int maxHp = this.MaxHp(key);
			this.hpBar.fillAmount = Mathf.Clamp((float)hp / Mathf.Max(1f, (float)maxHp), 0f, 1f);
			this.hpText.text = string.Format("{0}{1}</color> / {2}", new object[]
			{
				this.Color1(hp, maxHp),
				hp,
				maxHp
			});
		}
	}

	/// <summary>
	/// Same as `Hp`, but sums column 2 of each injury.
	/// </summary>
	public int Sp(int key, bool battle = true)
	{
		int sp = 0;
		if (battle && DateFile.instance.ActorIsInBattle(key) != 0)
		{
			List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[key].Keys);
			for (int i = 0; i < injuryIds.Count; i++)
			{
				int injuryId = injuryIds[i];
				sp += this.GetInjuryDamage(key, 2, int.Parse(DateFile.instance.injuryDate[injuryId][3]), injuryId, DateFile.instance.battleActorsInjurys[key][injuryId][0]);
			}
		}
		else
		{
			List<int> injuryIds = new List<int>(DateFile.instance.actorInjuryDate[key].Keys);
			for (int j = 0; j < injuryIds.Count; j++)
			{
				int injuryId = injuryIds[j];
				sp += this.GetInjuryDamage(key, 2, int.Parse(DateFile.instance.injuryDate[injuryId][3]), injuryId, DateFile.instance.actorInjuryDate[key][injuryId]);
			}
		}
		return Mathf.Max(0, sp);
	}

	/// <summary>
	/// Same rules as `MaxHp`, using field 33, `BaseAttr` index 3 and column 7 of the qi row.
	/// </summary>
	public int MaxSp(int key)
	{
		int maxSp = int.Parse(DateFile.instance.GetActorDate(key, 33, true));
		maxSp += DateFile.instance.BaseAttr(key, 3, 0);
		int gongFaSp = (DateFile.instance.GetMaxGongFaSp(key, 0, false) + DateFile.instance.GetMaxGongFaSp(key, 1, false) + DateFile.instance.GetMaxGongFaSp(key, 2, false) + DateFile.instance.GetMaxGongFaSp(key, 3, false)) / 3;
		maxSp += gongFaSp * int.Parse(DateFile.instance.qiValueStateDate[DateFile.instance.GetActorQiTyp(key)][7]);
		for (int i = 0; i < 4; i++)
		{
			if (int.Parse(DateFile.instance.GetActorDate(key, 34 + i, false)) != 1)
			{
				maxSp = maxSp * (100 - int.Parse(DateFile.instance.bodyInjuryDate[3 + i][99])) / 100;
			}
		}
		return Mathf.Max(10, maxSp);
	}

	/// <summary>
	/// Mirrors `ChangeHp` for SP, with the same split between the base bar and the battle bar.
	/// </summary>
	public void ChangeSp(int key)
	{
		if (DateFile.instance.ActorIsInBattle(key) != 0)
		{
			this.battleSpBar.gameObject.SetActive(true);
			int sp = this.Sp(key, true);
			int maxSp = this.MaxSp(key);
			this.spBar.fillAmount = Mathf.Clamp((float)this.Sp(key, false) / Mathf.Max(1f, (float)maxSp), 0f, 1f);
			this.battleSpBar.fillAmount = Mathf.Clamp((float)sp / Mathf.Max(1f, (float)maxSp), 0f, 1f);
			this.spText.text = string.Format("{0}{1}</color> / {2}", new object[]
			{
				this.Color1(sp, maxSp),
				sp,
				maxSp
			});
		}
		else
		{
			this.battleSpBar.gameObject.SetActive(false);
			int sp = this.Sp(key, false);
			int maxSp = this.MaxSp(key);
			this.spBar.fillAmount = Mathf.Clamp((float)sp / Mathf.Max(1f, (float)maxSp), 0f, 1f);
			this.spText.text = string.Format("{0}{1}</color> / {2}", new object[]
			{
				this.Color1(sp, maxSp),
				sp,
				maxSp
			});
		}
	}

	/// <summary>
	/// Returns the poison of type `poisonId`. It is 0 when column 41+id of the preset row (picked
	/// by field 997) is -1. Otherwise it is field 51+id, plus the battle poison while in battle if
	/// `battle` is true.
	/// </summary>
	public int Poison(int key, int poisonId, bool battle = true)
	{
		int result;
		if (int.Parse(DateFile.instance.presetActorDate[int.Parse(DateFile.instance.GetActorDate(key, 997, false))][41 + poisonId]) == -1)
		{
			result = 0;
		}
		else
		{
			int poison = int.Parse(DateFile.instance.GetActorDate(key, 51 + poisonId, false));
			if (battle && DateFile.instance.ActorIsInBattle(key) != 0)
			{
				poison += DateFile.instance.battleActorsPoisons[key][poisonId];
			}
			result = poison;
		}
		return result;
	}

	/// <summary>
	/// The maximum is 100 when the preset column is -1. Otherwise it is field 41+id plus the same
	/// gongfa average times qi column 8+id, floored at 100.
	/// </summary>
	public int MaxPoison(int key, int poisonId)
	{
		int result;
		if (int.Parse(DateFile.instance.presetActorDate[int.Parse(DateFile.instance.GetActorDate(key, 997, true))][41 + poisonId]) == -1)
		{
			result = 100;
		}
		else
		{
			int maxPoison = int.Parse(DateFile.instance.GetActorDate(key, 41 + poisonId, true));
			int gongFaSp = (DateFile.instance.GetMaxGongFaSp(key, 0, false) + DateFile.instance.GetMaxGongFaSp(key, 1, false) + DateFile.instance.GetMaxGongFaSp(key, 2, false) + DateFile.instance.GetMaxGongFaSp(key, 3, false)) / 3;
			maxPoison += gongFaSp * int.Parse(DateFile.instance.qiValueStateDate[DateFile.instance.GetActorQiTyp(key)][8 + poisonId]);
			result = Mathf.Max(100, maxPoison);
		}
		return result;
	}

	/// <summary>
	/// Adds `value` to poison field 51+typ, with a floor of 0. A reduction is divided by 5 while
	/// the poison is more than three times its size. For example, 400 with -100 becomes 380, while
	/// 250 with -100 becomes 150.
	/// </summary>
	public void ChangePoison(int key, int typ, int value)
	{
		int poison = int.Parse(DateFile.instance.GetActorDate(key, 51 + typ, false));
		if (value < 0 && poison > Mathf.Abs(value) * 3)
		{
			value /= 5;
		}
		// The value is written before `UpdatePoison` is called, so the redraw reads the new
		// amount.
		DateFile.instance.actorsDate[key][51 + typ] = Mathf.Max(0, poison + value).ToString();
		this.UpdatePoison(key, typ);
	}
}
