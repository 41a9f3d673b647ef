/*
 * Builds and reads team tag barcodes that pack a team id, location id and sequence number into a
 * short base-62 string. MakeTeamTagLabel picks the field widths with getCodeLengths, checks each
 * value against them with validateLength, and joins the left-padded base-62 parts into a Scancode.
 * ParseLabel reverses this using only the label length (5 or 6) to find the field boundaries, and
 * FromLabel turns the parsed parts into a TeamTag. TeamTagViewModel holds the same values as
 * display strings and rebuilds the barcode from them.
 */
using Yummy.Hardware;

namespace Yummy.Picking
{
    public class TeamTag
    {
        /// <summary>
        /// Radix shared by the encoding and by the width checks, so one base-62 character holds the
        /// values 0 to 61.
        /// </summary>
        private const int Base = 62;

        public TeamTag(int teamId, int locationId, int sequence)
        {
            TeamId = teamId;
            LocationId = locationId;
            Sequence = sequence;
        }

        public int TeamId { get; private set; }
        public int LocationId { get; private set; }
        public int Sequence { get; private set; }

        public Scancode GetBarcode()
        {
            return MakeTeamTagLabel(TeamId, LocationId, Sequence);
        }

        /// <summary>
        /// Joins the decimal values with no separator, so the result differs from the barcode and
        /// cannot be split back into its parts, e.g. team 1, location 23 and team 12, location 3
        /// both give "123…".
        /// </summary>
        public override string ToString()
        {
            var label = $"{TeamId}{LocationId}{Sequence}";
            return label;
        }

        /// <summary>
        /// Encodes the team in 1 or 2 characters, the location in 1 and the sequence in 3, so codes
        /// are 5 or 6 characters long. Allowed ranges are team 0 to 3843 (62²−1), location 0 to 61
        /// and sequence 0 to 238327 (62³−1). A negative value or one outside its range throws
        /// OverflowException. Team is checked first, then location, then sequence.
        /// </summary>
        public static Scancode MakeTeamTagLabel(int teamId, int locationId, int sequence)
        {
            (int team, int location, int sequence) lengths = getCodeLengths(teamId, locationId, sequence);
            if (!validateLength(teamId, lengths.team))
            {
                throw new OverflowException($"MakeTeamTagLabel: TeamId ({teamId}) too large to fit into barcode format!");
            }
            if (!validateLength(locationId, lengths.location))
            {
                throw new OverflowException($"MakeTeamTagLabel: LocationId ({locationId}) too large to fit into barcode format!");
            }
            if (!validateLength(sequence, lengths.sequence))
            {
                throw new OverflowException($"MakeTeamTagLabel: Sequence ({sequence}) too large to fit into barcode format!");
            }

            // Left-padding to the fixed widths keeps every field at a known position, which
            // ParseLabel depends on when it splits the label by length.
            var team = Base62.ToString62(teamId).PadLeft(lengths.team, '0');
            var location = Base62.ToString62(locationId);
            location = location.PadLeft(lengths.location, '0');
            var s = Base62.ToString62(sequence);
            s = s.PadLeft(lengths.sequence, '0');

            var code = team + location + s;
            var bc = new Scancode(BarcodeType.TeamTag, code);
            return bc;
        }

        /// <summary>
        /// True only when 0 &lt;= testValue &lt; 62^maxlength. For example, maxlength 1 gives a
        /// limit of 62, so 61 passes and 62 fails.
        /// </summary>
        private static bool validateLength(int testValue, int maxlength)
        {
            double max = System.Math.Pow(Base, maxlength);
            return (testValue < max) && (testValue >= 0);
        }

        /// <summary>
        /// Only the team width varies. It becomes 2 when the team id does not fit in one character,
        /// so team 70 gets width 2. A team id above 3843 still gets width 2 and then fails the
        /// caller's check.
        /// </summary>
        private static (int team, int location, int sequence) getCodeLengths(int teamId, int locationId, int sequence)
        {
            var team = 1;

            if (!validateLength(teamId, team))
            {
                team += 1;
            }

            var location = 1;

            var seq = 3;

            return (team, location, seq);
        }

