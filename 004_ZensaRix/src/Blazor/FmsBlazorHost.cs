/*
 * Hosts an embedded Blazor dashboard inside a WPF control, with one BlazorWebView shared by every
 * FmsBlazorHostView instance. The support class builds the web view from the running BerryFMSApp's
 * service provider, gives WebView2 a user data folder per version and host, and passes browser
 * process failures to a handler the caller supplies. Each new host view takes the shared web view
 * from its previous parent before showing it. If creation throws or the browser process fails, the
 * shared view is dropped and a panel is shown whose retry button runs the attach again.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Talredex.Central;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using NorraRel.Farm;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Pages;
using Yummy.App;
using Yummy.Client;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Packing.PunnetIssue;
using Yummy.Performance;
using Yummy.Sync;
using Yummy.Types;
using Yummy.Agronomy;
using ZensaRix.App;

namespace ZensaRix.Blazor;

internal static class FmsBlazorHostSupport
{
    public static BlazorWebView CreateWebView(
        string hostName,
        Type componentType,
        Action<Exception> handleFatalError)
    {
        // The web view resolves its components from this same provider, so a missing or
        // non-BerryFMSApp application stops creation here.
        if (Application.Current is not BerryFMSApp { Services: not null } app)
        {
            throw new InvalidOperationException("Application services are not available for BlazorWebView.");
        }

        var logger = app.Services.GetService<Yummy.Logging.ILoggerFacade>();
        var appComposer = app.Services.GetService<AppComposer>();
        // The folder is computed and created before the web view exists, so a failure to create
        // the directory throws out of CreateWebView.
        var userDataFolder = GetUserDataFolder(appComposer, hostName);
        logger?.LogInfo("FMS Blazor host {0}: creating WebView for {1}", hostName, componentType.Name);

        var blazorWebView = new BlazorWebView
        {
            HostPage = "wwwroot/index.html",
            Services = app.Services,
            BlazorWebViewInitializing = (_, args) =>
            {
                // This runs before WebView2 starts, which is the only point where its user data
                // folder can be set.
                args.UserDataFolder = userDataFolder;
                logger?.LogInfo(
                    "FMS Blazor host {0}: WebView2 user data folder {1}",
                    hostName,
                    userDataFolder);
            },
            BlazorWebViewInitialized = (_, args) =>
            {
                logger?.LogInfo("FMS Blazor host {0}: WebView2 initialized", hostName);

                // Attaching the handler is best effort: if it throws, the view still works, but
                // process failures will not reach handleFatalError.
                try
                {
                    args.WebView.CoreWebView2.ProcessFailed += (_, eventArgs) =>
                    {
                        var error = new InvalidOperationException(
                            $"WebView2 process failed for {hostName}: {eventArgs.ProcessFailedKind}");
                        logger?.LogError(error);
                        handleFatalError(error);
                    };
                }
                catch (Exception ex)
                {
                    logger?.LogWarning(
                        "FMS Blazor host {0}: could not attach WebView2 process failure diagnostics: {1}",
                        hostName,
                        ex);
                }
            }
        };

        // The component type is mounted at the "#app" element of the host page.
        blazorWebView.RootComponents.Add(new RootComponent
        {
            Selector = "#app",
            ComponentType = componentType
        });

        return blazorWebView;
    }

    public static FrameworkElement CreateFallback(
        string title,
        string detail,
        Action retry,
        string retryLabel = "Retry")
    {
        var panel = new StackPanel
        {
            Margin = new Thickness(28),
            MaxWidth = 620,
            VerticalAlignment = VerticalAlignment.Top
        };

        panel.Children.Add(new TextBlock
        {
            Text = title,
            FontSize = 20,
            FontWeight = FontWeights.SemiBold,
            Margin = new Thickness(0, 0, 0, 8),
            TextWrapping = TextWrapping.Wrap
        });

        panel.Children.Add(new TextBlock
        {
            Text = detail,
            FontSize = 13,
            Margin = new Thickness(0, 0, 0, 14),
            TextWrapping = TextWrapping.Wrap
        });

        var retryButton = new Button
        {
            Content = retryLabel,
            HorizontalAlignment = HorizontalAlignment.Left,
            Padding = new Thickness(14, 6, 14, 6)
        };
        // retry runs on every click; the button is never disabled.
        retryButton.Click += (_, _) => retry();
        panel.Children.Add(retryButton);

        return panel;
    }

    public static void LogError(string hostName, Exception ex)
    {
        var logger = (Application.Current as BerryFMSApp)?.Services?.GetService<Yummy.Logging.ILoggerFacade>();
        logger?.LogError("FMS Blazor host {0}: {1}", hostName, ex);
    }

    /// <summary>
    /// Example: host "home-dashboard" with version 1.2.3 gives base\webview2\1.2.3\home-dashboard,
    /// so builds of different versions get separate browser profiles.
    /// </summary>
    private static string GetUserDataFolder(AppComposer? appComposer, string hostName)
    {
        // Without an AppComposer the folder falls back to LocalApplicationData\Talredex\FMS and the
        // version segment to "unknown".
        var baseFolder = appComposer?.LocalAppFolder
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talredex", "FMS");
        var version = appComposer?.Version?.ToString() ?? "unknown";
        var safeHostName = MakePathSafe(hostName);
        var safeVersion = MakePathSafe(version);

        var folder = Path.Combine(baseFolder, "webview2", safeVersion, safeHostName);
        Directory.CreateDirectory(folder);
        return folder;
    }

    private static string MakePathSafe(string value)
    {
        // Each invalid file name character becomes '-', so "a/b" turns into "a-b". A blank result
        // becomes "default".
        foreach (var invalidChar in Path.GetInvalidFileNameChars())
        {
            value = value.Replace(invalidChar, '-');
        }

        return string.IsNullOrWhiteSpace(value) ? "default" : value;
    }
}

public class FmsBlazorHostView : UserControl
{
    /// <summary>
    /// These fields are static, so there is one web view per process. currentHostView is the view
    /// that attached most recently. The error callback captured at creation therefore reaches
    /// whichever view shows the web view now, not the one that created it.
    /// </summary>
    private static BlazorWebView? sharedWebView;
    private static FmsBlazorHostView? currentHostView;

    public FmsBlazorHostView()
    {
        AttachWebView();
    }

    private void AttachWebView()
    {
        try
        {
            // A new web view is created only when none exists. The failure paths reset the field
            // to null so that the next attach builds a fresh one.
            sharedWebView ??= FmsBlazorHostSupport.CreateWebView(
                "home-dashboard",
                typeof(FmsDashboard),
                ex => currentHostView?.HandleFatalWebViewError(ex));

            // A WPF element can have only one parent, so the previous host gives up the web view
            // before it is set as this control's Content.
            if (sharedWebView.Parent is ContentControl currentHost && !ReferenceEquals(currentHost, this))
            {
                currentHost.Content = null;
            }

            currentHostView = this;
            Content = sharedWebView;
        }
        catch (Exception ex)
        {
            // Clearing the field lets the retry button rebuild the web view instead of reusing a
            // broken instance.
            sharedWebView = null;
            FmsBlazorHostSupport.LogError("home-dashboard", ex);
            Content = FmsBlazorHostSupport.CreateFallback(
                "Dashboard could not start",
                "The embedded dashboard failed to start. FMS is still running; retry the dashboard or reopen the farm. Details: " + ex.Message,
                AttachWebView);
        }
    }

    private void HandleFatalWebViewError(Exception ex)
    {
        // The fallback swap is marshalled onto this control's dispatcher thread, where WPF allows
        // Content to be changed.
        Dispatcher.Invoke(() =>
        {
            sharedWebView = null;
            Content = FmsBlazorHostSupport.CreateFallback(
                "Dashboard browser process stopped",
                "The embedded dashboard browser process stopped. Retry the dashboard or restart FMS if it happens again. Details: " + ex.Message,
                AttachWebView);
        });
    }
}
