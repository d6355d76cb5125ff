/*
 * Makes each ModPanel row a Unity UI Selectable that hands its input to the panel. Submit, cancel,
 * left clicks, horizontal moves and selection are forwarded to Panel, while vertical moves use the
 * standard Selectable navigation. PanelText holds the panel's fixed English labels and section
 * titles.
 */
using Stylemeter.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UI = UnityEngine.UI;

namespace Stylemeter.Game.Menu
{
    internal sealed class PanelRow : UI.Selectable, ISubmitHandler, ICancelHandler, IPointerClickHandler
    {
        /// <summary>
        /// Every handler below calls through Panel, so it must be assigned before the row receives
        /// input.
        /// </summary>
        public ModPanel Panel;
        public RowKind Kind;
        public BonusGroup Group;
        public BonusDef Bonus;
        public RectTransform Rect;
        public UI.Image Glow;
        public UI.Text Label;
        public UI.Text Value;
        public UI.Text Points;
        public UI.Image LeftArrow;
        public UI.Image RightArrow;
        public UI.Image Chevron;
        public float Height;
        public float Top;

        public void OnSubmit(BaseEventData eventData) => Panel.Activate(this);
        public void OnCancel(BaseEventData eventData) => Panel.Close();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only the left mouse button reaches the panel; other buttons are ignored.
            if (eventData.button == PointerEventData.InputButton.Left) Panel.Click(this, eventData);
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right)
            {
                // Right gives +1 and Left gives -1; Use marks the event as consumed and
                // base.OnMove is not called, so horizontal moves change the value instead of
                // moving the selection.
                Panel.Adjust(this, eventData.moveDir == MoveDirection.Right ? 1 : -1);
                eventData.Use();
            }
            else
            {
                base.OnMove(eventData);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            // The base call runs first, so the Selectable's own select handling happens before the
            // panel reacts.
            base.OnSelect(eventData);
            Panel.OnRowSelected(this, eventData);
        }
    }

    internal static class PanelText
    {
        public const string Multiplier = "Points multiplier";
        public const string WholeSection = "Whole section";
        public const string On = "ON";
        public const string Off = "OFF";
        public const string Partly = "PARTIAL";
        public const string Hint = "Select: open or switch     Left, Right: change     Back: close";

        /// <summary>
        /// Maps each BonusGroup to its section title, and any value not listed falls back to the
        /// enum name.
        /// </summary>
        public static string Section(BonusGroup group) => group switch
        {
            BonusGroup.Needle => "Needle",
            BonusGroup.Air => "Air and movement",
            BonusGroup.Clashes => "Clashes and parries",
            BonusGroup.Silk => "Silk skills",
            BonusGroup.Crest => "Crests",
            BonusGroup.Tool => "Attack tools",
            BonusGroup.Support => "Support tools",
            BonusGroup.Needolin => "Needolin",
            BonusGroup.Health => "Healing and health",
            BonusGroup.World => "Elements and world",
            BonusGroup.Enemy => "Enemies",
            BonusGroup.Boss => "Bosses",
            BonusGroup.Combo => "Multikills and combos",
            BonusGroup.Streak => "Streaks and fight results",
            _ => group.ToString()
        };
    }
}
