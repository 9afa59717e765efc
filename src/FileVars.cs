/*
 * Builds two data CSV paths from CoreVars directories and file prefix.
 */
namespace DRVClean
{
    class FileVars
    {
        public static string appCSV = CoreVars.appDir + @"/" + CoreVars.appFilePrefix + "-data.csv";
        public static string appCSVCMD = CoreVars.appDirCMD + @"\" + CoreVars.appFilePrefix + "-data.csv";
    }
}
