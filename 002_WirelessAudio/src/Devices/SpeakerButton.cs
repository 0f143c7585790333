/*
 * Button of a surround channel in the surround setup; its state says whether a speaker sits on
 * the channel and whether that speaker plays the test sound.
 */
using System.Windows.Controls;

namespace WirelessAudio.Devices
{
    public class SpeakerButton : Button
    {
        public enum ButtonState
        {
            Empty,
            TestSound
        }
    }
}
