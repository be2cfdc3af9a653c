/*
 * Binds every property editor in the designer's property panel to one keyed entry on the current
 * view model's Control or Layout object, so that a single panel can edit whichever controls are
 * selected. The constructor sets up all these bindings through three helpers, and each binding
 * reaches the model through this view's DataContext. A DataContext change subscribes the view to
 * the model's selection event, which records the selected layouts and the form's undo manager.
 * Editor events pass changes back to the view model. The gradation handler opens a dialog on the
 * brush pattern lists of one or several selected controls, keeps those lists in step, and rolls
 * the changes back if the dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Controls;
using TelvoTra.Infrastructure.Converters;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Modules.Designer.Converters;
using TelvoTra.Modules.Designer.ViewModels;
using SyvaRel;
using SyvaRel.UserControls;
using static SyvaRel.FormInfo;
using static SyvaRel.FormInfo.GroupSelection;
using ColorConverter = TelvoTra.Infrastructure.Converters.ColorConverter;

namespace TelvoTra.Modules.Designer.Views
{
	/// <summary>
	/// Interaction logic for ControlPropertyView.xaml
	/// </summary>
	public partial class ControlPropertyView : UserControl
	{
		/// <summary>
		/// Creates the panel and binds each named editor to its key. Keys under "C" are read from
		/// the model's Control indexer and keys under "L" from its Layout indexer.
		/// </summary>
		public ControlPropertyView()
		{
			// Must run before any binding below, because the named editor fields are only assigned
			// once the markup is loaded.
			this.InitializeComponent();

      #region T[Control Data Binding]

      WatermarkBind("C", "Name", this.ControlName, this.ControlNameWaterMark);

      // Position and size pass notifySourceUpdate, so their bindings raise SourceUpdated on the
      // element when edited text is written back to the model. The padding fields leave it off.
      WatermarkBind("L", "Width", this.ControlWidth, this.ControlWidthWaterMark, notifySourceUpdate: true);
      WatermarkBind("L", "Height", this.ControlHeight, this.ControlHeightWaterMark, notifySourceUpdate: true);
      WatermarkBind("L", "Left", this.ControlLeft, this.ControlLeftWaterMark, notifySourceUpdate: true);
      WatermarkBind("L", "Top", this.ControlTop, this.ControlTopWaterMark, notifySourceUpdate: true);
      WatermarkBind("L", "PaddingLeft", this.ControlPaddingLeft, this.ControlPaddingLeftWaterMark);
      WatermarkBind("L", "PaddingRight", this.ControlPaddingRight, this.ControlPaddingRightWaterMark);
      WatermarkBind("L", "PaddingTop", this.ControlPaddingTop, this.ControlPaddingTopWaterMark);
      WatermarkBind("L", "PaddingBottom", this.ControlPaddingBottom, this.ControlPaddingBottomWaterMark);
      // A selector and its watermark bind to the same key. The watermark's Visibility is derived
      // from that value by WatermarkVisibilityConverter.
      SimpleBind("C", "NextFormId", this.ControlTransition, Selector.SelectedValueProperty);
      SimpleBind("C", "NextFormId", this.ControlTransitionWaterMark, VisibilityProperty, null, new WatermarkVisibilityConverter());

      // only for TextBox
      SimpleBind("C", "TextPassword", this.ControlPassword, ToggleButton.IsCheckedProperty);
      // Both toggles bind their IsChecked directly to the key, with no converter.
      SimpleBind("C", "TextPopup", this.ControlPopup, ToggleButton.IsCheckedProperty);

      // only for RadioButton
      WatermarkBind("C", "RadioGroupName", this.ControlRadioGroup, this.ControlRadioGroupWaterMark);
      
      // CheckBind binds both IsChecked and IsThreeState, so every checkbox bound this way can take
      // a third state as well as on and off.
      CheckBind("C", "ControlFlagEnabled", this.ControlEnabled);
      CheckBind("C", "ControlFlagVisible", this.ControlVisible);

      // Only for Label
      CheckBind("C", "Ellipsis", this.ControlEllipsis);

      // only for Calendar
      CheckBind("C", "Bound", this.ControlBound);

      // These two calendar flags sit on Layout, while the calendar's Bound flag above sits on
      // Control.
      CheckBind("L", "CalendarPreNextButton", this.ControlPrevNext);
      CheckBind("L", "CalendarSimpleDraw", this.ControlSimpleDraw);

      CheckBind("C", "UseSystemFontAndroid", this.ControlSystemFontAndroid);
      CheckBind("C", "UseSystemFontiOS", this.ControlSystemFontIos);
      CheckBind("C", "UseSystemFontWindows", this.ControlSystemFontWindows);

      // The data presentation is only for ComboBox, for others are display content
      SimpleBind("C", "DrawResource", this.DrawTextRadioButton, ToggleButton.IsCheckedProperty, false, new RadioConverter());
      // Both radio buttons bind to the one DrawResource key. Each passes its own parameter (false
      // for text, true for resource) to RadioConverter, so the parameter is what tells the buttons
      // apart.
      SimpleBind("C", "DrawResource", this.DrawResourceRadioButton, ToggleButton.IsCheckedProperty, true, new RadioConverter());
      WatermarkBind("C", "DisplayRelationText", this.ResourceBindableContent, this.ResourceBindableWaterMark);
      // DisplayRelationText feeds two separate text editors and their watermarks, so an edit in
      // either one is written to the same key.
      WatermarkBind("C", "DisplayRelationText", this.ControlContent, this.ControlContentWaterMark);

      // Only for CheckBox
      SimpleBind("C", "IsChecked", this.ControlCheckedBox, ToggleButton.IsCheckedProperty);

      // Only for Slider
      WatermarkBind("C", "SliderInitial", this.ControlSliderInitial, this.ControlSliderInitialWaterMark);
      // The slider orientation buttons pass byte parameters, 1 for horizontal and 2 for vertical,
      // to RadioConverter on the shared SliderType key.
      SimpleBind("C", "SliderType", this.ControlSliderHOriented, ToggleButton.IsCheckedProperty, (byte)1, new RadioConverter());
      SimpleBind("C", "SliderType", this.ControlSliderVOriented, ToggleButton.IsCheckedProperty, (byte)2, new RadioConverter());

      // Only for TextBox
      WatermarkBind("C", "PlaceHolderText", this.ControlPlaceHolder, this.ControlPlaceHolderWaterMark);

      // for labels, check boxes and radio buttons
      WatermarkBind("C", "LabelText", this.ControlDisplayLabel, this.ControlDisplayLabelWaterMark);

      //only for combobox, for others are display content
      WatermarkBind("C", "ComboRelationText", this.ControlValueList, this.ControlValueListWaterMark);

      //only for combobox
      WatermarkBind("C", "ComboRowCount", this.ControlNumShowList, this.ControlNumShowListWaterMark);
      // Like the other checkboxes, the blank-line option gets a three-state binding through
      // CheckBind.
      CheckBind("C", "ComboTopBlankLine", this.ControlInsertBlank);

      // Only for WebView
      CheckBind("C", "WebViewZoom", this.ControlEnableZoom);
      // Like the other checkboxes, the web view options get three-state bindings through
      // CheckBind.
      CheckBind("C", "WebViewLinkExternalBrowser", this.ControlExtBrowser);

      // The three draw-view button flags are Control keys bound through CheckBind.
      CheckBind("C", "DrawViewShort", this.ControlDrawViewMinimizeButton);
      CheckBind("C", "DrawViewHide", this.ControlDrawViewHideButton);
      CheckBind("C", "DrawViewTrash", this.ControlDrawViewClearButton);

      #endregion

      #region L[Layout Data Binding]

      // only for text boxes
      SimpleBind("L", "FontIndex", this.ControlFontFamily, Selector.SelectedValueProperty);
      // The font selector and its watermark share the FontIndex key, following the same pattern as
      // the transition selector.
      SimpleBind("L", "FontIndex", this.ControlFontFamilyWaterMark, VisibilityProperty, null, new WatermarkVisibilityConverter());
      WatermarkBind("L", "FontSize", this.ControlFontSize, this.ControlFontSizeWaterMark);
      CheckBind("L", "FontStyleBold", this.ControlFontBold);
      CheckBind("L", "FontStyleShadow", this.ControlTextShadow);

      // only for text boxes
      CheckBind("C", "ControlFlagWrapping", this.ControlWrapText);
      // These text flags are Control keys, even though they sit in the layout region.
      CheckBind("C", "ControlFlagMultiline", this.ControlMultiline);

      // Only for text boxes, labels
      SimpleBind("L", "TextHAlign", this.ControlHAlignLeftButton, ToggleButton.IsCheckedProperty, ControlLayout.HorizontalAlignment.Left, new HAlignConverter());
      // Each alignment button passes its own enum member to HAlignConverter or VAlignConverter on
      // the shared TextHAlign or TextVAlign key.
      SimpleBind("L", "TextHAlign", this.ControlHAlignCenterButton, ToggleButton.IsCheckedProperty, ControlLayout.HorizontalAlignment.Center, new HAlignConverter());
      SimpleBind("L", "TextHAlign", this.ControlHAlignRightButton, ToggleButton.IsCheckedProperty, ControlLayout.HorizontalAlignment.Right, new HAlignConverter());
      SimpleBind("L", "TextVAlign", this.ControlVAlignTopButton, ToggleButton.IsCheckedProperty, ControlLayout.VerticalAlignment.Top, new VAlignConverter());
      SimpleBind("L", "TextVAlign", this.ControlVAlignMiddleButton, ToggleButton.IsCheckedProperty, ControlLayout.VerticalAlignment.Middle, new VAlignConverter());
      SimpleBind("L", "TextVAlign", this.ControlVAlignBottomButton, ToggleButton.IsCheckedProperty, ControlLayout.VerticalAlignment.Bottom, new VAlignConverter());

      // only for calendars
      SimpleBind("L", "DayAlign", this.ControlDayLeftButton, ToggleButton.IsCheckedProperty, (byte)(1 | 32), new RadioConverter());
      // The day alignment parameters combine one low value with 32: left is 1|32 = 33, center is
      // 2|32 = 34 and right is 4|32 = 36. Each is cast to byte before it reaches RadioConverter.
      SimpleBind("L", "DayAlign", this.ControlDayCenterButton, ToggleButton.IsCheckedProperty, (byte)(2 | 32), new RadioConverter());
      SimpleBind("L", "DayAlign", this.ControlDayRightButton, ToggleButton.IsCheckedProperty, (byte)(4 | 32), new RadioConverter());

      // only for calendars
      WatermarkBind("L", "CalendarScheduleRowCount", this.ControlNumSchedule, this.ControlNumScheduleWaterMark);

      // Each color picker binds SelectedColor to a Layout color key through ColorConverter.
      SimpleBind("L", "ForegroundColor", this.NormalForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "BackgroundColor", this.NormalBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "BorderColor", this.NormalBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "SelectedForegroundColor", this.SelectedForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "SelectedBackgroundColor", this.SelectedBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "SelectedBorderColor", this.SelectedBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "HeaderForegroundColor", this.HeaderForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "HeaderBackgroundColor", this.HeaderBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "HeaderBorderColor", this.HeaderBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DotwHeaderForegroundColor", this.WeekHeaderForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DotwHeaderBackgroundColor", this.WeekHeaderBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DotwHeaderBorderColor", this.WeekHeaderBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "EvenRowsBackgroundColor", this.EvenRowBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "ButtonForegroundColor", this.CheckColorForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      // CheckColorForeColor and ButtonForeColor both edit ButtonForegroundColor, so changing
      // either picker updates the other.
      SimpleBind("L", "ButtonForegroundColor", this.ButtonForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "ButtonBackgroundColor", this.ButtonBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "ButtonBorderColor", this.ButtonBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "TodayForegroundColor", this.TodayForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "TodayBackgroundColor", this.TodayBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "OthersMonthForegroundColor", this.OtherDayForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "OthersMonthBackgroundColor", this.OtherDayBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      // The group pickers reuse the three DotwHeader keys already bound to the week header
      // pickers, so both sets of pickers show and change the same colors.
      SimpleBind("L", "DotwHeaderForegroundColor", this.GroupForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DotwHeaderBackgroundColor", this.GroupBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DotwHeaderBorderColor", this.GroupBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "TimeHeaderForegroundColor", this.TimeForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "TimeHeaderBackgroundColor", this.TimeBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "TimeHeaderBorderColor", this.TimeBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DisabledButtonForegroundColor", this.DisabledCheckColorForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DisabledForegroundColor", this.DisabledForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DisabledBackgroundColor", this.DisabledBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DisabledBorderColor", this.DisabledBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "PlaceHolderForegroundColor", this.PlaceHolderForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      // The slider pickers reuse the general Foreground, Background, Border, SelectedBackground
      // and Disabled keys bound above.
      SimpleBind("L", "ForegroundColor", this.SliderNormalForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "BackgroundColor", this.SliderNormalBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "BorderColor", this.SliderNormalBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "SelectedBackgroundColor", this.SliderSelectedBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DisabledForegroundColor", this.SliderDisabledForeColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DisabledBackgroundColor", this.SliderDisabledBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "DisabledBorderColor", this.SliderDisabledBorderColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      // One picker per weekday, each bound to its own OptionColor key.
      SimpleBind("L", "OptionColorSun", this.SundayColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "OptionColorMon", this.MondayColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "OptionColorTue", this.TuesdayColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "OptionColorWed", this.WednesdayColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "OptionColorThu", this.ThursdayColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "OptionColorFri", this.FridayColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
      SimpleBind("L", "OptionColorSat", this.SaturdayColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());

      // only for calendars
      SimpleBind("L", "ButtonType", this.ControlButtonTypeA, ToggleButton.IsCheckedProperty, 0, new RadioConverter());
      // The ButtonType parameters are the int literals 0 and 1, while the other radio groups here
      // pass bytes or enum members.
      SimpleBind("L", "ButtonType", this.ControlButtonTypeB, ToggleButton.IsCheckedProperty, 1, new RadioConverter());
      // These calendar settings are Control keys, even though they appear in the layout region.
      WatermarkBind("C", "CalendarDayOfWeekDisplay", this.ControlWeekName, this.ControlWeekNameWaterMark);
      SimpleBind("C", "CalendarDayOfWeekNumber", this.ControlStartWeekday, Selector.SelectedValueProperty);
      SimpleBind("C", "CalendarDayOfWeekNumber", this.ControlStartWeekdayWaterMark, VisibilityProperty, null, new WatermarkVisibilityConverter());
      // The day fill type buttons pass the bytes 0 and 1 to RadioConverter on the
      // CalendarFillCurrentDate key.
      SimpleBind("C", "CalendarFillCurrentDate", this.ControlDayFillTypeA, ToggleButton.IsCheckedProperty, (byte)0, new RadioConverter());
      SimpleBind("C", "CalendarFillCurrentDate", this.ControlDayFillTypeB, ToggleButton.IsCheckedProperty, (byte)1, new RadioConverter());
      WatermarkBind("C", "CalendarReserveColumnNumber", this.ControlCalendarRows, this.ControlCalendarRowsWaterMark);
      WatermarkBind("C", "CalendarReserveHeaderHeight", this.ControlHeaderHeight, this.ControlHeaderHeightWaterMark);

      // only for calendars
      CheckBind("L", "BorderLine", this.ControlDisplayBorder);
      // The calendar line toggles are Layout keys bound as three-state checkboxes.
      CheckBind("L", "VerticalLine", this.ControlDisplayVLine);
      CheckBind("L", "HorizontalLine", this.ControlDisplayHLine);
      WatermarkBind("L", "LeftCutSize", this.ControlLinePaddingLeft, this.ControlLinePaddingLeftWaterMark);
      WatermarkBind("L", "RightCutSize", this.ControlLinePaddingRight, this.ControlLinePaddingRightWaterMark);
      WatermarkBind("L", "TopCutSize", this.ControlLinePaddingTop, this.ControlLinePaddingTopWaterMark);
      WatermarkBind("L", "BottomCutSize", this.ControlLinePaddingBottom, this.ControlLinePaddingBottomWaterMark);

      // only for calendars, numbers
      WatermarkBind("L", "DividerSize", this.ControlSeparatorWidth, this.ControlSeparatorWidthWaterMark);
      // The separator, angle, border, roundness and thickness fields are Layout keys, each with
      // its own watermark.
      WatermarkBind("L", "DividerMargin", this.ControlSeparatorPadding, this.ControlSeparatorPaddingWaterMark);
      WatermarkBind("L", "Angle", this.ControlAngle, this.ControlAngleWaterMark);
      WatermarkBind("L", "BorderLength", this.ControlBorderWidth, this.ControlBorderWidthWaterMark);
      WatermarkBind("L", "RoundRadius", this.ControlRoundness, this.ControlRoundnessWaterMark);
      WatermarkBind("L", "Thickness", this.ControlThickness, this.ControlThicknessWaterMark);

      // Only for buttons
      SimpleBind("L", "PictImage", this.NormalBackImage, ImageSelectControl.ImageDataProperty);
      // The image selectors bind ImageDataProperty straight to the Layout image keys, with no
      // converter.
      SimpleBind("L", "CheckedPictImage", this.PressBackImage, ImageSelectControl.ImageDataProperty);
      SimpleBind("L", "DisabledPictImage", this.DisableNormalBackImage, ImageSelectControl.ImageDataProperty);
      SimpleBind("L", "CheckedDisabledPictImage", this.DisablePressBackImage, ImageSelectControl.ImageDataProperty);
      // The picture alignment buttons use RadioConverter with enum parameters, whereas the text
      // alignment buttons use HAlignConverter and VAlignConverter.
      SimpleBind("L", "PictVAlign", this.ImageVAlignTopButton, ToggleButton.IsCheckedProperty, ControlLayout.VerticalAlignment.Top, new RadioConverter());
      SimpleBind("L", "PictVAlign", this.ImageVAlignMiddleButton, ToggleButton.IsCheckedProperty, ControlLayout.VerticalAlignment.Middle, new RadioConverter());
      SimpleBind("L", "PictVAlign", this.ImageVAlignBottomButton, ToggleButton.IsCheckedProperty, ControlLayout.VerticalAlignment.Bottom, new RadioConverter());
      SimpleBind("L", "PictHAlign", this.ImageHAlignLeftButton, ToggleButton.IsCheckedProperty, ControlLayout.HorizontalAlignment.Left, new RadioConverter());
      SimpleBind("L", "PictHAlign", this.ImageHAlignCenterButton, ToggleButton.IsCheckedProperty, ControlLayout.HorizontalAlignment.Center, new RadioConverter());
      SimpleBind("L", "PictHAlign", this.ImageHAlignRightButton, ToggleButton.IsCheckedProperty, ControlLayout.HorizontalAlignment.Right, new RadioConverter());
      SimpleBind("L", "PictFit", this.ImageFitCombo, Selector.SelectedValueProperty);
      SimpleBind("L", "PictFit", this.ImageFitWatermark, VisibilityProperty, null, new WatermarkVisibilityConverter());

      // Only for Slider
      WatermarkBind("C", "SliderMin", this.ControlMinValue, this.ControlMinValueWaterMark);
      // The slider range and step are Control keys, edited as text with watermarks.
      WatermarkBind("C", "SliderMax", this.ControlMaxValue, this.ControlMaxValueWaterMark);
      WatermarkBind("C", "SliderQuantity", this.ControlMoveAmount, this.ControlMoveAmountWaterMark);

      #endregion
    }

    // Scope: control, layout
    // Types: string, byte, Visibility
    private void WatermarkBind(string target, string path, FrameworkElement control, FrameworkElement watermark, bool notifySourceUpdate = false)
    {
      // Only the first letter of target is checked, so any string starting with "C" or "L" is
      // accepted. Any other prefix throws ArgumentException before a binding is created.
      if      (target.StartsWith("C")) path = $"DataContext.Control[{path}]";
      else if (target.StartsWith("L")) path = $"DataContext.Layout[{path}]";
      else                             throw new ArgumentException("unknown path prefix");

      // The text binding goes through MultipleValueToTextConverter. Its Source is this view, so
      // the path resolves through the current DataContext and follows it when the DataContext
      // changes.
      control.SetBinding(TextBox.TextProperty, new Binding(path)
      {
        Source = this,
        Converter = new MultipleValueToTextConverter(),
        NotifyOnSourceUpdated = notifySourceUpdate
      });

      // The watermark's Visibility is bound to the same path and converted by
      // WatermarkVisibilityConverter, so it follows the value shown in the editor.
      watermark.SetBinding(VisibilityProperty, new Binding(path)
      {
        Source = this,
        Converter = new WatermarkVisibilityConverter()
      });
    }

    /// <summary>
    /// Binds any dependency property to a Control or Layout key. When converter is null, the raw
    /// value passes through unchanged and converterParameter has no effect.
    /// </summary>
    private void SimpleBind(string target, string path, FrameworkElement control, DependencyProperty property, object converterParameter = null, IValueConverter converter = null)
    {
      // The same prefix rule as WatermarkBind: the "C" or "L" prefix selects the indexer, and
      // anything else throws.
      if      (target.StartsWith("C")) path = $"DataContext.Control[{path}]";
      else if (target.StartsWith("L")) path = $"DataContext.Layout[{path}]";
      else                             throw new ArgumentException("unknown path prefix");

      // Each call creates a new Binding, so repeated calls on one element and property replace the
      // earlier binding.
      control.SetBinding(property, new Binding(path)
      {
        Converter          = converter,
        ConverterParameter = converterParameter,
        Source             = this
      });
    }

    /// <summary>
    /// Binds one checkbox twice to the same key, once for its checked state and once for whether a
    /// third state is allowed.
    /// </summary>
    private void CheckBind(string target, string path, CheckBox control)
    {
      // The prefix check matches the other helpers, but the exception text here says "target"
      // rather than "path".
      if (target.StartsWith("C"))      path = $"DataContext.Control[{path}]";
      else if (target.StartsWith("L")) path = $"DataContext.Layout[{path}]";
      else                             throw new ArgumentException("unknown target prefix");

      // CheckBoxConverter turns the stored value into the IsChecked value.
      control.SetBinding(CheckBox.IsCheckedProperty, new Binding(path)
      {
        Converter = new CheckBoxConverter(),
        Source = this
      });

      // ThirdStateConverter derives IsThreeState from the same value, so IsThreeState can change
      // whenever the bound value changes.
      control.SetBinding(CheckBox.IsThreeStateProperty, new Binding(path)
      {
        Converter = new ThirdStateConverter(),
        Source = this
      });
    }

    /// <summary>
    /// Holds the current selection's layouts. It is refilled on each selection event and read by
    /// every gradation handler, so its count decides which dialog mode is used.
    /// </summary>
    private List<SelectedLayout> Controls { get; set; } = new List<SelectedLayout>();

    /// <summary>
    /// Moves the selection subscription from the old view model to the new one when the DataContext
    /// changes.
    /// </summary>
    private void OnDataContextChanged(object render, DependencyPropertyChangedEventArgs e)
    {
      if (e.OldValue is ControlPropertyViewModel oldModel)
      {
        // Unsubscribing the previous model keeps it from updating this view after it is replaced.
        oldModel.OnControlsSelected -= OnControlsSelected;
      }

      if (e.NewValue is ControlPropertyViewModel newModel)
      {
        // Removing the handler before adding it keeps it attached only once, even if this model
        // was already subscribed.
        newModel.OnControlsSelected -= OnControlsSelected;
        newModel.OnControlsSelected += OnControlsSelected;
        // Applies the new model's current selection at once, without waiting for its next
        // selection event.
        this.OnControlsSelected(newModel?.Form, newModel.Controls);
      }
    }

    /// <summary>
    /// Called with the form and its selected layouts, either from the model's event or directly
    /// from a DataContext change.
    /// </summary>
    private void OnControlsSelected(FormInfo form, IEnumerable<SelectedLayout> controls)
    {
      // The selected layouts' Control objects are passed on before the stored list is replaced.
      this.UpdatePropertyVisibility(controls.Select(l => l.Control));
      this.Controls.Clear();
      // The stored list keeps the same instance. Clear followed by AddRange copies the incoming
      // sequence into it.
      this.Controls.AddRange(controls);

      // A null form gives a null Rollbacker, because casting null yields null and ?. stops there.
      // A non-null form that is not a RollbackableModel makes the cast throw.
      this.Rollbacker = ((RollbackableModel)form)?.Rollbacker;
    }

    private void Control_SourceUpdated(object sender, DataTransferEventArgs e) { }

    /// <summary>
    /// Tells the view model that a bound control value has changed.
    /// </summary>
    private void Control_OutlineUpdated(object sender, DataTransferEventArgs e)
    {
      (this.DataContext as ControlPropertyViewModel)?.ControlUpdated();
    }

    /// <summary>
    /// Any color picker change is reported to the view model through ControlUpdated.
    /// </summary>
    private void ColorPicker_SourceUpdated(object sender, RoutedPropertyChangedEventArgs<Color> e)
    {
      (this.DataContext as ControlPropertyViewModel)?.ControlUpdated();
    }

    /// <summary>
    /// Passes a setter to the view model that writes a direction value d into a layout's
    /// BrushDirection. The view model decides which layouts receive it and which value is used.
    /// </summary>
    private void NormalBack_SourceUpdated(object sender, RoutedPropertyChangedEventArgs<Color> e)
    {
      (this.DataContext as ControlPropertyViewModel)?.GradatableColorUpdated((l, d) => l.BrushDirection = d);
    }

    /// <summary>
    /// The same as the normal background handler, but the setter writes HeaderBrushDirection.
    /// </summary>
    private void HeaderBack_SourceUpdated(object sender, RoutedPropertyChangedEventArgs<Color> e)
    {
      (this.DataContext as ControlPropertyViewModel)?.GradatableColorUpdated((l, d) => l.HeaderBrushDirection = d);
    }

    /// <summary>
    /// The same as the normal background handler, but the setter writes DisabledBrushDirection.
    /// </summary>
    private void DisabledBack_SourceUpdated(object sender, RoutedPropertyChangedEventArgs<Color> e)
    {
      (this.DataContext as ControlPropertyViewModel)?.GradatableColorUpdated((l, d) => l.DisabledBrushDirection = d);
    }

    /// <summary>
    /// The undo manager of the last selected form. It is null when that form is null, and then
    /// gradation edits are made without a command group.
    /// </summary>
    private UndoRedoManager Rollbacker { get; set; }

    /// <summary>
    /// Each gradation button pairs a Layout direction path with a selector for the matching pattern
    /// list, so one method serves normal, header and disabled backgrounds.
    /// </summary>
    private void NormalBack_GradationClicked(object sender, RoutedEventArgs e)
    {
      // The normal background pairs the BrushDirection path with BrushPatternList.
      this.HandleGradationClicked("Layout[BrushDirection]", l => l.BrushPatternList);
    }

    private void HeaderBack_GradationClicked(object sender, RoutedEventArgs e)
    {
      // The header background pairs HeaderBrushDirection with HeaderBrushPatternList.
      this.HandleGradationClicked("Layout[HeaderBrushDirection]", l => l.HeaderBrushPatternList);
    }

    private void DisabledBack_GradationClicked(object sender, RoutedEventArgs e)
    {
      // The disabled background pairs DisabledBrushDirection with DisabledBrushPatternList.
      this.HandleGradationClicked("Layout[DisabledBrushDirection]", l => l.DisabledBrushPatternList);
    }

    /// <summary>
    /// Opens the gradation dialog for the pattern lists picked by patternSelector across all
    /// selected layouts, keeps those lists in step with the dialog, and undoes the group's changes
    /// if the dialog returns false.
    /// </summary>
    private void HandleGradationClicked(string propertyPath, Func<ControlLayout, ObservableCollection<BrushPattern>> patternSelector)
    {
      // model may be null. Every later use of it goes through ?. so that no update is sent when it
      // is null.
      var model           = this.DataContext as ControlPropertyViewModel;
      // command is null when there is no Rollbacker. A using statement on null disposes nothing,
      // so the dialog still opens.
      using (var command = Rollbacker?.CreateCommandGroup("HandleGradationClicked"))
      {
        if (command != null)
        {
          // Any execution of a command in the group, such as an undo or redo, also refreshes the
          // view model.
          command.Commands.OnExecuted += c => model?.ControlUpdated();
        }

        //2. Sync mode
        bool         syncBrushPattern = true;
        GradationDialog dialog           = null;
        // With exactly one selected control, the dialog edits that layout's own list directly.
        // Changes then land in place and need no copying.
        if (Controls.Count == 1)
        {
          syncBrushPattern = true;
          // The first and only layout's list is handed to the dialog itself, not a copy.
          dialog           = new GradationDialog(patternSelector(Controls.First().Layout));
        }
        else
        {
          // With zero or several controls, the dialog works on a separate collection whose changes
          // are copied to every selected layout.
          var comparer    = BrushPattern.CollectionComparer;
          // first is the first layout's list, or null when nothing is selected.
          var first       = Controls.Select(c => patternSelector(c.Layout)).FirstOrDefault();
          // No selection counts as differing. Otherwise a single list that the comparer finds
          // unequal to the first one is enough. For example, lists [A,B], [A,B] and [A] give true.
          var anyNotEqual = Controls.Count == 0 || Controls.Any(c => !comparer.Equals(patternSelector(c.Layout), first));
          // The collection the dialog edits when there are zero or several controls.
          ObservableCollection<BrushPattern> clonedClone;
          // Differing lists are not shown. The dialog starts empty with syncing off, so pressing
          // OK without any edit leaves each control's own list untouched.
          if (anyNotEqual)
          {
            syncBrushPattern = false;
            clonedClone      = new ObservableCollection<BrushPattern>();
            // The first change to the empty collection turns syncing on. This handler was added
            // first, so it runs before the mirroring handler below.
            clonedClone.CollectionChanged += (sender, e) => syncBrushPattern = true;
          }
          else
          {
            // When all lists are equal, the dialog starts from a new collection holding the first
            // list's items.
            clonedClone = new ObservableCollection<BrushPattern>(first);
          }
          // Mirrors each change to the dialog's collection into every selected layout's list at
          // the same position.
          clonedClone.CollectionChanged += (sender, e) =>
          {
            // force sync
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
              // A Reset clears every layout's list, so a cleared dialog clears them all too.
              foreach (var control in this.Controls)
              {
                // Clears this layout's pattern list in response to a Reset.
                patternSelector(control.Layout).Clear();
              }
            }

            // remove
            if (e.OldItems != null)
            {
              // Removed items are taken out of each layout's list by value, using that list's own
              // Remove.
              foreach (var p in e.OldItems.Cast<BrushPattern>())
              {
                foreach (var control in this.Controls)
                {
                  // Removes this pattern from this layout's list.
                  patternSelector(control.Layout).Remove(p);
                }
              }
            }

            // insert
            if (e.NewItems != null)
            {
              // New items are walked in reverse and each is inserted at the same start index, so
              // the original order is kept. For NewItems [A,B] at index 2, B goes in at 2 and then
              // A at 2, which leaves A at 2 and B at 3.
              foreach (var p in e.NewItems.Cast<BrushPattern>().Reverse())
              {
                foreach (var control in this.Controls)
                {
                  // The same pattern instance is inserted into every selected layout's list.
                  patternSelector(control.Layout).Insert(e.NewStartingIndex, p);
                }
              }
            }
          };
          // In the several-control and no-control cases, the dialog works only on this separate
          // collection.
          dialog = new GradationDialog(clonedClone);
        }
        // Ties the dialog's direction setting to the given Layout path on the view model.
        dialog.SetBrushDirectionBinding(propertyPath, model);
        // Runs on each pattern update from the dialog and once more after OK. When syncing is on
        // and there is not exactly one control, it replaces each layout's list with clones of the
        // dialog's patterns.
        Action onBrushPatternUpdated = () =>
        {
          // The single-control case is skipped, because that dialog already edits the layout's
          // list directly.
          if (syncBrushPattern && Controls.Count != 1)
          {
            // Goes through every selected layout to overwrite its list.
            foreach (var control in this.Controls)
            {
              patternSelector(control.Layout).Clear();
              // Each layout gets its own clones, so later edits to one layout's patterns do not
              // reach the others.
              patternSelector(control.Layout).AddRange(dialog.BrushPatterns.Select(p => p.Clone()));
            }
          }

          // The view model is refreshed after every update, whether or not a sync happened.
          model?.ControlUpdated();
        };
        // The same delegate is attached to the dialog's update event here and called directly
        // after OK, so both paths apply the same logic.
        dialog.BrushPatternUpdatedEvent += onBrushPatternUpdated;

        //3. handle dialog
        if (!dialog.ShowDialog())
        {
          // A false result undoes the changes recorded in the command group. Without a Rollbacker,
          // command is null and nothing is undone.
          command?.RollbackChanges();
        }
        else
        {
          // On OK, the final sync runs once more so that every layout ends up matching the
          // dialog's patterns.
          onBrushPatternUpdated();
        }
      }

      // Runs after the command group is disposed, for both OK and cancel.
      model?.ControlUpdated();
    }

    /// <summary>
    /// The new image bytes are not read here. The change only triggers the view model's update.
    /// </summary>
    private void SelectedImageChanged(byte[] obj)
    {
      (this.DataContext as ControlPropertyViewModel)?.ControlUpdated();
    }
  }
}
