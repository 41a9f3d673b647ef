/*
 * Maps code points to bidirectional character types using a lookup table that the constructor
 * fills once, and answers script questions on top of it. The constructor first marks every entry
 * L. It then applies one category after another through paired single-code and range helpers that
 * lead into set and setRange, so a later call overwrites an earlier one for the same code. getType
 * reads the table, and getRequiresBidiOrShaping, getIsArabic and getIsArabicNotANumeral classify a
 * code from the type it returns; the first of these also asks ControlCodeUtils for a language.
 * isChinese stands apart and tests fixed numeric ranges without touching the table. After
 * construction the table is only read.
 */
using ibex4.constants;
using ibex4.properties;
using ibex4.xml;

namespace ibex4.bidi;


/// <summary>
/// Each new instance fills its own table from scratch, so every instance repeats the full
/// constructor pass.
/// </summary>
internal class BidiTypeResolver
{
    /// <summary>
    /// Highest index in the table, so the table spans 0 through 65535. Every char value has an
    /// entry, while larger int code points do not.
    /// </summary>
    private const int MAX_INDEX = 65535;

    /// <summary>
    /// Indexed directly by code point, so _values[ch] holds the type of ch. Its length is MAX_INDEX
    /// + 1 = 65536.
    /// </summary>
    private EBidiType[] _values = new EBidiType[MAX_INDEX + 1];

