/*
 * Enumerates domain areas and entity kinds, both with default sequential values.
 */
namespace Yummy.App;
public enum DddDomain
{
    Picking,
    Packing,
    Sales,
    Payroll
}

public enum DddEntity
{
    Pallet,
    Sale,
    PalletTray,
    Employee,
    Cultivar,
    Field,
    FruitGrade,
    FruitSize,
}
