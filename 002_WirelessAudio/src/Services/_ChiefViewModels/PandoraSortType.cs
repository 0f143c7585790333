/*
 * None is -1, so default(PandoraSortType), which is 0, is Date.
 */
namespace WirelessAudio.Services._ChiefViewModels
{
	public enum PandoraSortType 
	{
		None = -1,
		Date,
		Alphabet
	}
}
