using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using SyvaRel;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Modules.Business.Models;
using Unity;

namespace TelvoTra.Modules.Business.ViewModels
{
    /// <summary>
    /// The business-flow editor over the open project's flow XML (the .ufb): the tree of its
    /// elements, the project's forms that a card can be linked to, and which card list is shown.
    /// </summary>
    public class BusinessViewModel : BindableBase
    {
        private readonly IRegionManager _rm;
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _ea;

        private ProjectFile _Project;
        public ProjectFile Project
        {
            get { return _Project; }
            set
            {
                if (SetProperty(ref _Project, value))
                {
                    RaisePropertyChanged(nameof(TreeViewSource));
                    RaisePropertyChanged(nameof(Forms));
                }
            }
        }

        /// <summary>
        /// The tree's one top item, the flow's root element; empty without a flow.
        /// </summary>
        public IEnumerable<XElement> TreeViewSource
        {
            get
            {
                var root = Project?.Value?.BusinessFile?.XMLDocument?.Root;
                return root != null ? new[] { root } : Enumerable.Empty<XElement>();
            }
        }

        public IEnumerable<FormModel> Forms
        {
            get { return Project?.Value?.FormFiles?.Select(FormModel.GetInstance).ToList() ?? new List<FormModel>(); }
        }

        /// <summary>
        /// The card list and the detail list take turns: one is shown at a time.
        /// </summary>
        private bool subBusinessListShown = true;
        public Visibility SubBusinessListBoxVis
        {
            get { return subBusinessListShown ? Visibility.Visible : Visibility.Collapsed; }
            set { SetProperty(ref subBusinessListShown, value == Visibility.Visible); }
        }

        private bool detailBusinessListShown = false;
        public Visibility DetailBusinessListBoxVis
        {
            get { return detailBusinessListShown ? Visibility.Visible : Visibility.Collapsed; }
            set { SetProperty(ref detailBusinessListShown, value == Visibility.Visible); }
        }

        /// <summary>
        /// Writes the flow to the project's business file; closing then compares against the flow as saved.
        /// </summary>
        public DelegateCommand SaveCommand { get; }

        public BusinessViewModel(IRegionManager rm, IUnityContainer container, IEventAggregator ea)
        {
            _rm = rm;
            _container = container;
            _ea = ea;
            SaveCommand = new DelegateCommand(() =>
            {
                if (Project?.Value?.BusinessFile != null) Project.SaveBusinessFile();
            });
            _ea.GetEvent<UniProjectEvent>().Subscribe(project => Project = project);
        }

        /// <summary>
        /// Removes the node with everything under it and numbers its former siblings' SEQ from 1
        /// again, in document order.
        /// </summary>
        public void RemoveNode(XElement node)
        {
            var parent = node.Parent;
            node.Remove();
            int seq = 1;
            foreach (var sibling in parent.Elements())
            {
                sibling.SetAttributeValue("SEQ", seq.ToString());
                seq++;
            }
        }

        /// <summary>
        /// Writes what was typed on a card to its node: the name, unless it is blank, and
        /// Info1-Info3.
        /// </summary>
        public void WriteCard(XElement node, BusinessModel card)
        {
            if (!string.IsNullOrWhiteSpace(card.Name))
            {
                node.SetAttributeValue("Name", card.Name);
            }
            node.SetAttributeValue("Info1", card.Info1 ?? "");
            node.SetAttributeValue("Info2", card.Info2 ?? "");
            node.SetAttributeValue("Info3", card.Info3 ?? "");
        }

        /// <summary>
        /// Links the node to a form by storing the form's UniId in SelectedImage; null unlinks it
        /// (0).
        /// </summary>
        public void LinkForm(XElement node, FormModel form)
        {
            node.SetAttributeValue("SelectedImage", (form?.Form?.Value?.UniId ?? 0).ToString());
        }
    }
}
