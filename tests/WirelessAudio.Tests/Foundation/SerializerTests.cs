/*
 * Round-trips PlaylistsSerializer and UserSettingsSerializer through their files. The playlist
 * test deletes the file before and after, so a missing file must read as an empty collection. The
 * settings test uses a unique file name, so IsFirstLaunch starts as true. A value set on one
 * instance must be read by the next instance opened on the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WirelessAudio.Helpers;
using WirelessAudio.Models.SourceModels.MyPc;
using Xunit;

namespace WirelessAudio.Tests.Foundation
{
    public class SerializerTests
    {
        [Fact]
        public void PlaylistsAreWrittenAndReadBack()
        {
            var serializer = new PlaylistsSerializer();
            // With no file, Deserialize must return an empty list rather than throw.
            File.Delete(serializer.FileFullPath);
            Assert.Empty(serializer.Deserialize().Playlists);

            var playlist = new Playlist { Name = "Evening", Thumbnail = "t.png" };
            playlist.Songs.Add(new Song { ObjectID = "7", Title = "Song A", Artist = "Artist A", Album = "Album A" });
            var collection = new PlaylistCollection();
            collection.Playlists.Add(playlist);
            serializer.Serialize(collection);

            var read = Assert.Single(serializer.Deserialize().Playlists);
            Assert.Equal("Evening", read.Name);
            var song = Assert.Single(read.Songs);
            Assert.Equal("7", song.ObjectID);
            Assert.Equal("Song A", song.Title);
            Assert.Equal("Album A", song.Album);
            File.Delete(serializer.FileFullPath);
        }

        [Fact]
        public void UserSettingsKeepWhatIsSet()
        {
            var name = "settings-" + Guid.NewGuid().ToString("N") + ".xml";
            // The using block disposes the first instance before the second opens the same file.
            // The test relies on the change being saved by then.
            using (var settings = new UserSettingsSerializer(name))
            {
                Assert.True(settings.IsFirstLaunch);
                settings.IsFirstLaunch = false;
            }
            using (var settings = new UserSettingsSerializer(name))
            {
                Assert.False(settings.IsFirstLaunch);
                // A setting that was never set keeps its default of true.
                Assert.True(settings.CanShowDevicsesNotice);
            }
        }
    }
}
