/*
 * Switches the editor shown in ContentRegion. A navigation command first saves the current project
 * and publishes it again, then asks Prism to navigate to the named view. Once navigation
 * completes, it publishes the event that matches that view. The current project is tracked by
 * listening to UniProjectEvent, the same event this class publishes, so every subscriber, this one
 * included, ends up holding the project as it was just saved.
 */
using Unity;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Reflection;
using TelvoTra.Infrastructure.Manager.UserTracking.Events;

namespace TelvoTra.Infrastructure.ViewModels {
    public class EditorSwitcherViewModel : BindableBase {
        private readonly IRegionManager _regionManager;
        private readonly IUnityContainer _container;
        private IEventAggregator _ea;

        private SyvaRel.ProjectFile project;
        public DelegateCommand<string> NavigateCommand { get; private set; }
        public SyvaRel.ProjectFile Project { get => project; set => SetProperty( ref project, value ); }

        public EditorSwitcherViewModel( IRegionManager regionManager , IEventAggregator ea , IUnityContainer container ) {
            _regionManager = regionManager;
            _ea = ea;
            _container = container;
            NavigateCommand = new DelegateCommand<string>( Navigate );
            _ea.GetEvent<UniProjectEvent>().Subscribe( ProjectReceived );
        }

        private void Navigate( string navigatePath ) {
            Navigate( navigatePath , null );
        }

        /// <summary>
        /// With no project received yet, nothing is saved or published. A null path still saves and
        /// publishes but navigates nowhere.
        /// </summary>
        private void Navigate( string navigatePath , Action<NavigationResult> callback ) {
            if ( Project != null ) {
                Project.SaveWholeProject();
                _ea.GetEvent<UniProjectEvent>().Publish( Project );
            }
            if( navigatePath != null ) { _regionManager.RequestNavigate( "ContentRegion" , new Uri( navigatePath , UriKind.Relative ) , ( nr )=>
            {
                // The caller's callback runs before the view event is published. A path other than
                // the four cases below navigates but publishes no event.
                callback?.Invoke( nr );
                switch( navigatePath ) {
                case "BusinessView":
                _ea.GetEvent<ShowBusinessViewEvent>().Publish();
                break;
                case "TransitionView":
                _ea.GetEvent<ShowTransitionViewEvent>().Publish();
                break;
                case "Designer":
                _ea.GetEvent<ShowDesignViewEvent>().Publish();
                break;
                case "StartView":
                _ea.GetEvent<ShowStartViewEvent>().Publish();
                break;
                }
            }); }
        }

        private void ProjectReceived( SyvaRel.ProjectFile projectFile ) {
            Project = projectFile;
        }
    }
}
