/*
 * Shows one shared information window at the hovered object's position, with a title and text
 * chosen by the object's name or identity. WindowSwitch routes map places to
 * UpdateMianPlaceMassage and resources to UIDate. Any other object goes to UpdateButtonMassage,
 * which also decides whether the window opens at all. Switching off only hides the window and
 * leaves the texts as they were.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 信息窗口: 指向资源、地格或不能按下的按钮时显示其名称与说明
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

    // tips: 指向的物件, 资源为 "Resource,资源编号", 地格为 "WorldMapPlace,worldId,partId,placeId";
    // 建造、升级与制作按钮显示其不能按下的原因; 其余物件不开窗
    public void WindowSwitch(bool on, GameObject tips)
    {
        if (!on)
        {
            informationWindow.SetActive(false);
            return;
        }
        // For a place, parts 2 and 3 of the name are the part and place ids; the world id in part
        // 1 is not read.
        string[] names = tips.name.Split(',');
        if (names[0] == "WorldMapPlace")
        {
            UpdateMianPlaceMassage(int.Parse(names[2]), int.Parse(names[3]));
        }
        else if (names[0] == "Resource")
        {
            UIDate.instance.UpdateResourceText(tips);
        }
        else if (!UpdateButtonMassage(tips))
        {
            return;
        }
        informationWindow.transform.position = tips.transform.position;
        informationWindow.SetActive(true);
    }

    // 按钮不能按下的原因: 标题为按钮的动作, 没有原因时不开窗
    private bool UpdateButtonMassage(GameObject tips)
    {
        string title = null, massage = "";
        // Index of the hovered button in startWorkButton, or -1 when it is none; the same index
        // picks the title's '|' part of message 7011 entry 3.
        int makeTyp = Array.FindIndex(MakeSystem.instance.startWorkButton, button => button.gameObject == tips);
        if (tips == HomeSystem.instance.canBuildingButton.gameObject)
        {
            title = DateFile.instance.massageDate[22][0];
            massage = HomeSystem.instance.UpdateCanBuildingButtonMassage();
        }
        else if (tips == HomeSystem.instance.buildingUpCanBuildingButton.gameObject)
        {
            title = DateFile.instance.massageDate[23][0];
            massage = HomeSystem.instance.UpdateCanUpButtonMassage();
        }
        else if (makeTyp >= 0)
        {
            title = DateFile.instance.massageDate[7011][3].Split('|')[makeTyp];
            massage = MakeSystem.instance.buttonMassage;
        }
        // Any object that is none of these buttons, or a button with no reason, ends here and
        // leaves the window closed.
        if (massage == "")
        {
            return false;
        }
        informationName.text = title;
        informationMassage.text = massage;
        return true;
    }

    public void UpdateMianPlaceMassage(int partId, int placeId)
    {
        informationName.text = DateFile.instance.GetNewMapDate(partId, placeId, 98) + "\n" + DateFile.instance.SetColoer(10003, DateFile.instance.GetNewMapDate(partId, placeId, 0));
        int[] placeResource = DateFile.instance.GetPlaceResource(partId, placeId);
        string massage = "";
        for (int i = 0; i < 8; i++)//0-5 为资源, 6、7 为文化与安定 (资源表 8、9)
        {
            // Each line is a coloured dot, the resource name with a full-width colon, and the
            // place's amount from slot i of GetPlaceResource.
            massage += string.Format("{0}{1}{2}\n", Dit(), DateFile.instance.resourceDate[i < 6 ? i : i + 2][0] + Mut(), placeResource[i]);
        }
        informationMassage.text = massage;
    }

    public string SetMassageTitle(int massageId, int key, int index, int colorId)
    {
        // Colours the index-th '|' part of the message entry and ends it with a line break.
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
