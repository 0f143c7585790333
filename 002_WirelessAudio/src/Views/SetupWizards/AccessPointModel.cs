/*
 * Wraps one access-point entry from the speaker's XML reply, built from an index attribute and the
 * apname and lockstatus child elements. The implicit conversion lets an XElement be used wherever
 * an AccessPointModel is expected. The typed password is write-only and is read back through
 * GetPassword.
 */
using MVVM.Base;
using System;
using System.Windows.Input;
using System.Xml.Linq;

namespace WirelessAudio.Views.SetupWizards {
    public class AccessPointModel : IAccessPointModel {
        private readonly string index = "";
        private readonly string apname = "";
        private string password = "";
        private readonly bool lockstatus;
        private readonly bool isSecured = true;
        private readonly int signalStrength = 100;
        private ICommand _commandConnect;
        private string parentMAC = "";

        public AccessPointModel(XElement model) {
            this.index = model.Attribute("index").Value;
            this.apname = model.Element("apname").Value;
            // Only the exact text "lock" marks the network as locked; any other value, including a
            // different case, means unlocked. A missing attribute or element throws when its Value
            // is read.
            this.lockstatus = (model.Element("lockstatus").Value == "lock");
        }
        public static implicit operator AccessPointModel(XElement xml_DmsList_dms) {
            return new AccessPointModel(xml_DmsList_dms);
        }

        public string Index { get {return index;} }
        public string ApName { get { return apname; } }
        public bool IsLocked { get { return lockstatus; } }

        public string Password
        {
            set
            {
                password = value;
            }
        }

        public bool IsUnsecuredVisible { get { return !isSecured; } }
        public bool IsSecuredVisible { get { return isSecured; } }
        public int SignalStrength { get { return signalStrength; } }
        public string GetPassword()
        {
            return password;
        }

        public ICommand CommandConnect { get{ return _commandConnect;} }
        public bool CanExpand { get { return (isSecured || lockstatus); } }
        public string MAC { set { parentMAC = value;} }
    }
}
