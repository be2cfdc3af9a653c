/*
 * Code-behind for a WPF property panel that edits one or more selected forms at once. The
 * constructor binds each control to the view model's Form indexer, using the property path as the
 * key. Forms mirrors the view model's selection: it is refilled on every OnFormSelected event and
 * when the DataContext changes. SourceUpdated handlers pass edits back to the view model. The
 * gradation handler opens a dialog on the brush patterns, copies its edits to every selected form,
 * and groups the changes under the first form's rollbacker so that Cancel can undo them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xceed.Wpf.Toolkit;
using TelvoTra.Infrastructure.Controls;
using TelvoTra.Infrastructure.Converters;
using TelvoTra.Modules.Designer.Converters;
using TelvoTra.Modules.Designer.ViewModels;
using SyvaRel;
using static SyvaRel.FormInfo;
using TelvoTra.Infrastructure.Notifications;
using ColorPicker = SyvaRel.UserControls.ColorPicker;

namespace TelvoTra.Modules.Designer.Views
{
	public partial class FormPropertyView
	{
		public const string InnerFormProperty = "InnerFormProperty";

		/// <summary>
		/// Local copy of the selected forms, replaced on each selection; HandleGradationClicked
		/// works only from this list.
		/// </summary>
		private ObservableCollection<FormModel> Forms { get; set; } = new ObservableCollection<FormModel>();

		public FormPropertyView()
		{
			InitializeComponent();
			// Source is the view itself and the path starts at DataContext, so the binding follows
			// a DataContext swap without being rebuilt.
			void MakeSimpleBinding(string path, FrameworkElement control, DependencyProperty property, object converterParameter, IValueConverter converter)
				=> control.SetBinding(property, new Binding("DataContext.Form[" + path + "]") { Converter = converter, ConverterParameter = converterParameter, Source = this });
			void WatermarkBinding(string path, FrameworkElement control, FrameworkElement watermark, bool notifySourceUpdate)
			{
				// NotifyOnSourceUpdated makes the control raise SourceUpdated when a value is
				// written back; only group name, width and height ask for it.
				control.SetBinding(TextBox.TextProperty, new Binding("DataContext.Form[" + path + "]") { Source = this, Converter = new MultipleValueToTextConverter(), NotifyOnSourceUpdated = notifySourceUpdate });
				watermark.SetBinding(VisibilityProperty, new Binding("DataContext.Form[" + path + "]") { Source = this, Converter = new WatermarkVisibilityConverter() });
			}

			WatermarkBinding("Form.Value.Name", FormName, FormNameWaterMark, false);
			WatermarkBinding("Form.Value.GroupName", GroupName, GroupNameWaterMark, true);
			WatermarkBinding("Form.Value.ActiveLayout.Width", FormWidth, FormWidthWaterMark, true);
			WatermarkBinding("Form.Value.ActiveLayout.Height", FormHeight, FormHeightWaterMark, true);
			WatermarkBinding("Form.Value.FormNotes", FormDescription, FormDescriptionWaterMark, false);
			MakeSimpleBinding("Form.Value.ActiveLayout.BackgroundColor", NormalBackColor, ColorPicker.SelectedColorProperty, null, new ColorConverter());
			MakeSimpleBinding("Form.Value.ActiveLayout.PictImage", NormalBackImage, ImageSelectControl.ImageDataProperty, null, null);
			MakeSimpleBinding("Form.Value.ActiveLayout.PictImage", ImageAlignmentHeader, VisibilityProperty, null, ImageAlignVisibilityConverter);
			MakeSimpleBinding("Form.Value.ActiveLayout.PictImage", ImageAlignmentPanel, VisibilityProperty, null, ImageAlignVisibilityConverter);
			// The three alignment buttons share one path, and each passes its own enum value as
			// ConverterParameter, so RadioConverter can tell which button matches the current
			// alignment.
			MakeSimpleBinding("Form.Value.ActiveLayout.PictAlign", BackImageAlignmentNoneButton, ToggleButton.IsCheckedProperty, FormLayout.PICT_ALIGN_TYPE.NONE, new RadioConverter());
			MakeSimpleBinding("Form.Value.ActiveLayout.PictAlign", BackImageAlignmentTileButton, ToggleButton.IsCheckedProperty, FormLayout.PICT_ALIGN_TYPE.TILE, new RadioConverter());
			MakeSimpleBinding("Form.Value.ActiveLayout.PictAlign", BackImageAlignmentStretchButton, ToggleButton.IsCheckedProperty, FormLayout.PICT_ALIGN_TYPE.STRETCH, new RadioConverter());
		}

		/// <summary>
		/// Shared by the header and the panel: IsNullConverter, then true maps to Collapsed and
		/// false to Visible, so the alignment controls show only when an image is set.
		/// </summary>
		private static IValueConverter ImageAlignVisibilityConverter = new ComposedConverter()
		{
			Converters = new Collection<IValueConverter>()
			{
				{ new IsNullConverter() },
				{ new SelectiveConverter() { TrueValue = Visibility.Collapsed, FalseValue = Visibility.Visible } }
			}
		};

		private void OnDataContextChanged(object render, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is FormPropertyViewModel oldContext)
				oldContext.OnFormSelected -= OnFormSelected;
			if (e.NewValue is FormPropertyViewModel newContext)
			{
				// Removing first keeps the handler from being attached twice if the same view
				// model is set again.
				newContext.OnFormSelected -= OnFormSelected; // duplicate check
				newContext.OnFormSelected += OnFormSelected;
				// Syncs at once with the current selection; the project argument is null when
				// there are no forms, and OnFormSelected ignores it.
				OnFormSelected(newContext.Forms.FirstOrDefault()?.Form?.Value?.ParentProject, newContext.Forms);
			}
		}

		private void OnFormSelected(ProjectInfo project, IEnumerable<FormModel> forms)
		{
			Forms.Clear();
			Forms.AddRange(forms);
		}

		private void GroupName_SourceUpdated(object sender, DataTransferEventArgs e)
			=> (DataContext as FormPropertyViewModel)?.GroupNameUpdated(GroupName.Text);

		private void FormSize_SourceUpdated(object sender, DataTransferEventArgs e)
			=> (DataContext as FormPropertyViewModel)?.FormSizeUpdated();

		private void Control_SourceUpdated(object sender, DataTransferEventArgs e)
			=> (DataContext as FormPropertyViewModel)?.SourceUpdated();

		private void NormalBack_SourceUpdated(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
			=> (DataContext as FormPropertyViewModel)?.GradatableColorUpdated((l, d) => l.BrushDirection = d);

		private void NormalBack_GradationClicked(object sender, RoutedEventArgs e)
			=> HandleGradationClicked("Form[Form.Value.ActiveLayout.BrushDirection]", l => l.BrushPatternList);

		private void HandleGradationClicked(string propertyPath, Func<FormLayout, ObservableCollection<BrushPattern>> patternSelector)
		{
			// With no selection there is no rollbacker to group under, so nothing opens.
			if (Forms.Count == 0) return;
			var model = this.DataContext as FormPropertyViewModel;
			// The group is null when the first form has no rollbacker; then the event hook and
			// rollback are skipped.
			using (var _ = Forms.First().Form.Value.Rollbacker?.CreateCommandGroup("HandleGradationClicked"))
			{
				void syncRollbackEvent(bool c) => model?.SourceUpdated();

				if (_ != null) _.Commands.OnExecuted += syncRollbackEvent;

				bool syncBrushPattern = true;
				GradationDialog dialog;
				// With one form, the dialog edits that form's own list directly.
				if (Forms.Count == 1) dialog = new GradationDialog(patternSelector(Forms.First().Form.Value.ActiveLayout));
				else
				{
					var comparer = BrushPattern.CollectionComparer;
					var first = patternSelector(Forms.First().Form.Value.ActiveLayout);
					ObservableCollection<BrushPattern> patterns;
					// If any form's list differs from the first, the dialog starts empty and
					// nothing is copied until the user changes the list.
					if (Forms.Count == 0 || Forms.Any(f => !comparer.Equals(patternSelector(f.Form.Value.ActiveLayout), first)))
					{
						syncBrushPattern = false;
						patterns = new ObservableCollection<BrushPattern>();
						patterns.CollectionChanged += (sender, e) => syncBrushPattern = true;
					}
					else
						patterns = new ObservableCollection<BrushPattern>(first);
					// Mirrors each incremental dialog edit into every form's list while the dialog
					// is open.
					patterns.CollectionChanged += (sender, e) =>
					{
						if (e.Action == NotifyCollectionChangedAction.Reset)
							foreach (var f in Forms)
								patternSelector(f.Form.Value.ActiveLayout).Clear();
						if (e.OldItems != null)
							foreach (var p in e.OldItems.Cast<BrushPattern>())
								foreach (var f in Forms)
									patternSelector(f.Form.Value.ActiveLayout).Remove(p);
						if (e.NewItems != null)
							foreach (var p in e.NewItems.Cast<BrushPattern>().Reverse())
								foreach (var f in Forms)
									patternSelector(f.Form.Value.ActiveLayout).Insert(e.NewStartingIndex, p);
					};
					dialog = new GradationDialog(patterns);
				}
				// The dialog's direction control binds to the given path on the view model.
				dialog.SetBrushDirectionBinding(propertyPath, model);

				void update()
				{
					// With several forms, overwrite each form's list with clones of the dialog's
					// patterns, so no two forms share a stop, but only once the patterns match or
					// the user has edited them.
					if (Forms.Count != 1 && syncBrushPattern)
					{
						foreach (var f in Forms)
						{
							patternSelector(f.Form.Value.ActiveLayout).Clear();
							patternSelector(f.Form.Value.ActiveLayout).AddRange(dialog.BrushPatterns.Select(p => p.Clone()));
						}
					}
					model?.SourceUpdated();
				}
				// Runs on each live dialog update and once more on OK.
				dialog.BrushPatternUpdatedEvent += update;

				if (dialog.ShowDialog())
					update();
				else
					_?.RollbackChanges();
			}
			// Runs after the group is disposed, so the view model sees the final state.
			model?.SourceUpdated();
		}

		/// <summary>
		/// A new background image is reported as a size change.
		/// </summary>
		private void NormalBackImage_ImageChanged(byte[] obj) =>
			(DataContext as FormPropertyViewModel)?.FormSizeUpdated();
	}
}
