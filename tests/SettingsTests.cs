/*
 * Round-trips each array kind that the ARDSExport dialog persists through Settings: every value is
 * stored with SetSetting and read back through the typed accessor for its kind. Test-prefixed key
 * names are used, and the last two asserts cover keys that were never set.
 */
using Xunit;

namespace Pokemon_Mystery_Gift_Editor.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ArDialogSettingsRoundTripTheirArrays()
        {
            // As ARDSExport's Window_Closing stores them and its constructor reads them back.
            bool[][] selected = new bool[][] { new bool[] { true, false, true }, new bool[] { false } };
            Settings.SetSetting("TestARSelected", new Settings.Setting(selected, null));
            Settings.SetSetting("TestARGiftAndCardSelected", new Settings.Setting(new bool[] { false, true }, null));
            Settings.SetSetting("TestARCustomGameTypes", new Settings.Setting(new Enums.GameType[] { Enums.GameType.Platinum, Enums.GameType.DiamondPearl }, null));
            Settings.SetSetting("TestARCustomGameRegions", new Settings.Setting(new Enums.GameRegion[] { Enums.GameRegion.Australia, Enums.GameRegion.Korea }, null));
            // The backslashes in a path string must come back unchanged.
            Settings.SetSetting("TestARCustomGameNames", new Settings.Setting(new string[] { "Mine", "C:\\new\\roms" }, null));
            Settings.SetSetting("TestARTriggers", new Settings.Setting("94000130 FCFF0000\r\n94000136 FFFE0000", null));

            // Jagged bool arrays keep their inner lengths of three and one.
            Assert.Equal(selected, Settings.GetSetting("TestARSelected", null).BoolArrayArray);
            Assert.Equal(new bool[] { false, true }, Settings.GetSetting("TestARGiftAndCardSelected", null).BoolArray);
            Assert.Equal(new Enums.GameType[] { Enums.GameType.Platinum, Enums.GameType.DiamondPearl }, Settings.GetSetting("TestARCustomGameTypes", null).GameTypeArray);
            Assert.Equal(new Enums.GameRegion[] { Enums.GameRegion.Australia, Enums.GameRegion.Korea }, Settings.GetSetting("TestARCustomGameRegions", null).GameRegionArray);
            Assert.Equal(new string[] { "Mine", "C:\\new\\roms" }, Settings.GetSetting("TestARCustomGameNames", null).StringArray);
            Assert.Equal("94000130 FCFF0000\r\n94000136 FFFE0000", Settings.GetSetting("TestARTriggers", null).Value);
            // A key that was never set gives a Setting whose typed arrays are null.
            Assert.Null(Settings.GetSetting("TestARMissing", null).GameTypeArray);
            // Even with a GameType passed as the second argument, an unknown key still gives a
            // null Value.
            Assert.Null(Settings.GetSetting("TestARMissingType", Enums.GameType.Platinum).Value);
        }
    }
}
