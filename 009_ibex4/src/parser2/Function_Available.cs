/*
 * Implements the available prefix function. It pushes a point-valued number token built from the
 * container's cumulative vertical offset from its reference area, or zero when the parser has no
 * container.
 */
using ibex4.constants;
using ibex4.logical;
namespace ibex4.parser2;

class Function_Available : Operator {

    public Function_Available() : base(eTokenType.FN_AVAILABLE, eOperatrClassifictn.prefix, 21, "available") {
    }

    public override void evaluate(ShiftReduceParser parser, OperandStack operands) {
        int available = 0;

        ObjectWithAttributes container = parser.getContainer();
        if (container != null) {
            var rc = container.getRC();
            available = container.getCumulativeOffsetFromReferenceAreaV(false, true);
        }

        // Integer division truncates before the token is built, so an offset of 12500 yields 12.
        Token operand = new Token(eTokenType.NUMBER, eUnits.PT, "", available / 1000);
        operands.push(operand);
    }
}
