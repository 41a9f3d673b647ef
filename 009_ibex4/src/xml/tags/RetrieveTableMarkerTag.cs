/*
 * Resolves a retrieve-table-marker element by choosing one marker of the requested class and
 * replaying its stored content into the current flow. A fresh fragment for the current table is
 * built as the primary scope. Depending on retrieve-boundary-within-table, fragments already
 * recorded for the same table id are gathered as further scope: none for table-fragment, those on
 * the current physical page for page, and all of them for table. retrieve-position-within-table
 * then picks a search routine over that scope. The chosen marker's byte offset is handed to the
 * flow reader through a marker iterator over the intermediate temp file.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.visitors;

namespace ibex4.xml.tags
{
    class RetrieveTableMarkerTag : Tag
    {
        /// <summary>
        /// Builds a new TableFragment for the table by letting FragmentUpdateVisitor walk it; the
        /// row limit is passed to the visitor and may be null.
        /// </summary>
        private TableFragment makeNewFragment( FOTable table, FOTableRow last_row_for_markers )
        {
            TableFragment fragment = new TableFragment();
            FragmentUpdateVisitor visitor = new FragmentUpdateVisitor( fragment, last_row_for_markers );
            table.accept( visitor );
            return fragment;
        }


        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
                               IFIterator Itr = null )
        {
// find surrounding table
            FOTable parent_table = context.getContainingTable();
            // Outside any table, the element is dropped after an info log and nothing else
            // happens.
            if( parent_table == null )
            {
                Logger.getLogger().info(
                    "found a retrieve-table-marker not contained in a table" );
                return;
            }

            // These two attribute checks only log a message; attributes with those names play no
            // further part.
            if ( attrs != null )
            {
                if ( attrs.ContainsKey( "retrieve-position" ) )
                {
                    Logger.getLogger().info(
                        "retrieve-table-marker has retrieve-position attribute, should be retrieve-position-within-table" );
                }

                if ( attrs.ContainsKey( "retrieve-boundary" ) )
                {
                    Logger.getLogger().info(
                        "retrieve-table-marker has retrieve-boundary attribute, should be retrieve-boundary-within-table" );
                }
            }

            FOTableRow last_row = null;
            FOTableHeaderOrFooter header_or_footer = context.getContainingTableHeaderOrFooter();
            // Inside a table header or footer, that part's last row for markers is passed on as a
            // limit; elsewhere the limit stays null.
            if ( header_or_footer != null )
            {
                last_row = header_or_footer.getLastRowForMarkers();
            }
            TableFragment primary_retrieve_scope_fragment = makeNewFragment( parent_table, last_row );
            // The defaults are the table boundary and the first-starting position. Only recognised
            // values replace them below, so a missing, null or unknown attribute keeps the
            // default.
            string retrieve_boundary_within_table = ERetrieveBoundaryWithinTableConstants.TABLE;
            string retrieve_position_within_table = ERetrievePositionWithinTableConstants.FIRST_STARTING;

            if ( attrs != null && ! attrs.empty() )
            {
                string m = attrs.get( Ids.names[Ids.RETRIEVE_BOUNDARY_WITHIN_TABLE] );
                if ( ERetrieveBoundaryWithinTableConstants.TABLE.Equals( m ) )
                {
                    retrieve_boundary_within_table = m;
                }
                else if ( ERetrieveBoundaryWithinTableConstants.TABLE_FRAGMENT.Equals( m ) )
                {
                    retrieve_boundary_within_table = m;
                }
                else if ( ERetrieveBoundaryWithinTableConstants.PAGE.Equals( m ) )
                {
                    retrieve_boundary_within_table = m;
                }

                m = attrs.get( Ids.names[Ids.RETRIEVE_POSITION_WITHIN_TABLE] );
                if ( ERetrievePositionWithinTableConstants.FIRST_STARTING.Equals( m ) )
                {
                    retrieve_position_within_table = m;
                }
                else if ( ERetrievePositionWithinTableConstants.FIRST_INCLUDING_CARRYOVER.Equals( m ) )
                {
                    retrieve_position_within_table = m;
                }
                else if ( ERetrievePositionWithinTableConstants.LAST_STARTING.Equals( m ) )
                {
                    retrieve_position_within_table = m;
                }
                else if ( ERetrievePositionWithinTableConstants.LAST_ENDING.Equals( m ) )
                {
                    retrieve_position_within_table = m;
                }
            }

// make list of other fragments to check within the same scope as the primary fragment
            ExtendedList<object> non_primary_fragments = null;
			// For the boundary "table-fragment" the list stays null, so only the primary fragment
			// is searched.
			if ( ! "table-fragment".Equals(retrieve_boundary_within_table) )
            {
                if ( "page".Equals(retrieve_boundary_within_table) )
                {
                    // For "page", only recorded fragments whose page_no equals the current
                    // physical page number are kept, in their recorded order; the list stays null
                    // when none match.
                    var fragments_for_this_table = rc.getTableFragmentsForTableId( parent_table.getTableId() );
                    var current_page_number_physical = rc.getPageNumberPhysical();
                    if( ! ExtendedList<object>.empty( fragments_for_this_table ) )
                    {
                        foreach ( TableFragment fragment in fragments_for_this_table )
                        {
                            if ( fragment.page_no == current_page_number_physical )
                            {
                                if(  non_primary_fragments == null )
                                {
                                    non_primary_fragments = new ExtendedList<object>();
                                }
                                non_primary_fragments.push_back( fragment );
                            }
                        }
                    }
                }
                else if( "table".Equals(retrieve_boundary_within_table) )
                {
                    // For "table", every fragment recorded for this table id is used, in the order
                    // returned.
                    non_primary_fragments = rc.getTableFragmentsForTableId( parent_table.getTableId() );
                }
            }

            // The class name is read only after the scope is built; without a non-empty
            // retrieve-class-name, nothing is retrieved.
            string class_name = attrs != null ? attrs.get(Ids.names[Ids.RETRIEVE_CLASS_NAME]) : null;
            if( class_name == null || StringHelper.empty( class_name ) )
            {
                Logger.getLogger().info( "retrieve-table-marker has no retrieve-class-name attribute" );
                return;
            }

            // The chosen position selects the search routine that sets marker; a search that finds
            // nothing leaves marker null and the element produces no output.
            FOMarker marker = null;
            if ( ERetrievePositionWithinTableConstants.FIRST_STARTING.Equals( retrieve_position_within_table ) )
            {
                marker = getFirstStarting( class_name, primary_retrieve_scope_fragment, non_primary_fragments );
            }
            else if ( ERetrievePositionWithinTableConstants.FIRST_INCLUDING_CARRYOVER.Equals( retrieve_position_within_table ) )
            {
                marker = getFirstIncludingCarryover( class_name, primary_retrieve_scope_fragment, non_primary_fragments );
            }
            if ( ERetrievePositionWithinTableConstants.LAST_STARTING.Equals( retrieve_position_within_table ) )
            {
                marker = getLastStarting( class_name, primary_retrieve_scope_fragment, non_primary_fragments );
            }
            if ( ERetrievePositionWithinTableConstants.LAST_ENDING.Equals( retrieve_position_within_table ) )
            {
                marker = getLastEnding( class_name, primary_retrieve_scope_fragment, non_primary_fragments );
            }

            if ( marker == null )
            {
                return;
            }
            else
            {
                long offset = marker.getByteOffset();
                // Only a positive byte offset is replayed. The iterator starts at that offset in
                // the intermediate temp file, and the flow reader reads the marker's content at
                // the current position. Without a flow reader on the context, nothing is read.
                if ( offset > 0 )
                {
                    FIntermediateFormat intermediate = rc.getIntermediateFormat();
                    MarkerIterator marker_itr = new MarkerIterator( intermediate, offset,
                        intermediate.getTempFileFullPath() );

                    ibex4.reading.ps.FlowReader reader = context.flow_reader;
                    if( reader != null )
                    {
                        reader.advance( rc, context, marker_itr, true );
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is pushed in start, so there is nothing to pop at the end.
        /// </summary>
        public override void end( FRenderingContext rc, XMLContext context ) { }

        /// <summary>
        /// Searches the primary fragment first, in order, for a marker flagged is_first, and then
        /// falls back to its first marker of any kind. The other fragments are tried only when the
        /// primary fragment has no markers of the class. They are tried from the last list entry
        /// backwards, and the last marker of the first fragment that has any is returned. Example:
        /// with others [A, B] and markers only in A, A's last marker is returned.
        /// </summary>
        private FOMarker getFirstStarting( string class_name, TableFragment primary_retrieve_scope_fragment, ExtendedList<object> non_primary_fragments )
        {
            var primary_retrieve_scope_fragment_markers = primary_retrieve_scope_fragment.getMarkersForClassName( class_name );
            if ( primary_retrieve_scope_fragment_markers != null )
            {
                foreach ( MarkerInfo info in primary_retrieve_scope_fragment_markers )
                {
                    if ( info.is_first )
                    {
                        return info.marker;
                    }
                }
            }

            if ( primary_retrieve_scope_fragment_markers != null && ! primary_retrieve_scope_fragment_markers.empty() )
            {
                return primary_retrieve_scope_fragment_markers.first().marker;
            }

            if ( ! ExtendedList<object>.empty( non_primary_fragments ) )
            {
                for ( int i = non_primary_fragments.size() - 1; i >= 0; i-- )
                {
                    TableFragment fragment = (TableFragment) non_primary_fragments.getAt( i );
                    ExtendedList<MarkerInfo> markers_for_class_name = fragment.getMarkersForClassName( class_name );
                    if ( ! ExtendedList<MarkerInfo>.empty( markers_for_class_name ) )
                    {
                        return markers_for_class_name.last().marker;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searches fragments in the order primary, then others from last to first, scanning each
        /// fragment's markers from last to first for one flagged is_last. If none is flagged
        /// anywhere, it returns the last marker of the first fragment in that order that has any.
        /// It returns null when no fragment has markers of the class.
        /// </summary>
        private FOMarker getLastEnding( string class_name, TableFragment primary_retrieve_scope_fragment, ExtendedList<object> non_primary_fragments )
        {
            // combine puts the primary fragment last, so reversing puts it first: others [A, B]
            // give [P, B, A].
            var list = combine( primary_retrieve_scope_fragment, non_primary_fragments ).Reversed();
            foreach ( TableFragment fragment in list )
            {
                ExtendedList<MarkerInfo> markers_for_class_name = fragment.getMarkersForClassName( class_name );
                if ( !ExtendedList<MarkerInfo>.empty( markers_for_class_name ) )
                {
                    foreach ( MarkerInfo marker_info in markers_for_class_name.Reversed() )
                    {
                        if ( marker_info.is_last )
                        {
                            return marker_info.marker;
                        }
                    }
                }
            }

            foreach ( TableFragment fragment in list )
            {
                ExtendedList<MarkerInfo> markers_for_class_name = fragment.getMarkersForClassName( class_name );
                if ( ! ExtendedList<MarkerInfo>.empty( markers_for_class_name ) )
                {
                    return markers_for_class_name.last().marker;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Builds a new list of the other fragments, if any, followed by the primary fragment, so
        /// callers that reverse it get the primary fragment first.
        /// </summary>
        private ExtendedList<object> combine( TableFragment primary_retrieve_scope_fragment, ExtendedList<object> non_primary_fragments )
        {
            ExtendedList<object> result = new ExtendedList<object>();
            if ( ! ExtendedList<object>.empty( non_primary_fragments ) )
            {
                result.add_range( non_primary_fragments );
            }
            result.push_back( primary_retrieve_scope_fragment );
            return result;
        }
        
        /// <summary>
        /// Returns the primary fragment's first marker of the class when it has one. Otherwise it
        /// returns the last marker of the first fragment in the reversed order that has one.
        /// Because the primary fragment is empty for the class at that point, this is the other
        /// fragment nearest the end of the list. It returns null if no fragment has one.
        /// </summary>
        private FOMarker getFirstIncludingCarryover( string class_name, TableFragment primary_retrieve_scope_fragment, ExtendedList<object> non_primary_fragments )
        {
            ExtendedList<MarkerInfo> markers_for_class_name = primary_retrieve_scope_fragment.getMarkersForClassName( class_name );
            if ( ! ExtendedList<MarkerInfo>.empty( markers_for_class_name ) )
            {
                return markers_for_class_name.first().marker;
            }
            var list = combine( primary_retrieve_scope_fragment, non_primary_fragments ).Reversed();
            foreach ( TableFragment fragment in list )
            {
                markers_for_class_name = fragment.getMarkersForClassName( class_name );
                if ( ! ExtendedList<MarkerInfo>.empty( markers_for_class_name ) )
                {
                    return markers_for_class_name.last().marker;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same two-pass search as getLastEnding, but the first pass looks for the last
        /// marker flagged is_first: primary fragment first, then others from last to first, each
        /// scanned backwards. The fallback returns the last marker of the first fragment in that
        /// order with any markers of the class.
        /// </summary>
        private FOMarker getLastStarting( string class_name, TableFragment primary_retrieve_scope_fragment, ExtendedList<object> non_primary_fragments )
        {
            var list = combine( primary_retrieve_scope_fragment, non_primary_fragments ).Reversed();
            foreach ( TableFragment fragment in list )
            {
                ExtendedList<MarkerInfo> markers_for_class_name = fragment.getMarkersForClassName( class_name );
                if ( !ExtendedList<MarkerInfo>.empty( markers_for_class_name ) )
                {
                    foreach ( MarkerInfo marker_info in markers_for_class_name.Reversed() )
                    {
                        if ( marker_info.is_first )
                        {
                            return marker_info.marker;
                        }
                    }
                }
            }

            foreach ( TableFragment fragment in list )
            {
                ExtendedList<MarkerInfo> markers_for_class_name = fragment.getMarkersForClassName( class_name );
                if ( ! ExtendedList<MarkerInfo>.empty( markers_for_class_name ) )
                {
                    return markers_for_class_name.last().marker;
                }
            }
            

            return null;
        }
    }
}
