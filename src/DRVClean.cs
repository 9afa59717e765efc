using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Timers;

namespace DRVClean
{
    public class DRVars
    {
        /// <summary>
        /// name of drive volume
        /// </summary>
        public static string fileName;

        /// <summary>
        /// path of the last file purged
        /// </summary>
        public static string filePath;

        /// <summary>
        /// path of the last folder purged
        /// </summary>
        public static string folderPath;

        /// <summary>
        /// target declared in param
        /// </summary>
        public static string drvTarget;

        /// <summary>
        /// default or param declared list of volumes to enum and cleanup
        /// </summary>
        public static string drvVolumeList;

        /// <summary>
        /// the drive letter (example C:)
        /// </summary>
        public static string drvLetter;

        /// <summary>
        /// This is the drive letter without the colon, e.g. "C" for "C:", used to look it up in
        /// drvVolumeList.
        /// </summary>
        public static string drvLetter_nocolon;

        /// <summary>
        /// the drive description from WMI
        /// </summary>
        public static string drvDescription;

        /// <summary>
        /// the drive filesystem type, ntfs, fat, cd, etc
        /// </summary>
        public static string drvFileSystem;

        /// <summary>
        /// drive free space data in bytes from WMI when processing begins (string)
        /// </summary>
        public static string drvFreeSpace_STARTstr;

        /// <summary>
        /// drive free space data in bytes from WMI when processing begins (float)
        /// </summary>
        public static float drvFreeSpace_START;

        /// <summary>
        /// drive free space in bytes calculated into mb
        /// </summary>
        public static float drvFreeSpace_STARTmb;

        /// <summary>
        /// drive free space in bytes calculated into gb
        /// </summary>
        public static float drvFreeSpace_STARTgb;

        /// <summary>
        /// drive free space data in bytes from WMI when processing finishes (string)
        /// </summary>
        public static string drvFreeSpace_ENDstr;

        /// <summary>
        /// drive free space data in bytes from WMI when processing finishes (float)
        /// </summary>
        public static float drvFreeSpace_END;

        /// <summary>
        /// drive free space in bytes calculated into mb
        /// </summary>
        public static float drvFreeSpace_ENDmb;

        /// <summary>
        /// drive free space in bytes calculated into gb
        /// </summary>
        public static float drvFreeSpace_ENDgb;

        public static float drvFreeSpace_CLEANED;
        public static float drvFreeSpace_CLEANEDmb;
        public static float drvFreeSpace_CLEANEDgb;

        public static List<string> drvFreeSpaceList_Collated;
        public static string drvFreeSpace_Collated;

        /// <summary>
        /// innocent little globval result from cleanmgr execution done by the worker methods class
        /// </summary>
        public static bool cleanMGRprocessed;

    }

    class DRVProcessor
    {
        public static int seconds;

        /// <summary>
        /// opening method for the drv class. will parse drives from this class to the next class if we need to append the target
        /// </summary>
        public static void DRVController()
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            //insert default value for parsing drives that arent empty or special
            DRVars.drvVolumeList = "CDEFGHIJKLMNOPQRSTUVWXYZ";

            //if target is declared, assign the target to the driveletter property
            if (!string.IsNullOrEmpty(DRVars.drvTarget))
            {
                // A target with no letter is ignored, and all drives are processed instead.
                if (DRVars.drvTarget.Any(Char.IsLetter))
                {
                    // This skips the "FAILED" sentinel that is set when no -drive was given.
                    if (!DRVars.drvTarget.Contains("FAIL"))
                    {
                        CoreLib.LogCOM("target drive declared in param: " + DRVars.drvTarget, "TARGET");
                        if (DRVars.drvTarget.Contains(":"))
                        {
                            DRVars.drvTarget = DRVars.drvTarget.Replace(":", "");
                        }
                        // The target replaces the whole list, so "-drive DE" selects both D and E.
                        // The check is a Contains on letters, so lowercase letters do not match
                        // uppercase drive names.
                        DRVars.drvVolumeList = DRVars.drvTarget;
                    }
                }
            }
            CoreLib.LogCOM(DRVars.drvVolumeList, "TARGET");

            //scan drive method will return a full list. it will be processed after and then parsed back to windows
            List<DRVStorageSpaceObj> collatedDriveList = DriveScanner();
            List<string> exportResultList = new List<string>();

            foreach (DRVStorageSpaceObj results in collatedDriveList)
            {
                // The value is rounded to two decimals for export, e.g. 1536.4567 becomes 1536.46.
                // Negative results stay at their default of 0.
                results.drvFreeSpace_CLEANEDmb = (float)Math.Round(results.drvFreeSpace_CLEANEDmb, 2);
                exportResultList.Add(string.Format("{0} {1} MB",results.drvLetter, results.drvFreeSpace_CLEANEDmb));
            }

            DRVars.drvFreeSpace_Collated = string.Join(" | ", exportResultList);
            CoreLib.LogCOM("Exporting results: " + DRVars.drvFreeSpace_Collated, "DATA");
            CoreLib.FieldExport(DRVars.drvFreeSpace_Collated);
        }

