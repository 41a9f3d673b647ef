/*
 * Tracks the PDF content-stream state while page text and graphics are written, and emits
 * operators through the FOp_* classes, each one preceded by Validate with that operator's type.
 * The cached state covers whether a BT/ET text object is open, the current font, size and
 * overstrike flag, the stroke width, and the stroking and fill colors, so that repeated settings
 * are not written twice. Drawing helpers for lines, rectangles, images and paths wrap their work
 * in q/Q through pushGraphicsState. That call closes an open text object and returns whether it
 * was open, and the caller reopens text after popGraphicsState. Colors are mirrored on two stacks
 * that are pushed and popped alongside q/Q. A pop also clears the cached stroke width and font so
 * that the next setting is written again.
 */
using ibex4.color;
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.pathcomponents;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.destinations.pdf;

internal class FTextState : TextStateBase
{
    /// <summary>
    /// Mirrors the PDF graphics-state stack: pushColors appends one entry to each list on every
    /// push, and popGraphicsState takes the last entry back off.
    /// </summary>
    private ExtendedList<Object> _strokingColorStack = new();
    private ExtendedList<Object> _nonStrokingColorStack = new();
    /// <summary>
    /// Stands in for a null current color so the stacks can hold it; popGraphicsState compares the
    /// restored entry with == and maps this instance back to null.
    /// </summary>
    private static FOColour NULL_COLOR = ColorFactory.make("black");

    public FTextState()
    {
    }

    private FOColour? _defaultColor;
    /// <summary>
    /// The last colors written to the stream. Null means unknown, which makes the next set call
    /// write its operator whatever the color is.
    /// </summary>
    private FOColour? _current_non_stroking_color;
    private FOColour? _current_stroking_color;
    private static readonly float DEFAULT_RISE = 0;
    private float currentRise = DEFAULT_RISE;
    private const int SW_UNDEFINED = -1;
    /// <summary>
    /// Holds SW_UNDEFINED (-1) when the width in force is unknown, which makes the next
    /// setStrokeWidth call write its operator.
    /// </summary>
    private float _currentStrokeWidth = -1;
    /// <summary>
    /// True between a BT and its ET; pushGraphicsState, beginTextIfRequired and EndTextIfRequired
    /// all depend on this flag.
    /// </summary>
    private bool _inside_begin_text_end_text;
    /// <summary>
    /// Compared by reference in fontIsSameAsCurrent; popGraphicsState sets it to null so setFont
    /// writes the font again after a Q.
    /// </summary>
    private IPhysicalFont? _currentFont;
    private float _currentFontSize;
    private bool _currentBoldOverstrike;

    /// <summary>
    /// renderGraphicsPath runs components of these types in a first pass, so width and stroking
    /// color are set before any path-building component runs.
    /// </summary>
    private static HashSet<Type> PageDescripionLevelComponents = new HashSet<Type>() { typeof(SetWidthComponent), typeof(SetStrokingColorComponent)};

    public void outputKerned(FRenderingContext rc)
    {
        Validate(typeof(FOp_TJ));
        FOp_TJ.Execute(rc);
    }

    public void BDC(FRenderingContext rc, String InType, int MCID, String Alt)
    {
        Validate(typeof(FOp_BDC));
        FOp_BDC.Execute(rc, InType, MCID, Alt);
    }

    public void BDCForArtifact(FRenderingContext rc)
    {
        // Artifacts are opened with BMC rather than BDC, so no MCID or alternate text is passed.
        Validate(typeof(FOp_BMC));
        FOp_BMC.Execute(rc);
    }

    public void EMC(FRenderingContext rc)
    {
        Validate(typeof(FOp_EMC));
        FOp_EMC.Execute(rc);
    }

    private bool fontIsSameAsCurrent(IPhysicalFont newone, float fontSize, bool boldOverstrike)
    {
        if (_currentFont == newone && _currentFontSize == fontSize && _currentBoldOverstrike == boldOverstrike)
            return true;
        return false;
    }

