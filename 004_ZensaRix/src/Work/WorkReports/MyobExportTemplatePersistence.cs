/*
 * Saves a MYOB export template by queuing a settings event and then reading the template back
 * until it matches, so the caller gets success only once the stored value is seen. Queuing,
 * reading, the clock and the wait between reads are all passed in as delegates. The clock defaults
 * to the system date and the wait to Task.Delay. The same as-of date both stamps the event and
 * drives every read-back, so verification looks at the value just written.
 */
using System;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Types;

namespace ZensaRix.Work.WorkReports
{
    public sealed class MyobExportTemplatePersistence
    {
        private readonly Func<SettingsSavedEvent, Task<ResultMessage>> enqueue;
        private readonly Func<DateTime, Task<ResultMessage<MyobExportTemplate>>> read;
        private readonly Func<DateTime> today;
        private readonly Func<TimeSpan, Task> delay;
        /// <summary>
        /// The number of reads tried after queuing. It is clamped to at least 1, so 0 or -5 still
        /// gives one read.
        /// </summary>
        private readonly int verificationAttempts;

        public MyobExportTemplatePersistence(
            Func<SettingsSavedEvent, Task<ResultMessage>> enqueue,
            Func<DateTime, Task<ResultMessage<MyobExportTemplate>>> read,
            Func<DateTime> today = null,
            Func<TimeSpan, Task> delay = null,
            int verificationAttempts = 20)
        {
            this.enqueue = enqueue
                ?? throw new ArgumentNullException(nameof(enqueue));
            this.read = read
                ?? throw new ArgumentNullException(nameof(read));
            this.today = today ?? (() => DateTime.Today);
            this.delay = delay ?? Task.Delay;
            this.verificationAttempts = Math.Max(
                1, verificationAttempts);
        }

        public DateTime CurrentMappingAsOfDate
        {
            // The time of day is dropped: a clock returning 2:30 pm gives midnight of that day.
            get { return today().Date; }
        }

        public async Task<ResultMessage> SaveAndVerifyAsync(
            MyobExportTemplate template, string serializedTemplate)
        {
            if (template == null)
            {
                return ResultMessage.Fail(
                    "The MYOB template is empty.");
            }
            if (string.IsNullOrWhiteSpace(serializedTemplate))
            {
                return ResultMessage.Fail(
                    "The MYOB template could not be serialised.");
            }

            // Captured once, so the event and every read use the same date even if the day rolls
            // over during polling.
            var effectiveDate = CurrentMappingAsOfDate;
            // Each save gets a fresh Guid. The template travels as a single key/value pair under
            // "MyobExportTemplate".
            var settingsEvent = new SettingsSavedEvent(
                Guid.NewGuid(), new[]
                {
                    ("MyobExportTemplate", serializedTemplate)
                }, effectiveDate, 5);
            var enqueued = await enqueue(settingsEvent);
            if (!enqueued.Success)
            {
                return ResultMessage.Fail(
                    "Could not queue MYOB mappings: " + enqueued.Message);
            }

            string lastReadError = null;
            // The first read has no wait and each later one waits 500 ms. With the default 20
            // attempts, that is up to 19 × 500 ms = 9.5 s of waiting on top of the reads.
            for (var attempt = 0; attempt < verificationAttempts; attempt++)
            {
                if (attempt > 0)
                {
                    await delay(TimeSpan.FromMilliseconds(500));
                }
                var readResult = await read(effectiveDate);
                // Success needs a returned value equal to the template by ==. A successful read of
                // a different value simply moves on to the next attempt.
                if (readResult.SuccessWithValue && readResult.Result == template)
                {
                    return ResultMessage.Succeed(
                        "MYOB mappings saved.");
                }
                // Only failed reads are remembered, and the latest one wins, so the final message
                // shows the last server error when there was one.
                if (!readResult.Success)
                {
                    lastReadError = readResult.Message;
                }
            }

            var specific = string.IsNullOrWhiteSpace(lastReadError)
                ? "The server did not return the new value."
                : lastReadError;
            return ResultMessage.Fail(
                "MYOB mappings were queued but could not be verified. " + specific);
        }
    }
}
