using System;
using System.Diagnostics;
using System.IO;

namespace DRVClean.Tests
{
    /// <summary>
    /// A temp folder that stands for a Windows machine's root: each Windows path the program
    /// builds, such as C:\Windows\Temp\, is one literal name in it. The built exe is copied in,
    /// so its log, CSV and field file land there, and it runs under mono with stubs/ on PATH.
    /// </summary>
    class StandIn : IDisposable
    {
        static readonly string testDir = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);

        public readonly string Root = Path.Combine(Path.GetTempPath(), "drvclean-" + Guid.NewGuid().ToString("N"));
        public int ExitCode;

        public StandIn()
        {
            Directory.CreateDirectory(Root);
            File.Copy(Path.Combine(testDir, "DRVClean.exe"), At("DRVClean.exe"));
        }

        public string At(string name)
        {
            return Path.Combine(Root, name);
        }

        /// <summary>
        /// Adds a file, or a folder when name ends in "/", last written ageDays ago. Add a folder
        /// after its contents, since adding to it resets its time.
        /// </summary>
        public void Add(string name, int ageDays = 0)
        {
            string path = At(name.TrimEnd('/'));
            if (name.EndsWith("/"))
            {
                Directory.CreateDirectory(path);
                Directory.SetLastWriteTime(path, DateTime.Now.AddDays(-ageDays));
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "data");
                File.SetLastWriteTime(path, DateTime.Now.AddDays(-ageDays));
            }
        }

        /// <summary>
        /// Runs the exe as a user would and returns what it printed.
        /// </summary>
        public string Run(string arguments, string osCaption = "")
        {
            string repoDir = testDir;
            while (!Directory.Exists(Path.Combine(repoDir, "stubs")))
            {
                repoDir = Path.GetDirectoryName(repoDir);
            }

            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "DRVClean.exe " + arguments)
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            startInfo.EnvironmentVariables["PATH"] = Path.Combine(repoDir, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            startInfo.EnvironmentVariables["OS_CAPTION"] = osCaption;

            using (Process proc = Process.Start(startInfo))
            {
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                ExitCode = proc.ExitCode;
                return output;
            }
        }

        public string Log
        {
            get { return File.ReadAllText(At("DRVClean-log.txt")); }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