    /// <summary>
    /// Reads no input, so every instance ends with the same table. The work is one pass of 65536
    /// default writes, then each call below rewrites its own span.
    /// </summary>
    public BidiTypeResolver()
    {
        // Any code that no later call names stays L. For example, getType(20013) returns L because
        // no range below covers 20013.
        for (int a = 0; a <= MAX_INDEX; a++)
        {
            _values[a] = EBidiType.L;
        }

        // Groups run in a fixed order and each write replaces the previous value. If two groups
        // name the same code, the one further down decides it, so reordering groups can change
        // results wherever ranges meet.
        setR(1424);
        setR(1442);
        setR(1466);
        setR(1470);
        setR(1472);
        setR(1475);
        setR(1477, 1487);
        setR(1488, 1514);
        setR(1515, 1519);
        setR(1520, 1522);
        setR(1523, 1524);
        setR(1525, 1535);
        setR(1984, 2303);
        setR(8207);
        setR(64285);
        setR(64287, 64296);
        setR(64298, 64310);
        setR(64311);
        setR(64312, 64316);
        setR(64317);
        setR(64318);
        setR(64319);
        setR(64320, 64321);
        setR(64322);
        setR(64323, 64324);
        setR(64325);
        setR(64326, 64335);
        setR(67584, 67589);
        setR(67590, 67591);
        setR(67592);
        setR(67593);
        setR(67594, 67637);
        setR(67638);
        setR(67639, 67640);
        setR(67641, 67643);
        setR(67644);
        setR(67645, 67646);
        setR(67647);
        setR(67648, 69631);

        // For example, getType(50) traces to this call because 48 <= 50 <= 57, and returns EN. EN
        // is not one of the types that getRequiresBidiOrShaping accepts by itself.
        setEN(48, 57);
        setEN(178, 179);
        setEN(185);
        setEN(1776, 1785);
        setEN(8304);
        setEN(8308, 8313);
        setEN(8320, 8329);
        setEN(9312, 9371);
        setEN(9450);
        setEN(65296, 65305);
        setEN(120782, 120831);

        // Only two codes are given ES. getType(47) returns ES because no later group names 47.
        setES(47);
        setES(65295);

        // ET runs after ES, so a code named in both would end up ET. As listed, getType(36)
        // returns ET.
        setET(35);
        setET(36);
        setET(37);
        setET(43);
        setET(45);
        setET(162, 165);
        setET(176);
        setET(177);
        setET(1642);
        setET(2546, 2547);
        setET(2801);
        setET(3065);
        setET(3647);
        setET(6107);
        setET(8240, 8244);
        setET(8314, 8315);
        setET(8330, 8331);
        setET(8352, 8369);
        setET(8494);
        setET(8722, 8723);
        setET(64297);
        setET(65119);
        setET(65122);
        setET(65123);
        setET(65129);
        setET(65130);
        setET(65283);
        setET(65284);
        setET(65285);
        setET(65291);
        setET(65293);
        setET(65504, 65505);
        setET(65509, 65510);

        // Only two AN ranges exist, 1632..1641 and 1643..1644. These are exactly the table codes
        // where getIsArabic and getIsArabicNotANumeral disagree.
        setAN(1632, 1641);
        setAN(1643, 1644);

        // For example, getType(44) and getType(160) both return CS.
        setCS(44);
        setCS(46);
        setCS(58);
        setCS(160);
        setCS(1548);
        setCS(65104);
        setCS(65106);
        setCS(65109);
        setCS(65292);
        setCS(65294);
        setCS(65306);

        // B, S and WS are single codes or short ranges. getType(10) returns B, getType(9) returns
        // S and getType(32) returns WS.
        setB(10);
        setB(13);
        setB(28, 30);
        setB(133);
        setB(8233);

        setS(9);
        setS(11);
        setS(31);

        setWS(12);
        setWS(32);
        setWS(5760);
        setWS(6158);
        setWS(8192, 8202);
        setWS(8232);
        setWS(8239);
        setWS(8287);
        setWS(12288);

        // ON is the largest group and is written as many single calls and short ranges. It is also
        // the type that getType returns for any code outside the table.
        setON(33, 34);
        setON(38, 39);
        setON(40);
        setON(41);
        setON(42);
        setON(59);
        setON(60, 62);
        setON(63, 64);
        setON(91);
        setON(92);
        setON(93);
        setON(94);
        setON(95);
        setON(96);
        setON(123);
        setON(124);
        setON(125);
        setON(126);
        setON(161);
        setON(166, 167);
        setON(168);
        setON(169);
        setON(171);
        setON(172);
        setON(173);
        setON(174);
        setON(175);
        setON(180);
        setON(182);
        setON(183);
        setON(184);
        setON(187);
        setON(188, 190);
        setON(191);
        setON(215);
        setON(247);
        setON(697, 698);
        setON(706, 709);
        setON(710, 719);
        setON(722, 735);
        setON(741, 749);
        setON(751, 767);
        setON(884, 885);
        setON(894);
        setON(900, 901); //U+0384 # [2] GREEK TONOS .. GREEK DIALYTIKA TONOS
        setON(903);
        setON(1014);
        setON(1418);
        setON(1550, 1551);
        setON(1769);
        setON(3059, 3064);
        setON(3066);
        setON(3898);
        setON(3899);
        setON(3900);
        setON(3901);
        setON(5787);
        setON(5788);
        setON(6128, 6137);
        setON(6144, 6149);
        setON(6150);
        setON(6151, 6154);
        setON(6464);
        setON(6468, 6469);
        setON(6624, 6655);
        setON(8125); // U+1FBD # GREEK KORONIS
        setON(8127, 8129); // U+1FBF # GREEK PSILI .. GREEK DIALYTIKA AND PERISPOMENI
        setON(8141, 8143); // U+1FCD # GREEK PSILI AND VARIA .. GREEK PSILI AND PERISPOMENI
        setON(8157, 8159); // U+1FDD # GREEK DASIA AND VARIA .. GREEK DASIA AND PERISPOMENI
        setON(8173, 8175); // U+1FED # GREEK DIALYTIKA AND VARIA .. GREEK VARIA
        setON(8189, 8190); // U+1FFD # GREEK OXIA
        setON(8208, 8213);
        setON(8214, 8215); // U+2016 # DOUBLE VERTICAL LINE .. DOUBLE LOW LINE
        setON(8216);
        setON(8217);
        setON(8218);
        setON(8219, 8220);
        setON(8221);
        setON(8222);
        setON(8223);
        setON(8224, 8231);
        setON(8245, 8248);
        setON(8249);
        setON(8250);
        setON(8251, 8254);
        setON(8255, 8256);
        setON(8257, 8259);
        setON(8260);
        setON(8261);
        setON(8262);
        setON(8263, 8273);
        setON(8274);
        setON(8275);
        setON(8276);
        setON(8279);
        setON(8316);
        setON(8317);
        setON(8318);
        setON(8332);
        setON(8333);
        setON(8334);
        setON(8448, 8449);
        setON(8451, 8454);
        setON(8456, 8457);
        setON(8468);
        setON(8470, 8472);
        setON(8478, 8483);
        setON(8485);
        setON(8487);
        setON(8489);
        setON(8498);
        setON(8506, 8507);
        setON(8512, 8516);
        setON(8522);
        setON(8523);
        setON(8531, 8543);
        setON(8592, 8596);
        setON(8597, 8601);
        setON(8602, 8603);
        setON(8604, 8607);
        setON(8608);
        setON(8609, 8610);
        setON(8611);
        setON(8612, 8613);
        setON(8614);
        setON(8615, 8621);
        setON(8622);
        setON(8623, 8653);
        setON(8654, 8655);
        setON(8656, 8657);
        setON(8658);
        setON(8659);
        setON(8660);
        setON(8661, 8691);
        setON(8692, 8721);
        setON(8724, 8959);
        setON(8960, 8967);
        setON(8968, 8971);
        setON(8972, 8991);
        setON(8992, 8993);
        setON(8994, 9000);
        setON(9001);
        setON(9002);
        setON(9003, 9013);
        setON(9083);
        setON(9084);
        setON(9085, 9108);
        setON(9110, 9114);
        setON(9115, 9139);
        setON(9140);
        setON(9141);
        setON(9142);
        setON(9143, 9168);
        setON(9216, 9254);
        setON(9280, 9290);
        setON(9451, 9471);
        setON(9472, 9654);
        setON(9655);
        setON(9656, 9664);
        setON(9665);
        setON(9666, 9719);
        setON(9720, 9727);
        setON(9728, 9751);
        setON(9753, 9838);
        setON(9839);
        setON(9840, 9853);
        setON(9856, 9873);
        setON(9888, 9889);
        setON(9985, 9988);
        setON(9990, 9993);
        setON(9996, 10023);
        setON(10025, 10059);
        setON(10061);
        setON(10063, 10066);
        setON(10070);
        setON(10072, 10078);
        setON(10081, 10087);
        setON(10088);
        setON(10089);
        setON(10090);
        setON(10091);
        setON(10092);
        setON(10093);
        setON(10094);
        setON(10095);
        setON(10096);
        setON(10097);
        setON(10098);
        setON(10099);
        setON(10100);
        setON(10101);
        setON(10102, 10131);
        setON(10132);
        setON(10136, 10159);
        setON(10161, 10174);
        setON(10192, 10213);
        setON(10214);
        setON(10215);
        setON(10216);
        setON(10217);
        setON(10218);
        setON(10219);
        setON(10224, 10239);
        setON(10240, 10495);
        setON(10496, 10626);
        setON(10627);
        setON(10628);
        setON(10629);
        setON(10630);
        setON(10631);
        setON(10632);
        setON(10633);
        setON(10634);
        setON(10635);
        setON(10636);
        setON(10637);
        setON(10638);
        setON(10639);
        setON(10640);
        setON(10641);
        setON(10642);
        setON(10643);
        setON(10644);
        setON(10645);
        setON(10646);
        setON(10647);
        setON(10648);
        setON(10649, 10711);
        setON(10712);
        setON(10713);
        setON(10714);
        setON(10715);
        setON(10716, 10747);
        setON(10748);
        setON(10749);
        setON(10750, 11007);
        setON(11008, 11021);
        setON(11904, 11929);
        setON(11931, 12019);
        setON(12032, 12245);
        setON(12272, 12283);
        setON(12289, 12291);
        setON(12292);
        setON(12296);
        setON(12297);
        setON(12298);
        setON(12299);
        setON(12300);
        setON(12301);
        setON(12302);
        setON(12303);
        setON(12304);
        setON(12305);
        setON(12306, 12307);
        setON(12308);
        setON(12309);
        setON(12310);
        setON(12311);
        setON(12312);
        setON(12313);
        setON(12314);
        setON(12315);
        setON(12316);
        setON(12317);
        setON(12318, 12319);
        setON(12320);
        setON(12336);
        setON(12342, 12343);
        setON(12349);
        setON(12350, 12351);
        setON(12443, 12444);
        setON(12448);
        setON(12539);
        setON(12829, 12830);
        setON(12880);
        setON(12881, 12895);
        setON(12924, 12925);
        setON(12977, 12991);
        setON(13004, 13007);
        setON(13175, 13178);
        setON(13278, 13279);
        setON(13311);
        setON(19904, 19967);
        setON(42128, 42182);
        setON(64830);
        setON(64831);
        setON(65021);
        setON(65072);
        setON(65073, 65074);
        setON(65075, 65076);
        setON(65077);
        setON(65078);
        setON(65079);
        setON(65080);
        setON(65081);
        setON(65082);
        setON(65083);
        setON(65084);
        setON(65085);
        setON(65086);
        setON(65087);
        setON(65088);
        setON(65089);
        setON(65090);
        setON(65091);
        setON(65092);
        setON(65093, 65094);
        setON(65095);
        setON(65096);
        setON(65097, 65100);
        setON(65101, 65103);
        setON(65105);
        setON(65108);
        setON(65110, 65111);
        setON(65112);
        setON(65113);
        setON(65114);
        setON(65115);
        setON(65116);
        setON(65117);
        setON(65118);
        setON(65120, 65121);
        setON(65124, 65126);
        setON(65128);
        setON(65131);
        setON(65281, 65282);
        setON(65286, 65287);
        setON(65288);
        setON(65289);
        setON(65290);
        setON(65307);
        setON(65308, 65310);
        setON(65311, 65312);
        setON(65339);
        setON(65340);
        setON(65341);
        setON(65342);
        setON(65343);
        setON(65344);
        setON(65371);
        setON(65372);
        setON(65373);
        setON(65374);
        setON(65375);
        setON(65376);
        setON(65377);
        setON(65378);
        setON(65379);
        setON(65380);
        setON(65381);
        setON(65506);
        setON(65507);
        setON(65508);
        setON(65512);
        setON(65513, 65516);
        setON(65517, 65518);
        setON(65532, 65533);
        setON(65793);
        setON(119552, 119638);

        // BN runs after ON, so a code named by both would end up BN. setBN(0, 8) covers nine
        // codes, 0 through 8.
        setBN(0, 8);
        setBN(14, 27);
        setBN(127, 132);
        setBN(134, 159);
        setBN(1807);
        setBN(8203);
        setBN(8204, 8205);
        setBN(8288, 8291);
        setBN(8298, 8303);
        setBN(65279);
        setBN(65529, 65531);
        setBN(119155, 119162);
        setBN(917505);
        setBN(917536, 917631);

        // Codes marked NSM inside 1552..1773, such as 1611..1624, are the ones that getIsArabic
        // and getIsArabicNotANumeral accept even though they are not AL.
        setNSM(768, 855);
        setNSM(861, 879);
        setNSM(1155, 1158);
        setNSM(1160, 1161);
        setNSM(1425, 1441);
        setNSM(1443, 1465);
        setNSM(1467, 1469);
        setNSM(1471);
        setNSM(1473, 1474);
        setNSM(1476);
        setNSM(1552, 1557);
        setNSM(1611, 1624);
        setNSM(1648);
        setNSM(1750, 1756);
        setNSM(1758);
        setNSM(1759, 1764);
        setNSM(1767, 1768);
        setNSM(1770, 1773);
        setNSM(1809);
        setNSM(1840, 1866);
        setNSM(1958, 1968);
        setNSM(2305, 2306);
        setNSM(2364);
        setNSM(2369, 2376);
        setNSM(2381);
        setNSM(2385, 2388);
        setNSM(2402, 2403);
        setNSM(2433);
        setNSM(2492);
        setNSM(2497, 2500);
        setNSM(2509);
        setNSM(2530, 2531);
        setNSM(2561, 2562);
        setNSM(2620);
        setNSM(2625, 2626);
        setNSM(2631, 2632);
        setNSM(2635, 2637);
        setNSM(2672, 2673);
        setNSM(2689, 2690);
        setNSM(2748);
        setNSM(2753, 2757);
        setNSM(2759, 2760);
        setNSM(2765);
        setNSM(2786, 2787);
        setNSM(2817);
        setNSM(2876);
        setNSM(2879);
        setNSM(2881, 2883);
        setNSM(2893);
        setNSM(2902);
        setNSM(2946);
        setNSM(3008);
        setNSM(3021);
        setNSM(3134, 3136);
        setNSM(3142, 3144);
        setNSM(3146, 3149);
        setNSM(3157, 3158);
        setNSM(3260);
        setNSM(3276, 3277);
        setNSM(3393, 3395);
        setNSM(3405);
        setNSM(3530);
        setNSM(3538, 3540);
        setNSM(3542);
        setNSM(3633);
        setNSM(3636, 3642);
        setNSM(3655, 3662);
        setNSM(3761);
        setNSM(3764, 3769);
        setNSM(3771, 3772);
        setNSM(3784, 3789);
        setNSM(3864, 3865);
        setNSM(3893);
        setNSM(3895);
        setNSM(3897);
        setNSM(3953, 3966);
        setNSM(3968, 3972);
        setNSM(3974, 3975);
        setNSM(3984, 3991);
        setNSM(3993, 4028);
        setNSM(4038);
        setNSM(4141, 4144);
        setNSM(4146);
        setNSM(4150, 4151);
        setNSM(4153);
        setNSM(4184, 4185);
        setNSM(5906, 5908);
        setNSM(5938, 5940);
        setNSM(5970, 5971);
        setNSM(6002, 6003);
        setNSM(6071, 6077);
        setNSM(6086);
        setNSM(6089, 6099);
        setNSM(6109);
        setNSM(6155, 6157);
        setNSM(6313);
        setNSM(6432, 6434);
        setNSM(6439, 6440);
        setNSM(6441, 6443);
        setNSM(6450);
        setNSM(6457, 6459);
        setNSM(8400, 8412);
        setNSM(8413, 8416);
        setNSM(8417);
        setNSM(8418, 8420);
        setNSM(8421, 8426);
        setNSM(12330, 12335);
        setNSM(12441, 12442);
        setNSM(64286);
        setNSM(65024, 65039);
        setNSM(65056, 65059);
        setNSM(119143, 119145);
        setNSM(119163, 119170);
        setNSM(119173, 119179);
        setNSM(119210, 119213);
        setNSM(917760, 917999);

        // AL is the last range group, so any earlier value for these codes is overwritten. Every
        // AL code counts as Arabic in both getIsArabic and getIsArabicNotANumeral.
        setAL(1536, 1539);
        setAL(1540, 1547);
        setAL(1549);
        setAL(1558, 1562);
        setAL(1563);
        setAL(1564, 1566);
        setAL(1567);
        setAL(1568);
        setAL(1569, 1594);
        setAL(1595, 1599);
        setAL(1600);
        setAL(1601, 1610);
        setAL(1625, 1631);
        setAL(1645);
        setAL(1646, 1647);
        setAL(1649, 1747);
        setAL(1748);
        setAL(1749);
        setAL(1757);
        setAL(1765, 1766);
        setAL(1774, 1775);
        setAL(1786, 1788);
        setAL(1789, 1790);
        setAL(1791);
        setAL(1792, 1805);
        setAL(1806);
        setAL(1808);
        setAL(1810, 1839);
        setAL(1867, 1868);
        setAL(1869, 1871);
        setAL(1872, 1919);
        setAL(1920, 1957);
        setAL(1969);
        setAL(1970, 1983);
        setAL(64336, 64433);
        setAL(64434, 64466);
        setAL(64467, 64829);
        setAL(64832, 64847);
        setAL(64848, 64911);
        setAL(64912, 64913);
        setAL(64914, 64967);
        setAL(64968, 64975);
        setAL(65008, 65019);
        setAL(65020);
        setAL(65022, 65023);
        setAL(65136, 65140);
        setAL(65141);
        setAL(65142, 65276);
        setAL(65277, 65278);

        // The five explicit embedding and override controls each get one code. Of these,
        // getRequiresBidiOrShaping treats only RLE and RLO as requiring bidi by type alone.
        setLRO(8237);
        setRLO(8238);
        setLRE(8234);
        setRLE(8235);
        setPDF(8236);
    }

