/*
 * Exposes a weight and a rubbish weight, both as decimals.
 */
namespace Yummy.Agronomy
{
    public interface IProductionData
    {
        decimal Weight { get; }
        decimal RubbishWeight { get; }
    }
}
