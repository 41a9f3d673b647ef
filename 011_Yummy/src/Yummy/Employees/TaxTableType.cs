/*
 * Pairs a tax type code with its description, both set once by the constructor; the three
 * constants are short code strings declared on the class.
 */
namespace Yummy.Employees
{
    public class TaxTableType
    {
        public const string WorkingHolidayMaker = "whm";
        public const string Resident = "res";
        public const string SeasonalWorkerProgram = "swp";

        public string TaxType { get; private set; }

        public string Description { get; private set; }

        public TaxTableType(string taxType, string description)
        {
            this.TaxType = taxType;
            this.Description = description;
        }
    }
}
