using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 信息窗口: 指向资源或地格时显示其名称与说明
public class WindowManage : MonoBehaviour
{
    public static WindowManage instance;

    public GameObject informationWindow;
    public Text informationName;
    public Text informationMassage;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        informationWindow.SetActive(false);
    }

    // tips: 指向的物件, 资源为 "名称,资源编号", 地格为 "WorldMapPlace,worldId,partId,placeId"
    public void WindowSwitch(bool on, GameObject tips)
    {
        if (!on)
        {
            informationWindow.SetActive(false);
            return;
        }
        string[] names = tips.name.Split(',');
        if (names[0] == "WorldMapPlace")
        {
            UpdateMianPlaceMassage(int.Parse(names[2]), int.Parse(names[3]));
        }
        else
        {
            UIDate.instance.UpdateResourceText(tips);
        }
        informationWindow.transform.position = tips.transform.position;
        informationWindow.SetActive(true);
    }

    public void UpdateMianPlaceMassage(int partId, int placeId)
    {
        informationName.text = DateFile.instance.GetNewMapDate(partId, placeId, 98) + DateFile.instance.SetColoer(10003, DateFile.instance.GetNewMapDate(partId, placeId, 0));
        int[] placeResource = DateFile.instance.GetPlaceResource(partId, placeId);
        string massage = "";
        for (int i = 0; i < 8; i++)
        {
            massage += string.Format("{0}{1}{2}\n", Dit(), DateFile.instance.resourceDate[i][0] + Mut(), placeResource[i]);
        }
        informationMassage.text = massage;
    }

    public string SetMassageTitle(int massageId, int key, int index, int colorId)
    {
        return DateFile.instance.SetColoer(colorId, DateFile.instance.massageDate[massageId][key].Split('|')[index]) + "\n";
    }

    // 列表每行前的圆点
    public string Dit()
    {
        return DateFile.instance.SetColoer(20002, "·") + " ";
    }

    // 名称与内容之间的冒号
    public string Mut()
    {
        return "：";
    }
}
