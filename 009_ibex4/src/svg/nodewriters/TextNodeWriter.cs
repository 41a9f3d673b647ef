/*
 * Lays out and writes SVG text elements. Write pushes the transform and clip, then replaces tref
 * children with copies of the spans they reference and normalises the text. PositionChildren
 * advances one insertion point across the spans. The spans are then grouped into chunks that break
 * at each absolute x or y, and text-anchor is applied per chunk. On the pass whose z_index
 * matches, text that needs shaping goes through bidi reordering and optional Arabic shaping and is
 * anchored again, and the reordered spans replace the children before they are written.
 */
using HarfBuzzSharp;
using ibex4.bidi;
using ibex4.constants;
using ibex4.creation;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.logging;
using ibex4.renderer;
using ibex4.svg.nodes;
using ibex4.svg.paths;
using ibex4.svg.properties;
using ibex4.utils.helpers;

namespace ibex4.svg.nodewriters
{

    internal class TextNodeWriter : FNodeWriter
    {


        /// <summary>
        /// Builds a list in which each tref child is replaced by its expanded tspans and other
        /// children keep their order. The result replaces the contents of the node's own child
        /// list.
        /// </summary>
        private void expandTrefElements(TextNode node)
        {
            // With no children, there is nothing to expand.
            ExtendedList<FSvgNode> children = node.getChildren();
            if (ExtendedList<FSvgNode>.empty(children))
            {
                return;
            }
            ExtendedList<FSvgNode> newChildren = new ExtendedList<FSvgNode>();
            foreach (FSvgNode child in children)
            {
                // A tref that resolves to no spans is dropped from the list entirely.
                if (child is TRefNode tRefNode)
                {
                    ExtendedList<FSvgNode> expanded = expandTrefElement(tRefNode);
                    if (!ExtendedList<FSvgNode>.empty(expanded))
                    {
                        newChildren.add_range(expanded);
                    }
                }
                else
                {
                    newChildren.push_back(child);
                }
            }
            // The node's existing list object is emptied and refilled rather than replaced.
            children.clear();
            children.add_range(newChildren);
        }

        private ExtendedList<FSvgNode> expandTrefElement(TRefNode node)
        {
            ExtendedList<FSvgNode> tspans = new ExtendedList<FSvgNode>();
            string url = node.getString("xlink:href");
            if (url == null)
            {
                return tspans;
            }
            // Only the leading "#" is removed, so "#t1" looks up the id "t1". A lone "#" leaves an
            // empty id and yields no spans.
            url = StringHelper.removeLeading(url, "#");
            if (url.Length == 0)
            {
                return tspans;
            }
            bool ok = false;
            SvgInfo info = node.getInfo();
            if (info != null)
            {
                SvgTree preProcessTree = info.tree;
                if (preProcessTree != null)
                {
                    TextNode sourceTextNode = preProcessTree.findTextNode(url);
                    if (sourceTextNode != null)
                    {
                        ExtendedList<FSvgNode> srcChildren = sourceTextNode.getChildren();
                        if (ExtendedList<FSvgNode>.empty(srcChildren))
                        {
                            return tspans;
                        }
                        // Only TSpanNode children of the source are copied. Other kinds of child
                        // are skipped.
                        foreach (FSvgNode child in srcChildren)
                        {
                            if (child is TSpanNode srcSpan)
                            {
                                // Each copied span is added to tspans in source order, under the tref
                                // so that it takes the tref's and the text's properties.
                                TSpanNode sp2 = new TSpanNode();
                                sp2.append(srcSpan.getBuffer());
                                sp2.setParent(node);
                                tspans.push_back(sp2);

                            }
                        }
                        // This is set once the source text node is found, even if no span was
                        // copied. The warning below is logged only when the href cannot be
                        // resolved.
                        ok = true;
                    }
                }
            }
            if (!ok)
            {
                Logger.getLogger().warning("failed to find text node for xlink:href=\"" + url + "\"");
            }
            return tspans;
        }

