using System.Collections.ObjectModel;

namespace TelvoTra.Modules.Transition.ViewModels
{
    /// <summary>
    /// A flow element on the canvas, with the controls of the form it is linked to drawn as
    /// rects in a box of the form's size.
    /// </summary>
    public class SettingsTransitionItemViewModel : TransitionItemViewModelBase
    {
        public string Name { get; set; }

        public double FormWidth { get; set; }

        public double FormHeight { get; set; }

        public ObservableCollection<ItemControlRectViewModel> ItemControlRectViewModels { get; } = new ObservableCollection<ItemControlRectViewModel>();
    }
}
