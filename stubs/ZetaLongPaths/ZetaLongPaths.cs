// Stand-in for ZetaLongPaths (ZlpFileInfo, ZlpIOHelper as 004_Backup calls them), over System.IO.
using System.IO;
using System.Linq;

namespace ZetaLongPaths
{
    public class ZlpFileInfo
    {
        private readonly FileInfo info;

        public ZlpFileInfo(string path) { info = new FileInfo(path); }

        public string FullName => info.FullName;
        public string Name => info.Name;
        public string DirectoryName => info.DirectoryName;
        public FileStream OpenRead() => info.OpenRead();
        public FileStream OpenWrite() => info.OpenWrite();
    }

    public static class ZlpIOHelper
    {
        public static ZlpFileInfo[] GetFiles(string directory, SearchOption searchOption) =>
            Directory.GetFiles(directory, "*", searchOption).Select(f => new ZlpFileInfo(f)).ToArray();

        public static bool FileExists(string path) => File.Exists(path);
        public static bool DirectoryExists(string path) => Directory.Exists(path);
        public static void CreateDirectory(string path) => Directory.CreateDirectory(path);
        public static void DeleteFile(string path) => File.Delete(path);
    }
}
