using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace NorraRel.Farm.Contracts;

public interface IPackingProductionPredictionEngine
{
    Task<PackingProductionPrediction> PredictTodayAsync(OrgSumm organisation, YummySeason season, PunnetPackingSeasonPerformanceWindowRead? production, CancellationToken cancellationToken = default);
}