    public void setFont(FRenderingContext rc, IPhysicalFont newone, float fontSize, bool bold_overstrike)
    {
        // The font operator is written only when the font instance, the size or the overstrike
        // flag changes.
        if (!fontIsSameAsCurrent(newone, fontSize, bold_overstrike))
        {
            _currentFont = newone;
            _currentFontSize = fontSize;
            _currentBoldOverstrike = bold_overstrike;

            Validate(typeof(FOp_SetFont));
            FOp_SetFont.Execute(rc, newone.getUniqueName(), fontSize);
        }


        // Bold is simulated with rendering mode 2 (fill then stroke) and a 0.2 line width. The
        // stroke color is copied from the fill color so the outline matches the glyphs. This block
        // runs even when the font is unchanged, and the width is written through FOp_SetLineWidth
        // without updating _currentStrokeWidth. popShimFont returns the mode to 0.
        if (bold_overstrike)
        {
            Validate(typeof(FOp_SetTextRenderingMode));
            FOp_SetTextRenderingMode.Execute(rc, 2);
            Validate(typeof(FOp_SetLineWidth));
            FOp_SetLineWidth.Execute(rc, 0.2f);

            if (_current_non_stroking_color != null)
            {
                setStrokingColor(rc, _current_non_stroking_color);
            }
        }
    }

    public void textMoveTo(FRenderingContext rc, float x, float y, bool inverted)
    {
        // Builds a pure translation; for example x=100, y=200 gives [1 0 0 1 100 200].
        FTransform trans = new FTransform(1, 0,
            0, 1,
            x, y);
        // Inverted text flips the vertical axis, so the same call gives [1 0 0 -1 100 200].
        if (inverted)
        {
            trans.m22 = -1;
        }

        Validate(typeof(FOp_TextTranslate));
        FOp_TextTranslate.Execute(rc,  trans);
    }

    public void
        handleUnderline(FRenderingContext rc,
            int offset_to_bottom_of_text,
            int allocation_offset_start_edge,
            int offsetOfUnderlineMps,
            int widthOfTextMPS,
            int heightOfUnderlineMps,
            FOColour? color)
    {
        handleOverOrUnderline(rc, offset_to_bottom_of_text, allocation_offset_start_edge, offsetOfUnderlineMps,
            widthOfTextMPS, heightOfUnderlineMps, color);
    }


    public void
        handleOverline(FRenderingContext rc,
            int offset_to_bottom_of_text,
            int allocation_offset_start_edge,
            int offsetMps,
            int widthOfTextMPS,
            int heightMps,
            FOColour? color)
    {
        handleOverOrUnderline(rc, offset_to_bottom_of_text, allocation_offset_start_edge, offsetMps, widthOfTextMPS,
            heightMps, color);
    }

    private void handleOverOrUnderline(FRenderingContext rc,
        int offset_to_bottom_of_text,
        int allocation_offset_start_edge,
        int offsetOfUnderlineMps,
        int allocation_inline_progression_dimension,
        int heightMps, FOColour? color)
    {
        // The baseline origin is at y=0 and the line sits below the text bottom. For example,
        // bottom 2000 and offset 500 give y=-2500, and a start edge of 1000 with width 30000 gives
        // a line from x=1000 to x=31000.
        int startY =
            -offset_to_bottom_of_text - offsetOfUnderlineMps;
        int endY = startY;
        int startX =
            allocation_offset_start_edge;
        int endX =
            startX + allocation_inline_progression_dimension;
        // Push closes any open text object; the matching reopenText comes only after the pop, so
        // BT is written outside the saved state.
        bool didPushState = pushGraphicsState(rc);

        if (color != null)
        {
            setStrokingColor(rc, color);
        }

        // The stroke width equals the decoration height, so a single stroked segment draws the
        // whole band.
        setStrokeWidth(rc, heightMps);
        moveTo(rc, startX, startY);
        lineTo(rc, endX, endY, heightMps);
        popGraphicsState(rc);
        if (didPushState)
            reopenText(rc);
    }

    public void handleStrikethrough(FRenderingContext rc,
        int offset_to_bottom_of_text,
        int allocation_offset_start_edge,
        float fontSize,
        int strikethroughOffset,
        int widthOfTextMPS,
        int heightOfUnderlineMps,
        FOColour? color)
    {
        // Here the offset is added, so a positive strikethroughOffset raises the line above the
        // text bottom. For example, bottom 2000 and offset 800 give y=-1200.
        int startY =
            -offset_to_bottom_of_text
            + strikethroughOffset;
        int endY = startY;
        int startX =
            allocation_offset_start_edge;
        int endX =
            startX + widthOfTextMPS;


        bool didPushState = pushGraphicsState(rc);

        if (color != null)
        {
            setStrokingColor(rc, color);
        }

        setStrokeWidth(rc, heightOfUnderlineMps);
        moveTo(rc, startX, startY);
        lineTo(rc, endX, endY, heightOfUnderlineMps);
        popGraphicsState(rc);

        if (didPushState)
            reopenText(rc);
    }


