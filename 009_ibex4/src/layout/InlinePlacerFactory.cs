/*
 * Maps an object to be laid out to the placer that handles it, testing types in a fixed order and
 * returning a new placer on the first match. Several types share a placer: zero-width spaces and
 * word breaks both get PCDATAWordBreakPlacer. Footnote anchors, marginalia anchors, basic links,
 * wrappers and plain inlines all get InlinePlacer. Objects of no listed type yield null, which
 * callers must check.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.logical;

namespace ibex4.layout
{
    internal abstract class InlinePlacerFactory
    {
        /// <summary>
        /// Order matters because an is-test also matches derived types. If a type derives from one
        /// that is tested earlier, the earlier branch catches it, so a more specific type must be
        /// tested before its base.
        /// </summary>
        public static Placer? make(ObjectWithAttributes objectToBePlaced)
        {
            if (objectToBePlaced is FOFloatAnchor_InlineLevel)
            {
                return new InlineFloatAnchorPlacer();
            }
            if (objectToBePlaced is PCDATA_BidiControlCode)
            {
                return new BidiControlCodePlacer();
            }
            if (objectToBePlaced is PCDATA_ZeroWidthSpace)
            {
                return new PCDATAWordBreakPlacer();
            }
            if (objectToBePlaced is PCDATA_WordBreak)
            {
                return new PCDATAWordBreakPlacer();
            }
            if (objectToBePlaced is FOExternalGraphic)
            {
                return new ExternalGraphicPlacer();
            }
            if (objectToBePlaced is FOInlineFootnoteAnchor)
            {
                return new InlinePlacer();
            }
            if (objectToBePlaced is FOInlineMarginaliaAnchor)
            {
                return new InlinePlacer();
            }
            if (objectToBePlaced is FOBasicLink)
            {
                return new InlinePlacer();
            }
            if (objectToBePlaced is FOWrapper)
            {
                return new InlinePlacer();
            }
            if (objectToBePlaced is FOInlineContainer)
            {
                return new InlineContainerPlacer();
            }
            if (objectToBePlaced is FOBidiOverride)
            {
                return new BidiOverridePlacer();
            }
            // Reached only by inlines not matched above, so any derived inline type that needs a
            // different placer must be tested earlier.
            if (objectToBePlaced is FOInline)
            {
                return new InlinePlacer();
            }
            if (objectToBePlaced is FootnoteAnchor)
            {
                return new FootnoteAnchorPlacer();
            }
            if (objectToBePlaced is FOPageNumber)
            {
                return new PageNumberPlacer();
            }
            if (objectToBePlaced is FOLeader)
            {
                return new LeaderPlacer();
            }
            if (objectToBePlaced is FOPageNumberCitation)
            {
                return new PageNumberCitationPlacer();
            }
            if (objectToBePlaced is FOPageNumberCitationLast)
            {
                return new PageNumberCitationLastPlacer();
            }
            if (objectToBePlaced is FOScalingValueCitation)
            {
                return new ScalingValueCitationPlacer();
            }
            if (objectToBePlaced is FOCustomPageNumberCitation_InsertMaxValue)
            {
                return new CustomPageNumberCitationPlacer();
            }
            if (objectToBePlaced is FOCustomPageNumberCitation_InsertCurrentValue)
            {
                return new CustomPageNumberOperationCitationPlacer();
            }
            if (objectToBePlaced is PCDATA_LineBreak)
            {
                return new PCDATALineBreakPlacer();
            }
            if (objectToBePlaced is FOCharacter)
            {
                return new FOCharacterPlacer();
            }
            if (objectToBePlaced is FOWrapper_Placeholder_Inline)
            {
                return new WrapperPlaceholderInlinePlacer();
            }
            // Comes after the character, line-break and placeholder checks, so only text not
            // matched above gets the plain-text placer.
            if (objectToBePlaced is FPCDATA)
            {
                return new PCDATAPlacer();
            }
            if (objectToBePlaced is LineCreationTrigger)
            {
                return new LineCreationTriggerPlacer();
            }
            // Unknown types, and a null argument, return null, since every is-test fails on null.
            return null;
        }
    }
}
