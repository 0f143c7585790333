/*
 * Tests FoldersModel.AddFolder on real temporary directories. AddFolder returns 0 when a folder is
 * added, -1 when it is already shared and -2 when it lies under a shared folder. Adding a parent
 * removes the shared folders under it, so GetPathsList ends up without nested paths. Each test
 * instance gets a GUID-named parent directory, which Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using WirelessAudio.DMS.Models;
using Xunit;

namespace WirelessAudio.Tests.Dms
{
    /// <summary>The shared-folders page's Add: FoldersModel.AddFolder as the folder browser and the page call it.</summary>
    public class SharedFolderAddTests : IDisposable
    {
        readonly string music = Path.Combine(Path.GetTempPath(), "dms-add-" + Guid.NewGuid().ToString("N"), "music");

        /// <summary>
        /// Only "Album" is created here. Tests that need more folders create them themselves.
        /// </summary>
        public SharedFolderAddTests() => Directory.CreateDirectory(Path.Combine(music, "Album"));

        public void Dispose() => Directory.Delete(Path.GetDirectoryName(music), true);

        [Fact]
        public void A_folder_is_shared_once_a_shared_parent_takes_its_place_and_a_folder_under_it_is_refused()
        {
            var folders = new FoldersModel();
            var album = Path.Combine(music, "Album");

            Assert.Equal(0, folders.AddFolder(new FolderModel(album)));
            Assert.Equal(-1, folders.AddFolder(new FolderModel(album)));     // already shared
            Assert.Equal(0, folders.AddFolder(new FolderModel(music)));      // the parent replaces it
            Assert.Equal(-2, folders.AddFolder(new FolderModel(album)));     // under a shared folder

            // The paths the media server is given on refresh (DmsServerController.RefreshContent).
            Assert.Equal(new[] { new FolderModel(music).Pathway }, folders.GetPathsList());
        }

        [Fact]
        public void A_shared_parent_replaces_every_shared_folder_under_it_but_not_a_sibling_whose_name_starts_alike()
        {
            var folders = new FoldersModel();
            string live = Directory.CreateDirectory(Path.Combine(music, "Live")).FullName;
            // "music old" starts with the same text as "music" but is a sibling. It must survive
            // when "music" is added, so containment has to be judged by path, not by string
            // prefix.
            string musicOld = Directory.CreateDirectory(music + " old").FullName;

            Assert.Equal(0, folders.AddFolder(new FolderModel(Path.Combine(music, "Album"))));
            Assert.Equal(0, folders.AddFolder(new FolderModel(live)));
            Assert.Equal(0, folders.AddFolder(new FolderModel(musicOld)));
            // Adding "music" must drop both "Album" and "Live", which were shared under it.
            Assert.Equal(0, folders.AddFolder(new FolderModel(music)));

            // Both sides are sorted so that the comparison does not depend on the order of the
            // list.
            Assert.Equal(new[] { new FolderModel(music).Pathway, new FolderModel(musicOld).Pathway }.OrderBy(p => p),
                folders.GetPathsList().OrderBy(p => p));
        }
    }
}
