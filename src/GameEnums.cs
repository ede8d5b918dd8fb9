public enum ActorIconParticlePrefab { Hide }
public enum EBuildingValue { }
public enum EYesOrNoWindow { }
public enum EBasehomePlaceData { }
public enum EItemAttType { }
public enum EMissionType { }
public enum EMissionData { }
public enum EItemsType { }
public enum EActorValue { }
public enum ETopicType { }
