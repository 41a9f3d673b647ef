/*
 * Declares an internal builder that turns one input into a read-only dictionary whose values may
 * be null.
 */
namespace Yummy.Reporter.Model;

internal interface IReportModelBuilder<in TInput>
{
    IReadOnlyDictionary<string, object?> Build(TInput input);
}
