/*
 * Two-dimensional affine matrices in PDF a b c d e f order, with m11 m12 m21 m22 as the linear
 * part and dx dy as the translation; transformPoint maps x to x*m11 + y*m21 + dx and y to x*m12 +
 * y*m22 + dy. A transform is built from six numbers, copied from another, or made from a rotation
 * plus an offset, and then composed with MultiplyInPlace or Multiply. AllocationTransform,
 * ContentTransform and BorderTransform add nothing to the math: the type marks which kind of
 * transform an instance is, and the instance keeps the object it belongs to.
 */
using System;
using ibex4.logical;

namespace ibex4.destinations.pdf;

class FTransform
{
    public float m11 = 0;
    public float m12 = 0;
    public float m21 = 0;
    public float m22 = 0;
    public float dx = 0;
    public float dy = 0;
    public ObjectWithAttributes transformed_object = null;

    public FTransform(float a,
                    float b,
                    float c,
                    float d,
                    float e,
                    float f,
                    ObjectWithAttributes transformee)
    {
        this.m11 = a;
        this.m12 = b;
        this.m21 = c;
        this.m22 = d;
        this.dx = e;
        this.dy = f;
        transformed_object = transformee;
    }

    public FTransform(float a,
                    float b,
                    float c,
                    float d,
                    float e,
                    float f)
    {
        this.m11 = a;
        this.m12 = b;
        this.m21 = c;
        this.m22 = d;
        this.dx = e;
        this.dy = f;
    }

    /// <summary>
    /// Copies only the six numbers; transformed_object stays null in the copy.
    /// </summary>
    public FTransform(FTransform other)
    {
        this.m11 = other.m11;
        this.m12 = other.m12;
        this.m21 = other.m21;
        this.m22 = other.m22;
        this.dx = other.dx;
        this.dy = other.dy;
    }

    /// <summary>
    /// Rotation by the given counter-clockwise angle followed by a move to (x, y); at 90 degrees
    /// the point (1, 0) maps to (x, y + 1) in a y-up space.
    /// </summary>
    public FTransform(int x, int y, float rotation_counter_clockwise_degrees)
    {
        var radians = degreeToRadian(rotation_counter_clockwise_degrees);
        var _cos = (float)Math.Cos(radians);
        var _sin = (float)Math.Sin(radians);

        m11 = _cos;
        m12 = _sin;
        m21 = -_sin;
        m22 = _cos;
        dx = x;
        dy = y;
    }

    /// <summary>
    /// The factor is pi/180; radiansToDegrees uses its inverse, 180/pi.
    /// </summary>
    static public double degreeToRadian(double degree)
    {
        return 0.017453292519943295 * degree;
    }

    static public double radiansToDegrees(double rads)
    {
        return 57.29577951308232 * rads;
    }

    /// <summary>
    /// Replaces this with other × this in row-vector form, so a point is mapped by the other matrix
    /// first and then by the old value of this one. Example: this translates by (100, 0) and other
    /// scales by 2; the result has m11 = m22 = 2 and dx = 100, so (1, 0) becomes (102, 0).
    /// </summary>
    public void MultiplyInPlace(float om11,
                float om12,
                float om21,
                float om22,
                float omdx,
                float omdy)
    {

        // All six results go into temporaries before any field is written, because every formula
        // reads the old values of the fields.
        float _m00 = om11 * this.m11 + om12 * this.m21;
        float _m10 = om11 * this.m12 + om12 * this.m22;
        float _m01 = om21 * this.m11 + om22 * this.m21;
        float _m11 = om21 * this.m12 + om22 * this.m22;
        float _m02 = omdx * this.m11 + omdy * this.m21 + this.dx;
        float _m12 = omdx * this.m12 + omdy * this.m22 + this.dy;

        this.m11 = _m00;
        this.m12 = _m10;
        this.m21 = _m01;
        this.m22 = _m11;
        this.dx = _m02;
        this.dy = _m12;
    }

    public void MultiplyInPlace(FTransform other)
    {
        MultiplyInPlace(other.m11, other.m12, other.m21, other.m22, other.dx, other.dy);
    }

