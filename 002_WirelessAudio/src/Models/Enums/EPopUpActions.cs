/*
 * Byte-backed flags whose values combine. For example, Ok|Cancel is 3, and all five set together
 * make 31.
 */
using System;

namespace WirelessAudio.Models.Enums
{
    [Flags]
    public enum EPopUpActions : byte
    {
        None    = 0,
        Ok      = 1,
        Cancel  = 2,
        Save    = 4,
        Yes     = 8,
        No      = 16
    }
}