        /// <summary>
        /// One insertion point starts at the text's x and y and is shared by all spans in turn, so
        /// each span begins where the previous one ended.
        /// </summary>
        private void PositionChildren(TextNode node)
        {
            FRenderingContext rc = node.getInfo().rc;
            ExtendedList<FSvgNode> children = node.getChildren();
            if (ExtendedList<FSvgNode>.empty(children))
            {
                return;
            }
            SvgPoint text_insert_point = new SvgPoint(node.getX(), node.getY());
            foreach (FSvgNode child in children)
            {
                if (child is TSpanNode)
                {
                    PositionChild(rc, node, (TSpanNode)child, text_insert_point);
                }
            }
        }

        /// <summary>
        /// Mutates text_insert_point in place. Absolute x or y replace the coordinate first, then
        /// dx or dy add to it (x=10 with dx=2 gives 12). Both baseline shifts are subtracted only
        /// for the point stored on the span and then added back, so a shift never carries into the
        /// next span. Finally x advances by the measured width. Example: point (10,20), super at
        /// 10pt gives a shift of 6, so y is stored as 14, restored to 20, and a width of 30000
        /// moves x to 40.
        /// </summary>
        public void PositionChild(FRenderingContext rc, TextNode text_node, TSpanNode tspan, SvgPoint text_insert_point)
        {
            if (tspan.getHasX())
            {
                text_insert_point.x = tspan.getX();
            }
            if (tspan.getHasY())
            {
                text_insert_point.y = tspan.getY();
            }
            if (tspan.getHasDX())
            {
                text_insert_point.x += tspan.getDX();
            }
            if (tspan.getHasDY())
            {
                text_insert_point.y += tspan.getDY();
            }
            float baseline_shift1 = getBaselineShift(rc, text_node);
            float baseline_shift = getBaselineShift(rc, tspan);
            // The text node's shift and the span's own shift are both applied. A positive shift
            // lowers y, which in SVG's downward y axis moves the glyphs up.
            text_insert_point.y -= baseline_shift1;
            text_insert_point.y -= baseline_shift;
            tspan.setCalculatedInsertionPoint(text_insert_point.x, text_insert_point.y);

            if (text_node!= null)
            {
                int children_count = text_node.getChildren().size();
                // textLength is forced onto the span only when the text has exactly one child.
                if(children_count == 1 && text_node.getHas("textLength"))
                {
                    NumericProperty text_length = text_node.getTextLength();
                    if (text_length != null)
                    {
                        tspan.forced_length = text_length;
                    }
                }
            }

            text_insert_point.y += baseline_shift1;
            text_insert_point.y += baseline_shift;
            float tspan_length_mps = FIbexGraphicsPath.MeasureTextMps(rc, tspan, tspan.getBuffer());
            tspan.setCalculatedLengthMps(tspan_length_mps);
            // The measured width is divided by 1000 to give points before it advances x.
            float tspan_length_pts = tspan_length_mps * 0.001f;
            text_insert_point.x += tspan_length_pts;
        }

