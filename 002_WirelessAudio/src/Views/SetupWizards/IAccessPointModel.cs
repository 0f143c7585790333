using System;
using System.Security.Cryptography.X509Certificates;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards
{
    /// <summary>Describes an access point that is reachable by the HUA.</summary>
    public interface IAccessPointModel
    {
        /// <summary>Name of the access point.</summary>
        string ApName { get; }

        /// <summary>Gets the access point-specific password.</summary>
        /// <returns></returns>
        string GetPassword();
        /// <summary>Index reference to the access point (indexed collection).</summary>
        string Index { get; }
        /// <summary>Status if the access point is locked.</summary>
        bool IsLocked { get; }
    }
}
