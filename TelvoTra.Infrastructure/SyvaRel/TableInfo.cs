/*
 * Models a table definition: its names, flags, ordered field list and initial data rows. It is
 * serialized to XML through attributes and to binary form by BinarySerialize. TableInfo owns its
 * FieldInfo entries and, through SetupParents, shares the project's rollbacker with them.
 * FinishInitialization subscribes to the field list and then marks table and fields unchanged.
 * CheckDirty and MarkSaved both cover the table and all its fields. BinarySerialize writes one
 * table object holding the field ids and the initial data packed row by row, then one object per
 * field, each tagged with the table's id and the field's position.
 */
namespace SyvaRel
{
    using Prism.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using TelvoTra.Infrastructure;
    using TelvoTra.Infrastructure.Notifications;

    [XmlRoot("Table")]
    public class TableInfo : RollbackableModel, IUniObject
    {
        public const string IMP_EXP_EXT_CSV = "CSV";
        public const string IMP_EXP_EXT_SQL = "SQL";

        #region Properties
        /// <summary>
        /// 親プロジェクト ( 属性値ではない。 )
        /// </summary>
        [XmlIgnore]
        public ProjectInfo ParentProject
        {
            get => this._ParentProject;
            set => this.SetProperty(val => this._ParentProject = val, this._ParentProject, value);
        }
        private ProjectInfo _ParentProject;

        /// <summary>
        ///テーブル定義
        /// </summary>
        [XmlAttribute]
        public long UniId
        {
            get => this._UniId;
            set => this.SetProperty(val => this._UniId = val, this._UniId, value);
        }
        private long _UniId;

        [XmlAttribute]
        public byte MajorVersion
        {
            get => this._MajorVersion;
            set => this.SetProperty(val => this._MajorVersion = val, this._MajorVersion, value);
        }
        private byte _MajorVersion;

        [XmlAttribute]
        public byte MinorVersion
        {
            get => this._MinorVersion;
            set => this.SetProperty(val => this._MinorVersion = val, this._MinorVersion, value);
        }
        private byte _MinorVersion;

        /// <summary>
        /// 論理テーブル名
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get => this._Name;
            set => this.SetProperty(val => this._Name = val, this._Name, value);
        }
        private string _Name;

        /// <summary>
        /// 物理テーブル名
        /// </summary>
        [XmlAttribute]
        public string PhysicalName
        {
            get => this._PhysicalName;
            set => this.SetProperty(val => this._PhysicalName = val, this._PhysicalName, value);
        }
        private string _PhysicalName;

        [XmlAttribute]
        public bool BootInitialize
        {
            get => this._BootInitialize;
            set => this.SetProperty(val => this._BootInitialize = val, this._BootInitialize, value);
        }
        private bool _BootInitialize;

        [XmlAttribute]
        public string DataNotes
        {
            get => this._DataNotes;
            set => this.SetProperty(val => this._DataNotes = val, this._DataNotes, value);
        }
        private string _DataNotes;

        [XmlAttribute]
        public string GroupName
        {
            get => this._GroupName;
            set => this.SetProperty(val => this._GroupName = val, this._GroupName, value);
        }
        private string _GroupName;

        [XmlElement("Field")]
        public ObservableCollection<FieldInfo> FieldList
        {
            get => this._FieldList;
            set => this.SetProperty(ref this._FieldList, value);
        }
        private ObservableCollection<FieldInfo> _FieldList;

        /// <summary>
        /// BinarySerialize matches the columns of this table to FieldList by position, not by name.
        /// </summary>
        [XmlElement("InitData")]
        public DataTable InitData
        {
            get => this._InitData;
            set => this.SetProperty(val => this._InitData = val, this._InitData, value);
        }
        private DataTable _InitData;
        #endregion

        public TableInfo()
        {
            // A new table gets a fresh id, empty strings and an empty field list and data table,
            // so none of these start null.
            this.UniId = Util.GenerateUniId();
            this.MajorVersion = 0;
            this.MinorVersion = 0;
            this.Name = "";
            this.PhysicalName = "";
            this.BootInitialize = false;
            this.DataNotes = "";
            this.GroupName = "";
            this.FieldList = new ObservableCollection<FieldInfo>();
            this.InitData = new DataTable();
        }

        protected internal override void MarkSaved()
        {
            base.MarkSaved();
            // The field list is marked too, so CheckDirty on the table then reports false until
            // the table or a field changes.
            this.FieldList.MarkSaved();
        }

        public override bool CheckDirty()
        {
            // The table counts as dirty if its own properties changed or if any field changed.
            return this.IsDirty || this.FieldList.CheckDirty();
        }

        public override void FinishInitialization()
        {
            // The field list is subscribed before the fields finish their own setup. The final
            // MarkSaved clears any changes recorded while loading.
            this.SubscribeObserver(this.FieldList);
            foreach (var item in this.FieldList)
            {
                item.FinishInitialization();
            }
            this.MarkSaved();
        }

