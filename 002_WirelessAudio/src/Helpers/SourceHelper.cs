/*
 * Maps a source name string to an ESourceId, returning Unknown when parsing fails.
 */
using System;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Helpers
{
    public static class SourceHelper
    {
        public static ESourceId ResolveSourceName(string sourceName)
        {
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric text, so "5" gives value 5
                // even if no member has it. A null name throws ArgumentNullException, which is an
                // ArgumentException, so it also yields Unknown.
                return (ESourceId)Enum.Parse(typeof(ESourceId), sourceName);
            }
            catch (ArgumentException)
            {
                return ESourceId.Unknown;
            }
        }
    }
}
