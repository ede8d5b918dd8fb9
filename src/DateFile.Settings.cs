/*
 * Loads data tables into runtime lookups (face colours, names grouped by gender), applies the
 * saved system and new-game settings, and drives sound plus a few small UI and calendar helpers.
 * Background music volume changes go through one fade coroutine whose handle is kept in bgmFade,
 * and every BGM volume setter stops that fade first, so a running fade cannot overwrite a value
 * just set. SetGameSystemSetting applies resolution and both audio toggles after copying the saved
 * values, so audioBGM and audioSE must already exist when it runs. The remaining helpers read
 * massageDate, solarTermsDate and other tables filled elsewhere in the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class DateFile
{
    /// <summary>
    /// Handle of the running BGM fade, or null when none runs; BGMFade clears it when it ends and
    /// StopBGMFade clears it when it cuts a fade short.
    /// </summary>
    private Coroutine bgmFade;

    // 文字上色：颜色码取自 TextColor_Date（GetSprites 读入），clearColor 时先去掉文字里原有的颜色
    public string SetColoer(int colorId, string text, bool clearColor = false)
    {
        if (clearColor)
        {
            // Removes opening and closing colour tags with any attributes, e.g.
            // "<color=#fff>a</color>" becomes "a", so an inner tag cannot override the colour
            // wrapped around it below.
            text = Regex.Replace(text, "</?color[^>]*>", "");
        }
        // Column 0 of the colour row is used as the opening tag and only the closing tag is
        // appended here, so the row must hold a complete opening "<color=...>" tag.
        return GetSprites.instance.textColor[colorId][0] + text + "</color>";
    }

    // 颜色码 "<color=#RRGGBBAA>" 或 "#RRGGBB(AA)"
    private static Color CodeColor(string code)
    {
        // Takes everything after the first '#' and drops trailing '>' characters, so
        // "<color=#RRGGBBAA>" and "#RRGGBB" both reduce to bare hex digits; with no '#', IndexOf
        // gives -1 and the whole string is kept.
        string hex = code.Substring(code.IndexOf('#') + 1).TrimEnd('>');
        // Alpha is read only when at least eight hex digits remain, otherwise the colour is
        // opaque; e.g. "80" in digits 6-7 gives 128/255, about 0.50.
        float a = (hex.Length >= 8) ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
        // Each pair is parsed in base 16 and scaled to 0-1: "FF" gives 255/255 = 1, "40" gives
        // 64/255, about 0.25.
        return new Color(Convert.ToInt32(hex.Substring(0, 2), 16) / 255f, Convert.ToInt32(hex.Substring(2, 2), 16) / 255f, Convert.ToInt32(hex.Substring(4, 2), 16) / 255f, a);
    }

    // 捏脸颜色：FaceColor_Date 每行一个部位，每列一种颜色
    public void GetFaceColor()
    {
        Dictionary<int, Dictionary<int, string>> faceColorDate = new Dictionary<int, Dictionary<int, string>>();
        GetSprites.instance.GetDate("FaceColor_Date", faceColorDate, -1);
        // Row and column keys are sorted so faceColor[i][j] follows ascending key order; gaps in
        // the keys close up, so i is the i-th smallest row key, not the key itself.
        List<int> parts = new List<int>(faceColorDate.Keys);
        parts.Sort();
        Color[][] colors = new Color[parts.Count][];
        for (int i = 0; i < parts.Count; i++)
        {
            List<int> keys = new List<int>(faceColorDate[parts[i]].Keys);
            keys.Sort();
            colors[i] = new Color[keys.Count];
            for (int j = 0; j < keys.Count; j++)
            {
                colors[i][j] = CodeColor(faceColorDate[parts[i]][keys[j]]);
            }
        }
        // Assigned only after the whole table is parsed, so a bad colour code throws while
        // faceColor still holds its old value.
        faceColor = colors;
    }

    // 名字按性别分组：ActorName_Date 列 0 名字，列 1 性别
    public void SetActorNameDate()
    {
        Dictionary<int, List<string>> names = new Dictionary<int, List<string>>();
        foreach (int key in actorNameDate.Keys)
        {
            // Column 1 must parse as an int; otherwise int.Parse throws and actorNameList keeps
            // its old value, since it is assigned only after the loop.
            int gender = int.Parse(actorNameDate[key][1]);
            if (!names.ContainsKey(gender))
            {
                names.Add(gender, new List<string>());
            }
            names[gender].Add(actorNameDate[key][0]);
        }
        actorNameList = names;
    }

    // 读入系统设置（没有设置文件时保持现值）并生效
    public void SetGameSystemSetting()
    {
        // A null result leaves every field as it is, but the resolution and both audio toggles
        // below are still applied from the current values.
        SystemSetting setting = SaveDateFile.instance.LoadSystemSetting();
        if (setting != null)
        {
            BGMOff = setting._BGMOff;
            BGMVolume = setting._BGMVolume;
            SEOff = setting._SEOff;
            SEVolume = setting._SEVolume;
            fullScreen = setting._fullScreen;
            screenWidth = setting._screenWidth;
            screenheight = setting._screenheight;
            showDamage = setting._showDamage;
            showTaiwuName = setting._showTaiwuName;
            // Copied into a new list, so later changes made by UpdateItemSort do not alter the
            // loaded setting object.
            itemSortLists = new List<int>(setting._itemSortLists);
            teachingOff = setting._teachingOff;
            teachingId = setting._teachingId;
        }
        // Must come after the fields above so the loaded width, height and mode are the ones
        // applied.
        Screen.SetResolution(screenWidth, screenheight, fullScreen);
        SetBGMOff(BGMOff);
        SetSEOff(SEOff);
    }

    // 读入上次开新局时的设定（没有设定文件时保持初值），新局窗口以此为初值
    public void SetNewGameSetting()
    {
        NewGameSetting setting = SaveDateFile.instance.LoadNewGameSetting();
        if (setting == null)
        {
            return;
        }
        newActorName = setting._newActorName;
        newActorSurname = setting._newActorSurname;
        newActorGender = setting._newActorGender;
        newActorGenderChange = setting._newActorGenderChange;
        newActorAge = setting._newActorAge;
        newActorAgeTime = setting._newActorAgeTime;
        newActorBirthday = setting._newActorBirthday;
        newActorBirthPlaceId = setting._newActorBirthPlaceId;
        newActorBodyTyp = setting._newActorBodyTyp;
        newActorClothesIndex = setting._newActorClothesIndex;
        newActorGoodnessVaule = setting._newActorGoodnessVaule;
        newActorHomeTypId = setting._newActorHomeTypId;
        newActorEnemyBorn = setting._newActorEnemyBorn;
        newActorEnemySize = setting._newActorEnemySize;
        newActorXXLevel = setting._newActorXXLevel;
        newActorRandomHeir = setting._newActorRandomHeir;
        newActorWorldResource = setting._newActorWorldResource;
        // Arrays are reference types, so these two fields share their arrays with the loaded
        // setting object.
        newActorFaceDate = setting._newActorFaceDate;
        newActorFaceColorDate = setting._newActorFaceColorDate;
        newActorHairColorLock = setting._newActorHairColorLock;
        newActorBeardColorLock = setting._newActorBeardColorLock;
        newActorEyebrowsColorLock = setting._newActorEyebrowsColorLock;
    }

    /// <summary>
    /// Re-applies the stored width and height with the new mode; nothing is written to the settings
    /// file here.
    /// </summary>
    public void SetFullScreen(bool on)
    {
        fullScreen = on;
        Screen.SetResolution(screenWidth, screenheight, fullScreen);
    }

    /// <summary>
    /// index selects an entry of gameResolutions; an out-of-range index throws before either size
    /// field changes.
    /// </summary>
    public void SetScreenResolution(int index)
    {
        screenWidth = gameResolutions[index].width;
        screenheight = gameResolutions[index].height;
        Screen.SetResolution(screenWidth, screenheight, fullScreen);
    }

    /// <summary>
    /// Unlike the audio and screen setters, this one writes the system settings file at once.
    /// </summary>
    public void SetTeachingOff(bool off)
    {
        teachingOff = off;
        SaveDateFile.instance.SaveSystemSetting();
    }

    public void SetBGMOff(bool off)
    {
        BGMOff = off;
        // A running fade would keep lerping and overwrite the volume set below, so it is stopped
        // first.
        StopBGMFade();
        audioBGM.volume = BGMOff ? 0f : BGMVolume;
    }

    // 滑条 0-10
    public void SetBGMVolume(float value)
    {
        // Slider value 0-10 maps to 0-1, e.g. 7 gives 0.7; calling SetBGMOff with the unchanged
        // flag applies the new volume, or keeps 0 while muted.
        BGMVolume = value / 10f;
        SetBGMOff(BGMOff);
    }

    public void SetSEOff(bool off)
    {
        SEOff = off;
        audioSE.volume = SEOff ? 0f : SEVolume;
    }

    public void SetSEVolume(float value)
    {
        // Same mapping as BGM, e.g. 3 gives 0.3; SetSEOff then applies it unless effects are off.
        SEVolume = value / 10f;
        SetSEOff(SEOff);
    }

    // 背景音乐 typ：0 地点 1 战斗 2 主菜单 3 新游戏 4 特别
    private AudioClip[] BgmClips(int typ)
    {
        // Any typ other than 0-3 falls through to specialBGM, so an unknown type never returns
        // null here.
        switch (typ)
        {
            case 0:
                return placeBGM;
            case 1:
                return randBattleBGM;
            case 2:
                return menuBGM;
            case 3:
                return newGameBGM;
            default:
                return specialBGM;
        }
    }

    // 换背景音乐，从当前音量渐变到设定音量
    public void SystemAudioPlay(int typ, int index, float fadeTime)
    {
        // Records what is playing so UpdatePlaceBgm can skip restarting the same track.
        setBgmTyp = typ;
        setBgmIndex = index;
        audioBGM.clip = BgmClips(typ)[index];
        audioBGM.loop = true;
        audioBGM.Play();
        StopBGMFade();
        // The fade starts from whatever volume the previous track or fade left, and aims at 0 when
        // music is off so a muted player still hears nothing.
        bgmFade = StartCoroutine(BGMFade(BGMOff ? 0f : BGMVolume, fadeTime, false));
    }

    // 背景音乐渐弱后停止
    public void SystemAudioStop(float fadeTime)
    {
        StopBGMFade();
        // stop = true makes the coroutine call Stop once the volume has reached 0.
        bgmFade = StartCoroutine(BGMFade(0f, fadeTime, true));
    }

    private void StopBGMFade()
    {
        if (bgmFade != null)
        {
            StopCoroutine(bgmFade);
            bgmFade = null;
        }
    }

    private IEnumerator BGMFade(float toVolume, float fadeTime, bool stop)
    {
        float fromVolume = audioBGM.volume;
        // Unscaled time keeps fades running while PauseGame has set timeScale to 0. Example: from
        // 0.8 to 0 over 2 s, after 0.5 s the volume is Lerp(0.8, 0, 0.25) = 0.6; with fadeTime 0
        // or less the loop is skipped and the volume jumps straight to the target.
        for (float time = 0f; time < fadeTime; time += Time.unscaledDeltaTime)
        {
            audioBGM.volume = Mathf.Lerp(fromVolume, toVolume, time / fadeTime);
            yield return null;
        }
        audioBGM.volume = toVolume;
        if (stop)
        {
            audioBGM.Stop();
        }
        // Clearing the handle tells StopBGMFade that nothing is running any more.
        bgmFade = null;
    }

    private void PlaySE(AudioClip clip)
    {
        // All effects share the one audioSE source, so a new effect cuts off the one still
        // playing.
        audioSE.clip = clip;
        audioSE.volume = SEOff ? 0f : SEVolume;
        audioSE.Play();
    }

    public void PlayeSE(int index)
    {
        // index must be inside systemSE; attack and hit sounds below use their own arrays the same
        // way.
        PlaySE(systemSE[index]);
    }

    public void PlayeAttackSE(int index)
    {
        PlaySE(attackSE[index]);
    }

    public void PlayeBattleHitSE(int index)
    {
        PlaySE(battleHitSE[index]);
    }

    // 地点的音乐随地点的样子（与地点图同一项 83）；已在放则不换
    public void UpdatePlaceBgm(int partId, int placeId)
    {
        // Key 83 must parse as an int and becomes the index into placeBGM.
        int index = int.Parse(GetNewMapDate(partId, placeId, 83));
        // Restarts only when a different type or track is set, so moving between places with the
        // same music does not restart it; a change fades in over 2 seconds.
        if (setBgmTyp != 0 || setBgmIndex != index)
        {
            SystemAudioPlay(0, index, 2f);
        }
    }

    // 按系统设置里勾选的物品分类更新 itemSortLists（dontChangeSort 时不改）
    public void UpdateItemSort()
    {
        if (dontChangeSort)
        {
            return;
        }
        // Rebuilt from toggle order, so the list holds indexes of checked toggles in ascending
        // order, e.g. toggles 0 and 3 checked give {0, 3}.
        itemSortLists.Clear();
        // global:: selects the top-level UI SystemSetting class, not the nested
        // DateFile.SystemSetting save class.
        Toggle[] toggles = global::SystemSetting.instance.itemSortToggle;
        for (int i = 0; i < toggles.Length; i++)
        {
            if (toggles[i].isOn)
            {
                itemSortLists.Add(i);
            }
        }
    }

    public void PauseGame()
    {
        // Only scaled time stops; BGM fades still progress because they use unscaled time.
        Time.timeScale = 0f;
    }

    // 提示框：massageDate[massageId] 列 0 标题、列 1 内容（{0}… 填 values），点“是”后执行 onYes
    public void ShowMassageBox(int massageId, List<int> values, Action onYes, string yesText, string noText)
    {
        // Each int is boxed so string.Format receives separate arguments for {0}, {1} and so on;
        // values must not be null.
        object[] args = values.ConvertAll(v => (object)v).ToArray();
        YesOrNoWindow window = YesOrNoWindow.instance;
        window.yes.transform.Find("Text").GetComponent<Text>().text = yesText;
        window.no.transform.Find("Text").GetComponent<Text>().text = noText;
        UnityAction call = null;
        // call is declared before it is assigned so the delegate can remove itself before running
        // onYes, which makes it fire only once.
        call = delegate ()
        {
            window.yes.onClick.RemoveListener(call);
            onYes();
        };
        window.yes.onClick.AddListener(call);
        // The no button gets no listener here.
        window.SetYesOrNoWindow(-1, massageDate[massageId][0], string.Format(massageDate[massageId][1], args), false, true);
    }

    // 选存档位：有存档则读档进世界，否则在此位开新游戏（主菜单的开新游戏窗口）
    public void Initialize(int index)
    {
        // dateId is set before the check so both the load path and the new-game window work on the
        // chosen slot.
        SaveDateFile.instance.dateId = index;
        if (SaveDateFile.instance.LoadSaveDate(index) != null)
        {
            Loading.instance.LoadingScene(3, index, false, true);
        }
        else
        {
            MainMenu.instance.ShowStartGameWindow();
        }
    }

    // 文本：massageDate[id][0]，index 为 -1 时整句，否则取 '|' 分开的第 index 段
    public string Term(int id, int index)
    {
        string text = massageDate[id][0];
        // Example: text "A|B|C" with index 1 gives "B"; an index past the last part throws.
        return (index < 0) ? text : text.Split('|')[index];
    }

    // Data/ 下数据文件的全文（如 JSON），与 GetDate 一样没有文件时取内置的
    public string Read(uint typ, int id, string fileName)
    {
        string path = string.Format("{0}/Data/{1}", Application.dataPath, fileName);
        if (File.Exists(path))
        {
            return File.ReadAllText(path);
        }
        // The built-in lookup key drops the extension, so a missing "X.json" falls back to key
        // "X".
        return GetSprites.instance.baseGameDate[Path.GetFileNameWithoutExtension(fileName)];
    }

    // 本回合的时间：当前节气 solarTermsDate 列 3
    public int GetMaxDayTime()
    {
        return int.Parse(solarTermsDate[GetDayTrun(0)][3]);
    }

    // 节气 trun（0 为当前 dayTrun）所在回合的节气：一回合两个节气，取其中的双数节气
    public int GetDayTrun(int trun)
    {
        int solarTerm = (trun == 0) ? dayTrun : trun;
        // Rounds an odd term up to the next even one and keeps an even one: 3 gives (4/2)*2 = 4, 4
        // gives (5/2)*2 = 4. Because 0 means the current dayTrun, a literal term 0 cannot be asked
        // for.
        return (solarTerm + 1) / 2 * 2;
    }

    // 一年的节气数
    public int GetMaxTrun()
    {
        return solarTermsDate.Count;
    }

    // 新游戏用新的随机种子；读档则由存档的时间与人物定种子
    public void SetRandSeed(bool newGame)
    {
        // The same saved state gives the same seed, so reloading replays the same random rolls.
        // Example: year 2, dayTrun 5, dayTime 30, actor 10 gives ((200+5)*100+30)*31+10 = 636440.
        int seed = newGame ? Environment.TickCount : ((year * 100 + dayTrun) * 100 + dayTime) * 31 + mianActorId;
        UnityEngine.Random.InitState(seed);
    }
}
