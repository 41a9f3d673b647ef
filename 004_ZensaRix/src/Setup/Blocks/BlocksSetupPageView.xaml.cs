/*
 * Shows the Blocks Setup Blazor page in WPF through one static BlazorWebView that every instance
 * of this control reuses. Each new instance takes the browser from the control that held it and
 * becomes the host that receives its fatal errors. If attaching throws, or the browser later
 * reports a fatal error, the static field is cleared and a fallback with a retry button is shown.
 * Retry calls AttachWebView again, which builds a fresh browser.
 */
using System;
using System.Windows.Controls;
using NorraRel.Farm.Pages;
using ZensaRix.Blazor;

namespace ZensaRix.Setup.Blocks
{
    public sealed class BlocksSetupPageView : UserControl
    {
        private const string LocalHostKey = "setup-workspace";

        // Shared across all navigations to this page.
        private static Microsoft.AspNetCore.Components.WebView.Wpf.BlazorWebView sharedSetupWebView;

        // The view that currently hosts the shared browser and shows its error fallback.
        private static BlocksSetupPageView currentSetupHost;

        public BlocksSetupPageView()
        {
            AttachWebView();
        }

        private void AttachWebView()
        {
            try
            {
                if (sharedSetupWebView == null)
                {
                    // The error callback reads currentSetupHost when the error fires, not when the
                    // browser is built, so errors reach whichever view holds the browser at that
                    // moment.
                    sharedSetupWebView = FmsBlazorHostSupport.CreateWebView(
                        LocalHostKey,
                        typeof(BlocksSetup),
                        ex => currentSetupHost?.HandleFatalWebViewError(ex));
                }

                // A WPF element can have only one logical parent, so the previous ContentControl
                // must release the browser before this view can take it as Content.
                if (sharedSetupWebView.Parent is ContentControl oldContentControl && oldContentControl != this)
                {
                    oldContentControl.Content = null;
                }

                Content = sharedSetupWebView;
                currentSetupHost = this;
            }
            catch (Exception ex)
            {
                sharedSetupWebView = null;

                FmsBlazorHostSupport.LogError(LocalHostKey, ex);

                Content = FmsBlazorHostSupport.CreateFallback(
                    "Blocks Setup could not start",
                    "The embedded Blocks Setup page failed to start. FMS is still running; retry this page or reopen the farm. Details: " + ex.Message,
                    AttachWebView,
                    "Retry Blocks Setup");
            }
        }

        private void HandleFatalWebViewError(Exception ex)
        {
            // Dispatcher.Invoke runs the swap on this control's UI thread, whichever thread raises
            // the error.
            Dispatcher.Invoke(() =>
            {
                sharedSetupWebView = null;

                Content = FmsBlazorHostSupport.CreateFallback(
                    "Blocks Setup browser process stopped",
                    "The embedded Blocks Setup browser process stopped. Retry this page or restart FMS if it happens again. Details: " + ex.Message,
                    AttachWebView,
                    "Retry Blocks Setup");
            });
        }
    }
}
