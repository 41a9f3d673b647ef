/*
 * Records the markers met in a table fragment on one page, grouped by marker class name. addMarker
 * appends to the list for its class in call order, together with first and last flags.
 * getMarkersForClassName returns that list, and dump writes the whole contents to the log.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logging;
using System.Collections.Generic;

namespace ibex4.renderer
{
    class TableFragment
    {
        /// <summary>
        /// Lists are created on first use, so every stored list has at least one entry.
        /// </summary>
        ExtendedMap<string, ExtendedList<MarkerInfo>> m_markers = new ExtendedMap<string, ExtendedList<MarkerInfo>>();
        /// <summary>
        /// Within this class, used only in the dump heading.
        /// </summary>
        public FPhysicalPageNum page_no;

        public void addMarker(string class_name,
                              FOMarker marker, 
                              bool is_first,
                              bool is_last)
        {
            // A null result means no list exists yet for this class, so one is created and stored
            // before the marker is appended.
            ExtendedList<MarkerInfo> list = m_markers[class_name];

            if (list == null)
            {
                list = new ExtendedList<MarkerInfo>();
                m_markers.Add(class_name, list);
            }
            MarkerInfo minfo = new MarkerInfo(marker, is_first, is_last);
            list.push_back(minfo);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes a caller makes show up here.
        /// Returns null when nothing is recorded for the class.
        /// </summary>
        public ExtendedList<MarkerInfo> getMarkersForClassName(string class_name)
        {
            if (m_markers == null || m_markers.empty())
            {
                return null;
            }
            if (!m_markers.ContainsKey(class_name))
            {
                return null;
            }
            return m_markers[class_name];
        }

        public bool empty()
        {
            return (m_markers == null || m_markers.empty());
        }

        /// <summary>
        /// Logs the page heading, then each class name followed by one line per marker showing its
        /// internal object number.
        /// </summary>
        public void  dump()
        {
            Logger.getLogger().info("dump of TableFragment for page " + this.page_no.ToString());

            if (!empty())
            {
                foreach (KeyValuePair<string, ExtendedList<MarkerInfo>> pair in m_markers)
                {
                    Logger.getLogger().info("marker class name " + pair.Key);
                    ExtendedList<MarkerInfo> info = pair.Value;
                    for (int i = 0; i < info.size(); i++)
                    {
                        MarkerInfo minfo = info.getAt(i);
                        Logger.getLogger().info("info->marker->ono =" + minfo.marker.ObjectNumberInternal.ToString());
                    }
                }
            }
        }
    }
}
