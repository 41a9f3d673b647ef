namespace Yummy.Packing;

/// <summary>
/// Hands out batch numbers and resolves them again from their GUID.
/// </summary>
public interface IBatchNumberQuery
{
    /// <summary>
    /// Requests a new batch number.
    /// </summary>
    /// <returns>The new batch number.</returns>
    Task<int?> RequestNumberAsync();
    
    /// <summary>
    /// Retrieves an existing batch number using its GUID.
    /// </summary>
    /// <param name="batchNumberGuid">The GUID of the batch number to lookup.</param>
    /// <returns>The batch number if found; otherwise, null.</returns>
    Task<int?> LookupNumberAsync(Guid batchNumberGuid);
}
