/*
 * Wraps a native media-server library in a managed DMS class. Most public methods turn their
 * managed arguments into native pointers, call the matching Module1 function and return its
 * result. Some calls are guarded so that a native crash becomes a fixed negative code. Native
 * callbacks enter through DLNASyncCallBack and DeviceConnected, which forward to the managed
 * events DLNASyncCallBackEvent and DeviceConnectionEvent; DeviceConnected first turns a
 * zero-terminated UTF-8 user agent into a string. The LMC_ methods page through a media catalog by
 * start index and count and hand the native result to InfoToManege or ItemInfoToManage.
 * LMC_ContainerInfo and LMC_ItemInfo fix the byte layout of the container and item records.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;

namespace DMSLibWrapper
{
    /// <summary>
    /// Pairs an integer type tag with an untyped payload; nothing in this class checks that the two
    /// agree.
    /// </summary>
    public class LMC_ObjectInfo
    {
        public int type;
        public object @object;
    }

    public class LMC_Info
    {
        /// <summary>
        /// LMCTYPE_ITEM gets the value 2 because it follows LMCTYPE_CONTAINER = 1. count is a
        /// separate public field declared on the same line, and this class does not keep it in step
        /// with lmcList.
        /// </summary>
        public enum LMC_Type { LMCTYPE_CONTAINER = 1, LMCTYPE_ITEM } public int count;
        public List<LMC_ObjectInfo> lmcList;
        /// <summary>
        /// Creating the list here means a new LMC_Info never has a null lmcList, so callers can add
        /// entries without a check.
        /// </summary>
        public LMC_Info()
        {
            lmcList = new List<LMC_ObjectInfo>();
        }
    }


    public partial class DMS
    {
        /// <summary>
        /// Static, so one pointer is shared by every DMS instance; the static constructor resets it
        /// to null and Start passes it to the native library.
        /// </summary>
        public static unsafe void* pHand = null;

        /// <summary>
        /// Cdecl matches the C calling convention, so native code can call an instance of this
        /// delegate through a function pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DLNASyncCallBackHandler(int param1, int param2, int param3);

        public event DLNASyncCallBackHandler DLNASyncCallBackEvent;
        protected void raise_DLNASyncCallBackEvent(int value0, int value1, int value2)
        {
            // Copying the event into a local means an unsubscribe on another thread between the
            // null check and the call cannot make the call hit null.
            DLNASyncCallBackHandler DLNASyncCallBackEvent = this.DLNASyncCallBackEvent;
            if (DLNASyncCallBackEvent != null)
            {
                DLNASyncCallBackEvent(value0, value1, value2);
            }
        }

        public DLNASyncCallBackHandler DLNAcb = null;
        // DMC의 정보 - ip, 유저에이젼트.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate void DeviceConnectionEventHandler(int param1, int param2, String ip, sbyte* userAgent);
        /// <summary>
        /// Managed counterpart of DeviceConnectionEventHandler: it receives the user agent already
        /// decoded to a string instead of a raw sbyte pointer.
        /// </summary>
        public delegate void DeviceConnectionEventHandlerManage(int param1, int param2, string ip, string userAgent);
        public DeviceConnectionEventHandler hand = null;
        public event DeviceConnectionEventHandlerManage DeviceConnectionEvent;
        /// <summary>
        /// Uses the same local-snapshot pattern as raise_DLNASyncCallBackEvent.
        /// </summary>
        protected void raise_DeviceConnectionEvent(int value0, int value1, string value2, string value3)
        {
            DeviceConnectionEventHandlerManage DeviceConnectionEvent = this.DeviceConnectionEvent;
            if (DeviceConnectionEvent != null)
            {
                DeviceConnectionEvent(value0, value1, value2, value3);
            }
        }

        // 인자로 준 3개의 파라메터로 콜백을 호출한다.
        public void DLNASyncCallBack(int param1, int param2, int param3)
        {
            // Its signature matches DLNASyncCallBackHandler, so it can be wrapped in that
            // delegate. When no handler is subscribed the call does nothing.
            DLNASyncCallBackHandler DLNASyncCallBackEvent = this.DLNASyncCallBackEvent;
            if (DLNASyncCallBackEvent != null)
            {
                DLNASyncCallBackEvent(param1, param2, param3);
            }
        }

        // DMC의 정보를 전달받는다.
        public unsafe void DeviceConnected(int param1, int param2, string ip, sbyte* userAgent)
        {
            DeviceConnectionEventHandlerManage DeviceConnectionEvent;

            // a UTF-8 byte string, read up to its terminating zero
            int length = 0;
            // userAgent must be non-null and zero-terminated, because the scan has no upper bound.
            // For example, the bytes 'A','B',0 give length 2.
            while (userAgent[length] != 0)
            {
                length++;
            }
            // Decodes exactly length bytes as UTF-8, so a multi-byte sequence becomes one
            // character. For example, 0xC3 0xA9 counts as 2 bytes and decodes to 'é'.
            String uAgent = new String(userAgent, 0, length, System.Text.Encoding.UTF8);

            // The event is read only after decoding, so every handler receives the finished
            // string.
            DeviceConnectionEvent = this.DeviceConnectionEvent;
            if (DeviceConnectionEvent != null)
            {
                DeviceConnectionEvent(param1, param2, ip, uAgent);
            }
        }

        // UUID 생성
        public unsafe String GenerateUUID()
        {
            // new string(char*) reads UTF-16 characters up to the first zero character, so the
            // native result must be zero-terminated.
            return new string(Module1.SPK_DMS_GenerateUUID());
        }

        public int GetCurrentStatus()
        {
            return Module1.SPK_DMS_GetCurrentStatus();
        }

        public void SetRegisterContentsType(int pContentsType)
        {
            Module1.SPK_DMS_SetRegisterContentsType(pContentsType);
        }

        // Device 정보 셋업
        public unsafe int SetInfo(String pDevName, String pManufacture, String pManufactureUrl, String pModelName, String pModelDesc, String pModelNum, String pModelUrl, String pSerialNum, String pUUID)
        {
            // Each string is copied to a zero-terminated ANSI buffer, and the nine pointers are
            // passed in this fixed order. A null string becomes a null pointer, because
            // StringToHGlobalAnsi returns IntPtr.Zero for null.
            return Module1.SPK_DMS_SetInfo(
                (sbyte*)Marshal.StringToHGlobalAnsi(pDevName),
                (sbyte*)Marshal.StringToHGlobalAnsi(pManufacture),
                (sbyte*)Marshal.StringToHGlobalAnsi(pManufactureUrl),
                (sbyte*)Marshal.StringToHGlobalAnsi(pModelName),
                (sbyte*)Marshal.StringToHGlobalAnsi(pModelDesc),
                (sbyte*)Marshal.StringToHGlobalAnsi(pModelNum),
                (sbyte*)Marshal.StringToHGlobalAnsi(pModelUrl),
                (sbyte*)Marshal.StringToHGlobalAnsi(pSerialNum),
                (sbyte*)Marshal.StringToHGlobalAnsi(pUUID));
        }

        // DMS 서비스 시작.
        [HandleProcessCorruptedStateExceptions]
        public unsafe int Start(int startMode)
        {
            // HandleProcessCorruptedStateExceptions lets the empty catch also take access
            // violations raised in native code, so a native crash returns -9999 instead of ending
            // the process.
            try
            {
                return Module1.SPK_DMS_Start(startMode, pHand, pDLNAcb); 
            }
            catch
            {
            }
            // Reached only when the native call throws. Any value the native call returns is
            // passed through unchanged, so a native -9999 looks the same as a failure.
            return -9999;
            
        }

        /// <summary>
        /// The native refresh returns nothing, so success is reported as a fixed 1 and any
        /// exception as -1.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int RefreshContents()
        {
            try
            {
                Module1.SPK_DMS_RefreshContents();
                return 1;
            }
            catch
            {
            }
            return -1;
        }

        // DMS 서비스 종료.
        [HandleProcessCorruptedStateExceptions]
        public int Stop()
        {
            try
            {
                // Guarded like Start. Stop fails with -9, while SyncStop, SendAlive and
                // SendAliveMac all share -101, so each caller must check the code of its own
                // method.
                return Module1.SPK_DMS_Stop();
            }
            catch
            {
            }
            return -9;
        }

        // 동기 형태로 DMS 서비스 종료. 
        [HandleProcessCorruptedStateExceptions]
        public int SyncStop()
        {
            try
            {
                return Module1.SPK_DMS_SyncStop();
            }
            catch
            {
            }
            return -101;
        }

        // DMS 아이콘 설정.
        public unsafe int AddDeviceIcon(String pIconPath, int width, int height, int depth, int fileSize)
        {
            // The icon path goes to native code as ANSI, while the three size values are passed
            // unchanged.
            return Module1.SPK_DMS_AddDeviceIcon((sbyte*)Marshal.StringToHGlobalAnsi(pIconPath), width, height, depth, fileSize);
        }

        public unsafe void SetThumbnailPath(String pThumbnailPath)
        {
            // Unlike the other paths, the thumbnail path is passed as UTF-16 through
            // StringToHGlobalUni, so characters outside the ANSI code page survive.
            Module1.SPK_DMS_SetThumbnailPath((char*)Marshal.StringToHGlobalUni(pThumbnailPath));
        }

        public void AddContents()
        {
            Module1.SPK_DMS_AddContents();
        }

        /// <summary>
        /// Passes the flag unchanged; the read-back is IsAllowedAccessAllDevices.
        /// </summary>
        public void SetAccessAllDevice(bool enable)
        {
            Module1.SPK_DMS_SetAccessAllDevice(enable);
        }

        public bool RemoveAllDeviceAllowed()
        {
            return Module1.SPK_DMS_RemoveAllDeviceAllowed();
        }

        public bool IsAllowedAccessAllDevices()
        {
            return Module1.SPK_DMS_IsAllowedAccessAllDevices();
        }

        [HandleProcessCorruptedStateExceptions]
        public int SendAlive()
        {
            try
            {
                return Module1.SPK_DMS_SendAlive();
            }
            catch
            {
            }
            return -101;
        }

        [HandleProcessCorruptedStateExceptions]
        public unsafe int SendAliveMac(String SpeakerMac)
        {
            try
            {
                // The MAC text is converted to ANSI before the call, inside the guard, so a
                // conversion exception also ends in -101.
                return Module1.SPK_DMS_SendAliveMac((sbyte*)Marshal.StringToHGlobalAnsi(SpeakerMac));
            }
            catch
            {
            }
            return -101;
        }

        public int GetDBCompleteState()
        {
            return Module1.SPK_DMS_GetDBCompleteState();
        }

        public int SetDBCompleteState(int db_state)
        {
            return Module1.SPK_DMS_SetDBCompleteState(db_state);
        }


        /// <summary>
        /// Returns object rather than a fixed type; what it holds comes from ItemInfoToManage.
        /// </summary>
        public unsafe object LMC_GetObjectInfo(String browseId)
        {
            return ItemInfoToManage(Module1.SPK_LMC_GetObjectInfo((sbyte*)Marshal.StringToHGlobalAnsi(browseId)));
        }

        /// <summary>
        /// startIdx and requestCnt go to native code unchecked, so range handling for this and
        /// every later paged method depends on the native side.
        /// </summary>
        public unsafe LMC_Info LMC_GetSongs(int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetSongs(startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetArtistList(int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetArtistList(startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetGenreList(int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetGenreList(startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetAlbumList(int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetAlbumList(startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetYearList(int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetYearList(startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetFolderList(String folderId, int startIdx, int requestCnt)
        {
            // The folder id comes first and the paging values after it. The search methods below
            // reverse this and put the keyword last.
            return InfoToManege(Module1.SPK_LMC_GetFolderList((sbyte*)Marshal.StringToHGlobalAnsi(folderId), startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetContentsOfArtist(String artistId, int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetContentsOfArtist((sbyte*)Marshal.StringToHGlobalAnsi(artistId), startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetContentsOfAlbum(String albumId, int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetContentsOfAlbum((sbyte*)Marshal.StringToHGlobalAnsi(albumId), startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetContentsOfGenre(String genreId, int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetContentsOfGenre((sbyte*)Marshal.StringToHGlobalAnsi(genreId), startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetContentsOfYear(String yearId, int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetContentsOfYear((sbyte*)Marshal.StringToHGlobalAnsi(yearId), startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetContentsOfFolder(String folderId, int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetContentsOfFolder((sbyte*)Marshal.StringToHGlobalAnsi(folderId), startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_BrowseMixed(String categoryType1, String categoryType2, int startIdx, int requestCnt)
        {
            // Both category strings are converted separately to ANSI before the paging values.
            return InfoToManege(Module1.SPK_LMC_BrowseMixed((sbyte*)Marshal.StringToHGlobalAnsi(categoryType1), (sbyte*)Marshal.StringToHGlobalAnsi(categoryType2), startIdx, requestCnt));
        }

        public unsafe LMC_Info LMC_GetSongsByArtist(int startIdx, int requestCnt)
        {
            return InfoToManege(Module1.SPK_LMC_GetSongsByArtist(startIdx, requestCnt));
        }

        /// <summary>
        /// The keyword comes last here, after startIdx and requestCnt, so callers must not reuse
        /// the argument order of the id-based methods.
        /// </summary>
        public unsafe LMC_Info LMC_SearchByTitle(int startIdx, int requestCnt, String keyword)
        {
            return InfoToManege(Module1.SPK_LMC_SearchByTitle(startIdx, requestCnt, (sbyte*)Marshal.StringToHGlobalAnsi(keyword)));
        }

        public unsafe LMC_Info LMC_SearchByAlbum(int startIdx, int requestCnt, String keyword)
        {
            return InfoToManege(Module1.SPK_LMC_SearchByAlbum(startIdx, requestCnt, (sbyte*)Marshal.StringToHGlobalAnsi(keyword)));
        }

        public unsafe LMC_Info LMC_SearchByArtist(int startIdx, int requestCnt, String keyword)
        {
            return InfoToManege(Module1.SPK_LMC_SearchByArtist(startIdx, requestCnt, (sbyte*)Marshal.StringToHGlobalAnsi(keyword)));
        }

        public unsafe LMC_Info LMC_SearchByGenre(int startIdx, int requestCnt, String keyword)
        {
            return InfoToManege(Module1.SPK_LMC_SearchByGenre(startIdx, requestCnt, (sbyte*)Marshal.StringToHGlobalAnsi(keyword)));
        }

        public unsafe LMC_Info LMC_GetAlbumSearch(int startIdx, int requestCnt, String keyword)
        {
            return InfoToManege(Module1.SPK_LMC_GetAlbumSearch(startIdx, requestCnt, (sbyte*)Marshal.StringToHGlobalAnsi(keyword)));
        }

        public unsafe LMC_Info LMC_GetArtistSearch(int startIdx, int requestCnt, String keyword)
        {
            return InfoToManege(Module1.SPK_LMC_GetArtistSearch(startIdx, requestCnt, (sbyte*)Marshal.StringToHGlobalAnsi(keyword)));
        }

        public unsafe void LMC_FreeLmcInfo(LMC_Info lmcInfo)
        {
            IntPtr lmcInfoPtr = new IntPtr();
            Marshal.StructureToPtr(lmcInfo, lmcInfoPtr, false);
            Module1.SPK_LMC_FreeLmcInfo((_PC_LMC_Info*)lmcInfoPtr.ToPointer());
        }

        public unsafe void LMC_FreeObjectInfo(ValueType itemInfo)
        {
            // Allocates exactly the marshaled size of the boxed struct and copies it using its
            // StructLayout. For LMC_ItemInfo that means fixed-width UTF-16 fields. fDeleteOld is
            // false because the buffer is freshly allocated.
            IntPtr itemInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(itemInfo));
            Marshal.StructureToPtr(itemInfo, itemInfoPtr, false);
            Module1.SPK_LMC_FreeObjectInfo((_PC_LMC_ItemInfo*)itemInfoPtr.ToPointer());
        }

        /// <summary>
        /// Runs once before the first use of DMS and leaves both static pointers null until
        /// something sets them.
        /// </summary>
        static unsafe DMS()
        {
            pHand = null;
            pDLNAcb = null;
        }
    }

    /// <summary>
    /// With CharSet.Unicode, ByValTStr SizeConst counts 2-byte characters, so 256 means 512 bytes.
    /// One slot is kept for the terminator, so at most 255 characters survive.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LMC_ContainerInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String browseID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String parentID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String title;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String artist;
        public uint childCnt;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String albumArtLocalPath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String albumArtUri;
        /// <summary>
        /// A single byte after childCnt and the path fields; the field order must match the native
        /// record exactly.
        /// </summary>
        public byte type;
    };

    /// <summary>
    /// Default sequential packing aligns each ulong to 8 bytes. browseID, parentID, localFilePath
    /// and title occupy 512+512+520+512 = 2056 bytes, so reserved0 sits at 2056 and size is padded
    /// to 2064.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LMC_ItemInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String browseID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String parentID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String localFilePath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String title;
        public byte reserved0;
        public ulong size;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String date;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public String url;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String artist;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String genre;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String album;
        public ulong duration;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String protocolInfo;
        /// <summary>
        /// Only 10 characters wide, so at most 9 characters of year or mood survive marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public String year;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public String mood;
        public byte reserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String albumArtLocalPath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String albumArtUri;
        /// <summary>
        /// The last field; it belongs to the byte layout even though nothing in the managed code
        /// reads it.
        /// </summary>
        public uint reserved2;
    };

}
