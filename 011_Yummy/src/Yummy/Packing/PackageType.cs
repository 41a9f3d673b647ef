/*
 * Defines the package kinds with their outer container names and codes, and maps a stored code
 * back to a PackageTypes value.
 */
using System.Collections.Generic;

namespace Yummy.Packing
{
    public record PackageType(int PackageTypeId, string PackageName, string OuterContainerName, string Code)
    {
        public static IEnumerable<PackageType> GetDefaultPackageTypes()
        {
            return
            [
                new PackageType(1, "CHEP Crate", "crate", "0"),
                new PackageType(2, "Carton", "carton", "1"),
            ];
        }

        /// <summary>
        /// Only "0" maps to CHEPCrate. "1", any other string and null all fall through to Carton,
        /// so no code makes this throw.
        /// </summary>
        public static PackageTypes GetByCode(string code)
        {
            return code switch
            {
                "0" => PackageTypes.CHEPCrate,
                "1" => PackageTypes.Carton,
                _ => PackageTypes.Carton
            };
        }
    }
}
