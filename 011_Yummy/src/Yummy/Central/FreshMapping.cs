/*
 * Holds lookup tables that translate grower-side ids and codes (customer, cultivar, punnet type,
 * grade, size) into Fresh codes, plus one supplier code. The constructor stores each dictionary
 * reference without copying, so later changes the caller makes to those dictionaries show through
 * every getter. Each lookup getter does a single TryGetValue and returns null when the key is
 * absent, so callers must handle null rather than catch exceptions.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Central
{
    public class FreshMapping
    {
        private string supplierCode;
        private Dictionary<int, string> customerNames;
        private Dictionary<Guid, string> produceCodes;
        private Dictionary<int, string> outerUnitCodes;
        private Dictionary<int, string> innerUnitCodes;
        private Dictionary<string, string> gradeCodes;
        private Dictionary<string, string> sizeCodes;

        public FreshMapping(string supplierCode, Dictionary<int, string> customerNames, Dictionary<Guid, string> produceCodes, Dictionary<int, string> outerUnitCodes, Dictionary<int, string> innerUnitCodes, Dictionary<string, string> gradeCodes, Dictionary<string, string> sizeCodes)
        {
            this.supplierCode = supplierCode;
            this.customerNames = customerNames;
            this.produceCodes = produceCodes;
            this.outerUnitCodes = outerUnitCodes;
            this.innerUnitCodes = innerUnitCodes;
            this.gradeCodes = gradeCodes;
            this.sizeCodes = sizeCodes;
        }

        public string? GetFreshSupplierCode()
        {
            if (this.supplierCode is not null)
                return this.supplierCode;
            return null;
        }

        public string? GetCustomerName(int growerCustomerId)
        {
            if (this.customerNames.TryGetValue(growerCustomerId, out var customerName))
                return customerName;
            return null;
        }

        public string? GetFreshProduce(Guid growerCultivarId)
        {
            if (this.produceCodes.TryGetValue(growerCultivarId, out var produceCode))
                return produceCode;
            return null;
        }

        public string? GetFreshOuterUnitType(int punnetTypeId)
        {
            // Outer and inner unit codes come from separate tables, both keyed by punnet type id,
            // so one id can map to different outer and inner codes.
            if (this.outerUnitCodes.TryGetValue(punnetTypeId, out var outerUnitType))
                return outerUnitType;
            return null;
        }

        public string? GetFreshInnerUnitType(int punnetTypeId)
        {
            if (this.innerUnitCodes.TryGetValue(punnetTypeId, out var innerUnitType))
                return innerUnitType;
            return null;
        }

        public string? GetFreshGrade(string yummyGrade)
        {
            // Keys compare with the dictionary's own comparer, which is ordinal and case-sensitive
            // unless the caller built it otherwise; a null grade throws ArgumentNullException.
            if (this.gradeCodes.TryGetValue(yummyGrade, out var freshGrade))
                return freshGrade;
            return null;
        }

        public string? GetFreshSize(string yummySize)
        {
            if (this.sizeCodes.TryGetValue(yummySize, out var freshSize))
                return freshSize;
            return null;
        }
    }
}
