/*
 * Acts as a drop target that reacts to a dragged UI object according to its dropObjectTyp code. On
 * pointer enter it tints containerImage with highlightColor, and for codes 0 and 1 it previews an
 * attribute change. Pointer exit restores the color and ends that preview. A drop restores the
 * color, runs the branch for the code, then plays a sound, calls WindowSwitch and stores the code
 * in DropUpdate.instance.updateId. All three handlers need a containerImage and an inactive battle
 * window, and the dragged object's DragObject must list dropDesImage among its destinations. Ids
 * are read from GameObject names split on commas, field 1 holding the main id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropObject : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// A drag reaches this target only when the dragged DragObject's dragDes list contains this
    /// image.
    /// </summary>
    public Image dropDesImage;
    /// <summary>
    /// The graphic that gets highlighted; when null, all three pointer handlers do nothing. In
    /// codes 2 and 9 the name of its parent supplies an id in field 1.
    /// </summary>
    public Image containerImage;
    /// <summary>
    /// Picks the branch in OnDrop and OnPointerEnter; after a completed drop it is also written to
    /// DropUpdate.instance.updateId.
    /// </summary>
    public int dropObjectTyp;
    private Color normalColor;
    private readonly Color highlightColor = Color.white; // Change this to the color you want when highlighted

    /// <summary>
    /// Reads the container's color on every enable rather than once, so a changed base color is
    /// picked up the next time the object is enabled.
    /// </summary>
    public void OnEnable()
    {
        if (containerImage != null)
        {
            normalColor = containerImage.color;
        }
    }
    /// <summary>
    /// A return inside a case skips the sound, WindowSwitch and updateId steps after the switch, so
    /// only completed branches reach them.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (containerImage == null)
        {
            return;
        }
        if (BattleSystem.instance.battleWindow.activeSelf)
        {
            return;
        }
        var dropDes = GetDropDes(eventData);
        if (dropDes == null || !dropDes.Contains(dropDesImage))
        {
            return;
        }
        // Sound id handed to PlayeSE after the switch; only code 401 replaces it, with 6.
        int typ = 8;
        // Main actor id used by codes 2, 3, 201, 202 and 305.
        int mainId = DateFile.instance.MianActorID();
        // Set before the switch, so the highlight is cleared even when a case then returns early.
        containerImage.color = normalColor;

        switch (dropObjectTyp)
        {
            case 0:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                // This object's name field 1 is the slot key. A dragged name with more than two
                // fields means a slot-to-slot swap: with target "x,5" and dragged "y,3,3", slot 5
                // holding A and slot 3 holding B end as slot 3 = A and slot 5 = B. The swap writes
                // actorsDate directly; otherwise dragged field 1 is an item id equipped through
                // SetActorEquip.
                int partId = int.Parse(name.Split(',')[1]);
                if (eventData.pointerDrag.gameObject.name.Split(',').Length > 2)
                {
                    int equip1_id = int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, partId, false));
                    int equip2_id = int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]), false));
                    DateFile.instance.actorsDate[ActorMenu.instance.acotrId][int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[2])] = equip1_id.ToString();
                    DateFile.instance.actorsDate[ActorMenu.instance.acotrId][partId] = equip2_id.ToString();
                }
                else
                {
                    DateFile.instance.SetActorEquip(ActorMenu.instance.acotrId, partId, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]));
                }
                // Moves teaching step 101 on to 102, closing teaching windows 2 and 4 and opening
                // 5.
                if (DateFile.instance.teachingOpening == 101)
                {
                    DateFile.instance.teachingOpening = 102;
                    Teaching.instance.RemoveTeachingWindow(2);
                    Teaching.instance.RemoveTeachingWindow(4);
                    Teaching.instance.SetTeachingWindow(5);
                }
                // Refreshes the actor list face, the world-map player and the path to the current
                // target place, since equipment changed.
                ActorMenu.instance.UpdateActorListFace();
                WorldMapSystem.instance.UpdateWorldMapPlayer();
                WorldMapSystem.instance.UpdateMovePath(WorldMapSystem.instance.targetPlaceId);
                DateFile.instance.needUpdateFace = true;
                break;
            case 1:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                // Unequipping is allowed only while no teaching step is open.
                if (DateFile.instance.teachingOpening != 0)
                {
                    return;
                }
                // Dragged field 1 is a slot key; the item id is read from that slot before the
                // slot is cleared.
                int itemId = int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]), false));
                // While toggle 0 is off, turns on the toggle indexed by the item's value under key
                // 1, so the list the item returns to is selected.
                if ((!ActorMenu.instance.equipToggles[0].isOn))
                {
                    ActorMenu.instance.equipToggles[int.Parse(DateFile.instance.GetItemDate(itemId, 1))].isOn = true;
                }
                // Equipping id 0 empties the slot.
                DateFile.instance.SetActorEquip(ActorMenu.instance.acotrId, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]), 0);
                ActorMenu.instance.UpdateActorListFace();
                WorldMapSystem.instance.UpdateWorldMapPlayer();
                WorldMapSystem.instance.UpdateMovePath(WorldMapSystem.instance.targetPlaceId);
                if (DateFile.instance.battleStart)
                {
                    StartBattle.instance.UpdateBattlerFace();
                }
                DateFile.instance.needUpdateFace = true;
                break;
            case 2:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                // Receiver id comes from the container's parent name; the giver is the actor shown
                // in ActorMenu.
                int acotrId = int.Parse(this.containerImage.transform.parent.gameObject.name.Split(',')[1]);
                // With team changes locked, both giver and receiver must be in acotrTeamDate;
                // otherwise a tip built from message 304 entry 0 or 1 is shown and nothing moves.
                if (ActorMenu.instance.cantChanageTeam)
                {
                    if (!DateFile.instance.acotrTeamDate.Contains(ActorMenu.instance.acotrId))
                    {
                        float x = -770f;
                        float y = 365f;
                        TipsWindow.instance.SetTips(0, new string[] { DateFile.instance.SetColoer(20008, DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, 0, false), false) + DateFile.instance.massageDate[304][0] }, 180, x, y, 400);
                        return;
                    }
                    if (!DateFile.instance.acotrTeamDate.Contains(acotrId))
                    {
                        float x2 = -400f;
                        float y2 = 315f;
                        TipsWindow.instance.SetTips(0, new string[] { DateFile.instance.SetColoer(20008, DateFile.instance.GetActorDate(acotrId, 0, false), false) + DateFile.instance.massageDate[304][1] }, 180, x2, y2, 400);
                        return;
                    }
                }
                int itemId3 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                // Mood and favor change only when the giver is not the main actor and
                // giveItemsDate has no record of this item for the giver.
                if (ActorMenu.instance.acotrId != mainId)
                {
                    bool exists = DateFile.instance.giveItemsDate.ContainsKey(ActorMenu.instance.acotrId) && DateFile.instance.giveItemsDate[ActorMenu.instance.acotrId].ContainsKey(itemId3);
                    if (!exists)
                    {
                        // gg is a percentage applied to favor. A match on key 202 gives mood 2 and
                        // gg 200 and sets key 207; otherwise a match on key 203 gives mood 1 and
                        // gg 50 and sets key 208. A nonzero key 27 then forces mood 2 and adds 100
                        // more, so gg can reach 300 or 150, and it also lowers mood by the item's
                        // key 103 value.
                        int mood = 0;
                        int gg = 100;
                        int type = int.Parse(DateFile.instance.GetItemDate(itemId3, 5));
                        if (type == int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, 202, false)))
                        {
                            mood = 2;
                            gg += 100;
                            DateFile.instance.actorsDate[ActorMenu.instance.acotrId][207] = "1";
                        }
                        else if (type == int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, 203, false)))
                        {
                            mood = 1;
                            gg -= 50;
                            DateFile.instance.actorsDate[ActorMenu.instance.acotrId][208] = "1";
                        }
                        if (int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, 27, false)) != 0)
                        {
                            mood = 2;
                            gg += 100;
                            DateFile.instance.SetActorMood(ActorMenu.instance.acotrId, -int.Parse(DateFile.instance.GetItemDate(itemId3, 103)), 100);
                        }
                        // Finds the list entry whose name field 1 is the giver, shows only
                        // moodFace[mood] and leaves the loop after the first match.
                        for (int j = 0; j < ActorMenu.instance.listActorsHolder.childCount; j++)
                        {
                            Transform child = ActorMenu.instance.listActorsHolder.GetChild(j);
                            if (int.Parse(child.name.Split(',')[1]) == ActorMenu.instance.acotrId)
                            {
                                GameObject[] moodFace = child.GetComponent<SetListActor>().moodFace;
                                for (int k = 0; k < moodFace.Length; k++)
                                {
                                    bool isOn = k == mood;
                                    moodFace[k].SetActive(isOn);
                                    if (isOn)
                                    {
                                        Component[] componentsInChildren = moodFace[k].GetComponentsInChildren<Component>();
                                        foreach (Component compo in componentsInChildren)
                                        {
                                            // Each Graphic is set fully opaque at once and then
                                            // fades to zero over 5 seconds, ignoring time scale.
                                            if (compo is Graphic)
                                            {
                                                (compo as Graphic).CrossFadeAlpha(1f, 0f, true);
                                                (compo as Graphic).CrossFadeAlpha(0f, 5f, true);
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        }
                        // Integer math: with key 102 = 30, gg 200 gives 60, gg 50 gives 15 and gg
                        // 150 gives 45. The result is added to the giver's key 210 and passed
                        // negated to ChangeFavor.
                        int favor = int.Parse(DateFile.instance.GetItemDate(itemId3, 102)) * gg / 100;
                        DateFile.instance.actorsDate[ActorMenu.instance.acotrId][210] = (int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, 210, false)) + favor).ToString();
                        DateFile.instance.ChangeFavor(ActorMenu.instance.acotrId, -favor, false, false);
                    }
                }

                // The transfer runs in every case that got past the team checks: AddGiveItems
                // records the item under the receiver, then one unit moves from giver to receiver.
                DateFile.instance.AddGiveItems(acotrId, itemId3);
                DateFile.instance.ChangeTwoActorItem(ActorMenu.instance.acotrId, acotrId, itemId3, 1, -1);
                ActorMenu.instance.UpdateActorListFavor();
                break;
            case 3:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                int itemId2 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                // A positive key 2012 adds that amount to the main actor's key 706, even when
                // another actor is shown, and removes one item from the shown actor. Otherwise the
                // item changes health by key 13 and poisons, and loses 1 hp.
                int drinkFood2 = int.Parse(DateFile.instance.GetItemDate(itemId2, 2012));
                if (drinkFood2 > 0)
                {
                    DateFile.instance.actorsDate[mainId][706] = (int.Parse(DateFile.instance.GetActorDate(mainId, 706, false)) + drinkFood2).ToString();
                    DateFile.instance.LoseItem(ActorMenu.instance.acotrId, itemId2, 1, true, true);
                    // Color id is 20001 plus the item's key 8 value.
                    TipsWindow.instance.SetTips(21, new string[] { DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(itemId2, 8)), DateFile.instance.GetItemDate(itemId2, 0, false), false), drinkFood2.ToString() }, 300, -770f, 325f);
                }
                else
                {
                    ActorMenu.instance.ChangeHealth(ActorMenu.instance.acotrId, int.Parse(DateFile.instance.GetItemDate(itemId2, 13)));
                    // Six poison entries sit at keys 71 to 76 and map to poison indexes 0 to 5,
                    // each scaled by 10.
                    for (int i = 0; i < 6; i++)
                    {
                        int poison = int.Parse(DateFile.instance.GetItemDate(itemId2, 71 + i));
                        if (poison != 0)
                        {
                            ActorMenu.instance.ChangePoison(ActorMenu.instance.acotrId, i, poison * 10);
                        }
                    }
                    DateFile.instance.ChangeItemHp(ActorMenu.instance.acotrId, itemId2, -1);
                }
                break;
            case 4:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                int itemId4 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                // Per index, key 61+j is applied at ×5 and key 71+j at ×10, or ×1 when key 4
                // equals 4: a value of 3 yields 30 or 3.
                for (int j = 0; j < 6; j++)
                {
                    int poisonCure = int.Parse(DateFile.instance.GetItemDate(itemId4, 61 + j));
                    if (poisonCure != 0)
                    {
                        ActorMenu.instance.ChangePoison(ActorMenu.instance.acotrId, j, poisonCure * 5);
                    }
                    int poison = int.Parse(DateFile.instance.GetItemDate(itemId4, 71 + j));
                    if (poison != 0)
                    {
                        int rate = 10;
                        if (int.Parse(DateFile.instance.GetItemDate(itemId4, 4)) == 4)
                        {
                            rate = 1;
                        }
                        ActorMenu.instance.ChangePoison(ActorMenu.instance.acotrId, j, poison * rate);
                    }
                }
                // A key 6 of 1 consumes one item; otherwise the item loses 1 hp.
                if (int.Parse(DateFile.instance.GetItemDate(itemId4, 6)) == 1)
                {
                    DateFile.instance.LoseItem(ActorMenu.instance.acotrId, itemId4, 1, true, true);
                }
                else
                {
                    DateFile.instance.ChangeItemHp(ActorMenu.instance.acotrId, itemId4, -1);
                }
                break;
            case 5:
                // An actor already in the team can't be placed again; otherwise the team slot
                // named by this object's field 1 receives the dragged actor id.
                if (DateFile.instance.acotrTeamDate.Contains(int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1])))
                {
                    return;
                }
                DateFile.instance.acotrTeamDate[int.Parse(this.name.Split(',')[1])] = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                break;
            case 6:
                // Dragged field 1 is used as a team slot index and emptied with -1.
                DateFile.instance.acotrTeamDate[int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1])] = -1;
                break;
            case 7:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                int itemId5 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                // Key 39 is scaled by 10, then poisons as in the other cases, and the item loses 1
                // hp.
                ActorMenu.instance.ChangeMianQi(ActorMenu.instance.acotrId, int.Parse(DateFile.instance.GetItemDate(itemId5, 39)) * 10);
                for (int j = 0; j < 6; j++)
                {
                    int poison = int.Parse(DateFile.instance.GetItemDate(itemId5, 71 + j));
                    if (poison != 0)
                    {
                        ActorMenu.instance.ChangePoison(ActorMenu.instance.acotrId, j, poison * 10);
                    }
                }
                DateFile.instance.ChangeItemHp(ActorMenu.instance.acotrId, itemId5, -1);
                break;
            case 8:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                // Merges the dragged item into the item under the pointer, read from
                // pointerEnter's name. Hp is key 901 and the maximum is key 902. With from 40 and
                // target 70 of 100, fill is 30 and rest is 10; the rest goes first to the
                // four-argument ChangeItemHp call and then to hp.
                int fromItemId = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                int toItemId = int.Parse(eventData.pointerEnter.gameObject.name.Split(',')[1]);
                int fromHp = int.Parse(DateFile.instance.GetItemDate(fromItemId, 901));
                int toHp = int.Parse(DateFile.instance.GetItemDate(toItemId, 901));
                int toMaxHp = int.Parse(DateFile.instance.GetItemDate(toItemId, 902));
                int restHp = fromHp;
                if (toMaxHp > toHp)
                {
                    int fillHp = Mathf.Min(toMaxHp - toHp, fromHp);
                    DateFile.instance.ChangeItemHp(ActorMenu.instance.acotrId, toItemId, fillHp);
                    restHp -= fillHp;
                }
                if (restHp > 0)
                {
                    DateFile.instance.ChangeItemHp(ActorMenu.instance.acotrId, toItemId, 0, restHp);
                    DateFile.instance.ChangeItemHp(ActorMenu.instance.acotrId, toItemId, restHp);
                }
                bool add = DateFile.instance.itemsChangeDate.ContainsKey(fromItemId);
                bool impr = DateFile.instance.itemsChangeDate.ContainsKey(toItemId);
                // Re-read after the hp calls and clamped to at least 1, so the divisions below
                // can't divide by zero.
                int maxHp = Mathf.Max(int.Parse(DateFile.instance.GetItemDate(toItemId, 902)), 1);
                // Each poison is the two items' itemsChangeDate values weighted by their pre-merge
                // hp over maxHp, floored at 0. Items without an itemsChangeDate entry add nothing.
                for (int j = 0; j < 6; j++)
                {
                    int poison = 0;
                    if (add && DateFile.instance.itemsChangeDate[fromItemId].ContainsKey(71 + j))
                    {
                        poison += DateFile.instance.itemsChangeDate[fromItemId][71 + j] * fromHp / maxHp;
                    }
                    if (impr && DateFile.instance.itemsChangeDate[toItemId].ContainsKey(71 + j))
                    {
                        poison += DateFile.instance.itemsChangeDate[toItemId][71 + j] * toHp / maxHp;
                    }
                    DateFile.instance.ChangItemDate(toItemId, 71 + j, Mathf.Max(poison, 0));
                }
                // Keys 50501–50516 and 50601–50614 blend the same way, truncating each term:
                // values 10 at hp 40 and 20 at hp 70 with maxHp 110 give 3 + 12 = 15.
                for (int j = 0; j < 16; j++)
                {
                    DateFile.instance.itemsDate[toItemId][50501 + j] = (int.Parse(DateFile.instance.GetItemDate(fromItemId, 50501 + j)) * fromHp / maxHp + int.Parse(DateFile.instance.GetItemDate(toItemId, 50501 + j)) * toHp / maxHp).ToString();
                }
                for (int j = 0; j < 14; j++)
                {
                    DateFile.instance.itemsDate[toItemId][50601 + j] = (int.Parse(DateFile.instance.GetItemDate(fromItemId, 50601 + j)) * fromHp / maxHp + int.Parse(DateFile.instance.GetItemDate(toItemId, 50601 + j)) * toHp / maxHp).ToString();
                }
                // The source item is removed after its values have been read.
                DateFile.instance.LoseItem(ActorMenu.instance.acotrId, fromItemId, 1, true, true);
                break;
            case 9:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                // The id from the container's parent name is the second index into the shown
                // actor's actorInjuryDate.
                int acotrId2 = int.Parse(this.containerImage.transform.parent.gameObject.name.Split(',')[1]);
                int cureItemId = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                // Cure amounts use absolute values of keys 11 and 12. When the stored injury
                // exceeds three times the cure, the cure drops to a fifth: cure 20 against 70
                // becomes 4. RemoveInjury receives the amount negated.
                int outerCure = Mathf.Abs(int.Parse(DateFile.instance.GetItemDate(cureItemId, 11)));
                if (outerCure > 0)
                {
                    if (DateFile.instance.actorInjuryDate[ActorMenu.instance.acotrId][acotrId2] > outerCure * 3)
                    {
                        outerCure /= 5;
                    }
                    DateFile.instance.RemoveInjury(ActorMenu.instance.acotrId, acotrId2, -outerCure);
                }
                int innerCure = Mathf.Abs(int.Parse(DateFile.instance.GetItemDate(cureItemId, 12)));
                if (innerCure > 0)
                {
                    if (DateFile.instance.actorInjuryDate[ActorMenu.instance.acotrId][acotrId2] > innerCure * 3)
                    {
                        innerCure /= 5;
                    }
                    DateFile.instance.RemoveInjury(ActorMenu.instance.acotrId, acotrId2, -innerCure);
                }
                for (int j = 0; j < 6; j++)
                {
                    int poison = int.Parse(DateFile.instance.GetItemDate(cureItemId, 71 + j));
                    if (poison != 0)
                    {
                        ActorMenu.instance.ChangePoison(ActorMenu.instance.acotrId, j, poison * 10);
                    }
                }
                DateFile.instance.ChangeItemHp(ActorMenu.instance.acotrId, cureItemId, -1);
                break;
            case 10:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                // A nonzero key 50 and key 52 grant item key 52 plus key 996 / 5, so 1000 and 12
                // give 1002.
                int scrapItemId = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                if (int.Parse(DateFile.instance.GetItemDate(scrapItemId, 50)) != 0)
                {
                    int newItemId = int.Parse(DateFile.instance.GetItemDate(scrapItemId, 52));
                    if (newItemId != 0)
                    {
                        newItemId += int.Parse(DateFile.instance.GetItemDate(scrapItemId, 996)) / 5;
                        DateFile.instance.GetItem(ActorMenu.instance.acotrId, newItemId, 1, true, 0, 0);
                    }
                }
                // Random.Range with ints excludes 121, so the amount is 80–120%: key 55 = 50 gives
                // 40 to 60. Resource index is key 44 minus 1.
                int resource = int.Parse(DateFile.instance.GetItemDate(scrapItemId, 55));
                if (resource > 0)
                {
                    UIDate.instance.ChangeResource(ActorMenu.instance.acotrId, int.Parse(DateFile.instance.GetItemDate(scrapItemId, 44)) - 1, resource * UnityEngine.Random.Range(80, 121) / 100, false);
                }
                DateFile.instance.LoseItem(ActorMenu.instance.acotrId, scrapItemId, 1, true, true);
                break;
            case 11:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                // Consumes the whole stack with a single roll: key 55 = 10 and 3 copies give 24 to
                // 36, then all 3 are removed.
                int itemId6 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                int itemCount = DateFile.instance.GetItemNumber(ActorMenu.instance.acotrId, itemId6);
                int resourceAll = int.Parse(DateFile.instance.GetItemDate(itemId6, 55));
                if (resourceAll > 0)
                {
                    UIDate.instance.ChangeResource(ActorMenu.instance.acotrId, int.Parse(DateFile.instance.GetItemDate(itemId6, 44)) - 1, resourceAll * itemCount * UnityEngine.Random.Range(80, 121) / 100, false);
                }
                DateFile.instance.LoseItem(ActorMenu.instance.acotrId, itemId6, itemCount, true, true);
                break;

            // Codes 101–106 fill or clear MakeSystem slots; 105 clears the third-item slot named
            // by the dragged field 1, and 106 fills the one named by this object's field 1.
            case 101:
                MakeSystem.instance.mianItemId = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                break;
            case 102:
                MakeSystem.instance.secondItemId = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                break;
            case 103:
                MakeSystem.instance.mianItemId = 0;
                break;
            case 104:
                MakeSystem.instance.secondItemId = 0;
                break;
            case 105:
                MakeSystem.instance.thirdItemId[int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1])] = 0;
                break;
            case 106:
                MakeSystem.instance.thirdItemId[int.Parse(this.name.Split(',')[1])] = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                break;

            case 201:
                // Moves the whole count the main actor holds to holder -999; 202 moves it back.
                // Each first selects the toggle indexed by item key 4 unless toggle 0 is on.
                int itemId7 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                if (!Warehouse.instance.warehouseItemToggle[0].isOn)
                {
                    Warehouse.instance.warehouseItemToggle[int.Parse(DateFile.instance.GetItemDate(itemId7, 4))].isOn = true;
                }
                DateFile.instance.ChangeTwoActorItem(mainId, -999, itemId7, DateFile.instance.GetItemNumber(mainId, itemId7), -1);
                break;
            case 202:
                int itemId8 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                if (!Warehouse.instance.actorItemToggle[0].isOn)
                {
                    Warehouse.instance.actorItemToggle[int.Parse(DateFile.instance.GetItemDate(itemId8, 4))].isOn = true;
                }
                DateFile.instance.ChangeTwoActorItem(-999, mainId, itemId8, DateFile.instance.GetItemNumber(-999, itemId8), -1);
                break;
            case 301:
                // Codes 301–304 call ShopSystem.ChangeItem with modes 0–3 and the count from
                // dragged name field 3; 301 and 303 also select a list toggle.
                int itemId9 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                if (!ShopSystem.instance.actorItemToggle[0].isOn)
                {
                    ShopSystem.instance.actorItemToggle[int.Parse(DateFile.instance.GetItemDate(itemId9, 4))].isOn = true;
                }
                ShopSystem.instance.ChangeItem(itemId9, 0, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[3]));
                break;
            case 302:
                int itemId10 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                ShopSystem.instance.ChangeItem(itemId10, 1, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[3]));
                break;
            case 303:
                int itemId11 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                if (!ShopSystem.instance.shopItemToggle[0].isOn)
                {
                    ShopSystem.instance.shopItemToggle[int.Parse(DateFile.instance.GetItemDate(itemId11, 4))].isOn = true;
                }
                ShopSystem.instance.ChangeItem(itemId11, 2, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[3]));
                break;
            case 304:
                int itemId12 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                ShopSystem.instance.ChangeItem(itemId12, 3, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[3]));
                break;
            case 305:
                // Unequips the main actor's slot given by dragged field 1.
                DateFile.instance.SetActorEquip(mainId, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]), 0);
                break;

            case 306:
                // Codes 306–309 follow the shop pattern with BookShopSystem, modes 0–3, and no
                // toggles.
                int itemId13 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                BookShopSystem.instance.ChangeItem(itemId13, 0, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[3]));
                break;
            case 307:
                int itemId14 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                BookShopSystem.instance.ChangeItem(itemId14, 1, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[3]));
                break;
            case 308:
                int itemId15 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                BookShopSystem.instance.ChangeItem(itemId15, 2, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[3]));
                break;
            case 309:
                int itemId16 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                BookShopSystem.instance.ChangeItem(itemId16, 3, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[3]));
                break;
            case 401:
                int itemId17 = int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                // Plays sound 6 instead of 8 and opens the fix window for item key 41.
                typ = 6;
                MakeSystem.instance.ShowFixWindow(int.Parse(DateFile.instance.GetItemDate(itemId17, 41)));
                break;
        }
        // Runs only after a completed branch or an unlisted code; an unlisted code still plays
        // sound 8 and stores its code.
        DateFile.instance.PlayeSE(typ);
        WindowManage.instance.WindowSwitch(false, null);
        DropUpdate.instance.updateId = dropObjectTyp;
    }


    /// <summary>
    /// Codes 0 and 1 show an attribute preview: 0 compares the slot's current item with the dragged
    /// one unless it is a swap, and 1 compares against nothing. Most other listed codes only
    /// withhold the highlight for an enemy view or an actor already on the team. Unlisted codes
    /// highlight without further checks.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (containerImage == null)
        {
            return;
        }
        if (BattleSystem.instance.battleWindow.activeSelf)
        {
            return;
        }
        var dropDes = GetDropDes(eventData);
        if (dropDes == null || !dropDes.Contains(dropDesImage))
        {
            return;
        }
        switch (dropObjectTyp)
        {
            case 0:
                if (eventData.pointerDrag.gameObject.name.Split(',').Length > 2)
                {
                    return;
                }
                int equip = int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, int.Parse(name.Split(',')[1]), false));
                int equip2= int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]);
                ActorMenu.instance.ShowAttChange(equip, equip2);
                break;
            case 1:
                ActorMenu.instance.ShowAttChange(int.Parse(DateFile.instance.GetActorDate(ActorMenu.instance.acotrId, int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1]), false)), 0);
                break;
            case 2:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
            case 3:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
            case 4:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
            case 5:
                if (DateFile.instance.acotrTeamDate.Contains(int.Parse(eventData.pointerDrag.gameObject.name.Split(',')[1])))
                {
                    return;
                }
                break;
            case 7:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
            case 8:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
            case 9:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
            case 10:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
            case 11:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
            case 401:
                if (ActorMenu.instance.isEnemy)
                {
                    return;
                }
                break;
        }
        containerImage.color = highlightColor;
    }

    /// <summary>
    /// Restores the color and ends the preview for codes 0 and 1, even where OnPointerEnter
    /// returned early.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (containerImage == null)
        {
            return;
        }
        if (BattleSystem.instance.battleWindow.activeSelf)
        {
            return;
        }
        var dropDes = GetDropDes(eventData);
        if (dropDes == null || !dropDes.Contains(dropDesImage))
        {
            return;
        }
        containerImage.color = normalColor;
        switch (dropObjectTyp)
        {
            case 0:
                ActorMenu.instance.ShowAttChangeEnd();
                break;
            case 1:
                ActorMenu.instance.ShowAttChangeEnd();
                break;
        }
    }

    /// <summary>
    /// Returns null when nothing is dragged or the dragged object has no DragObject; callers treat
    /// null as not meant for this target.
    /// </summary>
    List<Image> GetDropDes(PointerEventData eventData)
    {
        GameObject dragObject = eventData.pointerDrag;
        if (dragObject == null || dragObject.GetComponent<DragObject>() == null)
        {
            return null;
        }
        return dragObject.GetComponent<DragObject>().dragDes;
    }
}
