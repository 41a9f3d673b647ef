/*
 * Abstract base for standard security handlers: it holds the V and R numbers given at
 * construction, while subclasses supply O, U, the key length, the P entry, the document id and
 * per-object stream encryption.
 */
using System;
using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.renderer;

namespace ibex4.destinations.pdf;

abstract class EncryptorBase
{
    int _V;
    protected int _R;

    protected EncryptorBase(int revision, int v)
    {
        _V = v;
        _R = revision;
    }

    public int getV()
    {
        return _V;
    }
    public int getR()
    {
        return _R;
    }
    public abstract byte[] getO();
    public abstract byte[] getU();
    public abstract int getKeyLengthBits();
    public abstract UInt32 getPEntry();
    public abstract byte[] encryptStream(PDFObject pdfObject, byte[] data);
    public abstract byte[] getDocumentId();
}
