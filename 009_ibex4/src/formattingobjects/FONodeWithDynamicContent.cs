/*
 * Base for nodes whose content can change after creation: a flag, false by default, that can be
 * read and set directly or through virtual accessors, and an UpdateDynamicContent hook that does
 * nothing unless a subclass overrides it.
 */
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    
internal abstract class FONodeWithDynamicContent : BlockOrInlineLevelNode
{
    public bool HasDynamicContent = false;
    public FONodeWithDynamicContent(FRenderingContext rc) : base(rc)
    {
    }

    public virtual bool getHasDynamicContent()
    {
        return HasDynamicContent;
    }

    public virtual void setHasDynamicContent(bool value)
    {
        HasDynamicContent = value;
    }

    public override object Clone()
    {
        return (FormattingObject)base.Clone();
    }

    public virtual void UpdateDynamicContent(FRenderingContext rc) { }
}
}
