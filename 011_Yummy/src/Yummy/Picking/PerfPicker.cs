/*
 * Holds one picker's pick events, timesheet rows and per-product work units, and derives
 * quantities, hours, pay comparisons and time-sliced performance from them. Hours come from the
 * timesheet rows, with lunch subtracted. When the timesheet is missing or empty, start, end and
 * lunch times are guessed from event timestamps and a kg-per-hour rate. A session must be set with
 * SetSession before GetPerformanceEventsRaw or GetPerformanceEvents is called. The Apply overloads
 * change state in place as employee and timesheet events arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Yummy.Employees;
using Yummy.Performance;
using Yummy.Work;

namespace Yummy.Picking {
  [ProtoContract]
  public class PerfPicker : IPerfWorker {
    /// <summary>
    /// Not a ProtoMember, so it is not serialized; it stays null until SetSession is called.
    /// </summary>
    ISessionStats session;

    /// <summary>
    /// Parameterless constructor, which protobuf-net can use when it builds an instance; the
    /// collections start empty rather than null.
    /// </summary>
    private PerfPicker() { 
      this.WorkUnits = new PerfWorkerUnit[] { };
      this.Events = new List<PickEventRecord>();
      this.Times = new List<WorkerTime>();
    }

    public PerfPicker(
      int employeeId,
      string employeeName,
      int contractorId,
      int? recruiterId,
      string employerName,

      PerfWorkerUnit[] workUnits, // distinct products worked
      IEnumerable<PickEventRecord> events, //work events
      IEnumerable<WorkerTime> times,

      decimal payRateHourly,
      string employmentBasis,
      decimal? rubbishKgs,
      int numWarnings,
      int? experience,
      bool canPieceWork,
      bool isActive
    ) {
      this.EmployeeId = employeeId;
      this.EmployeeName = employeeName;
      this.ContractorId = contractorId;
      this.RecruiterId = recruiterId;
      this.EmployerName = employerName;
      this.WorkUnits = workUnits;
      // Events are sorted by time here, so SafestKgsPerHour can treat First and Last as the
      // earliest and latest events.
      this.Events = events.OrderBy(a=>a.RecordedAt).ToList();
      // Times is kept as the sequence passed in and is enumerated again on each property read.
      this.Times = times;
      this.PayRateHourly = payRateHourly;
      this.EmploymentBasis = employmentBasis;
      this.RubbishKgs = rubbishKgs;
      this.NumWarnings = numWarnings;
      this.Experience = experience;
      this.CanPieceWork = canPieceWork;
      this.IsActive = isActive;
    }

    [ProtoMember(1)] public int EmployeeId { get; private set; }
    [ProtoMember(2)] public string EmployeeName { get; private set; }
    [ProtoMember(3)] public int ContractorId { get; private set; }
    [ProtoMember(4)] public int? RecruiterId { get; private set; }
    [ProtoMember(5)] public string EmployerName { get; private set; }
    [ProtoMember(6)] public PerfWorkerUnit[] WorkUnits { get; private set; }
    [ProtoMember(7)] public IEnumerable<PickEventRecord> Events { get; private set; }
    [ProtoMember(8)] public IEnumerable<WorkerTime> Times { get; private set; }
    [ProtoMember(9)] public decimal PayRateHourly { get; private set; }
    /// <summary>
    /// Protobuf tags identify fields in stored data, so the tag numbers must not be reordered or
    /// reused, even though this one is out of sequence.
    /// </summary>
    [ProtoMember(15)] public string EmploymentBasis { get; private set; }
    [ProtoMember(10)] public decimal? RubbishKgs { get; private set; }
    [ProtoMember(11)] public int? NumWarnings { get; private set; }
    [ProtoMember(12)] public int? Experience { get; private set; }
    [ProtoMember(13)] public bool CanPieceWork { get; private set; }

    /// <summary>
    /// This is used to filter out based on activated, deactivated events
    /// </summary>
    [ProtoMember(14)] public bool IsActive { get; private set; }

    IPerfWorker ipw { get { return (IPerfWorker)this; } }

    /// <summary>
    /// Null when no kilograms were recorded or RubbishKgs is null; for example, 5 kg of rubbish
    /// against 100 kg picked gives 0.05.
    /// </summary>
    [ProtoIgnore] public decimal? RubbishRatio { get { return this.Kgs == 0 ? null : this.RubbishKgs / this.Kgs; } }
    /// <summary>
    /// Quantity variants: 0 is kilograms, 1 is outers and 2 is inners, the same mapping the PayBy
    /// switch in GetPerformanceEventsRaw uses.
    /// </summary>
    [ProtoIgnore] public decimal Kgs { get { return this.GetQty(0); } }
    [ProtoIgnore] public decimal OuterCount { get { return this.GetQty(1); } }
    [ProtoIgnore] public decimal InnerCount { get { return this.GetQty(2); } }
    /// <summary>
    /// Each per-hour rate is 0 rather than a division by zero when no hours were worked.
    /// </summary>
    [ProtoIgnore] public decimal KgsPerHour { get { return ipw.HoursWorked <= 0 ? 0 : this.Kgs / (decimal)ipw.HoursWorked; } }
    [ProtoIgnore] public decimal OutersPerHour { get { return ipw.HoursWorked <= 0 ? 0 : this.OuterCount / (decimal)ipw.HoursWorked; } }
    [ProtoIgnore] public decimal InnersPerHour { get { return ipw.HoursWorked <= 0 ? 0 : this.InnerCount / (decimal)ipw.HoursWorked; } }

    public decimal PayableQty { get { return this.WorkUnits.Sum(a=>a.PayableQty); } }
    public decimal UnitsPerHour { get { return HoursWorked <= 0 ? 0 : PayableQty / (decimal)HoursWorked;} }
    /// <summary>
    /// Clocked hours minus total lunch, floored at 0; for example, 8.5 hours clocked with 0.5 hours
    /// of lunch gives 8.
    /// </summary>
    public double HoursWorked { get { double hrs = calculateHoursClocked() - (double)LunchTime; return hrs < 0 ? 0 : hrs;} }
    public double HoursClocked { get { return calculateHoursClocked();} }
    public decimal LunchTime { get { return this.Times.Sum(a => a.LunchTime); } }
    /// <summary>
    /// Needs at least one time row and positive hours after lunch.
    /// </summary>
    public bool HasValidTimeRecord { get { return this.Times.Count() > 0 && HoursWorked > 0;} }
    public bool HasAnyTimeRecord { get { return this.Times.Any(); } }
    public bool ClockedOn { get { return this.Times.Any(a => a.ClockedOn); } }
    public bool ClockedOff { get { return this.Times.Any(a => a.ClockedOff); } }
    /// <summary>
    /// True as soon as any single time row is not flagged as piecework.
    /// </summary>
    public bool IsPaidHourly { get { return this.Times.Any(a => !a.IsPiecework); } }

    public decimal PayIfPieceRate { get { return this.WorkUnits.Sum(a=>a.Pay); } }
    public decimal PayIfHourly { get { return (decimal)HoursWorked * PayRateHourly; } }
    public decimal? PieceValuePerHour {
      get {
        return HoursWorked > 0 ? PayIfPieceRate / (decimal)HoursWorked : (decimal?)null;
      }
    }

    /// <summary>
    /// Piece pay divided by hourly pay; for example, 240 of piece pay against 8 hours at 25 (200)
    /// gives 1.2. Null when no units per hour or no hourly pay.
    /// </summary>
    public decimal? ProductivityScore {
      get {
        return  UnitsPerHour > 0 && PayIfHourly > 0 ? PayIfPieceRate / PayIfHourly  : (decimal?)null;
      }
    }

    /// <summary>
    /// When time rows overlap, the whole span from earliest start to latest finish is used, so 7–12
    /// and 11–16 give 9 hours. Otherwise the row durations are summed, so 7–11 and 12–16 give 8
    /// hours. Rows whose finish is not after their start are skipped.
    /// </summary>
    protected double calculateHoursClocked() {
      var times = Times; GetEvents();
      bool hasTimes = times.Any();
      if (!hasTimes) { return 0; }
      bool overlaps = IPerfWorker.hasOverlap(times);
      if (overlaps) { return (times.Max(a=>a.FinishedAt) - times.Min(a=>a.StartedAt)).TotalHours;}
      else { return times.Where(a=>a.StartedAt < a.FinishedAt).Sum(a=>(a.FinishedAt - a.StartedAt).TotalHours);}
    }

    public IEnumerable<IPerfEvent> GetEvents() {
      return this.Events;
    }

    /// <summary>
    /// Adds up, across every work unit, the quantities of the pay variants whose PayById equals
    /// qtyVariant.
    /// </summary>
    public decimal GetQty(int qtyVariant) {
      return  this.WorkUnits.Sum(a => a.PayVariants.Where(pv => pv.PayById == qtyVariant).Sum(v => v.Quantity));
    }

    /// <summary>
    /// Falls back to the span between the guessed start and end when no hours are worked. Lunch is
    /// not subtracted in that fallback, and a negative span gives 0.
    /// </summary>
    public double GetHoursWorkedDesperate() {
      if (HoursWorked  > 0) { return HoursWorked; }
      DateTime? estStart = GuessStartTime();
      DateTime? estEnd = GuessEndTime();
      if (estStart == null || estEnd == null) { return 0;}
      double hours = (estEnd.Value - estStart.Value).TotalHours;
      if (hours <= 0) { return 0; } else { return hours;} 
    }

    /// <summary>
    /// After trimming, the event-based guesses fall back to time rows or the session finish time.
    /// </summary>
    public void TrimEvents() {
      if (this.Events.Count() == 0) { return; }
      this.Events = new List<PickEventRecord>();
    }


    #region Actions
    public ISessionStats GetSession() {
      return this.session;
    }

    public void SetSession(ISessionStats sess) {
      this.session = sess;
    }

    public void SetTimes(IEnumerable<WorkerTime> times) {
      this.Times = times;
    }
    #endregion



    #region Event Actions
    /// <summary>
    /// Only time rows that have a consolidated id listed in the event are changed. The rows are
    /// changed in place through the enumerated objects.
    /// </summary>
    public void Apply(TimesheetPieceworkFlagFlippedEvent e) {
      var times = this.Times.Where(a=>a.TimesheetConsolidatedId != null);
      foreach (var time in times.Where(a=>e.RecordIds.Contains(a.TimesheetConsolidatedId.Value))) {
        time.SetPieceworkFlag(e.IsPiecework);
      } 
    }

    public void Apply(SnappedOnEvent e) {
      var times = this.Times.Where(a=>a.TimesheetConsolidatedId != null);
      foreach (var time in times.Where(a=>e.RecordIds.Contains(a.TimesheetConsolidatedId.Value))) {
        time.SetClockOn(e.StartTime);
      } 
    }

    public void Apply(SnappedOffEvent e) {
      var times = this.Times.Where(a=>a.TimesheetConsolidatedId != null);
      foreach (var time in times.Where(a=>e.RecordIds.Contains(a.TimesheetConsolidatedId.Value))) {
        time.SetClockOff(e.FinishTime);
      } 

    }

    public void Apply(LunchSetEvent e) {
      var times = this.Times.Where(a=>a.TimesheetConsolidatedId != null);
      foreach (var time in times.Where(a=>e.RecordIds.Contains(a.TimesheetConsolidatedId.Value))) {
        time.SetLunch((decimal)e.LunchTime);
      } 
    }
    #endregion

    /// <summary>
    /// These two handlers set the IsActive flag that the XML comment says is used for filtering.
    /// </summary>
    public void Apply(EmployeeActivatedEvent msg) { this.IsActive = true; }
    public void Apply(EmployeeDeactivatedEvent msg) { this.IsActive = false; }

    public override string ToString() {
      return $"{this.EmployeeId} {this.EmployeeName}";
    }

    /// <summary>
    /// Lunch hours are taken out of the chunks, starting at the first chunk recorded after the
    /// guessed lunch start and moving forward. Whatever is left is then taken from earlier chunks,
    /// moving backward. Each SubtractHours call returns the lunch still left to remove.
    /// </summary>
    public IEnumerable<PickEventPerformance> GetPerformanceEvents() {
      List<PickEventPerformance> results = new List<PickEventPerformance>(this.GetPerformanceEventsRaw());

      /// remove lunch time
      DateTime? lunchStart = this.GuessLunchStartTime();

      // there is no record of the actual lunch START time, only the length, so the lunch start time is a guess and could be in the wrong place
      if (lunchStart != null && this.LunchTime > 0 && results.Count > 0) {
        int firstAfterLunchIndex = results.FindIndex(r => r.RecordedAt > lunchStart);
        // When no chunk falls after the guessed lunch start, subtraction begins at the last chunk.
        if (firstAfterLunchIndex < 0) { firstAfterLunchIndex = results.Count - 1; }
        decimal lunchRemaining = this.LunchTime;
        for (int i = firstAfterLunchIndex; i < results.Count && lunchRemaining > 0; i++) {
          lunchRemaining = results[i].SubtractHours(lunchRemaining);
        }
        for (int i = firstAfterLunchIndex - 1; i >= 0 && lunchRemaining > 0; i--) {
          lunchRemaining = results[i].SubtractHours(lunchRemaining);
        }
      }
      return results;
    }

    /// <summary>
    /// Splits the sorted events into chunks, one PickEventPerformance per chunk. Each chunk's hours
    /// run from the previous chunk's last event, or from the guessed start for the first chunk, to
    /// the chunk's own last event. For example, with a start of 7:30 and events at 8:00, 8:03 and
    /// 8:20 in one block, the chunks end at 8:03 (0.55 h) and 8:20 (about 0.28 h).
    /// </summary>
    public IEnumerable<PickEventPerformance> GetPerformanceEventsRaw() {
      if (this.session == null) { throw new Exception("you must set the session before getting performance events"); }

      IEnumerable<PickSessionStatsUnit> sessionunits =
        this.session is WorkSessionVM ? ((WorkSessionVM)this.session).ContractorSessions.Cast<PickSession>().SelectMany(a=>a.UnitStats).ToList() :
        this.session is PickSession ? ((PickSession)this.session).UnitStats.ToList() :
        throw new Exception("unexpected session type");

      List<PickSessionStatsUnit> sessionUnits = sessionunits.ToList();
      // CYA by getting something
      Func<string, string, PickSessionStatsUnit> getUnit = (string unitname, string unitdetail) => { var m = sessionUnits.FirstOrDefault(a=> a.UnitName == unitname && a.UnitDetail == unitdetail); if (m != null) { return m;} return sessionUnits.First(a => a.UnitName == unitname);};
      List<PickEventPerformance> performances = new List<PickEventPerformance>();
      List<PickEventRecord> events = this.Events.OrderBy(a=>a.RecordedAt).ToList();
      var list = new List<PickEventRecord>();

      // Inside the loop this is never null, because GuessStartTime only returns null when there
      // are no events and no session finish time.
      DateTime? curStart = this.GuessStartTime(); // this is really just an estimate of wage start time
      for (int i = 0; i < events.Count; i++) {
          var evnt = events[i];
          list.Add(evnt);

          if (i == 0) { curStart = this.GuessStartTime();}
          // An event joins the next one when the next is within 5 minutes and in the same block,
          // so a chunk closes at a gap or a block change.
          if (i < events.Count - 1) { if (events[i+1].RecordedAt <= evnt.RecordedAt.AddMinutes(5) && events[i+1].BlockId == evnt.BlockId) { continue; }}

          var units = 
            list
            .GroupBy(r=> new {r.UnitName, r.UnitDetail })
            .Select(g=>new {
              g.Key.UnitName, g.Key.UnitDetail, Events = g.ToArray()
            });
          performances.Add(new PickEventPerformance(
                employeeId: this.EmployeeId,
                recordedAt: evnt.RecordedAt,
                blockId: evnt.BlockId,
                stationName: evnt.StationName,
                stationHoursBeforeFinished: (decimal)(evnt.RecordedAt - curStart.Value).TotalHours,
                units: units.Select(a=>new PickUnitCost(
                    a.UnitName,
                    a.UnitDetail,
                    unitDescription: getUnit(a.UnitName, a.UnitDetail).PayableVariantName,
                    unitQty: a.Events.Sum(b=>{ 
                        // The session unit's PayBy decides which count is the payable quantity; an
                        // unknown value falls back to kilograms.
                        switch (getUnit(b.UnitName, b.UnitDetail).PayBy) {
                        case 0: return b.KgsPicked;
                        case 1: return b.OuterCount;
                        case 2: return b.InnerCount;
                        default: return b.KgsPicked;
                        }
                    }),
                    kgs: a.Events.Sum(d=>d.KgsPicked),
                    outers: a.Events.Sum(e=>e.OuterCount),
                    outerContName: getUnit(a.UnitName, a.UnitDetail).OuterContainerName,
                    inners: a.Events.Sum(f=>f.InnerCount),
                    innerContName: getUnit(a.UnitName, a.UnitDetail).InnerContainerName,
                    isRubbish: a.Events.First().IsRubbish,
                    isMaintenance: null
                )).ToArray()));
          // The next chunk is timed from this chunk's last event.
          curStart = evnt.RecordedAt;
          list.Clear();
        }
      
      return performances;
    }

    /// <summary>
    /// Returns null without a time row that has lunch, without a usable kg rate, or without events.
    /// Otherwise it finds the largest gap between consecutive events that end at or after that
    /// row's start; gaps under 0.01 hours count as none. For example, events at 9:00, 10:00, 12:00
    /// and 12:10 give a 2-hour gap and return 10:00. With no gap, the middle event's time is
    /// returned.
    /// </summary>
    public DateTime? GuessLunchStartTime() {
      // if the wage block starts after a monster gap in work, guess the lunch start was at the gap
      WorkerTime lunchWagerow = this.Times.FirstOrDefault(a=>a.LunchTime > 0); if (lunchWagerow == null) { return null;}
      if (SafestKgsPerHour() == null) { return null; }
      DateTime earliest = lunchWagerow.StartedAt;
      List<PickEventRecord> events = this.Events.OrderBy(a=>a.RecordedAt).ToList(); if (events.Count == 0) { return null; }

      decimal largestGap = 0;
      int indexWithLargestGap = -1;
      for (int i = 1; i < events.Count; i++) {
        if (events[i].RecordedAt < earliest) { continue; }
        decimal hoursExtra = (decimal)(events[i].RecordedAt - events[i-1].RecordedAt).TotalHours;
        if (hoursExtra < 0.01m) { hoursExtra = 0; }
        if (hoursExtra > largestGap) { indexWithLargestGap = i; largestGap = hoursExtra;}
      } 

      if (indexWithLargestGap <= 0) { return events[events.Count / 2 ].RecordedAt; }
      return events[indexWithLargestGap-1].RecordedAt;
    }

    /// <summary>
    /// A single clocked-on time row gives its start directly. With no events, the session finish
    /// time is used. A time row starting more than a second before the first event is trusted.
    /// Otherwise the time is estimated back from the first event: 40 kg at 80 kg/h gives 30 minutes
    /// earlier, capped at 1 hour, or 30 minutes when no rate exists.
    /// </summary>
    public DateTime? GuessStartTime() {
      if (this.Times.Count() == 1 && this.Times.First().ClockedOn) { return this.Times.First().StartedAt;}
      var events = this.Events.OrderBy(a=>a.RecordedAt).ToList(); if (events.Count == 0) { return this.session?.FinishTime?.DateTime; }
      var beginningKgs = events[0];
      DateTime finishTime = beginningKgs.RecordedAt;
      if (this.Times.Any()) {
        var earliest = this.Times.Min(a => a.StartedAt);
        if (finishTime > earliest) {
          if ((finishTime - earliest).TotalSeconds >  1) { return earliest;}
        }
      }
      var skph = SafestKgsPerHour();
      if (skph == null) { return beginningKgs.RecordedAt.AddMinutes(-30); }
      decimal hours = beginningKgs.KgsPicked / skph.Value; if (hours > 1) { hours = 1;}
      return beginningKgs.RecordedAt.AddHours(-(double)hours);
    }

    /// <summary>
    /// The first event's kilograms are left out because they were picked before its timestamp. For
    /// example, events at 8:00 (20 kg), 10:00 (100 kg) and 12:30 (140 kg) with 0.5 hours of lunch
    /// give 240 / 4 = 60. Returns null under 1 kg or under 1 hour.
    /// </summary>
    public decimal? SafestKgsPerHour() {
      if (this.Events.Count() <= 1) { return null; }
      var events = this.Events;
      if (events.Count() <= 1) { return null; }
      decimal totalKgs = events.Skip(1).Sum(a => a.KgsPicked);
      decimal allTimeHours = (decimal)(events.Last().RecordedAt - events.First().RecordedAt).TotalHours - this.LunchTime;
      if (totalKgs < 1) { return null; }
      if (allTimeHours < 1) { return null; }
      return totalKgs / allTimeHours;
    }

    /// <summary>
    /// Takes the latest time row finish first, then the last event, then the session finish time.
    /// </summary>
    public DateTime? GuessEndTime() {
      if (this.Times.Any()) {
        return this.Times.Max(a=>a.FinishedAt);
      }
      List<PickEventRecord> events = this.Events.OrderBy(a=>a.RecordedAt).ToList();
      if (events.Any()) { return events.Last().RecordedAt;}
      return this.session?.FinishTime?.DateTime;
    }
  }
}
