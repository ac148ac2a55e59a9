/*
 * Works out the local Dropbox folder. If the Dropbox host.db file exists under the user's roaming
 * application data, a line read from it is Base64-decoded as UTF-8 and used as the folder path.
 * Otherwise the path falls back to "my dropbox" under the user's documents folder.
 */
using System;
using System.Text;
using System.Windows;

namespace Backup
{
    class Dropbox
    {
        /// <summary>
        /// Turns Base64 text into bytes, then reads those bytes as UTF-8 text.
        /// </summary>
        private static string decodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
            string returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
            return returnValue;
        }

        public static bool IsRunning()
        {
            return false;
        }
        public static string DropboxFolder()
        {
            string result = null;
            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Dropbox\host.db";
            string line = null;

            if (System.IO.File.Exists(appdata))
            {
                System.IO.StreamReader file = null;
                try
                {
                    file = new System.IO.StreamReader(appdata);
                    // Each pass of the loop calls ReadLine twice, and only the second line read is
                    // kept in line.
                    while (file.ReadLine() != null)
                        line = file.ReadLine();
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                finally
                {
                    if (file != null)
                        file.Close();
                }

                line = decodeFrom64(line);
                result = line;
            }
            else
                result = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\my dropbox";
            return result;
        }
    }
}
