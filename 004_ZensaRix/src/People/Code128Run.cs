/*
 * Holds one run of a Code128 pattern: its symbol value, whether it is a bar or a space, and its
 * width in modules.
 */
namespace ZensaRix.People;

using Yummy.Hardware;

public sealed class Code128Run
{
    public Code128Run(int symbolValue, bool isBar, int modules)
    {
        SymbolValue = symbolValue;
        IsBar = isBar;
        Modules = modules;
    }

    public int SymbolValue { get; }
    public bool IsBar { get; }
    public int Modules { get; }
}
