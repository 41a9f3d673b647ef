/*
 * Implements the one-argument from-table-column function. It pops a property name, finds the table
 * column covering the cell that contains the parser's container, and pushes that column's value
 * for the property. Each lookup step that fails logs a warning and leaves the default token, the
 * string "auto", to be pushed, so evaluation goes on. Only a missing argument throws.
 */
using ibex4.formattingobjects;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects.tables;
using ibex4.logging;
using ibex4.properties;
using ibex4.utils.helpers;
using ibex4.logical;
namespace ibex4.parser2;

class Function_FromTableColumn_OneArg : Operator {
    public Function_FromTableColumn_OneArg() : base(eTokenType.FN, eOperatrClassifictn.prefix, 21, "from-table-column") {        
    }

    public override void evaluate(ShiftReduceParser parser, OperandStack operands) {

        string prop_name= null;
        // The function needs one operand on the stack, and an empty stack is an error rather than
        // a default.
        if (operands.size() < 1) {
            throw new IbexException("Missing argument for from-table-column function");
        }
        Token operand1 = operands.pop();
        if (operand1.chars == null) {
            Logger.getLogger().warning("cannot parse from-table-column '" + operand1.chars + "' - parent property name is null");
        }
        else {
            // Quotes are stripped separately at each end, so 'font-size' becomes font-size in two
            // steps, and a lone quote character becomes an empty string.
            if (operand1.chars.StartsWith("'") || operand1.chars.StartsWith("\"")) {
                operand1.chars = operand1.chars.Substring(1, operand1.chars.Length - 1);
            }
            if (operand1.chars.EndsWith("'") || operand1.chars.EndsWith("\"")) {
                operand1.chars = operand1.chars.Substring(0, operand1.chars.Length - 1);
            }
            prop_name = operand1.chars;
        }
        // This is the default result, kept whenever a lookup below fails or the column does not
        // set the property.
        Token operand = new Token(eTokenType.STRING, eUnits.STRING, "auto", 0F);
        int prop_id = IntHelper.shortFromObject(Ids.nameToId[prop_name]);

        // A zero id means the name is not a known property.
        if (prop_id == 0) {
            Logger.getLogger().warning("cannot parse from-table-column  '" + prop_name + "'");
        } else {
            ObjectWithAttributes container = parser.getContainer();
            if (container == null) {
                Logger.getLogger().warning("cannot parse from-table-column  '" + prop_name + "' - container is null");
            }
            else {
                FOTableCell cell= container.getContainingCell();
                if (cell == null) {
                    Logger.getLogger().warning("cannot parse from-table-column  '" + prop_name + "' - cannot find containing cell");
                }
                else {
                    // A cell spanning several columns covers the zero-based range from lowest to
                    // highest, inclusive.
                    int lowestColumn = cell.getColumnNumberLowestZeroBased();
                    int highestColumn = cell.getColumnNumberHighestZeroBased();
                    FOTable table = cell.getContainingTable();
                    if (table == null) {
                        Logger.getLogger().warning("cannot parse from-table-column  '" + prop_name + "' - cannot find containing table");
                    }
                    else {
                        ExtendedList<object> columns = table.getColumns();
                        if (columns == null || columns.empty()) {
                            Logger.getLogger().warning("cannot parse from-table-column  '" + prop_name + "' - containing table has no columns");
                        }
                        else
                        {
                            FOTableColumn matchingColumn = null;
                            // The first column in list order whose zero-based number falls inside
                            // the cell's range wins. For a cell covering 2 to 3 and columns
                            // numbered 0, 2 and 3, column 2 is chosen.
                            foreach (FOTableColumn column in columns) {
                                int columnNumberZero = column.getCorrectColumnNumberZeroBased();
                                if (columnNumberZero >= lowestColumn && columnNumberZero <= highestColumn) {
                                    matchingColumn = column;
                                    break;
                                }
                            }
                            if (matchingColumn == null) {
                                Logger.getLogger().warning("cannot parse from-table-column  '" + prop_name + "' - cell is column# "+ lowestColumn + "-" + highestColumn+" cannot find matching column");
                            }
                            else {
                                Property columnProperty = matchingColumn.get(prop_id);
                                // When the column does not set the property, the default token
                                // stays and no warning is logged.
                                if (columnProperty != null) {
                                    operand = makeTokenFromProperty(columnProperty, container, columnProperty.getString(container));
                                }
                            }
                        }
                    }
                }
                
            }
        }
        // The pushed token is flagged as an operand whether it came from the column or is the
        // default.
        operand.is_operand = true;
        operands.push(operand);
    }
}
