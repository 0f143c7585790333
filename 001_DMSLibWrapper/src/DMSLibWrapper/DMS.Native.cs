/*
 * Bridges the DMS class to a native media-server library. The constructor turns two callback
 * delegates into function pointers the library can call. The public methods copy managed strings
 * into unmanaged memory and call Module1's SPK_DMS functions. Result pages from the library are
 * copied into managed LMC_Info and LMC_ObjectInfo objects, with the struct type chosen by each
 * entry's type code, and the native memory is then released through Module1's free functions.
 */
using System;
using System.Runtime.InteropServices;

namespace DMSLibWrapper
{
    /// <summary>The type code of an LMC_ObjectInfo entry.</summary>
    public enum LMC_ObjectType
    {
        OBJ_CONTAINER = 1,
        OBJ_ITEM = 2
    }

    /// <summary>The same type codes under the names the folder browsers use.</summary>
    public enum LMC_objType
    {
        OBJECT_TYPE_CONTAINER = 1,
        OBJECT_TYPE_ITEM = 2
    }

    public partial class DMS
    {
        /// <summary>
        /// Static, so each DMS constructor overwrites it and it holds the pointer of the most
        /// recently built instance.
        /// </summary>
        public static unsafe void* pDLNAcb = null;

        // The native library calls back through these two pointers; the delegate fields keep them alive.
        public unsafe DMS()
        {
            hand = DeviceConnected;
            DLNAcb = DLNASyncCallBack;
            pHand = (void*)Marshal.GetFunctionPointerForDelegate(hand);
            pDLNAcb = (void*)Marshal.GetFunctionPointerForDelegate(DLNAcb);
        }

        public void SetDebugLog(bool enable, bool toFile)
        {
            Module1.SPK_DMS_SetDebugLog(enable, toFile);
        }

        public unsafe void SetMediaPath(String[] mediaPaths)
        {
            // One pointer slot per path on the stack; an empty array gives a zero-length block and
            // the native call receives a count of 0.
            char** paths = stackalloc char*[mediaPaths.Length];
            for (int i = 0; i < mediaPaths.Length; i++)
            {
                // Each path is copied as a UTF-16 string into unmanaged memory that the finally
                // block releases.
                paths[i] = (char*)Marshal.StringToHGlobalUni(mediaPaths[i]);
            }
            // The try/finally frees every copied string even when the native call throws.
            try
            {
                Module1.SPK_DMS_SetMediaPath(paths, mediaPaths.Length);
            }
            finally
            {
                for (int i = 0; i < mediaPaths.Length; i++)
                {
                    Marshal.FreeHGlobal((IntPtr)paths[i]);
                }
            }
        }

        public unsafe bool AddDeviceAllowed(String ip, String name, bool isAllowed)
        {
            // ip and name are handed over as ANSI copies in unmanaged memory.
            return Module1.SPK_DMS_AddDeviceAllowed((sbyte*)Marshal.StringToHGlobalAnsi(ip), (sbyte*)Marshal.StringToHGlobalAnsi(name), isAllowed);
        }

        public unsafe bool RemoveDeviceAllowed(String ip, String name)
        {
            return Module1.SPK_DMS_RemoveDeviceAllowed((sbyte*)Marshal.StringToHGlobalAnsi(ip), (sbyte*)Marshal.StringToHGlobalAnsi(name));
        }

        public unsafe bool UpdateDeviceAllowed(String ip, String name, bool isAllowed)
        {
            return Module1.SPK_DMS_UpdateDeviceAllowed((sbyte*)Marshal.StringToHGlobalAnsi(ip), (sbyte*)Marshal.StringToHGlobalAnsi(name), isAllowed);
        }

        // Copies a native result page into managed structs and frees it.
        private unsafe LMC_Info InfoToManege(_PC_LMC_Info* info)
        {
            if (info == null)
            {
                return null;
            }
            LMC_Info result = new LMC_Info();
            result.count = info->count;
            // Reads count entries from the native list; a count of 0 yields an LMC_Info with an
            // empty lmcList.
            for (int i = 0; i < info->count; i++)
            {
                LMC_ObjectInfo entry = new LMC_ObjectInfo();
                entry.type = info->list[i].type;
                IntPtr block = (IntPtr)info->list[i].info;
                // Only type code 1 is read as a container; code 2 and any other value are read as
                // an item struct.
                if (entry.type == (int)LMC_ObjectType.OBJ_CONTAINER)
                {
                    entry.@object = Marshal.PtrToStructure<LMC_ContainerInfo>(block);
                }
                else
                {
                    entry.@object = Marshal.PtrToStructure<LMC_ItemInfo>(block);
                }
                result.lmcList.Add(entry);
            }
            // Freed only after the loop, because PtrToStructure reads each entry's block from this
            // native page.
            Module1.SPK_LMC_FreeLmcInfo(info);
            return result;
        }

        // A boxed LMC_ItemInfo, or null for an id the library doesn't know.
        private unsafe object ItemInfoToManage(_PC_LMC_ItemInfo* itemInfo)
        {
            if (itemInfo == null)
            {
                return null;
            }
            LMC_ItemInfo item = Marshal.PtrToStructure<LMC_ItemInfo>((IntPtr)itemInfo);
            // The struct is copied out first, so freeing the native object afterwards leaves the
            // returned value intact.
            Module1.SPK_LMC_FreeObjectInfo(itemInfo);
            return item;
        }
    }
}
