/*
 * Names the two fund kinds, Apra and Smsf, with no explicit member values.
 */
namespace Talredex.Super.Saff
{
    public enum SaffFundKind
    {
        Apra,
        Smsf
    }
}
