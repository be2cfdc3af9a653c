/*
 * Keeps the designer's current project and selected form in step with events from the event
 * aggregator. When a project arrives it is stored and also set as the context of the form list,
 * central and resource list regions. A form selection only updates Form. The navigation methods do
 * nothing beyond reporting the page as reusable.
 */
using System;
using Unity;
using Prism.Mvvm;
using Prism.Events;
using Prism.Regions;
using SyvaRel;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Infrastructure.Models;
using TelvoTra.Infrastructure.Helpers;
namespace TelvoTra.Modules.Designer.ViewModels
{
    public class DesignerViewModel : BindableBase
    {
        private IEventAggregator _ea;
        private IRegionManager _rm;
        private IUnityContainer _container;

        public ProjectFile Project
        {
            get { return _Project; }
            set { SetProperty(ref this._Project, value); }
        }


        public FormModel Form
        {
            get { return _Form; }
            set { SetProperty(ref this._Form, value); }
        }

        private ProjectFile _Project;
        private FormModel _Form;



        public DesignerViewModel(IRegionManager rm, IEventAggregator ea, IUnityContainer container)
        {
            _ea = ea;
            _rm = rm;
            _container = container;

            //現在開いているプロジェクト(のデータ）
            _ea.GetEvent<UniProjectEvent>().Subscribe(this.ProjectReceived);
            //フォーム選択変更された
            _ea.GetEvent<FormSelectedEvent>().Subscribe(this.FormSelected);
        }

        /// <summary>
        /// 現在のプロジェクトを受け取りました。
        /// </summary>
        /// <param name="project"></param>
        private void ProjectReceived(ProjectFile project)
        {
            this.Project = project;
            // The designer's views read the project from their regions when they are first made.
            _rm.Regions[Views.Designer.FormListRegion].Context = project;
            // All three regions receive the same project object, so their views work on shared
            // data rather than separate copies.
            _rm.Regions[Views.Designer.CentralRegion].Context = project;
            _rm.Regions[Views.Designer.ResourceListRegion].Context = project;
        }

        private void FormSelected(FormModel form)
        {
            // Only stores the form; other view models subscribe to the same FormSelectedEvent for
            // their own handling.
            Form = form;
        }
        #region ナビゲーション用処理

        /// <summary>
        /// ナビゲーションされたときに呼ばれます。
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// ページが　再利用可能か　問い合わせます。
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true for every context reports this page as reusable for any navigation
            // request.
            return true;
        }

        /// <summary>
        /// ナビゲーションされたときに呼ばれます。
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }


        #endregion
    }
}
