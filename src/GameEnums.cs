public enum ActorIconParticlePrefab { Hide }

// 建筑数据 homeBuildingsDate[partId][placeId][index] 的下标 (制造)
public enum EBuildingValue { MakeLeftTime = 4, MakeSameId1 = 9, MakeOtherItem = 10, MakeItemTyp = 15, MakeItemId = 16 }

// YesOrNoWindow 的确认编号 (OnClick.Index)
public enum EYesOrNoWindow { MAKEITEM = 511, FIXITEM = 512, CHANGE = 513, POISON = 514 }

// basehomePlaceDate 的列
public enum EBasehomePlaceData { CanMake = 69, MakeTyp = 71, MakeTyp2 = 72, EffectTyp = 75 }

// 物品属性列: 71~76 为毒, 61~66 为解毒 (+10 即对应的毒)
public enum EItemAttType { Cure = 10, Poison = 70 }

// missionDate / baseMissionDate 的任务编号
public enum EMissionType { LightTrial = 1 }

// baseMissionDate 的列
public enum EMissionData { RewardSetID = 2 }

// ActorMenu.GetActorItems 的物品类型 (0 为全部)
public enum EItemsType { Character = 0 }

// 人物数据的键: 技艺 501~516 (技艺类型从 1 起)
public enum EActorValue { MakeWork = 500 }

// AddActorScore 的评分类型
public enum ETopicType { Make = 201 }
