/*
 * A keep property made of within-line, within-column and within-page components, each created and
 * initialised in the constructor. setSpecified copies one value, such as always, to all three.
 * get(id) and the typed getters return a single component, so one can be read or changed on its
 * own.
 */
using ibex4.renderer;
using ibex4.exceptions;
using ibex4.constants;
namespace ibex4.properties.compound
{
    abstract class KeepInherit : StringProperty
    {
        private KeepWithinLineProperty _withinLine;
        private KeepWithinColumnProperty _withinColumn;
        private KeepWithinPageProperty _withinPage;
        public KeepInherit(FRenderingContext rc) : base(rc)
        {
            _withinLine = new KeepWithinLineProperty(rc);
            _withinColumn = new KeepWithinColumnProperty(rc);
            _withinPage = new KeepWithinPageProperty(rc);
            // The compound itself is typed keep, while its components hold the parsed values.
            _type = EPropertyType.keep;
            _withinLine.initialise( rc);
            _withinColumn.initialise( rc);
            _withinPage.initialise( rc);
        }
        public override Property get(int id)
        {
            switch(id)
            {
                case(ibex4.constants.Ids.WITHIN_COLUMN):
                    return _withinColumn;
                case(ibex4.constants.Ids.WITHIN_LINE):
                    return _withinLine;
                case(ibex4.constants.Ids.WITHIN_PAGE):
                    return _withinPage;
                default:
                    // Any id other than the three components throws, with the numeric id in the
                    // message.
                    throw new IbexException("No such attribute '" + id + "'");
            }
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            _withinLine.setSpecified(rc, s);
            _withinPage.setSpecified(rc, s);
            _withinColumn.setSpecified(rc, s);
        }
        public KeepWithinLineProperty getWithinLine()
        {
            return _withinLine;
        }
        public KeepWithinColumnProperty getWithinColumn()
        {
            return _withinColumn;
        }
        public KeepWithinPageProperty getWithinPage()
        {
            return _withinPage;
        }
    }
}
