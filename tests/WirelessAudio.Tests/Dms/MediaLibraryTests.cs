/*
 * Runs the DMS wrapper end to end over a temporary music tree that each test instance builds for
 * itself. The constructor writes four WAV files, two of them tagged, then shares the root and
 * starts the server. It waits for callback code 10 before any test browses the library. Dispose
 * stops the server and deletes the tree. Library callbacks are queued as (code, a, b) triples, and
 * WaitFor takes them until the wanted code appears. Returned strings pass through ToNormalEncoding
 * before comparison.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DMSLibWrapper;
using WirelessAudio.DMS.Helpers;
using WirelessAudio.DMS.Models;
using Xunit;

namespace WirelessAudio.Tests.Dms
{
    // The wrapper (DMS.cs) over the stand-in of the native library, on a folder of tagged WAV files.
    public class MediaLibraryTests : IDisposable
    {
        /// <summary>
        /// The GUID-named parent keeps separate runs apart. Dispose deletes that parent, not only
        /// "music".
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "dms-test-" + Guid.NewGuid().ToString("N"), "music");
        /// <summary>
        /// WaitFor reads this queue with a timeout, so a callback raised after the test starts
        /// waiting is still seen.
        /// </summary>
        readonly BlockingCollection<int[]> callbacks = new BlockingCollection<int[]>();
        readonly DMSLibWrapper.DMS dms = new DMSLibWrapper.DMS();

        public MediaLibraryTests()
        {
            WriteWav(Path.Combine(root, "Band A", "First Album", "01 Intro.wav"), 1, "Intro", "Band A", "First Album", "Rock", 2001);
            // Untagged files are listed under their file name without its extension, as "02 Outro"
            // and "Loose".
            WriteWav(Path.Combine(root, "Band A", "First Album", "02 Outro.wav"), 2, null, null, null, null, 0);
            WriteWav(Path.Combine(root, "Other", "Blue.wav"), 1, "Blue", "Other", "Second", "Jazz", 1999);
            WriteWav(Path.Combine(root, "Loose.wav"), 1, null, null, null, null, 0);
            dms.DLNASyncCallBackEvent += (a, b, c) => callbacks.Add(new[] { a, b, c });
            // The app shares FolderModel.Pathway, which ends in a backslash.
            dms.SetMediaPath(new[] { new FolderModel(root).Pathway });
            dms.SetRegisterContentsType(3);
            dms.Stop();
            Assert.Equal(0, dms.Start(2));
            Assert.Equal(1, dms.GetCurrentStatus());
            WaitFor(10);
        }

        public void Dispose()
        {
            dms.Stop();
            Directory.Delete(Path.GetDirectoryName(root), true);
        }

        [Fact]
        public void SharedFolderBrowsesBySongAlbumArtistGenreAndFolder()
        {
            // Songs come back sorted by title, so "02 Outro" sorts before the letters. The
            // arguments are a start index and a count: (1, 2) skips "02 Outro" and returns "Blue"
            // and "Intro". A count of int.MaxValue returns all of them.
            Assert.Equal(new[] { "02 Outro", "Blue", "Intro", "Loose" }, Titles(dms.LMC_GetSongs(0, int.MaxValue)));
            var page = dms.LMC_GetSongs(1, 2);
            Assert.Equal(2, page.count);
            Assert.Equal(new[] { "Blue", "Intro" }, Titles(page));

            var albums = dms.LMC_GetAlbumList(0, int.MaxValue);
            // Named albums come first and "<unknown>" comes last. The artist and genre lists
            // follow the same order.
            Assert.Equal(new[] { "First Album", "Second", "<unknown>" }, Titles(albums));
            Assert.Equal(new[] { "Band A", "Other", "<unknown>" }, Titles(dms.LMC_GetArtistList(0, int.MaxValue)));
            Assert.Equal(new[] { "Jazz", "Rock", "<unknown>" }, Titles(dms.LMC_GetGenreList(0, int.MaxValue)));
            // Id(albums, 0) is the browse id of "First Album". Its contents are both files in that
            // folder, including the untagged "02 Outro".
            Assert.Equal(new[] { "01 Intro.wav", "02 Outro.wav" }, Items(dms.LMC_GetContentsOfAlbum(Id(albums, 0), 0, int.MaxValue)).Select(i => Path.GetFileName(Norm(i.localFilePath))));

            // "folder" is the browse id of the top of the folder tree, and its only child is the
            // shared root "music".
            var roots = dms.LMC_GetFolderList("folder", 0, int.MaxValue);
            Assert.Equal(new[] { "music" }, Titles(roots));
            Assert.Equal(new[] { "Band A", "Other" }, Titles(dms.LMC_GetFolderList(Id(roots, 0), 0, int.MaxValue)));
            // Folder contents list only the files directly in that folder. The subfolders come
            // from LMC_GetFolderList.
            Assert.Equal(new[] { "Loose" }, Titles(dms.LMC_GetContentsOfFolder(Id(roots, 0), 0, int.MaxValue)));

            // A song's id after the 6-character prefix resolves to the item, as the playlists use it.
            var intro = Items(dms.LMC_GetSongs(2, 1)).Single();
            // Dropping the first six characters of the browse id leaves the id that
            // LMC_GetObjectInfo accepts. The one-second file is expected to report a duration of
            // 1000.
            var item = Assert.IsType<LMC_ItemInfo>(dms.LMC_GetObjectInfo(Norm(intro.browseID).Substring(6)));
            Assert.Equal(("Intro", "Band A", "Rock", "2001", 1000UL), (Norm(item.title), Norm(item.artist), Norm(item.genre), Norm(item.year), item.duration));
            // An unknown id yields null rather than an exception.
            Assert.Null(dms.LMC_GetObjectInfo("nothing"));
            dms.LMC_FreeObjectInfo(item);
        }

        [Fact]
        public unsafe void A_device_that_connects_is_reported_with_the_user_agent_the_library_hands_over()
        {
            string agent = null;
            dms.DeviceConnectionEvent += (param1, param2, ip, userAgent) => agent = userAgent;
            // The trailing NUL ends the C string. "ü" takes two bytes in UTF-8, so the handler
            // must decode UTF-8 for the name to match.
            byte[] bytes = Encoding.UTF8.GetBytes("Küche Player/1.0\0");
            fixed (byte* text = bytes)
            {
                // The fixed block keeps the array in place while the pointer is in use.
                dms.hand(1, 0, "127.0.0.1", (sbyte*)text);     // the native library calls back through this delegate
            }
            Assert.Equal("Küche Player/1.0", agent);
        }

        [Fact]
        public void RefreshDropsARemovedFile()
        {
            File.Delete(Path.Combine(root, "Loose.wav"));
            // RefreshContents must return 1, and the rescan's completion is reported as callback
            // 13.
            Assert.Equal(1, dms.RefreshContents());
            WaitFor(13);

            Assert.Equal(new[] { "02 Outro", "Blue", "Intro" }, Titles(dms.LMC_GetSongs(0, int.MaxValue)));
            // With "Loose.wav" gone, "<unknown>" leaves the album list even though "02 Outro" is
            // still untagged.
            Assert.Equal(new[] { "First Album", "Second" }, Titles(dms.LMC_GetAlbumList(0, int.MaxValue)));
        }

        void WaitFor(int code)
        {
            int[] c;
            do
            {
                // Each take waits up to 5 seconds, so a scan that never reports fails the test
                // instead of hanging it.
                Assert.True(callbacks.TryTake(out c, 5000), "no callback " + code);
            } while (c[0] != code);
            // Callbacks with other codes are discarded. The awaited one must carry 100 and 1 as
            // its other two values.
            Assert.Equal(new[] { code, 100, 1 }, c);
        }

        static string Norm(string s) => s.ToNormalEncoding();

        static IEnumerable<LMC_ItemInfo> Items(LMC_Info info) => info.lmcList.Select(o => (LMC_ItemInfo)o.@object);

        static string Id(LMC_Info info, int i) => Norm(((LMC_ContainerInfo)info.lmcList[i].@object).browseID);

        static string[] Titles(LMC_Info info)
        {
            Assert.Equal(info.count, info.lmcList.Count);
            // Type 1 marks a container. Any other type is read as an item.
            return info.lmcList.Select(o => Norm(o.type == 1 ? ((LMC_ContainerInfo)o.@object).title : ((LMC_ItemInfo)o.@object).title)).ToArray();
        }

        // A mono 8 kHz 16-bit WAV of the given seconds, tagged with TagLib where a title is given.
        static void WriteWav(string path, int seconds, string title, string artist, string album, string genre, uint year)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // 8000 samples per second times 2 bytes gives 16000 data bytes for one second and
            // 32000 for two.
            int data = 8000 * 2 * seconds;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size counts the 36 header bytes after the size field plus the data.
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // The fmt chunk is 16 bytes long: PCM format 1, one channel, 8000 Hz, a byte rate
                // of 16000, a block align of 2 and 16 bits per sample.
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
            }
            // Files with no title get no tags at all.
            if (title == null)
                return;
            using (var f = TagLib.File.Create(path))
            {
                f.Tag.Title = title;
                f.Tag.Performers = new[] { artist };
                f.Tag.Album = album;
                f.Tag.Genres = new[] { genre };
                f.Tag.Year = year;
                f.Save();
            }
        }
    }
}
