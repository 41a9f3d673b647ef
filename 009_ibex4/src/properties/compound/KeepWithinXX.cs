/*
 * Base for the keep-within-line, page and column properties, which hold inherited integer values.
 * The base warns when it sees the value true but still hands it unchanged to the integer parsing.
 * Each subclass adds only its property name.
 */
using System;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.properties;
using ibex4.properties.bases;
using ibex4.renderer;

namespace ibex4.properties.compound
{
    /**
     * Keep within XX, this class provides a base for the keep-with-xx properties
     */
    internal abstract class KeepWithinXXProperty : IntegerInherit
    {

        public KeepWithinXXProperty(FRenderingContext rc) : base(rc)
        {
        }


        public override void setSpecified(FRenderingContext rc, string s)
        {
            if ("true".Equals(s))
            {
                // The warning is only logged; s is not rewritten, so true reaches
                // base.setSpecified as given.
                Logger.getLogger().warning("a keep-together attribute has a value of 'true'. This should be 'always'");
            }
            base.setSpecified(rc, s);
        }

    }

    internal class KeepWithinLineProperty : KeepWithinXXProperty
    {
        public KeepWithinLineProperty(FRenderingContext rc) : base(rc)
        {
        }

        /// <summary>
        /// Hides the base static name, while getName below overrides the virtual one, so a call
        /// through a KeepWithinXXProperty or Property reference still returns within-line.
        /// </summary>
        public static new string getPropertyName()
        {
            return "within-line";
        }

        public override string getName()
        {
            return getPropertyName();
        }
    }

    internal class KeepWithinPageProperty : KeepWithinXXProperty
    {
        public KeepWithinPageProperty(FRenderingContext rc) : base(rc)
        {
        }

        /// <summary>
        /// Same pattern as the line variant: the static name is for lookups by type and the getName
        /// override serves instance calls.
        /// </summary>
        public static new string getPropertyName()
        {
            return "within-page";
        }

        public override string getName()
        {
            return getPropertyName();
        }
    }

    internal class KeepWithinColumnProperty : KeepWithinXXProperty
    {
        public KeepWithinColumnProperty(FRenderingContext rc) : base(rc)
        {
        }

        public static new string getPropertyName()
        {
            return "within-column";
        }

        public override string getName()
        {
            return getPropertyName();
        }
    }
}
