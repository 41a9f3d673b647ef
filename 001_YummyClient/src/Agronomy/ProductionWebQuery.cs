/*
 * Reads field and block-unit production for one season from the web API, always building the
 * request from the season's SeasonStartDate year. Whole-season reads that fail return empty lists
 * instead of throwing. When a season-window read fails, the window is rebuilt from the
 * whole-season read, and a failed single-band read returns an empty band of the requested kind.
 * The date-range overloads download the whole season and filter it in memory, so they cost as much
 * as a full read.
 */
#nullable enable

using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Client.Agronomy
{
	public class ProductionWebQuery : IProductionQuery
	{
		/// <summary>
		/// Prefix of every request path; each method adds its own segments and the season start
		/// year after it.
		/// </summary>
		private const string path = "production";

		private readonly YummyWebApiClient webapi;

		public ProductionWebQuery(YummyWebApiClient api)
		{
			webapi = api;
		}

		public async Task<IEnumerable<FieldProductionDay>> GetFieldProductionAsync(YummySeason season)
		{
			var result = await webapi.GetResultMessageAsync<IEnumerable<FieldProductionDay>>(
				$"{path}/{season.SeasonStartDate.Year}", 30);

			if (result.Success)
				return result.Result!;

			// Returning an empty list means callers see the same result for a failed request and
			// for a season with no rows.
			return new List<FieldProductionDay>();
		}

		public async Task<IEnumerable<FieldProductionDay>> GetFieldProductionAsync(
			YummySeason season,
			DateTime startDate,
			DateTime endDate)
		{
			var full = await GetFieldProductionAsync(season);

			// Day offsets are counted from season.StartDate, while the request itself only uses
			// SeasonStartDate's year. For example, a startDate two days after StartDate and an
			// endDate five days after give startDay 2 and endDay 5.
			int startDay = (startDate.Date - season.StartDate.Date).Days;
			int endDay = (endDate.Date - season.StartDate.Date).Days;

			// The end is exclusive: with startDay 2 and endDay 5, rows with Day 2, 3 and 4 are
			// kept. A startDate before StartDate gives a negative startDay.
			return full
				.Where(row => row.Day >= startDay && row.Day < endDay)
				.ToList();
		}

		/// <summary>
		/// The season-window endpoint is tried first. On failure the whole season goes into the
		/// ColdHistory band, and the message records that the fallback was used.
		/// </summary>
		public async Task<HarvestSeasonWindowRead> GetHarvestSeasonWindowAsync(YummySeason season)
		{
			var result = await webapi.GetResultMessageAsync<HarvestSeasonWindowRead>(
				$"{path}/harvest/window/{season.SeasonStartDate.Year}",
				180);

			if (result.Success)
				return result.Result!;

			var rows = await GetFieldProductionAsync(season);

			// One timestamp is shared by the read and all three bands, so they report the same
			// load time.
			var loadedAt = DateTimeOffset.Now;

			var primary = new HarvestSeasonWindowBand(
				SeasonWindowBandKind.ColdHistory,
				season.StartDate,
				season.EndDate,
				loadedAt,
				rows);

			// A start of DateTime.MaxValue and an end of DateTime.MinValue put the start after the
			// end, so no date falls inside these empty bands.
			var pre = new HarvestSeasonWindowBand(
				SeasonWindowBandKind.WarmRecent,
				DateTime.MaxValue,
				DateTime.MinValue,
				loadedAt,
				Array.Empty<FieldProductionDay>());

			var post = new HarvestSeasonWindowBand(
				SeasonWindowBandKind.HotToday,
				DateTime.MaxValue,
				DateTime.MinValue,
				loadedAt,
				Array.Empty<FieldProductionDay>());

			return new HarvestSeasonWindowRead(
				season.StartDate,
				season.EndDate,
				loadedAt,
				primary,
				pre,
				post,
				new[] { "Loaded with legacy full-season fallback. Season window endpoint failed: " + result.Message },
				null);
		}

		public async Task<HarvestSeasonWindowBand> GetHarvestSeasonWindowBandAsync(
			YummySeason season,
			SeasonWindowBandKind kind,
			bool refresh)
		{
			// The band kind goes into the path as its enum name. bool.ToString gives "True" or
			// "False", so it is lowercased to send "true" or "false".
			var result = await webapi.GetResultMessageAsync<HarvestSeasonWindowBand>(
				$"{path}/harvest/window/{season.SeasonStartDate.Year}/band/{kind}?refresh={refresh.ToString().ToLowerInvariant()}",
				180);

			if (result.Success)
				return result.Result!;

			// On failure the caller still gets a band of the kind it asked for, with no rows and
			// the current time.
			return new HarvestSeasonWindowBand(
				kind,
				DateTime.MaxValue,
				DateTime.MinValue,
				DateTimeOffset.Now,
				Array.Empty<FieldProductionDay>());
		}

		public async Task<BlockUnitProductionSeasonWindowRead> GetBlockUnitProductionSeasonWindowAsync(YummySeason season)
		{
			var result = await webapi.GetResultMessageAsync<BlockUnitProductionSeasonWindowRead>(
				$"{path}/harvest/blockunit/window/{season.SeasonStartDate.Year}",
				180);

			if (result.Success)
				return result.Result!;

			// Legacy fallback: return rows within the selected season only.
			// WarmRecent and HotToday are intentionally empty in fallback mode.
			var rows = await GetBlockUnitProductionAsync(season);

			var loadedAt = DateTimeOffset.Now;

			var primary = new BlockUnitProductionSeasonWindowBand(
				SeasonWindowBandKind.ColdHistory,
				season.StartDate,
				season.EndDate,
				loadedAt,
				rows);

			var pre = new BlockUnitProductionSeasonWindowBand(
				SeasonWindowBandKind.WarmRecent,
				DateTime.MaxValue,
				DateTime.MinValue,
				loadedAt,
				Array.Empty<BlockUnitProductionDay>());

			var post = new BlockUnitProductionSeasonWindowBand(
				SeasonWindowBandKind.HotToday,
				DateTime.MaxValue,
				DateTime.MinValue,
				loadedAt,
				Array.Empty<BlockUnitProductionDay>());

			return new BlockUnitProductionSeasonWindowRead(
				season.StartDate,
				season.EndDate,
				loadedAt,
				primary,
				pre,
				post,
				new[] { "Loaded block-unit production with legacy full-season fallback. Season window endpoint failed: " + result.Message },
				null);
		}

		public async Task<BlockUnitProductionSeasonWindowBand> GetBlockUnitProductionSeasonWindowBandAsync(
			YummySeason season,
			SeasonWindowBandKind kind,
			bool refresh)
		{
			var result = await webapi.GetResultMessageAsync<BlockUnitProductionSeasonWindowBand>(
				$"{path}/harvest/blockunit/window/{season.SeasonStartDate.Year}/band/{kind}?refresh={refresh.ToString().ToLowerInvariant()}",
				180);

			if (result.Success)
				return result.Result!;

			return new BlockUnitProductionSeasonWindowBand(
				kind,
				DateTime.MaxValue,
				DateTime.MinValue,
				DateTimeOffset.Now,
				Array.Empty<BlockUnitProductionDay>());
		}

		public async Task<IEnumerable<BlockUnitProductionDay>> GetBlockUnitProductionAsync(YummySeason season)
		{
			var result = await webapi.GetResultMessageAsync<IEnumerable<BlockUnitProductionDay>>(
				$"{path}/blockunit/{season.SeasonStartDate.Year}", 180);

			if (result.Success)
				return result.Result!;

			return new List<BlockUnitProductionDay>();
		}

		public async Task<IEnumerable<BlockUnitProductionDay>> GetBlockUnitProductionAsync(
			YummySeason season,
			DateTime startDate,
			DateTime endDate)
		{
			var full = await GetBlockUnitProductionAsync(season);

			// Both sides use .Date, so time of day is ignored and the end date is exclusive.
			// Block-unit rows are filtered by WorkDate, not by a day offset as field rows are.
			return full
				.Where(row => row.WorkDate.Date >= startDate.Date && row.WorkDate.Date < endDate.Date)
				.ToList();
		}
	}
}
