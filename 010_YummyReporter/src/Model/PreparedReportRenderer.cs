/*
 * Copies a read-only model into a new mutable Dictionary and has the reporting service render the
 * named report into a fresh MemoryStream. A second MemoryStream collects the service's other
 * output, which becomes the failure message when generation reports false; on success the output
 * stream itself is returned.
 */
namespace Yummy.Reporter.Model;

using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Punfai.Report;
using Punfai.Report.Utils;
using Yummy.Types;

/// <summary>Renders report models supplied as dictionaries.</summary>
internal sealed class PreparedReportRenderer
{
    private readonly IReportingService reportingService;

    /// <summary>Creates a renderer over the supplied reporting service.</summary>
    public PreparedReportRenderer(IReportingService reportingService)
    {
        this.reportingService = reportingService;
    }

    /// <summary>Renders one report into an in-memory stream.</summary>
    public async Task<ResultMessage<Stream>> RenderAsync(string reportName, IReadOnlyDictionary<string, object?> model)
    {
        // The copy is pre-sized to the model's count, and Add cannot hit a duplicate key because
        // the source dictionary's keys are already unique.
        var preparedModel = new Dictionary<string, object?>(model.Count);
        foreach (var pair in model)
        {
            preparedModel.Add(pair.Key, pair.Value);
        }

        var output = new MemoryStream();
        var stdout = new MemoryStream();
        var ok = await this.reportingService.GenerateReportAsync(reportName, preparedModel, output, stdout, false);
        if (!ok)
        {
            // The captured stdout bytes are turned into text with ToUtf8String and used as the
            // failure message.
            return ResultMessage<Stream>.Fail(stdout.ToUtf8String());
        }

        return ResultMessage.Succeed<Stream>(output);
    }
}
