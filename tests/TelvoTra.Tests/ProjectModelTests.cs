using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SyvaRel;
using TelvoTra.Infrastructure.Notifications;
using Xunit;

namespace TelvoTra.Tests
{
    public class ProjectModelTests
    {
        static ProjectModelTests()
        {
            // The engine bridge encodes paths as Shift_JIS, which .NET on Linux offers only through
            // the code pages provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        [Fact]
        public void OpeningAProjectLoadsEveryFileItListsAndStartsUnchanged()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open();

                Assert.Equal("Demo", project.Value.ProjectName);
                Assert.Equal("NAME", project.Value.TableFiles.Single().Value.FieldList.Single().PhysicalName);
                Assert.Equal("Method1", project.Value.MethodFiles.Single().Value.Name);
                Assert.Equal("Count", project.Value.GlobalVariableList.Single().VariableName);
                Assert.Equal("Flow1", project.Value.BusinessFile.XMLDocument.Root.Element("Element").Attribute("Name").Value);
                Assert.Same(project.Value, project.Value.TableFiles.Single().Value.ParentProject);
                Assert.False(project.Value.CheckDirty());
                Assert.False(project.IsBusinessFileDirty);
            }
        }

        [Fact]
        public void SavingWritesEveryFileThenTheExportStopsWithoutALicence()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open();
                // A change inside the project, not of the project itself, is still written to the .ufp.
                project.Value.GlobalVariableList.Single().InitialValue = "5";
                // A name outside ASCII checks that the written table keeps it on reload.
                project.Value.TableFiles.Single().Value.Name = "得意先";
                project.Value.BusinessFile.XMLDocument.Root.Element("Element").SetAttributeValue("Name", "Flow2");

                // The .uap export reads the registered licence from the Windows registry, which
                // .NET on Linux does not have.
                Assert.ThrowsAny<Exception>(() => project.SaveWholeProject());

