// Speaker stand-in: one command as the app sends it ("UIC"/"CPM" and the fragment <name>X</name><p .../>...).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace SpeakerStandIn
{
    internal class Request
    {
        public readonly string Prefix, Name;
        /// <summary>Parameters in the order sent; names may repeat (DelAlarm, group members, queue items).</summary>
        public readonly List<(string Name, string Value, List<string> Items)> P = new List<(string, string, List<string>)>();

        // Regex rather than XML: the app leaves values such as passwords unescaped, so the fragment is not always well-formed.
        private static readonly Regex Param = new Regex(
            "<p\\s+type=\"([^\"]*)\"\\s+name=\"([^\"]*)\"(?:\\s+val=\"(.*?)\")?\\s*(?:/>|>(.*?)</p>)", RegexOptions.Singleline);

        public Request(string prefix, string fragment)
        {
            Prefix = prefix;
            Name = Regex.Match(fragment, "<name>(.*?)</name>").Groups[1].Value;
            foreach (Match m in Param.Matches(fragment))
            {
                string inner = m.Groups[4].Value;
                var cdata = Regex.Match(inner, "<!\\[CDATA\\[(.*?)\\]\\]>", RegexOptions.Singleline);
                string value = m.Groups[1].Value == "cdata" && cdata.Success ? cdata.Groups[1].Value : WebUtility.HtmlDecode(m.Groups[3].Value);
                var items = Regex.Matches(inner, "<item>(.*?)</item>").Select(i => WebUtility.HtmlDecode(i.Groups[1].Value)).ToList();
                P.Add((m.Groups[2].Value, value, items));
            }
        }

        public string this[string name] => P.FirstOrDefault(p => p.Name == name).Value;

        public IEnumerable<string> All(string name) => P.Where(p => p.Name == name).Select(p => p.Value);

        /// <summary>A number as the app's current culture wrote it ("12", "12.5", "12,5", "10.000000"), rounded.</summary>
        public int Int(string name, int otherwise = 0) => ToInt(this[name], otherwise);

        public static int ToInt(string s, int otherwise = 0) =>
            double.TryParse(s?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (int)System.Math.Round(d) : otherwise;
    }
}
