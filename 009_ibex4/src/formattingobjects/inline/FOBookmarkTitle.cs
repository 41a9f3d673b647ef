using System.Text;
using ibex4.renderer;
using ibex4.constants;
using ibex4.layout;
using ibex4.interfaces;

namespace ibex4.formattingobjects.inline;

/*
 * The PDF Bookmark actual title may have inline stuff in it. We use this to extract
 * it, but never create a FORenderObject for the contents
 */

internal class FOBookmarkTitle : FormattingObject, ITextDestination
{
	/// <summary>
	/// Text is only collected here. Nothing is laid out or rendered for the title.
	/// </summary>
	private StringBuilder _accumulated_text = new StringBuilder();
	public FOBookmarkTitle (FRenderingContext rc) : base (rc) { }

	public override bool getAllowsText()
	{
		return true;
	}

	public string extractTextFromChildElements()
	{
		return _accumulated_text.ToString();
	}

	public void
	push_back (FInlineLevelNode node)
	{
		// Nodes that cannot supply text are dropped without notice.
		if (node is IExtractable)
		{
			IExtractable extractable = (IExtractable) node;
			_accumulated_text.Append (
				extractable.extractTextFromChildElements());
		}
	}

	public override bool getCanContainInlineLevelChildren()
	{
		return false; // if true, it'll create renderobjects
	}

	public override bool getCanContainCharacterData()
	{
		return true;
	}

	public ibex4.logical.ObjectWithAttributes getLastChild()
	{
		return null;
	}

	/// <summary>
	/// Linefeeds are ignored and whitespace is collapsed, so the title comes out as one line of
	/// text.
	/// </summary>
	public EWhitespaceTreatment getWhitespaceTreatment()
	{
		return EWhitespaceTreatment.ignore_if_surrounding_linefeed;
	}

	public ELinefeedTreatment getLinefeedTreatment()
	{
		return ELinefeedTreatment.ignore;
	}

	public EWhitespaceCollapse getWhitespaceCollapse()
	{
		return EWhitespaceCollapse.collapse;
	}

	public bool getEndsWithInlineElementsWhichWillMakeAnInline()
	{
		return true;
	}
}
