/*
 * Makes sure the Disk Cleanup tool exists in System32, then runs it unattended with a fixed set of
 * cleanup handlers selected. CleanMGRController is the entry point. It checks for cleanmgr.exe
 * and, if the file is absent, calls InstallCleanMGR. That method picks a source by matching the
 * WMIC OS caption text and copies the .exe and its English .mui through CleanMGRFileChecker. Once
 * the file is present, the controller clears one VolumeCaches key, writes the StateFlags0001 value
 * for each handler in both registry views, and starts cleanmgr with /sagerun:1. CleanMGRVars holds
 * the shared static paths and the installed flag.
 */
using System;
using System.IO;
using System.Reflection;

namespace DRVClean
{
    /// <summary>
    /// Static paths and flags shared by the worker methods. The fields are initialized once, the
    /// first time the class is touched.
    /// </summary>
    class CleanMGRVars
    {
        /// <summary>
        /// Set to true only by CleanMGRController. Because it is static, it stays true for later
        /// calls in the same process.
        /// </summary>
        public static bool isCleanMGRinstalled = false;
        /// <summary>
        /// The forward-slash form is only used with File.Exists, while the backslash form below is
        /// only used to build the command line.
        /// </summary>
        public static string cleanMGRpath = "C:/Windows/System32/cleanmgr.exe";
        public static string cleanMGRpathCMD = "C:\\Windows\\System32\\cleanmgr.exe";

        /// <summary>
        /// Fixed WinSxS component paths; each OS branch in InstallCleanMGR copies one .mui/.exe
        /// pair (or two pairs for 2008 non-R2) from here.
        /// </summary>
        public static string path2008x1mui = "C:\\Windows\\winsxs" +
            "\\amd64_microsoft-windows-cleanmgr.resources_31bf3856ad364e35_6.0.6001.18000_en-us_b9f50b71510436f2" +
            "\\cleanmgr.exe.mui";
        public static string path2008x2exe = "C:\\Windows\\winsxs" +
            "\\amd64_microsoft-windows-cleanmgr_31bf3856ad364e35_6.0.6001.18000_none_c962d1e515e94269" +
            "\\cleanmgr.exe";
        public static string path2008x3mui = "C:\\Windows\\winsxs" +
            "\\x86_microsoft-windows-cleanmgr.resources_31bf3856ad364e35_6.0.6001.18000_en-us_5dd66fed98a6c5bc" +
            "\\cleanmgr.exe.mui";
        public static string path2008x4exe = "C:\\Windows\\winsxs" +
            "\\x86_microsoft-windows-cleanmgr_31bf3856ad364e35_6.0.6001.18000_none_6d4436615d8bd133" +
            "\\cleanmgr.exe";

        public static string path2008R2mui = "C:\\Windows\\winsxs" +
            "\\amd64_microsoft-windows-cleanmgr.resources_31bf3856ad364e35_6.1.7600.16385_en-us_b9cb6194b257cc63" +
            "\\cleanmgr.exe.mui";
        public static string path2008R2exe = "C:\\Windows\\winsxs" +
            "\\amd64_microsoft-windows-cleanmgr_31bf3856ad364e35_6.1.7600.16385_none_c9392808773cd7da" +
            "\\cleanmgr.exe";

        public static string path2012mui = "C:\\Windows\\WinSxS" +
            "\\amd64_microsoft-windows-cleanmgr.resources_31bf3856ad364e35_6.2.9200.16384_en-us_b6a01752226afbb3" +
            "\\cleanmgr.exe.mui";
        public static string path2012exe = "C:\\Windows\\WinSxS" +
            "\\amd64_microsoft-windows-cleanmgr_31bf3856ad364e35_6.2.9200.16384_none_c60dddc5e750072a" +
            "\\cleanmgr.exe";

        /// <summary>
        /// These resolve under the folder holding the running assembly, so the 2012 R2 staging
        /// files land next to the executable rather than in the Windows tree.
        /// </summary>
        public static string path2012R2Dir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Assets\\os2012R2");
        public static string path2012R2mui = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Assets\\os2012R2\\cleanmgr.exe.mui");
        public static string path2012R2exe = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Assets\\os2012R2\\cleanmgr.exe");

