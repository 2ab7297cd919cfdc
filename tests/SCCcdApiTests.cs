/*
 * Checks how SCCcdApi sorts display targets into extended, duplicated or detached, using one
 * hand-built snapshot of four active paths and four modes, and checks that Clear empties it. The
 * helpers set only the fields that the classification reads.
 */
using System.Reflection;
using spacedeskConsole;
using Xunit;

namespace SConsole.Tests
{
    /// <summary>
    /// The classification runs on the path and mode snapshot that Query takes from user32; the
    /// snapshot is put in place directly, as Mono has no display configuration API.
    /// </summary>
    public class SCCcdApiTests
    {
        private static CCD.Struct.DisplayConfigPathInfo Path(uint TargetId, uint SourceMode, uint TargetMode)
        {
            CCD.Struct.DisplayConfigPathInfo path = new CCD.Struct.DisplayConfigPathInfo();
            // Bit 0 marks the path active; every path built here is rotated 90 degrees.
            path.flags = 1;
            path.sourceInfo.modeInfoIdx = SourceMode;
            path.targetInfo.id = TargetId;
            path.targetInfo.modeInfoIdx = TargetMode;
            path.targetInfo.rotation = CCD.Enum.DisplayConfigRotation.Rotate90;
            return path;
        }

        private static CCD.Struct.DisplayConfigModeInfo Source(int x, int y)
        {
            CCD.Struct.DisplayConfigModeInfo mode = new CCD.Struct.DisplayConfigModeInfo();
            mode.infoType = CCD.Enum.DisplayConfigModeInfoType.Source;
            mode.sourceMode.width = 1920;
            mode.sourceMode.height = 1080;
            mode.sourceMode.position.x = x;
            mode.sourceMode.position.y = y;
            return mode;
        }

        private static CCD.Struct.DisplayConfigModeInfo Target()
        {
            CCD.Struct.DisplayConfigModeInfo mode = new CCD.Struct.DisplayConfigModeInfo();
            mode.infoType = CCD.Enum.DisplayConfigModeInfoType.Target;
            mode.targetMode.targetVideoSignalInfo.activeSize.cx = 1080;
            mode.targetMode.targetVideoSignalInfo.activeSize.cy = 1920;
            return mode;
        }

        private static SCCcdApi Snapshot(CCD.Struct.DisplayConfigPathInfo[] Paths, CCD.Struct.DisplayConfigModeInfo[] Modes)
        {
            SCCcdApi ccd = new SCCcdApi();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The names must match SCCcdApi's private fields; after a rename GetField returns null
            // and SetValue throws before any assertion runs.
            typeof(SCCcdApi).GetField("m_pathInfoArray", flags).SetValue(ccd, Paths);
            typeof(SCCcdApi).GetField("m_modeInfoArray", flags).SetValue(ccd, Modes);
            typeof(SCCcdApi).GetField("m_numPathArrayElements", flags).SetValue(ccd, Paths.Length);
            typeof(SCCcdApi).GetField("m_numModeInfoArrayElements", flags).SetValue(ccd, Modes.Length);
            return ccd;
        }

        [Fact]
        public void TargetsAreExtendedDuplicatedOrDetached()
        {
            CCD.Struct.LUID luid = new CCD.Struct.LUID();
            CCD.Struct.DisplayConfigPathInfo otherAdapter = Path(9, 2, 3);
            otherAdapter.targetInfo.adapterId.LowPart = 1;
            // Target 5 alone shows source mode 0 at (1920, 0); targets 6 and 7 share source mode
            // 2, so each duplicates the other; target 8 has no path; target 9 reuses modes 2 and 3
            // but on another adapter.
            SCCcdApi ccd = Snapshot(
                new[] { Path(5, 0, 1), Path(6, 2, 3), Path(7, 2, 3), otherAdapter },
                new[] { Source(1920, 0), Target(), Source(0, 0), Target() });
            string strInfo;

            // A target found extended also reports its size and orientation in strInfo.
            Assert.True(ccd.TargetIsExtended(5, luid, out strInfo));
            Assert.Equal("1080x1920 - Portrait", strInfo);
            Assert.False(ccd.TargetIsDuplicated(5, luid, out strInfo));
            Assert.False(ccd.TargetIsExtended(6, luid, out strInfo));
            Assert.True(ccd.TargetIsDuplicated(6, luid, out strInfo));
            Assert.False(ccd.TargetIsDetached(6, luid));
            Assert.True(ccd.TargetIsDetached(8, luid));
            // Target 9 differs from the queried luid only in LowPart, so it counts as detached
            // even though its modes match those of 6 and 7.
            Assert.True(ccd.TargetIsDetached(9, luid));

            // After Clear the snapshot is empty, so the target that was extended is now detached.
            ccd.Clear();
            Assert.True(ccd.TargetIsDetached(5, luid));
        }
    }
}
