// Stand-in of the native media-server library: the media library, the audio files of the shared folders read with TagLibSharp.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace DMSLibWrapper
{
    internal sealed class LibrarySong
    {
        public string Id, Path, Folder, FileName, Title, Artist, Album, Genre, Year, Mime, Date;
        public ulong DurationMs, Size;
    }

    internal sealed class LibraryContainer
    {
        public string Id, ParentId, Title, Artist = "";
        public byte Type;
        public List<LibrarySong> Songs = new List<LibrarySong>();
    }

    internal sealed class LibraryFolder
    {
        public string Id, ParentId, Path, Title;
        public List<LibraryFolder> Children = new List<LibraryFolder>();
        public List<LibrarySong> Songs = new List<LibrarySong>();
        public bool HasAudio;
    }

    /// <summary>
    /// One scan of the shared folders: songs, their albums, artists, genres, years and folders,
    /// with ids that stay the same from one scan to the next (a prefix and a hash of the path or title).
    /// </summary>
    internal sealed class MediaLibrary
    {
        public const string Unknown = "<unknown>";
        public const string Various = "Various Artists";

        static readonly Dictionary<string, string> Mimes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".mp3", "audio/mpeg" }, { ".wav", "audio/wav" }, { ".flac", "audio/flac" }, { ".m4a", "audio/mp4" },
            { ".aac", "audio/aac" }, { ".ogg", "audio/ogg" }, { ".oga", "audio/ogg" }, { ".wma", "audio/x-ms-wma" },
            { ".aif", "audio/aiff" }, { ".aiff", "audio/aiff" },
        };

        public static readonly MediaLibrary Empty = new MediaLibrary();

        public readonly List<LibrarySong> Songs = new List<LibrarySong>();
        public readonly List<LibraryContainer> Albums = new List<LibraryContainer>();
        public readonly List<LibraryContainer> Artists = new List<LibraryContainer>();
        public readonly List<LibraryContainer> Genres = new List<LibraryContainer>();
        public readonly List<LibraryContainer> Years = new List<LibraryContainer>();
        public readonly List<LibraryFolder> Roots = new List<LibraryFolder>();
        public readonly Dictionary<string, LibraryContainer> Containers = new Dictionary<string, LibraryContainer>();
        public readonly Dictionary<string, LibraryFolder> Folders = new Dictionary<string, LibraryFolder>();
        public readonly Dictionary<string, LibrarySong> SongsById = new Dictionary<string, LibrarySong>();
        readonly HashSet<string> usedIds = new HashSet<string>();

        /// <summary>Scans the roots (content type 0 shares nothing).</summary>
        public static MediaLibrary Scan(IEnumerable<string> roots, int contentType)
        {
            var lib = new MediaLibrary();
            if (contentType == 0)
                return lib;
            foreach (string root in roots)
            {
                var folder = lib.NewFolder(root, "folder", System.IO.Path.GetFileName(root));
                if (folder.Title.Length == 0)
                    folder.Title = root;
                lib.Roots.Add(folder);
                lib.Walk(folder, root, root);
            }

            lib.Songs.Sort((a, b) => CompareTitle(a, b));
            lib.Albums.AddRange(lib.Group("al_", "album", 1, s => s.Album));
            lib.Artists.AddRange(lib.Group("ar_", "artist", 2, s => s.Artist));
            lib.Genres.AddRange(lib.Group("ge_", "genre", 3, s => s.Genre));
            lib.Years.AddRange(lib.Group("yr_", "year", 4, s => s.Year.Length == 0 ? Unknown : s.Year));
            foreach (var album in lib.Albums)
            {
                var artists = album.Songs.Select(s => s.Artist).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                album.Artist = artists.Count == 1 ? artists[0] : Various;
                album.Songs.Sort((a, b) => CompareFileName(a, b));
            }
            foreach (var artist in lib.Artists)
                artist.Songs.Sort((a, b) => { int c = string.Compare(a.Album, b.Album, StringComparison.OrdinalIgnoreCase); return c != 0 ? c : CompareFileName(a, b); });
            foreach (var folder in lib.Folders.Values)
            {
                folder.Songs.Sort((a, b) => CompareFileName(a, b));
                folder.Children.Sort((a, b) => string.Compare(a.Title, b.Title, StringComparison.OrdinalIgnoreCase));
            }
            return lib;
        }

        static int CompareTitle(LibrarySong a, LibrarySong b)
        {
            int c = string.Compare(a.Title, b.Title, StringComparison.OrdinalIgnoreCase);
            return c != 0 ? c : string.CompareOrdinal(a.Path, b.Path);
        }

        static int CompareFileName(LibrarySong a, LibrarySong b)
        {
            int c = string.Compare(a.FileName, b.FileName, StringComparison.OrdinalIgnoreCase);
            return c != 0 ? c : string.CompareOrdinal(a.Path, b.Path);
        }

        LibraryFolder NewFolder(string path, string parentId, string title)
        {
            var folder = new LibraryFolder { Id = NewId("fo_", path), ParentId = parentId, Path = path, Title = title };
            Folders[folder.Id] = folder;
            return folder;
        }

        void Walk(LibraryFolder folder, string dir, string root)
        {
            string[] files, dirs;
            try
            {
                files = Directory.GetFiles(dir);
                dirs = Directory.GetDirectories(dir);
            }
            catch (Exception e)
            {
                Trace.WriteLine("DmsNative: cannot read " + dir + ": " + e.Message);
                return;
            }
            foreach (string file in files.OrderBy(f => f, StringComparer.Ordinal))
            {
                if (!Mimes.ContainsKey(System.IO.Path.GetExtension(file)) || IsHidden(file))
                    continue;
                var song = ReadSong(file, dir, root);
                song.Id = NewId("audio_", file);
                SongsById[song.Id] = song;
                Songs.Add(song);
                folder.Songs.Add(song);
            }
            foreach (string sub in dirs.OrderBy(d => d, StringComparer.Ordinal))
            {
                if (IsHidden(sub))
                    continue;
                var child = NewFolder(sub, folder.Id, System.IO.Path.GetFileName(sub));
                Walk(child, sub, root);
                if (child.HasAudio)
                    folder.Children.Add(child);
            }
            folder.HasAudio = folder.Songs.Count > 0 || folder.Children.Count > 0;
        }

        static bool IsHidden(string path)
        {
            try
            {
                return System.IO.Path.GetFileName(path).StartsWith(".") || (File.GetAttributes(path) & FileAttributes.Hidden) != 0;
            }
            catch
            {
                return true;
            }
        }

        static LibrarySong ReadSong(string file, string dir, string root)
        {
            var info = new FileInfo(file);
            var song = new LibrarySong
            {
                Path = file,
                Folder = dir,
                FileName = info.Name,
                Size = (ulong)info.Length,
                Date = info.LastWriteTime.ToString("yyyy-MM-dd"),
                Mime = Mimes[info.Extension],
            };
            try
            {
                using (var tagged = TagLib.File.Create(file))
                {
                    var tag = tagged.Tag;
                    song.Title = tag.Title;
                    song.Artist = tag.FirstPerformer ?? tag.FirstAlbumArtist;
                    song.Album = tag.Album;
                    song.Genre = tag.FirstGenre;
                    song.Year = tag.Year > 0 ? tag.Year.ToString() : "";
                    if (tagged.Properties != null)
                        song.DurationMs = (ulong)Math.Max(0, (long)tagged.Properties.Duration.TotalMilliseconds);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("DmsNative: no tags in " + file + ": " + e.Message);
            }

            // Fall-backs: the file name, then the album and artist folders under the shared root.
            string parent = Directory.GetParent(file).FullName;
            bool inRoot = !SamePath(parent, root);
            string grand = inRoot ? Directory.GetParent(parent)?.FullName : null;
            if (string.IsNullOrWhiteSpace(song.Title))
                song.Title = System.IO.Path.GetFileNameWithoutExtension(file);
            if (string.IsNullOrWhiteSpace(song.Album))
                song.Album = inRoot ? System.IO.Path.GetFileName(parent) : Unknown;
            if (string.IsNullOrWhiteSpace(song.Artist))
                song.Artist = grand != null && !SamePath(grand, root) && IsUnder(grand, root) ? System.IO.Path.GetFileName(grand) : Unknown;
            if (string.IsNullOrWhiteSpace(song.Genre))
                song.Genre = Unknown;
            song.Year = song.Year ?? "";
            return song;
        }

        static bool SamePath(string a, string b)
        {
            return string.Equals(System.IO.Path.GetFullPath(a).TrimEnd('\\', '/'), System.IO.Path.GetFullPath(b).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        static bool IsUnder(string path, string root)
        {
            string r = System.IO.Path.GetFullPath(root).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(path).StartsWith(r, StringComparison.OrdinalIgnoreCase);
        }

        IEnumerable<LibraryContainer> Group(string prefix, string parentId, byte type, Func<LibrarySong, string> key)
        {
            var groups = Songs.GroupBy(key, StringComparer.OrdinalIgnoreCase)
                .OrderBy(g => g.Key == Unknown ? 1 : 0).ThenBy(g => g.Key, StringComparer.OrdinalIgnoreCase);
            foreach (var g in groups)
            {
                var c = new LibraryContainer { Id = NewId(prefix, g.Key.ToLowerInvariant()), ParentId = parentId, Title = g.Key, Type = type };
                c.Songs.AddRange(g);
                Containers[c.Id] = c;
                yield return c;
            }
        }

        /// <summary>A prefix and 8 hex digits of the FNV-1a hash of the key; "_2", "_3"... on a collision.</summary>
        string NewId(string prefix, string key)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(key))
                hash = (hash ^ b) * 16777619;
            string id = prefix + hash.ToString("x8");
            for (int n = 2; !usedIds.Add(id); n++)
                id = prefix + hash.ToString("x8") + "_" + n;
            return id;
        }

        /// <summary>The songs of any container id: album, artist, genre, year or folder; a root literal gives all songs.</summary>
        public List<LibrarySong> SongsOf(string id)
        {
            if (id == null)
                return new List<LibrarySong>();
            if (id == "songs" || id == "album" || id == "artist" || id == "genre" || id == "year" || id == "folder")
                return Songs;
            LibraryContainer c;
            if (Containers.TryGetValue(id, out c))
                return c.Songs;
            LibraryFolder f;
            if (Folders.TryGetValue(id, out f))
                return f.Songs;
            return new List<LibrarySong>();
        }

        public LibrarySong FindSong(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            LibrarySong s;
            if (SongsById.TryGetValue(id, out s) || SongsById.TryGetValue("audio_" + id, out s))
                return s;
            return Songs.FirstOrDefault(x => x.Id.EndsWith(id, StringComparison.Ordinal));
        }
    }
}
