using System;

namespace DRVClean
{
    class Program
    {
        // MAIN PROGRAM CONTROLLER
        static void Main(string[] args)
        {
            // SET VARS //
            CoreLib.PurgeLOG();
            CoreLib.PurgeDATA();
            CoreLib.SetENVIRON();
            CoreVars.cmdArgs = Environment.GetCommandLineArgs();

            // PARAM PROCESSOR //
            ParamProcessor.ParamSetOpt(CoreVars.cmdArgs);
            ParamProcessor.ParamSetVars();

            // FILE OPS //
            FileLogger.PurgeData();
            // PurgeData runs first, so BuildCols finds no file and each run's CSV starts with a
            // fresh header row.
            FileLogger.BuildCols();

            // SET TASK STATE RUN //
            DRVProcessor.DRVController();
            CoreLib.ExitAPP();
        }
    }
}
