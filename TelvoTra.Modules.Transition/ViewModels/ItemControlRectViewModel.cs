using Prism.Mvvm;

namespace TelvoTra.Modules.Transition.ViewModels
{
    /// <summary>
    /// One control of a linked form, as a rect in the form's coordinates.
    /// </summary>
    public class ItemControlRectViewModel : BindableBase
    {
        private double _Left;
        private double _Top;

        public double Left
        {
            get => _Left;
            set => SetProperty(ref _Left, value);
        }

        public double Top
        {
            get => _Top;
            set => SetProperty(ref _Top, value);
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
