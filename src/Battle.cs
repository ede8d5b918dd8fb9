using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Battle : MonoBehaviour
{
    public static Battle instance;

    // the actors next to the player on the map, nearest first
    public List<int> nearByActorID = new List<int>();

    private void Awake()
    {
        Battle.instance = this;
    }

    // a place object (an entry of DateFile.placeObjectDate) set to a state on the map; the map here shows no place objects
    public static void SetPlaceObject(object placeObject, int state)
    {
    }
}
