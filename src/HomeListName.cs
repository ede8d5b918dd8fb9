/*
 * Returns partId and placeId as strings from the object's name: "ListHome,3,12" gives {"3", "12"}.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 太吾村地块列表的一项, 名为 "ListHome,partId,placeId"
public class HomeListName : MonoBehaviour
{
    public string[] homeIndexs
    {
        get
        {
            string[] names = name.Split(',');
            return new string[] { names[1], names[2] };
        }
    }
}
