// Stand-in for Unity's EventSystem and its input module (UnityEngine.EventSystems): the selection, and
// move, submit, cancel, click and scroll delivered as Unity's ExecuteEvents does.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems;

public class EventSystem : UIBehaviour {
    // Enabled systems in order; the first one is current, as in Unity.
    static readonly List<EventSystem> systems = new List<EventSystem>();
    GameObject selected;

    public static EventSystem current => systems.Count > 0 ? systems[0] : null;

    public GameObject currentSelectedGameObject => selected;

    void OnEnable() {
        if (!systems.Contains(this)) systems.Add(this);
    }

    void OnDisable() => systems.Remove(this);
    void OnDestroy() => systems.Remove(this);

    public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

    // The new selection gets OnSelect with the event that chose it (a move, a press, or a plain one).
    public void SetSelectedGameObject(GameObject selected, BaseEventData eventData) {
        if (selected == this.selected) return;
        this.selected = selected;
        Send<ISelectHandler>(selected, h => h.OnSelect(eventData));
    }

    // ---- the input module's part, called by the host (the example) ----

    // Each returns whether a handler received the event.
    public bool Move(MoveDirection direction) {
        var data = new AxisEventData(this) { moveDir = direction };
        return Send<IMoveHandler>(selected, h => h.OnMove(data));
    }

    public bool Submit() {
        var data = new BaseEventData(this);
        return Send<ISubmitHandler>(selected, h => h.OnSubmit(data));
    }

    public bool Cancel() {
        var data = new BaseEventData(this);
        return Send<ICancelHandler>(selected, h => h.OnCancel(data));
    }

    // A press and release at a screen position: the mouse is moved there and held for the press;
    // the press selects the Selectable it lands on (Selectable.OnPointerDown does so for the left
    // button), then the click goes to the first click handler on the target or up its parents.
    public bool Click(GameObject target, PointerEventData.InputButton button, Vector2 position) {
        var data = new PointerEventData(this) { button = button, position = position };
        Input.mousePosition = position;
        Input.SetMouseButton((int)button, true);
        Selectable pressed = target ? target.GetComponentInParent<Selectable>() : null;
        if (button == PointerEventData.InputButton.Left && pressed && pressed.IsActive() && pressed.interactable
            && pressed.navigation.mode != Navigation.Mode.None)
            SetSelectedGameObject(pressed.gameObject, data);
        bool sent = SendUp<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        Input.SetMouseButton((int)button, false);
        return sent;
    }

    public bool Scroll(GameObject target, Vector2 delta) {
        var data = new PointerEventData(this) { scrollDelta = delta, position = Input.mousePosition };
        return SendUp<IScrollHandler>(target, h => h.OnScroll(data));
    }

    // Every active, enabled handler of T on the object gets the call (ExecuteEvents.Execute).
    static bool Send<T>(GameObject target, Action<T> call) where T : class {
        if (!target) return false;
        bool sent = false;
        foreach (Component component in target.GetComponents<Component>()) {
            if (component is not T handler || component is Behaviour b && !b.isActiveAndEnabled) continue;
            call(handler);
            sent = true;
        }
        return sent;
    }

    // The first object from the target up its parents that has a handler (ExecuteEvents.ExecuteHierarchy).
    static bool SendUp<T>(GameObject target, Action<T> call) where T : class {
        for (Transform at = target ? target.transform : null; at; at = at.parent)
            if (Send(at.gameObject, call)) return true;
        return false;
    }
}
