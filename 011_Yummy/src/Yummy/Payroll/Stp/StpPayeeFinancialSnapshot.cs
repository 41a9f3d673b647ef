/*
 * Reduces one STP payee to an ordinal-sorted map of labelled amounts and a SHA-256 fingerprint of
 * that map. Create sums income streams per type and country, and within each stream sums leave,
 * allowances, salary sacrifice and lump sums per type, with termination payments labelled one by
 * one. It then adds deductions, super and fringe benefits per type, writing each amount through
 * Add as a culture-invariant string. DifferenceKeys compares two snapshots label by label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Yummy.Payroll.Stp
{
    /// <summary>
    /// Labelled numeric and administrative components for one payee.
    /// </summary>
    public sealed class StpPayeeFinancialSnapshot
    {
        /// <summary>Create an immutable snapshot.</summary>
        private StpPayeeFinancialSnapshot(IReadOnlyDictionary<string, string> components)
        {
            this.Components = components;
            // Lines take the form label=value, joined by newlines. Create always passes an ordinal
            // SortedDictionary, so the text and its hash depend only on the contents, not on the
            // order the payee lists its items.
            var builder = string.Join("\n", components.Select(a => a.Key + "=" + a.Value));
            this.Fingerprint = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(builder)));
        }

        /// <summary>Ordered component values.</summary>
        public IReadOnlyDictionary<string, string> Components { get; }

        /// <summary>Stable SHA-256 fingerprint over ordered labels and values.</summary>
        public string Fingerprint { get; }

        /// <summary>Create from a generated STP payee.</summary>
        public static StpPayeeFinancialSnapshot Create(Stp2EventPayee payee)
        {
            if (payee == null) throw new ArgumentNullException(nameof(payee));
            // Ordinal sorting keeps label order independent of the current culture.
            var values = new SortedDictionary<string, string>(StringComparer.Ordinal);
            // This label is always added, so a snapshot is never empty.
            Add(values, "Payee.TaxOffset", payee.TaxOffsetAmount);

            // Streams that share a type and country code are merged and summed, and a null code
            // groups with an empty one.
            foreach (var stream in payee.IncomeStreams
                .GroupBy(a => new { Type = a.IncomeStreamTypeCode ?? string.Empty, Country = a.IncomeStreamCountryCode ?? string.Empty })
                .OrderBy(a => a.Key.Type, StringComparer.Ordinal)
                .ThenBy(a => a.Key.Country, StringComparer.Ordinal))
            {
                var root = $"Income[{stream.Key.Type}|{stream.Key.Country}]";
                Add(values, root + ".PAYGW", stream.Sum(a => a.PAYGWAmount));
                Add(values, root + ".ForeignTaxPaid", stream.Sum(a => a.ForeignTaxPaidAmount));
                Add(values, root + ".ExemptForeignIncome", stream.Sum(a => a.ExemptForeignIncomeAmount));
                Add(values, root + ".Gross", stream.Sum(a => a.GrossAmount));
                Add(values, root + ".Overtime", stream.Sum(a => a.OvertimeAmount));
                Add(values, root + ".BonusesCommissions", stream.Sum(a => a.BonusesandCommissionsAmount));
                Add(values, root + ".DirectorsFees", stream.Sum(a => a.DirectorsFeesAmount));
                Add(values, root + ".CDEP", stream.Sum(a => a.CDEPAmount));
                AddGrouped(values, root + ".PaidLeave", stream.SelectMany(a => a.PaidLeave), a => a.Type, a => a.Amount);
                // Allowances key on type and description together, so one type with two
                // descriptions gives two labels.
                AddGrouped(values, root + ".Allowance", stream.SelectMany(a => a.PayeeAllowances), a => a.Type + "|" + a.AllowanceDescription, a => a.Amount);
                AddGrouped(values, root + ".SalarySacrifice", stream.SelectMany(a => a.SalarySacrifice), a => a.Type, a => a.Amount);
                // The financial year is formatted with the "0" pattern, so no decimal places
                // appear in the label.
                AddGrouped(values, root + ".LumpSum", stream.SelectMany(a => a.LumpSumPayments), a => $"{a.Type}|{a.LumpSum_E_FinancialYear:0}", a => a.Amount);
                // Termination payments are not summed: each one gets its own labels, keyed by code
                // and payment date.
                foreach (var payment in stream.SelectMany(a => a.TerminationPayments).OrderBy(a => a.ETPCode, StringComparer.Ordinal).ThenBy(a => a.PayeeETPPaymentDate))
                {
                    var root2 = $"{root}.ETP[{payment.ETPCode}|{payment.PayeeETPPaymentDate:yyyy-MM-dd}]";
                    Add(values, root2 + ".TaxFree", payment.PayeeTerminationPaymentTaxFreeComponent);
                    Add(values, root2 + ".Taxable", payment.PayeeTerminationTaxableComponent);
                    Add(values, root2 + ".PAYGW", payment.PayeeTotalETPPAYGWAmount);
                }
            }

            AddGrouped(values, "Deduction", payee.PayeeDeductions, a => a.Type, a => a.Amount);
            AddGrouped(values, "Super", payee.SuperEntitlements, a => a.Type, a => a.Amount);
            AddGrouped(values, "FringeBenefit", payee.ReportableFringeBenefits, a => a.Type, a => a.Amount);
            return new StpPayeeFinancialSnapshot(values);
        }

        /// <summary>Return stable labels whose values differ from another snapshot.</summary>
        public IReadOnlyList<string> DifferenceKeys(StpPayeeFinancialSnapshot other)
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
            // A label counts as different when either side lacks it or the two strings differ
            // ordinally. For example, {A=1,B=2} against {B=3,C=0} gives A, B, C.
            return Components.Keys.Union(other.Components.Keys, StringComparer.Ordinal)
                .Where(key => !Components.TryGetValue(key, out var left) || !other.Components.TryGetValue(key, out var right) || !string.Equals(left, right, StringComparison.Ordinal))
                .OrderBy(key => key, StringComparer.Ordinal)
                .ToArray();
        }

        private static void Add(IDictionary<string, string> components, string key, decimal value)
        {
            // The pattern prints every significant decimal digit with no trailing zeros: 12.50m
            // gives "12.5" and 0.00m gives "0", so equal amounts at different scales match.
            // Dictionary Add throws if a label repeats.
            components.Add(key, value.ToString("0.#############################", CultureInfo.InvariantCulture));
        }

        private static void AddGrouped<T>(IDictionary<string, string> components, string root, IEnumerable<T> values, Func<T, string> keySelector, Func<T, decimal> amountSelector)
        {
            foreach (var group in values.GroupBy(a => keySelector(a) ?? string.Empty).OrderBy(a => a.Key, StringComparer.Ordinal))
            {
                // Each label is root[key]. For example, two Deduction items of type X with amounts
                // 10 and 5 give "Deduction[X]=15".
                Add(components, root + "[" + group.Key + "]", group.Sum(amountSelector));
            }
        }
    }
}
