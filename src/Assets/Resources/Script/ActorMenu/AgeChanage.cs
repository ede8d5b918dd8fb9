/*
 * Ages actors and crickets by one solar term. The coroutine walks UIDate.instance.allActors once
 * for the term passed in. For each actor it charges health costs, writes health back, queues turn
 * events and AI messages, and advances pregnancy. It also relocates young actors outside the
 * family and runs a yearly block when the actor's own term matches. Dead actors and away family
 * members go into needRemoveActors and are removed only after the loop and a frame wait, with the
 * main actor always removed last. QuquAgeAdd separately advances cricket item ages and calls
 * SetQuquDie at the cap, which shows a tip only when the cricket belongs to the main actor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AgeChanage : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so callers that use it before this component has woken get null.
    /// </summary>
    public static AgeChanage instance;
    /// <summary>
    /// Waits one frame before the loop and one after it, then clears UIDate.instance.doAllAgeChange
    /// as its final step.
    /// </summary>
    public IEnumerator AllActorAgeChanage(int solarTerms)
    {
        yield return DateFile.instance.waitForFrame;
        // Cached once and used to hold back the main actor's removal until every other removal is
        // done.
        int mianActorId = DateFile.instance.MianActorID();
        //寿命与状态
        Dictionary<int, bool> needRemoveActors = new Dictionary<int, bool>();
        // A snapshot taken before the loop; some later checks call GetFamily(true) again and see
        // the current family instead.
        List<int> allFamily = new List<int>(DateFile.instance.GetFamily(true));
        for (int i = 0; i < UIDate.instance.allActors.Count; i++)
        {
            int actorId = UIDate.instance.allActors[i];
            List<int> homePlace = new List<int>(DateFile.instance.GetActorAtPlace(actorId));
            // Actor field 6 equal to 0 means the actor counts as home; only home actors pay health
            // costs and can have their shop cleared.
            bool isSelfHome = int.Parse(DateFile.instance.GetActorDate(actorId, 6, false)) == 0;
            // True when the term derived from field 25 equals solarTerms; it adds a health cost
            // and opens the yearly block further down.
            bool isSatr = DateFile.instance.GetDayTrun(int.Parse(DateFile.instance.GetActorDate(actorId, 25, false))) == solarTerms;
            // Starts from the stored health, is lowered by each cost below, and is written back
            // once, clamped at zero.
            int health = ActorMenu.instance.Health(actorId);
            //健康消耗状况
            if (isSelfHome && health > 0)
            {
                //受贿次数NtrT
                if (int.Parse(DateFile.instance.GetActorDate(actorId, 27, false)) != 0)
                {
                    // A nonzero field 27 costs 20 mood, adds 20 through SetActorXXChange, and
                    // costs 1 health.
                    DateFile.instance.SetActorMood(actorId, -20);
                    DateFile.instance.SetActorXXChange(actorId, 20);
                    health -= 1;
                }
                //节气SatrT
                if (isSatr)
                {
                    health -= 1;
                }
                //气血MianqiT
                if (DateFile.instance.GetActorMianQi(actorId) >= 8000)
                {
                    // MianQi at or above 8000 costs 1 health, checked before MianQiAutoChange
                    // adjusts it.
                    health -= 1;
                }
                //自动调整气血状态
                ActorMenu.instance.MianQiAutoChange(actorId);
                //生理HPT
                int applyHp = ActorMenu.instance.Hp(actorId);
                // The HP cost applies only above half of max, and integer division makes it 0
                // until HP reaches max: with max 100, HP 80 costs 0 and HP 250 costs 2.
                int maxHp = ActorMenu.instance.MaxHp(actorId);
                if (applyHp > maxHp / 2)
                {
                    health -= applyHp / maxHp;
                }
                //生理SPT
                int applySp = ActorMenu.instance.Sp(actorId);
                int maxSp = ActorMenu.instance.MaxSp(actorId);
                // Same rule as HP: with max 60, SP 70 costs 1 and SP 130 costs 2.
                if (applySp > maxSp / 2)
                {
                    health -= applySp / maxSp;
                }
                //中毒
                for (int p = 0; p < 6; p++)
                {
                    // Six poison types are checked, and each costs floor(poison / max) once it
                    // reaches its max; poison 300 against max 100 costs 3.
                    int applyPoison = ActorMenu.instance.Poison(actorId, p);
                    if (applyPoison > 0)
                    {
                        int maxPoison = ActorMenu.instance.MaxPoison(actorId, p);
                        if (applyPoison >= maxPoison)
                        {
                            health -= applyPoison / maxPoison;
                        }
                    }
                }
            }
            //自发瞬间死亡
            int jz = Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(actorId, 20, false)));
            // jz, the absolute value of field 20, feeds the kill chance and chooses parental
            // teaching when it equals 1.
            int age = int.Parse(DateFile.instance.GetActorDate(actorId, 11, false));
            // Applies only to actors older than 14 whose name equals killActorName, at 10 + jz*jz
            // percent (jz 2 gives 14%). A hit sets health to 0 and clears the name, so it fires
            // for at most one actor until the name is set again.
            if (DateFile.instance.killActorName != "" && age > 14 && DateFile.instance.GetActorName(actorId) == DateFile.instance.killActorName && Random.Range(0, 100) < 10 + jz * jz)
            {
                health = 0;
                DateFile.instance.killActorName = "";
                UIDate.instance.changTrunEvents.Add(new int[] { 246, homePlace[0], homePlace[1], actorId});
            }
            // Field 12 holds the new health as a string, never negative.
            DateFile.instance.actorsDate[actorId][12] = Mathf.Max(health, 0).ToString();
            //标记死亡
            if (health <= 0)
            {
                //家族成员死亡
                if (DateFile.instance.GetFamily(true).Contains(actorId))
                {
                    // The family check uses the live family list rather than the snapshot.
                    UIDate.instance.changTrunEvents.Add(new int[] { 215, homePlace[0], homePlace[1], actorId });
                }
                // Dead actors are queued with true, and continue skips every later step, so they
                // neither age nor give birth.
                needRemoveActors.Add(actorId, true);
                PeopleLifeAI.instance.AISetMassage(95, actorId, homePlace[0], homePlace[1]);
                continue;
            }
            else
            {
                // Only surviving actors lose their actorTalkFavor entry.
                DateFile.instance.actorTalkFavor.Remove(actorId);
            }
            //外出甲子部分
            if (!isSelfHome)
            {
                // Away actors outside the family are left as they are; family members get event
                // 235 and are queued for removal with false.
                if (DateFile.instance.GetFamily(true).Contains(actorId))
                {
                    UIDate.instance.changTrunEvents.Add(new int[] { 235, homePlace[0], homePlace[1], actorId });
                    needRemoveActors.Add(actorId, false);
                }
            }
            else
            {
                // On terms 4, 10, 16 and 22, each item id in the actor's shop is passed to
                // DeleteItemDate before the shop entry is dropped.
                if (solarTerms == 22 || solarTerms == 16 || solarTerms == 10 || solarTerms == 4)
                {
                    if (DateFile.instance.actorShopDate.ContainsKey(actorId))
                    {
                        List<int> removeIds = new List<int>(DateFile.instance.actorShopDate[actorId].Keys);
                        for (int n = 0; n < removeIds.Count; n++)
                        {
                            DateFile.instance.DeleteItemDate(removeIds[n]);
                        }
                        DateFile.instance.actorShopDate.Remove(actorId);
                    }
                }
            }
            //怀孕
            if (DateFile.instance.HaveLifeDate(actorId, 901))
            {
                // Life entry 901 is read as: index 0 countdown, 1 friendId2, 2 friendId, 3
                // cheating flag, 4 obvious flag.
                int friendId = DateFile.instance.GetLifeDate(actorId, 901, 2);
                // The loss chance is a third of the missing health percentage: health 40 of 100
                // gives (100-40)*33/100 = 19%, and full health gives 0%.
                if (Random.Range(0, 100) < (100 - ActorMenu.instance.Health(actorId) * 100 / ActorMenu.instance.MaxHealth(actorId)) * 33 / 100)
                {
                    //大人流产或小孩滑胎
                    int friendId2 = DateFile.instance.GetLifeDate(actorId, 901, 1);
                    bool isCheeting = DateFile.instance.GetLifeDate(actorId, 901, 3) == 1;
                    // Event 254 is queued when the main actor is the cheated party or when
                    // friendId is the main actor or in the family snapshot.
                    if ((friendId2 == mianActorId && isCheeting)||(friendId == mianActorId || allFamily.Contains(friendId)))
                    {
                        UIDate.instance.changTrunEvents.Add(new int[] { 254, homePlace[0], homePlace[1], friendId });
                    }
                    if (isCheeting)
                    {
                        PeopleLifeAI.instance.AISetMassage(106, friendId2, homePlace[0], homePlace[1], new int[] { friendId });
                        DateFile.instance.SetActorMood(friendId2, -25, 100);
                    }
                    // Ending the pregnancy removes entry 901 and swaps feature 4003 for 4002, the
                    // same cleanup the birth branches use.
                    PeopleLifeAI.instance.AISetMassage(105, friendId, homePlace[0], homePlace[1]);
                    DateFile.instance.SetActorMood(friendId, -50, 100);
                    DateFile.instance.actorLife[actorId].Remove(901);
                    DateFile.instance.ChangeActorFeature(actorId, 4003, 4002);
                }
                else
                {
                    //倒数减一
                    DateFile.instance.actorLife[actorId][901][0] -= 1;
                    //生产并获得子女
                    int lastMonth = DateFile.instance.GetLifeDate(actorId, 901, 0);
                    // The checks run after the countdown drops by one. Exactly 1000 ends the
                    // pregnancy with event 247 and 500 score and makes no child, and it is tested
                    // before the <= 0 birth case.
                    if (lastMonth == 1000)
                    {
                        UIDate.instance.changTrunEvents.Add(new int[] { 247 });
                        DateFile.instance.SetEvent(new int[] { 0, friendId ,243, friendId }, false, true);
                        DateFile.instance.actorLife[actorId].Remove(901);
                        DateFile.instance.ChangeActorFeature(actorId, 4003, 4002);
                        DateFile.instance.AddActorScore(4, 500);
                    }
                    else if (lastMonth <= 0)
                    {
                        // MakeNewChildren receives the whole 901 array and both parent ids, and
                        // may return several children.
                        int friendId2 = DateFile.instance.GetLifeDate(actorId, 901, 1);
                        bool isCheeting = DateFile.instance.GetLifeDate(actorId, 901, 3) == 1;
                        bool isObvious = DateFile.instance.GetLifeDate(actorId, 901, 4) == 1;
                        List<int> childs = new List<int>(DateFile.instance.MakeNewChildren(friendId2, friendId, isCheeting, isObvious, 0, 0, 0, DateFile.instance.actorLife[actorId][901]));
                        // Each child adds 100 score when the main actor is either parent, so twins
                        // add 200.
                        for (int n = 0; n < childs.Count; n++)
                        {
                            if (friendId2 == mianActorId || friendId == mianActorId)
                            {
                                DateFile.instance.AddActorScore(4, 100);
                            }
                            int childId = childs[n];
                            // Field 14 minus one offsets each event and message id that follows;
                            // field 14 = 2 turns 236 into 237 and 101 into 102.
                            int genderId = int.Parse(DateFile.instance.GetActorDate(childId, 14, false)) - 1;
                            if ((friendId2 == mianActorId && isCheeting) || friendId == mianActorId)
                            {
                                UIDate.instance.changTrunEvents.Add(new int[] { 236 + genderId });
                                DateFile.instance.SetEvent(new int[] { 0, friendId, 226 + genderId, friendId, childId}, false);
                            }
                            else if (DateFile.instance.GetFamily(true).Contains(friendId))
                            {
                                UIDate.instance.changTrunEvents.Add(new int[] { 252 + genderId, homePlace[0], homePlace[1], friendId, });
                            }
                            if (isCheeting)
                            {
                                PeopleLifeAI.instance.AISetMassage(103 + genderId, friendId2, homePlace[0], homePlace[1], new int[] { childId });
                                DateFile.instance.SetActorMood(friendId2, 25, 100);
                            }
                            PeopleLifeAI.instance.AISetMassage(101 + genderId, friendId, homePlace[0], homePlace[1], new int[] { childId });
                            DateFile.instance.SetActorMood(friendId, 50, 100);
                        }
                        DateFile.instance.actorLife[actorId].Remove(901);
                        DateFile.instance.ChangeActorFeature(actorId, 4003, 4002);
                    }
                    else if (mianActorId == friendId)
                    {
                        // Only when friendId is the main actor: 1036 fires event 245, and
                        // otherwise at 5, 3 or 1 a 75% roll fires event 248.
                        if (lastMonth == 1036)
                        {
                            DateFile.instance.SetEvent(new int[] { 0, friendId, 245 }, false, true);
                        }
                        else if (Random.Range(0, 100) < 75)
                        {
                            if (lastMonth == 5 || lastMonth == 3 || lastMonth == 1)
                            {
                                DateFile.instance.SetEvent(new int[] { 0, friendId, 248 }, false, true);
                            }
                        }
                    }
                }
            }
            // Actors aged 14 or younger outside the family snapshot are sent to a teacher's place
            // on every call.
            if (!allFamily.Contains(actorId) && age <= 14)
            {
                //儿童上学
                //导师
                int x = 0;
                int y = 0;
                // Teaching by a parent uses the gang location fields 3 and 4 of the id found in
                // actor field 19.
                if (jz == 1)
                {
                    //父母教育
                    int parentId = int.Parse(DateFile.instance.GetActorDate(actorId, 19, false));
                    x = int.Parse(DateFile.instance.GetGangDate(parentId, 3));
                    y = int.Parse(DateFile.instance.GetGangDate(parentId, 4));
                }
                else
                {
                    //有社会关系就由他进行教育
                    int teacherId = 0;
                    // Only the first of 303, 304 and 305 the actor has life data for is tried. The
                    // break runs even when its list is empty, which leaves teacherId at 0 and
                    // falls through to the parent.
                    int[] gx = { 303, 304, 305 };
                    for(int g = 0; g < gx.Length; g++)
                    {
                        if (DateFile.instance.HaveLifeDate(actorId, gx[g]))
                        {
                            List<int> actorGX = new List<int>(DateFile.instance.GetActorSocial(actorId, gx[g], false));
                            if (actorGX.Count > 0)
                            {
                                teacherId = actorGX[Random.Range(0, actorGX.Count)];
                            }
                            break;
                        }
                    }
                    if (teacherId > 0)
                    {
                        //家族成员就去学校
                        if (DateFile.instance.GetFamily(true).Contains(teacherId)) {
                            // A teacher inside the family sends the child to gang 16's location
                            // instead of the teacher's own place.
                            x = int.Parse(DateFile.instance.GetGangDate(16, 3));
                            y = int.Parse(DateFile.instance.GetGangDate(16, 4));
                        }
                        else
                        {
                            // A teacher outside the family sets the target to their current place.
                            List<int> teacherPlace = new List<int>(DateFile.instance.GetActorAtPlace(teacherId));
                            x = teacherPlace[0];
                            y = teacherPlace[1];
                        }
                    }
                    else
                    {
                        int parentId = int.Parse(DateFile.instance.GetActorDate(actorId, 19, false));
                        x = int.Parse(DateFile.instance.GetGangDate(parentId, 3));
                        y = int.Parse(DateFile.instance.GetGangDate(parentId, 4));
                    }
                }
                // Every path sets x and y before this move, so the child is always moved.
                DateFile.instance.MoveToPlace(x, y, actorId, true);
            }
            if (isSatr)
            {
                //俸禄
                if (actorId != mianActorId && int.Parse(DateFile.instance.GetActorDate(actorId, 3, false)) != -1)
                {
                    // Each actor other than the main actor whose field 3 is not -1 changes favor
                    // by field 209.
                    DateFile.instance.ChangeFavor(actorId, int.Parse(DateFile.instance.GetActorDate(actorId, 209, true)), true);
                }
                //年龄
                int nowAge = age + 1;
                // Age rises by one per match of the actor's own term; the feature cache is dropped
                // right after.
                DateFile.instance.actorsDate[actorId][11] = nowAge.ToString();
                //年龄变化后清空特质缓存
                DateFile.instance.actorsFeatureCache.Remove(actorId);
                //离开目标地点
                DateFile.instance.SetMoveToActor(actorId);
                //喜好变化
                int changeIT = int.Parse(DateFile.instance.GetActorDate(actorId, 205, false)) - 1;
                // Field 205 counts down once per aging. At 0 or below, hobbies change and this
                // code does not write the field back.
                if (changeIT <= 0)
                {
                    //喜好变化时间到
                    DateFile.instance.ChangeHobbyAndAbhor(actorId);
                    //如果正在修仙，尝试修正当前突破进度
                    if (DateFile.instance.HaveLifeDate(actorId, 1001))
                    {
                        int exp = DateFile.instance.GetLifeDate(actorId, 1001, 1);
                        // A progress of 100 or more in entry 1001 index 1 is pulled back to 90.
                        if (exp >= 100)
                        {
                            DateFile.instance.actorLife[actorId][1001][1] = 90;
                        }
                    }
                }
                else
                {
                    DateFile.instance.actorsDate[actorId][205] = changeIT.ToString();
                }
            }
            if (solarTerms == 24)
            {
                // Term 24 triggers ChangeActorGeneration for every actor still alive.
                DateFile.instance.ChangeActorGeneration(actorId);
            }
            // Runs for every actor that survived this pass.
            DateFile.instance.RemoveActorFameTime(actorId);
        }
        // Removal happens after the loop instead of during it.
        yield return DateFile.instance.waitForFrame;
        //移除角色
        if (needRemoveActors.Count > 0)
        {
            // Holds the main actor's id so that RemoveActor for them runs after all other
            // removals.
            int mianActorDie = 0;
            List<int> removeIds = new List<int>(needRemoveActors.Keys);
            for (int n = 0; n < removeIds.Count; n++)
            {
                int removeId = removeIds[n];
                if (removeId == mianActorId)
                {
                    mianActorDie = mianActorId;
                    continue;
                }
                else
                {
                    DateFile.instance.RemoveActor(new List<int>() { removeId }, needRemoveActors[removeId], false);
                }
            }
            if (mianActorDie != 0)
            {
                DateFile.instance.RemoveActor(new List<int>() { mianActorDie }, needRemoveActors[mianActorDie], false);
            }
        }
        //刷新界面
        UIDate.instance.UpdateManpower();
        UIDate.instance.doAllAgeChange = false;
        yield break;
    }
    //季度增加，蛐蛐寿命给一个上限，寿命耗尽就死亡
    public void QuquAgeAdd()
    {
        // Reads from a copy of the keys. Only items whose field 2001 is 1 and whose field 901 is
        // positive age; a dead cricket has 901 set to 0 and is skipped afterwards.
        List<int> itemIds = new List<int>(DateFile.instance.itemsDate.Keys);
        for (int n = 0; n < itemIds.Count; n++)
        {
            int itemId = itemIds[n];
            int jx = int.Parse(DateFile.instance.GetItemDate(itemId, 2001));
            int lx = int.Parse(DateFile.instance.GetItemDate(itemId, 901));
            if (jx == 1 && lx > 0)
            {
                int maxAge = GetQuquWindow.instance.GetQuquDate(itemId, 98);
                // Age rises by one and is capped at the value from GetQuquDate field 98; with cap
                // 10, age 9 becomes 10 and the cricket dies.
                int dqAge = Mathf.Min(int.Parse(DateFile.instance.GetItemDate(itemId, 2007)) + 1, maxAge);
                DateFile.instance.itemsDate[itemId][2007] = dqAge.ToString();
                if (dqAge >= maxAge)
                {
                    SetQuquDie(itemId);
                }
            }
        }
    }
    //蛐蛐寿命到期
    private void SetQuquDie(int ququId)
    {
        // Setting 901 to "0" keeps QuquAgeAdd from aging this item again.
        DateFile.instance.itemsDate[ququId][901] = "0";
        bool isMianActor = false;
        int myId = DateFile.instance.MianActorID();
        // The cricket counts as the main actor's when it is in their items, equals their field
        // 312, or sits in slot 0 of any cricket box.
        if (DateFile.instance.actorItemsDate[DateFile.instance.MianActorID()].ContainsKey(ququId) || int.Parse(DateFile.instance.GetActorDate(myId, 312, false)) == ququId)
        {
            isMianActor = true;
        }
        else
        {
            List<int> houseIds = new List<int>(DateFile.instance.cricketBoxDate.Keys);
            for (int n = 0; n < houseIds.Count; n++)
            {
                if (DateFile.instance.cricketBoxDate[houseIds[n]][0] == ququId)
                {
                    isMianActor = true;
                    break;
                }
            }
        }
        if (isMianActor)
        {
            // The name is colored with 20001 plus item field 8; crickets that are not the main
            // actor's die with no tip.
            TipsWindow.instance.SetTips(1, new string[] { DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(ququId, 8)), DateFile.instance.GetItemDate(ququId, 0, false)) }, 300, -755, -380,400,100);
        }
    }
    /// <summary>
    /// Sets the static instance that the other scripts reach this component through.
    /// </summary>
    void Awake()
    {
        instance = this;
    }
}
