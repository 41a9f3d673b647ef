// Stand-in for Punfai.Report.Ibex's IbexFiller (the outside library no registry serves). Only the member
// its callers use.
namespace Punfai.Report.Ibex
{
    public static class IbexFiller
    {
        private static string? runtimeKey;

        /// <summary>Keeps the key it is given and hands it to nothing: the PDF engine's trial check stays in
        /// force, and renders run as the trial.</summary>
        public static void SetIbexRuntimeKey(string key) => runtimeKey = key;
    }
}
