/*
 * Plain holder for a device's Uuid and Name, fulfilling IAllShareDevice through auto-properties.
 */
using WirelessAudio.PrimitivesMVVM;
using System.Runtime.CompilerServices;

namespace WirelessAudio.Models
{
    public class AllShareDevice : ModelBase, IAllShareDevice
	{
		#region IAllShareDevice members

		public string Uuid { get; set; }

		public string Name { get; set; }

		#endregion
	}
}
