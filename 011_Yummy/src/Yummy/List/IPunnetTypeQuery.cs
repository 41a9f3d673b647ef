/*
 * Declares the punnet type reads: the inherited basic query keyed by int, plus pay rates, base
 * rates, packaging costs and package types, each wrapped in a ResultMessage.
 */
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.List
{
    public interface IPunnetTypeQuery : IBasicQuery<PunnetType, int>
    {
        Task<ResultMessage<IEnumerable<PunnetPayRate>>> GetRatesAsync();
        Task<ResultMessage<IEnumerable<PunnetTypeBaseRate>>> GetBaseRatesAsync();
        Task<ResultMessage<IEnumerable<PackagingCost>>> GetPackagingCostsAsync();
        Task<ResultMessage<IEnumerable<PackageType>>> GetPackageTypesAsync();
    }
}
