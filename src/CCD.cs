/*
 * Declares managed mirrors of the user32 display configuration types and the two calls that read
 * them. A caller first gets the path and mode counts from GetDisplayConfigBufferSizes, allocates
 * arrays of those lengths and passes them to QueryDisplayConfig, which fills them. Each path's
 * source and target carry a modeInfoIdx into the mode array, whose entries hold either a source or
 * a target mode. Every layout must match the native one exactly, because the arrays are marshalled
 * element by element.
 */
using System;
using System.Runtime.InteropServices;

//--------------------------------------------
//
// File:      CCD.cs
//
// Summary:   Connecting and Configuring Displays (CCD) interop: the display configuration
//            structures, enums and user32 calls that SCCcdApi queries the active paths with
//
//--------------------------------------------

namespace CCD
{
    public static class Enum
    {
        /// <summary>
        /// Identity is the native value for no rotation; Zero is only the default of a structure
        /// that was never filled.
        /// </summary>
        public enum DisplayConfigRotation : UInt32
        {
            Zero = 0,
            Identity = 1,
            Rotate90 = 2,
            Rotate180 = 3,
            Rotate270 = 4
        }

        /// <summary>
        /// The API's pixel format codes; 0 means none was read.
        /// </summary>
        public enum DisplayConfigPixelFormat : UInt32
        {
            Zero = 0
        }

        public enum DisplayConfigModeInfoType : UInt32
        {
            Zero = 0,
            Source = 1,
            Target = 2
        }

        [Flags]
        public enum QueryDisplayFlags : UInt32
        {
            Zero = 0,
            /// <summary>
            /// Asks only for paths that are in use; with this flag the topology pointer passed to
            /// QueryDisplayConfig must be null.
            /// </summary>
            OnlyActivePaths = 2
        }
    }

    public static class Struct
    {
        /// <summary>
        /// Identifies an adapter; a target id is matched together with the adapter it belongs to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct LUID
        {
            public UInt32 LowPart;
            public UInt32 HighPart;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PointL
        {
            public Int32 x;
            public Int32 y;
        }

        /// <summary>
        /// A frequency kept as a fraction, so 60000 over 1001 gives about 59.94 Hz without
        /// rounding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigRational
        {
            public UInt32 numerator;
            public UInt32 denominator;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfig2DRegion
        {
            public UInt32 cx;
            public UInt32 cy;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigPathSourceInfo
        {
            public LUID adapterId;
            public UInt32 id;
            /// <summary>
            /// Index into the mode array of the source mode this path shows; several paths may
            /// point to one source mode.
            /// </summary>
            public UInt32 modeInfoIdx;
            public UInt32 statusFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigPathTargetInfo
        {
            public LUID adapterId;
            public UInt32 id;
            public UInt32 modeInfoIdx;
            public UInt32 outputTechnology;
            public Enum.DisplayConfigRotation rotation;
            public UInt32 scaling;
            public DisplayConfigRational refreshRate;
            public UInt32 scanLineOrdering;
            public Int32 targetAvailable;
            public UInt32 statusFlags;
        }

        /// <summary>
        /// Bit 0 of flags marks an active path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigPathInfo
        {
            public DisplayConfigPathSourceInfo sourceInfo;
            public DisplayConfigPathTargetInfo targetInfo;
            public UInt32 flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigVideoSignalInfo
        {
            public UInt64 pixelRate;
            public DisplayConfigRational hSyncFreq;
            public DisplayConfigRational vSyncFreq;
            public DisplayConfig2DRegion activeSize;
            public DisplayConfig2DRegion totalSize;
            public UInt32 videoStandard;
            public UInt32 scanLineOrdering;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigTargetMode
        {
            public DisplayConfigVideoSignalInfo targetVideoSignalInfo;
        }

        /// <summary>
        /// Source desktop area: its size and its top-left corner in desktop coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigSourceMode
        {
            public Int32 width;
            public Int32 height;
            public Enum.DisplayConfigPixelFormat pixelFormat;
            /// <summary>
            /// Top-left corner on the desktop: a source at (1920, 0) lies to the right of a
            /// 1920-wide one at (0, 0).
            /// </summary>
            public PointL position;
        }

        /// <summary>
        /// infoType tells which of the two overlapping modes holds the data.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DisplayConfigModeInfo
        {
            [FieldOffset(0)] public Enum.DisplayConfigModeInfoType infoType;
            [FieldOffset(4)] public UInt32 id;
            [FieldOffset(8)] public LUID adapterId;
            /// <summary>
            /// Both modes start at offset 16, after the 4-byte type, the 4-byte id and the 8-byte
            /// adapter LUID; reading the mode that infoType does not name gives the other mode's
            /// bytes.
            /// </summary>
            [FieldOffset(16)] public DisplayConfigTargetMode targetMode;
            [FieldOffset(16)] public DisplayConfigSourceMode sourceMode;
        }
    }

    public static class API
    {
        /// <summary>
        /// Returns 0 on success, else a Win32 error code; if the displays change before
        /// QueryDisplayConfig runs, these counts may no longer be large enough.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern Int32 GetDisplayConfigBufferSizes(Enum.QueryDisplayFlags flags, out UInt32 numPathArrayElements, out UInt32 numModeInfoArrayElements);

        /// <summary>
        /// The counts go in as the array capacities and come back as the number of entries filled;
        /// [Out] copies the filled elements back into the caller's arrays.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern Int32 QueryDisplayConfig(Enum.QueryDisplayFlags flags,
                                                      ref UInt32 numPathArrayElements, [Out] Struct.DisplayConfigPathInfo[] pathInfoArray,
                                                      ref UInt32 numModeInfoArrayElements, [Out] Struct.DisplayConfigModeInfo[] modeInfoArray,
                                                      IntPtr currentTopologyId);
    }
}
