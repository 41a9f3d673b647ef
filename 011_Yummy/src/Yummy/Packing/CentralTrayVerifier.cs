/*
 * Keeps the punnet type, cultivar, fruit grade and fruit size sequences given to its constructor
 * in private read-only fields.
 */
namespace Yummy.Packing;

using Yummy.List;

public class CentralTrayVerifier(IEnumerable<PunnetType> punnets, IEnumerable<Cultivar> cultivars, IEnumerable<FruitGrade> grades, IEnumerable<FruitSize> sizes)
{
    private readonly IEnumerable<PunnetType> punnets = punnets;
    private readonly IEnumerable<Cultivar> cultivars = cultivars;
    private readonly IEnumerable<FruitGrade> grades = grades;
    private readonly IEnumerable<FruitSize> sizes = sizes;
}
