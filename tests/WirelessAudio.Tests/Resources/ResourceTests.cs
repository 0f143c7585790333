/*
 * Checks the resource classes and the error messages. Reflection reads every static string
 * property of four resource classes and requires a non-null value for each. The embedded
 * Common.resources stream must list an AppIcon entry. A few strings are formatted to check their
 * placeholders, and ErrorMessenger must map a known code, an unknown one and an empty one to
 * messages.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Resources.Extensions;
using WirelessAudio.DMS.Resources;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;
using Xunit;

namespace WirelessAudio.Tests.Resources
{
    public class ResourceTests
    {
        [Fact]
        public void EveryKeyOfTheResourceClassesHasAValue()
        {
            foreach (var type in new[] { typeof(Common), typeof(ErrorCode), typeof(SpeakerSourceInfo), typeof(DMSResource) })
            {
                // NonPublic is included so that string properties with internal access are checked
                // too; other property types are filtered out.
                var keys = type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(p => p.PropertyType == typeof(string)).ToList();
                // Stops a class with no string properties from passing with nothing checked.
                Assert.NotEmpty(keys);
                foreach (var key in keys)
                    Assert.True(key.GetValue(null) != null, type.Name + "." + key.Name);
            }

            // The icon is there as an Icon entry; System.Drawing can't build it off Windows.
            using (var stream = typeof(Common).Assembly.GetManifestResourceStream("WirelessAudio.Resources.Common.resources"))
            using (var reader = new DeserializingResourceReader(stream))
            {
                // Only the entry keys are read, so no entry value has to be built.
                var entries = reader.GetEnumerator();
                bool found = false;
                while (entries.MoveNext()) found |= (string)entries.Key == "AppIcon";
                Assert.True(found);
            }

            // The forms the code gives them.
            Assert.Equal("All", Common.COM_LFD_TXT_PRIMARY_SOURCE_ALL);
            // Both arguments must appear in the formatted text; their order and the wording around
            // them are not fixed.
            Assert.Contains("1280", string.Format(Common.SCREEN_RESOLUTION, 1280, 720));
            Assert.Contains("720", string.Format(Common.SCREEN_RESOLUTION, 1280, 720));
            Assert.Contains("3", string.Format(DMSResource.HTS_SID_MIX_DEVICES_CONNECTED_SHARED, 2, 3));
            Assert.StartsWith("/Resources/Images/", SpeakerSourceInfo.SpeakerSourceInfo_AUX_Small_Image);
        }

        [Fact]
        public void ErrorCodesBecomeTheirMessages()
        {
            Assert.Equal(ErrorCode.Code_1000, ErrorMessenger.GetErrorMessage("1000"));
            // An unknown code and an empty string get their fallback texts.
            Assert.Equal("Unknown error 424242", ErrorMessenger.GetErrorMessage("424242"));
            Assert.Equal("Empty error", ErrorMessenger.GetErrorMessage(""));
        }
    }
}
