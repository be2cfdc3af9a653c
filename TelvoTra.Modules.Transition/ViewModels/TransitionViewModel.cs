using System.Collections.Generic;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using TelvoTra.Infrastructure;
using TelvoTra.Modules.Transition.Controls;
using Unity;

namespace TelvoTra.Modules.Transition.ViewModels
{
    /// <summary>
    /// The transition editor: the open project's flow on the canvas, and the toolbox whose
    /// callouts are dropped onto it. The bootstrapper makes the one instance, so the open project
    /// is here before the view first shows.
    /// </summary>
    public class TransitionViewModel : BindableBase
    {
        public TransitionControlViewModel TransitionControl { get; }

        public List<ToolBoxData> ToolBox { get; } = new List<ToolBoxData>
        {
            new ToolBoxData("/TelvoTra.Modules.Transition;component/images/callout.png", typeof(Callout)),
        };

        public TransitionViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IUnityContainer container)
        {
            TransitionControl = new TransitionControlViewModel(eventAggregator);
            eventAggregator.GetEvent<UniProjectEvent>().Subscribe(TransitionControl.Load);
        }
    }
}