        /// <summary>
        /// Returns the shift in points. "50%" at a 12pt font gives 6, "sub" gives -0.6 times the
        /// size and "super" gives +0.6 times the size. Any other value is parsed as a plain number.
        /// Percentages and keywords use the font size of the text node, so a span uses its nearest
        /// ancestor TextNode.
        /// </summary>
        private float getBaselineShift(FRenderingContext rc, FSvgNode node)
        {
            string baseline_shift = node.getString("baseline-shift", "baseline");
            if (baseline_shift == null || "baseline".Equals(baseline_shift))
            {
                return 0;
            }
            baseline_shift = baseline_shift.Trim();
            SvgFontData fontData;
            if (node is TextNode)
            {
                fontData = FSvgRenderer.getFontHandleAndFontSize(rc, node);
            }
            else if (node is TSpanNode)
            {
                TextNode parentTextNode = null;
                // Walks up the parents to the nearest TextNode. A span with no such ancestor gets
                // no shift.
                for (FSvgNode parent = node.getParentNode(); parent != null; parent = parent.getParentNode())
                {
                    if (parent is TextNode t)
                    {
                        parentTextNode = t;
                        break;
                    }
                }
                if (parentTextNode == null)
                {
                    return 0;
                }
                fontData = FSvgRenderer.getFontHandleAndFontSize(rc, parentTextNode);
            }
            else
            {
                return 0;
            }

            // this is the size expressed as the user would see it in point size
            // E.g. 14.0f for Times New Roman
            float font_size_pts = fontData.font_size_pts;

            // expand as a percentage e.g. "12.2%"
            float rc_val = 0;
            if (baseline_shift.EndsWith("%"))
            {
                baseline_shift = StringHelper.removeLast(baseline_shift, 1);
                rc_val = SvgRect.parseToFloat(baseline_shift) / 100.0f * font_size_pts;
            }
            // expand as subscript e.g. 'sub'
            else if ("sub".Equals(baseline_shift))
            {
                // use a heuristic 60%...
                rc_val = -0.6f * font_size_pts;
            }
            // expand as superscript e.g. 'super'
            else if ("super".Equals(baseline_shift))
            {
                // use a heuristic 60%...
                rc_val = 0.6f * font_size_pts;
            }
            // expand 'baseline'
            else if ("baseline".Equals(baseline_shift))
            {
                // Reached only when the value had whitespace around "baseline", since the
                // untrimmed value was already handled above.
                rc_val = 0;
            }
            else
            {
                rc_val = SvgRect.parseToFloat(baseline_shift);
            }
            return rc_val;
        }

        /// <summary>
        /// Linear search. A null array returns false.
        /// </summary>
        private bool ArrayContains(int[] array, int value)
        {
            if (array == null) return false;
            for (int j = 0; j < array.Length; j++)
            {
                if (array[j] == value) return true;
            }
            return false;
        }

