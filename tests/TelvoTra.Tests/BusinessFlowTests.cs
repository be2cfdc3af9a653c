using System.IO;
using System.Linq;
using System.Xml.Linq;
using Prism.Events;
using Prism.Regions;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Helpers;
using TelvoTra.Modules.Business.Models;
using TelvoTra.Modules.Business.ViewModels;
using Unity;
using Xunit;

namespace TelvoTra.Tests
{
    public class BusinessFlowTests
    {
        /// <summary>
        /// Shared by the editor and the test, so a project published here reaches the editor that
        /// Editor() builds.
        /// </summary>
        private readonly EventAggregator events = new EventAggregator();

        /// <summary>
        /// Each editor gets a fresh region manager and container; xUnit makes a new test instance
        /// per test, so the events are shared within one test only.
        /// </summary>
        private BusinessViewModel Editor() => new BusinessViewModel(new RegionManager(), new UnityContainer(), events);

        [Fact]
        public void TheEditorShowsTheFlowOfTheProjectThatIsOpened()
        {
            using (var sample = new SampleProject())
            {
                var editor = Editor();
                var project = sample.Open();

                // The editor learns of the opened project only through this event; nothing is
                // handed to it directly.
                events.GetEvent<UniProjectEvent>().Publish(project);

                var root = editor.TreeViewSource.Single();
                Assert.Equal("Flow1", root.Element("Element").Attribute("Name").Value);
                Assert.Empty(editor.Forms);
            }
        }

        [Fact]
        public void SavingWritesTheFlowFileLeavesTheProjectFileAloneAndClearsTheCloseCheck()
        {
            using (var sample = new SampleProject())
            {
                var editor = Editor();
                var project = sample.Open();
                events.GetEvent<UniProjectEvent>().Publish(project);
                // Read before saving, so the test can show that saving leaves the project file's
                // text unchanged.
                var projectFile = File.ReadAllText(sample.ProjectPath);
                editor.TreeViewSource.Single().Add(new XElement("Element", new XAttribute("SEQ", "2"), new XAttribute("Level", "1"), new XAttribute("Name", "Flow2")));

                editor.SaveCommand.Execute();

                Assert.False(project.IsBusinessFileDirty);
                Assert.Equal(projectFile, File.ReadAllText(sample.ProjectPath));
                var saved = XDocument.Load(Path.Combine(sample.Folder, "Demo.ufb"));
                Assert.Equal(new[] { "Flow1", "Flow2" }, saved.Root.Elements("Element").Select(e => e.Attribute("Name").Value));
            }
        }

        [Fact]
        public void WhatIsTypedOnACardIsSavedInItsNodeButABlankNameIsNot()
        {
            using (var sample = new SampleProject())
            {
                var editor = Editor();
                events.GetEvent<UniProjectEvent>().Publish(sample.Open());
                var node = editor.TreeViewSource.Single().Element("Element");

                editor.WriteCard(node, new BusinessModel { Name = "受付", Info1 = "窓口", Info2 = "", Info3 = "電話" });
                // The blank name is ignored, but the other fields of the same write still land:
                // Info2 becomes 来店 while Name stays 受付.
                editor.WriteCard(node, new BusinessModel { Name = " ", Info1 = "窓口", Info2 = "来店", Info3 = "電話" });
                editor.SaveCommand.Execute();

                var saved = XDocument.Load(Path.Combine(sample.Folder, "Demo.ufb")).Root.Element("Element");
                Assert.Equal(new[] { "受付", "窓口", "来店", "電話" }, new[] { "Name", "Info1", "Info2", "Info3" }.Select(a => saved.Attribute(a).Value));
            }
        }

        [Fact]
        public void RemovingANodeRenumbersTheNodesLeftBesideIt()
        {
            var root = XElement.Parse("<ProjectRoot Name=\"P\"><Element SEQ=\"1\" Name=\"A\"/><Element SEQ=\"2\" Name=\"B\"><Element SEQ=\"1\" Name=\"B1\"/></Element><Element SEQ=\"3\" Name=\"C\"/></ProjectRoot>");

            // Removing A shifts its siblings down, so B goes from SEQ 2 to 1 and C from 3 to 2. B1
            // inside B keeps SEQ 1.
            Editor().RemoveNode(root.Elements().First());

            Assert.Equal(new[] { "B:1", "C:2" }, root.Elements().Select(e => e.Attribute("Name").Value + ":" + e.Attribute("SEQ").Value));
            Assert.Equal("1", root.Elements().First().Element("Element").Attribute("SEQ").Value);
        }

        [Fact]
        public void ANodesPathNamesItsAncestorsBelowTheRoot()
        {
            var root = XElement.Parse("<ProjectRoot Name=\"P\"><Element Name=\"受付\"><Element Name=\"確認\"/></Element></ProjectRoot>");

            // The root's own name P is left out; the names below it are joined with " > ".
            Assert.Equal("受付 > 確認", GetPathToNode.GetPathToNodeWithoutRoot(root.Element("Element").Element("Element")));
            // The root has nothing above it below the root, so its path is empty.
            Assert.Equal("", GetPathToNode.GetPathToNodeWithoutRoot(root));
        }
    }
}
