using System;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary>
    /// The Layout Master Set is a collection of all the FOs
    /// which define page masters, regions, single-page masters,
    /// page-sequence masters, subsequences, and repeatable page masters.
    /// </summary>
    internal class FOLayoutMasterSet : FormattingObject
    {
        private StringToPageMasterMap _pageMasters = new StringToPageMasterMap();
        private ExtendedMap<Object,Object> _flowmaps = new ExtendedMap<object, object>();

        public FOLayoutMasterSet(FRenderingContext rc) : base(rc) {}

        /// <summary>
        /// Names are unique across simple page masters and page-sequence masters alike, since both
        /// live in one map; a duplicate throws.
        /// </summary>
        public void addPageMaster(FFOSimplePageMaster master)
        {
            if (_pageMasters.ContainsKey(master.getName()))
            {
                throw new IbexException("attempted to add two Page Masters with same name [" + master.getName() + "]");
            }
            _pageMasters[master.getName()] = master;
        }

        public void addPageMaster(FOPageSequenceMaster master)
        {
            if (_pageMasters.ContainsKey(master.getName()))
            {
                throw new IbexException("attempted to add two Page Masters with same name [" + master.getName() + "]");
            }
            _pageMasters[master.getName()] = master;
        }

        public void addFlowMap(formattingobjects.flowmaps.FOFlowMap flowmap)
        {
            // Property 299 is read as the flow-map name. A missing name is rejected before
            // storing, and a repeated name overwrites the earlier flow map.
            string name = flowmap.get(Ids.FLOW_MAP_NAME).getString(flowmap);
            if (name == null) {
                throw new IbexException("fo:flow-map has no flow-map-name");
            }

            _flowmaps[name] = flowmap;
        }

        public StringToPageMasterMap getPageMasters()
        {
            return this._pageMasters;
        }

        /// <summary>
        /// a map keyed on the flow-map-name for flow-maps in this layout-master-set.
        /// </summary>
        public ExtendedMap<object, object> getFlowMaps() {
            return this._flowmaps;
        }

    }
}
