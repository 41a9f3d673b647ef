namespace Talredex.Work.Performance;

//Once source systems can identify output types consistently, productivity can be compared across organisations where payable production exists.
public record WorkOutputKey
{
    /// <summary>
    /// All three parts together identify an output type; matching on one alone can merge outputs
    /// from different source systems.
    /// </summary>
    public string SourceSystem { get; init; } = "";
    public string UnitId { get; init; } = "";
    public string MeasureId { get; init; } = "";
}

//A work session may record measured output without any payroll value being paid against that output.
public record WorkMeasuredOutput
{
    public string SourceSystem { get; init; } = "";
    public string UnitId { get; init; } = "";
    public string UnitName { get; init; } = "";
    public WorkOutputMeasurement[] Measurements { get; init; } = [];
}

//Units production does not have time-based normalisation that produces meaningful productivity values.
public record WorkOutputMeasurement
{
    public WorkOutputKey Key { get; init; } = new WorkOutputKey();
    public string MeasureName { get; init; } = "";
    /// <summary>
    /// Quantity is in the unit named by the key's measure, so quantities under different keys are
    /// not summed.
    /// </summary>
    public decimal Quantity { get; init; }
}

//The value of piecework can be represented independently of efficiency calculations.
public record WorkPayableOutput
{
    public WorkOutputKey Key { get; init; } = new WorkOutputKey();
    public string UnitName { get; init; } = "";
    public string MeasureName { get; init; } = "";
    public decimal Quantity { get; init; }
    /// <summary>
    /// Nullable because measured output can exist with no payroll rate paid against it.
    /// </summary>
    public decimal? PayRatePerUnit { get; init; }
    public decimal? PieceworkValue { get; init; }
}

//Rates can only be calculated where paid work and time-bounded worker context are available.
public record WorkOutputRate
{
    public WorkOutputKey Key { get; init; } = new WorkOutputKey();
    public string UnitName { get; init; } = "";
    public string MeasureName { get; init; } = "";
    /// <summary>
    /// Output quantity divided by worked hours; 120 units over 4 hours gives 30.
    /// </summary>
    public decimal QuantityPerHour { get; init; }
}

public record WorkPerformanceContribution
{
    /// <summary>
    /// Measured and payable outputs are held apart because one session may have either without the
    /// other.
    /// </summary>
    public WorkMeasuredOutput[] MeasuredOutputs { get; init; } = [];
    public WorkPayableOutput[] PayableOutputs { get; init; } = [];
    public WorkOutputRate[] OutputRates { get; init; } = [];
    /// <summary>
    /// Null when no time-based value can be derived, so absence is distinct from a zero rate.
    /// </summary>
    public decimal? PieceworkValuePerHour { get; init; }
    public decimal? ProductivityRatio { get; init; }
}