    /***
	 * Return the bidi type of a character.
	 * return ON for characters outside the table
	 */
    public EBidiType getType(int ch)
    {
        // Both ends are checked, so a negative input or any code point beyond 65535 never indexes
        // the array.
        if (ch >= 0 && ch <= MAX_INDEX)
            return _values[ch];
        // Codes outside the table come back ON. For example, getType(-1) and getType(70000) both
        // return ON.
        return EBidiType.ON;
    }

    public bool isChinese(char ch)
    {
        // Uses fixed inclusive ranges only, not the bidi table, and the char parameter keeps input
        // within 0..65535. For example, 12031 returns true, while 12256 falls in the gap before
        // 12288 and returns false.
        if (ch >= 11904 && ch <= 12031) return true;
        if (ch >= 12032 && ch <= 12255) return true;
        if (ch >= 12288 && ch <= 12351) return true;
        if (ch >= 12736 && ch <= 12783) return true;
        // This test and the next two are contiguous and together accept 12800 through 19903. Then
        // 19904..19967 is a gap, so 19910 returns false until the range starting at 19968.
        if (ch >= 12800 && ch <= 13055) return true;
        if (ch >= 13056 && ch <= 13311) return true;
        if (ch >= 13312 && ch <= 19903) return true;
        if (ch >= 19968 && ch <= 40959) return true;
        if (ch >= 63744 && ch <= 64255) return true;
        if (ch >= 65072 && ch <= 65103) return true;
        return false;
    }

