/*
 * Collects crash messages in a concurrent queue and emails them in batches. Either EventCrash
 * overload enqueues the message and, if the loop flag is not yet set, starts the background loop
 * without awaiting it. The loop drains everything queued, sends one digest email listing each
 * crash's details and error text, then waits ten minutes before draining again.
 */
using Talredex.Messaging;
using System.Collections.Concurrent;

using Net = System.Net.Mail;
using System.Net.Mail;

namespace Talredex.Messaging;

public class CrashHandler
{
    private int count;
    private readonly IEmailClient emailSender;
    private readonly ConcurrentQueue<CrashMessage> crashQ;
    private volatile bool run;
    private TimeSpan digestSpan = TimeSpan.FromMinutes(10);
    private string appName = "Talredex";

    public CrashHandler(string appName, IEmailClient emailSender) {
        this.appName = appName;
        this.emailSender = emailSender;
        this.crashQ = new ConcurrentQueue<CrashMessage>();
    }

    public Task EventCrash(CrashMessage crash)
    {
        crashQ.Enqueue(crash);
        // The queue is filled first, so the loop's first drain includes this crash; the returned
        // task is discarded so the caller does not wait.
        if (!run) _ = loop();
        return Task.CompletedTask;
    }

    public Task EventCrash(IPostcard<CrashMessage> msg)
    {
        crashQ.Enqueue(msg.Body);
        if (!run) _ = loop();
        return Task.CompletedTask;
    }

    protected async Task loop()
    {
        run = true;
        var crashes = new List<CrashMessage>();
        while (run)
        {
            crashes.Clear();
            // Drains the whole queue into one batch; if the queue holds nothing, the batch is
            // empty and no email is sent.
            while (crashQ.TryDequeue(out var msg))
            {
                count++;
                crashes.Add(msg);
            }
            if (crashes.Count > 0)
            {
                // An exception from sending is discarded and that batch is not re-queued, so the
                // loop keeps running.
                try { sendOneEmail(crashes); }
                catch (Exception) { }
            }
            // Crashes arriving during this wait go into the next digest.
            await Task.Delay(digestSpan).ConfigureAwait(false);
        }
    }

    protected void sendOneEmail(IEnumerable<CrashMessage> crashes)
    {
        // The subject carries the batch size, e.g. three crashes give "Talredex crash (3)".
        var email = new EmailMessage(
        new MailAddress("crash@mailhost.example"), null, null,
        new MailAddress("donotreply@mailhost.example"),
        new MailAddress("alerts@mailhost.example"),
        $"{appName} crash ({crashes.Count()})",
        string.Join("\r\n", crashes.Select(c => c.MessageDetails + " " + c.ErrorMessage))
        );
        emailSender.Send(email);
    }
}
