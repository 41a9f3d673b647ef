/*
 * Two writers mark where an index range starts and ends; neither draws anything. Each collects id
 * attributes and then registers an entry with the rendering context. The begin writer passes the
 * index class, the key and the physical page number. The end writer passes the node with both the
 * logical and the physical page numbers.
 */
using System;
using ibex4.constants;
using BlockOrInlineLevelNode = ibex4.formattingobjects.BlockOrInlineLevelNode;
using ObjectWithAttributes = ibex4.logical.ObjectWithAttributes;
using FRenderingContext = ibex4.renderer.FRenderingContext;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using EPassType = ibex4.constants.EPassType;


namespace ibex4.destinations.pdf.writers
{
    class IndexRangeBeginWriter : IDCollector, ibex4.interfaces.IPDFWriter
    {
        public virtual void Write(WriterAdapter adapter,
                      AreaStack stack,
                      TransformationStack tstack,
                      Object obj,
                      bool add_objects,
                      EPassType pass_type)
        {
            FRenderingContext rc = adapter.getRC();

            BlockOrInlineLevelNode word = (BlockOrInlineLevelNode)obj;
            
            // A null obj returns before any entry is recorded.
            if (word == null)
            {
                return;
            }


            // CollectIdAttributes is used rather than CollectIdsAndIndexKeys, so only ids are
            // collected here.
            CollectIdAttributes(adapter, tstack, word, add_objects);

            
            // A begin entry is added only when index-class is set on this node itself, not
            // inherited.
            if (word.GetHasPropertyNotInherited(Ids.INDEX_CLASS))
            {
                string indexClass = word[ibex4.constants.Ids.INDEX_CLASS].getString(word);
                string indexKey = word[ibex4.constants.Ids.INDEX_KEY].getString(word);
                rc.addIndexBeginEntry(indexClass, indexKey, word, rc.getPageNumberPhysical());
            }
        }
    }


    class IndexRangeEndWriter : IDCollector, ibex4.interfaces.IPDFWriter
    {
        public virtual void Write(WriterAdapter adapter,
                              AreaStack stack,
                              TransformationStack tstack,
                              Object obj,
                              bool add_objects,
                              EPassType pass_type)
        {
            FRenderingContext rc = adapter.getRC();

            BlockOrInlineLevelNode word = (BlockOrInlineLevelNode)obj;

            if (word == null)
            {
                return;
            }

            CollectIdAttributes(adapter, tstack, word, add_objects);

            // An end entry is added for every non-null node, whatever its properties.
            rc.addIndexRangeEnd(word, rc.getPageNumberLogical(), rc.getPageNumberPhysical());
        }
    }
}
