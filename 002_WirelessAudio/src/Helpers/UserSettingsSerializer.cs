/*
 * Keeps two boolean user flags in an XML file under the application-data settings folder, plus a
 * separate terms-and-conditions XML file beside it. The constructor creates the folder and a
 * default file when they are absent, then loads the file. It replaces the file with defaults when
 * it cannot be read or when its top-level element names differ from the default set. It then loads
 * the terms file and publishes itself as Instance. Flag setters write to disk at once, and Dispose
 * saves again.
 */
namespace WirelessAudio.Helpers {
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using WirelessAudio.Properties;

    public class UserSettingsSerializer : IDisposable {
        readonly string _filePath = string.Empty;
        string _TermfilePath = string.Empty;
        readonly XElement _element;
        XElement _Termelement = null;
        XElement _termFile = null;

        public UserSettingsSerializer(string filename) {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Settings.Default.UserSettingsFolder);

            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }

            // The parts are joined with a backslash, so the path follows Windows conventions.
            _filePath = dir + "\\" + filename;

            var el = GetDefault();

            if (!File.Exists(_filePath)) {
                el.Save(_filePath);
            }

            // A read or parse failure leaves _element null, which checkStructure then reports as a
            // mismatch, so defaults replace the file.
            try {
                _element = XElement.Load(_filePath);
            } catch {
            }

            if (!checkStructure(_element, el)) {
                el.Save(_filePath);
                _element = el;
            }
            setTermElement();
        }


        private XElement GetDefault() {
            return new XElement("Root",
                new XElement("IsFirstLaunch", true),
                new XElement("CanShowDevicsesNotice", true));
        }

        // TermsAndCondition
        public void setTermElement() {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Settings.Default.UserSettingsFolder);

            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }

            _TermfilePath = dir + "\\TermsCondition.xml";

            // A missing terms file is created with TermsAndCondition set to true and is then
            // reloaded below. If loading fails, an in-memory default with the same value is used
            // and is not saved.
            if (!File.Exists(_TermfilePath)) {
                _termFile = new XElement("Root",
                                new XElement("TermsAndCondition", true));

                _termFile.Save(_TermfilePath);
                _Termelement = _termFile;
            }

            try {
                _Termelement = XElement.Load(_TermfilePath);
            } catch {
                _Termelement = new XElement("Root",
                                new XElement("TermsAndCondition", true));
            }
            // Every serializer that reaches this line becomes the shared Instance, replacing any
            // earlier one.
            Instance = this;
        }

        public XElement getTermElement() {
            return _Termelement;
        }

        /// <summary>
        /// Writes back to the terms file whatever the caller changed on the element returned by
        /// getTermElement, since both refer to the same object.
        /// </summary>
        public void SaveTermElement() {
            _Termelement.Save(_TermfilePath);
        }

        static UserSettingsSerializer _instance;
        public static UserSettingsSerializer Instance {
            get { return _instance; }
            set { _instance = value; }
        }

        public bool IsFirstLaunch {
            get {
                return GetValue("IsFirstLaunch");
            }
            set {
                SetValue("IsFirstLaunch", (value).ToString());
            }
        }

        public bool CanShowDevicsesNotice {
            get {
                return GetValue("CanShowDevicsesNotice");
            }
            set {
                SetValue("CanShowDevicsesNotice", (value).ToString());
            }
        }

        /// <summary>
        /// Two structures match when every child name of each element appears in the other. Values
        /// and deeper nesting are not compared, so a file with the same two flag names passes
        /// whatever their values are.
        /// </summary>
        private bool checkStructure(XElement x, XElement y) {
            if (x == null || y == null) {
                return false;
            }

            foreach (XElement e in x.Elements()) {
                var a = y.Elements(e.Name).SingleOrDefault();
                if (a == null) {
                    return false;
                }
            }

            foreach (XElement e in y.Elements()) {
                var a = x.Elements(e.Name).SingleOrDefault();
                if (a == null) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the parsed flag, or false when the text is not a boolean, because a successful
        /// parse of false and a failed parse both end at the final return. It relies on the key
        /// being present, which the structure check ensures for both flag names.
        /// </summary>
        private bool GetValue(string key) {
            var r = false;
            var val = _element.Descendants(key).FirstOrDefault().Value;
            var result = Boolean.TryParse(val, out r);
            if (r) { return result; }
            return false;
        }

        /// <summary>
        /// Stores the value's text and saves the whole file immediately, so each flag change costs
        /// one disk write.
        /// </summary>
        private void SetValue(string key, object value) {
            var el = _element.Descendants(key).FirstOrDefault();
            el.Value = value.ToString();
            _element.Save(_filePath);
        }

        public void Dispose() {
            _element.Save(_filePath);
        }
    }
}
