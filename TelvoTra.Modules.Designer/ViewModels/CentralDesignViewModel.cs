/*
 * Backs the form designer canvas: it follows the project, form and layout chosen elsewhere through
 * Prism events, keeps the current Form and its paste and grid state, and turns pointer actions and
 * toolbar commands into edits on that form. Every command except copy, and every drag, resize or
 * drop edit, runs its Form call inside a command group taken from the project's Rollbacker and
 * hooks NotifyControlMove to that group, so a later run of the group clears the selection and
 * repaints. After the selection changes, NotifyControlSelectionUpdate re-evaluates every command's
 * enabled state and sends the property panel to the form view or the control view. DrawGuideLine
 * paints a grid bitmap the size of the form thumbnail and is called again after any change that
 * moves controls or resizes the form, because the grid leaves out the pixels that controls cover.
 * AdjustPosition snaps points to that grid, and the drag and create paths use it.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Notifications;
using SyvaRel;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace TelvoTra.Modules.Designer.ViewModels
{
    public class CentralDesignViewModel : BindableBase
    {
        /// <summary>
        /// Tolerance for a drag shift. A move smaller than this on both axes counts as no move, so
        /// a plain click opens no command group.
        /// </summary>
        const double EPS = 1e-6;

        #region bind/event management
        /// <summary>
        /// Used to subscribe to the selection and update events and to publish selection, memo and
        /// property events.
        /// </summary>
        IEventAggregator _ea;
        /// <summary>
        /// Read once for the initial project in the central region's context. After that it only
        /// moves the property panel between its form and control views.
        /// </summary>
        IRegionManager _rm;

        /// <summary>
        /// The project whose forms are shown. ProjectReceived sets it, and the edit methods read
        /// its Rollbacker from here.
        /// </summary>
        public ProjectFile Project
        {
            get { return _Project; }
            set { SetProperty(ref _Project, value); }
        }
        private ProjectFile _Project;

        /// <summary>
        /// The form being edited. Its setter moves the Thumbnail.Changed handler from the old form
        /// to the new one, so only the shown form's redraws trigger a grid repaint.
        /// </summary>
        public FormModel Form
        {
            get { return _Form; }
            set
            {
                // The handler is unhooked before the field is replaced. Otherwise a form that is
                // no longer shown would keep repainting the grid against the new form's thumbnail.
                if (_Form?.Thumbnail != null)
                    _Form.Thumbnail.Changed -= ThumbnailUpdated;
                SetProperty(ref _Form, value);
                if (value?.Thumbnail != null)
                {
                    // DrawGuideLine runs after SetProperty because it reads Form.Thumbnail, which
                    // must already be the new form's.
                    DrawGuideLine();
                    value.Thumbnail.Changed += ThumbnailUpdated;
                }
            }
        }
        private FormModel _Form;

        /// <summary>
        /// Index of the layout picked in the view. FormSelected resets it to 0, create layout sets
        /// it to the last index, and remove layout clamps it into the shortened list.
        /// </summary>
        public int SelectedLayoutIndex
        {
            get => _SelectedLayoutIndex;
            set => SetProperty(ref _SelectedLayoutIndex, value);
        }
        private int _SelectedLayoutIndex;

        /// <summary>
        /// Raised by FormSelected with the previous and the new form, either of which may be null.
        /// </summary>
        internal event OnFormChanged FormChangedEvent;
        internal delegate void OnFormChanged(FormModel oldForm, FormModel newForm);
        /// <summary>
        /// Passes the current selected groups to the view after a control edit or a layout switch,
        /// so it can refresh its selection display.
        /// </summary>
        internal event Action<ICollection<FormInfo.GroupSelection>> ControlUpdatedEvent;
        /// <summary>
        /// The view supplies the memo size through this. It is invoked without a null check when
        /// memo creation or a memo size request happens, so a handler must be attached first.
        /// </summary>
        internal event Func<Size> GetTransformedMemoSize;
        #endregion

        #region commands
        /// <summary>
        /// Every command built in the constructor, kept so that a single loop can re-query their
        /// CanExecute.
        /// </summary>
        List<ICommand> Commands { get; }

        #region control manipulation commands
        public ICommand CutControlCommand { get; }
        public ICommand CopyControlCommand { get; }
        public ICommand PasteControlCommand { get; }
        public ICommand DeleteControlCommand { get; }

        public ICommand BringToTopCommand { get; }
        public ICommand BringToFrontCommand { get; }
        public ICommand BringToBackCommand { get; }
        public ICommand BringToBottomCommand { get; }

        public ICommand ArrangeHorizontalLeftCommand { get; }
        public ICommand ArrangeHorizontalRightCommand { get; }
        public ICommand ArrangeHorizontalCenterCommand { get; }
        public ICommand ArrangeHorizontalFormCenterCommand { get; }
        public ICommand ArrangeHorizontalCommand { get; }
        public ICommand ArrangeHorizontalFormCommand { get; }
        public ICommand ArrangeVerticalTopCommand { get; }
        public ICommand ArrangeVerticalBottomCommand { get; }
        public ICommand ArrangeVerticalCenterCommand { get; }
        public ICommand ArrangeVerticalFormCenterCommand { get; }
        public ICommand ArrangeVerticalCommand { get; }
        public ICommand ArrangeVerticalFormCommand { get; }

        public ICommand AlignHorizontalLeftCommand { get; }
        public ICommand AlignHorizontalRightCommand { get; }
        public ICommand AlignHorizontalCenterCommand { get; }
        public ICommand AlignHorizontalFormLeftCommand { get; }
        public ICommand AlignHorizontalFormRightCommand { get; }
        public ICommand AlignHorizontalFormCenterCommand { get; }
        public ICommand AlignVerticalTopCommand { get; }
        public ICommand AlignVerticalBottomCommand { get; }
        public ICommand AlignVerticalCenterCommand { get; }
        public ICommand AlignVerticalFormTopCommand { get; }
        public ICommand AlignVerticalFormBottomCommand { get; }
        public ICommand AlignVerticalFormCenterCommand { get; }

        public ICommand FitToMinWidthCommand { get; }
        public ICommand FitToMaxWidthCommand { get; }
        public ICommand FitToMinHeightCommand { get; }
        public ICommand FitToMaxHeightCommand { get; }

        public ICommand GroupingCommand { get; }
        public ICommand UngroupingCommand { get; }

        public ICommand CreateLayoutCommand { get; }
        public ICommand RemoveLayoutCommand { get; }
        #endregion
        #endregion

        #region guide line
        /// <summary>
        /// Grid defaults: a dot every 10 pixels on each axis, grid shown, and snapping to it on.
        /// </summary>
        int _GuideSizeX = 10;
        int _GuideSizeY = 10;
        bool _ShowGuideLine = true;
        bool _AdjustGuideLine = true;

        /// <summary>
        /// Loads a new project; the same instance passed again is ignored. The work runs inside the
        /// project's discard-changes region from its Rollbacker. A null project gives a null
        /// region, which the using statement accepts.
        /// </summary>
        private void ProjectReceived(ProjectFile project)
        {
            if (Project != project)
            {
                using (project?.Value?.Rollbacker?.CreateDiscardChangesRegion())
                {
                    Project = project;
                    // Materialized once because the form list is walked twice, first for layouts
                    // and then for invalidation.
                    var formFiles = project?.Value?.FormFiles?.ToList();
                    IEnumerable<FormInfo.FormLayout> layouts = formFiles?.SelectMany(f => f?.Value?.LayoutList)
                        .Where(l => l != null);
                    foreach (var layout in layouts ?? Enumerable.Empty<FormInfo.FormLayout>())
                    {
                        // Every non-null layout of every form gets the current background bytes
                        // before any form is drawn, so the first thumbnails already show the
                        // chosen pattern.
                        layout.TransParentImage = TransparentBackgroundImageBinary;
                    }
                    foreach (var form in formFiles ?? Enumerable.Empty<FormFile>())
                    {
                        // Renders each form's thumbnail from its active layout, so every form has
                        // a current picture before one is selected.
                        form?.Value?.InvalidateForm(FormModel.GetInstance(form).Thumbnail, form.Value.ActiveLayout);
                    }
                    // Paste offsets from the previous project would shift the first paste in this
                    // one, so they are cleared.
                    PasteOffset = new Point(0, 0);

                    // Opens the first form, or null when the project has none. FormSelected
                    // ignores the call if that form is already current.
                    FormSelected(FormModel.GetInstance(Project?.Value?.FormFiles?.FirstOrDefault()));
                }
            }
        }

        /// <summary>
        /// Handler for ProjectSelectedEvent. The project argument is unused, and the canvas simply
        /// drops its form.
        /// </summary>
        private void FormDeselected(ProjectFile project)
        {
            FormSelected(null);
        }

        /// <summary>
        /// Switches forms in a set order: clear the old form's selection, swap Form (which rehooks
        /// the thumbnail handler), reset the layout index and paste offset, tell listeners, then
        /// draw the new form's active layout.
        /// </summary>
        private void FormSelected(FormModel form)
        {
            // Selecting the current form again returns here, so no FormChangedEvent is raised and
            // the selection is kept.
            if (Form == form)
                return;

            var oldForm = Form;
            oldForm?.ClearSelection();
            Form = form;
            SelectedLayoutIndex = 0;
            PasteOffset = new Point(0, 0);
            FormChangedEvent?.Invoke(oldForm, form);
            LayoutSelected(form, form?.Form?.Value?.ActiveLayout);
        }

        /// <summary>
        /// With a layout, it clears the paste offset and renders that layout into the thumbnail.
        /// With a null layout, only the grid is repainted.
        /// </summary>
        private void LayoutSelected(FormModel form, FormInfo.FormLayout formLayout)
        {
            if(formLayout !=null)
            {
                PasteOffset = new Point(0, 0);
                form?.Form?.Value?.InvalidateForm(form.Thumbnail, formLayout);
            }
            DrawGuideLine();
        }

        /// <summary>
        /// Fires when the current form's thumbnail changes, so the grid follows every new rendering
        /// and gap pattern.
        /// </summary>
        private void ThumbnailUpdated(object sender, EventArgs e)
        {
            DrawGuideLine();
        }

        /// <summary>
        /// The transparent grid overlay shown over the thumbnail. It is null when no form has a
        /// thumbnail.
        /// </summary>
        public WriteableBitmap GuideLineImage
        {
            get => _GuideLineImage;
            set => SetProperty(ref _GuideLineImage, value);
        }
        private WriteableBitmap _GuideLineImage;

        /// <summary>
        /// Paints the grid pixel by pixel into a Bgra32 bitmap as large as the thumbnail. It draws
        /// black dots at grid crossings, dashed major lines every five grid steps, and dotted
        /// centre lines. Any pixel where GetControl finds a control is left transparent, so the
        /// grid shows only on empty form area.
        /// </summary>
        private unsafe void DrawGuideLine()
        {
            // When the grid is switched off or a grid size is zero or negative, the method returns
            // at once and the last image is left as it was.
            if (!ShowGuideLine || GuideSizeX <= 0 || GuideSizeY <= 0)
                return;
            // With no form or no thumbnail, the overlay is dropped.
            if(Form?.Thumbnail ==null)
            {
                GuideLineImage = null;
                return;
            }
            // The bitmap is rebuilt at 96 DPI only when its size no longer matches the thumbnail;
            // otherwise it is reused and repainted.
            if (GuideLineImage == null || Form.Thumbnail.Width != GuideLineImage.Width || Form.Thumbnail.Height != GuideLineImage.Height)
                GuideLineImage = new WriteableBitmap(
                    Form.Thumbnail.PixelWidth, Form.Thumbnail.PixelHeight,
                    96, 96, PixelFormats.Bgra32, null);
            // BackBufferStride is in bytes and each Bgra32 pixel is one 4-byte int, so this gives
            // pixels per row. For example, a row of 3200 bytes holds 800 pixels, and pixel (x, y)
            // sits at y * 800 + x.
            var stride = GuideLineImage.BackBufferStride / sizeof(int);

            // The back buffer may only be written between Lock and Unlock; AddDirtyRect marks what
            // WPF must re-render.
            GuideLineImage.Lock();
            // Clears to transparent first, so dots from an earlier spacing or from spots now under
            // a control do not remain.
            GuideLineImage.Clear(Colors.Transparent);

            // Each uint is written in the 0xAARRGGBB form that Bgra32 stores in little-endian
            // memory.
            var gl = (uint*)GuideLineImage.BackBuffer;

            // Dots start one grid step in, so none lie on the top or left edge. With a 10-pixel
            // grid on a 100-pixel width, x runs 10, 20 … 90. The centre row and column are skipped
            // because the centre lines are drawn over them later.
            for (int y = GuideSizeY; y < GuideLineImage.PixelHeight; y += GuideSizeY)
            {
                for (int x = GuideSizeX; x < GuideLineImage.PixelWidth; x += GuideSizeX)
                {
                    if (GetControl(x, y) != null || x == GuideLineImage.PixelWidth / 2 || y == GuideLineImage.PixelHeight / 2)
                        continue;
                    *(gl + y * stride + x) = 0xFF000000;
                }
            }
            // Major vertical lines are five grid steps apart. They start at centre modulo the
            // spacing, so one would fall on the centre column. With width 230 and grid 10, the
            // spacing is 50, the centre is 115, and x runs 15, 65, 115, 165, 215, with 115 left to
            // the centre line.
            var hsep = GuideSizeX <= 0 ? 50 : GuideSizeX * 5;
            for (int y = 0; y < GuideLineImage.PixelHeight; y++)
            {
                for (int x = GuideLineImage.PixelWidth / 2 % hsep; x < GuideLineImage.PixelWidth; x += hsep)
                {
                    // (y / 4) % 2 makes dashes of 4 drawn and 4 skipped pixels down each major
                    // line.
                    if ((y / 4) % 2 != 0 || GetControl(x, y) != null || x == GuideLineImage.PixelWidth / 2)
                        continue;
                    *(gl + y * stride + x) = 0xFF606060;
                }
            }
            // The vertical centre line is drawn on every other pixel, in a lighter grey than the
            // major lines.
            for (int y = 0; y < GuideLineImage.PixelHeight; y++)
            {
                var x = GuideLineImage.PixelWidth / 2;
                if (y % 2 == 0 && GetControl(x, y) == null)
                    *(gl + y * stride + x) = 0xFF808080;
            }
            // Major horizontal lines use the same rule on the height, aligned to the centre row.
            var vsep = GuideSizeY <= 0 ? 50 : GuideSizeY * 5;
            for (int x = 0; x < GuideLineImage.PixelWidth; x++)
            {
                for (int y = GuideLineImage.PixelHeight / 2 % vsep; y < GuideLineImage.PixelHeight; y += vsep)
                {
                    // Dashes run along x here, 4 pixels on and 4 off.
                    if ((x / 4) % 2 != 0 || GetControl(x, y) != null || y == GuideLineImage.PixelHeight / 2)
                        continue;
                    *(gl + y * stride + x) = 0xFF606060;
                }
            }
            // The horizontal centre line is dotted on even x, matching the vertical one.
            for (int x = 0; x < GuideLineImage.PixelWidth; x++)
            {
                var y = GuideLineImage.PixelHeight / 2;
                if (x % 2 == 0 && GetControl(x, y) == null)
                    *(gl + y * stride + x) = 0xFF808080;
            }
            // The whole image is marked dirty because every pixel may have changed since the
            // Clear.
            GuideLineImage.AddDirtyRect(new Int32Rect(0, 0, GuideLineImage.PixelWidth, GuideLineImage.PixelHeight));
            GuideLineImage.Unlock();
        }

        // A new grid size, or the grid shown again, is drawn at once; a hidden grid is hidden by
        // the view.
        public int GuideSizeX
        {
            get => _GuideSizeX;
            // SetProperty returns true only when the value differs, so setting the same size does
            // not repaint.
            set { if (SetProperty(ref _GuideSizeX, value)) DrawGuideLine(); }
        }

        public int GuideSizeY
        {
            get => _GuideSizeY;
            set { if (SetProperty(ref _GuideSizeY, value)) DrawGuideLine(); }
        }

        public bool ShowGuideLine
        {
            get => _ShowGuideLine;
            // Turning the grid on repaints it at once. Turning it off only stores the flag,
            // because DrawGuideLine returns early while the grid is hidden.
            set { if (SetProperty(ref _ShowGuideLine, value)) DrawGuideLine(); }
        }

        public bool AdjustGuideLine
        {
            get => _AdjustGuideLine;
            // Only AdjustPosition reads this, so the grid image needs no repaint.
            set => SetProperty(ref _AdjustGuideLine, value);
        }

        /// <summary>
        /// Rounds each axis to the nearest multiple of its grid size when snapping is on. With a
        /// grid of 10, (23, 47) becomes (20, 50). Math.Round rounds halves to even, so 25 becomes
        /// 20 and 35 becomes 40. An axis with a zero or negative size is left as it was.
        /// </summary>
        internal Point AdjustPosition(Point position) => new Point(
            AdjustGuideLine && GuideSizeX > 0 ? Math.Round(position.X / GuideSizeX) * GuideSizeX : position.X,
            AdjustGuideLine && GuideSizeY > 0 ? Math.Round(position.Y / GuideSizeY) * GuideSizeY : position.Y);
        #endregion

        #region background image
        /// <summary>
        /// Bitmap for each background pattern, loaded from resources and shared by every instance.
        /// </summary>
        public static readonly Dictionary<BackgroundPattern, Bitmap> TransparentBackgroundImage = new Dictionary<BackgroundPattern, Bitmap>
        {
            { BackgroundPattern.None, Properties.Resources.TransparentBackground_None },
            { BackgroundPattern.Light, Properties.Resources.TransparentBackground_Light },
            { BackgroundPattern.Dark, Properties.Resources.TransparentBackground_Dark },
        };

        public enum BackgroundPattern
        {
            None,
            Light,
            Dark,
        }

        /// <summary>
        /// Setting the key drives a chain: the key picks the bitmap, the bitmap becomes PNG bytes,
        /// and the bytes go to the current form's layouts. A key missing from the table yields a
        /// null bitmap.
        /// </summary>
        public BackgroundPattern SelectedTransparentBackgroundImageKey
        {
            get => _SelectedTransparentBackgroundImageKey;
            set
            {
                SetProperty(ref _SelectedTransparentBackgroundImageKey, value);
                SelectedTransparentBackgroundImageValue = TransparentBackgroundImage.TryGetValue(value, out var b) ? b : null;
            }
        }
        private BackgroundPattern _SelectedTransparentBackgroundImageKey;

        public Bitmap SelectedTransparentBackgroundImageValue
        {
            get => _SelectedTransparentBackgroundImageValue;
            set
            {
                SetProperty(ref _SelectedTransparentBackgroundImageValue, value);
                // The bitmap is encoded with ToImageByteArray using the arguments shown and the
                // PNG format; a null bitmap gives null bytes.
                TransparentBackgroundImageBinary = value?.ToImageByteArray(20, 20, 100, ImageFormat.Png);
            }
        }
        private Bitmap _SelectedTransparentBackgroundImageValue;

        /// <summary>
        /// Setting this only updates the layouts of the current form, which is drawn again. Other
        /// forms receive the bytes in ProjectReceived.
        /// </summary>
        byte[] TransparentBackgroundImageBinary
        {
            get => _TransparentBackgroundImageBinary;
            set
            {
                // The field is written before the loop because the loop reads the value back
                // through the property.
                _TransparentBackgroundImageBinary = value;
                IEnumerable<FormInfo.FormLayout> layouts = Form?.Form?.Value?.LayoutList;
                foreach (var layout in layouts ?? Enumerable.Empty<FormInfo.FormLayout>())
                {
                    layout.TransParentImage = TransparentBackgroundImageBinary;
                }
                // Re-renders the current form so the new pattern shows at once; with no form this
                // does nothing.
                Form?.UpdateThumbnail();
            }
        }
        private byte[] _TransparentBackgroundImageBinary;
        #endregion

        /// <summary>
        /// Order matters here. The background key is set first, while Form is still null, so only
        /// the bytes are computed. ProjectReceived can then hand those bytes to every layout of the
        /// initial project.
        /// </summary>
        public CentralDesignViewModel(IRegionManager rm, IEventAggregator ea)
        {
            SelectedTransparentBackgroundImageKey = BackgroundPattern.Light;

            _ea = ea;
            _rm = rm;
            if (Project == null)
            {
                // Takes the project already attached to the central region. If the context is
                // missing or not a ProjectFile, null matches the current Project and
                // ProjectReceived does nothing.
                ProjectReceived(_rm.Regions[Views.Designer.CentralRegion].Context as ProjectFile);
            }

            // These subscriptions use Prism's defaults, so the handlers run on the thread that
            // publishes.
            _ea.GetEvent<UniProjectEvent>().Subscribe(ProjectReceived);
            _ea.GetEvent<ProjectSelectedEvent>().Subscribe(FormDeselected);
            _ea.GetEvent<FormSelectedEvent>().Subscribe(FormSelected);
            _ea.GetEvent<FormResizeEvent>().Subscribe(FormResized);
            _ea.GetEvent<ControlUpdateEvent>().Subscribe(ControlUpdated);
            _ea.GetEvent<PropertyView_ControlSelectedEvent>().Subscribe(ControlSelected);

            // Memo creation is driven by events: a size request is answered through
            // CreatingMemoEvent, and a memo selection sets Form.SelectedMemo.
            _ea.GetEvent<RequestMemoLocationEvent>().Subscribe(RespondMemoSizeRequest);
            _ea.GetEvent<MemoSelectedEvent>().Subscribe(MemoSelected);


            // Prism's DelegateCommand re-checks CanExecute only when RaiseCanExecuteChanged is
            // called. That is why each command is also listed in Commands below.
            CutControlCommand = new DelegateCommand(ExecuteCutControl, CanExecuteCutControl);
            CopyControlCommand = new DelegateCommand(ExecuteCopyControl, CanExecuteCopyControl);
            PasteControlCommand = new DelegateCommand(ExecutePasteControl, CanExecutePasteControl);
            DeleteControlCommand = new DelegateCommand(ExecuteDeleteControl, CanExecuteDeleteControl);


            BringToTopCommand = new DelegateCommand(ExecuteBringToTop, CanExecuteBringToTop);
            BringToFrontCommand = new DelegateCommand(ExecuteBringToFront, CanExecuteBringToFront);
            BringToBackCommand = new DelegateCommand(ExecuteBringToBack, CanExecuteBringToBack);
            BringToBottomCommand = new DelegateCommand(ExecuteBringToBottom, CanExecuteBringToBottom);


            ArrangeHorizontalLeftCommand = new DelegateCommand(ExecuteArrangeHorizontalLeft, CanExecuteArrangeHorizontalLeft);
            ArrangeHorizontalRightCommand = new DelegateCommand(ExecuteArrangeHorizontalRight, CanExecuteArrangeHorizontalRight);
            ArrangeHorizontalCenterCommand = new DelegateCommand(ExecuteArrangeHorizontalCenter, CanExecuteArrangeHorizontalCenter);
            ArrangeHorizontalFormCenterCommand = new DelegateCommand(ExecuteArrangeHorizontalFormCenter, CanExecuteArrangeHorizontalFormCenter);
            ArrangeHorizontalCommand = new DelegateCommand(ExecuteArrangeHorizontal, CanExecuteArrangeHorizontal);
            ArrangeHorizontalFormCommand = new DelegateCommand(ExecuteArrangeHorizontalForm, CanExecuteArrangeHorizontalForm);

            ArrangeVerticalTopCommand = new DelegateCommand(ExecuteArrangeVerticalTop, CanExecuteArrangeVerticalTop);
            ArrangeVerticalBottomCommand = new DelegateCommand(ExecuteArrangeVerticalBottom, CanExecuteArrangeVerticalBottom);
            ArrangeVerticalCenterCommand = new DelegateCommand(ExecuteArrangeVerticalCenter, CanExecuteArrangeVerticalCenter);
            ArrangeVerticalFormCenterCommand = new DelegateCommand(ExecuteArrangeVerticalFormCenter, CanExecuteArrangeVerticalFormCenter);
            ArrangeVerticalCommand = new DelegateCommand(ExecuteArrangeVertical, CanExecuteArrangeVertical);
            ArrangeVerticalFormCommand = new DelegateCommand(ExecuteArrangeVerticalForm, CanExecuteArrangeVerticalForm);

            AlignHorizontalLeftCommand = new DelegateCommand(ExecuteAlignHorizontalLeft, CanExecuteAlignHorizontalLeft);
            AlignHorizontalRightCommand = new DelegateCommand(ExecuteAlignHorizontalRight, CanExecuteAlignHorizontalRight);
            AlignHorizontalCenterCommand = new DelegateCommand(ExecuteAlignHorizontalCenter, CanExecuteAlignHorizontalCenter);
            AlignHorizontalFormLeftCommand = new DelegateCommand(ExecuteAlignHorizontalFormLeft, CanExecuteAlignHorizontalFormLeft);
            AlignHorizontalFormRightCommand = new DelegateCommand(ExecuteAlignHorizontalFormRight, CanExecuteAlignHorizontalFormRight);
            AlignHorizontalFormCenterCommand = new DelegateCommand(ExecuteAlignHorizontalFormCenter, CanExecuteAlignHorizontalFormCenter);
            
            AlignVerticalTopCommand = new DelegateCommand(ExecuteAlignVerticalTop, CanExecuteAlignVerticalTop);
            AlignVerticalBottomCommand = new DelegateCommand(ExecuteAlignVerticalBottom, CanExecuteAlignVerticalBottom);
            AlignVerticalCenterCommand = new DelegateCommand(ExecuteAlignVerticalCenter, CanExecuteAlignVerticalCenter);
            AlignVerticalFormTopCommand = new DelegateCommand(ExecuteAlignVerticalFormTop, CanExecuteAlignVerticalFormTop);
            AlignVerticalFormBottomCommand = new DelegateCommand(ExecuteAlignVerticalFormBottom, CanExecuteAlignVerticalFormBottom);
            AlignVerticalFormCenterCommand = new DelegateCommand(ExecuteAlignVerticalFormCenter, CanExecuteAlignVerticalFormCenter);

            FitToMinWidthCommand = new DelegateCommand(ExecuteFitToMinWidth, CanExecuteFitToMinWidth);
            FitToMaxWidthCommand = new DelegateCommand(ExecuteFitToMaxWidth, CanExecuteFitToMaxWidth);
            FitToMinHeightCommand = new DelegateCommand(ExecuteFitToMinHeight, CanExecuteFitToMinHeight);
            FitToMaxHeightCommand = new DelegateCommand(ExecuteFitToMaxHeight, CanExecuteFitToMaxHeight);

            GroupingCommand = new DelegateCommand(ExecuteGrouping, CanExecuteGrouping);
            UngroupingCommand = new DelegateCommand(ExecuteUngrouping, CanExecuteUngrouping);

            CreateLayoutCommand = new DelegateCommand(ExecuteCreateLayout, CanExecuteCreateLayout);
            RemoveLayoutCommand = new DelegateCommand(ExecuteRemoveLayout, CanExecuteRemoveLayout);

            // Holds every command created above. A new command must be added here too, or its
            // enabled state will not follow selection changes.
            Commands = new List<ICommand>()
            {
                CutControlCommand,
                CopyControlCommand,
                PasteControlCommand,
                DeleteControlCommand,
            
                BringToTopCommand,
                BringToFrontCommand,
                BringToBackCommand,
                BringToBottomCommand,
            
                ArrangeHorizontalLeftCommand,
                ArrangeHorizontalRightCommand,
                ArrangeHorizontalCenterCommand,
                ArrangeHorizontalFormCenterCommand,
                ArrangeHorizontalCommand,
                ArrangeHorizontalFormCommand,
                ArrangeVerticalTopCommand,
                ArrangeVerticalBottomCommand,
                ArrangeVerticalCenterCommand,
                ArrangeVerticalFormCenterCommand,
                ArrangeVerticalCommand,
                ArrangeVerticalFormCommand,
            
                AlignHorizontalLeftCommand,
                AlignHorizontalRightCommand,
                AlignHorizontalCenterCommand,
                AlignHorizontalFormLeftCommand,
                AlignHorizontalFormRightCommand,
            
                AlignHorizontalFormCenterCommand,
                AlignVerticalTopCommand,
                AlignVerticalBottomCommand,
                AlignVerticalCenterCommand,
                AlignVerticalFormTopCommand,
                AlignVerticalFormBottomCommand,
                AlignVerticalFormCenterCommand,
            
                FitToMinWidthCommand,
                FitToMaxWidthCommand,
                FitToMinHeightCommand,
                FitToMaxHeightCommand,
            
                GroupingCommand,
                UngroupingCommand,
            
                CreateLayoutCommand,
                RemoveLayoutCommand

            };
        }

        /// <summary>
        /// Total shift applied by repeated pastes since the last copy, cut or form, layout or
        /// project change.
        /// </summary>
        Point PasteOffset { get; set; }

        /// <summary>
        /// Hit-tests the current form's layout at a canvas point; it returns null with no form or
        /// nothing there.
        /// </summary>
        internal FormInfo.UniControl GetControl(double x, double y) => Form?.Form?.Value?.GetControl(x, y);

        /// <summary>
        /// Tries to select a memo within range of the point. Only a successful hit refreshes the
        /// commands and the property panel, and the result tells the caller whether a memo took the
        /// click.
        /// </summary>
        internal bool OnStickerSelectedAt(Point position, Size range)
        {
            if (Form == null)
                return false;

            var memoSelected = Form.SelectMemoAt(position, range);

            if (memoSelected)
            {
                NotifyControlSelectionUpdate();
            }

            return memoSelected;
        }

        /// <summary>
        /// Delegates the hit test to the form, optionally adding to the selection, and then
        /// refreshes the commands and the property panel.
        /// </summary>
        internal void OnControlSelectedAt(Point position, bool allowMultiple = false)
        {
            if (Form == null)
                return;

            Form.ChangeControlSelectionAt(position, allowMultiple);
            NotifyControlSelectionUpdate();
        }

        /// <summary>
        /// Snaps the selection's top-left corner to the grid, not the pointer. For example, with a
        /// grid of 10, the box left at 13, and a drag from x 100 to 119: the box would land at 32,
        /// snaps to 30, `to` becomes 117, and the shift is 17. With nothing selected, the raw shift
        /// is returned.
        /// </summary>
        internal Vector AdjustSelectionShift(Point from, Point to)
        {
            var bb = Form?.SelectionBoundingBox(true);
            if (bb != null)
            {
                var bbr = new Point(bb.Value.Left, bb.Value.Top) - from + to;
                var bbra = AdjustPosition(bbr);
                to += bbra - bbr;
            }
            return to - from;
        }

        /// <summary>
        /// Dragging with a selection moves the selected controls by the snapped shift. Dragging
        /// without one selects every control inside the rectangle spanned by the two points.
        /// </summary>
        internal void OnControlsDragged(Point from, Point to)
        {
            var bb = Form?.SelectionBoundingBox(true);
            if (bb != null)
            {
                var shift = AdjustSelectionShift(from, to);
                // Moves smaller than EPS on both axes are ignored, so no empty command group is
                // recorded.
                if (Math.Abs(shift.X) > EPS || Math.Abs(shift.Y) > EPS)
                {
                    using (var tn = Project.Value.Rollbacker?.CreateCommandGroup("OnControlsDragged"))
                    {
                        // The snapped shift is computed again from the same points, so it equals
                        // the `shift` tested above.
                        Form.DragControls(from, from + AdjustSelectionShift(from, to));
                        DrawGuideLine();
                        // The handler is hooked to the group's OnExecuted. When the Rollbacker
                        // reports the group run, the selection is cleared and the canvas repaints;
                        // the bool it passes is not read.
                        tn.Commands.OnExecuted += NotifyControlMove;
                        NotifyControlSelectionUpdate();
                    }
                }
            }
            else if (Form != null)
            {
                // Normalizes the rectangle for any drag direction. For example, from (50, 40) to
                // (10, 90) gives the rectangle (10, 40, 40, 50).
                var x = Math.Min(from.X, to.X);
                var y = Math.Min(from.Y, to.Y);
                var ex = Math.Max(from.X, to.X);
                var ey = Math.Max(from.Y, to.Y);
                Form.SelectControlsInside(new Rect(x, y, ex - x, ey - y));
                NotifyControlSelectionUpdate();
            }
        }

        /// <summary>
        /// Applies new bounds, keyed by a long id, to the selected groups in one command group,
        /// then re-renders and refreshes. It uses Project.Value and Form, so a project and a form
        /// must be loaded.
        /// </summary>
        internal void OnControlsResized(Dictionary<long, Rect> newSizes)
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup("OnControlsResized"))
            {
                Form?.ReshapeGroups(newSizes);
                Form.UpdateThumbnail();
                DrawGuideLine();
                NotifyControlSelectionUpdate();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }

        /// <summary>
        /// Re-evaluates every command's CanExecute, then picks the property view. With nothing
        /// selected, it shows the form view for Form. With exactly one group of GroupId 0, it shows
        /// the control view for that group's first layout. Anything else, such as several groups or
        /// one real group, is sent as a multiple-controls event.
        /// </summary>
        void NotifyControlSelectionUpdate()
        {
            foreach (var c in Commands)
            {
                if (c is DelegateCommand dc)
                    dc.RaiseCanExecuteChanged();
            }
            // GroupId 0 marks a selection that is not a group; only those count as a single plain
            // control.
            var normalSelectedCount = Form.SelectedGroups.Where(selection => selection.GroupId == 0).Count();
            var totalSelectedCount = Form.SelectedGroups.Count;
            if (totalSelectedCount == 0)
            {
                // Each publish sits in the navigation callback, so it happens after
                // RequestNavigate has handled the view switch.
                _rm.RequestNavigate("PropertyListRegion", "FormPropertyView", nr => {
                    _ea.GetEvent<FormSelectedEvent>().Publish(Form);
                });
            }
            else if (totalSelectedCount == 1 && normalSelectedCount == 1)
            {
                _rm.RequestNavigate("PropertyListRegion", "ControlPropertyView", nr => {
                    _ea.GetEvent<ControlSelectedEvent>().Publish((Form, Form.SelectedGroups.SelectMany(tpl => tpl.Layouts).First()));
                });
            }
            else
            {
                // This query is lazy, so whoever enumerates the published layouts sees the
                // selection as it is at that moment.
                var layouts = Form.SelectedGroups.SelectMany(tpl => tpl.Layouts);
                _rm.RequestNavigate("PropertyListRegion", "ControlPropertyView", nr => {
                    _ea.GetEvent<MultipleControlsSelectedEvent>().Publish(layouts);
                });
            }
        }

        /// <summary>
        /// Runs when a recorded group executes. Clearing the selection makes the following
        /// NotifyControlSelectionUpdate show the form view, and the thumbnail and grid are rebuilt
        /// around the moved controls.
        /// </summary>
        void NotifyControlMove(bool isUndo)
        {
            Form.ClearSelection();
            Form.UpdateThumbnail();
            DrawGuideLine();
            NotifyControlSelectionUpdate();
        }

        /// <summary>
        /// Snaps the drop point and sizes the new control in grid steps for its type. With a grid
        /// of 10, a button becomes 150 × 50; if a grid size is zero or negative, 5 is used instead,
        /// giving 75 × 25. An unlisted type throws ArgumentOutOfRangeException before the form
        /// changes.
        /// </summary>
        internal void CreateControlAt(CONTROL_TYPE type, Point position)
        {
            position = AdjustPosition(position);
            var x = position.X;
            var y = position.Y;
            double ww, wh;
            switch (type)
            {
                case CONTROL_TYPE.BUTTON:
                case CONTROL_TYPE.TEXT:
                    ww = 15;
                    wh = 5;
                    break;
                case CONTROL_TYPE.LABEL:
                    ww = 20;
                    wh = 5;
                    break;
                case CONTROL_TYPE.CHECK:
                case CONTROL_TYPE.RADIO:
                    ww = 30;
                    wh = 5;
                    break;
                case CONTROL_TYPE.COMBO:
                case CONTROL_TYPE.SLIDER:
                    ww = 30;
                    wh = 3;
                    break;
                case CONTROL_TYPE.GRID:
                case CONTROL_TYPE.SUBFORM:
                    ww = 40;
                    wh = 25;
                    break;
                case CONTROL_TYPE.CALENDAR_MONTH:
                case CONTROL_TYPE.CALENDAR_WEEK:
                case CONTROL_TYPE.CALENDAR_WEEK2:
                case CONTROL_TYPE.CALENDAR_DAY:
                case CONTROL_TYPE.CALENDAR_RESERVE:
                    ww = 40;
                    wh = 50;
                    break;
                case CONTROL_TYPE.DRAWVIEW:
                case CONTROL_TYPE.WEBVIEW:
                case CONTROL_TYPE.ICON:
                    ww = 40;
                    wh = 50;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
            var w = (GuideSizeX <= 0 ? 5 : GuideSizeX) * ww;
            var h = (GuideSizeY <= 0 ? 5 : GuideSizeY) * wh;
            CreateControlAt(type, new Rect(x, y, w, h));
        }

        /// <summary>
        /// Creates the control with explicit bounds in one command group and refreshes the grid,
        /// the commands and the property panel.
        /// </summary>
        internal void CreateControlAt(CONTROL_TYPE type, Rect position)
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup("CreateControlAt"))
            {
                Form.CreateControl(type, position);
                DrawGuideLine();
                NotifyControlSelectionUpdate();
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }

        /// <summary>
        /// Switches the form's active layout inside the project's discard-changes region. It then
        /// re-reads the selection for that layout, re-renders it, and passes the selection to the
        /// view.
        /// </summary>
        internal void ChangeDisplayLayout(FormInfo.FormLayout layout)
        {
            using (Project?.Value?.Rollbacker?.CreateDiscardChangesRegion())
            {
                Form.Form.Value.ActiveLayout = layout;
                Form.UpdateSelectedLayout();
                Form.UpdateThumbnail();
                DrawGuideLine();
                NotifyControlSelectionUpdate();
                ControlUpdatedEvent?.Invoke(Form.SelectedGroups);

            }
        }

        /// <summary>
        /// Handler for FormResizeEvent: the thumbnail size may have changed, so the grid is redrawn
        /// and resized to match.
        /// </summary>
        private void FormResized()
        {
            DrawGuideLine();
        }

        /// <summary>
        /// Handler for ControlUpdateEvent, raised when a control is edited elsewhere: it re-renders
        /// the form and grid and forwards the selection to the view.
        /// </summary>
        private void ControlUpdated()
        {
            Form.UpdateThumbnail();
            DrawGuideLine();
            ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
        }

        /// <summary>
        /// Handler for a control chosen in the property view. The selection is replaced with that
        /// one layout, using its GroupId, and only CanExecute is refreshed.
        /// NotifyControlSelectionUpdate is not called, so nothing is published back to the property
        /// view.
        /// </summary>
        private void ControlSelected((FormModel form, FormInfo.GroupSelection.SelectedLayout layout) tpl)
        {
            Form.SelectedGroups.Clear();
            Form.SelectedGroups.Add(new FormInfo.GroupSelection { GroupId = tpl.layout.Layout.GroupId, Layouts = new List<FormInfo.GroupSelection.SelectedLayout> { tpl.layout } });
            foreach (var c in Commands.OfType<DelegateCommand>())
                c.RaiseCanExecuteChanged();
            ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
        }

        /// <summary>
        /// Answers a memo size request with a null position and the size the view reports.
        /// </summary>
        private void RespondMemoSizeRequest()
        {
            _ea.GetEvent<CreatingMemoEvent>().Publish((null, GetTransformedMemoSize()));
        }

        /// <summary>
        /// Publishes a memo creation at the given canvas point, together with the view's memo size.
        /// </summary>
        internal void CreateMemoIcon(Point position)
        {
            _ea.GetEvent<CreatingMemoEvent>().Publish((position, GetTransformedMemoSize()));
        }

        /// <summary>
        /// Published rather than set directly; this class's own MemoSelected subscription then sets
        /// the memo, and other subscribers receive it too.
        /// </summary>
        internal void RequestNotifyMemoSelected(FormInfo.FlowMemo memo)
        {
            _ea.GetEvent<MemoSelectedEvent>().Publish(memo);
        }

        /// <summary>
        /// Does nothing while no form is open.
        /// </summary>
        private void MemoSelected(FormInfo.FlowMemo memo)
        {
            if(Form !=null)
                Form.SelectedMemo = memo;
        }

        /// <summary>
        /// False when no form is open; otherwise the form decides if the resource can be linked at
        /// that point.
        /// </summary>
        internal bool CanLinkResourceAt(Point position, ResourceInfo resource)
            => Form?.CanLinkResourceAt(position, resource) ?? false;


        internal bool CanMakeImageAt(Point position, ResourceInfo resource)
            => Form?.CanMakeImageAt(position, resource) ?? false;

        /// <summary>
        /// Links the resource in one command group and refreshes the commands and the property
        /// panel.
        /// </summary>
        internal void LinkResourceAt(Point position, ResourceInfo resource)
        {
            using (var tn = Project?.Value?.Rollbacker?.CreateCommandGroup("LinkResourceAt"))
            {
                Form?.LinkResourceAt(position, resource);
                NotifyControlSelectionUpdate();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }

        /// <summary>
        /// Unlike the other edits, the selection refresh here runs after the command group has been
        /// closed.
        /// </summary>
        internal void MakeImageAt(Point position, ResourceInfo resource)
        {
            using (var tn = Project?.Value?.Rollbacker?.CreateCommandGroup("MakeImageAt"))
            {

                Form?.MakeImageAt(position, resource);
                tn.Commands.OnExecuted += NotifyControlMove;
            }

            NotifyControlSelectionUpdate();
        }

        #region control manipulations

        /// <summary>
        /// Cut resets the paste offset, so the first paste lands one grid step from the original
        /// spot. It undoes in one step, as Delete does.
        /// </summary>
        private void ExecuteCutControl()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                PasteOffset = new Point(0, 0);
                // Copying comes before deleting, since DeleteControls removes the selection that
                // CopyControls reads.
                Form?.CopyControls();
                Form?.DeleteControls();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                NotifyControlSelectionUpdate();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// Cut, copy, delete and the z-order commands each need at least one selected group.
        /// </summary>
        private bool CanExecuteCutControl() => Form?.SelectedGroups?.Count > 0;


        /// <summary>
        /// Copy leaves the form unchanged and records no command group. Without a selection box it
        /// returns before touching the paste offset.
        /// </summary>
        private void ExecuteCopyControl()
        {
            var bbox = Form?.SelectionBoundingBox();
            if (bbox == null)
                return;
            PasteOffset = new Point(0, 0);
            Form?.CopyControls();
        }
        private bool CanExecuteCopyControl() => Form?.SelectedGroups?.Count > 0;


        /// <summary>
        /// Each paste lands one grid step further than the last. With a grid of 10, the first paste
        /// is moved by (10, 10), the second by (20, 20), and so on, until a copy or cut resets the
        /// offset.
        /// </summary>
        private void ExecutePasteControl()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.PasteControls();
                var shift = PasteOffset + new Vector(GuideSizeX, GuideSizeY);
                // DragControls from the origin to the shift moves the current selection by that
                // vector.
                Form?.DragControls(new Point(0, 0), shift);
                PasteOffset = shift;
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                NotifyControlSelectionUpdate();
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// The form decides whether anything can be pasted; with no form, paste is disabled.
        /// </summary>
        private bool CanExecutePasteControl() => Form?.CanPasteControls() ?? false;


        private void ExecuteDeleteControl()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {

                Form?.DeleteControls();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                NotifyControlSelectionUpdate();
                // The grid is repainted because the removed controls no longer hide parts of it.
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteDeleteControl() => Form?.SelectedGroups?.Count > 0;


        /// <summary>
        /// The four z-order commands each wrap one Form call in a command group. They repaint the
        /// grid since control overlap can change, but they leave the property panel alone.
        /// </summary>
        private void ExecuteBringToTop()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.BringToTop();
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteBringToTop() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteBringToFront()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.BringToFront();
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteBringToFront() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteBringToBack()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {

                Form?.BringToBack();
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteBringToBack() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteBringToBottom()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.BringToBottom();
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteBringToBottom() => Form?.SelectedGroups?.Count > 0;


        /// <summary>
        /// The arrange and align commands share one pattern: the Form call, a selection update to
        /// the view, a grid repaint, and a group hook for later runs.
        /// </summary>
        private void ExecuteArrangeHorizontalLeft()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeHorizontalLeft();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// Spacing-based arranges between the selection's own controls need at least three selected
        /// groups.
        /// </summary>
        private bool CanExecuteArrangeHorizontalLeft() => Form?.SelectedGroups?.Count >= 3;


        private void ExecuteArrangeHorizontalRight()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeHorizontalRight();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeHorizontalRight() => Form?.SelectedGroups?.Count >= 3;


        private void ExecuteArrangeHorizontalCenter()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeHorizontalCenter();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeHorizontalCenter() => Form?.SelectedGroups?.Count >= 3;


        private void ExecuteArrangeHorizontalFormCenter()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeHorizontalFormCenter();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// Form-relative arranges work on any selection, since the form supplies the reference.
        /// </summary>
        private bool CanExecuteArrangeHorizontalFormCenter() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteArrangeHorizontal()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeHorizontal();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeHorizontal() => Form?.SelectedGroups?.Count >= 3;


        private void ExecuteArrangeHorizontalForm()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeHorizontalForm();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeHorizontalForm() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteArrangeVerticalTop()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeVerticalTop();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeVerticalTop() => Form?.SelectedGroups?.Count >= 3;


        private void ExecuteArrangeVerticalBottom()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeVerticalBottom();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeVerticalBottom() => Form?.SelectedGroups?.Count >= 3;


        private void ExecuteArrangeVerticalCenter()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeVerticalCenter();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeVerticalCenter() => Form?.SelectedGroups?.Count >= 3;


        private void ExecuteArrangeVerticalFormCenter()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeVerticalFormCenter();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeVerticalFormCenter() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteArrangeVertical()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeVertical();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeVertical() => Form?.SelectedGroups?.Count >= 3;


        private void ExecuteArrangeVerticalForm()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.ArrangeVerticalForm();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteArrangeVerticalForm() => Form?.SelectedGroups?.Count > 0;



        private void ExecuteAlignHorizontalLeft()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignHorizontalLeft();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// Aligning to another control needs at least two selected groups.
        /// </summary>
        private bool CanExecuteAlignHorizontalLeft() => Form?.SelectedGroups?.Count >= 2;


        private void ExecuteAlignHorizontalRight()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignHorizontalRight();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignHorizontalRight() => Form?.SelectedGroups?.Count >= 2;


        private void ExecuteAlignHorizontalCenter()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignHorizontalCenter();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignHorizontalCenter() => Form?.SelectedGroups?.Count >= 2;


        private void ExecuteAlignHorizontalFormLeft()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignHorizontalFormLeft();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// Aligning to the form's edge or centre needs only one selected group.
        /// </summary>
        private bool CanExecuteAlignHorizontalFormLeft() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteAlignHorizontalFormRight()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignHorizontalFormRight();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignHorizontalFormRight() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteAlignHorizontalFormCenter()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignHorizontalFormCenter();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignHorizontalFormCenter() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteAlignVerticalTop()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignVerticalTop();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignVerticalTop() => Form?.SelectedGroups?.Count >= 2;


        private void ExecuteAlignVerticalBottom()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignVerticalBottom();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignVerticalBottom() => Form?.SelectedGroups?.Count >= 2;


        private void ExecuteAlignVerticalCenter()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignVerticalCenter();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignVerticalCenter() => Form?.SelectedGroups?.Count >= 2;


        private void ExecuteAlignVerticalFormTop()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignVerticalFormTop();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignVerticalFormTop() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteAlignVerticalFormBottom()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignVerticalFormBottom();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignVerticalFormBottom() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteAlignVerticalFormCenter()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.AlignVerticalFormCenter();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteAlignVerticalFormCenter() => Form?.SelectedGroups?.Count > 0;


        private void ExecuteFitToMinWidth()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.FitToMinWidth();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// Matching sizes needs at least two selected groups to compare.
        /// </summary>
        private bool CanExecuteFitToMinWidth() => Form?.SelectedGroups?.Count > 1;


        private void ExecuteFitToMaxWidth()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.FitToMaxWidth();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteFitToMaxWidth() => Form?.SelectedGroups?.Count > 1;


        private void ExecuteFitToMinHeight()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.FitToMinHeight();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteFitToMinHeight() => Form?.SelectedGroups?.Count > 1;


        private void ExecuteFitToMaxHeight()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.FitToMaxHeight();
                ControlUpdatedEvent?.Invoke(Form?.SelectedGroups);
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        private bool CanExecuteFitToMaxHeight() => Form?.SelectedGroups?.Count > 1;


        private void ExecuteGrouping()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                // MakeGroup acts on the current selection; the property panel is then refreshed
                // for the resulting selection.
                Form?.MakeGroup();
                NotifyControlSelectionUpdate();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// Grouping is enabled for any non-empty selection.
        /// </summary>
        private bool CanExecuteGrouping() => Form?.SelectedGroups?.Any() == true;


        private void ExecuteUngrouping()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.BreakGroup();
                NotifyControlSelectionUpdate();
                tn.Commands.OnExecuted += NotifyControlMove;
            }
        }
        /// <summary>
        /// Ungrouping needs the form to report a selected group; with no form it is disabled.
        /// </summary>
        private bool CanExecuteUngrouping() => Form?.IsAnyGroupSelected ?? false;


        private void ExecuteCreateLayout()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                Form?.CreateFormLayout();
                NotifyControlSelectionUpdate();
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
                // Points the index at the last entry of the layout list, or -1 when no form is
                // open.
                SelectedLayoutIndex = (Form?.Form?.Value?.LayoutList?.Count ?? 0) - 1;
            }
        }
        private bool CanExecuteCreateLayout() => Form != null;


        private void ExecuteRemoveLayout()
        {
            using (var tn = Project.Value.Rollbacker?.CreateCommandGroup(".ctor"))
            {
                // The old index is kept so it can be clamped once the list is shorter.
                var l = SelectedLayoutIndex;
                Form?.RemoveFormLayout();

                NotifyControlSelectionUpdate();
                DrawGuideLine();
                tn.Commands.OnExecuted += NotifyControlMove;
                // Clamps the index into the shorter list. With three layouts and index 2 removed,
                // the count drops to 2 and the index becomes 1; index 0 stays 0.
                SelectedLayoutIndex = Math.Min(l, (Form?.Form?.Value?.LayoutList?.Count ?? 0) - 1);
            }
        }
        /// <summary>
        /// Enabled only while the form has more than one layout.
        /// </summary>
        private bool CanExecuteRemoveLayout() => Form?.Form?.Value?.LayoutList.Count > 1;
        #endregion
    }
}
