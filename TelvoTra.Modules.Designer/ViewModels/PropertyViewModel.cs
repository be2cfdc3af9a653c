using System;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using TelvoTra.Infrastructure.Notifications;
using static SyvaRel.FormInfo;

namespace TelvoTra.Modules.Designer.ViewModels
{
    /// <summary>
    /// The properties tab: a control picked from the selected form's list is shown in the
    /// property list and selected on the canvas (PropertyView_ControlSelectedEvent).
    /// </summary>
    public class PropertyViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private readonly IRegionManager _rm;
        private FormModel _Form;
        private UniControl _SelectedControl;

        public FormModel Form
        {
            get => _Form;
            set => SetProperty(ref _Form, value);
        }

        public UniControl SelectedControl
        {
            get => _SelectedControl;
            set
            {
                // SetProperty returns false for the same control, so reselecting it does not
                // navigate again. A null value, or no form, clears the selection without
                // publishing.
                if (SetProperty(ref _SelectedControl, value) && value != null && Form != null)
                {
                    // Captures the control's active layout at the moment of selection.
                    var selected = new GroupSelection.SelectedLayout { Control = value, Layout = value.ActiveLayout };
                    // Both events are published from the navigation callback, after
                    // ControlPropertyView has been navigated into the region.
                    _rm.RequestNavigate("PropertyListRegion", new Uri("ControlPropertyView", UriKind.Relative), nr =>
                    {
                        _ea.GetEvent<ControlSelectedEvent>().Publish((Form, selected));
                        _ea.GetEvent<PropertyView_ControlSelectedEvent>().Publish((Form, selected));
                    });
                }
            }
        }

        public PropertyViewModel(IRegionManager rm, IEventAggregator ea)
        {
            _rm = rm;
            _ea = ea;
            _ea.GetEvent<FormSelectedEvent>().Subscribe(form => Form = form);
            // With Form null, later control selections are stored but publish nothing.
            _ea.GetEvent<ProjectSelectedEvent>().Subscribe(_ => Form = null);
        }
    }
}
