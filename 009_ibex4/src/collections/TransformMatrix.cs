/*
 * Holds a six-float 2D affine transform and composes another matrix into it in place.
 */
namespace ibex4.collections;

class TransformMatrix
{
  public float a; //scale x
  public float b; //rotate skewy
  public float c; //rotate skewx
  public float d; //scale y
  public float e; //translate x
  public float f; //translate y

  public TransformMatrix()
  {
  }

  public TransformMatrix(float fa, float fb, float fc, float fd, float fe, float ff)
  {
    a = fa;
    b = fb;
    c = fc;
    d = fd;
    e = fe;
    f = ff;
  }

  /// <summary>
  /// Temporaries keep every product term on the old values. For example, with this translating e=10
  /// and other scaling a=d=2, newe stays 10 while newa becomes 2.
  /// </summary>
  public void multiplyInPlace(TransformMatrix other)
  {
    float newa = other.a * a + other.b * c;
    float newb = other.a * b + other.b * d;
    float newc = other.c * a + other.d * c;
    float newd = other.c * b + other.d * d;
    float newe = other.e * a + other.f * c + e;
    float newf = other.e * b + other.f * d + f;
    a = newa;
    b = newb;
    c = newc;
    d = newd;
    e = newe;
    f = newf;
  }
}