        /// <summary>
        /// Splits by length alone: 6 characters are read as team 2, location 1, sequence 3, and 5
        /// characters as 1, 1, 3. Any other length, including an empty string after trimming, marks
        /// every part as failed. The failure checks run in team, location, sequence order, so the
        /// exception names the first part that failed. A null labelValue throws on Trim before any
        /// of this runs.
        /// </summary>
        public static (int team, int location, int sequence) ParseLabel(string labelValue)
        {
            var trimedValue = labelValue.Trim();

            // label can be 5 or 6 chars.
            // team (1 or 2) + locationid (1) + sequencenumber (3)

            int team;
            int loc;
            int seq;
            bool teamOk;
            bool locOk;
            bool seqOk;

            if (trimedValue.Length == 6)
            {
                teamOk = Base62.Int32TryParseBase62(trimedValue.Substring(0, 2), out team);
                locOk = Base62.Int32TryParseBase62(trimedValue.Substring(2, 1), out loc);
                seqOk = Base62.Int32TryParseBase62(trimedValue.Substring(3, 3), out seq);
            }
            else if (trimedValue.Length == 5)
            {
                teamOk = Base62.Int32TryParseBase62(trimedValue.Substring(0, 1), out team);
                locOk = Base62.Int32TryParseBase62(trimedValue.Substring(1, 1), out loc);
                seqOk = Base62.Int32TryParseBase62(trimedValue.Substring(2, 3), out seq);
            }
            else
            {
                teamOk = false;
                locOk = false;
                seqOk = false;
                team = 0;
                loc = 0;
                seq = 0;
            } 

            if (!teamOk) { throw new ArgumentOutOfRangeException("team"); }
            if (!locOk) { throw new ArgumentOutOfRangeException("loc"); }
            if (!seqOk) { throw new ArgumentOutOfRangeException("seq"); }

            return (team, loc, seq);
        }

        /// <summary>
        /// Parses the label with ParseLabel and throws the same exceptions, then builds a TeamTag
        /// from the three decoded values.
        /// </summary>
        public static TeamTag FromLabel(string label)
        {
            var result = ParseLabel(label);
            var team = new TeamTag(result.team, result.location, result.sequence);
            return team;
        }
    }

    /// <summary>
    /// String-typed copy of a team tag for display. The id fields hold decimal text, not base-62
    /// text.
    /// </summary>
    public class TeamTagViewModel
    {
        public TeamTagViewModel(string barcodeEncodedValue, string barcodeLabel, string teamId, string locationId, string locationName, string sequenceNumber)
        {
            BarcodeEncodedValue = barcodeEncodedValue;
            BarcodeLabel = barcodeLabel;
            TeamId = teamId;
            LocationId = locationId;
            LocationName = locationName;
            SequenceNumber = sequenceNumber;
        }

        public string BarcodeEncodedValue { get; private set; }
        public string BarcodeLabel { get; private set; }
        public string TeamId { get; private set; }
        public string LocationId { get; private set; }
        public string LocationName { get; private set; }
        public string SequenceNumber { get; private set; }

        /// <summary>
        /// Parses the ids as decimal integers in team, sequence, location order and throws
        /// ArgumentException naming the first that fails. MakeTeamTagLabel can then still throw
        /// OverflowException for values that parse but do not fit the barcode.
        /// </summary>
        public Scancode GetBarcode()
        {
            if (!int.TryParse(TeamId, out var teamId))
            {
                throw new ArgumentException("Incorrect team id: " + TeamId);
            }
            if (!int.TryParse(SequenceNumber, out var seqId))
            {
                throw new ArgumentException("Incorrect sequence id: " + SequenceNumber);
            }
            if (!int.TryParse(LocationId, out var locationId))
            {
                throw new ArgumentException("Incorrect location id: " + LocationId);
            }

            return TeamTag.MakeTeamTagLabel(teamId, locationId, seqId);
        }
    }
}
