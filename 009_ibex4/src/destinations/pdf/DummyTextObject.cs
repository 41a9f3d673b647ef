/*
 * A run that carries only a font size and one font handle, and reports that handle as its first
 * font and its only font.
 */
using ibex4.collections;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.logical;

namespace ibex4.destinations.pdf;

class DummyTextObject : FRun
{
    public DummyTextObject(float fnt_size, int font_handle) : base(fnt_size, font_handle, 0)
    {
        fontHandle = font_handle;
    }

    public override int getFirstFontHandle()
    {
        return fontHandle;
    }

    /// <summary>
    /// Resolves the handle through the rendering context and stores the font as both key and value;
    /// an unassigned handle or an unresolved font adds nothing.
    /// </summary>
    public override void getFonts(FRenderingContext rc, ExtendedMap<object, object> putHere)
    {
        if (fontHandle != FONT_HANDLE_UNASSIGNED)
        {
            var font = rc.getFont(fontHandle);
            if (font != null)
            {
                putHere[font] = font;
            }
        }
    }
}
