/*
 * Maps a letter to a font code and subsets the font using an object numberer.
 */
using ibex4.destinations.pdf;
using ibex4.formattingobjects.inline;

namespace ibex4.interfaces
{
    internal interface IUnicodeFont
    {
		int translate(FLetter letter);
        void subset(ObjectNumberer on);
	}
}
