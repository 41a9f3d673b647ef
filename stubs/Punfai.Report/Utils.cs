// Stand-in for Punfai.Report.Utils (the outside library no registry serves). Only the member its callers use.
namespace Punfai.Report.Utils
{
    public static class StreamExtensions
    {
        /// <summary>The whole content of the stream as UTF-8 text, whatever its position.</summary>
        public static string ToUtf8String(this MemoryStream stream) => System.Text.Encoding.UTF8.GetString(stream.ToArray());
    }
}
