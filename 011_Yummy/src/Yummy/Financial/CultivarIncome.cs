/*
 * Builds one income row per cultivar for a season from sales totals, picked weight and field plant
 * counts, and derives per-plant and per-kilo ratios from those three figures. CompileFromData
 * first estimates weekly punnet prices from the sales and sums sales per cultivar with them. It
 * then passes production through the supplied grid function to get picked weights. Cultivars from
 * both sources are unioned, so a cultivar with only sales or only picking still gets a row.
 */
namespace Yummy.Financial;

using Yummy.Agronomy;
using Yummy.List;
using Yummy.Sales;
using Yummy.Types;

public class CultivarIncome
{
  /// <summary>
  /// soldWeight defaults to 0 but may be passed as null; the per-plant calculation treats null as
  /// 0.
  /// </summary>
  public CultivarIncome(int season, Guid cultivarGuid, string cultivar, int plants, double netWeight, decimal sales, decimal? soldWeight = 0)
  {
    Season = season;
    CultivarGuid = cultivarGuid;
    Cultivar = cultivar;
    Plants = plants;
    NetWeight = netWeight;
    Sales = sales;
    SoldWeight = soldWeight;
  }

  private CultivarIncome() { }

  public int Season { get; private set; }
  public Guid CultivarGuid { get; private set; }
  public string Cultivar { get; private set; }
  public int Plants { get; private set; }
  public double NetWeight { get; private set; }
  public decimal? SoldWeight { get; private set; }
  public decimal Sales { get; private set; }

  public decimal IncomePerPlant =>
    Plants != 0 ?
    Sales / Plants :
    decimal.Zero;

  /// <summary>
  /// The net weight is multiplied by 1000 before dividing, and the int cast truncates; for example
  /// 12.5 × 1000 / 50 plants gives 250.
  /// </summary>
  public int GramsPerPlant =>
    Plants != 0 ?
    (int)((NetWeight * 1000) / Plants) :
    0;

  /// <summary>
  /// A null SoldWeight counts as zero, and the decimal result is truncated toward zero by the int
  /// cast.
  /// </summary>
  public int GramsPerPlantSold =>
    Plants != 0 ?
    (int)((SoldWeight ?? 0) * 1000 / Plants) :
    0;

  public decimal IncomePerKg =>
    NetWeight != 0 ?
    Sales / (decimal)NetWeight :
    decimal.Zero;

  /// <summary>
  /// The id joins the season year and the cultivar Guid with a hyphen, so each cultivar has one id
  /// per season.
  /// </summary>
  public static string GenerateId(int season, Guid cultivarGuid) => $"{season}-{cultivarGuid}";

  public static IEnumerable<CultivarIncome> CompileFromData(
    Sale[] sales,
    IEnumerable<FieldProductionDay> prod,
    IEnumerable<PunnetType> punnetTypes,
    IEnumerable<Cultivar> cultivars,
    IEnumerable<Field> fields,
    YummySeason season,
    Func<IEnumerable<FieldProductionDay>, Field[], YummySeason, IEnumerable<PickedFieldsDay>> prodToGrid)
  {
    var punnetRevenues = Sale.EstimateWeeklyPrices(sales, punnetTypes);
    var sums = Sale.SumCultivarSales(sales.ToArray(), punnetRevenues.ToList(), cultivars);
    var pickedCultivars = PickedCultivar.FromProduction(
      prodToGrid(prod, fields.ToArray(), season),
      cultivars,
      fields);

    // Union drops duplicates using the Cultivar type's own equality.
    var resultCultivars = sums.Select(a => a.Item1)
      .Union(pickedCultivars.Select(a => a.Cultivar));

    var results = new List<CultivarIncome>();
    foreach (var cult in resultCultivars)
    {
      // Plants are summed over every supplied field with this cultivar, and a null NumPlants adds
      // nothing.
      var plants = fields.Where(a => a.CultivarId == cult.CultivarGuid)
        .Sum(b => b.NumPlants ?? 0);

      var net = pickedCultivars.FirstOrDefault(a => a.Cultivar.CultivarGuid == cult.CultivarGuid);
      var sales1 = sums.FirstOrDefault(a => a.Item1.CultivarGuid == cult.CultivarGuid);


      // A cultivar that has sales but no picking gets a picked weight of 0.
      var picked = net?.PickedWeight ?? 0;

      var sold = sales1.Item3;
      var sale = sales1.Item2;

      // The season number stored is the calendar year in which the season starts.
      var r = new CultivarIncome(season.SeasonStartDate.Year, cult.CultivarGuid, cult.Description, plants, picked, sale, sold);
      results.Add(r);
    }


    return results;
  }
}
