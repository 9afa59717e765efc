using System;
using System.Collections.Generic;
using System.IO;

namespace DRVClean
{
    /// <summary>
    /// Age-based deletion over directory trees. Every item that passes the age test is logged and
    /// written to the CSV before its delete is tried.
    /// </summary>
    class FileScanner
    {
        // RECURSIVE FILE TRAVERSE
        public static void RecursiveFileTraverse(string baseDir, string fileExtension, int numDays, bool recursive)
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            // Any extension containing an asterisk matches all files; otherwise "log" becomes
            // "*.log". With a three-letter extension the framework pattern also matches longer
            // extensions starting with it.
            string fileTypes = "";
            if (fileExtension.Contains("*"))
            {
                fileTypes = "*";
            }
            else
            {
                fileTypes = "*." + fileExtension;
            }

            CoreLib.LogCOM(String.Format("searching {0} for files {1} older than {2} days...", baseDir, fileTypes, numDays), "INFO");
          
            // GetFiles is lazy, so each file is deleted while the walk is still in progress.
            foreach (var file in GetFiles(baseDir, fileTypes, recursive))
            {
                try
                {
                    // SET FILE INFO OBJECT
                    FileInfo info = new FileInfo(file);

                    // SKIP PATHS TOO LONG FOR THE FILE API
                    if (file.Length < 248)
                    {
                        // An item qualifies when both its creation and its last write time are at
                        // least numDays ago. With 7 days, a file created ten days ago but written
                        // today is kept.
                        if (info.CreationTime <= DateTime.Now.AddDays(-numDays) & info.LastWriteTime <= DateTime.Now.AddDays(-numDays))
                        {
                            // Size is bytes divided by 1024 twice and rounded to two places:
                            // 5,242,880 bytes is logged as 5.
                            CoreLib.LogCOM(String.Format("{0} {1}MB {2}", info.CreationTime, (float)Math.Round(info.Length / 1024f / 1024f, 2), info.FullName), "FILE");

                            // UPDATE FILE PATH
                            DRVars.filePath = info.FullName;

                            // Written before the delete, so the row is recorded even when the
                            // delete fails.
                            FileLogger.LogCSVData(String.Format("FILE,{0},{1},{2},", info.CreationTime, (float)Math.Round(info.Length / 1024f / 1024f, 2), info.FullName));

                            try
                            {
                                File.Delete(info.FullName);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        // RECURSIVE FOLDER TRAVERSE
        public static void RecursiveFolderTraverse(string baseDir, string searchTerm, int numDays, bool recursive)
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            CoreLib.LogCOM(String.Format("searching {0} for folders with {1} older than {2} days...", baseDir, searchTerm, numDays), "INFO");

            // GetFolders lists a folder's subfolders only after the caller has handled each
            // yielded one, so deleted folders are never descended into; folders too new are.
            foreach (var folder in GetFolders(baseDir, searchTerm, recursive))
            {
                try
                {
                    // SET FILE INFO OBJECT
                    DirectoryInfo info = new DirectoryInfo(folder);
                    
                    // SKIP PATHS TOO LONG FOR THE FILE API
                    if (folder.Length < 248)
                    {
                        // A folder is judged by its own timestamps only, both of which must be old
                        // enough, and the recursive delete removes its contents whatever their age.
                        if (info.CreationTime <= DateTime.Now.AddDays(-numDays) & info.LastWriteTime <= DateTime.Now.AddDays(-numDays))
                        {
                            CoreLib.LogCOM(String.Format("{0} {1}", info.CreationTime, info.FullName), "FOLDER");

                            // UPDATE FOLDER PATH
                            DRVars.folderPath = info.FullName;

                            FileLogger.LogCSVData(String.Format("FOLDER,{0},-,{1},", info.CreationTime, info.FullName));

                            try
                            {
                                Directory.Delete(info.FullName, true);
                                // One more attempt is made when the folder still exists after the
                                // first; failures of either are ignored.
                                if (Directory.Exists(info.FullName))
                                {
                                    Directory.Delete(info.FullName, true);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        // TAKE FILE OWNERSHIP IF NOT SYSTEM FILE
        public static void TakeFileOwnerShip(string filePath)
        {
            // Takes ownership, then grants Everyone full access; ECHO y answers the cacls
            // confirmation prompt. Neither command's outcome is checked.
            try
            {
                CoreVars.cmdString = "TAKEOWN /f \"" + filePath + "\"";
                CoreLib.CmdREADX(CoreVars.cmdString, false, false);

                CoreVars.cmdString = "ECHO y|cacls \"" + filePath + "\" /p everyone:f";
                CoreLib.CmdREADX(CoreVars.cmdString, false, false);
            }
            catch
            {

            }
        }

        // GETFILES RECURSIVE ITERATOR
        public static IEnumerable<string> GetFiles(string root, string searchPattern, bool recursive)
        {
            // *** INCLUDES UNAUTHORIZED ROOT FOLDERS (protected/encrypted) *** //

            // Data structure to hold names of subfolders to be
            // examined for files.
            Stack<string> pending = new Stack<string>();
            // A missing or unreadable root yields nothing: both listing calls are caught and the
            // loop ends.
            pending.Push(root);
            // Depth-first through a stack, so files come out in no sorted order.
            while (pending.Count != 0)
            {
                var path = pending.Pop();
                string[] next = null;
                try
                {
                    next = Directory.GetFiles(path, searchPattern);
                }
                catch
                {
                    // UNAUTHORIZED FOLDERS WILL SKIP
                }
                if (next != null && next.Length != 0)
                {
                    foreach (var file in next) yield return file;
                }
                try
                {
                    // Without recursion only the root itself is listed.
                    if (recursive)
                    {
                        next = Directory.GetDirectories(path);
                        foreach (var subdir in next) pending.Push(subdir);
                    }
                }
                catch
                {
                    // UNAUTHORIZED FOLDERS WILL SKIP
                }
                next = null;
            }
        }

        // GETFOLDERS RECURSIVE ITERATOR
        public static IEnumerable<string> GetFolders(string root, string searchPattern, bool recursive)
        {
            // *** INCLUDES UNAUTHORIZED ROOT FOLDERS (protected/encrypted) *** //

            // Data structure to hold names of subfolders to be
            // examined for files.
            Stack<string> pending = new Stack<string>();
            pending.Push(root);
            while (pending.Count != 0)
            {
                var path = pending.Pop();
                string[] next = null;
                try
                {
                    // With "*" this matches the same folders as the unfiltered listing below,
                    // which runs after the caller has acted on each yielded folder.
                    next = Directory.GetDirectories(path, searchPattern);
                }
                catch
                {
                    // UNAUTHORIZED FOLDERS WILL SKIP
                }
                if (next != null && next.Length != 0)
                {
                    foreach (var folder in next) yield return folder;
                }
                try
                {
                    if (recursive)
                    {
                        next = Directory.GetDirectories(path);
                        foreach (var subdir in next) pending.Push(subdir);
                    }
                }
                catch
                {
                    // UNAUTHORIZED FOLDERS WILL SKIP
                }
                next = null;
            }
        }
    }
}
