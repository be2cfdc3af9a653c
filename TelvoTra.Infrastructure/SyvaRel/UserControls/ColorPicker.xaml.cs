/*
 * Implements a drop-down colour picker whose toggle button, per its own comments, opens a popup
 * holding two list views: fixed preset colours and custom colours, both backed by static
 * collections shared by every picker. SelectedColor is a two-way dependency property, and any new
 * value found in neither collection is appended to the custom list, whether it came from a binding
 * or from the WinForms colour dialog. Choosing or re-clicking a list entry unchecks the toggle
 * button and raises the bubbling SelectionChanged routed event; a re-click also clears any
 * gradient direction. The toggle handlers record the cursor position on close, so the click that
 * closed the popup does not reopen it. Two converters turn colours into swatch brushes, giving
 * null for colours with zero alpha.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

using TextBox = System.Windows.Controls.TextBox;
using Panel = System.Windows.Controls.Panel;
using Point = System.Drawing.Point;

namespace SyvaRel.UserControls {
    /// <summary>
    /// ColorPicker.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorPicker : UserControl {
        /// <summary>
        /// The preset palette is static, so every picker's defaultColorListView shows this same
        /// collection. OnSelectedColorChanged reads it so that presets are never copied into the
        /// custom list.
        /// </summary>
        public static ObservableCollection<Color> sDefaultColor = new ObservableCollection<Color>() {
                0xFFFFFFFF.ToColor(),
                0xFF000000.ToColor(),
                0xFFC00000.ToColor(),
                0xFFFF0000.ToColor(),
                0xFFFFC000.ToColor(),
                0xFFFFFF00.ToColor(),
                0xFF92D050.ToColor(),
                0xFF00B050.ToColor(),
                0xFF00B0F0.ToColor(),
                0xFF0070C0.ToColor(),
                0xFF002060.ToColor(),
                0xFF7030A0.ToColor(),
                0xFFF2F2F2.ToColor(),
                0xFF7F7F7F.ToColor(),
                0xFFF2CCCC.ToColor(),
                0xFFFFCCCC.ToColor(),
                0xFFFFF2CC.ToColor(),
                0xFFFFFFCC.ToColor(),
                0xFFE9F5DC.ToColor(),
                0xFFCCEFDC.ToColor(),
                0xFFCCEFFC.ToColor(),
                0xFFCCE2F2.ToColor(),
                0xFFCCD2DF.ToColor(),
                0xFFE2D5EC.ToColor(),
                0xFFD8D8D8.ToColor(),
                0xFF595959.ToColor(),
                0xFFE59999.ToColor(),
                0xFFFF9999.ToColor(),
                0xFFFFE599.ToColor(),
                0xFFFFFF99.ToColor(),
                0xFFD3ECB9.ToColor(),
                0xFF99DFB9.ToColor(),
                0xFF99DFF9.ToColor(),
                0xFF99C5E5.ToColor(),
                0xFF99A5BF.ToColor(),
                0xFFC5ACD9.ToColor(),
                0xFFBFBFBF.ToColor(),
                0xFF3F3F3F.ToColor(),
                0xFFD96666.ToColor(),
                0xFFFF6666.ToColor(),
                0xFFFFD966.ToColor(),
                0xFFFFFF66.ToColor(),
                0xFFBDE296.ToColor(),
                0xFF66CF96.ToColor(),
                0xFF66CFF6.ToColor(),
                0xFF66A9D9.ToColor(),
                0xFF66799F.ToColor(),
                0xFFA982C6.ToColor(),
                0xFFA5A5A5.ToColor(),
                0xFF262626.ToColor(),
                0xFF900000.ToColor(),
                0xFFBF0000.ToColor(),
                0xFFBF9000.ToColor(),
                0xFFBFBF00.ToColor(),
                0xFF6D9C3C.ToColor(),
                0xFF00843C.ToColor(),
                0xFF0084B4.ToColor(),
                0xFF005490.ToColor(),
                0xFF001848.ToColor(),
                0xFF542478.ToColor(),
                0xFF808080.ToColor(),
                0xFF0C0C0C.ToColor(),
                0xFF600000.ToColor(),
                0xFF7F0000.ToColor(),
                0xFF7F6000.ToColor(),
                0xFF7F7F00.ToColor(),
                0xFF496828.ToColor(),
                0xFF005828.ToColor(),
                0xFF005878.ToColor(),
                0xFF003860.ToColor(),
                0xFF001030.ToColor(),
                0xFF381850.ToColor(),
                0x00000000u.ToColor()
            };
        
        /// <summary>
        /// Grows as picked colours are added. Because it is static and observable, a colour added
        /// by one picker appears at once in the custom list of every other picker.
        /// </summary>
        public static ObservableCollection<Color> sCustomColor = new ObservableCollection<Color>();

        /// <summary>
        /// ラベルを取得 or 指定します
        /// </summary>
        public string Label {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// ラベルの文字列を取得 or 指定します
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(ColorPicker),
            new FrameworkPropertyMetadata(
                    "Label",
                    new PropertyChangedCallback(OnLabelPropertyChanged)));

        /// <summary>
        /// Labelプロパティ変更イベント
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnLabelPropertyChanged(DependencyObject d,
                             DependencyPropertyChangedEventArgs e) {
            var obj = d as ColorPicker;
            if (obj != null) {
                // Copies the label text onto the toggle button. WPF does not run this callback for
                // the registered default "Label", so the button keeps its XAML content until Label
                // is set.
                obj.toggleButton.Content = obj.Label;
            }
        }

        public Color SelectedColor {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Binds two-way by default, so a value set here, such as one from the colour dialog, flows
        /// back to the bound source. Transparent is the starting value.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(
                    Colors.Transparent,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnSelectedColorChanged)));


        private static void OnSelectedColorChanged(DependencyObject d,
                              DependencyPropertyChangedEventArgs e) {
            if (d is ColorPicker) {
                Color color = (Color)e.NewValue;
                // Color is a value type compared by its channels, so this check keeps duplicates
                // out. Setting the same new colour twice appends it once, because the second set
                // finds it in sCustomColor.
                if (sDefaultColor.IndexOf(color) < 0 && sCustomColor.IndexOf(color) < 0) {
                    sCustomColor.Add(color);
                }
            }
        }

        // SelectionChanged発生処理
        protected virtual void OnSelectedColorChanged(RoutedPropertyChangedEventArgs<Color> args) {
            // Callers must build the args with SelectionChangedEvent as their routed event, or
            // RaiseEvent has no event to route.
            RaiseEvent(args);
        }

        // SelectionChangedイベント
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        /// <summary>
        /// Handlers live in the element's routed-event store. The event bubbles, so an ancestor can
        /// also listen through SelectionChangedEvent.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Color> SelectionChanged {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        //ブラシのグラデーション方向
        public FormInfo.BRUSH_DIRECTION BrushDirection {
            get { return (FormInfo.BRUSH_DIRECTION)GetValue(BrushDirectionProperty); }
            set { SetValue(BrushDirectionProperty, value); }
        }

        /// <summary>
        /// Two-way by default, so resetting the direction to NONE in listView_MouseLeftButtonUp
        /// also updates the bound source.
        /// </summary>
        public static readonly DependencyProperty BrushDirectionProperty =
            DependencyProperty.Register("BrushDirection", typeof(FormInfo.BRUSH_DIRECTION), typeof(ColorPicker),
            new FrameworkPropertyMetadata(FormInfo.BRUSH_DIRECTION.NONE,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnBrushDirectionChanged)));
        
        private static void OnBrushDirectionChanged(DependencyObject d,
                             DependencyPropertyChangedEventArgs e) {
            
        }

        //グラデーション用色設定
        public ObservableCollection<FormInfo.BrushPattern> BrushPatternList {
            get { return (ObservableCollection<FormInfo.BrushPattern>)GetValue(BrushPatternListProperty); }
            set { SetValue(BrushPatternListProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so code reading BrushPatternList must handle the case where no list
        /// was supplied.
        /// </summary>
        public static readonly DependencyProperty BrushPatternListProperty =
            DependencyProperty.Register("BrushPatternList", typeof(ObservableCollection<FormInfo.BrushPattern>), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnBrushBrushPatternListChanged)));

        private static void OnBrushBrushPatternListChanged(DependencyObject d,
                             DependencyPropertyChangedEventArgs e) {

        }


        public ColorPicker() {
            InitializeComponent();
            // This must follow InitializeComponent, which assigns the named list views. Before
            // that call they are null.
            defaultColorListView.ItemsSource = sDefaultColor;
            customColorListView.ItemsSource = sCustomColor;

            //グラデーション設定ボタン非表示
            gradationColorButton.Visibility = Visibility.Collapsed;
        }

        private void listView_SelectionChanged(object sender, DataTransferEventArgs e) {
            ListView listView = sender as ListView;
            if (listView != null && listView.SelectedItem != null) {
                toggleButton.IsChecked = false;
                // The event is raised with default(Color) as its old value and the current
                // SelectedColor as its new value.
                OnSelectedColorChanged(new RoutedPropertyChangedEventArgs<Color>(default(Color), SelectedColor, SelectionChangedEvent));
                e.Handled = true;
            }
        }

        /// <summary>
        /// SelectionChanged does not fire when the already-selected swatch is clicked again, so
        /// this handler covers the re-click that closes the popup.
        /// </summary>
        private void listView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            var listView = sender as ListView;
            if (listView != null) {

                // 一度色を変更したけれどグラデーションを解除した時の色指定用
                Color? colorItem = listView.SelectedItem as Color?;
                // The lifted comparison is false when the selected item is not a Color, so a click
                // on anything else leaves the popup open.
                if ((colorItem != null) && (SelectedColor == colorItem)) {
                    if (BrushDirection != FormInfo.BRUSH_DIRECTION.NONE) {
                        BrushDirection = FormInfo.BRUSH_DIRECTION.NONE;
                        // The old and new values in these args are the same colour. The event
                        // signals that the gradient was dropped in favour of the solid colour.
                        OnSelectedColorChanged(new RoutedPropertyChangedEventArgs<Color>(SelectedColor, (Color)colorItem, SelectionChangedEvent));
                    }

                    toggleButton.IsChecked = false;
                    e.Handled = true;
                }
            }
        }
        private void customColorButton_Click(object sender, RoutedEventArgs e) {
            var dlg = new System.Windows.Forms.ColorDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                System.Drawing.Color dlgColor = dlg.Color;
                // This rebuilds the WPF colour from the dialog's ARGB channels. Setting
                // SelectedColor runs OnSelectedColorChanged, which adds the colour to the shared
                // custom list if it is new. Cancelling the dialog changes nothing.
                SelectedColor = Color.FromArgb(dlgColor.A, dlgColor.R, dlgColor.G, dlgColor.B);
            }
        }

        public bool isGradationing { 
            // This is true only while the gradient button is Visible. The constructor collapses
            // the button, so the value is false until a caller sets it.
            get { return gradationColorButton.Visibility == Visibility.Visible; }
            set { gradationColorButton.Visibility = value.ToVisibility(); } 
        }

        public event EventHandler<RoutedEventArgs> GradationMenuClick;
        private void gradationColorButton_Click(object sender, RoutedEventArgs e) {
            if (GradationMenuClick != null) {
                // This passes the picker itself as sender. With no subscribers, the click does
                // nothing.
                GradationMenuClick.Invoke(this, e);
            }
        }

        private void toggleButton_Checked(object sender, RoutedEventArgs e) {
            Point mousePos = System.Windows.Forms.Cursor.Position;
            // ポップアップを閉じたときと同じ位置でのクリックでは開き直さない
            if (mousePos.X == mUnCheckedMousePosition.X && mousePos.Y == mUnCheckedMousePosition.Y) {
                toggleButton.IsChecked = false;
                mUnCheckedMousePosition.X = mUnCheckedMousePosition.Y = 0;
            }
        }

        private void toggleButton_Unchecked(object sender, RoutedEventArgs e) {
            // 最後の座標を保存
            mUnCheckedMousePosition = System.Windows.Forms.Cursor.Position;
        }

        /// <summary>
        /// Holds the screen position from the last uncheck. Being a struct field, it starts at
        /// (0,0).
        /// </summary>
        private Point mUnCheckedMousePosition;
    } //name class

    // Colorデータを引数で受け取り、Brushデータを返す。
    public class ColorToBrushConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            Color baseColor = (Color)value;
            // Any colour with alpha 0 is transparent, such as the last preset and an unset colour
            // (0), as well as Colors.Transparent.
            if (baseColor.A != 0) {
                // Alpha is forced to 0xFF, so a half-transparent colour such as A=0x80 draws as a
                // fully opaque swatch of the same RGB.
                Color color = Color.FromArgb(0xFF, baseColor.R, baseColor.G, baseColor.B);
                return new SolidColorBrush(color);
            } else {
                // A null brush leaves the swatch undrawn for a transparent colour; Transparent is
                // also the default SelectedColor.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // This expects a SolidColorBrush. The cast throws for any other brush type, and the
            // returned colour carries the opaque alpha that Convert set.
            SolidColorBrush brush = (SolidColorBrush)value;
            return brush.Color;
        }
    } //name class

    // Colorデータを引数で受け取り、Brushデータを返す。
    public class ColorToBrushCheckConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            Color baseColor = (Color)value;
            // Only alpha is tested. Every visible colour, whatever its RGB, maps to the same
            // WhiteSmoke brush, and alpha 0 gives null.
            if (baseColor.A != 0) {
                return Brushes.WhiteSmoke;
            } else {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // As with ColorToBrushConverter, this returns the colour of a SolidColorBrush, here
            // WhiteSmoke's colour for any visible swatch.
            SolidColorBrush brush = (SolidColorBrush)value;
            return brush.Color;
        }
    }
}
