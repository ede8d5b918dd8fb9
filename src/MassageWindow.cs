using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MassageWindow : MonoBehaviour
{
    public static MassageWindow instance;
}