                // The files were written before the export threw, so the project counts as
                // unchanged even though SaveWholeProject failed.
                Assert.False(project.Value.CheckDirty());
                var reopened = sample.Open();
                Assert.Equal("5", reopened.Value.GlobalVariableList.Single().InitialValue);
                Assert.Equal("得意先", reopened.Value.TableFiles.Single().Value.Name);
                Assert.Equal("Flow2", XDocument.Load(Path.Combine(sample.Folder, "Demo.ufb")).Root.Element("Element").Attribute("Name").Value);
                // The .uap file exists even though its export threw.
                Assert.True(File.Exists(Path.Combine(sample.Folder, "Demo.uap")));
            }
        }

        [Fact]
        public void AProjectWhoseFlowFileIsMissingStillSavesTheRest()
        {
            using (var sample = new SampleProject())
            {
                File.Delete(Path.Combine(sample.Folder, "Demo.ufb"));
                var project = sample.Open();
                project.Value.ProjectName = "Renamed";

                // The save goes on to the .uap export, which stops without a licence as above.
                Assert.ThrowsAny<Exception>(() => project.SaveWholeProject());

                Assert.False(project.Value.CheckDirty());
                Assert.True(File.Exists(Path.Combine(sample.Folder, "Demo.uap")));
                // A flow file that was never loaded is not created again by the save.
                Assert.False(File.Exists(Path.Combine(sample.Folder, "Demo.ufb")));
            }
        }

        [Fact]
        public void AMethodWritesTheNumbersItsStepsHoldTheSameOnEveryMachine()
        {
            // CurrentCulture belongs to the thread and outlives the test, so it is kept here and
            // restored in the finally block.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German writes 4,5 and groups thousands with a dot.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                using (var sample = new SampleProject())
                {
                    var method = sample.Open().Value.MethodFiles.Single().Value;
                    method.LogicList.Add(new MethodInfo.LogicInfo
                    {
                        ComponentId = MethodInfo.COMPONENT_ID.COMPID_ORGN_SCRIPT,
                        ParamList =
                        {
                            new MethodInfo.ParamInfo { ParamType = MethodInfo.PARAM_TYPE.VALUE, TargetId1 = MethodInfo.PARAM_VALUE_TYPE_VALUE, Text = "42" },
                            new MethodInfo.ParamInfo { ParamType = MethodInfo.PARAM_TYPE.NUMBER, TargetId1 = MethodInfo.PARAM_VALUE_TYPE_VALUE, Text = "4.5" },
                        },
                    });
                    var written = new MemoryStream();
                    method.BinarySerialize(written);

                    // The expected bytes are written straight from a long and a double. Under
                    // de-DE, a culture-bound parse reads "4.5" as 45 and "42" could pick up
                    // grouping, so either search would then fail.
                    var integer = new MemoryStream();
                    integer.WriteProperty(UNIJID.PARAM_VALUE, 42L);
                    var number = new MemoryStream();
                    number.WriteProperty(UNIJID.PARAM_VALUE, 4.5);
                    // Hex text lets Contains look for each property's byte run anywhere in the
                    // method's stream.
                    var text = Convert.ToHexString(written.ToArray());
                    Assert.Contains(Convert.ToHexString(integer.ToArray()), text);
                    Assert.Contains(Convert.ToHexString(number.ToArray()), text);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UndoAndRedoReplayChangesThroughTheProjectsManager()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open().Value;
                var rollbacker = project.Rollbacker;

                project.ProjectName = "Renamed";
                project.GlobalVariableList.Add(new GlobalVariableInfo { VariableName = "Total" });
                // Undo runs newest first: this one removes "Total", the next restores the name.
                rollbacker.Undo();
                Assert.Single(project.GlobalVariableList);
                rollbacker.Undo();
                Assert.Equal("Demo", project.ProjectName);
                Assert.False(rollbacker.CanUndo);

                rollbacker.Redo();
                rollbacker.Redo();
                Assert.Equal("Renamed", project.ProjectName);
                Assert.Equal(2, project.GlobalVariableList.Count);
                Assert.False(rollbacker.CanRedo);

                // A replaced or moved item comes back where it was, and goes again on redo.
                var count = project.GlobalVariableList[0];
                var total = project.GlobalVariableList[1];
                project.GlobalVariableList[0] = new GlobalVariableInfo { VariableName = "Sum" };
                project.GlobalVariableList.Move(1, 0);
                rollbacker.Undo();
                rollbacker.Undo();
                // The same instances come back, not equal copies.
                Assert.Equal(new[] { count, total }, project.GlobalVariableList);
                rollbacker.Redo();
                rollbacker.Redo();
                // "Sum" replaced "Count" at index 0, then moving 1 to 0 put "Total" in front.
                Assert.Equal(new[] { "Total", "Sum" }, project.GlobalVariableList.Select(v => v.VariableName));
            }
        }

        [Fact]
        public void AChildsChangeMakesTheProjectDirty()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open().Value;

                project.TableFiles.Single().Value.FieldList.Single().Length = 40;

                Assert.True(project.CheckDirty());
                // IsDirty covers only the project's own values. CheckDirty also looks into the
                // files it holds.
                Assert.False(project.IsDirty);
            }
        }

        [Fact]
        public void AGroupOfCommandsUndoesInOneStepAndAnEmptyGroupLeavesNoStep()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open().Value;
                var rollbacker = project.Rollbacker;

                using (rollbacker.CreateCommandGroup())
                {
                }
                // An empty group adds no undo step.
                Assert.False(rollbacker.CanUndo);

                using (rollbacker.CreateCommandGroup())
                {
                    project.ProjectName = "A";
                    project.MajorVersion = 2;
                }
                rollbacker.Undo();
                Assert.Equal("Demo", project.ProjectName);
                // The sample never sets a version, so undo returns it to 0.
                Assert.Equal(0, project.MajorVersion);
                Assert.False(rollbacker.CanUndo);

                // An empty group inside others leaves the changes around it in their one step.
                using (rollbacker.CreateCommandGroup())
                {
                    project.ProjectName = "A";
                    using (rollbacker.CreateCommandGroup())
                    {
                        project.MajorVersion = 2;
                        using (rollbacker.CreateCommandGroup())
                        {
                        }
                    }
                    project.MinorVersion = 3;
                }
                // One Undo reverts all three changes, across both non-empty levels.
                rollbacker.Undo();
                Assert.Equal("Demo", project.ProjectName);
                Assert.Equal(0, project.MajorVersion);
                Assert.Equal(0, project.MinorVersion);
                Assert.False(rollbacker.CanUndo);
            }
        }

        [Fact]
        public void NewFormNamesCountUpFromTheFreeNumber()
        {
            var project = new ProjectInfo();
            project.FormFiles.Add(new FormFile { Value = new FormInfo { Name = "FormDesigner1" } });
            project.FormFiles.Add(new FormFile { Value = new FormInfo { Name = "Form2" } });

            // The digits of a given name are dropped and a number added. "Top12" gives "Top2", and
            // "Form2", already taken, gives "Form3".
            Assert.Equal("FormDesigner2", project.GenerateNewFormName());
            Assert.Equal("Form3", project.GenerateNewFormName("Form2"));
            Assert.Equal("Top2", project.GenerateNewFormName("Top12"));
        }

        [Fact]
        public void UniIdsAreFoundInEveryPartOfTheProjectButZeroNeverIs()
        {
            using (var sample = new SampleProject())
            {
                var project = sample.Open().Value;

                Assert.True(project.UniIdExists(project.TableFiles.Single().Value.FieldList.Single().UniId));
                Assert.True(project.UniIdExists(project.GlobalVariableList.Single().UniId));
                Assert.True(project.UniIdExists(project.MethodFiles.Single().Value.UniId));
                // Zero is never found, whatever the project holds.
                Assert.False(project.UniIdExists(0));
                // A freshly generated id is not held by anything in the project.
                Assert.False(project.UniIdExists(Util.GenerateUniId()));
            }
        }
    }
}
