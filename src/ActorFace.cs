/*
 * Draws a character portrait by switching, filling and tinting a stack of UI Image layers.
 * SetActorFace reads the actor's stored fields from DateFile and parses two '|'-separated lists,
 * one of face part indices and one of color indices. It also looks up a clothing index through an
 * item, then passes everything to UpdateFace. UpdateFace picks one of four looks: a single NPC
 * sprite when the part list has one entry, the NPCFace_Dead sprite, a reduced child face up to age
 * 14, or a full layered adult face. Sprites come from GetSprites tables chosen by smallSize, and
 * tints come from DateFile palettes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActorFace : MonoBehaviour
{
	/// <summary>
	/// Every field comes back as a string and is parsed with int.Parse before UpdateFace runs, so a
	/// non-numeric value throws before any layer changes.
	/// </summary>
	public void SetActorFace(int actorId, bool life = false)
	{
		int intDate = actorId;
		int intDate2 = int.Parse(DateFile.instance.GetActorDate(intDate, 11, false));
		// Fields 995 and 996 become faceDate and faceColor respectively; for example "3|1|0"
		// parses to {3,1,0}.
		string[] actorDate = DateFile.instance.GetActorDate(intDate, 995, false).Split(new char[]
		{
			'|'
		});
		string[] actorDate2 = DateFile.instance.GetActorDate(intDate, 996, false).Split(new char[]
		{
			'|'
		});
		int[] array = new int[actorDate.Length];
		int[] array2 = new int[actorDate2.Length];
		for (int i = 0; i < actorDate.Length; i++)
		{
			array[i] = int.Parse(actorDate[i]);
		}
		for (int j = 0; j < actorDate2.Length; j++)
		{
			array2[j] = int.Parse(actorDate2[j]);
		}
		// When field 305 is positive it names an item whose field 15 becomes the clothing sprite
		// index; otherwise -1 tells UpdateFace to use clothing variant 0.
		int num = int.Parse(DateFile.instance.GetActorDate(intDate, 305, false));
		int num2 = (num > 0) ? int.Parse(DateFile.instance.GetItemDate(num, 15, true)) : -1;
		// Field 11 is passed as age, field 14 as gender and field 17 as actorGenderChange.
		this.UpdateFace(actorId, intDate2, int.Parse(DateFile.instance.GetActorDate(intDate, 14, false)), int.Parse(DateFile.instance.GetActorDate(intDate, 17, false)), array, array2, num2, life);
	}

	/// <summary>
	/// Passing actorId -1 skips the DateFile lookup of field 26, so such a face never shows the
	/// NPCFace_Dead sprite.
	/// </summary>
	public void UpdateFace(int actorId, int age, int gender, int actorGenderChange, int[] faceDate, int[] faceColor, int clotheIndex, bool life = false)
	{
		// A one-element part list is drawn as a single NPC portrait: every layer but body is
		// hidden, and faceDate[0] picks the sprite, so {12} loads NPCFace_12.
		if (faceDate.Length == 1)
		{
			this.ageImage.gameObject.SetActive(false);
			this.nose.gameObject.SetActive(false);
			this.faceOther.gameObject.SetActive(false);
			this.eye.gameObject.SetActive(false);
			this.eyePupil.gameObject.SetActive(false);
			this.eyebrows.gameObject.SetActive(false);
			this.mouth.gameObject.SetActive(false);
			this.beard.gameObject.SetActive(false);
			this.hair1.gameObject.SetActive(false);
			this.hair2.gameObject.SetActive(false);
			this.hairOther.gameObject.SetActive(false);
			this.clothes.gameObject.SetActive(false);
			this.clothesColor.gameObject.SetActive(false);
			this.body.gameObject.SetActive(true);
			if (this.smallSize)
			{
				this.body.sprite = Resources.Load<Sprite>("Graphics/ActorFaceSmall/NPCFace/NPCFace_" + faceDate[0].ToString());
			}
			else
			{
				this.body.sprite = Resources.Load<Sprite>("Graphics/ActorFace/NPCFace/NPCFace_" + faceDate[0].ToString());
			}
			this.body.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			// flag is false only when life is false, actorId is not -1 and actor field 26 is
			// nonzero; that case shows NPCFace_Dead.
			bool flag = life || actorId == -1 || int.Parse(DateFile.instance.GetActorDate(actorId, 26, false)) == 0;
			if (!flag)
			{
				this.ageImage.gameObject.SetActive(false);
				this.nose.gameObject.SetActive(false);
				this.faceOther.gameObject.SetActive(false);
				this.eye.gameObject.SetActive(false);
				this.eyePupil.gameObject.SetActive(false);
				this.eyebrows.gameObject.SetActive(false);
				this.mouth.gameObject.SetActive(false);
				this.beard.gameObject.SetActive(false);
				this.hair1.gameObject.SetActive(false);
				this.hair2.gameObject.SetActive(false);
				this.hairOther.gameObject.SetActive(false);
				this.clothes.gameObject.SetActive(false);
				this.clothesColor.gameObject.SetActive(false);
				this.body.gameObject.SetActive(true);
				if (this.smallSize)
				{
					this.body.sprite = Resources.Load<Sprite>("Graphics/ActorFaceSmall/NPCFace/NPCFace_Dead");
				}
				else
				{
					this.body.sprite = Resources.Load<Sprite>("Graphics/ActorFace/NPCFace/NPCFace_Dead");
				}
				this.body.color = new Color(1f, 1f, 1f, 1f);
			}
			else
			{
				// num selects sprite set 0 or 1. With actorGenderChange 0 it is gender - 1, so
				// gender 1 gives 0 and gender 2 gives 1. With a nonzero actorGenderChange, gender
				// 1 gives 1 and any other gender gives 0.
				int num;
				if (actorGenderChange != 0)
				{
					if (gender == 1)
					{
						num = 1;
					}
					else
					{
						num = 0;
					}
				}
				else
				{
					num = gender - 1;
				}
				// Clamps faceDate[0] to the last valid variant, using the counts in columns 98
				// (child sets, num2) and 99 (adult sets, num3). For example, faceDate[0] = 7 with
				// a count of "5" gives 4.
				int num2 = Mathf.Min(faceDate[0], int.Parse(GetSprites.instance.actorFaceDate[num][98]) - 1);
				int num3 = Mathf.Min(faceDate[0], int.Parse(GetSprites.instance.actorFaceDate[num][99]) - 1);
				// flag is true on this branch, so every facial layer starts switched on, and each
				// age tier then hides the ones it does not use.
				this.ageImage.gameObject.SetActive(flag);
				this.body.gameObject.SetActive(true);
				this.nose.gameObject.SetActive(flag);
				this.faceOther.gameObject.SetActive(flag);
				this.eye.gameObject.SetActive(flag);
				this.eyePupil.gameObject.SetActive(flag);
				this.eyebrows.gameObject.SetActive(flag);
				this.mouth.gameObject.SetActive(flag);
				// Gender 1 only yields num 0 when actorGenderChange is 0, so the beard appears
				// just in that case, from age 20.
				this.beard.gameObject.SetActive(gender == 1 && num == 0 && age >= 20);
				this.hair1.gameObject.SetActive(flag || (!flag && faceDate[7] == 15));
				this.hair2.gameObject.SetActive(flag || (!flag && faceDate[7] == 15));
				this.hairOther.gameObject.SetActive(flag || (!flag && faceDate[7] == 15));
				this.clothes.gameObject.SetActive(true);
				this.clothesColor.gameObject.SetActive(true);
				// Child faces use only faceDate[0] through num2; the other part indices are
				// ignored.
				if (age <= 14)
				{
					Dictionary<int, Dictionary<int, Sprite[]>> dictionary = this.smallSize ? GetSprites.instance.childFaceSmall : GetSprites.instance.childFace;
					// Ages 0-3 use child sprites 0-3 and show only body, nose, pupil and clothes
					// color. Ages 4-14 use sprites 4-9 and also show eye and hair1.
					if (age <= 3)
					{
						this.body.sprite = dictionary[num][num2][2];
						this.nose.sprite = dictionary[num][num2][0];
						this.eyePupil.sprite = dictionary[num][num2][1];
						this.clothesColor.sprite = dictionary[num][num2][3];
						this.body.color = new Color(1f, 1f, 1f);
						this.nose.color = DateFile.instance.faceColor[0][faceColor[0]];
						this.eyePupil.color = new Color(1f, 1f, 1f);
						this.clothesColor.color = DateFile.instance.faceColor[7][faceColor[7]];
						this.faceOther.gameObject.SetActive(false);
						this.eye.gameObject.SetActive(false);
						this.eyebrows.gameObject.SetActive(false);
						this.mouth.gameObject.SetActive(false);
						this.beard.gameObject.SetActive(false);
						this.hair1.gameObject.SetActive(false);
						this.hair2.gameObject.SetActive(false);
						this.hairOther.gameObject.SetActive(false);
						this.clothes.gameObject.SetActive(false);
					}
					else
					{
						this.body.sprite = dictionary[num][num2][4];
						this.nose.sprite = dictionary[num][num2][5];
						this.eye.sprite = dictionary[num][num2][6];
						this.eyePupil.sprite = dictionary[num][num2][7];
						this.hair1.sprite = dictionary[num][num2][9];
						this.clothesColor.sprite = dictionary[num][num2][8];
						this.body.color = new Color(1f, 1f, 1f);
						this.nose.color = DateFile.instance.faceColor[0][faceColor[0]];
						this.eyePupil.color = DateFile.instance.faceColor[2][faceColor[2]];
						this.hair1.color = DateFile.instance.faceColor[6][faceColor[6]];
						this.clothesColor.color = DateFile.instance.faceColor[7][faceColor[7]];
						this.faceOther.gameObject.SetActive(false);
						this.eyebrows.gameObject.SetActive(false);
						this.mouth.gameObject.SetActive(false);
						this.beard.gameObject.SetActive(false);
						this.hair2.gameObject.SetActive(false);
						this.hairOther.gameObject.SetActive(false);
						this.clothes.gameObject.SetActive(false);
					}
				}
				else
				{
					// Each adult variant holds sprite arrays per slot: 0 age overlay, 1 body, 2
					// nose, 3 faceOther, 4 eye, 5 pupil, 6 eyebrows, 7 mouth, 8 beard, 9 hair1, 10
					// clothes, 11 clothes color, 12 hair2, 13 hairOther.
					Dictionary<int, Dictionary<int, List<Sprite[]>>> dictionary2 = this.smallSize ? GetSprites.instance.actorFaceSmall : GetSprites.instance.actorFace;
					// The age overlay steps at 40 and 60, so age 45 picks overlay 1 and age 65
					// picks overlay 2.
					if (age >= 60)
					{
						this.ageImage.sprite = dictionary2[num][num3][0][2];
					}
					else if (age >= 40)
					{
						this.ageImage.sprite = dictionary2[num][num3][0][1];
					}
					else
					{
						this.ageImage.sprite = dictionary2[num][num3][0][0];
					}
					// With flag true this takes body variant 0, which is tinted with palette 0
					// below, like the nose.
					this.body.sprite = dictionary2[num][num3][1][flag ? 0 : 1];
					this.nose.sprite = dictionary2[num][num3][2][faceDate[1]];
					this.faceOther.sprite = dictionary2[num][num3][3][faceDate[2]];
					// Eye and pupil share faceDate[3], so the pupil sprite matches its eye shape.
					this.eye.sprite = dictionary2[num][num3][4][faceDate[3]];
					this.eyePupil.sprite = dictionary2[num][num3][5][faceDate[3]];
					this.eyebrows.sprite = dictionary2[num][num3][6][faceDate[4]];
					this.mouth.sprite = dictionary2[num][num3][7][faceDate[5]];
					if (this.beard.gameObject.activeSelf)
					{
						// Beard sprites come from set 0, which equals num whenever the beard layer
						// is active.
						this.beard.sprite = dictionary2[0][num3][8][faceDate[6]];
					}
					// All three hair layers share the index faceDate[7].
					this.hair1.sprite = dictionary2[num][num3][9][faceDate[7]];
					this.hair2.sprite = dictionary2[num][num3][12][faceDate[7]];
					this.hairOther.sprite = dictionary2[num][num3][13][faceDate[7]];
					if (clotheIndex != -1)
					{
						this.clothes.sprite = dictionary2[num][num3][10][clotheIndex];
						this.clothesColor.sprite = dictionary2[num][num3][11][clotheIndex];
					}
					else
					{
						this.clothes.sprite = dictionary2[num][num3][10][0];
						this.clothesColor.sprite = dictionary2[num][num3][11][0];
					}
					// Each faceColor[k] indexes palette k: 0 tints body and nose, 1 eyebrows, 2
					// pupils, 3 mouth, 4 beard, 5 faceOther, 6 hair1 and hair2, 7 clothes color
					// and hairOther.
					this.body.color = (flag ? DateFile.instance.faceColor[0][faceColor[0]] : new Color(1f, 1f, 1f, 1f));
					this.nose.color = DateFile.instance.faceColor[0][faceColor[0]];
					this.eyebrows.color = DateFile.instance.faceColor[1][faceColor[1]];
					this.eyePupil.color = DateFile.instance.faceColor[2][faceColor[2]];
					this.mouth.color = DateFile.instance.faceColor[3][faceColor[3]];
					// From age 70 the hair and beard ignore palettes 4 and 6 and take a fixed pale
					// color.
					if (age >= 70)
					{
						Color color = new Color(0.92156863f, 0.9490196f, 0.9647059f);
						// The beard color is only set when its layer is active, matching the
						// sprite assignment above.
						if (this.beard.gameObject.activeSelf)
						{
							this.beard.color = color;
						}
						this.hair1.color = color;
						this.hair2.color = color;
					}
					else
					{
						if (this.beard.gameObject.activeSelf)
						{
							this.beard.color = DateFile.instance.faceColor[4][faceColor[4]];
						}
						this.hair1.color = DateFile.instance.faceColor[6][faceColor[6]];
						this.hair2.color = DateFile.instance.faceColor[6][faceColor[6]];
					}
					this.faceOther.color = DateFile.instance.faceColor[5][faceColor[5]];
					this.clothesColor.color = DateFile.instance.faceColor[7][faceColor[7]];
					this.hairOther.color = DateFile.instance.faceColor[7][faceColor[7]];
				}
			}
		}
	}

	/// <summary>
	/// Switches both sprite sources: the ActorFaceSmall resource folder and the small GetSprites
	/// tables.
	/// </summary>
	public bool smallSize;

	/// <summary>
	/// These layers are drawn in their order in the UI hierarchy; this script only shows, hides,
	/// fills and tints them.
	/// </summary>
	public Image ageImage;

	public Image body;

	public Image nose;

	public Image faceOther;

	public Image eye;

	public Image eyePupil;

	public Image eyebrows;

	public Image mouth;

	public Image beard;

	public Image hair1;

	public Image hair2;

	public Image hairOther;

	public Image clothes;

	public Image clothesColor;
}
