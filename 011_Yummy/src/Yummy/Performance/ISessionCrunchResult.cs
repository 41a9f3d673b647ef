/*
 * Declares a session crunch result that exposes only the time it was generated.
 */
namespace Yummy.Performance;

public interface ISessionCrunchResult {
    public DateTimeOffset GeneratedAt { get; }
}