        /// <summary>
        /// Makes one letter per character of each span, recording its bidi type and font size, and
        /// runs the reference algorithm over all letters as one paragraph. It then rebuilds the
        /// span list in visual order. When a span's letters become non-contiguous, further runs
        /// from that span go into clones. The result is laid out left to right from the text's x,
        /// and for rtl text the whole run is shifted left by its total width.
        /// </summary>
        public ExtendedList<TSpanNode> BidiTSpans(FRenderingContext rc, TextNode textNode, ExtendedList<TSpanNode> tspans, int bidi_start_embedding_level)
        {
            ExtendedList<EBidiType> bidiTypeList = new ExtendedList<EBidiType>();
            ExtendedList<object> tspanList = new ExtendedList<object>();
            ExtendedList<FLetter> letters = new ExtendedList<FLetter>();
            ExtendedList<int> paragraphEmbeddingLevels = new ExtendedList<int>();
            BidiTypeResolver resolver = new BidiTypeResolver();
            // The block is used only as scratch, to turn each span's font properties into a
            // resolved font size.
            FOBlock blk = new FOBlock(rc);

            foreach (TSpanNode tspan in tspans)
            {
                if (!(tspan is StyleNode))
                {
                    // Each span's letter list is rebuilt from its buffer, so letters from an
                    // earlier run are discarded.
                    tspan.letters.clear();
                    string buffer = tspan.getBuffer();
                    for (int j = 0; j < buffer.Length; j++)
                    {
                        char character = buffer[j];
                        EBidiType type = resolver.getType(character);
                        FLetter letter = new FLetter(character, type);
                        letter.original_tspan = tspan;
                        StringProperty fs_prop = tspan.getFontSizeProperty();
                        blk.setProperty(Ids.FONT_FAMILY, tspan.getFontFamily().getString());
                        blk.setProperty(Ids.FONT_SIZE, tspan.getFontSizeProperty().getString());
                        blk.setProperty(Ids.FONT_STYLE, tspan.getFontStyle().getString());
                        blk.setProperty(Ids.FONT_WEIGHT, tspan.getFontWeight().getString());
                        // The font size comes from the block and is multiplied by 0.001 to give
                        // points.
                        letter.FontSize = (float)blk.get(Ids.FONT_SIZE).getMps(blk) * 0.001f;
                        letter.BidiType = resolver.getType(character);
                        bidiTypeList.push_back(letter.BidiType);
                        letters.push_back(letter);
                        tspan.letters.push_back(letter);
                    }
                }
            }
            // A single entry equal to the total letter count makes the whole text one paragraph
            // for getReordering.
            paragraphEmbeddingLevels.push_back(bidiTypeList.size());
            ExtendedList<TSpanNode> re_ordered = new ExtendedList<TSpanNode>();

            if (bidiTypeList.empty()) return re_ordered;

            EBidiType[] bidiTypes = bidiTypeList.ToArray();
            FLetter[] new_buffer = letters.ToArray();
            int[] paragraphs = paragraphEmbeddingLevels.ToArray();

            if (bidiTypes.Length == 0)
            {
                return re_ordered;
            }

            FBidiReferenceAlgorithm fb = new FBidiReferenceAlgorithm(bidiTypes, bidi_start_embedding_level);
            fb.RunAlgorithm();

            // indices[i] is the logical index of the letter that appears at visual position i.
            int[] indices = fb.getReordering(paragraphs);

            if (indices == null || indices.Length == 0)
            {
                return re_ordered;
            }

            TSpanNode current_tspan = null;
            TSpanNode current_source = null;

            EBidiType[] rtypes = fb.GetResultTypes();
            for (int i = 0; i < indices.Length; i++)
            {
                FLetter current_letter = new_buffer[indices[i]];

                // If the letter is not a control code, it might need to be
                // mirrored, i.e. the mirrors of '(' and ')' are ')' & '(',
                // respectively.
                if (BidiControlCodes.getIsControlCode(current_letter.CodePoint) == false)
                {
                    // Mirroring takes a char, so only code points below MAX_CHAR_VALUE are passed
                    // to it.
                    if (current_letter.CodePoint < CharacterProcessor.MAX_CHAR_VALUE)
                    {
                        current_letter.CodePoint = fb.mirror(rtypes, indices[i], (char)current_letter.CodePoint);
                    }


                    TSpanNode ttsp = current_letter.original_tspan;

                    if (ttsp != null)
                    {
                        TSpanNode tspan2 = ttsp;
                        // On the first letter from a span, the span's letters are cleared and the
                        // span is appended. Later letters from the same span join the current run.
                        // If a span reappears after another span's letters, a clone is appended to
                        // hold the new run. Example: visual sources A A B A give [A, B, clone of
                        // A].
                        if (re_ordered.contains(tspan2))
                        {
                            if (!tspan2.empty())
                            {
                                if (current_tspan == null || tspan2 != current_source)
                                {
                                    TSpanNode sp2 = tspan2.Clone();
                                    re_ordered.push_back(sp2);
                                    current_tspan = sp2;
                                    current_source = tspan2;
                                    sp2.letters.push_back(current_letter);
                                    continue;
                                }
                                current_tspan.letters.push_back(current_letter);
                                continue;
                            }
                            current_tspan = ttsp;
                            tspan2.letters.push_back(current_letter);
                        }
                        else
                        {
                            tspan2.letters.clear();
                            re_ordered.push_back(tspan2);
                            current_tspan = ttsp;
                            current_source = tspan2;
                            tspan2.letters.push_back(current_letter);
                        }
                    }
                }
            }


            // Shaping is skipped entirely when DisableBIDIShaping is set.
            if (!rc.Settings.DisableBIDIShaping)
            {
                /*
                 * The process of shaping arabic text works on one line only, so we
                 * break the text into distinct lines at this point.
                 */
                ShapeOneLine(rc, bidi_start_embedding_level, re_ordered);
            }


            // The running width is kept in points, including the fractional part of each span's
            // width.
            float tspanWidth = 0;

            // Every span is placed at the text's x plus the running width, keeping its own y.
            // Example: text x=10 with widths 20 and 15 places the spans at 10 and 30, for a total
            // of 35.
            foreach (TSpanNode tspan in re_ordered)
            {
                float tspan_length_mps = FIbexGraphicsPath.MeasureTextMps(rc, tspan, tspan.getBuffer());
                tspan.setCalculatedLengthMps(tspan_length_mps);
                float tspan_length_pts = tspan.getCalculatedLengthMps() * 0.001f;
                float x = textNode.getX();
                SvgPoint position = tspan.getInsertionPoint();
                tspan.setCalculatedInsertionPoint(x + tspanWidth, position.y);
                position = tspan.getInsertionPoint();
                tspanWidth += tspan_length_pts;
            }

            // For rtl, every span moves left by the total width, so the run ends at the text's x.
            // Continuing the example, 10 and 30 become -25 and -5.
            if (textNode.getDirectionProperty().getString() == "rtl")
            {
                foreach (TSpanNode tspan in re_ordered)
                {
                    SvgPoint position = tspan.getInsertionPoint();
                    tspan.setCalculatedInsertionPoint(position.x - tspanWidth, position.y);
                }
            }
            return re_ordered;
        }

