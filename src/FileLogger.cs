/*
 * Keeps the CSV record of deleted items at FileVars.appCSV. Program calls PurgeData and then
 * BuildCols, so each run starts a new file with a header row. LogCSVData appends one line per
 * call, opening and closing the file each time. Any write failure is dropped silently.
 */
using System;
using System.IO;

namespace DRVClean
{
    class FileLogger
    {
        // DELETE DATA FILE
        public static void PurgeData()
        {
            if (File.Exists(FileVars.appCSV))
            {
                File.Delete(FileVars.appCSV);
            }
        }

        // BUILD COLS IF FILE DOES NOT EXIST
        public static void BuildCols()
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            if (!File.Exists(FileVars.appCSV))
            {
                CoreLib.LogCOM("building CSV cols...", "INFO");
                LogCSVData("Type,Created,Size(MB),Path");
            }
        }

        // LOG PURGED FILE/FOLDER CSV DATA TO DATA FILE
        public static void LogCSVData(string dataVal)
        {
            try
            {
                StreamWriter w = new StreamWriter(FileVars.appCSV, true);
                w.WriteLine(dataVal);
                w.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
