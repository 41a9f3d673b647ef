using ibex4.collections;

namespace ibex4.constants
{
    internal class UnicodeToAnsiTranslator
    {
        /// <summary>
        /// Shared table from input character to output code; it is filled in the static
        /// constructor, and in this file only translate reads it afterwards.
        /// </summary>
        private static ExtendedMap<char, char> _map;
        /// <summary>
        /// Private so no instance can be created; every caller goes through the static translate.
        /// </summary>
        private UnicodeToAnsiTranslator()
        {

        }

        /// <summary>
        /// Runs once, before translate is first used, so the table is complete before any lookup.
        /// The entries come in groups: identity pairs for ordinary text first, then positional runs
        /// of dingbats and arrows, then positional runs of Greek and mathematical symbols.
        /// </summary>
        static UnicodeToAnsiTranslator()
        {
            // A new table is created here, and each following line assigns one key through the
            // indexer.
            _map = new ExtendedMap<char, char>();
            // Uppercase letters are grouped with each base letter followed by its accented forms,
            // and any character that exists in Latin-1 keeps its own value, so 'Æ' stays 'Æ'.
            _map['A'] = 'A';
            _map['Æ'] = 'Æ';
            _map['Á'] = 'Á';
            _map['Â'] = 'Â';
            _map['Ä'] = 'Ä';
            _map['À'] = 'À';
            _map['Å'] = 'Å';
            _map['Ã'] = 'Ã';
            _map['B'] = 'B';
            _map['C'] = 'C';
            _map['Ç'] = 'Ç';
            _map['D'] = 'D';
            _map['E'] = 'E';
            _map['É'] = 'É';
            _map['Ê'] = 'Ê';
            _map['Ë'] = 'Ë';
            _map['È'] = 'È';
            _map['Ð'] = 'Ð';
            _map['€'] = '\u0080';
            _map['F'] = 'F';
            _map['G'] = 'G';
            // Letters such as 'Ǧ', 'İ', 'Ĳ', 'Ł', 'Ş' and 'Ž' are stored with the target '\0',
            // which translate also returns for a character with no entry, so a caller cannot tell
            // these letters from unmapped ones.
            _map['Ǧ'] = '\0';
            _map['H'] = 'H';
            _map['I'] = 'I';
            _map['Í'] = 'Í';
            _map['Î'] = 'Î';
            _map['Ï'] = 'Ï';
            _map['İ'] = '\0';
            _map['Ì'] = 'Ì';
            _map['Ĳ'] = '\0';
            _map['J'] = 'J';
            _map['K'] = 'K';
            _map['L'] = 'L';
            _map['Ł'] = '\0';
            _map['M'] = 'M';
            _map['N'] = 'N';
            _map['Ñ'] = 'Ñ';
            _map['O'] = 'O';
            _map['Œ'] = '\u008C';
            _map['Ó'] = 'Ó';
            _map['Ô'] = 'Ô';
            _map['Ö'] = 'Ö';
            _map['Ò'] = 'Ò';
            _map['Ø'] = 'Ø';
            _map['Õ'] = 'Õ';
            _map['P'] = 'P';
            _map['Q'] = 'Q';
            _map['R'] = 'R';
            _map['S'] = 'S';
            _map['Š'] = '\u008A';
            _map['Ş'] = '\0';
            _map['T'] = 'T';
            _map['Þ'] = 'Þ';
            _map['U'] = 'U';
            _map['Ú'] = 'Ú';
            _map['Û'] = 'Û';
            _map['Ü'] = 'Ü';
            _map['Ù'] = 'Ù';
            _map['V'] = 'V';
            _map['W'] = 'W';
            _map['X'] = 'X';
            _map['Y'] = 'Y';
            _map['Ý'] = 'Ý';
            _map['Ÿ'] = '\u009F';
            _map['Z'] = 'Z';
            _map['Ž'] = '\0';
            // The lowercase group mixes ASCII punctuation in among the letters, for example '&',
            // '^' and '@' under 'a'; where an entry sits in the list has no effect on lookup, only
            // its key matters.
            _map['a'] = 'a';
            _map['á'] = 'á';
            _map['â'] = 'â';
            _map['´'] = '´';
            _map['ä'] = 'ä';
            _map['æ'] = 'æ';
            _map['à'] = 'à';
            _map['&'] = '&';
            _map['å'] = 'å';
            _map['^'] = '^';
            _map['~'] = '~';
            _map['*'] = '*';
            _map['@'] = '@';
            _map['ã'] = 'ã';
            _map['b'] = 'b';
            _map['\\'] = '\\';
            _map['|'] = '|';
            _map['{'] = '{';
            _map['}'] = '}';
            _map['['] = '[';
            _map[']'] = ']';
            _map['˘'] = '\0';
            _map['¦'] = '¦';
            _map['•'] = '\u0095';
            _map['c'] = 'c';
            _map['ˇ'] = '\0';
            _map['ç'] = 'ç';
            _map['¸'] = '¸';
            _map['¢'] = '¢';
            _map['ˆ'] = '\u0088';
            _map[':'] = ':';
            _map[','] = ',';
            _map['©'] = '©';
            _map['¤'] = '¤';
            _map['d'] = 'd';
            _map['†'] = '\u0086';
            _map['‡'] = '\u0087';
            _map['°'] = '°';
            _map['¨'] = '¨';
            _map['÷'] = '÷';
            _map['$'] = '$';
            _map['˙'] = '\0';
            _map['ɩ'] = '\0';
            _map['e'] = 'e';
            _map['é'] = 'é';
            _map['ê'] = 'ê';
            _map['ë'] = 'ë';
            _map['è'] = 'è';
            // Digits are scattered through the lowercase group, for example '8' under 'e' and '5'
            // under 'f', and each maps to itself.
            _map['8'] = '8';
            _map['…'] = '\u0085';
            _map['—'] = '\u0097';
            _map['–'] = '\u0096';
            _map['='] = '=';
            _map['ð'] = 'ð';
            _map['!'] = '!';
            _map['¡'] = '¡';
            _map['f'] = 'f';
            // The null character is a key that maps to '\0', so translating it gives '\0' through
            // the table rather than through the missing-key branch.
            _map['\0'] = '\0';
            _map['5'] = '5';
            _map['\0'] = '\0';
            _map['\u0083'] = '\u0083';
            _map['4'] = '4';
            _map['g'] = 'g';
            _map['ǧ'] = '\0';
            _map['ß'] = 'ß';
            _map['`'] = '`';
            _map['>'] = '>';
            _map['«'] = '«';
            _map['»'] = '»';
            _map['‹'] = '\u008B';
            _map['›'] = '\u009B';
            _map['h'] = 'h';
            _map['˝'] = '\0';
            _map['-'] = '-';
            _map['i'] = 'i';
            _map['í'] = 'í';
            _map['î'] = 'î';
            _map['ï'] = 'ï';
            _map['ì'] = 'ì';
            _map['ĳ'] = '\0';
            _map['j'] = 'j';
            _map['k'] = 'k';
            _map['l'] = 'l';
            _map['<'] = '<';
            // '₤' and 'ł' both give '\0', unlike '£' further down, which keeps its value.
            _map['₤'] = '\0';
            _map['¬'] = '¬';
            _map['ł'] = '\0';
            _map['m'] = 'm';
            _map['¯'] = '¯';
            _map['µ'] = 'µ';
            // Greek small mu maps to plain 'm', while the micro sign on the previous line keeps
            // its own value. The Greek run below has no mu entry, so this line supplies the 'm'
            // between 'λ' and 'ν'.
            _map['μ'] = 'm';
            _map['×'] = '×';
            _map['n'] = 'n';
            // The no-break space keeps its own value and does not become a plain space.
            _map['\u00A0'] = '\u00A0';
            _map['9'] = '9';
            _map['ñ'] = 'ñ';
            _map['#'] = '#';
            _map['o'] = 'o';
            _map['ó'] = 'ó';
            _map['ô'] = 'ô';
            _map['ö'] = 'ö';
            _map['œ'] = '\u009C';
            _map['˛'] = '\0';
            _map['ò'] = 'ò';
            _map['1'] = '1';
            _map['½'] = '½';
            _map['¼'] = '¼';
            _map['¹'] = '¹';
            _map['ª'] = 'ª';
            _map['º'] = 'º';
            _map['ø'] = 'ø';
            _map['õ'] = 'õ';
            _map['p'] = 'p';
            _map['¶'] = '¶';
            _map['('] = '(';
            _map[')'] = ')';
            _map['%'] = '%';
            _map['.'] = '.';
            _map['·'] = '·';
            _map['‰'] = '\u0089';
            _map['+'] = '+';
            _map['±'] = '±';
            _map['q'] = 'q';
            _map['?'] = '?';
            _map['¿'] = '¿';
            _map['"'] = '"';
            _map['„'] = '\u0084';
            _map['“'] = '\u0093';
            _map['”'] = '\u0094';
            _map['‘'] = '\u0091';
            _map['’'] = '\u0092';
            _map['‚'] = '\u0082';
            _map['\''] = '\'';
            _map['r'] = 'r';
            _map['®'] = '®';
            _map['s'] = 's';
            _map['š'] = '\u009A';
            _map['ş'] = '\0';
            _map['§'] = '§';
            _map[';'] = ';';
            _map['7'] = '7';
            _map['6'] = '6';
            _map['/'] = '/';
            _map[' '] = ' ';
            _map['£'] = '£';
            _map['t'] = 't';
            _map['þ'] = 'þ';
            _map['3'] = '3';
            _map['¾'] = '¾';
            _map['³'] = '³';
            _map['˜'] = '\u0098';
            _map['™'] = '\u0099';
            _map['2'] = '2';
            _map['²'] = '²';
            _map['u'] = 'u';
            _map['ú'] = 'ú';
            _map['û'] = 'û';
            _map['ü'] = 'ü';
            _map['ù'] = 'ù';
            _map['_'] = '_';
            _map['v'] = 'v';
            _map['w'] = 'w';
            _map['x'] = 'x';
            _map['y'] = 'y';
            _map['ý'] = 'ý';
            _map['ÿ'] = 'ÿ';
            _map['¥'] = '¥';
            _map['z'] = 'z';
            _map['ž'] = '\0';
            _map['0'] = '0';
            // From here the table maps by position instead of by appearance. Each dingbat takes
            // the next code in order starting at '!', so '✁' gives '!', '✐' gives '0' and '❞'
            // gives '~'. Other symbols such as '☎', '★', '●', '■' and '▲' fill their places in the
            // sequence.
            _map['✁'] = '!';
            _map['✂'] = '"';
            _map['✃'] = '#';
            _map['✄'] = '$';
            _map['☎'] = '%';
            _map['✆'] = '&';
            _map['✇'] = '\'';
            _map['✈'] = '(';
            _map['✉'] = ')';
            _map['☛'] = '*';
            _map['☞'] = '+';
            _map['✌'] = ',';
            _map['✍'] = '-';
            _map['✎'] = '.';
            _map['✏'] = '/';
            _map['✐'] = '0';
            _map['✑'] = '1';
            _map['✒'] = '2';
            _map['✓'] = '3';
            _map['✔'] = '4';
            _map['✕'] = '5';
            _map['✖'] = '6';
            _map['✗'] = '7';
            _map['✘'] = '8';
            _map['✙'] = '9';
            _map['✚'] = ':';
            _map['✛'] = ';';
            _map['✜'] = '<';
            _map['✝'] = '=';
            _map['✞'] = '>';
            _map['✟'] = '?';
            _map['✠'] = '@';
            _map['✡'] = 'A';
            _map['✢'] = 'B';
            _map['✣'] = 'C';
            _map['✤'] = 'D';
            _map['✥'] = 'E';
            _map['✦'] = 'F';
            _map['✧'] = 'G';
            _map['★'] = 'H';
            _map['✩'] = 'I';
            _map['✪'] = 'J';
            _map['✫'] = 'K';
            _map['✬'] = 'L';
            _map['✭'] = 'M';
            _map['✮'] = 'N';
            _map['✯'] = 'O';
            _map['✰'] = 'P';
            _map['✱'] = 'Q';
            _map['✲'] = 'R';
            _map['✳'] = 'S';
            _map['✴'] = 'T';
            _map['✵'] = 'U';
            _map['✶'] = 'V';
            _map['✷'] = 'W';
            _map['✸'] = 'X';
            _map['✹'] = 'Y';
            _map['✺'] = 'Z';
            _map['✻'] = '[';
            _map['✼'] = '\\';
            _map['✽'] = ']';
            _map['✾'] = '^';
            _map['✿'] = '_';
            _map['❀'] = '`';
            _map['❁'] = 'a';
            _map['❂'] = 'b';
            _map['❃'] = 'c';
            _map['❄'] = 'd';
            _map['❅'] = 'e';
            _map['❆'] = 'f';
            _map['❇'] = 'g';
            _map['❈'] = 'h';
            _map['❉'] = 'i';
            _map['❊'] = 'j';
            _map['❋'] = 'k';
            _map['●'] = 'l';
            _map['❍'] = 'm';
            _map['■'] = 'n';
            _map['❏'] = 'o';
            _map['❐'] = 'p';
            _map['❑'] = 'q';
            _map['❒'] = 'r';
            _map['▲'] = 's';
            _map['▼'] = 't';
            _map['◆'] = 'u';
            _map['❖'] = 'v';
            _map['◗'] = 'w';
            _map['❘'] = 'x';
            _map['❙'] = 'y';
            _map['❚'] = 'z';
            _map['❛'] = '{';
            _map['❜'] = '|';
            _map['❝'] = '}';
            _map['❞'] = '~';
            _map['\uF8D7'] = '\u0080';
            _map['\uF8D8'] = '\u0081';
            _map['\uF8D9'] = '\u0082';
            _map['\uF8DA'] = '\u0083';
            _map['\uF8DB'] = '\u0084';
            _map['\uF8DC'] = '\u0085';
            _map['\uF8DD'] = '\u0086';
            _map['\uF8DE'] = '\u0087';
            _map['\uF8DF'] = '\u0088';
            _map['\uF8E0'] = '\u0089';
            _map['\uF8E1'] = '\u008A';
            _map['\uF8E2'] = '\u008B';
            _map['\uF8E3'] = '\u008C';
            _map['\uF8E4'] = '\u008D';
            // The run resumes at '¡'. '❡' to '❧' give '¡' to '§', the circled numbers '①' to '⑩'
            // give '¬' to 'µ', and the numbered and arrow dingbats carry on up to 'þ'; for example
            // '➀' gives 'À'.
            _map['❡'] = '¡';
            _map['❢'] = '¢';
            _map['❣'] = '£';
            _map['❤'] = '¤';
            _map['❥'] = '¥';
            _map['❦'] = '¦';
            _map['❧'] = '§';
            _map['①'] = '¬';
            _map['②'] = '\u00AD';
            _map['③'] = '®';
            _map['④'] = '¯';
            _map['⑤'] = '°';
            _map['⑥'] = '±';
            _map['⑦'] = '²';
            _map['⑧'] = '³';
            _map['⑨'] = '´';
            _map['⑩'] = 'µ';
            _map['❶'] = '¶';
            _map['❷'] = '·';
            _map['❸'] = '¸';
            _map['❹'] = '¹';
            _map['❺'] = 'º';
            _map['❻'] = '»';
            _map['❼'] = '¼';
            _map['❽'] = '½';
            _map['❾'] = '¾';
            _map['❿'] = '¿';
            _map['➀'] = 'À';
            _map['➁'] = 'Á';
            _map['➂'] = 'Â';
            _map['➃'] = 'Ã';
            _map['➄'] = 'Ä';
            _map['➅'] = 'Å';
            _map['➆'] = 'Æ';
            _map['➇'] = 'Ç';
            _map['➈'] = 'È';
            _map['➉'] = 'É';
            _map['➊'] = 'Ê';
            _map['➋'] = 'Ë';
            _map['➌'] = 'Ì';
            _map['➍'] = 'Í';
            _map['➎'] = 'Î';
            _map['➏'] = 'Ï';
            _map['➐'] = 'Ð';
            _map['➑'] = 'Ñ';
            _map['➒'] = 'Ò';
            _map['➓'] = 'Ó';
            _map['➔'] = 'Ô';
            // '↕' takes the '×' position between '➔' and '➘'. That code is held by this key, not
            // by an arrow dingbat.
            _map['↕'] = '×';
            _map['➘'] = 'Ø';
            _map['➙'] = 'Ù';
            _map['➚'] = 'Ú';
            _map['➛'] = 'Û';
            _map['➜'] = 'Ü';
            _map['➝'] = 'Ý';
            _map['➞'] = 'Þ';
            _map['➟'] = 'ß';
            _map['➠'] = 'à';
            _map['➡'] = 'á';
            _map['➢'] = 'â';
            _map['➣'] = 'ã';
            _map['➤'] = 'ä';
            _map['➥'] = 'å';
            _map['➦'] = 'æ';
            _map['➧'] = 'ç';
            _map['➨'] = 'è';
            _map['➩'] = 'é';
            _map['➪'] = 'ê';
            _map['➫'] = 'ë';
            _map['➬'] = 'ì';
            _map['➭'] = 'í';
            _map['➮'] = 'î';
            _map['➯'] = 'ï';
            _map['➱'] = 'ñ';
            _map['➲'] = 'ò';
            _map['➳'] = 'ó';
            _map['➴'] = 'ô';
            _map['➵'] = 'õ';
            _map['➶'] = 'ö';
            _map['➷'] = '÷';
            _map['➸'] = 'ø';
            _map['➹'] = 'ù';
            _map['➺'] = 'ú';
            _map['➻'] = 'û';
            _map['➼'] = 'ü';
            _map['➽'] = 'ý';
            _map['➾'] = 'þ';
            // A second positional set starts here, mapping mathematical and Greek symbols onto
            // ASCII codes: 'Χ' gives 'C', 'Φ' gives 'F' and 'θ' gives 'q'. Greek capitals such as
            // 'Α' look like Latin letters but are distinct characters, so they do not replace the
            // identity entries for 'A' and the other Latin letters.
            _map['∀'] = '"';
            _map['∃'] = '$';
            _map['∋'] = '\'';
            _map['∗'] = '*';
            _map['−'] = '-';
            _map['≅'] = '@';
            _map['Α'] = 'A';
            _map['Β'] = 'B';
            _map['Χ'] = 'C';
            _map['∆'] = 'D';
            _map['Ε'] = 'E';
            _map['Φ'] = 'F';
            _map['Γ'] = 'G';
            _map['Η'] = 'H';
            _map['Ι'] = 'I';
            _map['ϑ'] = 'J';
            _map['Κ'] = 'K';
            _map['Λ'] = 'L';
            _map['Μ'] = 'M';
            _map['Ν'] = 'N';
            _map['Ο'] = 'O';
            _map['Π'] = 'P';
            _map['Θ'] = 'Q';
            _map['Ρ'] = 'R';
            _map['Σ'] = 'S';
            _map['Τ'] = 'T';
            _map['Υ'] = 'U';
            _map['ς'] = 'V';
            _map['Ω'] = 'W';
            _map['Ξ'] = 'X';
            _map['Ψ'] = 'Y';
            _map['Ζ'] = 'Z';
            _map['∴'] = '\\';
            _map['⊥'] = '^';
            _map['\uF8E5'] = '`';
            _map['α'] = 'a';
            _map['β'] = 'b';
            _map['χ'] = 'c';
            _map['δ'] = 'd';
            _map['ε'] = 'e';
            _map['φ'] = 'f';
            _map['γ'] = 'g';
            _map['η'] = 'h';
            _map['ι'] = 'i';
            _map['ϕ'] = 'j';
            _map['κ'] = 'k';
            _map['λ'] = 'l';
            _map['ν'] = 'n';
            _map['ο'] = 'o';
            _map['π'] = 'p';
            _map['θ'] = 'q';
            _map['ρ'] = 'r';
            _map['σ'] = 's';
            _map['τ'] = 't';
            _map['υ'] = 'u';
            _map['ϖ'] = 'v';
            _map['ω'] = 'w';
            _map['ξ'] = 'x';
            _map['ψ'] = 'y';
            _map['ζ'] = 'z';
            _map['∼'] = '~';
            // Above '~' this symbol set continues into Latin-1 positions, so 'ϒ' gives '¡', '♣'
            // gives '§' and '∑' gives 'å'. Private-use keys fill the positions that have no
            // standard Unicode character.
            _map['ϒ'] = '¡';
            _map['′'] = '¢';
            _map['≤'] = '£';
            _map['⁄'] = '¤';
            _map['∞'] = '¥';
            _map['ƒ'] = '¦';
            _map['♣'] = '§';
            _map['♦'] = '¨';
            _map['♥'] = '©';
            _map['♠'] = 'ª';
            _map['↔'] = '«';
            _map['←'] = '¬';
            _map['↑'] = '\u00AD';
            _map['→'] = '®';
            _map['↓'] = '¯';
            _map['″'] = '²';
            _map['≥'] = '³';
            _map['∝'] = 'µ';
            _map['∂'] = '¶';
            _map['≠'] = '¹';
            _map['≡'] = 'º';
            _map['≈'] = '»';
            _map['\uF8E6'] = '½';
            _map['\uF8E7'] = '¾';
            _map['↵'] = '¿';
            _map['ℵ'] = 'À';
            _map['ℑ'] = 'Á';
            _map['ℜ'] = 'Â';
            _map['℘'] = 'Ã';
            _map['⊗'] = 'Ä';
            _map['⊕'] = 'Å';
            _map['∅'] = 'Æ';
            _map['∩'] = 'Ç';
            _map['∪'] = 'È';
            _map['⊃'] = 'É';
            _map['⊇'] = 'Ê';
            _map['⊄'] = 'Ë';
            _map['⊂'] = 'Ì';
            _map['⊆'] = 'Í';
            _map['∈'] = 'Î';
            _map['∉'] = 'Ï';
            _map['∠'] = 'Ð';
            _map['∇'] = 'Ñ';
            _map['\uF6DA'] = 'Ò';
            _map['\uF6D9'] = 'Ó';
            _map['\uF6DB'] = 'Ô';
            _map['∏'] = 'Õ';
            _map['√'] = 'Ö';
            _map['⋅'] = '×';
            _map['∧'] = 'Ù';
            _map['∨'] = 'Ú';
            _map['⇔'] = 'Û';
            _map['⇐'] = 'Ü';
            _map['⇑'] = 'Ý';
            _map['⇒'] = 'Þ';
            _map['⇓'] = 'ß';
            _map['◊'] = 'à';
            _map['〈'] = 'á';
            _map['\uF8E8'] = 'â';
            _map['\uF8E9'] = 'ã';
            _map['\uF8EA'] = 'ä';
            _map['∑'] = 'å';
            _map['\uF8EB'] = 'æ';
            _map['\uF8EC'] = 'ç';
            _map['\uF8ED'] = 'è';
            _map['\uF8EE'] = 'é';
            _map['\uF8EF'] = 'ê';
            _map['\uF8F0'] = 'ë';
            _map['\uF8F1'] = 'ì';
            _map['\uF8F2'] = 'í';
            _map['\uF8F3'] = 'î';
            _map['\uF8F4'] = 'ï';
            _map['〉'] = 'ñ';
            _map['∫'] = 'ò';
            _map['⌠'] = 'ó';
            _map['\uF8F5'] = 'ô';
            _map['⌡'] = 'õ';
            _map['\uF8F6'] = 'ö';
            _map['\uF8F7'] = '÷';
            _map['\uF8F8'] = 'ø';
            _map['\uF8F9'] = 'ù';
            _map['\uF8FA'] = 'ú';
            _map['\uF8FB'] = 'û';
            _map['\uF8FC'] = 'ü';
            _map['\uF8FD'] = 'ý';
            _map['\uF8FE'] = 'þ';
            _map['\uF8FE'] = '\0';
        }
        public static char translate(char unicode)
        {
            // Checked first so that a character with no entry never reaches the indexer.
            if (!_map.ContainsKey(unicode))
            {
                return '\0';
            }
            return _map[unicode];
        }
    }
}
