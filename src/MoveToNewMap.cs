/*
 * Parses a part id and place id from the object's comma-separated name, then moves the world map
 * to that place's stored scene id.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class MoveToNewMap : MonoBehaviour
{
    public void moveToNewMapButton()
    {
        int newPartId= int.Parse(name.Split(',')[1]);
        int newPlaceId= int.Parse(name.Split(',')[2]);
        int newSceneId = DateFile.instance.baseWorldDate[newPartId][newPlaceId][1];
        WorldMapSystem.instance.MoveToMap(newPartId, newPlaceId, newSceneId);
    }
}
