/*
 * Writes numbers to the rendering context. The Mps variants divide by 1000 first, and float inputs
 * with a magnitude below 0.00001 are written as 0. A PDFReal instance holds one value as a float
 * and writes it unscaled.
 */
using System;
using SixLabors.ImageSharp;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.logical;

namespace ibex4.destinations.pdf;

class PDFReal : IWriteableAsPDF
{
    public const float SMALLEST_SIGNIFICANT_VALUE = 0.00001f;
    float value;

    public static void getBytesFromMps(FRenderingContext rc, int f)
    {
        if (Math.Abs(f) < SMALLEST_SIGNIFICANT_VALUE) { f = 0; }
        rc.write((float)(f / 1000f));
    }

    public static void WriteBytesToStreamFromMPS(FRenderingContext rc, float f)
    {
        if (Math.Abs(f) < SMALLEST_SIGNIFICANT_VALUE) { f = 0; }
        rc.write((float)(f / 1000f));
    }

    /// <summary>
    /// Rounds after scaling: 12346 with rounding 2 becomes 12.346 and then 12.35.
    /// </summary>
    public static void getBytesFromMps(FRenderingContext rc, int f, int rounding)
    {
        if (Math.Abs(f) < SMALLEST_SIGNIFICANT_VALUE) { f = 0; }
        rc.write((float)Math.Round((float)(f / 1000f), rounding));
    }

    public static void getBytesFromMps(FRenderingContext rc, float f, int rounding)
    {
        if (Math.Abs(f) < SMALLEST_SIGNIFICANT_VALUE) { f = 0; }
        rc.write((float)Math.Round((float)(f / 1000f), rounding));
    }

    public static void getBytes(FRenderingContext rc, long f)
    {
        if (Math.Abs(f) < SMALLEST_SIGNIFICANT_VALUE) { f = 0; }
        rc.write(f);
    }

    public static void WriteBytesToStream(FRenderingContext rc, float f)
    {
        if (Math.Abs(f) < SMALLEST_SIGNIFICANT_VALUE) { f = 0; }
        rc.write(f);
    }

    /// <summary>
    /// Passes the decimal count to the context's writer instead of rounding here.
    /// </summary>
    public static void getBytes(FRenderingContext rc, float f, int decimals)
    {
        if (Math.Abs(f) < SMALLEST_SIGNIFICANT_VALUE) { f = 0; }
        rc.write(f, decimals);
    }

    public PDFReal(int _n)
    {
        value = _n;
    }

    public PDFReal(long _n)
    {
        value = _n;
    }

    public PDFReal(float _n)
    {
        value = _n;
    }

    /// <summary>
    /// Writes the stored value unscaled, without the divide-by-1000 step of the Mps methods.
    /// </summary>
    public void writeAsPDF(FRenderingContext rc)
    {
        WriteBytesToStream(rc, value);
    }
}
