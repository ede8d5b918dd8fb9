/*
 * Keeps each side's move-cost queue in BattleVaule.instance, shows it as icons, moves battleRange
 * toward each side's needed range, and rebuilds the actor side's state and UI when a battle
 * starts. Each queue entry is an int pair of type and power. AddMoveCost, RemoveMoveCost and
 * ChangeMoveCost change a queue and then call UpdateMoveCostIcon so the icons stay in step with
 * the list. UpdateBattlerMove reads actorNeedRange or enemyNeedRange, which SetNeedRange,
 * SetActorMoveTyp and StopMove write, and spends the first queue entry after each step. GetActor
 * resets the actor fields, seeds the queue and builds per-battler dictionaries before it calls
 * SetActorDate, GetActorGongFa and GetActorWeapon, and later steps read what those calls build.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using DG.Tweening;

public partial class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// With a non-zero moveTyp, every typed entry (type &gt; 0) is first reset to [0,
    /// attackMaxPower]. The first GetMoveGongFaRund(moveTyp) slots are then overwritten with
    /// [moveTyp, attackMaxPower], and entries are appended if the list is shorter. The power
    /// argument is not used in this branch, and no cap is checked. For example, 2 entries and 3
    /// rounds give 2 overwritten slots plus 1 appended. A zero moveTyp appends [0, power] only
    /// while Count is below actorMaxMoveCost, so an add past the cap is dropped without notice.
    /// </summary>
    private void AddMoveCost(bool isActor, int moveTyp, int power = 100)
    {
        if (isActor)
        {
            if (moveTyp != 0)
            {
                for (int i = 0; i < BattleVaule.instance.actorMoveCosts.Count; i++)
                {
                    // This resets typed entries the new move will not overwrite, so leftover slots
                    // beyond the new round count fall back to untyped entries at full power.
                    if (BattleVaule.instance.actorMoveCosts[i][0] > 0)
                    {
                        BattleVaule.instance.actorMoveCosts[i][0] = 0;
                        BattleVaule.instance.actorMoveCosts[i][1] = attackMaxPower;
                    }
                }
                int rounds = BattleVaule.instance.GetMoveGongFaRund(moveTyp);
                int fullPower = attackMaxPower;
                for (int j = 0; j < rounds; j++)
                {
                    if (BattleVaule.instance.actorMoveCosts.Count > j)
                    {
                        BattleVaule.instance.actorMoveCosts[j][0] = moveTyp;
                        BattleVaule.instance.actorMoveCosts[j][1] = fullPower;
                    }
                    else
                    {
                        BattleVaule.instance.actorMoveCosts.Add(new int[]
                        {
                            moveTyp,
                            fullPower
                        });
                    }
                }
            }
            else if (BattleVaule.instance.actorMoveCosts.Count < this.actorMaxMoveCost)
            {
                BattleVaule.instance.actorMoveCosts.Add(new int[]
                {
                    moveTyp,
                    power
                });
            }
            // The 30007 and 40007 checks only show a battle state for this side. They do not
            // change the queue.
            if (this.GetGongFaFEffect(30007, isActor, this.ActorId(isActor, false), 0))
            {
                this.ShowBattleState(30007, isActor);
            }
            if (this.GetGongFaFEffect(40007, isActor, this.ActorId(isActor, false), 0))
            {
                this.ShowBattleState(40007, isActor);
            }
        }
        else
        {
            // This mirrors the actor branch on enemyMoveCosts, and the untyped add is capped by
            // enemyMaxMoveCost instead.
            if (moveTyp != 0)
            {
                for (int k = 0; k < BattleVaule.instance.enemyMoveCosts.Count; k++)
                {
                    if (BattleVaule.instance.enemyMoveCosts[k][0] > 0)
                    {
                        BattleVaule.instance.enemyMoveCosts[k][0] = 0;
                        BattleVaule.instance.enemyMoveCosts[k][1] = attackMaxPower;
                    }
                }
                int rounds = BattleVaule.instance.GetMoveGongFaRund(moveTyp);
                int fullPower = attackMaxPower;
                for (int l = 0; l < rounds; l++)
                {
                    if (BattleVaule.instance.enemyMoveCosts.Count > l)
                    {
                        BattleVaule.instance.enemyMoveCosts[l][0] = moveTyp;
                        BattleVaule.instance.enemyMoveCosts[l][1] = fullPower;
                    }
                    else
                    {
                        BattleVaule.instance.enemyMoveCosts.Add(new int[]
                        {
                            moveTyp,
                            fullPower
                        });
                    }
                }
            }
            else if (BattleVaule.instance.enemyMoveCosts.Count < this.enemyMaxMoveCost)
            {
                BattleVaule.instance.enemyMoveCosts.Add(new int[]
                {
                    moveTyp,
                    power
                });
            }
            if (this.GetGongFaFEffect(30007, isActor, this.ActorId(isActor, false), 0))
            {
                this.ShowBattleState(30007, isActor);
            }
            if (this.GetGongFaFEffect(40007, isActor, this.ActorId(isActor, false), 0))
            {
                this.ShowBattleState(40007, isActor);
            }
        }
        // Icons are refreshed in both branches, including when an untyped add was dropped at the
        // cap.
        this.UpdateMoveCostIcon(isActor);
    }

    /// <summary>
    /// Removes one entry from the side's queue: either the entry at index or, when rand is true,
    /// one picked by UnityEngine.Random.Range (upper bound exclusive). An empty list is left as it
    /// is. When rand is false, index must be below Count. List.Remove compares the int[] entries by
    /// reference, so the chosen array itself is removed.
    /// </summary>
    private void RemoveMoveCost(bool isActor, int index = 0, bool rand = false)
    {
        if (isActor)
        {
            if (BattleVaule.instance.actorMoveCosts.Count > 0)
            {
                if (rand)
                {
                    BattleVaule.instance.actorMoveCosts.Remove(BattleVaule.instance.actorMoveCosts[UnityEngine.Random.Range(0, BattleVaule.instance.actorMoveCosts.Count)]);
                }
                else
                {
                    BattleVaule.instance.actorMoveCosts.Remove(BattleVaule.instance.actorMoveCosts[index]);
                }
            }
        }
        else if (BattleVaule.instance.enemyMoveCosts.Count > 0)
        {
            if (rand)
            {
                BattleVaule.instance.enemyMoveCosts.Remove(BattleVaule.instance.enemyMoveCosts[UnityEngine.Random.Range(0, BattleVaule.instance.enemyMoveCosts.Count)]);
            }
            else
            {
                BattleVaule.instance.enemyMoveCosts.Remove(BattleVaule.instance.enemyMoveCosts[index]);
            }
        }
        // Icons are refreshed even when nothing was removed.
        this.UpdateMoveCostIcon(isActor);
    }

    /// <summary>
    /// Sets the power field of queue entries to value. An index of -1 sets every entry. When rand
    /// is true, index is read as a number of random picks, and a pick can land on the same entry
    /// again, so fewer distinct entries may change. Otherwise only the entry at index is set, and
    /// it must exist.
    /// </summary>
    private void ChangeMoveCost(bool isActor, int index, int value, bool rand = false)
    {
        if (isActor)
        {
            if (BattleVaule.instance.actorMoveCosts.Count <= 0)
            {
                // An empty queue returns before the icon refresh, which is harmless because
                // nothing changed.
                return;
            }
            if (index == -1)
            {
                for (int i = 0; i < BattleVaule.instance.actorMoveCosts.Count; i++)
                {
                    BattleVaule.instance.actorMoveCosts[i][1] = value;
                }
            }
            else if (rand)
            {
                // For example, index 3 with a 2-entry list makes three random writes, and both
                // entries may or may not change.
                for (int j = 0; j < index; j++)
                {
                    BattleVaule.instance.actorMoveCosts[UnityEngine.Random.Range(0, BattleVaule.instance.actorMoveCosts.Count)][1] = value;
                }
            }
            else
            {
                BattleVaule.instance.actorMoveCosts[index][1] = value;
            }
        }
        else
        {
            if (BattleVaule.instance.enemyMoveCosts.Count <= 0)
            {
                return;
            }
            if (index == -1)
            {
                for (int k = 0; k < BattleVaule.instance.enemyMoveCosts.Count; k++)
                {
                    BattleVaule.instance.enemyMoveCosts[k][1] = value;
                }
            }
            else if (rand)
            {
                for (int l = 0; l < index; l++)
                {
                    BattleVaule.instance.enemyMoveCosts[UnityEngine.Random.Range(0, BattleVaule.instance.enemyMoveCosts.Count)][1] = value;
                }
            }
            else
            {
                BattleVaule.instance.enemyMoveCosts[index][1] = value;
            }
        }
        this.UpdateMoveCostIcon(isActor);
    }

    /// <summary>
    /// Shows one icon per queue entry and hides the rest of the icons. Entries past the icon
    /// array's length are not shown. Colour is chosen in order: typed with power above
    /// attackMaxPower is blue, typed with power equal to it is green, power at or above it is
    /// white, and anything else is red. A typed entry below full power therefore falls through to
    /// red.
    /// </summary>
    private void UpdateMoveCostIcon(bool isActor)
    {
        if (isActor)
        {
            for (int i = 0; i < this.actorMoveCostIcon.Length; i++)
            {
                if (i < BattleVaule.instance.actorMoveCosts.Count)
                {
                    this.actorMoveCostIcon[i].gameObject.SetActive(true);
                    // If attackMaxPower were 100: [3, 120] is blue, [3, 100] is green, [0, 100] is
                    // white, and [3, 80] or [0, 80] is red.
                    this.actorMoveCostIcon[i].color = ((BattleVaule.instance.actorMoveCosts[i][0] > 0 && BattleVaule.instance.actorMoveCosts[i][1] > this.attackMaxPower) ? Color.blue : ((BattleVaule.instance.actorMoveCosts[i][0] > 0 && BattleVaule.instance.actorMoveCosts[i][1] == this.attackMaxPower) ? Color.green : ((BattleVaule.instance.actorMoveCosts[i][1] >= this.attackMaxPower) ? Color.white : Color.red)));
                }
                else
                {
                    this.actorMoveCostIcon[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int j = 0; j < this.enemyMoveCostIcon.Length; j++)
            {
                if (j < BattleVaule.instance.enemyMoveCosts.Count)
                {
                    this.enemyMoveCostIcon[j].gameObject.SetActive(true);
                    this.enemyMoveCostIcon[j].color = ((BattleVaule.instance.enemyMoveCosts[j][0] > 0 && BattleVaule.instance.enemyMoveCosts[j][1] > this.attackMaxPower) ? Color.blue : ((BattleVaule.instance.enemyMoveCosts[j][0] > 0 && BattleVaule.instance.enemyMoveCosts[j][1] == this.attackMaxPower) ? Color.green : ((BattleVaule.instance.enemyMoveCosts[j][1] >= this.attackMaxPower) ? Color.white : Color.red)));
                }
                else
                {
                    this.enemyMoveCostIcon[j].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Moves battleRange one step toward this side's need range. The step is the smaller of the
    /// remaining distance and GetMoveRange, scaled by power / attackMaxPower, and the result is
    /// clamped into [minRange, maxRange]. After the move, the step spends the first queue entry.
    /// </summary>
    private void UpdateBattlerMove(bool isActor, int power = 100)
    {
        int actorId = this.ActorId(isActor, false);
        int targetId = this.ActorId(!isActor, false);
        // One result picks both the isRun flag passed to GetMoveRange and which duration
        // (moveRunTime or moveTime) and mode (1 or 0) UpdateBattleRange receives.
        bool isRun = BattleVaule.instance.HaveMoveCost(isActor, true, false, false);
        int minRange = 20;
        int maxRange = 90;
        // When the opposing side has effect 30002 or 40002, the clamp bounds become that side's
        // weapon minimum and maximum range instead of the defaults of 20 and 90.
        if (this.GetGongFaFEffect(30002, !isActor, targetId, 0) || this.GetGongFaFEffect(40002, !isActor, targetId, 0))
        {
            int weaponId = this.GetWeaponId(!isActor, -1, false);
            minRange = BattleVaule.instance.GetWeaponMinRange(!isActor, weaponId);
            maxRange = BattleVaule.instance.GetWeaponMaxRange(!isActor, weaponId);
        }
        if (isActor)
        {
            // The multiply runs before the integer divide. With battleRange 60, actorNeedRange 40
            // and GetMoveRange 30, moveRange is 20. If attackMaxPower were 100 and power 50, the
            // new range is 60 + (-1*20*50)/100 = 50. When need equals battleRange, moveRange is 0
            // and the range only gets clamped.
            int moveRange = Mathf.Min(Mathf.Abs(this.actorNeedRange - this.battleRange), BattleVaule.instance.GetMoveRange(isActor, actorId, true, isRun, 0));
            int newRange = Mathf.Clamp(this.battleRange + ((this.actorNeedRange > this.battleRange) ? 1 : -1) * moveRange * power / this.attackMaxPower, minRange, maxRange);
            // The 30003 and 40003 checks leave newRange alone. They only show the opponent's state
            // when the new range falls inside the opponent's weapon range.
            if (this.GetGongFaFEffect(30003, !isActor, targetId, 0))
            {
                int weaponId2 = this.GetWeaponId(!isActor, -1, false);
                if (newRange >= BattleVaule.instance.GetWeaponMinRange(!isActor, weaponId2) && newRange <= BattleVaule.instance.GetWeaponMaxRange(!isActor, weaponId2))
                {
                    this.ShowBattleState(30003, !isActor);
                }
            }
            if (this.GetGongFaFEffect(40003, !isActor, targetId, 0))
            {
                int weaponId3 = this.GetWeaponId(!isActor, -1, false);
                if (newRange >= BattleVaule.instance.GetWeaponMinRange(!isActor, weaponId3) && newRange <= BattleVaule.instance.GetWeaponMaxRange(!isActor, weaponId3))
                {
                    this.ShowBattleState(40003, !isActor);
                }
            }
            if (isRun)
            {
                this.UpdateBattleRange(newRange, true, this.moveRunTime, 1);
            }
            else
            {
                this.UpdateBattleRange(newRange, true, this.moveTime, 0);
            }
        }
        else
        {
            // This is the same calculation for the enemy, driven by enemyNeedRange.
            int moveRange = Mathf.Min(Mathf.Abs(this.enemyNeedRange - this.battleRange), BattleVaule.instance.GetMoveRange(isActor, actorId, true, isRun, 0));
            int newRange = Mathf.Clamp(this.battleRange + ((this.enemyNeedRange > this.battleRange) ? 1 : -1) * moveRange * power / this.attackMaxPower, minRange, maxRange);
            if (this.GetGongFaFEffect(30003, !isActor, targetId, 0))
            {
                int weaponId4 = this.GetWeaponId(!isActor, -1, false);
                if (newRange >= BattleVaule.instance.GetWeaponMinRange(!isActor, weaponId4) && newRange <= BattleVaule.instance.GetWeaponMaxRange(!isActor, weaponId4))
                {
                    this.ShowBattleState(30003, !isActor);
                }
            }
            if (this.GetGongFaFEffect(40003, !isActor, targetId, 0))
            {
                int weaponId5 = this.GetWeaponId(!isActor, -1, false);
                if (newRange >= BattleVaule.instance.GetWeaponMinRange(!isActor, weaponId5) && newRange <= BattleVaule.instance.GetWeaponMaxRange(!isActor, weaponId5))
                {
                    this.ShowBattleState(40003, !isActor);
                }
            }
            if (isRun)
            {
                this.UpdateBattleRange(newRange, false, this.moveRunTime, 1);
            }
            else
            {
                this.UpdateBattleRange(newRange, false, this.moveTime, 0);
            }
        }
        // Poison icons are updated after every move, whatever distance was covered.
        this.UpdatePoisonIcon(isActor, 0, 1);
        if (this.GetGongFaFEffect(20007, isActor, actorId, 0))
        {
            // Effect 20007 replaces field 16 of this battler's actorsDate with a random element of
            // GongFaFEffect20007Goodness, stored as a string.
            DateFile.instance.actorsDate[actorId][16] = this.GongFaFEffect20007Goodness[UnityEngine.Random.Range(0, this.GongFaFEffect20007Goodness.Length)].ToString();
            this.ShowBattleState(20007, isActor);
        }
        // Each move spends the front queue entry. An empty queue only triggers an icon refresh.
        this.RemoveMoveCost(isActor, 0, false);
    }

    /// <summary>
    /// Each side's back icon shows when battleRange is below that side's need range, and its go-in
    /// icon shows when battleRange is above it. Both hide when they are equal.
    /// </summary>
    private void UpdateMoveIcon()
    {
        this.actorMoveBackIcon.SetActive(this.battleRange < this.actorNeedRange);
        this.actorMoveGoinIcon.SetActive(this.battleRange > this.actorNeedRange);
        this.enemyMoveBackIcon.SetActive(this.battleRange < this.enemyNeedRange);
        this.enemyMoveGoinIcon.SetActive(this.battleRange > this.enemyNeedRange);
    }

    /// <summary>
    /// Slider handler. It copies the slider value into actorNeedRange and shows it divided by 10
    /// with one decimal, so 45 shows as "4.5".
    /// </summary>
    public void SetActorMoveTyp()
    {
        this.actorNeedRange = Convert.ToInt32(this.actorNeedRangeSlider.value);
        this.actorNeedRangeText.text = (this.actorNeedRange / 10f).ToString("f1");
        // When enemyTeamId is 2 and the value reaches exactly 40, the slider is locked, teaching
        // windows 0 and 1 are removed and event window 13222 opens. No other value triggers this.
        if (StartBattle.instance.enemyTeamId == 2)
        {
            if (this.actorNeedRange == 40)
            {
                this.actorNeedRangeSlider.interactable = false;
                Teaching.instance.RemoveTeachingWindow(0);
                Teaching.instance.RemoveTeachingWindow(1);
                MassageWindow.instance.SetEventWindow(new int[]
                {
                    0,
                    -1,
                    13222
                }, true);
            }
        }
    }

    /// <summary>
    /// Sets a side's need range and returns false when a forced range replaced value. Forced ranges
    /// are checked in a fixed order: MoveToDefRange, then MoveToHealRange, then
    /// MoveToUnAttackRange. The first one that is not -1 wins. For example, Player_MoveToDefRange
    /// 30 with value 70 sets actorNeedRange to 30 and returns false.
    /// </summary>
    private bool SetNeedRange(bool isActor, int value, bool initialize = false)
    {
        bool noForcedRange = true;
        if (isActor)
        {
            if (this.Player_MoveToDefRange != -1)
            {
                value = this.Player_MoveToDefRange;
                noForcedRange = false;
            }
            else if (this.Player_MoveToHealRange != -1)
            {
                value = this.Player_MoveToHealRange;
                noForcedRange = false;
            }
            else if (this.Player_MoveToUnAttackRange != -1)
            {
                value = this.Player_MoveToUnAttackRange;
                noForcedRange = false;
            }
            // Unless initialize is set, an unchanged value returns early, so the slider and text
            // are not rewritten. The compare uses value before the -1 mapping below.
            if (!initialize && this.actorNeedRange == value)
            {
                return noForcedRange;
            }
            // A value of -1 means stay where you are, so the need range becomes the current
            // battleRange.
            this.actorNeedRange = ((value == -1) ? this.battleRange : value);
            this.actorNeedRangeSlider.value = (float)this.actorNeedRange;
            this.actorNeedRangeText.text = (this.actorNeedRange / 10f).ToString("f1");
        }
        else
        {
            if (this.AI_MoveToDefRange != -1)
            {
                value = this.AI_MoveToDefRange;
                noForcedRange = false;
            }
            else if (this.AI_MoveToHealRange != -1)
            {
                value = this.AI_MoveToHealRange;
                noForcedRange = false;
            }
            else if (this.AI_MoveToUnAttackRange != -1)
            {
                value = this.AI_MoveToUnAttackRange;
                noForcedRange = false;
            }
            if (!initialize && this.enemyNeedRange == value)
            {
                return noForcedRange;
            }
            this.enemyNeedRange = ((value == -1) ? this.battleRange : value);
            this.enemyNeedRangeSlider.value = (float)this.enemyNeedRange;
            this.enemyNeedRangeText.text = (this.enemyNeedRange / 10f).ToString("f1");
        }
        return noForcedRange;
    }

    /// <summary>
    /// Stops the player's movement by setting the need range to the current battleRange. This does
    /// nothing when enemyTeamId is 2 or auto battle is on. A forced player range still overrides it
    /// inside SetNeedRange.
    /// </summary>
    public void StopMove()
    {
        if (StartBattle.instance.enemyTeamId == 2)
        {
            return;
        }
        if (!this.autoBattle.isOn)
        {
            this.SetNeedRange(true, this.battleRange, false);
        }
    }

    /// <summary>
    /// Resets every actor-side battle field and rebuilds per-battler data. The later calls depend
    /// on this order: battlerDpValue and actorGongFaSp are read by the update calls at the end, and
    /// actorWeaponCd is reset again after GetActorWeapon.
    /// </summary>
    private void GetActor()
    {
        this.ClearAllAnimation(true, false, -1);
        this.PlayAnimation(0, "C_000", true, true, false);
        this.teamActorActionTyp = new int[5];
        // All five team action cooldowns start at 20000.
        this.teamActorActionCd = new float[]
        {
            20000f,
            20000f,
            20000f,
            20000f,
            20000f
        };
        this.actorUseWeaponIndex = 0;
        this.actorWeaponCd = new float[6];
        this.actorWeaponCost = new int[6];
        for (int i = 0; i < this.chanageWeaponCdMask.Length; i++)
        {
            this.chanageWeaponCdMask[i].fillAmount = 0f;
        }
        this.actorMagic = 0f;
        this.actorStrength = 0f;
        this.actorMagicBar.fillAmount = 0f;
        this.actorStrengthBar.fillAmount = 0f;
        // startPower is 30 for the side that goes first, plus field 3 of the chosen battle type
        // row. Magic and strength start at max * startPower / attackMaxPower. For example, a first
        // move with a table value of 20 gives 50, which is half the maximum if attackMaxPower were
        // 100.
        int startPower = (this.battleFirst ? 30 : 0) + int.Parse(DateFile.instance.battleTypDate[StartBattle.instance.useFirstTyp][3]);
        this.UpdateMagic(true, maxMagic * startPower / this.attackMaxPower);
        this.UpdateStrength(true, maxStrength * startPower / this.attackMaxPower);
        this.actorAttackTimeBar.fillAmount = 0f;
        this.actorMoreTurn = 0;
        this.actorUseGongFaId = 0;
        this.actorUseGongFaTime = 0f;
        this.actorNeedUseGongFa = 0;
        this.actorNowUseingGongFa = 0;
        this.actorMoveTime = 18000f;
        this.actorMoveTimeBar.fillAmount = 0f;
        // The queue is cleared and then seeded with 3 full-power untyped entries when going first,
        // or 2 otherwise. These adds are still subject to the actorMaxMoveCost cap.
        BattleVaule.instance.actorMoveCosts.Clear();
        int costCount = this.battleFirst ? 3 : 2;
        for (int j = 0; j < costCount; j++)
        {
            this.AddMoveCost(true, 0, this.attackMaxPower);
        }
        this.actorAttackRangeText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        this.actorIsDefing = false;
        BattleVaule.instance.actorDefGongFa[0] = 0;
        BattleVaule.instance.actorDefGongFa[1] = 0;
        BattleVaule.instance.actorDefGongFa[2] = 0;
        for (int k = 0; k < this.actorDefGongFaBar.Length; k++)
        {
            this.actorDefGongFaBar[k].fillAmount = 0.5f;
        }
        this.actorDefGongFa.transform.localScale = new Vector3(0f, 0f, 1f);
        this.actorCostIndex = 0;
        this.actorCostDiskIndex = 0;
        this.actorCostDisk.eulerAngles = new Vector3(0f, 0f, 30f);
        for (int l = 0; l < this.actorCostIconBack.Length; l++)
        {
            this.actorCostIconBack[l].eulerAngles = new Vector3(0f, 0f, 0f);
        }
        this.actorActionCost.Clear();
        this.RestActionCostIcon(true);
        // Slots with a negative battler id are skipped. Dictionary.Add throws on a duplicate key,
        // so the per-battler dictionaries filled here must not already hold the id when GetActor
        // runs.
        for (int m = 0; m < DateFile.instance.actorBattlerIdDate.Count; m++)
        {
            int battlerId = DateFile.instance.actorBattlerIdDate[m];
            if (battlerId >= 0)
            {
                // The entry holds four GetMaxGongFaSp values for indices 0 to 3, followed by a 0.
                this.actorGongFaSp.Add(battlerId, new int[]
                {
                    DateFile.instance.GetMaxGongFaSp(battlerId, 0, true),
                    DateFile.instance.GetMaxGongFaSp(battlerId, 1, true),
                    DateFile.instance.GetMaxGongFaSp(battlerId, 2, true),
                    DateFile.instance.GetMaxGongFaSp(battlerId, 3, true),
                    0
                });
                DateFile.instance.battlerStates.Add(battlerId, new Dictionary<int, Dictionary<int, int>>());
                Dictionary<int, int> states0 = new Dictionary<int, int>();
                Dictionary<int, int> states1 = new Dictionary<int, int>();
                Dictionary<int, int> states2 = new Dictionary<int, int>();
                DateFile.instance.battlerStates[battlerId].Add(0, states0);
                DateFile.instance.battlerStates[battlerId].Add(1, states1);
                DateFile.instance.battlerStates[battlerId].Add(2, states2);
                // Only the first slot receives the battle state read from field 999 of the item
                // used at the start.
                if (m == 0 && StartBattle.instance.actorUseItemId > 0)
                {
                    this.AddBattleState(battlerId, 0, int.Parse(DateFile.instance.GetItemDate(StartBattle.instance.actorUseItemId, 999, true)), this.attackMaxPower);
                }
                this.battlerDpValue.Add(battlerId, new int[2]);
                int maxDp = BattleVaule.instance.GetMaxDp(true, battlerId);
                // With useFirstTyp 3, Dp starts full. Otherwise it is scaled by defBaseDetackScore
                // / attackMaxPower, and slot 1 keeps the maximum.
                this.battlerDpValue[battlerId][0] = ((StartBattle.instance.useFirstTyp == 3) ? maxDp : (maxDp * this.defBaseDetackScore / this.attackMaxPower));
                this.battlerDpValue[battlerId][1] = maxDp;
                // The value is divided by 60 and clamped to 1..9. For example, 300 gives 5, 30
                // gives 0 and is raised to 1, and 900 gives 15 and is capped at 9.
                int healSize = Mathf.Clamp(DateFile.instance.GetActorValue(battlerId, 509, true) / 60, 1, 9);
                int removePoisonSize = Mathf.Clamp(DateFile.instance.GetActorValue(battlerId, 510, true) / 60, 1, 9);
                int rageSize = 1;
                // For enemy teams 2, 3 and 4, all three sizes are forced to 0, below the usual
                // minimum of 1.
                if (StartBattle.instance.enemyTeamId == 2 || StartBattle.instance.enemyTeamId == 3 || StartBattle.instance.enemyTeamId == 4)
                {
                    healSize = 0;
                    removePoisonSize = 0;
                    rageSize = 0;
                }
                this.actorDoHealSize.Add(battlerId, healSize);
                this.actorDoRemovePoisonSize.Add(battlerId, removePoisonSize);
                this.actorDoRageSize.Add(battlerId, rageSize);
                List<int> injuryIds = new List<int>(DateFile.instance.battleActorsInjurys[battlerId].Keys);
                for (int n = 0; n < injuryIds.Count; n++)
                {
                    int injuryId = injuryIds[n];
                    // Each injury's first value is divided by 200 and applied to the body part
                    // from injuryDate field 3, capped at 7. A part keeps the larger damage,
                    // limited by GetMaxDamagePart. For example, 1000 gives 5. battlerDamagePart
                    // must already have an entry for this battler.
                    int damage = DateFile.instance.battleActorsInjurys[battlerId][injuryId][0] / 200;
                    int part = Mathf.Min(int.Parse(DateFile.instance.injuryDate[injuryId][3]), 7);
                    if (damage > 0 && damage > this.battlerDamagePart[battlerId][part])
                    {
                        this.battlerDamagePart[battlerId][part] = Mathf.Min(damage, BattleVaule.instance.GetMaxDamagePart(battlerId));
                    }
                }
            }
        }
        int actorId = this.ActorId(true, false);
        this.actorQiLevelText.text = DateFile.instance.GetActorDate(actorId, 901, false);
        for (int spIndex = 0; spIndex < this.actorMaxSpText.Length; spIndex++)
        {
            // The maximum values shown come from the first slot's array, so there can be at most
            // five text fields.
            this.actorMaxSpText[spIndex].text = this.actorGongFaSp[DateFile.instance.actorBattlerIdDate[0]][spIndex].ToString();
        }
        this.SetActorDate();
        this.GetActorGongFa();
        this.GetActorWeapon();
        // Runs after GetActorWeapon so that every weapon slot starts ready. chanageWeaponCdMask
        // and actorWeapons need at least six elements.
        for (int weaponIndex = 0; weaponIndex < this.actorWeaponCd.Length; weaponIndex++)
        {
            this.actorWeaponCd[weaponIndex] = 0f;
            this.chanageWeaponCdMask[weaponIndex].fillAmount = 0f;
            this.actorWeapons[weaponIndex].interactable = true;
        }
        this.actorDoOtherTyp = 0;
        this.actorDoingOtherTyp = 0;
        this.actorDoOtherTime = 0f;
        this.actorDoOtherMaxTime = 0;
        this.actorDoOtherPower = 0;
        this.UpdateDamagePartIcon(actorId);
        this.UpdateQiDamagePartIcon(actorId);
        this.UpdateDpBar(true, actorId);
        this.UpdateActorGongFaSp(true);
        this.UpdateBattleStateIcon();
        // The first move is made at full power.
        this.UpdateMove(true, this.attackMaxPower);
    }

    /// <summary>
    /// Fills each team slot's face, name and star icons, and hides slots with a negative battler
    /// id. Slot 0 is never activated here; only slots above 0 are switched on and have their action
    /// cooldown drawn. actorBattlerIdDate must be at least as long as teamActors.
    /// </summary>
    private void SetActorDate()
    {
        this.RemoveActorStar();
        for (int i = 0; i < this.teamActors.Length; i++)
        {
            if (DateFile.instance.actorBattlerIdDate[i] >= 0)
            {
                int battlerId = DateFile.instance.actorBattlerIdDate[i];
                this.actorActorFace[i].SetActorFace(battlerId, false);
                this.teamActorName[i].text = DateFile.instance.GetActorName(battlerId, false, false);
                // The returned pair is [star kind, star count]. A kind of 0 means no stars, and
                // kind k uses prefab k-1.
                int[] attackStar = ActorMenu.instance.SetTeamActorStar(battlerId, 1);
                if (attackStar[0] > 0)
                {
                    for (int j = 0; j < attackStar[1]; j++)
                    {
                        GameObject starIcon = UnityEngine.Object.Instantiate<GameObject>(ActorMenu.instance.actorAttackFeatureStarIcons[attackStar[0] - 1], Vector3.zero, Quaternion.identity);
                        starIcon.transform.SetParent(this.teamActorAttackStarHolder[i], false);
                    }
                }
                int[] defStar = ActorMenu.instance.SetTeamActorStar(battlerId, 2);
                if (defStar[0] > 0)
                {
                    for (int k = 0; k < defStar[1]; k++)
                    {
                        GameObject starIcon = UnityEngine.Object.Instantiate<GameObject>(ActorMenu.instance.actorDefFeatureStarIcons[defStar[0] - 1], Vector3.zero, Quaternion.identity);
                        starIcon.transform.SetParent(this.teamActorDefStarHolder[i], false);
                    }
                }
                if (i > 0)
                {
                    this.teamActors[i].SetActive(true);
                    this.UpdateTeamActorActionCd(i, true);
                }
                this.UpdateActorHpSpBar(i, true, true, false);
            }
            else
            {
                this.teamActors[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Empties every attack and defence star holder. Unity's Object.Destroy is deferred to the end
    /// of the frame, so childCount does not shrink during the loop and every child is reached.
    /// </summary>
    private void RemoveActorStar()
    {
        for (int i = 0; i < this.teamActorAttackStarHolder.Length; i++)
        {
            for (int j = 0; j < this.teamActorAttackStarHolder[i].childCount; j++)
            {
                UnityEngine.Object.Destroy(this.teamActorAttackStarHolder[i].GetChild(j).gameObject);
            }
        }
        for (int k = 0; k < this.teamActorDefStarHolder.Length; k++)
        {
            for (int l = 0; l < this.teamActorDefStarHolder[k].childCount; l++)
            {
                UnityEngine.Object.Destroy(this.teamActorDefStarHolder[k].GetChild(l).gameObject);
            }
        }
    }

    /// <summary>
    /// Rebuilds the actor's GongFa dictionaries and widgets from equip groups 1 to 3, nine slots
    /// each, for attack, move and defence. Group 4 feeds actorOtherEffect. Old widgets are
    /// destroyed first. The same id twice in one group would throw on Dictionary.Add.
    /// </summary>
    private void GetActorGongFa()
    {
        this.RemoveActorGongFa();
        this.actorBugSize = 0;
        this.actorAttackGongFas = new Dictionary<int, int[]>();
        this.actorMoveGongFas = new Dictionary<int, int[]>();
        this.actorDefGongFas = new Dictionary<int, int[]>();
        this.actorOtherEffect = new List<int>();
        int actorId = this.ActorId(true, false);
        Dictionary<int, int[]> actorEquipGongFa = new Dictionary<int, int[]>(DateFile.instance.GetActorEquipGongFa(actorId));
        for (int i = 0; i < 9; i++)
        {
            int gongFaId = actorEquipGongFa[1][i];
            if (gongFaId > 0)
            {
                // Each value array holds the level from GetGongFaLevel[0], the value from
                // GetGongFaFLevel, and base score * defBaseDefScore plus gongFaDate field 14.
                int[] gongFaValues = new int[]
                {
                    DateFile.instance.GetGongFaLevel(actorId, gongFaId)[0],
                    DateFile.instance.GetGongFaFLevel(actorId, gongFaId, false),
                    DateFile.instance.GetGongFaBaseScore(actorId, gongFaId) * this.defBaseDefScore + int.Parse(DateFile.instance.gongFaDate[gongFaId][14])
                };
                this.actorAttackGongFas.Add(gongFaId, gongFaValues);
                this.SetAttackGongFa(gongFaId);
                // actorBugSize counts the equipped attack entries whose field 39 is positive. It
                // then sets the icon and ChangeBugSize at the end.
                if (int.Parse(DateFile.instance.gongFaDate[gongFaId][39]) > 0)
                {
                    this.actorBugSize++;
                }
            }
        }
        for (int j = 0; j < 9; j++)
        {
            int gongFaId = actorEquipGongFa[2][j];
            if (gongFaId > 0)
            {
                int[] gongFaValues = new int[]
                {
                    DateFile.instance.GetGongFaLevel(actorId, gongFaId)[0],
                    DateFile.instance.GetGongFaFLevel(actorId, gongFaId, false),
                    DateFile.instance.GetGongFaBaseScore(actorId, gongFaId) * this.defBaseDefScore + int.Parse(DateFile.instance.gongFaDate[gongFaId][14])
                };
                this.actorMoveGongFas.Add(gongFaId, gongFaValues);
                this.SetGongFa(1, gongFaId);
            }
        }
        for (int k = 0; k < 9; k++)
        {
            int gongFaId = actorEquipGongFa[3][k];
            if (gongFaId > 0)
            {
                int[] gongFaValues = new int[]
                {
                    DateFile.instance.GetGongFaLevel(actorId, gongFaId)[0],
                    DateFile.instance.GetGongFaFLevel(actorId, gongFaId, false),
                    DateFile.instance.GetGongFaBaseScore(actorId, gongFaId) * this.defBaseDefScore + int.Parse(DateFile.instance.gongFaDate[gongFaId][14])
                };
                this.actorDefGongFas.Add(gongFaId, gongFaValues);
                this.SetGongFa(2, gongFaId);
            }
        }
        for (int l = 0; l < 9; l++)
        {
            int gongFaId = actorEquipGongFa[4][l];
            // Only entries with GetGongFaFLevel at least 5 count. fTyp picks field 103+fTyp, so 0
            // reads 103 and 1 reads 104, and fTyp 2 is skipped.
            if (gongFaId > 0 && DateFile.instance.GetGongFaFLevel(actorId, gongFaId, false) >= 5)
            {
                int fTyp = DateFile.instance.GetGongFaFTyp(actorId, gongFaId);
                if (fTyp != 2)
                {
                    this.actorOtherEffect.Add(int.Parse(DateFile.instance.gongFaDate[gongFaId][103 + fTyp]));
                }
            }
        }
        if (StartBattle.instance.actorUseItemId > 0)
        {
            // The item's field 504 is kept only if gongFaFPowerDate has that key.
            int effectId = int.Parse(DateFile.instance.GetItemDate(StartBattle.instance.actorUseItemId, 504, true));
            if (DateFile.instance.gongFaFPowerDate.ContainsKey(effectId))
            {
                this.actorOtherEffect.Add(effectId);
            }
        }
        // The attack panel width is max(125 + 95n, 220), so 0 or 1 entries give 220 and 2 give
        // 315. The move and defence panels use max(95 + 85n, 180), so 2 entries give 265.
        this.otherGongFaRange.sizeDelta = new Vector2((float)Mathf.Max(125 + this.actorAttackGongFas.Count * 95, 220), 160f);
        this.moveGongFaRange.sizeDelta = new Vector2((float)Mathf.Max(95 + this.actorMoveGongFas.Count * 85, 180), 160f);
        this.defGongFaRange.sizeDelta = new Vector2((float)Mathf.Max(95 + this.actorDefGongFas.Count * 85, 180), 160f);
        this.actorBugIcon.SetActive(this.actorBugSize > 0);
        this.ChangeBugSize(true, this.actorBugSize);
    }

    /// <summary>
    /// Instantiates an attack GongFa widget under holder 0, named "BattleGongFa,&lt;id&gt;", with a
    /// name and icon from gongFaDate. It fills up to three cost slots: first the positive special
    /// costs from fields 40, 39 and 38, then the remaining slots from fields 11 onward.
    /// </summary>
    private void SetAttackGongFa(int id)
    {
        GameObject gongFa = UnityEngine.Object.Instantiate<GameObject>(this.battleGongFa[0], Vector3.zero, Quaternion.identity);
        gongFa.name = "BattleGongFa," + id;
        gongFa.transform.SetParent(this.actorGongFaHolder[0], false);
        gongFa.transform.Find("GongFaName").GetComponent<Text>().text = DateFile.instance.gongFaDate[id][0];
        GameObject gongFaIcon = gongFa.transform.Find("GongFaIcon").gameObject;
        gongFaIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[id][98])];
        gongFaIcon.name = "GongFaIcon," + id;
        GameObject costBack = gongFa.transform.Find("GongFaSizeBack").gameObject;
        costBack.SetActive(true);
        // costIndex counts the slots already used. Each special cost takes the next free
        // CostNIcon.
        int costIndex = 0;
        int otherCost = int.Parse(DateFile.instance.gongFaDate[id][40]);
        if (otherCost > 0)
        {
            GameObject costIcon = costBack.transform.Find(string.Format("Cost{0}Icon", costIndex + 1)).gameObject;
            costIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[this.maxDoOtherTime];
            costIcon.transform.Find("CostText").GetComponent<Text>().text = otherCost.ToString();
            costIcon.SetActive(true);
            costIndex++;
        }
        int bugCost = int.Parse(DateFile.instance.gongFaDate[id][39]);
        if (bugCost > 0)
        {
            GameObject costIcon = costBack.transform.Find(string.Format("Cost{0}Icon", costIndex + 1)).gameObject;
            costIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[16];
            costIcon.transform.Find("CostText").GetComponent<Text>().text = bugCost.ToString();
            costIcon.SetActive(true);
            costIndex++;
        }
        int extraCost = int.Parse(DateFile.instance.gongFaDate[id][38]);
        if (extraCost > 0)
        {
            GameObject costIcon = costBack.transform.Find(string.Format("Cost{0}Icon", costIndex + 1)).gameObject;
            costIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[17];
            costIcon.transform.Find("CostText").GetComponent<Text>().text = extraCost.ToString();
            costIcon.SetActive(true);
            costIndex++;
        }
        int actorId = this.ActorId(true, false);
        // The remaining slots read fields 11, 12 and so on, each formatted as "attackTyp|cost".
        // For example, with two special costs shown, only Cost3Icon is filled, and it reads field
        // 11.
        for (int j = costIndex; j < 3; j++)
        {
            GameObject costIcon = costBack.transform.Find(string.Format("Cost{0}Icon", j + 1)).gameObject;
            string[] costData = DateFile.instance.gongFaDate[id][11 + j - costIndex].Split(new char[]
            {
                '|'
            });
            int attackTyp = int.Parse(costData[0]);
            int cost = int.Parse(costData[1]);
            // A cost of 0 skips the reductions and hides its slot.
            if (cost != 0)
            {
                // Each matching effect takes 1 off, with a floor of 1, and enemy team 4 takes 2
                // off every type. For example, cost 4 of type 1 with effect 302 against team 4
                // goes 4 → 3 → 1.
                if (attackTyp == 0 || attackTyp == 1 || attackTyp == 2)
                {
                    if (this.GetGongFaFEffect(302, true, actorId, 0))
                    {
                        cost = Mathf.Max(cost - 1, 1);
                    }
                }
                if (attackTyp == 3 || attackTyp == 4 || attackTyp == 5)
                {
                    if (this.GetGongFaFEffect(241, true, actorId, 0))
                    {
                        cost = Mathf.Max(cost - 1, 1);
                    }
                }
                if (StartBattle.instance.enemyTeamId == 4)
                {
                    cost = Mathf.Max(cost - 2, 1);
                }
                if (attackTyp == 6 || attackTyp == 7 || attackTyp == 8)
                {
                    if (this.GetGongFaFEffect(308, true, actorId, 0))
                    {
                        cost = Mathf.Max(cost - 1, 1);
                    }
                }
                // The sprite index comes from field 98 of the attack type row.
                costIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaCostSprites[int.Parse(DateFile.instance.attackTypDate[attackTyp][98])];
                costIcon.transform.Find("CostText").GetComponent<Text>().text = cost.ToString();
            }
            costIcon.SetActive(cost != 0);
        }
    }

    /// <summary>
    /// Same widget setup as SetAttackGongFa without cost icons. typ picks both the prefab and the
    /// holder (1 for move, 2 for defence), and the index arrays must have those entries.
    /// </summary>
    private void SetGongFa(int typ, int id)
    {
        GameObject gongFa = UnityEngine.Object.Instantiate<GameObject>(this.battleGongFa[typ], Vector3.zero, Quaternion.identity);
        gongFa.name = "BattleGongFa," + id;
        gongFa.transform.SetParent(this.actorGongFaHolder[typ], false);
        GameObject gongFaIcon = gongFa.transform.Find("GongFaIcon").gameObject;
        gongFaIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[id][98])];
        gongFaIcon.name = "GongFaIcon," + id;
        gongFa.transform.Find("GongFaName").GetComponent<Text>().text = DateFile.instance.gongFaDate[id][0];
    }

    /// <summary>
    /// Empties every GongFa holder. Destruction is deferred to the end of the frame, so the loop
    /// reaches every child even while new widgets are added in the same frame.
    /// </summary>
    private void RemoveActorGongFa()
    {
        for (int i = 0; i < this.actorGongFaHolder.Length; i++)
        {
            for (int j = 0; j < this.actorGongFaHolder[i].childCount; j++)
            {
                UnityEngine.Object.Destroy(this.actorGongFaHolder[i].GetChild(j).gameObject);
            }
        }
    }
}
