/*
 * Adds a "Stylemeter" row to the game's Options menu by cloning an existing row when the options
 * screen is about to open. A Harmony prefix on UIManager.UIGoToOptionsMenu calls Attach through
 * HookGuard.Run. Attach clones the row found at SourcePath, strips components the copy inherited
 * from it, and wires its submit event to ModPanel.Open. AddBeforeBack then uses reflection to
 * splice the clone into the private entries array of the screen's MenuButtonList. The static
 * button field holds the clone, so later openings add nothing more while it exists.
 */
using System;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Stylemeter.Game.Menu
{
    /// <summary>
    /// One extra Options menu row, inserted before the Back button.
    /// </summary>
    [HarmonyPatch]
    internal static class OptionsEntry
    {
        /// <summary>
        /// These reflection handles are looked up once and any of them may be null if the game's
        /// types lack these members; Attach checks for that before cloning anything.
        /// </summary>
        private static readonly FieldInfo EntriesField = AccessTools.Field(typeof(MenuButtonList), "entries");
        private static readonly System.Type EntryType = AccessTools.Inner(typeof(MenuButtonList), "Entry");
        private static readonly FieldInfo EntrySelectableField = EntryType == null
            ? null
            : AccessTools.Field(EntryType, "selectable");

        private const string Guard = "mod menu";
        private const string SourcePath = "Content/KeyboardOptions";
        private const string BackButtonName = "ApplyButton";

        private static MenuButton button;

        [HarmonyPrefix, HarmonyPatch(typeof(UIManager), "UIGoToOptionsMenu")]
        private static void BeforeOptionsMenu(UIManager __instance)
        {
            HookGuard.Run(Guard, () => Attach(__instance));
        }

        private static void Attach(UIManager ui)
        {
            MenuScreen screen = ui.optionsMenuScreen;
            // Unity's object test treats a destroyed button as false, so if the clone has been
            // destroyed the next opening builds a new one.
            if (button || !screen) return;

            MenuButtonList list = screen.GetComponent<MenuButtonList>();
            Transform source = screen.transform.Find(SourcePath);
            if (!list || !source || EntriesField == null || EntrySelectableField == null)
            {
                Plugin.Log.LogWarning("Stylemeter: the Options menu changed shape, the Stylemeter button is not added");
                return;
            }

            GameObject copy = Object.Instantiate(source.gameObject, source.parent);
            copy.name = "StylemeterOptions";
            copy.SetActive(true);
            // One past the source's sibling index places the copy directly below the source row in
            // the layout.
            copy.transform.SetSiblingIndex(source.GetSiblingIndex() + 1);

            // Unlike Destroy, DestroyImmediate removes the components at once, so they are already
            // gone when the copy is searched and edited below.
            foreach (MenuButtonListCondition condition in copy.GetComponents<MenuButtonListCondition>())
                Object.DestroyImmediate(condition);
            foreach (AutoLocalizeTextUI text in copy.GetComponentsInChildren<AutoLocalizeTextUI>(true))
                Object.DestroyImmediate(text);
            foreach (EventTrigger trigger in copy.GetComponentsInChildren<EventTrigger>(true))
                Object.DestroyImmediate(trigger);

            MenuButton copied = copy.GetComponentInChildren<MenuButton>(true);
            copied.name = "StylemeterButton";
            copied.GetComponentInChildren<Text>(true).text = "Stylemeter";
            // A new UnityEvent replaces the instance cloned from the source, so submitting the
            // copy runs only the listener added here.
            copied.OnSubmitPressed = new UnityEvent();
            copied.OnSubmitPressed.AddListener(() => ModPanel.Open(screen, copied));

            AddBeforeBack(list, copied);
            button = copied;
        }

        private static void AddBeforeBack(MenuButtonList list, Selectable selectable)
        {
            // The second argument lets Activator call a non-public constructor.
            object entry = Activator.CreateInstance(EntryType, true);
            EntrySelectableField.SetValue(entry, selectable);

            Array current = (Array)EntriesField.GetValue(list);
            int position = current.Length; // If there is no Back button, it stays last.
            for (int index = 0; index < current.Length; index++)
                if (EntrySelectableField.GetValue(current.GetValue(index)) is Selectable existing
                    && existing)
                    if (existing.name == BackButtonName) { position = index; break; }

            // Example: entries [A, B, ApplyButton] give position 2, and the new array of length 4
            // holds A, B, the new entry, then ApplyButton copied to index 3.
            Array next = Array.CreateInstance(EntryType, current.Length + 1);
            Array.Copy(current, 0, next, 0, position);
            next.SetValue(entry, position);
            Array.Copy(current, position, next, position + 1, current.Length - position);
            // The field gets a new array instead of a resized one, since arrays have a fixed
            // length.
            EntriesField.SetValue(list, next);
        }
    }
}
