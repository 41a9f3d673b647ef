// Stand-in for Microsoft.AspNetCore.Components.WebView.BlazorWebViewInitializingEventArgs and
// BlazorWebViewInitializedEventArgs (WPF flavour): the WebView2 settings a handler may set before
// the browser starts, and the WebView2 control once it has.
using Microsoft.Web.WebView2.Wpf;

namespace Microsoft.AspNetCore.Components.WebView;

public class BlazorWebViewInitializingEventArgs : EventArgs
{
    /// <summary>The WebView2 profile folder; null keeps WebView2's default beside the program.</summary>
    public string? UserDataFolder { get; set; }
}

public class BlazorWebViewInitializedEventArgs : EventArgs
{
    public BlazorWebViewInitializedEventArgs(WebView2 webView)
    {
        WebView = webView;
    }

    public WebView2 WebView { get; }
}
