using System;
using System.Linq;
using System.Xml.Linq;
using Prism.Events;
using TelvoTra.Modules.Transition.ViewModels;
using Xunit;

namespace TelvoTra.Tests
{
    public class TransitionTests
    {
        /// <summary>
        /// The canvas of the editor, loaded as the editor loads each project it is handed
        /// (TransitionViewModel itself holds the toolbox's WPF type, so it is not made here).
        /// </summary>
        private static TransitionControlViewModel Open(SampleProject sample, params XElement[] more)
        {
            var canvas = new TransitionControlViewModel(new EventAggregator());
            var project = sample.Open();
            // The extra elements join Flow1 in the loaded flow before the canvas reads it.
            project.Value.BusinessFile.Value.Root.Add(more);
            canvas.Load(project);
            return canvas;
        }

        [Fact]
        public void EveryFlowElementBecomesAnItemAndOneWithoutGuidOrPlaceGetsThemBeforeItsName()
        {
            using (var sample = new SampleProject())
            {
                var guid = Guid.NewGuid();
                var canvas = Open(sample,
                    new XElement("Element", new XAttribute("Top", "40"), new XAttribute("Left", "300"), new XAttribute("Guid", guid), new XAttribute("Name", "Placed")),
                    new XElement("Element", new XAttribute("Top", ""), new XAttribute("Left", ""), new XAttribute("Guid", ""), new XAttribute("Name", "New")));

                Assert.Equal(new[] { "Flow1", "Placed", "New" }, canvas.Items.Cast<SettingsTransitionItemViewModel>().Select(i => i.Name));
                Assert.Equal((300.0, 40.0, guid), (canvas.Items[1].Left, canvas.Items[1].Top, canvas.Items[1].Guid));
                // Unplaced items get Top 20. Flow1 gets Left 20 and "New" gets Left 380, next to
                // "Placed" at 300.
                Assert.Equal((20.0, 20.0), (canvas.Items[0].Left, canvas.Items[0].Top));
                Assert.Equal((380.0, 20.0), (canvas.Items[2].Left, canvas.Items[2].Top));

                var elements = canvas.XDoc.Descendants("Element").ToList();
                // Attributes added on load go before Name, so Name stays last on every element.
                Assert.All(elements, e => Assert.Equal("Name", e.LastAttribute.Name.LocalName));
                // Elements follow item order, and each carries its item's Guid, including new
                // ones.
                Assert.Equal(canvas.Items.Select(i => i.Guid), elements.Select(e => Guid.Parse(e.Attribute("Guid").Value)));
                Assert.Equal("20", elements[0].Attribute("Left").Value);
            }
        }

        [Fact]
        public void AClickSelectsOneItemControlAddsAndAClickOnTheSelectionKeepsItForTheDrag()
        {
            using (var sample = new SampleProject())
            {
                var canvas = Open(sample, new XElement("Element", new XAttribute("Name", "Second")));
                var (first, second) = (canvas.Items[0], canvas.Items[1]);

                canvas.Select(first, false);
                canvas.Select(second, true);
                Assert.Equal(new[] { first, second }, canvas.SelectedItems);
                // Every item holds the canvas's own selection list, not a copy.
                Assert.Same(canvas.SelectedItems, first.SelectedItems);

                // A plain click on an item already selected keeps the whole selection, so a drag
                // moves all of it.
                canvas.Select(first, false);
                Assert.Equal(2, canvas.SelectedItems.Count);

                // Control with a click on a selected item removes it from the selection.
                canvas.Select(second, true);
                Assert.Equal(new[] { first }, canvas.SelectedItems);

                // Null clears the selection, and the items drop IsSelected.
                canvas.Select(null, false);
                Assert.Empty(canvas.SelectedItems);
                Assert.False(first.IsSelected);
            }
        }
    }
}
