// Stand-in of the native media-server library: the DLNA server part is a plain stand-in, the media library part (SPK_LMC_*) does its work.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DMSLibWrapper
{
    /// <summary>
    /// The native entry points the wrapper calls. No network traffic: Start/Stop only keep the
    /// status the callers read and fire the callbacks they wait for (10/13 with 100% and success
    /// after a build, 15 after a stop). Every scan rebuilds the library from the media paths.
    /// </summary>
    internal static unsafe class Module1
    {
        static readonly object sync = new object();
        static volatile MediaLibrary library = MediaLibrary.Empty;
        static string[] mediaPaths = new string[0];
        static int contentsType = 1;
        static int status;
        static int dbCompleteState;
        static bool accessAllDevices;
        static readonly Dictionary<string, KeyValuePair<string, bool>> allowedDevices = new Dictionary<string, KeyValuePair<string, bool>>();
        static void* deviceCallback;
        static void* syncCallback;
        static string[] serverInfo = new string[9];
        static string thumbnailPath = "";

        #region Server

        public static sbyte* SPK_DMS_GenerateUUID()
        {
            return (sbyte*)Marshal.StringToHGlobalAnsi(Guid.NewGuid().ToString());
        }

        public static int SPK_DMS_GetCurrentStatus()
        {
            return status;
        }

        public static void SPK_DMS_SetRegisterContentsType(int contentsType)
        {
            Module1.contentsType = contentsType;
        }

        public static int SPK_DMS_SetInfo(sbyte* devName, sbyte* manufacture, sbyte* manufactureUrl, sbyte* modelName, sbyte* modelDesc, sbyte* modelNum, sbyte* modelUrl, sbyte* serialNum, sbyte* uuid)
        {
            serverInfo = new[] { Ansi(devName), Ansi(manufacture), Ansi(manufactureUrl), Ansi(modelName), Ansi(modelDesc), Ansi(modelNum), Ansi(modelUrl), Ansi(serialNum), Ansi(uuid) };
            return 0;
        }

        public static void SPK_DMS_SetDebugLog(bool enable, bool toFile)
        {
        }

        public static int SPK_DMS_SetMediaPath(char** paths, int count)
        {
            var list = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string path = (Marshal.PtrToStringUni((IntPtr)paths[i]) ?? "").TrimEnd('\\', '/');
                if (!Directory.Exists(path) && Path.DirectorySeparatorChar != '\\' && Directory.Exists(path.Replace('\\', '/')))
                    path = path.Replace('\\', '/');
                if (Directory.Exists(path))
                    list.Add(path);
                else
                    Trace.WriteLine("DmsNative: media path not found: " + path);
            }
            mediaPaths = list.ToArray();
            return 0;
        }

        public static int SPK_DMS_Start(int startMode, void* hand, void* dlnaCallback)
        {
            deviceCallback = hand;
            syncCallback = dlnaCallback;
            if (status == 1)
                return -2;
            Scan();
            status = 1;
            if (startMode == 2)
                FireLater(200, 10, 100, 1);
            return 0;
        }

        public static void SPK_DMS_RefreshContents()
        {
            Scan();
            FireLater(200, 13, 100, 1);
        }

        public static void SPK_DMS_AddContents()
        {
            Scan();
            FireLater(200, 10, 100, 1);
        }

        public static int SPK_DMS_Stop()
        {
            status = 0;
            FireLater(0, 15, 0, 0);
            return 0;
        }

        public static int SPK_DMS_SyncStop()
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(100);
                status = 0;
                FireSync(15, 0, 0);
            });
            return 1;
        }

        public static int SPK_DMS_AddDeviceIcon(sbyte* iconPath, int width, int height, int depth, int fileSize)
        {
            return File.Exists(Marshal.PtrToStringAnsi((IntPtr)iconPath)) ? 0 : -1;
        }

        public static void SPK_DMS_SetThumbnailPath(char* path)
        {
            thumbnailPath = Marshal.PtrToStringUni((IntPtr)path) ?? "";
        }

        public static void SPK_DMS_SetAccessAllDevice(bool enable)
        {
            accessAllDevices = enable;
        }

        public static bool SPK_DMS_IsAllowedAccessAllDevices()
        {
            return accessAllDevices;
        }

        public static bool SPK_DMS_AddDeviceAllowed(sbyte* ip, sbyte* name, bool allowed)
        {
            lock (allowedDevices)
                allowedDevices[Marshal.PtrToStringAnsi((IntPtr)ip) ?? ""] = new KeyValuePair<string, bool>(Marshal.PtrToStringAnsi((IntPtr)name) ?? "", allowed);
            return true;
        }

        public static bool SPK_DMS_UpdateDeviceAllowed(sbyte* ip, sbyte* name, bool allowed)
        {
            return SPK_DMS_AddDeviceAllowed(ip, name, allowed);
        }

        public static bool SPK_DMS_RemoveDeviceAllowed(sbyte* ip, sbyte* name)
        {
            lock (allowedDevices)
                return allowedDevices.Remove(Marshal.PtrToStringAnsi((IntPtr)ip) ?? "");
        }

        public static bool SPK_DMS_RemoveAllDeviceAllowed()
        {
            lock (allowedDevices)
                allowedDevices.Clear();
            return true;
        }

        public static int SPK_DMS_SendAlive()
        {
            return 0;
        }

        public static int SPK_DMS_SendAliveMac(sbyte* mac)
        {
            return 0;
        }

        public static int SPK_DMS_GetDBCompleteState()
        {
            return dbCompleteState;
        }

        public static int SPK_DMS_SetDBCompleteState(int state)
        {
            dbCompleteState = state;
            return 0;
        }

        static void Scan()
        {
            lock (sync)
            {
                if (contentsType == 2)
                    Trace.WriteLine("DmsNative: no iTunes library here, the shared folders are scanned");
                library = MediaLibrary.Scan(mediaPaths, contentsType);
            }
        }

        static void FireLater(int delayMs, int p1, int p2, int p3)
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(delayMs);
                FireSync(p1, p2, p3);
            });
        }

        static void FireSync(int p1, int p2, int p3)
        {
            void* cb = syncCallback;
            if (cb == null)
                return;
            try
            {
                Marshal.GetDelegateForFunctionPointer<DMS.DLNASyncCallBackHandler>((IntPtr)cb)(p1, p2, p3);
            }
            catch (Exception e)
            {
                Trace.WriteLine("DmsNative: sync callback failed: " + e);
            }
        }

        #endregion

        #region Library

        public static _PC_LMC_ItemInfo* SPK_LMC_GetObjectInfo(sbyte* browseId)
        {
            var song = library.FindSong(Marshal.PtrToStringAnsi((IntPtr)browseId));
            if (song == null)
                return null;
            return (_PC_LMC_ItemInfo*)Block(Item(song, "songs"));
        }

        public static _PC_LMC_Info* SPK_LMC_GetSongs(int startIdx, int requestCnt)
        {
            var lib = library;
            return Items(lib.Songs, "songs", startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetAlbumList(int startIdx, int requestCnt)
        {
            return Containers(library.Albums, startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetArtistList(int startIdx, int requestCnt)
        {
            return Containers(library.Artists, startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetGenreList(int startIdx, int requestCnt)
        {
            return Containers(library.Genres, startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetYearList(int startIdx, int requestCnt)
        {
            return Containers(library.Years, startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetFolderList(sbyte* folderId, int startIdx, int requestCnt)
        {
            var lib = library;
            string id = Ansi(folderId);
            LibraryFolder folder;
            var folders = id == "folder" ? lib.Roots : lib.Folders.TryGetValue(id, out folder) ? folder.Children : new List<LibraryFolder>();
            return ToNative(Page(folders, startIdx, requestCnt).Select(f => (object)new LMC_ContainerInfo
            {
                browseID = Pack(f.Id), parentID = Pack(f.ParentId), title = Pack(f.Title), artist = "",
                childCnt = (uint)(f.Children.Count + f.Songs.Count), albumArtLocalPath = "", albumArtUri = "", type = 5,
            }));
        }

        public static _PC_LMC_Info* SPK_LMC_GetContentsOfArtist(sbyte* artistId, int startIdx, int requestCnt)
        {
            return ContentsOf(Ansi(artistId), startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetContentsOfAlbum(sbyte* albumId, int startIdx, int requestCnt)
        {
            return ContentsOf(Ansi(albumId), startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetContentsOfGenre(sbyte* genreId, int startIdx, int requestCnt)
        {
            return ContentsOf(Ansi(genreId), startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetContentsOfYear(sbyte* yearId, int startIdx, int requestCnt)
        {
            return ContentsOf(Ansi(yearId), startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetContentsOfFolder(sbyte* folderId, int startIdx, int requestCnt)
        {
            string id = Ansi(folderId);
            return id == "folder" ? ToNative(new object[0]) : ContentsOf(id, startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_BrowseMixed(sbyte* categoryType1, sbyte* categoryType2, int startIdx, int requestCnt)
        {
            var lib = library;
            string c1 = Ansi(categoryType1), c2 = Ansi(categoryType2);
            var first = new HashSet<LibrarySong>(lib.SongsOf(c1));
            var songs = lib.SongsOf(c2).Where(first.Contains).ToList();
            return Items(songs, c1 + "+" + c2, startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetSongsByArtist(int startIdx, int requestCnt)
        {
            var songs = library.Songs.OrderBy(s => s.Artist, StringComparer.OrdinalIgnoreCase).ThenBy(s => s.Title, StringComparer.OrdinalIgnoreCase).ToList();
            return Items(songs, "songs", startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_SearchByTitle(int startIdx, int requestCnt, sbyte* keyword)
        {
            return Search(s => s.Title, startIdx, requestCnt, keyword);
        }

        public static _PC_LMC_Info* SPK_LMC_SearchByAlbum(int startIdx, int requestCnt, sbyte* keyword)
        {
            return Search(s => s.Album, startIdx, requestCnt, keyword);
        }

        public static _PC_LMC_Info* SPK_LMC_SearchByArtist(int startIdx, int requestCnt, sbyte* keyword)
        {
            return Search(s => s.Artist, startIdx, requestCnt, keyword);
        }

        public static _PC_LMC_Info* SPK_LMC_SearchByGenre(int startIdx, int requestCnt, sbyte* keyword)
        {
            return Search(s => s.Genre, startIdx, requestCnt, keyword);
        }

        public static _PC_LMC_Info* SPK_LMC_GetAlbumSearch(int startIdx, int requestCnt, sbyte* keyword)
        {
            string kw = Ansi(keyword);
            return Containers(library.Albums.Where(c => Contains(c.Title, kw)).ToList(), startIdx, requestCnt);
        }

        public static _PC_LMC_Info* SPK_LMC_GetArtistSearch(int startIdx, int requestCnt, sbyte* keyword)
        {
            string kw = Ansi(keyword);
            return Containers(library.Artists.Where(c => Contains(c.Title, kw)).ToList(), startIdx, requestCnt);
        }

        public static void SPK_LMC_FreeLmcInfo(_PC_LMC_Info* info)
        {
            if (info == null)
                return;
            for (int i = 0; i < info->count; i++)
                Marshal.FreeHGlobal((IntPtr)info->list[i].info);
            if (info->list != null)
                Marshal.FreeHGlobal((IntPtr)info->list);
            Marshal.FreeHGlobal((IntPtr)info);
        }

        public static void SPK_LMC_FreeObjectInfo(_PC_LMC_ItemInfo* info)
        {
            if (info != null)
                Marshal.FreeHGlobal((IntPtr)info);
        }

        static _PC_LMC_Info* ContentsOf(string id, int startIdx, int requestCnt)
        {
            return Items(library.SongsOf(id), id, startIdx, requestCnt);
        }

        static _PC_LMC_Info* Search(Func<LibrarySong, string> field, int startIdx, int requestCnt, sbyte* keyword)
        {
            string kw = Ansi(keyword);
            return Items(library.Songs.Where(s => Contains(field(s), kw)).ToList(), "songs", startIdx, requestCnt);
        }

        static bool Contains(string value, string keyword)
        {
            return value != null && value.IndexOf(keyword ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static _PC_LMC_Info* Items(IList<LibrarySong> songs, string parentId, int startIdx, int requestCnt)
        {
            return ToNative(Page(songs, startIdx, requestCnt).Select(s => (object)Item(s, parentId)));
        }

        static _PC_LMC_Info* Containers(IList<LibraryContainer> containers, int startIdx, int requestCnt)
        {
            return ToNative(Page(containers, startIdx, requestCnt).Select(c => (object)new LMC_ContainerInfo
            {
                browseID = Pack(c.Id), parentID = Pack(c.ParentId), title = Pack(c.Title), artist = Pack(c.Artist),
                childCnt = (uint)c.Songs.Count, albumArtLocalPath = "", albumArtUri = "", type = c.Type,
            }));
        }

        /// <summary>Entries [start, start + count), clamped to the list.</summary>
        static IEnumerable<T> Page<T>(IList<T> list, int startIdx, int requestCnt)
        {
            long start = Math.Max(0, startIdx), end = Math.Min(start + Math.Max(0, requestCnt), list.Count);
            for (long i = start; i < end; i++)
                yield return list[(int)i];
        }

        static LMC_ItemInfo Item(LibrarySong s, string parentId)
        {
            return new LMC_ItemInfo
            {
                browseID = Pack(s.Id), parentID = Pack(parentId), localFilePath = Pack(s.Path), title = Pack(s.Title),
                size = s.Size, date = Pack(s.Date), url = Pack(new Uri(s.Path).AbsoluteUri),
                artist = Pack(s.Artist), genre = Pack(s.Genre), album = Pack(s.Album), duration = s.DurationMs,
                protocolInfo = Pack("http-get:*:" + s.Mime + ":*"), year = Pack(s.Year), mood = "",
                albumArtLocalPath = "", albumArtUri = "",
            };
        }

        static _PC_LMC_Info* ToNative(IEnumerable<object> entries)
        {
            var list = entries.ToList();
            var info = (_PC_LMC_Info*)Marshal.AllocHGlobal(sizeof(_PC_LMC_Info));
            info->count = list.Count;
            info->list = list.Count == 0 ? null : (_PC_LMC_ObjectInfo*)Marshal.AllocHGlobal(sizeof(_PC_LMC_ObjectInfo) * list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                info->list[i].type = list[i] is LMC_ContainerInfo ? 1 : 2;
                info->list[i].info = Block(list[i]);
            }
            return info;
        }

        static void* Block(object structure)
        {
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
            Marshal.StructureToPtr(structure, p, false);
            return (void*)p;
        }

        static string Ansi(sbyte* p)
        {
            return Marshal.PtrToStringAnsi((IntPtr)p) ?? "";
        }

        /// <summary>The library's wide strings: UTF-8 bytes packed two to a UTF-16 unit (odd counts padded with 0).</summary>
        static string Pack(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s ?? "");
            var c = new char[(b.Length + 1) / 2];
            for (int i = 0; i < c.Length; i++)
                c[i] = (char)(b[2 * i] | (2 * i + 1 < b.Length ? b[2 * i + 1] : 0) << 8);
            return new string(c, 0, Math.Min(c.Length, 255));
        }

        #endregion

        #region msclr helpers

        public static void FreeBlock(void* ptr)
        {
            if (ptr != null)
                Marshal.FreeHGlobal((IntPtr)ptr);
        }

        public static void CopyNative(std.NativeCopyable* target, std.NativeCopyable* source)
        {
        }

        public static void DestroyNative(std.NativeCopyable* target)
        {
        }

        public static void CopyHandle(std.NativeHandle* target, std.NativeHandle* source)
        {
        }

        public static void CopyRecord(std.NativeRecord* target, std.NativeRecord* source)
        {
        }

        #endregion
    }
}
