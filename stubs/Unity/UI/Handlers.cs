// Stand-in for Unity's event handler interfaces and EventTrigger (UnityEngine.EventSystems).
namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

// Holds no triggers here: the game's menus only carry it, and the mod removes it from its copy.
public class EventTrigger : MonoBehaviour { }
