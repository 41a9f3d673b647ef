/*
 * Describes a people group through its typed parameters, labelled presets, badge and record
 * policies, and an optional visibility predicate. IsVisible returns true when no predicate is
 * given. GetDefaultParameters builds a map from parameter name to value, taking only descriptors
 * that declare a non-blank default.
 */
using NorraRel.Dashboard.Contracts;
using System;
using System.Collections.Generic;

namespace NorraRel.Farm.Contracts;

public enum PeopleGroupParameterType
{
    ReferenceDate,
    Department,
    Manager,
    Boolean,
    TestCases,
    Date,
    Text
}

public sealed record PeopleGroupParameterDescriptor(
    string Name,
    PeopleGroupParameterType Type,
    bool Required = false,
    string? DefaultValue = null);

public sealed record PeopleGroupPreset(
    string Label,
    IReadOnlyDictionary<string, string> Parameters);

public sealed record PeopleGroupDefinition(
    string Id,
    string Title,
    string Question,
    Type RowType,
    Type ComponentType,
    IReadOnlyList<PeopleGroupParameterDescriptor> Parameters,
    IReadOnlyList<PeopleGroupPreset> Presets,
    PeopleGroupBadgePolicy BadgePolicy,
    PeopleGroupRecordPolicy RecordPolicy = PeopleGroupRecordPolicy.Automatic,
    Func<NorraRelContext, bool>? CanShow = null)
{
    /// <summary>
    /// A null CanShow means no restriction, so the group shows in every context.
    /// </summary>
    public bool IsVisible(NorraRelContext context) => CanShow?.Invoke(context) ?? true;

    public IReadOnlyDictionary<string, string> GetDefaultParameters()
    {
        var values = new Dictionary<string, string>();
        foreach (var descriptor in Parameters)
        {
            // Descriptors with a null, empty or whitespace-only default are left out of the map.
            // If two descriptors share a name, the later one's default overwrites the earlier one.
            if (!string.IsNullOrWhiteSpace(descriptor.DefaultValue))
            {
                values[descriptor.Name] = descriptor.DefaultValue;
            }
        }

        return values;
    }
}
