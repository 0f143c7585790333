/*
 * Keeps popup URLs inside the existing browser and ignores browser close and dispose events.
 */
using CefSharp;

namespace WirelessAudio.Services.WebView
{
	class LifeSpanHandler : ILifeSpanHandler
	{
		public LifeSpanHandler()
		{
		}

		public void Dispose()
		{
			
		}

		public void OnBeforeClose(IWebBrowser browser)
		{
			
		}

		public bool OnBeforePopup(IWebBrowser browser, string url, ref int x, ref int y, ref int width, ref int height)
		{
			// The URL opens in this same browser, and returning true stops CefSharp from opening a
			// separate popup window.
			browser.Load(url);
			return true;
		}
	}
}
