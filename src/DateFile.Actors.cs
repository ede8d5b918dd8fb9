using System;
using System.Collections.Generic;
using UnityEngine;

public partial class DateFile
{
    // 人物
    public string GetActorDate(int actorId, int key, bool abate = true) { throw new NotImplementedException(); }
    public int GetActorValue(int actorId, int key, bool abate = false) { throw new NotImplementedException(); }
    public int BaseAttr(int actorId, int index, int addValue = 0) { throw new NotImplementedException(); }
    public int AttAttr(int actorId, int index, int addValue) { throw new NotImplementedException(); }
    public int DefAttr(int actorId, int index, int addValue) { throw new NotImplementedException(); }
    public string GetActorName(int actorId = -1, bool realName = false, bool baseName = false) { throw new NotImplementedException(); }
    public void GetActor(List<int> actorIds, int typ) { throw new NotImplementedException(); }
    public List<int> HaveActor(int partId, int placeId, bool getNpc = false, bool getEnemy = false, bool getFamily = false, bool getMian = false) { throw new NotImplementedException(); }
    public void DeleteActor(int actorId) { throw new NotImplementedException(); }
    public void RemoveActor(List<int> actorIds, bool die, bool showMassage) { throw new NotImplementedException(); }
    public List<int> AllActorList() { throw new NotImplementedException(); }
    public int MianActorID() { throw new NotImplementedException(); }
    public int MianAge() { throw new NotImplementedException(); }
    public string ShowActorAge(int actorId) { throw new NotImplementedException(); }
    public int GetAttrAgeVaule(int actorId, int index) { throw new NotImplementedException(); }
    public int GetFaceCharm(int gender, int[] faceDate) { throw new NotImplementedException(); }
    public int ActorIsInBattle(int actorId) { throw new NotImplementedException(); }
    public int[] ActorIsWorking(int actorId) { throw new NotImplementedException(); }
    public void SetNewMianActor(bool showMassage) { throw new NotImplementedException(); }
    public void SetActorXXChange(int actorId, int value, bool toMax = false, bool showMassage = true) { throw new NotImplementedException(); }
    public void SetActorIconParticle(int actorId, ActorIconParticlePrefab prefab) { throw new NotImplementedException(); }
    public int MakeNewActor(int baseActorId, bool setFeature, int actorId, int age, int gender, string[] teamDate, string[] gongFaDate, string[] skillDate, string[] itemDate, int level) { throw new NotImplementedException(); }
    public int MakeGangActor(int baseActorId, int gangId, int gangLevel, int age, int partId, int placeId, int fatherId, int motherId, int loverId, string surname, int gender, string[] gongFaDate, string[] itemDate, int face, int sibling1, int sibling2) { throw new NotImplementedException(); }
    public string[] MakeActorName(int gender, int surnameId, string surname, bool getRealName) { throw new NotImplementedException(); }
    public int MakeRandAge() { throw new NotImplementedException(); }
    public int MakeRandActorLevel() { throw new NotImplementedException(); }
    public int MakeRandEnemy(int enemyId, int actorId) { throw new NotImplementedException(); }
    public int MakeXXEnemy(int enemyId, int xxLevel, bool noFeature) { throw new NotImplementedException(); }
    public void AllMapRandSetEnemy(int partId, int actorId, int typ, bool a, bool b, bool c, int placeId = -1) { throw new NotImplementedException(); }
    public void StartCalcCache() { throw new NotImplementedException(); }
    public void StopCalcCache() { throw new NotImplementedException(); }
    public int GetLifeDate(int actorId, int lifeTyp, int index) { throw new NotImplementedException(); }
    public List<int> GetLifeDateList(int actorId, int lifeTyp, bool getDead = false) { throw new NotImplementedException(); }
    public bool HaveLifeDate(int actorId, int lifeTyp) { throw new NotImplementedException(); }
    public void GetUrgentMassageLife(int typ, int actorId, int toActorId, int[] date, int a, int b, int c, bool d) { throw new NotImplementedException(); }

