/*
 * Watches every resource request the embedded browser makes for an OAuth redirect URL. When one
 * appears, it takes the code from the URL and raises OnAuthCodeReceivedEvent on the UI thread. All
 * other hooks use the default behaviour, so no request is ever blocked.
 */
using System;
using CefSharp;

using WirelessAudio.Helpers;

namespace WirelessAudio.Services.WebView
{
	class RequestHandler : IRequestHandler
	{
		public delegate void OnAuthCodeReceivedEventHandler(string code);
		/// <summary>
		/// The empty default handler means the event can be raised without a null check.
		/// </summary>
		public event OnAuthCodeReceivedEventHandler OnAuthCodeReceivedEvent = (String) => { };

		public void Dispose()
		{

		}

		public bool GetAuthCredentials(IWebBrowser browser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password)
		{
			return false;
		}

		public bool OnBeforeBrowse(IWebBrowser browser, IRequest request, bool isRedirect)
		{
			return false;
		}

		public bool OnBeforePluginLoad(IWebBrowser browser, string url, string policyUrl, IWebPluginInfo info)
		{
			return false;
		}

		public bool OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse)
		{
			var url = requestResponse.Request.Url;

			if (!string.IsNullOrEmpty(url))
			{
				if (url.Contains("oauth?code="))
				{
					var startIndex = url.IndexOf("oauth?code=");
					var lengthIndex = "oauth?code=".Length;
					var endIndex = url.Length;
					var code = url.Substring(startIndex + lengthIndex, endIndex - startIndex - lengthIndex);
					
					// The handler runs on the UI thread, since this method is called from the
					// browser's own thread.
					Helpers.DispatcherWrapper.DispatcherWrapper.STASyncInvoke((Action)(() =>
					{
						OnAuthCodeReceivedEvent(code);
					}));
				}
			}	
			// Returning false lets the request continue, including the redirect that carried the
			// code.
			return false;
		}

		public void OnPluginCrashed(IWebBrowser browser, string pluginPath)
		{}

		public void OnRenderProcessTerminated(IWebBrowser browser, CefTerminationStatus status)
		{
		}
	}
}
