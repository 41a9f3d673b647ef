/*
 * Renders a block container: it records ids and index keys, pushes an allocation transform and
 * paints the background, then pushes a content transform and writes the children and floats inside
 * an optional clip rectangle. ClippingHelper decides on clipping from the object's own overflow
 * property ("hidden" or "error-if-overflow"). It emits a matching push and pop of a clip
 * rectangle. Both transforms sit on the shared TransformationStack and are popped in reverse
 * order. Borders are therefore drawn under the allocation transform, after the content is finished
 * and outside the clip.
 */
using System;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using ObjectWithAttributes = ibex4.logical.ObjectWithAttributes;
using EPassType = ibex4.constants.EPassType;
using FOBlockContainer = ibex4.formattingobjects.FOBlockContainer;



namespace ibex4.destinations.pdf.writers
{
    abstract class ClippingHelper
    {
        protected ClippingHelper()
        {
        }

        /// <summary>
        /// Only an overflow set on this object itself is read; an inherited value yields false. For
        /// example, "visible" returns false and "hidden" returns true.
        /// </summary>
        public static bool getContentNeedsClipping(ObjectWithAttributes writee)
        {
            // Note the overflow might be hidden, but the the HEIGHT=100%
            // delivers min(resolved%, ...) 
            if (!writee.GetHasPropertyNotInherited(ibex4.constants.Ids.OVERFLOW))
            {
                return false;
            }
            string specified = writee[ibex4.constants.Ids.OVERFLOW].getSpecifiedWithUnits();
            if ("hidden".Equals(specified))
            {
                return true;
            }
            if ("error-if-overflow".Equals(specified))
            {
                return true;
            }
            return false;
        }

        public static void startClipping(WriterAdapter adapter,
                                  TransformationStack tstack,
                                  ObjectWithAttributes writee,
                                  Boolean add_objects)
        {
            if (getContentNeedsClipping(writee))
            {
                // The clip uses the transform currently on top of the stack. When called from
                // BlockContainerWriter that is the content transform just pushed, so (0,0) is the
                // content-box origin and the rectangle spans content_ipd by
                // content_block_progression_dimension.
                FTransform tr = tstack.peek(); // Same transform as ultimate Content transform
                int start_x = 0;
                int start_y = 0;

                PDFBlockContainerClippingRectPush cpush =
                    new PDFBlockContainerClippingRectPush(start_x, start_y, 
                                                          writee.content_ipd,
                                                          writee.content_block_progression_dimension);
                adapter.addObject(tr, cpush, writee.z_index, add_objects);
            }
        }

        public static void stopClipping(WriterAdapter adapter, 
                                 TransformationStack tstack,
                                 ObjectWithAttributes writee,
                                 Boolean add_objects)
        {
            // Repeats the test made in startClipping, so a pop is added only where a push was, as
            // long as overflow does not change between the two calls.
            if (getContentNeedsClipping(writee))
            {
                PDFClippingRectPop cpop = new PDFClippingRectPop();
                adapter.addObject(cpop, writee.z_index, add_objects);
            }
        }
    }

    class BlockContainerWriter : IDCollector, ibex4.interfaces.IPDFWriter
    {


        public void Write(WriterAdapter adapter,
                        AreaStack stack,
                        TransformationStack tstack,
                        Object obj,
                        bool add_objects,
                        EPassType pass_type)
        {
            if (!(obj is FOBlockContainer)) { return; }
            FOBlockContainer block = (FOBlockContainer)obj;

            CollectIdsAndIndexKeys(adapter, stack, tstack, block, add_objects);

            // The allocation transform stays pushed until the final pop, so the background and the
            // borders share one coordinate frame.
            tstack.push(TransformationHelper.makeAllocationTransform(tstack, block));

            adapter.WriteBackground(stack, tstack, block, true, add_objects);

            tstack.push(TransformationHelper.makeContentTransform(tstack, block));
            // Apply overflow: hidden after the transformation
            ClippingHelper.startClipping(adapter, tstack, block, add_objects);

            WriterFactory.WriteEnumerable(adapter, stack, tstack, block, add_objects, pass_type);
            // Floats 
            var floatsList = block.getFloatsDescendantFromThisRefArea();
            // Floats below this reference area are written after the normal children but still
            // inside the content transform and the clip; an empty list is skipped.
            if (!ibex4.formattingobjects.ExtendedList<object>.empty(floatsList) )
            {
                WriterFactory.WriteEnumerable(adapter, stack, tstack, floatsList, add_objects, pass_type);
            }
            // The clip must be popped before the content transform, so the push and the pop stay
            // paired within the same frame.
            ClippingHelper.stopClipping(adapter, tstack, block, add_objects);
            tstack.pop();
            // borders

            adapter.WriteBorders(stack, tstack, block, add_objects);

            // Pops the allocation transform, leaving the stack as it was on entry.
            tstack.pop();
        }
    }
}
