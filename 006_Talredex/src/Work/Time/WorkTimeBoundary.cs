/*
 * Pairs an optional time with its provenance; At may stay null.
 */
using System;

namespace Talredex.Work.Time;

public record WorkTimeBoundary
{
    public DateTime? At { get; init; }

    public WorkTimeBoundaryProvenance Provenance { get; init; }
}
