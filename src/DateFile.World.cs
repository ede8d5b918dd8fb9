/*
 * Keeps the world side of a play-through: per-place map data, which actors stand where, resources,
 * home buildings, shop money, stories and queued events, plus the reset and load steps for a run.
 * Per-place data sits in dictionaries keyed by part and then place; setters create inner
 * dictionaries on demand, and most getters return a default such as "0", 0 or an empty list for a
 * missing entry. Actor positions are kept twice, as ordered lists per place in placeActorsDate and
 * as a reverse lookup in actorsPlaceData. MoveInPlace, MoveOutPlace and LoadDate keep those two in
 * step. The nested save classes copy DateFile fields into one object per save file, and the Load
 * methods copy them back. SaveConverter writes two of those files as a six-character head followed
 * by JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public partial class DateFile
{
    // 世界与地点
    // 地格的数据：newWorldDate 里地格自己的值，否则取其地点类型（键 999，PalceWorld_Date 的行）的值
    public string GetNewMapDate(int partId, int placeId, int key)
    {
        // Throws when the part or place has no entry in newWorldDate; only the key lookups below
        // fall back.
        Dictionary<int, string> place = newWorldDate[partId][placeId];
        string value;
        if (place.TryGetValue(key, out value))
        {
            return value;
        }
        Dictionary<int, string> baseDate;
        // Key 999 holds the place type id written by SetPlaceTyp; it must parse as an int and
        // selects the type row.
        if (placeWorldDate.TryGetValue(int.Parse(place[999]), out baseDate) && baseDate.TryGetValue(key, out value))
        {
            return value;
        }
        // Missing in both gives "0", so callers that int.Parse the result read 0.
        return "0";
    }

    // 地格四周：与地格横竖相距不过 range + 1 格的地格（range 为 0 时为上下左右四格）
    public List<int> GetWorldMapNeighbor(int partId, int placeId, int range)
    {
        // Column 98 is used as the width for both axes, so y is also checked against width below;
        // the grid is treated as square.
        int width = int.Parse(partWorldMapDate[partId][98]);
        int x = placeId % width;
        int y = placeId / width;
        // Example: width 5, placeId 7 gives x 2, y 1; range 0 gives distance 1 and the neighbours
        // 2, 6, 8, 12, in that order. Range 1 gives distance 2 and at most 12 cells.
        int distance = range + 1;
        List<int> neighbors = new List<int>();
        for (int dy = -distance; dy <= distance; dy++)
        {
            for (int dx = -distance; dx <= distance; dx++)
            {
                int nx = x + dx;
                int ny = y + dy;
                // Skips the centre, cells outside the Manhattan diamond and cells past any edge,
                // so a cell on one row's end never wraps to the next row.
                if ((dx == 0 && dy == 0) || Mathf.Abs(dx) + Mathf.Abs(dy) > distance || nx < 0 || ny < 0 || nx >= width || ny >= width)
                {
                    continue;
                }
                neighbors.Add(ny * width + nx);
            }
        }
        return neighbors;
    }

    // 走进地格要用的时间：地面（键 91）+ 1，主角装备（311）的物品 901 > 0 时少 1（与 Pathfinding 同）
    public int GetMapMoveNeed(int partId, int placeId)
    {
        // Ground key 91 plus 1, e.g. ground 2 costs 3, or 2 when the equipped item qualifies.
        int need = int.Parse(GetNewMapDate(partId, placeId, 91)) + 1;
        // Key 311 must hold an int; 0 or below means nothing is equipped, and the item lookup is
        // skipped.
        int itemId = int.Parse(GetActorDate(MianActorID(), 311, false));
        if (itemId > 0 && int.Parse(GetItemDate(itemId, 901)) > 0)
        {
            need--;
        }
        return need;
    }

    // 在地格上的人物（placeActorsDate，按走进的先后）
    public List<int> GetPlaceActors(int partId, int placeId)
    {
        Dictionary<int, List<int>> part;
        List<int> actors;
        if (placeActorsDate.TryGetValue(partId, out part) && part.TryGetValue(placeId, out actors))
        {
            // Returns a copy, so callers can change it without touching placeActorsDate.
            return new List<int>(actors);
        }
        return new List<int>();
    }

    // 人物所在 {partId, placeId}：主角与同道随主角，在地格上的人物在其地格，否则在其门派（19）的地点；无门派地点的人（离家或故去的家人）随主角
    public List<int> GetActorAtPlace(int actorId)
    {
        // Family members report the main actor's place even when actorsPlaceData also has an entry
        // for them.
        if (actorId == mianActorId || actorFamilyDate.Contains(actorId))
        {
            return new List<int> { mianPartId, mianPlaceId };
        }
        int[] place;
        if (actorsPlaceData.TryGetValue(actorId, out place))
        {
            return new List<int> { place[0], place[1] };
        }
        // Gang column 3 is read as a part id; when it names no part in partWorldMapDate, column 4
        // is never read.
        int gangId = int.Parse(GetActorDate(actorId, 19, false));
        int gangPartId = int.Parse(GetGangDate(gangId, 3));
        if (!partWorldMapDate.ContainsKey(gangPartId))
        {
            return new List<int> { mianPartId, mianPlaceId };
        }
        return new List<int> { gangPartId, int.Parse(GetGangDate(gangId, 4)) };
    }

    public void MoveToPlace(int partId, int placeId, int actorId, bool showMassage)
    {
        // nearActorId -1 and toFirst false append the actor after the others already on the place.
        MoveInPlace(partId, placeId, actorId, -1, showMassage, false);
    }

    // 人物离开原地格走进地格：排在 nearActorId 之后（不在此地格时排在最后），toFirst 时排在最前
    public void MoveInPlace(int partId, int placeId, int actorId, int nearActorId, bool showMassage, bool toFirst)
    {
        // Leaving first lets a move within the same place work too: the actor is taken out and put
        // back, so its position in the list can change.
        int[] oldPlace = LeavePlace(actorId);
        if (!placeActorsDate.ContainsKey(partId))
        {
            placeActorsDate.Add(partId, new Dictionary<int, List<int>>());
        }
        if (!placeActorsDate[partId].ContainsKey(placeId))
        {
            placeActorsDate[partId].Add(placeId, new List<int>());
        }
        List<int> actors = placeActorsDate[partId][placeId];
        // Looked up after the actor has left, so the index refers to the list without it.
        int nearIndex = actors.IndexOf(nearActorId);
        // Example: list {4, 7, 9} and nearActorId 7 gives index 1, insert at 2, giving {4, 7,
        // actor, 9}.
        actors.Insert(toFirst ? 0 : ((nearIndex >= 0) ? nearIndex + 1 : actors.Count), actorId);
        // Overwritten so the reverse lookup matches the list just changed.
        actorsPlaceData[actorId] = new int[] { partId, placeId };
        if (showMassage)
        {
            // The old place is redrawn as well, since the actor has just disappeared from it.
            if (oldPlace != null)
            {
                UpdatePlaceActorsShow(oldPlace[0], oldPlace[1]);
            }
            UpdatePlaceActorsShow(partId, placeId);
        }
    }

    public void MoveOutPlace(int partId, int placeId, int actorId)
    {
        Dictionary<int, List<int>> part;
        List<int> actors;
        if (placeActorsDate.TryGetValue(partId, out part) && part.TryGetValue(placeId, out actors))
        {
            // List.Remove takes out only the first occurrence of the actor.
            actors.Remove(actorId);
        }
        int[] place;
        // Removes the reverse entry only when it points at this same place, so taking an actor off
        // a place it already left keeps its newer position.
        if (actorsPlaceData.TryGetValue(actorId, out place) && place[0] == partId && place[1] == placeId)
        {
            actorsPlaceData.Remove(actorId);
        }
    }

    // 把人物从它所在的地格名单上拿掉，返回原地格（不在任何地格时为 null）
    private int[] LeavePlace(int actorId)
    {
        int[] place;
        // The reverse lookup is used only when the list it names really contains the actor.
        if (actorsPlaceData.TryGetValue(actorId, out place) && GetPlaceActors(place[0], place[1]).Contains(actorId))
        {
            MoveOutPlace(place[0], place[1], actorId);
            return place;
        }
        // actorsPlaceData 已被调用方改过（BattleSystem）：在名单里找
        foreach (KeyValuePair<int, Dictionary<int, List<int>>> part in placeActorsDate)
        {
            foreach (KeyValuePair<int, List<int>> actors in part.Value)
            {
                // Stops at the first list that held the actor.
                if (actors.Value.Remove(actorId))
                {
                    return new int[] { part.Key, actors.Key };
                }
            }
        }
        // null tells MoveInPlace there is no old place to redraw.
        return null;
    }

    private void UpdatePlaceActorsShow(int partId, int placeId)
    {
        // Only places of the main part have views on the world map; the detail panel is refreshed
        // only while it shows this place.
        if (partId == mianPartId && WorldMapSystem.instance != null)
        {
            WorldMapSystem.instance.worldMapPlaces[placeId].UpdatePlaceActors();
            if (WorldMapSystem.instance.choosePartId == partId && WorldMapSystem.instance.choosePlaceId == placeId)
            {
                WorldMapSystem.instance.UpdatePlaceActor(partId, placeId);
            }
        }
    }

    // 人物去找人（生活 701-709：{目标人物, 0, 已找的回合}）；toActorId < 0 时放下此事，typ 为 0 时放下全部
    public void SetMoveToActor(int actorId, int toActorId = -1, int typ = 0)
    {
        if (!actorLife.ContainsKey(actorId))
        {
            // Clearing for an actor with no life entry returns early instead of creating an empty
            // entry.
            if (toActorId < 0)
            {
                return;
            }
            actorLife.Add(actorId, new Dictionary<int, List<int>>());
        }
        if (toActorId >= 0)
        {
            // Overwrites any earlier target under the same typ and resets the two counters to 0.
            actorLife[actorId][typ] = new List<int> { toActorId, 0, 0 };
        }
        else if (typ != 0)
        {
            actorLife[actorId].Remove(typ);
        }
        else
        {
            // Removes keys 701 to 709 inclusive, nine entries; other life keys stay.
            for (int i = 701; i <= 709; i++)
            {
                actorLife[actorId].Remove(i);
            }
        }
    }

    // 地格的资源：0-5 食材 木材 金石 织物 药材 银钱，6 文化，7 安定，8 人口（没有资源的地格都为 0）
    public int[] GetPlaceResource(int partId, int placeId)
    {
        Dictionary<int, int[]> part;
        int[] resource;
        if (placeResource.TryGetValue(partId, out part) && part.TryGetValue(placeId, out resource))
        {
            // The stored array itself is returned, so writes to it change the saved data, while
            // the zero array for a missing place is fresh and not stored.
            return resource;
        }
        return new int[9];
    }

    public void ChangePlaceResource(int partId, int placeId, int index, int value)
    {
        if (!placeResource.ContainsKey(partId))
        {
            placeResource.Add(partId, new Dictionary<int, int[]>());
        }
        if (!placeResource[partId].ContainsKey(placeId))
        {
            placeResource[partId].Add(placeId, new int[9]);
        }
        // Replaces the slot rather than adding to it; index must be 0-8 to fit the nine-slot
        // array.
        placeResource[partId][placeId][index] = value;
    }

    // 破败的地格：newWorldDate 地格自己的键 90 为 "1"
    public bool PlaceIsBad(int partId, int placeId)
    {
        string bad;
        // Only the place's own key 90 counts; the type-row fallback of GetNewMapDate is not
        // consulted here.
        return newWorldDate[partId][placeId].TryGetValue(90, out bad) && bad == "1";
    }

    // 设为破败或复原，状态改变时返回 true
    public bool SetPlaceBad(bool isBad, int partId, int placeId)
    {
        if (PlaceIsBad(partId, placeId) == isBad)
        {
            return false;
        }
        // Repair writes "0" rather than removing the key, which PlaceIsBad treats the same as
        // absent.
        newWorldDate[partId][placeId][90] = isBad ? "1" : "0";
        return true;
    }

    // 地区的危险（baseWorldDate[世界][地区][2]，0-1000）
    public void SetPartDangerValue(int worldId, int partId, int value)
    {
        int[] partDate = baseWorldDate[worldId][partId];
        // value is a change, not a new level: 950 + 100 clamps to 1000, and 30 - 50 clamps to 0.
        partDate[2] = Mathf.Clamp(partDate[2] + value, 0, 1000);
    }

    // 地格是否已现（mapPlaceShowDate：> 0 已现；负数为现出时（由主角）引发的事件，0 未现）
    public void SetMapPlaceShow(int partId, int placeId, bool isShow, int showId, bool mian)
    {
        if (!mapPlaceShowDate.ContainsKey(partId))
        {
            mapPlaceShowDate.Add(partId, new Dictionary<int, int>());
        }
        // Read before any write, so the event stored by an earlier hide is still known below.
        int oldShow = HaveShow(partId, placeId);
        if (!isShow)
        {
            // Hiding stores -showId for a positive showId and 0 otherwise, and returns without
            // redrawing. Example: hide with showId 12 stores -12; a later show with mian true
            // stores 1 and sends {0, -1, 12}.
            mapPlaceShowDate[partId][placeId] = (showId > 0) ? -showId : 0;
            return;
        }
        // An already-shown place is left untouched, so its stored event cannot fire twice.
        if (oldShow > 0)
        {
            return;
        }
        // Marked shown before the event is queued.
        mapPlaceShowDate[partId][placeId] = 1;
        if (mian && oldShow < 0)
        {
            SetEvent(new int[] { 0, -1, -oldShow });
        }
        // Views exist only for places of the main part, and only when the world map is loaded.
        if (partId == mianPartId && WorldMapSystem.instance != null)
        {
            WorldMapPlace place = WorldMapSystem.instance.worldMapPlaces[placeId];
            place.UpdatePlaceStory();
            place.UpdatePlaceActors();
            place.UpdatePlaceWork();
            place.UpdatePaceResource();
        }
    }

    public int HaveShow(int partId, int placeId)
    {
        Dictionary<int, int> part;
        int show;
        if (mapPlaceShowDate.TryGetValue(partId, out part) && part.TryGetValue(placeId, out show))
        {
            return show;
        }
        return 0;
    }

    // 地格上的人力劳作（worldMapWorkState：劳作类型 + 1，0 为无）
    public void SetMapWork(int partId, int placeId, int workTyp)
    {
        if (!worldMapWorkState.ContainsKey(partId))
        {
            worldMapWorkState.Add(partId, new Dictionary<int, int>());
        }
        // workTyp 0 or below removes the entry, after which HaveWork reports false.
        if (workTyp > 0)
        {
            worldMapWorkState[partId][placeId] = workTyp;
        }
        else
        {
            worldMapWorkState[partId].Remove(placeId);
        }
        // Only places of the main part are redrawn.
        if (partId == mianPartId)
        {
            WorldMapSystem.instance.worldMapPlaces[placeId].UpdatePlaceWork();
        }
    }

    public bool HaveWork(int partId, int placeId)
    {
        Dictionary<int, int> part;
        int workTyp;
        return worldMapWorkState.TryGetValue(partId, out part) && part.TryGetValue(placeId, out workTyp) && workTyp > 0;
    }

    // 相枢之势：各相枢化身（xxPointValue）已被主角破去的三处之和；getMax 为 false 时为其四分之一的等级
    public int GetWorldXXLevel(bool getMax)
    {
        int level = 0;
        foreach (int[] points in xxPointValue.Values)
        {
            for (int i = 0; i < points.Length; i++)
            {
                level += points[i];
            }
        }
        // Integer division: points {1, 1, 0} and {1, 0, 0} sum to 3, which is 3 as the maximum but
        // 3/4 = 0 as the level.
        return getMax ? level : level / 4;
    }

    // 各世界各地区势力值（baseWorldDate[...][3]）的最大者
    public int GetMaxWorldValue()
    {
        // Starts at 0, so the result is never below 0 even if every value is negative.
        int maxValue = 0;
        foreach (Dictionary<int, int[]> world in baseWorldDate.Values)
        {
            foreach (int[] partDate in world.Values)
            {
                maxValue = Mathf.Max(maxValue, partDate[3]);
            }
        }
        return maxValue;
    }

    public int GetBasePartValue(int worldId, int partId)
    {
        return baseWorldDate[worldId][partId][3];
    }

    // 太吾村
    // 各地格的家园地图：地点类型键 33 的初建筑（建筑&等级|...，第一座在正中），太吾村（键 96 为 1）再加家园类型（HomeTyp_Date 列 2）的建筑
    public void MakeHomeMapDate()
    {
        foreach (int partId in new List<int>(homeBuildingsDate.Keys))
        {
            foreach (int placeId in new List<int>(homeBuildingsDate[partId].Keys))
            {
                bool taiwuHome = GetNewMapDate(partId, placeId, 96) == "1";
                // Entries are "building&level"; the Taiwu home adds its home-type buildings after
                // the place type's own list.
                List<string> buildings = new List<string>(GetNewMapDate(partId, placeId, 33).Split('|'));
                if (taiwuHome)
                {
                    // baseHomeDate must already hold this part; the place entry is set or added.
                    baseHomeDate[partId][placeId] = 1;
                    buildings.AddRange(homeTypDate[homeTypId][2].Split('|'));
                }
                Dictionary<int, int[]> slots = homeBuildingsDate[partId][placeId];
                List<int> emptySlots = new List<int>();
                foreach (KeyValuePair<int, int[]> slot in slots)
                {
                    if (slot.Value[0] == 0)
                    {
                        emptySlots.Add(slot.Key);
                    }
                }
                // Middle slot index, e.g. 25 slots give (25-1)/2 = 12.
                int center = (slots.Count - 1) / 2;
                bool first = true;
                for (int i = 0; i < buildings.Count; i++)
                {
                    string[] building = buildings[i].Split('&');
                    int buildingId = int.Parse(building[0]);
                    // Ids of 0 or below are skipped, and once empty slots run out the remaining
                    // buildings are dropped.
                    if (buildingId <= 0 || emptySlots.Count == 0)
                    {
                        continue;
                    }
                    // The first placed building takes the centre if that slot is empty; every
                    // later one, or the first when the centre is taken, goes to a random empty
                    // slot.
                    int index = (first && emptySlots.Contains(center)) ? center : emptySlots[UnityEngine.Random.Range(0, emptySlots.Count)];
                    first = false;
                    emptySlots.Remove(index);
                    slots[index][0] = buildingId;
                    slots[index][1] = int.Parse(building[1]);
                    // [2] is 1 for a Taiwu home and 3 elsewhere; UpdateHomeMapShow counts only
                    // buildings with 1.
                    slots[index][2] = taiwuHome ? 1 : 3;
                }
            }
        }
    }

    // 地格成为（或不再是）主角的家园（baseHomeDate）
    public void SetHomeMapShow(int partId, int placeId, bool show)
    {
        baseHomeDate[partId][placeId] = show ? 1 : 0;
    }

    // 重查家园：太吾村总是，其余地格有主角所建（[2] 为 1）的建筑才是
    public void UpdateHomeMapShow()
    {
        foreach (int partId in new List<int>(baseHomeDate.Keys))
        {
            foreach (int placeId in new List<int>(baseHomeDate[partId].Keys))
            {
                // Taiwu home places are skipped and keep whatever value they already have.
                if (GetNewMapDate(partId, placeId, 96) == "1")
                {
                    continue;
                }
                bool haveBuilding = false;
                // Every place listed in baseHomeDate must also exist in homeBuildingsDate, or this
                // lookup throws.
                foreach (int[] building in homeBuildingsDate[partId][placeId].Values)
                {
                    if (building[0] > 0 && building[2] == 1)
                    {
                        haveBuilding = true;
                        break;
                    }
                }
                baseHomeDate[partId][placeId] = haveBuilding ? 1 : 0;
            }
        }
    }

    public void SetHomeBuildingValue(int partId, int placeId, int buildingIndex, int key, int value)
    {
        homeBuildingsDate[partId][placeId][buildingIndex][key] = value;
    }

    public void ResetHomeBuildingDate(int partId, int placeId, int buildingIndex)
    {
        // Zeroes every field of the slot in place; [0] becomes 0, which MakeHomeMapDate treats as
        // empty.
        Array.Clear(homeBuildingsDate[partId][placeId][buildingIndex], 0, homeBuildingsDate[partId][placeId][buildingIndex].Length);
    }

    // 商店换季补足银钱：StoryShop_Date 列 1 的本钱随商店声望（-5000 至 5000）增减
    public void UpdateShopMoney()
    {
        // Only shops present in storyShopLevel are refilled; rows of storyShopDate without a
        // level, such as the one NewGameDate skips, get no money.
        foreach (int shopTyp in new List<int>(storyShopLevel.Keys))
        {
            int baseMoney = int.Parse(storyShopDate[shopTyp][1]);
            // Multiplying before dividing keeps precision: base 1000 at level 2500 gives
            // 1000*7500/5000 = 1500, and at level -5000 gives 0; Max keeps the result at 0 or
            // above.
            storyShopMoney[shopTyp] = Mathf.Max(0, baseMoney * (5000 + storyShopLevel[shopTyp]) / 5000);
        }
    }

    // 奇遇与事件
    // 地格上的奇遇（worldMapState：{奇遇, 剩余回合（-1 为不限）}），storyId 为 0 时去掉；add 时让地格现出
    public void SetStory(bool add, int partId, int placeId, int storyId = 0, int time = -1)
    {
        if (!worldMapState.ContainsKey(partId))
        {
            worldMapState.Add(partId, new Dictionary<int, int[]>());
        }
        // add matters only when a story is set; the reveal passes mian false, so an event stored
        // by an earlier hide is not sent.
        if (storyId > 0)
        {
            worldMapState[partId][placeId] = new int[] { storyId, time };
            if (add)
            {
                SetMapPlaceShow(partId, placeId, true, -1, false);
            }
        }
        else
        {
            // Removing the place entry leaves HaveStory false for it.
            worldMapState[partId].Remove(placeId);
        }
        // Only places of the main part are redrawn, along with the go-to-story button.
        if (partId == mianPartId)
        {
            WorldMapSystem.instance.worldMapPlaces[placeId].UpdatePlaceImage();
            WorldMapSystem.instance.worldMapPlaces[placeId].UpdatePlaceStory();
            WorldMapSystem.instance.UpdateToStoryButton();
        }
    }

    public bool HaveStory(int partId, int placeId)
    {
        Dictionary<int, int[]> part;
        int[] story;
        // An entry whose story id is 0 or below counts as no story.
        return worldMapState.TryGetValue(partId, out part) && part.TryGetValue(placeId, out story) && story[0] > 0;
    }

    // 在各地区（PartWorldMap_Date 列 101 非 0）随机的 size 个没有奇遇的地格上放奇遇，持续 minTime-maxTime 回合
    public void AllMapRandSetStory(int storyId, int size, bool add, int minTime, int maxTime)
    {
        List<int> parts = new List<int>();
        foreach (int partId in newWorldDate.Keys)
        {
            if (int.Parse(partWorldMapDate[partId][101]) != 0)
            {
                parts.Add(partId);
            }
        }
        // Parts are drawn with replacement, so one part may get several stories, and a pick with
        // no free place uses up a try without setting anything; fewer than size stories can
        // result. The loop stops at once when no part qualifies.
        for (int i = 0; i < size && parts.Count > 0; i++)
        {
            int partId = parts[UnityEngine.Random.Range(0, parts.Count)];
            List<int> places = new List<int>();
            foreach (int placeId in newWorldDate[partId].Keys)
            {
                if (!HaveStory(partId, placeId))
                {
                    places.Add(placeId);
                }
            }
            if (places.Count > 0)
            {
                // Random.Range with int bounds excludes the maximum, hence maxTime + 1: min 3 and
                // max 5 give 3, 4 or 5 turns.
                SetStory(add, partId, places[UnityEngine.Random.Range(0, places.Count)], storyId, UnityEngine.Random.Range(minTime, maxTime + 1));
            }
        }
    }

    // 主角回到大地图的地区与地格
    public void PartCutIn(int partId, int placeId, bool noNeed)
    {
        // The world is always the main actor's current world.
        WorldMapSystem.instance.MoveToMap(mianWorldId, partId, placeId, noNeed, false, false);
    }

    // 事件 { 0, 事件人物, 事件编号, 参数... } 交给事件窗口（显示中时由它排队）；showNow 为 false 或尚无事件窗口（菜单中）时留到 DoEventTrun
    public void SetEvent(int[] eventDate, bool addToFirst = false, bool showNow = true)
    {
        if (showNow && MassageWindow.instance != null)
        {
            MassageWindow.instance.SetEventWindow(eventDate, addToFirst);
        }
        else if (addToFirst)
        {
            // addToFirst puts the event at the head of the waiting queue so it comes out before
            // older ones.
            waitEventDate.Insert(0, eventDate);
        }
        else
        {
            waitEventDate.Add(eventDate);
        }
    }

    public void DoEventTrun()
    {
        // The queue is copied and cleared before the events go out, so any SetEvent made meanwhile
        // goes into the fresh queue instead of the list being walked. Events go out in queue
        // order, and MassageWindow.instance must exist here.
        List<int[]> events = new List<int[]>(waitEventDate);
        waitEventDate.Clear();
        for (int i = 0; i < events.Count; i++)
        {
            MassageWindow.instance.SetEventWindow(events[i], false);
        }
    }

    // 主角所在：世界名 + 地区名（存档位上显示）
    public void SetPlayerSeatName(int worldId, int partId)
    {
        // Both tables must have the given ids; column 0 of each is used as the name.
        playerSeatName = allWorldDate[worldId][0] + partWorldMapDate[partId][0];
    }

    // 主线进度只往前走
    public void SetGameLine(int value)
    {
        // Lower values are ignored, e.g. gameLine 5 with value 3 stays 5.
        gameLine = Mathf.Max(gameLine, value);
    }

    // 拖动结束：让拖动所在界面（按 DropObject 的编号段）收起放下处的提示
    public void DragObjectEnd(int typ)
    {
        // Groups by hundreds: 1xx is the make system, 2xx the warehouse, 300-305 the shop, 306-399
        // the book shop, and any other range, including below 100, the team menu.
        switch (typ / 100)
        {
            case 1:
                MakeSystem.instance.mianItemDropEnd = true;
                MakeSystem.instance.secondItemDropEnd = true;
                MakeSystem.instance.changeThirdItemDropEnd = true;
                MakeSystem.instance.poisonThirdItemDropEnd = true;
                break;
            case 2:
                Warehouse.instance.actorDropEnd = true;
                Warehouse.instance.warehouseDropEnd = true;
                break;
            case 3:
                if (typ <= 305)
                {
                    ShopSystem.instance.actorItemDropEnd = true;
                    ShopSystem.instance.actorEquipDropEnd = true;
                    ShopSystem.instance.sellItemDropEnd = true;
                    ShopSystem.instance.shopItemDropEnd = true;
                    ShopSystem.instance.buyItemDropEnd = true;
                }
                else
                {
                    BookShopSystem.instance.actorItemDropEnd = true;
                    BookShopSystem.instance.actorEquipDropEnd = true;
                    BookShopSystem.instance.sellItemDropEnd = true;
                    BookShopSystem.instance.shopItemDropEnd = true;
                    BookShopSystem.instance.buyItemDropEnd = true;
                }
                break;
            default:
                ActorMenu.instance.teamDropEnd = true;
                break;
        }
    }

    // 新游戏、存档与读档
    // 回到主菜单：清空这一局
    public void NewDate()
    {
        ResetGameDate();
        // teachingOpening is reset only here, not in NewGameDate.
        teachingOpening = 0;
    }

    // 开新局（或教学）前：清空这一局，商店声望为 0、银钱为本钱
    public void NewGameDate()
    {
        ResetGameDate();
        // storyShopLevel is new and empty after ResetGameDate, so Add cannot hit a duplicate key.
        foreach (int shopTyp in storyShopDate.Keys)
        {
            // 行 99 是太吾村商店的事件道具，不是一家商店
            if (shopTyp == 99)
            {
                continue;
            }
            storyShopLevel.Add(shopTyp, 0);
        }
        // Fills storyShopMoney with each shop's base money, since level 0 gives base*5000/5000.
        UpdateShopMoney();
    }

    private void ResetGameDate()
    {
        // Each collection is replaced with a new one rather than cleared, so save objects filled
        // earlier still hold the old collections.
        actorsDate = new Dictionary<int, Dictionary<int, string>>();
        itemsDate = new Dictionary<int, Dictionary<int, string>>();
        gangDate = new Dictionary<int, Dictionary<int, string>>();
        actorItemsDate = new Dictionary<int, Dictionary<int, int>> { { -999, new Dictionary<int, int>() } };
        actorInjuryDate = new Dictionary<int, Dictionary<int, int>>();
        actorGongFas = new Dictionary<int, Dictionary<int, int[]>>();
        actorEquipGongFas = new Dictionary<int, Dictionary<int, int[]>>();
        actorSkills = new Dictionary<int, int[]>();
        actorStudyDate = new Dictionary<int, List<int[]>>();
        actorBookDate = new Dictionary<int, List<int>>();
        actorShopDate = new Dictionary<int, Dictionary<int, int>>();
        actorLife = new Dictionary<int, Dictionary<int, List<int>>>();
        actorLifeMassage = new Dictionary<int, List<int[]>>();
        actorGetScore = new Dictionary<int, Dictionary<int, List<int[]>>>();
        actorsFeatureCache = new Dictionary<int, List<int>>();
        actorTalkFavor = new Dictionary<int, int>();
        actorsPlaceData = new Dictionary<int, int[]>();
        placeActorsDate = new Dictionary<int, Dictionary<int, List<int>>>();
        giveItemsDate = new Dictionary<int, Dictionary<int, int>>();
        itemsChangeDate = new Dictionary<int, Dictionary<int, int>>();
        gongFaBookPages = new Dictionary<int, int[]>();
        skillBookPages = new Dictionary<int, int[]>();
        gangGroupDate = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
        missionDate = new Dictionary<int, int[]>();
        // Five team slots, each -1.
        acotrTeamDate = new List<int> { -1, -1, -1, -1, -1 };
        actorFamilyDate = new List<int>();
        lateDeleteItems = new List<int>();
        // 促织罐：{促织, 罐子, 恢复}，空为 -97、-96
        cricketBoxDate = new Dictionary<int, int[]>();
        // Always sixteen boxes, keys 0-15.
        for (int i = 0; i < 16; i++)
        {
            cricketBoxDate.Add(i, new int[] { -97, -96, 0 });
        }
        newWorldDate = new Dictionary<int, Dictionary<int, Dictionary<int, string>>>();
        baseWorldDate = new Dictionary<int, Dictionary<int, int[]>>();
        baseHomeDate = new Dictionary<int, Dictionary<int, int>>();
        mapPlaceShowDate = new Dictionary<int, Dictionary<int, int>>();
        placeResource = new Dictionary<int, Dictionary<int, int[]>>();
        worldMapState = new Dictionary<int, Dictionary<int, int[]>>();
        worldMapWorkState = new Dictionary<int, Dictionary<int, int>>();
        xxEnemyAtPlace = new List<int>();
        xxList = new List<int>();
        xxPartIds = new List<int>();
        xxPointValue = new Dictionary<int, int[]>();
        xxComeTyp = 0;
        xxLevel = 0;
        storyShopLevel = new Dictionary<int, int>();
        storyShopMoney = new Dictionary<int, int>();
        manpowerUseList = new Dictionary<int, Dictionary<int, int[]>>();
        backManpowerList = new Dictionary<int, Dictionary<int, int[]>>();
        manpowerHomeUseList = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
        manpowerHomeUpList = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
        manpowerHomeRemoveList = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
        foodUPList = new Dictionary<int, Dictionary<int, int[]>>();
        woodUPList = new Dictionary<int, Dictionary<int, int[]>>();
        stoneUPList = new Dictionary<int, Dictionary<int, int[]>>();
        silkUPList = new Dictionary<int, Dictionary<int, int[]>>();
        herbalUPList = new Dictionary<int, Dictionary<int, int[]>>();
        moneyUPList = new Dictionary<int, Dictionary<int, int[]>>();
        homeBuildingsDate = new Dictionary<int, Dictionary<int, Dictionary<int, int[]>>>();
        actorsWorkingDate = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
        homeShopBootysDate = new Dictionary<int, Dictionary<int, Dictionary<int, List<int[]>>>>();
        homeShopMassagesDate = new Dictionary<int, Dictionary<int, Dictionary<int, List<string[]>>>>();
        homeShopSaveMassagesDate = new Dictionary<int, Dictionary<int, Dictionary<int, List<string[]>>>>();
        recorderHomeSystemDate = new int[4];
        homeTypId = 0;
        homeFavorAdd = 0;
        taiWuShop = 0;
        waitEventDate = new List<int[]>();
        mianActorId = 0;
        mianPartId = 0;
        mianPlaceId = 0;
        mianWorldId = 0;
        oldMianActorId = -1;
        chooseNewActor = -1;
        // A new run starts at year 1 and samsara 1, with map healing allowed.
        year = 1;
        dayTime = 0;
        dayTrun = 0;
        samsara = 1;
        gameLine = 0;
        enemyBorn = 0;
        enemySize = 0;
        ageTime = 0;
        randomHeir = 0;
        worldResource = 0;
        birthWorldId = 0;
        gameOver = false;
        setNewMianActor = false;
        showTrunChange = false;
        doMapMoveing = false;
        playerMoveing = false;
        makePower = false;
        readPower = false;
        mapHealing1 = true;
        mapHealing2 = true;
        gongFaExperienceP = 0;
        addGongFaStudyValue = 0;
        addSkillStudyValue = 0;
        buyStudyValue = 0;
        getQuquTrun = 0;
        mianActorEquipGongFaIndex = 0;
        gongFaUniversa = new int[4];
        playTime = "";
        playerSeatName = "";
        killActorName = "";
    }

    public void LoadDate(SaveDate date)
    {
        // The save object's collections are taken by reference, so later edits also change that
        // object.
        actorsDate = date._actorsDate;
        itemsDate = date._itemsDate;
        gangDate = date._gangDate;
        actorItemsDate = date._actorItemsDate;
        actorInjuryDate = date._actorInjuryDate;
        actorGongFas = date._actorGongFas;
        actorEquipGongFas = date._actorEquipGongFas;
        actorSkills = date._actorSkills;
        actorStudyDate = date._actorStudyDate;
        actorBookDate = date._actorBookDate;
        actorShopDate = date._actorShopDate;
        actorLifeMassage = date._actorLifeMassage;
        actorGetScore = date._actorGetScore;
        actorTalkFavor = date._actorTalkFavor;
        placeActorsDate = date._placeActorsDate;
        giveItemsDate = date._giveItemsDate;
        itemsChangeDate = date._itemsChangeDate;
        gongFaBookPages = date._gongFaBookPages;
        skillBookPages = date._skillBookPages;
        gangGroupDate = date._gangGroupDate;
        missionDate = date._missionDate;
        cricketBoxDate = date._cricketBoxDate;
        acotrTeamDate = date._acotrTeamDate;
        actorFamilyDate = date._actorFamilyDate;
        lateDeleteItems = date._lateDeleteItems;
        storyShopLevel = date._storyShopLevel;
        storyShopMoney = date._storyShopMoney;
        waitEventDate = date._waitEventDate;
        mianActorId = date._mianActorId;
        mianWorldId = date._mianWorldId;
        mianPartId = date._mianPartId;
        mianPlaceId = date._mianPlaceId;
        year = date._year;
        samsara = date._samsara;
        dayTime = date._dayTime;
        dayTrun = date._dayTrun;
        gameLine = date._gameLine;
        playTime = date._playTime;
        playerSeatName = date._playerSeatName;
        gongFaExperienceP = date._gongFaExperienceP;
        addGongFaStudyValue = date._addGongFaStudyValue;
        addSkillStudyValue = date._addSkillStudyValue;
        buyStudyValue = date._buyStudyValue;
        getQuquTrun = date._getQuquTrun;
        mianActorEquipGongFaIndex = date._mianActorEquipGongFaIndex;
        gongFaUniversa = date._gongFaUniversa;
        makePower = date._makePower;
        readPower = date._readPower;
        mapHealing1 = date._mapHealing1;
        mapHealing2 = date._mapHealing2;
        killActorName = date._killActorName;
        // The feature cache is not part of the save; it starts empty after a load.
        actorsFeatureCache = new Dictionary<int, List<int>>();
        actorsPlaceData = new Dictionary<int, int[]>();
        // actorsPlaceData is not saved and is rebuilt from the place lists; if an actor appears in
        // two lists, the last one walked wins.
        foreach (KeyValuePair<int, Dictionary<int, List<int>>> part in placeActorsDate)
        {
            foreach (KeyValuePair<int, List<int>> place in part.Value)
            {
                for (int i = 0; i < place.Value.Count; i++)
                {
                    actorsPlaceData[place.Value[i]] = new int[] { part.Key, place.Key };
                }
            }
        }
    }

    public void LoadGameSetting(GameSetting date)
    {
        // Like LoadDate, takes the saved values as they are; no checks between save files happen
        // in any of these Load methods.
        xxLevel = date._xxLevel;
        worldResource = date._worldResource;
        randomHeir = date._randomHeir;
        enemySize = date._enemySize;
        enemyBorn = date._enemyBorn;
        ageTime = date._ageTime;
        birthWorldId = date._birthWorldId;
        homeTypId = date._homeTypId;
        xxList = date._xxList;
        xxPointValue = date._xxPointValue;
        xxComeTyp = date._xxComeTyp;
        xxEnemyAtPlace = date._xxEnemyAtPlace;
        xxPartIds = date._xxPartIds;
    }

    public void LoadPlaceShowDate(PlaceShowDate date)
    {
        // Positive entries are shown places and negative ones hold stored events, as written by
        // SetMapPlaceShow.
        mapPlaceShowDate = date._mapPlaceShowDate;
    }

    public void LoadPlaceResource(PlaceResource date)
    {
        placeResource = date._placeResource;
        manpowerUseList = date._manpowerUseList;
        backManpowerList = date._backManpowerList;
        foodUPList = date._foodUPList;
        woodUPList = date._woodUPList;
        stoneUPList = date._stoneUPList;
        silkUPList = date._silkUPList;
        herbalUPList = date._herbalUPList;
        moneyUPList = date._moneyUPList;
    }

    public void LoadHomeBuildingDate(HomeBuildingDate date)
    {
        homeBuildingsDate = date._homeBuildingsDate;
        baseHomeDate = date._baseHomeDate;
        actorsWorkingDate = date._actorsWorkingDate;
        homeShopBootysDate = date._homeShopBootysDate;
        homeShopMassagesDate = date._homeShopMassagesDate;
        homeShopSaveMassagesDate = date._homeShopSaveMassagesDate;
        manpowerHomeUseList = date._manpowerHomeUseList;
        manpowerHomeUpList = date._manpowerHomeUpList;
        manpowerHomeRemoveList = date._manpowerHomeRemoveList;
        recorderHomeSystemDate = date._recorderHomeSystemDate;
        homeFavorAdd = date._homeFavorAdd;
        taiWuShop = date._taiWuShop;
    }

    public void LoadActorLife(ActorLife date)
    {
        actorLife = date._actorLife;
    }

    public void LoadWorldDate(WorldDate date)
    {
        // Must be loaded before GetNewMapDate or anything that reads place data is used.
        newWorldDate = date._newWorldDate;
        baseWorldDate = date._baseWorldDate;
    }

    public void LoadWorldMapState(WorldMapState date)
    {
        worldMapState = date._worldMapState;
    }

    public void LoadWorldMapWorkState(WorldMapWorkState date)
    {
        worldMapWorkState = date._worldMapWorkState;
    }

    // 读档后按在世人物的门派（19）与位阶（20）重排各门派地点的位阶人数（gangGroupDate[地区][地格][位阶]）
    public void FixGongLevelActors()
    {
        // Counts are rebuilt from scratch, so the old gangGroupDate is replaced, not merged.
        Dictionary<int, Dictionary<int, Dictionary<int, int>>> groups = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
        foreach (int actorId in new List<int>(actorsDate.Keys))
        {
            int gangId = int.Parse(GetActorDate(actorId, 19, false));
            // Skips actors with gang 0 or below and those whose key 26 is above 0.
            if (gangId <= 0 || int.Parse(GetActorDate(actorId, 26, false)) > 0)
            {
                continue;
            }
            int level = int.Parse(GetActorDate(actorId, 20, false));
            int partId = int.Parse(GetGangDate(gangId, 3));
            int placeId = int.Parse(GetGangDate(gangId, 4));
            if (!groups.ContainsKey(partId))
            {
                groups.Add(partId, new Dictionary<int, Dictionary<int, int>>());
            }
            if (!groups[partId].ContainsKey(placeId))
            {
                groups[partId].Add(placeId, new Dictionary<int, int>());
            }
            int size;
            // TryGetValue leaves size 0 for a new level, so the first actor stores 1; three actors
            // of one gang at level 2 end as groups[part][place][2] = 3.
            groups[partId][placeId].TryGetValue(level, out size);
            groups[partId][placeId][level] = size + 1;
        }
        gangGroupDate = groups;
    }

    // 放下地区的地点：partDate 为 PartWorldMap_Date 的行，列 1 内圈地点、列 2 村落（以村名命名）、列 3 外圈地点，
    // 皆为 "地点类型&个数|..."；列 1 的第一个地点为此地区的据点；birthPart 时先放太吾村（HomeTyp_Date 列 1 的地点类型）
    public void MakePlaceDate(int worldId, int partId, Dictionary<int, string> partDate, List<int> placeIds, List<int> edgeIds, Dictionary<int, Dictionary<int, string>> villageNames, bool birthPart)
    {
        // Copied so the caller's lists of free places are not used up.
        List<int> innerPlaces = new List<int>(placeIds);
        List<int> edgePlaces = new List<int>(edgeIds);
        if (birthPart)
        {
            // The Taiwu home is placed before anything else, so it gets a free inner place
            // whenever one exists.
            SetPlaceTyp(partId, innerPlaces, int.Parse(homeTypDate[homeTypId][1]));
        }
        bool firstPlace = true;
        foreach (int[] place in GetPlaceTyps(partDate[1]))
        {
            for (int i = 0; i < place[1]; i++)
            {
                int placeId = SetPlaceTyp(partId, innerPlaces, place[0]);
                if (firstPlace && placeId >= 0)
                {
                    firstPlace = false;
                    // Only the first inner place actually set is recorded in slot 1; if inner
                    // places are already used up, nothing is recorded.
                    baseWorldDate[worldId][partId][1] = placeId;
                }
            }
        }
        foreach (int[] place in GetPlaceTyps(partDate[2]))
        {
            for (int i = 0; i < place[1]; i++)
            {
                int placeId = SetPlaceTyp(partId, innerPlaces, place[0]);
                // Each name is used once and removed from the caller's dictionary, so later calls
                // with the same dictionary do not repeat it; once names run out, villages keep
                // only their type.
                if (placeId >= 0 && villageNames.Count > 0)
                {
                    List<int> names = new List<int>(villageNames.Keys);
                    int nameId = names[UnityEngine.Random.Range(0, names.Count)];
                    newWorldDate[partId][placeId][0] = villageNames[nameId][0];
                    villageNames.Remove(nameId);
                }
            }
        }
        foreach (int[] place in GetPlaceTyps(partDate[3]))
        {
            for (int i = 0; i < place[1]; i++)
            {
                // Outer places draw only from edgeIds, never from the inner list.
                SetPlaceTyp(partId, edgePlaces, place[0]);
            }
        }
    }

    private List<int[]> GetPlaceTyps(string date)
    {
        List<int[]> places = new List<int[]>();
        string[] array = date.Split('|');
        for (int i = 0; i < array.Length; i++)
        {
            string[] place = array[i].Split('&');
            // Example: "3&2|0&5|7&1" gives {3, 2} and {7, 1}; entries with type 0 or below are
            // dropped, and every entry needs an "&count" part.
            if (int.Parse(place[0]) > 0)
            {
                places.Add(new int[] { int.Parse(place[0]), int.Parse(place[1]) });
            }
        }
        return places;
    }

    // 在空地格中随机取一个放此类型的地点，没有空地格时返回 -1
    private int SetPlaceTyp(int partId, List<int> freePlaces, int placeTyp)
    {
        if (freePlaces.Count == 0)
        {
            return -1;
        }
        int placeId = freePlaces[UnityEngine.Random.Range(0, freePlaces.Count)];
        freePlaces.Remove(placeId);
        // Replaces any data the place had with only key 999, so GetNewMapDate then falls back to
        // the type row for every other key.
        newWorldDate[partId][placeId] = new Dictionary<int, string> { { 999, placeTyp.ToString() } };
        return placeId;
    }

    public void BackToStartMenu(bool stopBGM = true)
    {
        Loading.instance.LoadingScene(1, 0, false, stopBGM);
    }

    // 存档 TW_Save_Date_0（以 "_sDATA" 开头）：人物、物品、门派与这一局的进度
    [JsonConverter(typeof(SaveConverter), "_sDATA")]
    public class SaveDate
    {
        /// <summary>
        /// Fields mirror DateFile members one to one; FillDate copies references in and LoadDate
        /// copies them back, so a new field has to be added in all three places.
        /// </summary>
        public Dictionary<int, Dictionary<int, string>> _actorsDate;
        public Dictionary<int, Dictionary<int, string>> _itemsDate;
        public string _playerSeatName, _playTime, _mainActorName;
        public int _year, _samsara, _mianActorId;
        public Dictionary<int, Dictionary<int, string>> _gangDate;
        public Dictionary<int, Dictionary<int, int>> _actorItemsDate, _actorInjuryDate, _actorShopDate, _giveItemsDate, _itemsChangeDate;
        public Dictionary<int, Dictionary<int, int[]>> _actorGongFas, _actorEquipGongFas;
        public Dictionary<int, int[]> _actorSkills, _gongFaBookPages, _skillBookPages, _missionDate, _cricketBoxDate;
        public Dictionary<int, List<int[]>> _actorStudyDate, _actorLifeMassage;
        public Dictionary<int, List<int>> _actorBookDate;
        public Dictionary<int, Dictionary<int, List<int[]>>> _actorGetScore;
        public Dictionary<int, int> _actorTalkFavor, _storyShopLevel, _storyShopMoney;
        public Dictionary<int, Dictionary<int, List<int>>> _placeActorsDate;
        public Dictionary<int, Dictionary<int, Dictionary<int, int>>> _gangGroupDate;
        public List<int> _acotrTeamDate, _actorFamilyDate, _lateDeleteItems;
        public List<int[]> _waitEventDate;
        public int _mianWorldId, _mianPartId, _mianPlaceId, _dayTime, _dayTrun, _gameLine;
        public int _gongFaExperienceP, _addGongFaStudyValue, _addSkillStudyValue, _buyStudyValue, _getQuquTrun, _mianActorEquipGongFaIndex;
        public int[] _gongFaUniversa;
        public bool _makePower, _readPower, _mapHealing1, _mapHealing2;
        public string _killActorName;

        public void FillDate()
        {
            // References, not copies: edits to DateFile made before this object is serialized
            // still end up in the save.
            DateFile df = DateFile.instance;
            _actorsDate = df.actorsDate;
            _itemsDate = df.itemsDate;
            _gangDate = df.gangDate;
            _actorItemsDate = df.actorItemsDate;
            _actorInjuryDate = df.actorInjuryDate;
            _actorGongFas = df.actorGongFas;
            _actorEquipGongFas = df.actorEquipGongFas;
            _actorSkills = df.actorSkills;
            _actorStudyDate = df.actorStudyDate;
            _actorBookDate = df.actorBookDate;
            _actorShopDate = df.actorShopDate;
            _actorLifeMassage = df.actorLifeMassage;
            _actorGetScore = df.actorGetScore;
            _actorTalkFavor = df.actorTalkFavor;
            _placeActorsDate = df.placeActorsDate;
            _giveItemsDate = df.giveItemsDate;
            _itemsChangeDate = df.itemsChangeDate;
            _gongFaBookPages = df.gongFaBookPages;
            _skillBookPages = df.skillBookPages;
            _gangGroupDate = df.gangGroupDate;
            _missionDate = df.missionDate;
            _cricketBoxDate = df.cricketBoxDate;
            _acotrTeamDate = df.acotrTeamDate;
            _actorFamilyDate = df.actorFamilyDate;
            _lateDeleteItems = df.lateDeleteItems;
            _storyShopLevel = df.storyShopLevel;
            _storyShopMoney = df.storyShopMoney;
            _waitEventDate = df.waitEventDate;
            _mianActorId = df.mianActorId;
            _mianWorldId = df.mianWorldId;
            _mianPartId = df.mianPartId;
            _mianPlaceId = df.mianPlaceId;
            _year = df.year;
            _samsara = df.samsara;
            _dayTime = df.dayTime;
            _dayTrun = df.dayTrun;
            _gameLine = df.gameLine;
            _playTime = df.playTime;
            _playerSeatName = df.playerSeatName;
            // The one field computed rather than copied.
            _mainActorName = df.GetActorName(df.mianActorId, false, false);
            _gongFaExperienceP = df.gongFaExperienceP;
            _addGongFaStudyValue = df.addGongFaStudyValue;
            _addSkillStudyValue = df.addSkillStudyValue;
            _buyStudyValue = df.buyStudyValue;
            _getQuquTrun = df.getQuquTrun;
            _mianActorEquipGongFaIndex = df.mianActorEquipGongFaIndex;
            _gongFaUniversa = df.gongFaUniversa;
            _makePower = df.makePower;
            _readPower = df.readPower;
            _mapHealing1 = df.mapHealing1;
            _mapHealing2 = df.mapHealing2;
            _killActorName = df.killActorName;
        }

        public void Load(byte[] bytes)
        {
            // Fills this object from the raw file bytes after the head.
            SaveConverter.Load(this, bytes);
        }
    }

    // 存档 TW_Save_Date_1：开局设定与相枢
    public class GameSetting
    {
        public int _xxLevel, _worldResource, _randomHeir, _enemySize, _enemyBorn, _ageTime;
        public int _birthWorldId, _homeTypId, _xxComeTyp;
        public List<int> _xxList, _xxEnemyAtPlace, _xxPartIds;
        public Dictionary<int, int[]> _xxPointValue;

        public void FillDate()
        {
            // Same pattern as SaveDate.FillDate: each field takes the DateFile collection itself.
            DateFile df = DateFile.instance;
            _xxLevel = df.xxLevel;
            _worldResource = df.worldResource;
            _randomHeir = df.randomHeir;
            _enemySize = df.enemySize;
            _enemyBorn = df.enemyBorn;
            _ageTime = df.ageTime;
            _birthWorldId = df.birthWorldId;
            _homeTypId = df.homeTypId;
            _xxList = df.xxList;
            _xxPointValue = df.xxPointValue;
            _xxComeTyp = df.xxComeTyp;
            _xxEnemyAtPlace = df.xxEnemyAtPlace;
            _xxPartIds = df.xxPartIds;
        }
    }

    // 存档 TW_Save_Date_2：家园与其中的建筑、工作的人、商店
    public class HomeBuildingDate
    {
        public Dictionary<int, Dictionary<int, Dictionary<int, int[]>>> _homeBuildingsDate;
        public Dictionary<int, Dictionary<int, int>> _baseHomeDate;
        public Dictionary<int, Dictionary<int, Dictionary<int, int>>> _actorsWorkingDate, _manpowerHomeUseList, _manpowerHomeUpList, _manpowerHomeRemoveList;
        public Dictionary<int, Dictionary<int, Dictionary<int, List<int[]>>>> _homeShopBootysDate;
        public Dictionary<int, Dictionary<int, Dictionary<int, List<string[]>>>> _homeShopMassagesDate, _homeShopSaveMassagesDate;
        public int[] _recorderHomeSystemDate;
        public int _homeFavorAdd, _taiWuShop;

        public void FillDate()
        {
            DateFile df = DateFile.instance;
            // Shares the home collections with DateFile until the object is written.
            _homeBuildingsDate = df.homeBuildingsDate;
            _baseHomeDate = df.baseHomeDate;
            _actorsWorkingDate = df.actorsWorkingDate;
            _homeShopBootysDate = df.homeShopBootysDate;
            _homeShopMassagesDate = df.homeShopMassagesDate;
            _homeShopSaveMassagesDate = df.homeShopSaveMassagesDate;
            _manpowerHomeUseList = df.manpowerHomeUseList;
            _manpowerHomeUpList = df.manpowerHomeUpList;
            _manpowerHomeRemoveList = df.manpowerHomeRemoveList;
            _recorderHomeSystemDate = df.recorderHomeSystemDate;
            _homeFavorAdd = df.homeFavorAdd;
            _taiWuShop = df.taiWuShop;
        }
    }

    // New_Setting：上次开新局时的设定
    public class NewGameSetting
    {
        public string _newActorName, _newActorSurname;
        public int _newActorGender, _newActorGenderChange, _newActorAge, _newActorAgeTime, _newActorBirthday, _newActorBirthPlaceId;
        public int _newActorBodyTyp, _newActorClothesIndex, _newActorGoodnessVaule, _newActorHomeTypId;
        public int _newActorEnemyBorn, _newActorEnemySize, _newActorXXLevel, _newActorRandomHeir, _newActorWorldResource;
        public int[] _newActorFaceDate, _newActorFaceColorDate;
        public bool _newActorHairColorLock, _newActorBeardColorLock, _newActorEyebrowsColorLock;

        public void FillDate()
        {
            // Captures the new-game window's current choices for SetNewGameSetting to restore.
            DateFile df = DateFile.instance;
            _newActorName = df.newActorName;
            _newActorSurname = df.newActorSurname;
            _newActorGender = df.newActorGender;
            _newActorGenderChange = df.newActorGenderChange;
            _newActorAge = df.newActorAge;
            _newActorAgeTime = df.newActorAgeTime;
            _newActorBirthday = df.newActorBirthday;
            _newActorBirthPlaceId = df.newActorBirthPlaceId;
            _newActorBodyTyp = df.newActorBodyTyp;
            _newActorClothesIndex = df.newActorClothesIndex;
            _newActorGoodnessVaule = df.newActorGoodnessVaule;
            _newActorHomeTypId = df.newActorHomeTypId;
            _newActorEnemyBorn = df.newActorEnemyBorn;
            _newActorEnemySize = df.newActorEnemySize;
            _newActorXXLevel = df.newActorXXLevel;
            _newActorRandomHeir = df.newActorRandomHeir;
            _newActorWorldResource = df.newActorWorldResource;
            _newActorFaceDate = df.newActorFaceDate;
            _newActorFaceColorDate = df.newActorFaceColorDate;
            _newActorHairColorLock = df.newActorHairColorLock;
            _newActorBeardColorLock = df.newActorBeardColorLock;
            _newActorEyebrowsColorLock = df.newActorEyebrowsColorLock;
        }
    }

    // 存档 TW_Save_Date_3：地格资源与人力、产出
    public class PlaceResource
    {
        public Dictionary<int, Dictionary<int, int[]>> _placeResource, _manpowerUseList, _backManpowerList;
        public Dictionary<int, Dictionary<int, int[]>> _foodUPList, _woodUPList, _stoneUPList, _silkUPList, _herbalUPList, _moneyUPList;

        public void FillDate()
        {
            DateFile df = DateFile.instance;
            // Resource arrays are shared, so later ChangePlaceResource calls also show in this
            // object.
            _placeResource = df.placeResource;
            _manpowerUseList = df.manpowerUseList;
            _backManpowerList = df.backManpowerList;
            _foodUPList = df.foodUPList;
            _woodUPList = df.woodUPList;
            _stoneUPList = df.stoneUPList;
            _silkUPList = df.silkUPList;
            _herbalUPList = df.herbalUPList;
            _moneyUPList = df.moneyUPList;
        }
    }

    // 存档 TW_Save_Date_6：已现的地格
    public class PlaceShowDate
    {
        public Dictionary<int, Dictionary<int, int>> _mapPlaceShowDate;

        public void FillDate()
        {
            _mapPlaceShowDate = DateFile.instance.mapPlaceShowDate;
        }
    }

    // Game_Setting：系统设置
    public class SystemSetting
    {
        public bool _BGMOff, _SEOff, _fullScreen, _showDamage, _showTaiwuName, _teachingOff;
        public float _BGMVolume, _SEVolume;
        public int _screenWidth, _screenheight, _teachingId;
        public List<int> _itemSortLists;

        public void FillDate()
        {
            DateFile df = DateFile.instance;
            _BGMOff = df.BGMOff;
            _SEOff = df.SEOff;
            _fullScreen = df.fullScreen;
            _showDamage = df.showDamage;
            _showTaiwuName = df.showTaiwuName;
            _teachingOff = df.teachingOff;
            _BGMVolume = df.BGMVolume;
            _SEVolume = df.SEVolume;
            _screenWidth = df.screenWidth;
            _screenheight = df.screenheight;
            _teachingId = df.teachingId;
            // Unlike the other fields, copied into a new list, so later sort changes do not alter
            // a filled setting object.
            _itemSortLists = new List<int>(df.itemSortLists);
        }
    }

    // 存档 TW_Save_Date_4：世界（各地区的地格与各世界的地区）
    public class WorldDate
    {
        public Dictionary<int, Dictionary<int, Dictionary<int, string>>> _newWorldDate;
        public Dictionary<int, Dictionary<int, int[]>> _baseWorldDate;

        public void FillDate()
        {
            // The world dictionaries are shared with DateFile, not copied.
            _newWorldDate = DateFile.instance.newWorldDate;
            _baseWorldDate = DateFile.instance.baseWorldDate;
        }
    }

    // 存档 TW_Save_Date_5：地格上的奇遇
    public class WorldMapState
    {
        public Dictionary<int, Dictionary<int, int[]>> _worldMapState;

        public void FillDate()
        {
            _worldMapState = DateFile.instance.worldMapState;
        }
    }

    // 存档 TW_Save_Date_7：地格上的人力劳作
    public class WorldMapWorkState
    {
        public Dictionary<int, Dictionary<int, int>> _worldMapWorkState;

        public void FillDate()
        {
            _worldMapWorkState = DateFile.instance.worldMapWorkState;
        }
    }

    // 存档 TW_Save_Date_8（以 "_aLief" 开头）：人物的生活
    [JsonConverter(typeof(SaveConverter), "_aLief")]
    public class ActorLife
    {
        public Dictionary<int, Dictionary<int, List<int>>> _actorLife;

        public void FillDate()
        {
            // Shares actorLife with DateFile; SetMoveToActor edits made before writing end up in
            // the save.
            _actorLife = DateFile.instance.actorLife;
        }

        public void Load(byte[] bytes)
        {
            SaveConverter.Load(this, bytes);
        }
    }

    // SaveDate 与 ActorLife 的存档：开头 6 个字节的标记（"_sDATA"、"_aLief"），其后为各字段的 JSON（UTF-8）。
    // JsonConvert.SerializeObject 写出的就是这样的文字；Load 跳过标记读回。
    public class SaveConverter : JsonConverter
    {
        /// <summary>
        /// Length of the head; both heads in use are six ASCII characters, one byte each in UTF-8.
        /// </summary>
        public const int headSize = 6;
        /// <summary>
        /// Its resolver clears converters from every contract, so writing a SaveDate inside
        /// WriteJson does not come back into SaveConverter and recurse.
        /// </summary>
        private static readonly JsonSerializer plainSerializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new PlainResolver() });
        private readonly string head;

        public SaveConverter(string head)
        {
            this.head = head;
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts any type it is attached to.
            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            StringWriter body = new StringWriter();
            plainSerializer.Serialize(body, value);
            // The output is the head followed directly by the object's JSON, written raw so it is
            // not quoted as a string.
            writer.WriteRawValue(head + body.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Fills a given object, otherwise creates one with the parameterless constructor; the
            // reader must hold plain JSON with no head.
            object date = existingValue ?? Activator.CreateInstance(objectType);
            plainSerializer.Populate(reader, date);
            return date;
        }

        public static void Load(object date, byte[] bytes)
        {
            // The first headSize bytes are skipped without checking them; a file shorter than six
            // bytes makes GetString throw.
            string body = Encoding.UTF8.GetString(bytes, headSize, bytes.Length - headSize);
            plainSerializer.Populate(new StringReader(body), date);
        }

        // 写字段本身时不再经过 SaveConverter
        private class PlainResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                JsonContract contract = base.CreateContract(objectType);
                // Clearing the converter makes plainSerializer ignore JsonConverter attributes,
                // including the one on the class being written.
                contract.Converter = null;
                return contract;
            }
        }
    }
}
