/*
 * Integer precedence levels, rising from IRRELEVANT at 1 to FO_FUNC at 21, kept as shared
 * constants.
 */
namespace ibex4.parser2
{
    abstract class MathPrecedence
    {
        public const int IRRELEVANT  = 1;
        public const int PLUS_MINUS  = 4;
        public const int TIMES_DIVIDE = 11;
        public const int MATH_FUNC = 17;
        public const int FO_FUNC = 21;
    }
}
