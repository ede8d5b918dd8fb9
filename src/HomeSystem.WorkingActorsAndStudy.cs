/*
 * Runs the home-building worker screen and the study screen for the selected building, which is
 * identified by homeMapPartId, homeMapPlaceId and homeMapbuildingIndex. Worker assignments live in
 * the three-level DateFile.instance.actorsWorkingDate dictionary (part, place, building index to
 * actor id). ShowWorkingAcotrWindow and GetActor fill a sorted candidate list, SetWorkingActor
 * records the clicked candidate, and ChanageWorkingAcotr or RemoveWorkingActor write or delete the
 * entry and then call UpdateWorkingActor. GetBuildingLevelPct and GetFavorChange turn the worker's
 * stats into output figures. SetStudyWindow, SetStudy, SetSetStudyWindow and SetGongFa build the
 * study rows and the pickers from actorStudyDate and the main actor's gongfa table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;
using Button = UnityEngine.UI.Button;
using DG.Tweening;

public partial class HomeSystem : MonoBehaviour
{
    public int GetBuildingLevelPct(int partId, int placeId, int buildingIndex)
    {
        int[] building = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
        int requiredSkillType = int.Parse(DateFile.instance.basehomePlaceDate[building[0]][33]);
        int actorId = DateFile.instance.actorsWorkingDate[partId][placeId][buildingIndex];
        int actorHealth = int.Parse(DateFile.instance.GetActorDate(actorId, 4, false));
        int actorPct = 40 + DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), actorId, true, false) * 10;
        // The tiers are tested from the low end and then from the high end, so a value of 41..59
        // falls through every branch and adds nothing.
        if (actorHealth <= 0)
            actorPct -= 30;
        else if (actorHealth <= 20)
            actorPct -= 20;
        else if (actorHealth <= 40)
            actorPct -= 10;
        else if (actorHealth >= 100)
            actorPct += 30;
        else if (actorHealth >= 80)
            actorPct += 20;
        else if (actorHealth >= 60)
            actorPct += 10;

        // A requiredSkillType of 0 or less means the building needs no skill, so the worker adds
        // no skill value.
        int workerSkill = requiredSkillType > 0 ? int.Parse(DateFile.instance.GetActorDate(actorId, requiredSkillType, true)) : 0;
        if (requiredSkillType == 18)
            workerSkill += 100;
        int neighborSkills = 0;
        // Neighbours within range 1 count only when the slot holds a building, that building has a
        // worker, and its column 62 is nonzero. Each one adds its own worker's value in the same
        // skill as this building.
        foreach (int i in GetBuildingNeighbor(partId, placeId, buildingIndex, 1))
        {
            if (DateFile.instance.homeBuildingsDate[partId][placeId].ContainsKey(i) && 
                DateFile.instance.actorsWorkingDate[partId][placeId].ContainsKey(i) &&
                int.Parse(DateFile.instance.basehomePlaceDate[DateFile.instance.homeBuildingsDate[partId][placeId][i][0]][62]) != 0)
            {
                int neighbourSkill = requiredSkillType > 0 ? int.Parse(
                    DateFile.instance.GetActorDate(
                        DateFile.instance.actorsWorkingDate[partId][placeId][i],
                        requiredSkillType, true)) : 0;
                if (requiredSkillType == 18)
                    neighbourSkill += 100;
                neighborSkills += neighbourSkill;
            }
        }
        // Mathf.Max keeps a very low actorPct (for example 40-30 with no favor) from making the
        // skill total negative.
        workerSkill = (workerSkill + neighborSkills) * Mathf.Max(actorPct, 0) / 100;
        // The required value rises by one for each building level above 1. The floor of 1 prevents
        // a division by zero on the next line.
        int reuiredWorkingSkill = Mathf.Max(int.Parse(DateFile.instance.basehomePlaceDate[building[0]][51])
            + (building[1] - 1), 1);
        int buildingLevelPct = Mathf.Clamp((workerSkill * 100 / reuiredWorkingSkill), 50, 200);
        
        return buildingLevelPct;
    }

    /// <summary>
    /// Opens the worker picker for the selected building. When the building has a required skill,
    /// candidates are sorted by that skill, highest first. Otherwise, when column 62 is positive,
    /// GetActor(3, true) sorts by column 3, lowest first.
    /// </summary>
    public void ShowWorkingAcotrWindow()
    {
        int partId = homeMapPartId;
        int placeId = homeMapPlaceId;
        int buildingIndex = homeMapbuildingIndex;
        int[] building = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
        int needSkillTyp = int.Parse(DateFile.instance.basehomePlaceDate[building[0]][33]);
        if (needSkillTyp > 0)
        {
            GetActor(needSkillTyp);
        }
        else if (float.Parse(DateFile.instance.basehomePlaceDate[building[0]][62]) > 0)
        {
            GetActor(3, true);
        }
        

        actorListWindow.SetActive(true);
        // SetUpdate(true) lets the slide run even while Time.timeScale is 0. The window slides in
        // from its off-screen x of 1800, the position CloseActorWindow sends it to.
        actorListWindow.GetComponent<RectTransform>().DOLocalMoveX(0, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        Component[] comps = actorListWindow.GetComponentsInChildren<Component>();
        foreach (Component comp in comps)
        {
            // Every Graphic is snapped to alpha 0 and then faded to 1 over the same 0.2 s as the
            // slide.
            if (comp is Graphic)
            {
                (comp as Graphic).CrossFadeAlpha(0, 0, true);
                (comp as Graphic).CrossFadeAlpha(1, 0.2f, true);
            }
        }

        bool isWorkingAcotr = false;
        if (DateFile.instance.actorsWorkingDate.ContainsKey(partId) && DateFile.instance.actorsWorkingDate[partId].ContainsKey(placeId) && DateFile.instance.actorsWorkingDate[partId][placeId].ContainsKey(buildingIndex))
            isWorkingAcotr = true;
        // The change button stays disabled until SetWorkingActor accepts a candidate. The remove
        // button is enabled only when all three dictionary levels hold an entry for this building.
        canChanageActorButton.interactable = false;
        removeActorButton.interactable = isWorkingAcotr;
    }

    /// <summary>
    /// Does nothing when the window is already hidden. The object is deactivated only after the
    /// slide finishes, so the fade stays visible.
    /// </summary>
    public void CloseActorWindow()
    {
        if (actorListWindow.activeInHierarchy)
        {
            actorListWindow.GetComponent<RectTransform>().DOLocalMoveX(1800, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(()=>
            {
                actorListWindow.SetActive(false);
            });
            Component[] comps = actorListWindow.GetComponentsInChildren<Component>();
            foreach (Component comp in comps)
            {
                if (comp is Graphic)
                {
                    (comp as Graphic).CrossFadeAlpha(0, 0.2f, true);
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the candidate rows. Members returned by GetGangActor(16, 9) are ranked by their
    /// _skillTyp value, descending normally and ascending when favorChange is true. newActorList
    /// keeps every ranked id, including ones that get no row.
    /// </summary>
    void GetActor(int _skillTyp, bool favorChange = false)
    {
        RemoveActor();
        newActorList = new List<int>();
        
        Dictionary<int, int> workingActorSortDict = new Dictionary<int, int>();
        List<int> playerGangActor = new List<int>(DateFile.instance.GetGangActor(16, 9));
        foreach (var item in playerGangActor)
        {
            // Dictionary.Add throws if GetGangActor returns the same id twice.
            workingActorSortDict.Add(item, int.Parse(DateFile.instance.GetActorDate(item, _skillTyp, true)));
        }
        
        List<KeyValuePair<int, int>> resultWorkingActorSortList = new List<KeyValuePair<int, int>>(workingActorSortDict);
        resultWorkingActorSortList.Sort((KeyValuePair<int, int> s1, KeyValuePair<int, int> s2) =>
        {
            if (favorChange)
                return s1.Value.CompareTo(s2.Value);
            else
                return s2.Value.CompareTo(s1.Value);
        });
        foreach (KeyValuePair<int, int> valuePair in resultWorkingActorSortList)
        {
            newActorList.Add(valuePair.Key);
        }

        for (int i = 0; i < newActorList.Count; i++)
        {
            int resultKey = newActorList[i];

            // Rows are skipped for actors in GetFamily(true, true) and for actors whose column 11
            // is 14 or less. SetStudyWindow uses the same threshold on the main actor.
            if (!DateFile.instance.GetFamily(true, true).Contains(resultKey) && int.Parse(DateFile.instance.GetActorDate(resultKey, 11, false)) > 14)
            {
                GameObject newActor = Instantiate(listActor, Vector3.zero, Quaternion.identity);
                // The row name carries the actor id after a comma, so the id can be recovered from
                // the object name.
                newActor.name = "Actor," + resultKey;
                newActor.transform.SetParent(listActorsHolder, false);
                // Putting every row in the holder's ToggleGroup means only one candidate is
                // selected at a time.
                newActor.GetComponent<Toggle>().group = listActorsHolder.GetComponent<ToggleGroup>();
                newActor.GetComponent<SetWorkActorIcon>().SetActor(resultKey, _skillTyp, favorChange);
            }
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount does not shrink during the loop
    /// and every child is removed.
    /// </summary>
    void RemoveActor()
    {
        for (int i = 0; i < listActorsHolder.childCount; i++)
        {
            Destroy(listActorsHolder.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Records the clicked candidate in workingActorId. Confirming is allowed only when
    /// ActorIsWorking returns null for that actor.
    /// </summary>
    public void SetWorkingActor(int key)
    {
        workingActorId = key;
        bool acitve = true;
        if(DateFile.instance.ActorIsWorking(key) != null)
        {
            acitve = false;
        }
        canChanageActorButton.interactable = acitve;
    }


    /// <summary>
    /// Writes workingActorId into actorsWorkingDate for the selected building. It creates whichever
    /// outer dictionary levels are missing, or replaces an existing worker, and then refreshes the
    /// building and closes the picker.
    /// </summary>
    public void ChanageWorkingAcotr()
    {
        int partId = homeMapPartId;
        int placeId = homeMapPlaceId;
        int buildingIndex = homeMapbuildingIndex;
        if (!DateFile.instance.actorsWorkingDate.ContainsKey(partId))
        {
            Dictionary<int, Dictionary<int, int>> d1 = new Dictionary<int, Dictionary<int, int>> {
                {
                    placeId,
                    new Dictionary<int, int> {
                        { buildingIndex, workingActorId }
                    }
                }
            };
            DateFile.instance.actorsWorkingDate.Add(partId, d1);
        }
        else if (!DateFile.instance.actorsWorkingDate[partId].ContainsKey(placeId))
        {
            Dictionary<int, int> d1 = new Dictionary<int, int> {
                        { buildingIndex, workingActorId }
                };
            DateFile.instance.actorsWorkingDate[partId].Add(placeId, d1);
        }
        else if (!DateFile.instance.actorsWorkingDate[partId][placeId].ContainsKey(buildingIndex))
        {
            DateFile.instance.actorsWorkingDate[partId][placeId].Add(buildingIndex, workingActorId);
        }
        else
        {
            DateFile.instance.actorsWorkingDate[partId][placeId][buildingIndex] = workingActorId;
        }
        UpdateWorkingActor(partId, placeId, buildingIndex);
        CloseActorWindow();
    }
    /// <summary>
    /// Removes the worker from the building currently selected on the home map.
    /// </summary>
    public void RemoveWorkingActor(bool updateWindow = true)
    {
        RemoveWorkingActor(homeMapPartId, homeMapPlaceId, homeMapbuildingIndex, updateWindow);
    }
    /// <summary>
    /// Removes the worker entry if one exists. If there is no entry, nothing happens, including the
    /// UI refresh.
    /// </summary>
    public void RemoveWorkingActor(int partId, int placeId, int buildingIndex, bool updateWindow = true)
    {
        if (DateFile.instance.actorsWorkingDate.ContainsKey(partId) && DateFile.instance.actorsWorkingDate[partId].ContainsKey(placeId) && DateFile.instance.actorsWorkingDate[partId][placeId].ContainsKey(buildingIndex))
        {
            DateFile.instance.actorsWorkingDate[partId][placeId].Remove(buildingIndex);
            // Emptied place and part dictionaries are pruned, so the three-level ContainsKey
            // checks elsewhere read "no worker" correctly.
            if (DateFile.instance.actorsWorkingDate[partId][placeId].Count <= 0)
            {
                DateFile.instance.actorsWorkingDate[partId].Remove(placeId);
                if (DateFile.instance.actorsWorkingDate[partId].Count <= 0)
                {
                    DateFile.instance.actorsWorkingDate.Remove(partId);
                }
            }
            // With updateWindow set to false, callers can clear a slot without refreshing the
            // building or closing the picker.
            if(updateWindow)
            {
                UpdateWorkingActor(partId, placeId, buildingIndex);
                CloseActorWindow();
            }
            
        }
    }

    /// <summary>
    /// Returns the favor gained from working a building. The base moral value is 30 when both
    /// goodness values match and 10 when one side is 1 or 2 while the other is 3 or 4. Any other
    /// pairing gives 20. The health tiers are the same ones used in GetBuildingLevelPct.
    /// </summary>
    public int GetFavorChange(int actorId, int buildingId, int buildingLevel)
    {
        int mainActorId = DateFile.instance.MianActorID();
        int mainActorGoodness = DateFile.instance.GetActorGoodness(mainActorId);
        int actorGoodness = DateFile.instance.GetActorGoodness(actorId);
        int actorMoralPct = 20;
        if (mainActorGoodness == actorGoodness)
        {
            actorMoralPct = 30;
        }
        else if (((actorGoodness == 1 || actorGoodness == 2) && (mainActorGoodness == 3 || mainActorGoodness == 4))
            || ((mainActorGoodness == 1 || mainActorGoodness == 2) && (actorGoodness == 3 || actorGoodness == 4)))
        {
            actorMoralPct = 10;
        }
        int actorHealth = int.Parse(DateFile.instance.GetActorDate(actorId, 4, false));
        if (actorHealth <= 0)
        {
            actorMoralPct -= 30;
        }
        else if (actorHealth <= 20)
        {
            actorMoralPct -= 20;
        }
        else if (actorHealth <= 40)
        {
            actorMoralPct -= 10;
        }
        else if (actorHealth >= 100)
        {
            actorMoralPct += 30;
        }
        else if (actorHealth >= 80)
        {
            actorMoralPct += 20;
        }
        else if (actorHealth >= 60)
        {
            actorMoralPct += 10;
        }
        // Example: column 62 of 5 at level 4, with matching goodness (30) and actorHealth 70
        // (+10), gives 200 + 5*4*80/100 = 216. Multiplication runs left to right before the
        // integer division.
        int favorChange = 200 + int.Parse(DateFile.instance.basehomePlaceDate[buildingId][62]) * buildingLevel * (40+ actorMoralPct) / 100;
        // At a favor of 30000 or more the gain drops to 20 percent, so 216 becomes 43.
        if (DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), actorId, false, true) >= 30000)
        {
            favorChange = favorChange * 20 / 100;
        }
        return favorChange;
    }

    /// <summary>
    /// Fills the study screen for the main actor: portrait, texts, health and age bars, then one
    /// row for each family member other than the main actor.
    /// </summary>
    void SetStudyWindow()
    {
        int mainActorId = DateFile.instance.MianActorID();
        int age = DateFile.instance.MianAge();
        mianActorFace.SetActorFace(mainActorId, false);
        actorGenerationText.text = DateFile.instance.generationDate[int.Parse(DateFile.instance.GetActorDate(mainActorId, 1, false))][0];
        actorNameText.text = DateFile.instance.GetActorName(0, false, false);
        genderText.text = DateFile.instance.massageDate[7][0].Split('|')[int.Parse(DateFile.instance.GetActorDate(mainActorId, 14, false))];
        // Charm text uses option 0 of message 25/5 when column 11 is 14 or less. It uses option 1
        // when column 8 is 1 and column 305 is 0. Otherwise it uses the row for the value in
        // column 14, indexed by column 15 divided by 100 and clamped to 0..9, so 450 gives 4 and
        // 1200 gives 9.
        charmText.text = int.Parse(DateFile.instance.GetActorDate(mainActorId, 11, false)) <= 14 ? DateFile.instance.massageDate[25][5].Split('|')[0] : (int.Parse(DateFile.instance.GetActorDate(mainActorId, 8, false)) == 1 && int.Parse(DateFile.instance.GetActorDate(mainActorId, 305, false)) == 0) ? DateFile.instance.massageDate[25][5].Split('|')[1] : DateFile.instance.massageDate[25][int.Parse(DateFile.instance.GetActorDate(mainActorId, 14, false)) - 1].Split('|')[Mathf.Clamp(int.Parse(DateFile.instance.GetActorDate(mainActorId, 15, true)) / 100, 0, 9)];
        int m = ActorMenu.instance.MaxHealth(mainActorId);
        int n = ActorMenu.instance.Health(mainActorId);
        healthText.text = string.Format("{0}{1}</color> / {2}", ActorMenu.instance.Color3(n, m), n, m);
        // The ratio is clamped, so a current value above the maximum still shows a full bar.
        healthBar.fillAmount = Mathf.Clamp((float)n / (float)m, 0f, 1f);
        for (int k = 0; k < studyWindowName.Length; k++)
        {
            studyWindowName[k].text = DateFile.instance.massageDate[7003][2].Split('|')[k];
        }
        UpdateStudyValue();
        mianActorAgeText[0].text = age.ToString();
        mianActorAgeText[1].text = age + DateFile.instance.massageDate[7004][2];
        // Age is read as a fraction of 100. The marker x is 1328 times the fill, so age 25 gives
        // 0.25 and an x of 332.
        ageLevelBar.fillAmount = (float)age / 100f;
        ageLevelBack.localPosition = new Vector3(1328 * ageLevelBar.fillAmount, 25, 0);
        RemoveStudyActor();

        List<int> familyActorList = new List<int>(DateFile.instance.GetFamily(false, true));
        for (int i = 0; i < familyActorList.Count; i++)
        {
            int resultKey = familyActorList[i];
            if (resultKey != mainActorId)
            {
                GameObject newActor = Instantiate(studyActor, Vector3.zero, Quaternion.identity);
                newActor.name = "StudyActor," + resultKey;
                newActor.transform.SetParent(studyActorHolder, false);
                newActor.transform.Find("ActorNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(resultKey, false, false);
                newActor.transform.Find("GenderText").GetComponent<Text>().text = DateFile.instance.massageDate[7][0].Split('|')[int.Parse(DateFile.instance.GetActorDate(resultKey, 14, false))];
                newActor.transform.Find("AgeText").GetComponent<Text>().text = DateFile.instance.ShowActorAge(resultKey);
                // Appending the actor id to the two button names lets the id be read back from the
                // button name.
                newActor.transform.Find("SkillMassageButton,0").name = "SkillMassageButton,0," + resultKey;
                newActor.transform.Find("GongFaMassageButton,1").name = "GongFaMassageButton,1," + resultKey;
                UpdateActorStudy(resultKey, newActor);
            }
        }
    }

    /// <summary>
    /// Shows the prestige for the selected building's level between the two halves of message
    /// 7004/0.
    /// </summary>
    void UpdateStudyValue()
    {
        int[] building = DateFile.instance.homeBuildingsDate[homeMapPartId][homeMapPlaceId][homeMapbuildingIndex];
        studyVauleText.text = string.Format("{0}{1}{2}", DateFile.instance.massageDate[7004][0].Split('|')[0], StudyGetPrestige(building[1]), DateFile.instance.massageDate[7004][0].Split('|')[1]);
    }
    /// <summary>
    /// Prestige is column 64 of place 1005, times the building level, scaled by the main actor's
    /// fame as a percent bonus. Example: 10*3*(100+50)/100 = 45.
    /// </summary>
    public int StudyGetPrestige(int buildinLevel)
    {
        int prestige = int.Parse(DateFile.instance.basehomePlaceDate[1005][64]) * buildinLevel *
            (100 + DateFile.instance.GetActorFame(DateFile.instance.MianActorID())) / 100;
        return prestige;
    }
    /// <summary>
    /// The cost is buyStudyValue times 200, so a buyStudyValue of 3 costs 600.
    /// </summary>
    public int StudyNeedPrestige(int index)
    {
        return DateFile.instance.buyStudyValue * 200;
    }


    /// <summary>
    /// Redraws one family member's study slots. The row is found by its "StudyActor,&lt;id&gt;"
    /// name unless a row is passed in. Each slot i must have a child named "StudySkill,i", and
    /// actorStudyDate must hold an entry for key.
    /// </summary>
    void UpdateActorStudy(int key, GameObject go_listActor = null)
    {
        GameObject thisActor = go_listActor ?? studyActorHolder.Find("StudyActor," + key).gameObject;
        thisActor.transform.Find("ActorFaceHolder").Find("FaceMask").Find("MianActorFace").GetComponent<ActorFace>().SetActorFace(key, false);
        for (int i = 0; i < DateFile.instance.actorStudyDate[key].Count; i++)
        {
            int studyTyp = DateFile.instance.actorStudyDate[key][i][0];
            int studyId = DateFile.instance.actorStudyDate[key][i][1];
            int studyLevel = DateFile.instance.actorStudyDate[key][i][2];
            int studyVaule = 0;
            // Each slot stores a type, an id and a level. Type 1 uses the id itself as the value,
            // type 2 uses column 3 of skillDate, and type 3 uses column 61 of gongFaDate.
            switch (studyTyp)
            {
                case (1):
                    studyVaule = studyId;
                    break;
                case (2):
                    studyVaule = int.Parse(DateFile.instance.skillDate[studyId][3]);
                    break;
                case (3):
                    studyVaule = int.Parse(DateFile.instance.gongFaDate[studyId][61]);
                    break;
            }
            Transform studySkill = thisActor.transform.Find("StudySkill," + i);
            Image studySkillIcon = studySkill.Find("StudySkillIcon," + i).GetComponent<Image>();
            if (studyTyp == 1)
            {
                // Values above 100 take their icon from gongFaSprites and lower values from
                // baseSkillIcon, both indexed by column 98 of baseSkillDate. An empty slot shows
                // gongFaSprites[3].
                if (studyVaule > 100)
                {
                    studySkillIcon.sprite = studyLevel > 0 ? GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.baseSkillDate[studyVaule][98])] : GetSprites.instance.gongFaSprites[3];
                }
                else
                {
                    studySkillIcon.sprite = studyLevel > 0 ? GetSprites.instance.baseSkillIcon[int.Parse(DateFile.instance.baseSkillDate[studyVaule][98])] : GetSprites.instance.gongFaSprites[3];
                }
            }
            else
            {
                if (studyVaule > 100)
                {
                    studySkillIcon.sprite = DateFile.instance.actorStudyDate[key][i][1] > 0 ? GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.baseSkillDate[studyVaule][98])] : GetSprites.instance.gongFaSprites[3];
                }
                else
                {
                    studySkillIcon.sprite = DateFile.instance.actorStudyDate[key][i][1] > 0 ? GetSprites.instance.baseSkillIcon[int.Parse(DateFile.instance.baseSkillDate[studyVaule][98])] : GetSprites.instance.gongFaSprites[3];
                }
                // For slot types other than 1, slot i is shown from main-actor age i*10, so slot 2
                // appears at 20, or earlier once it holds an id.
                studySkillIcon.gameObject.SetActive(DateFile.instance.MianAge() >= i * 10 || DateFile.instance.actorStudyDate[key][i][1] > 0);
            }
            // Level 12 and above uses color 20009, 9 to 11 uses 20005, and anything lower uses
            // 20003. A level of 0 shows "0" in color 10001 instead.
            int num7 = studyLevel >= 12 ? 20009 : studyLevel >= 9 ? 20005 : 20003;
            studySkill.Find("StudyEffectText").GetComponent<Text>().text = studyLevel > 0 ? DateFile.instance.SetColoer(num7, $"{DateFile.instance.baseSkillDate[studyVaule][0]}+{studyLevel}", false) : DateFile.instance.SetColoer(10001, "0", false);
        }
    }


    void RemoveStudyActor()
    {
        for (int i = 0; i < studyActorHolder.childCount; i++)
        {
            Destroy(studyActorHolder.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Stores the member and slot and then opens the picker. It returns early, leaving the window
    /// closed, when the slot already holds an id or the main actor's resource 6 is below
    /// StudyNeedPrestige.
    /// </summary>
    public void SetStudy(int key, int index)
    {
        studyActorId = key;
        studyIndex = index;
        if (DateFile.instance.actorStudyDate[key][index][1] > 0 || ActorMenu.instance.ActorResource(DateFile.instance.MianActorID())[6] < StudyNeedPrestige(index))
        {
            return;
        }
        setStudyWindow.gameObject.SetActive(true);
        setStudyWindow.DOLocalMoveX(0, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        SetSetStudyWindow();
        setStudyWindowMask.gameObject.SetActive(true);
        setStudyWindowMask.DOFade(0.9f, 0.3f).SetUpdate(true);

        gongFaStudyToggle.gameObject.SetActive(true);
        skillStudyToggle.gameObject.SetActive(true);
        skillStudyToggle.isOn = true;
    }

    /// <summary>
    /// Slides the picker off to x 2000 and fades the mask out. Each object is deactivated once its
    /// own tween completes.
    /// </summary>
    public void CloseSetStudyWindow()
    {
        setStudyWindow.DOLocalMoveX(2000, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(() =>
        {
            setStudyWindow.gameObject.SetActive(false);
        });
        setStudyWindowMask.DOFade(0, 0.3f).SetUpdate(true).OnComplete(() =>
        {
            setStudyWindowMask.gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// Refreshes the gongfa and skill type buttons. Each button's type is the number after the
    /// first comma in its name, so "Btn,3" gives 3. The level is read from column 601 or 501 plus
    /// that type.
    /// </summary>
    public void SetSetStudyWindow()
    {
        int mainActorId = DateFile.instance.MianActorID();
        setGongFaButton.interactable = false;
        for (int i = 0; i < baseMianActorGongFa.Length; i++)
        {
            Transform thisGongFaButton = baseMianActorGongFa[i];
            int studyType = int.Parse(thisGongFaButton.gameObject.name.Split(',')[1]);
            int actorGongFaLevel = int.Parse(DateFile.instance.GetActorDate(mainActorId, 601 + studyType, true));
            // Color id is 20002 plus (level-20)/10 clamped to 0..8. Level 55 gives 20005, level
            // 120 is capped at 20010, and level 15 gives 20002 because C# integer division
            // truncates -0.5 toward zero.
            int levelId = 20002 + Mathf.Clamp((actorGongFaLevel - 20) / 10, 0, 8);

            GameObject levelText = thisGongFaButton.Find("LevelText").gameObject;
            GameObject flevelText = thisGongFaButton.Find("FamilyLevelText").gameObject;
            GameObject numberText = thisGongFaButton.Find("GongFaNumberText").gameObject;

            levelText.GetComponent<Text>().text = DateFile.instance.SetColoer(levelId, DateFile.instance.massageDate[2002][0] + actorGongFaLevel, false);
            flevelText.GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + DateFile.instance.GetFamilyGongFaLevel(mainActorId, studyType, false);
            int i_gongFaNumber = DateFile.instance.GetFamilyGongFaLevel(mainActorId, studyType, true);
            numberText.GetComponent<Text>().text = i_gongFaNumber.ToString();
            // A type is hidden when GetFamilyGongFaLevel with true returns 0.
            thisGongFaButton.gameObject.SetActive(i_gongFaNumber > 0);
            thisGongFaButton.gameObject.GetComponent<Toggle>().isOn = false;
        }

        // Every list toggle is switched off first, and then the first active one is switched on,
        // so the selection lands on a visible type.
        for (int i = 0; i < gongFaListHolder.childCount; i++)
        {
            gongFaListHolder.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        for (int i = 0; i < gongFaListHolder.childCount; i++)
        {
            GameObject thisGongFaButton = gongFaListHolder.GetChild(i).gameObject;
            if (thisGongFaButton.activeSelf)
            {
                thisGongFaButton.GetComponent<Toggle>().isOn = true;
                break;
            }
        }

        for (int i = 0; i < baseMianActorSkill.Length; i++)
        {
            Transform thisSkillButton = baseMianActorSkill[i];
            int studyType = int.Parse(thisSkillButton.gameObject.name.Split(',')[1]);
            int actorSkillLevel = int.Parse(DateFile.instance.GetActorDate(mainActorId, 501 + studyType, true));
            int levelId = 20002 + Mathf.Clamp((actorSkillLevel - 20) / 10, 0, 8);

            GameObject levelText = thisSkillButton.Find("LevelText").gameObject;
            GameObject flevelText = thisSkillButton.Find("FamilyLevelText").gameObject;
            GameObject numberText = thisSkillButton.Find("GongFaNumberText").gameObject;

            levelText.GetComponent<Text>().text = DateFile.instance.SetColoer(levelId, DateFile.instance.massageDate[2002][0] + actorSkillLevel, false);
            flevelText.GetComponent<Text>().text = DateFile.instance.massageDate[2002][1] + DateFile.instance.GetFamilySkillLevel(studyType, false);
            int i_gongFaNumber = DateFile.instance.GetFamilySkillLevel(studyType, true);
            numberText.GetComponent<Text>().text = i_gongFaNumber.ToString();
            thisSkillButton.gameObject.SetActive(i_gongFaNumber > 0);
            thisSkillButton.gameObject.GetComponent<Toggle>().isOn = false;
        }
        // The first active skill button is switched on, matching the gongfa list above.
        for (int i = 0; i < skillListHolder.childCount; i++)
        {
            if (skillListHolder.GetChild(i).gameObject.activeSelf)
            {
                skillListHolder.GetChild(i).gameObject.GetComponent<Toggle>().isOn = true;
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the list of the main actor's gongfa whose column 1 equals typ and which pass
    /// GongFaCanSet. Each entry is named "GongFa,&lt;id&gt;" and its icon "GongFaIcon,&lt;id&gt;",
    /// so the id can be read back from the object.
    /// </summary>
    public void SetGongFa(int typ)
    {
        RemoveGongFa();
        gongFaBackImage.sprite = GetSprites.instance.bigGongFaImage[typ];
        int mainActorId = DateFile.instance.MianActorID();
        List<int> gongFaKeyList = new List<int>(DateFile.instance.actorGongFas[mainActorId].Keys);
        for (int i = 0; i < gongFaKeyList.Count; i++)
        {
            int gongFaId = gongFaKeyList[i];
            if (int.Parse(DateFile.instance.gongFaDate[gongFaId][1]) == typ)
            {
                if (!GongFaCanSet(gongFaId))
                {
                    continue;
                }
                GameObject newGongFa = Instantiate(studygongFa, Vector3.zero, Quaternion.identity);
                newGongFa.name = "GongFa," + gongFaId;
                newGongFa.transform.SetParent(gongFaHolder, false);
                newGongFa.GetComponent<Toggle>().group = gongFaHolder.GetComponent<ToggleGroup>();
                GameObject newIconGo = newGongFa.transform.Find("GongFaIcon").gameObject;
                newIconGo.name = "GongFaIcon," + gongFaId;
                newIconGo.GetComponent<Image>().sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[gongFaId][98])];
                newGongFa.transform.Find("GongFaNameText").GetComponent<Text>().text = DateFile.instance.gongFaDate[gongFaId][0];
                // When studySkillTyp is 0 the entry shows its skill bonus, which is column 62
                // times 3. A column value of 4 gives +12 in color 20009. A further "+3" is
                // appended once the first value of GetGongFaLevel reaches 100. Any other
                // studySkillTyp shows that level value as a percent plus the GetGongFaFLevel text.
                if (studySkillTyp == 0)
                {
                    int skillLevelAdd = int.Parse(DateFile.instance.gongFaDate[gongFaId][62]) * 3;
                    Text studyText = newGongFa.transform.Find("GongFaStudyText").GetComponent<Text>();
                    studyText.gameObject.SetActive(true);
                    studyText.text = DateFile.instance.SetColoer(skillLevelAdd >= 12 ? 20009 : skillLevelAdd >= 9 ? 20005 : 20003, $"{DateFile.instance.baseSkillDate[int.Parse(DateFile.instance.gongFaDate[gongFaId][61])][0]}+{skillLevelAdd}", false);
                    if (DateFile.instance.GetGongFaLevel(mainActorId, gongFaId)[0] >= 100)
                    {
                        studyText.text += "+3";
                    }
                }
                else
                {
                    Text gongFaLeveltext = newGongFa.transform.Find("GongFaLevelText").GetComponent<Text>();
                    Text gongFaFLeveltext = newGongFa.transform.Find("GongFaFLevelText").GetComponent<Text>();
                    gongFaLeveltext.gameObject.SetActive(true);
                    gongFaFLeveltext.gameObject.SetActive(true);
                    gongFaLeveltext.text = DateFile.instance.GetGongFaLevel(mainActorId, gongFaId)[0] + "%";
                    gongFaFLeveltext.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetGongFaFLevel(mainActorId, gongFaId, false);
                }
            }
        }
    }


    /// <summary>
    /// Clears the gongfa list. The deferred Destroy keeps childCount steady for the whole loop.
    /// </summary>
    void RemoveGongFa()
    {
        for (int i = 0; i < gongFaHolder.childCount; i++)
        {
            Destroy(gongFaHolder.GetChild(i).gameObject);
        }
    }
}
