/*
 * Contract for parsers that evaluate an expression string for a property on a container.
 */
using ibex4.logical;
using ibex4.properties;
namespace ibex4.parser;

abstract class ParserBase {

    public abstract void parse(ObjectWithAttributes container, Property property, string expr);
}
