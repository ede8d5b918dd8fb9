using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Battle : MonoBehaviour
{
    public static Battle instance;

    // the actors next to the player on the map, nearest first
    public List<int> nearByActorID = new List<int>();

    // the place objects (an entry of DateFile.placeObjectDate) set on the map, with the state each is shown in
    public static Dictionary<object, int> placeObjects = new Dictionary<object, int>();

    private void Awake()
    {
        Battle.instance = this;
    }

    public static void SetPlaceObject(object placeObject, int state)
    {
        Battle.placeObjects[placeObject] = state;
    }
}
