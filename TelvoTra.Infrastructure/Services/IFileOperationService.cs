/*
 * Puts file-system access behind one interface: path-kind checks, file and directory creation,
 * read and write streams, relative-to-full path resolution, and copying.
 */
using System.IO;
using TelvoTra.Infrastructure.Interfaces;

namespace TelvoTra.Infrastructure.Services
{
    public interface IFileOperationService
    {
        bool IsFile(string path);
        bool IsDirectory(string path);
        void CreateFile(string path);
        void CreateDirectory(string path);
        Stream GetReadStream(string path);
        Stream GetWriteStream(string path);
        string GetFullPath(string relativePath);
        void CopyFile(string src, string dst);
    }
}
