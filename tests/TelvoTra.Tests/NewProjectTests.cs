using System;
using System.IO;
using System.Linq;
using SyvaRel;
using TelvoTra.Infrastructure.Manager;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Infrastructure.Services;
using TelvoTra.Infrastructure.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelvoTra.Tests
{
    public class NewProjectTests : IDisposable
    {
        /// <summary>
        /// A folder unique to each test, so tests never see one another's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "telvotra-" + Guid.NewGuid().ToString("N"));

        public NewProjectTests()
        {
            Directory.CreateDirectory(folder);
            // MessageBox.Shown is static, so clearing it here lets Single() see only this test's
            // message.
            System.Windows.MessageBox.Shown.Clear();
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
            // Deletes the files that the dialog writes beside the folder on Linux, whose names
            // start with the folder's name and a backslash; deleting the folder itself misses
            // them.
            foreach (var stray in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(folder) + "\\*"))
            {
                File.Delete(stray);
            }
        }

        private (NewProjectViewModel dialog, ProjectSettingNotification notification, Func<bool> finished) OpenDialog(string name)
        {
            bool finished = false;
            var notification = new ProjectSettingNotification();
            // FinishInteraction only sets the flag, so a test can tell whether the dialog would
            // have closed.
            var dialog = new NewProjectViewModel { Notification = notification, FinishInteraction = () => finished = true };
            dialog.ProjectName = name;
            dialog.Location = folder;
            // With CreateDir off, the files are expected directly in folder, which is where
            // WindowsPath looks.
            dialog.CreateDir = false;
            return (dialog, notification, () => finished);
        }

        /// <summary>
        /// The dialog joins folder and file with '\', a separator on Windows only; on Linux the file
        /// lands beside the folder with that character in its name, and is moved where Windows puts
        /// it.
        /// </summary>
        private string WindowsPath(string fileName)
        {
            var written = folder + "\\" + fileName;
            var path = Path.Combine(folder, fileName);
            // Moves the file only when it was written with a backslash in its name; on Windows it
            // is already at path.
            if (File.Exists(written))
            {
                File.Move(written, path);
            }
            return path;
        }

        [Fact]
        public void CreatingAProjectWritesAProjectAndItsFlowThatOpen()
        {
            var (dialog, notification, finished) = OpenDialog("Demo");

            dialog.StartNewProjectWithSettingsCommand.Execute();

            Assert.True(finished());
            Assert.True(notification.Confirmed);
            Assert.Equal("Demo", notification.ProjectName);
            var path = WindowsPath("Demo.ufp");
            // Moved as well, so the project can find its flow file beside it when loading.
            WindowsPath("Demo.ufb");
            var project = new ProjectFile { Path = path, FileOperationService = new FileOperationService() };
            project.LoadWholeProject();
            Assert.Equal("Demo", project.Value.ProjectName);
            var flows = project.Value.BusinessFile.XMLDocument.Root.Elements("Element").Select(e => e.Attribute("Name").Value);
            // A new project starts with these three flows, in this order.
            Assert.Equal(new[] { "業務フロー１", "業務フロー２", "業務フロー３" }, flows);
        }

        [Fact]
        public void ABlankNameIsRefusedAndNothingIsWritten()
        {
            var (dialog, notification, finished) = OpenDialog("  ");

            dialog.StartNewProjectWithSettingsCommand.Execute();

            Assert.False(finished());
            Assert.False(notification.Confirmed);
            Assert.Equal("プロジェクト名を入力してください。", System.Windows.MessageBox.Shown.Single());
            Assert.Empty(Directory.GetFiles(folder));
            // A refused name leaves Location as it was set.
            Assert.Equal(folder, dialog.Location);
        }

        [Fact]
        public void ANameWithACharacterFilesCannotHoldIsRefused()
        {
            var (dialog, _, finished) = OpenDialog("a/b");

            dialog.StartNewProjectWithSettingsCommand.Execute();

            Assert.False(finished());
            Assert.Equal("プロジェクト名に利用できない文字が使用されています。", System.Windows.MessageBox.Shown.Single());
        }
    }

    public class RecentProjectTests
    {
        [Fact]
        public void TheNewestProjectComesFirstOnceAndARemovedOneLeaves()
        {
            // The recent list is kept by a static manager that outlives each test, so only the
            // first entries are checked.
            RecentProjectManager.SaveRecentProject("/work/a.ufp");
            RecentProjectManager.SaveRecentProject("/work/b.ufp");
            RecentProjectManager.SaveRecentProject("/work/a.ufp");
            Assert.Equal(new[] { "/work/a.ufp", "/work/b.ufp" }, RecentProjectManager.RecentProjects.Take(2).Select(p => p.FilePath));

            // With removalOnly the path is dropped and not put back at the front.
            RecentProjectManager.SaveRecentProject("/work/a.ufp", removalOnly: true);
            Assert.DoesNotContain(RecentProjectManager.RecentProjects, p => p.FilePath == "/work/a.ufp");
            // ShowName is the file name without its extension.
            Assert.Equal("b", RecentProjectManager.RecentProjects.First().ShowName);
        }

        [Fact]
        public void OnlyTheTenNewestAreKept()
        {
            // Twelve saves against a limit of ten: p11 is newest and first, p2 is last, and p0 and
            // p1 are dropped.
            for (int i = 0; i < 12; i++)
            {
                RecentProjectManager.SaveRecentProject($"/work/p{i}.ufp");
            }

            Assert.Equal(RecentProjectManager.RECENT_PROJECT_MAX, RecentProjectManager.RecentProjects.Count);
            Assert.Equal("/work/p11.ufp", RecentProjectManager.RecentProjects.First().FilePath);
            Assert.Equal("/work/p2.ufp", RecentProjectManager.RecentProjects.Last().FilePath);
        }
    }
}
