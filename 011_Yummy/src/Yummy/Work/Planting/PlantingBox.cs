/*
 * Encodes a planting box's plant count, box sequence and optional cultivar and runner grower ids
 * into one fixed-width base-36 label, and parses such labels back. MakePlantingBoxLabel first
 * picks segment widths with getCodeLengths, checks with validateLength that every value fits its
 * width, then zero-pads and joins the segments. ParseLabel infers the same widths from the total
 * length alone, from five to ten characters, so the two methods must agree on the same six
 * layouts. An instance only holds the four values and hands them to these static methods.
 */
using System;
using Yummy.Hardware;

namespace Yummy.Work.Planting
{
    public class PlantingBox
    {
        /// <summary>
        /// Radix for every segment, so it sets each segment's value range: two digits hold 0 to
        /// 1295 and three hold 0 to 46655.
        /// </summary>
        private const int Base = 36;
        /// <summary>
        /// Stores the values without checks, so range errors only surface when GetBarcode is
        /// called.
        /// </summary>
        public PlantingBox(int plantCount, int boxSequence, int? cultivarId = null, int? runnerGrowerId = null)
        {
            PlantCount = plantCount;
            BoxSequence = boxSequence;
            CultivarId = cultivarId;
            RunnerGrowerId = runnerGrowerId;
        }

        public int PlantCount { get; private set; }
        public int BoxSequence { get; private set; }
        public int? CultivarId { get; private set; }
        public int? RunnerGrowerId { get; private set; }

        /// <summary>
        /// Produces the <c>Scancode</c> representing this planting box.
        /// </summary>
        public Scancode GetBarcode()
            => MakePlantingBoxLabel(PlantCount, BoxSequence, CultivarId, RunnerGrowerId);

        /// <summary>
        /// Planting box barcode format.
        /// 2-3 digit base-36: plant count
        /// 3 digit base-36: bag sequence number for the current inventory+date
        /// 1-2 digit base-36: cultivar id  - optional segment
        /// 1-2 digit base-36: runner grower id - optional segment
        /// </summary>
        /// <param name="plantCount"></param>
        /// <param name="boxSequence"></param>
        /// <param name="cultivarId"></param>
        /// <param name="runnerGrowerId"></param>
        /// <returns></returns>
        public static Scancode MakePlantingBoxLabel(int plantCount, int boxSequence, int? cultivarId = null, int? runnerGrowerId = null)
        {
            //PlantCount and BoxSequence are required.
            string strPlantCount;
            string strBox;
            string strCultivar;
            string strRunner;

            // Widths are chosen first because the overflow checks below test each value against
            // its chosen width, not a fixed one.
            var lengths = getCodeLengths(plantCount, boxSequence, cultivarId, runnerGrowerId);

            // Negative values fail as well, because validateLength requires zero or more.
            // getCodeLengths has already widened the plant count to three digits when two were too
            // few, so this throws only for 46656 or more, or for values below zero.
            if (!validateLength(plantCount, lengths.PlantCount, Base))//call with your base value and the destination max length request...
                throw new OverflowException($"MakePlantingBoxLabel: PlantCount ({plantCount}) too large to fit into barcode format!");
            // Box sequence is always three digits, so 0 to 46655 fit.
            if (!validateLength(boxSequence, lengths.BoxSequence, Base))
                throw new OverflowException($"MakePlantingBoxLabel: BoxSequence ({boxSequence}) too large to fit into barcode format!");
            // Checked only when present; a missing id still gets a segment whenever the other
            // optional id is present.
            if (cultivarId.HasValue && !validateLength(cultivarId.Value, lengths.CultivarId, Base))
                throw new OverflowException($"MakePlantingBoxLabel: CultivarId ({cultivarId}) too large to fit into barcode format!");
            if (runnerGrowerId.HasValue && !validateLength(runnerGrowerId.Value, lengths.RunnerGrowerId, Base))
                throw new OverflowException($"MakePlantingBoxLabel: RunnerGrowerId ({runnerGrowerId}) too large to fit into barcode format!");

            // Zero is rejected because an all-zero optional segment is how a missing id is
            // written, and ParseLabel turns it back into null, so an id of 0 could not survive a
            // round trip.
            if (cultivarId.HasValue && cultivarId == 0)
                throw new ArgumentOutOfRangeException($"MakePlantingBoxLabel: CultivarId ({cultivarId}) invalid value! Start at 1.");
            if (runnerGrowerId.HasValue && runnerGrowerId == 0)
                throw new ArgumentOutOfRangeException($"MakePlantingBoxLabel: RunnerGrowerId ({runnerGrowerId}) invalid value! Start at 1.");

            
            // Plant count and box always get a segment, each left-padded with zeros to its width.
            strPlantCount = Base36.ToStringWithBase(plantCount, Base, 0).PadLeft(lengths.PlantCount, '0');
            strBox = Base36.ToStringWithBase(boxSequence, Base, 0);
            strBox = strBox.PadLeft(lengths.BoxSequence, '0');

            strCultivar = "";
            // A width above zero with a null id writes zeros through GetValueOrDefault. Example:
            // cultivar 5 with no runner gives a one-digit runner segment holding zero, which
            // parses back as null.
            if (lengths.CultivarId > 0)
            {
                strCultivar = Base36.ToStringWithBase(cultivarId.GetValueOrDefault(0), Base, 0);
                strCultivar = strCultivar.PadLeft(lengths.CultivarId, '0');
            }

            strRunner = "";
            if (lengths.RunnerGrowerId > 0)
            {
                strRunner = Base36.ToStringWithBase(runnerGrowerId.GetValueOrDefault(0), Base, 0);
                strRunner = strRunner.PadLeft(lengths.RunnerGrowerId, '0');
            }

            // The segments have no separators; readers tell where each one begins from the total
            // length alone.
            string scanstring = strPlantCount + strBox + strCultivar + strRunner;
            Scancode scancode = new(BarcodeType.PlantingBox, scanstring);

            return scancode;
        }

