
/*
 * Pairs one property name with its list of values, forming a single declaration inside a rule.
 */
namespace ibex4.svg.css
{
    class CssDeclaration : CssObject, ICssValue
    {
        private string property;

        /// <summary>
        /// Stays null until setValue is called, because, unlike CssAtRule's block, nothing here
        /// creates it lazily.
        /// </summary>
        private CssValueList value;

        public string getProperty()
        {
            return this.property;
        }

        public void setProperty(string val)
        {
            this.property = val;
        }

        public CssValueList getValue()
        {
            return this.value;
        }

        public void setValue(CssValueList val)
        {
            this.value = val;
        }
    }
}
