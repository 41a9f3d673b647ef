/*
 * Severity of a CSS parse problem: warning or error.
 */
namespace ibex4.svg.css
{
    public enum ParseExceptionType { Warning, Error };
}
