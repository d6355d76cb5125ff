// Stand-in for the game's UIManager: the menu state, the menu sounds, silent highlighting and the Options screen, built in Awake.
using System.Runtime.CompilerServices;
using GlobalEnums;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {
    public static UIManager instance;

    public MenuScreen optionsMenuScreen;
    public MainMenuState menuState;
    public MenuAudioController uiAudioPlayer;

    void Awake() {
        instance = this;
        DontDestroyOnLoad(gameObject);
        uiAudioPlayer = Child("UIAudioPlayer", transform).AddComponent<MenuAudioController>();
        BuildOptions();
    }

    // OptionsMenuScreen (hidden): Title, Content/KeyboardOptions/KeyboardButton/Text, ApplyButton/Text, TopFleur.
    void BuildOptions() {
        GameObject screen = Child("OptionsMenuScreen", transform);
        screen.SetActive(false);
        optionsMenuScreen = screen.AddComponent<MenuScreen>();
        CanvasGroup group = optionsMenuScreen.ScreenCanvasGroup = screen.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        group.interactable = false;
        Child("Title", screen.transform).AddComponent<Text>().text = "Options";
        GameObject row = Child("KeyboardOptions", Child("Content", screen.transform).transform);
        row.AddComponent<MenuButtonListCondition>();
        row.AddComponent<AutoLocalizeTextUI>();
        row.AddComponent<EventTrigger>();
        MenuButton keyboard = Button("KeyboardButton", row.transform, "Keyboard");
        MenuButton back = Button("ApplyButton", screen.transform, "Back");
        optionsMenuScreen.topFleur = Child("TopFleur", screen.transform);
        optionsMenuScreen.topFleur.AddComponent<Image>();
        MenuButtonList list = screen.AddComponent<MenuButtonList>();
        list.Add(keyboard);
        list.Add(back);
    }

    static MenuButton Button(string name, Transform parent, string label) {
        MenuButton button = Child(name, parent).AddComponent<MenuButton>();
        Child("Text", button.transform).AddComponent<Text>().text = label;
        return button;
    }

    static GameObject Child(string name, Transform parent) {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UIGoToOptionsMenu() {
        // Stands in for the game: the Options screen shows, takes the menu state and selects its first button.
        GameObject screen = optionsMenuScreen.gameObject;
        screen.SetActive(true);
        optionsMenuScreen.ScreenCanvasGroup.alpha = 1f;
        optionsMenuScreen.ScreenCanvasGroup.interactable = true;
        optionsMenuScreen.ScreenCanvasGroup.blocksRaycasts = true;
        menuState = MainMenuState.OPTIONS_MENU;
        HighlightSelectableNoSound(screen.GetComponentInChildren<MenuButton>());
    }

    public static void HighlightSelectableNoSound(Selectable selectable) {
        if (EventSystem.current && selectable) EventSystem.current.SetSelectedGameObject(selectable.gameObject);
    }
}
