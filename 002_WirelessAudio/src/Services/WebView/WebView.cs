/*
 * Chromium browser control that installs the custom request and popup handlers. It passes any
 * OAuth code from the request handler on through its own event.
 */
using CefSharp.Wpf;

namespace WirelessAudio.Services.WebView
{
	class WebView : ChromiumWebBrowser
	{
		RequestHandler _requestHandler;
		LifeSpanHandler _lifeSpanHandler;

		public delegate void OnAuthCodeReceivedEventHandler(string code);
		public event OnAuthCodeReceivedEventHandler OnAuthCodeReceivedEvent = (String) => { };

		public WebView()
		{
			_requestHandler = new RequestHandler();
			// The subscription is removed in Dispose(true), so the handler does not keep calling
			// back into this control.
			_requestHandler.OnAuthCodeReceivedEvent += OnAuthCodeReceived;

			_lifeSpanHandler = new LifeSpanHandler();

			RequestHandler = _requestHandler;
			LifeSpanHandler = _lifeSpanHandler;
		}

		public new void Dispose()
		{
			base.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// On a finalizer-driven call only the base cleanup runs; the managed handlers are left
			// alone.
			if (!disposing)
			{
				return;
			}

			if (_requestHandler != null)
			{
				_requestHandler.Dispose();
				_requestHandler.OnAuthCodeReceivedEvent -= OnAuthCodeReceived;
				_requestHandler = null;
			}

			if (_lifeSpanHandler != null)
			{
				_lifeSpanHandler.Dispose();
				_lifeSpanHandler = null;
			}
		}

		private void OnAuthCodeReceived(string code)
		{
			OnAuthCodeReceivedEvent(code);
		}
	}
}
