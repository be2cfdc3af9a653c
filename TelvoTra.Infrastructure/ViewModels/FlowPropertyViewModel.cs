/*
 * Backs a flow settings dialog that shows a project's properties, the screen orientation choices
 * and the license texts embedded in the assembly. When a FlowSettingNotification arrives, its
 * project is taken over and a rollback command group is opened on that project. OK hands the
 * project back on the notification and disposes the group, keeping the edits. Cancel leaves the
 * group open, so a later call to Unloaded rolls the dialog's changes back.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Text;
using TelvoTra.Infrastructure.Models;
using TelvoTra.Infrastructure.Notifications;
using SyvaRel;

namespace TelvoTra.Infrastructure.ViewModels {


    public class FlowPropertyViewModel : BindableBase , IInteractionRequestAware {

        /// <summary>
        /// Maps each orientation value to the label text shown for it in the choice list. The keys
        /// are the five orientations this dialog offers.
        /// </summary>
        public Dictionary<UNI_ORIENTATION , string> ScreenOrientationSettings { get; } = new Dictionary<UNI_ORIENTATION , string> {
            [UNI_ORIENTATION.UNSPECIFIED] = "自動",
            [UNI_ORIENTATION.PORTRAIT] = "縦に固定する",
            [UNI_ORIENTATION.REVERSE_PORTRAIT] = "上下逆に固定する",
            [UNI_ORIENTATION.LANDSCAPE] = "右側を上に固定する",
            [UNI_ORIENTATION.REVERSE_LANDSCAPE] = "左側を上に固定する"
        };

        private IEventAggregator _ea;
        private IRegionManager _rm;

        public INotification Notification {
            get { return _notification; }
            set {
                // A value of any other type is ignored, leaving the previous notification, project
                // and rollback group in place.
                if( value is FlowSettingNotification ) {
                    SetProperty( ref _notification , (FlowSettingNotification)value );

                    Project = _notification.Project;
                    if( Project == null ) {
                        ProjectVisibility = false;
                        // No project edits to roll back: an earlier dialog's group is not undone again.
                        rollbackCommandGroup = null;
                    }
                    else {
                        ProjectVisibility = true;
                        // A new group named Notification is opened for each notification received,
                        // so each dialog session has its own group to roll back.
                        rollbackCommandGroup = Project.Value.Rollbacker.CreateCommandGroup("Notification");
                    }
                }
            }
        }

        public Action FinishInteraction { get; set; }
        public ProjectFile Project {
            get{ return _Project; }
            set { SetProperty( ref _Project , value ); }
        }

        public DelegateCommand OKCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public ObservableCollection<UniLibraryInfo> LibraryInfoList { get; private set; }
        public bool ProjectVisibility {
            get { return _projectVisibility;}
            private set { SetProperty( ref _projectVisibility , value ); }
        }
        public FlowPropertyViewModel( IRegionManager rm , IEventAggregator ea ) {
            _ea = ea;
            _rm = rm;

            OKCommand = new DelegateCommand( OnOK );
            CancelCommand = new DelegateCommand( OnCancel );

            LoadLicense();
        }

        /// <summary>
        /// Runs once from the constructor. Every embedded resource whose extension is .txt,
        /// compared without regard to case, is read as UTF-8 and added to the list; all other
        /// resources are skipped.
        /// </summary>
        private void LoadLicense() {

            LibraryInfoList = new ObservableCollection<UniLibraryInfo>();

            var executingAssembly = Assembly.GetExecutingAssembly();
            foreach( var res in executingAssembly.GetManifestResourceNames() ) {
                if( ".txt".Equals( Path.GetExtension( res ).ToLower() ) ) {
                    using( var sr = new StreamReader( executingAssembly.GetManifestResourceStream( res ) , Encoding.UTF8 ) ) {
                        var text = sr.ReadToEnd();
                        sr.Close();

                        var LICENSE_PATH = "TelvoTra.Infrastructure.Resources.License.";
                        // The resource namespace prefix is removed, so a resource such as
                        // TelvoTra.Infrastructure.Resources.License.Foo.txt is listed as Foo.
                        var libname = Path.GetFileNameWithoutExtension( res ).Replace( LICENSE_PATH , "" );

                        var newLib = new UniLibraryInfo() { Name = libname , Text = text };
                        LibraryInfoList.Add( newLib );
                    }
                }
            }
        }

        private void OnOK() {
            _notification.Confirmed = true;
            _notification.Project = Project;
            // Once the group is disposed, the IsDisposed check in Unloaded skips the rollback, so
            // the edits made in the dialog stay.
            if( rollbackCommandGroup != null ) { rollbackCommandGroup.Dispose(); }
            FinishInteraction();
        }

        private void OnCancel() {
            // The project is not written back, and the group is left open so that Unloaded will
            // undo the edits.
            _notification.Confirmed = false;
            FinishInteraction();
        }

        /// <summary>
        /// Rolls back only when a group exists and OK has not disposed it. Both a cancelled dialog
        /// and one closed without OK therefore leave the project as it was before the notification
        /// arrived.
        /// </summary>
        public void Unloaded() {
            if( rollbackCommandGroup != null && !rollbackCommandGroup.IsDisposed ) {
                rollbackCommandGroup.RollbackChanges();
            }
        }
        private FlowSettingNotification _notification;
        private ProjectFile _Project;
        UndoRedoManager.CommandGroup rollbackCommandGroup;
        private bool _projectVisibility = false;
    }
}