        /// <summary>
        /// True when 0 &lt;= value &lt; base^maxlength. Example: base 36 with length 2 accepts 0 to
        /// 1295 and rejects 1296.
        /// </summary>
        private static bool validateLength(int testValue, int maxlength, int basevalue)
        {
            return (testValue < Math.Pow(basevalue, maxlength) && testValue >= 0);
        }

        /// <summary>
        /// Picks one of six layouts, given as plant count, box, cultivar and runner widths: 2,3,0,0
        /// or 3,3,0,0 when there are no optional ids, and otherwise 2,3,1,1, 2,3,2,1, 3,3,2,1 or
        /// 3,3,2,2. Every total length is different, which is what lets ParseLabel work from length
        /// alone. These widths only choose a layout; the caller still checks that each value fits.
        /// </summary>
        private static (int PlantCount, int BoxSequence, int CultivarId, int RunnerGrowerId) getCodeLengths(int plantCount, int boxSequence, int? cultivarId = null, int? runnerGrowerId = null)
        {
            // Two digits hold up to 1295 plants, and anything larger or negative moves to three.
            int plantCountLength = 2;
            //base 36
            //guidelines
            //9 - one bag for trays from a long time ago
            //70 - max currently observed plants on a single bag  ;  100 -  plenty more space
            if (!validateLength(plantCount, plantCountLength, Base))
                plantCountLength++;

            //0 - null tray, not entered.  1-9 bags, single digit.  99 - 'a lot'
            int boxSequenceLength = 3;

            int cultivarLength = 0;
            int runnerLength = 0;

            // With neither optional id present, both optional widths stay zero, giving a 5 or 6
            // character label.
            if (!cultivarId.HasValue && !runnerGrowerId.HasValue)
            {
                return (PlantCount: plantCountLength, BoxSequence: boxSequenceLength, CultivarId: cultivarLength, RunnerGrowerId: runnerLength);
            }

            //the minimum and maximum values for both segments added together must not take up more characters - than occupied by just one segment.
            //They can share, if needed.
            //one of the segments may take up all segment space, if needed.
            //As long as the combination stays withint the length required for one segment.
            runnerLength = 1;
            if (!validateLength(runnerGrowerId.GetValueOrDefault(0), runnerLength, Base))//NULL == 0 for parameter validation. see: https://docs.microsoft.com/en-us/dotnet/api/system.nullable-1.getvalueordefault?view=netcore-3.1#System_Nullable_1_GetValueOrDefault
                runnerLength++;
            // A two-digit runner exists only in the 10-character layout, so plant count and
            // cultivar are forced to their widest widths even when small. Example: plant count 12,
            // box 5, cultivar 3 and runner 40 give widths 3,3,2,2, and 12 is zero-padded to three
            // digits.
            if (runnerLength > 1)//overflow - switch to the longest format
            {
                plantCountLength = 3;
                cultivarLength = 2;
            }
            else if (plantCountLength == 3)
            {
                // A three-digit plant count pairs only with a two-digit cultivar (layout 3,3,2,1),
                // so the cultivar takes two digits even when one would do.
                cultivarLength = 2;
            }
            else
            {
                // This is the only layout where the cultivar can be one digit (2,3,1,1); a value
                // of 36 or more widens it to 2,3,2,1. A cultivar of 1296 or more is not widened
                // further and fails the caller's overflow check.
                cultivarLength = 1;

                if (!validateLength(cultivarId.GetValueOrDefault(0), cultivarLength, Base))//NULL == 0 for parameter validation. see: https://docs.microsoft.com/en-us/dotnet/api/system.nullable-1.getvalueordefault?view=netcore-3.1#System_Nullable_1_GetValueOrDefault
                    cultivarLength++;
            }

            return (PlantCount: plantCountLength, BoxSequence: boxSequenceLength, CultivarId: cultivarLength, RunnerGrowerId: runnerLength);
        }

