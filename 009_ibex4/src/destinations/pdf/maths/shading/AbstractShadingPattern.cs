/*
 * Builds PDF shading dictionaries for the seven shading types: function-based, axial, radial and
 * four mesh forms. Each concrete class only stores its constructor arguments. On write,
 * AbstractShadingPattern.writeAsPDF first adds the entries all shadings share: ColorSpace, plus
 * Background, BBox and AntiAlias when set. It then calls the subclass's addEntries for the type,
 * coordinates, domain, extend, decode and function entries, and finally hands over to the
 * inherited dictionary writer. The function is stored as an indirect reference, so it must be a
 * separate PDF object. setColorSpace has to be called before writeAsPDF to affect the output.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.maths.functions;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.svg.brushes;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.maths.shading;

/// <summary>
/// Type 1 shading: colour comes from the function evaluated over a two-dimensional domain,
/// optionally mapped through Matrix.
/// </summary>
internal class FunctionBasedShadingPattern : AbstractShadingPattern
{
    public FunctionBasedShadingPattern (ExtendedList<object> background, ExtendedList<object> bbox, bool antiAlia, ExtendedList<object> domain, ExtendedList<object> matrix, AbstractFunction function)
    {
        _background = background;
        _bBox = bbox;
        _antiAlia = antiAlia;
        _domain = domain;
        _transformationMatrix = matrix;
        _function = function;
    }

    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.SHADING_TYPE, new PrimitiveInteger (ShadingTypes.FUNCTION_BASED));
        if (_domain != null) {
            this.appendDomain ();
        } else {
            // Without a domain the default is the unit square [0 1 0 1], not the [0 1] pair that
            // appendDomain would write.
            this.appendArray (Names.DOMAIN, new float[] { 0, 1, 0, 1 });
        }
        if (this._transformationMatrix != null) {
            this.appendArray (Names.MATRIX, _transformationMatrix);
        }
        this.appendFunction ();
    }
}

/// <summary>
/// Endpoints of an axial gradient copied from the brush; a null brush leaves all four at 0.
/// </summary>
internal class AxialCoordinates
{
    public float x1, y1;
    public float x2, y2;

    public AxialCoordinates (IbexGradientBrush brush)
    {
        if (brush == null) {
            return;
        }
        x1 = brush.x1;
        x2 = brush.x2;
        y1 = brush.y1;
        y2 = brush.y2;
    }
}

/// <summary>
/// Focal point and end circle of a radial gradient. All fields start at 0 and are set by the
/// caller.
/// </summary>
internal class RadialCoordinates{

    public RadialCoordinates(){
        
    }

    /// <summary>
    /// Focal point, used as the centre of the zero-radius start circle in the radial Coords array.
    /// </summary>
    public float fx;
    public float fy;
    // The following attributes (cx, cy, r) are the same as those on the circle element. The attributes for origin (x0 and y0) default to 0.5, the attributes for current origin (x and y) default to fx and fy. ///https://www.w3.org/TR/svg11/pservers.html#RadialGradients
    public float cx;
    public float cy;
    /// <summary>
    /// Radius of the end circle.
    /// </summary>
    public float cr;
}

/// <summary>
/// Type 2 shading between two points. Extend defaults to [true true], so the colour continues past
/// both ends.
/// </summary>
internal class AxialShadingPattern : AbstractShadingPattern
{
    protected AxialCoordinates _coords;

    public AxialShadingPattern (ExtendedList<object> background, ExtendedList<object> bbox, bool antiAlia, AxialCoordinates theCoords, ExtendedList<object> domain, AbstractFunction function, ExtendedList<object> extend)
    {
        _background = background;
        _bBox = bbox;
        _antiAlia = antiAlia;
        _coords = theCoords;
        _domain = domain;
        _function = function;
        _extend = extend;
    }

    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.SHADING_TYPE, new PrimitiveInteger (ShadingTypes.AXIAL));
        if (_coords != null) {
            // The Coords order is [x1 y1 x2 y2]; without coordinates the entry is left out.
            float[] temp = new float[4];
            temp[0] = _coords.x1;
            temp[1] = _coords.y1;
            temp[2] = _coords.x2;
            temp[3] = _coords.y2;
            this.appendArray (Names.COORDS, temp);
        }
        this.appendDomain ();
        this.appendExtend ();
        this.appendFunction ();
    }
}

/// <summary>
/// Type 3 shading between two circles.
/// </summary>
internal class RadialShadingPattern : AbstractShadingPattern
{
    protected RadialCoordinates _coords;

    public RadialShadingPattern (ExtendedList<object> background, ExtendedList<object> bbox, bool antiAlia, RadialCoordinates theCoords, ExtendedList<object> domain, AbstractFunction function, ExtendedList<object> extend)
    {
        _background = background;
        _bBox = bbox;
        _antiAlia = antiAlia;
        _coords = theCoords;
        _domain = domain;
        _function = function;
        _extend = extend;
    }

    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.SHADING_TYPE, new PrimitiveInteger (ShadingTypes.RADIAL));
        if (_coords != null) {
            // Coords is [x0 y0 r0 x1 y1 r1]: a zero-radius circle at the focal point blending out
            // to the circle at cx, cy with radius cr. For example, focus (0.3, 0.3) and circle
            // (0.5, 0.5, 0.5) give [0.3 0.3 0 0.5 0.5 0.5].
            float[] temp = new float[6];
            temp[0] = _coords.fx;
            temp[1] = _coords.fy;
            temp[2] = 0;
            temp[3] = _coords.cx;
            temp[4] = _coords.cy;
            temp[5] = _coords.cr;
            this.appendArray (Names.COORDS, temp);
        }
        this.appendDomain ();
        this.appendExtend ();
        this.appendFunction ();
    }
}

/// <summary>
/// Type 4 shading, whose triangles and per-vertex flags are read using the stored bit widths and
/// Decode ranges.
/// </summary>
internal class FreeFormGouraudShadingPattern : AbstractShadingPattern
{
    public FreeFormGouraudShadingPattern (ExtendedList<object> background, ExtendedList<object> bbox, bool antiAlia, int bitsPerCoordinate, int bitsPerComponent, int bitsPerFla, ExtendedList<object> decode, AbstractFunction function)
    {
        _background = background;
        _bBox = bbox;
        _antiAlia = antiAlia;
        _bitsPerCoordinate = bitsPerCoordinate;
        _bitsPerComponent = bitsPerComponent;
        _bitsPerFlag = bitsPerFla;
        _decode = decode;
        _function = function; ;
    }

    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.SHADING_TYPE, new PrimitiveInteger (ShadingTypes.FREE_FORM_GOURAUD_SHADED_TRIANGLE_MESHES));
        this.appendBitsPerValues ();
        if (_decode != null) {
            this.appendArray (Names.DECODE, _decode);
        }
        this.appendFunction ();
    }
}

/// <summary>
/// Type 6 shading of Coons patch meshes.
/// </summary>
internal class CoonsPatchShadingPattern : AbstractShadingPattern
{
    public CoonsPatchShadingPattern (ExtendedList<object> background, ExtendedList<object> bbox, bool antiAlia, int bitsPerCoordinate, int bitsPerComponent, int bitsPerFla, ExtendedList<object> decode, AbstractFunction function)
    {
        _background = background;
        _bBox = bbox;
        _antiAlia = antiAlia;
        _bitsPerCoordinate = bitsPerCoordinate;
        _bitsPerComponent = bitsPerComponent;
        _bitsPerFlag = bitsPerFla;
        _decode = decode;
        _function = function; ;
    }

    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.SHADING_TYPE, new PrimitiveInteger (ShadingTypes.COONS_PATCH_MESHES));
        this.appendBitsPerValues ();
        if (_decode != null) {
            this.appendArray (Names.DECODE, _decode);
        }
        this.appendFunction ();
    }
}

/// <summary>
/// Type 7 shading of tensor-product patch meshes.
/// </summary>
internal class TensorProductPatchShadingPattern : AbstractShadingPattern
{
    public TensorProductPatchShadingPattern (ExtendedList<object> background, ExtendedList<object> bbox, bool antiAlia, int bitsPerCoordinate, int bitsPerComponent, int bitsPerFla, ExtendedList<object> decode, AbstractFunction function)
    {
        _background = background;
        _bBox = bbox;
        _antiAlia = antiAlia;
        _bitsPerCoordinate = bitsPerCoordinate;
        _bitsPerComponent = bitsPerComponent;
        _bitsPerFlag = bitsPerFla;
        _decode = decode;
        _function = function;
    }

    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.SHADING_TYPE, new PrimitiveInteger (ShadingTypes.TENSOR_PRODUCT_PATCH_MESHES));
        this.appendBitsPerValues ();
        if (_decode != null) {
            this.appendArray (Names.DECODE, _decode);
        }
        this.appendFunction ();
    }
}

/// <summary>
/// Type 5 shading; its vertex grid is laid out with VerticesPerRow instead of per-vertex flags.
/// </summary>
internal class LatticeFormGouraudShadingPattern : AbstractShadingPattern
{
    public LatticeFormGouraudShadingPattern (ExtendedList<object> background, ExtendedList<object> bbox, bool antiAlia, int bitsPerCoordinate, int bitsPerComponent, ExtendedList<object> decode, int theVerticesPerRow, AbstractFunction function)
    {
        _background = background;
        _bBox = bbox;
        _antiAlia = antiAlia;
        _bitsPerCoordinate = bitsPerCoordinate;
        _bitsPerComponent = bitsPerComponent;
        _decode = decode;
        _verticesPerRow = theVerticesPerRow;
        _function = function;
    }

    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.SHADING_TYPE, new PrimitiveInteger (ShadingTypes.LATTICE_FORM_GOURAUD_SHADED_TRIANGLE_MESHES));
        // This constructor leaves _bitsPerFlag at 0, so appendBitsPerValues writes BitsPerFlag 1
        // for this type as well.
        this.appendBitsPerValues ();
        if (_decode != null) {
            this.appendArray (Names.DECODE, _decode);
        }
        this.appendFunction ();
        // A row count of zero or less falls back to 2, the fewest vertices a lattice row can hold.
        if (_verticesPerRow > 0) {
            this.addEntry (Names.VERTICESPERROW, new PrimitiveInteger (_verticesPerRow));
        } else {
            this.addEntry (Names.VERTICESPERROW, new PrimitiveInteger (2));
        }
    }
}

internal abstract class AbstractShadingPattern : MathObject
{
    protected ExtendedList<object> _background;
    protected ExtendedList<object> _bBox;
    protected bool _antiAlia;
    protected ExtendedList<object> _domain;
    protected ExtendedList<object> _transformationMatrix;
    protected AbstractFunction _function;
    protected ExtendedList<object> _extend;
    protected int _bitsPerCoordinate;
    protected int _bitsPerFlag;
    protected ExtendedList<object> _decode;
    protected int _bitsPerComponent;
    protected int _verticesPerRow;
    protected abstract void addEntries (FRenderingContext rc);
    /// <summary>
    /// Device colour space written by writeAsPDF; it stays RGB unless setColorSpace changes it.
    /// </summary>
    private EDocumentColorSpace _colorSpace = EDocumentColorSpace.RGB;

    public void setColorSpace (EDocumentColorSpace cs)
    {
        _colorSpace = cs;
    }

    protected void appendDomain ()
    {
        if (_domain != null) {
            this.appendArray (Names.DOMAIN, _domain);
        } else {
            this.appendArray (Names.DOMAIN, ZERO_ONE);
        }
    }

    /// <summary>
    /// Extend defaults to [true true], so the end colours are held beyond both ends of the axis or
    /// circles.
    /// </summary>
    protected void appendExtend ()
    {
        if (_extend != null) {
            this.appendArrayBoolean (Names.EXTEND, _extend);
        } else {
            this.appendArray (Names.EXTEND, TRUE_TRUE);
        }
    }

    /// <summary>
    /// No Function entry is written when no function was given.
    /// </summary>
    protected void appendFunction ()
    {
        if (_function != null) {
            this.addEntry (Names.FUNCTION, new IndirectReference (_function));
        }
    }

    public override void writeAsPDF (FRenderingContext rc)
    {
        // CMYK maps to DeviceCMYK; RGB and any other value map to DeviceRGB.
        switch (this._colorSpace) {
            case EDocumentColorSpace.RGB:
                this.addEntry (Names.COLORSPACE, Names.DEVICERGB);
                break;
            case EDocumentColorSpace.CMYK:
                this.addEntry (Names.COLORSPACE, Names.DEVICECMYK);
                break;
            default:
                this.addEntry (Names.COLORSPACE, Names.DEVICERGB);
                break;
        }
        if (_background != null) {
            this.appendArray (Names.BACKGROUND, _background);
        }
        if (_bBox != null) {
            this.appendArray (Names.BBOX, _bBox);
        }
        // AntiAlias is written only when true, since leaving it out means false.
        if (_antiAlia) {
            this.addEntry (Names.ANTIALIAS, PrimitiveBoolean.True);
        }
        // Subclass entries are added after the shared ones and before the dictionary is written.
        this.addEntries (rc);
        base.writeAsPDF (rc);
    }

    /// <summary>
    /// Each bit width falls back to 1 when it is zero or negative, so all three entries are always
    /// present. For example, bitsPerCoordinate 16 is written as 16, and 0 is written as 1.
    /// </summary>
    protected void appendBitsPerValues ()
    {
        if (_bitsPerCoordinate > 0) {
            this.addEntry (Names.BITS_PER_COORDINATE, new PrimitiveInteger (_bitsPerCoordinate));
        } else {
            this.addEntry (Names.BITS_PER_COORDINATE, new PrimitiveInteger (1));
        }
        if (_bitsPerComponent > 0) {
            this.addEntry (Names.BITS_PER_COMPONENT, new PrimitiveInteger (_bitsPerComponent));
        } else {
            this.addEntry (Names.BITS_PER_COMPONENT, new PrimitiveInteger (1));
        }
        if (_bitsPerFlag > 0) {
            this.addEntry (Names.BITS_PER_FLAG, new PrimitiveInteger (_bitsPerFlag));
        } else {
            this.addEntry (Names.BITS_PER_FLAG, new PrimitiveInteger (1));
        }
    }
}
