using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectDate : MonoBehaviour
{
    public static SelectDate instance;

    // the round texts over the actor's and the enemy's side: damage texts rise from their place
    public Text roundText;
    public Transform roundTextTra;
    public Text enemyRoundText;
    public Transform enemyRoundTextTra;

    private void Awake()
    {
        SelectDate.instance = this;
    }
}
