/*
 * Exposes an organisation's read-only code, names, short code and database type.
 */
namespace Talredex.Central
{
    public interface IOrganisation
    {
        public string Code { get; }
        public string Name { get; }
        public string ShortCode { get; }

        public string DbType { get; }
    }
}