    public bool getRequiresBidiOrShaping(int ch)
    {
        // The type test comes first, so R, AL, RLE, RLO or AN return true without any language
        // lookup. For example, 1632 is AN and returns true here.
        EBidiType type = getType(ch);
        if (type == EBidiType.R || type == EBidiType.AL || type == EBidiType.RLE ||
            type == EBidiType.RLO || type == EBidiType.AN)
        {
            return true;
        }
        // Only codes of any other type, such as L, EN, ON or LRE, reach this lookup. They still
        // return true when getLanguage reports one of the four languages below.
        ELang lang = ControlCodeUtils.getLanguage(ch);
        if (lang == ELang.syriac ||
            lang == ELang.arabic ||
            lang == ELang.hebrew ||
            lang == ELang.nko)
        {
            return true;
        }
        // Reached only when neither the type test nor the language test matched.
        return false;
    }

    public bool getIsArabic(int ch)
    {
        EBidiType type = getType(ch);
        // AN counts as Arabic here, so 1632 returns true.
        if (type == EBidiType.AL || EBidiType.AN == type) return true;
        // 0x0610..0x06ED is 1552..1773. NSM codes outside it, such as 768, return false. A non-NSM
        // code inside it also returns false: 1769 is set ON, so it is not AL, AN or NSM.
        if (type == EBidiType.NSM && ch >= 0x0610 && ch <= 0x06ED) return true;
        return false;
    }

