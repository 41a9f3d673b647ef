using System;
using System.IO;
using System.Threading.Tasks;

namespace Yummy.Work.Reporting {
    /// <summary>
    /// Describes an exact, immutable artifact read back through the recorded-work
    /// boundary for direct human review or download.
    /// </summary>
    /// <remarks>
    /// This metadata does not prove expiry, confidentiality, or authorization;
    /// those controls are provider-specific and must be enforced before this
    /// object is created or exposed.
    /// </remarks>
    public sealed record RecordedWorkReportDownloadDescriptor(
        RecordedWorkReportArtifactId Id,
        string ArtifactVersion,
        string MediaType,
        string FileName,
        int RowCount,
        long ContentLength) {
        public void Validate() {
            // Enum.IsDefined rejects numeric values cast to the enum that have no named member.
            if (!Enum.IsDefined(Id))
                throw new InvalidOperationException("A recognised downloaded artifact ID is required.");
            if (string.IsNullOrWhiteSpace(ArtifactVersion))
                throw new InvalidOperationException("A downloaded artifact version is required.");
            if (string.IsNullOrWhiteSpace(MediaType))
                throw new InvalidOperationException("A downloaded artifact media type is required.");
            // Path.GetFileName strips any directory part, so a name containing a separator differs
            // from its result and is rejected, e.g. "a/report.csv" becomes "report.csv".
            if (string.IsNullOrWhiteSpace(FileName) ||
                FileName != Path.GetFileName(FileName) ||
                FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new InvalidOperationException("A safe downloaded artifact filename is required.");
            // Zero rows and zero length are allowed, so an empty artifact passes validation.
            if (RowCount < 0 || ContentLength < 0)
                throw new InvalidOperationException("Downloaded artifact counts cannot be negative.");
        }
    }

    /// <summary>
    /// A successful artifact read. Disposing releases the provider stream.
    /// </summary>
    public sealed class RecordedWorkReportDownload : IAsyncDisposable {
        public RecordedWorkReportDownloadDescriptor Descriptor { get; }
        public Stream Content { get; }

        public RecordedWorkReportDownload(RecordedWorkReportDownloadDescriptor descriptor, Stream content) {
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            Content = content ?? throw new ArgumentNullException(nameof(content));
            // Validation runs after both null checks so the instance never holds a null descriptor
            // or stream, but an invalid descriptor still throws after the properties are set.
            descriptor.Validate();
            if (!content.CanRead)
                throw new InvalidOperationException("Downloaded artifact content must be readable.");
        }

        /// <summary>
        /// The download owns the content stream; disposing it closes the provider stream, so
        /// callers must not dispose Content separately and then reuse it.
        /// </summary>
        public ValueTask DisposeAsync() => Content.DisposeAsync();
    }

    /// <summary>
    /// Construct through Success or Failure so exactly one of Download and Error is set; the
    /// primary constructor also permits both or neither, which Succeeded reports as failure.
    /// </summary>
    public sealed record RecordedWorkReportDownloadResult(
        RecordedWorkReportDownload? Download,
        RecordedWorkReportDownloadError? Error) {
        /// <summary>Indicates a readable artifact result, not valid report semantics.</summary>
        public bool Succeeded => Download != null && Error == null;

        public static RecordedWorkReportDownloadResult Success(RecordedWorkReportDownload download) {
            return new RecordedWorkReportDownloadResult(
                download ?? throw new ArgumentNullException(nameof(download)),
                null);
        }

        public static RecordedWorkReportDownloadResult Failure(
            RecordedWorkReportDownloadError error) {
            return new RecordedWorkReportDownloadResult(
                null,
                error ?? throw new ArgumentNullException(nameof(error)));
        }
    }
}
