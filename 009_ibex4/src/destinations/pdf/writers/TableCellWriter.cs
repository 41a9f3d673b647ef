/*
 * Writes a table cell, with the pass type choosing the work. TableBackgroundsOnly resolves and
 * paints the background, Normal writes the content inside a tagged marked-content scope, and
 * TableBordersOnly paints the borders. Any other pass only pushes and pops the allocation
 * transform. Backgrounds and borders are wrapped as artifacts. For PDF/UA output, the Normal pass
 * also builds the cell's structure attributes. These are the row and column spans plus header
 * links: TH cells point to header cells above them, and TD cells to last-header-row cells over the
 * same columns, by ids stashed in the rendering context.
 */
using System;
using System.Linq;
using FOTableCell = ibex4.formattingobjects.tables.FOTableCell;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using ObjectWoA = ibex4.logical.ObjectWithAttributes;
using EPassType = ibex4.constants.EPassType;
using FOTableRow = ibex4.formattingobjects.tables.FOTableRow;
using FOTableBody = ibex4.formattingobjects.tables.FOTableBody;
using FOTableColumn = ibex4.formattingobjects.tables.FOTableColumn;
using FOTable = ibex4.formattingobjects.tables.FOTable;
using FOTableHeader = ibex4.formattingobjects.tables.FOTableHeader;
using FOColour = ibex4.color.FOColour;
using ibex4.formattingobjects;
using ibex4.constants;

namespace ibex4.destinations.pdf.writers
{
    class TableCellWriter : IDCollector, ibex4.interfaces.IPDFWriter
    {
        /// <summary>
        /// A transparent cell background is replaced by the first non-transparent color found on
        /// the row, then the body, then the table column at the cell's lowest column index, then
        /// the table. The color found is written into the cell. Example: if the cell and row are
        /// transparent and the body is red, the cell gets red and the column and table are not
        /// read.
        /// </summary>
        private void updateBackgroundColor(FOTableCell cell)
        {
            FOColour background_color = cell[Ids.BACKGROUND_COLOR].getColor(cell);
            // If the cell is transparent, inherit from below
            if (background_color != null && background_color.getIsTransparent())
            {
                bool bResolved = false;

                FOTableRow row = cell.getParentAsRowOrNull();
                if (row != null)
                {
                    background_color = row[Ids.BACKGROUND_COLOR].getColor(row);
                    if (!background_color.getIsTransparent())
                    {
                        // Copy the background color into the cell.
                        cell.setAttribute(Ids.BACKGROUND_COLOR, background_color);
                        bResolved = true;
                    }
                    else
                    {
                        FOTableBody body = (FOTableBody)row.getParent();
                        if (body != null)
                        {
                            background_color = body[Ids.BACKGROUND_COLOR].getColor(body);
                            if (!background_color.getIsTransparent())
                            {
                                // Copy the background color into the cell.
                                cell.setAttribute(Ids.BACKGROUND_COLOR, background_color);
                                bResolved = true;
                            }
                            else
                            {
                                // A spanning cell uses its lowest zero-based column. An index
                                // beyond the column list skips straight to the table; for example,
                                // column 3 with only 2 columns defined.
                                int column = cell.getColumnNumberLowestZeroBased();
                                FOTable table = (FOTable)body.getParent();

                                ExtendedList<object> columns = table.getColumns();
                                if (columns != null)
                                {
                                    if (columns.Count > column)
                                    {
                                        FOTableColumn tableColumn = (FOTableColumn)columns[column];
                                        background_color = tableColumn[Ids.BACKGROUND_COLOR].getColor(tableColumn);
                                        if (!background_color.getIsTransparent())
                                        {
                                            // Copy the background color into the cell.
                                            cell.setAttribute(Ids.BACKGROUND_COLOR, background_color);
                                            bResolved = true;
                                        }
                                    }
                                }

                                if (bResolved == false)
                                {
                                    if (table != null)
                                    {
                                        background_color = table[Ids.BACKGROUND_COLOR].getColor(table);
                                        if (!background_color.getIsTransparent())
                                        {
                                            // Copy the background color into the cell.
                                            cell.setAttribute(Ids.BACKGROUND_COLOR, background_color);
                                            bResolved = true;
                                        }
                                    }
                                }
                            
                            }
                        }
                    }
                }
            }
            // Background traits are recalculated whether or not a color was copied.
            cell.calcBackgroundTraits();
        }





