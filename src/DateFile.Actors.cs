/*
 * Manages actor and item records as per-id dictionaries of string values keyed by number. Reads go
 * through GetActorDate and GetItemDate: an actor's or item's own row comes first, then its preset
 * row (actor key 997, item key 999), then a derived value or "0". With abate, equipment, age and
 * learned-gongfa bonuses are added on top. The write paths build actors, items, crickets,
 * relations, fame, features and gongfa equipment on that shared state. Actor tables, items and
 * battle temporaries (negative ids) are kept in step. Made items whose holders disappear are
 * queued in lateDeleteItems, which FilterExistItems trims. StartCalcCache and StopCalcCache
 * bracket batches that reread the same abate values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class DateFile
{
    // 人物
    // 人物的值：自身的值，否则其预设人物(997)的值，否则推算的值，否则"0"；abate 时加上装备(50000+key)与年龄成长
    public string GetActorDate(int actorId, int key, bool abate = true)
    {
        // Packs the actor id into the high 32 bits and the key, cast to uint so a negative key
        // cannot sign-extend over them, into the low 32 bits. Actor 5 with key 61 becomes
        // 5·2^32+61. Negative battle ids also give distinct keys.
        long cacheKey = ((long)actorId << 32) | (uint)key;
        // The cache is used only for abate reads while StartCalcCache is active. Writes to
        // actorsDate do not drop entries, so within a batch a key returns the value from its first
        // read until StopCalcCache clears the cache.
        if (abate && this.calcCacheOn && this.calcCache.TryGetValue(cacheKey, out string cached))
        {
            return cached;
        }
        // Goes through the actor's own row, its preset row, then the derived or "0" fallback. No
        // bonuses are applied yet.
        string value = this.GetActorBaseDate(actorId, key);
        // Bonuses apply only to numeric values. Text such as the name (key 0) is returned as is
        // and never enters the cache.
        if (abate && int.TryParse(value, out int number))
        {
            int add = 0;
            // Equipment slots are excluded, so reading slot 301 gives the raw item id and not an
            // id inflated by bonuses.
            if (key < 301 || key > 312)
            {
                // Each worn item adds its column 50000+key. For key 61 every item's column 50061
                // is summed.
                for (int slot = 301; slot <= 312; slot++)
                {
                    // Slots are read through GetActorBaseDate instead of GetActorDate, which would
                    // recurse back into this bonus code.
                    int equipId = int.Parse(this.GetActorBaseDate(actorId, slot));
                    if (equipId != 0)
                    {
                        add += int.Parse(this.GetItemDate(equipId, 50000 + key));
                    }
                }
            }
            // Age growth applies only to the skill qualifications 501–516 and the gongfa
            // qualifications 601–614.
            if ((key >= 501 && key <= 516) || (key >= 601 && key <= 614))
            {
                // Age is clamped to 0..100 because it indexes rows of ageDate.
                int age = Mathf.Clamp(int.Parse(this.GetActorBaseDate(actorId, 11)), 0, 100);
                // The column comes from key 551 for skills or 651 for gongfa, raised to at least
                // 2, plus 3 for gongfa. Gongfa with 651 = 0 reads column 5; a skill with 551 = 4
                // reads column 4.
                int develop = Mathf.Max(int.Parse(this.GetActorBaseDate(actorId, (key < 601) ? 551 : 651)), 2) + ((key < 601) ? 0 : 3);
                add += int.Parse(this.ageDate[age][develop]);
            }
            // Base 40, equipment +5 and an age row value of 12 give "57".
            value = (number + add).ToString();
            // Only computed numeric results are stored. Non-abate reads are never cached.
            if (this.calcCacheOn)
            {
                this.calcCache[cacheKey] = value;
            }
        }
        return value;
    }

    /// <summary>
    /// Unlike GetActorDate, abate defaults to false here. The result is the raw or bonused number
    /// plus the accumulated family level of that qualification.
    /// </summary>
    public int GetActorValue(int actorId, int key, bool abate = false)
    {
        int value = int.Parse(this.GetActorDate(actorId, key, abate));
        // Skills live in one table, actorSkills, with no actor id, so the skill family level is
        // added only for the main actor. Key 503 adds GetFamilySkillLevel(2). Gongfa levels are
        // per actor and added for anyone.
        if (key >= 501 && key <= 516 && actorId == this.MianActorID())
        {
            value += this.GetFamilySkillLevel(key - 501, false);
        }
        else if (key >= 601 && key <= 614)
        {
            value += this.GetFamilyGongFaLevel(actorId, key - 601, false);
        }
        return value;
    }

    // 六项基础属性(61~66)：数值 × 年龄成长% × (100 + 装备 51361+i)%
    public int BaseAttr(int actorId, int index, int addValue = 0)
    {
        // Integer math truncates at each step. Value 50 with 80% age growth gives 40; with a +10
        // equipment bonus from column 51361 that becomes 40·110/100 = 44.
        int value = int.Parse(this.GetActorDate(actorId, 61 + index, true)) + addValue;
        value = value * this.GetAttrAgeVaule(actorId, index) / 100;
        value = value * (100 + this.EquipValue(actorId, 51361 + index)) / 100;
        // Equipment totals below -100 or negative additions could make the product negative, so
        // the result is floored at 0.
        return Mathf.Max(value, 0);
    }

    // 命中属性(71~73)
    public int AttAttr(int actorId, int index, int addValue)
    {
        // No percentage step here. Flat item bonuses already arrive through abate (item column
        // 50071+i for index i).
        return Mathf.Max(int.Parse(this.GetActorDate(actorId, 71 + index, true)) + addValue, 0);
    }

    // 防御属性(81~86)：数值 × (100 + 装备 51367+i)%
    public int DefAttr(int actorId, int index, int addValue)
    {
        int value = int.Parse(this.GetActorDate(actorId, 81 + index, true)) + addValue;
        // Value 30 with a +20 bonus from column 51367+i gives 30·120/100 = 36.
        value = value * (100 + this.EquipValue(actorId, 51367 + index)) / 100;
        return Mathf.Max(value, 0);
    }

    public string GetActorName(int actorId = -1, bool realName = false, bool baseName = false)
    {
        // Both 0 and -1 stand for the main actor.
        if (actorId == 0 || actorId == -1)
        {
            actorId = this.MianActorID();
        }
        // The given name (key 0) is read without abate; baseName returns it without a surname.
        string name = this.GetActorDate(actorId, 0, false);
        if (baseName)
        {
            return name;
        }
        // An explicit surname string in key 5 wins. "0" means none was set.
        string surname = this.GetActorBaseDate(actorId, 5);
        if (surname == "0")
        {
            // Falls back to the surname id in key 29, looked up in actorSurnameDate column 0. An
            // id of 0 or less yields no surname.
            int surnameId = int.Parse(this.GetActorBaseDate(actorId, 29));
            surname = (surnameId > 0) ? this.actorSurnameDate[surnameId][0] : "";
        }
        return surname + name;
    }

    // 得到人物：加入同道并显示获得人物窗口
    public void GetActor(List<int> actorIds, int typ)
    {
        // Ids already in the family are skipped, so duplicates in the input add once and the
        // existing order is kept.
        for (int i = 0; i < actorIds.Count; i++)
        {
            if (!this.actorFamilyDate.Contains(actorIds[i]))
            {
                this.actorFamilyDate.Add(actorIds[i]);
            }
        }
        // The family change stands even when no window instance exists.
        if (GetActorWindow.instance != null)
        {
            GetActorWindow.instance.ShowGetActorWindow(actorIds, typ);
        }
    }

    // 地点上的人物：getNpc 一般人物、getEnemy 敌人、getFamily 同道、getMian 主角；不含死者
    public List<int> HaveActor(int partId, int placeId, bool getNpc = false, bool getEnemy = true, bool getFamily = false, bool getMian = false)
    {
        List<int> result = new List<int>();
        List<int> placeActors = this.GetPlaceActors(partId, placeId);
        // An unknown place gives an empty list and never null.
        if (placeActors == null)
        {
            return result;
        }
        int mianActorId = this.MianActorID();
        for (int i = 0; i < placeActors.Count; i++)
        {
            int actorId = placeActors[i];
            // Dead actors (key 26 above 0) are skipped. That includes reborn souls marked 2 by
            // MakeNewChildren.
            if (int.Parse(this.GetActorDate(actorId, 26, false)) > 0)
            {
                continue;
            }
            bool take;
            // Categories are tested in order: main, family, enemy, other. Each actor falls into
            // the first that matches, so a family member that IsEnemyActor would flag still counts
            // only under getFamily.
            if (actorId == mianActorId)
            {
                take = getMian;
            }
            else if (this.actorFamilyDate.Contains(actorId))
            {
                take = getFamily;
            }
            else if (this.IsEnemyActor(actorId))
            {
                take = getEnemy;
            }
            else
            {
                take = getNpc;
            }
            // An id listed twice at the place is returned once.
            if (take && !result.Contains(actorId))
            {
                result.Add(actorId);
            }
        }
        return result;
    }

    // 彻底删除人物与其所有数据
    public void DeleteActor(int actorId)
    {
        // Only made items (ids from baseItemId up) are queued for late deletion. Preset ids held
        // in stacks need no item row removed.
        if (this.actorItemsDate.ContainsKey(actorId))
        {
            foreach (int itemId in this.actorItemsDate[actorId].Keys)
            {
                if (itemId >= ConstValue.baseItemId)
                {
                    this.lateDeleteItems.Add(itemId);
                }
            }
        }
        // Every per-actor table is dropped, then LeaveFamily takes the id out of the family list,
        // team slots and any work building.
        this.actorsDate.Remove(actorId);
        this.actorItemsDate.Remove(actorId);
        this.actorInjuryDate.Remove(actorId);
        this.actorGongFas.Remove(actorId);
        this.actorEquipGongFas.Remove(actorId);
        this.actorLife.Remove(actorId);
        this.actorLifeMassage.Remove(actorId);
        this.actorStudyDate.Remove(actorId);
        this.actorBookDate.Remove(actorId);
        this.actorsFeatureCache.Remove(actorId);
        this.actorTalkFavor.Remove(actorId);
        this.giveItemsDate.Remove(actorId);
        this.LeaveFamily(actorId);
    }

    // 移除人物：die 为死去(保留数据，26=1)，否则离开；战斗临时人物(负数)直接删除
    public void RemoveActor(List<int> actorIds, bool die, bool showMassage)
    {
        // Collects the removed actors who were family, for the notice at the end.
        List<int> shows = new List<int>();
        for (int i = 0; i < actorIds.Count; i++)
        {
            int actorId = actorIds[i];
            // Ids with no record are ignored.
            if (!this.actorsDate.ContainsKey(actorId))
            {
                continue;
            }
            // Battle temporaries (negative ids) are deleted outright and never shown in the
            // notice.
            if (actorId < 0)
            {
                this.DeleteActor(actorId);
                continue;
            }
            // Checked before LeaveFamily, which would otherwise remove the id from the family list
            // first.
            if (this.actorFamilyDate.Contains(actorId))
            {
                shows.Add(actorId);
            }
            bool isMian = actorId == this.MianActorID();
            this.LeaveFamily(actorId);
            // Death keeps all data: key 26 becomes "1" and key 12 "0". Plain leaving only detaches
            // the actor.
            if (die)
            {
                this.actorsDate[actorId][26] = "1";
                this.actorsDate[actorId][12] = "0";
            }
            if (isMian)
            {
                // The main actor has already left the family above, so an heir must be another
                // member. The heir has key 27 equal to 0 (not a prisoner) and an age above 3.
                bool haveHeir = false;
                for (int j = 0; j < this.actorFamilyDate.Count; j++)
                {
                    int heirId = this.actorFamilyDate[j];
                    if (int.Parse(this.GetActorDate(heirId, 27, false)) == 0 && int.Parse(this.GetActorDate(heirId, 11, false)) > 3)
                    {
                        haveHeir = true;
                        break;
                    }
                }
                // chooseNewActor is reset to -1, so SetNewMianActor does nothing until a successor
                // is picked. setNewMianActor and gameOver are always opposites here.
                this.chooseNewActor = -1;
                this.setNewMianActor = haveHeir;
                this.gameOver = !haveHeir;
                // 无人可继: 此生的分数窗口 (-1), 关闭后回到主菜单
                if (this.gameOver && ActorScore.instance != null)
                {
                    ActorScore.instance.ShowActorScoreWindow(-1);
                }
            }
        }
        if (showMassage && shows.Count > 0 && GetActorWindow.instance != null)
        {
            // Notice type 1 for deaths and 2 for departures. It shows only family members
            // collected above.
            GetActorWindow.instance.ShowGetActorWindow(shows, die ? 1 : 2);
        }
    }

    // 所有活着的人物
    public List<int> AllActorList()
    {
        List<int> result = new List<int>();
        foreach (KeyValuePair<int, Dictionary<int, string>> actor in this.actorsDate)
        {
            // Ids below baseActorId, including negative battle temporaries, are excluded, as are
            // dead actors.
            if (actor.Key >= ConstValue.baseActorId && int.Parse(this.GetActorDate(actor.Key, 26, false)) == 0)
            {
                result.Add(actor.Key);
            }
        }
        return result;
    }

    public int MianActorID()
    {
        return this.mianActorId;
    }

    public int MianAge()
    {
        return int.Parse(this.GetActorDate(this.MianActorID(), 11, false));
    }

    public string ShowActorAge(int actorId)
    {
        // Parsing and printing again normalizes the stored text, so "07" shows as "7". A
        // non-numeric age throws.
        return int.Parse(this.GetActorDate(actorId, 11, false)).ToString();
    }

    // 年龄对基础属性的成长百分比：AgeDate 第 61+index 列
    public int GetAttrAgeVaule(int actorId, int index)
    {
        // Age is clamped to 0..100 to pick the ageDate row. Index 0 reads column 61 and index 5
        // reads column 66.
        int age = Mathf.Clamp(int.Parse(this.GetActorDate(actorId, 11, false)), 0, 100);
        return int.Parse(this.ageDate[age][61 + index]);
    }

    // 容貌魅力：400 + 各部件的魅力值(ActorFace_Date 第 100+部件 列，以|分隔)
    public int GetFaceCharm(int gender, int[] faceDate)
    {
        int charm = 400;
        // Gender 1 and anything lower use table 0; gender 2 uses table 1.
        Dictionary<int, string> faceTable = GetSprites.instance.actorFaceDate[Mathf.Max(gender - 1, 0)];
        // faceDate[0] holds the body type (see MakeRandFace), so parts start at index 1. At most
        // the seven entries of faceImageParts are read.
        for (int i = 1; i < faceDate.Length && i <= faceImageParts.Length; i++)
        {
            // Each part reads column 100+part, split on '|', at the index chosen for that part.
            // Part 2 reads column 102.
            charm += int.Parse(faceTable[100 + faceImageParts[i - 1]].Split('|')[faceDate[i]]);
        }
        // Charm stays within 0..900 whatever the column values sum to.
        return Mathf.Clamp(charm, 0, 900);
    }

    // 0 不在战斗中，1 己方，2 敌方
    public int ActorIsInBattle(int actorId)
    {
        // All three must hold. An actor counts as in battle only while battleActorsInjurys has an
        // entry for it.
        if (!this.battleStart || !this.inToBattle || !this.battleActorsInjurys.ContainsKey(actorId))
        {
            return 0;
        }
        // Enemy membership decides the side. Every other tracked battler is own side.
        return this.enemyBattlerIdDate.Contains(actorId) ? 2 : 1;
    }

    // 工作中的人物所在 {地区, 地点, 建筑}，否则 null
    public int[] ActorIsWorking(int actorId)
    {
        // Scans every part, place and building and returns the first match. The cost grows with
        // all working records.
        foreach (KeyValuePair<int, Dictionary<int, Dictionary<int, int>>> part in this.actorsWorkingDate)
        {
            foreach (KeyValuePair<int, Dictionary<int, int>> place in part.Value)
            {
                foreach (KeyValuePair<int, int> building in place.Value)
                {
                    if (building.Value == actorId)
                    {
                        return new int[] { part.Key, place.Key, building.Key };
                    }
                }
            }
        }
        return null;
    }

    // 以选定的人物(chooseNewActor)继承为新主角
    public void SetNewMianActor(bool showMassage)
    {
        int newActorId = this.chooseNewActor;
        // Without a valid chosen actor nothing changes, not even the pending flags.
        if (newActorId < 0 || !this.actorsDate.ContainsKey(newActorId))
        {
            return;
        }
        // The old id is kept in oldMianActorId before the switch.
        this.oldMianActorId = this.mianActorId;
        this.mianActorId = newActorId;
        // Both the old and the new main actor are cleared from the team so the new one is not
        // listed twice.
        for (int i = 0; i < this.acotrTeamDate.Count; i++)
        {
            if (this.acotrTeamDate[i] == newActorId || this.acotrTeamDate[i] == this.oldMianActorId)
            {
                this.acotrTeamDate[i] = -1;
            }
        }
        // The new main actor takes team slot 0 when the team list has any slots.
        if (this.acotrTeamDate.Count > 0)
        {
            this.acotrTeamDate[0] = newActorId;
        }
        if (!this.actorFamilyDate.Contains(newActorId))
        {
            this.actorFamilyDate.Add(newActorId);
        }
        // Removing key 27 makes a former prisoner free. Reads then fall back to the preset value.
        this.actorsDate[newActorId].Remove(27);
        // gongFaUniversa and the saved equipment sets belonged to the previous main actor, so they
        // are cleared.
        for (int i = 0; i < this.gongFaUniversa.Length; i++)
        {
            this.gongFaUniversa[i] = 0;
        }
        this.mianActorEquipGongFas.Clear();
        // The new main actor is moved to the stored main part and place.
        this.MoveToPlace(this.mianPartId, this.mianPlaceId, newActorId, false);
        this.chooseNewActor = -1;
        this.setNewMianActor = false;
        // samsara counts how many times the main role has been passed on.
        this.samsara++;
        if (showMassage && GetActorWindow.instance != null)
        {
            GetActorWindow.instance.ShowGetActorWindow(new List<int> { newActorId }, 0);
        }
    }

    // 相枢侵蚀(人物经历 501 的首值，0~200)：toMax 时设为 value 阶段(×100)，否则加上 value
    public void SetActorXXChange(int actorId, int value, bool toMax = false, bool showMassage = true)
    {
        // The current value is the first entry of life type 501, or 0 when absent.
        int xx = this.HaveLifeDate(actorId, 501) ? this.actorLife[actorId][501][0] : 0;
        // toMax sets whole stages: value 2 gives 200. Otherwise value is a signed change.
        xx = toMax ? value * 100 : xx + value;
        xx = Mathf.Clamp(xx, 0, ConstValue.maxXXValue);
        if (!this.actorLife.ContainsKey(actorId))
        {
            this.actorLife.Add(actorId, new Dictionary<int, List<int>>());
        }
        // At 0 the entry is removed so HaveLifeDate reports nothing. Otherwise the list is
        // replaced by a single value.
        if (xx <= 0)
        {
            this.actorLife[actorId].Remove(501);
        }
        else
        {
            this.actorLife[actorId][501] = new List<int> { xx };
        }
    }

    // 人物图标特效：记在人物 998
    public void SetActorIconParticle(int actorId, ActorIconParticlePrefab prefab)
    {
        // Unknown actors are ignored. The enum is stored as its integer text in key 998.
        if (this.actorsDate.ContainsKey(actorId))
        {
            this.actorsDate[actorId][998] = ((int)prefab).ToString();
        }
    }

    // 由预设人物造出新人物：attrDate/gongFaDate/skillDate 为属性/功法资质/技艺资质的倾向(负低、0中、正高)
    public int MakeNewActor(int baseActorId, bool setFeature, int actorId, int age, int charm, string[] attrDate, string[] gongFaDate, string[] skillDate, string[] itemDate, int randPower)
    {
        int newActorId = actorId;
        // Id 0 asks for a fresh id one past the highest existing id at or above baseActorId. With
        // ids baseActorId and baseActorId+5 present, the result is baseActorId+6.
        if (newActorId == 0)
        {
            newActorId = ConstValue.baseActorId;
            foreach (int key in this.actorsDate.Keys)
            {
                if (key >= newActorId)
                {
                    newActorId = key + 1;
                }
            }
        }
        else if (this.actorsDate.ContainsKey(newActorId))
        {
            this.DeleteActor(newActorId);
        }
        // The new row holds only key 997. Every other key reads from the preset until written
        // below.
        Dictionary<int, string> date = new Dictionary<int, string>();
        date[997] = baseActorId.ToString();
        this.actorsDate[newActorId] = date;
        this.actorItemsDate[newActorId] = new Dictionary<int, int>();
        this.actorInjuryDate[newActorId] = new Dictionary<int, int>();
        this.actorGongFas[newActorId] = new Dictionary<int, int[]>();
        this.actorEquipGongFas[newActorId] = NewEquipGongFa();
        this.actorLife[newActorId] = new Dictionary<int, List<int>>();
        // Ten empty study slots of {type, id, value}, the layout SetActorStudy reads.
        List<int[]> studys = new List<int[]>();
        for (int i = 0; i < 10; i++)
        {
            studys.Add(new int[3]);
        }
        this.actorStudyDate[newActorId] = studys;
        // The id may have been used before, so any stale feature list is dropped.
        this.actorsFeatureCache.Remove(newActorId);

        for (int i = 0; i < abilityKeys.Length; i++)
        {
            int key = abilityKeys[i];
            // Each ability is the preset value scaled by ±randPower%. Preset 60 with randPower 20
            // gives 48..72.
            date[key] = RandValue(int.Parse(this.PresetActorDate(baseActorId, key)), randPower).ToString();
        }
        // These run after the ability loop, so given tendencies replace the randomized attributes
        // (61–66), gongfa qualifications (601–614) and skill qualifications (501–516).
        SetTendency(date, 61, 6, attrDate);
        SetTendency(date, 601, 14, gongFaDate);
        SetTendency(date, 501, 16, skillDate);
        int presetAge = int.Parse(this.PresetActorDate(baseActorId, 11));
        // Age order: an explicit age ≥ 0, then a positive preset age, then MakeRandAge.
        date[11] = ((age >= 0) ? age : ((presetAge > 0) ? presetAge : this.MakeRandAge())).ToString();
        // Keys 13 and 12 both start at the same randomized preset value.
        int life = RandValue(int.Parse(this.PresetActorDate(baseActorId, 13)), randPower);
        date[13] = life.ToString();
        date[12] = life.ToString();
        if (this.PresetActorDate(baseActorId, 25) == null)
        {
            // Defaults are written only when the preset lacks the key. Range(1, 25) gives 1..24.
            date[25] = UnityEngine.Random.Range(1, 25).ToString();
        }
        if (this.PresetActorDate(baseActorId, 3) == null)
        {
            // "-1" marks the actor as not yet met, matching GetActorFavor.
            date[3] = "-1";
        }
        if (this.PresetActorDate(baseActorId, 4) == null)
        {
            date[4] = "50";
        }
        // Gender comes through the preset because the new row does not hold key 14.
        int gender = int.Parse(this.GetActorDate(newActorId, 14, false));
        // A random face is made only when the preset has none (key 995). Its charm is then used.
        int faceCharm = (this.PresetActorDate(baseActorId, 995) == null) ? this.MakeRandFace(date, gender) : -1;
        // Charm order: an explicit value ≥ 0, the random-face charm, then the randomized preset
        // charm clamped to 0..900.
        date[15] = ((charm >= 0) ? charm : ((faceCharm >= 0) ? faceCharm : Mathf.Clamp(RandValue(int.Parse(this.PresetActorDate(baseActorId, 15)), randPower), 0, 900))).ToString();
        if (this.PresetActorDate(baseActorId, 0) == null)
        {
            // The surname id comes from preset key 29. A value of 0 or less makes MakeActorName
            // pick a random surname.
            string[] name = this.MakeActorName(gender, int.Parse(this.PresetActorDate(baseActorId, 29)), "", false);
            date[29] = name[0];
            date[0] = name[1];
        }
        // Both lineage lists start with the actor itself. MakeGangActor may replace them with a
        // parent's first entry.
        this.actorLife[newActorId][601] = new List<int> { newActorId };
        this.actorLife[newActorId][602] = new List<int> { newActorId };
        // Generation is set from the age chosen above.
        this.ChangeActorGeneration(newActorId);
        string presetGongFas = this.PresetActorDate(baseActorId, 906);
        if (!string.IsNullOrEmpty(presetGongFas))
        {
            // Preset gongfa entries look like "150&60|151": 150 at 60% and 151 at the default
            // 100%. Ids of 0 or less are skipped.
            foreach (string gongFa in presetGongFas.Split('|'))
            {
                string[] parts = gongFa.Split('&');
                int gongFaId = int.Parse(parts[0]);
                if (gongFaId > 0)
                {
                    // readOut is false, so preset levels are not capped at the next bottleneck.
                    this.ChangeActorGongFa(newActorId, gongFaId, (parts.Length > 1) ? int.Parse(parts[1]) : 100, 0, 0, false);
                }
            }
        }
        if (itemDate != null)
        {
            foreach (string item in itemDate)
            {
                string[] parts = item.Split('&');
                int itemId = int.Parse(parts[0]);
                if (itemId > 0)
                {
                    // Each entry "id&count" gives at least one item, made as new items with
                    // randPower as the extra durability percentage.
                    this.GetItem(newActorId, itemId, (parts.Length > 1) ? Mathf.Max(int.Parse(parts[1]), 1) : 1, true, -1, randPower);
                }
            }
        }
        if (setFeature)
        {
            // Random features are added to any already present, none forced.
            this.NewActorFeatures(newActorId, new List<int>(), 0, 0, false, true);
        }
        // Fills the gongfa equipment from what was learned above. For the main actor this does
        // nothing because setMian is false.
        this.SetActorEquipGongFa(newActorId, false, false);
        return newActorId;
    }

    // 门派人物：按门派等级的属性倾向造人，放到所在地点
    public int MakeGangActor(int baseActorId, int gangId, int gangLevel, int age, int partId, int placeId, int fatherId, int motherId, int surnameId, string surname, int gender, string[] gongFaDate, string[] itemDate, int charm, int lineFatherId, int lineMotherId)
    {
        int presetGender = int.Parse(this.PresetActorDate(baseActorId, 14));
        // Preset ids for the genders sit next to each other. With preset gender 1 and wanted
        // gender 2, base 12 becomes 13. Applies only when both are positive.
        if (gender > 0 && presetGender > 0)
        {
            baseActorId = baseActorId - (presetGender - 1) + (gender - 1);
        }
        int gangValueId = this.GetGangValueId(gangId, gangLevel);
        // The gang row for this level gives '|' lists: column 741 for attributes, 721 for gongfa
        // and 731 for skills.
        Dictionary<int, string> gangValue = this.presetGangGroupDateValue[gangValueId];
        string[] attr = gangValue[741].Split('|');
        string[] gongFaTendency = gangValue[721].Split('|');
        string[] skillTendency = gangValue[731].Split('|');
        // Always a fresh id, features on, and ±20% randomness.
        int newActorId = this.MakeNewActor(baseActorId, true, 0, age, charm, attr, gongFaTendency, skillTendency, itemDate, 20);
        Dictionary<int, string> date = this.actorsDate[newActorId];
        // The gang id goes into keys 9 and 19 and the level into 20.
        date[9] = gangId.ToString();
        date[19] = gangId.ToString();
        date[20] = gangLevel.ToString();
        if (surnameId > 0)
        {
            date[29] = surnameId.ToString();
        }
        if (!string.IsNullOrEmpty(surname))
        {
            date[5] = surname;
        }
        // A parent given for the line replaces the lineage start with the first entry of that
        // parent's own lineage list.
        if (lineFatherId != 0 && this.HaveLifeDate(lineFatherId, 601))
        {
            this.actorLife[newActorId][601] = new List<int> { this.GetLifeDate(lineFatherId, 601, 0) };
        }
        if (lineMotherId != 0 && this.HaveLifeDate(lineMotherId, 602))
        {
            this.actorLife[newActorId][602] = new List<int> { this.GetLifeDate(lineMotherId, 602, 0) };
        }
        if (fatherId > 0 || motherId > 0)
        {
            // Parents get the child as 310, the child gets them as 303.
            this.AddActorChildrenSocial(fatherId, motherId, newActorId, 303);
        }
        List<string> gongFas = new List<string>();
        // Given gongfa ids take priority. Otherwise one random entry of gang column 601 is used,
        // taking the id before '&'.
        if (gongFaDate != null)
        {
            gongFas.AddRange(gongFaDate);
        }
        else if (gangValue[601].Length > 0)
        {
            string[] gangGongFas = gangValue[601].Split('|');
            gongFas.Add(gangGongFas[UnityEngine.Random.Range(0, gangGongFas.Length)].Split('&')[0]);
        }
        for (int i = 0; i < gongFas.Count; i++)
        {
            int gongFaId = int.Parse(gongFas[i]);
            if (gongFaId > 0)
            {
                // Each gongfa gets a random level of 25..100% and 0..10 read pages.
                this.ChangeActorGongFa(newActorId, gongFaId, UnityEngine.Random.Range(25, 101), UnityEngine.Random.Range(0, 11), 0, false);
            }
        }
        this.SetActorEquipGongFa(newActorId, false, false);
        // The actor is placed only after all data is set.
        this.MoveInPlace(partId, placeId, newActorId, -1, false, false);
        return newActorId;
    }

    // {姓氏id, 名}；getRealName 时名为完整姓名
    public string[] MakeActorName(int gender, int surnameId, string surname, bool getRealName)
    {
        if (surnameId <= 0)
        {
            // Without a surname id a random key of actorSurnameDate is used.
            List<int> surnameIds = new List<int>(this.actorSurnameDate.Keys);
            surnameId = surnameIds[UnityEngine.Random.Range(0, surnameIds.Count)];
        }
        if (string.IsNullOrEmpty(surname))
        {
            surname = this.actorSurnameDate[surnameId][0];
        }
        string name = "";
        // A gender with no name list yields an empty given name.
        if (this.actorNameList.ContainsKey(gender))
        {
            List<string> names = this.actorNameList[gender];
            name = names[UnityEngine.Random.Range(0, names.Count)];
        }
        // The surname id is returned as text. The second entry is the given name or, with
        // getRealName, surname plus name.
        return new string[] { surnameId.ToString(), getRealName ? (surname + name) : name };
    }

    public int MakeRandAge()
    {
        // The integer Range excludes its top, so ages run from actorMinAge+2 to 60.
        return UnityEngine.Random.Range(ConstValue.actorMinAge + 2, 61);
    }

    // 随机门派等级 1~9，低等级(数字大)更常见
    public int MakeRandActorLevel()
    {
        int level = 9;
        // Each step down has a 35% chance: level 9 comes up 65% of the time, 8 about 22.75%, and
        // lower levels less and less.
        while (level > 1 && UnityEngine.Random.Range(0, 100) < 35)
        {
            level--;
        }
        return level;
    }

    // 随机敌人：EnemyRand_Date[预设第8列] 每列 "最小|最大" 随机设置该人物值
    public int MakeRandEnemy(int enemyId, int actorId)
    {
        // Features are rolled only when preset key 7 is 1. Age and charm come from the preset or
        // random.
        int newActorId = this.MakeNewActor(enemyId, int.Parse(this.PresetActorDate(enemyId, 7)) == 1, actorId, -1, -1, null, null, null, null, 20);
        // Preset key 8 picks the EnemyRand_Date row.
        int randId = int.Parse(this.PresetActorDate(enemyId, 8));
        if (this.enemyRandDate.ContainsKey(randId))
        {
            foreach (KeyValuePair<int, string> rand in this.enemyRandDate[randId])
            {
                string[] range = rand.Value.Split('|');
                if (range.Length >= 2)
                {
                    // Each "min|max" column gives an inclusive random value. "10|20" yields
                    // 10..20. Entries without '|' are skipped.
                    this.actorsDate[newActorId][rand.Key] = UnityEngine.Random.Range(int.Parse(range[0]), int.Parse(range[1]) + 1).ToString();
                }
            }
            // Equipment is recomputed only when random values were applied.
            this.SetActorEquipGongFa(newActorId, false, false);
        }
        return newActorId;
    }

    // 相枢敌人：取 -11 起第一个空闲战斗编号，能力按 xxLevel 每级加 25%
    public int MakeXXEnemy(int enemyId, int xxLevel, bool noFeature)
    {
        int actorId = -11;
        // Counts down from -11, passing ids that exist and are listed on a battle side. An
        // existing id on neither side is reused, and MakeNewActor wipes it first.
        while (this.actorsDate.ContainsKey(actorId) && (this.enemyBattlerIdDate.Contains(actorId) || this.actorBattlerIdDate.Contains(actorId)))
        {
            actorId--;
        }
        int newActorId = this.MakeNewActor(enemyId, !noFeature, actorId, -1, -1, null, null, null, null, 20);
        for (int i = 0; i < abilityKeys.Length; i++)
        {
            int key = abilityKeys[i];
            // Keys from 2001 up keep their values. The rest scale by 100+25·xxLevel percent, so
            // level 2 turns 40 into 60.
            if (key < 2001)
            {
                this.actorsDate[newActorId][key] = (int.Parse(this.actorsDate[newActorId][key]) * (100 + xxLevel * 25) / 100).ToString();
            }
        }
        return newActorId;
    }

    // 把敌人放到地区的随机地点(placeId>=0 时放到该地点)；c 时避开主角所在地点
    public void AllMapRandSetEnemy(int partId, int actorId, int typ, bool a, bool b, bool c, int placeId = -1)
    {
        int toPlaceId = placeId;
        if (toPlaceId < 0)
        {
            // Part column 98 is the map edge length. Edge 10 allows places 0..99, and at least one
            // place.
            int size = int.Parse(this.partWorldMapDate[partId][98]);
            int count = Mathf.Max(size * size, 1);
            toPlaceId = UnityEngine.Random.Range(0, count);
            // With c on the main part and more than one place, it rerolls until the place differs
            // from the main actor's place.
            if (c && count > 1 && partId == this.mianPartId)
            {
                while (toPlaceId == this.mianPlaceId)
                {
                    toPlaceId = UnityEngine.Random.Range(0, count);
                }
            }
        }
        // typ, a and b pass straight to MoveInPlace.
        this.MoveInPlace(partId, toPlaceId, actorId, typ, a, b);
    }

    // 成批演算期间缓存 GetActorDate(abate) 的结果
    public void StartCalcCache()
    {
        // Clearing on start and on stop keeps old results from surviving between batches.
        this.calcCache.Clear();
        this.calcCacheOn = true;
    }

    public void StopCalcCache()
    {
        this.calcCacheOn = false;
        this.calcCache.Clear();
    }

    // 人物经历(actorLife[人物][类型]) 的第 index 项，没有则为 0
    public int GetLifeDate(int actorId, int lifeTyp, int index)
    {
        // A missing actor, a missing type or an index past the end all give 0.
        if (this.actorLife.ContainsKey(actorId) && this.actorLife[actorId].ContainsKey(lifeTyp) && index < this.actorLife[actorId][lifeTyp].Count)
        {
            return this.actorLife[actorId][lifeTyp][index];
        }
        return 0;
    }

    public List<int> GetLifeDateList(int actorId, int lifeTyp, bool getDead = false)
    {
        if (this.actorLife.ContainsKey(actorId) && this.actorLife[actorId].ContainsKey(lifeTyp))
        {
            // Returns a copy, so callers may change it without touching actorLife.
            return new List<int>(this.actorLife[actorId][lifeTyp]);
        }
        return new List<int>();
    }

    public bool HaveLifeDate(int actorId, int lifeTyp)
    {
        // True only when the list exists and has at least one entry.
        return this.actorLife.ContainsKey(actorId) && this.actorLife[actorId].ContainsKey(lifeTyp) && this.actorLife[actorId][lifeTyp].Count > 0;
    }

    // 记入人物的经历消息 {消息, 年, 节气, 地区, 地点, 值...}；addToOther 时同样记入对方
    public void GetUrgentMassageLife(int massageId, int actorId, int otherActorId, int[] placeDate, int a, int b, int c, bool addToOther)
    {
        // Place falls back to the main actor's part and place when placeDate is missing or short.
        List<int> massage = new List<int>
        {
            massageId,
            this.year,
            this.GetDayTrun(0),
            (placeDate != null && placeDate.Length > 0) ? placeDate[0] : this.mianPartId,
            (placeDate != null && placeDate.Length > 1) ? placeDate[1] : this.mianPlaceId
        };
        // Values of -1 are left out, and otherActorId comes last. a=5, b=c=-1, other=7 gives [id,
        // year, turn, part, place, 5, 7].
        foreach (int value in new int[] { a, b, c, otherActorId })
        {
            if (value != -1)
            {
                massage.Add(value);
            }
        }
        this.AddLifeMassage(actorId, massage.ToArray());
        // The copy for the other actor swaps its last entry, which is otherActorId, for actorId,
        // so each record names the counterpart. ToArray makes separate arrays.
        if (addToOther && otherActorId != -1 && otherActorId != actorId)
        {
            massage[massage.Count - 1] = actorId;
            this.AddLifeMassage(otherActorId, massage.ToArray());
        }
    }

    // 关系：actorLife[人物][301~312, 401~402] 为关系人物列表
    public void AddSocial(int actorId, int toActorId, int socialTyp)
    {
        this.AddLifeActor(actorId, socialTyp, toActorId);
        // The reverse relation is added only when SocialBackTyp gives one. 312, 401 and 402 stay
        // one-sided.
        int backTyp = SocialBackTyp(socialTyp);
        if (backTyp != 0)
        {
            this.AddLifeActor(toActorId, backTyp, actorId);
        }
    }

    public void RemoveActorSocial(int actorId, int toActorId, int socialTyp)
    {
        this.RemoveLifeActor(actorId, socialTyp, toActorId);
        int backTyp = SocialBackTyp(socialTyp);
        if (backTyp != 0)
        {
            this.RemoveLifeActor(toActorId, backTyp, actorId);
        }
    }

    // 子女关系：子女的 socialTyp(303 生父母/304 养父母) 与父母的 310(子女)
    public void AddActorChildrenSocial(int fatherId, int motherId, int childrenId, int socialTyp)
    {
        // Parent ids of 0 or less are skipped, so a child can have one or no recorded parent.
        if (fatherId > 0)
        {
            this.AddLifeActor(childrenId, socialTyp, fatherId);
            this.AddLifeActor(fatherId, 310, childrenId);
        }
        if (motherId > 0)
        {
            this.AddLifeActor(childrenId, socialTyp, motherId);
            this.AddLifeActor(motherId, 310, childrenId);
        }
    }

    public List<int> GetActorSocial(int actorId, int socialTyp, bool getDieActor = false, bool getNpc = false)
    {
        List<int> result = new List<int>();
        List<int> socials = this.GetLifeDateList(actorId, socialTyp);
        for (int i = 0; i < socials.Count; i++)
        {
            int socialId = socials[i];
            // Without getNpc, ids that have no actor record are dropped.
            if (!getNpc && !this.actorsDate.ContainsKey(socialId))
            {
                continue;
            }
            // Ids without a record fall back to preset rows when read here.
            if (!getDieActor && int.Parse(this.GetActorDate(socialId, 26, false)) > 0)
            {
                continue;
            }
            result.Add(socialId);
        }
        return result;
    }

    // 对主角的好感(人物 3，-1 为未结识)，0~60000
    public void ChangeFavor(int actorId, int value, bool updateActor = true, bool showMassage = true)
    {
        // Unknown actors are ignored.
        if (!this.actorsDate.ContainsKey(actorId))
        {
            return;
        }
        // -1 (not met) counts as 0, so any change also marks the actor as met.
        int favor = Mathf.Max(int.Parse(this.GetActorDate(actorId, 3, false)), 0);
        this.actorsDate[actorId][3] = Mathf.Clamp(favor + value, 0, ConstValue.maxFavor * 2).ToString();
        // The list refreshes only when the menu is open.
        if (updateActor && ActorMenu.instance != null && ActorMenu.instance.actorMenu != null && ActorMenu.instance.actorMenu.activeInHierarchy)
        {
            ActorMenu.instance.UpdateActorListFavor();
        }
    }

    // -1 为未结识；getLevel 时为 0~6 级；getWorship 时加上主角名誉带来的崇敬
    public int GetActorFavor(bool isEnemy, int mianActorId, int actorId, bool getLevel = false, bool getWorship = true)
    {
        int favor;
        if (isEnemy)
        {
            // Enemy favor comes only from enemyFavor. A missing entry means not met.
            favor = this.enemyFavor.ContainsKey(actorId) ? this.enemyFavor[actorId] : -1;
        }
        else if (actorId == mianActorId)
        {
            // The main actor has no favor toward itself.
            favor = -1;
        }
        else
        {
            favor = int.Parse(this.GetActorDate(actorId, 3, false));
        }
        if (favor == -1)
        {
            return -1;
        }
        if (getWorship && !isEnemy)
        {
            // Each fame point adds 300. Fame 10 adds 3000 before clamping.
            favor = Mathf.Clamp(favor + this.GetActorFame(mianActorId) * 300, 0, ConstValue.maxFavor * 2);
        }
        if (!getLevel)
        {
            return favor;
        }
        // Bands are fractions of maxFavor: up to 25% is 1, 50% is 2, 75% is 3, 125% is 4, 175% is
        // 5, above that 6. Exactly 50% gives 2.
        int max = ConstValue.maxFavor;
        if (favor <= 0) return 0;
        if (favor <= max * 25 / 100) return 1;
        if (favor <= max * 50 / 100) return 2;
        if (favor <= max * 75 / 100) return 3;
        if (favor <= max * 125 / 100) return 4;
        if (favor <= max * 175 / 100) return 5;
        return 6;
    }

    // 同道(actorFamilyDate)：getPrisoner 含囚徒(人物 27 不为 0)，getMian 含主角
    public List<int> GetFamily(bool getPrisoner, bool getMian = false)
    {
        List<int> result = new List<int>();
        int mianActorId = this.MianActorID();
        for (int i = 0; i < this.actorFamilyDate.Count; i++)
        {
            int actorId = this.actorFamilyDate[i];
            // The main actor is never filtered as a prisoner, only by getMian.
            if (actorId == mianActorId)
            {
                if (!getMian)
                {
                    continue;
                }
            }
            else if (!getPrisoner && int.Parse(this.GetActorDate(actorId, 27, false)) != 0)
            {
                continue;
            }
            result.Add(actorId);
        }
        // If the main actor is missing from the family list but exists, it is put first.
        if (getMian && !result.Contains(mianActorId) && this.actorsDate.ContainsKey(mianActorId))
        {
            result.Insert(0, mianActorId);
        }
        return result;
    }

    // 离开同道，加入 toGangId 门派(等级 9)
    public void FamilyActorLeave(int actorId, int toGangId)
    {
        // Leaves the family and team but, unlike LeaveFamily, does not end a work assignment.
        this.actorFamilyDate.Remove(actorId);
        for (int i = 0; i < this.acotrTeamDate.Count; i++)
        {
            if (this.acotrTeamDate[i] == actorId)
            {
                this.acotrTeamDate[i] = -1;
            }
        }
        if (this.actorsDate.ContainsKey(actorId))
        {
            // Prisoner status (27) is cleared.
            this.actorsDate[actorId].Remove(27);
            // The gang changes only when different. The new level 9 is the lowest rank.
            if (int.Parse(this.GetActorDate(actorId, 19, false)) != toGangId)
            {
                this.actorsDate[actorId][19] = toGangId.ToString();
                this.actorsDate[actorId][20] = "9";
            }
        }
    }

    // 同道人数上限：主角门派等级的 PresetGangGroupValue 第 714 列
    public int GetMaxFamilySize()
    {
        int mianActorId = this.MianActorID();
        // The main actor's gang and level pick the gang row, and column 714 holds the limit.
        int gangValueId = this.GetGangValueId(int.Parse(this.GetActorDate(mianActorId, 19, false)), int.Parse(this.GetActorDate(mianActorId, 20, false)));
        return int.Parse(this.presetGangGroupDateValue[gangValueId][714]);
    }

    // 为人物造一位恋人(306)
    public void MakeLover(int loverGangLevel, int age, int baseActorId, int gangId, int actorId, int gender, int partId, int placeId)
    {
        // The lover takes the other gender; gender 1 gets 2, anything else gets 1.
        int loverGender = (gender == 1) ? 2 : 1;
        // Age varies by -5..+5 and never drops below actorMinAge+2.
        int loverAge = Mathf.Max(age + UnityEngine.Random.Range(-5, 6), ConstValue.actorMinAge + 2);
        // Preset ids for the genders are adjacent, so baseActorId is the gender-1 preset.
        int loverId = this.MakeGangActor(baseActorId + loverGender - 1, gangId, loverGangLevel, loverAge, partId, placeId, 0, 0, 0, "", -1, null, null, -1, 0, 0);
        // 306 maps to itself in SocialBackTyp, so both get the relation.
        this.AddSocial(actorId, loverId, 306);
    }

    // 为一对父母造子女(随父姓、承父母家系)，socialTyp 为子女对父母的关系
    public void MakeChildren(int sectType, int childLevel, int age, int baseActorId, int gangId, int fatherId, int motherId, int socialTyp, int partId, int placeId)
    {
        // A parent too young by that gap gets no children. Age 20 with actorMinAge 14 would allow
        // children aged 0..4.
        int maxAge = age - ConstValue.actorMinAge - 2;
        if (maxAge < 0)
        {
            return;
        }
        int count = 1;
        // One to three children, each extra with a 30% chance.
        while (count < 3 && UnityEngine.Random.Range(0, 100) < 30)
        {
            count++;
        }
        for (int i = 0; i < count; i++)
        {
            int childGender = (UnityEngine.Random.Range(0, 100) < 50) ? 1 : 2;
            // Children take the father's surname id (29) and the lineage of both parents.
            int childId = this.MakeGangActor(baseActorId + childGender - 1, gangId, childLevel, UnityEngine.Random.Range(0, maxAge + 1), partId, placeId, 0, 0, int.Parse(this.GetActorDate(fatherId, 29, false)), "", -1, null, null, -1, fatherId, motherId);
            this.AddActorChildrenSocial(fatherId, motherId, childId, socialTyp);
        }
    }

    // 出生：子女属父方(私生 isCheeting 时属母方)，isObvious 时私生父亲也可知；可能是亡者的转世(801)
    public List<int> MakeNewChildren(int fatherId, int motherId, bool isCheeting, bool isObvious, int a, int b, int c, List<int> lifeDate)
    {
        List<int> children = new List<int>();
        // The side decides gang, preset and place. A missing side actor falls back to the mother.
        int sideId = isCheeting ? motherId : fatherId;
        if (!this.actorsDate.ContainsKey(sideId))
        {
            sideId = motherId;
        }
        int gangId = int.Parse(this.GetActorDate(sideId, 19, false));
        int sideLevel = int.Parse(this.GetActorDate(sideId, 20, false));
        // Gang row column 803 gives the child's level. 0 means 9 inside a gang and 0 outside.
        int childLevel = int.Parse(this.presetGangGroupDateValue[this.GetGangValueId(gangId, sideLevel)][803]);
        if (childLevel == 0)
        {
            childLevel = (gangId != 0) ? 9 : 0;
        }
        int sidePreset = int.Parse(this.GetActorDate(sideId, 997, false));
        // Subtracting gender-1 from the side's preset gives the gender-1 preset, with gender
        // floored at 1.
        int baseActorId = sidePreset - (Mathf.Max(int.Parse(this.GetActorDate(sideId, 14, false)), 1) - 1);
        List<int> place = this.GetActorAtPlace(sideId);
        int partId = (place != null && place.Count > 0) ? place[0] : this.mianPartId;
        int placeId = (place != null && place.Count > 1) ? place[1] : this.mianPlaceId;
        // Twins come 10% of the time.
        int count = (UnityEngine.Random.Range(0, 100) < 10) ? 2 : 1;
        for (int i = 0; i < count; i++)
        {
            int childGender = (UnityEngine.Random.Range(0, 100) < 50) ? 1 : 2;
            int childId = this.MakeGangActor(baseActorId + childGender - 1, gangId, childLevel, 0, partId, placeId, 0, 0, int.Parse(this.GetActorDate(sideId, 29, false)), "", -1, null, null, -1, fatherId, motherId);
            // For hidden infidelity the father is passed as 0, so the child records only the
            // mother.
            this.AddActorChildrenSocial((isCheeting && !isObvious) ? 0 : fatherId, motherId, childId, 303);
            List<int> souls = new List<int>();
            foreach (KeyValuePair<int, Dictionary<int, string>> actor in this.actorsDate)
            {
                // Only an exact "1" in key 26 counts as a free soul. Souls already reborn hold
                // "2".
                if (actor.Key >= ConstValue.baseActorId && actor.Value.ContainsKey(26) && actor.Value[26] == "1")
                {
                    souls.Add(actor.Key);
                }
            }
            if (souls.Count > 0)
            {
                // A random soul's id, followed by its own rebirth chain, becomes the child's 801
                // list.
                int soulId = souls[UnityEngine.Random.Range(0, souls.Count)];
                List<int> samsara = new List<int> { soulId };
                samsara.AddRange(this.GetLifeDateList(soulId, 801));
                this.actorLife[childId][801] = samsara;
                // Marking the soul "2" stops twins or later births from reusing it.
                this.actorsDate[soulId][26] = "2";
            }
            children.Add(childId);
        }
        return children;
    }

    // 辈分(人物 1)：Generation_Date 中起始年龄(第1列)不超过其年龄的最高一行
    public void ChangeActorGeneration(int actorId)
    {
        if (!this.actorsDate.ContainsKey(actorId))
        {
            return;
        }
        int age = int.Parse(this.GetActorDate(actorId, 11, false));
        int generation = -1;
        int bestAge = -1;
        // Picks the row with the highest start age not above the actor's age; ties go to the later
        // row. Rows starting at 0, 16 and 40 put age 20 in the row starting at 16.
        foreach (KeyValuePair<int, Dictionary<int, string>> row in this.generationDate)
        {
            int minAge = int.Parse(row.Value[1]);
            if (minAge <= age && minAge >= bestAge)
            {
                bestAge = minAge;
                generation = row.Key;
            }
        }
        // When no row fits, key 1 stays as it was.
        if (generation >= 0)
        {
            this.actorsDate[actorId][1] = generation.ToString();
        }
    }

    // 喜好(202)与厌恶(203)：从物品种类(物品第5列)中另选，205 为下次改变的年数，207/208 为是否已被得知
    public void ChangeHobbyAndAbhor(int actorId)
    {
        if (!this.actorsDate.ContainsKey(actorId))
        {
            return;
        }
        List<int> itemTyps = new List<int>();
        // Distinct positive item kinds from preset column 5.
        foreach (Dictionary<int, string> item in this.presetitemDate.Values)
        {
            int typ = int.Parse(item[5]);
            if (typ > 0 && !itemTyps.Contains(typ))
            {
                itemTyps.Add(typ);
            }
        }
        if (itemTyps.Count > 0)
        {
            // Removing the hobby first guarantees a different dislike. With one kind only, the
            // dislike is 0.
            int hobby = itemTyps[UnityEngine.Random.Range(0, itemTyps.Count)];
            itemTyps.Remove(hobby);
            int abhor = (itemTyps.Count > 0) ? itemTyps[UnityEngine.Random.Range(0, itemTyps.Count)] : 0;
            this.actorsDate[actorId][202] = hobby.ToString();
            this.actorsDate[actorId][203] = abhor.ToString();
        }
        // Range(3, 11) gives 3..10.
        this.actorsDate[actorId][205] = UnityEngine.Random.Range(3, 11).ToString();
        // The main actor's known flags are left alone.
        if (actorId != this.MianActorID())
        {
            this.actorsDate[actorId][207] = "0";
            this.actorsDate[actorId][208] = "0";
        }
    }

    // 特性：人物 101 为 "特性|特性"
    public void AddActorFeature(int actorId, int featureId)
    {
        // The cached list is shared, so it is copied before editing. SetActorFeature drops the
        // cache.
        List<int> features = new List<int>(this.GetActorFeature(actorId));
        if (!features.Contains(featureId))
        {
            features.Add(featureId);
            this.SetActorFeature(actorId, features);
        }
    }

    public void ChangeActorFeature(int actorId, int oldFeatureId, int newFeatureId)
    {
        List<int> features = new List<int>(this.GetActorFeature(actorId));
        // If the new feature is already present, this only removes the old one.
        features.Remove(oldFeatureId);
        if (!features.Contains(newFeatureId))
        {
            features.Add(newFeatureId);
        }
        this.SetActorFeature(actorId, features);
    }

    public List<int> GetActorFeature(int actorId)
    {
        // The cached list itself is returned. Callers must copy it before changing it, as
        // AddActorFeature does.
        if (this.actorsFeatureCache.TryGetValue(actorId, out List<int> cache))
        {
            return cache;
        }
        List<int> features = new List<int>();
        foreach (string feature in this.GetActorDate(actorId, 101, false).Split('|'))
        {
            int featureId = int.Parse(feature);
            // Zeros and repeats are dropped, so the "0" default yields no features.
            if (featureId > 0 && !features.Contains(featureId))
            {
                features.Add(featureId);
            }
        }
        // Only existing actors are cached. Ids without records keep reading through to the preset.
        if (this.actorsDate.ContainsKey(actorId))
        {
            this.actorsFeatureCache[actorId] = features;
        }
        return features;
    }

    // 设定特性：clear 时先清空；randFeature 时按权重(ActorFeatures_Date 第4列)加 1~3+addCount 个随机特性
    public void NewActorFeatures(int actorId, List<int> features, int addCount, int b, bool clear, bool randFeature)
    {
        // clear starts empty, so only the given and random features remain.
        List<int> newFeatures = clear ? new List<int>() : new List<int>(this.GetActorFeature(actorId));
        for (int i = 0; i < features.Count; i++)
        {
            if (!newFeatures.Contains(features[i]))
            {
                newFeatures.Add(features[i]);
            }
        }
        if (randFeature)
        {
            List<int> pool = new List<int>();
            foreach (KeyValuePair<int, Dictionary<int, string>> feature in this.actorFeaturesDate)
            {
                // Weights become copies in the pool. Weight 3 means three entries; weight 0 never
                // appears.
                int weight = int.Parse(feature.Value[4]);
                for (int i = 0; i < weight; i++)
                {
                    pool.Add(feature.Key);
                }
            }
            // Range(1, 4) gives 1..3, plus addCount.
            int count = UnityEngine.Random.Range(1, 4) + addCount;
            for (int i = 0; i < count && pool.Count > 0; i++)
            {
                int featureId = pool[UnityEngine.Random.Range(0, pool.Count)];
                // Every copy of a drawn feature is removed, so no feature is drawn twice.
                pool.RemoveAll(id => id == featureId);
                if (!newFeatures.Contains(featureId))
                {
                    newFeatures.Add(featureId);
                }
            }
        }
        this.SetActorFeature(actorId, newFeatures);
    }

    // 名誉：人物 30 为 "名誉id&份数&剩余时间|…"，每份取 Fame_Date 第1列，合计 -100~100
    public int GetActorFame(int actorId)
    {
        int fame = 0;
        foreach (int[] entry in this.GetFameList(actorId))
        {
            // Each entry adds its Fame_Date column 1 value times its count. Value 5 times 3 adds
            // 15.
            fame += int.Parse(this.actorFameDate[entry[0]][1]) * entry[1];
        }
        return Mathf.Clamp(fame, -100, 100);
    }

    // 加一条名誉：time -1 取 Fame_Date 第2列的时长，0 为永久
    public void SetActorFameList(int actorId, int fameId, int typ, int time = -1)
    {
        if (!this.actorsDate.ContainsKey(actorId))
        {
            return;
        }
        if (time == -1)
        {
            // -1 takes the default length from Fame_Date column 2.
            time = int.Parse(this.actorFameDate[fameId][2]);
        }
        List<int[]> fames = this.GetFameList(actorId);
        int[] same = fames.Find(entry => entry[0] == fameId);
        if (same != null)
        {
            same[1] += typ;
            // Same-id entries merge: counts add, a permanent 0 stays permanent, otherwise the
            // longer time wins.
            same[2] = (same[2] == 0 || time == 0) ? 0 : Mathf.Max(same[2], time);
        }
        else
        {
            fames.Add(new int[] { fameId, typ, time });
        }
        this.SetFameList(actorId, fames);
    }

    // 名誉时间减一，到期移除
    public void RemoveActorFameTime(int actorId)
    {
        if (!this.actorsDate.ContainsKey(actorId))
        {
            return;
        }
        List<int[]> fames = this.GetFameList(actorId);
        List<int[]> keep = new List<int[]>();
        foreach (int[] entry in fames)
        {
            // Only positive times count down. 0 (permanent) and negative times are kept unchanged.
            if (entry[2] > 0)
            {
                entry[2]--;
                if (entry[2] <= 0)
                {
                    continue;
                }
            }
            keep.Add(entry);
        }
        // Writes back only if something was parsed, so actors without fame get no empty key 30.
        if (fames.Count > 0)
        {
            this.SetFameList(actorId, keep);
        }
    }

    // 立场：人物 16 的数值落在 Goodness_Date 第98~99列(下限~上限)的一行
    public int GetActorGoodness(int actorId)
    {
        int value = int.Parse(this.GetActorDate(actorId, 16, false));
        foreach (KeyValuePair<int, Dictionary<int, string>> row in this.goodnessDate)
        {
            // Both bounds are inclusive. The first matching row in enumeration order wins, and 0
            // means no row matched.
            if (value >= int.Parse(row.Value[98]) && value <= int.Parse(row.Value[99]))
            {
                return row.Key;
            }
        }
        return 0;
    }

    // 心情(人物 4)，0~max
    public void SetActorMood(int actorId, int value, int max = 100, bool showMassage = true)
    {
        if (this.actorsDate.ContainsKey(actorId))
        {
            // Unknown actors are ignored. The change is clamped to 0..max.
            this.actorsDate[actorId][4] = Mathf.Clamp(int.Parse(this.GetActorDate(actorId, 4, false)) + value, 0, max).ToString();
        }
    }

    public int GetActorMoodLevel(int actorId)
    {
        int mood = int.Parse(this.GetActorDate(actorId, 4, false));
        // 20 is level 1, 40 level 2, 59 level 3, 60 level 4, 99 level 5 and 100 level 6.
        if (mood <= 0) return 0;
        if (mood <= 20) return 1;
        if (mood <= 40) return 2;
        if (mood < 60) return 3;
        if (mood < 80) return 4;
        if (mood < 100) return 5;
        return 6;
    }

    // 内息紊乱(人物 39)，0~8000
    public int GetActorMianQi(int actorId)
    {
        return Mathf.Clamp(int.Parse(this.GetActorDate(actorId, 39, false)), 0, ConstValue.maxMianQi);
    }

    // 五种内力：所学功法按内力类型(功法第4列)累计 第9列 × 修习%
    public int[] GetActorAllQi(int actorId)
    {
        int[] qi = new int[5];
        if (this.actorGongFas.ContainsKey(actorId))
        {
            foreach (int gongFaId in this.actorGongFas[actorId].Keys)
            {
                // Qi type (column 4) must be 0..4. Other values are skipped.
                int typ = int.Parse(this.gongFaDate[gongFaId][4]);
                if (typ >= 0 && typ < qi.Length)
                {
                    // Column 9 times the learned percentage. 120 at 50% adds 60.
                    qi[typ] += int.Parse(this.gongFaDate[gongFaId][9]) * this.GetGongFaLevel(actorId, gongFaId)[0] / 100;
                }
            }
        }
        return qi;
    }

    // 真气状态：四项真气(902~905)中唯一最高者为 1+其序号，否则 0
    public int GetActorQiTyp(int actorId)
    {
        int maxIndex = 0;
        int max = -1;
        bool same = false;
        for (int i = 0; i < 4; i++)
        {
            int value = this.GetMaxGongFaSp(actorId, i, false);
            // A new higher value resets the tie flag.
            if (value > max)
            {
                max = value;
                maxIndex = i;
                same = false;
            }
            else if (value == max)
            {
                same = true;
            }
        }
        // Values 10, 30, 20, 5 give 2. Values 10, 30, 30, 5 tie and give 0, and so does all zero.
        return (same || max <= 0) ? 0 : (maxIndex + 1);
    }

    // 门派：自身的值(gangDate)，否则其预设门派(999)的值，否则预设门派自己的值
    public string GetGangDate(int gangId, int key)
    {
        if (this.gangDate.ContainsKey(gangId))
        {
            if (this.gangDate[gangId].ContainsKey(key))
            {
                return this.gangDate[gangId][key];
            }
            // A gang with a preset link (999) reads that preset. A key missing there is "0" and
            // does not fall to a preset row with the gang's own id.
            if (this.gangDate[gangId].ContainsKey(999))
            {
                int presetId = int.Parse(this.gangDate[gangId][999]);
                if (this.presetGangDate.ContainsKey(presetId) && this.presetGangDate[presetId].ContainsKey(key))
                {
                    return this.presetGangDate[presetId][key];
                }
                return (key == 999) ? presetId.ToString() : "0";
            }
        }
        // Gangs without their own row, or without 999, read the preset row of the same id.
        if (this.presetGangDate.ContainsKey(gangId) && this.presetGangDate[gangId].ContainsKey(key))
        {
            return this.presetGangDate[gangId][key];
        }
        return (key == 999) ? gangId.ToString() : "0";
    }

    // 门派中某等级的活着的人物
    public List<int> GetGangActor(int gangId, int level)
    {
        List<int> result = new List<int>();
        foreach (KeyValuePair<int, Dictionary<int, string>> actor in this.actorsDate)
        {
            int actorId = actor.Key;
            // Positive ids only, so battle temporaries are excluded. Dead actors are left out.
            if (actorId > 0 && int.Parse(this.GetActorDate(actorId, 19, false)) == gangId && int.Parse(this.GetActorDate(actorId, 20, false)) == level && int.Parse(this.GetActorDate(actorId, 26, false)) == 0)
            {
                result.Add(actorId);
            }
        }
        return result;
    }

    // 门派等级的 PresetGangGroupValue 行：PresetGangGroup[门派第110列][|等级|]
    public int GetGangValueId(int gangId, int level)
    {
        // No gang or no level maps to row 0.
        if (gangId == 0 || level == 0)
        {
            return 0;
        }
        int groupId = int.Parse(this.GetGangDate(gangId, 110));
        // The level is taken as absolute, so -3 and 3 read the same group column.
        return int.Parse(this.presetGangGroupDate[groupId][Mathf.Abs(level)]);
    }

    // 门派所在地区的势力值
    public int GetGangPartValue(int gangId)
    {
        // Passes the gang's columns 11 and 3 as world and part.
        return this.GetBasePartValue(int.Parse(this.GetGangDate(gangId, 11)), int.Parse(this.GetGangDate(gangId, 3)));
    }

    // 增加地区的势力值：baseWorldDate[世界][地区][3]，0~1000
    public void SetGangValue(int worldId, int partId, int value)
    {
        // Unknown world or part ids are ignored. Index 3 stays within 0..1000.
        if (this.baseWorldDate.ContainsKey(worldId) && this.baseWorldDate[worldId].ContainsKey(partId))
        {
            int[] part = this.baseWorldDate[worldId][partId];
            part[3] = Mathf.Clamp(part[3] + value, 0, 1000);
        }
    }

    public int GetPrestinge(int value, int level)
    {
        // Level is floored at 1, so level 0 still counts once.
        return value * Mathf.Max(level, 1);
    }

    // 主角的得分：actorGetScore[主角][类型/100] 记 {类型, 值}
    public void AddActorScore(int scoreTyp, int value)
    {
        int actorId = this.MianActorID();
        // The group is the hundreds: type 305 goes to group 3. Repeats are appended.
        int group = scoreTyp / 100;
        if (!this.actorGetScore.ContainsKey(actorId))
        {
            this.actorGetScore.Add(actorId, new Dictionary<int, List<int[]>>());
        }
        if (!this.actorGetScore[actorId].ContainsKey(group))
        {
            this.actorGetScore[actorId].Add(group, new List<int[]>());
        }
        this.actorGetScore[actorId][group].Add(new int[] { scoreTyp, value });
    }

    // 物品
    // 物品的值：自身的值(itemsDate)，否则其预设物品(999)的值；预设编号本身读预设行
    public string GetItemDate(int itemId, int key, bool otherMassage = true, bool getName = true)
    {
        int presetId = itemId;
        if (this.itemsDate.TryGetValue(itemId, out Dictionary<int, string> item))
        {
            // A made item with key 2002 is a cricket, and its name is built from colour and part.
            if (key == 0 && getName && item.ContainsKey(2002))
            {
                return this.GetCricketName(itemId);
            }
            if (item.TryGetValue(key, out string value))
            {
                return value;
            }
            // A made item missing the key reads its preset row through 999.
            presetId = int.Parse(item[999]);
        }
        if (this.presetitemDate.TryGetValue(presetId, out Dictionary<int, string> preset) && preset.TryGetValue(key, out string presetValue))
        {
            return presetValue;
        }
        // A missing value is "0". Key 999 on a preset id returns that id.
        return (key == 999) ? presetId.ToString() : "0";
    }

    // 造新物品(编号从 1000000 起)：书页以 pageRate% 为真页，耐久上限加 0~hpRate%；actorId 不为 0 时交给该人物
    public int MakeNewItem(int baseItemId, int actorId, int level, int pageRate, int hpRate)
    {
        // The next id is one past the highest existing item id at or above baseItemId.
        int itemId = ConstValue.baseItemId;
        foreach (int key in this.itemsDate.Keys)
        {
            if (key >= itemId)
            {
                itemId = key + 1;
            }
        }
        Dictionary<int, string> item = new Dictionary<int, string>();
        item[999] = baseItemId.ToString();
        this.itemsDate[itemId] = item;
        string pages = this.GetItemDate(baseItemId, 33);
        // Pages are rolled only for values with '|'. Each page is real with pageRate% chance, and
        // the count stays the same.
        if (pages.Contains("|"))
        {
            string[] page = pages.Split('|');
            for (int i = 0; i < page.Length; i++)
            {
                page[i] = (UnityEngine.Random.Range(0, 100) < pageRate) ? "1" : "0";
            }
            item[33] = string.Join("|", page);
        }
        int maxHp = int.Parse(this.GetItemDate(baseItemId, 902));
        if (maxHp > 0)
        {
            // Max durability grows by 0..hpRate%: 100 with hpRate 20 becomes 100..120. Current
            // durability starts full.
            maxHp += maxHp * UnityEngine.Random.Range(0, Mathf.Max(hpRate, 0) + 1) / 100;
            item[902] = maxHp.ToString();
            item[901] = maxHp.ToString();
        }
        if (actorId != 0)
        {
            // newItem is false so the holder gets this item and not yet another copy.
            this.GetItem(actorId, itemId, 1, false, -1, 0);
        }
        return itemId;
    }

    // 得到物品：newItem 时独特物品(第6列为0)的预设编号造成新物品；showGetTyp>=0 时显示获得物品窗口；返回得到的物品编号
    public int GetItem(int actorId, int itemId, int number = 1, bool newItem = true, int showGetTyp = -1, int hpRate = 0)
    {
        int getItemId = this.AddItem(actorId, itemId, number, newItem, hpRate);
        // The window flag tells whether the receiver is the warehouse.
        if (showGetTyp >= 0 && GetItemWindow.instance != null)
        {
            GetItemWindow.instance.ShowGetItemWindow(actorId == ConstValue.warehouseId, getItemId, showGetTyp, number);
        }
        return getItemId;
    }

    public void GetItem(int actorId, List<int[]> items, bool newItem = true, int showGetTyp = -1, int hpRate = 0)
    {
        List<int[]> getItems = new List<int[]>();
        for (int i = 0; i < items.Count; i++)
        {
            // Entries with counts of 0 or less are skipped. Each shown entry is {id received,
            // count}.
            if (items[i][1] > 0)
            {
                getItems.Add(new int[] { this.AddItem(actorId, items[i][0], items[i][1], newItem, hpRate), items[i][1] });
            }
        }
        if (showGetTyp >= 0 && getItems.Count > 0 && GetItemWindow.instance != null)
        {
            GetItemWindow.instance.ShowGetItemWindow(actorId == ConstValue.warehouseId, getItems, showGetTyp);
        }
    }

    // 失去物品：removeItem 时无人再持有的造出物品在换季时删除(lateDeleteItems)
    public void LoseItem(int actorId, int itemId, int number = 1, bool showMassage = true, bool removeItem = true)
    {
        // Unknown actors or items are ignored.
        if (!this.actorItemsDate.ContainsKey(actorId) || !this.actorItemsDate[actorId].ContainsKey(itemId))
        {
            return;
        }
        int left = this.actorItemsDate[actorId][itemId] - number;
        // Counts at or below zero remove the entry.
        if (left > 0)
        {
            this.actorItemsDate[actorId][itemId] = left;
        }
        else
        {
            this.actorItemsDate[actorId].Remove(itemId);
            // Made items are queued for deletion only with removeItem. Moving or equipping passes
            // false.
            if (removeItem && itemId >= ConstValue.baseItemId && !this.lateDeleteItems.Contains(itemId))
            {
                this.lateDeleteItems.Add(itemId);
            }
        }
    }

    public int GetItemNumber(int actorId, int itemId)
    {
        if (this.actorItemsDate.ContainsKey(actorId) && this.actorItemsDate[actorId].ContainsKey(itemId))
        {
            return this.actorItemsDate[actorId][itemId];
        }
        return 0;
    }

    // 耐久(901)加 value，上限(902)加 maxValue；主角的物品耐久用尽时提示(Tips 1)
    public void ChangeItemHp(int actorId, int itemId, int value, int maxValue = 0, bool showMassage = false)
    {
        // Stacked presets (column 6 not 0) have no durability, so a loss of 3 removes 3 items.
        // Unique presets without a row change nothing.
        if (!this.itemsDate.ContainsKey(itemId))
        {
            // 叠放的物品(第6列非0)没有耐久：用去几点即少几件
            if (value < 0 && int.Parse(this.GetItemDate(itemId, 6)) != 0)
            {
                this.LoseItem(actorId, itemId, -value, showMassage, true);
            }
            return;
        }
        // The new maximum is floored at 0, and current durability is clamped to it.
        int maxHp = Mathf.Max(int.Parse(this.GetItemDate(itemId, 902)) + maxValue, 0);
        int hp = int.Parse(this.GetItemDate(itemId, 901));
        int newHp = Mathf.Clamp(hp + value, 0, maxHp);
        this.itemsDate[itemId][902] = maxHp.ToString();
        this.itemsDate[itemId][901] = newHp.ToString();
        // The tip shows only on the change from above 0 to 0 or less, and only for the main actor.
        if (showMassage && hp > 0 && newHp <= 0 && actorId == this.MianActorID() && TipsWindow.instance != null)
        {
            // The colour key is 20001 plus the item grade (column 8).
            TipsWindow.instance.SetTips(1, new string[] { this.SetColoer(20001 + int.Parse(this.GetItemDate(itemId, 8)), this.GetItemDate(itemId, 0, false), false) }, 300, -755f, -380f, 400, 100);
        }
    }

    // 改变物品的值：add 时在现值上加(并记入 itemsChangeDate)，否则直接设为 value
    public void ChangItemDate(int itemId, int key, int value, bool add = true)
    {
        // Only made items with their own row can change.
        if (!this.itemsDate.ContainsKey(itemId))
        {
            return;
        }
        // Additions also build up a running delta per key in itemsChangeDate. Setting with
        // add=false records nothing there.
        if (add)
        {
            this.itemsDate[itemId][key] = (int.Parse(this.GetItemDate(itemId, key)) + value).ToString();
            if (!this.itemsChangeDate.ContainsKey(itemId))
            {
                this.itemsChangeDate.Add(itemId, new Dictionary<int, int>());
            }
            this.itemsChangeDate[itemId][key] = (this.itemsChangeDate[itemId].ContainsKey(key) ? this.itemsChangeDate[itemId][key] : 0) + value;
        }
        else
        {
            this.itemsDate[itemId][key] = value.ToString();
        }
    }

    public void DeleteItemDate(int itemId)
    {
        // Drops the row, its change log and any pending deletion together.
        this.itemsDate.Remove(itemId);
        this.itemsChangeDate.Remove(itemId);
        this.lateDeleteItems.Remove(itemId);
    }

    // 在两人(或仓库 -999)之间移交物品；getTyp>=0 时显示获得物品窗口
    public void ChangeTwoActorItem(int fromActorId, int toActorId, int itemId, int number, int getTyp = -1)
    {
        // Moving to oneself moves nothing, but the window still shows.
        if (fromActorId == toActorId)
        {
            if (getTyp >= 0 && GetItemWindow.instance != null)
            {
                GetItemWindow.instance.ShowGetItemWindow(toActorId == ConstValue.warehouseId, itemId, getTyp, number);
            }
            return;
        }
        int held = this.GetItemNumber(fromActorId, itemId);
        // an item the actor wears (a beaten enemy's gear taken as booty) is held once
        for (int slot = 301; held == 0 && slot <= 312; slot++) held = (int.Parse(this.GetActorDate(fromActorId, slot, false)) == itemId) ? 1 : 0;
        // Moves no more than is held. If nothing is held, nothing happens.
        int moveNumber = Mathf.Min(number, held);
        if (moveNumber <= 0)
        {
            return;
        }
        // removeItem false keeps a made item from being queued for deletion during the move.
        // newItem false keeps its id.
        this.LoseItem(fromActorId, itemId, moveNumber, false, false);
        this.GetItem(toActorId, itemId, moveNumber, false, getTyp, 0);
    }

    // 食用/使用带毒物品：物品的毒(71~76)加到人物身上
    public void SetItemPoison(int actorId, int itemId)
    {
        for (int i = 0; i < 6; i++)
        {
            // Poison columns 71..76 map to poison types 0..5. Only positive amounts are applied,
            // and only while the menu exists.
            int poison = int.Parse(this.GetItemDate(itemId, 71 + i));
            if (poison > 0 && ActorMenu.instance != null && this.actorsDate.ContainsKey(actorId))
            {
                ActorMenu.instance.ChangePoison(actorId, i, poison);
            }
        }
    }

    // 按门派等级(1 最高~9)得到物品品级的加值 0~8
    public int GetItemRandLevel(int level)
    {
        // Level 1 gives 7..8 and level 9 gives 0..1. The sign of the level is ignored.
        return Mathf.Clamp(9 - Mathf.Abs(level) + UnityEngine.Random.Range(-1, 2), 0, 8);
    }

    // 物品排序：依设置(itemSortLists 为选中的 0 种类/1 类别/2 品级)，未选时按种类、品级、编号
    public List<int> GetItemSort(List<int> items)
    {
        // Choices 0, 1 and 2 mean item columns 4, 5 and 8. With nothing chosen, columns 4 and 8
        // are used.
        int[] sortKeys = new int[] { 4, 5, 8 };
        List<int> keys = new List<int>();
        for (int i = 0; i < sortKeys.Length; i++)
        {
            if (this.itemSortLists.Count == 0 ? i != 1 : this.itemSortLists.Contains(i))
            {
                keys.Add(sortKeys[i]);
            }
        }
        List<int> result = new List<int>(items);
        result.Sort(delegate (int a, int b)
        {
            for (int i = 0; i < keys.Count; i++)
            {
                int va = int.Parse(this.GetItemDate(a, keys[i]));
                int vb = int.Parse(this.GetItemDate(b, keys[i]));
                if (va != vb)
                {
                    // Grade (8) sorts high first. The other columns sort low first.
                    return (keys[i] == 8) ? vb.CompareTo(va) : va.CompareTo(vb);
                }
            }
            int pa = int.Parse(this.GetItemDate(a, 999));
            int pb = int.Parse(this.GetItemDate(b, 999));
            // Ties fall to preset id and then item id, so the order is stable across calls. The
            // input list is not changed.
            return (pa != pb) ? pa.CompareTo(pb) : a.CompareTo(b);
        });
        return result;
    }

    // 从待删物品中去掉已不存在的和仍有人(人物、装备、书铺、蛐蛐盒、商店)持有的
    public void FilterExistItems(HashSet<int> items)
    {
        // Ids without rows drop out first. Every holder kind then takes its ids out, leaving only
        // unheld items.
        items.RemoveWhere(itemId => !this.itemsDate.ContainsKey(itemId));
        foreach (Dictionary<int, int> actorItems in this.actorItemsDate.Values)
        {
            items.ExceptWith(actorItems.Keys);
        }
        foreach (Dictionary<int, string> actor in this.actorsDate.Values)
        {
            for (int slot = 301; slot <= 312; slot++)
            {
                if (actor.ContainsKey(slot))
                {
                    // Worn items are recorded in actor keys 301–312, not in the item tables.
                    items.Remove(int.Parse(actor[slot]));
                }
            }
        }
        foreach (List<int> books in this.actorBookDate.Values)
        {
            items.ExceptWith(books);
        }
        foreach (Dictionary<int, int> shop in this.actorShopDate.Values)
        {
            items.ExceptWith(shop.Keys);
        }
        foreach (int[] box in this.cricketBoxDate.Values)
        {
            items.ExceptWith(box);
        }
    }

    // 人物使用物品(药、酒茶、毒)于目标：useEffect 时生效，loseItem 时消耗一份
    public void AIUseItem(bool isSelf, int actorId, int toActorId, int itemId, int injuryId, bool useEffect, bool loseItem, int number)
    {
        // The whole effect, and the use, repeat number times.
        for (int n = 0; n < number; n++)
        {
            if (useEffect && this.actorsDate.ContainsKey(toActorId))
            {
                for (int i = 0; i < 2; i++)
                {
                    // Columns 11 and 12 are cure amounts, taken as absolute values.
                    int cure = Mathf.Abs(int.Parse(this.GetItemDate(itemId, 11 + i)));
                    if (cure > 0 && injuryId > 0 && this.actorInjuryDate.ContainsKey(toActorId) && this.actorInjuryDate[toActorId].ContainsKey(injuryId))
                    {
                        // An injury above three times the cure heals at a fifth. Cure 30 on injury
                        // 100 heals 6.
                        if (this.actorInjuryDate[toActorId][injuryId] > cure * 3)
                        {
                            cure /= 5;
                        }
                        this.RemoveInjury(toActorId, injuryId, -cure);
                    }
                }
                if (ActorMenu.instance != null)
                {
                    int health = int.Parse(this.GetItemDate(itemId, 13));
                    if (health != 0)
                    {
                        ActorMenu.instance.ChangeHealth(toActorId, health);
                    }
                    int mianQi = int.Parse(this.GetItemDate(itemId, 39));
                    if (mianQi != 0)
                    {
                        // The inner-qi change (column 39) is applied times 10.
                        ActorMenu.instance.ChangeMianQi(toActorId, mianQi * 10, 5);
                    }
                    for (int i = 0; i < 6; i++)
                    {
                        int poison = int.Parse(this.GetItemDate(itemId, 71 + i));
                        // Only negative antidote values (columns 61–66) count. They offset the
                        // matching poison before the ×10 scaling.
                        int antidote = Mathf.Min(int.Parse(this.GetItemDate(itemId, 61 + i)), 0);
                        if (poison + antidote != 0)
                        {
                            ActorMenu.instance.ChangePoison(toActorId, i, (poison + antidote) * 10);
                        }
                    }
                }
                // Mood (column 103) changes only when used on oneself.
                if (isSelf)
                {
                    int mood = int.Parse(this.GetItemDate(itemId, 103));
                    if (mood != 0)
                    {
                        this.SetActorMood(toActorId, mood, 100, false);
                    }
                }
            }
            if (loseItem)
            {
                // Stacked items, or ones at 1 durability or less, are used up whole. Others lose
                // one durability point.
                if (int.Parse(this.GetItemDate(itemId, 6)) != 0 || int.Parse(this.GetItemDate(itemId, 901)) <= 1)
                {
                    this.LoseItem(actorId, itemId, 1, false, true);
                }
                else
                {
                    this.ChangeItemHp(actorId, itemId, -1, 0, false);
                }
            }
        }
    }

    // 记下给予人物的物品(可再取回)
    public void AddGiveItems(int actorId, int itemId)
    {
        if (!this.giveItemsDate.ContainsKey(actorId))
        {
            this.giveItemsDate.Add(actorId, new Dictionary<int, int>());
        }
        // Counts add up per item, so two gifts of one item record 2.
        this.giveItemsDate[actorId][itemId] = (this.giveItemsDate[actorId].ContainsKey(itemId) ? this.giveItemsDate[actorId][itemId] : 0) + 1;
    }

    // 装备(301~312)的重量(物品第501列)合计
    public int GetEquipWeight(int actorId)
    {
        int weight = 0;
        for (int slot = 301; slot <= 312; slot++)
        {
            int itemId = int.Parse(this.GetActorDate(actorId, slot, false));
            if (itemId != 0)
            {
                // Each worn item adds its column 501.
                weight += int.Parse(this.GetItemDate(itemId, 501));
            }
        }
        return weight;
    }

    // 负重上限：膂力 × 100
    public int GetActorMaxWeight(int actorId)
    {
        // Strength 7 gives 700. The floor is 100.
        return Mathf.Max(this.BaseAttr(actorId, 0, 0) * 100, 100);
    }

    // 装备：物品从随身物品放到装备位(301~312)，原装备回到随身物品；itemId 0 为卸下
    public void SetActorEquip(int actorId, int slot, int itemId)
    {
        if (!this.actorsDate.ContainsKey(actorId))
        {
            return;
        }
        // Equipping the same item again changes nothing.
        int oldItemId = int.Parse(this.GetActorDate(actorId, slot, false));
        if (oldItemId == itemId)
        {
            return;
        }
        if (itemId != 0)
        {
            // The new item leaves the bag without being queued for deletion.
            this.LoseItem(actorId, itemId, 1, false, false);
        }
        this.actorsDate[actorId][slot] = itemId.ToString();
        if (oldItemId != 0)
        {
            // The old item returns to the bag as itself, not as a new copy.
            this.GetItem(actorId, oldItemId, 1, false, -1, 0);
        }
        // The feature cache is dropped after an equipment change.
        this.actorsFeatureCache.Remove(actorId);
    }

    // 兵器发挥%：人物资质(物品第510列所指的人物值)对需求(第511列)之比，最多 100；耐久用尽减半
    public int GetWeaponUsePower(int actorId, int weaponId)
    {
        int power = 100;
        int needKey = int.Parse(this.GetItemDate(weaponId, 510));
        int needValue = int.Parse(this.GetItemDate(weaponId, 511));
        if (needKey > 0 && needValue > 0)
        {
            // Column 510 names the actor key, read with bonuses, and 511 the need. Have 60 with
            // need 80 gives 75%, floored at 25%.
            power = Mathf.Clamp(int.Parse(this.GetActorDate(actorId, needKey, true)) * 100 / needValue, 25, 100);
        }
        if (this.itemsDate.ContainsKey(weaponId) && int.Parse(this.GetItemDate(weaponId, 901)) <= 0)
        {
            // Only made items with no durability left are halved: 75 becomes 37.
            power /= 2;
        }
        return power;
    }

    // 鞋履的踢击加成(物品第602列)
    public int GetFootDamage(int itemId)
    {
        return int.Parse(this.GetItemDate(itemId, 602));
    }

    // 随机蛐蛐：颜色按等级选第3列的档次(1~6)、以第6列为权重；另配一个部位(第4列为1)
    public int MakRandQuqu(int level)
    {
        List<int> places = new List<int>(this.cricketPlaceDate.Keys);
        // A random cricket place row (column 102) gives the preset item to copy.
        int baseItemId = int.Parse(this.cricketPlaceDate[places[UnityEngine.Random.Range(0, places.Count)]][102]);
        int itemId = this.MakeNewItem(baseItemId, 0, 0, 50, 20);
        // Level 9 gives tier 1+2 = 3. Levels of 20 and above give 6.
        int tier = Mathf.Clamp(1 + level / 4, 1, 6);
        List<int> colors = new List<int>();
        List<int> parts = new List<int>();
        foreach (KeyValuePair<int, Dictionary<int, string>> row in this.cricketDate)
        {
            int weight = int.Parse(row.Value[6]);
            for (int i = 0; i < weight; i++)
            {
                // Part rows (column 4 "1") join the part pool whatever their tier. Colour rows
                // join only for the matching tier, repeated by weight.
                if (row.Value[4] == "1")
                {
                    parts.Add(row.Key);
                }
                else if (int.Parse(row.Value[3]) == tier)
                {
                    colors.Add(row.Key);
                }
            }
        }
        int colorId = (colors.Count > 0) ? colors[UnityEngine.Random.Range(0, colors.Count)] : 0;
        // A part is added half the time, if any exist.
        int partId = (parts.Count > 0 && UnityEngine.Random.Range(0, 100) < 50) ? parts[UnityEngine.Random.Range(0, parts.Count)] : 0;
        // With the window present it stores the colour and part. Otherwise they go straight into
        // keys 2002 and 2003.
        if (GetQuquWindow.instance != null)
        {
            GetQuquWindow.instance.MakeQuqu(itemId, colorId, partId);
        }
        else
        {
            this.itemsDate[itemId][2002] = colorId.ToString();
            this.itemsDate[itemId][2003] = partId.ToString();
        }
        return itemId;
    }

    // 蛐蛐威望：品级 × 10，死去的蛐蛐为 0
    public int GetQuquPrestige(int itemId)
    {
        // A dead cricket (no durability) gives 0. A grade 6 cricket gives 60.
        if (int.Parse(this.GetItemDate(itemId, 901)) <= 0)
        {
            return 0;
        }
        return int.Parse(this.GetItemDate(itemId, 8)) * 10;
    }

    public Sprite GetCricketImage(int itemId)
    {
        int colorId = int.Parse(this.GetItemDate(itemId, 2002));
        int image = int.Parse(this.cricketDate[colorId][96]);
        // Sprite group 36 is indexed by the colour row's column 96.
        return GetSprites.instance.cricketImage[36][image];
    }

    // 功法与技艺
    // 装备的功法 {0: 心法[4], 1 催破[9], 2 轻灵[9], 3 护体[9], 4 奇窍[9]}
    public Dictionary<int, int[]> GetActorEquipGongFa(int actorId)
    {
        // Creates an empty set on first request, so callers always get one.
        if (!this.actorEquipGongFas.ContainsKey(actorId))
        {
            this.actorEquipGongFas.Add(actorId, NewEquipGongFa());
        }
        return this.actorEquipGongFas[actorId];
    }

    // 为人物(非主角，setMian 时也为主角)自动装备所学的最好功法：心法定各类功法的格数(功法第921~924列)，修习%解锁格子
    public void SetActorEquipGongFa(int actorId, bool setMian, bool b)
    {
        // The main actor's hand-picked equipment is kept unless setMian.
        if (actorId == this.MianActorID() && !setMian)
        {
            return;
        }
        Dictionary<int, int[]> equip = NewEquipGongFa();
        List<int> gongFas = new List<int>();
        if (this.actorGongFas.ContainsKey(actorId))
        {
            gongFas.AddRange(this.actorGongFas[actorId].Keys);
        }
        // Sorted by GongFaEquipScore, high first, so grade counts before learned percentage.
        gongFas.Sort((x, y) => this.GongFaEquipScore(actorId, y).CompareTo(this.GongFaEquipScore(actorId, x)));
        // The best gongfa of type 0 (column 6) becomes the heart method. Find gives 0 when there
        // is none.
        int qiGongFaId = gongFas.Find(id => int.Parse(this.gongFaDate[id][6]) == 0);
        equip[0][0] = qiGongFaId;
        int qiLevel = (qiGongFaId > 0) ? this.GetGongFaLevel(actorId, qiGongFaId)[0] : 0;
        List<int> used = new List<int> { qiGongFaId };
        for (int i = 1; i < 4; i++)
        {
            // Extra heart-method slots 1, 2 and 3 open at 80%, 90% and 100%.
            if (qiLevel >= 70 + i * 10)
            {
                int other = gongFas.Find(id => !used.Contains(id) && int.Parse(this.gongFaDate[id][6]) == 0);
                if (other > 0)
                {
                    equip[0][i] = other;
                    used.Add(other);
                }
            }
        }
        for (int typ = 1; typ <= 4; typ++)
        {
            // Heart-method columns 921–924 give the slot count for each type, capped at the 9
            // array slots.
            int slots = Mathf.Min(int.Parse(this.gongFaDate[qiGongFaId][920 + typ]), 9);
            int open = 0;
            // Each open slot needs another 10%, starting at 20%. At 45%, slots open at 20, 30 and
            // 40, so three.
            while (open < slots && qiLevel >= (open + 2) * 10)
            {
                open++;
            }
            int index = 0;
            for (int i = 0; i < gongFas.Count && index < open; i++)
            {
                int gongFaId = gongFas[i];
                // A gongfa takes column 7 slots, at least one.
                int size = Mathf.Max(int.Parse(this.gongFaDate[gongFaId][7]), 1);
                // Slots fill greedily in score order. One that does not fit is passed over, and a
                // smaller one later may still fit.
                if (int.Parse(this.gongFaDate[gongFaId][6]) == typ && index + size <= open)
                {
                    equip[typ][index] = gongFaId;
                    index += size;
                }
            }
        }
        // Replaces the dictionary object, so references to the earlier set stop reflecting it.
        this.actorEquipGongFas[actorId] = equip;
    }

    // 读出主角的第 index 套功法装备
    public void GetMianActorEquipGongFa(int index)
    {
        int actorId = this.MianActorID();
        Dictionary<int, int[]> equip = this.GetActorEquipGongFa(actorId);
        // An unsaved index saves the current equipment under it instead of loading.
        if (!this.mianActorEquipGongFas.ContainsKey(index))
        {
            this.mianActorEquipGongFas[index] = CopyEquip(equip, this.gongFaUniversa);
            return;
        }
        Dictionary<int, int[]> saved = this.mianActorEquipGongFas[index];
        for (int typ = 0; typ < 5; typ++)
        {
            // Saved sets are copied into the existing arrays, so references to the current
            // equipment stay valid.
            Array.Copy(saved[typ], equip[typ], Mathf.Min(saved[typ].Length, equip[typ].Length));
        }
        Array.Copy(saved[5], this.gongFaUniversa, Mathf.Min(saved[5].Length, this.gongFaUniversa.Length));
    }

    // 存下主角当前的功法装备为第 mianActorEquipGongFaIndex 套
    public void SetMianActorEquipGongFa()
    {
        // Clones the arrays, so later changes to the current equipment do not alter the saved set.
        this.mianActorEquipGongFas[this.mianActorEquipGongFaIndex] = CopyEquip(this.GetActorEquipGongFa(this.MianActorID()), this.gongFaUniversa);
    }

    // 从主角当前与各套装备中卸下该功法(卸下心法时一并清空)
    public void RemoveMainActorEquipGongFa(int gongFaId)
    {
        // Covers every saved set plus the current one.
        List<Dictionary<int, int[]>> equips = new List<Dictionary<int, int[]>>(this.mianActorEquipGongFas.Values);
        equips.Add(this.GetActorEquipGongFa(this.MianActorID()));
        for (int e = 0; e < equips.Count; e++)
        {
            Dictionary<int, int[]> equip = equips[e];
            // Removing the heart method clears the whole set. Saved sets clear their entry 5, and
            // the current set clears gongFaUniversa.
            if (equip[0][0] == gongFaId)
            {
                for (int typ = 0; typ < 5; typ++)
                {
                    Array.Clear(equip[typ], 0, equip[typ].Length);
                }
                if (equip.ContainsKey(5))
                {
                    Array.Clear(equip[5], 0, equip[5].Length);
                }
                else
                {
                    Array.Clear(this.gongFaUniversa, 0, this.gongFaUniversa.Length);
                }
                continue;
            }
            for (int typ = 0; typ < 5; typ++)
            {
                for (int i = 0; i < equip[typ].Length; i++)
                {
                    // Otherwise only this gongfa's slots become 0, and others keep their places.
                    if (equip[typ][i] == gongFaId)
                    {
                        equip[typ][i] = 0;
                    }
                }
            }
        }
    }

    // 功法：actorGongFas[人物][功法] = {修习%, 读过的篇数, 逆练篇数}；未学时学会
    public void ChangeActorGongFa(int actorId, int gongFaId, int level, int fLevel = 0, int fTyp = 0, bool readOut = false)
    {
        if (!this.actorGongFas.ContainsKey(actorId))
        {
            this.actorGongFas.Add(actorId, new Dictionary<int, int[]>());
        }
        // An unknown gongfa is learned at 0% before the change applies.
        if (!this.actorGongFas[actorId].ContainsKey(gongFaId))
        {
            this.actorGongFas[actorId].Add(gongFaId, new int[3]);
        }
        int[] gongFa = this.actorGongFas[actorId][gongFaId];
        int newLevel = gongFa[0] + level;
        if (readOut && level > 0)
        {
            // 修习所得止于下一道瓶颈(品阶 1-3、4-5、6-7、8-9 各档的分段)，须突破方能越过
            int grade = int.Parse(this.gongFaDate[gongFaId][2]);
            // (grade-2)/2 truncates toward zero, so grades 1–3 use list 0, 4–5 list 1, 6–7 list 2
            // and 8–9 list 3.
            foreach (int part in this.GongFaPowerPart[Mathf.Clamp((grade - 2) / 2, 0, this.GongFaPowerPart.Length - 1)])
            {
                // The first mark at or above the current level caps the gain. A level sitting on a
                // mark cannot pass it this way. With marks 30, 60, 100, 40% plus 30 ends at 60.
                if (part >= gongFa[0])
                {
                    newLevel = Mathf.Min(newLevel, part);
                    break;
                }
            }
        }
        // Level stays 0..100. Read and reversed page counts stay 0..10.
        gongFa[0] = Mathf.Clamp(newLevel, 0, 100);
        gongFa[1] = Mathf.Clamp(gongFa[1] + fLevel, 0, 10);
        gongFa[2] = Mathf.Clamp(gongFa[2] + fTyp, 0, 10);
    }

    // 技艺：actorSkills[技艺] = {修习%, 读过的篇数}
    public void ChangeMianSkill(int skillId, int level, int fLevel = 0, bool isOut = false)
    {
        // Skills belong only to the main actor, with no actor id.
        if (!this.actorSkills.ContainsKey(skillId))
        {
            this.actorSkills.Add(skillId, new int[2]);
        }
        int[] skill = this.actorSkills[skillId];
        skill[0] = Mathf.Clamp(skill[0] + level, 0, 100);
        skill[1] = Mathf.Clamp(skill[1] + fLevel, 0, 10);
    }

    // {修习%, 逆练篇数}
    public int[] GetGongFaLevel(int actorId, int gongFaId)
    {
        if (this.actorGongFas.ContainsKey(actorId) && this.actorGongFas[actorId].ContainsKey(gongFaId))
        {
            int[] gongFa = this.actorGongFas[actorId][gongFaId];
            // Returns a new array, so changing it does not touch the record. Unknown gongfa give
            // {0, 0}.
            return new int[] { Mathf.Clamp(gongFa[0], 0, 100), gongFa[2] };
        }
        return new int[2];
    }

    // 读过的篇数：记下的篇数，主角另加功法书读完的页(gongFaBookPages 为1或<=-100)，最多 10
    public int GetGongFaFLevel(int actorId, int gongFaId, bool a = false)
    {
        if (!this.actorGongFas.ContainsKey(actorId) || !this.actorGongFas[actorId].ContainsKey(gongFaId))
        {
            return 0;
        }
        int fLevel = this.actorGongFas[actorId][gongFaId][1];
        // Only the main actor adds pages read from gongFaBookPages.
        if (actorId == this.MianActorID())
        {
            fLevel += ReadPages(this.gongFaBookPages, gongFaId);
        }
        return Mathf.Clamp(fLevel, 0, 10);
    }

    // 0 正练、1 逆练、2 冲解(正逆篇数相当)
    public int GetGongFaFTyp(int actorId, int gongFaId)
    {
        int fLevel = this.GetGongFaFLevel(actorId, gongFaId, false);
        // Reversed pages are capped at pages read. 6 read with 2 reversed gives 0; 3 and 3 gives
        // 2.
        int inverse = Mathf.Min(this.GetGongFaLevel(actorId, gongFaId)[1], fLevel);
        int normal = fLevel - inverse;
        if (normal > inverse)
        {
            return 0;
        }
        return (inverse > normal) ? 1 : 2;
    }

    // 功法的基础威力%：50 + 读过的篇数 × 5
    public int GetGongFaBasePower(int actorId, int gongFaId)
    {
        // Ten pages give 100.
        return 50 + this.GetGongFaFLevel(actorId, gongFaId, false) * 5;
    }

    // 功法的基础分：品级(功法第2列) × 修习% / 10
    public int GetGongFaBaseScore(int actorId, int gongFaId)
    {
        // Grade 7 at 60% gives 42.
        return int.Parse(this.gongFaDate[gongFaId][2]) * this.GetGongFaLevel(actorId, gongFaId)[0] / 10;
    }

    // 施展所需内力%(功法第15列)，每读一篇少 5%
    public int GetGongFaUseNeed(int actorId, int gongFaId)
    {
        int need = int.Parse(this.gongFaDate[gongFaId][15]);
        // Each page cuts 1/20 of the need. Need 40 with 10 pages becomes 20.
        need -= need * this.GetGongFaFLevel(actorId, gongFaId, false) / 20;
        return Mathf.Clamp(need, 0, 100);
    }

    // 功法发挥%：人物该类资质(601+功法第1列，或给定的 value>=0)对需求(功法第5列)之比，25~100
    public int GetGongFaUsePower(int actorId, int gongFaId, int value)
    {
        int need = int.Parse(this.gongFaDate[gongFaId][5]);
        // A need of 0 or less means full power.
        if (need <= 0)
        {
            return 100;
        }
        int have = (value >= 0) ? value : this.GetActorValue(actorId, 601 + int.Parse(this.gongFaDate[gongFaId][1]), true);
        // Have 100 with need 80 gives 100 after the clamp.
        return Mathf.Clamp(have * 100 / need, 25, 100);
    }

    // 功法特效表(GongFaFPower_Date)的 "类型&值"
    public int[] GetGongFaFPowerDateArr(int gongFaFPowerId, int key)
    {
        int[] result = new int[2];
        if (this.gongFaFPowerDate.ContainsKey(gongFaFPowerId))
        {
            string[] values = this.gongFaFPowerDate[gongFaFPowerId][key].Split('&');
            // Reads up to two '&' parts. Missing parts stay 0, and unknown ids give {0, 0}.
            for (int i = 0; i < values.Length && i < result.Length; i++)
            {
                result[i] = int.Parse(values[i]);
            }
        }
        return result;
    }

    // 四项真气(人物 902~905)
    public int GetMaxGongFaSp(int actorId, int index, bool abate)
    {
        // Negative values read as 0.
        return Mathf.Max(int.Parse(this.GetActorDate(actorId, 902 + index, abate)), 0);
    }

    public int GetSkillLevel(int skillId)
    {
        return this.actorSkills.ContainsKey(skillId) ? Mathf.Clamp(this.actorSkills[skillId][0], 0, 100) : 0;
    }

    public int GetSkillFLevel(int skillId)
    {
        if (!this.actorSkills.ContainsKey(skillId))
        {
            return 0;
        }
        // Stored pages plus pages read from skill books, capped at 10.
        return Mathf.Clamp(this.actorSkills[skillId][1] + ReadPages(this.skillBookPages, skillId), 0, 10);
    }

    // 某类功法(功法第1列)的造诣：所学各功法 品级 × (修习% + 篇数×10) / 100 之和；getNumber 时为所学数目
    public int GetFamilyGongFaLevel(int actorId, int typ, bool getNumber = false)
    {
        int level = 0;
        int number = 0;
        if (this.actorGongFas.ContainsKey(actorId))
        {
            foreach (int gongFaId in this.actorGongFas[actorId].Keys)
            {
                if (int.Parse(this.gongFaDate[gongFaId][1]) == typ)
                {
                    number++;
                    // Grade 6 at 50% with 5 pages adds 6·(50+50)/100 = 6.
                    level += int.Parse(this.gongFaDate[gongFaId][2]) * (this.GetGongFaLevel(actorId, gongFaId)[0] + this.GetGongFaFLevel(actorId, gongFaId, false) * 10) / 100;
                }
            }
        }
        return getNumber ? number : level;
    }

    // 某类技艺(技艺第3列)的造诣，同上
    public int GetFamilySkillLevel(int typ, bool getNumber)
    {
        int level = 0;
        int number = 0;
        foreach (int skillId in this.actorSkills.Keys)
        {
            if (int.Parse(this.skillDate[skillId][3]) == typ)
            {
                number++;
                level += int.Parse(this.skillDate[skillId][2]) * (this.GetSkillLevel(skillId) + this.GetSkillFLevel(skillId) * 10) / 100;
            }
        }
        return getNumber ? number : level;
    }

    // 战斗中读功法书一页的进度：power / 书的品级
    public int GetGongFaBookAddValue(int bookId, int gongFaId, int power, int pageIndex)
    {
        // Power 90 with a grade 3 book gives 30. Grade is floored at 1 and the result at 0.
        return Mathf.Max(power / Mathf.Max(int.Parse(this.GetItemDate(bookId, 8)), 1), 0);
    }

    // 较艺中读技艺书一页的进度：value / 书的品级
    public int GetSkillBookAddValue(int bookId, int value)
    {
        return Mathf.Max(value / Mathf.Max(int.Parse(this.GetItemDate(bookId, 8)), 1), 0);
    }

    // 书的各页(物品第33列 "1|0|…"，1 为真页)
    public int[] GetBookPage(int bookId)
    {
        // Always ten pages. Pages missing from the text stay 0.
        int[] pages = new int[10];
        string[] values = this.GetItemDate(bookId, 33).Split('|');
        for (int i = 0; i < values.Length && i < pages.Length; i++)
        {
            pages[i] = int.Parse(values[i]);
        }
        return pages;
    }

    // 人物(书铺)的书：needFavor 只要好感达到书所需(物品第101列)的，needGongFa 只要主角已学会其功法的
    public List<int> GetActorBook(int actorId, bool needFavor, bool needGongFa)
    {
        List<int> result = new List<int>();
        if (!this.actorBookDate.ContainsKey(actorId))
        {
            return result;
        }
        int mianActorId = this.MianActorID();
        // Favor includes the fame bonus.
        int favor = this.GetActorFavor(false, mianActorId, actorId, false, true);
        foreach (int bookId in this.actorBookDate[actorId])
        {
            if (needFavor && int.Parse(this.GetItemDate(bookId, 101)) > favor)
            {
                continue;
            }
            if (needGongFa)
            {
                int gongFaId = int.Parse(this.GetItemDate(bookId, 32));
                // Books with column 31 equal to 17 check the main actor's gongfa. Others check the
                // skill table. Both use the id in column 32.
                bool known = (int.Parse(this.GetItemDate(bookId, 31)) == 17) ? (this.actorGongFas.ContainsKey(mianActorId) && this.actorGongFas[mianActorId].ContainsKey(gongFaId)) : this.actorSkills.ContainsKey(gongFaId);
                if (!known)
                {
                    continue;
                }
            }
            result.Add(bookId);
        }
        return result;
    }

    // 人物得到一本书；maxSize>0 时只留最新的 maxSize 本
    public void SetActorBook(int actorId, int bookId, int maxSize)
    {
        if (!this.actorBookDate.ContainsKey(actorId))
        {
            this.actorBookDate.Add(actorId, new List<int>());
        }
        List<int> books = this.actorBookDate[actorId];
        if (!books.Contains(bookId))
        {
            books.Add(bookId);
        }
        // The oldest books go first. Made books pushed out are queued for deletion.
        while (maxSize > 0 && books.Count > maxSize)
        {
            if (books[0] >= ConstValue.baseItemId)
            {
                this.lateDeleteItems.Add(books[0]);
            }
            books.RemoveAt(0);
        }
    }

    // 人物学会研习格(actorStudyDate[人物][index] = {类型 2 技艺/3 功法, 编号, 修习值})中的内容
    public void SetActorStudy(int actorId, int index)
    {
        if (!this.actorStudyDate.ContainsKey(actorId) || index < 0 || index >= this.actorStudyDate[actorId].Count)
        {
            return;
        }
        int[] study = this.actorStudyDate[actorId][index];
        // An id of 0 or less means the slot is empty.
        if (study[1] <= 0)
        {
            return;
        }
        if (study[0] == 3)
        {
            // Gongfa study uses readOut, so gains stop at the next bottleneck.
            this.ChangeActorGongFa(actorId, study[1], study[2], 0, 0, true);
        }
        else if (study[0] == 2 && actorId == this.MianActorID())
        {
            this.ChangeMianSkill(study[1], study[2], 0, true);
        }
    }

    // 伤势与战斗
    // 伤势 actorInjuryDate[人物][伤] = 程度；setValue 时设为 value
    public void AddInjury(int actorId, int injuryId, int value, bool setValue)
    {
        if (!this.actorInjuryDate.ContainsKey(actorId))
        {
            this.actorInjuryDate.Add(actorId, new Dictionary<int, int>());
        }
        Dictionary<int, int> injurys = this.actorInjuryDate[actorId];
        int newValue = setValue ? value : ((injurys.ContainsKey(injuryId) ? injurys[injuryId] : 0) + value);
        // Values of 0 or less remove the injury.
        if (newValue > 0)
        {
            injurys[injuryId] = newValue;
        }
        else
        {
            injurys.Remove(injuryId);
        }
    }

    // 治疗：value 为负数
    public void RemoveInjury(int actorId, int injuryId, int value)
    {
        // Only existing injuries are changed, so healing never creates one.
        if (this.actorInjuryDate.ContainsKey(actorId) && this.actorInjuryDate[actorId].ContainsKey(injuryId))
        {
            this.AddInjury(actorId, injuryId, value, false);
        }
    }

    // 随机受伤：typ 0 外伤/10 内伤，addPower 为程度%
    public void MakeRandInjury(int actorId, int typ, int addPower)
    {
        List<int> bodyParts = new List<int>();
        for (int i = 0; i < 9; i++)
        {
            // Parts 0–2 and 7–8 are always allowed. Parts 3–6 count only when actor key 31+i is 1.
            if (i < 3 || i > 6 || int.Parse(this.GetActorDate(actorId, 31 + i, false)) == 1)
            {
                bodyParts.Add(i);
            }
        }
        int bodyPart = bodyParts[UnityEngine.Random.Range(0, bodyParts.Count)];
        // The column is typ+3 10% of the time, typ+2 about 18% (90%×20%), otherwise typ+1.
        int injuryLevel = (UnityEngine.Random.Range(0, 100) < 10) ? (typ + 3) : ((UnityEngine.Random.Range(0, 100) < 20) ? (typ + 2) : (typ + 1));
        string[] injuryIds = this.bodyInjuryDate[bodyPart][injuryLevel].Split('|');
        int injuryId = int.Parse(injuryIds[UnityEngine.Random.Range(0, injuryIds.Length)]);
        // Durations are 120..480 at 10%, 60..240 at about 22.5%, otherwise 30..120.
        int time = (UnityEngine.Random.Range(0, 100) < 10) ? UnityEngine.Random.Range(120, 481) : ((UnityEngine.Random.Range(0, 100) < 25) ? UnityEngine.Random.Range(60, 241) : UnityEngine.Random.Range(30, 121));
        // Scaled by addPower: 200 at 50% gives 100.
        this.AddInjury(actorId, injuryId, time * addPower / 100, false);
    }

    // 伤重程度%：外伤与内伤中占上限较多者
    public int SevereInjuryLevel(int actorId)
    {
        // Needs ActorMenu.instance. Each side is a percentage of its maximum, with the maximum
        // floored at 1.
        int hp = ActorMenu.instance.Hp(actorId, true) * 100 / Mathf.Max(ActorMenu.instance.MaxHp(actorId), 1);
        int sp = ActorMenu.instance.Sp(actorId, true) * 100 / Mathf.Max(ActorMenu.instance.MaxSp(actorId), 1);
        return Mathf.Max(hp, sp);
    }

    // 撤回一方在战斗中的变化(伤势回到战前，毒与内息变化清零)：actorSide 己方，enemySide 敌方
    public void BattleInverseChange(bool actorSide, bool enemySide)
    {
        List<int> actorIds = new List<int>();
        if (actorSide)
        {
            actorIds.AddRange(this.actorBattlerIdDate);
        }
        if (enemySide)
        {
            actorIds.AddRange(this.enemyBattlerIdDate);
        }
        for (int i = 0; i < actorIds.Count; i++)
        {
            int actorId = actorIds[i];
            // Only actors already tracked get their snapshot rebuilt from current injuries as
            // {value, 0}.
            if (this.battleActorsInjurys.ContainsKey(actorId))
            {
                Dictionary<int, int[]> injurys = new Dictionary<int, int[]>();
                if (this.actorInjuryDate.ContainsKey(actorId))
                {
                    foreach (KeyValuePair<int, int> injury in this.actorInjuryDate[actorId])
                    {
                        injurys.Add(injury.Key, new int[] { injury.Value, 0 });
                    }
                }
                this.battleActorsInjurys[actorId] = injurys;
            }
            if (this.battleActorsPoisons.ContainsKey(actorId))
            {
                this.battleActorsPoisons[actorId] = new int[6];
            }
            if (this.battleActorsMianQi.ContainsKey(actorId))
            {
                this.battleActorsMianQi[actorId] = 0;
            }
        }
    }

    // 战斗结束/开始前清空战斗数据，删除战斗临时人物
    public void ResetBattleDate()
    {
        List<int> tempActors = new List<int>();
        // Ids are collected first because DeleteActor changes actorsDate during iteration.
        foreach (int actorId in this.actorsDate.Keys)
        {
            if (actorId < 0)
            {
                tempActors.Add(actorId);
            }
        }
        for (int i = 0; i < tempActors.Count; i++)
        {
            this.DeleteActor(tempActors[i]);
        }
        // All battle state and enemy favor reset together.
        this.battleStart = false;
        this.inToBattle = false;
        this.actorBattlerIdDate.Clear();
        this.enemyBattlerIdDate.Clear();
        this.battleActorsInjurys.Clear();
        this.battleActorsPoisons.Clear();
        this.battleActorsMianQi.Clear();
        this.battlerStates.Clear();
        this.enemyFavor.Clear();
    }

    // 以下为本部分的辅助
    private static readonly int[] abilityKeys = new int[]
    {
        61, 62, 63, 64, 65, 66,
        501, 502, 503, 504, 505, 506, 507, 508, 509, 510, 511, 512, 513, 514, 515, 516,
        601, 602, 603, 604, 605, 606, 607, 608, 609, 610, 611, 612, 613, 614,
        902, 903, 904, 905,
        2001, 2002, 2003, 2004, 2005, 2006, 2007
    };

    // 脸部各项(995 的第1~7项)在 ActorFace_Date 中的部件
    private static readonly int[] faceImageParts = new int[] { 2, 3, 4, 6, 7, 8, 9 };

    // 预设人物的值，没有为 null
    private string PresetActorDate(int presetId, int key)
    {
        // Gives null for a missing preset or key. Callers test for null to tell absent from "0".
        if (this.presetActorDate.TryGetValue(presetId, out Dictionary<int, string> preset) && preset.TryGetValue(key, out string value))
        {
            return value;
        }
        return null;
    }

    private string GetActorBaseDate(int actorId, int key)
    {
        int presetId = actorId;
        // Ids without a record are treated as preset ids.
        if (this.actorsDate.TryGetValue(actorId, out Dictionary<int, string> actor))
        {
            if (actor.TryGetValue(key, out string value))
            {
                return value;
            }
            // A record without the key reads its preset through 997.
            presetId = int.Parse(actor[997]);
        }
        string presetValue = this.PresetActorDate(presetId, key);
        if (presetValue != null)
        {
            return presetValue;
        }
        // When no preset value exists, 997 falls back to the id itself, and 993 and 994 are
        // computed.
        switch (key)
        {
            case 997:
                return presetId.ToString();
            case 993:
                return this.ActorBattleValue(actorId).ToString();
            case 994:
                return this.ActorInnerValue(actorId).ToString();
        }
        return "0";
    }

    // 推算的战力(993)：装备功法 品级×修习%、四项真气×40、六项属性×10
    private int ActorBattleValue(int actorId)
    {
        int value = 0;
        if (this.actorEquipGongFas.ContainsKey(actorId))
        {
            foreach (int[] slots in this.actorEquipGongFas[actorId].Values)
            {
                foreach (int gongFaId in slots)
                {
                    if (gongFaId > 0)
                    {
                        // Each equipped gongfa adds grade times level: grade 5 at 80% adds 400.
                        value += int.Parse(this.gongFaDate[gongFaId][2]) * this.GetGongFaLevel(actorId, gongFaId)[0];
                    }
                }
            }
        }
        for (int i = 0; i < 4; i++)
        {
            // Qi maxima (with bonuses) count ×40, and base attributes ×10.
            value += this.GetMaxGongFaSp(actorId, i, true) * 40;
        }
        for (int i = 0; i < 6; i++)
        {
            value += this.BaseAttr(actorId, i, 0) * 10;
        }
        return value;
    }

    // 推算的内伤倾向%(994)：所装催破功法的内伤比例(功法第8列)平均 + 人物 1105
    private int ActorInnerValue(int actorId)
    {
        int sum = 0;
        int count = 0;
        if (this.actorEquipGongFas.ContainsKey(actorId))
        {
            // Averages column 8 over equipped attack gongfa (set 1). None counts as 0.
            foreach (int gongFaId in this.actorEquipGongFas[actorId][1])
            {
                if (gongFaId > 0)
                {
                    sum += int.Parse(this.gongFaDate[gongFaId][8]);
                    count++;
                }
            }
        }
        // The average plus actor key 1105 is clamped to 0..100.
        return Mathf.Clamp(((count > 0) ? (sum / count) : 0) + int.Parse(this.GetActorDate(actorId, 1105, true)), 0, 100);
    }

    // 装备(301~312)的某项值之和
    private int EquipValue(int actorId, int itemKey)
    {
        int value = 0;
        for (int slot = 301; slot <= 312; slot++)
        {
            // Base reads avoid the bonus code, as in GetActorDate.
            int equipId = int.Parse(this.GetActorBaseDate(actorId, slot));
            if (equipId != 0)
            {
                value += int.Parse(this.GetItemDate(equipId, itemKey));
            }
        }
        return value;
    }

    // 敌人：非独特人物(8 不为1)或相枢/外道门派(17、18)
    private bool IsEnemyActor(int actorId)
    {
        // Gang values of 17 and up count as enemies even when unique.
        return int.Parse(this.GetActorDate(actorId, 8, false)) != 1 || int.Parse(this.GetActorDate(actorId, 19, false)) >= 17;
    }

    // 离开同道、队伍与工作
    private void LeaveFamily(int actorId)
    {
        this.actorFamilyDate.Remove(actorId);
        for (int i = 0; i < this.acotrTeamDate.Count; i++)
        {
            if (this.acotrTeamDate[i] == actorId)
            {
                this.acotrTeamDate[i] = -1;
            }
        }
        // Ends a work assignment through HomeSystem, if one exists.
        int[] working = this.ActorIsWorking(actorId);
        if (working != null && HomeSystem.instance != null)
        {
            HomeSystem.instance.RemoveWorkingActor(working[0], working[1], working[2], false);
        }
    }

    private void AddLifeMassage(int actorId, int[] massage)
    {
        if (!this.actorLifeMassage.ContainsKey(actorId))
        {
            this.actorLifeMassage.Add(actorId, new List<int[]>());
        }
        this.actorLifeMassage[actorId].Add(massage);
    }

    private void AddLifeActor(int actorId, int lifeTyp, int toActorId)
    {
        // Self-relations are ignored, and repeats are added once.
        if (actorId == toActorId)
        {
            return;
        }
        if (!this.actorLife.ContainsKey(actorId))
        {
            this.actorLife.Add(actorId, new Dictionary<int, List<int>>());
        }
        if (!this.actorLife[actorId].ContainsKey(lifeTyp))
        {
            this.actorLife[actorId].Add(lifeTyp, new List<int>());
        }
        if (!this.actorLife[actorId][lifeTyp].Contains(toActorId))
        {
            this.actorLife[actorId][lifeTyp].Add(toActorId);
        }
    }

    private void RemoveLifeActor(int actorId, int lifeTyp, int toActorId)
    {
        if (this.actorLife.ContainsKey(actorId) && this.actorLife[actorId].ContainsKey(lifeTyp))
        {
            this.actorLife[actorId][lifeTyp].Remove(toActorId);
            // Empty lists are removed so HaveLifeDate stays accurate.
            if (this.actorLife[actorId][lifeTyp].Count <= 0)
            {
                this.actorLife[actorId].Remove(lifeTyp);
            }
        }
    }

    // 关系的对方一侧：互相的关系同类，生父母/养父母(303/304)对子女(310)，师父(305)对弟子(311)；312 与仇怨(401/402)为单方
    private static int SocialBackTyp(int socialTyp)
    {
        switch (socialTyp)
        {
            case 303:
            case 304:
                return 310;
            case 305:
                return 311;
            case 311:
                return 305;
            case 310:
                return 303;
            case 312:
            case 401:
            case 402:
                return 0;
        }
        // Unlisted types such as 306 map to themselves, so both sides share them.
        return socialTyp;
    }

    private void SetActorFeature(int actorId, List<int> features)
    {
        if (!this.actorsDate.ContainsKey(actorId))
        {
            return;
        }
        // Written as "a|b". The cache is dropped so the next read parses again.
        this.actorsDate[actorId][101] = string.Join("|", features.ConvertAll(id => id.ToString()).ToArray());
        this.actorsFeatureCache.Remove(actorId);
    }

    private List<int[]> GetFameList(int actorId)
    {
        List<int[]> fames = new List<int[]>();
        foreach (string entry in this.GetActorDate(actorId, 30, false).Split('|'))
        {
            string[] values = entry.Split('&');
            // "3&2&10|5&1&0" gives two entries. Short entries and id 0 are skipped, so "0" gives
            // none.
            if (values.Length >= 3 && int.Parse(values[0]) != 0)
            {
                fames.Add(new int[] { int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]) });
            }
        }
        return fames;
    }

    private void SetFameList(int actorId, List<int[]> fames)
    {
        List<string> entries = new List<string>();
        foreach (int[] entry in fames)
        {
            entries.Add(entry[0] + "&" + entry[1] + "&" + entry[2]);
        }
        // Needs the actor record to exist.
        this.actorsDate[actorId][30] = string.Join("|", entries.ToArray());
    }

    // 倾向：负数 20~35，0 为 35~50，正数 50~65(同新游戏的主角属性)
    private static void SetTendency(Dictionary<int, string> date, int firstKey, int size, string[] tendency)
    {
        if (tendency == null)
        {
            return;
        }
        for (int i = 0; i < size && i < tendency.Length; i++)
        {
            int code = int.Parse(tendency[i]);
            // Range excludes its top: 0 gives 35..50, negative 20..35, positive 50..65.
            int value = (code == 0) ? UnityEngine.Random.Range(35, 51) : ((code < 0) ? UnityEngine.Random.Range(20, 36) : UnityEngine.Random.Range(50, 66));
            date[firstKey + i] = value.ToString();
        }
    }

    private static int RandValue(int value, int randPower)
    {
        if (randPower <= 0 || value == 0)
        {
            return value;
        }
        // 100 with randPower 20 gives 80..120. 0 or no power returns the value unchanged.
        return value + value * UnityEngine.Random.Range(-randPower, randPower + 1) / 100;
    }

    // 随机容貌(995)与颜色(996)，同新游戏的随机脸；返回容貌魅力
    private int MakeRandFace(Dictionary<int, string> date, int gender)
    {
        int genderId = Mathf.Clamp(gender - 1, 0, 1);
        Dictionary<int, List<Sprite[]>> bodys = GetSprites.instance.actorFace[genderId];
        int bodyTyp = UnityEngine.Random.Range(0, bodys.Count);
        int[] face = new int[8];
        face[0] = bodyTyp;
        for (int i = 1; i < face.Length; i++)
        {
            // Slot 6 (part 8) uses table 0 for both genders.
            int faceGender = (i == 6) ? 0 : genderId;
            // Each part is a random sprite index within the chosen body type.
            face[i] = UnityEngine.Random.Range(0, GetSprites.instance.actorFace[faceGender][bodyTyp][faceImageParts[i - 1]].Length);
        }
        int[] colors = new int[8];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = UnityEngine.Random.Range(0, this.faceColor[i].Length);
        }
        date[995] = string.Join("|", Array.ConvertAll(face, v => v.ToString()));
        date[996] = string.Join("|", Array.ConvertAll(colors, v => v.ToString()));
        // Charm comes from the generated face.
        return this.GetFaceCharm(gender, face);
    }

    private static Dictionary<int, int[]> NewEquipGongFa()
    {
        // Four heart-method slots and nine for each of the four other types.
        return new Dictionary<int, int[]>
        {
            { 0, new int[4] },
            { 1, new int[9] },
            { 2, new int[9] },
            { 3, new int[9] },
            { 4, new int[9] }
        };
    }

    private static Dictionary<int, int[]> CopyEquip(Dictionary<int, int[]> equip, int[] universa)
    {
        Dictionary<int, int[]> copy = new Dictionary<int, int[]>();
        for (int typ = 0; typ < 5; typ++)
        {
            copy[typ] = (int[])equip[typ].Clone();
        }
        // The universa array is stored as entry 5 of the copy.
        copy[5] = (int[])universa.Clone();
        return copy;
    }

    private int GongFaEquipScore(int actorId, int gongFaId)
    {
        // Grade outweighs level: grade 5 at 0% (500) beats grade 4 at 100% (500 vs 500 ties, and
        // grade 5 at 1% wins).
        return int.Parse(this.gongFaDate[gongFaId][2]) * 100 + this.GetGongFaLevel(actorId, gongFaId)[0];
    }

    // 读完的书页(1 或 <=-100)
    private static int ReadPages(Dictionary<int, int[]> bookPages, int id)
    {
        int count = 0;
        if (bookPages.ContainsKey(id))
        {
            foreach (int page in bookPages[id])
            {
                // Both 1 and values of -100 or less count as read.
                if (page == 1 || page <= -100)
                {
                    count++;
                }
            }
        }
        return count;
    }

    // 得到物品，返回得到的编号
    private int AddItem(int actorId, int itemId, int number, bool newItem, int hpRate)
    {
        if (!this.actorItemsDate.ContainsKey(actorId))
        {
            this.actorItemsDate.Add(actorId, new Dictionary<int, int>());
        }
        Dictionary<int, int> items = this.actorItemsDate[actorId];
        // Unique presets (column 6 is 0) with newItem become separate made items, one each, and
        // the last id is returned.
        if (newItem && !this.itemsDate.ContainsKey(itemId) && int.Parse(this.GetItemDate(itemId, 6)) == 0)
        {
            int newItemId = itemId;
            for (int i = 0; i < number; i++)
            {
                newItemId = this.MakeNewItem(itemId, 0, 0, 50, hpRate);
                items[newItemId] = 1;
            }
            return newItemId;
        }
        // Otherwise the count grows, and the id leaves the deletion queue since it is held again.
        items[itemId] = (items.ContainsKey(itemId) ? items[itemId] : 0) + number;
        this.lateDeleteItems.Remove(itemId);
        return itemId;
    }

    // 蛐蛐名：部位名 + 颜色名
    private string GetCricketName(int itemId)
    {
        Dictionary<int, string> item = this.itemsDate[itemId];
        int colorId = int.Parse(item[2002]);
        int partId = int.Parse(item[2003]);
        string colorName = this.cricketDate[colorId][0];
        string partName = (partId > 0) ? this.cricketDate[partId][0] : "";
        // Without colour or part names, falls back to the item's own name or the preset name.
        if (colorName.Length == 0 && partName.Length == 0)
        {
            return item.ContainsKey(0) ? item[0] : this.GetItemDate(int.Parse(item[999]), 0, true, false);
        }
        // The part name comes first, separated by a space.
        return (partName.Length > 0) ? partName + " " + colorName : colorName;
    }
}
