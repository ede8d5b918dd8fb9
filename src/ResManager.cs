/*
 * Loads assets from Unity's Resources folders through the one instance that Awake stores;
 * LoadSprite joins folder and name with a slash, so "Icons" and "a" load "Icons/a".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResManager : MonoBehaviour
{
    public static ResManager inst;

    private void Awake()
    {
        ResManager.inst = this;
    }

    // a new copy of the prefab of that name
    public GameObject LoadPrefab(string prefabName)
    {
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName));
    }

    public Sprite LoadSprite(string folder, string spriteName)
    {
        return Resources.Load<Sprite>(folder + "/" + spriteName);
    }
}
