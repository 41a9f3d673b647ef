// Stand-in for Punfai.Report.Ibex's IbexFiller (the outside library no registry serves). Only the member
// its callers use.
namespace Punfai.Report.Ibex
{
    public static class IbexFiller
    {
        /// <summary>Neither keeps the key it is given nor hands it on: the PDF engine's trial check stays in
        /// force, and renders run as the trial.</summary>
        public static void SetIbexRuntimeKey(string key)
        {
        }
    }
}
