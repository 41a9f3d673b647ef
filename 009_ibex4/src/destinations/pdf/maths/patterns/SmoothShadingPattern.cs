/*
 * Writes a PDF shading pattern dictionary (PatternType 2) that refers to a separate shading
 * object. It optionally adds XUID and a matrix.
 */
using ibex4.destinations.pdf.maths.shading;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.renderer;
using System.Text;

namespace ibex4.destinations.pdf.maths.patterns;

internal class SmoothShadingPattern : ComplexPattern
{
    public SmoothShadingPattern( AbstractShadingPattern shading, ExtendedList<object> xuid, StringBuilder extgstate, ExtendedList<object> matrix )
    {
        _patternType = 2;
        _shading = shading;
        _xUID = xuid;
        _matrix = matrix;
    }

    protected override void addChildEntries( FRenderingContext rc )
    {
        addEntry( Names.PATTERN_TYPE, new PrimitiveInteger( 2 ) );
        // Without a shading the Shading entry is left out rather than written empty.
        if ( _shading != null )
        {
            addEntry( Names.SHADING, new IndirectReference( _shading ) );
        }

        if ( _xUID != null )
        {
            appendArray( Names.XUID, _xUID );
        }

        // The Matrix entry comes from the cumulative SVG transform held in the base class, and is
        // omitted when that is null.
        if ( _cumulative_transform_from_svg_base != null )
        {
            appendArray( Names.MATRIX, _cumulative_transform_from_svg_base );
        }
    }
}
