/*
 * Plays sound effect 1 each time a drag on this object ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerDrag : MonoBehaviour, IEndDragHandler
{
    public void OnEndDrag(PointerEventData eventData)
    {
        DateFile.instance.PlayeSE(1);
    }
}
