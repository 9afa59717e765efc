/*
 * Deletes old files and folders from fixed locations on the drive in DRVars.drvLetter. These are
 * temp, prefetch, recycle bin and log folders, dump files in the drive root, and .log files under
 * ProgramData. Each location goes through FileScanner twice, first deleting qualifying folders and
 * then qualifying files, each older than a given number of days. The Users and Documents and
 * Settings roots are then walked through UserWorker, which applies the same folder-then-file pairs
 * inside each profile. When the drive string contains C, the cleanmgr controller runs last.
 */
using System;
using System.IO;

namespace DRVClean
{
    class DRVWorker
    {
        /// <summary>
        /// Paths are built as drvLetter plus a backslash-led suffix, so "D:" gives D:\Windows\Temp\
        /// for the first pair. Folders go first so whole stale folders are removed at once. The
        /// file pass then catches old files left inside folders whose own timestamps were too new.
        /// </summary>
        public static void DRVCleanWorker()
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            // STANDARD ROOT CLEANING
            FileScanner.RecursiveFolderTraverse(DRVars.drvLetter + "\\Windows\\Temp\\", "*", 7, true);
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + @"\Windows\Temp\", "*", 7, true);
            FileScanner.RecursiveFolderTraverse(DRVars.drvLetter + "\\Temp\\", "*", 7, true);
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + @"\Temp\", "*", 7, true);
            FileScanner.RecursiveFolderTraverse(DRVars.drvLetter + "\\Windows\\Prefetch\\", "*", 7, true);
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + @"\Windows\Prefetch\", "*", 7, true);
            FileScanner.RecursiveFolderTraverse(DRVars.drvLetter + "\\$Recycle.bin\\", "*", 7, true);
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + @"\$Recycle.bin\", "*", 7, true);
            // System32 log files get a 60-day threshold rather than the 7 days used for temp data.
            FileScanner.RecursiveFolderTraverse(DRVars.drvLetter + "\\Windows\\System32\\LogFiles\\", "*", 60, true);
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + @"\Windows\System32\LogFiles\", "*", 60, true);
            // A 30-day threshold applies to these last two locations.
            FileScanner.RecursiveFolderTraverse(DRVars.drvLetter + "\\inetpub\\logs\\LogFiles\\", "*", 30, true);
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + @"\inetpub\logs\LogFiles\", "*", 30, true);
            FileScanner.RecursiveFolderTraverse(DRVars.drvLetter + "\\Windows\\LTSvc\\packages\\MP\\Ninite\\NiniteDownloads\\files\\", "*", 30, true);
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + @"\Windows\LTSvc\packages\MP\Ninite\NiniteDownloads\files\", "*", 30, true);