        public static string path2016mui = "C:\\Windows\\WinSxS" +
            "\\amd64_microsoft-windows-cleanmgr.resources_31bf3856ad364e35_10.0.14393.0_en-us_8b4adb68af596a23" +
            "\\cleanmgr.exe.mui";
        public static string path2016exe = "C:\\Windows\\WinSxS" +
            "\\amd64_microsoft-windows-cleanmgr_31bf3856ad364e35_10.0.14393.0_none_9ab8a1dc743e759a" +
            "\\cleanmgr.exe";

        public static string path2019mui = "C:\\Windows\\WinSxS" +
            "\\amd64_microsoft-windows-cleanmgr.resources_31bf3856ad364e35_10.0.17763.1_en-us_4e9c59d2f0d031b8" +
            "\\cleanmgr.exe.mui";
        public static string path2019exe = "C:\\Windows\\WinSxS" +
            "\\amd64_microsoft-windows-cleanmgr_31bf3856ad364e35_10.0.17763.1_none_5e0a2046b5b53d2f" +
            "\\cleanmgr.exe";

        public static string path10mui = "C:\\Windows\\WinSxS" +
            "\\amd64_microsoft-windows-cleanmgr.resources_31bf3856ad364e35_10.0.18362.1_en-us_3033dfe915df349c" +
            "\\cleanmgr.exe.mui";
        public static string path10exe = "C:\\Windows\\WinSxS" +
            "\\amd64_microsoft-windows-cleanmgr_31bf3856ad364e35_10.0.18362.1_none_3fa1a65cdac44013" +
            "\\cleanmgr.exe";

        /// <summary>
        /// Filled with the raw WMIC output, but the branch tests in InstallCleanMGR read
        /// CoreVars.cmdReadOutput directly.
        /// </summary>
        public static string osName;

    }

    /// <summary>
    /// Installs and launches Disk Cleanup, and runs the registry edits it needs.
    /// </summary>
    class CleanMGRWorker
    {
        /// <summary>
        /// overall controller to make sure cleanmgr is installed. if not, we have to get it from WinSxS. The reason for this is that unless windows is released media, we cannot be certain that it exists. After installing the disk cleanup, the workflow could be parsed over to the CPM method of executing.
        /// </summary>
        public static void CleanMGRController()
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
            CoreLib.LogCOM("starting cleanmgr operations", "INFO");

            // File present means no copying; otherwise install and check the same path again, so
            // the flag reflects the real file and not whether a copy succeeded.
            if (File.Exists(CleanMGRVars.cleanMGRpath))
            {
                CoreLib.LogCOM("cleanmgr is installed", "INFO");
                CleanMGRVars.isCleanMGRinstalled = true;
            }
            else
            {
                CoreLib.LogCOM("cleanmgr is not installed. pulling from WinSxS or source...", "INFO");
                InstallCleanMGR();

                // If no OS branch matched or every copy failed, the flag stays false and the whole
                // registry and launch section below is skipped without a further log line.
                if (File.Exists(CleanMGRVars.cleanMGRpath))
                {
                    CoreLib.LogCOM("cleanmgr has been installed", "INFO");
                    CleanMGRVars.isCleanMGRinstalled = true;
                }
            }

