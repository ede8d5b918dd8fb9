using System;
using System.Collections.Generic;
using UnityEngine;

public partial class DateFile
{
    public string SetColoer(int colorId, string text, bool clearColor = false) { throw new NotImplementedException(); }
    public void GetFaceColor() { throw new NotImplementedException(); }
    public void SetActorNameDate() { throw new NotImplementedException(); }
    public void SetGameSystemSetting() { throw new NotImplementedException(); }
    public void SetFullScreen(bool on) { throw new NotImplementedException(); }
    public void SetScreenResolution(int index) { throw new NotImplementedException(); }
    public void SetTeachingOff(bool off) { throw new NotImplementedException(); }
    public void SetBGMOff(bool off) { throw new NotImplementedException(); }
    public void SetBGMVolume(float value) { throw new NotImplementedException(); }
    public void SetSEOff(bool off) { throw new NotImplementedException(); }
    public void SetSEVolume(float value) { throw new NotImplementedException(); }
    public void SystemAudioPlay(int typ, int index, float fadeTime) { throw new NotImplementedException(); }
    public void SystemAudioStop(float fadeTime) { throw new NotImplementedException(); }
    public void PlayeSE(int index) { throw new NotImplementedException(); }
    public void PlayeAttackSE(int index) { throw new NotImplementedException(); }
    public void PlayeBattleHitSE(int index) { throw new NotImplementedException(); }
    public void UpdatePlaceBgm(int partId, int placeId) { throw new NotImplementedException(); }
    public void UpdateItemSort() { throw new NotImplementedException(); }
    public void PauseGame() { throw new NotImplementedException(); }
    public void ShowMassageBox(int massageId, List<int> values, Action onYes, string yesText, string noText) { throw new NotImplementedException(); }
    public void Initialize(int index) { throw new NotImplementedException(); }
    public string Term(int id, int index) { throw new NotImplementedException(); }
    public string Read(uint typ, int id, string fileName) { throw new NotImplementedException(); }
    public int GetMaxDayTime() { throw new NotImplementedException(); }
    public int GetDayTrun(int addTrun) { throw new NotImplementedException(); }
    public int GetMaxTrun() { throw new NotImplementedException(); }
    public void SetRandSeed(bool newGame) { throw new NotImplementedException(); }
}
