/*
 * Restores the original colors of a set of images once the left mouse button is up, reports the
 * drag's end to DateFile with the stored type, then destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class DragColor : MonoBehaviour
{
    int dragObjectTyp = 0;
    private List<Image> dragDes = new List<Image>();
    private List<Color> normalColor = new List<Color>();
    /// <summary>
    /// Copies both lists, so later changes by the caller don't reach them; normalColor needs an
    /// entry for every index of dragDes.
    /// </summary>
    public void SetColor(int typ, List<Image> des, List<Color> color)
    {
        dragDes = new List<Image>(des);
        normalColor = new List<Color>(color);
        dragObjectTyp = typ;
    }
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
        }
        else
        {
            for (int i = 0; i < dragDes.Count; i++)
            {
                if (dragDes[i] != null && dragDes[i].GetComponent<Image>()!=null)
                {
                    dragDes[i].color = normalColor[i];
                }
            }
            DateFile.instance.DragObjectEnd(dragObjectTyp);
            Destroy(gameObject);
        }
    }
}
