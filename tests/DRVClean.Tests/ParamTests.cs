using Xunit;

namespace DRVClean.Tests
{
    public class ParamTests
    {
        [Theory]
        [InlineData("-help")]
        [InlineData("-?")]
        public void HelpPrintsUsageAndExitsZero(string flag)
        {
            using (StandIn machine = new StandIn())
            {
                string output = machine.Run(flag);

                Assert.Contains("DRVClean.exe -drive [] \ndrive : Optional. The target drive.", output.Replace("\r", ""));
                Assert.Equal(0, machine.ExitCode);
            }
        }

        [Theory]
        [InlineData(new[] { "DRVClean.exe" }, "FAILED")]
        [InlineData(new[] { "DRVClean.exe", "-drive", "D:", "E:" }, "D:")]
        [InlineData(new[] { "DRVClean.exe", "-drive" }, "FAILED")]
        public void DriveFlagKeepsItsFirstTokenOrFailedWhenAbsentOrEmpty(string[] args, string target)
        {
            ParamProcessor.ParamSetOpt(args);
            ParamProcessor.ParamSetVars();

            Assert.Equal(target, DRVars.drvTarget);
        }
    }
}
