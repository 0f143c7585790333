namespace WirelessAudio.Devices
{
    /// <summary>
    /// Look of a surround channel's speaker button: no speaker on the channel, or a speaker that can play the test tone.
    /// </summary>
    public class SpeakerButton
    {
        public enum ButtonState
        {
            Empty,
            TestSound
        }
    }
}
