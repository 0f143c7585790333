namespace WirelessAudio.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SpeakerSourceInfo {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SpeakerSourceInfo() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WirelessAudio.Resources.SpeakerSourceInfo", typeof(SpeakerSourceInfo).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string SpeakerSourceInfo_AUX {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_AUX", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_AUX_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_AUX_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_AUX_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_AUX_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_AUX_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_AUX_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_AUXConnected_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_AUXConnected_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_AUXNotConnected_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_AUXNotConnected_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_AUXNotConnected_Info {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_AUXNotConnected_Info", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_AUXReady_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_AUXReady_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_BD_HTS_TV_Header_Info {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_BD_HTS_TV_Header_Info", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_BDP_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_BDP_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_BDP_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_BDP_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Bluetooth_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Bluetooth_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Bluetooth_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Bluetooth_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Bluetooth_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Bluetooth_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_BluetoothConnected_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_BluetoothConnected_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_BluetoothNotConnected_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_BluetoothNotConnected_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_BluetoothNotConnected_Info {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_BluetoothNotConnected_Info", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_BluetoothReady_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_BluetoothReady_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Coaxial_ConnectionInfo {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Coaxial_ConnectionInfo", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Coaxial_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Coaxial_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Coaxial_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Coaxial_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Coaxial_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Coaxial_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_DIN_ConnectionInfo {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_DIN_ConnectionInfo", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_DIN_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_DIN_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_DIN_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_DIN_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_HDMI_ConnectionInfo {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_HDMI_ConnectionInfo", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_HDMI_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_HDMI_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_HDMI_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_HDMI_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_HDMI_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_HDMI_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_HTS_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_HTS_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Optical_ConnectionInfo {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Optical_ConnectionInfo", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Optical_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Optical_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Optical_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Optical_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_Optical_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_Optical_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_SoundShare_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_SoundShare_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_SoundShare_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_SoundShare_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_SoundShare_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_SoundShare_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_SoundShareConnected_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_SoundShareConnected_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_SoundShareNotConnected_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_SoundShareNotConnected_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_SoundShareNotConnected_Info {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_SoundShareNotConnected_Info", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_SoundShareReady_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_SoundShareReady_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_TV_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_TV_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_TV_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_TV_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_USB_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_USB_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_USB_Large_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_USB_Large_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_USB_Small_Image {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_USB_Small_Image", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_USBConnected_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_USBConnected_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_USBNotConnected_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_USBNotConnected_Header", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_USBNotConnected_Info {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_USBNotConnected_Info", resourceCulture);
            }
        }
        
        internal static string SpeakerSourceInfo_USBReady_Header {
            get {
                return ResourceManager.GetString("SpeakerSourceInfo_USBReady_Header", resourceCulture);
            }
        }
    }
}