            // Registry setup must finish before the launch, because the run reads its handler
            // selection from these keys.
            if (CleanMGRVars.isCleanMGRinstalled)
            {
                CoreLib.LogCOM("deleting compress old files sagerun key...", "REG");
                // The key is deleted before the handlers are written, and "Compress Old Files" is
                // not in the list below, so it ends up absent.
                DelRegKey();
                CoreLib.LogCOM("adding needed sagerun keys...", "REG");
                // Each name must match a subkey under VolumeCaches; REG ADD /f creates the subkey
                // when it is missing rather than failing.
                RegSAGE("Active Setup Temp Folders");
                RegSAGE("BranchCache");
                RegSAGE("Content Indexer Cleaner");
                RegSAGE("Delivery Optimization Files");
                RegSAGE("Device Driver Packages");
                RegSAGE("Downloaded Program Files");
                RegSAGE("GameNewsFiles");
                RegSAGE("GameStatisticsFiles");
                RegSAGE("GameUpdateFiles");
                RegSAGE("Internet Cache Files");
                RegSAGE("Offline Pages Files");
                RegSAGE("Old ChkDsk Files");
                RegSAGE("Previous Installations");
                RegSAGE("RetailDemo Offline Content");
                RegSAGE("Service Pack Cleanup");
                RegSAGE("Setup Log Files");
                RegSAGE("System error memory dump files");
                RegSAGE("System error minidump files");
                RegSAGE("Temporary Files");
                RegSAGE("Temporary Setup Files");
                RegSAGE("Temporary Sync Files");
                RegSAGE("Thumbnail Cache");
                RegSAGE("Update Cleanup");
                RegSAGE("Upgrade Discarded Files");
                RegSAGE("Windows Defender");
                RegSAGE("Windows Error Reporting Archive Files");
                RegSAGE("Windows Error Reporting Queue Files");
                RegSAGE("Windows Error Reporting System Archive Files");
                RegSAGE("Windows Error Reporting System Queue Files");
                RegSAGE("Windows Error Reporting Temp Files");
                RegSAGE("Windows ESD installation files");
                RegSAGE("Windows Upgrade Log Files");

                // Further handler names, handled the same way as the list above.
                RegSAGE("Memory Dump Files");
                RegSAGE("Remote Desktop Cache Files");
                RegSAGE("Temporary Offline Files");
                RegSAGE("WebClient and WebPublisher Cache");
                RegSAGE("Microsoft Office Temp Files");

                CoreLib.LogCOM("launching CleanMGR...", "CMGR");
                // The 1 in /sagerun:1 pairs with the StateFlags0001 value name written by RegSAGE.
                // Changing one without the other selects no handlers.
                CoreLib.CmdREADX(CleanMGRVars.cleanMGRpathCMD + " /sagerun:1", true);

                // Logged whenever the launch branch ran; the code does not check what the command
                // returned.
                CoreLib.LogCOM("All done with time loop", "PROG");
            }
        }

