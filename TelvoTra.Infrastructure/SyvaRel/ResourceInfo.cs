/*
 * Describes one project resource, which is either a picture held as bytes or a PDF, MP4 or MP3
 * file copied into the project's resource folder, and writes it in binary form. The stored state
 * is one integer code (0 picture, 1 PDF, 2 MP4, 3 MP3). ResourceType, Extension and the Is flags
 * all map to and from that code. Data builds a preview image, from RawData for pictures or from
 * the shell thumbnail of the file at FullPath for the others, and caches it until a hash of data,
 * type and keyword changes. CreateInstance builds a resource from a source file and links it to
 * the project's rollbacker.
 */
namespace SyvaRel
{
    using System;
    using System.IO;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using System.Xml.Serialization;
    using Microsoft.WindowsAPICodePack.Shell;
    using TelvoTra.Infrastructure;
    using TelvoTra.Infrastructure.Notifications;
    using TelvoTra.Infrastructure.Services;

    [Serializable()]

    public class ResourceInfo : RollbackableModel, IUniObject, IEquatable<ResourceInfo>
    {
        /// <summary>
        /// UAF に出力される resource ( コード ) に使われる。
        /// プロパティ名を変えないこと。
        /// </summary>
        [XmlAttribute]
        public long UniId
        {
            get => this._UniId;
            set => this.SetProperty(val => this._UniId = val, this._UniId, value);
        }
        private long _UniId;

        /// <summary>
        /// ファイルを保存するプロジェクトディレクトリのパス
        /// </summary>
        [XmlIgnore]
        public string BasePath
        {
            get => this._BasePath;
            set => this.SetProperty(val => this._BasePath = val, this._BasePath, value);
        }
        private string _BasePath;

        /// <summary>
        /// KeyWord が ID_NONE であればリソースファイルは存在しない。
        /// </summary>
        [XmlAttribute]
        public string KeyWord
        {
            get => this._KeyWord;
            set => this.SetProperty(val => this._KeyWord = val, this._KeyWord, value);
        }
        private string _KeyWord;

        /// <summary>
        /// This code is the only type state that is serialized, written as the Type attribute;
        /// ResourceType and Extension are views over it and are ignored by XML.
        /// </summary>
        [XmlAttribute("Type")]
        public int _Type
        {
            get => this.__Type;
            set => this.SetProperty(val => this.__Type = val, this.__Type, value);
        }
        private int __Type;
        [XmlIgnore]
        public UNIJID ResourceType
        {
            get
            {
                // Codes outside 1 to 3 fall through to the picture case and read back as RESOURCE.
                switch (this._Type)
                {
                    case 1:
                        return UNIJID.RESOURCE_PDF;
                    case 2:
                        return UNIJID.RESOURCE_MP4;

                    case 3:
                        return UNIJID.RESOURCE_MP3;

                    default:
                        return UNIJID.RESOURCE;

                }
            }
            set
            {
                // Any UNIJID other than the three file types stores 0, so it reads back as
                // RESOURCE.
                switch (value)
                {
                    case UNIJID.RESOURCE_PDF:
                        this._Type = 1;
                        break;
                    case UNIJID.RESOURCE_MP4:
                        this._Type = 2;
                        break;
                    case UNIJID.RESOURCE_MP3:
                        this._Type = 3;
                        break;
                    default:
                        this._Type = 0;
                        break;
                }
            }
        }
        [XmlIgnore]
        public string Extension
        {
            get
            {
                // Code 0 and any unknown code are treated as pictures, which use the .png
                // extension.
                switch (this._Type)
                {
                    case 1:
                        return ".pdf";
                    case 2:
                        return ".mp4";

                    case 3:
                        return ".mp3";

                    default:
                        return ".png";

                }
            }
            set
            {
                // The match ignores case, so ".PDF" sets 1. Null or any other extension, such as
                // ".jpg", sets 0, and Extension then reads back as ".png".
                switch (value?.ToLower())
                {
                    case ".pdf":
                        this._Type = 1;
                        break;
                    case ".mp4":
                        this._Type = 2;
                        break;
                    case ".mp3":
                        this._Type = 3;
                        break;
                    default:
                        this._Type = 0;
                        break;
                }
            }
        }

        [XmlIgnore]
        public bool IsPdf => this._Type == 1;

        [XmlIgnore]
        public bool IsMovie => this._Type == 2;

        [XmlIgnore]
        public bool IsSound => this._Type == 3;

        [XmlIgnore]
        public bool IsPicture => !(this.IsPdf || this.IsMovie || this.IsSound);
        /// <summary>
        /// SlopeData で実際に読み込まれるデータ。
        /// </summary>
        [XmlElement("Data", DataType = "base64Binary")]
        public byte[] RawData
        {
            get => this._RawData;
            set => this.SetProperty(val => this._RawData = val, this._RawData, value);
        }
        private byte[] _RawData;

        /// <summary>
        /// The preview cached by Data, reused while _DataHash still matches.
        /// </summary>
        private BitmapImage _Image;

        /// <summary>
        /// The hash of the inputs that _Image was built from; it starts at 0.
        /// </summary>
        private int _DataHash;

