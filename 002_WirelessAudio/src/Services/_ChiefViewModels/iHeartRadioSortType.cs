namespace WirelessAudio.Services._ChiefViewModels
{
    // ReSharper disable once InconsistentNaming
    public enum iHeartRadioSortType
    {
        None = -1,
        Date,
        Alphabet
    }
}
