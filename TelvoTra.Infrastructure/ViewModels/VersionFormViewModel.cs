using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Reflection;

namespace TelvoTra.Infrastructure.ViewModels
{
    public class VersionFormViewModel : BindableBase, IInteractionRequestAware
    {
        private INotification notification;
        public Action FinishInteraction
        {
            get;
            set;
        }
        public INotification Notification
        {
            get
            {
                return notification;
            }
            set
            {
                notification = value;
            }
        }

        /// <summary>
        /// Read once when the view model is built, from the current process's main module, which is
        /// the host executable rather than this assembly.
        /// </summary>
        private FileVersionInfo fileVerInfo = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName);
        private OperatingSystem osVersion = Environment.OSVersion;

        public string ProductName
        {
            get
            {
                return fileVerInfo.ProductName;
            }
            // Empty setters let these read-only values accept two-way bindings; any assigned value
            // is discarded.
            set
            { }
        }

        public string FlowVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            set
            { }
        }

        public string Os
        {
            get
            {
                return osVersion.ToString();
            }
            set
            { }
        }

        public string Copyright
        {
            get
            {
                return fileVerInfo.LegalCopyright;
            }
            set
            { }
        }

        public DelegateCommand OKCommand { get; }
        public DelegateCommand UrlLinkCommand { get; }

        public VersionFormViewModel()
        {
            // The can-execute check returns true, so the button is never disabled;
            // FinishInteraction must be assigned by the host first.
            this.OKCommand = new DelegateCommand(
            () => this.FinishInteraction(),
            () =>
            {
                return true;
            }
            );

            this.UrlLinkCommand = new DelegateCommand(() =>
            {
                // Hands the address to Process.Start, which opens it through the handler
                // registered for it.
                Process.Start(new ProcessStartInfo("https://www.product-site.example/"));
            });
        }
    }
}
