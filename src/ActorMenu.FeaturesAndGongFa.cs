/*
 * Fills the actor menu's poison, skill, gong-fa and feature panels from tables on the DateFile
 * singleton, and drives the slide-in gong-fa picker. SetActorEquipQiGongFa reads the main actor's
 * entry in group 0, slot 0. From its level it decides how many slots each of the five groups shows
 * and unlocks, and records this in equipBase0..equipBase4. It then calls GetEquipGongFa once per
 * group to fill those slots. UpdateGongFaInformation reads the same arrays later to decide whether
 * the equip button can be pressed. ShowGongFaView runs UpdateGongFaView, which sets
 * canChooseGongFa and selects the first active list tab before SetGongFa rebuilds the list; the
 * view tween then plays forward, and CloseGongFaView plays it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class ActorMenu : MonoBehaviour
{
    /// <summary>
    /// Refreshes one poison gauge for actor key; typ indexes the parallel battlePoisonBar,
    /// poisonDef, poisonBar, poisonText and poisonImage arrays. The battle-only bar is always
    /// hidden here.
    /// </summary>
    private void UpdatePoison(int key, int typ)
    {
        this.battlePoisonBar[typ].gameObject.SetActive(false);
        // The current value is floored at 0, so a negative value draws an empty bar and is shown
        // as 0.
        int num = Mathf.Max(0, this.Poison(key, typ, true));
        int num2 = this.MaxPoison(key, typ);
        // Width grows by one unit per 20 points of maximum, clamped to 20..150. For example, a
        // maximum of 1000 gives 20+50=70, and a maximum of 3000 would give 170, which clamps to
        // 150.
        this.poisonDef[typ].sizeDelta = new Vector2((float)Mathf.Clamp(20 + num2 / 20, 20, 150), 10f);
        // Max(1, max) prevents a division by zero when the maximum is 0, and the clamp keeps the
        // fill in 0..1. For example, 300 against a maximum of 200 fills to 1.
        this.poisonBar[typ].fillAmount = Mathf.Clamp((float)num / Mathf.Max(1f, (float)num2), 0f, 1f);
        // Zero is passed through SetColoer with 20002; any other value is shown as plain digits.
        this.poisonText[typ].text = ((num == 0) ? DateFile.instance.SetColoer(20002, num.ToString(), false) : num.ToString());
        // The marker shows once the current value reaches the maximum, so it also shows when both
        // are 0.
        this.poisonImage[typ].SetActive(num >= num2);
    }

    /// <summary>
    /// Returns one value per actor feature, each read from actorFeaturesDate at column 96 plus the
    /// actor's field 14. Values keep the order they first appear in, and repeats are dropped.
    /// </summary>
    public List<int> GetActorTalk(int key)
    {
        List<int> list = new List<int>();
        List<int> actorFeature = DateFile.instance.GetActorFeature(key);
        for (int i = 0; i < actorFeature.Count; i++)
        {
            // The column offset comes from field 14. If that field parses as 1, column 97 is read.
            // A cell or field that is not an integer makes int.Parse throw.
            int item = int.Parse(DateFile.instance.actorFeaturesDate[actorFeature[i]][96 + int.Parse(DateFile.instance.GetActorDate(key, 14, false))]);
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }
        return list;
    }

    /// <summary>
    /// Splits the cell at row key, column typ on '|' and parses each piece in order; "1|3|2" gives
    /// [1, 3, 2]. An empty cell or any non-numeric piece makes int.Parse throw a FormatException.
    /// </summary>
    public List<int> GetFeatureStar(int key, int typ)
    {
        List<int> list = new List<int>();
        string[] array = DateFile.instance.actorFeaturesDate[key][typ].Split(new char[]
        {
            '|'
        });
        for (int i = 0; i < array.Length; i++)
        {
            list.Add(int.Parse(array[i]));
        }
        return list;
    }

    /// <summary>
    /// Destroys every child of actorFeatureHolder. Object.Destroy is deferred to the end of the
    /// frame, so childCount stays the same during the loop and every index reaches a live child.
    /// </summary>
    private void RemoveActorFeature()
    {
        for (int i = 0; i < this.actorFeatureHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.actorFeatureHolder.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Fills the skill panel for actor key. The main actor sees exact family levels. Any other
    /// actor's family levels show as "???" or as a value rounded down to tens, depending on favor.
    /// </summary>
    private void GetSkillLevel(int key)
    {
        int num = DateFile.instance.MianActorID();
        // Only the main actor gets the gongFaExperienceP number; others get massageDate[303][2]
        // passed through SetColoer.
        this.talentPText.text = ((key == num) ? DateFile.instance.gongFaExperienceP.ToString() : DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false));
        // Field 551 is floored at 2. The result is used both as the ageDate column and as the
        // index into the '|'-split label list below.
        int num2 = Mathf.Max(int.Parse(DateFile.instance.GetActorDate(key, 551, false)), 2);
        // The age from field 11 is clamped to 0..100 to pick the ageDate row, so an age of 120
        // reads row 100.
        int num3 = int.Parse(DateFile.instance.ageDate[Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(key, 11, false)), 0, 100)][num2]);
        // The label is followed by a signed bonus. Positive values show "+n", zero shows "+0" and
        // negative values show "-|n|", each with a different SetColoer code (20005, 20002, 20010).
        this.actorSkillDevelopText.text = ((num2 == 0) ? DateFile.instance.massageDate[7006][0] : string.Format("{0} {1}", DateFile.instance.massageDate[2002][2].Split(new char[]
        {
            '|'
        })[num2], (num3 > 0) ? DateFile.instance.SetColoer(20005, "+" + num3, false) : ((num3 == 0) ? DateFile.instance.SetColoer(20002, "+" + num3, false) : DateFile.instance.SetColoer(20010, "-" + Mathf.Abs(num3), false))));
        // Each baseSkill object is named "<text>,<id>". The part after the first comma is the
        // skill id, which is added to 501 to form the actor field.
        for (int i = 0; i < this.baseSkill.Length; i++)
        {
            Transform transform = this.baseSkill[i];
            int num4 = int.Parse(transform.gameObject.name.Split(new char[]
            {
                ','
            })[1]);
            int actorValue = int.Parse(DateFile.instance.GetActorDate(key, 501 + num4, true));
            // For the main actor this is the family skill level. For others it is GetActorValue
            // minus the raw GetActorDate value of the same field.
            string text = (key == num) ? DateFile.instance.GetFamilySkillLevel(num4, false).ToString() : (DateFile.instance.GetActorValue(key, 501 + num4, true) - actorValue).ToString();
            if (key != num)
            {
                // Sets the favor needed to reveal the figure, chosen by goodness. The default is
                // 5, and cases 1 to 4 give 3, 4, 6 and 99.
                int energy = 5;
                switch (DateFile.instance.GetActorGoodness(key))
                {
                    case 1:
                        energy = 3;
                        break;
                    case 2:
                        energy = 4;
                        break;
                    case 3:
                        energy = 6;
                        break;
                    case 4:
                        energy = 99;
                        break;
                }
                // If favor between the main actor and key is below the threshold, the figure is
                // hidden entirely.
                if (DateFile.instance.GetActorFavor(false, num, key, true, false) < energy)
                {
                    text = "???";
                }
                else
                {
                    // Integer division rounds toward zero, so 47 becomes "≈40" and -47 becomes
                    // "≈-40".
                    text = "≈" + int.Parse(text) / 10 * 10;
                }
            }
            transform.Find("FamilyLevelText").GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + text;
            // The colour code rises by one per 10 points above 20, clamped to 0..8. A value of 55
            // gives 20005, 15 gives 20002, and 120 gives 20010.
            transform.Find("LevelText").GetComponent<Text>().text = DateFile.instance.SetColoer(20002 + Mathf.Clamp((actorValue - 20) / 10, 0, 8), DateFile.instance.massageDate[2002][0] + actorValue, false);
        }
        // Only the main actor also gets the baseMianActorSkill rows, which show the exact family
        // level.
        if (key == num)
        {
            for (int j = 0; j < this.baseMianActorSkill.Length; j++)
            {
                Transform transform2 = this.baseMianActorSkill[j];
                int num5 = int.Parse(transform2.gameObject.name.Split(new char[]
                {
                    ','
                })[1]);
                int actorValue2 = int.Parse(DateFile.instance.GetActorDate(key, 501 + num5, true));
                transform2.Find("FamilyLevelText").GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + DateFile.instance.GetFamilySkillLevel(num5, false);
                transform2.Find("LevelText").GetComponent<Text>().text = DateFile.instance.SetColoer(20002 + Mathf.Clamp((actorValue2 - 20) / 10, 0, 8), DateFile.instance.massageDate[2002][0] + actorValue2, false);
            }
        }
        else
        {
            // For other actors the family tab is switched off and the actor tab on before hiding
            // it, so a hidden tab is never left selected.
            if (this.familySkillsToggle.GetComponent<Toggle>().isOn)
            {
                this.familySkillsToggle.GetComponent<Toggle>().isOn = false;
            }
            this.actorSkillsToggle.GetComponent<Toggle>().isOn = true;
            this.familySkillsToggle.SetActive(false);
        }
        // Final visibility of the family tab. For non-main actors this repeats the hide done
        // above.
        this.familySkillsToggle.SetActive(key == num);
    }

    /// <summary>
    /// For each skillLevelTexts row, the id after the comma in its name selects a baseSkillDate
    /// row. Columns 1..9 of that row give nine skill ids, written to children
    /// "SkillLevelText,0".."SkillLevelText,8". A skill missing from actorSkills gets empty text.
    /// Each row needs all nine children, or Find returns null and .gameObject throws.
    /// </summary>
    private void SetFamilySkill()
    {
        for (int i = 0; i < this.skillLevelTexts.Length; i++)
        {
            int num = int.Parse(this.skillLevelTexts[i].name.Split(new char[]
            {
                ','
            })[1]);
            for (int j = 0; j < 9; j++)
            {
                int key = int.Parse(DateFile.instance.baseSkillDate[num][1 + j]);
                GameObject gameObject = this.skillLevelTexts[i].Find("SkillLevelText," + j).gameObject;
                if (DateFile.instance.actorSkills.ContainsKey(key))
                {
                    gameObject.GetComponent<Text>().text = string.Format("{0}%  {1}", DateFile.instance.GetSkillLevel(key), DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[2003][0] + DateFile.instance.GetSkillFLevel(key), false));
                }
                else
                {
                    gameObject.GetComponent<Text>().text = "";
                }
            }
        }
    }

    /// <summary>
    /// Fills the slots of group typ from the main actor's equipped table; levels are read for key.
    /// Slots whose baseEquip entry is negative are left cleared. A filled slot stores its gong-fa
    /// id in baseEquip, and any extra slots covered by a wider entry get -id and are hidden.
    /// </summary>
    private void GetEquipGongFa(int key, int typ, GameObject[] equipGongFa, int[] baseEquip)
    {
        // Group 0 has three displayed slots; every other group has nine.
        int num = (typ == 0) ? 3 : 9;
        Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(DateFile.instance.MianActorID());
        for (int i = 0; i < num; i++)
        {
            // In group 0, display slot i reads table index i+1, because index 0 is the entry
            // SetActorEquipQiGongFa shows separately. The button name uses that table index.
            int num2 = (typ == 0) ? (i + 1) : i;
            Image component = equipGongFa[i].transform.Find(string.Format("GongFaEquipButton,{0},{1}", typ, num2)).GetComponent<Image>();
            Text component2 = equipGongFa[i].transform.Find("GongFaNameText").GetComponent<Text>();
            Text component3 = equipGongFa[i].transform.Find("GongFaLevelText").GetComponent<Text>();
            // Each slot is reset to empty text, the empty sprite and a width of one slot before
            // being filled, so it keeps nothing from an earlier refresh.
            component2.text = "";
            component3.text = "";
            component.sprite = GetSprites.instance.gongFaSprites[3];
            equipGongFa[i].GetComponent<RectTransform>().sizeDelta = new Vector2(110f, 100f);
            // Entries of -999 (locked) are skipped, and so are -id entries written earlier in this
            // loop by a wider gong-fa.
            if (baseEquip[i] >= 0)
            {
                int num3 = actorEquipGongFa[typ][num2];
                // Only group 1 has cost icons. Columns maxMassageSize, 39 and 38 each take the
                // next free icon, in that order, when their value is positive.
                if (typ == 1)
                {
                    int num4 = 0;
                    int num5 = int.Parse(DateFile.instance.gongFaDate[num3][this.maxMassageSize]);
                    if (num5 > 0)
                    {
                        GameObject gameObject = this.gongFaCostIcon[i].transform.Find(string.Format("Cost{0}Icon", num4 + 1)).gameObject;
                        gameObject.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[15];
                        gameObject.transform.Find("CostText").GetComponent<Text>().text = num5.ToString();
                        gameObject.SetActive(true);
                        num4++;
                    }
                    int num6 = int.Parse(DateFile.instance.gongFaDate[num3][39]);
                    if (num6 > 0)
                    {
                        GameObject gameObject2 = this.gongFaCostIcon[i].transform.Find(string.Format("Cost{0}Icon", num4 + 1)).gameObject;
                        gameObject2.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[16];
                        gameObject2.transform.Find("CostText").GetComponent<Text>().text = num6.ToString();
                        gameObject2.SetActive(true);
                        num4++;
                    }
                    int num7 = int.Parse(DateFile.instance.gongFaDate[num3][38]);
                    if (num7 > 0)
                    {
                        GameObject gameObject3 = this.gongFaCostIcon[i].transform.Find(string.Format("Cost{0}Icon", num4 + 1)).gameObject;
                        gameObject3.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[17];
                        gameObject3.transform.Find("CostText").GetComponent<Text>().text = num7.ToString();
                        gameObject3.SetActive(true);
                        num4++;
                    }
                    // Icons left after those take columns 11, 12, ... in order. For example, with
                    // two earlier icons, Cost3Icon reads column 11. Each cell is "row|count": the
                    // row's attackTypDate column 98 picks the sprite, and a count of 0 hides the
                    // icon.
                    for (int j = num4; j < 3; j++)
                    {
                        GameObject gameObject4 = this.gongFaCostIcon[i].transform.Find(string.Format("Cost{0}Icon", j + 1)).gameObject;
                        string[] array = DateFile.instance.gongFaDate[num3][11 + j - num4].Split(new char[]
                        {
                            '|'
                        });
                        int num8 = int.Parse(array[1]);
                        if (num8 != 0)
                        {
                            gameObject4.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[int.Parse(DateFile.instance.attackTypDate[int.Parse(array[0])][98])];
                            gameObject4.transform.Find("CostText").GetComponent<Text>().text = array[1];
                        }
                        gameObject4.SetActive(num8 != 0);
                    }
                }
                // Id 0 means the slot is empty, so it keeps the cleared look set above.
                if (num3 > 0)
                {
                    baseEquip[i] = num3;
                    component2.text = DateFile.instance.gongFaDate[num3][0];
                    component3.text = string.Format("{0}%  {1}", DateFile.instance.GetGongFaLevel(key, num3)[0], DateFile.instance.SetColoer(10002, DateFile.instance.massageDate[2003][0] + DateFile.instance.GetGongFaFLevel(key, num3, false), false));
                    component.sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[num3][98])];
                    // Column 7 is how many slots the entry spans, at 110 units each. A width of 3
                    // gives a 330-wide slot and hides the next two, marking them -id so later
                    // iterations skip them.
                    int num9 = int.Parse(DateFile.instance.gongFaDate[num3][7]);
                    equipGongFa[i].GetComponent<RectTransform>().sizeDelta = new Vector2((float)(110 * num9), 100f);
                    if (num9 > 1)
                    {
                        for (int k = 1; k < num9; k++)
                        {
                            equipGongFa[i + k].SetActive(false);
                            baseEquip[i + k] = -num3;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The qi entry is always the main actor's group 0, slot 0. Its level comes from actor key, and
    /// is treated as 100 when the entry id is 0. That level drives the bar, the universal-point
    /// tiers and which slots are unlocked in every group.
    /// </summary>
    private void SetActorEquipQiGongFa(int key)
    {
        int num = DateFile.instance.MianActorID();
        int num2 = DateFile.instance.GetActorEquipGongFa(num)[0][0];
        this.qiGongFaNameText.text = DateFile.instance.gongFaDate[num2][0];
        this.qiGongFaIcon.sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[num2][98])];
        int num3 = 0;
        num3 = ((num2 == 0) ? 100 : DateFile.instance.GetGongFaLevel(key, num2)[0]);
        this.qiGongFaLevelText.text = num3 + "%";
        // Shows current qi against the total, with the opening colour tag taken from Color4 of the
        // current qi.
        this.allQiText.text = string.Format("{0}{1}</color> / {2}", this.Color4(this.GetQi(key)), this.GetQi(key), this.GetAllQi(key));
        this.qiLevelText.text = DateFile.instance.GetActorDate(key, 901, false);
        // Maps level 10..100 onto a fill of 0..1. A level of 55 gives 0.5, which places the marker
        // at x = 495 of 990.
        this.qiGongFaLevelBar.fillAmount = (float)(num3 - 10) / 90f;
        this.qiGongFaLevel.localPosition = new Vector3(990f * this.qiGongFaLevelBar.fillAmount, 35f, 0f);
        // num4 totals the points already placed in gongFaUniversa. num5 totals the points the qi
        // entry grants at the tiers reached.
        int num4 = 0;
        int num5 = 0;
        for (int i = 0; i < DateFile.instance.gongFaUniversa.Length; i++)
        {
            num4 += DateFile.instance.gongFaUniversa[i];
        }
        // Tier j reads column 901+j and counts once the level reaches (j+1)*10, so level 35 counts
        // tiers 0 to 2. A tier's row is shown only when its bonus is positive.
        for (int j = 0; j < this.qiGongFaLevelUniversal.Length; j++)
        {
            int num6 = int.Parse(DateFile.instance.gongFaDate[num2][901 + j]);
            if (num6 > 0 && num3 >= (j + 1) * 10)
            {
                num5 += num6;
            }
            this.useUniversalText[j].text = "+" + num6;
            this.qiGongFaLevelUniversal[j].SetActive(num6 > 0);
        }
        // The first icon row shows every granted point, and the second shows granted points not
        // yet placed.
        for (int k = 0; k < this.qiGongFaMaxUniversalIcon.Length; k++)
        {
            this.qiGongFaMaxUniversalIcon[k].SetActive(k < num5);
            this.qiGongFaUniversalIcon[k].SetActive(k < num5 - num4);
        }
        int num7 = DateFile.instance.gongFaUniversa[0];
        int num8 = DateFile.instance.gongFaUniversa[1];
        int num9 = DateFile.instance.gongFaUniversa[2];
        int num10 = DateFile.instance.gongFaUniversa[3];
        // All five arrays are reset to -999 (locked) before recomputing. GetEquipGongFa and
        // UpdateGongFaInformation read them.
        this.equipBase0 = new int[]
        {
            -999,
            -999,
            -999
        };
        this.equipBase1 = new int[]
        {
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999
        };
        this.equipBase2 = new int[]
        {
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999
        };
        this.equipBase3 = new int[]
        {
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999
        };
        this.equipBase4 = new int[]
        {
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999,
            -999
        };
        // Group 0's three slots unlock at levels 80, 90 and 100; a locked slot is hidden and keeps
        // -999.
        for (int l = 0; l < this.equipBase0.Length; l++)
        {
            if (num3 >= 80 + l * 10)
            {
                this.equipBase0[l] = 0;
                this.qiGongFa[l].SetActive(true);
                this.qiGongFa[l].transform.Find("EquipGongFaIcon").gameObject.SetActive(true);
            }
            else
            {
                this.qiGongFa[l].SetActive(false);
                this.qiGongFa[l].transform.Find("EquipGongFaIcon").gameObject.SetActive(true);
            }
        }
        // Hides every slot and backing in groups 1 to 4 first. attackGongFa.Length is used as the
        // count for all eight arrays.
        for (int m = 0; m < this.attackGongFa.Length; m++)
        {
            this.attackGongFa[m].SetActive(false);
            this.positioningGongFa[m].SetActive(false);
            this.defGongFa[m].SetActive(false);
            this.otherGongFa[m].SetActive(false);
            this.attackGongFaBack[m].SetActive(false);
            this.positioningGongFaBack[m].SetActive(false);
            this.defGongFaBack[m].SetActive(false);
            this.otherGongFaBack[m].SetActive(false);
        }
        // The visible slot count is the qi entry's column 921 plus points placed in group 0 of
        // gongFaUniversa. Slot n unlocks at level (n+2)*10, so slot 0 unlocks at 20 and slot 8 at
        // 100. A visible but locked slot keeps -999 and hides its icon.
        for (int n = 0; n < int.Parse(DateFile.instance.gongFaDate[num2][921]) + num7; n++)
        {
            this.attackGongFa[n].SetActive(true);
            this.attackGongFaBack[n].SetActive(true);
            if (num3 >= (n + 2) * 10)
            {
                this.equipBase1[n] = 0;
                this.attackGongFa[n].transform.Find("EquipGongFaIcon").gameObject.SetActive(true);
            }
            else
            {
                this.attackGongFa[n].transform.Find("EquipGongFaIcon").gameObject.SetActive(false);
            }
        }
        // Same rule as above, using column 922 and placed points at index 1.
        for (int num11 = 0; num11 < int.Parse(DateFile.instance.gongFaDate[num2][922]) + num8; num11++)
        {
            this.positioningGongFa[num11].SetActive(true);
            this.positioningGongFaBack[num11].SetActive(true);
            if (num3 >= (num11 + 2) * 10)
            {
                this.equipBase2[num11] = 0;
                this.positioningGongFa[num11].transform.Find("EquipGongFaIcon").gameObject.SetActive(true);
            }
            else
            {
                this.positioningGongFa[num11].transform.Find("EquipGongFaIcon").gameObject.SetActive(false);
            }
        }
        // Same rule, using column 923 and placed points at index 2.
        for (int num12 = 0; num12 < int.Parse(DateFile.instance.gongFaDate[num2][923]) + num9; num12++)
        {
            this.defGongFa[num12].SetActive(true);
            this.defGongFaBack[num12].SetActive(true);
            if (num3 >= (num12 + 2) * 10)
            {
                this.equipBase3[num12] = 0;
                this.defGongFa[num12].transform.Find("EquipGongFaIcon").gameObject.SetActive(true);
            }
            else
            {
                this.defGongFa[num12].transform.Find("EquipGongFaIcon").gameObject.SetActive(false);
            }
        }
        // Same rule, using column 924 and placed points at index 3.
        for (int num13 = 0; num13 < int.Parse(DateFile.instance.gongFaDate[num2][924]) + num10; num13++)
        {
            this.otherGongFa[num13].SetActive(true);
            this.otherGongFaBack[num13].SetActive(true);
            if (num3 >= (num13 + 2) * 10)
            {
                this.equipBase4[num13] = 0;
                this.otherGongFa[num13].transform.Find("EquipGongFaIcon").gameObject.SetActive(true);
            }
            else
            {
                this.otherGongFa[num13].transform.Find("EquipGongFaIcon").gameObject.SetActive(false);
            }
        }
        // A point can be added to a group only while placed points are below granted points and
        // column plus placed points stays below level/10 - 1. For example, at level 60 the limit
        // is 5, so 3 + 1 = 4 allows it. Removal needs a point already placed. Both buttons are
        // disabled during battle.
        for (int num14 = 0; num14 < 4; num14++)
        {
            bool interactable = true;
            bool interactable2 = false;
            if (num4 >= num5 || int.Parse(DateFile.instance.gongFaDate[num2][921 + num14]) + DateFile.instance.gongFaUniversa[num14] >= num3 / 10 - 1)
            {
                interactable = false;
            }
            if (DateFile.instance.gongFaUniversa[num14] > 0)
            {
                interactable2 = true;
            }
            this.universalCanSet[num14].interactable = (interactable && !DateFile.instance.inToBattle);
            this.universalCantSet[num14].interactable = (interactable2 && !DateFile.instance.inToBattle);
        }
        // Runs only after the arrays above are set, because GetEquipGongFa reads them and writes
        // equipped ids back into them.
        this.GetEquipGongFa(key, 0, this.qiEquipGongFa, this.equipBase0);
        this.GetEquipGongFa(key, 1, this.attackEquipGongFa, this.equipBase1);
        this.GetEquipGongFa(key, 2, this.positioningEquipGongFa, this.equipBase2);
        this.GetEquipGongFa(key, 3, this.defEquipGongFa, this.equipBase3);
        this.GetEquipGongFa(key, 4, this.otherEquipGongFa, this.equipBase4);
    }
    /// <summary>
    /// Rebuilds the list for category typ from the gong-fa known by acotrId. In choose mode it also
    /// filters on column 6 == gongFaViewTyp - 100 and copies gongFaViewTyp into GongFaBaseTyp;
    /// otherwise there is no such filter and GongFaBaseTyp becomes 0.
    /// </summary>
    public void SetGongFa(int typ)
    {
        // Clearing first matters because Destroy is deferred and new items are appended after the
        // old ones.
        this.RemoveGongFa();
        this.gongFaBackImage.sprite = GetSprites.instance.bigGongFaImage[typ];
        int key = DateFile.instance.MianActorID();
        List<int> list = new List<int>(DateFile.instance.actorGongFas[this.acotrId].Keys);
        int num = -1;
        if (this.canChooseGongFa)
        {
            this.GongFaBaseTyp = this.gongFaViewTyp;
            num = this.GongFaBaseTyp - 100;
        }
        else
        {
            this.GongFaBaseTyp = 0;
        }
        for (int i = 0; i < list.Count; i++)
        {
            int num2 = list[i];
            if (int.Parse(DateFile.instance.gongFaDate[num2][1]) == typ)
            {
                if (num == -1 || int.Parse(DateFile.instance.gongFaDate[num2][6]) == num)
                {
                    // Choose mode uses the toggle prefab. Each item is named "GongFa,<id>".
                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>((this.canChooseGongFa ? this.gongFa : this.gongFaNoToggle), Vector3.zero, Quaternion.identity);
                    gameObject.name = "GongFa," + num2;
                    gameObject.transform.SetParent(this.gongFaHolder, false);
                    if (this.canChooseGongFa)
                    {
                        Toggle component = gameObject.GetComponent<Toggle>();
                        component.group = this.gongFaHolder.GetComponent<ToggleGroup>();
                        // An entry can be selected only when the main actor's level in it is at
                        // least 25.
                        component.interactable = (DateFile.instance.GetGongFaLevel(key, num2)[0] >= 25);
                    }
                    SetGongFaIcon component2 = gameObject.GetComponent<SetGongFaIcon>();
                    component2.SetGongFa(num2, this.acotrId);
                    // The equipped marker appears only when viewing the main actor.
                    component2.SetEquipIcon(this.acotrId == key && this.GongFaIsEquip(num2));
                }
            }
        }
    }
    /// <summary>
    /// Destroy is deferred, so childCount stays fixed and every child is reached.
    /// </summary>
    private void RemoveGongFa()
    {
        for (int i = 0; i < this.gongFaHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.gongFaHolder.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Looks through the main actor's table: group 0 at indices 0 to 3, and groups 1 to 4 at
    /// indices 0 to 8. Passing 0 returns true whenever any of those slots is empty.
    /// </summary>
    private bool GongFaIsEquip(int gongFaId)
    {
        int key = DateFile.instance.MianActorID();
        Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(key);
        for (int i = 0; i < 4; i++)
        {
            if (gongFaId == actorEquipGongFa[0][i])
            {
                return true;
            }
        }
        for (int i = 0; i < 9; i++)
        {
            if (gongFaId == actorEquipGongFa[1][i])
            {
                return true;
            }
            if (gongFaId == actorEquipGongFa[2][i])
            {
                return true;
            }
            if (gongFaId == actorEquipGongFa[3][i])
            {
                return true;
            }
            if (gongFaId == actorEquipGongFa[4][i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stores the chosen id. Only while the picker is open in choose mode, it then enables the
    /// equip button when the entry is not already equipped. For a slot other than 0, a multi-slot
    /// entry must also fit into slots that exist and are unlocked.
    /// </summary>
    public void UpdateGongFaInformation(int id)
    {
        this.equipGongFaId = id;
        if (this.closeGongFaViewButton.activeSelf)
        {
            bool flag = !this.GongFaIsEquip(id);
            if (flag && this.equipGongFaTyp != 0)
            {
                int num = 0;
                if (this.gongFaViewTyp > 100)
                {
                    Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(DateFile.instance.MianActorID());
                    for (int i = 0; i < 9; i++)
                    {
                        if (actorEquipGongFa[this.gongFaViewTyp - 100][i] > 0)
                        {
                            num++;
                        }
                    }
                }
                // Column 7 is the number of slots the entry spans.
                int num2 = int.Parse(DateFile.instance.gongFaDate[id][7]);
                if (num2 > 1)
                {
                    List<int[]> source = new List<int[]>
                    {
                        this.equipBase0,
                        this.equipBase1,
                        this.equipBase2,
                        this.equipBase3,
                        this.equipBase4
                    };
                    // Picks the base array of the group being chosen for, using GongFaBaseTyp
                    // minus 100.
                    int[] array = source.ToArray()[this.GongFaBaseTyp - 100];
                    // equipGongFaTyp is a 1-based slot, so width w covers indices equipGongFaTyp-1
                    // through equipGongFaTyp+w-2. Slot 8 with width 3 needs 10 > 9 and is
                    // rejected; slot 7 fits and then checks indices 7 and 8.
                    if (this.equipGongFaTyp + (num2 - 1) > array.Length)
                    {
                        flag = false;
                    }
                    else
                    {
                        for (int j = 1; j < num2; j++)
                        {
                            // Only -999 (locked) blocks the entry; slots holding another id or -id
                            // do not.
                            if (array[this.equipGongFaTyp - 1 + j] == -999)
                            {
                                flag = false;
                                break;
                            }
                        }
                    }
                }
            }
            this.equipGongFaViewButton.GetComponent<Button>().interactable = flag;
        }
    }

    /// <summary>
    /// Does the same as GetSkillLevel for gong-fa types, using fields 651 and 601+id and ageDate
    /// column num2+3.
    /// </summary>
    private void GetGongFaLevel(int key)
    {
        int num = DateFile.instance.MianActorID();
        this.experiencePText.text = ((key == DateFile.instance.MianActorID()) ? DateFile.instance.gongFaExperienceP.ToString() : DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false));
        // The floor of 2 and the age clamp work as in the skill panel.
        int num2 = Mathf.Max(int.Parse(DateFile.instance.GetActorDate(key, 651, false)), 2);
        int num3 = int.Parse(DateFile.instance.ageDate[Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(key, 11, false)), 0, 100)][num2 + 3]);
        this.actorGongFaDevelopText.text = ((num2 == 0) ? DateFile.instance.massageDate[7006][0] : string.Format("{0} {1}", DateFile.instance.massageDate[2002][2].Split(new char[]
        {
            '|'
        })[num2], (num3 > 0) ? DateFile.instance.SetColoer(20005, "+" + num3, false) : ((num3 == 0) ? DateFile.instance.SetColoer(20002, "+" + num3, false) : DateFile.instance.SetColoer(20010, "-" + Mathf.Abs(num3), false))));
        for (int i = 0; i < this.baseGongFa.Length; i++)
        {
            Transform transform = this.baseGongFa[i];
            int num4 = int.Parse(transform.gameObject.name.Split(new char[]
            {
                ','
            })[1]);
            int actorValue = int.Parse(DateFile.instance.GetActorDate(key, 601 + num4, true));
            string text = (key == num) ? DateFile.instance.GetFamilyGongFaLevel(key, num4, false).ToString() : (DateFile.instance.GetActorValue(key, 601 + num4, true) - actorValue).ToString();
            if (key != num)
            {
                int energy = 5;
                switch (DateFile.instance.GetActorGoodness(key))
                {
                    case 1:
                        energy = 3;
                        break;
                    case 2:
                        energy = 4;
                        break;
                    case 3:
                        energy = 6;
                        break;
                    case 4:
                        energy = 99;
                        break;
                }
                if (DateFile.instance.GetActorFavor(false, num, key, true, false) < energy)
                {
                    text = "???";
                }
                else
                {
                    text = "≈" + int.Parse(text) / 10 * 10;
                }
            }
            transform.Find("FamilyLevelText").GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + text;
            transform.Find("LevelText").GetComponent<Text>().text = DateFile.instance.SetColoer(20002 + Mathf.Clamp((actorValue - 20) / 10, 0, 8), DateFile.instance.massageDate[2002][0] + actorValue, false);
        }
        // For other actors the equip tab is hidden, and if it was on, the actor tab is selected
        // instead.
        if (key != num)
        {
            this.equipGongFasToggle.SetActive(false);
            if (this.equipGongFasToggle.GetComponent<Toggle>().isOn)
            {
                this.equipGongFasToggle.GetComponent<Toggle>().isOn = false;
                this.actorGongFasToggle.GetComponent<Toggle>().isOn = true;
            }
        }
        else
        {
            this.equipGongFasToggle.SetActive(true);
        }
    }
    /// <summary>
    /// Builds a linear 0.3 s move of gongFaView's anchor x to 0 after a 0.3 s delay, running on
    /// unscaled time. Auto-kill is off and the tween starts paused, so DOPlayForward and
    /// DOPlayBackwards can replay it; it must exist before ShowGongFaView or CloseGongFaView run.
    /// </summary>
    private void SetTweener()
    {
        Tweener tweener = this.gongFaView.DOAnchorPosX(0f, 0.3f, false).SetEase(Ease.Linear).SetUpdate(true).SetDelay(0.3f);
        tweener.SetAutoKill(false);
        tweener.Pause<Tweener>();
    }

    /// <summary>
    /// showCloseButton selects choose mode. That mode is refused during battle and while the
    /// start-battle window is open with enemyTeamId 4. It locks the group-type toggles until
    /// CloseGongFaView unlocks them.
    /// </summary>
    public void ShowGongFaView(bool showCloseButton)
    {
        if (showCloseButton && DateFile.instance.inToBattle)
        {
            return;
        }
        if (showCloseButton && StartBattle.instance.startBattleWindow.activeSelf && StartBattle.instance.enemyTeamId == 4)
        {
            return;
        }
        if (showCloseButton)
        {
            for (int i = 0; i < this.equipGongFaTypToggle.Length; i++)
            {
                this.equipGongFaTypToggle[i].interactable = false;
            }
        }
        this.UpdateGongFaView(showCloseButton);
        this.gongFaView.DOPlayForward();
    }

    /// <summary>
    /// Shows each type row where acotrId has a family level above 0. In choose mode rows are
    /// further limited by gongFaViewTyp: 100 keeps type 0, 101 keeps types 3 and up, 102 keeps type
    /// 1, and 103 and 104 keep type 2.
    /// </summary>
    private void UpdateGongFaView(bool showCloseButton)
    {
        int key = DateFile.instance.MianActorID();
        for (int i = 0; i < this.baseMianActorGongFa.Length; i++)
        {
            Transform transform = this.baseMianActorGongFa[i];
            int num = int.Parse(transform.gameObject.name.Split(new char[]
            {
                ','
            })[1]);
            int familyGongFaLevel = DateFile.instance.GetFamilyGongFaLevel(this.acotrId, num, true);
            bool flag = familyGongFaLevel > 0;
            if (flag && showCloseButton)
            {
                switch (this.gongFaViewTyp)
                {
                    case 100:
                        if (num != 0)
                        {
                            flag = false;
                        }
                        break;
                    case 101:
                        if (num < 3)
                        {
                            flag = false;
                        }
                        break;
                    case 102:
                        if (num != 1)
                        {
                            flag = false;
                        }
                        break;
                    case 103:
                        if (num != 2)
                        {
                            flag = false;
                        }
                        break;
                    case 104:
                        if (num != 2)
                        {
                            flag = false;
                        }
                        break;
                }
            }
            if (flag)
            {
                int actorValue = int.Parse(DateFile.instance.GetActorDate(this.acotrId, 601 + num, true));
                // Uses the same colour-step rule as the skill rows.
                int v = 20002 + Mathf.Clamp((actorValue - 20) / 10, 0, 8);
                GameObject gameObject = transform.Find("LevelText").gameObject;
                GameObject gameObject2 = transform.Find("FamilyLevelText").gameObject;
                gameObject.GetComponent<Text>().text = DateFile.instance.SetColoer(v, DateFile.instance.massageDate[2002][0] + actorValue, false);
                if (this.acotrId == key)
                {
                    gameObject2.SetActive(true);
                    gameObject2.GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + DateFile.instance.GetFamilyGongFaLevel(this.acotrId, num, false);
                }
                else
                {
                    gameObject2.SetActive(false);
                }
                transform.gameObject.SetActive(true);
                transform.Find("GongFaNumberText").GetComponent<Text>().text = familyGongFaLevel.ToString();
            }
            else
            {
                transform.gameObject.SetActive(false);
                // Hidden rows are also switched off, so no hidden tab stays selected.
                transform.GetComponent<Toggle>().isOn = false;
            }
        }
        this.closeGongFaViewButton.SetActive(showCloseButton);
        this.equipGongFaViewButton.SetActive(showCloseButton);
        this.removeGongFaViewButton.SetActive(showCloseButton);
        // The equip button starts disabled until UpdateGongFaInformation checks a chosen entry.
        this.equipGongFaViewButton.GetComponent<Button>().interactable = false;
        if (showCloseButton)
        {
            // Remove is enabled when the current slot holds an id. Group 100 indexes with
            // equipGongFaTyp directly; other groups subtract 1 because their slots are 1-based.
            this.removeGongFaViewButton.GetComponent<Button>().interactable = (DateFile.instance.GetActorEquipGongFa(key)[this.gongFaViewTyp - 100][this.equipGongFaTyp - ((this.gongFaViewTyp == 100) ? 0 : 1)] != 0);
            this.canChooseGongFa = true;
        }
        else
        {
            this.canChooseGongFa = false;
        }
        int typ = 0;
        // Every tab is switched off first, then the first active one is switched on. typ stays 0
        // if no tab is active.
        for (int j = 0; j < this.gongFaListHolder.childCount; j++)
        {
            this.gongFaListHolder.GetChild(j).GetComponent<Toggle>().isOn = false;
        }
        for (int k = 0; k < this.gongFaListHolder.childCount; k++)
        {
            GameObject gameObject3 = this.gongFaListHolder.GetChild(k).gameObject;
            if (gameObject3.gameObject.activeSelf)
            {
                typ = k;
                gameObject3.GetComponent<Toggle>().isOn = true;
                break;
            }
        }
        this.SetGongFa(typ);
    }
    /// <summary>
    /// Re-enables the group toggles, plays the tween backwards and hides the close button; the
    /// equip and remove buttons keep their current state.
    /// </summary>
    public void CloseGongFaView()
    {
        for (int i = 0; i < this.equipGongFaTypToggle.Length; i++)
        {
            this.equipGongFaTypToggle[i].interactable = true;
        }
        this.gongFaView.DOPlayBackwards();
        this.closeGongFaViewButton.SetActive(false);
    }
}
