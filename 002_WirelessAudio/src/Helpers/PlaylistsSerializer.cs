/*
 * Saves and loads the playlist collection as JSON in a file named Playlists.my in the
 * application's base directory. Saving overwrites the whole file. Loading returns an empty
 * collection when the file is missing or cannot be parsed.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using WirelessAudio.Models.SourceModels.MyPc;

namespace WirelessAudio.Helpers
{
    public class PlaylistsSerializer : IPlaylistsSerializer
    {
        private readonly DataContractJsonSerializer _serializer;

        public readonly string FileFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Playlists.my");

        public PlaylistsSerializer()
        {
            // Playlist and Song are declared as known types so that the serializer can write and
            // read instances of them within the collection.
            _serializer = new DataContractJsonSerializer(typeof(PlaylistCollection), new[] { typeof(Playlist), typeof(Song) });
        }

        public void Serialize(IPlaylistCollection playlistCollection)
        {
            // FileMode.Create truncates any existing file, so each save replaces the previous
            // content entirely.
            using (Stream stream = new FileStream(FileFullPath, FileMode.Create))
            {
                _serializer.WriteObject(stream, playlistCollection);
            }
        }

        public IPlaylistCollection Deserialize()
        {
            try
            {
                using (Stream stream = new FileStream(FileFullPath, FileMode.Open))
                {
                    // If the stored root is not an IPlaylistCollection, the cast yields null and
                    // null is returned.
                    var playlistCollection = _serializer.ReadObject(stream) as IPlaylistCollection;
                    return playlistCollection;
                }
            }
            catch (SerializationException)
            {
                // Only parse failures and a missing file fall back to an empty collection. Other
                // I/O errors, such as a missing directory or a locked file, propagate to the
                // caller.
                return new PlaylistCollection();
            }
            catch (FileNotFoundException)
            {
                return new PlaylistCollection();
            }
        }
    }
}
