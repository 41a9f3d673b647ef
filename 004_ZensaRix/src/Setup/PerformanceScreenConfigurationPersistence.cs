using System;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Serialisation;
using Yummy.Types;

namespace ZensaRix.Setup;

/// <summary>
/// Saves performance-screen settings by creating a queued, effective-dated settings
/// event and then reading the resolved server settings back.
/// </summary>
/// <remarks>
/// A queued event is asynchronous: its successful response only means that it was
/// accepted by the event queue.  The FMS therefore reads the value back and confirms
/// that the saved configuration is visible before reporting success.
/// </remarks>
public sealed class PerformanceScreenConfigurationPersistence
{
    private readonly Func<SettingsSavedEvent, Task<ResultMessage>> enqueue;
    private readonly Func<DateTime, Task<ResultMessage<PerformanceScreenConfiguration>>> read;
    private readonly Func<TimeSpan, Task> delay;
    private readonly int verificationAttempts;

    /// <summary>
    /// Creates a persistence service with injectable server operations and delay.
    /// </summary>
    public PerformanceScreenConfigurationPersistence(
        Func<SettingsSavedEvent, Task<ResultMessage>> enqueue,
        Func<DateTime, Task<ResultMessage<PerformanceScreenConfiguration>>> read,
        Func<TimeSpan, Task> delay = null,
        int verificationAttempts = 20)
    {
        this.enqueue = enqueue ?? throw new ArgumentNullException(nameof(enqueue));
        this.read = read ?? throw new ArgumentNullException(nameof(read));
        // The delay is injectable so the polling can run without real waiting; it defaults to
        // Task.Delay.
        this.delay = delay ?? Task.Delay;
        // At least one read is always made, even when zero or a negative count is passed.
        this.verificationAttempts = Math.Max(1, verificationAttempts);
    }

    /// <summary>
    /// Queues the selected screen definitions and waits until they can be read back.
    /// </summary>
    public async Task<ResultMessage> SaveAndVerifyAsync(PerformanceScreenConfiguration configuration)
    {
        if (configuration is null)
        {
            return ResultMessage.Fail("The performance screen configuration is empty.");
        }

        // Normalising before serialising ensures the stored form and the value compared on
        // read-back are the same object.
        configuration = ZensaRix.Performance.PerformanceScreenConfigurationModel.Normalize(configuration);

        string serialised;
        try
        {
            serialised = new ProtobufSerializer().SerializeToString(configuration);
        }
        catch (Exception exception)
        {
            return ResultMessage.Fail(
                "The performance screen configuration could not be serialised: " + exception.Message);
        }

        // The read-back asks for today's date, the same date the event takes effect, so an older
        // setting can't be mistaken for the new one.
        var effectiveDate = DateTime.Today;
        var evt = new SettingsSavedEvent(
            Guid.NewGuid(),
            [("PerformanceScreens", serialised)],
            effectiveDate,
            5);

        ResultMessage queued;
        try
        {
            queued = await enqueue(evt);
        }
        catch (Exception exception)
        {
            return ResultMessage.Fail(
                "Could not queue performance screen settings: " + exception.Message);
        }

        if (!queued.Success)
        {
            return ResultMessage.Fail("Could not queue performance screen settings: " + queued.Message);
        }

        var lastReadError = default(string);

        // With the default 20 attempts and a 500 ms wait between them, verification gives up after
        // about 9.5 seconds of delays plus the read time.
        for (var attempt = 0; attempt < verificationAttempts; attempt++)
        {
            if (attempt > 0)
            {
                await delay(TimeSpan.FromMilliseconds(500));
            }

            ResultMessage<PerformanceScreenConfiguration> result;
            try
            {
                result = await read(effectiveDate);
            }
            catch (Exception exception)
            {
                lastReadError = exception.Message;
                continue;
            }

            // A successful read that returns a different value is retried, since the queued event
            // may not have been applied yet.
            if (result.SuccessWithValue && AreEquivalent(result.Result, configuration))
            {
                return ResultMessage.Succeed("Performance screen settings saved.");
            }

            // Only failed reads replace the stored error, so a last read that ran but returned a
            // different value keeps the earlier error or the default text.
            if (!result.Success)
            {
                lastReadError = result.Message;
            }
        }

        var readBackMessage = string.IsNullOrWhiteSpace(lastReadError)
            ? "The server did not return the new value."
            : lastReadError;

        return ResultMessage.Fail(
            "Performance screen settings were queued but could not be verified. " + readBackMessage);
    }

    internal static bool AreEquivalent(
        PerformanceScreenConfiguration left,
        PerformanceScreenConfiguration right)
        => ZensaRix.Performance.PerformanceScreenConfigurationModel.Equivalent(left, right);
}
