/*
 * Worker tag domains with fixed values, and a tag query that adds a duplicate check to a number
 * query.
 */
using System.Collections.Generic;
using Yummy.Work;
using Yummy.Types;

namespace Yummy.Work
{
  public enum WorkerTagDomain
  {
    PunnetScan = 1,
    PackedTray = 2,
    PickerWeighIn = 3,
  }

  public interface IWorkerTagQuery : Yummy.App.INumberQuery
  {
    IEnumerable<WorkerTagHistorySlim> DuplicateCheck(WorkerTag tag);
  }
}
