namespace WirelessAudio.Controllers.Communicators
{
    /// <summary>
    /// Order in which queued requests are sent: a higher priority goes first.
    /// </summary>
    public enum ActionPriority
    {
        Low,
        Normal,
        High
    }
}
