/*
 * Backs a user control whose main button checks the Windows uninstall registry for an application
 * with a given display name. If no entry matches, it opens a download page in the default browser;
 * if one does, it starts the executable from the per-user roaming application-data folder. A
 * second button opens a help page. IsApplictionInstalled makes the choice by calling
 * ExistsInSubKey once per registry location until one matches. FindExePath is a standalone static
 * helper that resolves an executable name to a full path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    /// Interaction logic for SpotifySourceView.xaml
    /// </summary>
    public partial class SpotifySourceView : UserControl
    {
        private String url = @"https://www.spotify.com/download/windows/";
        private String LeanMoreURL = @"https://support.spotify.com/us/learn-more/guides/#!/article/spotify-connect";
        
        public SpotifySourceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Environment variables are expanded first. If the expanded name exists as given, absolute
        /// or relative to the current directory, its full path is returned. Otherwise only a bare
        /// file name with no directory part is searched in each PATH entry in order, and the first
        /// hit wins. A name with a directory that doesn't exist, or one found nowhere on PATH,
        /// raises FileNotFoundException carrying the expanded name.
        /// </summary>
        public static string FindExePath(string exe)
        {
            exe = Environment.ExpandEnvironmentVariables(exe);
            if (!File.Exists(exe))
            {
                if (Path.GetDirectoryName(exe) == String.Empty)
                {
                    // A missing PATH variable becomes an empty string, so the loop sees one empty
                    // entry and skips it.
                    foreach (string test in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(';'))
                    {
                        string path = test.Trim();
                        // The assignment inside the condition rebinds path to the combined
                        // candidate, so the returned value is the matching file, not its
                        // directory.
                        if (!String.IsNullOrEmpty(path) && File.Exists(path = Path.Combine(path, exe)))
                            return Path.GetFullPath(path);
                    }
                }
                // The inner exception is only created to reuse the framework's default not-found
                // message text.
                throw new FileNotFoundException(new FileNotFoundException().Message, exe);
            }
            return Path.GetFullPath(exe);
        }

         private void LunchSpotify()
         {
             // Disposing the Process object releases its handle; the started program keeps
             // running.
             using (Process pcs = new Process())
             {
                 string spotifyPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Spotify\Spotify.exe";
                 pcs.StartInfo.FileName = spotifyPath;
                 pcs.Start();
             }
         }


        /// <summary>
        /// Returns true as soon as any of three uninstall locations holds a matching entry: the
        /// per-user hive, the machine hive, and the 32-bit view of the machine hive.
        /// </summary>
        private bool IsApplictionInstalled(string p_name)
        {
            String  registry_key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            if (ExistsInSubKey(Microsoft.Win32.Registry.CurrentUser, registry_key, "DisplayName", p_name))
                return true;
            registry_key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            if (ExistsInSubKey(Microsoft.Win32.Registry.LocalMachine, registry_key, "DisplayName", p_name))
                return true;
            registry_key = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            if (ExistsInSubKey(Microsoft.Win32.Registry.LocalMachine, registry_key, "DisplayName", p_name))
                return true;

            return false;
        }

        /// <summary>
        /// Opens p_subKeyName under p_root and compares every child key's p_attributeName value
        /// with p_name, using an exact, case-insensitive match. A missing parent key or an
        /// unopenable child counts as no match, not as an error.
        /// </summary>
        private bool ExistsInSubKey(Microsoft.Win32.RegistryKey p_root, String p_subKeyName, String p_attributeName, String p_name)
        {
            using (Microsoft.Win32.RegistryKey subKey = p_root.OpenSubKey(p_subKeyName))
            {
                if (subKey != null)
                    foreach (String name in subKey.GetSubKeyNames())
                        using (Microsoft.Win32.RegistryKey key = subKey.OpenSubKey(name))
                               if (key != null)
                               {
                                   // 'as string' turns a missing value or a non-string value kind
                                   // into null, and Equals(null) is false.
                                   var displayName = key.GetValue(p_attributeName) as string;
                                   if (p_name.Equals(displayName, StringComparison.OrdinalIgnoreCase)) return true;
                               }
            }
            return false;
        }


        /// <summary>
        /// The registry is read on every click, so installing or removing the application while the
        /// view is open changes the outcome.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bool _isAppInstalled=IsApplictionInstalled("Spotify");
            if (!_isAppInstalled)
            {
                Process.Start(url);
            }
            else
            {
                LunchSpotify();
            }
        }

        private void btnLearnMore_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(LeanMoreURL);
        }

    }
}
