/*
 * Holds a glyph index paired with a character code, both fixed at construction.
 */
namespace ibex4.fonts
{
    class UnicodeMapping
    {
        private int glyphIdx;
        private int characterCode;

        public UnicodeMapping(int _glyphindex, int _charcode)
        {
            glyphIdx = _glyphindex;
            characterCode = _charcode;
        }
    }
}