        public void Write(WriterAdapter adapter,
                          AreaStack stack,
                          TransformationStack tstack,
                          Object obj,
                          bool add_objects,
                          EPassType PassType)
        {
            if (!(obj is FOTableCell)) { return; }
            FOTableCell cell = (FOTableCell)obj;

            // Resolution happens only in the backgrounds pass, before painting, and it changes the
            // cell's own background attribute.
            if (PassType == EPassType.TableBackgroundsOnly)
            {
                updateBackgroundColor(cell);
            }

            if (PassType == ibex4.constants.EPassType.Normal)
            {
                // Of the passes a cell goes through, only Normal collects ids and index keys.
                CollectIdsAndIndexKeys(adapter, stack, tstack, cell, add_objects);
            }
            using (new PushAllocationTransform(tstack, cell))
            {
                switch (PassType)
                {
                // Returning inside the using still disposes the allocation push.
                default:
                    return;

                case EPassType.TableBackgroundsOnly:
                    using (new ArtifactMarkedContentScope(adapter, cell.z_index, add_objects))
                    {
                        adapter.WriteBackground(stack, tstack, cell, true, add_objects);
                    }
                    break;

                case EPassType.Normal:
                    // Without PDF/UA the tag is always "TD". With PDF/UA, GetTag is given "TH"
                    // inside a table header and "TD" elsewhere.
                    string tableCellType = "TD";
                    if (adapter.rc.CreatingPDFUA() == true)
                    {
                        if(stack.getInsideTableHeader() == true)
                        {
                            tableCellType = cell.GetTag(adapter.rc, "TH");
                        }
                        else
                        {
                            tableCellType = cell.GetTag(adapter.rc, "TD");
                        }
                    }

                    // The flag passed here is always true, since this case is reached only in the
                    // Normal pass.
                    using(MarkedContentScope mcScope = new MarkedContentScope(adapter, tableCellType, cell.z_index, (PassType == EPassType.Normal), cell.XmlLang, null, null))
                    {
                        if ((adapter.rc.CreatingPDFUA() == true) && (mcScope.Child != null))
                        {
                            // Create the Attributes dictionary for this td or th

                            var Attributes = new PDFDictionary();
                            // A span of 1 is left out; only a span greater than 1 is written.
                            if (cell.getRowspan() > 1)
                            {
                                Attributes.addEntry(Names.ROWSPAN, new ibex4.destinations.pdf.primitives.PrimitiveInteger(cell.getRowspan()));
                            }
                            if (cell.getColspan() > 1)
                            {
                                Attributes.addEntry(Names.COLSPAN, new ibex4.destinations.pdf.primitives.PrimitiveInteger(cell.getColspan()));
                            }
                            if (tableCellType == "TH")
                            {
                                // The structure object is given a number first, because
                                // AllocateNextTHID takes that number to produce the id stored
                                // under Names.ID.
                                mcScope.Child.CorrespondingPDFObject.setNumberIfZero(adapter.rc);
                                string thID = adapter.rc.AllocateNextTHID(mcScope.Child.CorrespondingPDFObject.getNumber());
                                mcScope.Child.CorrespondingPDFObject.addEntry(Names.ID, new ibex4.destinations.pdf.primitives.PrimitiveString(mcScope.Child.CorrespondingPDFObject, thID));
                                Attributes.addEntry(Names.SCOPE, Names.COLUMN);
                                FOTableHeader tableHeader = stack.getTableHeader();
                                FOTableRow tableRow = stack.getTableRow();
                                if(tableHeader != null && tableRow != null)
                                {
                                    // -1 means the row was not found among the header's rows; then
                                    // nothing is stashed or linked.
                                    int iThisRow = tableHeader.GetWhichRowIsThis(tableRow);
                                    if(iThisRow != -1)
                                    {
                                        int startColumn = cell.getColumnNumberLowestZeroBased();
                                        int endColumn = cell.getColumnNumberHighestZeroBased();
                                        int headerRowObjectNum = tableHeader.ObjectNumberInternal;
                                        // Records this TH's id, row index and column range under
                                        // the header's internal object number, so later cells can
                                        // look it up.
                                        adapter.rc.StashTHDetails(headerRowObjectNum, iThisRow, thID, startColumn, endColumn);

                                        // We need the headers of all TH in the above rows that span this column

                                        if (iThisRow > 0)
                                        {
                                            // For header rows after the first, the ids returned
                                            // are those stashed for row iThisRow-1 or above that
                                            // the lookup matches to this cell's column range.
                                            ibex4.destinations.pdf.primitives.PrimitiveArrayExpandable headers = new ibex4.destinations.pdf.primitives.PrimitiveArrayExpandable();

                                            foreach (string s in adapter.rc.GetTDDetailsFromSpecificRowOrAbove(headerRowObjectNum, iThisRow -1, startColumn, endColumn))
                                            {
                                                headers.add(new ibex4.destinations.pdf.primitives.PrimitiveString(mcScope.Child.CorrespondingPDFObject, s));
                                            }
                                            // An empty headers array is not added.
                                            if(headers.size() > 0)
                                            {
                                                Attributes.addEntry(Names.HEADERS, headers);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (tableCellType == "TD")
                            {
                                // A TD gets headers only when the stack has a table that has a
                                // header. The ids come from that header's last row over
                                // startColumn..endColumn.
                                ibex4.destinations.pdf.primitives.PrimitiveArrayExpandable headers = new ibex4.destinations.pdf.primitives.PrimitiveArrayExpandable();

                                int startColumn = cell.getColumnNumberLowestZeroBased();
                                int endColumn = cell.getColumnNumberHighestZeroBased();
                                FOTable tableForCell = stack.getTable();
                                if(tableForCell != null)
                                {
                                  FOTableHeader tableHeader = tableForCell.getHeader();
                                    if (tableHeader != null)
                                    {
                                        int headerRowObjectNum = tableHeader.ObjectNumberInternal;
                                        foreach (string s in adapter.rc.GetTDDetailsFromLastHeaderRow(headerRowObjectNum, startColumn, endColumn))
                                        {
                                            headers.add(new ibex4.destinations.pdf.primitives.PrimitiveString(mcScope.Child.CorrespondingPDFObject, s));
                                        }

                                        if (headers.size() > 0)
                                        {
                                            Attributes.addEntry(Names.HEADERS, headers);
                                        }
                                    }
                                }                                
                            }

                            // The dictionary is attached only when it has at least one entry; it
                            // is then given the Table owner and a number. Example: a TD with spans
                            // of 1 and no matching headers gets no dictionary.
                            if (Attributes.Count() > 0)
                            {
                                Attributes.addEntry(Names.O, Names.TABLE);

                                // Give the Attributes dictionary a number and add it to mcScope
                                Attributes.setNumberIfZero(adapter.rc);
                                mcScope.Child.Attributes = Attributes;
                            }
                        }

                        // The content transform is pushed inside the marked-content scope, so the
                        // children and floats are written within the cell's scope. It is popped
                        // before the scope closes.
                        tstack.push(TransformationHelper.makeContentTransform(tstack, cell));
                        WriterFactory.WriteEnumerable(adapter, stack, tstack, cell, add_objects, PassType);
                        WriterFactory.WriteEnumerable(adapter, stack, tstack, cell.getFloatsDescendantFromThisRefArea(), add_objects, PassType);
                        tstack.pop();
                    }
                    break;

                case EPassType.TableBordersOnly:
                    // Borders are written as an artifact within the allocation transform.
                    using (new ArtifactMarkedContentScope(adapter, cell.z_index, add_objects))
                    {
                        adapter.WriteBorders(stack, tstack, cell, add_objects);
                    }
                    break;
                }
            }
        }
    }
}
