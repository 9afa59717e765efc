using System;
using System.IO;
using System.Reflection;

namespace DRVClean
{
    public static class CoreVars //holds default and useful variables
    {
        #region SetVars
        public static string appTitle = "DRVClean"; //Name of the App
        public static string appVersion = "v3.2.1.0"; //Version of the App
        public static string[] cmdArgs; //arguments from the command line
        public static string opParam; //operational parameter when using arguments
        public static string logtoScreen = "yes";  //set to "yes" for details on console screen. //set to "no" to work silently.
        public static string colorScreen = "no";  //set to "yes" for COLOR details on console screen. //set to "no" to work silently.
        public static string singleSlashLiteral; //single slash string literal
        public static string doubleSlashLiteral; //double slash string literal helpful when passing strings to CMD files, not console
        //
        public static string appFilePrefix = appTitle; //generic __archive__, __log__, __etc__ files prefix
        /// <summary>
        /// Static initializers run top to bottom, so every path below is built from this value
        /// once, the first time CoreVars is touched. A failure here, such as a null entry assembly,
        /// surfaces as a TypeInitializationException on any later use of the class.
        /// </summary>
        public static string appRunPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); //path to where the program is being run
        public static string appDirCMD = appRunPath;  //conveys current app output directory when writing to files
        /// <summary>
        /// This is the forward-slash twin of appDirCMD. If the app runs from C:\Tools, this becomes
        /// "C:/Tools" while appDirCMD keeps "C:\Tools".
        /// </summary>
        public static string appDir = appDirCMD.Replace(@"\", "/");  //conveys current app output directory when writing to files
        public static string ArchiveDirCMD = appDirCMD + @"\archive";
        public static string ArchiveDir = appDir + "/archive";
        public static string userName; //current user's windows profile name
        public static string desktopPath;  //obtain desktop path
        public static string myDocPath;  //obtain mydocs path
        //
        public static string logPathCMD = appDirCMD; //can be a different directory than appDirCMD in the future
        public static string logPath = appDir; // same as above comment
        /// <summary>
        /// Each file below comes as a pair with the same name: one built on appDir with forward
        /// slashes, one built on appDirCMD with backslashes. For C:\Tools this gives
        /// "C:/Tools/DRVClean-log.txt" and "C:\Tools\DRVClean-log.txt".
        /// </summary>
        public static string logFile = appDir + @"/" + appFilePrefix + @"-log.txt"; //app log file
        public static string logFileCMD = appDirCMD + @"\" + appFilePrefix + @"-log.txt"; //app log file CMD
        public static string tempFile = appDir + @"/" + appFilePrefix + @"-temp.txt"; //general dump file
        public static string appData = appDir + @"/" + appFilePrefix + @"-data.txt"; //cmd info data file holder
        public static string appDataCMD = appDirCMD + @"\" + appFilePrefix + @"-data.txt"; //cmd info data file holder
        public static string appField = appDir + @"/" + appFilePrefix + @"-cField.txt"; // field data
        public static string appFieldCMD = appDirCMD + @"\" + appFilePrefix + @"-cField.txt"; // field data
        public static string appField2 = appDir + @"/" + appFilePrefix + @"-cField2.txt"; // field data 2
        public static string appFieldCMD2 = appDirCMD + @"\" + appFilePrefix + @"-cField2.txt";// field data 2
        public static string appError = appDir + @"/" + appFilePrefix + @"-errors.txt"; //app general error log file
        public static string appErrorCMD = appDirCMD + @"\" + appFilePrefix + @"-errors.txt"; //app general error log file
        //
        public static int waitTIME = 5000; //system wait time in milliseconds // keep upped for large criteria
        public static int appBitness; // application bitness 
        public static string osBitness;
        //
        public static string cmdString; //holder for the command to run (passed to inProcess('cmd /c ' & env:cmdString ....' )
        public static string sysName; //computer name of computer running the app
        public static string osBuild; //OS Build identifier single-core or multi-core numeric
        public static string osCaption; //Windows OS Caption
        public static string osFull; //Full name and version of the OS
        public static string osWin10Name; //full win10/win11 friendly name
        public static string osVersion; //windows version attribute of the OS
        public static string sysType; //virtual or bare-metal
        public static string osInceptDate; // date of when the OS was built
        public static string convertUTC; //miscellaneous use holder
        public static string fileName; //miscellaneous use holder
        public static string filePath; //miscellaneous use holder
        public static string regSubKey;
        public static string regGUID;
        public static string fileVersion; //miscellaneous use holder
        public static string psReadOutput; //holds results of powershell file output execution 
        public static string assimalatedText; //bulk text holder
        /// <summary>
        /// This and cmdReadExit start as empty strings rather than null, so they can be read or
        /// appended to before any command has run.
        /// </summary>
        public static string cmdReadOutput = ""; //a holder of console read output from a call to the OS
        public static string cmdReadExit = "";
        public static string cmdProcName; //process name for running CMD process
        public static int cmdProcId; //process ID for running CMD process

        #endregion

    }
}
