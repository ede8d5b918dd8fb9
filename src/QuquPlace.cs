/*
 * Plays a cricket's call and shakes the object while it calls. UpdateCricketCall advances one
 * cricket's state array by a step, starting a call when its time comes and ending it when its
 * frames run out. UpdateBattleQuquCall starts a call at once. Both set the fade through
 * CallvolumeRest; Update then moves the volume toward that target on unscaled time and counts down
 * shakeTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 促织的鸣叫: 捉促织时草丛中的一处 (GetQuquWindow.placeImage), 或促织罐中的一只 (QuquBox.ququCall)
public class QuquPlace : MonoBehaviour
{
    public AudioSource ququCallAudio;
    public AudioClip[] ququCallClips;
    public int callTime = 120;

    private int shakeTime;
    private float targetVolume;
    private float volumeSpeed;

    // 捉促织: GetQuquWindow.cricketDate[index] 为 { 地点, 色, 部, 等级, 开始鸣叫的时刻, 余下的鸣叫次数, 鸣叫的强弱 (0~100), 本次鸣叫余下的帧, - }
    public void UpdateCricketCall(int index)
    {
        int[] cricket = GetQuquWindow.instance.cricketDate[index];
        if (cricket[7] > 0)
        {
            cricket[7]--;
            cricket[6] = 100;
            if (cricket[7] <= 0)
            {
                cricket[5]--;
                // The next call starts once getQuquTime falls 120 to 360 below its present value.
                cricket[4] = GetQuquWindow.instance.getQuquTime - UnityEngine.Random.Range(120, 361);
                CallvolumeRest(0f, 0.5f);
            }
        }
        else
        {
            // Between calls the strength fades by one per step and never drops below zero.
            cricket[6] = Mathf.Max(0, cricket[6] - 1);
            if (cricket[5] > 0 && GetQuquWindow.instance.getQuquTime <= cricket[4])
            {
                cricket[7] = callTime;
                PlayCall(cricket[3]);
                CallvolumeRest(1f, 0.3f);
            }
        }
        transform.localEulerAngles = new Vector3(0f, 0f, (cricket[7] > 0) ? UnityEngine.Random.Range(-5f, 5f) : 0f);
    }

    // 促织罐中的促织鸣叫 (itemId 为促织)
    public void UpdateBattleQuquCall(int itemId)
    {
        PlayCall(int.Parse(DateFile.instance.GetItemDate(itemId, 8)));
        CallvolumeRest(1f, 0.3f);
        shakeTime = callTime;
    }

    // 鸣叫音量在 time 秒内变到 volume
    public void CallvolumeRest(float volume, float time)
    {
        targetVolume = volume;
        // Speed is distance over time: going from 1 to 0 in 0.5 seconds gives 2 per second. A time
        // of zero makes the next frame snap straight to the target.
        volumeSpeed = (time > 0f) ? Mathf.Abs(volume - ququCallAudio.volume) / time : float.MaxValue;
    }

    private void PlayCall(int level)
    {
        // Level 1 takes the first clip, and levels past the end of the array take the last.
        ququCallAudio.clip = ququCallClips[Mathf.Clamp(level - 1, 0, ququCallClips.Length - 1)];
        ququCallAudio.volume = 0f;
        ququCallAudio.Play();
    }

    private void Update()
    {
        if (ququCallAudio.volume != targetVolume)
        {
            float step = volumeSpeed * Time.unscaledDeltaTime;
            // When the volume is within one step of the target, it snaps to the target instead of
            // overshooting.
            ququCallAudio.volume = (Mathf.Abs(targetVolume - ququCallAudio.volume) <= step) ? targetVolume : ququCallAudio.volume + Mathf.Sign(targetVolume - ququCallAudio.volume) * step;
            if (ququCallAudio.volume <= 0f)
            {
                ququCallAudio.Stop();
            }
        }
        if (shakeTime > 0)
        {
            shakeTime--;
            // On the last frame of shakeTime the rotation is set back to 0.
            transform.localEulerAngles = new Vector3(0f, 0f, (shakeTime > 0) ? UnityEngine.Random.Range(-5f, 5f) : 0f);
        }
    }
}
