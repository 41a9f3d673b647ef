/*
 * Holds a fixed set of e-mail fields and parses address strings into MailAddress values. One
 * constructor takes single optional recipients and turns each missing one into an empty array; the
 * other stores the given arrays as passed. Both replace missing attachments with an empty array
 * but keep a null subject or body as null.
 */
using System.Net.Mail;
using Talredex.Logging;
using Microsoft.Extensions.Logging;

namespace Talredex;

public class EmailMessage {
    private readonly MailAddress[] to;
    private readonly MailAddress[] cc;
    private readonly MailAddress[] bcc;
    private readonly MailAddress from;
    private readonly MailAddress[] replyTo;
    private readonly string subject;
    private readonly string body;
    private readonly string[] attachments;
    private readonly bool processBodyAsHtml;

    public EmailMessage(MailAddress to,
        MailAddress? cc,
        MailAddress? bcc,
        MailAddress from,
        MailAddress? replyTo,
        string? subject,
        string? body,
        string?[]? attachments = null,
        bool processBodyAsHtml = false) {
        this.to = new[] { to };
        if (cc != null)
            this.cc = new[] { cc };
        else
            this.cc = Array.Empty<MailAddress>();
        if (bcc != null)
            this.bcc = new[] { bcc };
        else
            this.bcc = Array.Empty<MailAddress>();
        this.from = from;
        // A missing replyTo becomes an empty array, not null.
        if (replyTo != null)
            this.replyTo = new[] { replyTo };
        else
            this.replyTo = Array.Empty<MailAddress>();
        this.subject = subject!;
        this.body = body!;
        this.attachments = attachments ?? Array.Empty<string?>()!;
        this.processBodyAsHtml = processBodyAsHtml;
    }

    public EmailMessage(MailAddress[] to,
        MailAddress[] cc,
        MailAddress[] bcc,
        MailAddress from,
        MailAddress[] replyTo,
        string? subject,
        string? body,
        string?[]? attachments,
        bool processBodyAsHtml = false) {
        // The arrays are stored as given, so a null array passed here stays null in the property.
        this.to = to;
        this.cc = cc;
        this.bcc = bcc;
        this.from = from;
        this.replyTo = replyTo;
        this.subject = subject!;
        this.body = body!;
        this.attachments = attachments ?? Array.Empty<string?>()!;
        this.processBodyAsHtml = processBodyAsHtml;
    }

    public MailAddress[] To => to;

    public MailAddress[] Cc => cc;

    public MailAddress[] Bcc => bcc;

    public MailAddress From => from;

    public MailAddress[] ReplyTo => replyTo;

    public string Subject => subject;

    public string Body => body;

    public string[] Attachments => attachments;

    public bool ProcessBodyAsHtml => processBodyAsHtml;


    /// <summary>
    /// Invalid or empty entries are dropped without error, so the result can be shorter than the
    /// input, or empty.
    /// </summary>
    public static MailAddress[] ParseAddresses(IEnumerable<string> emailAddresses, ILogger log) {
        var ret = new List<MailAddress>();
        foreach (var email in emailAddresses) {
            var result = ParseAddress(email, log);
            if (result.Success)
                ret.Add(result.Value);
        }

        return ret.ToArray();
    }

    public static Result<MailAddress> ParseAddress(string? emailAddress, ILogger? log, string? displayName = null) {
        // Null or empty input fails without a log entry, unlike a malformed address.
        if (string.IsNullOrEmpty(emailAddress)) return Result.Fail<MailAddress>("empty email");

        try {
            // The MailAddress constructor throws on text it cannot parse, and that exception
            // becomes a failed result carrying its message.
            return Result.Succeed(new MailAddress(emailAddress, displayName));
        } catch (Exception ex) {
            log?.Warn("bad email: {0}", emailAddress);
            return Result.Fail<MailAddress>("bad email: " + ex.Message);
        }
    }
}
