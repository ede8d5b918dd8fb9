using System;
using System.Collections.Generic;
using UnityEngine;

public partial class DateFile
{
    // 世界与地点
    public string GetNewMapDate(int partId, int placeId, int key) { throw new NotImplementedException(); }
    public List<int> GetWorldMapNeighbor(int partId, int placeId, int range) { throw new NotImplementedException(); }
    public int GetMapMoveNeed(int partId, int placeId) { throw new NotImplementedException(); }
    public List<int> GetPlaceActors(int partId, int placeId) { throw new NotImplementedException(); }
    public List<int> GetActorAtPlace(int actorId) { throw new NotImplementedException(); }
    public void MoveToPlace(int partId, int placeId, int actorId, bool showMassage) { throw new NotImplementedException(); }
    public void MoveInPlace(int partId, int placeId, int actorId, int typ, bool a, bool b) { throw new NotImplementedException(); }
    public void MoveOutPlace(int partId, int placeId, int actorId) { throw new NotImplementedException(); }
    public void SetMoveToActor(int actorId, int toActorId = -1, int typ = 0) { throw new NotImplementedException(); }
    public int[] GetPlaceResource(int partId, int placeId) { throw new NotImplementedException(); }
    public void ChangePlaceResource(int partId, int placeId, int index, int value) { throw new NotImplementedException(); }
    public bool PlaceIsBad(int partId, int placeId) { throw new NotImplementedException(); }
    public bool SetPlaceBad(bool isBad, int partId, int placeId) { throw new NotImplementedException(); }
    public void SetPartDangerValue(int worldId, int partId, int value) { throw new NotImplementedException(); }
    public void SetMapPlaceShow(int partId, int placeId, bool isShow, int showId, bool mian) { throw new NotImplementedException(); }
    public int HaveShow(int partId, int placeId) { throw new NotImplementedException(); }
    public void SetMapWork(int partId, int placeId, int workTyp) { throw new NotImplementedException(); }
    public bool HaveWork(int partId, int placeId) { throw new NotImplementedException(); }
    public int GetWorldXXLevel(bool a) { throw new NotImplementedException(); }
    public int GetMaxWorldValue() { throw new NotImplementedException(); }
    public int GetBasePartValue(int worldId, int partId) { throw new NotImplementedException(); }

    // 太吾村
    public void MakeHomeMapDate() { throw new NotImplementedException(); }
    public void SetHomeMapShow(int partId, int placeId, bool show) { throw new NotImplementedException(); }
    public void UpdateHomeMapShow() { throw new NotImplementedException(); }
    public void SetHomeBuildingValue(int partId, int placeId, int buildingIndex, int key, int value) { throw new NotImplementedException(); }
    public void ResetHomeBuildingDate(int partId, int placeId, int buildingIndex) { throw new NotImplementedException(); }
    public void UpdateShopMoney() { throw new NotImplementedException(); }

    // 奇遇与事件
    public void SetStory(bool add, int partId, int placeId, int storyId = 0, int time = -1) { throw new NotImplementedException(); }
    public bool HaveStory(int partId, int placeId) { throw new NotImplementedException(); }
    public void AllMapRandSetStory(int storyId, int size, bool a, int b, int c) { throw new NotImplementedException(); }
    public void PartCutIn(int a, int b, bool c) { throw new NotImplementedException(); }
    public void SetEvent(int[] eventDate, bool addToFirst = false, bool a = true) { throw new NotImplementedException(); }
    public void DoEventTrun() { throw new NotImplementedException(); }
    public void SetPlayerSeatName(int worldId, int partId) { throw new NotImplementedException(); }
    public void SetGameLine(int value) { throw new NotImplementedException(); }
    public void DragObjectEnd(int typ) { throw new NotImplementedException(); }

    // 新游戏、存档与读档
    public void NewDate() { throw new NotImplementedException(); }
    public void NewGameDate() { throw new NotImplementedException(); }
    public void LoadDate(SaveDate date) { throw new NotImplementedException(); }
    public void LoadGameSetting(GameSetting date) { throw new NotImplementedException(); }
    public void LoadPlaceShowDate(PlaceShowDate date) { throw new NotImplementedException(); }
    public void LoadPlaceResource(PlaceResource date) { throw new NotImplementedException(); }
    public void LoadHomeBuildingDate(HomeBuildingDate date) { throw new NotImplementedException(); }
    public void LoadActorLife(ActorLife date) { throw new NotImplementedException(); }
    public void LoadWorldDate(WorldDate date) { throw new NotImplementedException(); }
    public void LoadWorldMapState(WorldMapState date) { throw new NotImplementedException(); }
    public void LoadWorldMapWorkState(WorldMapWorkState date) { throw new NotImplementedException(); }
    public void FixGongLevelActors() { throw new NotImplementedException(); }
    public void MakePlaceDate(int worldId, int partId, object a, object b, object c, Dictionary<int, Dictionary<int, string>> villageNames, bool birthPart) { throw new NotImplementedException(); }
    public void BackToStartMenu(bool a = true) { throw new NotImplementedException(); }

    public class SaveDate
    {
        public Dictionary<int, Dictionary<int, string>> _actorsDate;
        public Dictionary<int, Dictionary<int, string>> _itemsDate;
        public string _playerSeatName, _playTime, _mainActorName;
        public int _year, _samsara, _mianActorId;
        public void FillDate() { throw new NotImplementedException(); }
        public void Load(byte[] bytes) { throw new NotImplementedException(); }
    }
    public class GameSetting
    {
        public int _xxLevel, _worldResource, _randomHeir, _enemySize, _enemyBorn, _ageTime;
        public void FillDate() { throw new NotImplementedException(); }
    }
    public class HomeBuildingDate { public void FillDate() { throw new NotImplementedException(); } }
    public class NewGameSetting { public void FillDate() { throw new NotImplementedException(); } }
    public class PlaceResource { public void FillDate() { throw new NotImplementedException(); } }
    public class PlaceShowDate { public void FillDate() { throw new NotImplementedException(); } }
    public class SystemSetting
    {
        public bool _BGMOff, _SEOff, _fullScreen, _showDamage, _showTaiwuName, _teachingOff;
        public float _BGMVolume, _SEVolume;
        public int _screenWidth, _screenheight, _teachingId;
        public List<int> _itemSortLists;
        public void FillDate() { throw new NotImplementedException(); }
    }
    public class WorldDate { public void FillDate() { throw new NotImplementedException(); } }
    public class WorldMapState { public void FillDate() { throw new NotImplementedException(); } }
    public class WorldMapWorkState { public void FillDate() { throw new NotImplementedException(); } }
    public class ActorLife
    {
        public void FillDate() { throw new NotImplementedException(); }
        public void Load(byte[] bytes) { throw new NotImplementedException(); }
    }
}
