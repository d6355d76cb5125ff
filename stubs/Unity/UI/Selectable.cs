// Stand-in for Unity's Selectable and Navigation (UnityEngine.UI): selection and explicit navigation.
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public struct Navigation {
    public enum Mode { None = 0, Automatic = 3, Explicit = 4 }

    public Mode mode { get; set; }
    public Selectable selectOnUp { get; set; }
    public Selectable selectOnDown { get; set; }

    public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
}

public class Selectable : UIBehaviour, IMoveHandler, ISelectHandler {
    public enum Transition { None, ColorTint }

    public Navigation navigation { get; set; } = Navigation.defaultNavigation;
    public Transition transition { get; set; } = Transition.ColorTint;
    public bool interactable { get; set; } = true;

    // Only explicit navigation is followed (Unity's automatic modes search by layout, which is not kept).
    public virtual void OnMove(AxisEventData eventData) {
        Selectable next = navigation.mode != Navigation.Mode.Explicit ? null : eventData.moveDir switch {
            MoveDirection.Up => navigation.selectOnUp,
            MoveDirection.Down => navigation.selectOnDown,
            _ => null
        };
        if (next && next.IsActive() && EventSystem.current)
            EventSystem.current.SetSelectedGameObject(next.gameObject, eventData);
    }

    public virtual void OnSelect(BaseEventData eventData) { }
}
