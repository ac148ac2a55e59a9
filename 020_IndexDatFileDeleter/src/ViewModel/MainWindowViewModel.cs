using System;
using System.Collections.Generic;
using System.IO;
using IndexDatFileDeleter.View;

namespace IndexDatFileDeleter.ViewModel
{
    /// <summary>
    /// Deletes the index.dat files under the user's profile when the window's DeleteButton is clicked;
    /// CancelButton and Button_Close close the window.
    /// </summary>
    public class MainWindowViewModel : IViewModel
    {
        public const string IndexDatFileName = "index.dat";

        public MainWindowViewModel(MainWindow window)
        {
            window.DeleteButton.Click += (sender, e) => Delete(ProfileFolder);
            window.CancelButton.Click += (sender, e) => window.Close();
            window.Button_Close.Click += (sender, e) => window.Close();
        }

        public static string ProfileFolder => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>
        /// The index.dat files below the folder; folders that can't be read are skipped.
        /// </summary>
        public static List<string> FindIndexDatFiles(string profileFolder)
        {
            var files = new List<string>();
            var folders = new Stack<string>();
            folders.Push(profileFolder);
            while (folders.Count > 0)
            {
                string folder = folders.Pop();
                try
                {
                    files.AddRange(Directory.GetFiles(folder, IndexDatFileName));
                    foreach (string subFolder in Directory.GetDirectories(folder))
                    {
                        folders.Push(subFolder);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (IOException)
                {
                }
            }
            return files;
        }

        /// <summary>
        /// Deletes the index.dat files it finds; a file in use stays. Returns how many were deleted.
        /// </summary>
        public static int Delete(string profileFolder)
        {
            int deleted = 0;
            foreach (string file in FindIndexDatFiles(profileFolder))
            {
                try
                {
                    File.Delete(file);
                    deleted++;
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (IOException)
                {
                }
            }
            return deleted;
        }
    }
}