    // 关系
    public void AddSocial(int actorId, int toActorId, int socialTyp) { throw new NotImplementedException(); }
    public void RemoveActorSocial(int actorId, int toActorId, int socialTyp) { throw new NotImplementedException(); }
    public void AddActorChildrenSocial(int fatherId, int motherId, int childrenId, int socialTyp) { throw new NotImplementedException(); }
    public List<int> GetActorSocial(int actorId, int socialTyp, bool getDieActor = false, bool getNpc = false) { throw new NotImplementedException(); }
    public void ChangeFavor(int actorId, int value, bool updateActor = true, bool showMassage = true) { throw new NotImplementedException(); }
    public int GetActorFavor(bool isEnemy, int mianActorId, int actorId, bool getLevel = false, bool getWorship = true) { throw new NotImplementedException(); }
    public List<int> GetFamily(bool getMian, bool getDead = false) { throw new NotImplementedException(); }
    public void FamilyActorLeave(int actorId, int toGangId) { throw new NotImplementedException(); }
    public int GetMaxFamilySize() { throw new NotImplementedException(); }
    public void MakeLover(int chance, int age, int baseActorId, int gangId, int actorId, int gender, int partId, int placeId) { throw new NotImplementedException(); }
    public void MakeChildren(int gangLevel, int chance, int age, int baseActorId, int gangId, int fatherId, int motherId, int socialTyp, int partId, int placeId) { throw new NotImplementedException(); }
    public List<int> MakeNewChildren(int fatherId, int motherId, bool isCheeting, bool isObvious, int a, int b, int c, List<int> lifeDate) { throw new NotImplementedException(); }
    public void ChangeActorGeneration(int actorId) { throw new NotImplementedException(); }
    public void ChangeHobbyAndAbhor(int actorId) { throw new NotImplementedException(); }
    public void AddActorFeature(int actorId, int featureId) { throw new NotImplementedException(); }
    public void ChangeActorFeature(int actorId, int oldFeatureId, int newFeatureId) { throw new NotImplementedException(); }
    public List<int> GetActorFeature(int actorId) { throw new NotImplementedException(); }
    public void NewActorFeatures(int actorId, List<int> features, int a, int b, bool c, bool d) { throw new NotImplementedException(); }
    public int GetActorFame(int actorId) { throw new NotImplementedException(); }
    public void SetActorFameList(int actorId, int fameId, int typ, int time = -1) { throw new NotImplementedException(); }
    public void RemoveActorFameTime(int actorId) { throw new NotImplementedException(); }
    public int GetActorGoodness(int actorId) { throw new NotImplementedException(); }
    public void SetActorMood(int actorId, int value, int max = 100, bool showMassage = true) { throw new NotImplementedException(); }
    public int GetActorMoodLevel(int actorId) { throw new NotImplementedException(); }
    public int GetActorMianQi(int actorId) { throw new NotImplementedException(); }
    public int[] GetActorAllQi(int actorId) { throw new NotImplementedException(); }
    public int GetActorQiTyp(int actorId) { throw new NotImplementedException(); }
    public string GetGangDate(int gangId, int key) { throw new NotImplementedException(); }
    public List<int> GetGangActor(int gangId, int level) { throw new NotImplementedException(); }
    public int GetGangValueId(int gangId, int level) { throw new NotImplementedException(); }
    public int GetGangPartValue(int gangId) { throw new NotImplementedException(); }
    public void SetGangValue(int worldId, int partId, int value) { throw new NotImplementedException(); }
    public int GetPrestinge(int value, int level) { throw new NotImplementedException(); }
    public void AddActorScore(int scoreTyp, int value) { throw new NotImplementedException(); }

    // 物品
    public string GetItemDate(int itemId, int key, bool otherMassage = true, bool getName = true) { throw new NotImplementedException(); }
    public int MakeNewItem(int baseItemId, int actorId, int level, int hp, int maxHp) { throw new NotImplementedException(); }
    public int GetItem(int actorId, int itemId, int number = 1, bool newItem = true, int showGetTyp = -1, int getTyp = 0) { throw new NotImplementedException(); }
    public void GetItem(int actorId, List<int[]> items, bool newItem = true, int showGetTyp = -1, int getTyp = 0) { throw new NotImplementedException(); }
    public void LoseItem(int actorId, int itemId, int number = 1, bool showMassage = true, bool removeItem = true) { throw new NotImplementedException(); }
    public int GetItemNumber(int actorId, int itemId) { throw new NotImplementedException(); }
    public void ChangeItemHp(int actorId, int itemId, int value, int setValue = 0, bool showMassage = false) { throw new NotImplementedException(); }
    public void ChangItemDate(int itemId, int key, int value, bool add = true) { throw new NotImplementedException(); }
    public void DeleteItemDate(int itemId) { throw new NotImplementedException(); }
    public void ChangeTwoActorItem(int fromActorId, int toActorId, int itemId, int number, int getTyp = -1) { throw new NotImplementedException(); }
    public void SetItemPoison(int itemId, int poisonItemId) { throw new NotImplementedException(); }
    public int GetItemRandLevel(int level) { throw new NotImplementedException(); }
    public List<int> GetItemSort(List<int> items) { throw new NotImplementedException(); }
    public void FilterExistItems(HashSet<int> items) { throw new NotImplementedException(); }
    public void AIUseItem(bool isSelf, int actorId, int toActorId, int itemId, int injuryId, bool a, bool b, int number) { throw new NotImplementedException(); }
    public void AddGiveItems(int actorId, int itemId) { throw new NotImplementedException(); }
    public int GetEquipWeight(int actorId) { throw new NotImplementedException(); }
    public int GetActorMaxWeight(int actorId) { throw new NotImplementedException(); }
    public void SetActorEquip(int actorId, int equipIndex, int itemId) { throw new NotImplementedException(); }
    public int GetWeaponUsePower(int actorId, int weaponId) { throw new NotImplementedException(); }
    public int GetFootDamage(int itemId) { throw new NotImplementedException(); }
    public int MakRandQuqu(int level) { throw new NotImplementedException(); }
    public int GetQuquPrestige(int itemId) { throw new NotImplementedException(); }
    public Sprite GetCricketImage(int itemId) { throw new NotImplementedException(); }

