/*
 * Builds one row of per-punnet-type issue counts for each requested day by grouping events on
 * their work date. Any requested day that has no events gets a row of empty counts instead, so the
 * result has one row per requested day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.List;

namespace Yummy.Packing.PunnetIssue;

public class DailyIssueViewModel
{
    public DailyIssueViewModel(DateTime date, PunnetCountViewModel[] issues)
    {
        Date = date;
        Issues = issues;
    }
    public DateTime Date { get; private set; }
    public PunnetCountViewModel[] Issues { get; private set; }

    public static DailyIssueViewModel[] GetDailyIssues(IEnumerable<PackingPunnet> events, DateTime[] daySet, PunnetType[] punnetSet)
    {
        var dayGroups = events
            .GroupBy(env => env.WorkDate)
            .OrderBy(dayGroup => dayGroup.Key)
            .Select(dayGroup => new DailyIssueViewModel(dayGroup.Key, PunnetCountViewModel.GetIssues(dayGroup, punnetSet)));

        // The output follows the order and length of daySet, and events whose work date is not in
        // daySet are dropped. Days match by exact DateTime equality, so the time of day must match
        // too. dayGroups is a deferred query, so it is re-run for each day.
        return daySet.Select(a =>
        {
            var day = dayGroups.FirstOrDefault(b => b.Date == a);

            if(day is null)
            {
                day = new DailyIssueViewModel(a, PunnetCountViewModel.GetEmptyCounts(punnetSet));
            }
            return day;
        }).ToArray();
    }
}
