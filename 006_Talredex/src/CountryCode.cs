/*
 * Resolves free-text country input against a fixed in-memory table of country records. Both Parse
 * overloads trim and upper-case the text, then choose a lookup by its length: two characters are
 * checked against Alpha2Code, three against Alpha3Code, and longer text against Name. The
 * out-parameter overload also accepts loose name matches and returns the first table entry that
 * fits. The tuple overload accepts only an exact name or a single name prefix, and it reports
 * ambiguity or failure as a message. Neither overload writes any field, and both read the static
 * Countries array, whose order decides which entry a search returns.
 */
using System.Linq;

namespace Talredex;

/// <summary>
/// A positional record, so two instances with the same six values compare equal. Both parsers
/// return the element found in Countries itself rather than building a new record. Neither parser
/// reads NumericCode, Latitude or Longitude; only the name and the two letter codes take part in a
/// lookup.
/// </summary>
public record CountryCode(string Name, string Alpha2Code, string Alpha3Code, int NumericCode, double Latitude, double Longitude)
{
    /// <summary>
    /// Lenient lookup in the Try pattern. The result is true exactly when country is non-null, and
    /// on false country is always null. Input of length 0 or 1 never matches. Input of length 2 or
    /// 3 is matched only against the codes, so a three-letter name is never tried as a name. Longer
    /// input falls back to fuzzy name matching. Unlike the tuple overload, this one never reports
    /// ambiguity: it returns whichever entry comes first in the array.
    /// </summary>
    public static bool Parse(string countryText, out CountryCode country)
    {
        // Null is rejected before Trim so that no exception is thrown. The out parameter still has
        // to be assigned on this path.
        if (countryText == null)
        {
            country = null;
            return false;
        }

        // Trim and ToUpper make the lookup ignore surrounding spaces and case. Every Alpha2Code
        // and Alpha3Code in the table is stored in capitals, so the code comparisons below can use
        // plain equality; for example " gb " becomes "GB" and finds United Kingdom.
        string country2 = countryText.Trim().ToUpper();
        if (country2.Length == 2)
        {
            // An exact code match, so an unknown two-letter code such as "UK" leaves country null
            // and the method returns false. With no match there is no fallback to names.
            country = Countries.FirstOrDefault((CountryCode a) => {return a.Alpha2Code == country2; });
        }
        else if (country2.Length == 3)
        {
            country = Countries.FirstOrDefault((CountryCode a) => {return a.Alpha3Code == country2; });
        }
        else if (country2.Length > 3)
        {
            // This branch runs only for four or more characters, so country2.Substring(0, 3) in
            // the fallback always stays in range. Worked examples: "AUSTRIAN" matches no name by
            // prefix in either direction, but its first three letters "AUS" equal those of
            // Australia, which comes before Austria, so it resolves to Australia. "UNITED"
            // resolves to United Arab Emirates, the first name starting with it, and "GREAT
            // BRITAIN" resolves to Greece through the shared "GRE".
            country = Countries.FirstOrDefault((CountryCode a) => { return a.Name.ToUpper() == country2; })
                ?? Countries.FirstOrDefault((CountryCode a) => {
                // An exact name match is taken first. Otherwise array order decides the result. The
                // first entry that passes any of the three
                // tests wins, so moving an entry changes what a name resolves to. The third test
                // calls a.Name.Substring(0, 3), which throws for a name shorter than three
                // characters. Every name in Countries must therefore keep at least three.
                return a.Name.ToUpper().StartsWith(country2) || country2.StartsWith(a.Name.ToUpper())
                    || (country2.Substring(0, 3) == a.Name.Substring(0, 3).ToUpper());
            });
        }
        else
        {
            // Empty, whitespace-only or one-character input lands here.
            country = null;
        }
        // The return value is derived only from the lookup result, so every branch that left
        // country null reports failure.
        return country != null;
    }

