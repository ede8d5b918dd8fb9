/*
 * Fills the home screen's building panel and its shop panel for the building picked by
 * homeMapPartId, homeMapPlaceId and homeMapbuildingIndex. GetBuildingMassage reads that building's
 * int[] record from DateFile.instance.homeBuildingsDate and the matching row of basehomePlaceDate,
 * then sets name, description, image, hit points, resource cost, level, odds, state timers and
 * button visibility. It also stores studySkillTyp and makeTyp, which OpenStudyWindow later reads.
 * The shop half rebuilds message and booty icons from nested part/place/building dictionaries.
 * GetShopBooty pays out one booty entry, logs it, removes it and redraws the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

//主页系统
public partial class HomeSystem : MonoBehaviour
{
    //读取建筑信息
    public void GetBuildingMassage()
    {
        // Every Graphic under the sect window is faded to zero alpha with zero duration, so it
        // vanishes at once while its GameObjects stay active.
        Component[] thisComponents = actorListWindow.GetComponentsInChildren<Component>();   //隐藏门派窗口
        foreach (Component components in thisComponents)
        {
            if (components is Graphic)
            {
                ((Graphic)components).CrossFadeAlpha(0f, 0f, true);
            }
        }
        // The three map fields pick one record; every later read in this method indexes the same
        // buildingDate array.
        int partId = homeMapPartId;
        int placeId = homeMapPlaceId;
        int buildingIndex = homeMapbuildingIndex;
        int[] buildingDate = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
        int[] resource = ActorMenu.instance.ActorResource(DateFile.instance.MianActorID());
        // Column 2 of the building's base row decides the name colour and whether odds are shown
        // further down.
        int typ = int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][2]);
        //建筑名字，等级颜色区分
        if (buildingDate[2] == 2)
        {
            // The branches are checked in order, so buildingDate[2] == 2 wins over any typ. For
            // example, buildingDate[2] = 1 with typ = 3 takes the typ >= 2 branch, not the
            // buildingDate[2] == 1 one.
            buildingName.text = DateFile.instance.SetColoer(20009, DateFile.instance.basehomePlaceDate[buildingDate[0]][0], false);
        }
        else if (typ >= 2)
        {
            buildingName.text = DateFile.instance.SetColoer(typ == 2 ? 20004 : 20007, DateFile.instance.basehomePlaceDate[buildingDate[0]][0], false);
        }
        else if (typ == 0)
        {
            buildingName.text = DateFile.instance.SetColoer(20002, DateFile.instance.basehomePlaceDate[buildingDate[0]][0], false);
        }
        else if (buildingDate[2] == 1)
        {
            buildingName.text = DateFile.instance.SetColoer(20008, DateFile.instance.basehomePlaceDate[buildingDate[0]][0], false);
        }
        else
        {
            buildingName.text = DateFile.instance.basehomePlaceDate[buildingDate[0]][0];
        }
        buildingMassage.text = "\n" + DateFile.instance.SetColoer(20002, DateFile.instance.basehomePlaceDate[buildingDate[0]][99], false) +
            "\n\n" + DateFile.instance.basehomePlaceDate[buildingDate[0]][100];
        buildingImage.sprite = GetSprites.instance.buildingSprites[int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][98])];
        buildingState.transform.parent.gameObject.SetActive(false);
        // The hit-point percentage uses integer division, e.g. buildingDate[14] = 30 with
        // maxBuildingHp = 120 gives 3000 / 120 = 25%. The colour depends only on whether the value
        // is above zero.
        buildingHpText.text = DateFile.instance.SetColoer(buildingDate[14] > 0 ? 20010 : 20004, buildingDate[14] * 100 / maxBuildingHp + "%", false);
        // Column 73 of the base row is a one-based resource id, and 0 means the building needs no
        // resource, which selects the second text of the ternary.
        int needIndex = int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][73]);
        buildingNeedResourceText.text = needIndex > 0 ? DateFile.instance.massageDate[2][3] + DateFile.instance.resourceDate[needIndex - 1][1] + " " + DateFile.instance.SetColoer(20008, GetBuildingNeedResource(partId, placeId, buildingIndex).ToString(), false) +
            " / " + DateFile.instance.massageDate[7006][1] : DateFile.instance.massageDate[2][3] + DateFile.instance.SetColoer(20004, DateFile.instance.massageDate[7][0].Split('|')[0], false);
        if (needIndex > 0)
        {
            // The cost is computed again here and compared with the main actor's resource at the
            // same zero-based slot needIndex - 1. A warning line is appended when the actor holds
            // less.
            int needResourse = GetBuildingNeedResource(partId, placeId, buildingIndex);
            if (resource[needIndex - 1] < needResourse)
            {
                buildingNeedResourceText.text += "\n" + DateFile.instance.SetColoer(20010, string.Format("( {0} )", DateFile.instance.massageDate[2][4]), false);
            }
        }
        buildingLevelText.transform.parent.gameObject.SetActive(false);
        // The level row stays hidden unless buildingDate[1] is positive. It then shows current
        // level over the maximum from column 1.
        if (buildingDate[1] > 0)
        {
            buildingLevelText.transform.parent.gameObject.SetActive(true);
            buildingLevelText.text = buildingDate[1] + " / " + DateFile.instance.basehomePlaceDate[buildingDate[0]][1];
        }
        if (int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][2]) >= 2)
        {
            buildingLevelUPText.transform.parent.gameObject.SetActive(true);
            buildingLevelMoveText.transform.parent.gameObject.SetActive(true);
            // Both displayed odds are scaled by the missing-HP percentage. With ob = 60 and 25%
            // HP, orit = 75 and the text is 60 * 75 / 100 = 45%. At full HP orit is 0, so both
            // read 0%.
            int ob = GetBuildingUpObbs(partId, placeId, buildingIndex);
            int orit = 100 - buildingDate[14] * 100 / maxBuildingHp;
            buildingLevelUPText.text = ob * orit / 100 + "%";
            buildingLevelMoveText.text = int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][42]) * orit / 100 + "%";
        }
        else
        {
            buildingLevelUPText.transform.parent.gameObject.SetActive(false);
            buildingLevelMoveText.transform.parent.gameObject.SetActive(false);
        }
        // The three timer checks run in sequence and each overwrites buildingState and
        // needTimeText. If several of buildingDate[3], [5] and [6] are positive, [6] shows, then
        // [5], then [3].
        if (buildingDate[3] > 0)
        {
            buildingState.transform.parent.gameObject.SetActive(true);
            buildingState.text = DateFile.instance.massageDate[3007][0].Split('|')[0] + DateFile.instance.massageDate[3007][1].Split('|')[1] + DateFile.instance.massageDate[3007][0].Split('|')[1];
            needTimeText.text = buildingDate[3].ToString();
        }
        if (buildingDate[5] > 0)
        {
            buildingState.transform.parent.gameObject.SetActive(true);
            buildingState.text = DateFile.instance.SetColoer(20004, DateFile.instance.massageDate[3007][0].Split('|')[0] + DateFile.instance.massageDate[3007][1].Split('|')[2] + DateFile.instance.massageDate[3007][0].Split('|')[1], false);
            needTimeText.text = buildingDate[5].ToString();
        }
        bool setRemove = buildingDate[6] > 0;
        stopRemoveButton.SetActive(setRemove);
        if (setRemove)
        {
            buildingState.transform.parent.gameObject.SetActive(true);
            // The middle piece of the state text is taken at position 3 + buildingDate[7] of the
            // '|'-split message, so buildingDate[7] selects among the removal texts.
            buildingState.text = DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[3007][0].Split('|')[0] + DateFile.instance.massageDate[3007][1].Split('|')[3 + buildingDate[7]] + DateFile.instance.massageDate[3007][0].Split('|')[1], false);
            needTimeText.text = buildingDate[6].ToString();
        }
        UpdateButtonText();
        // ShowWorkingActor must run before the next line, which reads workingActor.activeSelf to
        // shift the panel 40 units right when the worker slot is visible.
        ShowWorkingActor(true);
        buildingMassageWindow.anchoredPosition = workingActor.activeSelf ? new Vector3(40f, 0, 0) : new Vector3(0, 0, 0);
        // These fields persist after this call. OpenStudyWindow switches on studySkillTyp, and
        // makeTyp > 0 is a one-based index into baseSkillDate.
        studySkillTyp = int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][65]);
        makeTyp = int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][72]);
        if (makeTyp > 0)
        {
            makButtonText.text = DateFile.instance.baseSkillDate[makeTyp - 1][97];
        }
        // Temple, study and make buttons share the rule that buildingDate[3] and buildingDate[6]
        // are both zero or below, the same timer test ShowWorkingActor applies.
        templeWindowButton.SetActive(buildingDate[3] <= 0 && buildingDate[6] <= 0 && int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][64]) > 0);
        openStudyWindowButton.SetActive(buildingDate[3] <= 0 && buildingDate[6] <= 0 && studySkillTyp > 0);
        openMakeWindowButton.SetActive(buildingDate[3] <= 0 && buildingDate[6] <= 0 && makeTyp > 0);
        showQuquBoxButton.SetActive(int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][44]) > 0 && IsTaiWu(partId, placeId));
        warehouseButton.SetActive(!(int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][63]) == 0));
        // Study and make stay visible elsewhere but can only be pressed when the viewed home is at
        // the main part and place.
        bool maplife = partId == DateFile.instance.mianPartId && placeId == DateFile.instance.mianPlaceId;
        openStudyWindowButton.GetComponent<Button>().interactable = maplife;
        openMakeWindowButton.GetComponent<Button>().interactable = maplife;
    }
    //读取建筑的范围加成
    public int GetBuildingUpObbs(int partId, int placeId, int buildingIndex)
    {
        // The total starts at the building's own odds from column 41. Each neighbour within range
        // 1 adds to it when its column 6 is positive and its column 5 names this building's type
        // id.
        int value = 0;
        int[] buildingDate = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
        int obbs = int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][41]);
        value += obbs;
        foreach (int key in GetBuildingNeighbor(partId, placeId, buildingIndex, 1))
        {
            // Neighbour keys with no building in the dictionary are skipped.
            if (DateFile.instance.homeBuildingsDate[partId][placeId].ContainsKey(key))
            {
                int[] neighborDate = DateFile.instance.homeBuildingsDate[partId][placeId][key];
                int nbIndex = neighborDate[0];
                int nbobbs = int.Parse(DateFile.instance.basehomePlaceDate[nbIndex][6]);
                if (nbIndex > 0 && nbobbs > 0 && int.Parse(DateFile.instance.basehomePlaceDate[nbIndex][5]) == buildingDate[0])
                {
                    // A qualifying neighbour adds nbobbs * (3 + its level). For example, nbobbs =
                    // 2 at level 4 adds 2 * 3 + 2 * 4 = 14.
                    value += (nbobbs * 3 + nbobbs * neighborDate[1]);
                }
            }
        }
        return value;
    }
    public void ShowWorkingActor(bool show)
    {
        // Passing false only hides the slot and reads no building data.
        if (!show)
        {
            workingActor.SetActive(show);
            return;
        }
        int partId = homeMapPartId;
        int placeId = homeMapPlaceId;
        int buildingIndex = homeMapbuildingIndex;
        int[] buildingDate = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
        // The slot appears only when column 3 of the base row equals 1 and neither timer
        // buildingDate[3] nor buildingDate[6] is running. UpdateWorkingActor then fills it for the
        // same building.
        if (int.Parse(DateFile.instance.basehomePlaceDate[buildingDate[0]][3]) == 1 && buildingDate[3] <= 0 && buildingDate[6] <= 0)
        {
            workingActor.SetActive(true);
            UpdateWorkingActor(partId, placeId, buildingIndex);
        }
        else
        {
            workingActor.SetActive(false);
        }
    }
    public void UpdateButtonText()
    {
        int partId = homeMapPartId;
        int placeId = homeMapPlaceId;
        int buildingIndex = homeMapbuildingIndex;
        int[] buildingDate = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
        // The nested ternary is checked in priority order: positive buildingDate[14] first, then
        // buildingDate[4] > 1, then buildingDate[4] == 1, and otherwise the default text for
        // buildingDate[4] <= 0.
        makeStateText.text = buildingDate[14] > 0 ? DateFile.instance.SetColoer(20010, DateFile.instance.massageDate[3007][2], false) : (buildingDate[4] > 0 ? (buildingDate[4] > 1 ? DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[3007][1].Split('|')[6] + DateFile.instance.massageDate[3007][0].Split('|')[1], false) : DateFile.instance.SetColoer(20008, DateFile.instance.massageDate[7013][4].Split('|')[1], false)) : DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[3007][1].Split('|')[0] + DateFile.instance.massageDate[3007][0].Split('|')[1], false));
        int wSize = Warehouse.instance.GetWarehouseMaxSize(); ;
        // Usage is measured for holder id -999, the same id GetShopBooty passes to GetItem when
        // the home is not at the main place, and is set against the warehouse maximum.
        int useSize = ActorMenu.instance.GetUseItemSize(-999);
        // Sizes are shown in hundredths with one decimal, e.g. 2350 becomes 23.5. Placeholder {0}
        // is the colour tag from Color8, {3} is the label, and {1} / {2} are used and maximum.
        warehouseSizeText.text = string.Format("{0}{3}{1} / {2}</color>", new object[]{
            ActorMenu.instance.Color8(useSize, wSize),
            (useSize / 100f).ToString("f1"),
            (wSize / 100f).ToString("f1"),
            DateFile.instance.massageDate[807][2].Split(new char[]{'|'})[1]
        });
    }
    public void OpenStudyWindow()
    {
        // A zero study type shows the temple background and the temple study window. Any other
        // value shows the skill background and the skill study window.
        switch (studySkillTyp)
        {
            case 0: //0则为天地人三神
                templeBack.SetActive(true);
                gongfaBack.SetActive(false);
                SetStudyWindow();
                break;
            default:
                templeBack.SetActive(false);
                gongfaBack.SetActive(true);
                SetStudySkillWindow();
                break;
        }
        studyWindow.SetActive(true);
        // SetUpdate(true) lets the tween run on unscaled time, so it still plays when the game's
        // time scale is changed.
        studyWindow.GetComponent<RectTransform>().DOLocalMoveY(-25, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        // Teaching stages 400, 401 and 402 each move to a different study tab, enable only that
        // tab's button and open teaching window 3, 7 or 9. Other stage values leave the tabs
        // untouched.
        if (DateFile.instance.teachingOpening == 400)
        {
            //打开学习界面，进入教学流程
            MoveStudyImage(2);
            studyWindowImage[0].Find("Image").GetComponent<Button>().interactable = false;
            studyWindowImage[1].Find("Image").GetComponent<Button>().interactable = false;
            studyWindowImage[2].Find("Image").GetComponent<Button>().interactable = true;

            Teaching.instance.SetTeachingWindow(3);
        }
        else if (DateFile.instance.teachingOpening == 401)
        {
            //打开学习界面，进入教学流程
            MoveStudyImage(0);
            studyWindowImage[0].Find("Image").GetComponent<Button>().interactable = true;
            studyWindowImage[1].Find("Image").GetComponent<Button>().interactable = false;
            studyWindowImage[2].Find("Image").GetComponent<Button>().interactable = false;
            Teaching.instance.SetTeachingWindow(7);
        }
        else if (DateFile.instance.teachingOpening == 402)
        {
            //打开学习界面，进入教学流程
            MoveStudyImage(1);
            studyWindowImage[0].Find("Image").GetComponent<Button>().interactable = false;
            studyWindowImage[1].Find("Image").GetComponent<Button>().interactable = true;
            studyWindowImage[2].Find("Image").GetComponent<Button>().interactable = false;
            Teaching.instance.SetTeachingWindow(9);
        }
    }
    public void CloseStudyWindow()
    {
        // The window is deactivated in OnComplete so it stays visible until the 0.2-second tween
        // ends.
        studyWindow.GetComponent<RectTransform>().DOLocalMoveY(-25, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(delegate { studyWindow.SetActive(false); });
    }
    public void UpdateShopMassage()
    {
        // Old message and booty icons are destroyed first so repeated calls do not stack
        // duplicates.
        RemoveShopBooty();
        int partId = homeMapPartId;
        int placeId = homeMapPlaceId;
        int buildingIndex = homeMapbuildingIndex;
        // All three dictionary levels are checked with ContainsKey, so a building with no messages
        // leaves the list empty instead of throwing.
        if (DateFile.instance.homeShopMassagesDate.ContainsKey(partId) && DateFile.instance.homeShopMassagesDate[partId].ContainsKey(placeId) && DateFile.instance.homeShopMassagesDate[partId][placeId].ContainsKey(buildingIndex))
        {
            // The loop walks a copy of the stored list, so the stored data is only read here.
            List<string[]> thisMassagdsList = new List<string[]>(DateFile.instance.homeShopMassagesDate[partId][placeId][buildingIndex]);
            for (int i = 0; i < thisMassagdsList.Count; i++)
            {
                GameObject newMassageImage = Instantiate(shopMassageImage, Vector3.zero, Quaternion.identity);
                newMassageImage.transform.SetParent(shopMassageHolder, false);
                newMassageImage.transform.Find("AgeText").GetComponent<Text>().text = thisMassagdsList[i][0];
                newMassageImage.transform.Find("TimeText").GetComponent<Text>().text = thisMassagdsList[i][1];
                newMassageImage.transform.Find("HomeShopMassageText").GetComponent<Text>().text = thisMassagdsList[i][2];
                // Only the newest shopMassageSize entries get the new-message icon. With 5
                // messages and shopMassageSize = 2, indices 3 and 4 are flagged.
                newMassageImage.transform.Find("NewMassageIcon").gameObject.SetActive(i >= thisMassagdsList.Count - shopMassageSize);
            }
        }
        if (DateFile.instance.homeShopBootysDate.ContainsKey(partId) && DateFile.instance.homeShopBootysDate[partId].ContainsKey(placeId) && DateFile.instance.homeShopBootysDate[partId][placeId].ContainsKey(buildingIndex))
        {
            List<int[]> thisBootyList = new List<int[]>(DateFile.instance.homeShopBootysDate[partId][placeId][buildingIndex]);
            for (int i = 0; i < thisBootyList.Count; i++)
            {
                int thisBootyTyp = thisBootyList[i][0];
                int thisBootyId = thisBootyList[i][1];
                int thisBootyNumber = thisBootyList[i][2];

                GameObject newBootyIcon = Instantiate(shopBootyIcon, Vector3.zero, Quaternion.identity);
                // The GameObject name carries the list position i, matching the bootyIndex that
                // GetShopBooty reads from the stored list.
                newBootyIcon.name = "ShopBooty," + i;
                newBootyIcon.transform.SetParent(shopBootyHolder, false);
                Image backImage = newBootyIcon.transform.Find("ItemBack").GetComponent<Image>();
                // Item 0's back sprite and colour are the defaults. Only type 1 overwrites them
                // with the real item's values.
                backImage.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(0, 4))];
                backImage.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(0, 8)));
                GameObject bootyIconImage = newBootyIcon.transform.Find("ItemIcon").gameObject;
                switch (thisBootyTyp)
                {
                    case 0:
                        bootyIconImage.tag = "ResourceIcon";
                        bootyIconImage.name = "ResourceIcon," + thisBootyId;
                        bootyIconImage.GetComponent<Image>().sprite = GetSprites.instance.attSprites[int.Parse(DateFile.instance.resourceDate[thisBootyId][98])];
                        // The count colour depends on the resource id, with separate colours for
                        // ids 6 and 5 and one shared colour for every other id.
                        newBootyIcon.transform.Find("ItemNumberText").GetComponent<Text>().text = DateFile.instance.SetColoer((thisBootyId == 6 ? 20007 : (thisBootyId == 5 ? 20008 : 20003)), "×" + thisBootyNumber, false);
                        break;
                    case 1:
                        bootyIconImage.tag = "ActorItem";
                        bootyIconImage.name = "ItemIcon," + thisBootyId;
                        bootyIconImage.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(thisBootyId, 98))];
                        backImage.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(thisBootyId, 4))];
                        backImage.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(thisBootyId, 8)));
                        // A positive column 6 makes the icon show a count. Otherwise columns 901
                        // and 902 are shown as current over maximum, coloured by Color3.
                        if (int.Parse(DateFile.instance.GetItemDate(thisBootyId, 6)) > 0)
                        {
                            newBootyIcon.transform.Find("ItemNumberText").GetComponent<Text>().text = "×" + thisBootyNumber;
                        }
                        else
                        {
                            int thisP = int.Parse(DateFile.instance.GetItemDate(thisBootyId, 901));
                            int maxP = int.Parse(DateFile.instance.GetItemDate(thisBootyId, 902));
                            newBootyIcon.transform.Find("ItemNumberText").GetComponent<Text>().text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(thisP, maxP), thisP, maxP);
                        }
                        break;
                    case 2:
                        bootyIconImage.tag = "ShopBootyActor";
                        // Actor booty stores both the actor id and the number in the icon name,
                        // and the number is also shown in the count text.
                        bootyIconImage.name = string.Format("ActorIcon,{0},{1}", thisBootyId, thisBootyNumber);
                        bootyIconImage.GetComponent<Image>().sprite = GetSprites.instance.attSprites[0];
                        newBootyIcon.transform.Find("ItemNumberText").GetComponent<Text>().text = DateFile.instance.SetColoer(20005, thisBootyNumber.ToString(), false);
                        break;
                }
            }
        }
        // Marks scrollbarChange with 2 once both lists have been rebuilt.
        scrollbarChange = 2;
    }
    public void RestMassageSize()
    {
        int partId = homeMapPartId;
        int placeId = homeMapPlaceId;
        int buildingIndex = homeMapbuildingIndex;
        // Value 12 of the building record is reset to 0 together with removing its saved messages.
        DateFile.instance.SetHomeBuildingValue(partId, placeId, buildingIndex, 12, 0);
        if (DateFile.instance.homeShopSaveMassagesDate.ContainsKey(partId) && DateFile.instance.homeShopSaveMassagesDate[partId].ContainsKey(placeId) && DateFile.instance.homeShopSaveMassagesDate[partId][placeId].ContainsKey(buildingIndex))
        {
            DateFile.instance.homeShopSaveMassagesDate[partId][placeId].Remove(buildingIndex);
            // Emptied place and part dictionaries are removed upward, so no empty containers
            // remain. Removing the only building at a place also drops that place, and the part
            // too if it held nothing else.
            if (DateFile.instance.homeShopSaveMassagesDate[partId][placeId].Count <= 0)
            {
                DateFile.instance.homeShopSaveMassagesDate[partId].Remove(placeId);
                if (DateFile.instance.homeShopSaveMassagesDate[partId].Count <= 0)
                {
                    DateFile.instance.homeShopSaveMassagesDate.Remove(partId);
                }
            }
        }
    }
    private void RemoveShopBooty()
    {
        for (int i = 0; i < shopMassageHolder.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // the loop and every child is reached by index.
            Destroy(shopMassageHolder.GetChild(i).gameObject);
        }
        for (int i = 0; i < shopBootyHolder.childCount; i++)
        {
            Destroy(shopBootyHolder.GetChild(i).gameObject);
        }
    }
    public void GetShopBooty(int bootyIndex)
    {
        int partId = homeMapPartId;
        int placeId = homeMapPlaceId;
        int buildingIndex = homeMapbuildingIndex;
        int[] buildingDate = DateFile.instance.homeBuildingsDate[partId][placeId][buildingIndex];
        // Type, id and number are read from a copy. The entry is removed from the stored list only
        // after the payout and the log message are done.
        List<int[]> thisBootyList = new List<int[]>(DateFile.instance.homeShopBootysDate[partId][placeId][buildingIndex]);
        int bootyTyp = thisBootyList[bootyIndex][0];
        int bootyId = thisBootyList[bootyIndex][1];
        int bootyNumber = thisBootyList[bootyIndex][2];
        string bootyString = "";
        switch (bootyTyp)
        {
            case 0:
                bootyString = string.Format("{0}{1}{2}{3}{4}</color>", DateFile.instance.massageDate[7018][1].Split('|')[0], DateFile.instance.basehomePlaceDate[buildingDate[0]][0], DateFile.instance.massageDate[7018][2].Split('|')[bootyId == 6 ? 1 : 0], DateFile.instance.resourceDate[bootyId][1], bootyNumber);
                // Resource booty is credited straight to the main actor.
                UIDate.instance.ChangeResource(DateFile.instance.MianActorID(), bootyId, bootyNumber, false);
                break;
            case 1:
                int rankId = int.Parse(DateFile.instance.GetItemDate(bootyId, 8));
                bootyString = string.Format("{0}{1}{2}{3}</color>", DateFile.instance.massageDate[7018][1].Split('|')[0], DateFile.instance.basehomePlaceDate[buildingDate[0]][0], DateFile.instance.massageDate[7018][2].Split('|')[0], DateFile.instance.SetColoer(20001 + rankId, DateFile.instance.GetItemDate(bootyId, 0, false) + "×" + bootyNumber, false));
                // Item booty goes to the main actor when this home is at the main part and place,
                // and to holder -999 otherwise.
                DateFile.instance.GetItem(partId == DateFile.instance.mianPartId && placeId == DateFile.instance.mianPlaceId ? DateFile.instance.MianActorID() : -999, bootyId, bootyNumber, false, -1, 0);
                break;
            case 2:
                bootyString = string.Format("{0}{1}{2}{3}</color>", DateFile.instance.massageDate[7018][1].Split('|')[1], DateFile.instance.basehomePlaceDate[buildingDate[0]][0], DateFile.instance.massageDate[7018][2].Split('|')[2], DateFile.instance.GetActorName(bootyId, false, false));
                // Actor booty joins the player's group, leaves group 16, is moved to the place
                // given by columns 3 and 4 of group 16's data, and manpower is refreshed.
                DateFile.instance.GetActor(new List<int>() { bootyId }, 0);
                DateFile.instance.FamilyActorLeave(bootyId, 16);
                DateFile.instance.MoveToPlace(int.Parse(DateFile.instance.GetGangDate(16, 3)), int.Parse(DateFile.instance.GetGangDate(16, 4)), bootyId, false);
                UIDate.instance.UpdateManpower();
                break;
        }
        // Each log entry holds the year, the current solar-term name and the payout text, which
        // fill the Age, Time and message texts in UpdateShopMassage.
        string[] shopMes = new string[] { DateFile.instance.year.ToString(), DateFile.instance.solarTermsDate[DateFile.instance.GetDayTrun(0)][99], bootyString };
        AddHomeShopMassage(partId, placeId, buildingIndex, shopMes);
        int[] removeDate = DateFile.instance.homeShopBootysDate[partId][placeId][buildingIndex][bootyIndex];
        // The entry is removed from the live list by array reference. Later booty entries shift
        // down one index.
        DateFile.instance.homeShopBootysDate[partId][placeId][buildingIndex].Remove(removeDate);
        WindowManage.instance.WindowSwitch(false, null);
        // Rebuilding the icons renames each one with its new position, so later clicks still match
        // the shifted list.
        UpdateShopMassage();
    }
}
