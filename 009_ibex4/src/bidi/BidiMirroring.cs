/*
 * Holds a fixed table that pairs each listed character with its horizontally mirrored counterpart,
 * and answers lookups against it. The static constructor fills the table once before the first
 * call to get. After that the table is only read. get returns the partner character, or '\0' when
 * the character has no entry, so callers test for '\0' rather than catching an exception. Every
 * key added below also appears as a value whose own entry points back, so get(get(c)) == c for any
 * mapped c.
 */
using ibex4.collections;
using System.Linq;

namespace ibex4.bidi
{
    /// <summary>
    /// Only static members are used, so there is no per-instance state, and every caller shares the
    /// single table in _map.
    /// </summary>
    class BidiMirroring
    {
        /// <summary>
        /// Maps a character to its mirrored partner. It is written only inside the static
        /// constructor and read only by get, so no caller mutates it after type initialisation.
        /// </summary>
        private static ExtendedMap<char, char> _map;

        /// <summary>
        /// The private constructor stops callers from creating instances, so access goes through
        /// the static get method.
        /// </summary>
        private BidiMirroring() { }

        /// <summary>
        /// The runtime runs this once, before the first access to get, so lookups never see a
        /// partly built table. If one of the Add calls throws, the type fails to initialise and
        /// later calls to get throw as well.
        /// </summary>
        static BidiMirroring()
        {
            // Keys and values are single UTF-16 chars, so only characters that fit in one code
            // unit can be listed. A lone surrogate passed to get finds no entry and yields '\0'.
            _map = new ExtendedMap<char, char>();
            _map.Add('(', ')');
            _map.Add(')', '(');
            _map.Add('<', '>');
            _map.Add('>', '<');
            _map.Add('[', ']');
            _map.Add(']', '[');
            _map.Add('{', '}');
            _map.Add('}', '{');
            _map.Add('«', '»');
            _map.Add('»', '«');
            _map.Add('‹', '›');
            _map.Add('›', '‹');
            _map.Add('⁅', '⁆');
            _map.Add('⁆', '⁅');
            _map.Add('⁽', '⁾');
            _map.Add('⁾', '⁽');
            _map.Add('₍', '₎');
            _map.Add('₎', '₍');
            // These six membership symbols pair across the block rather than with their
            // neighbours, for example '∈' (first) maps to '∋' (fourth), and '∋' maps back to '∈'.
            _map.Add('∈', '∋');
            _map.Add('∉', '∌');
            _map.Add('∊', '∍');
            _map.Add('∋', '∈');
            _map.Add('∌', '∉');
            _map.Add('∍', '∊');
            // This partner is not adjacent in code order, and its reverse entry sits much later in
            // the table, next to the other entries from that block.
            _map.Add('∕', '⧵');
            _map.Add('∼', '∽');
            _map.Add('∽', '∼');
            // Cross-block pair: the reverse mapping from '⋍' back to '≃' is added further down, in
            // code-point order with its own block.
            _map.Add('≃', '⋍');
            _map.Add('≒', '≓');
            _map.Add('≓', '≒');
            _map.Add('≔', '≕');
            _map.Add('≕', '≔');
            _map.Add('≤', '≥');
            _map.Add('≥', '≤');
            _map.Add('≦', '≧');
            _map.Add('≧', '≦');
            _map.Add('≨', '≩');
            _map.Add('≩', '≨');
            _map.Add('≪', '≫');
            _map.Add('≫', '≪');
            _map.Add('≮', '≯');
            _map.Add('≯', '≮');
            _map.Add('≰', '≱');
            _map.Add('≱', '≰');
            _map.Add('≲', '≳');
            _map.Add('≳', '≲');
            _map.Add('≴', '≵');
            _map.Add('≵', '≴');
            _map.Add('≶', '≷');
            _map.Add('≷', '≶');
            _map.Add('≸', '≹');
            _map.Add('≹', '≸');
            _map.Add('≺', '≻');
            _map.Add('≻', '≺');
            _map.Add('≼', '≽');
            _map.Add('≽', '≼');
            _map.Add('≾', '≿');
            _map.Add('≿', '≾');
            _map.Add('⊀', '⊁');
            _map.Add('⊁', '⊀');
            _map.Add('⊂', '⊃');
            _map.Add('⊃', '⊂');
            _map.Add('⊄', '⊅');
            _map.Add('⊅', '⊄');
            _map.Add('⊆', '⊇');
            _map.Add('⊇', '⊆');
            _map.Add('⊈', '⊉');
            _map.Add('⊉', '⊈');
            _map.Add('⊊', '⊋');
            _map.Add('⊋', '⊊');
            _map.Add('⊏', '⊐');
            _map.Add('⊐', '⊏');
            _map.Add('⊑', '⊒');
            _map.Add('⊒', '⊑');
            // The partner '⦸' is in a different block, and its reverse entry appears in that
            // block's group below, which keeps the mapping symmetric.
            _map.Add('⊘', '⦸');
            _map.Add('⊢', '⊣');
            _map.Add('⊣', '⊢');
            // Four turnstile-style symbols here map to partners in a later block, and each
            // partner's reverse entry is listed near the end of the table.
            _map.Add('⊦', '⫞');
            _map.Add('⊨', '⫤');
            _map.Add('⊩', '⫣');
            _map.Add('⊫', '⫥');
            _map.Add('⊰', '⊱');
            _map.Add('⊱', '⊰');
            _map.Add('⊲', '⊳');
            _map.Add('⊳', '⊲');
            _map.Add('⊴', '⊵');
            _map.Add('⊵', '⊴');
            _map.Add('⊶', '⊷');
            _map.Add('⊷', '⊶');
            _map.Add('⋉', '⋊');
            _map.Add('⋊', '⋉');
            _map.Add('⋋', '⋌');
            _map.Add('⋌', '⋋');
            _map.Add('⋍', '≃');
            _map.Add('⋐', '⋑');
            _map.Add('⋑', '⋐');
            _map.Add('⋖', '⋗');
            _map.Add('⋗', '⋖');
            _map.Add('⋘', '⋙');
            _map.Add('⋙', '⋘');
            _map.Add('⋚', '⋛');
            _map.Add('⋛', '⋚');
            _map.Add('⋜', '⋝');
            _map.Add('⋝', '⋜');
            _map.Add('⋞', '⋟');
            _map.Add('⋟', '⋞');
            _map.Add('⋠', '⋡');
            _map.Add('⋡', '⋠');
            _map.Add('⋢', '⋣');
            _map.Add('⋣', '⋢');
            _map.Add('⋤', '⋥');
            _map.Add('⋥', '⋤');
            _map.Add('⋦', '⋧');
            _map.Add('⋧', '⋦');
            _map.Add('⋨', '⋩');
            _map.Add('⋩', '⋨');
            _map.Add('⋪', '⋫');
            _map.Add('⋫', '⋪');
            _map.Add('⋬', '⋭');
            _map.Add('⋭', '⋬');
            _map.Add('⋰', '⋱');
            _map.Add('⋱', '⋰');
            // Unlike most groups, these five symbols pair with characters eight positions later
            // rather than with their immediate neighbours, and the reverse entries follow right
            // after them.
            _map.Add('⋲', '⋺');
            _map.Add('⋳', '⋻');
            _map.Add('⋴', '⋼');
            _map.Add('⋶', '⋽');
            _map.Add('⋷', '⋾');
            _map.Add('⋺', '⋲');
            _map.Add('⋻', '⋳');
            _map.Add('⋼', '⋴');
            _map.Add('⋽', '⋶');
            _map.Add('⋾', '⋷');
            _map.Add('⌈', '⌉');
            _map.Add('⌉', '⌈');
            _map.Add('⌊', '⌋');
            _map.Add('⌋', '⌊');
            _map.Add('〈', '〉');
            _map.Add('〉', '〈');
            _map.Add('❨', '❩');
            _map.Add('❩', '❨');
            _map.Add('❪', '❫');
            _map.Add('❫', '❪');
            _map.Add('❬', '❭');
            _map.Add('❭', '❬');
            _map.Add('❮', '❯');
            _map.Add('❯', '❮');
            _map.Add('❰', '❱');
            _map.Add('❱', '❰');
            _map.Add('❲', '❳');
            _map.Add('❳', '❲');
            _map.Add('❴', '❵');
            _map.Add('❵', '❴');
            _map.Add('⟕', '⟖');
            _map.Add('⟖', '⟕');
            _map.Add('⟝', '⟞');
            _map.Add('⟞', '⟝');
            _map.Add('⟢', '⟣');
            _map.Add('⟣', '⟢');
            _map.Add('⟤', '⟥');
            _map.Add('⟥', '⟤');
            _map.Add('⟦', '⟧');
            _map.Add('⟧', '⟦');
            _map.Add('⟨', '⟩');
            _map.Add('⟩', '⟨');
            _map.Add('⟪', '⟫');
            _map.Add('⟫', '⟪');
            _map.Add('⦃', '⦄');
            _map.Add('⦄', '⦃');
            _map.Add('⦅', '⦆');
            _map.Add('⦆', '⦅');
            _map.Add('⦇', '⦈');
            _map.Add('⦈', '⦇');
            _map.Add('⦉', '⦊');
            _map.Add('⦊', '⦉');
            _map.Add('⦋', '⦌');
            _map.Add('⦌', '⦋');
            // Here '⦍' pairs with '⦐' and '⦎' with '⦏', an outer and inner crossing rather than
            // adjacent pairs. Each of the four entries still maps back to its partner.
            _map.Add('⦍', '⦐');
            _map.Add('⦎', '⦏');
            _map.Add('⦏', '⦎');
            _map.Add('⦐', '⦍');
            _map.Add('⦑', '⦒');
            _map.Add('⦒', '⦑');
            _map.Add('⦓', '⦔');
            _map.Add('⦔', '⦓');
            _map.Add('⦕', '⦖');
            _map.Add('⦖', '⦕');
            _map.Add('⦗', '⦘');
            _map.Add('⦘', '⦗');
            _map.Add('⦸', '⊘');
            _map.Add('⧀', '⧁');
            _map.Add('⧁', '⧀');
            _map.Add('⧄', '⧅');
            _map.Add('⧅', '⧄');
            _map.Add('⧏', '⧐');
            _map.Add('⧐', '⧏');
            _map.Add('⧑', '⧒');
            _map.Add('⧒', '⧑');
            _map.Add('⧔', '⧕');
            _map.Add('⧕', '⧔');
            _map.Add('⧘', '⧙');
            _map.Add('⧙', '⧘');
            _map.Add('⧚', '⧛');
            _map.Add('⧛', '⧚');
            // Reverse of the earlier '∕' entry. Dropping either side would make get return '\0'
            // for one direction only.
            _map.Add('⧵', '∕');
            _map.Add('⧸', '⧹');
            _map.Add('⧹', '⧸');
            _map.Add('⧼', '⧽');
            _map.Add('⧽', '⧼');
            _map.Add('⨫', '⨬');
            _map.Add('⨬', '⨫');
            _map.Add('⨭', '⨮');
            _map.Add('⨮', '⨭');
            _map.Add('⨴', '⨵');
            _map.Add('⨵', '⨴');
            _map.Add('⨼', '⨽');
            _map.Add('⨽', '⨼');
            _map.Add('⩤', '⩥');
            _map.Add('⩥', '⩤');
            _map.Add('⩹', '⩺');
            _map.Add('⩺', '⩹');
            _map.Add('⩽', '⩾');
            _map.Add('⩾', '⩽');
            _map.Add('⩿', '⪀');
            _map.Add('⪀', '⩿');
            _map.Add('⪁', '⪂');
            _map.Add('⪂', '⪁');
            _map.Add('⪃', '⪄');
            _map.Add('⪄', '⪃');
            _map.Add('⪋', '⪌');
            _map.Add('⪌', '⪋');
            _map.Add('⪑', '⪒');
            _map.Add('⪒', '⪑');
            _map.Add('⪓', '⪔');
            _map.Add('⪔', '⪓');
            _map.Add('⪕', '⪖');
            _map.Add('⪖', '⪕');
            _map.Add('⪗', '⪘');
            _map.Add('⪘', '⪗');
            _map.Add('⪙', '⪚');
            _map.Add('⪚', '⪙');
            _map.Add('⪛', '⪜');
            _map.Add('⪜', '⪛');
            _map.Add('⪡', '⪢');
            _map.Add('⪢', '⪡');
            _map.Add('⪦', '⪧');
            _map.Add('⪧', '⪦');
            _map.Add('⪨', '⪩');
            _map.Add('⪩', '⪨');
            _map.Add('⪪', '⪫');
            _map.Add('⪫', '⪪');
            _map.Add('⪬', '⪭');
            _map.Add('⪭', '⪬');
            _map.Add('⪯', '⪰');
            _map.Add('⪰', '⪯');
            _map.Add('⪳', '⪴');
            _map.Add('⪴', '⪳');
            _map.Add('⪻', '⪼');
            _map.Add('⪼', '⪻');
            _map.Add('⪽', '⪾');
            _map.Add('⪾', '⪽');
            _map.Add('⪿', '⫀');
            _map.Add('⫀', '⪿');
            _map.Add('⫁', '⫂');
            _map.Add('⫂', '⫁');
            _map.Add('⫃', '⫄');
            _map.Add('⫄', '⫃');
            _map.Add('⫅', '⫆');
            _map.Add('⫆', '⫅');
            _map.Add('⫍', '⫎');
            _map.Add('⫎', '⫍');
            _map.Add('⫏', '⫐');
            _map.Add('⫐', '⫏');
            _map.Add('⫑', '⫒');
            _map.Add('⫒', '⫑');
            _map.Add('⫓', '⫔');
            _map.Add('⫔', '⫓');
            _map.Add('⫕', '⫖');
            _map.Add('⫖', '⫕');
            // Reverse entries for the turnstile group listed earlier. They must stay in step with
            // those four entries, or the round trip would break.
            _map.Add('⫞', '⊦');
            _map.Add('⫣', '⊩');
            _map.Add('⫤', '⊨');
            _map.Add('⫥', '⊫');
            _map.Add('⫬', '⫭');
            _map.Add('⫭', '⫬');
            _map.Add('⫷', '⫸');
            _map.Add('⫸', '⫷');
            _map.Add('⫹', '⫺');
            _map.Add('⫺', '⫹');
            // From here the table covers CJK and fullwidth bracket forms, each again added in both
            // directions.
            _map.Add('《', '》');
            _map.Add('》', '《');
            _map.Add('「', '」');
            _map.Add('」', '「');
            _map.Add('『', '』');
            _map.Add('』', '『');
            _map.Add('【', '】');
            _map.Add('】', '【');
            _map.Add('〔', '〕');
            _map.Add('〕', '〔');
            _map.Add('〖', '〗');
            _map.Add('〗', '〖');
            _map.Add('〘', '〙');
            _map.Add('〙', '〘');
            _map.Add('〚', '〛');
            _map.Add('〛', '〚');
            _map.Add('（', '）');
            _map.Add('）', '（');
            _map.Add('＜', '＞');
            _map.Add('＞', '＜');
            _map.Add('［', '］');
            _map.Add('］', '［');
            _map.Add('｛', '｝');
            _map.Add('｝', '｛');
            _map.Add('｟', '｠');
            _map.Add('｠', '｟');
            _map.Add('｢', '｣');
            _map.Add('｣', '｢');
        }

        /// <summary>
        /// Returns the mirrored partner of from. For any unlisted character, including '\0' itself,
        /// it returns '\0'. Example: get('(') gives ')', get('≤') gives '≥', get('a') gives '\0'.
        /// </summary>
        public static char get(char from)
        {
            // The key is checked before indexing so that a missing character yields the sentinel
            // below, not whatever the indexer does for an absent key. This costs two lookups for a
            // hit.
            if (_map.ContainsKey(from))
            {
                return _map[from];
            }
            // '\0' is never a key or a value in the table, so callers can treat it unambiguously
            // as "no mirror".
            return '\0';
        }
    }
}
