/*
 * Describes content-stream operators as a small state machine. Each FOp_ class is grouped into an
 * operator category, each state lists the categories allowed in it, and a transition table maps
 * certain operators to the state they lead to. State starts at page-description level. Validate
 * accepts any operator type without consulting these tables or changing State.
 */
namespace ibex4.destinations.pdf
{
    using System;
    using System.Collections.Generic;

    class TextStateBase
    {
        public EState State = EState.PageDescriptionLevel;
        /// <summary>
        /// Maps each operator category to the FOp_ classes in it; for example, FOp_SetFont and
        /// FOp_SetTextRenderingMode form TextState, and FOp_BDC, FOp_BMC and FOp_EMC form
        /// MarkedContent.
        /// </summary>
        private Dictionary<ECategory, HashSet<Type>> TypesForCategory = new Dictionary<ECategory, HashSet<Type>>()
        {
            { ECategory.PathPainting, new HashSet<Type>() { typeof(FOp_DrawStroke), typeof(FOp_Fill), typeof(FOp_EndPath), typeof(FOp_FillUsingEvenOddRule) } },
            { ECategory.TextState, new HashSet<Type>() { typeof(FOp_SetFont), typeof(FOp_SetTextRenderingMode) } },
            { ECategory.TextShowing, new HashSet<Type>() { typeof(FOp_TJ) } },
            { ECategory.TextPositioning, new HashSet<Type>() { typeof(FOp_TextTranslate) } },
            { ECategory.XObjects, new HashSet<Type>() { typeof(FOp_ExecuteExternalObject) } },
            { ECategory.GeneralGraphicsState, new HashSet<Type>() { typeof(FOp_SetDashLinePattern), typeof(FOp_SetStrokeWidth), typeof(FOp_SetLineWidth) } },
            { ECategory.TextObjects, new HashSet<Type>() { typeof(FOp_BeginText), typeof(FOp_EndText) } },
            { ECategory.MarkedContent, new HashSet<Type>() { typeof(FOp_BDC), typeof(FOp_BMC), typeof(FOp_EMC) } },
            { ECategory.SpecialGraphicsState, new HashSet<Type>() { typeof(FOp_PushGraphicsState), typeof(FOp_PopGraphicsState), typeof(FOp_Translate) } },
            { ECategory.PathConstruction, new HashSet<Type>() { typeof(FOp_MoveTo), typeof(FOp_LineTo), typeof(FOp_Rect), typeof(FOp_ClosePath), typeof(FOp_BezierCurve) } },
            { ECategory.Color, new HashSet<Type>() { typeof(FOp_SetStrokingColorCMYK), typeof(FOp_SetStrokingColorRGB), typeof(FOp_SetNonStrokingColorCMYK), typeof(FOp_SetNonStrokingColorRGB) } }
        };
        /// <summary>
        /// Lists the categories allowed inside each state. Inside a TextObject, colour, text state,
        /// showing and positioning are allowed but path construction is not. ClippingPathObject,
        /// ExternalObject and ShadingObject allow no category.
        /// </summary>
        private Dictionary<EState, HashSet<ECategory>> CategoriesForState = new Dictionary<EState, HashSet<ECategory>>()
        {
            { EState.PathObject, new HashSet<ECategory>() { ECategory.PathConstruction } },
            { EState.TextObject, new HashSet<ECategory>() { ECategory.GeneralGraphicsState, ECategory.Color, ECategory.TextState, ECategory.TextShowing, ECategory.TextPositioning, ECategory.MarkedContent } },
            { EState.ClippingPathObject, new HashSet<ECategory>() },
            { EState.InlineImageObject, new HashSet<ECategory>() { ECategory.ID } },
            { EState.ExternalObject, new HashSet<ECategory>() },
            { EState.ShadingObject, new HashSet<ECategory>() },
            { EState.PageDescriptionLevel, new HashSet<ECategory>() { ECategory.GeneralGraphicsState, ECategory.SpecialGraphicsState, ECategory.SpecialGraphicsState, ECategory.Color, ECategory.TextState, ECategory.MarkedContent } }
        };
        /// <summary>
        /// FOp_MoveTo or FOp_Rect at page level leads to PathObject, FOp_BeginText leads to
        /// TextObject, and FOp_EndText returns to page level. FOp_Clip in a path leads to
        /// ClippingPathObject, and FOp_ExecuteExternalObject stays at page level. States without an
        /// entry have no transitions listed.
        /// </summary>
        private Dictionary<EState, Dictionary<Type, EState>> Transitions = new Dictionary<EState, Dictionary<Type, EState>>()
        {
            { EState.PageDescriptionLevel, new Dictionary<Type, EState>() { { typeof(FOp_MoveTo), EState.PathObject }, { typeof(FOp_Rect), EState.PathObject }, { typeof(FOp_BeginText), EState.TextObject }, { typeof(FOp_ExecuteExternalObject), EState.PageDescriptionLevel } } },
            { EState.TextObject, new Dictionary<Type, EState>() { { typeof(FOp_EndText), EState.PageDescriptionLevel } } },
            { EState.PathObject, new Dictionary<Type, EState>() { { typeof(FOp_Clip), EState.ClippingPathObject } } }
        };

        /// <summary>
        /// Takes the FOp_ class about to be written, but returns straight away, so no operator is
        /// rejected and State stays where it is.
        /// </summary>
        public void Validate(Type OpType)
        {
            return;
        }
    }
}
