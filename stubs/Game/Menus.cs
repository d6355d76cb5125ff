// Stand-in for the game's menu parts: screens, buttons, the button list, list conditions, localized labels and the menu sounds.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuScreen : MonoBehaviour {
    public CanvasGroup ScreenCanvasGroup;
    public GameObject topFleur;
}

// Submit, or a left click, presses the button.
public class MenuButton : Selectable, ISubmitHandler, IPointerClickHandler {
    public UnityEvent OnSubmitPressed = new UnityEvent();

    public void OnSubmit(BaseEventData eventData) {
        if (interactable) OnSubmitPressed?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (interactable && eventData.button == PointerEventData.InputButton.Left) OnSubmitPressed?.Invoke();
    }
}

public class MenuButtonList : MonoBehaviour {
    class Entry {
        public Selectable selectable;
    }

    Entry[] entries = new Entry[0];

    internal void Add(Selectable selectable) {
        Array.Resize(ref entries, entries.Length + 1);
        entries[entries.Length - 1] = new Entry { selectable = selectable };
    }

    // Stands in for the game: when its screen shows, the list links its buttons top to bottom.
    void OnEnable() {
        for (int i = 0; i < entries.Length; i++) {
            Selectable button = entries[i]?.selectable;
            if (!button) continue;
            button.navigation = new Navigation {
                mode = Navigation.Mode.Explicit,
                selectOnUp = i > 0 ? entries[i - 1]?.selectable : null,
                selectOnDown = i + 1 < entries.Length ? entries[i + 1]?.selectable : null,
            };
        }
    }
}

public class MenuButtonListCondition : MonoBehaviour { }

public class AutoLocalizeTextUI : MonoBehaviour { }

public class MenuAudioController : MonoBehaviour {
    public void PlayCancel() => Console.WriteLine("[menu sound] cancel");

    public void PlaySelect() => Console.WriteLine("[menu sound] select");

    public void PlaySlider() => Console.WriteLine("[menu sound] slider");

    public void PlaySubmit() => Console.WriteLine("[menu sound] submit");
}
