using Microsoft.EntityFrameworkCore;
using Yummy.Types;
using Yummy.Agronomy;

namespace Yummy.Client.DataStore;
   
public partial class BlockRowDatastore : IBasicDatastore<BlockRow>
{
}
