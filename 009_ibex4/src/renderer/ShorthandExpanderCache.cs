/*
 * Looks up the expander object for a shorthand property by its numeric property id. The
 * constructor builds one instance per supported id into a fixed array of 351 slots. get hands back
 * that same shared instance on every call, so expanders are never rebuilt per lookup.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.logging;
using ibex4.properties;
using ibex4.properties.shorthand;


namespace ibex4.renderer
{
    class ShorthandExpanderCache
    {
        /// <summary>
        /// Indexed by property id; slots with no shorthand expander stay null.
        /// </summary>
        private ShortHandPropertyExpander[] _expanders;
        public ShorthandExpanderCache()
        {
            _expanders = new ShortHandPropertyExpander[351];
            _expanders[234] = new BackgroundProperty();
            _expanders[235] = new BackgroundPositionProperty();
            _expanders[236] = new BorderProperty();
            _expanders[237] = new BorderBottomProperty();
            _expanders[239] = new BorderLeftProperty();
            _expanders[240] = new BorderRightProperty();
            _expanders[241] = new BorderStyleProperty();
            _expanders[238] = new BorderColorProperty();
            _expanders[242] = new BorderSpacingProperty();
            _expanders[243] = new BorderTopProperty();
            _expanders[244] = new BorderWidthProperty();
            _expanders[342] = new BorderBreakProperty();
            _expanders[246] = new FontProperty();
            _expanders[247] = new MarginProperty();
            _expanders[248] = new PaddingProperty();
            _expanders[249] = new PageBreakAfterProperty();
            _expanders[250] = new PageBreakBeforeProperty();
            _expanders[251] = new PageBreakInsideProperty();
            _expanders[252] = new PositionProperty();
            _expanders[253] = new SizeProperty();
            _expanders[254] = new VerticalAlignProperty();
            _expanders[255] = new WhiteSpaceShorthandExpander();
            _expanders[245] = new TextDecorationProperty();
            _expanders[307] = new BleedWidthProperty();
            _expanders[312] = new TrimWidthProperty();
        }
        /// <summary>
        /// Returns null both for ids outside 0 to 350 and for ids with no expander, so callers
        /// cannot tell the two cases apart. Example: get(351) and get(-1) both return null without
        /// indexing the array.
        /// </summary>
        public ShortHandPropertyExpander get(int id)
        {
            if (id < 0 || id >= _expanders.Length)
                return null;
            return _expanders[id];
        }
    }
}
