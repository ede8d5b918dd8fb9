/*
 * Runs the system settings window: Start fills the resolution dropdown from the screen's supported
 * modes, sets each control from the values stored on DateFile.instance and hides the window, and
 * the public handlers write later control changes back to DateFile. Opening the window shows or
 * hides the exit button, and closing it saves the settings through SaveDateFile. Awake sets the
 * static instance so other code can reach the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SystemSetting : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is ready before any Start runs.
    /// </summary>
    public static SystemSetting instance;//引用自身
    public GameObject SystemSettingWindow;//系统设置窗口
    public Text[] windowText;//一些固定的文本内容
    public Dropdown setResolution;//选择分辨率
    public Toggle setFullScreen;//窗口模式
    public GameObject exitButton;//退出按钮
    public Slider BGMVolumeSlider;//背景音乐音量
    public Slider SEVolumeSlider;//游戏音效音量
    public Toggle BGMOffToggle;//静音背景音乐
    public Toggle SEOffToggle;//静音游戏音效
    public Text BGMVolumeText;//背景音乐音量文本
    public Text SEVolumeText;//游戏音效音量文本
    public Toggle DamageValueToggle;//显示伤害数值
    public Toggle DamagePartToggle;//显示受击部位
    public Toggle ShowTaiwuToggle;//开启奇遇提示
    public Toggle HeidTaiwuToggle;//关闭奇遇提示
    public Toggle[] itemSortToggle;//物品分类选择开关
    private Resolution[] resolutions;//可选分辨率

    //唤起系统设置
    public void ShowSystemSettingWindow(bool showExit)
    {
        exitButton.SetActive(showExit);
        SystemSettingWindow.SetActive(true);
    }

    //关闭系统设置
    public void CloseSettingWindow()
    {
        SystemSettingWindow.SetActive(false);
        // Settings are saved on every close, including the close that BackToStartMenu triggers.
        SaveDateFile.instance.SaveSystemSetting();
    }

    //返回初始菜单
    public void BackToStartMenu()
    {
        // The window is closed, and the settings saved, before the return-to-menu confirmation
        // dialog appears.
        CloseSettingWindow();
        YesOrNoWindow.instance.SetYesOrNoWindow(306, DateFile.instance.massageDate[701][0], DateFile.instance.massageDate[701][2], false, true);
    }

    public void SetBGMVolume()
    {
        DateFile.instance.SetBGMVolume(BGMVolumeSlider.value);
        UpdateBGMVolumeText();
    }

    public void SetSEVolume()
    {
        DateFile.instance.SetSEVolume(SEVolumeSlider.value);
        UpdateSEVolumeText();
    }

    public void SetBGMOff()
    {
        DateFile.instance.SetBGMOff(BGMOffToggle.isOn);
        // The slider follows the mute state read back from DateFile, so it stays locked while the
        // sound is muted.
        BGMVolumeSlider.interactable = !DateFile.instance.BGMOff;
        UpdateBGMVolumeText();
    }

    public void SetSEOff()
    {
        DateFile.instance.SetSEOff(SEOffToggle.isOn);
        SEVolumeSlider.interactable = !DateFile.instance.SEOff;
        UpdateSEVolumeText();
    }

    public void SetFullScreen()
    {
        DateFile.instance.SetFullScreen(setFullScreen.isOn);
    }

    //更新BGM音量文本
    private void UpdateBGMVolumeText()
    {
        // A muted track shows "0%" whatever its stored volume; otherwise the stored fraction is
        // scaled to a percentage, so 0.75 shows "75%".
        BGMVolumeText.text = DateFile.instance.BGMOff ? "0%" : Convert.ToInt32(DateFile.instance.BGMVolume * 100) + "%";
    }

    //更新游戏音效音量文本
    private void UpdateSEVolumeText()
    {
        SEVolumeText.text = DateFile.instance.SEOff ? "0%" : Convert.ToInt32(DateFile.instance.SEVolume * 100) + "%";
    }

    private void Awake()
    {
        instance = this;
    }
    

    // Use this for initialization
    void Start()
    {
        //以现有的分辨率设定下拉菜单内容
        resolutions = Screen.resolutions;
        setResolution.ClearOptions();
        DateFile.instance.gameResolutions = new List<Resolution>();
        for (int i = 0; i < resolutions.Length; i++)
        {
            int a = resolutions[i].width;
            int b = resolutions[i].height;
            // Integer math keeps only modes wider than 16:10. For example, 1920×1080 gives 177 and
            // is kept, 1280×800 gives exactly 160 and is dropped, and 1024×768 gives 133 and is
            // dropped.
            if (a * 100 / b > 160)
            {
                // Each kept mode is added to the list and to the dropdown in the same step, so a
                // dropdown index passed to SetScreenResolution points to the matching entry in
                // gameResolutions.
                DateFile.instance.gameResolutions.Add(resolutions[i]);
                setResolution.options.Add(new Dropdown.OptionData {
                    text = String.Format("{0} × {1}", a, b)
                });
            }
        }
        setResolution.onValueChanged.AddListener(DateFile.instance.SetScreenResolution);
        // The caption shows the current screen size, not a dropdown entry.
        setResolution.captionText.text = String.Format("{0} × {1}", DateFile.instance.screenWidth, DateFile.instance.screenheight); ;

        //窗口模式
        setFullScreen.isOn = DateFile.instance.fullScreen;
        setFullScreen.onValueChanged.AddListener(DateFile.instance.SetFullScreen);

        //显示伤害
        if (DateFile.instance.showDamage)
        {
            DamagePartToggle.isOn = false;
            DamageValueToggle.isOn = true;
        }
        else
        {
            DamageValueToggle.isOn = false;
            DamagePartToggle.isOn = true;
        }
        // The listener is added after the initial state is set, so loading the stored value does
        // not write it back. Only the value toggle writes showDamage.
        DamageValueToggle.onValueChanged.AddListener(on => DateFile.instance.showDamage = on);

        //奇遇通知
        if (DateFile.instance.showTaiwuName)
        {
            HeidTaiwuToggle.isOn = false;
            ShowTaiwuToggle.isOn = true;
        }
        else
        {
            ShowTaiwuToggle.isOn = false;
            HeidTaiwuToggle.isOn = true;
        }
        ShowTaiwuToggle.onValueChanged.AddListener(on => DateFile.instance.showTaiwuName = on);

        //物品分类选择
        DateFile.instance.dontChangeSort = true;
        for (int i = 0; i < itemSortToggle.Length; i++)
        {
            // Toggle i is on when category index i is present in itemSortLists.
            itemSortToggle[i].isOn = DateFile.instance.itemSortLists.Contains(i);
        }
        DateFile.instance.UpdateItemSort();
        DateFile.instance.dontChangeSort = false;

        BGMVolumeSlider.value = DateFile.instance.BGMVolume*10;
        SEVolumeSlider.value = DateFile.instance.SEVolume * 10;
        BGMOffToggle.isOn = DateFile.instance.BGMOff;
        SEOffToggle.isOn = DateFile.instance.SEOff;
        BGMVolumeSlider.interactable = !DateFile.instance.BGMOff;
        SEVolumeSlider.interactable = !DateFile.instance.SEOff;
        UpdateBGMVolumeText();
        UpdateSEVolumeText();

        SystemSettingWindow.transform.localPosition = new Vector3(0, 0);
        SystemSettingWindow.SetActive(false);

        for (int i = 0; i < windowText.Length; i++)
            windowText[i].text = DateFile.instance.massageDate[14][2].Split('|')[i];
    }
}
