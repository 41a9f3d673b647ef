// Stand-in for the WPF Blazor WebView's manager: joins the served WebViewManager (which renders
// the components and serves the host page and the Blazor script) to a WebView2 browser: requests
// to the app origin are answered from the manager, and messages pass both ways.
using System.Text;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.AspNetCore.Components.WebView.Wpf;

internal sealed class WebView2WebViewManager : WebViewManager
{
    // The origin the browser loads the app from; WebView2 never sends it to a network, every
    // request to it is answered below.
    internal const string AppOrigin = "https://0.0.0.1/";

    private readonly CoreWebView2 coreWebView;

    public WebView2WebViewManager(CoreWebView2 coreWebView, IServiceProvider services, Dispatcher dispatcher,
        IFileProvider fileProvider, JSComponentConfigurationStore jsComponents, string hostPageRelativePath)
        : base(services, dispatcher, new Uri(AppOrigin), fileProvider, jsComponents, hostPageRelativePath)
    {
        this.coreWebView = coreWebView;
    }

    public async Task AttachAsync()
    {
        // blazor.webview.js talks through window.external; WebView2 offers chrome.webview.
        await coreWebView.AddScriptToExecuteOnDocumentCreatedAsync(
            "window.external = { sendMessage: m => window.chrome.webview.postMessage(m), " +
            "receiveMessage: c => window.chrome.webview.addEventListener('message', e => c(e.data)) };");
        coreWebView.WebMessageReceived += (_, e) => MessageReceived(new Uri(e.Source), e.TryGetWebMessageAsString());
        coreWebView.AddWebResourceRequestedFilter(AppOrigin + "*", CoreWebView2WebResourceContext.All);
        coreWebView.WebResourceRequested += OnWebResourceRequested;
    }

    private void OnWebResourceRequested(object? sender, CoreWebView2WebResourceRequestedEventArgs e)
    {
        // Page navigations fall back to the host page, so deep links reach the Blazor router.
        var allowFallbackOnHostPage = e.ResourceContext == CoreWebView2WebResourceContext.Document;
        if (TryGetResponseContent(e.Request.Uri, allowFallbackOnHostPage, out var statusCode, out var statusMessage, out var content, out var headers))
        {
            var headerText = new StringBuilder();
            foreach (var header in headers)
                headerText.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            e.Response = coreWebView.Environment.CreateWebResourceResponse(content, statusCode, statusMessage, headerText.ToString());
        }
    }

    protected override void NavigateCore(Uri absoluteUri) => coreWebView.Navigate(absoluteUri.AbsoluteUri);

    protected override void SendMessage(string message) => coreWebView.PostWebMessageAsString(message);
}
