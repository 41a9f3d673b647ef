/*
 * Defines the pack quantity variants, package types and pallet types for packing.
 */
namespace Yummy.Packing;

public enum PackQtyVariants
{   
    Kg,
    Outer,
    Inner
}


public enum PackageTypes
{   
    CHEPCrate,
    Carton   
}

public enum PalletTypes
{
    CHEP,
    Loscam
}