        public FieldInfo GetField(long uniId)
        {
            // Returns null when the list itself is null or no field has the id.
            return this.FieldList?.FindObject(uniId);
        }

        public int FindIndex(FieldInfo obj)
        {
            // A null field passes a null id to the lookup.
            return this.FieldList.FindIndex(obj?.UniId);
        }

        public byte[] GetFieldIdBytes()
        {
            // Each field id takes 8 bytes from BitConverter in machine byte order, in list order.
            // For example, 3 fields give 24 bytes and an empty list gives an empty array.
            var result = new byte[this.FieldList.Count * 8];
            for (int i = 0; i < this.FieldList.Count; i++)
            {
                BitConverter.GetBytes(this.FieldList[i].UniId).CopyTo(result, i * 8);
            }
            return result;
        }

        public void BinarySerialize(System.IO.Stream stream)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                ms.WriteProperty(UNIJID.TABLE_FIELD_ID_LIST, this.GetFieldIdBytes());
                ms.WriteProperty(UNIJID.TABLE_LOGICAL_NAME, this.Name);
                ms.WriteProperty(UNIJID.TABLE_PHYSICAL_NAME, this.PhysicalName);
                ms.WriteProperty(UNIJID.TABLE_BOOT_INITIALIZE, this.BootInitialize);
                using (var data = new System.IO.MemoryStream())
                {
                    // Rows are flattened into one stream with no row separator. For each row, each
                    // field in list order writes a 4-byte int length followed by that many bytes.
                    // For example, text "ab" followed by a missing column writes length 2, the
                    // bytes a and b, then length 0.
                    foreach (DataRow row in this.InitData.Rows)
                    {
                        for (int i = 0; i < this.FieldList.Count; i++)
                        {
                            string item;
                            // Columns of InitData beyond FieldList.Count are never written, and
                            // fields beyond the table's columns get length 0.
                            if (i >= this.InitData.Columns.Count)
                            {
                                // 列が足りなかった場合は NULL で補完する。
                                data.Write(BitConverter.GetBytes(0));
                            }
                            else if (row[i] is byte[])
                            {
                                // Binary cells are written as they are, preceded by their length.
                                var bytes = row[i] as byte[];
                                data.Write(BitConverter.GetBytes(bytes.Length));
                                data.Write(bytes);
                            }
                            else if (string.IsNullOrEmpty(item = row.Field<string>(i)))
                            {
                                // "" or NULL の場合はバイナリ長を0にする。
                                data.Write(BitConverter.GetBytes(0));
                            }
                            else
                            {
                                // Date fields whose text parses are written as the decimal digits
                                // of their ToUnixTime value. Text that does not parse is written
                                // unchanged.
                                if (this.FieldList[i].ColumnType == 'D' && DateTime.TryParse(item, out var parsedItem))
                                {
                                    item = parsedItem.ToUnixTime().ToString();
                                }

                                // The length is the UTF-8 byte count, not the character count; for
                                // example, "é" is 1 character but 2 bytes.
                                var bytes = Encoding.UTF8.GetBytes(item);
                                data.Write(BitConverter.GetBytes(bytes.Length));
                                data.Write(bytes);
                            }
                        }
                    }
                    ms.WriteProperty(UNIJID.TABLE_INIT_DATA, data.ToArray());
                    // The row count is stored separately because the data has no row markers;
                    // together with the field count it tells how the data splits.
                    ms.WriteProperty(UNIJID.TABLE_INIT_DATA_ROW_COUNT, this.InitData.Rows.Count);
                }

