/*
 * Shared base for the PDF function, shading and pattern objects. ShadingTypes holds the
 * ShadingType numbers that the shading classes write. MathObject gives each instance a generated
 * resource name. It converts lists, transforms and arrays into PDF array entries, and a null input
 * adds no entry.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.maths.shading;

internal class ShadingTypes
{
    public const int FUNCTION_BASED = 1;
    public const int AXIAL = 2;
    public const int RADIAL = 3;
    public const int FREE_FORM_GOURAUD_SHADED_TRIANGLE_MESHES = 4;
    public const int LATTICE_FORM_GOURAUD_SHADED_TRIANGLE_MESHES = 5;
    public const int COONS_PATCH_MESHES = 6;
    public const int TENSOR_PRODUCT_PATCH_MESHES = 7;

    private ShadingTypes ()
    {
    }
}

internal abstract class MathObject : PDFDictionaryWithStream, ANamedPDFObject
{
    /// <summary>
    /// Default two-element arrays, filled by the static constructor and shared by all subclasses.
    /// </summary>
    protected static float[] ZERO_ONE = new float[2];
    protected static bool[] FALSE_FALSE = new bool[2];
    protected static bool[] TRUE_TRUE = new bool[2];
    protected FTransform _cumulative_transform_from_svg_base;
    private static string PDF_NAME_PREFIX = "MA";

    static MathObject ()
    {
        ZERO_ONE[0] = 0.0f;
        ZERO_ONE[1] = 1.0f;
        FALSE_FALSE[0] = false;
        FALSE_FALSE[1] = false;
        TRUE_TRUE[0] = true;
        TRUE_TRUE[1] = true;
    }

    /// <summary>
    /// Starts with object number 0. The name is MA followed by a counter shared by every instance
    /// of every subclass, giving MA0, MA1 and so on.
    /// </summary>
    public MathObject () : base (new FPDFObjectNum (0))
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder (PDF_NAME_PREFIX);
        sb.Append (_nameSeed++);
        // After MA10000 is issued the counter returns to 0, so names repeat every 10001 objects.
        if (_nameSeed > 10000) {
            _nameSeed = 0;
        }
        _name = sb.ToString ();
    }

    private string _name;
    private static int _nameSeed;

    public string getNamedPDFObjectName ()
    {
        return _name;
    }

    protected void appendArray (Name name, float[] values)
    {
        if (values == null) {
            return;
        }
        this.addEntry (name, new PrimitiveArrayOfFloats (values));
    }

    protected void appendArray (Name name, bool[] values)
    {
        if (values == null) {
            return;
        }
        this.addEntry (name, new PrimitiveArrayOfBooleans (values));
    }

    protected void appendArray (Name name, ExtendedList<object> list)
    {
        if (list == null) {
            return;
        }
        float[] temp = new float[list.size ()];
        int count = 0;
        foreach (object o in list) {
            // Each element is converted to double and narrowed to float; for example, a list
            // holding 1 and 0.5 becomes [1 0.5].
            double d = DoubleHelper.doubleFromObject (o);
            temp[count++] = (float)d;
        }
        this.appendArray (name, temp);
    }

    protected void appendArray (Name name, FTransform transform)
    {
        if (transform == null) {
            return;
        }
        // The order m11 m12 m21 m22 dx dy follows the PDF matrix layout [a b c d e f].
        float[] temp = new float[6] { transform.m11, transform.m12, transform.m21, transform.m22, transform.dx, transform.dy };
        this.appendArray (name, temp);
    }

    protected void appendArrayBoolean (Name name, ExtendedList<object> list)
    {
        if (list == null) {
            return;
        }
        bool[] temp = new bool[list.size ()];
        int count = 0;
        foreach (object o in list) {
            temp[count++] = BooleanHelper.boolFromObject (o);
        }
        this.appendArray (name, temp);
    }

    public void setCumulativeTransformFromSVGBase (FTransform tr)
    {
        // Stores a new FTransform built from tr rather than tr itself.
        _cumulative_transform_from_svg_base = new FTransform (tr);
    }

    public FTransform getCumulativeTransformFromSVGBase ()
    {
        return _cumulative_transform_from_svg_base;
    }
}
