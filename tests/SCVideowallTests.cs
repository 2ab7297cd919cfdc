/*
 * Checks SCVideowall's wall lookups against the settings key. With no wall keys, the highest index
 * reads as 1 and no wall exists. A wall key such as wall0 counts once it holds a value, and a
 * client's wall index comes back as text, or empty when it is not set.
 */
using spacedeskConsole;
using Xunit;

namespace SConsole.Tests
{
    public class SCVideowallTests : TestBase
    {
        [Fact]
        public void WallLookupsReadTheSettingsKey()
        {
            int nWallIndexMax;
            SCVideowall.WallIndexMaxGet(out nWallIndexMax);
            Assert.Equal(1, nWallIndexMax);
            Assert.False(SCVideowall.HasWall());
            Assert.False(SCVideowall.IsWallIndexExists("wall0"));

            Set("wall0", CONST.REGISTRY_VALUE_WIDTH, 3840);
            Set("client1", CONST.REGISTRY_VALUE_WALLINDEX, 0);

            Assert.True(SCVideowall.IsWallIndexExists("wall0"));
            Assert.Equal("0", SCVideowall.WallIndexGet("client1"));
            Assert.Equal(string.Empty, SCVideowall.WallIndexGet("client2"));
        }
    }
}
