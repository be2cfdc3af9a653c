/*
 * Lets the user edit a list of gradation color stops and choose a gradation direction. The list
 * control shows the caller's collection, and the direction radio buttons are bound to a
 * caller-supplied source through SetBrushDirectionBinding. Edits to a color, a percent or the
 * direction raise BrushPatternUpdatedEvent only after the window has loaded. Deleting a stop
 * raises the event at any time, while adding one does not raise it. After each add or delete,
 * Numbering resets every stop's Number to its index, and ShowDialog returns true only when OK
 * closed the dialog.
 */
using static SyvaRel.FormInfo;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TelvoTra.Infrastructure.Converters;
using SyvaRel.UserControls;

namespace SyvaRel
{
    /// <summary>
    /// GradationDialog.xaml の相互作用ロジック
    /// </summary>
    /// <remarks>
    /// file       ： GradationDialog.xaml.cs
    /// overview   ：グラデーション設定
    /// date       ：2018/11/27
    /// </remarks>
    public partial class GradationDialog : UniDialog
    {
        /// <summary>
        /// Stays false until Window_Loaded runs and is never reset, so change events fired while
        /// controls are built and bound do not raise BrushPatternUpdatedEvent.
        /// </summary>
        private bool LoadFlag { get; set; }

        /// <summary>
        /// Holds the caller's own collection instance, so the Add and RemoveAt calls below change
        /// the caller's list directly.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BrushPattern> BrushPatterns {
            get;
            private set;
        }

        public GradationDialog(System.Collections.ObjectModel.ObservableCollection<BrushPattern> brushPatterns)
        {
            this.BrushPatterns = brushPatterns;
            // BrushPatterns is set before InitializeComponent, and SetBrushPattern comes after it,
            // because SetBrushPattern needs both gradationPattern and BrushPatterns to exist.
            this.InitializeComponent();
            SetBrushPattern(brushPatterns);
        }

        /// <summary>
        /// グラデーション
        /// </summary>
        public void SetBrushPattern(IEnumerable items)
        {
            gradationPattern.ItemsSource = items;
            // Numbering renumbers BrushPatterns, whatever sequence was passed as items.
            this.Numbering();
        }

        /// <summary>
        /// グラデーション方向
        /// </summary>
        public void SetBrushDirectionBinding(string path, object source)
        {
            // RadioButton コンバータ作成
            Action<FrameworkElement, DependencyProperty, object, IValueConverter> MakeBinding
                = (control, property, converterParameter, converter) =>
                {
                    // All five radio buttons share one path and source; each gets its own
                    // direction as ConverterParameter and its own converter instance.
                    control.SetBinding(property,
                        new Binding(path)
                        {
                            Source = source,
                            Converter = converter,
                            ConverterParameter = converterParameter,
                        });
                };

            MakeBinding(this.gradationHorizontal, RadioButton.IsCheckedProperty, BRUSH_DIRECTION.Horizontal, new RadioConverter<BRUSH_DIRECTION>());
            MakeBinding(this.gradationVertical, RadioButton.IsCheckedProperty, BRUSH_DIRECTION.Vertical, new RadioConverter<BRUSH_DIRECTION>());
            MakeBinding(this.gradationDiagonalUpperRight, RadioButton.IsCheckedProperty, BRUSH_DIRECTION.DiagonalUpperRight, new RadioConverter<BRUSH_DIRECTION>());
            MakeBinding(this.gradationDiagonalLowerRight, RadioButton.IsCheckedProperty, BRUSH_DIRECTION.DiagonalLowerRight, new RadioConverter<BRUSH_DIRECTION>());
            MakeBinding(this.gradationRadial, RadioButton.IsCheckedProperty, BRUSH_DIRECTION.Radial, new RadioConverter<BRUSH_DIRECTION>());
        }

        /// <summary>
        /// グラデーション変更時イベント
        /// </summary>
        public event Action BrushPatternUpdatedEvent;

        /// <summary>
        /// ダイアログ表示
        /// </summary>
        public new bool ShowDialog()
        {
            // Renumbers again in case the collection changed after construction; base.ShowDialog
            // can return null, which counts as false here.
            this.Numbering();
            return base.ShowDialog() == true;
        }

        #region   EventControl

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadFlag = true;
        }

        #region Direction Radio

        private void gradationDirection_Checked(object sender, RoutedEventArgs e)
        {
            if (LoadFlag)
            {
                // 方向調整時に更新
                BrushPatternUpdatedEvent?.Invoke();
            }
        }

        #endregion

        #region ColorPicker

        private void btnColorAdd_Click(object sender, RoutedEventArgs e)
        {            
            // 色を山を増やす
            this.BrushPatterns.Add(new BrushPattern());
            // The new stop goes at the end, so with three stops it gets Number 3; no update event
            // is raised for an add.
            Numbering();
        }

        private void gradationColor_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            var colorPicker = sender as ColorPicker;
            ColorPicker color = sender as ColorPicker;
            // Color.ToString gives the #AARRGGBB form, so opaque red shows as "#FFFF0000".
            color.Label = color.SelectedColor.ToString();

            // Fills the picker itself with the chosen color, so the swatch shows the selection.
            colorPicker.Background = new System.Windows.Media.SolidColorBrush(colorPicker.SelectedColor);
            if (LoadFlag)
            {
                // 色選択時に更新
                BrushPatternUpdatedEvent?.Invoke();
            }
        }

        private void gradationColor_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as ColorPicker).Background = new System.Windows.Media.SolidColorBrush((sender as ColorPicker).SelectedColor);
            (sender as ColorPicker).BorderBrush = new System.Windows.Media.SolidColorBrush(0xffb9c9da.ToColor());
            (sender as ColorPicker).BorderThickness = new Thickness(1);
        }

        #endregion

        #region PercentTextBox

        private void gradationPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            // グラデーションの割合が変化したら
            if (LoadFlag)
            {
                BrushPatternUpdatedEvent?.Invoke();
            }
        }

        #endregion

        #region 削除ボタン
        private void btnColorDel_Click(object sender, RoutedEventArgs e)
        {
            // グラデーションが変更できたら

            var btn = sender as Button;
            // Tag must hold a boxed int or the cast throws. Deleting Tag 1 from stops 0,1,2 leaves
            // two stops, and Numbering turns the old 2 into 1.
            this.BrushPatterns.RemoveAt((int)btn.Tag);
            Numbering();

            // Raised without checking LoadFlag, unlike the other change handlers.
            BrushPatternUpdatedEvent?.Invoke();
        }
        #endregion

        #region OkButton

        /// <summary>
        /// OKボタン押下
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult true is what makes ShowDialog above return true.
            this.DialogResult = true;
            this.Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        #endregion
        #endregion



        private void Numbering()
        {
            // Keeps Number equal to the list index, e.g. stops at indexes 0..3 get Numbers 0..3
            // after any insert or removal.
            for (var i = 0; i < this.BrushPatterns.Count; i++)
            {
                this.BrushPatterns[i].Number = i;
            }
        }
    }
}
