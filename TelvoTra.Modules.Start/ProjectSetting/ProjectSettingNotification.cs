/*
 * Payload for the project setting dialog, built on Prism's Confirmation so the caller reads
 * Confirmed once the dialog returns. It carries a list of setting choices, the chosen one, flags
 * for four views, and the project name and path.
 */
using System.Collections.Generic;

using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;

namespace TelvoTra.Modules.Start.ProjectSetting
{
    public class ProjectSettingNotification : Confirmation
    {
        public ProjectSettingNotification()
        {
            SettingItems = new List<string>();
            SettingItem = null;
        }

        /// <summary>
        /// Chains to the default constructor for an empty list and null SettingItem, then adds each
        /// given item; a null sequence throws when enumerated.
        /// </summary>
        public ProjectSettingNotification(IEnumerable<string> settingitems)
            : this()
        {
            foreach (string item in settingitems)
            {
                SettingItems.Add(item);
            }
        }

        /// <summary>
        /// The private setter fixes the list instance, so callers can change only its contents.
        /// </summary>
        public IList<string> SettingItems { get; private set; }
        public string SettingItem { get; set; }
        public bool IsDesignerViewEnable { get; set; }
        public bool IsBusinessViewEnable { get; set; }
        public bool IsTransitionViewEnable { get; set; }
        public bool IsDebugViewEnable { get; set; }

        public string ProjectName { get; set; }

        public string ProjectPath { get; set; }
    }
}
