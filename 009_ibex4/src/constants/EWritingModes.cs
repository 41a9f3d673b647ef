using ibex4;
using ibex4.logical;

namespace ibex4.constants {
    /// <summary>
    /// Writing-mode values; only the two top-to-bottom modes are listed.
    /// </summary>
    internal sealed class EWritingModes {
        /// <summary> Left to right top to bottom.
        /// 
        /// </summary>
        public const string LR_TB = "lr-tb";

        /// <summary> Right to left top to bottom.
        /// 
        /// </summary>
        public const string RL_TB = "rl-tb";
     }
}