        /// <summary>
        /// Trims and uppercases the input, then splits it by total length into the six layouts that
        /// getCodeLengths produces. Any other length throws ArgumentOutOfRangeException naming
        /// plantCount, and a null label throws from Trim.
        /// </summary>
        public static (int plantCount, int boxSequence, int? cultivarId, int? runnerGrowerId) ParseLabel(string labelValue)
        {
            var tempPlantCount = 0;
            var tempBoxSequence = 0;
            int? tempCultivarId = null;
            int? tempRunnerGrowerId = null;

            string scanstring = labelValue.Trim().ToUpper();

            bool isValid = true;
            bool parsedCount = true;//fail on explicit false
            bool parsedSeq = true;//fail on explicit false
            bool parsedCult = true;//ok to be null, but fail on explicit false
            bool parsedRunner = true;//ok to be null, but fail on explicit false

            // Lengths 5 and 6 carry no optional segments, so cultivar and runner stay null.
            if (scanstring.Length == 5)
            {
                parsedCount = Base36.Int32TryParseWithBase(scanstring.Substring(0, 2), Base, 0, out tempPlantCount);
                parsedSeq = Base36.Int32TryParseWithBase(scanstring.Substring(2, 3), Base, 0, out tempBoxSequence);
            }
            else if (scanstring.Length == 6)
            {
                parsedCount = Base36.Int32TryParseWithBase(scanstring.Substring(0, 3), Base, 0, out tempPlantCount);
                parsedSeq = Base36.Int32TryParseWithBase(scanstring.Substring(3, 3), Base, 0, out tempBoxSequence);
            }
            else if (scanstring.Length == 7)
            {
                parsedCount = Base36.Int32TryParseWithBase(scanstring.Substring(0, 2), Base, 0, out tempPlantCount);
                parsedSeq = Base36.Int32TryParseWithBase(scanstring.Substring(2, 3), Base, 0, out tempBoxSequence);
                parsedCult = Base36.Int32TryParseWithBase(scanstring.Substring(5, 1), Base, 0, out var cultivar);
                parsedRunner = Base36.Int32TryParseWithBase(scanstring.Substring(6, 1), Base, 0, out var runner);
                // Zero decodes to null, mirroring the zero padding that MakePlantingBoxLabel
                // writes for a missing id.
                tempCultivarId = cultivar == 0 ? null : cultivar;
                tempRunnerGrowerId = runner == 0 ? null : runner;
            }
            else if (scanstring.Length == 8)
            {
                parsedCount = Base36.Int32TryParseWithBase(scanstring.Substring(0, 2), Base, 0, out tempPlantCount);
                parsedSeq = Base36.Int32TryParseWithBase(scanstring.Substring(2, 3), Base, 0, out tempBoxSequence);
                parsedCult = Base36.Int32TryParseWithBase(scanstring.Substring(5, 2), Base, 0, out var cultivar);
                parsedRunner = Base36.Int32TryParseWithBase(scanstring.Substring(7, 1), Base, 0, out var runner);
                tempCultivarId = cultivar == 0 ? null : cultivar;
                tempRunnerGrowerId = runner == 0 ? null : runner;
            }
            else if (scanstring.Length == 9)
            {
                parsedCount = Base36.Int32TryParseWithBase(scanstring.Substring(0, 3), Base, 0, out tempPlantCount);
                parsedSeq = Base36.Int32TryParseWithBase(scanstring.Substring(3, 3), Base, 0, out tempBoxSequence);
                parsedCult = Base36.Int32TryParseWithBase(scanstring.Substring(6, 2), Base, 0, out var cultivar);
                parsedRunner = Base36.Int32TryParseWithBase(scanstring.Substring(8, 1), Base, 0, out var runner);
                tempCultivarId = cultivar == 0 ? null : cultivar;
                tempRunnerGrowerId = runner == 0 ? null : runner;
            }
            else if (scanstring.Length == 10)
            {
                parsedCount = Base36.Int32TryParseWithBase(scanstring.Substring(0, 3), Base, 0, out tempPlantCount);
                parsedSeq = Base36.Int32TryParseWithBase(scanstring.Substring(3, 3), Base, 0, out tempBoxSequence);
                parsedCult = Base36.Int32TryParseWithBase(scanstring.Substring(6, 2), Base, 0, out var cultivar);
                parsedRunner = Base36.Int32TryParseWithBase(scanstring.Substring(8, 2), Base, 0, out var runner);
                tempCultivarId = cultivar == 0 ? null : cultivar;
                tempRunnerGrowerId = runner == 0 ? null : runner;
            }
            else
                isValid = false;

            // These checks run only after all parsing, in this order, so a label with several bad
            // segments reports just the first; the length failure reuses the plantCount name.
            if (!isValid)
                throw new ArgumentOutOfRangeException("plantCount");
            if (!parsedCount)
                throw new ArgumentOutOfRangeException("plantCount");
            if (!parsedSeq)
                throw new ArgumentOutOfRangeException("boxSequence");
            if (!parsedCult)
                throw new ArgumentOutOfRangeException("cultivarId");
            if (!parsedRunner)
                throw new ArgumentOutOfRangeException("runnerGrowerId");

            return (tempPlantCount, tempBoxSequence, tempCultivarId, tempRunnerGrowerId);
        }

        /// <summary>
        /// Passes on ParseLabel's exceptions. A label with wider segments than needed, such as
        /// cultivar 01 in the 8-character layout, parses fine, but its GetBarcode builds the
        /// shorter 7-character form.
        /// </summary>
        public static PlantingBox FromLabel(string label)
        {
            var parsed = ParseLabel(label);
            return new PlantingBox(parsed.plantCount, parsed.boxSequence, parsed.cultivarId, parsed.runnerGrowerId);
        }
    }
}
