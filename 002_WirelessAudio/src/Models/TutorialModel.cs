/*
 * Plain data for one tutorial page: its index, text and two image sources.
 */
using WirelessAudio.PrimitivesMVVM;
using System.Runtime.CompilerServices;

namespace WirelessAudio.Models
{
	public class TutorialModel
	{
		public int Index {get;set;}
        public string TopImageSource {get;set;}
        public string Text {get;set;}
        public string RightImageSource { get; set; }
	}
}