    /// <summary>
    /// Same composition as MultiplyInPlace, but on a copy, so this stays unchanged.
    /// </summary>
    public FTransform Multiply(FTransform other)
    {
        var other_copy = new FTransform(this);
        other_copy.MultiplyInPlace(other.m11, other.m12, other.m21, other.m22, other.dx, other.dy);
        return other_copy;
    }

    /// <summary>
    /// Composes a rotation plus offset, built as in the rotation constructor, so points are rotated
    /// and shifted by (x, y) before this transform applies.
    /// </summary>
    public void MultiplyInPlace(int x,
                         int y,
                         float rotation_counter_clockwise_degrees)
    {

        var radians = degreeToRadian(rotation_counter_clockwise_degrees);
        var _cos = (float)Math.Cos(radians);
        var _sin = (float)Math.Sin(radians);

        var matrix_for_rotation = new FTransform(
           _cos
          , _sin
          , -_sin
          , _cos
        , x
        , y
    );

        this.MultiplyInPlace(matrix_for_rotation);
    }

    /// <summary>
    /// Overwrites the point in place. The results are cast to int, which truncates toward zero, so
    /// 12.9 becomes 12 and -12.9 becomes -12. A null point is ignored.
    /// </summary>
    public void transformPoint(XY point)
    {
        if (point == null)
            return;

        var x = point.ax;
        var y = point.ay;

        var xt = (int)(x * m11 + y * m21 + dx);
        var yt = (int)(x * m12 + y * m22 + dy);

        point.ax = xt;
        point.ay = yt;
    }

    public void fixupExponents()
    {
        /* Zero tiny numbers like -8.1929640096195E-14F
        to reduce spurious output in render files. */
        var eps = 0.00000000001f;
        // The threshold is 1e-11, and it applies to the translation as well as to the linear
        // terms.
        if (System.Math.Abs(m11) < eps)
        {
            m11 = 0;
        }
        if (System.Math.Abs(m12) < eps)
        {
            m12 = 0;
        }
        if (System.Math.Abs(m21) < eps)
        {
            m21 = 0;
        }
        if (System.Math.Abs(m22) < eps)
        {
            m22 = 0;
        }
        if (System.Math.Abs(dx) < eps)
        {
            dx = 0;
        }
        if (System.Math.Abs(dy) < eps)
        {
            dy = 0;
        }
    }
}

class AllocationTransform : FTransform
{
    public AllocationTransform(float a,
                    float b,
                    float c,
                    float d,
                    float e,
                    float f,
                    ObjectWithAttributes transformee) : base(a, b, c, d, e, f, transformee)
    { }

    /// <summary>
    /// Debug text: the class name followed by either the transformee's runtime type or [NULL].
    /// </summary>
    override public string ToString()
    {
        System.Text.StringBuilder dbstr = new System.Text.StringBuilder();
        dbstr.Append("AllocationTransform");

        if (this.transformed_object == null)
        {
            dbstr.Append(" [NULL]");
        }
        else
        {
            dbstr.Append(" " + this.transformed_object.GetType().ToString());
        }

        return dbstr.ToString();
    }
}

/// <summary>
/// Created by TransformationHelper.makeBorderTransform; unlike its siblings, it keeps the default
/// ToString.
/// </summary>
class BorderTransform : FTransform
{
    public BorderTransform(float a,
                    float b,
                    float c,
                    float d,
                    float e,
                    float f,
                    ObjectWithAttributes transformee) : base(a, b, c, d, e, f, transformee)

    { }
}

class ContentTransform : FTransform
{
    public ContentTransform(float a,
                    float b,
                    float c,
                    float d,
                    float e,
                    float f,
                    ObjectWithAttributes transformee) : base(a, b, c, d, e, f, transformee)
    { }

    override public string ToString()
    {
        System.Text.StringBuilder dbstr = new System.Text.StringBuilder();
        dbstr.Append("ContentTransform");
        if (this.transformed_object == null)
        {
            dbstr.Append(" [NULL]");
        }
        else
        {
            dbstr.Append(" " + this.transformed_object.GetType().ToString());
        }

        return dbstr.ToString();
    }
}
