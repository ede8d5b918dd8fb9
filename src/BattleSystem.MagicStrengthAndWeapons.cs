/*
 * Runs the battle gauges, weapon cooldowns, weapon switching and range readouts for the player
 * side (isActor true) and the opposing side. Each call to UpdateBattlerMagicAndStrength adds a
 * step scaled by Time.timeScale, filling magic first and strength only after magic is full.
 * UpdateBattlerWeaponCd counts slot cooldowns down from the 30000 that ChangeWeapon sets.
 * ChangeWeapon swaps the slot in use, resets attack timing and refreshes icons and Spine
 * attachments through UpdateWeaponImage; GetWeaponId maps a slot to an item id for nearly every
 * other method. The bar images are shared state that StrengthMax reads back, so their tweens
 * affect when a gauge counts as full.
 */
using JSONClass;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;
using Spine.Unity;
using static JSONClass.StaticValue;
using static JSONClass.ActorPoolValue;
using UnityEngine.UI;
using static JSONClass.TraitValue;

public partial class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// Adds one step of gauge growth for one side. Magic grows until it reaches maxMagic; after
    /// that the step goes to strength, which stops at maxStrength. The step is the GetMagicSpeed
    /// rate times power as a share of attackMaxPower, times Time.timeScale. For example, a rate of
    /// 40, power equal to half of attackMaxPower and timeScale 1 give 40 * 0.5 * 1 = 20 magic.
    /// </summary>
    private void UpdateBattlerMagicAndStrength(bool isActor, float power)
    {
        // The same actor id feeds GetMagicSpeed in all four branches below.
        int actorId = ActorId(isActor);
        if (isActor)
        {
            if (actorMagic >= maxMagic)
            {
                if (actorStrength < maxStrength)
                {
                    // The extra argument 1 is passed only for strength, so strength can grow at a
                    // different rate from magic.
                    UpdateStrength(isActor, BattleVaule.instance.GetMagicSpeed(isActor, actorId, true, 1) * power / attackMaxPower * Time.timeScale);
                }
            }
            else
            {
                UpdateMagic(isActor, BattleVaule.instance.GetMagicSpeed(isActor, actorId, true) * power / attackMaxPower * Time.timeScale);
            }
        }
        else if (enemyMagic >= maxMagic)
        {
            if (enemyStrength < maxStrength)
            {
                UpdateStrength(isActor, BattleVaule.instance.GetMagicSpeed(isActor, actorId, true, 1) * power / attackMaxPower * Time.timeScale);
            }
        }
        else
        {
            UpdateMagic(isActor, BattleVaule.instance.GetMagicSpeed(isActor, actorId, true) * power / attackMaxPower * Time.timeScale);
        }
    }

    /// <summary>
    /// Applies a signed change to one side's magic and redraws its bar. A negative change first
    /// triggers SetPoisonEffect with kind 2 on that side. The result is clamped to 0..maxMagic, so
    /// any overshoot is dropped and does not spill into strength.
    /// </summary>
    private void UpdateMagic(bool isActor, float vaule)
    {
        if (vaule < 0)
        {
            SetPoisonEffect(isActor, ActorId(isActor), 2);
        }
        if (isActor)
        {
            actorMagic = Mathf.Clamp(actorMagic + vaule, 0, maxMagic);
            // While battleGo is set, the bar tweens linearly over baseLoopTime so that one step
            // flows into the next. Otherwise the bar snaps to the new value at once.
            if (battleGo)
            {
                actorMagicBar.DOFillAmount(actorMagic / maxMagic, baseLoopTime).SetEase(Ease.Linear);
            }
            else
            {
                actorMagicBar.fillAmount = actorMagic / maxMagic;
            }
        }
        else
        {
            // On the opposing side, any change, gain or loss, is multiplied by ten while
            // battleDefAttack is above zero. For example, a gain of 5 becomes 50 before clamping.
            if (battleDefAttack > 0)
            {
                vaule *= 10;
            }
            enemyMagic = Mathf.Clamp(enemyMagic + vaule, 0, maxMagic);
            if (battleGo)
            {
                enemyMagicBar.DOFillAmount(enemyMagic / maxMagic, baseLoopTime).SetEase(Ease.Linear);
            }
            else
            {
                enemyMagicBar.fillAmount = enemyMagic / maxMagic;
            }
        }
    }

    /// <summary>
    /// Works like UpdateMagic but for the strength gauge. A negative change triggers
    /// SetPoisonEffect kind 3, the value is clamped to 0..maxStrength, and the opposing side's
    /// change is multiplied by ten while battleDefAttack is positive.
    /// </summary>
    private void UpdateStrength(bool isActor, float vaule)
    {
        if (vaule < 0)
        {
            SetPoisonEffect(isActor, ActorId(isActor), 3);
        }
        if (isActor)
        {
            actorStrength = Mathf.Clamp(actorStrength + vaule, 0, maxStrength);
            // As with magic, the bar tweens over baseLoopTime during battleGo and is set directly
            // otherwise.
            if (battleGo)
            {
                actorStrengthBar.DOFillAmount(actorStrength / maxStrength, baseLoopTime).SetEase(Ease.Linear);
            }
            else
            {
                actorStrengthBar.fillAmount = actorStrength / maxStrength;
            }
        }
        else
        {
            if (battleDefAttack > 0)
            {
                vaule *= 10;
            }
            enemyStrength = Mathf.Clamp(enemyStrength + vaule, 0, maxStrength);
            if (battleGo)
            {
                enemyStrengthBar.DOFillAmount(enemyStrength / maxStrength, baseLoopTime).SetEase(Ease.Linear);
            }
            else
            {
                enemyStrengthBar.fillAmount = enemyStrength / maxStrength;
            }
        }
    }
    /// <summary>
    /// Reports whether a side counts as having both gauges full. Both stored values must be at
    /// their maxima and both bar images at fillAmount 1. Right after a gauge tops out, the result
    /// stays false until the tween started by UpdateMagic or UpdateStrength has finished.
    /// </summary>
    private bool StrengthMax(bool isActor, int gongFaId = 0)
    {
        bool result = false;
        float magicValue = 0;
        float strengthValue = 0;
        float magicBarValue = 0;
        float strengthBarValue = 0;
        // useCost is the number of entries in that side's action cost list; only the fallback
        // check below reads it.
        int useCost = 0;
        if (isActor)
        {
            useCost = actorActionCost.Count;
            magicValue = actorMagic;
            strengthValue = actorStrength;
            magicBarValue = actorMagicBar.fillAmount;
            strengthBarValue = actorStrengthBar.fillAmount;
        }
        else
        {
            useCost = enemyActionCost.Count;
            magicValue = enemyMagic;
            strengthValue = enemyStrength;
            magicBarValue = enemyMagicBar.fillAmount;
            strengthBarValue = enemyStrengthBar.fillAmount;
        }
        // All four conditions must hold together: a full stored value whose bar is still animating
        // does not count.
        result = magicBarValue >= 1 && strengthBarValue >= 1 && magicValue >= maxMagic && strengthValue >= maxStrength;
        // Fallback when the gauges are not full. The id must be above zero and its gong fa data
        // columns 6 and 40 must read 1 and 0. In that case, a side holding seven or more action
        // costs with gong-fa effect 217 also counts as full. With the default gongFaId of 0, the
        // && chain stops before any table lookup.
        if (!result && gongFaId > 0 && int.Parse(DateFile.instance.gongFaDate[gongFaId][6]) == 1 && int.Parse(DateFile.instance.gongFaDate[gongFaId][40]) == 0)
        {
            if (useCost >= 7)
            {
                if (GetGongFaFEffect(217, isActor, ActorId(isActor)))
                {
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Only stores the chosen slot in actorNeedUseWeapon. UpdateWeaponToggle treats any value other
    /// than -1 there as a pending choice and disables every slot button. While a gong fa is queued
    /// (actorNeedUseGongFa is non-zero), the choice is ignored.
    /// </summary>
    public void ChangeWeaponToggle(int index)
    {
        if (actorNeedUseGongFa != 0)
        {
            return;
        }
        actorNeedUseWeapon = index;
    }

    /// <summary>
    /// Sets the Spine weapon attachments on one of four skeletons, chosen by isActor and other: the
    /// main or other skeleton of either side. Item column 18 names the Weapons_R attachment and
    /// column 19 names Weapons_L. A "0" entry is replaced with "Null" and the item's column 0 value
    /// is logged.
    /// </summary>
    private void UpdateWeaponImage(bool isActor, bool other, int weaponId = -1, bool showFly = false)
    {
        // A weaponId of -1 means the weapon now in use on that side, or the other battler's stored
        // weapon when other is set. ChangeWeapon passes the id explicitly.
        if (weaponId == -1)
        {
            weaponId = GetWeaponId(isActor, other : other);
        }
        string actorWeapon = DateFile.instance.GetItemDate(weaponId, 18);
        string enemyWeapon = DateFile.instance.GetItemDate(weaponId, 19);
        if (actorWeapon == "0")
        {
            actorWeapon = "Null";
            Debug.Log(DateFile.instance.GetItemDate(weaponId, 0));
        }
        if (enemyWeapon == "0")
        {
            enemyWeapon = "Null";
            Debug.Log(DateFile.instance.GetItemDate(weaponId, 0));
        }
        // With showFly, both hand slots are set to "Null" and the column 18 name goes to
        // Weapons_Fly_R. Otherwise the hands get their names and Weapons_Fly_R is set to "Null",
        // so only one of the two sets shows at a time.
        if (showFly)
        {
            if (isActor)
            {
                if (other)
                {
                    otherActor.Skeleton.SetAttachment("Weapons_R", "Null");
                    otherActor.Skeleton.SetAttachment("Weapons_L", "Null");
                    otherActor.Skeleton.SetAttachment("Weapons_Fly_R", actorWeapon);
                }
                else
                {
                    actor.Skeleton.SetAttachment("Weapons_R", "Null");
                    actor.Skeleton.SetAttachment("Weapons_L", "Null");
                    actor.Skeleton.SetAttachment("Weapons_Fly_R", actorWeapon);
                }
            }
            else
            {
                if (other)
                {
                    otherEnemy.Skeleton.SetAttachment("Weapons_R", "Null");
                    otherEnemy.Skeleton.SetAttachment("Weapons_L", "Null");
                    otherEnemy.Skeleton.SetAttachment("Weapons_Fly_R", actorWeapon);
                }
                else
                {
                    enemy.Skeleton.SetAttachment("Weapons_R", "Null");
                    enemy.Skeleton.SetAttachment("Weapons_L", "Null");
                    enemy.Skeleton.SetAttachment("Weapons_Fly_R", actorWeapon);
                }
            }
        }
        else
        {
            if (isActor)
            {
                if (other)
                {
                    otherActor.Skeleton.SetAttachment("Weapons_R", actorWeapon);
                    otherActor.Skeleton.SetAttachment("Weapons_L", enemyWeapon);
                    otherActor.Skeleton.SetAttachment("Weapons_Fly_R", "Null");
                }
                else
                {
                    actor.Skeleton.SetAttachment("Weapons_R", actorWeapon);
                    actor.Skeleton.SetAttachment("Weapons_L", enemyWeapon);
                    actor.Skeleton.SetAttachment("Weapons_Fly_R", "Null");
                }
            }
            else
            {
                if (other)
                {
                    otherEnemy.Skeleton.SetAttachment("Weapons_R", actorWeapon);
                    otherEnemy.Skeleton.SetAttachment("Weapons_L", enemyWeapon);
                    otherEnemy.Skeleton.SetAttachment("Weapons_Fly_R", "Null");
                }
                else
                {
                    enemy.Skeleton.SetAttachment("Weapons_R", actorWeapon);
                    enemy.Skeleton.SetAttachment("Weapons_L", enemyWeapon);
                    enemy.Skeleton.SetAttachment("Weapons_Fly_R", "Null");
                }
            }
        }
    }

    /// <summary>
    /// Maps a weapon slot to an item id. For the other battlers, it returns their stored weapon id
    /// and ignores index. Otherwise an index of -1 means the side's current slot.
    /// </summary>
    public int GetWeaponId(bool isActor, int index = -1, bool other = false)
    {
        if (other)
        {
            return isActor ? otherActorUseWeaponId : otherEnemyUseWeaponId;
        }
        else
        {
            int nowIndex = index == -1 ? (isActor ? actorUseWeaponIndex : enemyUseWeaponIndex) : index;
            // Slots below 3 return the index itself as the id. Slot 3 and above read actor data
            // column 298 plus the slot, so slot 3 reads column 301 and slot 5 reads column 303.
            return nowIndex >= 3 ? int.Parse(DateFile.instance.GetActorDate(ActorId(isActor), 298 + nowIndex, false)) : nowIndex;
        }
    }
    /// <summary>
    /// Counts down every slot cooldown of one side toward zero, starting from the 30000 that
    /// ChangeWeapon sets. Each step is the item's GetWeaponCd rate times Time.timeScale, and the
    /// result is clamped to 0..30000.
    /// </summary>
    private void UpdateBattlerWeaponCd(bool isActor)
    {
        if (isActor)
        {
            for (int weaponIndex = 0; weaponIndex < actorWeaponCd.Length; weaponIndex++)
            {
                (int weaponId, int changeIndex) = (GetWeaponId(isActor, weaponIndex), weaponIndex);
                // Slots already at zero are skipped, so they trigger no GetWeaponCd lookup and no
                // tween.
                if (actorWeaponCd[changeIndex] > 0)
                {
                    actorWeaponCd[changeIndex] = Mathf.Clamp(actorWeaponCd[changeIndex] - BattleVaule.instance.GetWeaponCd(isActor, weaponId) * Time.timeScale, 0, 30000);
                    // The mask shows the remaining share of 30000; for example, 15000 left shows a
                    // half-filled mask.
                    chanageWeaponCdMask[changeIndex].DOFillAmount(actorWeaponCd[changeIndex] / 30000, baseLoopTime).SetEase(Ease.Linear);
                }
            }
        }
        else
        {
            for (int weaponIndex = 0; weaponIndex < enemyWeaponCd.Length; weaponIndex++)
            {
                (int weaponId, int changeIndex) = (GetWeaponId(isActor, weaponIndex), weaponIndex);
                if (enemyWeaponCd[changeIndex] > 0)
                {
                    // The opposing side has no cooldown mask and subtracts five times the rate, so
                    // its cooldowns end five times sooner at the same GetWeaponCd value.
                    enemyWeaponCd[changeIndex] = Mathf.Clamp(enemyWeaponCd[changeIndex] - BattleVaule.instance.GetWeaponCd(isActor, weaponId) * 5 * Time.timeScale, 0, 30000);
                }
            }
        }
    }

    /// <summary>
    /// Switches one side to the weapon in the given slot and refreshes everything tied to it:
    /// attack timing, the name popup, the weapon icon and hp text, the cost entries, and finally
    /// the Spine attachments. With weaponCd true, picking the slot already in use returns at once,
    /// and the slot being left starts a full 30000 cooldown. With weaponCd false, both steps are
    /// skipped.
    /// </summary>
    private void ChangeWeapon(bool isActor, int index, bool weaponCd = true)
    {
        // The old id is read before the index changes, because effect 5237 below needs the old
        // weapon's attack time.
        int oldWeaponId = GetWeaponId(isActor);
        int weaponId = GetWeaponId(isActor, index);
        // powerType is item column 501 minus maxGongFaPower, divided by 20 with integer
        // truncation. For example, 140 with a maxGongFaPower of 100 gives 2. It is used only by
        // the effect 240 and 5240 checks.
        int powerType = (int.Parse(DateFile.instance.GetItemDate(weaponId, 501)) - maxGongFaPower) / 20;
        // The cost list is copied into a new List. The loops below index it by cost slot, so it
        // needs at least as many entries as the side's cost array.
        List<int> weaponCost = new List<int>(BattleVaule.instance.GetWeaponCost(weaponId));
        int actorId = ActorId(isActor);
        if (isActor)
        {
            if (weaponCd)
            {
                if (actorUseWeaponIndex == index)
                {
                    return;
                }
                // The slot being left is locked: its cooldown is set to 30000, its mask is filled
                // and its button is disabled. UpdateBattlerWeaponCd and UpdateWeaponToggle later
                // release it.
                actorWeaponCd[actorUseWeaponIndex] = 30000;
                chanageWeaponCdMask[actorUseWeaponIndex].fillAmount = 1;
                actorWeapons[actorUseWeaponIndex].interactable = false;
                // Effects 240 and 5240 exclude each other here: the first one present for this
                // powerType calls ChangeActorSp with type 0 or 2 and amount 1.
                if (GetGongFaFEffect(240, isActor, actorId, powerType))
                {
                    ChangeActorSp(isActor, 0, 1);
                }
                else if (GetGongFaFEffect(5240, isActor, actorId, powerType))
                {
                    ChangeActorSp(isActor, 2, 1);
                }
            }
            actorUseWeaponIndex = index;
            actorMaxAttackTime = BattleVaule.instance.GetAttackNeedTime(weaponId);
            actorChanageWeaponWindowText.text = DateFile.instance.GetItemDate(weaponId, 0, false);
            actorChanageWeaponWindow.DOScale(new Vector3(1, 1, 1), moveTime).SetEase(Ease.OutBack);
            StartCoroutine(CloseActorChanageWeaponWindow(moveTime));
            // By default, the next attack waits the new weapon's full attack time. With effect
            // 5237, progress carries over: the current attack time as a rounded whole percent of
            // the old weapon's need time scales the new time, with a floor of 1. For example, 30
            // of 60 gives 50%, so a new time of 80 becomes 40. Effect 237 halves it instead.
            float nextAttackTime = actorMaxAttackTime;
            if (GetGongFaFEffect(5237, isActor, actorId))
            {
                int changeBarValue = Convert.ToInt32(actorAttackTime * 100 / BattleVaule.instance.GetAttackNeedTime(oldWeaponId));
                nextAttackTime = Mathf.Max(nextAttackTime * changeBarValue / 100, 1);
            }
            else if (GetGongFaFEffect(237, isActor, actorId))
            {
                nextAttackTime = nextAttackTime * 50 / 100;
            }
            // Actor data column 1108 becomes the post-switch power value, which
            // SetWeaponChangePower displays with its charge counter.
            SetWeaponChangePower(isActor, int.Parse(DateFile.instance.GetActorDate(actorId, 1108)));
            ChangeAttackTime(isActor, nextAttackTime);
            // The icon jumps to double size in 0.1 seconds, then eases back to normal over
            // colseGongFaNameTime after that delay. Each cost icon below repeats this pulse.
            actorUseWeaponImage.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(weaponId, 98))];
            actorUseWeaponImage.GetComponent<RectTransform>().DOScale(new Vector3(2f, 2f, 1), 0.1f).SetEase(Ease.OutBack);
            actorUseWeaponImage.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), colseGongFaNameTime).SetDelay(0.1f).SetEase(Ease.OutBack);
            // Columns 901 and 902 are the current and maximum item hp passed to Color3. An item
            // with a maximum of 0 or less shows no number. The break icon appears only when the
            // maximum is positive and the current value has reached 0 or below.
            int weaponValue = int.Parse(DateFile.instance.GetItemDate(weaponId, 901));
            int weaponMaxValue = int.Parse(DateFile.instance.GetItemDate(weaponId, 902));
            actorUseWeaponHpText.text = weaponMaxValue <= 0 ? "" : string.Format("{0}{1}</color>", ActorMenu.instance.Color3(weaponValue, weaponMaxValue), weaponValue);
            actorUseWeaponBreakIcon.SetActive((weaponMaxValue > 0) && weaponValue <= 0);
            for (int costIndex = 0; costIndex < actorWeaponCost.Length; costIndex++)
            {
                // Each cost slot takes the new weapon's cost id, has its odds text cleared, and
                // gets its icon through attackTypDate column 98.
                int costValue = weaponCost[costIndex];
                actorWeaponMoveObbsText[costIndex].text = "";
                actorWeaponCost[costIndex] = costValue;
                actorWeaponCostIcon[costIndex].sprite = GetSprites.instance.gongFaCostSprites[int.Parse(DateFile.instance.attackTypDate[costValue][98])];
                actorWeaponCostIcon[costIndex].GetComponent<RectTransform>().DOScale(new Vector3(2f, 2f, 1), 0.1f).SetEase(Ease.OutBack);
                actorWeaponCostIcon[costIndex].GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), colseGongFaNameTime).SetDelay(0.1f).SetEase(Ease.OutBack);
            }
        }
        else
        {
            // The opposing side follows the same switch, except that leaving a slot only sets its
            // cooldown; there is no mask or button to change.
            if (weaponCd)
            {
                if (enemyUseWeaponIndex == index)
                {
                    return;
                }
                enemyWeaponCd[enemyUseWeaponIndex] = 30000;
                if (GetGongFaFEffect(240, isActor, actorId, powerType))
                {
                    ChangeActorSp(isActor, 0, 1);
                }
                else if (GetGongFaFEffect(5240, isActor, actorId, powerType))
                {
                    ChangeActorSp(isActor, 2, 1);
                }
            }
            enemyUseWeaponIndex = index;
            enemyMaxAttackTime = BattleVaule.instance.GetAttackNeedTime(weaponId);
            enemyChanageWeaponWindowText.text = DateFile.instance.GetItemDate(weaponId, 0, false);
            enemyChanageWeaponWindow.DOScale(new Vector3(1, 1, 1), moveTime).SetEase(Ease.OutBack);
            StartCoroutine(CloseEnemyChanageWeaponWindow(moveTime));
            float nextAttackTime = enemyMaxAttackTime;
            if (GetGongFaFEffect(5237, isActor, actorId))
            {
                int changeBarValue = Convert.ToInt32(enemyAttackTime * 100 / BattleVaule.instance.GetAttackNeedTime(oldWeaponId));
                nextAttackTime = Mathf.Max(nextAttackTime * changeBarValue / 100, 1);
            }
            else if (GetGongFaFEffect(237, isActor, actorId))
            {
                nextAttackTime = nextAttackTime * 50 / 100;
            }
            SetWeaponChangePower(isActor, int.Parse(DateFile.instance.GetActorDate(actorId, 1108)));
            ChangeAttackTime(isActor, nextAttackTime);
            enemyUseWeaponImage.sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(weaponId, 98))];
            enemyUseWeaponImage.GetComponent<RectTransform>().DOScale(new Vector3(2f, 2f, 1), 0.1f).SetEase(Ease.OutBack);
            enemyUseWeaponImage.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), colseGongFaNameTime).SetDelay(0.1f).SetEase(Ease.OutBack);
            int weaponValue = int.Parse(DateFile.instance.GetItemDate(weaponId, 901));
            int weaponMaxValue = int.Parse(DateFile.instance.GetItemDate(weaponId, 902));
            enemyUseWeaponHpText.text = weaponMaxValue <= 0 ? "" : string.Format("{0}{1}</color>", ActorMenu.instance.Color3(weaponValue, weaponMaxValue), weaponValue);
            enemyUseWeaponBreakIcon.SetActive((weaponMaxValue > 0) && weaponValue <= 0);
            for (int costIndex = 0; costIndex < enemyWeaponCost.Length; costIndex++)
            {
                int costValue = weaponCost[costIndex];
                enemyWeaponMoveObbsText[costIndex].text = "";
                enemyWeaponCost[costIndex] = costValue;
                enemyWeaponCostIcon[costIndex].sprite = GetSprites.instance.gongFaCostSprites[int.Parse(DateFile.instance.attackTypDate[costValue][98])];
                enemyWeaponCostIcon[costIndex].GetComponent<RectTransform>().DOScale(new Vector3(2f, 2f, 1), 0.1f).SetEase(Ease.OutBack);
                enemyWeaponCostIcon[costIndex].GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), colseGongFaNameTime).SetDelay(0.1f).SetEase(Ease.OutBack);
            }
        }
        // Runs for both sides after the branch and puts the new weapon on the main skeleton in the
        // hand slots.
        UpdateWeaponImage(isActor, false, weaponId);
    }

    /// <summary>
    /// Recomputes which player weapon buttons can be pressed. Every button is disabled while any
    /// other action, gong fa or weapon choice is pending or running, and for enemyTeamId 2, 3 or 4.
    /// </summary>
    private void UpdateWeaponToggle()
    {
        bool actorAll = actorDoOtherTyp == 0 && actorDoingOtherTyp == 0 && actorNeedUseGongFa == 0 && actorUseGongFaId == 0 && actorNeedUseWeapon == -1;
        if (StartBattle.instance.enemyTeamId == 2 || StartBattle.instance.enemyTeamId == 3 || StartBattle.instance.enemyTeamId == 4)
        {
            actorAll = false;
        }
        for (int index = 0; index < actorWeaponCd.Length; index++)
        {
            // With those conditions clear, a slot is enabled when its cooldown has reached 0.
            // Slots 3 and up also need GetWeaponId to return a positive item id.
            actorWeapons[index].interactable = actorAll && actorWeaponCd[index] <= 0 && ((index < 3 || index > 2 && GetWeaponId(true, index) > 0));
        }
    }

    /// <summary>
    /// After waitTime, hides the player's weapon name popup by clearing its text and scaling it to
    /// zero. ChangeWeapon passes moveTime, the same length as the opening tween.
    /// </summary>
    IEnumerator CloseActorChanageWeaponWindow(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        actorChanageWeaponWindowText.text = "";
        actorChanageWeaponWindow.transform.localScale = new Vector3(0, 0, 1);
    }

    /// <summary>
    /// Does the same as CloseActorChanageWeaponWindow for the opposing side's popup.
    /// </summary>
    IEnumerator CloseEnemyChanageWeaponWindow(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        enemyChanageWeaponWindowText.text = "";
        enemyChanageWeaponWindow.transform.localScale = new Vector3(0, 0, 1);
    }

    /// <summary>
    /// Returns one side's defence range. It uses column 55 divided by defBaseDefScore (integer
    /// division) only while that side is defending with a first defence gong fa whose column 51, 52
    /// or 53 is positive; every other case returns 90. For example, a column 55 value of 600 with a
    /// defBaseDefScore of 10 gives 60.
    /// </summary>
    private int GetActorDefRange(bool isActor)
    {
        int nowRange = 90;
        int result;
        if(isActor)
        {
            // Only the first entry of the defence list is used, and it is read before
            // actorIsDefing is checked, so the list needs at least one entry.
            int defGongFa = BattleVaule.instance.actorDefGongFa[0];
            if (actorIsDefing)
            {
                if (float.Parse(DateFile.instance.gongFaDate[defGongFa][51]) > 0 || float.Parse(DateFile.instance.gongFaDate[defGongFa][52]) > 0 || float.Parse(DateFile.instance.gongFaDate[defGongFa][53]) > 0)
                {
                    result = int.Parse(DateFile.instance.gongFaDate[defGongFa][55]) / defBaseDefScore;
                }
                else
                {
                    result = nowRange;
                }
            }
            else
            {
                result = nowRange;
            }
        }
        else
        {
            // The opposing side reads enemyDefGongFa[0] and enemyIsDefing under the same rules.
            int defGongFa = BattleVaule.instance.enemyDefGongFa[0];
            if (enemyIsDefing)
            {
                if (float.Parse(DateFile.instance.gongFaDate[defGongFa][51]) > 0 || float.Parse(DateFile.instance.gongFaDate[defGongFa][52]) > 0 || float.Parse(DateFile.instance.gongFaDate[defGongFa][53]) > 0)
                {
                    result = int.Parse(DateFile.instance.gongFaDate[defGongFa][55]) / defBaseDefScore;
                }
                else
                {
                    result = nowRange;
                }
            }
            else
            {
                result = nowRange;
            }
        }
        return result;
    }

    /// <summary>
    /// Refreshes the player's range readouts. Ranges are held in tenths and shown with one decimal,
    /// so 25 and 70 display as 2.5~7.0. When battleRange is outside the range, colour index 20010
    /// is used and actorCantAttackBack is shown; inside it, 20008 is used.
    /// </summary>
    private void UpdateActorRangeShow()
    {
        int weaponId = GetWeaponId(true);
        int minRange = 0;
        int maxRange = 0;
        int colorIndex = 0;
        if (actorIsDefing)
        {
            int defGongFa = BattleVaule.instance.actorDefGongFa[0];
            // While defending, the defence text shows 2.0 up to column 55 over defBaseDefScore. It
            // uses colour 20010 once battleRange exceeds that value. A result of 0 leaves the
            // previous text in place.
            int actorDefRange = int.Parse(DateFile.instance.gongFaDate[defGongFa][55]) / defBaseDefScore;
            if (actorDefRange != 0)
            {
                actorDefRangeText.text = DateFile.instance.SetColoer(battleRange > actorDefRange ? 20010 : 20008, string.Format("{0}~{1}", "2.0", (actorDefRange / 10F).ToString("f1")));
            }
        }
        if (actorUseGongFaId != 0 || actorNowUseingGongFa != 0)
        {
            // When either gong fa id is set, the range comes from the gong fa range helpers, and
            // the two ids are passed as their sum; without one, the weapon's own range is used.
            minRange = GetGongFaMinRange(true, weaponId, actorUseGongFaId + actorNowUseingGongFa);
            maxRange = GetGongFaMaxRange(true, weaponId, actorUseGongFaId + actorNowUseingGongFa);
        }
        else
        {
            minRange = BattleVaule.instance.GetWeaponMinRange(true, weaponId);
            maxRange = BattleVaule.instance.GetWeaponMaxRange(true, weaponId);
        }
        colorIndex = battleRange < minRange || battleRange > maxRange ? 20010 : 20008;
        actorCantAttackBack.SetActive(colorIndex == 20010);
        actorAttackRangeText.text = DateFile.instance.SetColoer(colorIndex, string.Format("{0}~{1}", (minRange / 10F).ToString("f1"), (maxRange / 10F).ToString("f1")));
        // The state display and the scale pulse run only when the range or colour differs from the
        // cached values, so repeated calls with no change do nothing visible. The caches are
        // updated inside this block.
        if ((actorAttackMinRange != minRange || actorAttackMaxRange != maxRange || actorRangeColor != colorIndex))
        {
            if (GetGongFaFEffect(30006, true, ActorId(true)))
            {
                ShowBattleState(30006, true);
            }
            if (GetGongFaFEffect(40006, true, ActorId(true)))
            {
                ShowBattleState(40006, true);
            }
            actorAttackMinRange = minRange;
            actorAttackMaxRange = maxRange;
            actorRangeColor = colorIndex;
            actorAttackRangeText.rectTransform.DOScale(new Vector3(2.4f, 2.4f, 1), 0.1f).SetEase(Ease.OutBack);
            actorAttackRangeText.rectTransform.DOScale(new Vector3(1, 1, 1), moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Does the same as UpdateActorRangeShow for the opposing side, using the enemy fields, caches
    /// and effect checks.
    /// </summary>
    private void UpdateEnemyRangeShow()
    {
        int weaponId = GetWeaponId(false);
        int minRange = 0;
        int maxRange = 0;
        int colorIndex = 0;
        if (enemyIsDefing)
        {
            int defGongFa = BattleVaule.instance.enemyDefGongFa[0];
            int enemyDefRange = int.Parse(DateFile.instance.gongFaDate[defGongFa][55]) / defBaseDefScore;
            if (enemyDefRange != 0)
            {
                enemyDefRangeText.text = DateFile.instance.SetColoer(battleRange > enemyDefRange ? 20010 : 20008, string.Format("{0}~{1}", "2.0", (enemyDefRange / 10F).ToString("f1")));
            }
        }
        if (enemyUseGongFaId != 0 || enemyNowUseingGongFa != 0)
        {
            minRange = GetGongFaMinRange(false, weaponId, enemyUseGongFaId + enemyNowUseingGongFa);
            maxRange = GetGongFaMaxRange(false, weaponId, enemyUseGongFaId + enemyNowUseingGongFa);
        }
        else
        {
            minRange = BattleVaule.instance.GetWeaponMinRange(false, weaponId);
            maxRange = BattleVaule.instance.GetWeaponMaxRange(false, weaponId);
        }
        // The same 20010 or 20008 choice drives both the text colour and whether
        // enemyCantAttackBack is shown.
        colorIndex = battleRange < minRange || battleRange > maxRange ? 20010 : 20008;
        enemyCantAttackBack.SetActive(colorIndex == 20010);
        enemyAttackRangeText.text = DateFile.instance.SetColoer(colorIndex, string.Format("{0}~{1}", (minRange / 10F).ToString("f1"), (maxRange / 10F).ToString("f1")));
        if ((enemyAttackMinRange != minRange || enemyAttackMaxRange != maxRange || enemyRangeColor != colorIndex))
        {
            if (GetGongFaFEffect(30006, false, ActorId(false)))
            {
                ShowBattleState(30006, false);
            }
            if (GetGongFaFEffect(40006, false, ActorId(false)))
            {
                ShowBattleState(40006, false);
            }
            enemyAttackMinRange = minRange;
            enemyAttackMaxRange = maxRange;
            enemyRangeColor = colorIndex;
            enemyAttackRangeText.rectTransform.DOScale(new Vector3(2.4f, 2.4f, 1), 0.1f).SetEase(Ease.OutBack);
            enemyAttackRangeText.rectTransform.DOScale(new Vector3(1, 1, 1), moveRunTime).SetDelay(0.1f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Rolls whether an item loses hp and applies the loss. Items whose column 5 is 36 never break.
    /// The roll succeeds when a random integer from 0 up to (but not including) attackMaxPower is
    /// below breakObbs, so the chance is breakObbs out of attackMaxPower. On success, the result is
    /// true; otherwise it is false.
    /// </summary>
    private bool EquipBreak(int actorId, int itemId, int value = 1, int breakObbs = 20)
    {
        if (int.Parse(DateFile.instance.GetItemDate(itemId, 5)) == 36)
        {
            return false;
        }
        // A breakObbs equal to attackMaxPower makes the break certain and skips this step.
        // Otherwise an item at hp 1 or less uses odds of 5 instead; with an attackMaxPower of 100,
        // that is a 5% chance.
        if (breakObbs != attackMaxPower)
        {
            breakObbs = int.Parse(DateFile.instance.GetItemDate(itemId, 901)) <= 1 ? 5 : breakObbs;
        }
        if (UnityEngine.Random.Range(0, attackMaxPower) < breakObbs)
        {
            // The item loses value hp through ChangeItemHp. Then the hp text and break icon of
            // whichever side's current weapon matches the item are redrawn, possibly both.
            DateFile.instance.ChangeItemHp(actorId, itemId, -value);
            int actorWeaponId = GetWeaponId(true);
            if (itemId == actorWeaponId)
            {
                int weaponValue = int.Parse(DateFile.instance.GetItemDate(actorWeaponId, 901));
                int weaponMaxValue = int.Parse(DateFile.instance.GetItemDate(actorWeaponId, 902));
                actorUseWeaponHpText.text = weaponMaxValue <= 0 ? "" : string.Format("{0}{1}</color>", ActorMenu.instance.Color3(weaponValue, weaponMaxValue), weaponValue);
                actorUseWeaponBreakIcon.SetActive((weaponMaxValue > 0) && weaponValue <= 0);
            }
            int enemyWeaponId = GetWeaponId(false);
            if (itemId == enemyWeaponId)
            {
                int weaponValue = int.Parse(DateFile.instance.GetItemDate(enemyWeaponId, 901));
                int weaponMaxValue = int.Parse(DateFile.instance.GetItemDate(enemyWeaponId, 902));
                enemyUseWeaponHpText.text = weaponMaxValue <= 0 ? "" : string.Format("{0}{1}</color>", ActorMenu.instance.Color3(weaponValue, weaponMaxValue), weaponValue);
                enemyUseWeaponBreakIcon.SetActive((weaponMaxValue > 0) && weaponValue <= 0);
            }
            // Only slots 3 and up are refreshed here; lower slots are skipped.
            for (int indx = 3; indx < actorWeaponIcon.Length; indx++)
            {
                UpdateWeaponHp(indx);
            }
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Uses up one charge of the post-switch power display. The counter text shows the new count
    /// first. At 0 or below, the stored power is set to -1 and the percent text and arrow are
    /// hidden.
    /// </summary>
    private void UpdateWeaponChangePower(bool isActor)
    {
        if (isActor)
        {
            actorChangeWeaponSize--;
            actorChangeWeaponSizeText.text = actorChangeWeaponSize.ToString();
            if (actorChangeWeaponSize <= 0)
            {
                actorChangeWeaponAddPower = -1;
                actorChangeWeaponPowerText.text = "";
                actorWeaponUp.SetActive(false);
            }
        }
        else
        {
            enemyChangeWeaponSize--;
            enemyChangeWeaponSizeText.text = enemyChangeWeaponSize.ToString();
            if (enemyChangeWeaponSize <= 0)
            {
                enemyChangeWeaponAddPower = -1;
                enemyChangeWeaponPowerText.text = "";
                enemyWeaponUp.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stores value as the side's post-switch power and shows its offset from attackMaxPower as a
    /// signed percent with three charges. For example, with an attackMaxPower of 100, a value of
    /// 120 shows +20% and 90 shows -10%.
    /// </summary>
    private void SetWeaponChangePower(bool isActor, int value)
    {
        int maxPowerChange = value - attackMaxPower;
        if (isActor)
        {
            actorChangeWeaponAddPower = value;
            if (maxPowerChange != 0)
            {
                actorChangeWeaponSize = 3;
                actorChangeWeaponSizeText.text = actorChangeWeaponSize.ToString();
                actorChangeWeaponPowerText.text = (maxPowerChange > 0 ? "+" : "-") + Mathf.Abs(maxPowerChange) + "%";
                actorWeaponUp.SetActive(true);
            }
            else
            {
                // An offset of 0 sets zero charges and hides the percent text and arrow, but value
                // is still stored as the power.
                actorChangeWeaponSize = 0;
                actorChangeWeaponPowerText.text = "";
                actorWeaponUp.SetActive(false);
            }
        }
        else
        {
            // The opposing side follows the same rules with its own counter, text and arrow.
            enemyChangeWeaponAddPower = value;
            if (maxPowerChange != 0)
            {
                enemyChangeWeaponSize = 3;
                enemyChangeWeaponSizeText.text = enemyChangeWeaponSize.ToString();
                enemyChangeWeaponPowerText.text = (maxPowerChange > 0 ? "+" : "-") + Mathf.Abs(maxPowerChange) + "%";
                enemyWeaponUp.SetActive(true);
            }
            else
            {
                enemyChangeWeaponSize = 0;
                enemyChangeWeaponPowerText.text = "";
                enemyWeaponUp.SetActive(false);
            }
        }
    }
}
