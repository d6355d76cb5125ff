// Stand-in for Unity's event handler interfaces and EventTrigger (UnityEngine.EventSystems).
namespace UnityEngine.EventSystems;

public interface ISubmitHandler { void OnSubmit(BaseEventData eventData); }
public interface ICancelHandler { void OnCancel(BaseEventData eventData); }
public interface IMoveHandler { void OnMove(AxisEventData eventData); }
public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
public interface IScrollHandler { void OnScroll(PointerEventData eventData); }

// Holds no triggers here: the game's menus only carry it, and the mod removes it from its copy.
public class EventTrigger : MonoBehaviour { }