        /// <summary>
        /// if cleanmgr is not installed, we need to pull files from winsxs, paste them to system32 and the en-US dir.
        /// </summary>
        public static void InstallCleanMGR()
        {
            // The caption text is matched with case-sensitive Contains, and the branches are
            // separate ifs, so each caption runs every branch whose tests it passes. For example,
            // "Microsoft Windows Server 2008 R2 Standard" contains "2008" and "R2", so only the
            // 2008 R2 branch runs.
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            //this means the cleanmgr file doesnt exists. We need to determine the OS so that we can pull the right files from WinSxS
            CoreLib.CmdREADX("WMIC os get Caption /value 2>NUL");
            // The branch tests below read CoreVars.cmdReadOutput as the WMIC caption output. If
            // the caption matches none of them, nothing is copied and the controller's recheck
            // finds no file.
            CleanMGRVars.osName = CoreVars.cmdReadOutput;

            //no r2, so we need to pull in this hard to get order specific nt4 type os files from the winsxs space, needs all 4
            if (CoreVars.cmdReadOutput.Contains("2008") && !CoreVars.cmdReadOutput.Contains("R2"))
            {
                CoreLib.LogCOM("2008 non-R2 detected. extracting from WinSxS...", "WinSxS");
                // The .mui files go to en-US, so the restored tool gets English resources only.
                // The x86 files are copied first, so on 64-bit systems the amd64 files replace them.
                CleanMGRFileChecker(CleanMGRVars.path2008x3mui, @"C:\Windows\System32\en-US");
                // The .mui file is copied to the en-US folder and the .exe to System32, because
                // CleanMGRFileChecker keeps the source file name.
                CleanMGRFileChecker(CleanMGRVars.path2008x4exe, @"C:\Windows\System32");
                CleanMGRFileChecker(CleanMGRVars.path2008x1mui, @"C:\Windows\System32\en-US");
                CleanMGRFileChecker(CleanMGRVars.path2008x2exe, @"C:\Windows\System32");
            }

            //2008    r2 has those files in winsxs to a compat level
            if (CoreVars.cmdReadOutput.Contains("2008") && CoreVars.cmdReadOutput.Contains("R2"))
            {
                CoreLib.LogCOM("2008 R2 detected. extracting from WinSxS...", "WinSxS");
                // A single amd64 pair is copied here.
                CleanMGRFileChecker(CleanMGRVars.path2008R2mui, @"C:\Windows\System32\en-US");
                CleanMGRFileChecker(CleanMGRVars.path2008R2exe, @"C:\Windows\System32");
            }

            //2012 non-r2 is present, pull from winsxs
            if (CoreVars.cmdReadOutput.Contains("2012") && !CoreVars.cmdReadOutput.Contains("R2"))
            {
                CoreLib.LogCOM("2012 non-R2 detected. extracting from WinSxS...", "WinSxS");
                // Same pattern as the R2 branch above; the R2 test is what keeps the two 2012
                // branches apart.
                CleanMGRFileChecker(CleanMGRVars.path2012mui, @"C:\Windows\System32\en-US");
                CleanMGRFileChecker(CleanMGRVars.path2012exe, @"C:\Windows\System32");
            }

            //2012r2 has no winsxs equivalent. need to pull from the embedded resources
            if (CoreVars.cmdReadOutput.Contains("2012") && CoreVars.cmdReadOutput.Contains("R2"))
            {
                CoreLib.LogCOM("2012 R2 detected. extracting from src...", "SRC");

                try
                {
                    // The staging folder must exist before File.Create, which does not create
                    // parent directories.
                    if (!Directory.Exists(CleanMGRVars.path2012R2Dir))
                    {
                        Directory.CreateDirectory(CleanMGRVars.path2012R2Dir);
                    }

                    // Extraction is skipped when a staged copy already exists, so a later run
                    // reuses the files it wrote before.
                    if (!File.Exists(CleanMGRVars.path2012R2mui))
                    {
                        // The resource name must match the embedded path exactly. If it does not,
                        // GetManifestResourceStream returns null and the Seek throws into the
                        // catch before any file is created.
                        Stream muiResource = Assembly.GetExecutingAssembly().GetManifestResourceStream("DRVClean.Assets.os2012R2.cleanmgr.exe.mui");
                        muiResource.Seek(0, SeekOrigin.Begin);
                        using (muiResource)
                        using (FileStream fstrm = File.Create(CleanMGRVars.path2012R2mui))
                        {
                            // The using closes the file before the copy into System32, which
                            // reads it.
                            muiResource.CopyTo(fstrm);
                        }
                    }

                    // Same extraction pattern as the .mui above, using the .exe resource name.
                    if (!File.Exists(CleanMGRVars.path2012R2exe))
                    {
                        Stream exeResource = Assembly.GetExecutingAssembly().GetManifestResourceStream("DRVClean.Assets.os2012R2.cleanmgr.exe");
                        exeResource.Seek(0, SeekOrigin.Begin);
                        using (exeResource)
                        using (FileStream fstrm = File.Create(CleanMGRVars.path2012R2exe))
                        {
                            exeResource.CopyTo(fstrm);
                        }
                    }

                    // Copies from the staging folder run only if both extractions got through,
                    // since any exception jumps straight to the catch.
                    CleanMGRFileChecker(CleanMGRVars.path2012R2mui, @"C:\Windows\System32\en-US");
                    CleanMGRFileChecker(CleanMGRVars.path2012R2exe, @"C:\Windows\System32");

                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so InstallCleanMGR goes on to the
                    // remaining branch tests.
                    CoreLib.LogCOM(string.Format("2012R2 src extraction error: {0}", e), "ERROR");
                }
            }

            //2016 is in winsxs
            if (CoreVars.cmdReadOutput.Contains("2016"))
            {
                // The 2016 and 2019 tests do not check for R2, so any caption containing the year
                // takes that branch.
                CoreLib.LogCOM("2016 detected. extracting from WinSxS...", "WinSxS");
                CleanMGRFileChecker(CleanMGRVars.path2016mui, @"C:\Windows\System32\en-US");
                CleanMGRFileChecker(CleanMGRVars.path2016exe, @"C:\Windows\System32");
            }

            if (CoreVars.cmdReadOutput.Contains("2019"))
            {
                CoreLib.LogCOM("2019 detected. extracting from WinSxS...", "WinSxS");
                CleanMGRFileChecker(CleanMGRVars.path2019mui, @"C:\Windows\System32\en-US");
                CleanMGRFileChecker(CleanMGRVars.path2019exe, @"C:\Windows\System32");
            }
        }

