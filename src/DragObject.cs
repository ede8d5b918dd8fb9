using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DragObject : MonoBehaviour
{
    public List<Image> dragDes = new List<Image>();
}
