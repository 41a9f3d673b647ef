/*
 * Describes a container type that covers an inclusive range of tray numbers, optionally tied to a
 * division code. Static helpers turn tray numbers into barcodes and parse them back, and resolve a
 * tray number to its definition with a division-specific match first and a shared (null-division)
 * fallback. Other helpers read unit names, empty weights and rubbish flags from that definition,
 * and build display names that may combine the definition with a punnet type and a division. Two
 * further helpers check whether a set of containers can be scanned together and filter container
 * types to the current container's division.
 */
using Yummy.Hardware;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Picking
{
    public class TrayDefinition
    {
        /// <summary>
        /// Always returns the constant 99999.
        /// </summary>
        public static int GetUnknownTrayId()
        {
            return 99999;
        }

        public TrayDefinition(
            int id,
            int rangeStart,
            int rangeEnd,
            string description,
            string payslipDesc,
            float emptyWeight,
            bool isRubbish ,
            float? maxWeight,
            int? possibleTheftMinutes,
            int? trayType,
            decimal? fruitWeight,
            string? divisionCode,
            string? containerName,
            bool canPayPerInner
        )
        {
            Id = id;
            RangeStart = rangeStart;
            RangeEnd = rangeEnd;
            Description = description;
            PayslipDesc = payslipDesc;
            EmptyWeight = emptyWeight;
            IsRubbish = isRubbish;
            MaxWeight = maxWeight;
            PossibleTheftMinutes = possibleTheftMinutes;
            TrayType = trayType;
            FruitWeight = fruitWeight;
            DivisionCode = divisionCode;
            ContainerName = containerName;
            CanPayPerInner = canPayPerInner;
        }

        public int Id { get; private set; }
        public int RangeStart { get; private set; }
        public int RangeEnd { get; private set; }
        public string Description { get; private set; }
        public string PayslipDesc { get; private set; }
        public float EmptyWeight { get; private set; }
        public bool IsRubbish { get; private set; }
        public float? MaxWeight { get; private set; }
        public int? PossibleTheftMinutes { get; private set; }
        public int? TrayType { get; private set; }
        public decimal? FruitWeight { get; private set; }
        public string? DivisionCode { get; private set; }
        public string? ContainerName { get; private set; }
        public bool CanPayPerInner { get; private set; }

        /// <summary>
        /// Any non-negative int is accepted, because every int is below the 10^10 limit. Numbers
        /// are zero-padded to at least five digits, so 42 becomes "00042", while 123456 keeps all
        /// six digits.
        /// </summary>
        public static Scancode MakeTrayBarcode(int trayNumber)
        {
            if (!validate(trayNumber))
            {
                throw new OverflowException($"MakeTrayBarcode: trayNumber ({trayNumber}) out of range!");
            }

            var s = trayNumber.ToString();

            if (s.Length < 5) { s = s.PadLeft(5, '0'); }

            return new Scancode(BarcodeType.Tray, s);
        }

        private static bool validate(int testValue)
        {
            double max = System.Math.Pow(10, 10);
            return (testValue < max) && (testValue >= 0);
        }

        /// <summary>
        /// Trims and upper-cases the label, then needs a plain int parse to succeed. An empty or
        /// non-numeric label throws ArgumentOutOfRangeException. int.TryParse also accepts a
        /// leading sign, so "-5" parses as -5.
        /// </summary>
        public static int ParseLabel(string labelValue)
        {
            var trimmedLabel = labelValue.Trim().ToUpper();

            if (trimmedLabel.Length > 0 && int.TryParse(trimmedLabel, out var result))
            {
                return result;
            }

            throw new ArgumentOutOfRangeException("trayNumber");
        }

        public static TrayDefinition? FromLabel(string label, IEnumerable<TrayDefinition> defs, string? divisionCode = null)
        {
            var result = ParseLabel(label);
            return FromTrayNumber(result, defs, divisionCode);
        }

        /// <summary>
        /// Collects every definition whose inclusive range holds the tray number. If exactly one
        /// matches, it is returned whatever its division. With zero or several matches, the one
        /// whose DivisionCode equals divisionCode is preferred, otherwise the first match is used,
        /// and null is returned when nothing matches. Both branches below do the same thing; when
        /// divisionCode is null, the equality test prefers a definition with a null DivisionCode.
        /// Example: ranges 100–199 for division "A" and 100–199 shared, tray 150 with divisionCode
        /// "A" returns the "A" definition.
        /// </summary>
        public static TrayDefinition? FromTrayNumber(int trayNumber, IEnumerable<TrayDefinition> defs, string? divisionCode = null)
        {
            var foundDefs = defs.Where(a => a.RangeStart <= trayNumber && a.RangeEnd >= trayNumber).ToArray();

            if (foundDefs.Count() == 1)
            {
                return foundDefs.First();
            }

            if (divisionCode == null)
            {
                var divDefinition = foundDefs.Where(a => a.DivisionCode == divisionCode).FirstOrDefault();
                return divDefinition ?? foundDefs.FirstOrDefault();
            }
            else
            {
                var divDefinition = foundDefs.Where(a => a.DivisionCode == divisionCode).FirstOrDefault();

                return divDefinition ?? foundDefs.FirstOrDefault();
            }
        }

        /// <summary>
        /// Stricter than FromTrayNumber: a definition for another division is never returned, even
        /// if it is the only range match. The exact division match comes first, then a shared one
        /// with DivisionCode null, otherwise null. Example: a single range belonging to "B",
        /// queried with "A", yields null here but that definition from FromTrayNumber.
        /// </summary>
        public static TrayDefinition? GetDefinition(int tray, string? divisionCode, IEnumerable<TrayDefinition> trayDefinitions)
        {
            var def = trayDefinitions.FirstOrDefault(a => a.RangeStart <= tray && tray <= a.RangeEnd && a.DivisionCode == divisionCode);

            def ??= trayDefinitions.FirstOrDefault(a => a.RangeStart <= tray && tray <= a.RangeEnd && a.DivisionCode == null);

            return def;
        }

        /// <summary>
        /// Returns "NO-DEF" when no definition resolves or when its PayslipDesc is null.
        /// </summary>
        public static string GetUnitName(int tray, string? divisionCode, IEnumerable<TrayDefinition> trayDefinitions)
        {
            var result = "NO-DEF";

            var def = GetDefinition(tray, divisionCode, trayDefinitions);
            return def?.PayslipDesc ?? result;
        }

        /// <summary>
        /// Converts the definition's float EmptyWeight to decimal, and returns 0 when no definition
        /// resolves for the tray and division.
        /// </summary>
        public static decimal GetEmptyWeight(int tray, string divisionCode, IEnumerable<TrayDefinition> trayDefinitions)
        {
            decimal result = 0;

            var def = GetDefinition(tray, divisionCode, trayDefinitions);

            var r1 = def?.EmptyWeight;
            decimal? r2 = r1.HasValue ? (decimal)r1.GetValueOrDefault() : null;

            result = r2.GetValueOrDefault(0);

            return result;
        }

        /// <summary>
        /// A tray number with no resolvable definition counts as not rubbish.
        /// </summary>
        public static bool IsRubbishContainer(int container, string? divisionCode, IEnumerable<TrayDefinition> trayDefinitions)
        {
            var def = GetDefinition(container, divisionCode, trayDefinitions);

            return def != null && def.IsRubbish;
        }

        /// <summary>
        /// Returns the first rubbish definition for the division, then the first shared rubbish
        /// definition, otherwise null. Tray ranges play no part.
        /// </summary>
        public static TrayDefinition? GetMatchingRubbishType(string divisionCode, IEnumerable<TrayDefinition> trayDefinitions)
        {
            var def = trayDefinitions.FirstOrDefault(a => a.IsRubbish == true && a.DivisionCode == divisionCode);

            def ??= trayDefinitions.FirstOrDefault(a => a.IsRubbish == true && a.DivisionCode == null);

            return def;
        }

        /// <summary>
        /// Resolves the definition with the same order as GetDefinition and returns "Unknown outer"
        /// when none fits. The division is looked up by code and may be null. A definition without
        /// TrayType is named as a plain container. A TrayType with no matching PunnetTypeId also
        /// passes a null punnet type, so it is named as a plain container as well.
        /// </summary>
        public static (string shortName, bool isPunnet, string? containerName) GetFullContainerNames(
            int container,
            string? divisionCode,
            IEnumerable<TrayDefinition> definitions,
            IEnumerable<PunnetType> punnetTypes,
            IEnumerable<Division> divisions,
            bool includeDivision = false)
        {
            // An exact division match is preferred, and a definition shared across divisions
            // (DivisionCode null) is the fallback.
            var def = definitions.FirstOrDefault(d => d.RangeStart <= container && d.RangeEnd >= container && d.DivisionCode == divisionCode)
                ??
                    definitions.FirstOrDefault(d => d.RangeStart <= container && d.RangeEnd >= container && d.DivisionCode == null);

            if (def == null)
            {
                return ("Unknown outer", false, null);
            }

            var division = divisions.FirstOrDefault(a => a.DivisionCode == divisionCode);

            if (!def.TrayType.HasValue)
            {
                return GetFullContainerNames(def, null, division, includeDivision);
            }

            var pType = punnetTypes.FirstOrDefault(p => p.PunnetTypeId == def.TrayType.Value);

            return GetFullContainerNames(def, pType, division, includeDivision);

        }

        /// <summary>
        /// Description gains the lower-cased ContainerName unless that name is blank or already
        /// appears in it (case-insensitive), e.g. "Large" and "Bin" give "Large bin". When
        /// includeDivision is set and the division name is not already present, the DivisionCode is
        /// prefixed and the text lower-cased. Without a punnet type, the result is (that text,
        /// false, null). With one, the inner container name is merged the same way, but the
        /// division test checks the punnet Description alone. The short name then adds the outer
        /// container name and the default tray count, e.g. "Small punnet Tray(8)", and the third
        /// item returned is that punnet text.
        /// </summary>
        public static (string shotName, bool isPunnet, string? containerName) GetFullContainerNames(TrayDefinition definition, PunnetType? punnetType = null, Division? division = null, bool includeDivision = false)
        {
            var divisionName = division?.Name ?? string.Empty;

            var descriptionName = string.IsNullOrWhiteSpace(definition.ContainerName) || definition.Description.ToUpper().Contains(definition.ContainerName.ToUpper())
                ? definition.Description
                : definition.Description + " " + definition.ContainerName.ToLower();

            var short1 = includeDivision && divisionName != string.Empty && !descriptionName.ToUpper().Contains(divisionName.ToUpper())
                ? definition.DivisionCode + " " + descriptionName.ToLower()
                : descriptionName;

            if (punnetType == null)
            {
                return (short1, false, null);
            }

            var descriptionName1 = string.IsNullOrWhiteSpace(punnetType.InnerContainerName) || punnetType.Description.ToUpper().Contains(punnetType.InnerContainerName.ToUpper())
                ? punnetType.Description
                : punnetType.Description + " " + punnetType.InnerContainerName.ToLower();

            var short2 = includeDivision && divisionName != string.Empty && !punnetType.Description.ToUpper().Contains(divisionName.ToUpper())
                ? definition.DivisionCode + " " + descriptionName1.ToLower()
                : descriptionName1;

            // Falls back from the punnet's outer container name to the definition's ContainerName,
            // and then to "Container".
            var containerName = punnetType.OuterContainerName ?? definition.ContainerName ?? "Container";

            var shortName = $"{short2} {containerName}({punnetType.DefaultTrayCount})";

            return (shortName, true, short2);
        }

        /// <summary>
        /// Fewer than two definitions always succeed. The rubbish-mix check runs before the payslip
        /// comparison, so a set that fails both reports only the mixing message. Each PayslipDesc
        /// is compared with the first item's.
        /// </summary>
        public static ResultMessage CanBeScannedTogether(IEnumerable<TrayDefinition> trayDefinitions)
        {
            // containers are compatible if:
            // they do not mix rubbish and good fruit
            // they all have the same payslip description.
            var count = trayDefinitions.Count();
            if (count < 2)
            {
                return ResultMessage.EmptySuccess;
            }
            if (trayDefinitions.Any(a => a.IsRubbish == true) && trayDefinitions.Any(a => a.IsRubbish == false))
            {
                return ResultMessage.Fail("Do not mix rubbish and good fruit");
            }
            if (trayDefinitions.Any(a => a.PayslipDesc != trayDefinitions.First().PayslipDesc))
            {
                return ResultMessage.Fail("Do not scan different containers together");
            }

            return ResultMessage.EmptySuccess;
        }

        /// <summary>
        /// Keeps only the types whose DivisionCode equals the current container's. Null matches
        /// null, so shared types go only with shared containers. The current container itself stays
        /// in the result if it is in the input.
        /// </summary>
        public static IEnumerable<TrayDefinition> FilterCompatibleContainerTypes(IEnumerable<TrayDefinition> containerTypes, TrayDefinition currentContainer)
        {
            var result =
                containerTypes
                    .Where(a => a.DivisionCode == currentContainer.DivisionCode)
                    .ToArray();

            return result;
        }

    }
}
