// Stand-in for CefSharp.Wpf.ChromiumWebBrowser: hosts the WPF WebBrowser and passes each navigation to the request handler.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IWebBrowser, IDisposable
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).Load(e.NewValue as string)));

        private WebBrowser _browser = new WebBrowser();

        public ChromiumWebBrowser()
        {
            Content = _browser;
            _browser.Navigating += OnNavigating;
        }

        public IRequestHandler RequestHandler { get; set; }

        /// <summary>
        /// This stub never calls OnBeforePopup; CefSharp does before a page opens a popup.
        /// </summary>
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public void Load(string url)
        {
            if (_browser != null && !string.IsNullOrEmpty(url))
            {
                // Source, unlike Navigate, also takes an address before the control is shown.
                _browser.Source = new Uri(url, UriKind.Absolute);
            }
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            if (RequestHandler == null || e.Uri == null) return;
            var request = new Request(e.Uri.AbsoluteUri);
            // Only top-level navigations reach the handler here, with isRedirect always false;
            // CefSharp also calls OnBeforeResourceLoad for each sub-resource a page requests.
            e.Cancel = RequestHandler.OnBeforeBrowse(this, request, false)
                       || RequestHandler.OnBeforeResourceLoad(this, new RequestResponse(request));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || _browser == null) return;
            if (LifeSpanHandler != null) LifeSpanHandler.OnBeforeClose(this);
            _browser.Navigating -= OnNavigating;
            _browser.Dispose();
            _browser = null;
            Content = null;
        }

        private class Request : IRequest
        {
            public Request(string url) { Url = url; }
            public string Url { get; private set; }
        }

        private class RequestResponse : IRequestResponse
        {
            public RequestResponse(IRequest request) { Request = request; }
            public IRequest Request { get; private set; }
        }
    }
}