    public void moveTo(FRenderingContext rc, int X, int Y)
    {
        Validate(typeof(FOp_MoveTo));
        FOp_MoveTo.Execute(rc,  X, Y);
    }


    public void rect(FRenderingContext rc, int left, int top,
        int width, int height)
    {
        Validate(typeof(FOp_Rect));
        FOp_Rect.Execute(rc, left, top, width, height);
    }

    public void setStrokeWidth(FRenderingContext rc, int widthMps)
    {
        // Skips writing only when a width is known and equal to the request. After a pop the cache
        // is -1, so the first call always writes.
        if ((((_currentStrokeWidth != SW_UNDEFINED) && widthMps == _currentStrokeWidth))) return;
        _currentStrokeWidth = widthMps;

        Validate(typeof(FOp_SetStrokeWidth));
        FOp_SetStrokeWidth.Execute(rc, widthMps);
    }

    public void setStrokeWidthF(FRenderingContext rc, float widthMps)
    {
        if ((((_currentStrokeWidth != SW_UNDEFINED) && widthMps == _currentStrokeWidth))) return;
        _currentStrokeWidth = widthMps;

        Validate(typeof(FOp_SetStrokeWidth));
        FOp_SetStrokeWidth.Execute(rc,  widthMps);
    }

    /// <summary>
    /// This overload strokes at once; the two-argument overload only extends the current path.
    /// </summary>
    public void lineTo(FRenderingContext rc, int xMps, int yMps, int widthMps)
    {
        Validate(typeof(FOp_LineTo));
        FOp_LineTo.Execute(rc, xMps, yMps);

        Validate(typeof(FOp_DrawStroke));
        FOp_DrawStroke.Execute(rc);
    }

    public void lineTo(FRenderingContext rc, int xMps, int yMps)
    {
        Validate(typeof(FOp_LineTo));
        FOp_LineTo.Execute(rc, xMps, yMps);
    }

    public void reset(FRenderingContext rc)
    {
    }

    public bool pushGraphicsState(FRenderingContext rc)
    {
        return pushGraphicsState(rc, false);
    }

    private void pushColors()
    {
        // Null colors are stored as the sentinel so that each stack entry is a real color object.
        if (_current_stroking_color == null)
            _strokingColorStack.push_back(NULL_COLOR);
        else
            _strokingColorStack.push_back(_current_stroking_color);

        if (_current_non_stroking_color == null)
            _nonStrokingColorStack.push_back(NULL_COLOR);
        else
            _nonStrokingColorStack.push_back(_current_non_stroking_color);
    }

    public bool pushGraphicsState(FRenderingContext rc, bool ignore_state)
    {
        // Reports whether a text object was open before the call. With ignore_state true the text
        // is left open but the result is still true, and callers that reopen on true will then
        // write a second BT.
        bool return_me = _inside_begin_text_end_text;

        if (!ignore_state && _inside_begin_text_end_text)
        {
            Validate(typeof(FOp_EndText));
            FOp_EndText.Execute(rc);
            _inside_begin_text_end_text = false;
        }

        Validate(typeof(FOp_PushGraphicsState));
        FOp_PushGraphicsState.Execute(rc);
        pushColors();
        return return_me;
    }

    public void popGraphicsState(FRenderingContext rc)
    {
        Validate(typeof(FOp_PopGraphicsState));
        FOp_PopGraphicsState.Execute(rc);

        // An empty stack leaves the color null, that is unknown, so the next set call writes it.
        if (_strokingColorStack.size() > 0)
        {
            _current_stroking_color = (FOColour)_strokingColorStack.last();
            if (_current_stroking_color == NULL_COLOR)
                _current_stroking_color = null;
            _strokingColorStack.remove_last();
        }
        else
            _current_stroking_color = null;

        if (_nonStrokingColorStack.size() > 0)
        {
            _current_non_stroking_color = (FOColour)_nonStrokingColorStack.last()!;
            if (_current_non_stroking_color == NULL_COLOR)
                _current_non_stroking_color = null;
            _nonStrokingColorStack.remove_last();
        }
        else
            _current_non_stroking_color = null;

        // Q restores the line width and font to values this class did not record, so both caches
        // are cleared to force the next settings to be written.
        _currentStrokeWidth = SW_UNDEFINED;
        _currentFont = null;
    }

