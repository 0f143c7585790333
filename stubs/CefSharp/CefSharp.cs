// Stand-in for the CefSharp browser library (no package here): the handler interfaces the sign-in web view implements.
namespace CefSharp
{
    /// <summary>
    /// IWebBrowser here has only Load; the CefSharp interface also carries navigation, script and
    /// event members.
    /// </summary>
    public interface IWebBrowser
    {
        void Load(string url);
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IRequestResponse
    {
        IRequest Request { get; }
    }

    public interface IWebPluginInfo
    {
    }

    public enum CefTerminationStatus
    {
        AbnormalTermination,
        ProcessWasKilled,
        ProcessCrashed
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browser, string url, ref int x, ref int y, ref int width, ref int height);
        void OnBeforeClose(IWebBrowser browser);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser browser, IRequest request, bool isRedirect);
        bool OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse);
        bool GetAuthCredentials(IWebBrowser browser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password);
        bool OnBeforePluginLoad(IWebBrowser browser, string url, string policyUrl, IWebPluginInfo info);
        void OnPluginCrashed(IWebBrowser browser, string pluginPath);
        void OnRenderProcessTerminated(IWebBrowser browser, CefTerminationStatus status);
    }
}
