using System.IO;
using System.Linq;
using Xunit;

namespace DRVClean.Tests
{
    public class CleanTests
    {
        [Fact]
        public void CleanAllDrivesDeletesOnlyItemsPastTheirAge()
        {
            using (StandIn machine = new StandIn())
            {
                string[] purged =
                {
                    @"C:\Windows\Temp\/old.tmp", @"C:\Windows\Temp\/oldsub", @"C:\/old.dmp",
                    @"C:\ProgramData\/old.log", @"C:\Users/alice\AppData\Local\Temp\/old.tmp", @"D:\Temp\/old.tmp"
                };
                string[] kept =
                {
                    @"C:\Windows\Temp\/new.tmp", @"C:\Windows\Temp\/newsub", @"C:\ProgramData\/recent.log",
                    @"C:\ProgramData\/deep.dmp", @"D:\Temp\/new.tmp"
                };
                machine.Add(@"C:\Windows\Temp\/old.tmp", 10);
                machine.Add(@"C:\Windows\Temp\/oldsub/new.tmp");
                machine.Add(@"C:\Windows\Temp\/oldsub/", 10);
                machine.Add(@"C:\Windows\Temp\/new.tmp");
                machine.Add(@"C:\Windows\Temp\/newsub/");
                machine.Add(@"C:\/old.dmp", 10);
                machine.Add(@"C:\ProgramData\/old.log", 61);
                machine.Add(@"C:\ProgramData\/recent.log", 30);
                machine.Add(@"C:\ProgramData\/deep.dmp", 10);
                machine.Add(@"C:\Users/alice\AppData\Local\Temp\/old.tmp", 10);
                machine.Add(@"C:\Users/alice/");
                machine.Add(@"D:\Temp\/old.tmp", 10);
                machine.Add(@"D:\Temp\/new.tmp");

                machine.Run("");

                Assert.All(purged, item => Assert.False(File.Exists(machine.At(item)) || Directory.Exists(machine.At(item)), item));
                Assert.All(kept, item => Assert.True(File.Exists(machine.At(item)) || Directory.Exists(machine.At(item)), item));
                string[] rows = File.ReadAllLines(machine.At("DRVClean-data.csv"));
                Assert.Equal("Type,Created,Size(MB),Path", rows[0]);
                Assert.Equal(purged.Length, rows.Skip(1).Count(row => row.StartsWith("FILE,") || row.StartsWith("FOLDER,")));
                Assert.Equal(purged.Length + 1, rows.Length);
                Assert.Matches(@"^C: [\d.,]+ MB \| D: [\d.,]+ MB$", File.ReadAllText(machine.At("DRVClean-cField.txt")));
            }
        }

        [Theory]
        [InlineData("D", false)]
        [InlineData("5", true)]
        public void DriveFlagPicksTheDrivesToClean(string drive, bool cleansC)
        {
            using (StandIn machine = new StandIn())
            {
                machine.Add(@"C:\Temp\/old.tmp", 10);
                machine.Add(@"D:\Temp\/old.tmp", 10);
                machine.Add("C:/Windows/System32/cleanmgr.exe");

                machine.Run("-drive " + drive);

                Assert.False(File.Exists(machine.At(@"D:\Temp\/old.tmp")));
                Assert.Equal(cleansC, !File.Exists(machine.At(@"C:\Temp\/old.tmp")));
                Assert.Equal(cleansC, machine.Log.Contains("cleanmgr.exe /sagerun:1"));
            }
        }

        [Fact]
        public void DiskCleanupFlagsCategoriesAndLaunchesCleanmgr()
        {
            using (StandIn machine = new StandIn())
            {
                machine.Add("C:/Windows/System32/cleanmgr.exe");

                machine.Run("-drive C");

                string log = machine.Log;
                Assert.Contains(@"REG DELETE ""HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Compress Old Files"" /va /f /reg:64", log);
                Assert.Contains(@"VolumeCaches\Temporary Files"" /t REG_DWORD /v StateFlags0001 /d 2 /f /reg:64", log);
                Assert.Contains(@"[CMD] C:\Windows\System32\cleanmgr.exe /sagerun:1", log);
                Assert.Contains("method: createTimer", log);
                Assert.Contains("All done with time loop", log);
            }
        }

        public static TheoryData<string, string[]> Restores = new TheoryData<string, string[]>
        {
            { "Microsoft Windows Server 2016 Standard", new[] { CleanMGRVars.path2016mui, CleanMGRVars.path2016exe } },
            {
                "Microsoft Windows Server 2008 Standard", new[]
                {
                    CleanMGRVars.path2008x1mui, CleanMGRVars.path2008x3mui, CleanMGRVars.path2008x4exe,
                    // written out, so that a wrong path2008x2exe fails
                    @"C:\Windows\winsxs\amd64_microsoft-windows-cleanmgr_31bf3856ad364e35_6.0.6001.18000_none_c962d1e515e94269\cleanmgr.exe"
                }
            },
            { "Microsoft Windows Server 2012 R2 Standard", new[] { @"Assets\os2012R2\cleanmgr.exe.mui", @"Assets\os2012R2\cleanmgr.exe" } }
        };

        /// <summary>
        /// 2016 and 2008 copy each file from WinSxS; 2012 R2 first extracts the embedded files beside the exe.
        /// </summary>
        [Theory]
        [MemberData(nameof(Restores))]
        public void MissingCleanmgrIsRestored(string osCaption, string[] files)
        {
            using (StandIn machine = new StandIn())
            {
                if (!osCaption.Contains("2012 R2"))
                {
                    foreach (string file in files)
                    {
                        machine.Add(file);
                    }
                }
                machine.Add(@"C:\Windows\System32/");
                machine.Add(@"C:\Windows\System32\en-US/");

                machine.Run("-drive C", osCaption);

                foreach (string file in files)
                {
                    string destFolder = file.EndsWith(".mui") ? @"C:\Windows\System32\en-US" : @"C:\Windows\System32";
                    Assert.True(File.Exists(machine.At(file)), file);
                    Assert.True(File.Exists(Path.Combine(machine.At(destFolder), Path.GetFileName(file))), file);
                }
                Assert.DoesNotContain("[ERROR]", machine.Log);
            }
        }
    }
}
