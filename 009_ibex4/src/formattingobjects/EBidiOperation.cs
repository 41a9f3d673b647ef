/*
 * Whether a bidirectional pass runs for width calculation or for the final result.
 */
namespace ibex4.formattingobjects
{
    enum EBidiOperation { WidthCalculation, Final }
}
