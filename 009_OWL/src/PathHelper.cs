using System;
using System.Linq;

namespace OWL
{
    public class PathHelper
    {
        /// <summary>
        /// Splits arguments from the input path.
        /// </summary>
        public static void GetPathAndArguments(string path, out string newPath, out string arguments)
        {
            // Both outputs are always set, to "" at least, so callers never receive null.
            newPath = "";
            arguments = "";

            if (!string.IsNullOrEmpty(path))
            {
                //delete quotation marks
                string fullPath = path.Trim(new char[] {'\"'});
                //eliminate spaces
                fullPath = fullPath.Trim(new char[] {' '});

                //path contains arguments?
                int exeIndex = fullPath.IndexOf(".exe", StringComparison.InvariantCultureIgnoreCase);
                // The split happens at the first ".exe"; a string that ends right at ".exe", or
                // has no ".exe", is returned whole as the path.
                if (exeIndex > -1 && exeIndex + 4 != fullPath.Length)
                {
                    newPath = fullPath.Substring(0, exeIndex + 4);

                    arguments = fullPath.Substring(exeIndex + 4);
                    //delete quotation marks
                    arguments = arguments.Trim(new char[] { '\"' });
                    //eliminate spaces
                    arguments = arguments.Trim(new char[] { ' ' });

                    //special handling for rundll32.exe
                    if (newPath.EndsWith("rundll32.exe", StringComparison.InvariantCultureIgnoreCase))
                    {
                        //delete quotation marks
                        string fullRunDllPath = arguments.Trim(new char[] { '\"' });
                        //eliminate spaces
                        fullRunDllPath = fullRunDllPath.Trim(new char[] { ' ' });

                        //path contains arguments?
                        int dllIndex = fullRunDllPath.IndexOf(".dll", StringComparison.InvariantCultureIgnoreCase);
                        if (dllIndex > -1 && dllIndex + 4 != fullRunDllPath.Length)
                        {
                            newPath = fullRunDllPath.Substring(0, dllIndex + 4);

                            arguments = fullRunDllPath.Substring(dllIndex + 4);
                            //delete quotation marks
                            arguments = arguments.Trim(new char[] { '\"' });
                            //eliminate spaces
                            arguments = arguments.Trim(new char[] { ' ' });
                        }
                        //no arguments, and that is fine for rundll32.exe
                        //quotation marks and spaces are already trimed above
                        else
                        {
                            newPath = fullRunDllPath;
                        }
                    }
                }
                //no arguments, because it ends with the extension already
                //quotation marks and spaces are already trimed above
                else
                {
                    newPath = fullPath;
                }
            }
        }
    }
}
