/*
 * Draws an external graphic as an inline item. The background is drawn under the allocation
 * transform, then nested transforms move to the image origin, an optional hyperlink annotation is
 * created, and the image is written as a vector or bitmap invocation; borders come last. The using
 * blocks around PushAllocationTransform, PushContentTransform and PushTransform pop each transform
 * when their scope closes. Both image paths build an XObject, take its name, set the scaled size
 * and an optional clip box for overflow "hidden", and pass everything to
 * AbstactImageInvocationWriter.AddImageWithTransform.
 */
using System;
using FInlineLevelNode = ibex4.formattingobjects.inline.FInlineLevelNode;
using FOExternalGraphic = ibex4.formattingobjects.inline.FOExternalGraphic;
using FRenderingContext = ibex4.renderer.FRenderingContext;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using ObjectWithAttributes = ibex4.logical.ObjectWithAttributes;
using Name = ibex4.destinations.pdf.primitives.Name;
using LogicalImage = ibex4.logical.LogicalImage;
using FPDFObjectNum = ibex4.renderer.FPDFObjectNum;
using ClipRect = ibex4.utils.ClipRect;
using VectorImage = ibex4.imageloaders.VectorImage;
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.imageloaders;

namespace ibex4.destinations.pdf.writers
{
    class ExternalGraphicWriter : WordWithBorderWriter
    {
        
        /// <summary>
        /// Pushes a transform offset to the node's allocation edges, draws only the borders there,
        /// and pops it so the stack is unchanged.
        /// </summary>
        protected override void writeTransformedBorders(WriterAdapter adapter, AreaStack stack,
                         TransformationStack tstack, FInlineLevelNode word, bool add_objects)
        {
            tstack.push(TransformationHelper.makeTransform(
                tstack, word, word.allocation_offset_left_edge, word.allocation_offset_top_edge));
            writeBordersOnly(adapter, stack, tstack, word, add_objects);
            tstack.pop();
        }

        public override void Write(WriterAdapter adapter,
                        AreaStack stack,
                        TransformationStack tstack,
                        Object obj,
                        bool add_objects,
                        ibex4.constants.EPassType pass_type)
        {
            // Only null returns early; the cast below expects obj to be an FOExternalGraphic.
            if (obj == null)
            {
                return;
            }
            FOExternalGraphic word = (FOExternalGraphic)obj;
            FRenderingContext rc = adapter.getRC();
            CollectIdsAndIndexKeys(adapter, stack, tstack, word, add_objects);

            using(new PushAllocationTransform(tstack, word))
            {
                // The background is drawn under the allocation transform alone, before the content
                // transform is pushed.
                writeBackgroundOnlyNoTransforms(adapter, stack, tstack, word, add_objects);
                // Now the destination will be located at the bottom of the content box.
                using(new PushContentTransform(tstack, word))
                {
                    // Length calculations
                    int rule_adjust_v = word.content_block_progression_dimension - word.getScaledHeight();
                    // rule_adjust_v is the amount by which the content box is taller than the
                    // scaled image, clamped at zero. Example: a content height of 20000 and a
                    // scaled height of 15000 give 5000; an image taller than the box gives 0.
                    rule_adjust_v = Math.Max(0, rule_adjust_v);
                    // Shifts horizontally by the image start offset, and vertically by the before
                    // offset minus rule_adjust_v. Example: with rule_adjust_v 5000 and a before
                    // offset of 1000, the vertical offset is -4000.
                    using(new PushTransform(tstack, word, word.image_offset_start_edge,
                        -rule_adjust_v + word.image_offset_before_edge))
                    {
                        // The link placement is recorded from the transform in effect at this
                        // level, multiplied by rule_offset, before the further shift by the
                        // content height below.
                        FTransform without_rule = new FTransform (tstack.peek());
                        FTransform rule_offset = new FTransform(0, 0, 0f);
                        without_rule.MultiplyInPlace(rule_offset);
                        word.setLinkPlacementTransform(without_rule);
                        // Starts at -1 and is handed to CreateAnnotationAndPlacementRecords when
                        // an annotation is made.
                        FPDFObjectNum hyperlink_annotation_entry = new FPDFObjectNum(-1);
                        if ( (word.getInsideABasicLink()) &&
                              (word.HyperlinkAnnotationCreated == false) ) // Hyperlinks only created once, even if the graphic needs to be drawn twice (page numbers)
                        {
                            CreateAnnotationAndPlacementRecords(adapter, word, hyperlink_annotation_entry);
                        }
                        // Adds content_block_progression_dimension to the vertical offset; both
                        // image paths draw in this frame.
                        using(new PushTransform(tstack, word, 0,
                            word.content_block_progression_dimension))
                        {
                            LogicalImage logical_image = word.getImage();
                            // With no image nothing is drawn here, but the borders are still
                            // written after the scopes close.
                            if (logical_image != null)
                            {
                                if (logical_image is VectorImage)
                                {
                                    writeVectorImage(adapter, stack, tstack, word,
                                        (VectorImage)logical_image, add_objects);
                                }
                                else
                                {
                                    writeBitmapImage(adapter, stack, tstack, word,
                                        logical_image, add_objects);
                                }
                            }
                        }
                    }
                }

                    // Borders are written under the allocation transform only, after the content
                    // scopes have closed and after the image.
                    writeBordersOnly(adapter, stack, tstack, word, add_objects);
            }
        }

