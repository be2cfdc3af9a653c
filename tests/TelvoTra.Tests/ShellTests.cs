using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using Prism.Regions;
using SyvaRel;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Manager.UserTracking.Events;
using TelvoTra.ViewModels;
using Unity;
using Xunit;

namespace TelvoTra.Tests
{
    public class ShellTests
    {
        /// <summary>
        /// The shell and the test's own subscriptions must share this one aggregator to see each
        /// other's events.
        /// </summary>
        private readonly EventAggregator events = new EventAggregator();

        public ShellTests()
        {
            // Shown is static and keeps boxes from earlier tests unless cleared.
            System.Windows.MessageBox.Shown.Clear();
        }

        /// <summary>
        /// The main window's view model on a container holding what the bootstrapper registers
        /// for it, with a project opened.
        /// </summary>
        private MainWindowViewModel Shell(ProjectFile project)
        {
            var regions = new RegionManager();
            var container = new UnityContainer();
            container.RegisterInstance<IRegionManager>(regions);
            container.RegisterInstance<IEventAggregator>(events);
            var shell = new MainWindowViewModel(regions, events, container);
            // The shell learns its project only through this event, as it does when a project is
            // opened.
            events.GetEvent<UniProjectEvent>().Publish(project);
            return shell;
        }

        [Fact]
        public void ClosingAsksOnlyForAChangedProjectAndAFailedSaveKeepsTheWindowOpen()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open();
                var shell = Shell(project);
                // An unchanged project closes without showing any box.
                Assert.True(shell.ConfirmSaveProject());
                Assert.Empty(System.Windows.MessageBox.Shown);

                var saves = 0;
                events.GetEvent<SaveEvent>().Subscribe(() => saves++);
                project.Value.TableFiles.Single().Value.Name = "得意先";

                // The box answers Yes; the save then stops at the .uap export, whose licence
                // .NET on Linux cannot read, so the window stays and no save is reported.
                Assert.False(shell.ConfirmSaveProject());
                // The question and one more box after the save fails.
                Assert.Equal(2, System.Windows.MessageBox.Shown.Count);
                Assert.Equal(0, saves);
                // The table file was written before the export stopped, so the new name is on disk
                // anyway.
                Assert.Equal("得意先", sample.Open().Value.TableFiles.Single().Value.Name);
            }
        }

        [Fact]
        public void ClosingTheProjectLeavesTheEditorsWithoutItAndReportsTheClose()
        {
            using (var sample = new SampleProject())
            {
                var shell = Shell(sample.Open());
                var handed = new List<ProjectFile>();
                var closes = 0;
                events.GetEvent<UniProjectEvent>().Subscribe(handed.Add);
                events.GetEvent<CloseEvent>().Subscribe(() => closes++);

                Assert.True(shell.CloseProjectCommand.CanExecute());
                shell.CloseProjectCommand.Execute();

                // Closing hands the editors a single null project.
                Assert.Equal(new ProjectFile[] { null }, handed);
                Assert.Equal(1, closes);
                Assert.Null(shell.Project);
                Assert.False(shell.SaveAllCommand.CanExecute());
                Assert.Null(shell.EditorSwitcher.Project);
            }
        }
    }
}