        /// <summary>
        /// simple copy method
        /// </summary>
        public static void CleanMGRFileChecker(string srcPath, string destFolder)
        {
            // The destination keeps the source file name. For example, path2016mui with destFolder
            // System32\en-US becomes C:\Windows\System32\en-US\cleanmgr.exe.mui.
            string file = Path.GetFileName(srcPath);
            string destPath = Path.Combine(destFolder, file);
            try
            {
                CoreLib.LogCOM("copying: " + srcPath + "\r\n" + "to: " + destFolder, "INFO");
                // Overwrite is true, so an existing file at the destination is replaced.
                File.Copy(srcPath, destPath, true);
            }
            catch (Exception e)
            {
                // Failures such as a missing source or a missing destination folder are only
                // logged. The caller carries on, and the controller's File.Exists recheck is the
                // real test.
                CoreLib.LogCOM(string.Format("error while copying: {0}", e), "ERROR");
            }
        }

        /// <summary>
        /// sometimes this key exists and will remove 2 -3 pages of cleanmgr results. If summary of results are missing, this is a possible reason why
        /// </summary>
        public static void DelRegKey()
        {
            // The same key is handled in both the 32-bit and 64-bit registry views, because either
            // view may hold it.
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            // /va removes all values under the key without removing the key itself.
            string removeKeyCOM = "REG DELETE " +
                "\"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\VolumeCaches\\Compress Old Files\" " +
                "/va " +
                "/f " +
                "/reg:32";
            // The command's result is not checked, so a missing key does not stop the later steps.
            CoreLib.CmdREADX(removeKeyCOM);
            removeKeyCOM = "REG DELETE " +
                "\"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\VolumeCaches\\Compress Old Files\" " +
                "/va " +
                "/f " +
                "/reg:64";
            CoreLib.CmdREADX(removeKeyCOM);

            // This second pair deletes the key itself in each view.
            removeKeyCOM = "REG DELETE " +
                "\"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\VolumeCaches\\Compress Old Files\" " +
                "/f " +
                "/reg:32";
            CoreLib.CmdREADX(removeKeyCOM);
            removeKeyCOM = "REG DELETE " +
                "\"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\VolumeCaches\\Compress Old Files\" " +
                "/f " +
                "/reg:64";
            CoreLib.CmdREADX(removeKeyCOM);
        }

        /// <summary>
        /// generic registry key loader. with a define for item name in the end
        /// </summary>
        public static void RegSAGE(string regKey)
        {
            // The handler name is placed inside the quoted key path, so names with spaces stay one
            // argument.
            string setKeyCOM = "REG ADD " +
                "\"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\VolumeCaches\\" + regKey + "\" " +
                "/t REG_DWORD /v StateFlags0001 /d 2 " +
                "/f " +
                "/reg:32";
            // The same DWORD is written to the 32-bit view and then the 64-bit view, so the
            // setting is present in both.
            CoreLib.CmdREADX(setKeyCOM);
            setKeyCOM = "REG ADD " +
                "\"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\VolumeCaches\\" + regKey + "\" " +
                "/t REG_DWORD /v StateFlags0001 /d 2 " +
                "/f " +
                "/reg:64";
            // Like DelRegKey, the command result is not checked, so a failed write only shows up
            // as a handler left unselected.
            CoreLib.CmdREADX(setKeyCOM);
        }
    }
}
