/*
 * Checks SCUtil's text conversions: parsing a LUID, messages for display rotation and device error
 * codes, and finding and comparing dotted version numbers in text such as a download page.
 */
using spacedeskConsole;
using Xunit;

namespace SConsole.Tests
{
    public class SCUtilTests : TestBase
    {
        [Fact]
        public void LuidTextIsParsedLowPartFirst()
        {
            // The braced form is read as "{low,high}"; text without that form gives a zero LUID
            // rather than failing.
            CCD.Struct.LUID luid = SCUtil.ConvertAsLuid("{123,456}");
            Assert.Equal(123u, luid.LowPart);
            Assert.Equal(456u, luid.HighPart);

            luid = SCUtil.ConvertAsLuid("123");
            Assert.Equal(0u, luid.LowPart);
            Assert.Equal(0u, luid.HighPart);
        }

        [Fact]
        public void OrientationAndDeviceErrorTexts()
        {
            // A rotation value outside the enum falls back to a fixed text.
            Assert.Equal("None", SCUtil.DisplayOrientationGet(CCD.Enum.DisplayConfigRotation.Zero));
            Assert.Equal("Landscape (flipped)", SCUtil.DisplayOrientationGet(CCD.Enum.DisplayConfigRotation.Rotate180));
            Assert.Equal("Unknown Rotation", SCUtil.DisplayOrientationGet((CCD.Enum.DisplayConfigRotation)9));
            // Error codes are passed as text. Code 2 is a number with no message of its own and
            // gets a generic one, while non-numeric text gives an empty string.
            Assert.Equal("This device is working properly.", SCUtil.ErrorCodeToString("0"));
            Assert.EndsWith("(Code 43)", SCUtil.ErrorCodeToString("43"));
            Assert.EndsWith("(Code 31)", SCUtil.ErrorCodeToString("31"));
            Assert.EndsWith("(Code 32)", SCUtil.ErrorCodeToString("32"));
            Assert.Equal("Unknown Error Code", SCUtil.ErrorCodeToString("2"));
            Assert.Equal(string.Empty, SCUtil.ErrorCodeToString("x"));
        }

        [Fact]
        public void VersionIsFoundInText()
        {
            // Only dotted numbers with at least three parts are found: "v2.1" gives nothing, and
            // four parts are returned whole.
            Assert.Equal("2.1.17", SCUtil.GetVersionString("<a href=\"x.msi\">Version 2.1.17 BETA</a>"));
            Assert.Equal("10.0.19045.1", SCUtil.GetVersionString("10.0.19045.1"));
            Assert.Equal(string.Empty, SCUtil.GetVersionString("v2.1"));
        }

        [Fact]
        public void DownloadPageVersionIsComparedWithTheInstalledOne()
        {
            string strPage = "<h2>Windows 10/11</h2><p>Version 2.1.18 BETA</p>";
            Assert.True(SCUtil.IsVersionNewer(strPage, "2.1.17.0"));
            Assert.True(SCUtil.IsVersionNewer(strPage, "2.0.40"));
            Assert.False(SCUtil.IsVersionNewer(strPage, "2.1.18.0"));
            Assert.False(SCUtil.IsVersionNewer(strPage, "10.0.1"));
            Assert.False(SCUtil.IsVersionNewer(strPage, "---"));
            Assert.False(SCUtil.IsVersionNewer("offline", "2.1.17.0"));
        }
    }
}
