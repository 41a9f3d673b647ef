/*
 * Builds lists of potential packers in two ways: from a week's packing events plus last week's
 * closings, or from pasted text holding one employee id per line. Both match ids against the
 * supplied employee list, so ids with no matching employee drop out silently. Each result is
 * tagged with a state saying why it was included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Yummy.Employees;
using Yummy.Packing.PunnetIssue;

namespace ZensaRix.Work.PunnetIssue
{
    public static class PissuUITools
    {
        /// <summary>
        /// Finds potential packers, orderes by card number
        /// </summary>
        /// <param name="allEmployees"></param>
        /// <param name="weekEvents"></param>
        /// <returns></returns>
        public static IEnumerable<PotentialPacker> FindPotentialPackers(IEnumerable<Yummy.Employees.EmployeeSummary> allEmployees, IEnumerable<PackingPunnet> weekEvents, IEnumerable<PackingPunnet> lastWeekClosings)
        {
            var o = from a in weekEvents
                    where a.IsOpening()
                    select a;

            var i = from a in weekEvents
                    where a.IsIssue()
                    select a;

            var c = from a in weekEvents
                    where a.IsClosing()
                    select a;

            var lastWeekC = from a in lastWeekClosings
                            where a.IsClosing()
                            select a;

            // Collects employees with an opening, issue or closing event this week, each id once;
            // events of any other kind are ignored.
            var packerIds = o.Select(a => a.EmployeeId).Concat(i.Select(i => i.EmployeeId)).Concat(c.Select(c => c.EmployeeId)).Distinct();
            var packers = from a in allEmployees
                          where packerIds.Contains(a.EmployeeId)
                          select new PotentialPacker(a, PotentialPackerState.Active);


            // Ids that closed last week but have no event this week become HasBalance entries, so
            // no id lands in both the Active and the HasBalance group.
            var lastWeeksPackerIds = (from a in lastWeekC
                                      select a.EmployeeId).Distinct().Where(c => packerIds.Contains(c) == false);

            var lastWeeksPackers = from a in allEmployees
                                   where lastWeeksPackerIds.Contains(a.EmployeeId)
                                   select new PotentialPacker(a, PotentialPackerState.HasBalance);

            // Sorts both groups together by EmployeeId, so ids 12 Active and 7 HasBalance come out
            // 7 then 12. Nothing is evaluated until the caller enumerates the result.
            return packers.Concat(lastWeeksPackers).OrderBy(p => p.Employee.EmployeeId);
        }

        public static IEnumerable<PotentialPacker> ParseEmployeeIdInputText(IEnumerable<EmployeeSummary> allEmployees, string inputText)
        {
            string[] bits;

            //are we a windows inputText?
            if (inputText.Contains("\r\n"))
            {
                bits = inputText.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                bits = inputText.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }

            var ids = new List<int>();
            foreach (var s in bits)
            {
                // Lines that are not whole integers are skipped; surrounding whitespace is
                // allowed, so " 42 " yields 42.
                if (int.TryParse(s, out var id))
                    ids.Add(id);
            }

            // Each employee matches at most once even if its id was typed twice, and the output
            // follows the order of allEmployees, not the input order.
            var record = from a in allEmployees
                         where ids.Contains(a.EmployeeId)
                         select new PotentialPacker(a, PotentialPackerState.New);

            //Put them in the grid
            return record.ToArray();
        }

    }

}
