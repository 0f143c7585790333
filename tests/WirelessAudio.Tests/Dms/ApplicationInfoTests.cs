/*
 * Tests that the ApplicationInfo singleton saves folders and devices to its file and reads them
 * back. Each test changes SavedFolders or SavedDevices through Instance, then calls Reload. Reload
 * discards the cached instance so that the next Instance reads the file, which shows whether the
 * change was saved. The tests expect adding to or removing from these lists to save the file with
 * no separate save call. Each test ends with ResetToDefaults so that the next one starts from the
 * state in which ApplicationInfoDoesNotExist is true.
 */
using System.IO;
using System.Reflection;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer.Components;
using Xunit;

namespace WirelessAudio.Tests.Dms
{
    public class ApplicationInfoTests
    {
        // Drops the loaded instance so that the next Instance reads ApplicationInfo.xml again.
        static ApplicationInfo Reload()
        {
            // This clears the private static "instance" field. If that field is renamed, GetField
            // returns null and this line throws, so every test that reloads fails.
            typeof(ApplicationInfo).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return ApplicationInfo.Instance;
        }

        [Fact]
        public void SharedFolderAndDeviceAreSavedAndReadBack_RemovedFolderStaysRemoved()
        {
            ApplicationInfo.Instance.ResetToDefaults();
            Assert.True(ApplicationInfo.Instance.ApplicationInfoDoesNotExist);
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dms-share")).FullName;

            ApplicationInfo.Instance.SavedFolders.Add((FolderInfo)new FolderModel(dir));
            ApplicationInfo.Instance.SavedDevices.Add((DeviceInfo)new DeviceModel("127.0.0.2", "00:11:22:33:44:55", "SEC_HHP_Kitchen/1.0", false));

            var info = Reload();
            Assert.False(info.ApplicationInfoDoesNotExist);
            var folder = (FolderModel)Assert.Single(info.SavedFolders);
            // Any trailing separator is trimmed and exactly one backslash is appended, so a
            // directory "C:\Temp\dms-share" reads back as "C:\Temp\dms-share\".
            Assert.Equal(dir.TrimEnd('/', '\\') + "\\", folder.Pathway);
            var device = (DeviceModel)Assert.Single(info.SavedDevices);
            // The device must read back with the same IP and the display name "Kitchen". It must
            // also be not allowed and marked as a speaker.
            Assert.Equal(("127.0.0.2", "Kitchen", false, true), (device.IP, device.DisplayName, device.IsAllowed, device.IsSpeaker));

            info.SavedFolders.RemoveAt(0);
            // Removing the folder must be saved too. The device saved in the same file must
            // survive the folder's removal.
            Assert.Empty(Reload().SavedFolders);
            Assert.Single(ApplicationInfo.Instance.SavedDevices);
            ApplicationInfo.Instance.ResetToDefaults();
        }

        [Fact]
        public void AfterAnUnreadableFile_DefaultsLoadAndAnAddedFolderIsSaved()
        {
            // Content that is not XML must make the next load fall back to defaults instead of
            // throwing. That state reports ApplicationInfoDoesNotExist.
            File.WriteAllText(ApplicationInfo.FILE_FULL_PATH, "not xml");
            Assert.True(Reload().ApplicationInfoDoesNotExist);
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dms-share")).FullName;

            ApplicationInfo.Instance.SavedFolders.Add((FolderInfo)new FolderModel(dir));

            // After the unreadable file, adding a folder must still write a file that the next
            // reload can read.
            Assert.Single(Reload().SavedFolders);
            ApplicationInfo.Instance.ResetToDefaults();
        }
    }
}
