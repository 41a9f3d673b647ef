/*
 * Writes a PDF tiling pattern dictionary (PatternType 1) from the values passed to the
 * constructor. BBox, Matrix and XUID are added only when present.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.renderer;
using System.Text;

namespace ibex4.destinations.pdf.maths.patterns;

internal class TilingPattern : ComplexPattern
{
    /// <summary>
    /// The pattern data stream is only stored here, in the base class field.
    /// </summary>
    public TilingPattern( int paintType, int tilingType, ExtendedList<object> bbox, double xstep, double ystep, ExtendedList<object> matrix, ExtendedList<object> xuid, StringBuilder patternDataStream )
    {
        _patternType = 1;
        _paintType = paintType;
        _tilingType = tilingType;
        _bbox = bbox;
        _xStep = xstep;
        _yStep = ystep;
        _matrix = matrix;
        _xUID = xuid;
        _patternDataStream = patternDataStream;
    }

    protected override void addChildEntries( FRenderingContext rc )
    {
        addEntry( Names.PATTERN_TYPE, new PrimitiveInteger( 1 ) );
        addEntry( Names.PAINT_TYPE, new PrimitiveInteger( _paintType ) );
        addEntry( Names.TILING_TYPE, new PrimitiveInteger( _tilingType ) );
        // Null arrays are skipped, so those entries are left out of the dictionary instead of
        // being written empty.
        if ( _bbox != null )
        {
            appendArray( Names.BBOX, _bbox );
        }

        // XStep and YStep are always written as floats, even when the steps are whole numbers.
        addEntry( Names.XSTEP, new PrimitiveFloat( _xStep ) );
        addEntry( Names.YSTEP, new PrimitiveFloat( _yStep ) );
        if ( _matrix != null )
        {
            appendArray( Names.MATRIX, _matrix );
        }

        if ( _xUID != null )
        {
            appendArray( Names.XUID, _xUID );
        }
    }
}
