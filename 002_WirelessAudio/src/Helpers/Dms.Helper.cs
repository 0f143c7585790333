/*
 * Reports the PC's machine name and an IPv4 address, and reads an identifier stored in the current
 * user's registry. The static constructor caches the bare value in DmsUid once, on first use of
 * the class. GetMyPcDmsUuid rereads the registry on every call, adds a "uuid:" prefix and logs
 * what it found.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using MRLogger = WirelessAudio.Logging.Logger;
using Microsoft.Win32;
using System.Diagnostics;

namespace WirelessAudio.Helpers
{
    public static class DmsHelper
    {
        /// <summary>
        /// Set once by the static constructor and never refreshed afterwards; null when the key or
        /// the value is missing.
        /// </summary>
        public static string DmsUid { get; private set; }

        public const string MULTIROOM_KEY_LOCATION = @"SOFTWARE\Quavilor\Multiroom";
        public const string DMS_UUID_KEY_NAME = "DmsUuid";

       

        static DmsHelper()
        {
            DmsUid = GetMyPcDmsUuid1();
        }

       

        public static String DMSDeviceName()
        {
            return Environment.MachineName;
        }

        public static String GetDeviceIP()
        {
             
            IPHostEntry host;
            // "?" is returned when the host has no IPv4 address; when it has several, the last one
            // in AddressList wins.
            String localIP = "?";
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIP = ip.ToString();
                }
            }
            return localIP;
          
        }

        public static string GetMyPcDmsUuid1()
        {
            Microsoft.Win32.RegistryKey key = Registry.CurrentUser.OpenSubKey(MULTIROOM_KEY_LOCATION);
            string storedUid = null;
            if (key != null)
            {
                // "as string" gives null when the value exists but is not a string.
                storedUid = key.GetValue(DMS_UUID_KEY_NAME) as string;
                key.Dispose();
            }
            return storedUid;
        }
        public static string GetMyPcDmsUuid()
        {
            Microsoft.Win32.RegistryKey key = Registry.CurrentUser.OpenSubKey(MULTIROOM_KEY_LOCATION);
            string storedUid = null;
            if (key != null)
            {
                storedUid = key.GetValue(DMS_UUID_KEY_NAME) as string;
                key.Dispose();
                if (storedUid != null)
                {
                    // A null value stays null, so callers never get a bare "uuid:".
                    storedUid = "uuid:" + storedUid;
                }
            }
            MRLogger.GetLogger.Debug("MyPc Dms Uuid (retrieved from registry): " + storedUid);
            return storedUid;
        }

      
       
    }
}
