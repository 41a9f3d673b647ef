/*
 * Sale contracts split by role: local queries by season, text, customer or guid; a central
 * repository that reads sales and posts one to a central command; a writer with one overload per
 * command or event envelope; a season punnet report; and the sale statuses.
 */
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Sales
{
  public interface ISaleQuery
  {
    Task<IEnumerable<Sale>> GetSeasonAsync(Types.YummySeason season);

    Task<IEnumerable<Sale>> SearchAsync(string searchString);

    Task<int> GetCustomerSaleCountAsync(int customerId);

    /// <summary>
    /// Unlike the other lookups here, the id comes wrapped in ResultMessage rather than as a bare
    /// value.
    /// </summary>
    Task<ResultMessage<int>> GetSaleIdAsync(Guid saleGuid);
  }

  public interface ICentralSaleRepository
  {
    Task<Sale> GetAsync(int id);

    Task<IEnumerable<Sale>> SearchAsync(string numberString);
    Task<IEnumerable<Sale>> GetHistoryAsync(int saleId);
    Task<IEnumerable<Sale>> GetAllAsync();
    Task<IEnumerable<Sale>> GetIncoming();

    Task PostToCentralCommandAsync(Sale sale);
  }

  public interface ISaleWriter
  {
    Task WriteAsync(Envelope<EmailInvoiceCommand> env);
    Task WriteAsync(Envelope<PostSaleCommand> env);
    Task WriteAsync(Envelope<PalletAddedToSaleEvent> env);
    Task WriteAsync(Envelope<PalletRemovedFromSaleEvent> env);
    Task WriteAsync(Envelope<SaleDeletedEvent> env);
    Task WriteAsync(Envelope<SaleInfoChangedEvent> env);
    Task WriteAsync(Envelope<SaleOpenedEvent> env);
    Task WriteAsync(Envelope<SaleShippedEvent> env);
  }

  public interface ISalesReportingQuery
  {
    Task<IEnumerable<PunnetSaleDay>> GetPunnetSalesAsync(Types.YummySeason season);
  }

  /// <summary>
  /// No explicit values, so Prepared is 0 through Paid at 5; reordering members changes their
  /// numbers.
  /// </summary>
  public enum SaleStatus
  {
    Prepared,
    Packed,
    Shipped,
    Received,
    Finalised,
    Paid
  }
}
