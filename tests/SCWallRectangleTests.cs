/*
 * Checks the scaling math used to place clients on a wall; it needs no registry, so the class does
 * not derive from TestBase. A 1920 share of a 3840 wall scaled to 270 gives 135, and unparsable or
 * null input gives 0.
 */
using spacedeskConsole;
using Xunit;

namespace SConsole.Tests
{
    public class SCWallRectangleTests
    {
        [Fact]
        public void ClientsAreScaledAndPlacedByTheirShareOfTheWall()
        {
            Assert.Equal(135f, SCWallRectangle.DimensionCalculate("1920", "3840", 270));
            Assert.Equal(0f, SCWallRectangle.DimensionCalculate("x", "3840", 270));
            Assert.Equal(135d, SCWallRectangle.ClientRectOriginCalculate(1920, "3840", 270));
            Assert.Equal(0d, SCWallRectangle.ClientRectOriginCalculate(null, "3840", 270));
        }
    }
}
