namespace ZensaRix.People;

using Yummy.Hardware;

/// <summary>
/// The bars and spaces of a Code 128 (set B) barcode, for drawing it as vector shapes. The symbols
/// are the same ones the barcode font prints for Code128BEncoder: start B, the prefixed content,
/// the checksum and stop.
/// </summary>
public static class Code128VectorPattern
{
    private const int StartB = 104;
    private const int Stop = 106;

    /// <summary>
    /// Module widths of each symbol value, bar first and then alternating (the standard Code 128
    /// table); every symbol is 11 modules wide, the stop 13.
    /// </summary>
    private static readonly string[] Widths =
    {
        "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
        "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
        "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
        "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
        "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
        "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
        "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
        "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
        "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
        "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
        "114131", "311141", "411131", "211412", "211214", "211232", "2331112",
    };

    /// <summary>
    /// The runs of the barcode for the given type and content; none for no content or the None
    /// type, as the encoder prints nothing for them.
    /// </summary>
    public static List<Code128Run> GetRuns(BarcodeType type, string content)
    {
        var runs = new List<Code128Run>();
        var encoded = Code128BEncoder.Encode(type, content);
        if (string.IsNullOrEmpty(encoded))
            return runs;

        var values = new List<int> { StartB };
        values.AddRange(encoded.Select(c => c - 32));
        // The checksum is the start value plus each symbol value times its position, modulo 103,
        // as Code128.CalculateChecksum works it for the font.
        values.Add((StartB + values.Skip(1).Select((v, i) => v * (i + 1)).Sum()) % 103);
        values.Add(Stop);

        foreach (var value in values)
        {
            var widths = Widths[value];
            for (int i = 0; i < widths.Length; i++)
                runs.Add(new Code128Run(value, isBar: i % 2 == 0, modules: widths[i] - '0'));
        }
        return runs;
    }
}
