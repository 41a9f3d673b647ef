/*
 * Float formatting objects that hold two forms of their float side: an EFloatStyle value, which
 * setFloatStyle can change, and the specified string, fixed at construction. The
 * getIsStart/End/Inside/OutsideFloat checks read the string, while getIsLeft/Right/Inside/Outside
 * read the enum. getIsEffectivelyLeft and getIsEffectivelyRight turn inside and outside into a
 * physical side using the parity of the logical page number, and getEffectiveSide combines them,
 * checking right before left.
 */
using ibex4.constants;
using ibex4.exceptions;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    
internal abstract class FOFloatBase : BlockWithBlockLevelChildren, IOutOfLineElement
{
    /// <summary>
    /// Drives the effective-side calculation and can differ from the specified string after
    /// setFloatStyle.
    /// </summary>
    private EFloatStyle _style;
    /// <summary>
    /// Compared against literal strings only; any value other than those tested makes every
    /// string-based check false.
    /// </summary>
    private string _specified_style;
    private IFloatAnchor _anchor;

    public FOFloatBase(FRenderingContext rc, EFloatStyle astyle, string specified_style) : base(rc)
    {
        _style = astyle;
        _specified_style = specified_style;
    }

    public bool getIsStartFloat()
    {
        return "left".Equals(_specified_style) || "start".Equals(_specified_style);
    }

    public bool getIsEndFloat()
    {
        return "right".Equals(_specified_style) || "end".Equals(_specified_style);
    }

    public bool getIsInsideFloat()
    {
        return "inside".Equals(_specified_style);
    }

    public bool getIsOutsideFloat()
    {
        return "outside".Equals(_specified_style);
    }

    public bool getIsSideFloat()
    {
        return getIsStartFloat() || getIsEndFloat();
    }

    public EFloatStyle getFloatStyle()
    {
        return _style;
    }

    private bool getIsLeft()
    {
        return _style == EFloatStyle.left;
    }

    private bool getIsRight()
    {
        return _style == EFloatStyle.right;
    }


    public bool getIsInside()
    {
        return _style == EFloatStyle.inside;
    }

    public bool getIsOutside()
    {
        return _style == EFloatStyle.outside;
    }


    public void setFloatStyle(EFloatStyle style)
    {
        _style = style;
    }


    public IFloatAnchor getAnchor()
    {
        return _anchor;
    }

    public void setAnchor(IFloatAnchor anchor)
    {
        _anchor = anchor;
    }


    /// <summary>
    /// Left when the style is left, when it is inside on an odd logical page, or when it is outside
    /// on an even one; e.g. an inside float on page 3 is left and on page 4 is not.
    /// </summary>
    public bool getIsEffectivelyLeft(FRenderingContext rc)
    {
        bool ret = false;
        if (getIsLeft())
        {
            ret = true;
        }
        else if (rc.getLogicalPageNumberIsOdd())
        {
            if (getIsInside())
            {
                ret = true;
            }
        }
        else if (!rc.getLogicalPageNumberIsOdd())
        {
            if (getIsOutside())
            {
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Mirrors getIsEffectivelyLeft: right when the style is right, when it is outside on an odd
    /// page, or when it is inside on an even page.
    /// </summary>
    public bool getIsEffectivelyRight(FRenderingContext rc)
    {
        bool ret = false;
        if (getIsRight())
        {
            ret = true;
        }
        else if (rc.getLogicalPageNumberIsOdd())
        {
            if (getIsOutside())
            {
                ret = true;
            }
        }
        else if (!rc.getLogicalPageNumberIsOdd())
        {
            if (getIsInside())
            {
                ret = true;
            }
        }
        return ret;
    }


    /// <summary>
    /// Right is tested first; a style that maps to neither side, such as before, is returned
    /// unchanged.
    /// </summary>
    public EFloatStyle getEffectiveSide(FRenderingContext rc)
    {
        if (getIsEffectivelyRight(rc))
        {
            return EFloatStyle.right;
        }
        if (getIsEffectivelyLeft(rc))
        {
            return EFloatStyle.left;
        }
        return _style;
    }
}
}
