/*
 * Holds a project's settings and its form, table, method, resource and global-variable collections
 * as one model that is loaded and saved as XML and tracks changes through its base class. After
 * XML loading, FinishInitialization must run so the collections are observed, each child finishes
 * its own setup and the result becomes the saved baseline; MarkSaved and CheckDirty then walk the
 * same collections. ExportUap builds the packaged app: a 64-byte header plus the binary records
 * from BinarySerialize and each child, encrypted together, optionally followed by raw resource
 * file records. The nested BusinessFileInfo loads and saves a separate XML document whose location
 * is derived from BasePath.
 */
using Microsoft.WindowsAPICodePack.Shell;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using TelvoTra;
using TelvoTra.Infrastructure.Manager;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{

    /// <summary>
    /// XmlSerializer writes this class as a Project root element: members marked XmlAttribute
    /// become attributes of it, and each collection marked XmlElement with a name appears as
    /// repeated child elements of that name with no wrapping element.
    /// </summary>
    [XmlRoot("Project")]
    public class ProjectInfo : RollbackableModel
    {
        public static string TypeName => "Dorrafen Project";

        public static string TypeCode => "DorrafenProject";

        public static string TypeExtension => ".ufp";

        // ----
        // Project info
        // ----

        private string _ProjectName;
        [XmlAttribute]
        public string ProjectName
        {
            get => _ProjectName;
            // Each scalar setter hands the base SetProperty a setter delegate, the current value
            // and the new value instead of assigning the field directly, so every change passes
            // through the base class's change handling.
            set => SetProperty(_ => _ProjectName = _, _ProjectName, value);
        }

        private int _MajorVersion;
        [XmlAttribute]
        public int MajorVersion
        {
            get => _MajorVersion;
            set => SetProperty(_ => _MajorVersion = _, _MajorVersion, value);
        }

        private int _MinorVersion;
        [XmlAttribute]
        public int MinorVersion
        {
            get => _MinorVersion;
            set => SetProperty(_ => _MinorVersion = _, _MinorVersion, value);
        }

        private int _BuildVersion;
        [XmlAttribute]
        public int BuildVersion
        {
            get => _BuildVersion;
            set => SetProperty(_ => _BuildVersion = _, _BuildVersion, value);
        }

        private int _RevisionVersion;
        [XmlAttribute]
        public int RevisionVersion
        {
            get => _RevisionVersion;
            set => SetProperty(_ => _RevisionVersion = _, _RevisionVersion, value);
        }

        private byte[] _ProjectIcon;
        /// <summary>
        /// Stored as a child element holding base64 text, since a byte array has no plain XML text
        /// form.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] ProjectIcon
        {
            get => _ProjectIcon;
            set => SetProperty(_ => _ProjectIcon = _, _ProjectIcon, value);
        }

        private bool _ShowTitleBar;
        [XmlAttribute]
        public bool ShowTitleBar
        {
            get => _ShowTitleBar;
            set => SetProperty(_ => _ShowTitleBar = _, _ShowTitleBar, value);
        }

        private bool _ShowStatusBar;
        [XmlAttribute]
        public bool ShowStatusBar
        {
            get => _ShowStatusBar;
            set => SetProperty(_ => _ShowStatusBar = _, _ShowStatusBar, value);
        }

        private bool _ShowNavigationBar;
        [XmlAttribute]
        public bool ShowNavigationBar
        {
            get => _ShowNavigationBar;
            set => SetProperty(_ => _ShowNavigationBar = _, _ShowNavigationBar, value);
        }

        private bool _ShowWindowsMenuBar;
        [XmlAttribute]
        public bool ShowWindowsMenuBar
        {
            get => _ShowWindowsMenuBar;
            set => SetProperty(_ => _ShowWindowsMenuBar = _, _ShowWindowsMenuBar, value);
        }

        private UNI_ORIENTATION _Orientation;
        [XmlAttribute]
        public UNI_ORIENTATION Orientation
        {
            get => _Orientation; 
            set => SetProperty(_ => _Orientation = _, _Orientation, value);
        }

        private UNI_FIT _Fit;
        [XmlAttribute]
        public UNI_FIT Fit
        {
            get => _Fit;
            set => SetProperty(_ => _Fit = _, _Fit, value);
        }

        private bool _OutputDebugLog;
        [XmlAttribute]
        public bool OutputDebugLog
        {
            get => _OutputDebugLog;
            set => SetProperty(_ => _OutputDebugLog = _, _OutputDebugLog, value);
        }

        private bool _SqliteInMemory;
        [XmlAttribute]
        public bool SqliteInMemory
        {
            get => _SqliteInMemory;
            set => SetProperty(_ => _SqliteInMemory = _, _SqliteInMemory, value);
        }

        private byte[] _SqliteKey;
        /// <summary>
        /// This raw key is what the XML file keeps; the export in BinarySerialize writes only the
        /// result of Util.EncodeSHA256 on it.
        /// </summary>
        [XmlAttribute]
        public byte[] SqliteKey
        {
            get => _SqliteKey;
            set => SetProperty(_ => _SqliteKey = _, _SqliteKey, value);
        }

        private bool _AcceptsTab;
        [XmlAttribute]
        public bool AcceptsTab
        {
            get => _AcceptsTab;
            set => SetProperty(_ => _AcceptsTab = _, _AcceptsTab, value);
        }

        private bool _DialogCancelTouchOutside;
        [XmlAttribute]
        public bool DialogCancelTouchOutside
        {
            get => _DialogCancelTouchOutside;
            set => SetProperty(_ => _DialogCancelTouchOutside = _, _DialogCancelTouchOutside, value);
        }

        private bool _DialogClearVisible;
        [XmlAttribute]
        public bool DialogClearVisible
        {
            get => _DialogClearVisible;
            set => SetProperty(_ => _DialogClearVisible = _, _DialogClearVisible, value);
        }

        private long _StartFormId;
        [XmlAttribute]
        public long StartFormId
        {
            get => _StartFormId;
            set => SetProperty(_ => _StartFormId = _, _StartFormId, value);
        }

        /// <summary>
        /// Not serialized; it is derived from StartFormId on each read, so the id is the only
        /// stored link to the start form.
        /// </summary>
        [XmlIgnore]
        public FileSavedObject<FormInfo> StartForm 
        {
            get 
            {
                if (FormFiles == null)
                {
                    return null;
                }
                else
                {
                    // FirstOrDefault gives null when no form carries this id, which is also what
                    // happens for the unset id 0 unless some form has UniId 0.
                    return FormFiles.FirstOrDefault(form => form.Value.UniId == StartFormId);
                }
            }
            set 
            {
                // A null form or a form with a null Value stores 0; the change goes through
                // StartFormId's setter, so it is tracked like any other property change.
                this.StartFormId = value?.Value?.UniId ?? 0;
            }
        }

        private long _OpenMethodId;
        [XmlAttribute]
        public long OpenMethodId
        {
            get => _OpenMethodId;
            set => SetProperty(_ => _OpenMethodId = _, _OpenMethodId, value);
        }

        [XmlIgnore]
        public FileSavedObject<MethodInfo> OpenMethod
        {
            get
            {
                if (MethodFiles == null)
                {
                    return null;
                }
                else
                {
                    return MethodFiles.FirstOrDefault(method => method.Value.UniId == OpenMethodId);
                }
            }
            set
            {
                this.OpenMethodId = value?.Value?.UniId ?? 0;
            }
        }

        private long _CloseMethodId;
        [XmlAttribute]
        public long CloseMethodId
        {
            get => _CloseMethodId;
            set => SetProperty(_ => _CloseMethodId = _, _CloseMethodId, value);
        }

        [XmlIgnore]
        public FileSavedObject<MethodInfo> CloseMethod
        {
            get
            {
                if (MethodFiles == null)
                {
                    return null;
                }
                else
                {
                    return MethodFiles.FirstOrDefault(method => method.Value.UniId == CloseMethodId);
                }
            }
            set
            {
                this.CloseMethodId = value?.Value?.UniId ?? 0;
            }
        }

        private ObservableCollection<FormFile> _FormFiles;
        [XmlElement("Form")]
        public ObservableCollection<FormFile> FormFiles
        {
            get => _FormFiles;
            // Collection properties use the ref overload of SetProperty rather than the delegate
            // overload the scalar properties use.
            set { this.SetProperty(ref _FormFiles, value); }
        }

        private ObservableCollection<FileSavedObject<TableInfo>> _TableFiles;
        [XmlElement("Table")]
        public ObservableCollection<FileSavedObject<TableInfo>> TableFiles
        {
            get => _TableFiles;
            set { this.SetProperty(ref _TableFiles, value); }
        }

        private ObservableCollection<MethodFile> _MethodFiles;
        [XmlElement("Method")]
        public ObservableCollection<MethodFile> MethodFiles
        {
            get => _MethodFiles;
            set { this.SetProperty(ref _MethodFiles, value); }
        }

        private ObservableCollection<ResourceInfo> _ResourceList;
        [XmlElement("ResourceInfo")]
        public ObservableCollection<ResourceInfo> ResourceList
        {
            get => _ResourceList;
            set { this.SetProperty(ref _ResourceList, value); }
        }

        private ObservableCollection<GlobalVariableInfo> _GlobalVariableList;
        [XmlElement("GlobalVariableInfo")] 
        public ObservableCollection<GlobalVariableInfo> GlobalVariableList
        {
            get => _GlobalVariableList;
            set { this.SetProperty(ref _GlobalVariableList, value); }
        }

        private BusinessFileInfo _BusinessFile;
        [XmlElement("Business")]
        public BusinessFileInfo BusinessFile
        {
            get => _BusinessFile;
            set => SetProperty(_ => _BusinessFile = _, _BusinessFile, value);
        }

        public ProjectInfo()
        {
            // The constructor runs Initialize so that a new project and one built by XmlSerializer
            // both start with non-null collections for the loader to fill.
            this.Initialize();
        }

        /// <summary>
        /// Resets the name, all four version numbers, the icon, orientation and fit, and replaces
        /// every collection and the business file with new empty instances; the show/hide flags,
        /// SQLite settings and method/form ids keep their current values.
        /// </summary>
        public void Initialize()
        {
            this.ProjectName = "";
            this.MajorVersion = 0;
            this.MinorVersion = 0;
            this.RevisionVersion = 0;
            this.BuildVersion = 0;
            this.ProjectIcon = null;
            this.Orientation = UNI_ORIENTATION.UNSPECIFIED;
            this.Fit = UNI_FIT.FILL;

            this.FormFiles = new ObservableCollection<FormFile>();
            this.TableFiles = new ObservableCollection<FileSavedObject<TableInfo>>();
            this.MethodFiles = new ObservableCollection<MethodFile>();
            this.ResourceList = new ObservableCollection<ResourceInfo>();
            this.GlobalVariableList = new ObservableCollection<GlobalVariableInfo>();
            this.BusinessFile = new BusinessFileInfo();
        }

        /// <summary>
        /// Marks this object saved in the base class and then each child collection, so CheckDirty
        /// reports false afterwards until something changes again.
        /// </summary>
        internal protected override void MarkSaved()
        {
            base.MarkSaved();

            // PROJECT
            this.FormFiles.MarkFileSaved();
            this.TableFiles.MarkFileSaved();
            this.MethodFiles.MarkFileSaved();
            this.ResourceList.MarkSaved();
            this.GlobalVariableList.MarkSaved();
        }

        public override bool CheckDirty()
        {
            // Short-circuits: the collections are only scanned when this object's own IsDirty is
            // false, in the same order MarkSaved visits them.
            return
                IsDirty ||
                // PROJECT
                this.FormFiles.CheckFileDirty() ||
                this.TableFiles.CheckFileDirty() ||
                this.MethodFiles.CheckFileDirty() ||
                this.ResourceList.CheckDirty() ||
                this.GlobalVariableList.CheckDirty();
        }

        /// <summary>
        /// Must run after the XML has been read: observers are attached to the five collections,
        /// each child finishes its own setup, and only then is everything marked saved.
        /// </summary>
        public override void FinishInitialization()
        {
            // PROJECT
            this.SubscribeObserver(this.FormFiles);
            this.SubscribeObserver(this.TableFiles);
            this.SubscribeObserver(this.MethodFiles);
            this.SubscribeObserver(this.ResourceList);
            this.SubscribeObserver(this.GlobalVariableList);

            foreach (var form in this.FormFiles)
            {
                form.Value.FinishInitialization();
            }
            foreach (var table in this.TableFiles)
            {
                table.Value.FinishInitialization();
            }
            foreach (var method in this.MethodFiles)
            {
                method.Value.FinishInitialization();
            }
            foreach (var res in this.ResourceList)
            {
                res.FinishInitialization();
            }
            foreach (var variable in this.GlobalVariableList)
            {
                variable.FinishInitialization();
            }

            // Done last so any changes made while finishing setup do not leave the freshly loaded
            // project reported as dirty.
            this.MarkSaved();
        }

        public void SetNewRollbacker()
        {
            // Replaces the Rollbacker with a fresh UndoRedoManager instance.
            this.Rollbacker = new UndoRedoManager();
        }

        /// <summary>
        /// UniID によるオブジェクトの取得
        /// </summary>
        /// <param name="uniId"></param>
        /// <returns></returns>
        public FileSavedObject<FormInfo> GetForm(long uniId)
        {
            // The null-conditional returns null when FormFiles is null instead of throwing; the
            // other Get methods follow the same rule for their collections.
            return this.FormFiles?.FindFileObject(uniId);
        }

        public FileSavedObject<MethodInfo> GetMethod(long uniId)
        {
            return this.MethodFiles?.FindFileObject(uniId);
        }


        public FileSavedObject<TableInfo> GetTable(long uniId)
        {
            return this.TableFiles?.FindFileObject(uniId);
        }


        public ResourceInfo GetResource(long uniId)
        {
            return this.ResourceList?.FindObject(uniId);
        }


        public GlobalVariableInfo GetVariable(long uniId)
        {
            return this.GlobalVariableList?.FindObject(uniId);
        }


        /// <summary>
        /// 指定したインスタンスのインデックスを返す
        /// </summary>
        internal int IndexOf(FormInfo obj)
        {
            // A null argument passes a null id on to FindFileIndex rather than throwing here.
            return this.FormFiles.FindFileIndex(obj?.UniId);
        }
        /// <summary>
        /// 指定したインスタンスのインデックスを返す
        /// </summary>
        internal int IndexOf(MethodInfo obj)
        {
            return this.MethodFiles.FindFileIndex(obj?.UniId);
        }
        /// <summary>
        /// 指定したインスタンスのインデックスを返す
        /// </summary>
        internal int IndexOf(TableInfo obj)
        {
            return this.TableFiles.FindFileIndex(obj?.UniId);
        }
        /// <summary>
        /// 指定したインスタンスのインデックスを返す
        /// </summary>
        internal int IndexOf(ResourceInfo obj)
        {
            return this.ResourceList.FindIndex(obj?.UniId);
        }
        /// <summary>
        /// 指定したインスタンスのインデックスを返す
        /// </summary>
        internal int IndexOf(GlobalVariableInfo obj)
        {
            return this.GlobalVariableList.FindIndex(obj?.UniId);
        }


        /// <summary>
        /// Serialize info to file
        /// </summary>
        /// <param name="stream"></param>
        public void BinarySerialize(Stream stream)
        {
            // The start form is resolved at export time without writing the choice back to
            // StartFormId, so the stored project setting is left unchanged.
            var firstFormId = this.StartFormId;
            if (firstFormId == 0 || this.GetForm(firstFormId) == null)
            {
                if (this.FormFiles.Count > 0)
                {
                    // Forms with a non-empty group name sort before ungrouped ones, then by group
                    // name and form name; for forms ("", "Main"), ("A", "Z") and ("A", "B") the
                    // loop takes ("A", "B") and stops at the first item. With no forms, the unset
                    // or stale id is written as it is.
                    foreach (var form in this.FormFiles.OrderBy(x => x.Value.GroupName.Length != 0 ? 1 : 2).ThenBy(x => x.Value.GroupName).ThenBy(x => x.Value.Name))
                    {
                        firstFormId = form.Value.UniId;
                        break;
                    }
                }
            }

            // project
            using (var ms = new MemoryStream())
            {
                // All properties are first collected in a memory buffer so they can be written
                // below as the body of a single PROJECT object record.
                ms.WriteProperty(UNIJID.PROJECT_START_FORM_ID, firstFormId);
                ms.WriteProperty(UNIJID.PROJECT_NAME, this.ProjectName);
                ms.WriteProperty(UNIJID.PROJECT_ICON, this.ProjectIcon);
                ms.WriteProperty(UNIJID.PROJECT_TITLE_BAR, this.ShowTitleBar);
                ms.WriteProperty(UNIJID.PROJECT_STATUS_BAR, this.ShowStatusBar);
                ms.WriteProperty(UNIJID.PROJECT_NAVIGATION_BAR, this.ShowNavigationBar);
                ms.WriteProperty(UNIJID.PROJECT_WINDOWSMENU_BAR, this.ShowWindowsMenuBar);
                ms.WriteProperty(UNIJID.PROJECT_ACCEPTS_TAB, this.AcceptsTab);
                ms.WriteProperty(UNIJID.PROJECT_DIALOG_CANCEL_TOUCH_OUTSIDE, this.DialogCancelTouchOutside);
                ms.WriteProperty(UNIJID.PROJECT_DIALOG_CLEAR_VISIBLE, this.DialogClearVisible);
                // Enum values are narrowed to one byte each for the record.
                ms.WriteProperty(UNIJID.PROJECT_ORIENTATION, (byte)this.Orientation);
                ms.WriteProperty(UNIJID.PROJECT_FIT, (byte)this.Fit);
                ms.WriteProperty(UNIJID.PROJECT_OUTPUT_DEBUG_LOG, this.OutputDebugLog);
                ms.WriteProperty(UNIJID.PROJECT_SQLITE_INMEMORY, this.SqliteInMemory);
                ms.WriteProperty(UNIJID.PROJECT_SQLITE_KEY, Util.EncodeSHA256(this.SqliteKey));
                ms.WriteProperty(UNIJID.PROJECT_OPEN_METHOD_ID, this.OpenMethodId);
                ms.WriteProperty(UNIJID.PROJECT_CLOSE_METHOD_ID, this.CloseMethodId);
                // The project record always uses self id 1, parent id 0 and index 0.
                stream.WriteObject(UNIJID.PROJECT, 1/*self id*/, 0 /*parent id*/, 0 /*index*/, ms);
            }
        }
        public long ExportUap(Stream stream, bool unionResource = false)
        {
            // The stream must be seekable because union mode seeks back into it to patch the
            // resource length.
            if (!stream.CanSeek)
            {
                throw new InvalidOperationException("not seekable: stream");
            }

            // The header is assembled in headerStream, the child records in objectStream, and both
            // are joined in encryptedStream before encryption; resStream is not written to.
            long length = 0L;
            using (var headerStream = new MemoryStream())
            using (var objectStream = new MemoryStream())
            using (var encryptedStream = new MemoryStream())
            using (var resStream = new MemoryStream())
            {
                byte[] buff;

                // マジックコード
                buff = Encoding.ASCII.GetBytes("UniApp01");
                headerStream.Write(buff);

                // ランタイムバージョン
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Each version part is cast to short and written as two bytes by BitConverter in
                // machine byte order, so a part above 32767 wraps around.
                headerStream.Write(BitConverter.GetBytes((short)version.Major));
                headerStream.Write(BitConverter.GetBytes((short)version.Minor));
                headerStream.Write(BitConverter.GetBytes((short)version.Build));
                headerStream.Write(BitConverter.GetBytes((short)version.Revision));

                // アプリケーションバージョン
                headerStream.Write(BitConverter.GetBytes((short)this.MajorVersion));
                headerStream.Write(BitConverter.GetBytes((short)this.MinorVersion));
                headerStream.Write(BitConverter.GetBytes((short)this.BuildVersion));
                headerStream.Write(BitConverter.GetBytes((short)this.RevisionVersion));

                // とりあえず 16 にしてみる
                headerStream.Write(new byte[]
                {
                    1, 
                    1, 
                    (byte)DateTime.UtcNow.ToUniversalTime().Second, 
                    16,
                });

                // ライセンスキー
                buff = WindowsRosetta.DecodeXid(new LicenseManager(LicenseType.WindowsFlow).GetLicenseInfo()?.ValidationCode);
                // Anything other than exactly 12 decoded bytes, including a null result, is
                // replaced by 12 zero bytes so the header layout never shifts.
                headerStream.Write(buff != null && buff.Length == 12 ? buff : new byte[12]);

                // 0
                headerStream.Write(new byte[8]);

                // Offset 48: a zero placeholder that is overwritten with the resource length only
                // in union mode.
                headerStream.Write(BitConverter.GetBytes(0L));

                // Offset 56: a zero placeholder for the total plain length, patched after the
                // object data is appended; the header is 64 bytes in all.
                headerStream.Write(BitConverter.GetBytes(0L));

                // アプリケーションデータ出力
                this.WriteObj(objectStream);

                // 暗号化前データ作成
                encryptedStream.Write(headerStream.ToArray());
                encryptedStream.Write(objectStream.ToArray());

                // 長さ更新
                encryptedStream.Seek(56, SeekOrigin.Begin);
                encryptedStream.Write(BitConverter.GetBytes(encryptedStream.Length));

                // 書き込み
                buff = DesignerRosetta.UapEncrypt(encryptedStream.ToArray());
                length = buff.Length;
                stream.Write(buff);

                if (unionResource)
                {
                    // 結合モードなら結合
                    var resLen = this.WriteRes(stream);
                    // Seeks to absolute position 48 of the destination stream and overwrites eight
                    // bytes there with the resource byte count.
                    stream.Seek(48, SeekOrigin.Begin);
                    stream.Write(BitConverter.GetBytes(resLen));

                    length += resLen;
                }

                // とりま返しておく
                return length;
            }
        }

        /// <summary>
        /// Writes the project record first, then the records of every form, table, resource and
        /// global variable in collection order, and returns how many bytes the stream grew by.
        /// </summary>
        private long WriteObj(Stream s)
        {
            long start = s.Length;

            this.BinarySerialize(s);
            foreach (var f in this.FormFiles)
            {
                f.Value.BinarySerialize(s, null);
            }
            foreach (var t in this.TableFiles)
            {
                t.Value.BinarySerialize(s);
            }
            foreach (var r in this.ResourceList)
            {
                r.BinarySerialize(s);
            }
            foreach (var g in this.GlobalVariableList)
            {
                g.BinarySerialize(s);
            }

            // 書き込まれたデータ量を返す
            return s.Length - start;
        }

        /// <summary>
        /// Appends one record per resource file found beside the project and returns how many bytes
        /// the stream grew by.
        /// </summary>
        private long WriteRes(Stream s)
        {
            long start = s.Length;

            // The resource folder sits beside the project file, whose path the business file
            // holds as its base.
            var path = Path.GetDirectoryName(this.BusinessFile.BasePath);
            path = Path.Combine(path, DesignerRosetta.RES_DIR);

            foreach (var x in this.ResourceList)
            {
                // Entries whose _Type is DESIGNER_JID.RESOURCE are skipped and get no record.
                if (x._Type == DESIGNER_JID.RESOURCE)
                {
                    continue;
                }
                var name = Path.Combine(path, $"{x.UniId}{x.Extension}");
                // A non-empty temporary copy named with TMP_FILE_EXT is preferred; otherwise the
                // plain file is used.
                var src = new FileInfo(name + DesignerRosetta.TMP_FILE_EXT);
                if (!src.Exists || src.Length == 0)
                {
                    src = new FileInfo(name);
                }
                // A resource whose file is missing or empty in both places is skipped, so the
                // record count can be smaller than ResourceList.
                if (!src.Exists || src.Length == 0)
                {
                    continue;
                }
                var type = x.ResourceType;
                s.Write(BitConverter.GetBytes((uint)type));
                // For a 1000-byte file this field holds 1016, while the length field written
                // before the data below holds 1000.
                s.Write(BitConverter.GetBytes((int)(src.Length + 16)));
                s.Write(BitConverter.GetBytes(x.UniId));
                s.Write(BitConverter.GetBytes((long)1));
                s.Write(BitConverter.GetBytes(0));
                s.Write(BitConverter.GetBytes(0));
                s.Write(BitConverter.GetBytes(33555200u));
                s.Write(BitConverter.GetBytes((int)src.Length));
                s.Write(BitConverter.GetBytes((long)2));
                using (var reader = src.OpenRead())
                {
                    var buff = new byte[WindowsRosetta.BIG_UAP_BUFF_SIZE];
                    var readLen = 0;
                    // The file is copied in chunks of BIG_UAP_BUFF_SIZE bytes, so large resources
                    // are never read fully into memory.
                    while ((readLen = reader.Read(buff, 0, buff.Length)) > 0)
                    {
                        s.Write(buff, 0, readLen);
                    }
                }
            }

            // 書き込まれたデータ量を返す
            return s.Length - start;
        }


        /// <summary>
        /// Id 0 is never reported as taken; any other id is looked up in each collection's items
        /// through their own UniIdExists, stopping at the first match.
        /// </summary>
        public bool UniIdExists(long uniId)
        {
            if (uniId == 0)
            {
                return false;
            }

            if (this.FormFiles.Any(f => f.Value.UniIdExists(uniId)))
            {
                return true;
            }

            if (this.TableFiles.Any(t => t.Value.UniIdExists(uniId)))
            {
                return true;
            }

            if (this.MethodFiles.Any(m => m.Value.UniIdExists(uniId)))
            {
                return true;
            }

            if (this.ResourceList.Any(r => r.UniIdExists(uniId)))
            {
                return true;
            }

            if (this.GlobalVariableList.Any(g => g.UniIdExists(uniId)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches the run of digits at the end of a name so a copied name can be renumbered.
        /// </summary>
        private static Regex RenamePattern { get; } = new Regex(@"\d+$");

        /// <summary>
        /// With no name the sequence is FormDesigner1, FormDesigner2 and so on; with a name its
        /// trailing digits are removed and numbering starts at 2, so copying "Main12" when "Main2"
        /// exists yields "Main3".
        /// </summary>
        public string GenerateNewFormName(string originalName = null)
        {
            int startSequence;
            if (string.IsNullOrEmpty(originalName))
            {
                originalName = "FormDesigner";
                startSequence = 1;
            }
            else
            {
                // A name made only of digits, such as "123", becomes empty, and the result is then
                // just the number, such as "2".
                originalName = RenamePattern.Replace(originalName, string.Empty);
                startSequence= 2;
            }

            // The comparison uses the default case-sensitive string comparer, so "main2" does not
            // block "Main2".
            var names = new HashSet<string>(FormFiles.Select(f => f.Value.Name));
            // The loop always ends, because there are only finitely many existing names to skip.
            for (var seq = startSequence; ; seq++)
            {
                if (!names.Contains($"{originalName}{seq}"))
                {
                    return $"{originalName}{seq}";
                }
            }
        }

        /// <summary>
        /// Keeps the business document as an XDocument stored in a file beside the project;
        /// XMLDocument is an XML-ignored alias for Value.
        /// </summary>
        public class BusinessFileInfo : FileSavedObject<System.Xml.Linq.XDocument>
        {
            [XmlIgnore]
            public System.Xml.Linq.XDocument XMLDocument { get => this.Value; set => this.Value = value; }

            public override void LoadXml()
            {
                // Path, when set, is resolved against BasePath; otherwise the file is the project
                // file's base name with ".ufb", so "C:\p\app.ufp" leads to app.ufb in the same
                // folder.
                var targetPath = Util.GetFullPath(BasePath, this.Path ?? System.IO.Path.GetFileNameWithoutExtension(BasePath) + ".ufb");

                if (FileOperationService.IsFile(targetPath))
                {
                    using (var r = FileOperationService.GetReadStream(targetPath))
                    {
                        this.Value = System.Xml.Linq.XDocument.Load(r);
                    }

                    LoadStatus = Status.Loaded;
                }
                else
                {
                    // A missing file only marks the load as failed and leaves Value unchanged.
                    LoadStatus = Status.Failed;
                }
            }

            public override void SaveXml()
            {
                var targetPath = Util.GetFullPath(BasePath, this.Path ?? System.IO.Path.GetFileNameWithoutExtension(BasePath) + ".ufb");
                // The target folder is created first so saving into a folder that does not exist
                // yet does not fail.
                FileOperationService.CreateDirectory(System.IO.Path.GetDirectoryName(targetPath));
                using (var s = FileOperationService.GetWriteStream(targetPath))
                {
                    this.Value.Save(s);
                }
            }
        }
    }
    
}
