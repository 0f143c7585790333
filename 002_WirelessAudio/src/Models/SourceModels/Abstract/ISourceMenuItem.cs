/*
 * Menu entry with a read-only DisplayName and a Select action.
 */
namespace WirelessAudio.Models.SourceModels.Abstract
{
	public interface ISourceMenuItem
	{
		string DisplayName { get; }

		void Select();
	}
}
