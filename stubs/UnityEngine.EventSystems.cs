// Stand-in for Unity's event system (namespace UnityEngine.EventSystems): the pointer handler
// interfaces that the host calls on the object under the player's touch.
namespace UnityEngine.EventSystems {
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
