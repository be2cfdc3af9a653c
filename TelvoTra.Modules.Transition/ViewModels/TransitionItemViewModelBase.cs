using System;
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace TelvoTra.Modules.Transition.ViewModels
{
    /// <summary>
    /// An item on the transition canvas: where it is, whether it is selected, and the selection
    /// it shares with the other items of its parent, so that selected items move together.
    /// </summary>
    public abstract class TransitionItemViewModelBase : BindableBase
    {
        private double _Left;
        private double _Top;
        private bool _IsSelected;

        /// <summary>
        /// The Guid of the flow element the item stands for.
        /// </summary>
        public Guid Guid { get; set; }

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

        /// <summary>
        /// Selecting adds the item to SelectedItems, deselecting takes it out.
        /// </summary>
        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (SetProperty(ref _IsSelected, value))
                {
                    if (value)
                    {
                        SelectedItems?.Add(this);
                    }
                    else
                    {
                        SelectedItems?.Remove(this);
                    }
                }
            }
        }

        public ObservableCollection<TransitionItemViewModelBase> SelectedItems { get; set; }

        /// <summary>
        /// The view model that holds the item (a TransitionControlViewModel).
        /// </summary>
        public object Parent { get; set; }
    }
}
