// Stand-in for Microsoft.AspNetCore.Components.WebView.Wpf.BlazorWebView: a WPF control that, once
// loaded, starts a WebView2 browser, serves HostPage from the folder it lies in, and renders its
// RootComponents there with the Services given.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Microsoft.AspNetCore.Components.WebView.Wpf;

public class BlazorWebView : Border
{
    private WebView2WebViewManager? webViewManager;
    private bool started;

    public BlazorWebView()
    {
        Loaded += async (_, _) => await StartAsync();
    }

    /// <summary>Path of the host page, relative to the program folder, e.g. wwwroot/index.html.</summary>
    public string? HostPage { get; set; }

    public IServiceProvider? Services { get; set; }

    public RootComponentsCollection RootComponents { get; } = new();

    /// <summary>Called before the browser starts, to set e.g. its user data folder.</summary>
    public EventHandler<BlazorWebViewInitializingEventArgs>? BlazorWebViewInitializing { get; set; }

    /// <summary>Called once the browser has started.</summary>
    public EventHandler<BlazorWebViewInitializedEventArgs>? BlazorWebViewInitialized { get; set; }

    private async Task StartAsync()
    {
        // Moving the control to another host raises Loaded again; the browser starts once.
        if (started)
            return;
        started = true;
        var services = Services ?? throw new InvalidOperationException("BlazorWebView needs Services before it is shown.");
        var hostPage = HostPage ?? throw new InvalidOperationException("BlazorWebView needs a HostPage before it is shown.");

        var initializing = new BlazorWebViewInitializingEventArgs();
        BlazorWebViewInitializing?.Invoke(this, initializing);

        var webView = new WebView2();
        Child = webView;
        var environment = await CoreWebView2Environment.CreateAsync(null, initializing.UserDataFolder);
        await webView.EnsureCoreWebView2Async(environment);

        var hostPagePath = Path.GetFullPath(hostPage, AppContext.BaseDirectory);
        var contentRoot = Path.GetDirectoryName(hostPagePath)!;
        // The served WebViewManager puts the static web assets manifest beside the program (_framework and each
        // part's _content files) in front of this folder.
        webViewManager = new WebView2WebViewManager(
            webView.CoreWebView2,
            services,
            new WpfDispatcher(Dispatcher),
            new PhysicalFileProvider(contentRoot),
            new JSComponentConfigurationStore(),
            Path.GetRelativePath(contentRoot, hostPagePath));
        await webViewManager.AttachAsync();

        BlazorWebViewInitialized?.Invoke(this, new BlazorWebViewInitializedEventArgs(webView));

        foreach (var root in RootComponents)
        {
            await webViewManager.AddRootComponentAsync(root.ComponentType, root.Selector, ParameterView.Empty);
        }
        webViewManager.Navigate("/");
    }
}