                // The fourth argument is ParentProject.IndexOf(this), so SetupParents must have
                // set ParentProject before this call.
                stream.WriteObject(UNIJID.TABLE, this.UniId, 1, this.ParentProject.IndexOf(this), ms);
            }
            // Field objects follow the table object. Each carries the table's UniId and its
            // running position 0, 1, 2, and so on, in the same order as GetFieldIdBytes.
            var count = 0;
            foreach (var field in this.FieldList)
            {
                using (var fieldMs = new System.IO.MemoryStream())
                {
                    fieldMs.WriteProperty(UNIJID.FIELD_LOGICAL_NAME, field.Name);
                    fieldMs.WriteProperty(UNIJID.FIELD_PHYSICAL_NAME, field.PhysicalName);
                    // The char is narrowed to one byte; for example, 'D' gives 0x44.
                    fieldMs.WriteProperty(UNIJID.FIELD_TYPE, (byte)field.ColumnType);
                    fieldMs.WriteProperty(UNIJID.FIELD_LENGTH, field.Length);
                    fieldMs.WriteProperty(UNIJID.FIELD_NULLABLE, field.IsNullOk);
                    fieldMs.WriteProperty(UNIJID.FIELD_DEFAULT, field.DefaultValue);
                    fieldMs.WriteProperty(UNIJID.FIELD_PRIMARY_KEY, field.IsPrimaryKey);
                    stream.WriteObject(UNIJID.FIELD, field.UniId, this.UniId, count, fieldMs);
                    count++;
                }
            }
        }

        public void SetupParents(ProjectInfo project)
        {
            // The table keeps its parent link and rollbacker, then passes itself on so that every
            // field gets that same rollbacker.
            this.ParentProject = project;
            this.Rollbacker = project?.Rollbacker;
            foreach (var item in this.FieldList)
            {
                item.SetupParents(this);
            }
        }

        public bool UniIdExists(long uniId)
        {
            // Id 0 is never treated as existing.
            if (uniId == 0)
            {
                return false;
            }
            if (this.UniId == uniId)
            {
                return true;
            }
            // The search covers the table's own id and then every field's id.
            if (this.FieldList.Any(f => f.UniIdExists(uniId)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// One column of a table. ParentTable and the rollbacker come from the owning table's
        /// SetupParents, and ParentTable is not written to XML.
        /// </summary>
        [Serializable]
        [XmlRoot("Field")]
        public class FieldInfo : RollbackableModel, IUniObject
        {
            #region Properties
            [XmlIgnore]
            public TableInfo ParentTable
            {
                get => this._ParentTable;
                set => this.SetProperty(val => this._ParentTable = val, this._ParentTable, value);
            }
            private TableInfo _ParentTable;

            /// <summary>
            /// 初期化データ一覧に使わる。
            /// 初期化データ一覧の左上隅に表示される。
            /// </summary>
            [XmlAttribute]
            public long UniId
            {
                get => this._UniId;
                set => this.SetProperty(val => this._UniId = val, this._UniId, value);
            }
            private long _UniId;

            /// <summary>
            /// フィールド定義
            /// </summary>
            [XmlAttribute]
            public string Name
            {
                get => this._Name;
                set => this.SetProperty(val => this._Name = val, this._Name, value);
            }
            private string _Name;

            /// <summary>
            /// 物理フィールド名
            /// </summary>
            [XmlAttribute]
            public string PhysicalName
            {
                get => this._PhysicalName;
                set => this.SetProperty(val => this._PhysicalName = val, this._PhysicalName, value);
            }
            private string _PhysicalName;

            /// <summary>
            /// データ型
            /// </summary>
            [XmlAttribute]
            public char ColumnType
            {
                get => this._ColumnType;
                set => this.SetProperty(val => this._ColumnType = val, this._ColumnType, value);
            }
            private char _ColumnType;

            /// <summary>
            /// 桁数
            /// </summary>
            [XmlAttribute]
            public short Length
            {
                get => this._Length;
                set => this.SetProperty(val => this._Length = val, this._Length, value);
            }
            private short _Length;

            /// <summary>
            /// NULL値許容
            /// </summary>
            [XmlAttribute]
            public bool IsNullOk
            {
                get => this._IsNullOk;
                set => this.SetProperty(val => this._IsNullOk = val, this._IsNullOk, value);
            }
            private bool _IsNullOk;

            /// <summary>
            /// 初期値
            /// </summary>
            [XmlAttribute]
            public string DefaultValue
            {
                get => this._DefaultValue;
                set => this.SetProperty(val => this._DefaultValue = val, this._DefaultValue, value);
            }
            private string _DefaultValue;

            /// <summary>
            /// プライマリーキー
            /// </summary>
            [XmlAttribute]
            public bool IsPrimaryKey
            {
                get => this._IsPrimaryKey;
                set => this.SetProperty(val => this._IsPrimaryKey = val, this._IsPrimaryKey, value);
            }
            private bool _IsPrimaryKey;

            [XmlAttribute]
            public string Notes
            {
                get => this._Notes;
                set => this.SetProperty(val => this._Notes = val, this._Notes, value);
            }
            private string _Notes;

            /// <summary>
            /// The five accepted type codes; new fields start with the blank default code.
            /// </summary>
            public const char DATA_TYPE_DEFAULT = ' '; // default
            public const char DATA_TYPE_TEXT = 'C';
            public const char DATA_TYPE_NUMERIC = 'N';
            public const char DATA_TYPE_DATE = 'D';
            public const char DATA_TYPE_BLOB = 'B';
            #endregion Properties
            public FieldInfo()
            {
                this.UniId = Util.GenerateUniId();
                // Besides a fresh id and the default type, every string property starts null.
                this.ColumnType = DATA_TYPE_DEFAULT;
            }

            public static bool IsDataType(char c)
            {
                // The match is case-sensitive: 'D' returns true, while 'd' or 'X' returns false.
                switch (c)
                {
                    case DATA_TYPE_DEFAULT:
                    case DATA_TYPE_BLOB:
                    case DATA_TYPE_TEXT:
                    case DATA_TYPE_DATE:
                    case DATA_TYPE_NUMERIC:
                        return true;
                    default:
                        return false;
                }
            }

            public void SetupParents(TableInfo table)
            {
                this.ParentTable = table;
                // A null table clears the rollbacker.
                this.Rollbacker = table?.Rollbacker;
            }

            public bool UniIdExists(long uniId)
            {
                // Id 0 never matches.
                return uniId != 0 && this.UniId == uniId;
            }
        }
    }
}
