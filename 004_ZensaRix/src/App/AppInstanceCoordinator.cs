/*
 * Decides at startup whether this process is the first instance in the current Windows session. It
 * does so by creating or opening a named mutex and asking for initial ownership, and it keeps that
 * ownership until Dispose releases it. If detection throws, the process is treated as the first
 * instance and DetectionFailed records this.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace ZensaRix.App;

public sealed class AppInstanceCoordinator : IDisposable
{
    /// <summary>
    /// The Local\ prefix scopes the mutex to the current logon session, so instances in other
    /// sessions do not see each other.
    /// </summary>
    private const string StartupMutexName = @"Local\TalredexFMS.Startup";

    private readonly ILogger<AppInstanceCoordinator> logger;
    private readonly Mutex? startupMutex;
    private readonly bool ownsFirstInstanceSlot;
    private bool disposed;

    public AppInstanceCoordinator(ILogger<AppInstanceCoordinator> logger)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

        try
        {
            // The out flag is true only when this call created the mutex, which also gives this
            // thread ownership; a mutex that already exists is opened without ownership.
            startupMutex = new Mutex(true, StartupMutexName, out ownsFirstInstanceSlot);
            IsFirstInstance = ownsFirstInstanceSlot;
            logger.LogInformation("FMS startup: instance detection complete; firstInstance={FirstInstance}",
                IsFirstInstance);
        }
        catch (Exception ex)
        {
            DetectionFailed = true;
            // When detection fails, this process is treated as first, which is the permissive
            // default.
            IsFirstInstance = true;
            logger.LogWarning(ex,
                "FMS startup: instance detection failed; treating this process as the first instance");
        }
    }

    public bool DetectionFailed { get; }
    public bool IsFirstInstance { get; }
    public bool IsAdditionalInstance => !IsFirstInstance;

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }

        disposed = true;

        try
        {
            // Only the creating instance owns the mutex, so any other instance skips the release.
            if (ownsFirstInstanceSlot)
            {
                startupMutex?.ReleaseMutex();
            }
        }
        catch (ApplicationException ex)
        {
            // ReleaseMutex throws ApplicationException when the calling thread does not own the
            // mutex, for example when Dispose runs on a thread other than the constructor's.
            logger.LogWarning(ex, "FMS startup: first-instance mutex release failed");
        }

        startupMutex?.Dispose();
    }
}
