using System.IO;
using System.Linq;
using Prism.Events;
using Prism.Regions;
using SyvaRel;
using TelvoTra.Infrastructure;
using TelvoTra.Modules.Designer.ViewModels;
using Unity;
using Xunit;

namespace TelvoTra.Tests
{
    /// <summary>
    /// The form designer's jobs run through FormModel, whose every path draws into WPF bitmaps and
    /// so cannot run here; what runs is the resource list, which the designer view model hands the
    /// open project to, and the form's own layouts (their WPF colours come from the test shim).
    /// </summary>
    public class DesignerTests
    {
        [Fact]
        public void AnImportedFileBecomesAResourceOfTheOpenProjectAndUndoTakesItBack()
        {
            using (var sample = new SampleProject())
            {
                var events = new EventAggregator();
                var regions = new RegionManager();
                // Built before the project is published, because this view model is what hands the
                // open project to the resource list. The instance itself is not kept.
                new DesignerViewModel(regions, events, new UnityContainer());
                var project = sample.Open();
                events.GetEvent<UniProjectEvent>().Publish(project);
                var resources = new ResourceViewModel(regions, events);

                var manual = Path.Combine(sample.Folder, "manual.pdf");
                // Any content will do; the test checks only that it is copied unchanged to the
                // resource's own path.
                File.WriteAllText(manual, "%PDF-1.4");
                var resource = resources.Import(manual);

                // The keyword is the file name without its extension, and the extension keeps its
                // dot.
                Assert.Equal("manual", resource.KeyWord);
                Assert.Equal(".pdf", resource.Extension);
                Assert.Same(resource, project.Value.ResourceList.Single());
                Assert.Equal("%PDF-1.4", File.ReadAllText(resource.FullPath));

                // A missing file gives null and adds nothing to the list.
                Assert.Null(resources.Import(Path.Combine(sample.Folder, "missing.pdf")));
                Assert.Single(project.Value.ResourceList);

                // The import was recorded as an undo step, so one Undo empties the list again.
                project.Value.Rollbacker.Undo();
                Assert.Empty(project.Value.ResourceList);
            }
        }

        [Fact]
        public void ALayoutAddedToAFormRecordsWhatIsAddedToItSoUndoLeavesNoOrphan()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open();
                var form = new FormInfo();
                form.LayoutList.Add(new FormInfo.FormLayout());
                form.ActiveLayout = form.LayoutList[0];
                // The form joins the open project before the changes below, so that project's
                // Rollbacker records them.
                form.SetupParent(project.Value);
                form.FinishInitialization();
                var rollbacker = project.Value.Rollbacker;

                FormInfo.FormLayout added;
                // Two command groups make two undo steps: the first Undo removes only the control
                // layout, and the second removes the form layout.
                using (rollbacker.CreateCommandGroup())
                {
                    added = form.CreateFormLayout();
                }
                // A pasted or new control puts its layout into every form layout.
                using (rollbacker.CreateCommandGroup())
                {
                    added.ControlLayoutList.Add(new FormInfo.ControlLayout());
                }

                rollbacker.Undo();
                Assert.Empty(added.ControlLayoutList);
                rollbacker.Undo();
                Assert.Single(form.LayoutList);
            }
        }

        [Fact]
        public void ADuplicatedFormHasItsOwnControlsInTheSameOrderUnderNewIdsAndNames()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open();
                var form = new FormInfo();
                form.LayoutList.Add(new FormInfo.FormLayout());
                form.LayoutList.Add(new FormInfo.FormLayout());
                form.ActiveLayout = form.LayoutList[0];
                // Two buttons share a left edge with a label between them.
                foreach (var (name, left) in new[] { ("Button1", 10), ("Label1", 20), ("Button2", 10) })
                {
                    var control = new FormInfo.UniControl { Name = name };
                    form.ControlList.Add(control);
                    foreach (var layout in form.LayoutList)
                    {
                        layout.ControlLayoutList.Add(new FormInfo.ControlLayout { ModelId = control.UniId, Left = left });
                    }
                }
                form.SetupParent(project.Value);
                form.FinishInitialization();

                // Copies are numbered after the highest name of each kind: Button1 and Button2
                // give Button3 and Button4, and Label1 gives Label2, in the original order.
                var copy = form.Clone();

                Assert.Equal(new[] { "Button3", "Label2", "Button4" }, copy.ControlList.Select(c => c.Name));
                Assert.Equal(new[] { "Button1", "Label1", "Button2" }, form.ControlList.Select(c => c.Name));
                Assert.DoesNotContain(copy.ControlList, c => form.UniIdExists(c.UniId));
                foreach (var layout in copy.LayoutList)
                {
                    // Every layout of the copy lists the copy's controls in the same order, under
                    // new layout ids, and each entry points back to its own layout.
                    Assert.Equal(copy.ControlList.Select(c => c.UniId), layout.ControlLayoutList.Select(l => l.ModelId));
                    Assert.DoesNotContain(layout.ControlLayoutList, l => form.UniIdExists(l.LayoutId) || l.ParentLayout != layout);
                }
            }
        }
    }
}
