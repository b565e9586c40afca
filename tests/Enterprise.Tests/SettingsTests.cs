using MIBENIX.Data_Structures;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Settings stores, as far as they run without a database: a setting that was never stored reads as its
    /// default.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void TermTranscriptsShowTheCreditsCompletedPercentageByDefault()
        {
            CommonTermTranscriptSettings.ReloadSettings();

            Assert.True(CommonTermTranscriptSettings.ShowCreditsCompletedPercentage);
        }
    }
}
