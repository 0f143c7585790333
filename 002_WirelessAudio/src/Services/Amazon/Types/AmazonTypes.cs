/*
 * Constant strings for the Amazon service: its name, five list names, the search menu name and the
 * three search query kinds album, artist and track.
 */
namespace WirelessAudio.Services.Amazon.Types
{
   internal class AmazonTypes
   {
      public const string SERVICE_NAME = "Amazon";

      public const string PLAYLISTS_NAME = "Playlists";
      public const string ARTISTS_NAME = "Artists";
      public const string ALBUMS_NAME = "Albums";
      public const string SONGS_NAME = "Songs";
      public const string GENRES_NAME = "Genres";

      public const string SEARCH_NAME = "Search";
      public const string SEARCH_QUERY_ALBUM = "album";
      public const string SEARCH_QUERY_ARTIST = "artist";
      public const string SEARCH_QUERY_TRACK = "track";
   }
}
