using System;
using System.Threading.Tasks;

namespace Yummy.Client.Employees;

/// <summary>
/// Checks a bank BSB with the farm API. The answer is the bank's letter code, or "Invalid" for a
/// BSB no bank holds.
/// </summary>
public class BSBValidationQuery(YummyWebApiClient apiClient)
{
    /// <summary>
    /// Throws when the API cannot be asked, so that a failed request is never taken for an answer.
    /// </summary>
    public async Task<string> ValidateBSB(string bsb)
    {
        var result = await apiClient.GetResultMessageAsync<string>($"bsb/validate/{Uri.EscapeDataString(bsb)}");
        if (!result.Success)
        {
            throw new InvalidOperationException("BSB check failed: " + result.Message);
        }
        return result.Result;
    }
}
