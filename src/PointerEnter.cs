using UnityEngine;
using UnityEngine.EventSystems;

// grows the object while the pointer is over it, and opens the information window on it (WindowManage.WindowSwitch)
public class PointerEnter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public float changeSize = 1.1f;
    public float restSize = 1f;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (changeSize > 0f)
        {
            transform.localScale = new Vector3(changeSize, changeSize, 1f);
        }
        WindowManage.instance.WindowSwitch(true, gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (restSize > 0f)
        {
            transform.localScale = new Vector3(restSize, restSize, 1f);
        }
        WindowManage.instance.WindowSwitch(false, null);
    }
}
