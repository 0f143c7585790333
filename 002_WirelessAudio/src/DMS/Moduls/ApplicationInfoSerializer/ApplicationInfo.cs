/*
 * Holds the application's persisted settings as one lazily created instance stored in an XML file
 * next to the executable. Instance first tries to deserialize the file and falls back to defaults
 * if that returns null. Every scalar setter calls SaveToXml, and every change to SavedDevices or
 * SavedFolders does too through the CollectionChanged subscriptions; each call rewrites the whole
 * file unless the static SaveSuppressed flag is set. Callers group changes between SuppressSave
 * and ResumeSave, and Save forces a single write.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using WirelessAudio.DMS.Helpers.Enums;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer.Components;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.Logging;

namespace WirelessAudio.DMS.Moduls.ApplicationInfoSerializer
{
    public class ApplicationInfo
    {
        public static readonly string FILE_FULL_PATH = 
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationInfo.xml");

        /// <summary>
        /// Static, so loading and saving never overlap on the file.
        /// </summary>
        private static readonly object xmlFileLock = new object();

        private static ApplicationInfo instance;

        /// <summary>
        /// Set true only when Instance fell back to a freshly built default object.
        /// </summary>
        public bool ApplicationInfoDoesNotExist;

        private ObservableCollection<DeviceInfo> savedDevices;
        private ObservableCollection<FolderInfo> savedFolders;
        private EServerStatus serverStatus;
        private RegisterContentsType contentType;
        private bool autoStart;

        #region PublicProperties
        /// <summary>
        /// Not persisted: true for defaults and set false after a successful load.
        /// </summary>
        [XmlIgnore]
        public bool IsDefauls { get; set; }

        /// <summary>
        /// Serialized as Device elements inside a SavedDevices array element.
        /// </summary>
        [XmlArrayItem("Device", typeof(DeviceInfo))]
        [XmlArray]
        public ObservableCollection<DeviceInfo> SavedDevices
        {
            get
            {
                return savedDevices;
            }
            set
            {
                savedDevices = value;
            }
        }

        [XmlArray]
        [XmlArrayItem("Folder", typeof(FolderInfo))]
        public ObservableCollection<FolderInfo> SavedFolders
        {
            get
            {
                return savedFolders;
            }
            set
            {
                savedFolders = value;
            }
        }

        /// <summary>
        /// Each scalar setter writes the file immediately unless saving is suppressed.
        /// </summary>
        [XmlElement("ServerStatus")]
        public EServerStatus ServerStatus
        {
            get
            {
                return serverStatus;
            }
            set
            {
                serverStatus = value;
                SomeDataChangedHandler(this, null);
            }
        }

        [XmlElement("ContentType")]
        public RegisterContentsType ContentType
        {
            get { return contentType; }
            set
            {
                contentType = value;
                SomeDataChangedHandler(this, null);
            }
        }

        [XmlElement("AutoStart")]
        public bool AutoStart
        {
            get
            {
                return autoStart;
            }
            set
            {
                autoStart = value; 
                SomeDataChangedHandler(this, null);
            }
        }

        #endregion

        private static bool SaveSuppressed { get; set; }

        #region Private Constructor

        private ApplicationInfo()
        {
            SavedDevices = new ObservableCollection<DeviceInfo>();
			SavedFolders = new ObservableCollection<FolderInfo>();
            // When no file was loaded, saving is not suppressed, so each of these three
            // assignments writes the defaults to disk.
            ServerStatus = EServerStatus.On;
            ContentType = RegisterContentsType.InItunesDB;
            AutoStart = true;
            IsDefauls = true;

            // These subscriptions make every Add, Remove or Clear on the two lists rewrite the
            // file.
            SavedDevices.CollectionChanged += SomeDataChangedHandler;
            SavedFolders.CollectionChanged += SomeDataChangedHandler;
        }

        #endregion

        #region Persistence
        public static ApplicationInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = LoadFromXml();

                    if (instance == null)
                    {
                        Logger.GetLogger.Debug("xml file not found");
                        instance = new ApplicationInfo();
                        instance.ApplicationInfoDoesNotExist = true;
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Loads the instance from its XML file.
        /// </summary>
        /// <returns>Returns <see langword="null" /> if the XML file could not be loaded.</returns>
        private static ApplicationInfo LoadFromXml()
        {
            ApplicationInfo _appInfo = null;
            try
            {
                if (File.Exists(FILE_FULL_PATH))
                {
                    Logger.GetLogger.Debug("xml file found");
                    XmlSerializer _serializer = new XmlSerializer(typeof(ApplicationInfo));
                    lock(xmlFileLock)
                    {
                        // Stops setters called during deserialization from writing back the file
                        // that is being read. The flag is cleared in finally even if reading
                        // throws.
                        SaveSuppressed = true;
                        try
                        {
                            using (XmlReader _file = XmlReader.Create(FILE_FULL_PATH))
                            {
                                _appInfo = _serializer.Deserialize(_file) as ApplicationInfo;
                                // If Deserialize yields null, this line throws; the outer catch
                                // logs it and null is returned, so Instance uses defaults.
                                _appInfo.IsDefauls = false;
                                // The stored server status is always replaced by On after loading.
                                _appInfo.ServerStatus = EServerStatus.On;
                                _appInfo.ApplicationInfoDoesNotExist = false;
                            }
                        }
                        finally
                        {
                            SaveSuppressed = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.GetLogger.Error("Could not load application settings. Loading defaults.", e);
            }

            return _appInfo;
        }

        /// <summary>
        /// Deletes the file and drops the cached instance so the next Instance access rebuilds the
        /// settings; objects already holding the old instance keep using it.
        /// </summary>
        public void ResetToDefaults()
        {
            if (File.Exists(FILE_FULL_PATH))
                File.Delete(FILE_FULL_PATH);

            instance = null;
        }
       
        private void SaveToXml()
        {
            if (SaveSuppressed)
                return;
            try
            {
                XmlSerializer _serializer = new XmlSerializer(typeof(ApplicationInfo));

                lock(xmlFileLock)
                {
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                    // adding the xsi and xsd declarations to the root element.
                    ns.Add("", "");

                    // XmlWriter.Create overwrites any existing file. Write errors are only logged.
                    using (XmlWriter _file = XmlWriter.Create(FILE_FULL_PATH))
                    {
                        _serializer.Serialize(_file, this, ns );
                    }
                 }
            }
            catch (Exception e)
            {
                Logger.GetLogger.Error("Could not save application settings", e);
            }
        }

        void SomeDataChangedHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SaveToXml();
        }

        public void SuppressSave()
        {
            SaveSuppressed = true;
        }

        public void ResumeSave()
        {
            SaveSuppressed = false;
        }

        /// <summary>
        /// Clears suppression just for this write and then restores the earlier flag, so it works
        /// inside a SuppressSave/ResumeSave bracket.
        /// </summary>
        public void Save()
        {
            bool saveStatus = SaveSuppressed;
            SaveSuppressed = false;

            SaveToXml();

            SaveSuppressed = saveStatus;
        }

		#endregion
    }
}
