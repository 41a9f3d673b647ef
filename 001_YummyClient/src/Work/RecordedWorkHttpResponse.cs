namespace Yummy.Client.Work;

/// <summary>
/// A downloaded HTTP reply held whole: its status, reason, response and content headers (by
/// case-insensitive name) and body bytes.
/// </summary>
public sealed record RecordedWorkHttpResponse(
    int StatusCode,
    string? ReasonPhrase,
    IReadOnlyDictionary<string, string[]> Headers,
    byte[] Body);
