using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WindowManage : MonoBehaviour
{
    public static WindowManage instance;
}
