/*
 * Holds a colour property, keeping the parsed FOColour in _color beside the specified text.
 * setSpecified, setColor and set each refresh that cache. getColor rebuilds the colour from the
 * text when the cache is empty, and falls back to white when parsing fails or to transparent when
 * the type is not colour.
 */
using ibex4.renderer;
using ibex4.color;
using ibex4.logical;
using ibex4.logging;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class ColorInherit : StringProperty
    {
        public static string TRANSPARENT = "transparent";
        protected FOColour _color;
        public ColorInherit(FRenderingContext rc) : base(rc)
        {
            _type = EPropertyType.color;
        }
        protected virtual bool getAllowTransparent()
        {
            return true;
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            setSpecifiedInBaseOnly(s);
            // The raw text is recorded first, and null or empty text then gives a transparent
            // colour.
            if (s == null || s.Length == 0)
            {
                _color = ColorFactory.make(TRANSPARENT);
                return;
            }
            if (s.Equals(TRANSPARENT))
            {
                if (getAllowTransparent())
                {
                    _color = ColorFactory.make(TRANSPARENT);
                    return;
                }
                // When a subclass forbids transparent, a warning is logged and the previously
                // cached colour is kept.
                Logger.getLogger().warning("The attribute " + getName() + " cannot be 'transparent', is specified as <color> | inherit ");
                return;

            }
            _color = ColorFactory.make(s);
        }
        public virtual void setColor(FOColour color)
        {
            _type = EPropertyType.color;
            _color = color;
        }
        public override FOColour getColor(ObjectWithAttributes container)
        {
            parseIfRequired(container);
            string s = getSpecifiedWithUnits();
            // Only colour-typed values yield a colour, so a set() call with another type ends in
            // the warning below.
            if (_type == EPropertyType.color)
            {
                if (_color == null)
                {
                    _color = ColorFactory.make(s);
                }
                if (_color == null)
                {
                    Logger.getLogger().warning("Cannot make a color from value '" + s + "'");
                    // Text that ColorFactory cannot turn into a colour is logged and replaced with
                    // white.
                    _color = ColorFactory.make("white");
                }
                // An inherit value is rewritten to transparent on the cached object itself, so
                // later calls also see transparent.
                if(_color != null && _color.value == "inherit")
                {
                    _color.value= TRANSPARENT;
                }
                return _color;
            }
            warnBadCall("getColor");
            return ColorFactory.make(TRANSPARENT);
        }
        public override void initialise(FRenderingContext rc)
        {
            // Starts from the user-agent default foreground colour.
            setSpecified(rc, ibex4.config.UA2.DefaultForegroundColor);
        }
        public override void set(EPropertyType type, string specified)
        {
            base.set(type, specified);
            // Rebuilds the cached colour from the new text, whatever type was passed in.
            _color = ColorFactory.make(specified);
        }
    }
}
