/*
 * None is -1, so default(MilkSortType), which is 0, is Date.
 */
namespace WirelessAudio.Services.Milk.ViewModels
{
	public enum MilkSortType
	{
		None = -1,
		Date,
		Alphabet
	}
}
