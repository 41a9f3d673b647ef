using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.List;

/// <summary>
/// Reads the fruit sizes: the full list, or one by its id.
/// </summary>
public interface IFruitSizeQuery : IBasicQuery<FruitSize, string>
{
}
