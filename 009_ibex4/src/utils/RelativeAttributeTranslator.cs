using ibex4.constants;
using ibex4.logging;

namespace ibex4.utils
{
    /// <summary>
    /// Static entry point only; the private constructor stops instances.
    /// </summary>
    internal class RelativeAttributeTranslator
    {
        private RelativeAttributeTranslator() { }


        // based on the writingmode - the relative "before", "start" etc. properties are converted to absolute ones
        // since we lock after this conversion (in ObjectWithAttributes), we cannot look between writingmode and id to an absolute property
        // - that's why we have one (and indeed return) an absolute id
        public static int findAbsoluteId(string writingMode, int id)
        {
            if ("lr-tb".Equals(writingMode))
            {
                return LeftToRightTopToBottomAttributeTranslator.findAbsoluteId(id);
            }
            else if ("rl-tb".Equals(writingMode))
            {
                return RightToLeftTopToBottomAttributeTranslator.findAbsoluteId(id);
            }

            return id;
        }
    }

    internal class LeftToRightTopToBottomAttributeTranslator
    {
        private LeftToRightTopToBottomAttributeTranslator() { }
        public static int findAbsoluteId(int id)
        {
            int absoluteId = Ids.lrtb[id];
            // A zero table entry means no absolute counterpart. It is logged and 0 is still
            // returned, so callers must read 0 as "no property".
            if (absoluteId == 0)
            {
                Logger.getLogger().severe("No absolute id for property '" + Ids.names[id] + "'");
            }

            return absoluteId;
        }
    }

    internal class RightToLeftTopToBottomAttributeTranslator
    {
        private RightToLeftTopToBottomAttributeTranslator() { }
        public static int findAbsoluteId(int id)
        {
            int absoluteId = Ids.rltb[id];
            if (absoluteId == 0)
            {
                Logger.getLogger().severe("No absolute id for property '" + Ids.names[id] + "'");
            }

            return absoluteId;
        }
    }
}
