/*
 * Makes a UI icon draggable onto the images in dragDes. Starting a drag spawns a sprite copy under
 * the scene root that follows the pointer, shows and tints every target, and passes the targets
 * with their previous colors to a new DragColor object. The copy is destroyed when the drag ends
 * or when the source is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 可拖动的图标: 拖动时亮起它能放下的目标 (dragDes), 交给 DragColor 在松开时复原颜色并通知 DateFile.DragObjectEnd
public class DragObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public List<Image> dragDes = new List<Image>();
    public int dragObjectTyp;
    public Color dragDesColor = new Color(1f, 0.85f, 0.4f, 1f);

    private GameObject dragIcon;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // With no targets nothing is spawned, so OnDrag and OnEndDrag find dragIcon null and do
        // nothing.
        if (dragDes.Count == 0)
        {
            return;
        }
        Image image = GetComponent<Image>();
        dragIcon = new GameObject("DragIcon");
        dragIcon.transform.SetParent(transform.root, false);
        Image iconImage = dragIcon.AddComponent<Image>();
        iconImage.sprite = image != null ? image.sprite : null;
        // The copy sits under the pointer, so it must not catch UI raycasts meant for the target
        // below it.
        iconImage.raycastTarget = false;
        dragIcon.transform.position = eventData.position;

        List<Color> normalColor = new List<Color>();
        for (int i = 0; i < dragDes.Count; i++)
        {
            // 拖动结束时收起的放下处(仓库、制造、商店的提示图)在拖动开始时显出
            dragDes[i].gameObject.SetActive(true);
            normalColor.Add(dragDes[i].color);
            dragDes[i].color = dragDesColor;
        }
        new GameObject("DragColor").AddComponent<DragColor>().SetColor(dragObjectTyp, dragDes, normalColor);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragIcon != null)
        {
            dragIcon.transform.position = eventData.position;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragIcon != null)
        {
            Destroy(dragIcon);
            dragIcon = null;
        }
    }

    // 放下后图标被收起 (如装备后), 拖动的结束不再传到它, 拖动的影子随之消去
    private void OnDisable()
    {
        OnEndDrag(null);
    }
}
