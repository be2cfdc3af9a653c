using System.Collections.Generic;
using Prism.Interactivity.InteractionRequest;
using TelvoTra.Infrastructure.Manager.UserTracking.Models;

namespace TelvoTra.Infrastructure.Notifications
{

    /// <summary>
    /// As the message interaction trigger of "Flow Setting".Tarnsfer information of project when the flow' setting item is selected.
    /// </summary>
    public class ProjectSettingNotification : Confirmation
    {
        /// <summary>
        /// SettingItems is never null. SettingItem stays null until the user picks one.
        /// </summary>
        public ProjectSettingNotification()
        {
            SettingItems = new List<string>();
            SettingItem = null;
        }

        /// <summary>
        /// Items are copied one by one into a new list, so later changes to the source do not
        /// affect this list. A null source throws.
        /// </summary>
        public ProjectSettingNotification(IEnumerable<string> settingitems)
            : this()
        {
            foreach (var settingitem in settingitems)
            {
                SettingItems.Add(settingitem);
            }
        }

        /// <summary>
        /// All setting items in the flow.
        /// </summary>
        public IList<string> SettingItems { get; private set; }

        /// <summary>
        /// The setting item of the flow selected.
        /// </summary>
        public string SettingItem { get; set; }

        /// <summary>
        /// The name of the flow has been saved.
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// The path of the flow.
        /// </summary>
        public string ProjectPath { get; set; }

        public NewProjectInfo CreationProperties { get; set; }
    }
}
