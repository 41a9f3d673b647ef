using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components.People
{
    /// <summary>Shared save plumbing for remediation tabs: pending per-row entries, a local validation rule and one batch write through the field writer.
    /// </summary>
    public abstract class RemediationGroupViewBase : PeopleGroupViewBase
    {
        /// <summary>Pending per-row values the user has typed/chosen but not yet saved, keyed by employee and cleared on a successful write (or when the user clears the cell).</summary>
        protected readonly Dictionary<int, string> entries = new Dictionary<int, string>();

        /// <summary>
        /// Per-employee messages from either the local rule or the writer's result; an edit to a
        /// row drops its message until the next save.
        /// </summary>
        protected readonly Dictionary<int, string> rowErrors = new Dictionary<int, string>();
        /// <summary>
        /// Guards against a second click starting an overlapping batch while the first write is
        /// still awaited.
        /// </summary>
        protected bool isSaving;
        protected string? saveMessage;

        /// <summary>The field this view remediates — feeds the shared <see cref="SaveAsync"/> so every tab stays thin.</summary>
        protected abstract string Field { get; }

        /// <summary>Singular noun for the save-success summary (e.g. "name").</summary>
        protected abstract string FieldLabel { get; }

        /// <summary>Plural noun for the save-success summary.</summary>
        protected abstract string FieldLabelPlural { get; }

        /// <summary>Per-tab local rule checked client-side before saving.</summary>
        protected virtual (bool isValid, string? message) ValidateLocal(string value) => (true, null);

        protected int PendingCount => entries.Count;

        protected string EntryValue(int employeeId) => entries.TryGetValue(employeeId, out var value) ? value : string.Empty;

        protected void OnEntryChanged(int employeeId, ChangeEventArgs e)
        {
            // Whitespace-only or null input counts as clearing the cell, so blank values are never
            // queued for writing.
            var text = e.Value?.ToString()?.Trim();
            rowErrors.Remove(employeeId);
            if (string.IsNullOrWhiteSpace(text))
            {
                entries.Remove(employeeId);
                return;
            }
            entries[employeeId] = text!;
        }

        protected async Task SaveAsync()
        {
            // A repeat call while a batch is in flight returns without doing anything, as does a
            // call with no pending entries.
            if (entries.Count == 0 || isSaving) return;
            isSaving = true;
            saveMessage = null;
            rowErrors.Clear();
            try
            {
                var writes = new List<PeopleGroupFieldWrite>();
                foreach (var (employeeId, value) in entries)
                {
                    // Rows failing the local rule stay pending and are not sent, so a mixed batch
                    // still writes the valid rows.
                    var (ok, rule) = ValidateLocal(value);
                    if (ok) writes.Add(new PeopleGroupFieldWrite(employeeId, Field, value));
                    else rowErrors[employeeId] = rule ?? "Invalid value.";
                }
                var savedCount = 0;
                if (writes.Count > 0)
                {
                    var results = await FieldWriter.WriteAsync(writes);
                    foreach (var result in results)
                    {
                        if (result.Success)
                        {
                            // Only successful rows leave the pending set; failed ones keep their
                            // typed value so the user can correct and retry.
                            entries.Remove(result.EmployeeId);
                            savedCount++;
                        }
                        else rowErrors[result.EmployeeId] = result.Message ?? "Save failed.";
                    }
                }
                // E.g. 3 saved gives "Saved 3 names."; none saved but errors flagged gives the fix
                // prompt; nothing of either leaves no message.
                saveMessage = savedCount > 0
                    ? $"Saved {savedCount} {(savedCount == 1 ? FieldLabel : FieldLabelPlural)}."
                    : rowErrors.Count > 0 ? "Nothing saved — fix the flagged rows." : null;
                if (savedCount > 0) await NotifyDataChangedAsync();
            }
            finally
            {
                // Reset in finally so a throwing writer does not leave the save button stuck in
                // the saving state.
                isSaving = false;
            }
        }

        protected static string Display(string? value) => string.IsNullOrWhiteSpace(value) ? "—" : value!;
    }
}
