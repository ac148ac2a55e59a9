using System;
using System.IO;
using IndexDatFileDeleter.ViewModel;
using Xunit;

namespace IndexDatFileDeleter.Tests
{
    public class MainWindowViewModelTests : IDisposable
    {
        private readonly string _profile = Path.Combine(Path.GetTempPath(), "IndexDatFileDeleterTests-" + Guid.NewGuid());

        public void Dispose()
        {
            Directory.Delete(_profile, true);
        }

        private string MakeFile(params string[] parts)
        {
            string path = Path.Combine(_profile, Path.Combine(parts));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "x");
            return path;
        }

        [Fact]
        public void Delete_RemovesEveryIndexDatBelowTheProfileAndNothingElse()
        {
            string top = MakeFile("index.dat");
            string deep = MakeFile("AppData", "Local", "History", "History.IE5", "index.dat");
            string cookies = MakeFile("Cookies", "index.dat");
            string other = MakeFile("Cookies", "index.dat.txt");

            Assert.Equal(3, MainWindowViewModel.FindIndexDatFiles(_profile).Count);

            Assert.Equal(3, MainWindowViewModel.Delete(_profile));
            Assert.False(File.Exists(top) || File.Exists(deep) || File.Exists(cookies));
            Assert.True(File.Exists(other));
            Assert.Empty(MainWindowViewModel.FindIndexDatFiles(_profile));
        }
    }
}
