/*
 * Immutable latitude and longitude pair held as decimals and compared by value.
 */
namespace NorraRel.Farm.Contracts
{
    public sealed record PickingLocationCoordinate(decimal Latitude, decimal Longitude);
}
