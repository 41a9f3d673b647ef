/*
 * Builds one BlazorWebView for the Production page on first need and moves it into whichever view
 * attaches last. When the web view cannot be built, or its browser process stops later, the shared
 * instance is dropped. A fallback with a Retry button that calls AttachWebView then takes its
 * place, so the retry builds a fresh web view.
 */
namespace ZensaRix.Blazor;

using Microsoft.AspNetCore.Components.WebView.Wpf;
using NorraRel.Farm.Pages;

/// <summary>
/// Hosts the Blazor packing Production page for the Production menu screen.
/// </summary>
public class ProductionPageView : System.Windows.Controls.UserControl
{
    private const string LogTag = "production";
    /// <summary>
    /// Shared across instances, like the People Groups page; the Parent check below keeps it in
    /// one host at a time.
    /// </summary>
    private static BlazorWebView? sharedWebView;

    public ProductionPageView()
    {
        this.AttachWebView();
    }

    private void AttachWebView()
    {
        try
        {
            // Built only when none exists, on first use or after a failure set it to null.
            sharedWebView ??= FmsBlazorHostSupport.CreateWebView(
                LogTag,
                typeof(Production),
                HandleFatalWebViewError);
            if (sharedWebView.Parent is System.Windows.Controls.ContentControl oldHost &&
                !ReferenceEquals(oldHost, this))
            {
                // A WPF element can have only one parent, so the old host lets go of it before
                // this view takes it.
                oldHost.Content = null;
            }

            this.Content = sharedWebView;
        }
        catch (System.Exception ex)
        {
            sharedWebView = null;
            FmsBlazorHostSupport.LogError(LogTag, ex);
            this.Content = FmsBlazorHostSupport.CreateFallback(
                "Production could not start",
                "The embedded Production screen failed to start. Retry this screen or reopen the farm. Details: " + ex.Message,
                this.AttachWebView,
                "Retry");
        }
    }

    private void HandleFatalWebViewError(System.Exception ex)
    {
        this.Dispatcher.Invoke(() =>
        {
            // The handler belongs to the view that first built the web view, so the fallback goes
            // to whichever view holds the web view now, falling back to this one.
            var host = sharedWebView?.Parent as ProductionPageView ?? this;
            sharedWebView = null;
            host.Content = FmsBlazorHostSupport.CreateFallback(
                "Production browser process stopped",
                "The embedded Production browser process stopped. Retry this screen or restart FMS if it happens again. Details: " + ex.Message,
                host.AttachWebView,
                "Retry");
        });
    }
}
