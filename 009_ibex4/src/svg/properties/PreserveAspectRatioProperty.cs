/*
 * Reads a node's preserveAspectRatio value, looked up with getStringInherited and given xMidYMid
 * as its default, and splits it into an align keyword and a meet-or-slice keyword.
 */
using System;
using ibex4.regularex;
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
    class PreserveAspectRatioProperty
    {
        private String _align;
        private String _meetOrSlice;

        public PreserveAspectRatioProperty(FSvgNode node) 
        {
            String p = node.getStringInherited("preserveAspectRatio", "xMidYMid");
            if (p == null)
            {
                return;
            }
            p = p.Trim();
            // Each pattern searches the whole trimmed value, so keyword order does not matter:
            // "slice xMinYMax" gives align xMinYMax and slice. A null value leaves both fields
            // null.
            RegexResult rr = reAlign.execute(p);
            _align = rr.getMatchZeroGroupOne("xMidYMid");
            rr = reMeetOrSlice.execute(p);
            _meetOrSlice = rr.getMatchZeroGroupOne("meet");
        }
        public String getAlign() 
        {
            return _align;
        }
        public String getMeet() 
        {
            return _meetOrSlice;
        }

        private static RegexWrapper reAlign = new RegexWrapper("(none|xMinYMin|xMidYMin|xMaxYMin|xMinYMid|xMidYMid|xMaxYMid|xMinYMax|xMidYMax|xMaxYMax)");
        private static RegexWrapper reDefer = new RegexWrapper("(defer)");
        private static RegexWrapper reMeetOrSlice = new RegexWrapper("(meet|slice)");
    }
}