    public void invokeObject(FRenderingContext rc, Name name, int xMps, int yMps)
    {
        // Uses a size of 1000 by 1000 in each direction.
        invokeObject(rc, name, xMps, yMps, 1000, 1000);
    }

    public void invokePossiblyClippedImage(FRenderingContext rc, Name name, FTransform transform, int image_width_mps, int image_height_mps, ClipRect clip_rect)
    {
        // Zero dimensions become 1 so the scaling matrix built from them is never singular.
        if (image_width_mps == 0)
        {
            image_width_mps = 1;
        }

        if (image_height_mps == 0)
        {
            image_height_mps = 1;
        }
        
        if (clip_rect == null)
        {
            invokeUnclippedImage(rc, name, transform, image_width_mps, image_height_mps);
            return;
        }

        invokeClippedImage(rc, name, transform, image_width_mps, image_height_mps, clip_rect);
        
    }
    
    private void invokeClippedImage(FRenderingContext rc, Name name, FTransform transform, int image_width_mps, int image_height_mps, ClipRect clip_rect)
    {
        // Local 1x1 -> absolute placed rect (no AO re-application at composition)
        FTransform composed = new FTransform(transform.m11, transform.m12, transform.m21, transform.m22, transform.dx, transform.dy);
        FTransform imageSpace = new FTransform(image_width_mps / 1000.0f, 0, 0, image_height_mps / 1000.0f, 0, 0);
        composed.MultiplyInPlace(imageSpace.m11, imageSpace.m12, imageSpace.m21, imageSpace.m22, imageSpace.dx, imageSpace.dy);

        new FTransform(composed.m11, composed.m12, composed.m21, composed.m22, composed.dx, composed.dy, null);

        // Order matters: the placement transform comes first, then the clip in that space, then
        // the scale to image size, then the XObject. The final pop removes the clip and both
        // transforms together.
        bool didPushState = pushGraphicsState(rc);
        Validate(typeof(FOp_Translate));
        FOp_Translate.Execute(rc, transform);

        ClippingPath clip_path = new ClippingPath(rc);
        // The height is negated so the clip rectangle extends downward from its top edge.
        clip_path.rect(clip_rect.left,clip_rect.top,clip_rect.inline_progression_dimension,-clip_rect.block_progression_dimension).clip();


        // The NoStackOperations variant adds no q/Q of its own, so the clip stays in force for the
        // image drawn inside this saved state.
        renderGraphicsPathNoStackOperations(rc,clip_path, null);
        
        // Dividing by 1000 turns millipoints into a scale; for example a width of 72000 becomes
        // 72.
        translate(rc, imageSpace);
        Validate(typeof(FOp_ExecuteExternalObject));
        FOp_ExecuteExternalObject.Execute(rc, name);
        popGraphicsState(rc);

        if (didPushState)
            reopenText(rc);
    }

    private void invokeUnclippedImage(FRenderingContext rc, Name name, FTransform transform, int image_width_mps, int image_height_mps)
    {
        // A null transform draws nothing and touches no state.
        if (transform == null)
        {
            return;
        }

        // Local 1x1 -> absolute placed rect (no AO re-application at composition)
        FTransform composed = new FTransform(transform.m11, transform.m12, transform.m21, transform.m22, transform.dx, transform.dy);
        // Combines the placement transform with a scale of width/1000 by height/1000; for example
        // 50000 by 20000 scales by 50 and 20.
        composed.MultiplyInPlace(image_width_mps / 1000.0f, 0, 0, image_height_mps / 1000.0f, 0, 0);

        bool didPushState = pushGraphicsState(rc);
        translate(rc, composed);
        Validate(typeof(FOp_ExecuteExternalObject));
        FOp_ExecuteExternalObject.Execute(rc, name);
        popGraphicsState(rc);

        if (didPushState)
            reopenText(rc);
    }
    

    public void invokeObject(FRenderingContext rc, Name name, int xPosMps, int yPosMps, int xSizeMps, int ySizeMps)
    {
        bool didPushState = pushGraphicsState(rc);

        // Scale and position are given in millipoints and passed to ExecuteFromMPS, unlike the
        // image paths, which divide by 1000 themselves.
        FTransform trans = new FTransform(xSizeMps, 0,
            0, ySizeMps,
            xPosMps, yPosMps);
        Validate(typeof(FOp_Translate));
        FOp_Translate.ExecuteFromMPS(rc, trans);
        Validate(typeof(FOp_ExecuteExternalObject));
        FOp_ExecuteExternalObject.Execute(rc, name);
        popGraphicsState(rc);
        if (didPushState)
            reopenText(rc);
    }

