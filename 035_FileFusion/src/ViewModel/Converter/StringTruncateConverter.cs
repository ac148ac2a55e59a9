/*
 * Shortens a Windows path for display to about the character count given as the binding parameter.
 * It keeps the first and last segments and replaces the dropped middle folders with a single
 * ellipsis. Paths with fewer than three segments are cut in the middle of the text instead.
 * Strings shorter than the limit, or where no middle folder ends up dropped, are returned
 * unchanged, and ConvertBack is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace FileFusion.ViewModel.Converter {

    public class StringTruncateConverter : IValueConverter {
        /// <summary>
        /// Convertiert die Länge und die Anzahl der Unterordner einer UI String Repräsentation eines Ordnerpfads.
        /// <para>
        /// Turns C:\Users\User\AppData\Roaming\Microsoft\Internet Explorer\Quick Launch into C:\Users\User\...\Quick Launch
        /// </para>
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            StringBuilder convert = new StringBuilder();
            bool structureConverted = false;
            string valueString = (string)value;
            // The parameter must be integer text such as "44", and a length exactly equal to the
            // limit still enters the shortening branch.
            int maxLength = int.Parse(parameter.ToString());
            int charCountToCut = valueString.Length - maxLength;

            if (charCountToCut >= 0) {
                string[] folders = valueString.Split('\\');

                // Fallunterscheidung nach Anzahl der Elemente in Pfad
                if (folders.Length < 3) {
                    // Der Stringpfad ist zu kurz um ihn verkürzen zu können
                    int origLength = valueString.Length / 2;
                    // Example: C:\abcdefghij has 13 characters, so a limit of 10 cuts 3.
                    // origLength is 6, removing 3 characters from index 5 gives C:\abfghij, and
                    // the ellipsis in its middle gives C:\ab...fghij.
                    string cutted = valueString.Remove(origLength - charCountToCut / 2, charCountToCut);
                    convert.Append(cutted.Substring(0, cutted.Length / 2)).Append("...").Append(cutted.Substring(cutted.Length / 2));
                    structureConverted = true;
                }
                else {
                    // Stringlänge der zu kürzenden Ordner ermitteln
                    int[] folderLength = new int[folders.Length];
                    int[] folderIndex = new int[folders.Length];
                    // The slots for the first and last segments stay at length 0 with index 0, so
                    // they sort to the front, and if they are ever picked, the rebuild loop below
                    // ignores them.
                    for (int i = 1; i < folders.Length - 1; i++) {
                        folderLength[i] = folders[i].Length;
                        folderIndex[i] = i;
                    }

                    Array.Sort(folderLength, folderIndex);

                    // Zahlen ermitteln bei denen der Pfad gekürzt wird.
                    List<int> tobeChangedDir = new List<int>();
                    // The longest folders are dropped first until enough characters are gone, and
                    // separators are not counted. Example: the 70-character path from the summary
                    // with a limit of 44 must cut 26. Internet Explorer (17) leaves 9 and
                    // Microsoft (9) leaves 0, giving C:\Users\User\AppData\Roaming\...\Quick
                    // Launch, 46 characters.
                    for (int x = folderLength.Length - 1; x >= 0; x--) {
                        charCountToCut -= folderLength[x];
                        tobeChangedDir.Add(folderIndex[x]);

                        if (charCountToCut <= 0) {
                            break;
                        }
                    }

                    // Verkürzten Pfad bilden
                    convert.Append(folders[0]).Append("\\");
                    for (int x = 1; x < folders.Length - 1; x++) {
                        if (!tobeChangedDir.Contains(x)) {
                            convert.Append(folders[x]).Append("\\");
                        }
                        else {
                            // Only the first dropped folder writes the ellipsis, and later dropped
                            // ones vanish without a marker even when they are not adjacent.
                            if (!structureConverted) {
                                structureConverted = true;
                                convert.Append("...\\");
                            }
                        }
                    }

                    convert.Append(folders[folders.Length - 1]);
                }
            }

            if (!structureConverted) {
                return (string)value;
            }
            else {
                return convert.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
