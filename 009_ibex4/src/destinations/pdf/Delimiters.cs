/*
 * Opening and closing PDF string delimiters: angle brackets for the Unicode (hex) form,
 * parentheses otherwise.
 */
namespace ibex4.destinations.pdf;

class Delimiters
{
    public const string START_DELIMITER_UNICODE = "<";
    public const string START_DELIMITER_NON_UNICODE = "(";

    public const string END_DELIMITER_UNICODE = ">";
    public const string END_DELIMITER_NON_UNICODE = ")";
}
