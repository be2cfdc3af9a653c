/*
 * Hosts the form designer canvas: a scroll viewer that shows the form image with zoom, one grab
 * rectangle with handles around the whole selection, one display-only outline per selected control
 * or group, and one icon per flow memo. When the data context or form changes, the view moves its
 * subscriptions to the CentralDesignViewModel and the current FormModel. It then rebuilds every
 * outline and icon, replaying the current selection and memo list as Add events. Presses pick a
 * memo or control through the view model, drags shift the rectangles visually until release
 * commits them, and edge drags on the grab rectangle report resized bounds. Zoom changes re-aim
 * the scroll offsets around a one-shot ZoomCenter, and toolbar and keyboard commands mostly
 * forward to view model commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Prism.Commands;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using TelvoTra.Infrastructure.Controls;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Modules.Designer.ViewModels;
using SyvaRel;
using static SyvaRel.FormInfo;
using TelvoTra.Modules.Designer.Controls;
using TelvoTra.Modules.Designer.Converters;
namespace TelvoTra.Modules.Designer.Views
{
    /// <summary>
    /// Interaction logic for CentralDesignView.xaml
    /// </summary>
    public partial class CentralDesignView : UserControl
    {
        // 마우스가 제자리에서 이 range 내로 밖에 움직이지 않은 경우 클릭으로 간주하고 다르게 처리.
        public const double EpsMouseMove = 5;
        /// <summary>
        /// Memo icon size in screen pixels; TransformedMemoSize divides it by Zoom to get the same
        /// footprint in form coordinates.
        /// </summary>
        public static readonly Size MemoIconSize = new Size(15, 15);

        /// <summary>
        /// Ctrl+wheel multiplies or divides Zoom by ZoomStep per event, and only that wheel path
        /// checks MinZoom and MaxZoom; the fit and show-all commands set Zoom without checking
        /// them.
        /// </summary>
        public static DependencyProperty ZoomStepProperty;
        public static DependencyProperty MinZoomProperty;
        public static DependencyProperty MaxZoomProperty;
        public static DependencyProperty ZoomProperty;

        /// <summary>
        /// Press point in FormImage coordinates while a press is in progress, null otherwise; drag
        /// offsets are always measured from it, not from the previous move event.
        /// </summary>
        private Point? LastPressed = null;
        /// <summary>
        /// Latches true once the pointer has strayed EpsMouseMove or more from LastPressed and
        /// stays true until the next press resets it, so moving back near the start does not turn a
        /// drag into a click.
        /// </summary>
        private bool IsMoved = false;

        /// <summary>
        /// Memo hit size in form coordinates: at Zoom 2 the 15x15 icon covers 7.5x7.5 form units,
        /// at Zoom 0.5 it covers 30x30.
        /// </summary>
        public Size TransformedMemoSize
        {
            get
            {
                return new Size(MemoIconSize.Width / Zoom, MemoIconSize.Height / Zoom);
            }
        }

        #region 줌 기능 관련 기능 -----------------------------------------------
        /// <summary>
        /// Registers the four zoom properties with defaults ZoomStep 1.1, MinZoom 0.05, MaxZoom 20
        /// and Zoom 1.0; only Zoom has a change callback.
        /// </summary>
        static CentralDesignView()
        {
            ZoomStepProperty = DependencyProperty.Register("ZoomStep", typeof(double), typeof(CentralDesignView),
                new FrameworkPropertyMetadata(1.1));
            MinZoomProperty = DependencyProperty.Register("MinZoom", typeof(double), typeof(CentralDesignView),
                new FrameworkPropertyMetadata(0.05));
            MaxZoomProperty = DependencyProperty.Register("MaxZoom", typeof(double), typeof(CentralDesignView),
                new FrameworkPropertyMetadata(20.0));
            ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(CentralDesignView),
                new FrameworkPropertyMetadata(1.0, new PropertyChangedCallback(OnZoomChanged)));
        }
        
        public double ZoomStep
        {
            get
            {
                return (double)GetValue(ZoomStepProperty);
            }
            set
            {
                SetValue(ZoomStepProperty, value);
            }
        }

        public double MinZoom
        {
            get
            {
                return (double)GetValue(MinZoomProperty);
            }
            set
            {
                SetValue(MinZoomProperty, value);
            }
        }

        public double MaxZoom
        {
            get
            {
                return (double)GetValue(MaxZoomProperty);
            }
            set
            {
                SetValue(MaxZoomProperty, value);
            }
        }

        /// <summary>
        /// Setting Zoom scrolls the view through OnZoomChanged; assign ZoomCenter first to choose
        /// the point that stays fixed.
        /// </summary>
        public double Zoom
        {
            get
            {
                return (double)GetValue(ZoomProperty);
            }
            set
            {
                SetValue(ZoomProperty, value);
            }
        }

        /// <summary>
        /// Viewport point to hold steady during the next Zoom change; OnZoomChanged consumes it and
        /// resets it to null, so a caller must assign it just before changing Zoom.
        /// </summary>
        private Point? ZoomCenter { get; set; } = null;

        /// <summary>
        /// Adjusts scroll offsets after a zoom change around ZoomCenter, or the viewport centre if
        /// none is set. Each offset moves by (viewport size - old offset - centre) * (1 - new/old),
        /// is raised to 0 if negative, then capped at extent minus viewport. Example: viewport
        /// width 800, offset 100, centre X 400, zoom 1 to 1.1 gives (800 - 100 - 400) * -0.1 = -30,
        /// so the horizontal offset becomes 70.
        /// </summary>
        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CentralDesignView self)
            {
                if (e.OldValue is double old && e.NewValue is double @new)
                {
                    var center = self.ZoomCenter ??
                        new Point(self.MainScrollView.ViewportWidth / 2, self.MainScrollView.ViewportHeight / 2);
                    // Cleared here so the supplied centre applies to this one change only.
                    self.ZoomCenter = null;
                    var oldHOffset = self.MainScrollView.HorizontalOffset;
                    var oldVOffset = self.MainScrollView.VerticalOffset;
                    var deltaH = (self.MainScrollView.ViewportWidth - oldHOffset - center.X) * (1 - @new / old);
                    var deltaV = (self.MainScrollView.ViewportHeight - oldVOffset - center.Y) * (1 - @new / old);
                    var newHOffset = Math.Min(Math.Max(0, oldHOffset + deltaH),
                        self.MainScrollView.ExtentWidth - self.MainScrollView.ViewportWidth);
                    var newVOffset = Math.Min(Math.Max(0, oldVOffset + deltaV),
                        self.MainScrollView.ExtentHeight - self.MainScrollView.ViewportHeight);
                    self.MainScrollView.ScrollToHorizontalOffset(newHOffset);
                    self.MainScrollView.ScrollToVerticalOffset(newVOffset);
                }
            }
        }

        /// <summary>
        /// Scrolls the form image into the middle of the viewport: each offset is (viewport +
        /// scaled image) / 2, e.g. viewport 800 and thumbnail 600 wide at Zoom 1 give 800 - 100 =
        /// 700. With no view model, form or thumbnail the image counts as 0 and the offset is half
        /// the viewport.
        /// </summary>
        private void CenterizeForm()
        {
            var scrollViewerWidth = MainScrollView.ViewportWidth;
            var scrollViewerHeight = MainScrollView.ViewportHeight;
            // Thumbnail size times Zoom gives the displayed image size.
            var imageWidth = ((this.DataContext as CentralDesignViewModel)?.Form?.Thumbnail?.Width ?? 0) * Zoom;
            var imageHeight = ((this.DataContext as CentralDesignViewModel)?.Form?.Thumbnail?.Height ?? 0) * Zoom;

            MainScrollView.ScrollToHorizontalOffset(scrollViewerWidth - (scrollViewerWidth - imageWidth) / 2);
            MainScrollView.ScrollToVerticalOffset(scrollViewerHeight - (scrollViewerHeight - imageHeight) / 2);
        }

        /// <summary>
        /// Passing null as the old form skips unsubscription and, for a non-null form, makes
        /// OnFormChanged run ShowAllCommand.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var form = (this.DataContext as CentralDesignViewModel)?.Form;
            OnFormChanged(null, form);
        }
        #endregion
        /// <summary>
        /// GrabbableRect is created only after InitializeComponent because it draws on
        /// GrabHandleCanvas from the XAML; until it exists OnFormChanged returns early.
        /// </summary>
        public CentralDesignView()
        {
            #region commands
            // Both layout commands forward to the view model, then raise CanExecuteChanged on
            // every view command, because these commands only query the view model's state and are
            // not notified when it changes.
            CreateLayoutCommand = new DelegateCommand(
                () =>
                {
                    (this.DataContext as CentralDesignViewModel)?.CreateLayoutCommand?.Execute(null);
                    foreach (var c in Commands)
                    {
                        c.RaiseCanExecuteChanged();
                    }
                }, 
                () => this.DataContext is CentralDesignViewModel form && (form.CreateLayoutCommand?.CanExecute(null) ?? false));
            RemoveLayoutCommand = new DelegateCommand(
                () =>
                {
                    (this.DataContext as CentralDesignViewModel)?.RemoveLayoutCommand?.Execute(null);
                    foreach (var c in Commands)
                    {
                        c.RaiseCanExecuteChanged();
                    }
                },
                () => this.DataContext is CentralDesignViewModel form && (form.RemoveLayoutCommand?.CanExecute(null) ?? false));
            // Sets Zoom so the thumbnail width fills the viewport, e.g. viewport 800 and thumbnail
            // 1600 give 0.5. ZoomCenter (0,0) pins the top-left during the zoom callback, and
            // CenterizeForm then sets the final offsets.
            FitToWidthCommand = new DelegateCommand(
                () =>
                {
                    var fromWidth = MainScrollView.ViewportWidth;
                    var imageWidth = (this.DataContext as CentralDesignViewModel).Form.Thumbnail.Width;
                    ZoomCenter = new Point(0, 0);
                    Zoom = fromWidth / imageWidth;
                    CenterizeForm();
                },
                () => (this.DataContext as CentralDesignViewModel)?.Form != null);
            FitToHeightCommand = new DelegateCommand(
                () =>
                {
                    var fromHeight = MainScrollView.ViewportHeight;
                    var imageHeight = (this.DataContext as CentralDesignViewModel).Form.Thumbnail.Height;
                    ZoomCenter = new Point(0, 0);
                    Zoom = fromHeight / imageHeight;
                    CenterizeForm();
                },
                () => (this.DataContext as CentralDesignViewModel)?.Form != null);
            // Takes the smaller of the width and height ratios so the whole thumbnail fits:
            // viewport 800x600 and thumbnail 1600x900 give min(0.5, 0.667) = 0.5.
            ShowAllCommand = new DelegateCommand(
                () =>
                {
                    var fromWidth = MainScrollView.ViewportWidth;
                    var imageWidth = (this.DataContext as CentralDesignViewModel).Form.Thumbnail.Width;
                    var fromHeight = MainScrollView.ViewportHeight;
                    var imageHeight = (this.DataContext as CentralDesignViewModel).Form.Thumbnail.Height;
                    ZoomCenter = new Point(0, 0);
                    var zoomX = fromWidth / imageWidth;
                    var zoomY = fromHeight / imageHeight;
                    Zoom = Math.Min(zoomX, zoomY);
                    CenterizeForm();
                },
                () => (this.DataContext as CentralDesignViewModel)?.Form != null);

            // Every command whose CanExecute depends on the view model; the layout commands and
            // OnFormChanged refresh this whole list.
            Commands = new[] { CreateLayoutCommand, RemoveLayoutCommand, ShowAllCommand, FitToWidthCommand, FitToHeightCommand };
            #endregion

            InitializeComponent();
            // The single interactive rectangle with handles, fitted around the bounding box of the
            // whole selection; it starts hidden and adjusts handle points through AdjustPosition.
            GrabbableRect = new GrabRect(GrabHandleCanvas, new Rect(0, 0, 0, 0), true)
            {
                AdjustPoint = AdjustPosition,
                Visibility = Visibility.Hidden
            };
            // Edge drags resize every display-only outline from its OriginalRect. With exactly one
            // outline the angle passed is 0; with several, each outline's own Angle is passed.
            GrabbableRect.EdgeMoved += delegate (GrabRect.EdgeMoveEventArgs e)
            {
                if (DisplayOnlyRects.Count == 1)
                {
                    var kv = DisplayOnlyRects.First();
                    var newPos = GrabRect.GetNewPosition(kv.Value.OriginalRect, 0, e);
                    kv.Value.UpdatePosition(newPos);
                }
                else
                {
                    foreach (var kv in DisplayOnlyRects)
                    {
                        var newPos = GrabRect.GetNewPosition(kv.Value.OriginalRect, kv.Value.Angle, e);
                        kv.Value.UpdatePosition(newPos);
                    }
                }
                // The EndMove flag fires only once, at the end of the drag. Until then rects move only
                // visually. Committing makes the current position the new OriginalRect, which the
                // view model then receives.
                if (e.Type.HasFlag(GrabRect.EdgeMoveEventArgs.MoveType.EndMove))
                {
                    foreach (var kv in DisplayOnlyRects)
                    {
                        kv.Value.CommitMove();
                    }
                    // The grab rectangle commits too, so the next edge drag starts from the
                    // resized bounds; the view model then gets each outline id mapped to its
                    // committed rectangle.
                    GrabbableRect.CommitMove();
                    (this.DataContext as CentralDesignViewModel)?.OnControlsResized(DisplayOnlyRects.ToDictionary((kv) => kv.Key, (kv) => kv.Value.OriginalRect));
                }
            };
        }

        /// <summary>
        /// Memo icons keyed by FlowMemo.MemoId; disposed and rebuilt whenever the form changes or
        /// the memo list resets.
        /// </summary>
        private Dictionary<long, MemoIcon> MemoIcons { get; } = new Dictionary<long, MemoIcon>();
        /// <summary>
        /// Display-only outlines for the current selection, keyed by GroupId for groups and by the
        /// control's UniId for single controls (GroupId 0), so both id kinds share one key space.
        /// </summary>
        private Dictionary<long, GrabRect> DisplayOnlyRects { get; } = new Dictionary<long, GrabRect>();

        /// <summary>
        /// Starts a click, drag or rubber-band selection; a press while FormImage already holds
        /// capture is ignored. Shift or Control is passed as allowMultiple. The rubber band starts
        /// only if the grab rectangle is hidden at that point, which is the state while the
        /// selection is empty.
        /// </summary>
        private void CentralPane_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GrabHandleCanvas == null || FormImage == null || FormImage.IsMouseCaptured)
            {
                return;
            }
            FormImage.CaptureMouse();
            Point center = e.GetPosition(FormImage);
            LastPressed = center;
            OnCentralSelectedAt(center,
                Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) || Keyboard.Modifiers.HasFlag(ModifierKeys.Control));
            IsMoved = false;
            if (GrabbableRect.Visibility != Visibility.Visible)
            {
                // Zero-sized band anchored at the press point; MouseMove grows it from
                // InitialPosition.
                SelectionRect.Left = center.X;
                SelectionRect.Top = center.Y;
                SelectionRect.Width = 0;
                SelectionRect.Height = 0;
                SelectionRect.InitialPosition = center;
                SelectionRect.Visibility = Visibility.Visible;
                SelectionRect.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same steps as the mouse press but without the capture check or CaptureMouse; MouseMove
        /// and MouseButtonUp return early unless FormImage has mouse capture.
        /// </summary>
        private void CentralPane_StylusDown(object sender, StylusDownEventArgs e)
        {
            if (GrabHandleCanvas == null || FormImage == null)
            {
                return;
            }
            Point center = e.GetPosition(FormImage);
            LastPressed = center;
            OnCentralSelectedAt(center,
                Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) || Keyboard.Modifiers.HasFlag(ModifierKeys.Control));
            IsMoved = false;
            if (GrabbableRect.Visibility != Visibility.Visible)
            {
                SelectionRect.Left = center.X;
                SelectionRect.Top = center.Y;
                SelectionRect.Width = 0;
                SelectionRect.Height = 0;
                SelectionRect.InitialPosition = center;
                SelectionRect.Visibility = Visibility.Visible;
                SelectionRect.IsEnabled = true;
            }
        }

        /// <summary>
        /// Memo icons take priority: control hit-testing runs only when the view model reports that
        /// no memo was hit. With no view model the null result is not equal to false, so nothing is
        /// selected.
        /// </summary>
        private void OnCentralSelectedAt(Point position, bool allowMultiple = false)
        {
            if ((this.DataContext as CentralDesignViewModel)?.OnStickerSelectedAt(position, TransformedMemoSize) == false)
            {
                (this.DataContext as CentralDesignViewModel)?.OnControlSelectedAt(position, allowMultiple);
            }
        }

        // Transform point into scaled coordinate
        internal Point AdjustPosition(Point position)
        {
            // Without a view model the point is returned unchanged; this method also serves as
            // GrabbableRect's AdjustPoint and converts dropped control positions.
            if (this.DataContext is CentralDesignViewModel viewModel)
            {
                return viewModel.AdjustPosition(position);
            }
            else
            {
                return position;
            }
        }

        /// <summary>
        /// Method form of TransformedMemoSize, attached to the view model's GetTransformedMemoSize
        /// event so the view model can ask for the current zoom-adjusted memo size.
        /// </summary>
        private Size GetTransformedMemoSize()
        {
            return TransformedMemoSize;
        }

        /// <summary>
        /// Moves the three view model subscriptions from the old data context to the new one, then
        /// rebuilds the canvas for the new form. The -= before each += keeps a handler from being
        /// attached twice if the same view model is set again.
        /// </summary>
        private void OnDataContextChanged(object render, DependencyPropertyChangedEventArgs e)
        {
            CentralDesignViewModel viewModel;
            FormModel oldForm = (viewModel = e.OldValue as CentralDesignViewModel) != null ? viewModel.Form : null;
            if (viewModel != null)
            {
                viewModel.FormChangedEvent -= OnFormChanged;
                viewModel.ControlUpdatedEvent -= UpdateSelectedRectPosition;
                viewModel.GetTransformedMemoSize -= GetTransformedMemoSize;
            }

            FormModel newForm = (viewModel = e.NewValue as CentralDesignViewModel) != null ? viewModel.Form : null;
            if (viewModel != null)
            {
                viewModel.FormChangedEvent -= OnFormChanged;
                viewModel.FormChangedEvent += OnFormChanged;
                viewModel.ControlUpdatedEvent -= UpdateSelectedRectPosition;
                viewModel.ControlUpdatedEvent += UpdateSelectedRectPosition;

                viewModel.GetTransformedMemoSize -= GetTransformedMemoSize;
                viewModel.GetTransformedMemoSize += GetTransformedMemoSize;
            }

            OnFormChanged(oldForm, newForm);
        }

        /// <summary>
        /// Keeps the view anchored when this control resizes. deltaH is how far the current offset
        /// sits from the centred offset (old width + image) / 2; it is scaled by the new/old size
        /// ratio and subtracted from the new centred offset. Example: old width 800, image 600,
        /// offset 650 gives delta 50; at new width 1000 the ratio 1.25 makes it 62.5, and the
        /// offset becomes 800 - 62.5 = 737.5. A centred view stays centred, and a previous size of
        /// 0 uses ratio 1.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var oldWidth = e.PreviousSize.Width;
            var imageWidth = ((this.DataContext as CentralDesignViewModel)?.Form?.Thumbnail?.Width ?? 0) * Zoom;
            var oldHOffset = MainScrollView.HorizontalOffset;

            var oldHeight = e.PreviousSize.Height;
            var imageHeight = ((this.DataContext as CentralDesignViewModel)?.Form?.Thumbnail?.Height ?? 0) * Zoom;
            var oldVOffset = MainScrollView.VerticalOffset;

            var deltaH = ((oldWidth + imageWidth) / 2 - oldHOffset);
            var deltaV = ((oldHeight + imageHeight) / 2 - oldVOffset);

            deltaH *= e.PreviousSize.Width == 0 ? 1 : e.NewSize.Width / e.PreviousSize.Width;
            deltaV *= e.PreviousSize.Height == 0 ? 1 : e.NewSize.Height / e.PreviousSize.Height;
            MainScrollView.ScrollToHorizontalOffset((e.NewSize.Width + imageWidth) / 2 - deltaH);
            MainScrollView.ScrollToVerticalOffset((e.NewSize.Height + imageHeight) / 2 - deltaV);
        }

        /// <summary>
        /// Rebuilds everything tied to a form. It disposes all outlines and memo icons, hides the
        /// grab rectangle, and moves the collection and memo-selection subscriptions. It then
        /// replays the new form's selection, memo list and selected memo so the canvas matches the
        /// form without waiting for changes.
        /// </summary>
        public void OnFormChanged(FormModel oldForm, FormModel newForm)
        {
            // Null only when called before the constructor has assigned it.
            if (GrabbableRect == null)
            {
                return;
            }
            // Clear buffer from old form
            foreach (var kv in DisplayOnlyRects)
            {
                kv.Value.Dispose();
            }
            DisplayOnlyRects.Clear();
            foreach (var kv in MemoIcons)
            {
                kv.Value.Dispose();
            }
            MemoIcons.Clear();
            GrabbableRect.Visibility = Visibility.Hidden;

            if (oldForm != null)
            {
                oldForm.SelectedGroups.CollectionChanged -= SelectedGroups_CollectionChanged;
                oldForm.Form.Value.FlowMemoList.CollectionChanged -= MemoCollectionChanged;
                oldForm.MemoSelectionChanged -= SelectedMemoChanged;
            }

            if (newForm != null)
            {
                var selectedUIs = newForm.SelectedGroups;
                selectedUIs.CollectionChanged -= SelectedGroups_CollectionChanged;
                selectedUIs.CollectionChanged += SelectedGroups_CollectionChanged;
                newForm.Form.Value.FlowMemoList.CollectionChanged -= MemoCollectionChanged;
                newForm.Form.Value.FlowMemoList.CollectionChanged += MemoCollectionChanged;
                newForm.MemoSelectionChanged -= SelectedMemoChanged;
                newForm.MemoSelectionChanged += SelectedMemoChanged;

                // The whole collection is passed as the added items, so the handlers create an
                // outline or icon for every existing entry.
                SelectedGroups_CollectionChanged(selectedUIs, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, selectedUIs));
                MemoCollectionChanged(newForm.Form.Value.FlowMemoList, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newForm.Form.Value.FlowMemoList));
                SelectedMemoChanged(newForm.SelectedMemo);
            }

            foreach (var c in Commands)
            {
                c.RaiseCanExecuteChanged();
            }
            // A first form, or one whose ParentProject differs from the old form's, is fitted with
            // ShowAll; switching within the same project keeps the current zoom and only
            // recentres.
            if (newForm != null)
            {
                if (oldForm == null ||
                    oldForm?.Form?.Value?.ParentProject != newForm?.Form?.Value?.ParentProject)
                {
                    ShowAllCommand.Execute();
                }
                else
                {
                    CenterizeForm();
                }
            }
        }

        /// <summary>
        /// Mirrors the memo list with icons on GrabHandleCanvas; Replace is handled as removal
        /// followed by addition. Removing a memo that has no icon throws, so icons and list must
        /// stay in step.
        /// </summary>
        private void MemoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is ObservableCollection<FlowMemo>)
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // 캔버스의 모든 아이콘 제거
                    foreach (var kv in MemoIcons)
                    {
                        kv.Value.Dispose();
                    }
                    MemoIcons.Clear();
                }
                else
                {
                    // old와 new가 모두 있으면 Replace. old만 있으면 제거. new만 있으면 추가에 해당됨.
                    if (e.OldItems != null)
                    {
                        // Remove icons
                        var removedIconIds = e.OldItems.Cast<FlowMemo>().Select(item => item.MemoId).ToList();
                        foreach (var layout in removedIconIds)
                        {
                            if (MemoIcons.TryGetValue(layout, out MemoIcon icon))
                            {
                                icon.Dispose();
                                MemoIcons.Remove(layout);
                            }
                            else
                            {
                                throw new Exception("should not come here");
                            }
                        }
                    }
                    if (e.NewItems != null)
                    {
                        // Create new icons
                        foreach (FlowMemo memo in e.NewItems)
                        {
                            MemoIcon newIcon = new MemoIcon();
                            // Each icon draws itself on GrabHandleCanvas for its memo, and its
                            // Zoom is bound to this view's Zoom through ReciprocalConverter.
                            newIcon.RegisterCanvas(GrabHandleCanvas, memo);
                            newIcon.SetBinding(MemoIcon.ZoomProperty, new Binding("Zoom") { 
                                Source = this,
                                Converter = new ReciprocalConverter()
                            });
                            // Selecting one icon clears IsSelected on every other icon, then
                            // reports the memo to the view model.
                            newIcon.Selected += (_, __) =>
                            {
                                foreach (var v in MemoIcons)
                                {
                                    if (v.Key != memo.MemoId)
                                    {
                                        v.Value.IsSelected = false;
                                    }
                                }
                                (this.DataContext as CentralDesignViewModel)?.RequestNotifyMemoSelected(memo);
                            };
                            // Assigning by key replaces any entry with the same MemoId;
                            // OnFormChanged and Reset dispose the icons later.
                            MemoIcons[memo.MemoId] = newIcon;
                            GrabHandleCanvas.Children.Add(newIcon);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only marks the new memo's icon selected; a null memo or one without an icon changes
        /// nothing, and other icons are not cleared here.
        /// </summary>
        private void SelectedMemoChanged(FlowMemo newMemo)
        {
            if (newMemo != null)
            {
                if (MemoIcons.TryGetValue(newMemo.MemoId, out MemoIcon icon))
                {
                    icon.IsSelected = true;
                }
            }
        }

        private GrabRect GrabbableRect { get; }

        /// <summary>
        /// Keeps DisplayOnlyRects in step with the selected groups, then refits the grab rectangle
        /// to the full collection. Unlike memo removal, an id with no outline is skipped without
        /// error.
        /// </summary>
        private void SelectedGroups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is ObservableCollection<GroupSelection> selectedUIs)
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // Clear rectangles for display only
                    foreach (var kv in DisplayOnlyRects)
                    {
                        kv.Value.Dispose();
                    }
                    DisplayOnlyRects.Clear();
                }
                else
                {
                    // old와 new가 모두 있으면 Replace. old만 있으면 제거. new만 있으면 추가에 해당됨.
                    if (e.OldItems != null)
                    {
                        // Same key rule as the add path: GroupId when non-zero, otherwise the
                        // first layout's control UniId.
                        var removedUniIds = e.OldItems.Cast<GroupSelection>()
                            .Select(tpl => tpl.GroupId != 0 ? tpl.GroupId : tpl.Layouts.First().Control.UniId)
                            .ToList();
                        foreach (var id in removedUniIds)
                        {
                            if (DisplayOnlyRects.TryGetValue(id, out GrabRect rect))
                            {
                                rect.Dispose();
                                DisplayOnlyRects.Remove(id);
                            }
                        }
                    }
                    if (e.NewItems != null)
                    {
                        foreach (GroupSelection selection in e.NewItems)
                        {
                            // A single control gets an outline from its layout, rotated only if
                            // the control is rotateable; a group gets the unrotated bounding box
                            // of all its layouts.
                            if (selection.GroupId == 0)
                            {
                                var uiControl = selection.Layouts.First().Control;
                                var layout = selection.Layouts.First().Layout;
                                var newRect = new Rect(layout.Left, layout.Top, layout.Width, layout.Height);
                                // Assigning by key replaces any existing entry for the id.
                                DisplayOnlyRects[uiControl.UniId] =
                                    new GrabRect(GrabHandleCanvas, newRect, false)
                                    {
                                        Angle = uiControl.IsRotateable ? layout.Angle : 0
                                    };
                            }
                            else
                            {
                                var boundingBox = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout), false);
                                DisplayOnlyRects[selection.GroupId] = new GrabRect(GrabHandleCanvas, boundingBox, false);
                            }
                        }
                    }
                }

                UpdateGrabbableRectStatus(selectedUIs);
            }
        }

        /// <summary>
        /// Handler for the view model's ControlUpdatedEvent; refreshes outlines after controls
        /// change. A single control is read from its ActiveLayout, not the layout held in the
        /// selection, and takes that angle whether or not it is rotateable. Groups get a fresh
        /// bounding box. OriginalRect is set as well, so the next drag or resize starts from the
        /// updated bounds; ids without an outline are skipped.
        /// </summary>
        public void UpdateSelectedRectPosition(ICollection<GroupSelection> selections)
        {
            // Selection에 포함된 Group 중에 GroupId가 0이 아닌 Group이나 UniId에 해당하는 Rect를 갱신
            foreach (var sel in selections)
            {
                var id = sel.GroupId;
                var layouts = sel.Layouts;
                if (id == 0)
                {
                    var uiControl = layouts.First().Control;
                    if (DisplayOnlyRects.TryGetValue(uiControl.UniId, out GrabRect rect))
                    {
                        var layout = uiControl.ActiveLayout;
                        var newRect = new Rect(layout.Left, layout.Top, layout.Width, layout.Height);
                        rect.UpdatePosition(newRect);
                        rect.OriginalRect = newRect;
                        rect.Angle = layout.Angle;
                    }
                }
                else
                {
                    if (DisplayOnlyRects.TryGetValue(id, out GrabRect rect))
                    {
                        var boundingBox = Util.GetBoundingBox(layouts.Select(c => c.Layout), false);
                        rect.UpdatePosition(boundingBox);
                        rect.OriginalRect = boundingBox;
                    }
                }
            }
            UpdateGrabbableRectStatus(selections);
        }

        /// <summary>
        /// Fits the grab rectangle around every layout in the selection. It is rotated only for
        /// exactly one selection holding exactly one layout, so two single controls give angle 0.
        /// BringToFront keeps its handles above outlines created after it. An empty selection hides
        /// it, which lets the next press start a rubber band.
        /// </summary>
        private void UpdateGrabbableRectStatus(ICollection<GroupSelection> selection)
        {
            // Update for grabbable rect
            if (selection.Count > 0)
            {
                var boundingBox = Util.GetBoundingBox(selection.SelectMany(tpl => tpl.Layouts).Select(c => c.Layout), false);
                GrabbableRect.UpdatePosition(boundingBox);
                GrabbableRect.OriginalRect = boundingBox;
                if (selection.Count == 1 && selection.First().Layouts.Count == 1)
                {
                    GrabbableRect.Angle = selection.First().Layouts.First().Layout.Angle;
                }
                else
                {
                    GrabbableRect.Angle = 0;
                }
                GrabbableRect.Visibility = Visibility.Visible;
                GrabbableRect.BringToFront();
            }
            else
            {
                GrabbableRect.Visibility = Visibility.Hidden;
            }
        }

        private void CentralPane_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs only while FormImage holds mouse capture, which MouseButtonDown takes and
            // MouseButtonUp releases.
            if (GrabHandleCanvas == null || FormImage == null || !FormImage.IsMouseCaptured)
            {
                return;
            }
            Point currentMouse = e.GetPosition(FormImage);
            if (LastPressed != null)
            {
                Vector diff = currentMouse - LastPressed.Value;
                // Example: a move of (3, 4) from the press point has length 5 and counts as a
                // drag; (3, 3), at about 4.24, does not.
                IsMoved |= diff.Length >= EpsMouseMove;
                if (IsMoved)
                {
                    // 스냅샷 고려해서 조정.
                    if (this.DataContext is CentralDesignViewModel viewModel)
                    {
                        // The view model may replace the raw offset with an adjusted one computed
                        // from the press and current points.
                        diff = viewModel.AdjustSelectionShift(LastPressed.Value, currentMouse);
                    }
                    // diff is the total offset from the press point, applied as a visual shift
                    // until MouseButtonUp commits it.
                    GrabbableRect.Shift(diff);
                    foreach (var kv in DisplayOnlyRects)
                    {
                        kv.Value.Shift(diff);
                    }
                }
            }
            // Normalises the band so width and height are never negative: start (100,100) and
            // mouse (60,130) give left 60, top 100, width 40, height 30.
            if (SelectionRect.IsEnabled)
            {
                SelectionRect.Left = Math.Min(currentMouse.X, SelectionRect.InitialPosition.X);
                SelectionRect.Top = Math.Min(currentMouse.Y, SelectionRect.InitialPosition.Y);
                SelectionRect.Width = Math.Abs(currentMouse.X - SelectionRect.InitialPosition.X);
                SelectionRect.Height = Math.Abs(currentMouse.Y - SelectionRect.InitialPosition.Y);
            }
        }

        /// <summary>
        /// Ends a press. A drag commits the final shift on the grab rectangle and every outline,
        /// then reports the raw press and release points to the view model. A click below
        /// EpsMouseMove commits nothing. In both cases the rubber band is hidden and capture is
        /// released.
        /// </summary>
        private void CentralPane_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GrabHandleCanvas == null || FormImage == null || !FormImage.IsMouseCaptured)
            {
                // 마우스가 캡처되어 있지 않다면 그대로 무시.
                return;
            }
            Point upPosition = e.GetPosition(FormImage);
            if (SelectionRect.IsEnabled)
            {
                SelectionRect.IsEnabled = false;
                SelectionRect.Visibility = Visibility.Hidden;
            }
            if (LastPressed != null && IsMoved)
            {
                // 스냅샷 고려해서 조정.
                Point lastPressed = LastPressed.Value;
                LastPressed = null;
                Vector diff = upPosition - lastPressed;
                if (this.DataContext is CentralDesignViewModel viewModel)
                {
                    diff = viewModel.AdjustSelectionShift(lastPressed, upPosition);
                }
                GrabbableRect.Shift(diff);
                GrabbableRect.CommitMove();
                foreach (var kv in DisplayOnlyRects)
                {
                    kv.Value.Shift(diff);
                    kv.Value.CommitMove();
                }

                (this.DataContext as CentralDesignViewModel)?.OnControlsDragged(lastPressed, upPosition);
            }

            // Released on every path past the guard, so the next MouseButtonDown is not ignored as
            // a press during capture.
            FormImage.ReleaseMouseCapture();
            LastPressed = null;
        }

        #region event handlers for key board shortcuts

        /// <summary>
        /// Each routed-command pair forwards to the matching view model command; CanExecute is
        /// false when there is no view model or no command.
        /// </summary>
        private void CanExecuteCutCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.DataContext as CentralDesignViewModel)?.CutControlCommand?.CanExecute(null) ?? false;
        }

        private void ExecutedCutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as CentralDesignViewModel)?.CutControlCommand?.Execute(null);
        }

        private void CanExecuteCopyCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.DataContext as CentralDesignViewModel)?.CopyControlCommand?.CanExecute(null) ?? false;
        }

        private void ExecutedCopyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as CentralDesignViewModel)?.CopyControlCommand?.Execute(null);
        }

        private void CanExecutePasteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.DataContext as CentralDesignViewModel)?.PasteControlCommand?.CanExecute(null) ?? false;
        }

        private void ExecutedPasteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as CentralDesignViewModel)?.PasteControlCommand?.Execute(null);
        }

        private void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.DataContext as CentralDesignViewModel)?.DeleteControlCommand?.CanExecute(null) ?? false;
        }

        private void ExecutedDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as CentralDesignViewModel)?.DeleteControlCommand?.Execute(null);
        }
        #endregion

        /// <summary>
        /// 마우스 휠을 사용하여 ctrl키와 연동하여, 줌을 할 수 있도록 기능을 추가합니다.
        /// </summary>
        private void CentralPane_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Ctrl zooms around the mouse position by one ZoomStep per event, whatever the size of
            // Delta. A step that would cross a limit is refused, not clamped: at Zoom 19 with step
            // 1.1, 20.9 exceeds MaxZoom 20, so Zoom stays 19.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                // Set before Zoom so OnZoomChanged uses it as the fixed point.
                ZoomCenter = e.GetPosition(MainScrollView);

                if (e.Delta > 0)
                {
                    double actual = Zoom * ZoomStep;
                    if (actual <= MaxZoom)
                    {
                        Zoom = actual;
                    }
                }
                else
                {
                    double actual = Zoom / ZoomStep;
                    if (actual >= MinZoom)
                    {
                        Zoom = actual;
                    }
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                // Shift scrolls horizontally by Delta with the same sign, and the plain wheel
                // scrolls vertically with the sign inverted; all three branches mark the event
                // handled.
                MainScrollView.ScrollToHorizontalOffset(MainScrollView.HorizontalOffset + e.Delta);
                e.Handled = true;
            }
            else
            {
                MainScrollView.ScrollToVerticalOffset(MainScrollView.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Toolbar commands exposed for binding; the fit and show-all commands are enabled only
        /// while a form is loaded.
        /// </summary>
        public DelegateCommand CreateLayoutCommand { get; }
        public DelegateCommand RemoveLayoutCommand { get; }
        public DelegateCommand ShowAllCommand { get; }
        public DelegateCommand FitToWidthCommand { get; }
        public DelegateCommand FitToHeightCommand { get; }
        private DelegateCommand[] Commands { get; }


        /// <summary>
        /// Chooses the drag cursor; nothing is accepted unless the form has an active layout.
        /// Control types and memos are copied. A resource is linked when the view model can link it
        /// at the pointer, otherwise copied when it can become an image there, otherwise refused.
        /// </summary>
        private void CentralPane_DragOver(object sender, DragEventArgs e)
        {
            DragDropEffects effect = DragDropEffects.None;
            var viewModel = this.DataContext as CentralDesignViewModel;
            if (viewModel?.Form?.Form?.Value?.ActiveLayout != null)
            {
                if (e.Data.GetDataPresent(typeof(DragAndDropItem<CONTROL_TYPE>)))
                {
                    effect = DragDropEffects.Copy;
                }
                else if (e.Data.GetDataPresent(typeof(DragAndDropItem<MemoItem>)))
                {
                    effect = DragDropEffects.Copy;
                }
                else if (e.Data.GetData(typeof(ResourceInfo)) is ResourceInfo info)
                {
                    Point mousePoint = e.GetPosition(FormImage);
                    if (viewModel?.CanLinkResourceAt(mousePoint, info) == true)
                    {
                        effect = DragDropEffects.Link;
                    }
                    else if (viewModel?.CanMakeImageAt(mousePoint, info) == true)
                    {
                        effect = DragDropEffects.Copy;
                    }
                }
            }
            e.Effects = effect;
            e.Handled = true;
        }

        /// <summary>
        /// Control drops are converted to form coordinates through AdjustPosition before creation.
        /// Memo and resource drops pass the raw FormImage point, and the view model decides again
        /// whether a resource is linked or becomes an image.
        /// </summary>
        private void CentralPane_Drop(object sender, DragEventArgs e)
        {
            Point mousePoint = e.GetPosition(FormImage);
            CentralDesignViewModel viewModel = this.DataContext as CentralDesignViewModel;
            if (e.Data.GetData(typeof(DragAndDropItem<CONTROL_TYPE>)) is DragAndDropItem<CONTROL_TYPE> dragged)
            {
                // transform into object position coordinate
                mousePoint = AdjustPosition(mousePoint);
                viewModel?.CreateControlAt(dragged.Value, mousePoint);
                e.Handled = true;
            }
            else if (e.Data.GetData(typeof(DragAndDropItem<MemoItem>)) is DragAndDropItem<MemoItem>)
            {
                viewModel?.CreateMemoIcon(mousePoint);
                e.Handled = true;
            }
            else if (e.Data.GetData(typeof(ResourceInfo)) is ResourceInfo info)
            {
                if (viewModel?.CanLinkResourceAt(mousePoint, info) == true)
                {
                    viewModel.LinkResourceAt(mousePoint, info);
                }
                else if (viewModel?.CanMakeImageAt(mousePoint, info) == true)
                {
                    viewModel.MakeImageAt(mousePoint, info);
                }
            }
        }

        /// <summary>
        /// Applies the layout at SelectedLayoutIndex after a bounds check against LayoutList, then
        /// recentres without changing zoom. An out-of-range index or a non-FormLayout entry is
        /// ignored.
        /// </summary>
        internal void Layout_Selected(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is CentralDesignViewModel viewModel)
            {
                var layoutList = viewModel.Form?.Form?.Value?.LayoutList;
                int selection = viewModel.SelectedLayoutIndex;
                if (layoutList != null && 0 <= selection && selection < layoutList.Count)
                {
                    if (layoutList[viewModel.SelectedLayoutIndex] is FormLayout activeLayout)
                    {
                        (this.DataContext as CentralDesignViewModel)?.ChangeDisplayLayout(activeLayout);
                        CenterizeForm();
                    }
                }
            }
        }
    }
}