        private void writeVectorImage(WriterAdapter adapter, 
                                AreaStack stack, TransformationStack tstack,
                                FOExternalGraphic word, VectorImage vector_image,
                                Boolean add_objects)
        {
            // If either intrinsic dimension of the image is zero, nothing is drawn.
            if (vector_image.getWidthMps() == 0 || vector_image.getHeightMps() == 0)
            {
                return;
            }

            FRenderingContext rc = adapter.getRC();
            ClipRect clip_rect = null;
            // Only the exact string "hidden" creates a clip box, sized to the content box.
            // Otherwise the clip stays null and is passed on as null.
            if ("hidden".Equals(word[ibex4.constants.Ids.OVERFLOW].getString(word)))
            {
                clip_rect = new ClipRect();
                clip_rect.inline_progression_dimension = word.content_ipd;
                clip_rect.block_progression_dimension = word.content_block_progression_dimension;
            }

            PDFTransparencyGroupXObject xobject = 
                AbstactImageInvocationWriter.createXObjectAndMaybeTransparencyGroup(rc, vector_image);
            
            Name g1 = AbstactImageInvocationWriter.getImageNamePointer(vector_image, xobject);

            VectorImageInvocation vaii = new VectorImageInvocation(vector_image, g1, xobject, word.z_index, false);
            float raw_to_scaled_ratio_width = 0f;
            float raw_to_scaled_ratio_height = 0f;

            int width = word.getImageWidthScaled();
            int height = word.getImageHeightScaled();
            int raw_width = word.getImageWidthUnscaled();
            int raw_height = word.getImageHeightUnscaled();

            // A ratio stays 0 when the unscaled size is 0, which avoids dividing by zero. Example:
            // a scaled width of 20000 over a raw width of 10000 gives 2.0.
            if (raw_width != 0)
            {
                raw_to_scaled_ratio_width = (float)width / (float)raw_width;
            }
            if (raw_height != 0)
            {
                raw_to_scaled_ratio_height = (float)height / (float)raw_height;
            }
   
            // The setters chain because each one returns the invocation.
            vaii.setRawToScaledRatioWidth(raw_to_scaled_ratio_width)
                .setRawToScaledRatioHeight(raw_to_scaled_ratio_height)
                .setScaledWidth(width)
                .setScaledHeight(height);

            vaii.setClippingArea(clip_rect);

            AbstactImageInvocationWriter.AddImageWithTransform(adapter, tstack, vaii, word, add_objects);
        }


        private void writeBitmapImage(WriterAdapter adapter, AreaStack stack,
                         TransformationStack tstack, FOExternalGraphic word,
                         LogicalImage logical_image, Boolean add_objects)
        {
            // Mirrors the vector path, but sets only the scaled size and no raw-to-scaled ratios.
            if (logical_image.getWidthMps() == 0 || logical_image.getHeightMps() == 0)
            {
                return;
            }

            FRenderingContext rc = adapter.getRC();
            ClipRect clip_rect = null;
            if ("hidden".Equals(word[ibex4.constants.Ids.OVERFLOW].getString(word)))
            {
                clip_rect = new ClipRect();
                clip_rect.inline_progression_dimension = word.content_ipd;
                clip_rect.block_progression_dimension = word.content_block_progression_dimension;
            }


            PDFTransparencyGroupXObject xobject =
                AbstactImageInvocationWriter.createXObjectAndMaybeTransparencyGroup(rc, logical_image);

            Name g1 = AbstactImageInvocationWriter.getImageNamePointer(logical_image, xobject);

            BitmapInvocation cm = new BitmapInvocation(logical_image, g1, xobject, word.z_index, false);

            cm.setScaledWidth(word.getImageWidthScaled())
              .setScaledHeight(word.getImageHeightScaled());

            cm.setClippingArea(clip_rect);

            AbstactImageInvocationWriter.AddImageWithTransform(adapter, tstack, cm, word, add_objects);
        }

    }
}
