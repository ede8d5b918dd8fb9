/*
 * Draws one plot of the home map and opens its building window, reading partId, placeId and
 * building index from the object's name on every call. UpdateBack picks the ground sprite from map
 * data column 34. UpdateBuilding reads the plot's int array, where slot 0 is the building type (0
 * or less means empty) and slot 1 fills the level text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 太吾村地图上的一个地块, 名为 "HomeMapPlace,partId,placeId,buildingIndex" (HomeSystem.MakeHomeMap)
public class HomeBuilding : MonoBehaviour
{
    public Image placeImage;
    public GameObject buildingButton;
    public Image buildingImage;
    public Text buildingLevelText;
    public GameObject[] buildingStateIcon;

    private int[] GetIndexs()
    {
        // The name needs at least four comma parts, with integers in parts 1 to 3. For example,
        // "HomeMapPlace,2,5,7" gives {2, 5, 7}.
        string[] names = name.Split(',');
        return new int[] { int.Parse(names[1]), int.Parse(names[2]), int.Parse(names[3]) };
    }

    public void UpdateBack()
    {
        int[] indexs = GetIndexs();
        int mapStyle = int.Parse(DateFile.instance.GetNewMapDate(indexs[0], indexs[1], 34));
        placeImage.sprite = GetSprites.instance.homeMapSprites[mapStyle];
    }

    public void UpdateBuilding()
    {
        int[] indexs = GetIndexs();
        int[] building = DateFile.instance.homeBuildingsDate[indexs[0]][indexs[1]][indexs[2]];
        bool haveBuilding = building[0] > 0;
        buildingImage.gameObject.SetActive(haveBuilding);
        buildingLevelText.text = haveBuilding ? building[1].ToString() : "";
        if (haveBuilding)
        {
            buildingImage.sprite = GetSprites.instance.buildingSprites[int.Parse(DateFile.instance.basehomePlaceDate[building[0]][98])];
        }
        // 建造中, 制造中, 升级中, 拆除中 (建筑数据下标 3~6)
        for (int i = 0; i < buildingStateIcon.Length; i++)
        {
            // Icon i reads slot 3 + i, so the array needs at least 3 + Length slots.
            buildingStateIcon[i].SetActive(haveBuilding && building[3 + i] > 0);
        }
    }

    public void ShowBuildingWindow()
    {
        int[] indexs = GetIndexs();
        HomeSystem.instance.ShowBuildingWindow(indexs[0], indexs[1], indexs[2]);
    }
}
