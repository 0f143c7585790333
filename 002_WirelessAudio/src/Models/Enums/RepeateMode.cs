namespace WirelessAudio.Models.Enums
{
    public enum RepeateMode
    {
        off,  // 정지
        one,  // 1곡재생
        all,  // 전곡 재생
        random  // 임의 재생
    }
}
