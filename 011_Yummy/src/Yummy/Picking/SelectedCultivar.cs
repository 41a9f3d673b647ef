/*
 * Enums naming picking tables by fixed number and the three ways a pick quantity is counted.
 */
namespace Yummy.Picking
{
  public enum PickTable
  {
    WeighIn = 1,
    PickBox = 2,
    Teams = 3,
    PickRecord = 4,
    Trays = 5,
    Workers = 6,
  }

  public enum PickQtyVariants
  {
    Kg,
    Outer,
    Inner,
  }
}