    public void translate(FRenderingContext rc, FTransform transform)
    {
        Validate(typeof(FOp_Translate));
        FOp_Translate.Execute(rc, transform);
    }

    public void graphicsFilledRectangle(FRenderingContext rc, int x1Mps, int y1Mps, int widthMps, int heightMps,
        FOColour? color)
    {
        bool didPushState = pushGraphicsState(rc);
        // A null color writes nothing here, so the fill uses whatever fill color is already in
        // force.
        setNonStrokingColor(rc, color);
        Validate(typeof(FOp_Rect));
        // The negated height makes the rectangle extend downward. For example, y1=10000 with
        // height 2000 covers y from 8000 to 10000.
        FOp_Rect.Execute(rc, x1Mps, y1Mps, widthMps, -heightMps);
        Validate(typeof(FOp_Fill));
        FOp_Fill.Execute(rc);
        popGraphicsState(rc);
        if (didPushState)
            reopenText(rc);
    }

    private void reopenText(FRenderingContext rc)
    {
        Validate(typeof(FOp_BeginText));
        FOp_BeginText.Execute(rc);
        _inside_begin_text_end_text = true;
    }


    public void beginText(FRenderingContext rc)
    {
        Validate(typeof(FOp_BeginText));
        FOp_BeginText.Execute(rc);
        _inside_begin_text_end_text = true;
    }

    public void setHorizontalScaling(FRenderingContext rc, float scale)
    {
        Validate(typeof(FOp_SetHorizontalScaling));

        FOp_SetHorizontalScaling.Execute(rc, scale);
    }

    public void beginTextIfRequired(FRenderingContext rc)
    {
        // Idempotent: a second call while inside BT writes nothing.
        if (!_inside_begin_text_end_text)
        {
            Validate(typeof(FOp_BeginText));
            FOp_BeginText.Execute(rc);
            _inside_begin_text_end_text = true;
        }
    }

    public void endText(FRenderingContext rc)
    {
        Validate(typeof(FOp_EndText));
        FOp_EndText.Execute(rc);
        _inside_begin_text_end_text = false;
    }

    public void EndTextIfRequired(FRenderingContext rc)
    {
        if (_inside_begin_text_end_text)
        {
            endText(rc);
        }
    }

    public void stroke(FRenderingContext rc)
    {
        Validate(typeof(FOp_DrawStroke));
        FOp_DrawStroke.Execute(rc);
    }

    public void closePath(FRenderingContext rc)
    {
        Validate(typeof(FOp_ClosePath));
        FOp_ClosePath.Execute(rc);
    }

    public void ClipAndEnd(FRenderingContext rc)
    {
        Validate(typeof(FOp_Clip));
        FOp_Clip.Execute(rc);
        Validate(typeof(FOp_EndPath));
        FOp_EndPath.Execute(rc);
    }

    public void ClipNoEnd(FRenderingContext rc)
    {
        Validate(typeof(FOp_Clip));
        FOp_Clip.Execute(rc);
    }

    public void fill(FRenderingContext rc)
    {
        Validate(typeof(FOp_Fill));
        FOp_Fill.Execute(rc);
    }

    public void fillUsingEvenOddRule(FRenderingContext rc)
    {
        Validate(typeof(FOp_FillUsingEvenOddRule));
        FOp_FillUsingEvenOddRule.Execute(rc);
    }

    public void bezierCurveToMps(FRenderingContext rc, int xMps, int yMps, XY control1, XY control2)
    {
        bezierCurveToMpsNoWidth(rc, xMps, yMps, control1, control2);
        rc.cr();
    }

    private void bezierCurveToMpsNoWidth(FRenderingContext rc, int xMps, int yMps, XY control1, XY control2)
    {
        Validate(typeof(FOp_BezierCurve));
        FOp_BezierCurve.Execute(rc,  control1.ax, control1.ay, control2.ax, control2.ay, xMps, yMps);
    }