    public bool getIsArabicNotANumeral(int ch)
    {
        // Same tests as getIsArabic without the AN case, so 1632..1641 and 1643..1644 return false
        // here but true there.
        EBidiType type = getType(ch);
        if (type == EBidiType.AL) return true;
        if (type == EBidiType.NSM && ch >= 0x0610 && ch <= 0x06ED) return true;
        return false;
    }

    /// <summary>
    /// Single-code writer behind every one-argument helper. Codes beyond the table, such as 917505
    /// passed by setBN, are dropped without an error.
    /// </summary>
    private void set(int code, EBidiType type)
    {
        if (code >= 0 && code < MAX_INDEX)
        {
            _values[code] = type;
        }
    }

    /// <summary>
    /// Inclusive at both ends and cut off at MAX_INDEX. setRange(65529, 65531, t) writes three
    /// entries, a range starting above 65535 writes none, and code2 below code1 writes nothing.
    /// Only the upper bound is checked, so code1 must not be negative.
    /// </summary>
    private void setRange(int code1, int code2, EBidiType type)
    {
        for (int a = code1; a <= code2 && a <= MAX_INDEX; a++)
        {
            _values[a] = type;
        }
    }

    /// <summary>
    /// Each category has a one-argument helper that goes to set and a two-argument helper that goes
    /// to setRange, and the argument count selects the overload. setR(1424) writes one entry, while
    /// setR(1477, 1487) writes eleven.
    /// </summary>
    private void setR(int code)
    {
        set(code, EBidiType.R);
    }

