/*
 * Seven popup kinds valued 0 to 6. The default is Message.
 */
namespace WirelessAudio.Models.Enums
{
    public enum EPopUpType
    {
        Message,
        SaveDialog,
        OkDialog,
        QuestionDialog,
        ToastMessage,
        OkCancelDialog,
        UnGroupNotice
    }
}
