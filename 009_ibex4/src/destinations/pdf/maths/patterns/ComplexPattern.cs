/*
 * Base for PDF pattern dictionaries. writeAsPDF adds Type Pattern, lets the subclass add its own
 * entries, then writes the dictionary. getInvocationInstruction gives the content-stream operators
 * that select this pattern by its generated name.
 */
using ibex4.destinations.pdf.maths.shading;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.renderer;
using System.Text;

namespace ibex4.destinations.pdf.maths.patterns
{
    internal abstract class ComplexPattern : MathObject
    {
        protected ResourcesDictionary _resources;
        protected ExtendedList<object> _bbox;
        protected double _xStep = -1.0;
        protected double _yStep = -1.0;
        protected AbstractShadingPattern _shading;
        protected ExtendedList<object> _xUID;
        protected int _patternType = 2;
        protected int _paintType = 2;
        protected int _tilingType = 1;
        protected ExtendedList<object> _matrix;
        protected StringBuilder _patternDataStream;

        protected abstract void addChildEntries(FRenderingContext rc);

        /// <summary>
        /// Fill selects with lowercase cs and scn, stroke with uppercase CS and SCN. The text ends
        /// with a space and a newline.
        /// </summary>
        public string getInvocationInstruction(bool fillNotStroke)
        {
            if (fillNotStroke)
            {
                return "/Pattern cs /" + getNamedPDFObjectName() + " scn \n";
            }
            return "/Pattern CS /" + getNamedPDFObjectName() + " SCN \n";
        }

        public override void writeAsPDF(FRenderingContext rc)
        {
            this.addEntry(Names.TYPE, Names.PATTERN);
            this.addChildEntries(rc);
            base.writeAsPDF(rc);
        }
    }
}
