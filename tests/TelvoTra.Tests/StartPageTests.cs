using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Regions;
using SyvaRel;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Interfaces;
using TelvoTra.Infrastructure.Manager;
using TelvoTra.Infrastructure.Manager.UserTracking.Events;
using TelvoTra.Infrastructure.Manager.UserTracking.Models;
using TelvoTra.Modules.Start.ViewModels;
using Unity;
using Xunit;

namespace TelvoTra.Tests
{
    public class StartPageTests : IDisposable
    {
        /// <summary>
        /// The news cache as NewsManager keeps it, written before the start page first reads it.
        /// NewsManager joins its folder and file with '\', so on Linux the cache is a file of that
        /// name in the temporary folder.
        /// </summary>
        static StartPageTests()
        {
            const string json = "{\"items\":[{\"date\":\"2026.12.01\",\"isNew\":true,\"title\":\"新機能のお知らせ\",\"type\":\"info\",\"typeBGColor\":\"#FF0000\",\"typeFGColor\":\"#FFFFFF\",\"url\":\"https://news.example/1\"}]}";
            // On Windows this is the cache folder. On Linux the files written below land beside
            // it, named with the '\'.
            Directory.CreateDirectory(Path.GetTempPath() + "cache");
            File.WriteAllText(Path.GetTempPath() + "cache" + "\\" + "index.ja.json", json);
            // Both language files exist, so the news loads whatever language the culture picks.
            File.WriteAllText(Path.GetTempPath() + "cache" + "\\" + "index.en.json", json);
        }

        private readonly EventAggregator events = new EventAggregator();
        private readonly RegionManager regions = new RegionManager();
        private readonly UnityContainer container = new UnityContainer();
        private readonly List<ProjectFile> published = new List<ProjectFile>();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, removed in
        /// Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "telvotra-" + Guid.NewGuid().ToString("N"));

        public StartPageTests()
        {
            // The start page takes its registration from this container.
            container.RegisterInstance<IRegistration>(new LicenseManager(LicenseType.WindowsFlow));
            // The subscription exists before any page is made, so a project handed on opening is
            // always caught.
            events.GetEvent<UniProjectEvent>().Subscribe(published.Add);
            Directory.CreateDirectory(folder);
            System.Windows.MessageBox.Shown.Clear();
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private StartViewModel StartPage() => new StartViewModel(regions, events, container);

        [Fact]
        public void OpeningAProjectLoadsItAndHandsItToTheEditors()
        {
            using (var sample = new SampleProject())
            {
                var opened = new List<RecentProjectInfo>();
                events.GetEvent<OpenProjectEvent>().Subscribe(opened.Add);

                StartPage().LoadProjectCommand.Execute(sample.ProjectPath);

                var project = published.Single();
                Assert.Equal("Demo", project.Value.ProjectName);
                // The opened project also becomes the content region's context.
                Assert.Same(project, regions.Regions["ContentRegion"].Context);
                Assert.Equal("Demo", opened.Single().title);
            }
        }

        [Fact]
        public void ARecentProjectWhoseFileIsGoneLeavesTheList()
        {
            var gone = Path.Combine(folder, "Gone.ufp");
            // Only the list entry is written. The file itself never exists, and its folder keeps
            // the path apart from other tests.
            RecentProjectManager.SaveRecentProject(gone);
            var page = StartPage();
            page.SelectedRecentProject = page.RecentProjects.First(p => p.FilePath == gone);

            page.LoadRecentProjectCommand.Execute();

            Assert.DoesNotContain(RecentProjectManager.RecentProjects, p => p.FilePath == gone);
            // Exactly one box is shown, and nothing is handed to the editors.
            Assert.Single(System.Windows.MessageBox.Shown);
            Assert.Empty(published);
        }

        [Fact]
        public void ATemplateIsCopiedToTheChosenFolderAndOpened()
        {
            var templates = new List<TemplateProjectInfo>();
            events.GetEvent<OpenTemplateProjectEvent>().Subscribe(templates.Add);
            var page = StartPage();
            // Template paths are resolved under the test's output folder.
            page.RuntimeRootDir = AppContext.BaseDirectory;
            // The folder dialog returns this folder without being shown.
            System.Windows.Forms.FolderBrowserDialog.NextFolder = folder;

            page.LoadTemplateProjectCommand.Execute(Path.Combine("templates", "Blank", "Blank.ufp"));

            Assert.True(File.Exists(Path.Combine(folder, "Blank.ufb")));
            var project = published.Single();
            Assert.Equal(Path.Combine(folder, "Blank.ufp"), project.Path);
            Assert.Equal(3, project.Value.BusinessFile.XMLDocument.Root.Elements("Element").Count());
            Assert.Equal("Blank", templates.Single().Name);
        }

        [Fact]
        public void NewsComeFromTheCacheWhenTheNewsHostCannotBeReached()
        {
            // No news host is reachable here, so the single cached item is what the page shows.
            var news = StartPage().NewsViewModel.News;

            Assert.Equal("新機能のお知らせ", news.Single().title);
        }

        [Fact]
        public async Task RegistrationWithoutAReachableLicenceServiceEndsRefused()
        {
            var answers = new List<bool?>();
            events.GetEvent<RegisterEvent>().Subscribe(answers.Add);
            var page = StartPage();

            page.InputNotificationCommand.Execute();

            Assert.False(page.RegisteredVisibility);
            Assert.DoesNotContain(true, answers);
            // Without a reachable service, ValidateCode returns false rather than throwing.
            Assert.False(await new LicenseManager(LicenseType.WindowsFlow).ValidateCode("https://license-api.example/prod/user/confirm", "YOUR_API_KEY", "ANY-KEY"));
        }
    }
}
