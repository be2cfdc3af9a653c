using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SyvaRel;
using static SyvaRel.CONTROL_TYPE;
using static SyvaRel.FormInfo;

namespace TelvoTra.Modules.Designer.Views
{
    public partial class ControlPropertyView
    {
        /// <summary>
        /// Shared by many rows of the table below and by TextControls, so a calendar type added
        /// here gains every calendar panel and the font panels at once.
        /// </summary>
        private static readonly CONTROL_TYPE[] Calendars = { CALENDAR_MONTH, CALENDAR_WEEK, CALENDAR_WEEK2, CALENDAR_DAY, CALENDAR_RESERVE };

        /// <summary>
        /// The control types that show text, and so have fonts.
        /// </summary>
        private static readonly CONTROL_TYPE[] TextControls = new[] { BUTTON, LABEL, TEXT, CHECK, RADIO, COMBO, GRID }.Concat(Calendars).ToArray();

        /// <summary>
        /// Shows a panel (or a colour row) only when it serves every selected control, as the
        /// comments beside the bindings say which controls each setting is for; settings that all
        /// controls have are not listed and stay shown. The angle shows for rotatable controls.
        /// </summary>
        private void UpdatePropertyVisibility(IEnumerable<UniControl> controls)
        {
            // Distinct types, since a panel only asks whether each type is in its list. With LABEL
            // and TEXT selected, the padding panel shows because both are listed, and the password
            // panel collapses because LABEL is not.
            var types = controls.Select(c => c.ControlType).Distinct().ToList();
            // All over an empty list is true, so without this return every panel would be shown
            // for an empty selection.
            if (types.Count == 0)
            {
                // Nothing is selected yet (the view is being made): the panels stay as they are.
                return;
            }
            // Color rows are hidden through the parent of their header, so the header and its
            // pickers go together. Each Parent must be a FrameworkElement for the cast to succeed.
            var panels = new (FrameworkElement panel, CONTROL_TYPE[] types)[]
            {
                (ControlPaddingPanel, new[] { BUTTON, LABEL, TEXT, COMBO }),
                (ControlTransitionPanel, new[] { BUTTON }),
                (ControlRadioGroupPanel, new[] { RADIO }),
                (ControlPasswordPanel, new[] { TEXT }),
                (ControlPopupPanel, new[] { TEXT }),
                (ControlEllipsisPanel, new[] { LABEL }),
                (ControlBoundPanel, Calendars),
                (ControlPrevNextPanel, Calendars),
                (ControlSimpleDrawPanel, Calendars),
                (ResourceBindablePanel, new[] { BUTTON, LABEL }),
                (ControlContentPanel, new[] { TEXT, CHECK, RADIO }),
                (ControlCheckedPanel, new[] { CHECK }),
                (ControlOrientationPanel, new[] { SLIDER }),
                (ControlSliderInitialPanel, new[] { SLIDER }),
                (SliderValuePanel, new[] { SLIDER }),
                (ControlPlaceHolderPanel, new[] { TEXT }),
                (ControlDisplayLabelPanel, new[] { LABEL, CHECK, RADIO }),
                (ControlValueListPanel, new[] { COMBO }),
                (ControlNumShowListPanel, new[] { COMBO }),
                (ControlInsertBlankPanel, new[] { COMBO }),
                (ControlEnableZoomPanel, new[] { WEBVIEW }),
                (ControlExtBrowserPanel, new[] { WEBVIEW }),
                (DrawViewPropertyPanel, new[] { DRAWVIEW }),
                (ControlSystemFontPanel, TextControls),
                (ControlAlignmentPanel, new[] { BUTTON, LABEL, TEXT }),
                (ControlDayAlignmentPanel, Calendars),
                (ControlFontPanel, TextControls),
                (TextEffectPanel, new[] { BUTTON, LABEL, TEXT }),
                (ControlNumSchedulePanel, Calendars),
                (ControlButtonTypePanel, Calendars),
                (ControlWeekNamePanel, Calendars),
                (ControlStartWeekdayPanel, Calendars),
                (ControlDayFillTypePanel, Calendars),
                (CalendarReserveConfigPanel, new[] { CALENDAR_RESERVE }),
                (ControlDisplayLinePanel, Calendars),
                (ControlLinePaddingPanel, Calendars),
                (ControlSeparatorPanel, Calendars),
                (ControlColorPanel, new[] { UNKNOWN, BUTTON, LABEL, GRID, TEXT, CHECK, RADIO, COMBO, SUBFORM, SHAPE, ICON, WEBVIEW, DRAWVIEW }.Concat(Calendars).ToArray()),
                ((FrameworkElement)SelectedHeader.Parent, new[] { BUTTON, CHECK, RADIO, COMBO, GRID }.Concat(Calendars).ToArray()),
                ((FrameworkElement)HeaderHeader.Parent, new[] { GRID }.Concat(Calendars).ToArray()),
                ((FrameworkElement)WeekHeaderHeader.Parent, Calendars),
                ((FrameworkElement)EvenRowHeader.Parent, new[] { GRID }.Concat(Calendars).ToArray()),
                ((FrameworkElement)CheckColorHeader.Parent, new[] { CHECK, RADIO }),
                ((FrameworkElement)DisabledCheckColorHeader.Parent, new[] { CHECK, RADIO }),
                ((FrameworkElement)ButtonHeader.Parent, Calendars),
                ((FrameworkElement)TodayHeader.Parent, Calendars),
                ((FrameworkElement)OtherDayHeader.Parent, Calendars),
                ((FrameworkElement)GroupHeader.Parent, new[] { CALENDAR_RESERVE }),
                ((FrameworkElement)TimeHeader.Parent, new[] { CALENDAR_WEEK2, CALENDAR_DAY, CALENDAR_RESERVE }),
                ((FrameworkElement)PlaceHolderHeader.Parent, new[] { TEXT }),
                (SliderColorPanel, new[] { SLIDER }),
                (DayColorPanel, Calendars),
                (BackgroundImagePanel, new[] { BUTTON }),
            };
            // Every panel is set on each call, to Visible or Collapsed, so the result never
            // depends on the previous selection.
            foreach (var (panel, forTypes) in panels)
            {
                panel.Visibility = types.All(forTypes.Contains) ? Visibility.Visible : Visibility.Collapsed;
            }
            // Decided per control rather than per type, so this panel can collapse for a selection
            // whose types all pass the table.
            ControlAnglePanel.Visibility = controls.All(c => c.IsRotateable) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