        [XmlIgnore]
        public BitmapImage Data{
            get
            {
                // Combines the hash codes of the RawData array, the type code and the keyword; any
                // difference from the stored hash rebuilds the image. Assigning a different array
                // therefore triggers a rebuild.
                var newHash = (this.RawData ?? new byte[] { }).GetHashCode() ^ this._Type.GetHashCode() ^ this.KeyWord.GetHashCode();
                if (newHash != this._DataHash)
                {
                    this._DataHash = newHash;
                    if (
                        this.ResourceType == UNIJID.RESOURCE_MP3 ||
                        this.ResourceType == UNIJID.RESOURCE_MP4 ||
                        this.ResourceType == UNIJID.RESOURCE_PDF
                        )
                    {
                        // File-based resources have no RawData, so their preview is the shell
                        // thumbnail of the copied file at FullPath, and that file must exist.
                        using (var shellObject = ShellFile.FromFilePath(this.FullPath))
                        {
                            var result = shellObject.Thumbnail.ExtraLargeBitmap;
                            result.MakeTransparent();
                            using (result)
                            using (var ms = new MemoryStream())
                            {
                                // The bitmap is passed through an in-memory PNG because
                                // BitmapImage reads from a stream. OnLoad makes EndInit read the
                                // whole stream, so the image stays usable after the stream is
                                // disposed.
                                result.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                ms.Position = 0;
                                this._Image = new BitmapImage();
                                this._Image.BeginInit();
                                this._Image.StreamSource = ms;
                                this._Image.CacheOption = BitmapCacheOption.OnLoad;
                                this._Image.EndInit();
                            }
                        }
                    }
                    else
                    {
                        // Pictures are decoded straight from their stored bytes.
                        this._Image = Util.ByteArrayToBitmapImage(this.RawData);
                    }
                }
                return this._Image;
            }
        }

        [XmlIgnore]
        public string FullPath => Util.GetFullPath(Util.GetFullPath(this.BasePath, "resource") + '\\', $"{this.UniId}{this.Extension}");

        public ResourceInfo()
        {
            // Every new resource gets a fresh id and starts as a picture with an empty keyword and
            // no data.
            this.UniId = Util.GenerateUniId();
            this.KeyWord = "";
            this._Type = 0;
            this.RawData = null;
        }

        /// <summary>
        /// Equality compares id, keyword and byte contents only; the type code and BasePath are not
        /// compared.
        /// </summary>
        bool IEquatable<ResourceInfo>.Equals(ResourceInfo other)
        {
            return
                other != null &&
                this.UniId == other.UniId &&
                this.KeyWord == other.KeyWord &&
                Util.SequenceEqualEx(this.RawData, other.RawData);
        }
        /// <summary>
        /// SLOPE / ROPE で読み込む形式にバイナリ化する。
        /// </summary>
        public void BinarySerialize(Stream fs)
        {
            // The keyword and data are gathered in a buffer first and then passed whole to
            // WriteObject, together with the type, the id and the fixed arguments 1 and 0.
            using (var ms = new MemoryStream())
            {
                ms.WriteProperty(UNIJID.RESOURCE_KEYWORD, this.KeyWord);
                ms.WriteProperty(UNIJID.RESOURCE_DATA, this.RawData);
                fs.WriteObject(this.ResourceType, this._UniId, 1, 0, ms);
            }
        }

        public bool UniIdExists(long uniId)
        {
            // Id 0 never matches, even when this resource's own id is 0.
            return uniId != 0 && this.UniId == uniId;
        }

        public void SetupParent(ProjectInfo parent)
        {
            // A null parent clears the rollbacker.
            this.Rollbacker = parent?.Rollbacker;
        }


        public static ResourceInfo CreateInstance(ProjectFile parentProject, string filePath)
        {
            // Lowercasing lets ".PDF" or ".Mp3" match the checks below.
            var ext = Path.GetExtension(filePath).ToLower();
            var file = parentProject.FileOperationService;
            // Extension is set here, before FullPath is read below, because FullPath is built from
            // UniId, BasePath and Extension.
            ResourceInfo result = new ResourceInfo
            {
                BasePath = parentProject.BasePath,
                Extension = ext,
                KeyWord = Path.GetFileNameWithoutExtension(filePath),
                Rollbacker = parentProject.Value.Rollbacker
            };
            // File-based types are copied into the resource folder, which is created if it is
            // missing. An IOException drops the resource and returns null.
            if (ext == ".pdf" || ext == ".mp3" || ext == ".mp4")
            {
                try
                {
                    string resourceDir = Path.GetDirectoryName(result.FullPath);
                    if (!file.IsDirectory(resourceDir))
                        file.CreateDirectory(resourceDir);
                    file.CopyFile(filePath, result.FullPath);
                }
                catch (IOException)
                {
                    return null;
                }
                // RawData stays null for these types; their content lives only in the copied file.
                result.RawData = null;
            }
            else
            {
                // For pictures the bytes come from GetPictureInfo; a null result means the file
                // gave no picture data, and no resource is returned.
                var rawData = ExtensionMethods.GetPictureInfo(filePath, 0).image;
                if (rawData == null)
                {
                    return null;
                }
                result.RawData = rawData;
            }

            // SetupParent reassigns the same rollbacker set in the initializer, and MarkSaved
            // makes the new resource start as unchanged.
            result.SetupParent(parentProject.Value);
            result.MarkSaved();
            return result;
        }
    }
}
