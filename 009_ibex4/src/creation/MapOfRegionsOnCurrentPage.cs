using System;
using System.Text;
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.regions;
namespace ibex4.creation {
	/**
	 *	A map from region name to region, for the regions on the current page.
	 * 
	 */
	internal class MapOfRegionsOnCurrentPage : ExtendedMap<string, FORegion> {
    }
	/**
	 *   A class used to hold flow mapping information: the flows mapped, and the names of
	 *	 the regions they are mapped to.
	 * 
	 */

    internal class FlowRouting {

		 /// <summary>
		 /// The items are IntermediateFormatHeader objects, and foreach casts them, so any other
		 /// type throws.
		 /// </summary>
		 public ExtendedList<object> flowHeaders = new ExtendedList<object>();

       public MapOfRegionsOnCurrentPage getMapOfRegionsOnCurrentPage()
		 {
			 return _mapOfRegionsOnCurrentPage;
		 }
	
		private ExtendedList<object> _regionNames = new ExtendedList<object>();
		public MapOfRegionsOnCurrentPage _mapOfRegionsOnCurrentPage = new MapOfRegionsOnCurrentPage();
		public ibex4.constants.EFlowRoutingType type;

      public void addRegionName(string name)
		 {
			 _regionNames.push_back(name);
		 }

      public ExtendedList<object> getRegionNames()
		 {
			 return _regionNames;
		 }


		 private ibex4.reading.ps.MultiFlowReader _multiFlowReader;

      public ibex4.reading.ps.MultiFlowReader getMultiFlowReader()
		 {
			 return _multiFlowReader;
		 }

      public bool anyBlocks()
		 {
			if(_multiFlowReader == null)
				return false;

			ibex4.formattingobjects.AbstractFlowOrStaticContent flow = _multiFlowReader.getFlow();
			if(flow == null)
				return false;

			return flow.empty() == false;
		}

      /**
       *
       *  When this function is called, the flow names is a list of all the flow names contained on the flow-map.
       *	Any of the names on the flow-map might not occurr in the document, because the fo:flow or
       *	fo:static-content element does not exist in the FO doc.  If any header maps to an fo:flow, the
       *	type is fo_flow, otherwise it is fo_static_content.
       * 
       */

      public void setTypeFromChildren(ExtendedList<object> flowNames, ExtendedList<object> staticContentNames)
		 {
			int n_flows_mapped = 0;
			int n_statics_mapped = 0;

			foreach (ibex4.intermediateformat.IntermediateFormatHeader h in flowHeaders)
			{
				// A header counts as a flow first. Only otherwise is it checked against the static
				// names, so a name in both lists counts as a flow.
				if(h.flowName != null && flowNames.Contains(h.flowName))
					++n_flows_mapped;
				else
				if(staticContentNames != null && staticContentNames.Contains(h.flowName))
					++n_statics_mapped;
			}

			// One mapped fo:flow is enough to make the whole routing fo_flow. A routing with no
			// matches at all becomes static content.
			if(n_flows_mapped > 0)
			{
				type = ibex4.constants.EFlowRoutingType.fo_flow;
				return;
			}
  
			type = ibex4.constants.EFlowRoutingType.fo_static_content;
			return;

		}

      public ibex4.reading.ps.FlowReader getReaderForCurrentFlow()
		 {
			 // initialiseReader must have been called first, otherwise this throws a null
			 // reference exception.
			 return _multiFlowReader.getReader();
		 }

      /**
       *	See comment for the function: setTypeFromChildren.
       *  In this case we find the types of all child flows (headers) and throw if both
       *  fo:flow and fo:static-content are mapped.
       *  
       */

      public void checkAllChildrenAreOneType(ExtendedList<object> flowNames, ExtendedList<object> staticContentNames)
		 {

			int n_flows_mapped = 0;
			int n_statics_mapped = 0;

			foreach (ibex4.intermediateformat.IntermediateFormatHeader h in flowHeaders)
			{
				if(h.flowName != null && flowNames.Contains(h.flowName))
					++n_flows_mapped;
				else
				if(staticContentNames != null && staticContentNames.Contains(h.flowName))
					++n_statics_mapped;
			}

			// error if we have both flow and static-content mapped in the same mapping rule

			if(n_flows_mapped == 0 || n_statics_mapped == 0)
				return;

			StringBuilder buff = new StringBuilder();
			buff.Append("  mapping flow(s) [");
			foreach (ibex4.intermediateformat.IntermediateFormatHeader h in flowHeaders)
			{
				// A comma is added unless the last character is the opening bracket, so the first
				// name has no comma before it.
				if(buff[buff.Length - 1] != '[')
					buff.Append(",");

				buff.Append(h.flowName);
			}

			buff.Append("] to region(s) [");
			foreach (string regionName in _regionNames)
			{
				if(buff[buff.Length - 1] != '[')
					buff.Append(",");
				buff.Append(regionName);
			}
			buff.Append("]");

			throw new Exception("fo:page-sequence flow map includes flows which are both fo:flow and static-content, " +
				"which  is an error, see spec 6.4.24. " + buff.ToString());

		}

      public void calculateWhichRegionsAreOnCurrentPage(ExtendedList<object> allRegionsOnPage)
		 {

			// The map is rebuilt for each page. Regions whose names are not on this page are left
			// out, and duplicate region names keep the last one found.
			_mapOfRegionsOnCurrentPage.Clear();

			foreach (string flowRegionName in _regionNames)
			{

				foreach (FORegion newRegion in allRegionsOnPage)
				{
					string nextRegionName = newRegion.getName();
					if(flowRegionName.Equals(nextRegionName))
					{
						_mapOfRegionsOnCurrentPage[nextRegionName] = newRegion;
					}
				}
			}
		}

		/**
		 *   Each time a flow is opened we must re-create the flow reader
		 * 
		 */
		public void initialiseReader(bool forStaticContent)
		{
			// A new reader replaces the old one, so any position in the previous flow is lost.
			this._multiFlowReader = new ibex4.reading.ps.MultiFlowReader(this, forStaticContent);
		}

		/**
		 *   Returns the list of flow names mapped by this object.  Used for debugging
		 */
		public ExtendedList<object> getFlowNames()
		{
			ExtendedList<object> names = new ExtendedList<object>();

			if(!ExtendedList<object>.empty(this.flowHeaders))
			{
				foreach (ibex4.intermediateformat.IntermediateFormatHeader h in flowHeaders)
				{
					names.push_back(h.flowName);
				}
			}

			return names;

		}

	}


}
