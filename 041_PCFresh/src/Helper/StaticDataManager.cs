/*
 * Deletes files and directory trees on disk, logging each failure instead of throwing it.
 * RecursivelyDeleteFilesOrDirectories goes depth-first: it descends into every subdirectory that
 * is not a reparse point, deletes the current directory's files, then removes the directory
 * itself; a path that is a file is simply deleted. RecursivelyDeleteFiles walks the same way but
 * removes only files and keeps all folders. Both pass one visited-path collection through the
 * recursion so a path is handled once, and both delete files through DeleteFile, which clears
 * attributes first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PCFresh.Helper
{
   
    public  class StaticDataManager 
    {

        /// <summary>
        /// Starts a walk with a fresh, empty visited list.
        /// </summary>
        public static void RecursivelyDeleteFilesOrDirectories(string dir)
        {

            RecursivelyDeleteFilesOrDirectories(dir, new System.Collections.Generic.List<string>() );
        }
        public static void RecursivelyDeleteFilesOrDirectories(string dir, List<string> alreadyVisitedDirs)
        {

            try
            {

                // Visited paths are compared as exact strings, so the same folder spelled
                // differently counts as new.
                if (alreadyVisitedDirs.Contains(dir))
                {

                    return;

                }   //if;


                alreadyVisitedDirs.Add(dir);

                if (Directory.Exists(dir))
                {

                    try
                    {

                        foreach (var subDir in Directory.GetDirectories(dir))
                        {
                            try
                            {

                                DirectoryInfo di = new DirectoryInfo(subDir);           //is symbolic link?
                                // Reparse points such as symbolic links and junctions are skipped,
                                // so the walk neither follows them into their targets nor removes
                                // them.
                                if ((di.Attributes & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
                                {
                                    RecursivelyDeleteFilesOrDirectories(subDir, alreadyVisitedDirs);
                                }   //if

                            }
                            catch (Exception e)

                            {
                                // A failure on one subdirectory is logged and the loop moves on to
                                // the next one.
                                AbDefault.AbstractApplication.Log.Info(e.Message);

                            }
                        }   //for
                    }

                    catch (Exception ex1)
                    {
                        AbDefault.AbstractApplication.Log.Info(ex1.Message);

                    }




                    // Runs after the subdirectory loop, so for C:\T holding S\f and g the order is
                    // f, S, g, then T.
                    foreach (var fileInDir in Directory.GetFiles(dir))
                    {
                        try
                        {
                            DeleteFile(fileInDir);

                        }
                        catch (Exception e)
                        {
                            AbDefault.AbstractApplication.Log.Info(e.Message);
                        }
                    }   //for


                    try
                    {

                        // Directory.Delete is not recursive, so this succeeds only if every child
                        // was removed; otherwise the exception is logged.
                        DeleteDir(dir);

                    }
                    
                    catch (Exception e2)
                    {
                        AbDefault.AbstractApplication.Log.Info(e2.Message);

                    }
                    // Skips the file branch below, since the path was a directory.
                    return;
                }   //if folder


                // Lets the same entry point delete a single file.
                if (File.Exists(dir))
                {
                    DeleteFile(dir);
                }   //if file






            }

            catch (Exception e)
            {
                AbDefault.AbstractApplication.Log.Info(e.Message);
            }

        }   //RecursivelyDeleteFilesOrDirectories



        /// <summary>
        /// Same depth-first walk, but only files are deleted and every directory stays. A missing
        /// path returns before it is added to visitedDirs.
        /// </summary>
        public static void RecursivelyDeleteFiles(string dir, ICollection<string> visitedDirs)
        {

            try
            {


                if (visitedDirs.Contains(dir))
                {
                    return;

                }

                if (!Directory.Exists(dir))
                {
                    return;
                }



                visitedDirs.Add(dir);


                //subfolders
                foreach (var subDir in Directory.GetDirectories(dir))
                {


                    // Unlike the method above, an exception here has no per-subdirectory catch, so
                    // it reaches the outer catch and ends the walk of this directory.
                    DirectoryInfo di = new DirectoryInfo(subDir);           //is symbolic link?
                    if ((di.Attributes & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
                    {
                        RecursivelyDeleteFiles(subDir, visitedDirs);
                    }
                }   //for



                //files
                foreach (var fileInDir in Directory.GetFiles(dir))
                {
                    try
                    {
                        DeleteFile(fileInDir);

                    }
                    catch (Exception e)
                    {
                        AbDefault.AbstractApplication.Log.Info(e.Message);
                    }
                }   //for


            }


            catch (Exception e)
            {
                AbDefault.AbstractApplication.Log.Info(e.Message);
            }


        }



        /// <summary>
        /// Removes the file's "read-only" flag
        /// </summary>
        /// <param name="path">the path of the file</param>
        public static void RemoveFileWriteProtection(string path)
        {

            if (!File.Exists(path)) return;       //no file

            try
            {

                // Normal replaces all attributes, clearing read-only along with hidden and system.
                File.SetAttributes(path, FileAttributes.Normal);

            }

            catch (Exception e)
            {
                AbDefault.AbstractApplication.Log.Info(e.Message);
            }




        }   //RemoveFileWriteProtection


        /// <summary>
        /// Deletes the file
        /// </summary>
        /// <param name="filename"></param>
        public static void DeleteFile(string filename)
        {

            if (!File.Exists(filename)) return;    //no file

            // File.Delete throws on a read-only file, so the attribute is cleared first; failures
            // there are only logged, while File.Delete's exceptions reach the caller.
            RemoveFileWriteProtection(filename);        //remove protection

            File.Delete(filename);



        }   //RemoveFile



        /// <summary>
        /// Deletes the dir
        /// </summary>
        /// <param name="path"></param>
        public static void DeleteDir(string path)
        {

            if (!Directory.Exists(path)) return;

            Directory.Delete(path);



        }   //RemoveDir




    }   //class
}   //ns
