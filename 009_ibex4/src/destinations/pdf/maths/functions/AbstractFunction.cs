/*
 * Builds the dictionaries for PDF function objects of types 2, 3 and 4, which shading patterns
 * reference to compute colours. Each subclass adds its type-specific entries in addEntries.
 * writeAsPDF runs addEntries before the inherited writer outputs the dictionary, so every entry
 * has to be added there. Shared helpers write Domain with a [0 1] default, write Range only when
 * it is set, and write Length plus the program bytes for type 4. EncodingFunction adds an Encode
 * default made of one [0 1] pair per subfunction.
 */
using ibex4.destinations.pdf.maths.shading;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.utils.helpers;
using System.Text;

namespace ibex4.destinations.pdf.maths.functions;

internal abstract class AbstractFunction : MathObject
{
    protected ExtendedList<object> _domain;
    protected ExtendedList<object> _range;
    protected StringBuilder _functionDataStream;
    /// <summary>
    /// Called from writeAsPDF on each write to add this function's own entries.
    /// </summary>
    protected abstract void addEntries (FRenderingContext rc);

    static AbstractFunction ()
    {
        // Fills the inherited default pair that appendDomain uses when no domain is set.
        ZERO_ONE[0] = 0.0f;
        ZERO_ONE[1] = 1.0f;
    }

    public AbstractFunction ()
    {
    }

    public override void writeAsPDF (FRenderingContext rc)
    {
        this.addEntries (rc);
        base.writeAsPDF (rc);
    }

    protected void appendDomain ()
    {
        if (_domain != null) {
            this.appendArray (Names.DOMAIN, _domain);
        } else {
            this.appendArray (Names.DOMAIN, ZERO_ONE);
        }
    }

    protected void appendRange ()
    {
        if (_range != null) {
            this.appendArray (Names.RANGE, _range);
        }
    }

    protected void appendStreamAndLength (FRenderingContext rc)
    {
        // Without program text the dictionary still gets Length 0, and no stream bytes are
        // written.
        if (_functionDataStream == null) {
            this.addEntry (Names.LENGTH, new PrimitiveInteger (0));
            return;
        }
        // Length is taken from the converted byte array, the same bytes that are then passed to
        // the stream writer.
        byte[] bytes = ByteHelper.getBytes (this._functionDataStream);
        this.addEntry (Names.LENGTH, new PrimitiveInteger (bytes.Length));
        rc.startStream ();
        rc.writeStreamPotentiallyEncrypted (this, bytes);
        rc.endStream ();
    }
}

internal abstract class EncodingFunction : AbstractFunction
{
    protected ExtendedList<object> _encode;
    protected ExtendedList<object> _functions;

    protected void appendEncode ()
    {
        if (_encode != null) {
            this.appendArray (Names.ENCODE, _encode);
        } else {
            // With no Encode list, _functions must be set. For example, three subfunctions give [0
            // 1 0 1 0 1].
            int functionSize = this._functions.size ();
            float[] temp = new float[functionSize * 2];
            int count = 0;
            for (int i = 0; i < functionSize; i++) {
                temp[count++] = 0f;
                temp[count++] = 1f;
            }
            this.appendArray (Names.ENCODE, temp);
        }
    }
}

internal class ExponentialInterpolationFunction : AbstractFunction
{
    protected float[] _cZero;
    protected float[] _cOne;
    /// <summary>
    /// Defaults to exponent 1; the constructor replaces it with the given value.
    /// </summary>
    protected double _interpolationExponentN = 1;

    public ExponentialInterpolationFunction (ExtendedList<object> domain, ExtendedList<object> range, float[] CZero, float[] COne, double interpolationExponentN)
    {
        this._cZero = CZero;
        this._cOne = COne;
        this._interpolationExponentN = interpolationExponentN;
        this._domain = domain;
        this._range = range;
    }

    /// <summary>
    /// Writes type 2. A null C0 or C1 array is skipped by appendArray, so that entry is left out.
    /// </summary>
    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.FUNCTION_TYPE, new PrimitiveInteger (2));
        this.appendDomain ();
        this.appendRange ();
        this.appendArray (Names.C0, _cZero);
        this.appendArray (Names.C1, _cOne);
        this.addEntry (Names.N, new PrimitiveFloat (_interpolationExponentN));
    }
}

internal class StitchingFunction : EncodingFunction
{
    protected ExtendedList<float> _bounds;

    public StitchingFunction (ExtendedList<object> domain, ExtendedList<object> range, ExtendedList<object> functions, ExtendedList<float> bounds, ExtendedList<object> encodes)
    {
        _functions = functions;
        _bounds = bounds;
        _encode = encodes;
        _domain = domain;
        _range = range;
    }

    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.FUNCTION_TYPE, new PrimitiveInteger (3));
        this.appendDomain ();
        this.appendRange ();
        if (_functions != null) {
            PrimitiveArrayExpandable pobjs = new PrimitiveArrayExpandable ();
            foreach (object o in _functions) {
                // Each subfunction must be a PDFObject; it is written as an indirect reference,
                // not inline.
                PDFObject pobj = (PDFObject)o;
                pobjs.add (new IndirectReference (pobj));
            }
            this.addEntry (Names.FUNCTIONS, pobjs);
        }
        this.appendEncode ();
        if (_bounds != null) {
            for (int i = 0; i < _bounds.size (); i++) {
                float bound = _bounds.getAt (i);
                // A bound above 1 is treated as a percentage, so 50 becomes 0.5, and the scaled
                // value is stored back into _bounds.
                if (bound > 1.0f) {
                    bound = bound / 100;
                    _bounds.setAt (i, bound);
                }
            }
            this.appendArray (Names.BOUNDS, _bounds.ToArray ());
        } else {
            // Without bounds the domain is split evenly: four subfunctions give 0.25, 0.5 and
            // 0.75. A single subfunction gives an empty array, and no subfunctions give no Bounds
            // entry.
            if (_functions != null && _functions.size () > 0) {
                float functionSize = _functions.size ();
                float[] temp = new float[(int)functionSize - 1];
                for (int i = 0; i + 1 < functionSize; i++) {
                    temp[i] = (i + 1) / functionSize;
                }
                this.addEntry (Names.BOUNDS, new PrimitiveArrayOfFloats (temp));
            }
        }
    }
}

internal class PostscriptCalculatorFunction : AbstractFunction
{
    public PostscriptCalculatorFunction (int theFunctionType, ExtendedList<object> domain, ExtendedList<object> range, StringBuilder functionDataStream)
    {
        _functionDataStream = functionDataStream;
        _domain = domain;
        _range = range;
    }

    /// <summary>
    /// Type 4 functions carry their program as stream data, written by appendStreamAndLength.
    /// </summary>
    protected override void addEntries (FRenderingContext rc)
    {
        this.addEntry (Names.FUNCTION_TYPE, new PrimitiveInteger (4));
        this.appendDomain ();
        this.appendRange ();
        this.appendStreamAndLength (rc);
    }
}
