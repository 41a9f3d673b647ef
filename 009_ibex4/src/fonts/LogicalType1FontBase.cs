namespace ibex4.fonts
{
    /// <summary>
    /// Base of the single-byte Type 1 fonts: the 14 standard fonts and Type 1 files loaded from
    /// PFB/PFM. Text in these fonts is written in WinAnsi codes.
    /// </summary>
    internal abstract class LogicalType1FontBase : LogicalFont
    {
        private string _baseFont;

        public void setBaseFont(string s) { _baseFont = s; }
        public override string getBaseFont() { return _baseFont; }
    }
}
