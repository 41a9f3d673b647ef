
/*
 * Holds one parsed at-rule as a stylesheet statement: its identifier (MediaIdent names the media
 * case), a value string and a nested block of content.
 */
namespace ibex4.svg.css
{
    class CssAtRule : CssStatement
    {
        internal const string MediaIdent = "media";

        private string ident, value;

        private CssBlock block;

        public string getIdent()
        {
            return this.ident;
        }

        public void setIdent(string val)
        {
            this.ident = val;
        }

        public string getValue()
        {
            return this.value;
        }

        public void setValue(string val)
        {
            this.value = val;
        }

        /// <summary>
        /// Creates an empty block whenever none is stored, including after setBlock(null), so this
        /// never returns null.
        /// </summary>
        public CssBlock getBlock()
        {
            if (this.block == null)
            {
                this.block = new CssBlock();
            }

            return this.block;
        }

        public void setBlock(CssBlock val)
        {
            this.block = val;
        }
    }
}