    public void renderGraphicsPath(FRenderingContext rc, FPointPath path, FTransform transform)
    {
        ExtendedList<PathComponent> points = path.getPoints();
        // Fewer than two components draws nothing and leaves the graphics state unchanged.
        if (points.Count < 2)
        {
            return;
        }

        bool no_push = false;

        // A leading NoPushPathComponent suppresses the outer q/Q and any text reopening, so the
        // path's effects stay in the caller's state.
        if (points.first() is NoPushPathComponent)
            no_push = true;
        bool inside_text = false;
        if (!no_push)
            inside_text = pushGraphicsState(rc);

        if (transform != null)
        {
            // The transform gets its own nested save so the pop at the end of the method undoes it
            // before the outer pop.
            pushGraphicsState(rc);
            translate(rc, transform);
        }

        // Two passes put width and stroking color first and leave the remaining components in list
        // order. For example, [MoveTo, LineTo, SetWidth] runs as SetWidth, MoveTo, LineTo.
        foreach (var p in points)
        {
            if (PageDescripionLevelComponents.Contains(p.GetType()))
                p.Execute(rc,  path, this);
        }

        foreach (var p in points)
        {
            if (!PageDescripionLevelComponents.Contains(p.GetType()))
                p.Execute(rc,  path, this);
        
        }
        
        if (transform != null) popGraphicsState(rc);

        if (!no_push)
        {
            popGraphicsState(rc);
            if (inside_text)
                reopenText(rc);
        }
    }

    public void renderGraphicsPathNoStackOperations(FRenderingContext rc, FPointPath path, FTransform transform)
    {
        ExtendedList<PathComponent> points = path.getPoints();
        if (points.Count < 2)
        {
            return;
        }

        // Without a push, this transform and everything the components set remain in force for the
        // caller.
        if (transform != null)
        {
            translate(rc, transform);
        }

        foreach (var p in points)
        {
            p.Execute(rc, path,  this);
        }
    }


    public void popShimFont(FRenderingContext rc)
    {
        Validate(typeof(FOp_SetTextRenderingMode));
        FOp_SetTextRenderingMode.Execute(rc, 0);
    }

    public void setNonStrokingColor(FRenderingContext rc, FOColour? color)
    {
        if (color == null)
        {
            return;
        }

        // Writes only when the color differs by Equals from the cached one. Color spaces other
        // than CMYK and RGB write no operator, yet the cache is still updated to the new color.
        if (_current_non_stroking_color == null || !_current_non_stroking_color.Equals(color))
        {
            EDocumentColorSpace cs = rc.getDocumentColorSpace();
            if (cs == EDocumentColorSpace.CMYK)
            {
                Validate(typeof(FOp_SetNonStrokingColorCMYK));
                FOp_SetNonStrokingColorCMYK.Execute(rc, color);
            }
            else if (cs == EDocumentColorSpace.RGB)
            {
                Validate(typeof(FOp_SetNonStrokingColorRGB));
                FOp_SetNonStrokingColorRGB.Execute(rc, color);
            }

            _current_non_stroking_color = color;
        }
    }


    public void setStrokingColor(FRenderingContext rc, FOColour? color)
    {
        if (color == null)
        {
            return;
        }

        if (_current_stroking_color == null || !_current_stroking_color.Equals(color))
        {
            EDocumentColorSpace cs = rc.getDocumentColorSpace();
            if (cs == EDocumentColorSpace.CMYK)
            {
                Validate(typeof(FOp_SetStrokingColorCMYK));
                FOp_SetStrokingColorCMYK.Execute(rc, color);
            }
            else if (cs == EDocumentColorSpace.RGB)
            {
                Validate(typeof(FOp_SetStrokingColorRGB));
                FOp_SetStrokingColorRGB.Execute(rc, color);
            }

            _current_stroking_color = color;
        }
    }

    /// <summary>
    /// Sets both cached colors without writing an operator and pushes them as an extra stack entry.
    /// A pop without a matching push therefore restores these defaults instead of null.
    /// </summary>
    protected void setDefaultColor(FOColour color)
    {
        _defaultColor = color;
        _current_stroking_color = color;
        _current_non_stroking_color = color;


        pushColors();
    }


    /// <summary>
    /// Clearing both caches makes the next setStrokingColor and setNonStrokingColor calls write
    /// their operators.
    /// </summary>
    public void forceWritingOfFirstColor()
    {
        this._current_non_stroking_color = null;
        this._current_stroking_color = null;
    }

    public void offsetBetweenWords(FRenderingContext rc, float offset)
    {
        // A zero offset writes nothing; otherwise the value is written negated between spaces, so
        // 250 appears as -250.
        if (offset == 0)
            return;

        rc.space();
        rc.write(-offset);
        rc.space();
    }
}
