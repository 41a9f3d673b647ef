/*
 * Chooses the encryptor: revision 2 when the context requests 40-bit encryption, revision 3
 * otherwise; the second overload passes extra attributes through to the same choice.
 */
using ibex4.collections;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf;

abstract class StandardSecurityHandlerFactory
{
    public static EncryptorBase getHandler(FRenderingContext rc, DocumentBase doc)
    {
        if (rc.getUsing40BitEncryptor())
        {
            return new EncryptorRevision2(doc);
        }
        else
        {
            return new EncryptorRevision3(doc);
        }
    }

    public static EncryptorBase getHandler (FRenderingContext rc, DocumentBase doc, ExtendedMap<string, string> attributes)
    {
        if (rc.getUsing40BitEncryptor())
        {
            return new EncryptorRevision2(doc, attributes);
        }
        else
        {
            return new EncryptorRevision3(doc, attributes);
        }
    }
}
