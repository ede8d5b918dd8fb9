/*
 * Winds down a battle and prepares per-fight AI tuning for both sides of BattleSystem. Closing the
 * end window fades a mask and runs ShowBattleEndMask, which restores world-map state and then
 * either settles the fate of the enemy actor for special battle kinds or hands off to
 * CloseBattleEnd. The end display is a timed chain: ShowBattleRated pops the rating icons,
 * ShowAllGet tweens the gain counters that UpdateGet formats, and after a win ShowBattleBooty and
 * ShowBootyActor run before BattleEndShowOver reveals the close button. Rating flags live in
 * battleRated, set by AddBattleRated and AddWinBattleRated, and joinEnemy filled by EnemyJoin is
 * read by both SetupBattleEndEvent and ShowBootyActor. EnemyBaseAIDate resets the paired AI_ and
 * Player_ fields, and several AI_Set* methods later raise them and trigger GetGongFaScore
 * recalculation.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// Copies battle results back into an actor's lasting data: health, every injury recorded
    /// during the battle, each poison slot and the MianQi value.
    /// </summary>
    private void UpdateActorInjurys(int actorId, int health)
    {
        // Actors whose actor field 6 is non-zero keep their data untouched, and none of the writes
        // below happen for them.
        if (int.Parse(DateFile.instance.GetActorDate(actorId, 6, false)) != 0)
        {
            return;
        }
        // Negative health is stored as 0, so a value of -15 is written as "0".
        DateFile.instance.actorsDate[actorId][12] = Mathf.Max(health, 0).ToString();
        // The keys are copied into a list first, so the loop does not depend on the dictionary
        // staying unchanged while AddInjury runs; only element 0 of each injury entry is passed
        // on.
        List<int> list = new List<int>(DateFile.instance.battleActorsInjurys[actorId].Keys);
        for (int i = 0; i < list.Count; i++)
        {
            DateFile.instance.AddInjury(actorId, list[i], DateFile.instance.battleActorsInjurys[actorId][list[i]][0], true);
        }
        // Poison is re-applied slot by slot, with the slot index as the poison kind and the battle
        // value as the amount.
        for (int j = 0; j < DateFile.instance.battleActorsPoisons[actorId].Length; j++)
        {
            ActorMenu.instance.ChangePoison(actorId, j, DateFile.instance.battleActorsPoisons[actorId][j]);
        }
        ActorMenu.instance.ChangeMianQi(actorId, DateFile.instance.battleActorsMianQi[actorId], 5);
    }

    /// <summary>
    /// The closeButton flag makes repeated clicks harmless: only the first click hides the button,
    /// fades the mask in and starts ShowBattleEndMask.
    /// </summary>
    public void CloseBattleEndWindow()
    {
        if (this.closeButton)
        {
            return;
        }
        this.closeButton = true;
        this.closeBattleEndWindowButton.gameObject.SetActive(false);
        // The mask is shown before its 0.5 second fade, and ShowBattleEndMask waits the same 0.5
        // seconds, so the world-map state changes happen behind a fully opaque mask.
        this.battleEndMask.gameObject.SetActive(true);
        ((Tween)this.battleEndMask.DOFade(1f, 0.5f)).SetEase(Ease.Linear);
        base.StartCoroutine(this.ShowBattleEndMask(0.5f));
    }

    /// <summary>
    /// Runs in two stages of waitTime each: it first restores the map and actor items, then handles
    /// the enemy actor according to battlePeopleTyp. When battlePeopleTyp is 2 or more it clears
    /// the battle state and stops without calling CloseBattleEnd; below 2 it sets up the background
    /// and continues to CloseBattleEnd.
    /// </summary>
    private IEnumerator ShowBattleEndMask(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        StartBattle.instance.CloseStartBattleWindow();
        DateFile.instance.BattleInverseChange(false, false);
        // Item data is rebuilt for every actor who took part, before the player leaves the battle
        // map.
        for (int i = 0; i < this.battleActors.Count; i++)
        {
            ActorMenu.instance.InitItemDynamicData(this.battleActors[i], false, 0f);
        }
        DateFile.instance.playerInBattleMap = false;
        // The camera cuts to the coordinates stored under keys 1000 and 1001 of the current part's
        // map data; the same two keys are read again below as the place for the 150 case.
        DateFile.instance.PartCutIn(int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][1000]), int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][1001]), true);
        StartBattle.instance.battleMapData = null;
        yield return new WaitForSeconds(waitTime);
        // Clears field 1000 of the main enemy; the second wait above has already let the map cut
        // finish.
        DateFile.instance.actorsDate[this.mianEnemyId][1000] = "";
        // num is the actor actually dealt with: battleEndActor itself when its field 8 is 1,
        // otherwise the actor id stored in its field 997.
        int num = int.Parse(DateFile.instance.GetActorDate(this.battleEndActor, 8, false)) != 1 ? int.Parse(DateFile.instance.GetActorDate(this.battleEndActor, 997, false)) : this.battleEndActor;
        StartBattle.battleEndActor = this.battleEndActor;
        // Special battle kinds are settled here: 99 and 152 have their own branches, and every
        // value of 2 or more ends with the reset block below instead of the normal close.
        if (DateFile.instance.battlePeopleTyp >= 2)
        {
            if (DateFile.instance.battlePeopleTyp == 99)
            {
                DateFile.instance.PauseGame();
                DateFile.instance.nowSceneEffectID = 1;
                // The state string becomes "2" when the second event20Battle actor has field 6
                // equal to 1, otherwise "0". playingDoc is set so that the next normal battle end
                // shows message 1017 first.
                DateFile.instance.actorStateDate[this.event20Battle[0]] = (int.Parse(DateFile.instance.GetActorDate(this.event20Battle[1], 6, false)) == 1) ? "2" : "0";
                this.playingDoc = true;
                SceneManager.LoadScene("Main");
            }
            else if (DateFile.instance.battlePeopleTyp == 152)
            {
                // monsterSetTime counts consecutive endings where num is the main actor and drops
                // back to 0 after any other ending.
                if (num == DateFile.instance.MianActorID())
                {
                    StartBattle.instance.monsterSetTime++;
                }
                else
                {
                    StartBattle.instance.monsterSetTime = 0;
                }
                // battleEndDate[21] of 1 relocates or removes num on the world map; any other
                // value takes num out of the current battle instead.
                if (DateFile.instance.battleEndDate[21] == 1)
                {
                    int num2 = int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][1000]);
                    int num3 = int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][1001]);
                    // With life data 150 the actor is placed back at the current part's stored
                    // coordinates and keeps the first nearby-actor id as its move target.
                    if (DateFile.instance.HaveLifeDate(num, 150))
                    {
                        int num4 = Battle.instance.nearByActorID[0];
                        DateFile.instance.actorsPlaceData[num] = new int[]
                        {
                            num2,
                            num3
                        };
                        WorldMapSystem.instance.UpdatePlaceActor(num2, num3);
                        DateFile.instance.MoveInPlace(num2, num3, num, num4, false, false);
                        DateFile.instance.SetActorXXChange(num, 1, true, false);
                        // When the move target is not positive and the place object in slot 23 has
                        // kind 8, slot 26 is replaced by a new list holding only num before the
                        // object is refreshed.
                        if (num4 <= 0 && DateFile.instance.placeObjectDate[num2][num3][23] != null && int.Parse(DateFile.instance.placeObjectDate[num2][num3][23][2]) == 8)
                        {
                            DateFile.instance.placeObjectDate[num2][num3][26] = new List<int>();
                            DateFile.instance.placeObjectDate[num2][num3][26].Add(num);
                            Battle.SetPlaceObject(DateFile.instance.placeObjectDate[num2][num3][23], 0);
                        }
                        DateFile.instance.SetActorIconParticle(num, ActorIconParticlePrefab.Hide);
                    }
                    else if (DateFile.instance.HaveLifeDate(num, 350))
                    {
                        // The table is nested three levels deep, and each innermost int[] is a
                        // lower and upper bound used in Random.Range below.
                        SortedDictionary<int, Dictionary<int, Dictionary<int, int[]>>> sortedDictionary2 = JsonMapper.ToObject<SortedDictionary<int, Dictionary<int, Dictionary<int, int[]>>>>(DateFile.instance.Read(6U, 9446, "EventActorsDate.txt"));
                        List<int> list = new List<int>(sortedDictionary2.Keys);
                        List<int> list2 = new List<int>();
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Only top-level keys no greater than 929 whose map data field 102 is
                            // an empty string may be picked. If none qualify, list2 is empty and
                            // indexing it below throws.
                            if (DateFile.instance.partWorldMapDate[list[i]][102].Length == 0 && list[i] <= 929)
                            {
                                list2.Add(list[i]);
                            }
                        }
                        // Three independent uniform picks choose the top-level key, then num2 and
                        // num3 from the nested keys of that entry.
                        int index = list2[UnityEngine.Random.Range(0, list2.Count)];
                        List<int> list3 = new List<int>(sortedDictionary2[index].Keys);
                        num2 = list3[UnityEngine.Random.Range(0, list3.Count)];
                        List<int> list4 = new List<int>(sortedDictionary2[index][num2].Keys);
                        num3 = list4[UnityEngine.Random.Range(0, list4.Count)];
                        DateFile.instance.actorsPlaceData[num] = new int[]
                        {
                            num2,
                            num3
                        };
                        WorldMapSystem.instance.UpdatePlaceActor(num2, num3);
                        int num4;
                        // At an empty place the move target is drawn from the stored bounds;
                        // Random.Range with ints excludes the upper bound, so bounds {5, 9} give 5
                        // to 8.
                        if (DateFile.instance.GetPlaceActors(num2, num3).Count <= 0)
                        {
                            num4 = UnityEngine.Random.Range(sortedDictionary2[index][num2][num3][0], sortedDictionary2[index][num2][num3][1]);
                        }
                        else
                        {
                            List<int> placeActors = DateFile.instance.GetPlaceActors(num2, num3);
                            // If the place already has actors, there is a 70% chance, or a
                            // certainty when the last actor listed is the main actor, of using the
                            // stored bounds again.
                            if (UnityEngine.Random.Range(0, 100) >= 30 || placeActors[placeActors.Count - 1] == DateFile.instance.MianActorID())
                            {
                                num4 = UnityEngine.Random.Range(sortedDictionary2[index][num2][num3][0], sortedDictionary2[index][num2][num3][1]);
                            }
                            else
                            {
                                // Otherwise the candidate is the last actor id plus one; if that
                                // id is not a key in partWorldMapDate, half the time it is redrawn
                                // from 929 up to the stored upper bound.
                                num4 = placeActors[placeActors.Count - 1] + 1;
                                if (!DateFile.instance.partWorldMapDate.ContainsKey(num4) && UnityEngine.Random.Range(0, 100) < 50)
                                {
                                    num4 = UnityEngine.Random.Range(929, sortedDictionary2[index][num2][num3][1]);
                                }
                                // A candidate still missing from partWorldMapDate, or whose field
                                // 102 parses to anything but 0, falls back to the stored bounds. A
                                // field 102 that is not a number makes int.Parse throw here.
                                if (!DateFile.instance.partWorldMapDate.ContainsKey(num4) || int.Parse(DateFile.instance.partWorldMapDate[num4][102]) != 0)
                                {
                                    num4 = UnityEngine.Random.Range(sortedDictionary2[index][num2][num3][0], sortedDictionary2[index][num2][num3][1]);
                                }
                            }
                        }
                        // Same placement steps as the 150 case, except SetActorXXChange receives 2
                        // instead of 1.
                        DateFile.instance.MoveInPlace(num2, num3, num, num4, false, false);
                        DateFile.instance.SetActorXXChange(num, 2, true, false);
                        if (num4 <= 0 && DateFile.instance.placeObjectDate[num2][num3][23] != null && int.Parse(DateFile.instance.placeObjectDate[num2][num3][23][2]) == 8)
                        {
                            DateFile.instance.placeObjectDate[num2][num3][26] = new List<int>();
                            DateFile.instance.placeObjectDate[num2][num3][26].Add(num);
                            Battle.SetPlaceObject(DateFile.instance.placeObjectDate[num2][num3][23], 0);
                        }
                        DateFile.instance.SetActorIconParticle(num, ActorIconParticlePrefab.Hide);
                    }
                    else
                    {
                        // Without either life flag the actor loses its place entry and an urgent
                        // message of kind 105 is raised with the old coordinates.
                        DateFile.instance.actorsPlaceData.Remove(num);
                        DateFile.instance.GetUrgentMassageLife(105, num, -1, new int[]
                        {
                            num2,
                            num3
                        }, -1, -1, -1, true);
                        MessageIcon.instance.GetAIUrgentMassage(DateFile.instance.mianActorId, 105, num, num2, num3, -1);
                        // One flag per value of actor field 19, so that value must lie in 0 to 16.
                        // Each value adds at most one entry, taken by the first actor in
                        // AllActorList that has it.
                        bool[] array = new bool[17];
                        for (int j = 0; j < DateFile.instance.AllActorList().Count; j++)
                        {
                            int num5 = DateFile.instance.AllActorList()[j];
                            // this.actorId never gets an entry. When its field 151 is 2147483646,
                            // actors whose field 19 is 16 are skipped as well.
                            if (num5 != this.actorId && !array[int.Parse(DateFile.instance.GetActorDate(num5, 19, false))] && (int.Parse(DateFile.instance.GetActorDate(this.actorId, 151, false)) != 2147483646 || int.Parse(DateFile.instance.GetActorDate(num5, 19, false)) != 16))
                            {
                                DateFile.instance.partWorldMapDate[num2][108] += "&" + num5 + "&142&" + num + "&" + num2 + "&" + num3;
                                array[int.Parse(DateFile.instance.GetActorDate(num5, 19, false))] = true;
                            }
                        }
                    }
                }
                else
                {
                    // The actor is redistributed on the map, taken out of the current place and
                    // dropped from the battle and place tables.
                    DateFile.instance.AllMapRandSetEnemy(this.playerPId, this.battleEndActor, 0, false, false, false, -1);
                    DateFile.instance.MoveOutPlace(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, num);
                    WorldMapSystem.instance.SetFavorabilityText(this.actorId);
                    DateFile.instance.battleActorsDate.Remove(num);
                    DateFile.instance.actorsPlaceData.Remove(num);
                    // battleActors and battleActorIcons are used as parallel lists: the icon at
                    // the index of the removed actor is hidden. Only the first match is removed.
                    for (int k = 0; k < this.battleActors.Count; k++)
                    {
                        if (num == this.battleActors[k])
                        {
                            this.battleActors.RemoveAt(k);
                            this.battleActorIcons[k].gameObject.SetActive(false);
                            break;
                        }
                    }
                    for (int l = 0; l < this.enemyBattlerIdDate.Count; l++)
                    {
                        if (num == this.enemyBattlerIdDate[l])
                        {
                            this.enemyBattlerIdDate.RemoveAt(l);
                            break;
                        }
                    }
                    // Same one-entry-per-field-19 filter as above, but entries use code 141, go to
                    // the current part and carry no coordinates.
                    bool[] array2 = new bool[17];
                    for (int m = 0; m < DateFile.instance.AllActorList().Count; m++)
                    {
                        int num6 = DateFile.instance.AllActorList()[m];
                        if (num6 != this.actorId && !array2[int.Parse(DateFile.instance.GetActorDate(num6, 19, false))] && (int.Parse(DateFile.instance.GetActorDate(this.actorId, 151, false)) != 2147483646 || int.Parse(DateFile.instance.GetActorDate(num6, 19, false)) != 16))
                        {
                            DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][108] += "&" + num6 + "&141&" + num;
                            array2[int.Parse(DateFile.instance.GetActorDate(num6, 19, false))] = true;
                        }
                    }
                    DateFile.instance.SetActorXXChange(num, 0, true, false);
                }
            }
            // Resetting battlePeopleTyp to -1 and clearing battleEndDate ensures a later battle
            // end does not reuse these values.
            DateFile.instance.battlePeopleTyp = -1;
            DateFile.instance.battleEndDate = null;
            StartBattle.instance.HideBattleSystemButtons();
            MassageWindow.instance.CloseMassage();
            if (StartBattle.instance.automaticBattle)
            {
                StartBattle.instance.BackSelect();
            }
            // This early exit skips the background setup and CloseBattleEnd below.
            yield break;
        }
        // When bgChange is set, the white background and dark grey text are used; otherwise the
        // normal background and white text.
        NGUITools.GetChildComponent(this.textUpdateBackGround.gameObject.transform.Find("Text"), "Text").GetComponent<Text>().color = (DateFile.instance.bgChange ? new Color(0.27f, 0.27f, 0.27f) : Color.white);
        this.textUpdateBackGround.texture = (DateFile.instance.bgChange ? StartBattle.instance.battleBackgroundWhiteSprites[0].texture : StartBattle.instance.battleBackgroundSprites[0].texture);
        // playingDoc was set by an earlier 99 battle; it is cleared at once so message 1017
        // appears only one time, and CloseBattleEnd starts 0.75 seconds after the box's callback
        // runs.
        if (this.playingDoc)
        {
            this.playingDoc = false;
            DateFile.instance.ShowMassageBox(1017, new List<int>(), delegate ()
            {
                base.StartCoroutine(this.CloseBattleEnd(0.75f));
            }, DateFile.instance.massageDate[1017][2], DateFile.instance.massageDate[1017][3]);
        }
        else
        {
            // battleEndDate[21] of 10 moves the main enemy to the player's move target and the
            // main actor back into the player's part before closing.
            if (DateFile.instance.battleEndDate[21] == 10)
            {
                DateFile.instance.MoveInPlace(DateFile.instance.playerMovePartId, DateFile.instance.playerMovePlaceId, this.mianEnemyId, -1, false, false);
                DateFile.instance.MoveInPlace(this.playerPId, DateFile.instance.mianPlaceId, DateFile.instance.MianActorID(), -1, false, false);
            }
            base.StartCoroutine(this.CloseBattleEnd(0f));
        }
        yield break;
    }

    /// <summary>
    /// Chooses and fires the event that follows a battle. It reads an entry of the enemy team table
    /// keyed by 101 plus battleEndTyp, of the form "eventId" or "eventId&amp;mode".
    /// </summary>
    private void SetupBattleEndEvent()
    {
        int num = int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 8, false));
        // The event is about the main enemy, or about the actor in its field 997 when its field 8
        // is not 1.
        int key = (num != 1) ? int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 997, false)) : this.mianEnemyId;
        // For example, "120&2" gives event 120 in mode 2. A plain "120" fires event 120 with no
        // actor.
        string[] array = DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][101 + this.battleEndTyp].Split(new char[]
        {
            '&'
        });
        int num2 = int.Parse(array[0]);
        // Special first values: -1 only updates the map, 0 does nothing, 156 derives the event id
        // from the actor id, and 9517 applies SetActorXXChange before using 9517 as the event id.
        // Any other value is used as the event id directly.
        switch (num2)
        {
            case -1:
                // With -1 the actor is moved off the current place unless its field 8 is 1. When
                // its field 19 is 18, it is also placed somewhere else on the map.
                if (int.Parse(DateFile.instance.GetActorDate(key, 8, false)) != 1)
                {
                    DateFile.instance.MoveOutPlace(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, key);
                    if (int.Parse(DateFile.instance.GetActorDate(key, 19, false)) == 18)
                    {
                        DateFile.instance.AllMapRandSetEnemy(DateFile.instance.mianPartId, key, 0, false, false, false, -1);
                    }
                }
                WorldMapSystem.instance.UpdatePlaceActor(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId);
                return;
            // The event id follows the actor: key 1850 gives event 5.
            case 156:
                num2 = key - 1845;
                break;
            case 9517:
                DateFile.instance.SetActorXXChange(key, 0, true, false);
                break;
            case 0:
                return;
        }
        // battleEndEvent is raised before the checks below; it stays true when the mode has no
        // matching case and no event is set.
        DateFile.instance.battleEndEvent = true;
        if (array.Length <= 1)
        {
            DateFile.instance.SetEvent(new int[]
            {
                0,
                -1,
                num2
            }, true, true);
            return;
        }
        // Enemies that joined the player during the fight get no end event, and the flag is
        // withdrawn.
        if (this.joinEnemy.Contains(key))
        {
            DateFile.instance.battleEndEvent = false;
            return;
        }
        // Modes 1 to 3 pass the actor into the event. Mode 2 also passes the item id, and mode 3
        // first calls SetActorXXChange with false.
        switch (int.Parse(array[1]))
        {
            case 1:
                DateFile.instance.SetEvent(new int[]
                {
                    0,
                    key,
                    num2,
                    key
                }, true, true);
                return;
            // Checks whether the main actor still owns robItemId, first among carried items and
            // then in the twelve fields 301 to 312. If the item is not found, event 9173 replaces
            // the configured one.
            case 2:
            {
                int num3 = DateFile.instance.MianActorID();
                bool flag = ActorMenu.instance.GetActorItems(num3, 0).ContainsKey(MassageWindow.instance.robItemId);
                if (!flag)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        if (int.Parse(DateFile.instance.GetActorDate(num3, 301 + i, false)) == MassageWindow.instance.robItemId)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                DateFile.instance.SetEvent(new int[]
                {
                    0,
                    key,
                    flag ? num2 : 9173,
                    key,
                    MassageWindow.instance.robItemId
                }, true, true);
                return;
            }
            case 3:
                DateFile.instance.SetActorXXChange(key, 0, false, false);
                DateFile.instance.SetEvent(new int[]
                {
                    0,
                    key,
                    num2,
                    key
                }, true, true);
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Gives each enemy a chance to switch sides. Only enemies whose fields 8 and 6 are both 1 are
    /// considered, and team field 4 scales the chance; a value of 0 or less disables joining.
    /// </summary>
    private void EnemyJoin()
    {
        int num = DateFile.instance.MianActorID();
        int num2 = int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][4]);
        if (num2 <= 0)
        {
            return;
        }
        int num3 = int.Parse(DateFile.instance.GetActorDate(num, 311, false));
        // num4 starts at attackMaxPower and adds item value 93 of the item in field 311 and in
        // fields 308 to 310, so better gear raises the chance proportionally.
        int num4 = (num3 > 0) ? (this.attackMaxPower + int.Parse(DateFile.instance.GetItemDate(num3, 93, true))) : this.attackMaxPower;
        for (int i = 0; i < 3; i++)
        {
            int num5 = int.Parse(DateFile.instance.GetActorDate(num, 308 + i, false));
            if (num5 > 0)
            {
                num4 += int.Parse(DateFile.instance.GetItemDate(num5, 93, true));
            }
        }
        for (int j = 0; j < DateFile.instance.enemyBattlerIdDate.Count; j++)
        {
            int num6 = DateFile.instance.enemyBattlerIdDate[j];
            if (int.Parse(DateFile.instance.GetActorDate(num6, 8, false)) == 1 && int.Parse(DateFile.instance.GetActorDate(num6, 6, false)) == 1)
            {
                // num7 shrinks as the absolute value of field 20 grows. Each point of num7 costs 5
                // points of base chance from 65, and the chance is zero once num7 exceeds 13.
                int num7 = this.defBaseDefScore - Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(num6, 20, false)));
                int num8 = 65 - num7 * 5;
                int num9 = num8 * num2 / this.attackMaxPower;
                num9 = num9 * num4 / this.attackMaxPower;
                // Worked example, assuming attackMaxPower were 100 and defBaseDefScore 5: field 20
                // of -3 gives num7 2 and base 55; team value 50 gives 27; gear total 120 gives 32;
                // so the roll succeeds 32 times in 100.
                if (UnityEngine.Random.Range(0, this.attackMaxPower) < num9)
                {
                    DateFile.instance.AddActorScore(103, 90 + num7 * num7 * this.defBaseDefScore);
                    this.AddBattleRated(601);
                    PeopleLifeAI.instance.AISetMassage(114, num6, DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, new int[]
                    {
                        num
                    }, -1, true);
                    DateFile.instance.SetEvent(new int[]
                    {
                        0,
                        num6,
                        252,
                        num6
                    }, false, false);
                    // Recorded joiners later skip their end event in SetupBattleEndEvent and are
                    // shown as booty by ShowBootyActor.
                    this.joinEnemy.Add(num6);
                }
            }
        }
    }

    /// <summary>
    /// waitTime keeps growing through the method, and each WaitForSeconds waits the whole running
    /// total rather than only the latest addition.
    /// </summary>
    private IEnumerator ShowBattleRated(float waitTime, int enemyLevel)
    {
        waitTime += 0.5f;
        yield return new WaitForSeconds(waitTime);
        this.bookHolder.SetActive(true);
        this.bookHolder.transform.localScale = new Vector3(1f, 0f, 1f);
        Tween tween = this.bookHolder.transform.DOScaleY(1f, 0.5f);
        waitTime += 1f;
        // Each icon coroutine starts now and counts its own delay from now, 0.175 seconds apart.
        // With an input of 1 and seven icons they start at 2.5, 2.675 and so on, and the wait
        // below lasts 3.725 seconds.
        for (int i = 0; i < this.battleActorIcons.Count; i++)
        {
            base.StartCoroutine(this.ShowRatedIcon(i, waitTime, enemyLevel));
            waitTime += 0.175f;
        }
        yield return new WaitForSeconds(waitTime);
        this.battleRatedIcon.SetActive(true);
        ((Tween)this.battleRatedIcon.transform.DOScale(1f, 0.5f)).SetEase(Ease.OutBack, 0.01f);
        // A non-zero battleRated[1] takes the path with the explanation text, sprite 3 and the
        // gain display. Otherwise sprite 4 is shown and the close button appears at once.
        if (this.battleRated[1] != 0)
        {
            if (!this.hideSSH)
            {
                Text component = NGUITools.GetChildComponent(this.battleRatedIcon.transform.Find("BackGround"), "ExplainText").GetComponent<Text>();
                if (GetSprites.instance.showEnglish || GetSprites.instance.showRomanji)
                {
                    component.text = DateFile.instance.Term(91585, -1);
                }
                else
                {
                    component.text = DateFile.instance.Term(20761, -1);
                }
            }
            waitTime += 0.25f;
            yield return new WaitForSeconds(waitTime);
            this.battleRatedIcon.GetComponent<Image>().sprite = GetSprites.instance.partIconSprites[3];
            this.ShowAllGet();
            yield break;
        }
        waitTime += 0.25f;
        yield return new WaitForSeconds(waitTime);
        this.battleRatedIcon.GetComponent<Image>().sprite = GetSprites.instance.partIconSprites[4];
        this.BattleEndShowOver();
        yield break;
    }

    /// <summary>
    /// Plays one rating slot: a 0.5 second effect, then the portrait, level, name and a scale-in,
    /// followed by a second 0.5 second effect.
    /// </summary>
    private IEnumerator ShowRatedIcon(int ratedId, float waitTime, int enemyLevel)
    {
        yield return new WaitForSeconds(waitTime);
        GUIManager.Instance.PlaySe("Sound/火枪", 7);
        GameObject sprite = UnityEngine.Object.Instantiate<GameObject>(this.spriteEff1, this.battleActorIcons[ratedId].transform);
        yield return new WaitForSeconds(0.5f);
        UnityEngine.Object.Destroy(sprite);
        this.battleActorIcons[ratedId].gameObject.SetActive(true);
        // The portrait index comes from field 26 of the actor in the same slot of battleActors, so
        // both lists must be at least ratedId + 1 long.
        this.battleActorIcons[ratedId].GetComponent<Image>().sprite = GetSprites.instance.actorSmallSprites[int.Parse(DateFile.instance.GetActorDate(this.battleActors[ratedId], 26, false))];
        Image component = NGUITools.GetChildComponent(this.battleActorIcons[ratedId].transform, "ActorBack").GetComponent<Image>();
        component.sprite = GetSprites.instance.actorSmallBackSprites[DateFile.instance.grabActorTyp];
        component.color = ActorMenu.instance.LevelColor(enemyLevel);
        Text component2 = NGUITools.GetChildComponent(this.battleActorIcons[ratedId].transform, "ActorLevelText").GetComponent<Text>();
        // Slot 6 shows field 12 of the main enemy instead of enemyLevel.
        if (ratedId == 6)
        {
            component2.text = DateFile.instance.GetActorDate(this.mianEnemyId, 12, false);
        }
        else
        {
            component2.text = enemyLevel.ToString();
        }
        if (GetSprites.instance.showEnglish || GetSprites.instance.showRomanji)
        {
            Text component3 = NGUITools.GetChildComponent(this.battleActorIcons[ratedId].transform.Find("ActorNameTextBack"), "ActorNameText").GetComponent<Text>();
            // Name parts come from two consecutive team keys starting at (10 + 3 × ratedId) mod
            // 28. Slot 0 reads keys 10 and 11, while slot 6 wraps to keys 0 and 1.
            component3.text = (DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][(10 + ratedId * 3) % 28] + DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][(10 + ratedId * 3) % 28 + 1]);
            for (int i = string.Compare(GetSprites.instance.language, GetSprites.instance.systemLanguage.ToString()); i <= 0; i++)
            {
                GUIManager.Instance.FontDataBase[GetSprites.instance.FontNameList[i]].SetFontText(component3);
            }
        }
        else
        {
            NGUITools.GetChildComponent(this.battleActorIcons[ratedId].transform.Find("ActorNameTextBack"), "ActorNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(this.battleActors[ratedId], false, false);
        }
        GUIManager.Instance.PlaySe("Sound/SE2", 9);
        ((Tween)this.battleActorIcons[ratedId].transform.DOScale(1f, 0.5f)).SetEase(Ease.OutBack, 0.01f);
        // Slots above 5 get spriteEff3, and lower slots get spriteEff2.
        GameObject sprite2 = UnityEngine.Object.Instantiate<GameObject>(ratedId > 5 ? this.spriteEff3 : this.spriteEff2, this.battleActorIcons[ratedId].transform);
        yield return new WaitForSeconds(0.5f);
        UnityEngine.Object.Destroy(sprite2);
        yield break;
    }

    /// <summary>
    /// Tweens the shown experience, fame and prestige values from their current numbers to the
    /// earned totals, 0.35 seconds each, then hands off to booty after a win or straight to the
    /// close button after any other ending.
    /// </summary>
    private void ShowAllGet()
    {
        float num = 0f;
        // showGet is raised only when at least one total is non-zero, and each tween that runs is
        // staggered after the one before it.
        if (this.getExperienceP != 0)
        {
            this.showGet = true;
            DOTween.To(() => this.newGetExperienceP, delegate (int i)
            {
                this.newGetExperienceP = i;
            }, this.getExperienceP, 0.35f);
            num += 0.5f;
        }
        // Fame and prestige are only animated when field 101 of the current part's map data is
        // non-zero.
        if (int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][101]) != 0)
        {
            if (this.getFame != 0)
            {
                this.showGet = true;
                ((Tween)DOTween.To(() => this.newGetFame, delegate (int i)
                {
                    this.newGetFame = i;
                }, this.getFame, 0.35f)).SetDelay(num);
                num += 0.5f;
            }
            if (this.getPrestige != 0)
            {
                this.showGet = true;
                ((Tween)DOTween.To(() => this.newGetPrestige, delegate (int i)
                {
                    this.newGetPrestige = i;
                }, this.getPrestige, 0.35f)).SetDelay(num);
                num = 0.5f;
            }
        }
        // The hand-off delay ends up 0.5 seconds when any of the three totals is non-zero,
        // otherwise 0.
        if (this.getExperienceP != 0 || this.getFame != 0 || this.getPrestige != 0)
        {
            num = 0.5f;
        }
        // battleEndTyp is 0 after a win, as set by AddWinBattleRated.
        if (this.battleEndTyp == 0)
        {
            base.Invoke("ShowBattleBooty", num);
            return;
        }
        base.Invoke("BattleEndShowOver", num);
    }

    /// <summary>
    /// Formats the tweened values with an explicit sign: -12 becomes "-12" and 0 becomes "+0". Fame
    /// also gets a percent sign.
    /// </summary>
    private void UpdateGet()
    {
        if (this.newGetExperienceP < 0)
        {
            this.getExperiencePText.text = "-" + Mathf.Abs(this.newGetExperienceP).ToString();
        }
        else
        {
            this.getExperiencePText.text = "+" + this.newGetExperienceP.ToString();
        }
        if (this.newGetFame < 0)
        {
            this.getFameText.text = "-" + Mathf.Abs(this.newGetFame).ToString() + "%";
        }
        else
        {
            this.getFameText.text = "+" + this.newGetFame.ToString() + "%";
        }
        if (this.newGetPrestige < 0)
        {
            this.getPrestigeText.text = "-" + Mathf.Abs(this.newGetPrestige).ToString();
            return;
        }

        this.getPrestigeText.text = "+" + this.newGetPrestige.ToString();
    }

    /// <summary>
    /// Sets one rating flag. Rating 2 also compares the main actor with the strongest enemy values,
    /// and its nested calls never use 2, so the recursion is one level deep.
    /// </summary>
    private void AddBattleRated(int ratedId)
    {
        this.battleRated[ratedId] = 1;
        // When team field 7 is not 0, the ratings favouring the player (303, 301, 305, 307) cannot
        // be granted, but the opposite ratings still can.
        bool flag = int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][7]) == 0;
        if (ratedId == 2)
        {
            int num = DateFile.instance.MianActorID();
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            int num5 = 0;
            int num6 = int.Parse(DateFile.instance.GetActorDate(num, 901, false));
            int num7 = 0;
            // Equipment fields whose item value 8 is summed into num2; field 305 is not included.
            int[] array = new int[]
            {
                301,
                302,
                303,
                304,
                306,
                307,
                308,
                309,
                310
            };
            // num4 totals GetMaxGongFaSp over indices 0 to 3 for the main actor.
            for (int i = 0; i < 4; i++)
            {
                num4 += DateFile.instance.GetMaxGongFaSp(num, i, false);
            }
            for (int j = 0; j < array.Length; j++)
            {
                int num8 = int.Parse(DateFile.instance.GetActorDate(num, array[j], false));
                if (num8 > 0)
                {
                    num2 += int.Parse(DateFile.instance.GetItemDate(num8, 8, true));
                }
            }
            // Each enemyValue column is reduced to its maximum over all enemies: num5 from column
            // 0, num3 from column 1 and num7 from column 2.
            if (this.enemyValue.Count > 0)
            {
                List<int> list = new List<int>(this.enemyValue.Keys);
                for (int k = 0; k < list.Count; k++)
                {
                    int num9 = list[k];
                    if (this.enemyValue[num9][0] > num5)
                    {
                        num5 = this.enemyValue[num9][0];
                    }
                    if (this.enemyValue[num9][1] > num3)
                    {
                        num3 = this.enemyValue[num9][1];
                    }
                    if (this.enemyValue[num9][2] > num7)
                    {
                        num7 = this.enemyValue[num9][2];
                    }
                }
            }
            // The margin grows by 5 per point of enemyBorn. Example with attackMaxPower 100: num4
            // 300 against num5 180 gives a difference of 120 and a ratio of 166, which earns 303
            // if 120 reaches the margin.
            int num10 = this.defBaseDefScore + DateFile.instance.enemyBorn * 5;
            int num11 = num4 - num5;
            int num12 = num4 * this.attackMaxPower / Mathf.Max(num5, 1);
            // The ratio divides by at least 1, so an enemy maximum of 0 does not divide by zero.
            if (flag && num11 >= num10 && num12 >= 150)
            {
                this.AddBattleRated(303);
            }
            else if (num11 <= -num10 && num12 <= 66)
            {
                this.AddBattleRated(304);
            }
            // Equipment ratings need a lead of 9 plus enemyBorn: 40 against 30 with enemyBorn 0
            // earns 301.
            int num13 = 9 + DateFile.instance.enemyBorn;
            if (flag && num2 >= num3 + num13)
            {
                this.AddBattleRated(301);
            }
            else if (num3 >= num2 + num13)
            {
                this.AddBattleRated(302);
            }
            if (flag && this.actorUseGongFaMaxLevel > this.enemyUseGongFaMaxLevel)
            {
                this.AddBattleRated(305);
            }
            else if (this.actorUseGongFaMaxLevel < this.enemyUseGongFaMaxLevel)
            {
                this.AddBattleRated(306);
            }
            // A gap of 3 or more between the main actor's field 901 and the highest enemy column 2
            // decides 307 or 308.
            if (flag && num6 - num7 >= 3)
            {
                this.AddBattleRated(307);
                return;
            }
            if (num7 - num6 >= 3)
            {
                this.AddBattleRated(308);
            }
        }
    }

    /// <summary>
    /// Records the win ratings. battleEndTyp becomes 0, which makes ShowAllGet continue to booty,
    /// and rating 2 runs its comparisons first.
    /// </summary>
    private void AddWinBattleRated(int actorSize, int enemySize)
    {
        int num = DateFile.instance.MianActorID();
        this.battleEndTyp = 0;
        this.AddBattleRated(2);
        bool flag = int.Parse(DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][7]) == 0;
        // Team size ratings: the larger side decides 103 or 104, and equal sizes give neither.
        if (flag && actorSize > enemySize)
        {
            this.AddBattleRated(103);
        }
        else if (enemySize > actorSize)
        {
            this.AddBattleRated(104);
        }
        // Age ratings compare field 11 of the main enemy with MianAge. For example, a player aged
        // 12 against an enemy of 30 earns 203.
        int num2 = int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 11, false));
        int num3 = DateFile.instance.MianAge();
        if (num3 <= 14 && num2 > num3)
        {
            this.AddBattleRated(203);
        }
        else if (flag && num2 <= 14 && num3 > num2)
        {
            this.AddBattleRated(201);
        }
        if (DateFile.instance.HaveLifeDate(num, 901))
        {
            this.AddBattleRated(204);
        }
        if (flag && DateFile.instance.HaveLifeDate(this.mianEnemyId, 901))
        {
            this.AddBattleRated(202);
        }
        if (StartBattle.instance.battleTyp == 0 && int.Parse(DateFile.instance.GetActorDate(this.mianEnemyId, 19, false)) == 17)
        {
            this.AddBattleRated(603);
        }
        if (StartBattle.instance.enemyTeamId == 114)
        {
            this.AddBattleRated(604);
        }
    }

    /// <summary>
    /// Only clears the flag, with none of the side effects of adding rating 2.
    /// </summary>
    private void RemoveBattleRated(int ratedId)
    {
        this.battleRated[ratedId] = 0;
    }

    /// <summary>
    /// Each booty entry holds an item id and a count. The icons pop to 1.4 in 0.1 seconds, settle
    /// to 1 over moveRunTime and start 0.1 seconds apart, so three items hand off to ShowBootyActor
    /// after 0.3 seconds.
    /// </summary>
    private void ShowBattleBooty()
    {
        float num = 0f;
        for (int i = 0; i < this.battleBooty.Count; i++)
        {
            int[] array = this.battleBooty[i];
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.battleBootyIcon, Vector3.zero, Quaternion.identity);
            // Both the icon and its child are named "Item," followed by the item id.
            gameObject.name = "Item," + array[0];
            gameObject.transform.SetParent(this.battleBootyHolder, false);
            GameObject gameObject2 = gameObject.transform.Find("ItemIcon").gameObject;
            gameObject2.name = "Item," + array[0];
            gameObject2.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(array[0], 98, true))];
            Image component = gameObject.transform.Find("ItemBack").GetComponent<Image>();
            component.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(array[0], 4, true))];
            component.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(array[0], 8, true)));
            // Items with a positive value 6 show a count such as "×3". Other items show value 901
            // over value 902, with the first number coloured by Color3.
            if (int.Parse(DateFile.instance.GetItemDate(array[0], 6, true)) > 0)
            {
                gameObject.transform.Find("ItemNumberText").GetComponent<Text>().text = "×" + array[1];
            }
            else
            {
                int num2 = int.Parse(DateFile.instance.GetItemDate(array[0], 901, true));
                int num3 = int.Parse(DateFile.instance.GetItemDate(array[0], 902, true));
                gameObject.transform.Find("ItemNumberText").GetComponent<Text>().text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(num2, num3), num2, num3);
            }
            gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
            ((Tween)gameObject.GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetDelay(num)).SetEase(Ease.OutBack);
            ((Tween)gameObject.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), this.moveRunTime).SetDelay(num + 0.1f)).SetEase(Ease.OutBack);
            num += 0.1f;
        }
        base.Invoke("ShowBootyActor", num);
    }

    /// <summary>
    /// Plays a sound and spawns showBootyItemEff at the root, then destroys it after destroyTime.
    /// </summary>
    private IEnumerator ShowBootyIcon(int itemId, float waitTime, float destroyTime)
    {
        yield return new WaitForSeconds(waitTime);
        GUIManager.Instance.PlaySe("Sound/Cannon2", 10);
        GameObject sprite = UnityEngine.Object.Instantiate<GameObject>(this.showBootyItemEff);
        yield return new WaitForSeconds(destroyTime);
        UnityEngine.Object.Destroy(sprite);
        yield break;
    }

    /// <summary>
    /// Shows each enemy that joined during the fight, 0.25 seconds apart, and then the close
    /// button.
    /// </summary>
    private void ShowBootyActor()
    {
        float num = 0f;
        // The joinEnemy index is used for bootyActorFace and bootyActors, so those must hold at
        // least as many slots as there are joiners.
        for (int i = 0; i < this.joinEnemy.Count; i++)
        {
            int num2 = this.joinEnemy[i];
            this.bootyActorFace[i].SetActorFace(num2, false);
            this.bootyActors[i].SetActive(true);
            this.bootyActors[i].transform.Find("ActorNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(num2, false, false);
            this.bootyActors[i].transform.localScale = new Vector3(0f, 0f, 1f);
            ((Tween)this.bootyActors[i].GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetDelay(num)).SetEase(Ease.OutBack);
            ((Tween)this.bootyActors[i].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), this.moveRunTime).SetDelay(num + 0.1f)).SetEase(Ease.OutBack);
            num += 0.25f;
        }
        base.Invoke("BattleEndShowOver", num);
    }

    /// <summary>
    /// Final step of every display chain; the revealed button leads to CloseBattleEndWindow.
    /// </summary>
    private void BattleEndShowOver()
    {
        this.closeBattleEndWindowButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets every per-fight AI and Player tracking value to zero or a new empty collection, then
    /// recomputes the resource-based timings for both sides.
    /// </summary>
    private void EnemyBaseAIDate()
    {
        this.AI_NeedCost = new List<int>();
        this.AI_EveDef = 0;
        this.AI_RelDef = 0;
        this.AI_BolDef = 0;
        this.AI_EveHit = 0;
        this.AI_RelHit = 0;
        this.AI_BolHit = 0;
        this.AI_DefPower = 0;
        this.AI_MefPower = 0;
        this.AI_HpDamage = 0;
        this.AI_SpDamage = 0;
        this.AI_DangerRange = new Dictionary<int, int[]>();
        this.AI_DangerGongFa = new List<int>();
        this.AI_BadGongFa = new Dictionary<int, int>();
        this.AI_UseDefGongFaId = 0;
        this.AI_UseDefGongFaTime = 0f;
        this.Player_NeedCost = new List<int>();
        this.Player_EveDef = 0;
        this.Player_RelDef = 0;
        this.Player_BolDef = 0;
        this.Player_EveHit = 0;
        this.Player_RelHit = 0;
        this.Player_BolHit = 0;
        this.Player_DefPower = 0;
        this.Player_MefPower = 0;
        this.Player_HpDamage = 0;
        this.Player_SpDamage = 0;
        this.Player_DangerRange = new Dictionary<int, int[]>();
        this.Player_DangerGongFa = new List<int>();
        this.Player_BadGongFa = new Dictionary<int, int>();
        this.Player_UseDefGongFaId = 0;
        this.Player_UseDefGongFaTime = 0f;
        this.canUseGongFa1 = new List<int>();
        this.canUseGongFa2 = new List<int>();
        this.canUseGongFa3 = new List<int>();
        this.canUseGongFa4 = new List<int>();
        this.AI_Danger = 0;
        this.Player_Danger = 0;
        // The player side is set up before the AI side, and each of the two calls ends with its
        // own GetGongFaScore pass.
        this.Player_Value();
        this.AI_Value();
    }

    /// <summary>
    /// Derives the timing limits of the enemy-side actor from its resources. Indices 4, 3, 1 and 5
    /// are stored as Will, Brave, Int and Calm.
    /// </summary>
    private void AI_Value()
    {
        int num = this.ActorId(false, false);
        int[] actorResources = ActorMenu.instance.GetActorResources(num);
        this.AI_Will = actorResources[4];
        this.AI_Brave = actorResources[3];
        this.AI_Int = actorResources[1];
        this.AI_Calm = actorResources[5];
        this.AI_AttackGongFa = new Dictionary<int, int[]>();
        // Integer arithmetic: with attackMaxPower 100, Will 3 and Brave 1, the result is (6000 +
        // 200) / 6 = 1033.
        this.AI_RunTime = (6000 + (this.AI_Will - this.AI_Brave) * this.attackMaxPower) / 6;
        // Calm raises the gong fa wait up to a cap of 400 / 6 = 66. Int lowers the attack wait to
        // a floor of 200 / 6 = 33 and the heal wait down to 0.
        this.AI_MaxGongFaWait = Mathf.Min(200 + this.AI_Calm * this.defBaseDefScore, 400) / 6;
        this.AI_MaxAttackWait = Mathf.Max(400 - this.AI_Int * this.defBaseDefScore, 200) / 6;
        this.AI_MaxWaitHeal = Mathf.Max(200 - this.AI_Int * this.defBaseDefScore, 0) / 6;
        // Both wait counters start full while the heal counter starts at 0.
        this.AI_WaitGongFa = this.AI_MaxGongFaWait;
        this.AI_WaitAttack = this.AI_MaxAttackWait;
        this.AI_WaitHeal = 0;
        this.AI_MoveToDefRange = -1;
        this.AI_MoveToUnAttackRange = -1;
        this.AI_MoveToHealRange = -1;
        this.AI_ReadyGongFaId = 0;
        this.AI_NeedUseWeaponIndex = -1;
        // Only the main enemy may ever run. It also needs field 6 not equal to 2 and a roll below
        // goodness value 1.
        this.AI_CanRun = (num == this.mianEnemyId && int.Parse(DateFile.instance.GetActorDate(num, 6, false)) != 2 && UnityEngine.Random.Range(0, this.attackMaxPower) < int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(num)][1]));
        this.GetGongFaScore(false);
    }

    /// <summary>
    /// Mirror of AI_Value for the player-side actor, except that running has no main-actor
    /// condition.
    /// </summary>
    private void Player_Value()
    {
        int num = this.ActorId(true, false);
        int[] actorResources = ActorMenu.instance.GetActorResources(num);
        this.Player_Will = actorResources[4];
        this.Player_Brave = actorResources[3];
        this.Player_Int = actorResources[1];
        this.Player_Calm = actorResources[5];
        this.Player_AttackGongFa = new Dictionary<int, int[]>();
        this.Player_RunTime = (6000 + (this.Player_Will - this.Player_Brave) * this.attackMaxPower) / 6;
        this.Player_MaxGongFaWait = Mathf.Min(200 + this.Player_Calm * this.defBaseDefScore, 400) / 6;
        this.Player_MaxAttackWait = Mathf.Max(400 - this.Player_Int * this.defBaseDefScore, 200) / 6;
        this.Player_MaxWaitHeal = Mathf.Max(200 - this.Player_Int * this.defBaseDefScore, 0) / 6;
        this.Player_WaitGongFa = this.Player_MaxGongFaWait;
        this.Player_WaitAttack = this.Player_MaxAttackWait;
        this.Player_WaitHeal = 0;
        this.Player_MoveToDefRange = -1;
        this.Player_MoveToUnAttackRange = -1;
        this.Player_MoveToHealRange = -1;
        this.Player_ReadyGongFaId = 0;
        this.Player_NeedUseWeaponIndex = -1;
        this.Player_CanRun = (int.Parse(DateFile.instance.GetActorDate(num, 6, false)) != 2 && UnityEngine.Random.Range(0, this.attackMaxPower) < int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(num)][1]));
        this.GetGongFaScore(true);
    }

    /// <summary>
    /// Records the top damage for one side and adds danger scaled to 500 per attackMaxPower. For
    /// example, danger 20 with attackMaxPower 100 adds 100, and any positive injury adds at least
    /// 1.
    /// </summary>
    private void AI_SetDamage(bool isActor, int damageTyp, int injuryPower, int danger)
    {
        this.AI_SetMaxDamage(isActor, damageTyp, injuryPower);
        this.AI_SetDanger(isActor, Mathf.Max(500 * danger / this.attackMaxPower, (injuryPower > 0) ? 1 : 0));
    }

    /// <summary>
    /// isActor true updates the Player_ fields and false updates the AI_ fields.
    /// </summary>
    private void AI_SetDanger(bool isActor, int value)
    {
        // Danger grows as battleLoseTyp falls below attackMaxPower. With both at 100 the value is
        // unchanged; with battleLoseTyp 50, 100 becomes 200.
        value += value * (this.attackMaxPower - StartBattle.instance.battleLoseTyp) * 2 / this.attackMaxPower;
        if (isActor)
        {
            // useFirstTyp 5 doubles player-side danger and 105 halves AI-side danger.
            if (StartBattle.instance.useFirstTyp == 5)
            {
                value *= 2;
            }
            // Danger stays within 0 to 1000, and the attack wait is cut back to its maximum
            // whenever danger is added.
            this.Player_Danger = Mathf.Clamp(this.Player_Danger + value, 0, 1000);
            if (this.Player_WaitAttack > this.Player_MaxAttackWait)
            {
                this.Player_WaitAttack = this.Player_MaxAttackWait;
            }
        }
        else
        {
            if (StartBattle.instance.useFirstTyp == 105)
            {
                value /= 2;
            }
            this.AI_Danger = Mathf.Clamp(this.AI_Danger + value, 0, 1000);
            if (this.AI_WaitAttack > this.AI_MaxAttackWait)
            {
                this.AI_WaitAttack = this.AI_MaxAttackWait;
            }
        }
        this.GetGongFaScore(isActor);
    }

    /// <summary>
    /// Adds the two values into the pair stored for a range, or creates a new pair. Only value[0]
    /// and value[1] are used, and they are copied, so the array the caller passes is never stored.
    /// </summary>
    private void AI_SetDangerRanage(bool isActor, int range, int[] value)
    {
        if (isActor)
        {
            List<int> list = new List<int>(this.Player_DangerRange.Keys);
            if (list.Contains(range))
            {
                this.Player_DangerRange[range][0] += value[0];
                this.Player_DangerRange[range][1] += value[1];
                return;
            }
            this.Player_DangerRange.Add(range, new int[]
            {
                value[0],
                value[1]
            });
            return;
        }
        else
        {
            List<int> list = new List<int>(this.AI_DangerRange.Keys);
            if (list.Contains(range))
            {
                this.AI_DangerRange[range][0] += value[0];
                this.AI_DangerRange[range][1] += value[1];
                return;
            }
            this.AI_DangerRange.Add(range, new int[]
            {
                value[0],
                value[1]
            });
            return;
        }
    }

    /// <summary>
    /// Keeps the list free of duplicates; adding an id twice has no effect.
    /// </summary>
    private void AI_SetDangerGongFa(bool isActor, int gongFaId)
    {
        if (isActor)
        {
            if (!this.Player_DangerGongFa.Contains(gongFaId))
            {
                this.Player_DangerGongFa.Add(gongFaId);
                return;
            }
        }
        else if (!this.AI_DangerGongFa.Contains(gongFaId))
        {
            this.AI_DangerGongFa.Add(gongFaId);
        }
    }

    /// <summary>
    /// The newest power replaces any earlier one for the same gong fa, and then the scores of the
    /// same side are recalculated.
    /// </summary>
    private void AI_SetBadGongFa(bool isActor, int gongFaId, int power)
    {
        if (isActor)
        {
            if (!this.Player_BadGongFa.ContainsKey(gongFaId))
            {
                this.Player_BadGongFa.Add(gongFaId, power);
            }
            else
            {
                this.Player_BadGongFa[gongFaId] = power;
            }
        }
        else if (!this.AI_BadGongFa.ContainsKey(gongFaId))
        {
            this.AI_BadGongFa.Add(gongFaId, power);
        }
        else
        {
            this.AI_BadGongFa[gongFaId] = power;
        }
        this.GetGongFaScore(isActor);
    }

    /// <summary>
    /// Defence values only ever rise: typ 0 keeps the highest DefPower and any other typ the
    /// highest MefPower.
    /// </summary>
    private void AI_SetDef(bool isActor, int power, int typ = 0)
    {
        if (isActor)
        {
            if (typ == 0)
            {
                this.Player_DefPower = Mathf.Max(power, this.Player_DefPower);
            }
            else
            {
                this.Player_MefPower = Mathf.Max(power, this.Player_MefPower);
            }
        }
        else if (typ == 0)
        {
            this.AI_DefPower = Mathf.Max(power, this.AI_DefPower);
        }
        else
        {
            this.AI_MefPower = Mathf.Max(power, this.AI_MefPower);
        }
        // The scores of the opposite side are recalculated, and the Eve, Rel and Bol setters below
        // do the same.
        this.GetGongFaScore(!isActor);
    }

    private void AI_SetEveDef(bool isActor, int power)
    {
        if (isActor)
        {
            this.Player_EveDef = Mathf.Max(power, this.Player_EveDef);
        }
        else
        {
            this.AI_EveDef = Mathf.Max(power, this.AI_EveDef);
        }
        this.GetGongFaScore(!isActor);
    }

    private void AI_SetRelDef(bool isActor, int power)
    {
        if (isActor)
        {
            this.Player_RelDef = Mathf.Max(power, this.Player_RelDef);
        }
        else
        {
            this.AI_RelDef = Mathf.Max(power, this.AI_RelDef);
        }
        this.GetGongFaScore(!isActor);
    }

    private void AI_SetBolDef(bool isActor, int power)
    {
        if (isActor)
        {
            this.Player_BolDef = Mathf.Max(power, this.Player_BolDef);
        }
        else
        {
            this.AI_BolDef = Mathf.Max(power, this.AI_BolDef);
        }
        this.GetGongFaScore(!isActor);
    }

    /// <summary>
    /// The hit setters keep the highest value seen and, unlike the defence setters, start no score
    /// recalculation.
    /// </summary>
    private void AI_SetEveHit(bool isActor, int power)
    {
        if (isActor)
        {
            this.Player_EveHit = Mathf.Max(power, this.Player_EveHit);
            return;
        }
        this.AI_EveHit = Mathf.Max(power, this.AI_EveHit);
    }

    private void AI_SetRelHit(bool isActor, int power)
    {
        if (isActor)
        {
            this.Player_RelHit = Mathf.Max(power, this.Player_RelHit);
            return;
        }
        this.AI_RelHit = Mathf.Max(power, this.AI_RelHit);
    }

    private void AI_SetBolHit(bool isActor, int power)
    {
        if (isActor)
        {
            this.Player_BolHit = Mathf.Max(power, this.Player_BolHit);
            return;
        }
        this.AI_BolHit = Mathf.Max(power, this.AI_BolHit);
    }

    /// <summary>
    /// Damage type 0 raises the HP maximum and any other type raises the SP maximum; lower values
    /// are ignored.
    /// </summary>
    private void AI_SetMaxDamage(bool isActor, int typ, int damage)
    {
        if (isActor)
        {
            if (typ == 0)
            {
                this.Player_HpDamage = Mathf.Max(this.Player_HpDamage, damage);
                return;
            }
            this.Player_SpDamage = Mathf.Max(this.Player_SpDamage, damage);
            return;
        }
        else
        {
            if (typ == 0)
            {
                this.AI_HpDamage = Mathf.Max(this.AI_HpDamage, damage);
                return;
            }
            this.AI_SpDamage = Mathf.Max(this.AI_SpDamage, damage);
            return;
        }
    }
}
