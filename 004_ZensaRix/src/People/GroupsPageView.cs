/*
 * Hosts the embedded Blazor People Groups page in a WPF control, sharing one static BlazorWebView
 * across all instances. If creating it fails, or its browser process stops, the shared field is
 * cleared and the content becomes a fallback whose Retry button calls AttachWebView to build a new
 * one.
 */
namespace ZensaRix.People;

using ZensaRix.Blazor;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using NorraRel.Farm.Pages;
using Yummy.Types;

public class GroupsPageView : System.Windows.Controls.UserControl
{
    private const string LogTag = "people-groups";
    private static BlazorWebView? sharedWebView;

    public GroupsPageView()
    {
        this.AttachWebView();
    }

    private void AttachWebView()
    {
        try
        {
            sharedWebView ??= FmsBlazorHostSupport.CreateWebView(
                LogTag,
                typeof(PeopleGroups),
                HandleFatalWebViewError);
            // The shared view is detached from its earlier host first, because a WPF element can't
            // be the logical child of two content controls.
            if (sharedWebView.Parent is System.Windows.Controls.ContentControl oldHost &&
                !ReferenceEquals(oldHost, this))
            {
                oldHost.Content = null;
            }

            this.Content = sharedWebView;
        }
        catch (System.Exception ex)
        {
            // A cleared field makes Retry build a new web view rather than reuse the broken one.
            sharedWebView = null;
            FmsBlazorHostSupport.LogError(LogTag, ex);
            this.Content = FmsBlazorHostSupport.CreateFallback(
                "People Groups could not start",
                "The embedded People Groups screen failed to start. Retry this screen or reopen the farm. Details: " + ex.Message,
                this.AttachWebView,
                "Retry");
        }
    }

    private void HandleFatalWebViewError(System.Exception ex)
    {
        this.Dispatcher.Invoke(() =>
        {
            // The fallback is shown in the Groups view that holds the browser now, or in this
            // instance if none does.
            var host = sharedWebView?.Parent as GroupsPageView ?? this;
            sharedWebView = null;
            host.Content = FmsBlazorHostSupport.CreateFallback(
                "People Groups browser process stopped",
                "The embedded People Groups browser process stopped. Retry this screen or restart FMS if it happens again. Details: " + ex.Message,
                host.AttachWebView,
                "Retry");
        });
    }
}