        /// <summary>
        /// Each call adds a new handler and starts a timer that increments the shared seconds
        /// counter once every 1000 ms.
        /// </summary>
        public static System.Timers.Timer createTimer()
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            System.Timers.Timer timer = new System.Timers.Timer();
            //defines the response for the elapsed tick of the timer being true
            timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            timer.Interval = 1000;
            timer.Enabled = true;

            return timer;
        }

        /// <summary>
        /// method for when the timer tick comes by
        /// </summary>
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            seconds++;
        }


        /// <summary>
        /// enum system drives.  Calls the validate method
        /// </summary>
        public static List<DRVStorageSpaceObj> DriveScanner()
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            // The collated list is rebuilt on each scan and filled by GetFreeSpace_CLEANED.
            DRVars.drvFreeSpaceList_Collated = new List<string>();


            DRVars.drvLetter = "";
            DRVars.drvLetter_nocolon = "";

            CoreLib.LogCOM("getting drive info from WMI...", "INFO");
            try
            {
                int counter = 0;
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_LogicalDisk");

                List<DRVStorageSpaceObj> results_START = new List<DRVStorageSpaceObj>();
                List<DRVStorageSpaceObj> results_END = new List<DRVStorageSpaceObj>();

                using (searcher)
                using (ManagementObjectCollection disks = searcher.Get())
                foreach (ManagementObject queryObj in disks)
                {
                    // The drive-related statics are overwritten for every disk, so
                    // IsDriveValidated only reads the current disk's values.
                    DRVars.drvLetter = queryObj["Name"].ToString();

                    // Names without a colon keep the previous drvLetter_nocolon value.
                    if (DRVars.drvLetter.Contains(":"))
                    {
                        DRVars.drvLetter_nocolon = DRVars.drvLetter.Replace(":", "");
                    }

                    CoreLib.LogCOM($"Track {counter}", "INFO");
                    counter++;

                    DRVars.drvDescription = queryObj["Description"].ToString();
                    try
                    {
                        // FileSystem is null for empty media, so ToString throws, and a null value
                        // here marks the drive invalid.
                        DRVars.drvFileSystem = queryObj["FileSystem"].ToString();
                    }
                    catch (Exception)
                    {
                        DRVars.drvFileSystem = null;
                    }

                    if (IsDriveValidated())
                    {
                        // Free space is measured for every drive before any cleanup runs, so each
                        // baseline is taken before cleanmgr touches any volume.
                        DRVStorageSpaceObj Results_START_Base = GetFreeSpace_START(DRVars.drvLetter);
                        Results_START_Base.drvDescription = DRVars.drvDescription;
                        results_START.Add(Results_START_Base);
                    }
                }

                foreach (DRVStorageSpaceObj wmiStart_instance in results_START)
                {
                    try
                    {
                        CoreLib.LogCOM("-----------------------------------", "DRIVE");
                        CoreLib.LogCOM("Detected Drive: " + wmiStart_instance.drvLetter, "DRIVE");
                        CoreLib.LogCOM("-----------------------------------", "DRIVE");
                        CoreLib.LogCOM("Description: " + wmiStart_instance.drvDescription, "DRIVE");

                        DRVars.drvLetter = wmiStart_instance.drvLetter;

                        //begin cleanup process based on os and other factors
                        DRVWorker.DRVCleanWorker();

                        //after cleanup, measure the change and send off to eventlog
                        DRVStorageSpaceObj Results_END_Base = GetFreeSpace_END(wmiStart_instance, DRVars.drvLetter);
                        // The END reading must be taken before CLEANED, because CLEANED subtracts
                        // START from END.
                        Results_END_Base = GetFreeSpace_CLEANED(Results_END_Base);

                        results_END.Add(Results_END_Base);
                    }
                    catch (Exception e)
                    {
                        CoreLib.LogCOM($"An error occurred while querying WMI data: {e.Message}", "ERROR");
                    }
                }
                return results_END;
            }
            catch (ManagementException e)
            {
                CoreLib.LogCOM($"An error occurred while querying WMI data: {e.Message}", "ERROR");
            }

            return new List<DRVStorageSpaceObj>();
        }

        /// <summary>
        /// poll disk space values before running cleanup
        /// </summary>
        public static DRVStorageSpaceObj GetFreeSpace_START(string DriveLetter)
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
            DRVStorageSpaceObj tempobj = new DRVStorageSpaceObj();
            tempobj.drvFreeSpace_STARTstr = CurrentFreeSpace(DriveLetter);

            if (!tempobj.drvFreeSpace_STARTstr.Contains("fail"))
            {
                // float has about 7 significant digits, so on large disks the byte count and the
                // differences computed from it lose precision.
                tempobj.drvFreeSpace_START = float.Parse(tempobj.drvFreeSpace_STARTstr, CultureInfo.InvariantCulture); //parse final value string to float, bytes
                // Bytes are converted to MB by dividing by 1024 twice. For example, 10737418240
                // bytes gives 10240 MB, which is 10 GB.
                tempobj.drvFreeSpace_STARTmb = tempobj.drvFreeSpace_START / 1024 / 1024;
                tempobj.drvFreeSpace_STARTgb = tempobj.drvFreeSpace_STARTmb / 1024;
                tempobj.drvLetter = DriveLetter;
                CoreLib.LogCOM($"{(float)Math.Round(tempobj.drvFreeSpace_STARTmb, 2)} MB Free Space", "START");
                CoreLib.LogCOM($"{(float)Math.Round(tempobj.drvFreeSpace_STARTgb, 2)} GB Free Space", "START");
            }
            else
            {
                CoreLib.LogCOM("WMI free space failure", "ERROR");
            }

            // On failure the object is returned with no drvLetter set, and it still goes into the
            // results list.
            return tempobj;
        }

        /// <summary>
        /// poll disk space free after cleanmgr launch and cleanup has executed
        /// </summary>
        public static DRVStorageSpaceObj GetFreeSpace_END(DRVStorageSpaceObj inputobj, string DriveLetter)
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            inputobj.drvFreeSpace_ENDstr = CurrentFreeSpace(DriveLetter);
            if (!inputobj.drvFreeSpace_ENDstr.Contains("fail"))
            {
                inputobj.drvFreeSpace_END = float.Parse(inputobj.drvFreeSpace_ENDstr, CultureInfo.InvariantCulture); //parse final value string to float, bytes
                inputobj.drvFreeSpace_ENDmb = inputobj.drvFreeSpace_END / 1024 / 1024;
                inputobj.drvFreeSpace_ENDgb = inputobj.drvFreeSpace_ENDmb / 1024;
                CoreLib.LogCOM($"{(float)Math.Round(inputobj.drvFreeSpace_ENDmb, 2)} MB Free Space", "END");
                CoreLib.LogCOM($"{(float)Math.Round(inputobj.drvFreeSpace_ENDgb, 2)} GB Free Space", "END");
            }
            else
            {
                CoreLib.LogCOM("WMI free space failure", "ERROR");
            }

            return inputobj;
        }

        /// <summary>
        /// subtract the before and after disk values and log that
        /// </summary>
        public static DRVStorageSpaceObj GetFreeSpace_CLEANED(DRVStorageSpaceObj inputobj)
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            // This is the number of bytes freed. If END is 5368709120 and START is 4294967296, the
            // result is 1073741824 bytes, which is 1024 MB.
            inputobj.drvFreeSpace_CLEANED = inputobj.drvFreeSpace_END - inputobj.drvFreeSpace_START;

            // Zero or negative changes, such as space used by other processes, are reported as 0
            // MB.
            if (inputobj.drvFreeSpace_CLEANED > 0)
            {
                inputobj.drvFreeSpace_CLEANEDmb = inputobj.drvFreeSpace_CLEANED / 1024 / 1024;
                inputobj.drvFreeSpace_CLEANEDgb = inputobj.drvFreeSpace_CLEANEDmb / 1024;
                CoreLib.LogCOM($"{(float)Math.Round(inputobj.drvFreeSpace_CLEANEDmb, 2)} MB Space Cleaned", "CLEAN");

                // The global drvLetter set by the caller is used here, not the object's own
                // letter.
                DRVars.drvFreeSpaceList_Collated.Add(string.Format("{0} {1} MB", DRVars.drvLetter, (float)Math.Round(inputobj.drvFreeSpace_CLEANEDmb, 2)));
            }
            else
            {
                CoreLib.LogCOM("0 MB Space Cleaned", "CLEAN");
                DRVars.drvFreeSpaceList_Collated.Add(DRVars.drvLetter + " 0 MB");
            }

            return inputobj;
        }

        /// <summary>
        /// get number only of string of current drive free space
        /// </summary>
        public static string CurrentFreeSpace(string drvLetter)
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
            // The "fail" sentinel is returned when no disk name matches exactly, for example
            // because of a missing colon.
            string freespace = "fail";

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_LogicalDisk");
            using (searcher)
            using (ManagementObjectCollection disks = searcher.Get())
            foreach (ManagementObject queryObj in disks)
            {
                if (drvLetter == queryObj["Name"].ToString())
                {
                    // The loop does not break, so the last matching disk wins. FreeSpace is a byte
                    // count in string form.
                    freespace = queryObj["FreeSpace"].ToString();
                }
            }

            return freespace;
        }

        /// <summary>
        /// check drive diout for easy validation
        /// </summary>
        public static bool IsDriveValidated()
        {
            // An empty drvLetter_nocolon matches any list, because every string contains "".
            if (DRVars.drvVolumeList.Contains(DRVars.drvLetter_nocolon))
            {
                // Only disks whose description contains "Local Fixed" and that report a file
                // system are accepted. This excludes network, removable, and empty optical drives.
                if (DRVars.drvDescription.Contains("Local Fixed") & !string.IsNullOrEmpty(DRVars.drvFileSystem))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
