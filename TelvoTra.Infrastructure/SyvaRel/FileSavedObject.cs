/*
 * Holds an XML-serializable reference to a file through its path attribute. The file is loaded
 * into or saved from a change-notifying Value of type T. LoadXml and SaveXml resolve Path against
 * BasePath with Util.GetFullPath and do their I/O as UTF-8 XML through FileOperationService. Both
 * BasePath and FileOperationService are excluded from serialization, so they must be set before
 * either method is called.
 */
using Prism.Mvvm;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TelvoTra;
using TelvoTra.Infrastructure.Services;

namespace SyvaRel
{
    /// <summary>外部XMLファイルから読み込むオブジェクトの共有</summary>
    /// <typeparam name="T"></typeparam>
    public class FileSavedObject<T> : BindableBase
    {
        /// <summary>ファイルパス</summary>
        [XmlAttribute("path")]
        public string Path { get; set; }
        /// <summary>ベースパス（プロジェクトディレクトリ）</summary>
        [XmlIgnore]
        public string BasePath { get; set; }
        /// <summary>読み込みステータス</summary>
        [XmlIgnore]
        public Status LoadStatus { get; set; }

        private T _Value;
        /// <summary>参照先の値</summary>
        [XmlIgnore]
        public T Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }
        /// <summary>アサート・カスタムファイルの入出力サービス</summary>
        [XmlIgnore]
        public IFileOperationService FileOperationService { get; set; }
        /// <summary>読み込みステータス</summary>
        public enum Status
        {
            NotLoaded,
            Loaded,
            Failed
        }

        /// <summary>サーバーからファイルを読み込み</summary>
        public virtual void LoadXml()
        {
            // Value is cleared before reading, so if the load throws, Value is left at default
            // rather than the previous contents. LoadStatus is changed only when the load
            // succeeds, and nothing in this class sets Failed.
            Value = default(T);
            var fullPath = Util.GetFullPath(BasePath, this.Path);
            using (var stream = FileOperationService.GetReadStream(fullPath))
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            {
                Value = (T)serializer.Deserialize(sr);
            }
            LoadStatus = Status.Loaded;
        }
        /// <summary>サーバーにファイルを保存</summary>
        public virtual void SaveXml()
        {
            var fullPath = Util.GetFullPath(BasePath, this.Path);
            // Creates the target's directory before opening the write stream, so a save to a new
            // subfolder does not fail.
            FileOperationService.CreateDirectory(System.IO.Path.GetDirectoryName(fullPath));
            using (var stream = FileOperationService.GetWriteStream(fullPath))
            using (var sw = new StreamWriter(stream, Encoding.UTF8))
            {
                serializer.Serialize(sw, Value);
            }
        }

        /// <summary>シリアライザ</summary>
        protected static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));
    }
}
