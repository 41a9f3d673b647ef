/*
 * Holds the regions of one simple page master and acts as a page master that never changes. Each
 * added region is indexed by its region name. Body regions go into a list, and the four static
 * regions each take a fixed slot in an array indexed by RegionIndex. A duplicate name, or a second
 * static region of the same kind, throws. As a page master it always reports its own name,
 * advancing does nothing, and GetFirstMatch never reports a match.
 */
using System;
using System.Collections.Generic;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.properties;
using ibex4.masters;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.formattingobjects {
    internal class FFOSimplePageMaster : FAbstractPageMaster {
        /// <summary>
        /// Keyed on region name. It rejects duplicate names across all region kinds and answers
        /// getContainsRegion and getAllRegionNames.
        /// </summary>
        private ExtendedMap<object, object> _regionsByName =
            new ExtendedMap<object, object>();
        // the static regions (region-before, region-after, region-start, region-end are single instances
        private RegionTemplateInPageMaster[] _static_regions = new RegionTemplateInPageMaster[4];
        /// <summary>
        /// Body regions in the order they were added; a size above one makes
        /// getHasMutipleBodyRegions true.
        /// </summary>
        private ExtendedList<object> _body_regions = new ExtendedList<object>();

        public FFOSimplePageMaster(FRenderingContext rc, string name) : base(rc, name) { }

        /// <summary>
        /// Any index other than RegionIndex.BODIES is used directly as an array slot, so it must be
        /// 0 to 3. Both checks run before anything is stored, so a rejected region leaves the
        /// master unchanged. For example, adding a second region at BEFORE (0) under a new name
        /// passes the name check and then throws on the occupied slot.
        /// </summary>
        public void addRegion(int index, RegionTemplateInPageMaster region) {
            string regionName = region.get(Ids.REGION_NAME).getString(region);
            if (_regionsByName.ContainsKey(regionName)) {
                throw new IbexException(region.getXMLLocation() + " Attempted to add region with name '"
                    + regionName + "' to simple page master '" + getName() + "' more than once ");
            }

            if (index == RegionIndex.BODIES) {
                _body_regions.push_back(region);
            } else {
                if (_static_regions[index] != null) {
                    throw new IbexException(region.getXMLLocation() + " Attempted to add two regions of the same type to simple page master '" + getName() + "'");
                }
                _static_regions[index] = region;
            }

            // Recorded only after every check has passed.
            _regionsByName[regionName] = region;
        }

        /// <summary>
        /// Returns the live four-slot array; a slot is null where no region of that kind was added.
        /// </summary>
        internal RegionTemplateInPageMaster[] getStaticRegions() {
            return this._static_regions;
        }

        public ExtendedList<object> getBodyRegionTemplates() {
            return this._body_regions;
        }

        /// <summary>
        /// a simple page master always returns its own name.
        /// </summary>
        /// <param name="logicalPageNumberIgnored"></param>
        public override string getCurrentSimplePageMasterName(FLogicalPageNum logicalPageNumberIgnored, bool forcingBlankPage, bool forcingLastPage) {
            // The page number and both forcing flags are ignored.
            return this.getName();
        }

        public override void advancePageSequence() { }

        public bool getContainsRegion(string region_name) {
            return (!ExtendedMap<object, object>.empty(this._regionsByName)) && this._regionsByName.ContainsKey(region_name);
        }

        /// <summary>
        /// used in isomorph
        /// </summary>
        public override ExtendedList<object> getAllSinglePageMasterNames() {
            ExtendedList<object> names = new ExtendedList<object>();
            // Reads the master-name property, not the _name field, and leaves an empty name out,
            // so the list holds zero or one entry.
            string name = get(Ids.MASTER_NAME).getSpecifiedWithUnits();
            if (!StringHelper.empty(name)) {
                names.push_back(name);
            }

            return names;
        }

        /// <summary>
        /// Appends to the caller's list rather than building a new one.
        /// </summary>
        public void getAllRegionNames(ExtendedList<object> names) {
            if (this._regionsByName == null) {
                return;
            }

            foreach (KeyValuePair<object, object> item in this._regionsByName) {
                string name = (string)item.Key;
                names.push_back(name);
            }
        }

        public bool getHasMutipleBodyRegions() {
            return this._body_regions != null && this._body_regions.size() > 1;
        }

        /// <summary>
        /// Always returns (false, null).
        /// </summary>
        public override System.ValueTuple<bool, FFOSimplePageMaster> GetFirstMatch(FRenderingContext rc, FStateSummary FSS) {
            return new System.ValueTuple<bool, FFOSimplePageMaster>(false, null);
        }
    }
}
