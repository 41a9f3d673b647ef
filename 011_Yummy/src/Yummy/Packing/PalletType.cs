/*
 * Record for a pallet type, with a fixed default list that codes CHEP as "0" and Loscam as "1",
 * and GetByCode mapping those codes to the PalletTypes enum.
 */
using System.Collections.Generic;

namespace Yummy.Packing
{
    public record PalletType(
        int PalletTypeId,
        string Name,
        string Code
    )
    {
        public static IEnumerable<PalletType> GetDefaultPalletTypes()
        {
            var p = new List<PalletType>();
            p.Add(new PalletType(1, "CHEP", "0"));
            p.Add(new PalletType(2, "Loscam", "1"));
            return p;
        }

        public static PalletTypes GetByCode(string code)
        {
            switch (code)
            {
                case "0": 
                    return PalletTypes.CHEP;
                case "1":
                    return PalletTypes.Loscam;
                // Any other code, including null or an empty string, maps to CHEP.
                default:
                    return PalletTypes.CHEP;
            }
        }
    }
}