            // MEMORY DUMP CLEANING
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + "\\", "hdmp", 7, false);
            // Both dump calls pass recursive false, so only files directly in the drive root are
            // matched, and "dmp" becomes the pattern *.dmp.
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + "\\", "dmp", 7, false);

            // MiscLogs
            FileScanner.RecursiveFileTraverse(DRVars.drvLetter + "\\ProgramData\\", "log", 60, true);

            // USERS FOLDER CLEANING
            try
            {
                // Each profile root has its own try, so an error on Users does not stop the
                // Documents and Settings pass or the cleanmgr step. Any exception is dropped
                // silently.
                DirectoryInfo dirInfo = new DirectoryInfo(DRVars.drvLetter + "\\Users");
                if (dirInfo.Exists)
                {
                    UserWorker(DRVars.drvLetter + "\\Users");
                }
            }
            catch
            {

            }

            // DOCUMENTS AND SETTINGS FOLDER CLEANING
            try
            {
                // Same handling as the Users block, for the older profile root name.
                DirectoryInfo dirInfo = new DirectoryInfo(DRVars.drvLetter + "\\Documents and Settings");
                if (dirInfo.Exists)
                {
                    UserWorker(DRVars.drvLetter + "\\Documents and Settings");
                }
            }
            catch
            {

            }

            // IS OS DRIVE, RUN CLEANMGR
            if(DRVars.drvLetter.Contains("C") | DRVars.drvLetter.Contains("c"))
            {
                // The drive test uses Contains on the whole drive string, so "C:" and "c:" both
                // qualify.
                CleanMGRWorker.CleanMGRController();
                // Set only after CleanMGRController returns. If it throws, this line is skipped
                // and the exception leaves DRVCleanWorker, since this block has no try.
                DRVars.cleanMGRprocessed = true;
            }
        }
        /// <summary>
        /// Treats every immediate subdirectory of userRoot as a profile. It runs 7-day
        /// folder-then-file passes over its temp and Temporary Internet Files locations, then a
        /// recursive 60-day pass over all .log files in the profile. GetDirectories here is outside
        /// any try, but both callers wrap the call.
        /// </summary>
        public static void UserWorker(string userRoot)
        {         
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            // GET USER FOLDERS
            var usersDirectories = Directory.GetDirectories(userRoot);

            // Each profile has its own try, so an exception abandons the rest of that profile's
            // passes and moves on to the next profile.
            foreach (string userDir in usersDirectories)
            {
                try
                {
                    // Absent folders cost nothing: the scanner's enumerators catch the lookup
                    // error and yield no entries.
                    FileScanner.RecursiveFolderTraverse(userDir + @"\AppData\Local\Temp\", "*", 7, true);
                    FileScanner.RecursiveFileTraverse(userDir + @"\AppData\Local\Temp\", "*", 7, true);
                    FileScanner.RecursiveFolderTraverse(userDir + @"\AppData\LocalLow\Temp\", "*", 7, true);
                    FileScanner.RecursiveFileTraverse(userDir + @"\AppData\LocalLow\Temp\", "*", 7, true);
                    FileScanner.RecursiveFolderTraverse(userDir + @"\AppData\Roaming\Temp\", "*", 7, true);
                    FileScanner.RecursiveFileTraverse(userDir + @"\AppData\Roaming\Temp\", "*", 7, true);
                    FileScanner.RecursiveFolderTraverse(userDir + @"\AppData\Local\Microsoft\Windows\Temporary Internet Files\", "*", 7, true);
                    FileScanner.RecursiveFileTraverse(userDir + @"\AppData\Local\Microsoft\Windows\Temporary Internet Files\", "*", 7, true);
                    FileScanner.RecursiveFolderTraverse(userDir + @"\AppData\LocalLow\Microsoft\Windows\Temporary Internet Files\", "*", 7, true);
                    FileScanner.RecursiveFileTraverse(userDir + @"\AppData\LocalLow\Microsoft\Windows\Temporary Internet Files\", "*", 7, true);
                    FileScanner.RecursiveFolderTraverse(userDir + @"\AppData\Roaming\Microsoft\Windows\Temporary Internet Files\", "*", 7, true);
                    FileScanner.RecursiveFileTraverse(userDir + @"\AppData\Roaming\Microsoft\Windows\Temporary Internet Files\", "*", 7, true);
                    // The Local Settings pairs cover the older profile layout used under Documents
                    // and Settings.
                    FileScanner.RecursiveFolderTraverse(userDir + @"\Local Settings\Temp\", "*", 7, true);
                    FileScanner.RecursiveFileTraverse(userDir + @"\Local Settings\Temp\", "*", 7, true);
                    FileScanner.RecursiveFolderTraverse(userDir + @"\Local Settings\Temporary Internet Files\", "*", 7, true);
                    FileScanner.RecursiveFileTraverse(userDir + @"\Local Settings\Temporary Internet Files\", "*", 7, true);

                    // LOG CLEANER (DEEP FOLDER)
                    FileScanner.RecursiveFileTraverse(userDir + "\\", "log", 60, true);
                }
                catch
                {

                }               
            }
        }
    } 
}