    // 功法与技艺
    public Dictionary<int, int[]> GetActorEquipGongFa(int actorId) { throw new NotImplementedException(); }
    public void SetActorEquipGongFa(int actorId, bool a, bool b) { throw new NotImplementedException(); }
    public void GetMianActorEquipGongFa(int index) { throw new NotImplementedException(); }
    public void SetMianActorEquipGongFa() { throw new NotImplementedException(); }
    public void RemoveMainActorEquipGongFa(int gongFaId) { throw new NotImplementedException(); }
    public void ChangeActorGongFa(int actorId, int gongFaId, int level, int fLevel = 0, int fTyp = 0, bool readOut = false) { throw new NotImplementedException(); }
    public void ChangeMianSkill(int skillId, int level, int fLevel = 0, bool isOut = false) { throw new NotImplementedException(); }
    public int[] GetGongFaLevel(int actorId, int gongFaId) { throw new NotImplementedException(); }
    public int GetGongFaFLevel(int actorId, int gongFaId, bool a = false) { throw new NotImplementedException(); }
    public int GetGongFaFTyp(int actorId, int gongFaId) { throw new NotImplementedException(); }
    public int GetGongFaBasePower(int actorId, int gongFaId) { throw new NotImplementedException(); }
    public int GetGongFaBaseScore(int actorId, int gongFaId) { throw new NotImplementedException(); }
    public int GetGongFaUseNeed(int actorId, int gongFaId) { throw new NotImplementedException(); }
    public int GetGongFaUsePower(int actorId, int gongFaId, int a) { throw new NotImplementedException(); }
    public int[] GetGongFaFPowerDateArr(int gongFaId, int key) { throw new NotImplementedException(); }
    public int GetMaxGongFaSp(int actorId, int index, bool a) { throw new NotImplementedException(); }
    public int GetSkillLevel(int skillId) { throw new NotImplementedException(); }
    public int GetSkillFLevel(int skillId) { throw new NotImplementedException(); }
    public int GetFamilyGongFaLevel(int actorId, int typ, bool a = false) { throw new NotImplementedException(); }
    public int GetFamilySkillLevel(int typ, bool a) { throw new NotImplementedException(); }
    public int GetGongFaBookAddValue(int a, int b, int c, int d) { throw new NotImplementedException(); }
    public int GetSkillBookAddValue(int a, int b) { throw new NotImplementedException(); }
    public int[] GetBookPage(int bookId) { throw new NotImplementedException(); }
    public List<int> GetActorBook(int actorId, bool needFavor, bool needGongFa) { throw new NotImplementedException(); }
    public void SetActorBook(int actorId, int bookId, int typ) { throw new NotImplementedException(); }
    public void SetActorStudy(int actorId, int index) { throw new NotImplementedException(); }

    // 伤势与战斗
    public void AddInjury(int actorId, int injuryId, int value, bool a) { throw new NotImplementedException(); }
    public void RemoveInjury(int actorId, int injuryId, int value) { throw new NotImplementedException(); }
    public void MakeRandInjury(int actorId, int typ, int value) { throw new NotImplementedException(); }
    public int SevereInjuryLevel(int actorId) { throw new NotImplementedException(); }
    public void BattleInverseChange(bool a, bool b) { throw new NotImplementedException(); }
    public void ResetBattleDate() { throw new NotImplementedException(); }
}
