/*
 * Source model with a read-only SourceId, DispalyName and DispalyImage. It also has settable
 * sign-in state, held both as ESignStatus and as bool IsSignIn, plus Enabled, ServiceId and Index.
 */
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.Abstract
{
    public interface ISourceModel : IModelBase
    {
        ESourceId SourceId { get; }
        ESignStatus SignStatus { get; set; }
        bool Enabled { get; set; }
		int ServiceId { get; set; }
	    bool IsSignIn { get; set; }

	    string DispalyImage { get; }
        string DispalyName { get; }
        int Index { get; set; }    
    }
}
