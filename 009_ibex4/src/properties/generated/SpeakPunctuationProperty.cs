/*
 * Ties the "speak-punctuation" name to its id; no starting value or default is defined in this
 * class.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class SpeakPunctuationProperty : Property
  {
	public static new String getPropertyName(){return "speak-punctuation";}
	public override int getId(){return Ids.SPEAK_PUNCTUATION;}

	public override string getName() {return getPropertyName();}
	public SpeakPunctuationProperty(FRenderingContext rc) : base(rc) {}
  }
}
