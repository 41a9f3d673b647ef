/*
 * Hosts the embedded Blazor Employment page in a WPF control. A static field holds one
 * BlazorWebView that all instances share, so the browser is built once and then moved to the
 * newest view. If creating it fails, or its browser process dies later, the shared field is
 * cleared and the content is replaced by a fallback. That fallback's Retry button calls
 * AttachWebView again, which builds a new web view.
 */
namespace ZensaRix.People;

using ZensaRix.Blazor;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using NorraRel.Farm.Pages;
using Yummy.Types;

public sealed class EmploymentPageView : System.Windows.Controls.UserControl
{
    private const string LogTag = "people-employment";
    private static BlazorWebView? sharedWebView;

    public EmploymentPageView()
    {
        this.AttachWebView();
    }

    private void AttachWebView()
    {
        try
        {
            sharedWebView ??= FmsBlazorHostSupport.CreateWebView(
                LogTag,
                typeof(Employment),
                HandleFatalWebViewError);
            // A WPF element can have only one logical parent, so the shared view is detached from
            // its previous host before it is assigned here; otherwise the assignment throws.
            if (sharedWebView.Parent is System.Windows.Controls.ContentControl oldHost &&
                !ReferenceEquals(oldHost, this))
            {
                oldHost.Content = null;
            }

            this.Content = sharedWebView;
        }
        catch (System.Exception ex)
        {
            // Clearing the field makes Retry build a new web view instead of reusing the one that
            // failed.
            sharedWebView = null;
            FmsBlazorHostSupport.LogError(LogTag, ex);
            this.Content = FmsBlazorHostSupport.CreateFallback(
                "People Employment could not start",
                "The embedded Employment screen failed to start. Retry this screen or reopen the farm. Details: " + ex.Message,
                this.AttachWebView,
                "Retry");
        }
    }

    private void HandleFatalWebViewError(System.Exception ex)
    {
        // The W2 control reports renderer termination through this callback. The
        // helper intentionally keeps the failure contained here so the shell can
        // offer Retry without trying to reuse a dead browser process.
        this.Dispatcher.Invoke(() =>
        {
            // The fallback goes to whichever Employment view holds the browser now, or to this
            // instance if the browser has no such parent.
            var host = sharedWebView?.Parent as EmploymentPageView ?? this;
            sharedWebView = null;
            host.Content = FmsBlazorHostSupport.CreateFallback(
                "People Employment browser process stopped",
                "The embedded Employment browser process stopped. Retry this screen or restart FMS if it happens again. Details: " + ex.Message,
                host.AttachWebView,
                "Retry");
        });
    }
}
