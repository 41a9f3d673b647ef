/*
 * Extension that computes the sample standard deviation of a sequence in one pass, using a running
 * mean update.
 */
namespace Yummy.Types;

public static class YumAlg
{
    public static double StdDev(this IEnumerable<double> values)
    {
        // ref: http://en.wikipedia.org/wiki/Algorithms_for_calculating_variance  
        double ret = 0;
        double mean = 0, sum = 0;
        int n = 0;
        foreach (var x in values)
        {
            n++;
            double delta = x - mean;
            mean += delta / n;
            sum += delta * (x - mean);
        }

        // Fewer than two values give 0. For 2 and 4 the mean ends at 3 and sum at 2, so the result
        // is sqrt(2/1) ≈ 1.414.
        if (1 < n)
            ret = Math.Sqrt(sum / (n - 1));
        return ret;
    }
}
