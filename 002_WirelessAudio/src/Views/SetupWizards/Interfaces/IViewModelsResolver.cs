/*
 * Gives the view model instance for a slide type, optionally built with the given arguments.
 */
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Views.SetupWizards;

namespace WirelessAudio.Views.SetupWizards.Interfaces
{
    public interface IViewModelsResolver
    {
        ViewModelBase GetViewModelInstance(SlideTypes type, object args = null);
    }
}
