using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Stylemeter.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Stylemeter.Game.Menu;

/// <summary>
/// A centred menu opened from the options screen that manages Stylemeter.
///
/// Keyboard, controller and mouse move one focused row: it glows, plays the
/// menu's cursor sound, and the list scrolls to keep it in view. A row that
/// slides under a pointer at rest does not take the focus.
/// </summary>
internal sealed class ModPanel : MonoBehaviour, IScrollHandler
{
    private const string Guard = "mod menu";

    private const float PanelWidth = 1180f;
    private const float PanelHeight = 900f;
    private const float RowWidth = 980f;

    private const float ViewTop = 188f;
    private const float ViewHeight = 556f;
    private const float MultiplierHeight = 64f;
    private const float SectionHeight = 58f;
    private const float WholeSectionHeight = 46f;
    private const float BonusHeight = 44f;
    private const float RevealMargin = 44f;
    private const float WheelStep = 88f;
    private const float FadeTime = 0.15f;
    private const float ScrollSharpness = 14f;
    private const float GlowAlpha = 0.17f;

    // How long after the pointer stops it still counts as in use.
    private const float MouseRestTime = 0.4f;

    /// <summary>The multipliers the panel offers: quarter steps from 0.25 to 3.</summary>
    private static readonly float[] MultiplierSteps =
        Enumerable.Range(0, (int) Math.Round((3d - MultiplierStep) / MultiplierStep) + 1)
            .Select(index => MultiplierStep + index * MultiplierStep)
            .ToArray();

    /// <summary>
    /// MultiplierSteps holds round((3 - 0.25) / 0.25) + 1 = 12 values, 0.25, 0.5 up to 3.
    /// </summary>
    private const float MultiplierStep = 0.25f;

    /// <summary>The panel, built on first open and kept afterwards.</summary>
    private static ModPanel instance;

    private readonly List<PanelRow> listRows = [];
    private readonly List<PanelRow> shownRows = [];
    private readonly HashSet<BonusGroup> openSections = [];

    /// <summary>Last real mouse motion, to tell hover from arrow keys.</summary>
    private float mouseMovedAt = float.NegativeInfinity;

    /// <summary>
    /// The groups covered while the panel is open, with the alpha each had
    /// before, so UncoverScreen can restore exactly that.
    /// </summary>
    private readonly List<(CanvasGroup group, float alpha)> coveredGroups = [];

    private CanvasGroup fade;
    private RectTransform body;
    private RectTransform content;
    private Font font;
    private Font titleFont;
    private PanelRow multiplierRow;
    private PanelRow focus;
    private MenuScreen screen;
    private MenuButton returnTo;
    private bool wasScreenInteractable;
    private bool isOpen;
    private bool isSelectSoundMuted;
    private bool isFocusReturnPending;
    private Vector3 lastMousePosition;
    private float scroll;
    private float targetScroll;
    private float contentHeight;
    private Action tick;

    private static StyleSettings Settings => EngineHost.Engine.Settings;

    /// <summary>
    /// Opens the panel, covering <paramref name="screen"/>.
    /// </summary>
    public static void Open(MenuScreen screen, MenuButton returnTo)
    {
        HookGuard.Run(Guard, () =>
        {
            // Unity's bool test, so a destroyed panel counts as missing and is rebuilt. If Create
            // throws, instance keeps its previous value.
            if (!instance)
            {
                instance = Create(screen);
            }

            instance.Show(screen, returnTo);
        });
    }

    /// <summary>Builds and lays out the panel.</summary>
    private static ModPanel Create(MenuScreen screen)
    {
        GameObject root = new("Stylemeter Panel", typeof(RectTransform));
        // The panel is built once and kept across scene loads.
        DontDestroyOnLoad(root);

        Canvas canvas = root.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // Drawn above the game's own menu canvases.
        canvas.sortingOrder = 1000;

        CanvasScaler scaler = root.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1920, 1080);
        // Scales by height alone against 1080, so the 900-high panel keeps the same share of the
        // screen at any aspect ratio.
        scaler.matchWidthOrHeight = 1;
        root.AddComponent<GraphicRaycaster>();

        ModPanel panel = root.AddComponent<ModPanel>();

        try
        {
            panel.Build(screen);
        }
        catch
        {
            // A half-built panel must not be cached as though it were whole.
            Destroy(root);
            throw;
        }

