using System.IO;

namespace TelvoTra.Infrastructure.Services
{
    /// <summary>
    /// IFileOperationService on the local file system. Relative paths are resolved against the
    /// process's current directory.
    /// </summary>
    public class FileOperationService : IFileOperationService
    {
        public bool IsFile(string path)
        {
            return File.Exists(path);
        }

        public bool IsDirectory(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateFile(string path)
        {
            // The stream File.Create opens is disposed at once so the file is not left locked; an
            // existing file is cut to zero length.
            File.Create(path).Dispose();
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public Stream GetReadStream(string path)
        {
            // FileShare.Read lets other readers open the file at the same time but blocks writers
            // until this stream is disposed.
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// An existing file is replaced.
        /// </summary>
        public Stream GetWriteStream(string path)
        {
            return new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        public string GetFullPath(string relativePath)
        {
            return Path.GetFullPath(relativePath);
        }

        public void CopyFile(string src, string dst)
        {
            // Passing true overwrites an existing destination file instead of throwing.
            File.Copy(src, dst, true);
        }
    }
}
