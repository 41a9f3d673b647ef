/*
 * Table footer: a header-or-footer row group whose only behaviour of its own is naming itself in
 * error messages.
 */
using System;
using ibex4.renderer;

namespace ibex4.formattingobjects.tables
{
    internal class FOTableFooter : FOTableHeaderOrFooter, ICloneable
    {
        public FOTableFooter(FRenderingContext rc)
            : base(rc)
        {
        }

        public override string getDescriptionForErrorMessages()
        {
            return "table-footer";
        }
    }
}
