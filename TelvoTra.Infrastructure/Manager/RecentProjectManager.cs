/*
 * Keeps recently opened project paths, newest first and capped at RECENT_PROJECT_MAX, in a
 * bindable collection backed by one |-joined application setting. The collection is loaded from
 * the setting on first use of the class. SaveRecentProject reorders a copy, and SaveRecentProjects
 * then stores it and refills the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Infrastructure.Properties;

namespace TelvoTra.Infrastructure.Manager
{
    public static class RecentProjectManager
    {
        public const int RECENT_PROJECT_MAX = 10;

        public static ObservableCollection<RecentProject> RecentProjects { get; private set; } =
            new ObservableCollection<RecentProject>(GetRecentProjects());


        private static IEnumerable<RecentProject> GetRecentProjects()
        {
            // Empty segments are dropped, so an empty setting gives no entries and a||b gives two.
            return Settings.Default.RecentProjects
                .Split('|')
                .Where(str => !String.IsNullOrEmpty(str))
                .Select(str => new RecentProject() {FilePath = str});
        }

        private static void SaveRecentProjects(IEnumerable<RecentProject> projects)
        {
            var recentprojects = string.Join("|", projects.Select(p => p.FilePath));
            Settings.Default.RecentProjects = recentprojects;
            Settings.Default.Save();
            // projects must not be a lazy view of RecentProjects, because it is enumerated only
            // after Clear.
            RecentProjects.Clear();
            RecentProjects.AddRange(projects);
        }

        public static void SaveRecentProject(string filePath, bool removalOnly = false)
        {
            var projects = RecentProjects.ToList();

            projects.RemoveAll(p => p.FilePath == filePath);
            
            if (!removalOnly)
            { 
                projects.Insert(0, new RecentProject() { FilePath = filePath });

                while (projects.Count > RECENT_PROJECT_MAX)
                {
                    projects.RemoveAt(projects.Count - 1);
                }
            }

            SaveRecentProjects(projects);
        }
    }
}