    /// <summary>
    /// Strict lookup that returns Success, the matched value and a Failure message. On success
    /// Failure is null. On failure value is null and Failure holds a message built from the
    /// upper-cased, trimmed input. Compared with the out overload it drops the reverse-prefix and
    /// first-three-letter tests, and it refuses a prefix that fits more than one name. The same
    /// text can therefore succeed in one overload and fail in the other.
    /// </summary>
    public static (bool Success, CountryCode value, string Failure) Parse(string countryText)
    {
        CountryCode country = null;
        string ret = null;
        // Null input returns at once with its own message and never reaches Trim.
        if (countryText == null)
        {
            ret = "missing country";
            return (false, country, ret);
        }

        string country2 = countryText.Trim().ToUpper();
        // Only a length of exactly one gets this message. An empty or whitespace-only input passes
        // every length test and the exact-name test, and it ends in the final else as "no match
        // found for country code: ''".
        if (country2.Length == 1)
        {
            ret = $"'{country2}' is an invalid country code";
        }
        else if (country2.Length == 2)
        {
            // When the code is not found, the message repeats the normalized text; for example
            // input "zz" yields "'ZZ' country code not found".
            country = Countries.FirstOrDefault((CountryCode a) => {return a.Alpha2Code == country2; });
            if (country == null) { ret = $"'{country2}' country code not found"; }
        }
        else if (country2.Length == 3)
        {
            country = Countries.FirstOrDefault((CountryCode a) => { return a.Alpha3Code == country2; });
            if (country == null) { ret = $"'{country2}' country code not found"; }
        }
        else if (Countries.Any((CountryCode a) => { return a.Name.ToUpper() == country2; }))
        {
            // This branch is reached for inputs of four or more characters, or empty input, which
            // matches no name. Any followed by FirstOrDefault scans the array twice with the same
            // test, and the result is never null here.
            country = Countries.FirstOrDefault((CountryCode a) => { return a.Name.ToUpper() == country2; });
        }
        else if (country2.Length >= 4 && Countries.Any((CountryCode a) => { return a.Name.ToUpper().StartsWith(country2); }))
        {
            // Where is lazy, so the filter runs again for Count, again for the Select that builds
            // the message, and again for FirstOrDefault. The sequence always holds at least one
            // entry because the guarding Any used the same test.
            var countries = Countries.Where((CountryCode a) => { return a.Name.ToUpper().StartsWith(country2); });
            // More than one name starting with the input is treated as ambiguous rather than
            // picking the first. For example "UNITED" fits four entries, so the call fails,
            // whereas the out overload returns United Arab Emirates.
            if (countries.Count() > 1)
            {
                // Candidate names are joined with a bare comma and no space, in array order.
                // Country stays null, so the tuple reports Success false.
                ret = $"'{country2}': no exact match. Try {string.Join( ',', countries.Select((CountryCode a) => a.Name))}";
            }
            else
            {
                // Exactly one candidate is accepted as a match; for example "GERM" is a prefix
                // only of Germany.
                country = countries.FirstOrDefault();
            }
        }
        else
        {
            // This branch is reached by text that has no exact name and no name prefix, and also
            // by empty input. For example "AUSTRIAN" fails here, although the out overload
            // resolves it to Australia through the first-three-letter test.
            ret = $"no match found for country code: '{country2}'";
        }
        // Success is derived from country alone, so every path that set a failure message also
        // returns Success false.
        return (country != null, country, ret);
    }

