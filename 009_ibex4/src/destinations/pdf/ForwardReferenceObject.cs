/*
 * Draws an XObject at a stored position and settles its name at write time. It uses the name of
 * the placeholder target if one has been set, and otherwise the name given to the constructor.
 * writeAsPDF delegates to FTextState.invokeObject at the stored coordinates with that method's
 * default 1000 by 1000 size. isEmpty reports whether the target is still unset.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf;

internal class ForwardReferenceObject : IWriteable_NeedsPageState, IContainsForwardReference
{
    private FTransform? _transform;
    private XObjectPlaceHolder? _target = null;
    private String _name;
    private ObjectWithAttributes _source;
    private int _x;
    private int _y;

    public ForwardReferenceObject(String name)
    {
        _name = name;
    }

    /// <summary>
    /// Coordinates are in millipoints and default to 0 until set.
    /// </summary>
    public void setX(int mps)
    {
        _x = mps;
    }

    public void setY(int mps)
    {
        _y = mps;
    }

    public void writeAsPDF(FRenderingContext rc, FTextState pts)
    {
        Name content = new Name(_name);

        if (_target != null)
        {
            content = _target.getName();
        }

        pts.invokeObject(rc, content, _x, _y);
    }

    public void setAttributeSource(ObjectWithAttributes other)
    {
        _source = other;
    }

    public void setTransform(FTransform transform)
    {
        _transform = transform;
    }


    public String getName()
    {
        if (_source != null)
        {
            String? returnMe = null;

            if (returnMe != null)
            {
                return returnMe;
            }
        }

        Logger.getLogger()
            .warning("Forward reference Object has no name");
        return "";
    }

    public bool isEmpty()
    {
        return (_target == null);
    }


    public void setPlaceHolder(XObjectPlaceHolder obj)
    {
        _target = obj;
    }

    public XObjectPlaceHolder getPlaceHolder()
    {
        return _target;
    }
}
