/*
 * Runs the actor menu's equipment tab and the menu's per-frame upkeep. WaitAShow opens the menu
 * after a real-time delay: it rebuilds the team and actor lists, selects the first actor row and
 * sets up tutorial windows. UpdateEquips fills one equipment holder with reusable rows for a type
 * filter, refreshes the equipped-slot icons, durability, names and weight line, then calls
 * UpdateBaseAttr. ShowAttChange previews the stat differences between an old and a new item for
 * the actor in acotrId, and ShowAttChangeEnd hides that preview. Start fills static labels from
 * DateFile tables once, and Update and LateUpdate drive looping tweens and hide panels whose end
 * flags were set elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class ActorMenu : MonoBehaviour
{
    /// <summary>
    /// Coroutine that uses WaitForSecondsRealtime, so the delay still elapses when Time.timeScale
    /// is 0.
    /// </summary>
    private IEnumerator WaitAShow(float waitTime)
    {
        yield return new WaitForSecondsRealtime(waitTime);
        // A negative timer makes TipsWindow's LateUpdate countdown reach zero on its next pass, so
        // any visible tip popup hides as the menu opens.
        TipsWindow.instance.showTipsTime = -100;
        YesOrNoWindow.instance.ShwoWindowMask(actorMenu.transform, true, 0.75f, 0.2f, false);
        // acotrId is cleared before SetActorTeam and SetActorList run, so both rebuild from that
        // value.
        acotrId = 0;
        SetActorTeam();
        SetActorList();
        // The first actor toggle is only switched on when the list has at least one row, because
        // GetChild(0) on an empty holder would throw.
        if (listActorsHolder.childCount > 0)
        {
            listActorsHolder.GetChild(0).GetComponent<Toggle>().isOn = true;
        }
        actorMenu.SetActive(true);
        if (isEnemy)
        {
            actorAttrToggle.isOn = true;
        }
        isShowActorMenu = false;
        // Only teachingOpening values 101 and 500 act here. Each opens a second tutorial window,
        // and the first window opens only when its tab (equip for 101, gongfa for 500) is not
        // already on. Other positive values do nothing.
        if (DateFile.instance.teachingOpening > 0)
        {
            switch (DateFile.instance.teachingOpening)
            {
                case 101:
                    if (!actorEquipToggle.isOn)
                    {
                        Teaching.instance.SetTeachingWindow(2);
                    }

                    Teaching.instance.SetTeachingWindow(4);
                    break;
                case 500:
                    if (!actorGongFaToggle.isOn)
                    {
                        Teaching.instance.SetTeachingWindow(1);
                    }

                    Teaching.instance.SetTeachingWindow(2);
                    break;
            }
        }

        // Both toggles are disabled only for an enemy whose actor field 8 is not 1. For
        // non-enemies the field is not checked at all.
        actorPeopleToggle.interactable = !(isEnemy && int.Parse(DateFile.instance.GetActorDate(acotrId, 8, false)) != 1);
        actorMassageToggle.interactable =
            !(isEnemy && int.Parse(DateFile.instance.GetActorDate(acotrId, 8, false)) != 1);
        // The world map holder is hidden only outside battle and when neither the home system nor
        // the story system is active.
        if (!DateFile.instance.battleStart && !HomeSystem.instance.homeSystem.activeSelf && !StorySystem.instance.storySystem.activeSelf)
        {
            WorldMapSystem.instance.worldMapSystemHolder.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// key is the actor whose items are listed. typ both indexes equipHolders and filters on item
    /// field 1, where 0 means no filter.
    /// </summary>
    public void UpdateEquips(int key, int typ)
    {
        equipTyp = typ;
        int shownCount = 0;
        // The child count is captured before the loop, so rows instantiated during this call are
        // not touched by the hiding pass below.
        int childCount = equipHolders[typ].childCount;
        List<int> itemSort = DateFile.instance.GetItemSort(new List<int>(GetActorItems(key, 4).Keys));
        for (int i = 0; i < itemSort.Count; i++)
        {
            int itemId = itemSort[i];
            if (typ == 0 || typ == int.Parse(DateFile.instance.GetItemDate(itemId, 1, true)))
            {
                shownCount++;
                GameObject gameObject = null;
                // Existing children are reused in order, and a new row is instantiated only once
                // shownCount passes the captured count. Example: with 3 children and 5 matching
                // items, rows 0 to 2 are reused and 2 new rows are created.
                if (childCount >= shownCount)
                {
                    gameObject = equipHolders[typ].GetChild(shownCount - 1).gameObject;
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject = Instantiate(equip, Vector3.zero, Quaternion.identity);
                    gameObject.transform.SetParent(equipHolders[typ], false);
                }

                // The row name encodes the item id after a comma, as "Equip,<id>".
                gameObject.name = "Equip," + itemId;
                gameObject.GetComponent<SetItem>().SetActorEquipIcon(itemId);
            }
        }

        // Leftover rows are deactivated rather than destroyed. Example: with 5 children and 2
        // matches, indices 2 to 4 are hidden.
        if (childCount > shownCount)
        {
            for (int j = shownCount; j < childCount; j++)
            {
                equipHolders[typ].GetChild(j).gameObject.SetActive(false);
            }
        }

        // During tutorial step 101 the first row goes to Teaching as holder 3, but only while it
        // is active, which means at least one item matched.
        if (DateFile.instance.teachingOpening == 101 && equipHolders[typ].childCount > 0)
        {
            Transform child = equipHolders[typ].GetChild(0);
            if (child.gameObject.activeSelf)
            {
                Teaching.instance.teaching1Holder[3] = child;
                Teaching.instance.SetTeachingWindow(3);
            }
        }

        // Slot k reads actor field 301+k. equipIcons, equipHpText and equipNameText are indexed in
        // parallel, so the two text arrays must be at least as long as equipIcons.
        for (int k = 0; k < equipIcons.Length; k++)
        {
            equipIcons[k].sprite = GetEquipIcon(key, 301 + k);
            int equipId = int.Parse(DateFile.instance.GetActorDate(key, 301 + k, false));
            // An id of 0 marks an empty slot. Both texts are cleared, and GetEquipIcon falls back
            // to itemSprites[0].
            if (equipId == 0)
            {
                equipHpText[k].text = "";
                equipNameText[k].text = "";
            }
            else
            {
                // Item fields 901 and 902 are shown as current/max, coloured by Color3. The format
                // string supplies the closing colour tag.
                int hp = int.Parse(DateFile.instance.GetItemDate(equipId, 901, true));
                int maxHp = int.Parse(DateFile.instance.GetItemDate(equipId, 902, true));
                equipHpText[k].text = string.Format("{0}{1}</color>/{2}", Color3(hp, maxHp), hp, maxHp);
                equipNameText[k].text = DateFile.instance.GetItemDate(equipId, 0, false);
                equipNameText[k].color = LevelColor(int.Parse(DateFile.instance.GetItemDate(equipId, 8, true)));
            }
        }

        if (isEnemy)
        {
            // Enemies get a placeholder instead of their load.
            equipWeightText.text = DateFile.instance.SetColoer(20003, "- / -", false);
        }
        else
        {
            // Weights are stored in hundredths, so 1250 displays as 12.5. The label from
            // massageDate[1001][3] sits between the colour tag and the numbers.
            int equipWeight = DateFile.instance.GetEquipWeight(key);
            int actorMaxWeight = DateFile.instance.GetActorMaxWeight(key);
            equipWeightText.text = string.Format("{0}{3}{1:f1} / {2:f1}</color>", new object[]
            {
                Color8(equipWeight, actorMaxWeight),
                ((float) equipWeight / 100f).ToString("f1"),
                ((float) actorMaxWeight / 100f).ToString("f1"),
                DateFile.instance.massageDate[1001][3]
            });
        }

        // Base attributes are refreshed last, after the equipment views.
        UpdateBaseAttr(key);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays constant while the inner
    /// loop walks every index.
    /// </summary>
    private void RemoveAllEquips()
    {
        for (int i = 0; i < equipHolders.Length; i++)
        {
            for (int j = 0; j < equipHolders[i].childCount; j++)
            {
                Destroy(equipHolders[i].GetChild(j).gameObject);
            }
        }
    }

    /// <summary>
    /// id names the actor field that holds an item id. Item field 98 indexes itemSprites, and an
    /// empty slot (0) uses sprite 0.
    /// </summary>
    private Sprite GetEquipIcon(int key, int id)
    {
        int itemId = int.Parse(DateFile.instance.GetActorDate(key, id, false));
        Sprite result;
        if (itemId == 0)
        {
            result = GetSprites.instance.itemSprites[0];
        }
        else
        {
            result = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98, true))];
        }

        return result;
    }

    /// <summary>
    /// Previews swapping oldEquipId for newEquipId on acotrId. Each base stat is read twice through
    /// BaseAttr, once with 0 and once with the flat item difference as the extra amount. Example:
    /// if the new item gives 5 in field 50061+i and the old one gives 2, BaseAttr receives 3, and
    /// the shown delta is whatever BaseAttr returns for that.
    /// </summary>
    public void ShowAttChange(int oldEquipId, int newEquipId)
    {
        for (int i = 0; i < 6; i++)
        {
            int oldAttr = DateFile.instance.BaseAttr(acotrId, i, 0);
            int newAttr = DateFile.instance.BaseAttr(acotrId, i,
                int.Parse(DateFile.instance.GetItemDate(newEquipId, 50061 + i, true)) -
                int.Parse(DateFile.instance.GetItemDate(oldEquipId, 50061 + i, true)));
            // Percent bonuses from fields 51361+i do not pass through BaseAttr, so the raw
            // difference is shown.
            int oldPercent = int.Parse(DateFile.instance.GetItemDate(oldEquipId, 51361 + i, true));
            int percentChange = int.Parse(DateFile.instance.GetItemDate(newEquipId, 51361 + i, true)) - oldPercent;
            // The text is rebuilt each call. Gains use colour 20004 and losses 20010, and a flat
            // part and a percent part are joined with " / ".
            baseAttChangeText[i].text = "";
            if (newAttr != oldAttr)
            {
                baseAttChangeText[i].text += ((newAttr > oldAttr)
                    ? DateFile.instance.SetColoer(20004, "+" + (newAttr - oldAttr), false)
                    : DateFile.instance.SetColoer(20010, "-" + (oldAttr - newAttr), false));
            }

            if (percentChange != 0)
            {
                if (baseAttChangeText[i].text != "")
                {
                    baseAttChangeText[i].text += " / ";
                }

                baseAttChangeText[i].text += ((percentChange > 0)
                    ? DateFile.instance.SetColoer(20004, string.Format("+{0}%", percentChange), false)
                    : DateFile.instance.SetColoer(20010, string.Format("-{0}%", Mathf.Abs(percentChange)), false));
            }

            // The row's parent is visible only when either the flat or the percent value changed.
            baseAttChangeText[i].transform.parent.gameObject.SetActive(newAttr != oldAttr || percentChange != 0);
        }

        // Any nonzero ActorIsInBattle result counts as true for GetDeferDefuse.
        bool isMianActorTeam = DateFile.instance.ActorIsInBattle(acotrId) != 0;
        // Six defence values follow the same pattern. Flat fields 50081+j go through
        // GetDeferDefuse, while percent fields 51367+j are shown as raw differences.
        for (int j = 0; j < 6; j++)
        {
            int deferDefuse =
                BattleVaule.instance.GetDeferDefuse(true, acotrId, isMianActorTeam, j, 0);
            int newDefuse = BattleVaule.instance.GetDeferDefuse(true, acotrId, isMianActorTeam, j,
                int.Parse(DateFile.instance.GetItemDate(newEquipId, 50081 + j, true)) -
                int.Parse(DateFile.instance.GetItemDate(oldEquipId, 50081 + j, true)));
            int oldDefPercent = int.Parse(DateFile.instance.GetItemDate(oldEquipId, 51367 + j, true));
            int defPercentChange = int.Parse(DateFile.instance.GetItemDate(newEquipId, 51367 + j, true)) - oldDefPercent;
            defAttChangeText[j].text = "";
            if (newDefuse != deferDefuse)
            {
                defAttChangeText[j].text += ((newDefuse > deferDefuse)
                    ? DateFile.instance.SetColoer(20004, "+" + (newDefuse - deferDefuse), false)
                    : DateFile.instance.SetColoer(20010, "-" + (deferDefuse - newDefuse), false));
            }

            if (defPercentChange != 0)
            {
                if (defAttChangeText[j].text != "")
                {
                    defAttChangeText[j].text += " / ";
                }

                defAttChangeText[j].text += ((defPercentChange > 0)
                    ? DateFile.instance.SetColoer(20004, string.Format("+{0}%", defPercentChange), false)
                    : DateFile.instance.SetColoer(20010, string.Format("-{0}%", Mathf.Abs(defPercentChange)), false));
            }

            defAttChangeText[j].transform.parent.gameObject.SetActive(newDefuse != deferDefuse || defPercentChange != 0);
        }

        // Two max values, from item fields 50032 and 50033, are shown as raw differences with no
        // percent part.
        for (int k = 0; k < 2; k++)
        {
            int oldMaxValue = int.Parse(DateFile.instance.GetItemDate(oldEquipId, 50032 + k, true));
            int maxChange = int.Parse(DateFile.instance.GetItemDate(newEquipId, 50032 + k, true)) - oldMaxValue;
            maxHspChangeText[k].text = "";
            if (maxChange != 0)
            {
                maxHspChangeText[k].text += ((maxChange > 0)
                    ? DateFile.instance.SetColoer(20004, "+" + maxChange, false)
                    : DateFile.instance.SetColoer(20010, "-" + Mathf.Abs(maxChange), false));
            }

            maxHspChangeText[k].transform.parent.gameObject.SetActive(maxChange != 0);
        }

        // Keyed by otherAttrIds entries, and only nonzero changes are added. Dictionary.Add throws
        // on a repeated key, so otherAttrIds must hold distinct ids.
        Dictionary<int, string> dictionary = new Dictionary<int, string>();
        for (int l = 0; l < otherAttrIds.Length; l++)
        {
            int oldOther = int.Parse(DateFile.instance.GetItemDate(oldEquipId, 50000 + otherAttrIds[l], true));
            int otherChange = int.Parse(DateFile.instance.GetItemDate(newEquipId, 50000 + otherAttrIds[l], true)) - oldOther;
            if (otherChange != 0)
            {
                int[] colors = new int[2];
                // colors[0] marks an increase and colors[1] a decrease. The pair is reversed for
                // ids 1103 and 1104, and 1105 uses 20008 for both directions.
                if (otherAttrIds[l] == 1103 || otherAttrIds[l] == 1104)
                {
                    colors[0] = 20010;
                    colors[1] = 20004;
                }
                else
                {
                    if (otherAttrIds[l] == 1105)
                    {
                        colors[0] = 20008;
                        colors[1] = 20008;
                    }
                    else
                    {
                        colors[0] = 20004;
                        colors[1] = 20010;
                    }
                }

                // Formatting by id: 71 to 73 are plain integers. 1101, 1102 and 1109 are divided
                // by 100 with two decimals (250 gives "+2.50"), and 1111 is divided by 10 (25
                // gives "+2.50"). All other ids are shown as percentages. Each string starts with
                // two spaces.
                dictionary.Add(otherAttrIds[l],
                    (otherAttrIds[l] == 71 || otherAttrIds[l] == 72 || otherAttrIds[l] == 73)
                        ? DateFile.instance.SetColoer((otherChange > 0) ? colors[0] : colors[1],
                            (otherChange > 0) ? ("  +" + otherChange) : ("  -" + Mathf.Abs(otherChange)), false)
                        : ((otherAttrIds[l] == 1101 || otherAttrIds[l] == 1102 || otherAttrIds[l] == 1109)
                        ? DateFile.instance.SetColoer((otherChange > 0) ? colors[0] : colors[1],
                            (otherChange > 0) ? ("  +" + ((float) otherChange / 100f).ToString("f2")) : ("  -" + ((float) Mathf.Abs(otherChange) / 100f).ToString("f2")), false)
                        : ((otherAttrIds[l] == 1111)
                        ? DateFile.instance.SetColoer((otherChange > 0) ? colors[0] : colors[1],
                            (otherChange > 0) ? ("  +" + ((float) otherChange / 10f).ToString("f2")) : ("  -" + ((float) Mathf.Abs(otherChange) / 10f).ToString("f2")), false)
                        : DateFile.instance.SetColoer((otherChange > 0) ? colors[0] : colors[1],
                            (otherChange > 0) ? string.Format("  +{0}%", otherChange) : string.Format("  -{0}%", Mathf.Abs(otherChange)), false))));
            }
        }

        // UpdateOtherAttText runs only when some other attribute changed; otherwise that text is
        // left as it was.
        if (dictionary.Count > 0)
        {
            UpdateOtherAttText(acotrId, dictionary);
        }
    }

    /// <summary>
    /// Hides the three sets of preview rows and passes null to UpdateOtherAttText to clear the
    /// other-attribute preview.
    /// </summary>
    public void ShowAttChangeEnd()
    {
        for (int i = 0; i < baseAttChangeText.Length; i++)
        {
            baseAttChangeText[i].transform.parent.gameObject.SetActive(false);
        }

        for (int j = 0; j < defAttChangeText.Length; j++)
        {
            defAttChangeText[j].transform.parent.gameObject.SetActive(false);
        }

        for (int k = 0; k < maxHspChangeText.Length; k++)
        {
            maxHspChangeText[k].transform.parent.gameObject.SetActive(false);
        }

        UpdateOtherAttText(acotrId, null);
    }

    private void Awake()
    {
        // Sets the static instance in Awake, so it exists before any Start runs.
        instance = this;
    }

    private void Start()
    {
        actorMenu.SetActive(false);
        acotrId = DateFile.instance.MianActorID();
        // Labels are split on '|' and indexed by position, so each label array must not be longer
        // than its source string has pieces.
        actorMenuToggleNameText.text = DateFile.instance.massageDate[1003][0].Split('|')[1];
        actorMenu.transform.localPosition = new Vector3(0f, 0f, 0f);
        actorTeam.transform.localPosition = new Vector3(20f, -20f, 0f);
        actorEquips.transform.localPosition = new Vector3(270f, -20f, 0f);
        actorItems.transform.localPosition = new Vector3(270f, -20f, 0f);
        actorSkills.transform.localPosition = new Vector3(270f, -20f, 0f);
        actorPeople.transform.localPosition = new Vector3(270f, -20f, 0f);
        actorGongFa.transform.localPosition = new Vector3(270f, -20f, 0f);
        actorMassage.transform.localPosition = new Vector3(270f, -20f, 0f);
        skillViewBack.transform.localPosition = new Vector3(50f, -50f, 0f);
        gongFaEquipViewBack.transform.localPosition = new Vector3(50f, -50f, 0f);
        for (int i = 0; i < titleNameText.Length; i++)
        {
            titleNameText[i].text = DateFile.instance.massageDate[1003][1].Split('|')[i];
        }

        for (int j = 0; j < baseAttrNames.Length; j++)
        {
            baseAttrNames[j].text = DateFile.instance.actorAttrDate[j][0];
        }

        for (int k = 0; k < samsaraActorAttName.Length; k++)
        {
            samsaraActorAttName[k].text = DateFile.instance.actorAttrDate[k][0];
        }

        for (int l = 0; l < resourceName.Length; l++)
        {
            resourceName[l].text = DateFile.instance.resourceDate[l][1];
        }

        // Exactly five team rows are filled, so each of the three team text arrays needs at least
        // five entries.
        for (int m = 0; m < 5; m++)
        {
            teamAttackText[m].text = DateFile.instance.actorAttrDate[23][0];
            teamDefText[m].text = DateFile.instance.actorAttrDate[24][0];
            teamPlanText[m].text = DateFile.instance.actorAttrDate[25][0];
        }

        for (int n = 0; n < teamListToggle1Name.Length; n++)
        {
            teamListToggle1Name[n].text = DateFile.instance.massageDate[1002][0].Split('|')[n];
        }

        for (int toggle2Index = 0; toggle2Index < teamListToggle2Name.Length; toggle2Index++)
        {
            teamListToggle2Name[toggle2Index].text = DateFile.instance.massageDate[1002][1].Split('|')[toggle2Index];
        }

        for (int toggle3Index = 0; toggle3Index < teamListToggle3Name.Length; toggle3Index++)
        {
            teamListToggle3Name[toggle3Index].text = DateFile.instance.massageDate[1002][2].Split('|')[toggle3Index];
        }

        for (int skillIndex = 0; skillIndex < skillNameTexts.Length; skillIndex++)
        {
            // The skill group type is parsed from the text after the comma in the transform name.
            // Each group has 9 children named "SkillName,n" with a "Text,n" child, and each label
            // comes from skillDate via the id in baseSkillDate[skillTyp][1+n].
            int skillTyp = int.Parse(skillNameTexts[skillIndex].name.Split(',')[1]);
            for (int nameIndex = 0; nameIndex < 9; nameIndex++)
            {
                skillNameTexts[skillIndex].Find("SkillName," + nameIndex).Find("Text," + nameIndex).GetComponent<Text>().text =
                    DateFile.instance.skillDate[int.Parse(DateFile.instance.baseSkillDate[skillTyp][1 + nameIndex])][0];
            }
        }

        for (int baseIndex = 0; baseIndex < baseSkill.Length; baseIndex++)
        {
            Transform transform = baseSkill[baseIndex];
            // Base skill rows also carry their baseSkillDate key after a comma in the object name.
            transform.Find("NameText").GetComponent<Text>().text = DateFile.instance.baseSkillDate[
                int.Parse(transform.gameObject.name.Split(',')[1])][0];
        }

        for (int mianIndex = 0; mianIndex < baseMianActorSkill.Length; mianIndex++)
        {
            Transform transform2 = baseMianActorSkill[mianIndex];
            transform2.Find("NameText").GetComponent<Text>().text = DateFile.instance.baseSkillDate[
                int.Parse(transform2.gameObject.name.Split(',')[1])][0];
        }

        // ShowAttChangeEnd runs last so the preview rows start hidden.
        injuryTyp = 7;
        SetTweener();
        ShowAttChangeEnd();
    }

    /// <summary>
    /// Checked every frame: each tween plays while its object is visible in the hierarchy and
    /// pauses otherwise.
    /// </summary>
    private void Update()
    {
        if (heartImage.gameObject.activeInHierarchy)
        {
            heartImage.DOPlayForward();
            heartAnimations.DOPlayForward();
        }
        else
        {
            heartImage.DOPause();
            heartAnimations.DOPause();
        }

        if (maxQiBack.activeInHierarchy)
        {
            maxQiAnimations.DOPlayForward();
        }
        else
        {
            maxQiAnimations.DOPause();
        }
    }

    /// <summary>
    /// Other code sets these flags, and this method hides the matching object once and resets the
    /// flag. Only useItemDes entries 1 to 3 are handled here.
    /// </summary>
    private void LateUpdate()
    {
        if (itemDes1End)
        {
            itemDes1End = false;
            useItemDes[1].gameObject.SetActive(false);
        }

        if (itemDes2End)
        {
            itemDes2End = false;
            useItemDes[2].gameObject.SetActive(false);
        }

        if (itemDes3End)
        {
            itemDes3End = false;
            useItemDes[3].gameObject.SetActive(false);
        }

        if (equipOffEnd)
        {
            equipOffEnd = false;
            equipOff.SetActive(false);
        }

        if (teamDropEnd)
        {
            teamDropEnd = false;
            teamDropEndGameObject.SetActive(false);
        }

        if (teamOffEnd)
        {
            teamOffEnd = false;
            teamOffGameObject.SetActive(false);
        }
    }
}
