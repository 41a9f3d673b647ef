namespace ibex4.bidi
{
    /// <summary>
    /// The explicit directional marks and embeddings. They steer the bidi algorithm and are not
    /// drawn.
    /// </summary>
    internal static class BidiControlCodes
    {
        public const int LRM = 0x200E;
        public const int RLM = 0x200F;
        public const int LRE = 0x202A;
        public const int RLE = 0x202B;
        public const int PDF = 0x202C;
        public const int LRO = 0x202D;
        public const int RLO = 0x202E;

        public static bool getIsControlCode(int code_point)
        {
            return code_point == LRM || code_point == RLM || (code_point >= LRE && code_point <= RLO);
        }
    }
}
