/*
 * Writes an inline container by delegating to its block-level aspect. After ids and index keys are
 * recorded, a transform offset to the container's allocation edges is pushed. The aspect is then
 * written through WriterFactory with the same pass type, and the transform is popped. The
 * container's own background and borders are not drawn here. When it has no block aspect, only id
 * collection happens.
 */
using System;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using ObjectWithAttributes = ibex4.logical.ObjectWithAttributes;
using EPassType = ibex4.constants.EPassType;
using InlineLevelNode = ibex4.formattingobjects.BlockOrInlineLevelNode;
using FInlineNode = ibex4.formattingobjects.inline.FInlineLevelNode;
using FRenderingContext = ibex4.renderer.FRenderingContext;
using FLogicalPage = ibex4.logical.FLogicalPage;

using StaticContent = ibex4.formattingobjects.FOStaticContent;
using PageSequence = ibex4.formattingobjects.FOPageSequence;
using FlowNode = ibex4.formattingobjects.FOBlockContainer;
using FOLeader = ibex4.formattingobjects.inline.FOLeader;
using ExternalGraphic = ibex4.formattingobjects.inline.FOExternalGraphic;
using FPCDATA = ibex4.formattingobjects.inline.FPCDATA;
using FOInlineContainer = ibex4.formattingobjects.inline.FOInlineContainer;
using BlockLevelAspect = ibex4.formattingobjects.BlockLevelAspect;
using ibex4.interfaces;
using System.Resources;

namespace ibex4.destinations.pdf.writers
{
    class InlineContainerWriter : WordWithBorderWriter, ibex4.interfaces.IPDFWriter
    {
        public override void Write(WriterAdapter adapter,
                AreaStack stack,
                TransformationStack tstack,
                Object obj,
                bool add_objects,
                EPassType pass_type)
        {
            if (!(obj is FOInlineContainer) ) { return; }
            FOInlineContainer  inline_container = (FOInlineContainer)obj;

            CollectIdsAndIndexKeys(adapter, stack, tstack, inline_container, add_objects);

            BlockLevelAspect block_aspect = inline_container.getBlockLevelAspect();

            if (block_aspect != null)
            {
                // The transform is built for block_aspect but uses the container's allocation
                // offsets, so the aspect is placed where the container sits.
                FTransform allocation_transform = TransformationHelper.makeTransform( 
                    tstack, block_aspect, inline_container.allocation_offset_left_edge, inline_container.allocation_offset_top_edge);
                tstack.push(allocation_transform);

                // The aspect is written with the same area stack, add_objects flag and pass type,
                // on top of the offset just pushed.
                WriterFactory.Write(adapter, stack, tstack, block_aspect, add_objects, pass_type);

                tstack.pop();
            }
        }
    }
}