        /// <summary>
        /// Accepts a line of characters that may contain arabic characters and
        /// shapes them appropriately.
        /// </summary>
        /// <param name="rc">The current rendering context</param>
        /// <param name="bidi_start_embedding_level">The initial embedding level</param>
        /// <param name="line">The line that may contain arabic characters</param>
        private void ShapeOneLine(FRenderingContext rc, int bidi_start_embedding_level, ExtendedList<TSpanNode> line)
        {
            // Each span for which getIsArabicNotANumeral is true is shaped on its own with
            // ShapeOneWord. Other spans are passed over unchanged.
            if ((line == null) || line.empty()) return;
            BidiTypeResolver resolver = rc.getBidiTypeResolver();
            int linelength = line.size();
            int pos = 0;
            while (pos < linelength)
            {
                TSpanNode character = line.getAt(pos);
                bool charIsArabicNot = character.getIsArabicNotANumeral(resolver);
                if (!charIsArabicNot)
                {
                    ++pos;
                }
                else if (charIsArabicNot)
                {
                    int arabicLetterCount = 1;
                    ++pos;
                    if (arabicLetterCount == 1)
                    {
                        WritingModeProperty writingMode = character.getWritingModeProperty();
                        TSpanNode aRACharAsString = character;
                        aRACharAsString.ShapeOneWord(rc, bidi_start_embedding_level, writingMode.getString());
                    }
                }
            }
        }
       
