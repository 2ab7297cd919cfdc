/*
 * Reads the Windows display configuration (paths and modes) through the CCD API and classifies a
 * single display target, given by its id and adapter LUID. Query must run first: it fills the
 * cached path and mode arrays that every other method reads. Until Query succeeds, the counts are
 * zero, so each lookup finds nothing. For a target, the code finds its active path and takes that
 * path's source desktop rectangle, target size and rotation. It then counts how many active paths
 * start at the same source position. One match means extended, more than one means duplicated, and
 * none (or no active path at all) means detached.
 */
namespace spacedeskConsole
{
    using System;
    using System.Windows;
    using WIN32;
    using CCD;
    using static CCD.Struct;
    using static CCD.API;

    class SCCcdApi
    {
        private DisplayConfigPathInfo[]         m_pathInfoArray;
        private DisplayConfigModeInfo[]         m_modeInfoArray;

        /// <summary>
        /// These hold the counts that QueryDisplayConfig reported as written, and the loops stop at
        /// them rather than at the array lengths.
        /// </summary>
        private Int32                           m_numPathArrayElements;
        private Int32                           m_numModeInfoArrayElements;

        public SCCcdApi()
        {
        }
        /// <summary>
        /// Drops both arrays and zeroes the counts, so later lookups find nothing rather than
        /// reading a stale snapshot.
        /// </summary>
        public void Clear()
        {
            try
            {
                if (m_pathInfoArray != null)
                {
                    m_pathInfoArray = null;
                }
                if (m_modeInfoArray != null)
                {
                    m_modeInfoArray = null;
                }
                m_numPathArrayElements = 0;
                m_numModeInfoArrayElements = 0;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.Clear - " + ex.Message);
            }
        }
        /// <summary>
        /// Takes a fresh snapshot of the display paths and modes the flags select. On failure the
        /// cache stays empty and false is returned.
        /// </summary>
        public Boolean Query(CCD.Enum.QueryDisplayFlags PathFlags, CCD.Enum.QueryDisplayFlags AdditionalFlags)
        {
            Boolean bRet = false;
            try
            {
                // The cache is emptied first, so any early return below leaves it empty rather
                // than holding an older snapshot.
                Clear();
                CCD.Enum.QueryDisplayFlags Flags = PathFlags | AdditionalFlags;
                UInt32 numPathArrayElements = 0;
                UInt32 numModeInfoArrayElements = 0;
                // A nonzero result is a Win32 error code; zero means success.
                if (0 != GetDisplayConfigBufferSizes(Flags, out numPathArrayElements, out numModeInfoArrayElements))
                {   return false;   }

                DisplayConfigPathInfo[] pathInfoArray = new DisplayConfigPathInfo[numPathArrayElements];
                DisplayConfigModeInfo[] modeInfoArray = new DisplayConfigModeInfo[numModeInfoArrayElements];
                // The arrays are sized from the previous call. If the configuration grew in
                // between, this call fails and the cache stays empty; on success, both counts are
                // updated to the number of entries actually written.
                if (0 != QueryDisplayConfig(Flags, ref numPathArrayElements, pathInfoArray, ref numModeInfoArrayElements, modeInfoArray, IntPtr.Zero))
                {   return false;   }

                // The members are assigned only after both calls succeed, so a partial result is
                // never cached.
                m_pathInfoArray = pathInfoArray;
                m_modeInfoArray = modeInfoArray;
                m_numPathArrayElements = (Int32)numPathArrayElements;
                m_numModeInfoArrayElements = (Int32)numModeInfoArrayElements;
                bRet = true;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.Query - " + ex.Message);
            }
            return bRet;
        }
        public Boolean TargetIsExtended(UInt32 TargetId, LUID AdapterLuid, out String strDisplayInfo)
        {
            Boolean bRet = false;
            strDisplayInfo = String.Empty;
            try
            {
                WIN32.Struct.RECT DesktopRectangleSource = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                WIN32.Struct.RECT DesktopRectangleTarget = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                Int64 Rotation = 0;
                if (!PrivateTargetDesktopAreaInfoGet(   TargetId, 
                                                        AdapterLuid, 
                                                        out DesktopRectangleSource,
                                                        out DesktopRectangleTarget, 
                                                        out Rotation ))
                {
                    SCUtil.DebugTrace("TargetIsExtended DisplayConfig.TargetDesktopAreaInfoGet failed");
                    return false;
                }
            
                // The source's top-left corner identifies the desktop area this target shows and
                // is compared against the other active paths.
                PointL Position     = new PointL();
                Position.x          = DesktopRectangleSource.Left;
                Position.y          = DesktopRectangleSource.Top;
                // The target rectangle always starts at 0,0, so the width and height equal the
                // active signal size, giving for example "1920x1080 - " followed by the
                // orientation text.
                Int32 Width         = DesktopRectangleTarget.Right - DesktopRectangleTarget.Left;
                Int32 Height        = DesktopRectangleTarget.Bottom - DesktopRectangleTarget.Top;
                strDisplayInfo      = Width.ToString() + "x" + Height.ToString() + " - " + SCUtil.DisplayOrientationGet((CCD.Enum.DisplayConfigRotation)(UInt32)Rotation);
                // Exactly one active path at this source position; for example, a target whose
                // source alone starts at (1920,0) is extended.
                return (((UInt64)1) == PrivatePositionCountActivePathGet(Position));
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.TargetIsExtended - " + ex.Message);
            }
            return bRet;
        }
        public Boolean TargetIsDuplicated(UInt32 TargetId, LUID AdapterLuid, out String strDisplayInfo)
        {
            Boolean bRet = false;
            strDisplayInfo = String.Empty;
            try
            {
                WIN32.Struct.RECT DesktopRectangleSource = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                WIN32.Struct.RECT DesktopRectangleTarget = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                Int64 Rotation  = 0;
                if (!PrivateTargetDesktopAreaInfoGet(   TargetId, 
                                                        AdapterLuid, 
                                                        out DesktopRectangleSource, 
                                                        out DesktopRectangleTarget, 
                                                        out Rotation ))
                {
                    SCUtil.DebugTrace("TargetIsDuplicated DisplayConfig.TargetDesktopAreaInfoGet failed");
                    return false;
                }
            
                PointL Position     = new PointL();
                Position.x          = DesktopRectangleSource.Left;
                Position.y          = DesktopRectangleSource.Top;
                Int32 Width         = DesktopRectangleTarget.Right - DesktopRectangleTarget.Left;
                Int32 Height        = DesktopRectangleTarget.Bottom - DesktopRectangleTarget.Top;
                strDisplayInfo      = Width.ToString() + "x" + Height.ToString() + " - " + SCUtil.DisplayOrientationGet((CCD.Enum.DisplayConfigRotation)(UInt32)Rotation);
                // More than one active path shares the source position; for example, two monitors
                // cloning the desktop at (0,0) give a count of 2 and return true.
                return (((UInt64)1) < PrivatePositionCountActivePathGet(Position));
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.TargetIsDuplicated - " + ex.Message);
            }
            return bRet;
        }
        public Boolean TargetIsDetached(UInt32 TargetId, LUID AdapterLuid)
        {
            Boolean bRet = false;
            try
            {
                WIN32.Struct.RECT DesktopRectangleSource = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                WIN32.Struct.RECT DesktopRectangleTarget = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                Int64 Rotation = 0;
                if (!PrivateTargetDesktopAreaInfoGet(   TargetId, 
                                                        AdapterLuid, 
                                                        out DesktopRectangleSource, 
                                                        out DesktopRectangleTarget, 
                                                        out Rotation ))
                {   return true;    }
            
                PointL Position = new PointL();
                Position.x = DesktopRectangleSource.Left;
                Position.y = DesktopRectangleSource.Top;
                // True only when no active path starts at the target's source position. If an
                // exception occurs, the method returns false.
                return (((UInt64)0) == PrivatePositionCountActivePathGet(Position));
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.TargetIsDetached - " + ex.Message);
            }
            return bRet;
        }
        private Boolean PrivateTargetDesktopAreaInfoGet(   UInt32 TargetId, 
                                                        LUID AdapterLuid, 
                                                        out WIN32.Struct.RECT DesktopRectangleSource,
                                                        out WIN32.Struct.RECT DesktopRectangleTarget, 
                                                        out Int64 Rotation )
        {
            Boolean bRet = false;
            DesktopRectangleSource = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
            DesktopRectangleTarget = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
            Rotation = 0;
            try
            {
                // Scans the paths in order and uses the first active path for this target; the
                // first failed mode lookup ends the scan with false instead of trying later paths.
                for(Int32 i = 0;i < m_numPathArrayElements;i++)
                {
                    if (PrivatePathContainsActiveTarget(m_pathInfoArray[i],TargetId,AdapterLuid))
                    {
                        Object   objSourceModeInfo = PrivateModeInfoSourceGet(m_modeInfoArray, m_pathInfoArray[i].sourceInfo);
                        if (null == objSourceModeInfo) break;
                        DisplayConfigModeInfo SourceModeInfo = (DisplayConfigModeInfo )objSourceModeInfo;
                        CCD.Enum.DisplayConfigPixelFormat PixelFormat = 0;
                        if (!PrivateDesktopInfoSourceGet(SourceModeInfo.sourceMode, out DesktopRectangleSource, out PixelFormat)) break;
                        Object  objTargetModeInfo = PrivateModeInfoTargetGet(m_modeInfoArray, m_pathInfoArray[i].targetInfo);
                        // Only this null check uses the returned object; the next line reads the
                        // target mode directly from the cached array at the same index.
                        if (null == objTargetModeInfo) break;
                        DisplayConfigModeInfo TargetModeInfo = (DisplayConfigModeInfo)objTargetModeInfo;
                        if (PrivateDesktopInfoTargetGet(m_modeInfoArray[m_pathInfoArray[i].targetInfo.modeInfoIdx], out DesktopRectangleTarget))
                        {
                            // The rotation enum goes through UInt32 into the Int64 output; callers
                            // cast it back to DisplayConfigRotation.
                            Rotation = (UInt32)m_pathInfoArray[i].targetInfo.rotation;
                            bRet = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.TargetDesktopAreaInfoGet - " + ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// Only the low 24 bits of the path's target id are compared, on the same adapter, and bit 0
        /// of the path flags must be set for the path to count as active.
        /// </summary>
        private Boolean PrivatePathContainsActiveTarget(DisplayConfigPathInfo Path, UInt32 TargetId, LUID AdapterLuid)
        {
            Boolean bRet = false;
            try
            {
                // Masking keeps the low 24 bits: a path id 0x01001234 becomes 0x001234 and matches
                // TargetId 0x1234.
                if (   (TargetId == (Path.targetInfo.id & 0x00FFFFFF) )
                && (AdapterLuid.LowPart == Path.targetInfo.adapterId.LowPart) && (AdapterLuid.HighPart == Path.targetInfo.adapterId.HighPart)
                && (1 == (0x00000001 & ((UInt32)Path.flags))))
                {   bRet = true;    }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.PathContainsActiveTarget - " + ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// Returns the mode entry boxed as Object so that null can signal "no source mode".
        /// </summary>
        private Object PrivateModeInfoSourceGet(DisplayConfigModeInfo[] ModeInfoArray, DisplayConfigPathSourceInfo PathSourceInfo)
        {
            Object  objRet = null;
            try
            {
                UInt32  SrcModeInfoIdx  = PathSourceInfo.modeInfoIdx;
                // Both UInt32.MaxValue and 0xFFFF are treated as "no mode entry". An index outside
                // the array throws, which is caught below and yields null.
                if ((UInt32.MaxValue == SrcModeInfoIdx) || ((UInt16.MaxValue) == SrcModeInfoIdx)) return null;
                // An entry that exists but is not a source mode also yields null.
                if (CCD.Enum.DisplayConfigModeInfoType.Source != ModeInfoArray[SrcModeInfoIdx].infoType)   {   return null;    }
                objRet = ModeInfoArray[SrcModeInfoIdx];
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.PrivateModeInfoSourceGet - " + ex.Message);
            }
            return objRet;
        }
        /// <summary>
        /// Converts a source mode into a desktop rectangle: position (1920,0) with size 1280x1024
        /// gives Left 1920, Top 0, Right 3200, Bottom 1024.
        /// </summary>
        private Boolean PrivateDesktopInfoSourceGet(DisplayConfigSourceMode SrcModeInfo, out WIN32.Struct.RECT DesktopRectangleSource, out CCD.Enum.DisplayConfigPixelFormat PixelFormat)
        {
            Boolean                     bRet = false;
            DesktopRectangleSource      = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
            PixelFormat                 = 0;
            try
            {
                DesktopRectangleSource.Left = SrcModeInfo.position.x;
                DesktopRectangleSource.Top = SrcModeInfo.position.y;
                DesktopRectangleSource.Right = DesktopRectangleSource.Left + SrcModeInfo.width;
                // A width of zero or less resets the rectangle to all zeros and returns false; the
                // height check below does the same.
                if (0 >= (DesktopRectangleSource.Right - DesktopRectangleSource.Left))
                {
                    DesktopRectangleSource = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                    return false;
                }
                DesktopRectangleSource.Bottom = DesktopRectangleSource.Top + SrcModeInfo.height;
                if (0 >= (DesktopRectangleSource.Bottom - DesktopRectangleSource.Top))
                {
                    DesktopRectangleSource = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                    return false;
                }
                if ((UInt32)0 != (UInt32)PixelFormat)
                {   PixelFormat = SrcModeInfo.pixelFormat;  }
                bRet = true;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.PrivateDesktopInfoSourceGet - " + ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// Unlike the source lookup, this accepts any mode type; PrivateDesktopInfoTargetGet later
        /// rejects entries that are not target modes.
        /// </summary>
        private Object PrivateModeInfoTargetGet(DisplayConfigModeInfo[] ModeInfoArray, DisplayConfigPathTargetInfo PathTargetInfo)
        {
            try
            {
                UInt32  SrcModeInfoIdx = PathTargetInfo.modeInfoIdx;
                if ((UInt32.MaxValue == SrcModeInfoIdx) || ((UInt16.MaxValue) == SrcModeInfoIdx)) return null;
                return ModeInfoArray[SrcModeInfoIdx];
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.PrivateModeInfoTargetGet - " + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Builds a rectangle anchored at 0,0 from the target's active signal size, for example
        /// (0,0,1920,1080). Non-target modes and zero sizes return false with an all-zero
        /// rectangle.
        /// </summary>
        private Boolean PrivateDesktopInfoTargetGet(DisplayConfigModeInfo ModeInfo, out WIN32.Struct.RECT DesktopRectangleTarget)
        {
            Boolean bRet            = false;
            DesktopRectangleTarget  = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
            try
            {
                if (CCD.Enum.DisplayConfigModeInfoType.Target == ModeInfo.infoType)
                {
                    DesktopRectangleTarget.Left = 0;
                    DesktopRectangleTarget.Top = 0;
                    DesktopRectangleTarget.Right = (Int32)ModeInfo.targetMode.targetVideoSignalInfo.activeSize.cx;
                    DesktopRectangleTarget.Bottom = (Int32)ModeInfo.targetMode.targetVideoSignalInfo.activeSize.cy;
                }
                else
                {   return false;   }
                if (0 >= (DesktopRectangleTarget.Right - DesktopRectangleTarget.Left)|| 0 >= (DesktopRectangleTarget.Bottom - DesktopRectangleTarget.Top))
                {
                    DesktopRectangleTarget = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                    return false;
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.PrivateDesktopInfoTargetGet - " + ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// Counts the active paths whose source rectangle starts exactly at Position. Only the
        /// top-left corner is compared, not the size.
        /// </summary>
        private UInt64 PrivatePositionCountActivePathGet(CCD.Struct.PointL Position)
        {
            UInt64 Ret = 0;
            try
            {
                for (UInt32 PathIndex = 0; PathIndex < m_numPathArrayElements; PathIndex++)
                {
                    if (1 == (0x00000001 & ((UInt32)m_pathInfoArray[PathIndex].flags)))
                    {
                        Object objSourceModeInfo = PrivateModeInfoSourceGet(m_modeInfoArray, m_pathInfoArray[PathIndex].sourceInfo);
                        // The first active path without a usable source mode stops the count, and
                        // the total found so far is returned; an exception also returns the
                        // partial count.
                        if (null == objSourceModeInfo) break;
                        DisplayConfigModeInfo                   SourceModeInfo = (DisplayConfigModeInfo)objSourceModeInfo;
                        WIN32.Struct.RECT DesktopRectangleSource        = new WIN32.Struct.RECT() { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                        CCD.Enum.DisplayConfigPixelFormat               PixelFormat = 0;
                        if (!PrivateDesktopInfoSourceGet(
                                                            m_modeInfoArray[m_pathInfoArray[PathIndex].sourceInfo.modeInfoIdx].sourceMode,
                                                            out DesktopRectangleSource, 
                                                            out PixelFormat) ) break;
                        if (   (Position.x == DesktopRectangleSource.Left)
                        && (Position.y == DesktopRectangleSource.Top))
                        {  Ret++;   }
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCcdApi.PrivatePositionCountActivePathGet - " + ex.Message);
            }
            return Ret;
        }
    }
}
