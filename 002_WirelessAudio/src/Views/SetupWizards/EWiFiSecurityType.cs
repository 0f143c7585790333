namespace WirelessAudio.Views.SetupWizards
{
    /// <summary>
    /// Identica a la enumeracion que se encuentra dentro del dimafoe. Estos valores son enviados al speaker para que configure el access point.
    /// </summary>
    public enum EWiFiSecurityType
    {
        None = 0,
        WEP = 1,
        WPA_WPA2_FT_PSK = 2,
        _8021xEAP = 3,
    }
}
