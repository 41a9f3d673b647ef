/*
 * Supplies the parser in use; each call returns a new ShiftReduceParser.
 */
using ibex4.parser2;
namespace ibex4.parser;

abstract class ParserFactory {
    public static ParserBase make() {
        return new ShiftReduceParser();
    }
}
