namespace Talredex.Worker;

/// <summary>
/// Positional record, so equality compares every field, including CreatedAt and Creator. ABN and
/// BusinessName are the only optional fields.
/// </summary>
public record Employer(
    int EmployerId,
    string ShortCode,      // Tzar Short Code
    string TzarCode,       // Ties the worker to employers and legal entities
    string HomeDb,         // Routes to the employer's own database
    string Name,           // Legal Name
    string? ABN,
    string? BusinessName,  // Trading Name
    string Street,
    string City,
    string State,
    string Postcode,
    string Phone,
    string Email,
    DateTimeOffset CreatedAt,
    string Creator);