        // Stays hidden until Show activates it.
        root.SetActive(false);
        return panel;
    }

    private void Awake()
    {
        // Cached once so Update passes the same delegate every frame instead of converting the
        // method group, which would allocate a new delegate each time. AddComponent runs Awake at
        // once on the active object, so this is set before Build.
        tick = Tick;
    }

    private void Update()
    {
        // Runs while open and also while a closed panel is still fading out, so the fade can reach
        // zero and deactivate the object.
        if (fade && (isOpen || fade.alpha > 0))
        {
            HookGuard.Run(Guard, tick);
        }
    }

    private void Tick()
    {
        float delta = Time.unscaledDeltaTime;

        // Moves 1/FadeTime of the way per second, so a full fade in or out takes 0.15 seconds
        // whatever the frame rate.
        fade.alpha = Mathf.MoveTowards(fade.alpha, isOpen ? 1f : 0f, delta / FadeTime);

        // Deactivates only after the fade-out has finished, and returns before touching the scroll
        // or the glow.
        if (!isOpen && fade.alpha <= 0f)
        {
            gameObject.SetActive(false);
            return;
        }

        // The game has taken the options screen away: step aside with it.
        if (isOpen && !IsScreenShowing())
        {
            Leave();
        }

        // Checked again because Leave above clears isOpen; once the panel is leaving it must not
        // pull the selection back onto its rows.
        if (isOpen)
        {
            KeepFocus();
        }

        // Frame-rate independent easing: each frame closes 1 - e^(-14·dt) of the gap, about 21% at
        // 60 fps and about 38% at 30 fps, so the scroll settles in the same time at any frame
        // rate.
        scroll = Mathf.Lerp(scroll, targetScroll, 1f - Mathf.Exp(-ScrollSharpness * delta));
        content.anchoredPosition = new Vector2(0, scroll);

        // Fades the focused row's glow in.
        if (focus)
        {
            Color glow = focus.Glow.color;
            // The glow rises at GlowAlpha per FadeTime, so it goes from 0 to 0.17 in 0.15 seconds,
            // as long as the panel fade takes.
            glow.a = Mathf.MoveTowards(glow.a, GlowAlpha, delta * GlowAlpha / FadeTime);
            focus.Glow.color = glow;
        }
    }

    public void OnScroll(PointerEventData eventData)
    {
        if (!isOpen)
        {
            return;
        }

        targetScroll -= eventData.scrollDelta.y * WheelStep;
        ClampScroll();
    }

    /// <summary>Shows the panel and hands it to the keyboard and controller.</summary>
    private void Show(MenuScreen optionsScreen, MenuButton button)
    {
        screen = optionsScreen;
        returnTo = button;
        // Set before Refresh so Paint draws the multiplier row as focused from the first frame.
        focus = multiplierRow;
        lastMousePosition = Input.mousePosition;
        // A pointer resting over a row at open time does not count as in use, so it cannot take
        // the focus from the multiplier.
        mouseMovedAt = float.NegativeInfinity;

        Refresh();
        // Reset before Relayout, whose ClampScroll then bounds it against the new content height.
        scroll = targetScroll = 0;
        Relayout();

        CanvasGroup cover = screen.ScreenCanvasGroup;
        // Read before the screen is made non-interactive, so Close and Leave restore what it was,
        // not false.
        wasScreenInteractable = cover && cover.interactable;

        if (cover)
        {
            cover.interactable = false;
        }

        CoverScreen();

        gameObject.SetActive(true);
        fade.blocksRaycasts = true;
        fade.interactable = true;
        isOpen = true;
        // The SetSelectedGameObject below reaches OnRowSelected; the flag keeps that first
        // selection silent.
        isSelectSoundMuted = true;

        if (EventSystem.current)
        {
            EventSystem.current.SetSelectedGameObject(multiplierRow.gameObject);
        }
    }

    /// <summary>Restores the options screen and puts the cursor back on its button.</summary>
    public void Close()
    {
        if (!isOpen)
        {
            return;
        }

        Hide();

        CanvasGroup cover = screen ? screen.ScreenCanvasGroup : null;

        if (cover)
        {
            cover.interactable = wasScreenInteractable;
        }

        Sound(audio => audio.PlayCancel());

        if (returnTo)
        {
            // Highlighted without a sound so the cancel sound above is the only one played.
            UIManager.HighlightSelectableNoSound(returnTo);
        }
    }

    /// <summary>
    /// Puts the selection back on the focused row, silently, whenever it has
    /// left the panel or a row slid under a pointer at rest.
    /// </summary>
    private void KeepFocus()
    {
        EventSystem events = EventSystem.current;

        if (!events)
        {
            return;
        }

        GameObject selected = events.currentSelectedGameObject;

        // A selection inside the panel is left alone, unless OnRowSelected turned away a hover and
        // asked for the focus back.
        if (selected && selected.transform.IsChildOf(transform) && !isFocusReturnPending)
        {
            return;
        }

        isFocusReturnPending = false;
        isSelectSoundMuted = true;
        // Falls back to the multiplier row when no row is focused or the focused one has been
        // destroyed.
        events.SetSelectedGameObject((focus ? focus : multiplierRow).gameObject);
    }

    /// <summary>
    /// Whether the pointer has actually been used. The left button always counts;
    /// motion counts while it is still happening, and for a moment after it
    /// stops, so a click that little bit slower than the motion is still one.
    /// </summary>
    private bool IsMouseInUse()
    {
        Vector3 position = Input.mousePosition;

        // Also records the new position, so each call measures motion since the previous one.
        if (position != lastMousePosition)
        {
            lastMousePosition = position;
            mouseMovedAt = Time.unscaledTime;
        }

        // With MouseRestTime at 0.4, a pointer that stopped 0.3 seconds ago still counts; after
        // 0.5 seconds it only counts while the left button is held.
        return Input.GetMouseButton(0) || Time.unscaledTime - mouseMovedAt <= MouseRestTime;
    }

    /// <summary>
    /// Whether the options screen is still the one on show: it is active, the
    /// menu state is the options menu, and its canvas group, if it has one,
    /// is fully shown rather than fading out.
    /// </summary>
    private bool IsScreenShowing()
    {
        // The alpha past which the menu reads as one still in use.
        const float ShowingAt = 0.99f;

        if (!screen || !screen.isActiveAndEnabled)
        {
            return false;
        }

        CanvasGroup cover = screen.ScreenCanvasGroup;
        UIManager ui = UIManager.instance;

        return (!cover || cover.alpha > ShowingAt) && ui
            && ui.menuState == GlobalEnums.MainMenuState.OPTIONS_MENU;
    }

    /// <summary>Steps aside when the game takes the options screen away. No sound: the game plays its own.</summary>
    private void Leave()
    {
        Hide();

        CanvasGroup cover = screen ? screen.ScreenCanvasGroup : null;

        // Only hand interactability back while the screen is fully shown;
        // during its fade-out the game owns that state.
        if (cover && screen.isActiveAndEnabled && cover.alpha > 0.99f)
        {
            cover.interactable = wasScreenInteractable;
        }

        EventSystem events = EventSystem.current;
        GameObject selected = events ? events.currentSelectedGameObject : null;

        // The panel is going away, so none of its rows may stay selected.
        if (selected && selected.transform.IsChildOf(transform))
        {
            // Cleared rather than moved, because the game chooses what to select on the screen it
            // shows next.
            events.SetSelectedGameObject(null);
        }
    }

    /// <summary>Everything the panel does when it goes, whichever way it goes.</summary>
    private void Hide()
    {
        isOpen = false;
        fade.blocksRaycasts = false;
        fade.interactable = false;
        // Every way out of the panel goes through here, so covered groups are always restored once
        // and the list is emptied.
        UncoverScreen();
    }

    /// <summary>
    /// Hides every active child of the options screen by its alpha, remembering
    /// each value so UncoverScreen can restore it. Alpha rather than active
    /// state, so the game's own flow keeps control of them.
    /// </summary>
    private void CoverScreen()
    {
        coveredGroups.Clear();

        foreach (Transform child in screen.transform)
        {
            // Inactive children are skipped; covering them would record alphas the game may never
            // expect to find restored.
            if (!child.gameObject.activeSelf)
            {
                continue;
            }

            CanvasGroup group = child.GetComponent<CanvasGroup>();

            if (!group)
            {
                // A child with no CanvasGroup gets one so it can be hidden by alpha; it is left in
                // place after uncovering.
                group = child.gameObject.AddComponent<CanvasGroup>();
            }

            coveredGroups.Add((group, group.alpha));
            group.alpha = 0f;
        }
    }

    private void UncoverScreen()
    {
        foreach ((CanvasGroup group, float alpha) in coveredGroups)
        {
            // A group destroyed while covered is skipped.
            if (group)
            {
                group.alpha = alpha;
            }
        }

        coveredGroups.Clear();
    }

    /// <summary>
    /// Reacts to a row gaining focus: moves the glow, scrolls the row into
    /// view and plays the cursor sound.
    /// </summary>
    public void OnRowSelected(PanelRow row, BaseEventData eventData)
    {
        // A row that slid under a pointer at rest is not chosen: the selection
        // goes back to the focused row.
        if (eventData is PointerEventData && !IsMouseInUse() && focus && focus != row)
        {
            // Focus, glow and sound are left unchanged; KeepFocus puts the selection back on the
            // next Tick, silently.
            isFocusReturnPending = true;
            return;
        }

        PanelRow previous = focus;
        focus = row;

        if (previous && previous != row)
        {
            Paint(previous);
        }

        Paint(row);

        // The multiplier row is not in the scrolling list, so there is nothing to scroll to.
        if (row.Kind != RowKind.Multiplier)
        {
            Reveal(row);
        }

        // The first selection after the panel opens, or after focus is put
        // back, is silent.
        if (isSelectSoundMuted)
        {
            isSelectSoundMuted = false;
            return;
        }

        Sound(audio => audio.PlaySelect());
    }

    /// <summary>
    /// Acts on a pressed row according to its kind.
    /// </summary>
    public void Activate(PanelRow row)
    {
        if (!isOpen)
        {
            return;
        }

        switch (row.Kind)
        {
            case RowKind.Multiplier:
                // Pressing the multiplier cycles: from 3 it wraps to 0.25.
                StepMultiplier(+1, wraps: true);
                break;

            case RowKind.Section:
                SetSectionOpen(row, !openSections.Contains(row.Group));
                break;

            case RowKind.WholeSection:
                ToggleSection(row.Group);
                break;

            case RowKind.Bonus:
                Settings.Toggle(row.Bonus.Name);
                Sound(audio => audio.PlaySubmit());
                break;
        }

        // Redrawn after every kind of press, so counts and colours always match the settings.
        Refresh();
    }

    /// <summary>
    /// Handles a mouse press on a row: the multiplier steps toward the side
    /// that was pressed, any other row is activated.
    /// </summary>
    public void Click(PanelRow row, PointerEventData eventData)
    {
        if (row.Kind != RowKind.Multiplier)
        {
            Activate(row);
            return;
        }

        // Left of the value's middle steps down, right of it steps up.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            row.Value.rectTransform, eventData.position, eventData.pressEventCamera, out Vector2 point);

        // The point is relative to the value text's pivot, its centre by default, so a negative x
        // is the left half.
        Adjust(row, point.x < 0 ? -1 : +1);
    }

    /// <summary>Handles Left and Right on a row; the multiplier stops at the ends of its range.</summary>
    public void Adjust(PanelRow row, int direction)
    {
        if (!isOpen)
        {
            return;
        }

        switch (row.Kind)
        {
            case RowKind.Multiplier:
                StepMultiplier(direction, wraps: false);
                break;

            case RowKind.Section:
                // Right opens a section and Left closes it.
                if (openSections.Contains(row.Group) != direction > 0)
                {
                    SetSectionOpen(row, direction > 0);
                }

                break;

            default:
                // Other rows treat Left and Right as a press.
                Activate(row);
                // Returns rather than breaking, because Activate has already refreshed.
                return;
        }

        Refresh();
    }

    /// <summary>
    /// Opens or closes a section and keeps its header in view.
    /// </summary>
    private void SetSectionOpen(PanelRow section, bool isOpening)
    {
        if (isOpening)
        {
            openSections.Add(section.Group);
        }
        else
        {
            openSections.Remove(section.Group);
        }

        // Relaid out before Reveal so the scroll is clamped against the new content height.
        Relayout();
        Reveal(section);
        Sound(audio => audio.PlaySubmit());
    }

    /// <summary>
    /// Steps to the adjacent multiplier, or wraps at the end of the range.
    /// </summary>
    private void StepMultiplier(int direction, bool wraps)
    {
        float current = Settings.PointsMultiplier;
        // The 0.001 tolerance keeps float error from treating the current step as a neighbour. A
        // value off the grid lands on the nearest step that way: from 1.1, up gives 1.25 and down
        // gives 1.0. NaN marks that there is no step in that direction.
        float next = direction > 0
            ? MultiplierSteps.Where(step => step > current + 0.001f).DefaultIfEmpty(float.NaN).First()
            : MultiplierSteps.Where(step => step < current - 0.001f).DefaultIfEmpty(float.NaN).Last();

        if (float.IsNaN(next) && wraps)
        {
            next = direction > 0 ? MultiplierSteps[0] : MultiplierSteps[^1];
        }

        // Without wrapping, at 0.25 going down or at 3 going up nothing changes and no sound
        // plays.
        if (float.IsNaN(next))
        {
            return;
        }

        Settings.PointsMultiplier = next;
        Sound(audio => audio.PlaySlider());
    }

    /// <summary>Turns every bonus in a section off, or every one on.</summary>
    private static void ToggleSection(BonusGroup group)
    {
        List<string> names = SectionNames(group);

        // A section fully on turns off; every other state, a part-on section
        // included, turns fully on.
        if (IsSectionFullyOn(group))
        {
            Settings.Disable(names);
        }
        else
        {
            Settings.Enable(names);
        }

        Sound(audio => audio.PlaySubmit());
    }

    private static List<string> SectionNames(BonusGroup group)
    {
        return Bonuses.Catalog.Where(bonus => bonus.Group == group).Select(bonus => bonus.Name).ToList();
    }

    private static bool IsSectionFullyOn(BonusGroup group)
    {
        return SectionNames(group).All(Settings.IsEnabled);
    }

    /// <summary>Redraws every on, off or count.</summary>
    private void Refresh()
    {
        float multiplier = Settings.PointsMultiplier;
        // Invariant culture keeps the decimal point in every locale; "0.##" shows 1 as "×1" and
        // 1.25 as "×1.25".
        multiplierRow.Value.text = "×" + multiplier.ToString("0.##", CultureInfo.InvariantCulture);
        multiplierRow.Value.color = Mathf.Approximately(multiplier, 1f)
            ? PanelArt.Ink
            : PanelArt.Gold;

        // The arrows follow the value: full gold where it can move, faded
        // where stepping would do nothing.
        multiplierRow.LeftArrow.color = Faded(PanelArt.Gold, multiplier > MultiplierSteps[0] + 0.001f);
        // The 0.001 margins match StepMultiplier's, so an arrow fades exactly when a step that way
        // would do nothing.
        multiplierRow.RightArrow.color = Faded(PanelArt.Gold, multiplier < MultiplierSteps[^1] - 0.001f);

        foreach (PanelRow row in listRows)
        {
            switch (row.Kind)
            {
                case RowKind.Section:
                    List<string> names = SectionNames(row.Group);
                    int count = names.Count;
                    int enabled = names.Count(Settings.IsEnabled);

                    // An empty section has count 0 and shows OFF.
                    row.Value.text = enabled == 0 ? "OFF" : $"{enabled}/{count}";
                    row.Value.color = enabled == 0 ? PanelArt.Off : enabled == count ? PanelArt.Dim : PanelArt.Gold;
                    row.Chevron.rectTransform.localEulerAngles =
                        new Vector3(0, 0, openSections.Contains(row.Group) ? -90 : 0);
                    break;

                case RowKind.WholeSection:
                    List<string> section = SectionNames(row.Group);
                    bool all = section.All(Settings.IsEnabled);
                    bool none = !section.Any(Settings.IsEnabled);

                    row.Value.text = all ? "ON" : none ? "OFF" : "PARTIAL";
                    row.Value.color = all ? PanelArt.Gold : none ? PanelArt.Off : PanelArt.Dim;
                    break;

                case RowKind.Bonus:
                    bool enabledNow = Settings.IsEnabled(row.Bonus.Name);

                    row.Value.text = enabledNow ? "ON" : "OFF";
                    row.Value.color = enabledNow ? PanelArt.Gold : PanelArt.Off;
                    break;
            }

            // Repainted here too, so a bonus toggled off is dimmed at once.
            Paint(row);
        }

        Paint(multiplierRow);
    }

    /// <summary>Colours a row's label, dimming a bonus that is off, and clears the glow of an unfocused row.</summary>
    private void Paint(PanelRow row)
    {
        bool isFocused = row == focus;

        // An unfocused row loses its glow at once.
        if (!isFocused)
        {
            row.Glow.color = new Color(PanelArt.Gold.r, PanelArt.Gold.g, PanelArt.Gold.b, 0);
        }

        // Section headers stand out in gold; a bonus that is off is dimmed.
        Color labelColor = row.Kind switch
        {
            RowKind.Section => PanelArt.Gold,
            _ => row.Kind == RowKind.Bonus && !Settings.IsEnabled(row.Bonus.Name) ? PanelArt.Dim : PanelArt.Ink,
        };

        // The focused row's label is lightened 35% toward white, whatever its colour.
        row.Label.color = isFocused ? Color.Lerp(labelColor, Color.white, 0.35f) : labelColor;
    }

    /// <summary>
    /// Re-packs the rows into view after a section opens or closes, and
    /// points each one at its neighbours. A closed section's bonuses take
    /// no space and cannot be reached.
    /// </summary>
    private void Relayout()
    {
        shownRows.Clear();
        // The multiplier row leads the navigation order but takes no space in the list, since it
        // sits outside the content.
        shownRows.Add(multiplierRow);

        float top = 0;

        foreach (PanelRow row in listRows)
        {
            // Section headers always show; whole-section and bonus rows only while their section
            // is open.
            bool isShown = row.Kind == RowKind.Section || openSections.Contains(row.Group);
            row.gameObject.SetActive(isShown);

            if (!isShown)
            {
                continue;
            }

            row.Top = top;
            // Rows are packed from the top edge: with three closed sections of 58 each, the Tops
            // are 0, 58 and 116 and the content is 174 high.
            row.Rect.anchoredPosition = new Vector2(0, -top - row.Height / 2);
            top += row.Height;
            shownRows.Add(row);
        }

        contentHeight = top;
        content.sizeDelta = new Vector2(RowWidth, contentHeight);

        for (int index = 0; index < shownRows.Count; index++)
        {
            // Up and down wrap: with four shown rows, Up from the multiplier at index 0 goes to
            // index 3, and Down from index 3 returns to 0.
            shownRows[index].navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = shownRows[(index + shownRows.Count - 1) % shownRows.Count],
                selectOnDown = shownRows[(index + 1) % shownRows.Count],
            };
        }

        ClampScroll();
    }

    /// <summary>Scrolls the smallest amount that brings a row fully into view.</summary>
    private void Reveal(PanelRow row)
    {
        // The margin leaves a row's neighbour partly in view. For a row at Top 600, 44 high, with
        // the scroll at 0: 600 + 44 + 44 = 688 exceeds 556, so the scroll target becomes 132.
        if (row.Top - RevealMargin < targetScroll)
        {
            targetScroll = row.Top - RevealMargin;
        }
        else if (row.Top + row.Height + RevealMargin > targetScroll + ViewHeight)
        {
            targetScroll = row.Top + row.Height + RevealMargin - ViewHeight;
        }

        ClampScroll();
    }

    private void ClampScroll()
    {
        // Content shorter than the 556-high view cannot scroll and stays at 0.
        targetScroll = Mathf.Clamp(targetScroll, 0, Mathf.Max(0, contentHeight - ViewHeight));
    }

    /// <summary>Plays through the menu's own audio player.</summary>
    private static void Sound(Action<MenuAudioController> play)
    {
        UIManager ui = UIManager.instance;

        // With no menu audio player, nothing is played.
        if (ui && ui.uiAudioPlayer)
        {
            play(ui.uiAudioPlayer);
        }
    }

    private static Color Faded(Color color, bool isActive) =>
        new(color.r, color.g, color.b, isActive ? 1f : 0.25f);

    /// <summary>Builds the whole panel in code.</summary>
    private void Build(MenuScreen optionsScreen)
    {
        // Fonts are borrowed from the options screen, with Unity's built-in
        // font as a fallback.
        MenuButton anyButton = optionsScreen.GetComponentInChildren<MenuButton>(true);
        Text anyText = anyButton ? anyButton.GetComponentInChildren<Text>(true) : null;
        font = anyText && anyText.font ? anyText.font : Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");

        Transform optionsTitle = optionsScreen.transform.Find("Title");
        Text titleText = optionsTitle ? optionsTitle.GetComponent<Text>() : null;
        titleFont = titleText && titleText.font ? titleText.font : font;

        fade = gameObject.AddComponent<CanvasGroup>();
        // Starts transparent and ignoring the pointer; Show turns raycasts on.
        fade.alpha = 0f;
        fade.blocksRaycasts = false;

        // Dims the menu behind the panel.
        Image scrim = NewRect("Dim", transform).gameObject.AddComponent<Image>();
        // Stretched over the whole screen, so while the panel blocks raycasts the menu behind
        // cannot be clicked.
        Stretch(scrim.rectTransform);
        scrim.color = new Color(0, 0, 0, 0.62f);

        // The body is framed with the panel's sliced frame sprite.
        body = NewRect("Body", transform);
        body.sizeDelta = new Vector2(PanelWidth, PanelHeight);

        Image cardImage = body.gameObject.AddComponent<Image>();
        cardImage.sprite = PanelArt.Frame;
        cardImage.type = Image.Type.Sliced;

        Text title = NewText(body, "Title", 60, TextAnchor.MiddleCenter);
        title.font = titleFont;
        title.text = "Stylemeter".ToUpperInvariant();
        Place(title.rectTransform, new Vector2(0, 386), new Vector2(PanelWidth, 80));

        // A shadow keeps the title readable over the dimmed menu.
        Shadow titleShadow = title.gameObject.AddComponent<Shadow>();
        titleShadow.effectColor = new Color(0, 0, 0, 0.7f);
        titleShadow.effectDistance = new Vector2(2, -2);

        AddOrnament(optionsScreen);

        // The multiplier sits above the scrolling list.
        multiplierRow = NewRow(body, RowKind.Multiplier, MultiplierHeight);
        multiplierRow.Rect.anchoredPosition = new Vector2(0, 255);

        multiplierRow.Label = NewText(multiplierRow.Rect, "Label", 34, TextAnchor.MiddleLeft);
        multiplierRow.Label.text = "Points multiplier";
        PlaceInRow(multiplierRow.Label, 24, 600);

        multiplierRow.LeftArrow = NewArrow(multiplierRow.Rect, 766, 180);

        multiplierRow.Value = NewText(multiplierRow.Rect, "Value", 34, TextAnchor.MiddleCenter);
        PlaceInRow(multiplierRow.Value, 784, 140);

        multiplierRow.RightArrow = NewArrow(multiplierRow.Rect, 940, 0);

        AddRule(body, 212);
        AddRule(body, -382);

        RectTransform view = NewRect("View", body);
        view.anchoredPosition = new Vector2(0, -90);
        view.sizeDelta = new Vector2(RowWidth + 40, ViewHeight);
        // The softness fades rows in and out at the top and bottom edges of the view.
        view.gameObject.AddComponent<RectMask2D>().softness = new Vector2Int(0, 18);

        content = NewRect("Content", view);
        content.anchorMin = content.anchorMax = new Vector2(0.5f, 1);
        // Pinned to the view's top edge, so a positive anchored y scrolls the list up.
        content.pivot = new Vector2(0.5f, 1);

        BuildList();

        Text hint = NewText(body, "Hint", 21, TextAnchor.MiddleCenter);
        hint.text = "Select: open or switch     Left, Right: change     Back: close";
        hint.color = PanelArt.Dim;
        Place(hint.rectTransform, new Vector2(0, -404), new Vector2(PanelWidth - 60, 30));

        Text version = NewText(body, "Version", 17, TextAnchor.MiddleRight);
        version.color = new Color(PanelArt.Dim.r, PanelArt.Dim.g, PanelArt.Dim.b, 0.6f);
        version.text = "0.4.1";
        Place(version.rectTransform, new Vector2(PanelWidth / 2 - 110, -428), new Vector2(160, 24));
    }

    private void BuildList()
    {
        // Catalog order, each section's header and whole-section row before its members.
        foreach (BonusGroup group in Bonuses.Catalog.Select(bonus => bonus.Group).Distinct())
        {
            PanelRow section = NewRow(content, RowKind.Section, SectionHeight);
            section.Group = group;

            section.Chevron = NewImage(section.Rect, "Chevron", PanelArt.Arrow, new Vector2(18, 18));
            section.Chevron.color = PanelArt.Gold;
            section.Chevron.rectTransform.anchoredPosition = new Vector2(-460, 0);

            section.Label = NewText(section.Rect, "Label", 32, TextAnchor.MiddleLeft);
            section.Label.text = PanelText.Section(group);
            PlaceInRow(section.Label, 56, 700);

            section.Value = NewText(section.Rect, "Value", 24, TextAnchor.MiddleRight);
            PlaceInRow(section.Value, 760, 200);

            listRows.Add(section);

            PanelRow whole = NewRow(content, RowKind.WholeSection, WholeSectionHeight);
            whole.Group = group;

            whole.Label = NewText(whole.Rect, "Label", 25, TextAnchor.MiddleLeft);
            whole.Label.text = "Whole section";
            whole.Label.fontStyle = FontStyle.Italic;
            PlaceInRow(whole.Label, 84, 600);

            whole.Value = NewText(whole.Rect, "Value", 24, TextAnchor.MiddleRight);
            PlaceInRow(whole.Value, 760, 200);

            listRows.Add(whole);

            foreach (BonusDef bonus in Bonuses.Catalog.Where(row => row.Group == group))
            {
                PanelRow row = NewRow(content, RowKind.Bonus, BonusHeight);
                row.Group = group;
                row.Bonus = bonus;

                row.Label = NewText(row.Rect, "Label", 27, TextAnchor.MiddleLeft);
                row.Label.text = bonus.Name;
                PlaceInRow(row.Label, 84, 620);

                // The points the event awards.
                row.Points = NewText(row.Rect, "Points", 21, TextAnchor.MiddleRight);
                // Invariant culture with no decimals: 25 shows as "+25".
                row.Points.text = "+" + bonus.Points.ToString("0", CultureInfo.InvariantCulture);
                row.Points.color = PanelArt.Dim;
                PlaceInRow(row.Points, 650, 100);

                row.Value = NewText(row.Rect, "Value", 24, TextAnchor.MiddleRight);
                PlaceInRow(row.Value, 760, 200);

                listRows.Add(row);
            }
        }
    }

    /// <summary>Builds one row: a glow that lights when focused, behind the label and the value.</summary>
    private PanelRow NewRow(RectTransform parent, RowKind kind, float height)
    {
        RectTransform rect = NewRect(kind.ToString(), parent);

        // Top-anchored so Relayout can pack rows exactly, because a closed
        // section leaves no gap behind.
        if (parent == content)
        {
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 1);
        }

        rect.sizeDelta = new Vector2(RowWidth, height);

        // This image is the row's pointer target as well as its glow; the texts and images on top
        // have raycasts off.
        Image plate = rect.gameObject.AddComponent<Image>();
        plate.sprite = PanelArt.Glow;
        plate.color = new Color(PanelArt.Gold.r, PanelArt.Gold.g, PanelArt.Gold.b, 0);

        PanelRow row = rect.gameObject.AddComponent<PanelRow>();
        row.Panel = this;
        row.Kind = kind;
        row.Rect = rect;
        row.Glow = plate;
        row.Height = height;

        // The glow alone shows focus.
        row.transition = Selectable.Transition.None;

        return row;
    }

    /// <summary>The vanilla fleur, scaled down, so the panel carries the game's own ornaments.</summary>
    private void AddOrnament(MenuScreen optionsScreen)
    {
        Image original = optionsScreen.topFleur
            ? optionsScreen.topFleur.GetComponent<Image>()
            : null;

        if (!original || !original.sprite)
        {
            // When the options screen has no fleur sprite, a plain rule takes its place.
            AddRule(body, 330);
            return;
        }

        // Scaled from the original's own size.
        Vector2 size = original.rectTransform.rect.size * 0.6f;

        Image ornament = NewImage(body, "Fleur", original.sprite, size);
        ornament.preserveAspect = true;
        ornament.rectTransform.anchoredPosition = new Vector2(0, 322);
    }

    private void AddRule(RectTransform parent, float y)
    {
        Image rule = NewImage(parent, "Rule", PanelArt.Rule, new Vector2(RowWidth, 4));
        rule.color = new Color(PanelArt.Gold.r, PanelArt.Gold.g, PanelArt.Gold.b, 0.55f);
        rule.rectTransform.anchoredPosition = new Vector2(0, y);
    }

    /// <summary>One end of the multiplier's row: an arrow each side, value between them.</summary>
    private Image NewArrow(RectTransform row, float left, float rotation)
    {
        Image arrow = NewImage(row, "Arrow", PanelArt.Arrow, new Vector2(22, 22));
        // left is measured from the row's left edge and turned into an offset from its centre: 766
        // - 490 = 276.
        arrow.rectTransform.anchoredPosition = new Vector2(left - RowWidth / 2, 0);
        arrow.rectTransform.localEulerAngles = new Vector3(0, 0, rotation);

        return arrow;
    }

    private Text NewText(RectTransform parent, string name, int size, TextAnchor alignment)
    {
        Text text = NewRect(name, parent).gameObject.AddComponent<Text>();
        text.font = font;
        text.fontSize = size;
        text.alignment = alignment;
        text.color = PanelArt.Ink;
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.verticalOverflow = VerticalWrapMode.Overflow;
        // Texts do not catch the pointer, so presses land on the row underneath.
        text.raycastTarget = false;

        return text;
    }

    private static Image NewImage(RectTransform parent, string name, Sprite sprite, Vector2 size)
    {
        Image image = NewRect(name, parent).gameObject.AddComponent<Image>();
        image.sprite = sprite;
        image.raycastTarget = false;
        image.rectTransform.sizeDelta = size;

        return image;
    }

    private static RectTransform NewRect(string name, Transform parent)
    {
        RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        rect.SetParent(parent, false);

        return rect;
    }

    private static void Stretch(RectTransform rect)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
    }

    private static void Place(RectTransform rect, Vector2 position, Vector2 size)
    {
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
    }

    /// <summary>Centres a text in a column of the row, coordinates being from its middle.</summary>
    private static void PlaceInRow(Text text, float left, float width)
    {
        // With left 24 and width 600 the text's centre sits at 24 + 300 - 490 = -166. The height
        // is fixed at 60, more than any row, and overflow is on.
        Place(text.rectTransform, new Vector2(left + width / 2 - RowWidth / 2, 0), new Vector2(width, 60));
    }
}
