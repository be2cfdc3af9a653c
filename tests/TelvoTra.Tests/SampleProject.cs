using System;
using System.IO;
using System.Xml.Linq;
using SyvaRel;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Infrastructure.Services;

namespace TelvoTra.Tests
{
    /// <summary>
    /// A project on disk in a new temporary folder, written by the model's own SaveXml calls: one
    /// table, one method, one global variable and the business flow.
    /// </summary>
    internal sealed class SampleProject : IDisposable
    {
        public string Folder { get; }

        public string ProjectPath { get; }

        public SampleProject()
        {
            // Each instance gets its own folder, so tests running side by side never share files.
            // Dispose removes it.
            Folder = Path.Combine(Path.GetTempPath(), "telvotra-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            ProjectPath = Path.Combine(Folder, "Demo.ufp");
            var files = new FileOperationService();

            var table = new TableInfo { Name = "顧客", PhysicalName = "CUSTOMER" };
            table.InitData.TableName = "CUSTOMER";
            table.FieldList.Add(new TableInfo.FieldInfo { Name = "名前", PhysicalName = "NAME", ColumnType = 'C', Length = 20 });
            // Path is relative to BasePath, so every file sits beside Demo.ufp in Folder.
            var tableFile = new FileSavedObject<TableInfo> { Path = "CUSTOMER.uft", BasePath = ProjectPath, FileOperationService = files, Value = table };
            tableFile.SaveXml();

            var methodFile = new MethodFile { Path = "Method1.ufm", BasePath = ProjectPath, FileOperationService = files, Value = new MethodInfo { Name = "Method1" } };
            methodFile.SaveXml();

            var project = new ProjectInfo { ProjectName = "Demo" };
            project.TableFiles.Add(tableFile);
            project.MethodFiles.Add(methodFile);
            project.GlobalVariableList.Add(new GlobalVariableInfo { VariableName = "Count", InitialValue = "1" });
            project.BusinessFile = new ProjectInfo.BusinessFileInfo
            {
                Path = "Demo.ufb",
                BasePath = ProjectPath,
                FileOperationService = files,
                Value = new XDocument(new XElement("ProjectRoot", new XAttribute("Name", "Demo"),
                    new XElement("Element", new XAttribute("SEQ", "1"), new XAttribute("Level", "1"), new XAttribute("Name", "Flow1")))),
            };
            project.BusinessFile.SaveXml();

            // The .ufp is written last and lists the table, method and flow files written above.
            new ProjectFile { Path = ProjectPath, BasePath = ProjectPath, FileOperationService = files, Value = project }.SaveXml();
        }

        /// <summary>Opens the project as the start page does.</summary>
        public ProjectFile Open()
        {
            // Each call makes a new ProjectFile. A second Open therefore reads what is on disk,
            // not the instance a test changed.
            var project = new ProjectFile { Path = ProjectPath, FileOperationService = new FileOperationService() };
            project.LoadWholeProject();
            return project;
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes what the tests write later, such as the
            // .uap.
            Directory.Delete(Folder, true);
        }
    }
}
