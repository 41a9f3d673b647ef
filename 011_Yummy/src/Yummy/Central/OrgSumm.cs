/*
 * Immutable record of an organisation's code, name, short code and database type.
 */
namespace Yummy.Central
{
    public record OrgSumm(string Code, string Name, string ShortCode, string DbType)
    {
    }
}