    /// <summary>
    /// Shared lookup table for both parsers. FirstOrDefault returns the earliest entry that passes
    /// a test, so order settles duplicate codes and loose name matches. The order also sets the
    /// order of names in the ambiguity message. The codes must stay upper case because parsed input
    /// is upper-cased before plain equality checks. The field is a public static array, so any code
    /// holding it can reassign it or replace an entry, and both parsers see that change on their
    /// next call.
    /// </summary>
    public static CountryCode[] Countries = new CountryCode[]
    {
        new CountryCode("Afghanistan", "AF", "AFG", 4, 33.0, 65.0),
        new CountryCode("Albania", "AL", "ALB", 8, 41.0, 20.0),
        new CountryCode("Algeria", "DZ", "DZA", 12, 28.0, 3.0),
        new CountryCode("American Samoa", "AS", "ASM", 16, -14.333299999999999, -170.0),
        new CountryCode("Andorra", "AD", "AND", 20, 42.5, 1.6000000000000001),
        new CountryCode("Angola", "AO", "AGO", 24, -12.5, 18.5),
        new CountryCode("Anguilla", "AI", "AIA", 660, 18.25, -63.166699999999999),
        new CountryCode("Antarctica", "AQ", "ATA", 10, -90.0, 0.0),
        new CountryCode("Antigua and Barbuda", "AG", "ATG", 28, 17.050000000000001, -61.799999999999997),
        new CountryCode("Argentina", "AR", "ARG", 32, -34.0, -64.0),
        new CountryCode("Armenia", "AM", "ARM", 51, 40.0, 45.0),
        new CountryCode("Aruba", "AW", "ABW", 533, 12.5, -69.966700000000003),
        new CountryCode("Australia", "AU", "AUS", 36, -27.0, 133.0),
        new CountryCode("Austria", "AT", "AUT", 40, 47.333300000000001, 13.333299999999999),
        new CountryCode("Azerbaijan", "AZ", "AZE", 31, 40.5, 47.5),
        new CountryCode("Bahamas", "BS", "BHS", 44, 24.25, -76.0),
        new CountryCode("Bahrain", "BH", "BHR", 48, 26.0, 50.549999999999997),
        new CountryCode("Bangladesh", "BD", "BGD", 50, 24.0, 90.0),
        new CountryCode("Barbados", "BB", "BRB", 52, 13.166700000000001, -59.533299999999997),
        new CountryCode("Belarus", "BY", "BLR", 112, 53.0, 28.0),
        new CountryCode("Belgium", "BE", "BEL", 56, 50.833300000000001, 4.0),
        new CountryCode("Belize", "BZ", "BLZ", 84, 17.25, -88.75),
        new CountryCode("Benin", "BJ", "BEN", 204, 9.5, 2.25),
        new CountryCode("Bermuda", "BM", "BMU", 60, 32.333300000000001, -64.75),
        new CountryCode("Bhutan", "BT", "BTN", 64, 27.5, 90.5),
        new CountryCode("Bolivia", "BO", "BOL", 68, -17.0, -65.0),
        new CountryCode("Bosnia and Herzegovina", "BA", "BIH", 70, 44.0, 18.0),
        new CountryCode("Botswana", "BW", "BWA", 72, -22.0, 24.0),
        new CountryCode("Bouvet Island", "BV", "BVT", 74, -54.433300000000003, 3.4),
        new CountryCode("Brazil", "BR", "BRA", 76, -10.0, -55.0),
        new CountryCode("British Indian Ocean Territory", "IO", "IOT", 86, -6.0, 71.5),
        new CountryCode("Brunei", "BN", "BRN", 96, 4.5, 114.6667),
        new CountryCode("Bulgaria", "BG", "BGR", 100, 43.0, 25.0),
        new CountryCode("Burkina Faso", "BF", "BFA", 854, 13.0, -2.0),
        new CountryCode("Burundi", "BI", "BDI", 108, -3.5, 30.0),
        new CountryCode("Cambodia", "KH", "KHM", 116, 13.0, 105.0),
        new CountryCode("Cameroon", "CM", "CMR", 120, 6.0, 12.0),
        new CountryCode("Canada", "CA", "CAN", 124, 60.0, -95.0),
        new CountryCode("Cape Verde", "CV", "CPV", 132, 16.0, -24.0),
        new CountryCode("Cayman Islands", "KY", "CYM", 136, 19.5, -80.5),
        new CountryCode("Central African Republic", "CF", "CAF", 140, 7.0, 21.0),
        new CountryCode("Chad", "TD", "TCD", 148, 15.0, 19.0),
        new CountryCode("Chile", "CL", "CHL", 152, -30.0, -71.0),
        new CountryCode("China", "CN", "CHN", 156, 35.0, 105.0),
        new CountryCode("Christmas Island", "CX", "CXR", 162, -10.5, 105.66670000000001),
        new CountryCode("Cocos (Keeling) Islands", "CC", "CCK", 166, -12.5, 96.833299999999994),
        new CountryCode("Colombia", "CO", "COL", 170, 4.0, -72.0),
        new CountryCode("Comoros", "KM", "COM", 174, -12.166700000000001, 44.25),
        new CountryCode("Congo", "CG", "COG", 178, -1.0, 15.0),
        new CountryCode("Congo, the Democratic Republic of the", "CD", "COD", 180, 0.0, 25.0),
        new CountryCode("Cook Islands", "CK", "COK", 184, -21.2333, -159.76669999999999),
        new CountryCode("Costa Rica", "CR", "CRI", 188, 10.0, -84.0),
        new CountryCode("Ivory Coast", "CI", "CIV", 384, 8.0, -5.0),
        new CountryCode("Croatia", "HR", "HRV", 191, 45.166699999999999, 15.5),
        new CountryCode("Cuba", "CU", "CUB", 192, 21.5, -80.0),
        new CountryCode("Cyprus", "CY", "CYP", 196, 35.0, 33.0),
        new CountryCode("Czech Republic", "CZ", "CZE", 203, 49.75, 15.5),
        new CountryCode("Denmark", "DK", "DNK", 208, 56.0, 10.0),
        new CountryCode("Djibouti", "DJ", "DJI", 262, 11.5, 43.0),
        new CountryCode("Dominica", "DM", "DMA", 212, 15.4167, -61.333300000000001),
        new CountryCode("Dominican Republic", "DO", "DOM", 214, 19.0, -70.666700000000006),
        new CountryCode("Ecuador", "EC", "ECU", 218, -2.0, -77.5),
        new CountryCode("Egypt", "EG", "EGY", 818, 27.0, 30.0),
        new CountryCode("El Salvador", "SV", "SLV", 222, 13.833299999999999, -88.916700000000006),
        new CountryCode("Equatorial Guinea", "GQ", "GNQ", 226, 2.0, 10.0),
        new CountryCode("Eritrea", "ER", "ERI", 232, 15.0, 39.0),
        new CountryCode("Estonia", "EE", "EST", 233, 59.0, 26.0),
        new CountryCode("Ethiopia", "ET", "ETH", 231, 8.0, 38.0),
        new CountryCode("Falkland Islands (Malvinas)", "FK", "FLK", 238, -51.75, -59.0),
        new CountryCode("Faroe Islands", "FO", "FRO", 234, 62.0, -7.0),
        new CountryCode("Fiji", "FJ", "FJI", 242, -18.0, 175.0),
        new CountryCode("Finland", "FI", "FIN", 246, 64.0, 26.0),
        new CountryCode("France", "FR", "FRA", 250, 46.0, 2.0),
        new CountryCode("French Guiana", "GF", "GUF", 254, 4.0, -53.0),
        new CountryCode("French Polynesia", "PF", "PYF", 258, -15.0, -140.0),
        new CountryCode("French Southern Territories", "TF", "ATF", 260, -43.0, 67.0),
        new CountryCode("Gabon", "GA", "GAB", 266, -1.0, 11.75),
        new CountryCode("Gambia", "GM", "GMB", 270, 13.466699999999999, -16.566700000000001),
        new CountryCode("Georgia", "GE", "GEO", 268, 42.0, 43.5),
        new CountryCode("Germany", "DE", "DEU", 276, 51.0, 9.0),
        new CountryCode("Ghana", "GH", "GHA", 288, 8.0, -2.0),
        new CountryCode("Gibraltar", "GI", "GIB", 292, 36.183300000000003, -5.3666999999999998),
        new CountryCode("Greece", "GR", "GRC", 300, 39.0, 22.0),
        new CountryCode("Greenland", "GL", "GRL", 304, 72.0, -40.0),
        new CountryCode("Grenada", "GD", "GRD", 308, 12.1167, -61.666699999999999),
        new CountryCode("Guadeloupe", "GP", "GLP", 312, 16.25, -61.583300000000001),
        new CountryCode("Guam", "GU", "GUM", 316, 13.466699999999999, 144.7833),
        new CountryCode("Guatemala", "GT", "GTM", 320, 15.5, -90.25),
        new CountryCode("Guernsey", "GG", "GGY", 831, 49.5, -2.5600000000000001),
        new CountryCode("Guinea", "GN", "GIN", 324, 11.0, -10.0),
        new CountryCode("Guinea-Bissau", "GW", "GNB", 624, 12.0, -15.0),
        new CountryCode("Guyana", "GY", "GUY", 328, 5.0, -59.0),
        new CountryCode("Haiti", "HT", "HTI", 332, 19.0, -72.416700000000006),
        new CountryCode("Heard Island and McDonald Islands", "HM", "HMD", 334, -53.100000000000001, 72.5167),
        new CountryCode("Holy See (Vatican City State)", "VA", "VAT", 336, 41.899999999999999, 12.449999999999999),
        new CountryCode("Honduras", "HN", "HND", 340, 15.0, -86.5),
        new CountryCode("Hong Kong", "HK", "HKG", 344, 22.25, 114.1667),
        new CountryCode("Hungary", "HU", "HUN", 348, 47.0, 20.0),
        new CountryCode("Iceland", "IS", "ISL", 352, 65.0, -18.0),
        new CountryCode("India", "IN", "IND", 356, 20.0, 77.0),
        new CountryCode("Indonesia", "ID", "IDN", 360, -5.0, 120.0),
        new CountryCode("Iran, Islamic Republic of", "IR", "IRN", 364, 32.0, 53.0),
        new CountryCode("Iraq", "IQ", "IRQ", 368, 33.0, 44.0),
        new CountryCode("Ireland", "IE", "IRL", 372, 53.0, -8.0),
        new CountryCode("Isle of Man", "IM", "IMN", 833, 54.229999999999997, -4.5499999999999998),
        new CountryCode("Israel", "IL", "ISR", 376, 31.5, 34.75),
        new CountryCode("Italy", "IT", "ITA", 380, 42.833300000000001, 12.833299999999999),
        new CountryCode("Jamaica", "JM", "JAM", 388, 18.25, -77.5),
        new CountryCode("Japan", "JP", "JPN", 392, 36.0, 138.0),
        new CountryCode("Jersey", "JE", "JEY", 832, 49.210000000000001, -2.1299999999999999),
        new CountryCode("Jordan", "JO", "JOR", 400, 31.0, 36.0),
        new CountryCode("Kazakhstan", "KZ", "KAZ", 398, 48.0, 68.0),
        new CountryCode("Kenya", "KE", "KEN", 404, 1.0, 38.0),
        new CountryCode("Kiribati", "KI", "KIR", 296, 1.4167, 173.0),
        new CountryCode("Korea, Democratic People's Republic of", "KP", "PRK", 408, 40.0, 127.0),
        new CountryCode("South Korea", "KR", "KOR", 410, 37.0, 127.5),
        new CountryCode("Kuwait", "KW", "KWT", 414, 29.337499999999999, 47.658099999999997),
        new CountryCode("Kyrgyzstan", "KG", "KGZ", 417, 41.0, 75.0),
        new CountryCode("Lao People's Democratic Republic", "LA", "LAO", 418, 18.0, 105.0),
        new CountryCode("Latvia", "LV", "LVA", 428, 57.0, 25.0),
        new CountryCode("Lebanon", "LB", "LBN", 422, 33.833300000000001, 35.833300000000001),
        new CountryCode("Lesotho", "LS", "LSO", 426, -29.5, 28.5),
        new CountryCode("Liberia", "LR", "LBR", 430, 6.5, -9.5),
        new CountryCode("Libya", "LY", "LBY", 434, 25.0, 17.0),
        new CountryCode("Liechtenstein", "LI", "LIE", 438, 47.166699999999999, 9.5333000000000006),
        new CountryCode("Lithuania", "LT", "LTU", 440, 56.0, 24.0),
        new CountryCode("Luxembourg", "LU", "LUX", 442, 49.75, 6.1666999999999996),
        new CountryCode("Macao", "MO", "MAC", 446, 22.166699999999999, 113.55),
        new CountryCode("Macedonia, the former Yugoslav Republic of", "MK", "MKD", 807, 41.833300000000001, 22.0),
        new CountryCode("Madagascar", "MG", "MDG", 450, -20.0, 47.0),
        new CountryCode("Malawi", "MW", "MWI", 454, -13.5, 34.0),
        new CountryCode("Malaysia", "MY", "MYS", 458, 2.5, 112.5),
        new CountryCode("Maldives", "MV", "MDV", 462, 3.25, 73.0),
        new CountryCode("Mali", "ML", "MLI", 466, 17.0, -4.0),
        new CountryCode("Malta", "MT", "MLT", 470, 35.833300000000001, 14.583299999999999),
        new CountryCode("Marshall Islands", "MH", "MHL", 584, 9.0, 168.0),
        new CountryCode("Martinique", "MQ", "MTQ", 474, 14.666700000000001, -61.0),
        new CountryCode("Mauritania", "MR", "MRT", 478, 20.0, -12.0),
        new CountryCode("Mauritius", "MU", "MUS", 480, -20.283300000000001, 57.55),
        new CountryCode("Mayotte", "YT", "MYT", 175, -12.833299999999999, 45.1667),
        new CountryCode("Mexico", "MX", "MEX", 484, 23.0, -102.0),
        new CountryCode("Micronesia, Federated States of", "FM", "FSM", 583, 6.9166999999999996, 158.25),
        new CountryCode("Moldova, Republic of", "MD", "MDA", 498, 47.0, 29.0),
        new CountryCode("Monaco", "MC", "MCO", 492, 43.7333, 7.4000000000000004),
        new CountryCode("Mongolia", "MN", "MNG", 496, 46.0, 105.0),
        new CountryCode("Montenegro", "ME", "MNE", 499, 42.0, 19.0),
        new CountryCode("Montserrat", "MS", "MSR", 500, 16.75, -62.200000000000003),
        new CountryCode("Morocco", "MA", "MAR", 504, 32.0, -5.0),
        new CountryCode("Mozambique", "MZ", "MOZ", 508, -18.25, 35.0),
        new CountryCode("Myanmar", "MM", "MMR", 104, 22.0, 98.0),
        new CountryCode("Namibia", "NA", "NAM", 516, -22.0, 17.0),
        new CountryCode("Nauru", "NR", "NRU", 520, -0.5333, 166.9167),
        new CountryCode("Nepal", "NP", "NPL", 524, 28.0, 84.0),
        new CountryCode("Netherlands", "NL", "NLD", 528, 52.5, 5.75),
        new CountryCode("Netherlands Antilles", "AN", "ANT", 530, 12.25, -68.75),
        new CountryCode("New Caledonia", "NC", "NCL", 540, -21.5, 165.5),
        new CountryCode("New Zealand", "NZ", "NZL", 554, -41.0, 174.0),
        new CountryCode("Nicaragua", "NI", "NIC", 558, 13.0, -85.0),
        new CountryCode("Niger", "NE", "NER", 562, 16.0, 8.0),
        new CountryCode("Nigeria", "NG", "NGA", 566, 10.0, 8.0),
        new CountryCode("Niue", "NU", "NIU", 570, -19.033300000000001, -169.86670000000001),
        new CountryCode("Norfolk Island", "NF", "NFK", 574, -29.033300000000001, 167.94999999999999),
        new CountryCode("Northern Mariana Islands", "MP", "MNP", 580, 15.199999999999999, 145.75),
        new CountryCode("Norway", "NO", "NOR", 578, 62.0, 10.0),
        new CountryCode("Oman", "OM", "OMN", 512, 21.0, 57.0),
        new CountryCode("Pakistan", "PK", "PAK", 586, 30.0, 70.0),
        new CountryCode("Palau", "PW", "PLW", 585, 7.5, 134.5),
        new CountryCode("Palestinian Territory, Occupied", "PS", "PSE", 275, 32.0, 35.25),
        new CountryCode("Panama", "PA", "PAN", 591, 9.0, -80.0),
        new CountryCode("Papua New Guinea", "PG", "PNG", 598, -6.0, 147.0),
        new CountryCode("Paraguay", "PY", "PRY", 600, -23.0, -58.0),
        new CountryCode("Peru", "PE", "PER", 604, -10.0, -76.0),
        new CountryCode("Philippines", "PH", "PHL", 608, 13.0, 122.0),
        new CountryCode("Pitcairn", "PN", "PCN", 612, -24.699999999999999, -127.40000000000001),
        new CountryCode("Poland", "PL", "POL", 616, 52.0, 20.0),
        new CountryCode("Portugal", "PT", "PRT", 620, 39.5, -8.0),
        new CountryCode("Puerto Rico", "PR", "PRI", 630, 18.25, -66.5),
        new CountryCode("Qatar", "QA", "QAT", 634, 25.5, 51.25),
        new CountryCode("Réunion", "RE", "REU", 638, -21.100000000000001, 55.600000000000001),
        new CountryCode("Romania", "RO", "ROU", 642, 46.0, 25.0),
        new CountryCode("Russia", "RU", "RUS", 643, 60.0, 100.0),
        new CountryCode("Rwanda", "RW", "RWA", 646, -2.0, 30.0),
        new CountryCode("Saint Helena, Ascension and Tristan da Cunha", "SH", "SHN", 654, -15.933299999999999, -5.7000000000000002),
        new CountryCode("Saint Kitts and Nevis", "KN", "KNA", 659, 17.333300000000001, -62.75),
        new CountryCode("Saint Lucia", "LC", "LCA", 662, 13.8833, -61.133299999999998),
        new CountryCode("Saint Pierre and Miquelon", "PM", "SPM", 666, 46.833300000000001, -56.333300000000001),
        new CountryCode("Saint Vincent and the Grenadines", "VC", "VCT", 670, 13.25, -61.200000000000003),
        new CountryCode("Samoa", "WS", "WSM", 882, -13.5833, -172.3333),
        new CountryCode("San Marino", "SM", "SMR", 674, 43.7667, 12.4167),
        new CountryCode("Sao Tome and Principe", "ST", "STP", 678, 1.0, 7.0),
        new CountryCode("Saudi Arabia", "SA", "SAU", 682, 25.0, 45.0),
        new CountryCode("Senegal", "SN", "SEN", 686, 14.0, -14.0),
        new CountryCode("Serbia", "RS", "SRB", 688, 44.0, 21.0),
        new CountryCode("Seychelles", "SC", "SYC", 690, -4.5833, 55.666699999999999),
        new CountryCode("Sierra Leone", "SL", "SLE", 694, 8.5, -11.5),
        new CountryCode("Singapore", "SG", "SGP", 702, 1.3667, 103.8),
        new CountryCode("Slovakia", "SK", "SVK", 703, 48.6667, 19.5),
        new CountryCode("Slovenia", "SI", "SVN", 705, 46.0, 15.0),
        new CountryCode("Solomon Islands", "SB", "SLB", 90, -8.0, 159.0),
        new CountryCode("Somalia", "SO", "SOM", 706, 10.0, 49.0),
        new CountryCode("South Africa", "ZA", "ZAF", 710, -29.0, 24.0),
        new CountryCode("South Georgia and the South Sandwich Islands", "GS", "SGS", 239, -54.5, -37.0),
        new CountryCode("South Sudan", "SS", "SSD", 728, 8.0, 30.0),
        new CountryCode("Spain", "ES", "ESP", 724, 40.0, -4.0),
        new CountryCode("Sri Lanka", "LK", "LKA", 144, 7.0, 81.0),
        new CountryCode("Sudan", "SD", "SDN", 736, 15.0, 30.0),
        new CountryCode("Suriname", "SR", "SUR", 740, 4.0, -56.0),
        new CountryCode("Svalbard and Jan Mayen", "SJ", "SJM", 744, 78.0, 20.0),
        new CountryCode("Swaziland", "SZ", "SWZ", 748, -26.5, 31.5),
        new CountryCode("Sweden", "SE", "SWE", 752, 62.0, 15.0),
        new CountryCode("Switzerland", "CH", "CHE", 756, 47.0, 8.0),
        new CountryCode("Syrian Arab Republic", "SY", "SYR", 760, 35.0, 38.0),
        new CountryCode("Taiwan", "TW", "TWN", 158, 23.5, 121.0),
        new CountryCode("Tajikistan", "TJ", "TJK", 762, 39.0, 71.0),
        new CountryCode("Tanzania, United Republic of", "TZ", "TZA", 834, -6.0, 35.0),
        new CountryCode("Thailand", "TH", "THA", 764, 15.0, 100.0),
        new CountryCode("Timor-Leste", "TL", "TLS", 626, -8.5500000000000007, 125.5167),
        new CountryCode("Togo", "TG", "TGO", 768, 8.0, 1.1667),
        new CountryCode("Tokelau", "TK", "TKL", 772, -9.0, -172.0),
        new CountryCode("Tonga", "TO", "TON", 776, -20.0, -175.0),
        new CountryCode("Trinidad and Tobago", "TT", "TTO", 780, 11.0, -61.0),
        new CountryCode("Tunisia", "TN", "TUN", 788, 34.0, 9.0),
        new CountryCode("Turkey", "TR", "TUR", 792, 39.0, 35.0),
        new CountryCode("Turkmenistan", "TM", "TKM", 795, 40.0, 60.0),
        new CountryCode("Turks and Caicos Islands", "TC", "TCA", 796, 21.75, -71.583299999999994),
        new CountryCode("Tuvalu", "TV", "TUV", 798, -8.0, 178.0),
        new CountryCode("Uganda", "UG", "UGA", 800, 1.0, 32.0),
        new CountryCode("Ukraine", "UA", "UKR", 804, 49.0, 32.0),
        new CountryCode("United Arab Emirates", "AE", "ARE", 784, 24.0, 54.0),
        new CountryCode("United Kingdom", "GB", "GBR", 826, 54.0, -2.0),
        new CountryCode("United States", "US", "USA", 840, 38.0, -97.0),
        new CountryCode("United States Minor Outlying Islands", "UM", "UMI", 581, 19.283300000000001, 166.59999999999999),
        new CountryCode("Uruguay", "UY", "URY", 858, -33.0, -56.0),
        new CountryCode("Uzbekistan", "UZ", "UZB", 860, 41.0, 64.0),
        new CountryCode("Vanuatu", "VU", "VUT", 548, -16.0, 167.0),
        new CountryCode("Venezuela", "VE", "VEN", 862, 8.0, -66.0),
        new CountryCode("Vietnam", "VN", "VNM", 704, 16.0, 106.0),
        new CountryCode("Virgin Islands, British", "VG", "VGB", 92, 18.5, -64.5),
        new CountryCode("Virgin Islands, U.S.", "VI", "VIR", 850, 18.333300000000001, -64.833299999999994),
        new CountryCode("Wallis and Futuna", "WF", "WLF", 876, -13.300000000000001, -176.2),
        new CountryCode("Western Sahara", "EH", "ESH", 732, 24.5, -13.0),
        new CountryCode("Yemen", "YE", "YEM", 887, 15.0, 48.0),
        new CountryCode("Zambia", "ZM", "ZMB", 894, -15.0, 30.0),
        new CountryCode("Zimbabwe", "ZW", "ZWE", 716, -20.0, 30.0)
    };
}
