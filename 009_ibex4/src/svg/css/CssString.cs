
/*
 * Wraps one string value, with virtual accessors that subclasses can override.
 */
namespace ibex4.svg.css
{
    class CssString : CssObject
    {
        private string value;

        public virtual void setValue(string val)
        {
            this.value = val;
        }

        public virtual string getValue()
        {
            return this.value;
        }
    }
}
