/*
 * Collects crash messages from any thread in a concurrent queue and mails them in batches.
 * EventCrash enqueues a message and, if no loop is running, starts loop without awaiting it, so
 * the caller returns at once. loop then drains the queue, sends one digest email per non-empty
 * batch and sleeps for digestSpan between passes.
 */
using System.Collections.Concurrent;
using System.Net.Mail;
using Talredex;

namespace Yummy.Types;

public class YummyCrashHandler
{
    private TimeSpan digestSpan = TimeSpan.FromMinutes(10);
    private string appName = "Talredex";
    private int count;

    private readonly IEmailClient emailSender;
    private readonly ConcurrentQueue<YummyCrashMessage> crashQ;
    private volatile bool run;

    public YummyCrashHandler(string appName, IEmailClient emailSender)
    {
        this.appName = appName;
        this.emailSender = emailSender;
        this.crashQ = new ConcurrentQueue<YummyCrashMessage>();
    }

    // Note: this guy will be run in the foreground of different threads.
    // in contrast to the query processing that does run only on the mediator's thread
    public Task EventCrash(IEnvelope<YummyCrashMessage> msg)
    {
        crashQ.Enqueue(msg.TBody);
        if (!run)
        {
            loop();
        }

        return Task.CompletedTask;
    }

    protected async Task loop()
    {
        run = true;
        List<YummyCrashMessage> crashes = [];
        while (run)
        {
            // The list is reused on each pass, so a batch whose send threw is cleared here and not
            // retried.
            crashes.Clear();

            while (crashQ.TryDequeue(out var crash))
            {
                count++;
                crashes.Add(crash);
            }

            if (crashes.Count > 0)
            {
                try { sendOneEmail(crashes); }
                catch (Exception) { }
            }

            // With the default ten-minute digestSpan, crashes that arrive during the wait go into
            // the next email.
            await Task.Delay(digestSpan).ConfigureAwait(false);
        }
    }

    protected void sendOneEmail(IEnumerable<YummyCrashMessage> crashes)
    {
        // The subject carries appName and the batch size; the body has one CRLF-separated line per
        // crash with its details and error text.
        var email = new EmailMessage(
            new MailAddress("crash@mailhost.example"),
            null, null,
            new MailAddress("donotreply@mailhost.example"),
            new MailAddress("support@mailhost.example"),
            $"{appName} crash ({crashes.Count()})",
            string.Join("\r\n", crashes.Select(c => c.MessageDetails + " " + c.ErrorMessage))
        );

        emailSender.Send(email);
    }
}
