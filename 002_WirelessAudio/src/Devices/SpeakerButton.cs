namespace WirelessAudio.Devices
{
    /// <summary>
    /// Look of a surround channel's speaker button: no speaker on the channel, a speaker playing the test tone, or a speaker on it.
    /// </summary>
    public class SpeakerButton
    {
        public enum ButtonState
        {
            Empty,
            TestSound,
            Assigned
        }
    }
}
