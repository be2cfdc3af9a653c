namespace TelvoTra.Infrastructure.Notifications
{
    /// <summary>
    /// Transfer information of project when the flow' setting item is selected.
    /// </summary>
    public class ProjectSettingItems
    {
        /// <summary>
        /// The flow width configured by user.
        /// </summary>
        public float ProjectWidth { get; set; }

        /// <summary>
        /// The flow height configured by user.
        /// </summary>
        public float ProjectHeight { get; set; }

        /// <summary>
        /// The name of the flow will be save.
        /// </summary>
        public string ProjectName { get; set; }
    }
}
