using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectDate : MonoBehaviour
{
    public static SelectDate instance;
}
