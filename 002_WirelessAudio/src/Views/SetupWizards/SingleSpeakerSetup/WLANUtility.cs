using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// The PC's Wi-Fi through "netsh wlan": the connected network, the visible networks, joining a network.
    /// </summary>
    public static class WLANUtility
    {
        private static bool _ssidConnected;
        private static string _profileFile;

        private static string Netsh(string args)
        {
            var info = new ProcessStartInfo("netsh", "wlan " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>SSID of the network the PC is connected to, or "" when none.</summary>
        public static string GetConnectedWiFiSSID()
        {
            var match = Regex.Match(Netsh("show interfaces"), @"^\s*SSID\s*:\s*(.+?)\s*$", RegexOptions.Multiline);
            return match.Success ? match.Groups[1].Value : String.Empty;
        }

        /// <summary>Asks the adapter for the list of visible networks again.</summary>
        public static void ReScanWiFi()
        {
            Netsh("show networks mode=bssid");
        }

        /// <summary>
        /// Joins the visible network <paramref name="ssid"/> with <paramref name="password"/>; with an empty
        /// name, the visible open network of a speaker in setup mode. True when the PC is on that network.
        /// </summary>
        public static bool GetAvailableWiFiSSID(string ssid, string password)
        {
            var found = Regex.Split(Netsh("show networks"), @"^SSID \d+\s*:[ \t]*", RegexOptions.Multiline).Skip(1)
                .Select(block => new
                {
                    Name = block.Split('\r', '\n')[0].Trim(),
                    Open = Regex.IsMatch(block, @"^\s*Authentication\s*:\s*Open\s*$", RegexOptions.Multiline)
                })
                .FirstOrDefault(n => String.IsNullOrEmpty(ssid) ? n.Open && WiFiThirdSlideViewModel.isSSIDvalid(n.Name) : n.Name == ssid);
            if (found == null)
            {
                return false;
            }
            if (found.Open || !String.IsNullOrEmpty(password))
            {
                string name = SecurityElement.Escape(found.Name);
                string security = found.Open
                    ? "<authEncryption><authentication>open</authentication><encryption>none</encryption><useOneX>false</useOneX></authEncryption>"
                    : "<authEncryption><authentication>WPA2PSK</authentication><encryption>AES</encryption><useOneX>false</useOneX></authEncryption>"
                      + "<sharedKey><keyType>passPhrase</keyType><protected>false</protected><keyMaterial>" + SecurityElement.Escape(password) + "</keyMaterial></sharedKey>";
                _profileFile = Path.Combine(Path.GetTempPath(), "wlan-profile.xml");
                File.WriteAllText(_profileFile,
                    "<?xml version=\"1.0\"?><WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\"><name>" + name
                    + "</name><SSIDConfig><SSID><name>" + name + "</name></SSID></SSIDConfig><connectionType>ESS</connectionType><connectionMode>manual</connectionMode>"
                    + "<MSM><security>" + security + "</security></MSM></WLANProfile>");
                Netsh("add profile filename=\"" + _profileFile + "\" user=current");
            }
            Netsh("connect name=\"" + found.Name + "\" ssid=\"" + found.Name + "\"");
            _ssidConnected = false;
            for (int i = 0; i < 10 && !_ssidConnected; i++)
            {
                Thread.Sleep(1000);
                _ssidConnected = GetConnectedWiFiSSID() == found.Name;
            }
            return _ssidConnected;
        }

        public static bool getSSIDConnected()
        {
            return _ssidConnected;
        }

        public static void setSSIDConnected(bool connected)
        {
            _ssidConnected = connected;
        }

        /// <summary>Forgets the last join: the connected flag and the profile file written for it.</summary>
        public static void cleanUp()
        {
            _ssidConnected = false;
            if (_profileFile != null && File.Exists(_profileFile))
            {
                File.Delete(_profileFile);
            }
            _profileFile = null;
        }
    }
}
