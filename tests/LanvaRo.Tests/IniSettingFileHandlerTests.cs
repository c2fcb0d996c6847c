/*
 * Reads LanvaRo.INI through IniSettingFileHandler.ReadIniData. A present key gives its value, a
 * missing key gives the default, and a missing file gives an empty string rather than the default.
 */
using PelveMex;
using Xunit;

namespace LanvaRo.Tests
{
    public class IniSettingFileHandlerTests
    {
        [Fact]
        public void ReadIniDataGivesTheValueTheDefaultOrNothingForAMissingFile()
        {
            // The INI that the constructor reads, deployed in the working directory.
            Assert.Equal("StructList/", IniSettingFileHandler.ReadIniData("StructInfo", "Path", "none", @"c:\work\com\LanvaRo.INI"));
            Assert.Equal("none", IniSettingFileHandler.ReadIniData("StructInfo", "Missing", "none", @"c:\work\com\LanvaRo.INI"));
            Assert.Equal("", IniSettingFileHandler.ReadIniData("StructInfo", "Path", "none", "Missing.INI"));
        }
    }
}
