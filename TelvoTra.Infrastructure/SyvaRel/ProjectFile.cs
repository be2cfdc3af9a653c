/*
 * Loads, saves and exports a project along with the form, table and method files, resources,
 * global variables and business file it lists. LoadWholeProject first loads the project's own XML,
 * then loads each child file against the project's full path. Only after every file is in does it
 * link each child to the project and mark the whole tree unchanged. SaveWholeProject writes every
 * child, then the project file if anything changed, then the business file, and ends with
 * SyncProject, which writes the .uap export beside the project file. OldXml keeps the business
 * file text from the last load or save, and IsBusinessFileDirty compares against it.
 */
namespace SyvaRel
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using TelvoTra.Infrastructure;
    using TelvoTra.Infrastructure.Notifications;

    public class ProjectFile : FileSavedObject<ProjectInfo>
    {
        /// <summary>
        /// Text of the business file's document as of the last load or save, or null when that
        /// document was null.
        /// </summary>
        private string OldXml;

        /// <summary>
        /// プロジェクトファイルのディレクトリを返す。
        /// </summary>
        public string GetProjectRoot()
        {
            // LoadWholeProject replaces Path with its full form, so after loading this is an
            // absolute directory.
            return System.IO.Path.GetDirectoryName(this.Path);
        }

        /// <summary>
        /// プロジェクトファイル ( UAF ) 全体を読み込む。
        /// </summary>
        public void LoadWholeProject()
        {
            try
            {
                // The finally block resets the cursor even when a file fails to load.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                var savedRollbacker = new UndoRedoManager();
                // The using block closes the region from this local manager when loading ends,
                // whether or not it throws.
                using (savedRollbacker.CreateDiscardChangesRegion())
                {
                    // The full path must be set before any child loads, because each child takes
                    // this.Path as its BasePath, and SyncProject later builds the .uap path from
                    // it as well.
                    this.BasePath = this.FileOperationService.GetFullPath(this.Path);
                    this.Path = this.BasePath;

                    // The project XML is loaded first because it fills this.Value, whose file
                    // lists are walked below.
                    this.LoadXml();
                    foreach (var fileInfo in this.Value.FormFiles)
                    {
                        fileInfo.FileOperationService = this.FileOperationService;
                        fileInfo.BasePath = this.Path;
                        fileInfo.LoadXml();
                    }
                    foreach (FileSavedObject<TableInfo> fileInfo in this.Value.TableFiles)
                    {
                        fileInfo.FileOperationService = this.FileOperationService;
                        fileInfo.BasePath = this.Path;
                        fileInfo.LoadXml();
                    }
                    foreach (MethodFile fileInfo in this.Value.MethodFiles)
                    {
                        fileInfo.FileOperationService = this.FileOperationService;
                        fileInfo.BasePath = this.Path;
                        fileInfo.LoadXml();
                    }
                    // Resources only receive a base path here; nothing is loaded for them.
                    foreach (ResourceInfo resInfo in this.Value.ResourceList)
                    {
                        resInfo.BasePath = this.Path;
                    }

                    this.Value.BusinessFile.FileOperationService = this.FileOperationService;
                    this.Value.BusinessFile.BasePath = this.Path;
                    this.Value.BusinessFile.LoadXml();

                    // Parent links are set only after the new rollbacker exists, because each
                    // child's SetupParent copies the project's Rollbacker into itself.
                    this.Value.SetNewRollbacker();
                    foreach (var fileInfo in this.Value.FormFiles)
                    {
                        fileInfo.Value.SetupParent(this.Value);
                    }
                    foreach (FileSavedObject<TableInfo> fileInfo in this.Value.TableFiles)
                    {
                        fileInfo.Value.SetupParents(this.Value);
                    }
                    foreach (MethodFile fileInfo in this.Value.MethodFiles)
                    {
                        fileInfo.Value.SetupParent(this.Value);
                    }
                    foreach (ResourceInfo resInfo in this.Value.ResourceList)
                    {
                        resInfo.SetupParent(this.Value);
                    }
                    foreach (GlobalVariableInfo varInfo in this.Value.GlobalVariableList)
                    {
                        varInfo.SetupParent(this.Value);
                    }
                    this.Value.FinishInitialization();
                    // Marking saved after FinishInitialization makes the freshly loaded state the
                    // unchanged baseline.
                    this.Value.MarkSaved();

                    // A business file with no document stores null here, and IsBusinessFileDirty
                    // then compares null with null.
                    this.OldXml = this.Value.BusinessFile.XMLDocument?.ToString();
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// A null Value, business file or document gives null here, so in those cases the result is
        /// dirty only if OldXml was not null.
        /// </summary>
        public bool IsBusinessFileDirty => this.OldXml != this.Value?.BusinessFile?.XMLDocument?.ToString();

        /// <summary>
        /// Writes the business file and makes the text written what IsBusinessFileDirty compares against.
        /// </summary>
        public void SaveBusinessFile()
        {
            this.Value.BusinessFile.SaveXml();
            this.OldXml = this.Value.BusinessFile.XMLDocument.ToString();
        }

        /// <summary>
        /// プロジェクトファイル ( UAF ) 全体を保存する。
        /// </summary>
        public void SaveWholeProject()
        {
            foreach (var formInfo in this.Value.FormFiles)
            {
                formInfo.SaveXml();
            }

            foreach (var tableInfo in this.Value.TableFiles)
            {
                tableInfo.SaveXml();
            }

            foreach (var methodInfo in this.Value.MethodFiles)
            {
                methodInfo.SaveXml();
            }

            // Children are saved whether or not the project itself changed, while the project file
            // is written only when it or anything it holds changed.
            if (this.Value.CheckDirty())
            {
                this.SaveXml();
            }

            // BusinessFileを保存する
            // A business file that could not be loaded has no document; none is written.
            if (this.Value.BusinessFile.BasePath != "" && this.Value.BusinessFile.XMLDocument?.Elements().Count() > 0)
            {
                this.SaveBusinessFile();
            }

            // MarkSaved runs only after every write, and SyncProject then builds the .uap from
            // that saved state.
            this.Value.MarkSaved();
            this.SyncProject();
        }

        /// <summary>
        /// プロジェクトファイル ( UAF ) をもとに uap ファイルを作成する。
        /// </summary>
        public void SyncProject(bool unionResource = false)
        {
            WindowsRosetta.SetRootDirectory(this.Path);
            // The .uap path is the project path with its extension swapped, e.g. proj\app.uaf
            // gives proj\app.uap. FileMode.Create overwrites any existing export.
            using (FileStream stream = new FileStream(System.IO.Path.ChangeExtension(this.Path, ".uap"), FileMode.Create, FileAccess.Write))
            {
                this.Value.ExportUap(stream, unionResource);
            }
            // This is called only after the using block has closed the .uap stream.
            WindowsRosetta.CreateSystemTable();
        }
    }
}