    private void setR(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.R);
    }

    private void setEN(int code)
    {
        set(code, EBidiType.EN);
    }

    private void setEN(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.EN);
    }

    private void setES(int code)
    {
        set(code, EBidiType.ES);
    }

    private void setES(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.ES);
    }

    private void setET(int code)
    {
        set(code, EBidiType.ET);
    }

    private void setET(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.ET);
    }

    private void setON(int code)
    {
        set(code, EBidiType.ON);
    }

    private void setON(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.ON);
    }

    private void setAN(int code)
    {
        set(code, EBidiType.AN);
    }

    private void setAN(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.AN);
    }

    private void setCS(int code)
    {
        set(code, EBidiType.CS);
    }

    private void setCS(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.CS);
    }

    private void setB(int code)
    {
        set(code, EBidiType.B);
    }

    private void setB(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.B);
    }

    private void setS(int code)
    {
        set(code, EBidiType.S);
    }

    private void setS(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.S);
    }

    private void setWS(int code)
    {
        set(code, EBidiType.WS);
    }

    private void setWS(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.WS);
    }

    private void setBN(int code)
    {
        set(code, EBidiType.BN);
    }

    private void setBN(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.BN);
    }

    private void setNSM(int code)
    {
        set(code, EBidiType.NSM);
    }

    private void setNSM(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.NSM);
    }

    private void setAL(int code)
    {
        set(code, EBidiType.AL);
    }

    private void setAL(int code1, int code2)
    {
        setRange(code1, code2, EBidiType.AL);
    }

    /// <summary>
    /// LRO, LRE, RLO, RLE and PDF have only single-code helpers, and each is called once by the
    /// constructor.
    /// </summary>
    private void setLRO(int code)
    {
        set(code, EBidiType.LRO);
    }

    private void setLRE(int code)
    {
        set(code, EBidiType.LRE);
    }

    private void setRLO(int code)
    {
        set(code, EBidiType.RLO);
    }

    private void setRLE(int code)
    {
        set(code, EBidiType.RLE);
    }

    private void setPDF(int code)
    {
        set(code, EBidiType.PDF);
    }
}