        /// <summary>
        /// The anchor is inherited from the node and defaults to "start". A text-anchor set on the
        /// first span of the chunk overrides it. The chunk's total length is the sum of the spans'
        /// calculated lengths.
        /// </summary>
        private void ApplyTextAnchorToTSpans(FSvgNode node, ExtendedList<TSpanNode> tspans)
        {
            if (tspans == null || tspans.empty()) return;
            string textAnchor = node.getStringInherited("text-anchor", "start");
            string sp_textAnchor = tspans[0].getString("text-anchor", "unspecified");
            if (sp_textAnchor != "unspecified")
            {
                textAnchor = sp_textAnchor;
            }

            float total_length_mps = 0;
            foreach (TSpanNode sp in tspans)
            {
                total_length_mps += sp.getCalculatedLengthMps();
            }

            float total_length_pts = total_length_mps * 0.001f;
            // A chunk of zero total length is not moved.
            if (total_length_pts > 0)
            {
                // "middle" shifts every span left by half the total, and "end" by the whole total.
                // Example: 40000 gives 40 points, so middle moves each span by -20. "start" leaves
                // the spans in place.
                if ("middle".Equals(textAnchor) || "end".Equals(textAnchor))
                {
                    float offset = 0;
                    if ("middle".Equals(textAnchor))
                    {
                        offset = -total_length_pts / 2;
                    }
                    if ("end".Equals(textAnchor))
                    {
                        offset = -total_length_pts;
                    }
                    if (offset != 0)
                    {
                        foreach (TSpanNode sp in tspans)
                        {

                            if ("middle".Equals(textAnchor))
                            {
                                sp.getInsertionPoint().x += offset;
                            }
                            else
                            {
                                sp.getInsertionPoint().x += offset;
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Tref expansion, normalisation, positioning and anchoring run on every call, whatever
        /// z_index is. Only shaping and writing the children wait for the matching pass.
        /// </summary>
        public override void Write(FSvgRenderer rend, FSvgNode node, int z_index, bool first_pass)
        {
            if (node.getSupportsTransform())
            {
                m_pop_count += rend.pushTransform(node);
            }
            // The cast requires a TextNode. Any other node type throws InvalidCastException.
            TextNode t_node = (TextNode)node;
            m_pop_count += clip(rend, node);

            // Trefs are expanded before normalising and positioning, so the copied spans are
            // positioned like any other span.
            expandTrefElements(t_node);
            t_node.normalise();

            PositionChildren(t_node);
            ExtendedList<FSvgNode> children = node.getChildren();
            if (!ExtendedList<FSvgNode>.empty(children))
            {
                ExtendedList<TextChunk> chunks = new ExtendedList<TextChunk>();
                TextChunk current_chunk = null;
                // A chunk starts at the first span and at every span with an absolute x or y.
                // Spans with only dx or dy stay in the current chunk. Example: [x=0 "a", "b", y=20
                // "c"] gives the chunks [a, b] and [c].
                foreach (object child in children)
                {
                    if (child is TSpanNode)
                    {
                        TSpanNode sp = (TSpanNode)child;
                        if (current_chunk == null)
                        {
                            current_chunk = new TextChunk();
                            current_chunk.tspans.push_back(sp);
                            chunks.push_back(current_chunk);
                        }
                        else if (sp.getHasX() || sp.getHasY()) // start a new chunk
                        {
                            current_chunk = new TextChunk();
                            current_chunk.tspans.push_back(sp);
                            chunks.push_back(current_chunk);
                        }
                        else
                        {
                            current_chunk.tspans.push_back(sp);
                        }
                    }
                }

                foreach (TextChunk chunk in chunks)
                {
                    if (!ExtendedList<TSpanNode>.empty(chunk.tspans))
                    {
                        ApplyTextAnchorToTSpans(node, chunk.tspans);
                    }
                }
            }

            if (node.getZIndex() == z_index)
            {

                if (node.NeedCharacterShaping())
                {
                    ExtendedList<TSpanNode> spans = new ExtendedList<TSpanNode>();
                    foreach (FSvgNode svg in node.getChildren())
                    {
                        if (svg is TSpanNode)
                        {
                            spans.push_back(svg as TSpanNode);
                        }
                    }
                    // The writing mode "rl-tb" starts the bidi algorithm at embedding level 1.
                    // Every other mode starts at 0.
                    int bidi_start_embedding_level = (node.getWritingModeProperty().getString() == "rl-tb") ?
                         1
                          : 0;
                    ExtendedList<TSpanNode> shaped = this.BidiTSpans(node.getInfo().rc, t_node, spans, bidi_start_embedding_level);
                    if (node is TextNode)
                    {
                        // BidiTSpans reset x positions from the text's x, so the anchor is applied
                        // again to the whole shaped list as one chunk before it replaces the
                        // children.
                        ApplyTextAnchorToTSpans(node, shaped);
                        (node as TextNode).setChildren(shaped);
                    }
                }
                // Children are written only on the matching pass, unlike the base Write, which
                // visits them on every pass.
                WriteChildren(rend, node, z_index, first_pass);
            }
            // Pops the transform and clip pushed at the start, once for each recorded push.
            while (m_pop_count > 0)
            {
                rend.popTransform(node);
                m_pop_count--;
            }
        }
    }
}
