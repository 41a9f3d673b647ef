using ibex4.interfaces;

using ibex4.constants;
using ibex4.collections;
using ibex4.formattingobjects.inline;

namespace ibex4.destinations.pdf.writers {
internal class WordBreakWriter : WordWriter {
	/// <summary>
	/// A single-letter break makes text only when the word break asks for a text object. Zero
	/// letters only marks a break opportunity.
	/// </summary>
	public override void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {

		var WordBreak = obj as PCDATA_WordBreakBase;
		if (WordBreak == null)  return;

		int letterCount = WordBreak.getLetterCount();
		bool actuallyNeedsTextObject = false;
		if (letterCount != 0) {
			// Otherwise we're just breaking expressing an opportunity to break - but no hyphen is written.
			if (letterCount >= 1) {
				if (WordBreak.getLetterCount() > 1) {
					actuallyNeedsTextObject = true;
				} else if (WordBreak.getShouldCreateTextObject(adapter.getRC())) {
					actuallyNeedsTextObject = true;
				}
			}
		}

		// Write background color, even if it's not text.
		if (WordBreak.background_color != null && !WordBreak.background_color.getIsTransparent()) actuallyNeedsTextObject = true;
		if (actuallyNeedsTextObject) {
			base.Write(adapter, stack, tstack, obj, add_objects, pass_type);
		}
	}
}
}
