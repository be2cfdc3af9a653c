/*
 * A user control that shows an image held as bytes, lets the user pick a new one from a file
 * dialog by clicking the image, and clears it through a remove command. ImageData is the two-way
 * bindable source of truth, and SelectedImage decodes it lazily into a cached BitmapImage. Both
 * the CLR setter and the change callback reset that cache and refresh MainImage. Header,
 * HeaderGroup and Prompt are pushed straight into named XAML elements by their change callbacks,
 * and LayoutStyle chooses which of two title and button panel pairs is visible. ImageChanged is
 * raised after a pick or a removal with the new bytes or null.
 */
using Unity;
using Microsoft.Win32;
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SyvaRel;

namespace TelvoTra.Infrastructure.Controls
{
    /// <summary>
    /// ImageSelectControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageSelectControl : UserControl
    {
        /// <summary>
        /// The header text goes to both title labels, so whichever panel LayoutStyle shows carries
        /// it.
        /// </summary>
        public static DependencyProperty HeaderProperty =
            DependencyProperty.Register(
                nameof(Header),
                typeof(string),
                typeof(ImageSelectControl),
                new FrameworkPropertyMetadata(default(string),
                    new PropertyChangedCallback(HeaderChanged)
                )
            );

        /// <summary>
        /// Becomes the SharedSizeGroup of the header column, letting several of these controls line
        /// up their header widths inside a shared-size scope.
        /// </summary>
        public static DependencyProperty HeaderGroupProperty =
            DependencyProperty.Register(
                nameof(HeaderGroup),
                typeof(string),
                typeof(ImageSelectControl),
                new FrameworkPropertyMetadata(default(string),
                    new PropertyChangedCallback(HeaderGroupChanged)
                )
            );

        public static DependencyProperty PromptProperty =
            DependencyProperty.Register(
                nameof(Prompt),
                typeof(string),
                typeof(ImageSelectControl),
                new FrameworkPropertyMetadata(default(string),
                    new PropertyChangedCallback(PromptChanged)
                )
            );

        /// <summary>
        /// Two-way by default, so a bound view model receives the bytes chosen in the dialog or the
        /// null from removal.
        /// </summary>
        public static DependencyProperty ImageDataProperty =
            DependencyProperty.Register(
                nameof(ImageData),
                typeof(byte[]),
                typeof(ImageSelectControl),
                   new FrameworkPropertyMetadata(default(byte[]),
                       FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                       new PropertyChangedCallback(ImageDataChanged)
                   )
            );

        /// <summary>
        /// Defaults to Side; change callbacks do not fire for the default value, so until a
        /// different value is set the panels keep the visibility the markup gives them.
        /// </summary>
        public static DependencyProperty LayoutStyleProperty =
            DependencyProperty.Register(
                nameof(LayoutStyle),
                typeof(LayoutStyle),
                typeof(ImageSelectControl),
                   new FrameworkPropertyMetadata(LayoutStyle.Side,
                       new PropertyChangedCallback(RemoveButtonPositionChanged)
                   )
            );

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public string HeaderGroup
        {
            get { return (string)GetValue(HeaderGroupProperty); }
            set { SetValue(HeaderGroupProperty, value); }
        }
        public string Prompt
        {
            get { return (string)GetValue(PromptProperty); }
            set { SetValue(PromptProperty, value); }
        }
        public byte[] ImageData
        {
            get { return (byte[])GetValue(ImageDataProperty); }
            set
            {
                // Bindings write through SetValue directly and skip this setter; ImageDataChanged
                // calls back into it so that the cache reset and image refresh still happen.
                SetValue(ImageDataProperty, value);
                // Dropping the cache makes the next SelectedImage read decode the new bytes.
                _selectedImageCache = null;
                // Reading SelectedImage here rebuilds the bitmap, or yields null when ImageData is
                // null, which blanks the image.
                MainImage.Source = SelectedImage;
            }
        }
        public LayoutStyle LayoutStyle
        {
            get { return (LayoutStyle)GetValue(LayoutStyleProperty); }
            set { SetValue(LayoutStyleProperty, value); }
        }
        public event Action<byte[]> ImageChanged;
        /// <summary>
        /// Decoded bitmap for the current ImageData; null means it has not been decoded yet or
        /// there is no data.
        /// </summary>
        BitmapImage _selectedImageCache;
        public BitmapImage SelectedImage
        {
            get
            {
                if (_selectedImageCache == null)
                {
                    // No data gives null without caching anything, so a later non-null ImageData
                    // is decoded on the next read.
                    if (ImageData == null)
                    {
                        return null;
                    }
                    _selectedImageCache = Util.ByteArrayToBitmapImage(ImageData);
                }

                return _selectedImageCache;
            }
        }

        public ICommand OnRemoveButton { get; }

        public ImageSelectControl()
        {
            // Assigned before InitializeComponent, because the property raises no change
            // notification and anything that reads it during XAML loading must already find the
            // command.
            this.OnRemoveButton = new DelegateCommand(RemoveImage);
            InitializeComponent();
        }
        static void ImageDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageSelectControl control)
            {
                // Re-enters the CLR setter: SetValue stores the same value, so no second callback
                // follows, and the setter then clears the cache and updates MainImage.
                control.ImageData = e.NewValue as byte[];
            }
        }

        static void HeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageSelectControl control)
            {
                control.Title1.Content = (string)e.NewValue;
                control.Title2.Content = (string)e.NewValue;
            }
        }
        static void HeaderGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageSelectControl control)
            {
                control.HeaderColumn.SharedSizeGroup = (string)e.NewValue;
            }
        }
        static void PromptChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageSelectControl control)
            {
                control.PromptText.Text = (string)e.NewValue;
            }
        }
        /// <summary>
        /// Side shows panel 1 of each pair, Overlay shows panel 2, and any other value hides all
        /// four; Hidden keeps their space reserved in layout, unlike Collapsed.
        /// </summary>
        static void RemoveButtonPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageSelectControl control)
            {
                switch ((LayoutStyle)e.NewValue)
                {
                    case LayoutStyle.Side:
                        control.Button1Panel.Visibility = Visibility.Visible;
                        control.Button2Panel.Visibility = Visibility.Hidden;
                        control.Title1Panel.Visibility = Visibility.Visible;
                        control.Title2Panel.Visibility = Visibility.Hidden;
                        break;
                    case LayoutStyle.Overlay:
                        control.Button1Panel.Visibility = Visibility.Hidden;
                        control.Button2Panel.Visibility = Visibility.Visible;
                        control.Title1Panel.Visibility = Visibility.Hidden;
                        control.Title2Panel.Visibility = Visibility.Visible;
                        break;
                    default:
                        control.Button1Panel.Visibility = Visibility.Hidden;
                        control.Button2Panel.Visibility = Visibility.Hidden;
                        control.Title1Panel.Visibility = Visibility.Hidden;
                        control.Title2Panel.Visibility = Visibility.Hidden;
                        break;
                }
            }
        }

        /// <summary>
        /// A press of any mouse button on the image opens the file dialog, because the event
        /// arguments are not checked.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SelectImage();
        }

        void SelectImage()
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                AddExtension = true,
                CheckFileExists = true,
                FileName = string.Empty,
                Title = "画像の選択",
                Filter = "画像ファイル|*.ico;*.bmp;*.jpg;*.jpeg;*.gif;*.png",
            };

            // ShowDialog returns a nullable bool, so comparing with true also treats a null result
            // as a cancel.
            if (ofd.ShowDialog() == true)
            {
                // Only the image member of the returned result is kept.
                var bmp = ofd.FileName.GetPictureInfo(0);
                this.ImageData = bmp.image;
                // The setter has already decoded these bytes; this line stores a fresh decode as
                // the cache, so the bitmap on screen and SelectedImage can be separate objects.
                _selectedImageCache = Util.ByteArrayToBitmapImage(ImageData);
                // Subscribers receive the same array that ImageData now holds.
                ImageChanged?.Invoke(this.ImageData);
            }
        }

        void RemoveImage()
        {
            // Setting null clears the cache and, through a two-way binding, also clears the bound
            // source.
            this.ImageData = null;
            this.MainImage.Source = null;
            ImageChanged?.Invoke(null);
        }
    }

}
