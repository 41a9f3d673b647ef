/*
 * Sends STP evidence messages through a message stream with a bounded number of retries. It also
 * decides whether an organisation is in test mode and gives the matching environment label.
 * PersistAsync returns the first successful result. When no attempt succeeds it returns a failure
 * result instead of throwing. Test mode depends only on whether the organisation's code appears in
 * the configured test list.
 */
using System;
using System.Threading.Tasks;
using Talredex.Super;
using Yummy.Central;
using Yummy.Payroll.Stp;
using Yummy.Types;

namespace ZensaRix.Payroll.Stp;

// Persists one STP evidence row, retrying failed attempts.
public sealed class StpEvidencePersistence
{
    private readonly IMessageStream messageStream;
    private readonly int maximumAttempts;

    public StpEvidencePersistence(IMessageStream messageStream, int maximumAttempts = 3)
    {
        this.messageStream = messageStream ?? throw new ArgumentNullException(nameof(messageStream));

        // A value below one would mean the loop never runs, so it is rejected at construction.
        if (maximumAttempts < 1)
            throw new ArgumentOutOfRangeException(nameof(maximumAttempts));

        this.maximumAttempts = maximumAttempts;
    }

    // Retries unsuccessful or failing sends up to the configured number of attempts.
    public async Task<ResultMessage> PersistAsync<T>(T evidence)
        where T : IMessage
    {
        ResultMessage lastResult = null;
        Exception lastException = null;

        // Example with 3 attempts: attempt 1 returns a failure with message "X" and attempts 2 and
        // 3 throw. lastResult still holds "X", and it is preferred over the exception, so the
        // failure detail is "X".
        for (int attempt = 1; attempt <= maximumAttempts; attempt++)
        {
            try
            {
                lastResult = await messageStream.SendAsync(evidence);

                if (lastResult.Success)
                    return lastResult;
            }
            catch (Exception ex)
            {
                lastException = ex;
            }
        }

        string detail = lastResult?.Message ?? lastException?.Message ?? "No persistence result was returned.";
        return ResultMessage.Fail($"Could not persist STP evidence after {maximumAttempts} attempts. {detail}");
    }
}

public static class StpTestMode
{
    public const string EvteProductId = "57553";
    public const string ProductionProductId = "940809";
    public const string QeTestCaseMarker = "TestCaseQE";

    public static bool IsActive(Organisation org)
    {
        // A null organisation is treated as not in test mode.
        return org != null && OzediConfiguration.TestOrganisationCodes.Contains(org.Code);
    }

    public static string EnvironmentName(bool testMode)
    {
        return testMode ? "ATO TEST (Single Touch sandbox / EVTE)" : "PRODUCTION (live ATO)";
    }
}
