/*
 * Explicit values 0 to 14 keep each member's number fixed if members are reordered. Members are
 * lowercase, so ToString() yields names such as "hdmi1".
 */
namespace WirelessAudio.Models.Enums
{
    public enum ConnectionType
    {
        wifi = 0,
        tv = 1,
        bdhts = 2,
        bdp = 3,
        soundshare = 4,
        bt = 5,
        usb = 6,
        aux = 7,
        din = 8,
        hdmi = 9,
        hdmi1 = 10,
        hdmi2 = 11,
        optical = 12,
        coaxial = 13,
        auxLinkMate = 14,
    }
}
