/*
 * Drives the study screens of a home building: picking a skill or gongfa from lists, recording the
 * pick, and raising the current study target's level at a cost. When studySkillTyp is 0, a pick is
 * written into slot studyIndex of actorStudyDate for studyActorId and paid for from resource 6.
 * Otherwise the pick becomes the main actor's study target (studySkillId) or level-up target
 * (levelUPSkillId); a studySkillTyp of 17 selects the gongFaDate tables and any other value the
 * skillDate tables. UpdateSkillInformation or UpdateGongFaInformation must run before Study,
 * because they fill the studyTyp, chooseStudyId and chooseStudyValue fields that Study writes out.
 * StudySkillUp checks tier thresholds, experience and day time, spends them, and then redraws all
 * three study windows.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class HomeSystem : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the skill list for base skill group typ. Columns 1 to 9 of baseSkillDate[typ] hold
    /// candidate skill ids. A candidate gets an entry only if the main actor has it in actorSkills
    /// and SkillCanSet accepts it, so the list holds at most nine entries.
    /// </summary>
    public void SetSkill(int typ)
    {
        // Unity's Destroy takes effect at the end of the frame, so the old entries stay children
        // of skillHolder until then.
        RemoveSkill();
        this.skillBackImage.sprite = GetSprites.instance.bigSkillImage[typ];
        for (int i = 0; i < 9; i++)
        {
            // Column i + 1 is read because column 0 of a baseSkillDate row serves as a label and
            // column 98 as an icon index elsewhere in this method.
            int num = int.Parse(DateFile.instance.baseSkillDate[typ][i + 1]);
            if (DateFile.instance.actorSkills.ContainsKey(num) && this.SkillCanSet(num))
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(this.studySkill, Vector3.zero, Quaternion.identity);
                // Each entry's name carries the skill id after a comma. The same "prefix,id"
                // convention is split on ',' in SetChooseStudyWindow to recover ids.
                gameObject.name = "Skill," + num;
                gameObject.transform.SetParent(this.skillHolder, false);
                // Putting every entry in the holder's ToggleGroup keeps at most one entry selected
                // at a time.
                gameObject.GetComponent<Toggle>().group = this.skillHolder.GetComponent<ToggleGroup>();
                GameObject gameObject2 = gameObject.transform.Find("SkillIcon").gameObject;
                gameObject2.name = "SkillIcon," + num;
                gameObject2.GetComponent<Image>().sprite = GetSprites.instance.baseSkillIcon[int.Parse(DateFile.instance.baseSkillDate[typ][98])];
                gameObject.transform.Find("SkillNameText").GetComponent<Text>().text = DateFile.instance.skillDate[num][0];
                // Mode 0 shows the study value an actor slot would receive. Other modes show the
                // main actor's current level and F level instead.
                if (this.studySkillTyp == 0)
                {
                    // This uses the same formula as UpdateSkillInformation. For example, a
                    // column-4 value of 3 gives 9, which falls in the middle colour band because
                    // it is neither below 9 nor 12 or more.
                    int num2 = int.Parse(DateFile.instance.skillDate[num][4]) * 3;
                    Text component = gameObject.transform.Find("SkillStudyText").GetComponent<Text>();
                    component.gameObject.SetActive(true);
                    component.text = DateFile.instance.SetColoer((num2 < 9) ? 20003 : ((num2 < 12) ? 20005 : 20009), string.Format("{0}+{1}", DateFile.instance.baseSkillDate[int.Parse(DateFile.instance.skillDate[num][3])][0], num2), false);
                    // Adds a "+3" suffix to match the 3 that UpdateSkillInformation adds to
                    // chooseStudyValue once the skill level reaches 100.
                    if (DateFile.instance.GetSkillLevel(num) >= 100)
                    {
                        component.text += "+3";
                    }
                }
                else
                {
                    Text component2 = gameObject.transform.Find("SkillLevelText").GetComponent<Text>();
                    Text component3 = gameObject.transform.Find("SkillFLevelText").GetComponent<Text>();
                    component2.gameObject.SetActive(true);
                    component3.gameObject.SetActive(true);
                    component2.text = DateFile.instance.GetSkillLevel(num) + "%";
                    component3.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetSkillFLevel(num);
                }
            }
        }
    }
    /// <summary>
    /// Destroys every child of skillHolder, so each SetSkill call starts from an empty list.
    /// </summary>
    private void RemoveSkill()
    {
        for (int i = 0; i < this.skillHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.skillHolder.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Prepares a gongfa pick for Study. studyTyp 3 is the type tag that GongFaCanSet looks for in
    /// actor study slots.
    /// </summary>
    public void UpdateGongFaInformation(int id)
    {
        this.studyTyp = 3;
        this.chooseStudyId = id;
        // The value is column 62 times 3, plus 3 once the main actor's level reaches 100. For
        // example, a column value of 4 gives 12, or 15 if the gongfa is at level 100.
        this.chooseStudyValue = int.Parse(DateFile.instance.gongFaDate[this.chooseStudyId][62]) * 3;
        if (DateFile.instance.GetGongFaLevel(DateFile.instance.MianActorID(), id)[0] >= 100)
        {
            this.chooseStudyValue += 3;
        }
        // The confirm button is enabled only when the pick passes the same rule that filters the
        // list.
        this.setGongFaButton.interactable = this.GongFaCanSet(id);
    }
    /// <summary>
    /// In mode 0, rejects a gongfa already stored with type 3 in any slot from index 2 onward of
    /// the actor's study data. In other modes, a gongfa is accepted only while the main actor's
    /// level is below 100.
    /// </summary>
    private bool GongFaCanSet(int chooseId)
    {
        bool result = true;
        if (this.studySkillTyp == 0)
        {
            int num = 2;
            // The scan starts at slot 2 and does not stop at the first match, so slots 0 and 1 are
            // never checked.
            while (num < DateFile.instance.actorStudyDate[this.studyActorId].Count)
            {
                if (DateFile.instance.actorStudyDate[this.studyActorId][num][0] == 3 && DateFile.instance.actorStudyDate[this.studyActorId][num][1] == chooseId)
                {
                    result = false;
                }
                num++;
            }
        }
        else
        {
            result = (DateFile.instance.GetGongFaLevel(DateFile.instance.MianActorID(), chooseId)[0] < 100);
        }
        return result;
    }
    /// <summary>
    /// Skill counterpart of UpdateGongFaInformation. It uses type tag 2, reads column 4 of
    /// skillDate and applies the same ×3 and +3 rule.
    /// </summary>
    public void UpdateSkillInformation(int id)
    {
        this.studyTyp = 2;
        this.chooseStudyId = id;
        this.chooseStudyValue = int.Parse(DateFile.instance.skillDate[this.chooseStudyId][4]) * 3;
        if (DateFile.instance.GetSkillLevel(id) >= 100)
        {
            this.chooseStudyValue += 3;
        }
        this.setGongFaButton.interactable = this.SkillCanSet(id);
    }
    /// <summary>
    /// Same rule as GongFaCanSet but for skills: type tag 2 in mode 0, otherwise the skill level
    /// must be below 100.
    /// </summary>
    private bool SkillCanSet(int chooseId)
    {
        bool result = true;
        if (this.studySkillTyp == 0)
        {
            int num = 2;
            while (num < DateFile.instance.actorStudyDate[this.studyActorId].Count)
            {
                if (DateFile.instance.actorStudyDate[this.studyActorId][num][0] == 2 && DateFile.instance.actorStudyDate[this.studyActorId][num][1] == chooseId)
                {
                    result = false;
                }
                num++;
            }
        }
        else
        {
            result = (DateFile.instance.GetSkillLevel(chooseId) < 100);
        }
        return result;
    }
    /// <summary>
    /// In mode 0 the pick costs resources, so Study is not called here; a YesOrNoWindow with id 504
    /// is opened instead, using the two '|'-separated parts of message 7004 column 5. Other modes
    /// call Study directly.
    /// </summary>
    public void StartStudy()
    {
        if (this.studySkillTyp == 0)
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(504, DateFile.instance.massageDate[7004][5].Split(new char[]
            {
            '|'
            })[0], DateFile.instance.massageDate[7004][5].Split(new char[]
            {
            '|'
            })[1], true, true);
            return;
        }
        this.Study();
    }
    /// <summary>
    /// Applies the pick prepared by UpdateSkillInformation or UpdateGongFaInformation. Every branch
    /// ends by closing the choose window.
    /// </summary>
    public void Study()
    {
        if (this.studySkillTyp == 0)
        {
            // The slot is stored as a triple: index 0 is the type tag (2 for skill, 3 for gongfa),
            // index 1 is the id, and index 2 is the study value. The CanSet methods read back
            // indices 0 and 1.
            DateFile.instance.actorStudyDate[this.studyActorId][this.studyIndex][0] = this.studyTyp;
            DateFile.instance.actorStudyDate[this.studyActorId][this.studyIndex][1] = this.chooseStudyId;
            DateFile.instance.actorStudyDate[this.studyActorId][this.studyIndex][2] = this.chooseStudyValue;
            DateFile.instance.SetActorStudy(this.studyActorId, this.studyIndex);
            // buyStudyValue is incremented before StudyNeedPrestige is called for the deduction on
            // the next line.
            DateFile.instance.buyStudyValue++;
            UIDate.instance.ChangeResource(DateFile.instance.MianActorID(), 6, -this.StudyNeedPrestige(this.studyIndex), false);
            this.UpdateActorStudy(this.studyActorId, null);
            this.UpdateStudyValue();
        }
        else if (this.studyChooseTyp == 1)
        {
            this.levelUPSkillId = this.chooseStudyId;
            this.UpdateLevelUPSkillWindow();
        }
        else
        {
            this.studySkillId = this.chooseStudyId;
            this.UpdateStudySkillWindow();
            this.UpdateHomePlace(this.homeMapPartId, this.homeMapPlaceId, this.homeMapbuildingIndex);
            this.UpdateButtonText();
        }
        this.CloseSetStudyWindow();
    }
    /// <summary>
    /// Puts the three panels in their tab-0 positions instantly, without tweens, using the same
    /// coordinates as MoveStudyImage case 0. It then clears all three selections and redraws each
    /// window so none shows a stale target.
    /// </summary>
    private void SetStudySkillWindow()
    {
        this.studyWindowBack[0].localPosition = new Vector3(0f, 0f, 0f);
        this.studyWindowBack[1].localPosition = new Vector3(-600f, 0f, 0f);
        this.studyWindowBack[2].localPosition = new Vector3(-600f, 0f, 0f);
        this.studyWindowImage[1].localPosition = new Vector3(305f, 0f, 0f);
        this.studyWindowImage[2].localPosition = new Vector3(560f, 0f, 0f);
        this.studySkillId = 0;
        this.studyChooseTyp = 0;
        this.levelUPSkillId = 0;
        this.readBookId = 0;
        this.UpdateStudySkillWindow();
        this.UpdateLevelUPSkillWindow();
        this.UpdateReadBookWindow();
    }
    /// <summary>
    /// Switches tabs 0 to 2. The chosen panel slides to x 0 and the other panels slide to -600.
    /// Images 1 and 2 move left once their tab or a later tab is chosen. An index outside 0 to 2 is
    /// still stored in studyChooseTyp, but nothing moves.
    /// </summary>
    public void MoveStudyImage(int index)
    {
        this.studyChooseTyp = index;
        switch (index)
        {
            case 0:
                // SetUpdate(true) makes DOTween run these 0.2 s tweens independently of
                // Time.timeScale, so they still play while the game is paused.
                this.studyWindowBack[0].DOLocalMoveX(0f, 0.2f, false).SetUpdate(true);
                this.studyWindowBack[1].DOLocalMoveX(-600f, 0.2f, false).SetUpdate(true);
                this.studyWindowBack[2].DOLocalMoveX(-600f, 0.2f, false).SetUpdate(true);
                this.studyWindowImage[1].DOLocalMoveX(305f, 0.2f, false).SetUpdate(true);
                this.studyWindowImage[2].DOLocalMoveX(560f, 0.2f, false).SetUpdate(true);
                return;
            case 1:
                this.studyWindowBack[0].DOLocalMoveX(-600f, 0.2f, false).SetUpdate(true);
                this.studyWindowBack[1].DOLocalMoveX(0f, 0.2f, false).SetUpdate(true);
                this.studyWindowBack[2].DOLocalMoveX(-600f, 0.2f, false).SetUpdate(true);
                this.studyWindowImage[1].DOLocalMoveX(-295f, 0.2f, false).SetUpdate(true);
                this.studyWindowImage[2].DOLocalMoveX(560f, 0.2f, false).SetUpdate(true);
                return;
            case 2:
                this.studyWindowBack[0].DOLocalMoveX(-600f, 0.2f, false).SetUpdate(true);
                this.studyWindowBack[1].DOLocalMoveX(-600f, 0.2f, false).SetUpdate(true);
                this.studyWindowBack[2].DOLocalMoveX(0f, 0.2f, false).SetUpdate(true);
                this.studyWindowImage[1].DOLocalMoveX(-295f, 0.2f, false).SetUpdate(true);
                this.studyWindowImage[2].DOLocalMoveX(-40f, 0.2f, false).SetUpdate(true);
                return;
            default:
                return;
        }
    }
    /// <summary>
    /// Redraws the study-target panel from studySkillId and the building given by the three home
    /// map fields. With no target it shows zeros and disables the remove and level-up buttons.
    /// </summary>
    public void UpdateStudySkillWindow()
    {
        int id = DateFile.instance.MianActorID();
        int index = this.homeMapPartId;
        int num = this.homeMapPlaceId;
        int num2 = this.homeMapbuildingIndex;
        int[] array = DateFile.instance.homeBuildingsDate[index][num][num2];
        // Cost 0 and percent 100 are defaults. Both are replaced by GetMaxStudyNeedCost whenever a
        // target is set.
        int lower = 0;
        int num3 = 100;
        int gongFaExperienceP = DateFile.instance.gongFaExperienceP;
        this.levelUPNameText[1].text = DateFile.instance.massageDate[7007][1];
        // Every tier marker is hidden first, and only those in the target's tier group are shown
        // again below.
        for (int i = 0; i < this.gongFaLevelParts.Length; i++)
        {
            this.gongFaLevelParts[i].SetActive(false);
        }
        int num4 = this.studySkillId;
        if (num4 > 0)
        {
            this.removeGongFaButton.interactable = true;
            this.gongFaLevelUpButton.interactable = true;
            this.gongFaBaseBack.SetActive(true);
            int num5 = 0;
            int num6 = 0;
            int num7 = 0;
            int num8 = 0;
            int num9 = 0;
            int[] array2 = new int[2];
            // studySkillTyp 17 reads gongFaDate, gongfa levels and actor attribute 601 + type. Any
            // other value reads skillDate, skill levels and attribute 501 + type. The gongfa
            // branch renames the icon's parent, while the skill branch renames the icon itself.
            if (this.studySkillTyp == 17)
            {
                num8 = DateFile.instance.GetGongFaLevel(id, num4)[0];
                this.gongFaIcon.transform.parent.name = "GongFaIcon," + num4;
                this.gongFaIcon.tag = "GongFaIcon";
                this.gongFaIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[num4][98])];
                this.gongFaNameText.text = DateFile.instance.gongFaDate[num4][0];
                this.gongFaFLevelText.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetGongFaFLevel(id, num4, false);
                num5 = int.Parse(DateFile.instance.gongFaDate[num4][1]);
                num6 = int.Parse(DateFile.instance.GetActorDate(id, 601 + num5, true));
                // Required attribute = base (column 63) + factor (column 64) × level. For example,
                // base 20, factor 0.5 and level 40 give 20 + 20 = 40. Convert.ToInt32 rounds
                // halves to the even integer.
                num7 = int.Parse(DateFile.instance.gongFaDate[num4][63]) + Convert.ToInt32(float.Parse(DateFile.instance.gongFaDate[num4][64]) * (float)num8);
                this.gongFaTypText.text = DateFile.instance.baseSkillDate[num5 + 101][0];
                num9 = int.Parse(DateFile.instance.gongFaDate[num4][2]);
                array2 = this.GetMaxStudyNeedCost(num4, num8, index, num, num2, 66, 0);
                lower = array2[0];
                num3 = array2[1];
            }
            else
            {
                num8 = DateFile.instance.GetSkillLevel(num4);
                this.gongFaIcon.name = "GongFaIcon," + num4;
                this.gongFaIcon.tag = "StudySkillIcon";
                this.gongFaIcon.GetComponent<Image>().sprite = GetSprites.instance.baseSkillIcon[int.Parse(DateFile.instance.skillDate[num4][3])];
                this.gongFaNameText.text = DateFile.instance.skillDate[num4][0];
                this.gongFaFLevelText.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetSkillFLevel(num4);
                num5 = int.Parse(DateFile.instance.skillDate[num4][3]);
                num6 = int.Parse(DateFile.instance.GetActorDate(id, 501 + num5, true));
                // Same requirement formula for skills, using columns 5 and 6 of skillDate.
                num7 = int.Parse(DateFile.instance.skillDate[num4][5]) + Convert.ToInt32(float.Parse(DateFile.instance.skillDate[num4][6]) * (float)num8);
                this.gongFaTypText.text = DateFile.instance.baseSkillDate[num5][0];
                num9 = int.Parse(DateFile.instance.skillDate[num4][2]);
                array2 = this.GetMaxStudyNeedCost(num4, num8, index, num, num2, 66, 0);
                lower = array2[0];
                num3 = array2[1];
            }
            this.gongFaLevelBar.fillAmount = (float)num8 / 100f;
            bool flag = false;
            int[] array3 = new int[0];
            int[] array4 = new int[0];
            // Grade (column 2) selects the tier group: grades 1–3 use group 0, 4–5 group 1, 6–7
            // group 2, and 8–9 group 3. Any other grade leaves both arrays empty, so no markers
            // show and the bar stays green.
            switch (num9)
            {
                case 1:
                case 2:
                case 3:
                    array3 = DateFile.instance.GongFaPowerPart[0];
                    array4 = DateFile.instance.GongFaPowerPartIcon[0];
                    break;
                case 4:
                case 5:
                    array3 = DateFile.instance.GongFaPowerPart[1];
                    array4 = DateFile.instance.GongFaPowerPartIcon[1];
                    break;
                case 6:
                case 7:
                    array3 = DateFile.instance.GongFaPowerPart[2];
                    array4 = DateFile.instance.GongFaPowerPartIcon[2];
                    break;
                case 8:
                case 9:
                    array3 = DateFile.instance.GongFaPowerPart[3];
                    array4 = DateFile.instance.GongFaPowerPartIcon[3];
                    break;
            }
            // array4[j] is the marker index for threshold array3[j]. The flag is set if the level
            // has not passed some threshold in the group, for example level 20 against a threshold
            // of 25.
            for (int j = 0; j < array3.Length; j++)
            {
                this.gongFaLevelParts[array4[j]].SetActive(true);
                if (num8 <= array3[j])
                {
                    flag = true;
                }
            }
            // The bar turns dark red while any threshold is still ahead of the level and green
            // once all have been passed.
            this.gongFaLevelBar.GetComponent<Image>().color = (flag ? new Color(0.29411766f, 0.09803922f, 0.09803922f) : new Color(0.39215687f, 0.78431374f, 0f));
            this.gongFaLevelText.text = num8 + "%";
            this.needLevelText.text = string.Format("{0}{1}</color> / {2}", ActorMenu.instance.Color3(num6, num7), num6, num7);
            // Below level 100, shows "experience / cost (percent%)", coloured by whether
            // gongFaExperienceP covers the cost. At level 100, shows a cost of 0.
            this.gongFaNeedCostText.text = ((num8 < 100) ? DateFile.instance.SetColoer((gongFaExperienceP >= lower) ? 20004 : 20010, string.Format("{1} / {0}  {2}", lower, gongFaExperienceP, DateFile.instance.SetColoer(20002, "(" + num3 + "%)", false)), false) : DateFile.instance.SetColoer(20002, string.Format("{1} / {0}", 0, gongFaExperienceP), false));
            // Tutorial hook, active only while teachingOpening is 401 and no book is selected.
            // Window 7 is swapped for window 8, which is shown only while the gongfa level is
            // below 25.
            if (this.readBookId == 0 && DateFile.instance.teachingOpening == 401)
            {
                Teaching.instance.RemoveTeachingWindow(7);
                if (DateFile.instance.GetGongFaLevel(id, num4)[0] < 25)
                {
                    Teaching.instance.SetTeachingWindow(8);
                }
            }
        }
        else
        {
            this.removeGongFaButton.interactable = false;
            this.gongFaLevelUpButton.interactable = false;
            this.gongFaBaseBack.SetActive(false);
            this.gongFaTypText.text = DateFile.instance.massageDate[7006][0];
            this.gongFaLevelBar.fillAmount = 0f;
            this.gongFaLevelText.text = "0%";
            this.needLevelText.text = "0";
            this.gongFaNeedCostText.text = DateFile.instance.SetColoer(20002, string.Format("{1} / {0}", 0, gongFaExperienceP), false);
            if (this.readBookId == 0 && DateFile.instance.teachingOpening == 401)
            {
                Teaching.instance.RemoveTeachingWindow(8);
                Teaching.instance.SetTeachingWindow(7);
            }
        }
        // The day time is shown against skillUpUseTime, the time StudySkillUp will spend.
        int num10 = this.skillUpUseTime;
        this.actorLevelText.text = DateFile.instance.SetColoer((DateFile.instance.dayTime >= num10) ? 20005 : 20010, DateFile.instance.dayTime + " / " + num10, false);
        this.gongFaLevelBarText.text = this.gongFaLevelText.text;
        // Places the level marker along a 320-unit bar: fill 0 → x -160, fill 0.5 → x 0, fill 1 →
        // x 160.
        this.gongFaLevel.localPosition = new Vector3(320f * this.gongFaLevelBar.fillAmount - 160f, 25f, 0f);
    }
    /// <summary>
    /// Slides in the choose window with a mask fade, rebuilds its lists, then selects the gongfa or
    /// skill toggle according to studySkillTyp.
    /// </summary>
    public void SetStudySkill()
    {
        this.setStudyWindow.gameObject.SetActive(true);
        this.setStudyWindow.DOLocalMoveX(0f, 0.2f, false).SetUpdate(true).SetEase(Ease.OutBack);
        this.SetChooseStudyWindow();
        this.setStudyWindowMask.gameObject.SetActive(true);
        this.setStudyWindowMask.DOFade(0.9f, 0.3f).SetUpdate(true);
        this.gongFaStudyToggle.gameObject.SetActive(true);
        this.skillStudyToggle.gameObject.SetActive(true);
        // The two toggles are made active only while isOn is set and are hidden again afterwards,
        // so the user cannot switch between gongfa and skill lists.
        if (this.studySkillTyp == 17)
        {
            this.gongFaStudyToggle.isOn = true;
        }
        else
        {
            this.skillStudyToggle.isOn = true;
        }
        this.gongFaStudyToggle.gameObject.SetActive(false);
        this.skillStudyToggle.gameObject.SetActive(false);
    }
    /// <summary>
    /// Refreshes the category entries of the choose window and auto-selects the first visible list
    /// item. The confirm button starts disabled until UpdateSkillInformation or
    /// UpdateGongFaInformation re-enables it.
    /// </summary>
    private void SetChooseStudyWindow()
    {
        int num = DateFile.instance.MianActorID();
        this.setGongFaButton.interactable = false;
        if (this.studySkillTyp == 17)
        {
            for (int i = 0; i < this.baseMianActorGongFa.Length; i++)
            {
                Transform transform = this.baseMianActorGongFa[i];
                // The category type id is the part of the object name after the comma. A name
                // without a comma would throw here.
                int num2 = int.Parse(transform.gameObject.name.Split(new char[]
                {
                ','
                })[1]);
                int num3 = int.Parse(DateFile.instance.GetActorDate(num, 601 + num2, true));
                // Colour index = 20002 + clamp((value − 20) / 10, 0, 8), using integer division.
                // For example, 55 → 3 → 20005, 10 → 0 → 20002, and 200 → 8 → 20010.
                int num4 = 20002 + Mathf.Clamp((num3 - 20) / 10, 0, 8);
                GameObject gameObject = transform.Find("LevelText").gameObject;
                GameObject gameObject2 = transform.Find("FamilyLevelText").gameObject;
                GameObject gameObject3 = transform.Find("GongFaNumberText").gameObject;
                gameObject.GetComponent<Text>().text = DateFile.instance.SetColoer(num4, DateFile.instance.massageDate[2002][0] + num3, false);
                gameObject2.GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + DateFile.instance.GetFamilyGongFaLevel(num, num2, false);
                int familyGongFaLevel = DateFile.instance.GetFamilyGongFaLevel(num, num2, true);
                // Gongfa categories are shown only when the family level for that type is above 0.
                transform.gameObject.SetActive(familyGongFaLevel > 0);
                transform.gameObject.GetComponent<Toggle>().isOn = false;
                gameObject3.GetComponent<Text>().text = familyGongFaLevel.ToString();
            }
            // Every list toggle is cleared before the first active item is selected, so exactly
            // one item ends up selected if any item is visible.
            for (int j = 0; j < this.gongFaListHolder.childCount; j++)
            {
                this.gongFaListHolder.GetChild(j).GetComponent<Toggle>().isOn = false;
            }
            for (int k = 0; k < this.gongFaListHolder.childCount; k++)
            {
                GameObject gameObject4 = this.gongFaListHolder.GetChild(k).gameObject;
                if (gameObject4.activeSelf)
                {
                    gameObject4.GetComponent<Toggle>().isOn = true;
                    break;
                }
            }
            return;
        }
        for (int l = 0; l < this.baseMianActorSkill.Length; l++)
        {
            Transform transform2 = this.baseMianActorSkill[l];
            int num5 = int.Parse(transform2.gameObject.name.Split(new char[]
            {
            ','
            })[1]);
            int num6 = int.Parse(DateFile.instance.GetActorDate(num, 501 + num5, true));
            int num7 = 20002 + Mathf.Clamp((num6 - 20) / 10, 0, 8);
            GameObject gameObject5 = transform2.Find("LevelText").gameObject;
            GameObject gameObject6 = transform2.Find("FamilyLevelText").gameObject;
            GameObject gameObject7 = transform2.Find("GongFaNumberText").gameObject;
            gameObject5.GetComponent<Text>().text = DateFile.instance.SetColoer(num7, DateFile.instance.massageDate[2002][0] + num6, false);
            gameObject6.GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + DateFile.instance.GetFamilySkillLevel(num5, false);
            int familySkillLevel = DateFile.instance.GetFamilySkillLevel(num5, true);
            // In skill mode, only the category at index studySkillTyp − 1 is shown. For example,
            // studySkillTyp 3 shows entry 2.
            transform2.gameObject.SetActive(this.studySkillTyp - 1 == l);
            transform2.gameObject.GetComponent<Toggle>().isOn = false;
            gameObject7.GetComponent<Text>().text = familySkillLevel.ToString();
        }
        // Unlike the gongfa branch, the skill list is not cleared before the first active item is
        // switched on.
        for (int m = 0; m < this.skillListHolder.childCount; m++)
        {
            if (this.skillListHolder.GetChild(m).gameObject.activeSelf)
            {
                this.skillListHolder.GetChild(m).gameObject.GetComponent<Toggle>().isOn = true;
                break;
            }
        }
    }
    /// <summary>
    /// Clears the study target. UpdateStudySkillWindow then shows the empty state and disables the
    /// remove and level-up buttons.
    /// </summary>
    public void RemoveStudySkill()
    {
        this.studySkillId = 0;
        this.UpdateStudySkillWindow();
    }
    /// <summary>
    /// Raises the study target by one level step. Nothing is spent unless every check passes, and
    /// the checks run in order: target set, level below 100, no tier threshold hit, enough
    /// experience, enough day time. A failed check shows its message and stops.
    /// </summary>
    public void StudySkillUp()
    {
        int num = DateFile.instance.MianActorID();
        int[] array = DateFile.instance.homeBuildingsDate[this.homeMapPartId][this.homeMapPlaceId][this.homeMapbuildingIndex];
        int num2 = this.skillUpUseTime;
        int num3 = this.studySkillId;
        if (num3 <= 0)
        {
            return;
        }
        int gongFaExperienceP = DateFile.instance.gongFaExperienceP;
        if (this.studySkillTyp == 17)
        {
            int num4 = DateFile.instance.GetGongFaLevel(num, num3)[0];
            if (num4 >= 100)
            {
                return;
            }
            // Index 0 of GetMaxStudyNeedCost is the experience cost, called with the same
            // arguments that UpdateStudySkillWindow uses for display.
            int lower = this.GetMaxStudyNeedCost(num3, num4, this.homeMapPartId, this.homeMapPlaceId, this.homeMapbuildingIndex, 66, 0)[0];
            bool flag = false;
            int[] array2 = new int[0];
            int num5 = int.Parse(DateFile.instance.gongFaDate[num3][2]);
            switch (num5)
            {
                case 1:
                case 2:
                case 3:
                    array2 = DateFile.instance.GongFaPowerPart[0];
                    break;
                case 4:
                case 5:
                    array2 = DateFile.instance.GongFaPowerPart[1];
                    break;
                case 6:
                case 7:
                    array2 = DateFile.instance.GongFaPowerPart[2];
                    break;
                case 8:
                case 9:
                    array2 = DateFile.instance.GongFaPowerPart[3];
                    break;
            }
            // Unlike the display flag, this blocks only when the level equals a threshold exactly.
            // For example, with a threshold of 25, level 25 is blocked, while levels 24 and 26 may
            // continue.
            for (int i = 0; i < array2.Length; i++)
            {
                if (num4 == array2[i])
                {
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                // During tutorial 401, the window uses id 901 and closes tutorial window 8.
                // Otherwise it opens with id −1. Both use part 0 of messages 7008 columns 3 and 4.
                if (DateFile.instance.teachingOpening == 401)
                {
                    Teaching.instance.RemoveTeachingWindow(8);
                    YesOrNoWindow.instance.SetYesOrNoWindow(901, DateFile.instance.massageDate[7008][3].Split(new char[]
                    {
                    '|'
                    })[0], DateFile.instance.massageDate[7008][4].Split(new char[]
                    {
                    '|'
                    })[0], false, false);
                    return;
                }
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[7008][3].Split(new char[]
                {
                '|'
                })[0], DateFile.instance.massageDate[7008][4].Split(new char[]
                {
                '|'
                })[0], false, true);
                return;
            }
            if (gongFaExperienceP < lower)
            {
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[7006][2].Split(new char[]
                {
                '|'
                })[0], DateFile.instance.massageDate[7006][2].Split(new char[]
                {
                '|'
                })[1], false, true);
                return;
            }
            if (DateFile.instance.dayTime < num2)
            {
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[7006][4].Split(new char[]
                {
                '|'
                })[0], DateFile.instance.massageDate[7006][4].Split(new char[]
                {
                '|'
                })[1], false, true);
                return;
            }
            // Time and experience are deducted before the level change is applied.
            UIDate.instance.ChangeTime(false, num2);
            DateFile.instance.gongFaExperienceP -= lower;
            // Random.Range(0, 100) returns integers 0–99, so 20 of the 100 outcomes (0–19) give a
            // gain of 2 and the rest give 1.
            DateFile.instance.ChangeActorGongFa(num, num3, (UnityEngine.Random.Range(0, 100) < 20) ? 2 : 1, 0, 0, true);
            // Levels already at 100 return earlier, so this method can grant the score only on the
            // call that brings the level to 100 while the F level is 10 or more. For example,
            // grade 7 adds 700 to score 304.
            if (DateFile.instance.GetGongFaLevel(num, num3)[0] >= 100 && DateFile.instance.GetGongFaFLevel(num, num3, false) >= 10)
            {
                DateFile.instance.AddActorScore(304, int.Parse(DateFile.instance.gongFaDate[num3][2]) * 100);
            }
        }
        else
        {
            // Skill branch with the same checks, using skillDate, part 1 of messages 7008 columns
            // 3 and 4, and messages 7006 column 3 for the experience check. It has no tutorial
            // case, and its score goes to 204.
            int skillLevel = DateFile.instance.GetSkillLevel(num3);
            if (skillLevel >= 100)
            {
                return;
            }
            int lower2 = this.GetMaxStudyNeedCost(num3, skillLevel, this.homeMapPartId, this.homeMapPlaceId, this.homeMapbuildingIndex, 66, 0)[0];
            bool flag2 = false;
            int[] array3 = new int[0];
            int num6 = int.Parse(DateFile.instance.skillDate[num3][2]);
            switch (num6)
            {
                case 1:
                case 2:
                case 3:
                    array3 = DateFile.instance.GongFaPowerPart[0];
                    break;
                case 4:
                case 5:
                    array3 = DateFile.instance.GongFaPowerPart[1];
                    break;
                case 6:
                case 7:
                    array3 = DateFile.instance.GongFaPowerPart[2];
                    break;
                case 8:
                case 9:
                    array3 = DateFile.instance.GongFaPowerPart[3];
                    break;
            }
            for (int j = 0; j < array3.Length; j++)
            {
                if (skillLevel == array3[j])
                {
                    flag2 = true;
                    break;
                }
            }
            if (flag2)
            {
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[7008][3].Split(new char[]
                {
                '|'
                })[1], DateFile.instance.massageDate[7008][4].Split(new char[]
                {
                '|'
                })[1], false, true);
                return;
            }
            if (gongFaExperienceP < lower2)
            {
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[7006][3].Split(new char[]
                {
                '|'
                })[0], DateFile.instance.massageDate[7006][3].Split(new char[]
                {
                '|'
                })[1], false, true);
                return;
            }
            if (DateFile.instance.dayTime < num2)
            {
                YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[7006][4].Split(new char[]
                {
                '|'
                })[0], DateFile.instance.massageDate[7006][4].Split(new char[]
                {
                '|'
                })[1], false, true);
                return;
            }
            UIDate.instance.ChangeTime(false, num2);
            DateFile.instance.gongFaExperienceP -= lower2;
            DateFile.instance.ChangeMianSkill(num3, (UnityEngine.Random.Range(0, 100) < 20) ? 2 : 1, 0, true);
            if (DateFile.instance.GetSkillLevel(num3) >= 100 && DateFile.instance.GetSkillFLevel(num3) >= 10)
            {
                DateFile.instance.AddActorScore(204, int.Parse(DateFile.instance.skillDate[num3][2]) * 100);
            }
        }
        // All three windows are redrawn because the level, experience and day time they show may
        // have changed.
        this.UpdateStudySkillWindow();
        this.UpdateLevelUPSkillWindow();
        this.UpdateReadBookWindow();
    }
}
