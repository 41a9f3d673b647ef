using ibex4.exceptions;

namespace ibex4.licensing
{
    /// <summary>
    /// The licence check behind XVersion.GetEvaluation. No licence key is installed with this
    /// build, so the check always refuses and renders run as the trial.
    /// </summary>
    internal static class OldGenerator
    {
        /// <summary>
        /// Throws when no valid licence is found; XVersion treats that as the evaluation.
        /// </summary>
        public static void checkLicense()
        {
            throw new IbexException("no licence key is installed");
        }

        /// <summary>
        /// True only for a licence given at run time; none is.
        /// </summary>
        public static bool getRuntimeLicensed()
        {
            return false;
        }
    }
}
