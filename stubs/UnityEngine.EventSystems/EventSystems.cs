// Stand-in for UnityEngine.EventSystems: the pointer event data and the handler interfaces a host calls.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
    public class BaseEventData { }
    /// <summary>
    /// Unity's PointerEventData is built from an EventSystem and carries many more members; this
    /// one has a parameterless constructor and only these fields.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public GameObject pointerDrag, pointerEnter;
        public Vector2 position;
        public InputButton button;
        public enum InputButton { Left, Right, Middle }
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
