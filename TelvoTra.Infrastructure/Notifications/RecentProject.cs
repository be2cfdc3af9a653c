/*
 * Wraps one recent project path; ShowName is its file name without extension.
 */
using System.IO;

namespace TelvoTra.Infrastructure.Notifications
{
    public class RecentProject
    {
        public string FilePath { get; set; }

        public string ShowName => Path.GetFileNameWithoutExtension(FilePath);
    }
}
