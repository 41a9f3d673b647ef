/*
 * A Blazor component that reconciles one employee's pay conditions for a single employer. It scans
 * the Home employee and the linked Host employees, and it turns every transition date that affects
 * the From–To window into an editable card. The user picks target conditions and dates for each
 * card. Those choices are merged back into the Home timeline and sent to the commander, which
 * aligns the Hosts. The control flow runs OnInitializedAsync or the rescan button, then LoadAsync,
 * then an optional preparation and rescan, then Build, then UI edits on the cards, and finally
 * SaveAsync and BuildDesired. The cards, employment, employmentEnd, originalHome, canSave and
 * status fields carry this state between the steps.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using System.Globalization;
namespace NorraRel.Farm.Components.People;
public class HostConditionsReconciliationDetail:ComponentBase
{
    /// <summary>
    /// One card per visible transition date, sorted by date. LoadAsync clears it, Build refills it,
    /// and the edit handlers change the cards in place.
    /// </summary>
    private readonly List<TransitionCard> cards=new();
    /// <summary>
    /// The Home period picked by Build. It stays null until a successful Build, and SaveAsync does
    /// nothing while it is null.
    /// </summary>
    private EmploymentWorkspacePeriod?employment;
    /// <summary>
    /// The termination date, or otherwise the day before the next period starts. Null means the
    /// employment has no end.
    /// </summary>
    private DateTime?employmentEnd;
    /// <summary>
    /// Every Home transition inside the employment, not just those in the window. BuildDesired
    /// starts from this list, so transitions outside the window survive a save.
    /// </summary>
    private IReadOnlyList<EmploymentWorkspacePayTransition>originalHome=Array.Empty<EmploymentWorkspacePayTransition>();
    private string?status;
    /// <summary>
    /// canSave only becomes true at the end of a Build that finds cards and no blocked Hosts.
    /// </summary>
    private bool isLoading,isSaving,canSave;
    [Parameter,EditorRequired] public HostPayDiscrepancyRow Row{get;set;}=null!;
    [Parameter] public DateOnly From{get;set;}
    [Parameter] public DateOnly To{get;set;}
    [Parameter] public EventCallback<HostPayDiscrepancyRow> OnSaveStarted{get;set;}
    [Parameter] public EventCallback<HostPayDiscrepancyRow> OnSaved{get;set;}
    [Parameter] public EventCallback<(HostPayDiscrepancyRow Row,string Reason)>OnSaveFailed{get;set;}
    [Inject] private IEmploymentWorkspaceCommander Commander{get;set;}=null!;
    [Inject] private IEmploymentWorkspaceSource EmploymentSource{get;set;}=null!;
    /// <summary>
    /// Either flag disables every button, input and select while a load or save is running.
    /// </summary>
    private bool isBusy=>isLoading||isSaving;
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0,"section");builder.AddAttribute(1,"class","host-reconcile");builder.AddAttribute(2,"b-fm15gtd4bv");
        builder.OpenElement(3,"header");builder.AddAttribute(4,"class","host-reconcile-heading");builder.AddAttribute(5,"b-fm15gtd4bv");
        builder.OpenElement(6,"div");builder.AddAttribute(7,"b-fm15gtd4bv");
        builder.OpenElement(8,"h3");builder.AddAttribute(9,"b-fm15gtd4bv");builder.AddContent(10,Row.DisplayName);builder.CloseElement();
        builder.AddMarkupContent(11,"<p b-fm15gtd4bv>Build one authoritative Home conditions timeline, then align every linked Host.</p>");
        builder.CloseElement();
        builder.AddMarkupContent(12," ");
        builder.OpenElement(13,"button");builder.AddAttribute(14,"type","button");
        builder.AddAttribute(15,"onclick",EventCallback.Factory.Create<MouseEventArgs>(this,LoadAsync));
        builder.AddAttribute(16,"disabled",isBusy);builder.AddAttribute(17,"b-fm15gtd4bv");
        builder.AddContent(18,isLoading?"Scanning...":"Check again");builder.CloseElement();
        builder.CloseElement();
        if(!string.IsNullOrWhiteSpace(status))
        {
            // When saving is not allowed, the status is shown as a warning.
            builder.OpenElement(19,"div");builder.AddAttribute(20,"class","host-reconcile-status "+(canSave?null:"has-warning"));builder.AddAttribute(21,"b-fm15gtd4bv");
            builder.AddContent(22,status);builder.CloseElement();
        }
        if(isLoading)builder.AddMarkupContent(23,"<p b-fm15gtd4bv>Loading Home and linked Host conditions...</p>");
        else if(cards.Count>0)
        {
            builder.AddMarkupContent(24,"<div class=\"host-reconcile-legend\" b-fm15gtd4bv><span b-fm15gtd4bv>Home</span><span b-fm15gtd4bv>Hosts</span><span b-fm15gtd4bv>Target</span></div> ");
            builder.OpenElement(25,"div");builder.AddAttribute(26,"class","host-reconcile-timeline");builder.AddAttribute(27,"b-fm15gtd4bv");
            foreach(var card in cards)
            {
                // Excluded cards and cards whose Hosts disagree with Home get marker classes for
                // styling.
                builder.OpenElement(28,"article");builder.AddAttribute(29,"class","host-reconcile-transition "+(!card.Included?"is-excluded":null)+" "+(card.HasDifference?"has-difference":null));builder.AddAttribute(30,"b-fm15gtd4bv");
                builder.OpenElement(31,"header");builder.AddAttribute(32,"b-fm15gtd4bv");
                builder.OpenElement(33,"div");builder.AddAttribute(34,"b-fm15gtd4bv");
                builder.OpenElement(35,"strong");builder.AddAttribute(36,"b-fm15gtd4bv");builder.AddContent(37,TransitionTitle(card));builder.CloseElement();
                builder.AddMarkupContent(38," ");
                builder.OpenElement(39,"span");builder.AddAttribute(40,"b-fm15gtd4bv");builder.AddContent(41,TransitionSource(card));builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(42," ");
                builder.OpenElement(43,"label");builder.AddAttribute(44,"b-fm15gtd4bv");builder.AddMarkupContent(45,"<span b-fm15gtd4bv>Effective</span>");
                builder.OpenElement(46,"input");builder.AddAttribute(47,"type","date");builder.AddAttribute(48,"value",Iso(card.TargetDate));
                builder.AddAttribute(49,"onchange",EventCallback.Factory.Create<ChangeEventArgs>(this,e=>ChangeDate(card,e)));
                // The anchor date is fixed because BuildDesired needs a transition on the
                // employment start. Dates on excluded cards are also locked until the card is
                // included.
                builder.AddAttribute(50,"disabled",!card.Included||card.IsAnchor||isBusy);builder.AddAttribute(51,"b-fm15gtd4bv");builder.CloseElement();
                builder.CloseElement();
                // The anchor card has no Remove button, so the UI cannot exclude it.
                if(card.IsAnchor)builder.AddMarkupContent(52,"<span class=\"host-reconcile-anchor\" b-fm15gtd4bv>Employment anchor</span>");
                else
                {
                    builder.OpenElement(53,"button");builder.AddAttribute(54,"type","button");builder.AddAttribute(55,"class","host-reconcile-transition-action");
                    builder.AddAttribute(56,"onclick",EventCallback.Factory.Create<MouseEventArgs>(this,()=>ToggleTransition(card)));
                    builder.AddAttribute(57,"disabled",isBusy);builder.AddAttribute(58,"b-fm15gtd4bv");
                    builder.AddContent(59,card.Included?"Remove":"Include");builder.CloseElement();
                }
                builder.CloseElement();
                // Each row shows the Home value, the Host values grouped by value, and a select
                // bound to the card's Target.
                AddConditionRow(builder,60,card,ConditionKind.Basis,"Basis",card.Home.Basis,card.Target.Basis,value=>SetText(card,ConditionKind.Basis,value),Options(card,ConditionKind.Basis).Select(value=>(value,value)));
                AddConditionRow(builder,61,card,ConditionKind.Classification,"Classification",card.Home.Classification,card.Target.Classification,value=>SetText(card,ConditionKind.Classification,value),Options(card,ConditionKind.Classification).Select(value=>(value,value)));
                AddConditionRow(builder,62,card,ConditionKind.TaxType,"Tax type",card.Home.TaxType,card.Target.TaxType,value=>SetText(card,ConditionKind.TaxType,value),Options(card,ConditionKind.TaxType).Select(value=>(value,value)));
                // The rate select uses RateKey as its value so that it matches the option values.
                // Home is shown with Rate. For example, 25.5 is shown as "25.50" with the key
                // "25.5", and null is shown as "Configured" with the key "".
                AddConditionRow(builder,63,card,ConditionKind.CustomRate,"Custom rate",Rate(card.Home.CustomRate),RateKey(card.Target.CustomRate),value=>SetRate(card,value),RateOptions(card));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(64," ");
            builder.OpenElement(65,"footer");builder.AddAttribute(66,"class","host-reconcile-save");builder.AddAttribute(67,"b-fm15gtd4bv");
            builder.AddMarkupContent(68,"<span b-fm15gtd4bv>Only conditions are changed. Employment must already be repairable and consistent.</span> ");
            builder.OpenElement(69,"button");builder.AddAttribute(70,"type","button");
            builder.AddAttribute(71,"onclick",EventCallback.Factory.Create<MouseEventArgs>(this,SaveAsync));
            builder.AddAttribute(72,"disabled",!canSave||isBusy);builder.AddAttribute(73,"b-fm15gtd4bv");
            builder.AddContent(74,isSaving?"Saving...":"Save Home & align Hosts");builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
    /// <summary>
    /// Renders one condition row inside its own region, so the four calls per card can reuse the
    /// same inner sequence numbers.
    /// </summary>
    private void AddConditionRow(RenderTreeBuilder builder,int sequence,TransitionCard card,ConditionKind kind,string label,string?home,string?value,Action<string?>change,IEnumerable<(string Value,string Label)>options)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0," ");
        builder.OpenElement(1,"div");builder.AddAttribute(2,"class","host-reconcile-condition-row "+DifferenceClass(card,kind));builder.AddAttribute(3,"b-fm15gtd4bv");
        builder.OpenElement(4,"strong");builder.AddAttribute(5,"b-fm15gtd4bv");builder.AddContent(6,label);builder.CloseElement();
        builder.OpenElement(7,"span");builder.AddAttribute(8,"b-fm15gtd4bv");builder.AddContent(9,home);builder.CloseElement();
        builder.OpenElement(10,"span");builder.AddAttribute(11,"b-fm15gtd4bv");builder.AddContent(12,HostGroups(card,kind));builder.CloseElement();
        builder.AddMarkupContent(13," ");
        builder.OpenElement(14,"select");builder.AddAttribute(15,"value",value);
        // The select's string value goes to the caller's setter, which is either SetText or
        // SetRate.
        builder.AddAttribute(16,"onchange",EventCallback.Factory.Create<ChangeEventArgs>(this,e=>change(e.Value?.ToString())));
        builder.AddAttribute(17,"disabled",!card.Included||isBusy);builder.AddAttribute(18,"b-fm15gtd4bv");
        foreach(var option in options)
        {
            builder.OpenElement(19,"option");builder.AddAttribute(20,"value",option.Value);builder.AddAttribute(21,"b-fm15gtd4bv");builder.AddContent(22,option.Label);builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
    protected override Task OnInitializedAsync()=>LoadAsync();
    /// <summary>
    /// Rebuilds all state from a fresh scan. It runs on first render and again from the "Check
    /// again" button.
    /// </summary>
    private async Task LoadAsync()
    {
        // State is reset before the first await, so the next render shows the loading text instead
        // of stale cards, and saving stays off until Build succeeds.
        cards.Clear();canSave=false;status=null;employment=null;isLoading=true;
        try
        {
            // The early returns still run the finally block, so isLoading is always cleared.
            if(!Row.HomeEmployeeId.HasValue){status="The Home employee could not be resolved.";return;}
            var scan=await EmploymentSource.DeepScanEmployeeAsync(Row.HomeEmployeeId.Value);
            // The scan counts as failed only when it has a message and no local employee was
            // resolved.
            if(!string.IsNullOrWhiteSpace(scan.StatusMessage)&&scan.Local.Employee.EmployeeId==0){status=scan.StatusMessage;return;}
            // Preparation is only tried when the commander can submit. The employee is scanned
            // again afterwards so that Build sees the prepared data rather than the old scan.
            if(Commander.CanSubmit&&NeedsSafePreparation(scan))
            {
                var prepared=await Commander.PrepareConditionsComparisonAsync(Row.HomeEmployeeId.Value,Row.EmployerId);
                if(!prepared.Success){status=prepared.Message;return;}
                scan=await EmploymentSource.DeepScanEmployeeAsync(Row.HomeEmployeeId.Value);
            }
            Build(scan);
        }
        finally{isLoading=false;}
    }
    /// <summary>
    /// Preparation is needed if Home, or any linked Host of this employer, fails the per-detail
    /// check below.
    /// </summary>
    private bool NeedsSafePreparation(EmployeeEmploymentDeepScanPayload scan)
    {
        if(NeedsSafePreparation(scan.Local,Row.EmployerId)) return true;
        return scan.Hosts.Any(host=>host.EmployerId==Row.EmployerId&&host.HostEmployeeId.HasValue&&NeedsSafePreparation(host.Detail,Row.EmployerId));
    }
    private static bool NeedsSafePreparation(EmploymentWorkspaceDetailPayload detail,int employerId)
    {
        // With no periods, preparation only applies to a legacy fallback for this employer whose
        // repair proposal is to create a first period with an anchor.
        if(detail.Periods.Count==0)
        {
            var proposal=detail.RepairProposal;
            return detail.Employee.UsesLegacyFallback
                &&detail.Employee.FallbackEmployerId==employerId
                &&proposal?.Kind==Talredex.Workplace.Employment.EmploymentTimelineRepairKind.CreateFirstPeriodWithAnchor;
        }
        // With periods, preparation is needed when any period of this employer has no pay
        // transition on its start date.
        return detail.Periods.Any(period=>period.EmployerId==employerId
            &&!detail.PayTransitions.Any(transition=>transition.EffectiveDate.Date==period.StartDate.Date));
    }
    /// <summary>
    /// Picks the Home employment and its end, then checks that it has an anchor and no blocking
    /// findings. It filters Hosts into sources or blocked, and builds one card per visible date.
    /// </summary>
    private void Build(EmployeeEmploymentDeepScanPayload scan)
    {
        // Both window bounds are midnight, so the comparisons below are effectively by date.
        var windowStart=From.ToDateTime(TimeOnly.MinValue);var windowEnd=To.ToDateTime(TimeOnly.MinValue);
        var homePeriods=scan.Local.Periods.Where(period=>period.EmployerId==Row.EmployerId).OrderBy(period=>period.StartDate).ToArray();
        // The period containing the row's work date wins, with the latest start if several match.
        // Otherwise the latest period overlapping the window is used.
        employment=homePeriods.Where(period=>Contains(period,Row.WorkDate.Date)).OrderByDescending(period=>period.StartDate).FirstOrDefault()
            ??homePeriods.OrderByDescending(period=>period.StartDate).FirstOrDefault(period=>period.StartDate<=windowEnd&&(!period.TerminationDate.HasValue||period.TerminationDate.Value>=windowStart));
        if(employment==null){status="Employment needs attention before conditions can be reconciled. Use Check & repair first.";return;}
        // The next period is searched across all local periods, not only this employer's, to end
        // an open employment.
        var next=scan.Local.Periods.Where(period=>period.StartDate>employment.StartDate).OrderBy(period=>period.StartDate).FirstOrDefault();
        // For example, with no termination date and a next period starting 1 Mar, the end is the
        // last day of February.
        employmentEnd=employment.TerminationDate??(next==null?null:next.StartDate.AddDays(-1));
        originalHome=InEmployment(scan.Local.PayTransitions,employment.StartDate,employmentEnd).ToArray();
        // The Home timeline must have a transition exactly on the employment start date.
        if(!originalHome.Any(item=>item.EffectiveDate.Date==employment.StartDate.Date))
        {
            status="Employment needs attention: its Home conditions are not anchored to the employment start. Use Check & repair first.";return;
        }
        if(HasBlockingEmploymentFinding(scan.Local.Findings,employment.StartDate,employmentEnd))
        {
            status="Employment needs attention on Home before conditions can be reconciled. Use Check & repair first.";return;
        }
        var sources=new List<HostSource>();
        var blocked=new List<string>();
        // Host periods are chosen by window overlap only, not by the work date.
        foreach(var host in scan.Hosts.Where(host=>host.EmployerId==Row.EmployerId&&host.HostEmployeeId.HasValue))
        {
            var hostPeriod=host.Detail.Periods.Where(period=>period.EmployerId==Row.EmployerId).Where(period=>period.StartDate<=windowEnd&&(!period.TerminationDate.HasValue||period.TerminationDate.Value>=windowStart)).OrderByDescending(period=>period.StartDate).FirstOrDefault();
            // A Host is blocked when it has no overlapping period or no transition on that
            // period's start date. It is listed in the status, and saving is disabled.
            if(hostPeriod==null||!host.Detail.PayTransitions.Any(item=>item.EffectiveDate.Date==hostPeriod.StartDate.Date))
            {blocked.Add(host.DisplayName);continue;}
            var hostNext=host.Detail.Periods.OrderBy(period=>period.StartDate).FirstOrDefault(period=>period.StartDate>hostPeriod.StartDate);
            var end=hostPeriod.TerminationDate??(hostNext==null?null:hostNext.StartDate.AddDays(-1));
            if(HasBlockingEmploymentFinding(host.Detail.Findings,hostPeriod.StartDate,end)){blocked.Add(host.DisplayName);continue;}
            sources.Add(new(host.DisplayName,hostPeriod,end,InEmployment(host.Detail.PayTransitions,hostPeriod.StartDate,end).ToArray()));
        }
        var dates=new HashSet<DateTime>();
        // For each timeline this adds the transition in force at the window start, plus every
        // transition after the start and up to the end.
        AddVisibleDates(dates,originalHome,windowStart,windowEnd);
        foreach(var source in sources) AddVisibleDates(dates,source.Transitions,windowStart,windowEnd);
        foreach(var date in dates.OrderBy(value=>value))
        {
            // Dates before the first Home transition have no Home setup, so they produce no card.
            var homeTransition=Resolve(originalHome,date);if(homeTransition==null)continue;
            // Only Hosts whose period covers the date are included. Each Host contributes the
            // transition in force on that date.
            var setups=sources.Where(host=>host.Period.StartDate.Date<=date&&(!host.End.HasValue||host.End.Value.Date>=date))
                .Select(host=>(host.Name,Item:Resolve(host.Transitions,date)))
                .Where(value=>value.Item!=null)
                .Select(value=>new HostSetup(value.Name,ToSetup(value.Item!))).ToArray();
            var source=originalHome.FirstOrDefault(item=>item.EffectiveDate.Date==date);
            // A card starts with its target date equal to its source date and its Target equal to
            // Home's in-force setup. Home transitions start included, and Host-only dates start
            // excluded.
            cards.Add(new(date,date,source!=null,date==employment.StartDate.Date,source!=null,
                ToSetup(homeTransition),ToSetup(homeTransition),setups,
                sources.Where(host=>host.Transitions.Any(item=>item.EffectiveDate.Date==date)).Select(host=>host.Name).ToArray()));
        }
        // Any blocked Host, an empty card list or a commander that cannot submit disables saving.
        canSave=Commander.CanSubmit&&cards.Count>0&&blocked.Count==0;
        status=blocked.Count>0
            ?"Employment needs attention on "+string.Join(", ",blocked)+". Use Check & repair before reconciling conditions."
            :$"Showing the conditions affecting {From:d MMM yyyy}–{To:d MMM yyyy}. Home is the default target; Host-only transitions must be deliberately included.";
    }
    private async Task SaveAsync()
    {
        // Validation happens before isSaving and OnSaveStarted, so an invalid plan only changes
        // the status.
        if(!canSave||employment==null||!Row.HomeEmployeeId.HasValue)return;
        var desired=BuildDesired(out var error);if(error!=null){status=error;return;}
        // Listeners are told before the command runs.
        isSaving=true;await OnSaveStarted.InvokeAsync(Row);
        try
        {
            var result=await Commander.ReconcilePayTimelineAsync(new EmploymentPayTimelineReconciliationRequest(Row.HomeEmployeeId.Value,Row.EmployerId,employment.StartDate,desired));
            status=result.Message;
            // A failed result without a message still gives OnSaveFailed a non-empty reason.
            if(result.Success)await OnSaved.InvokeAsync(Row);else await OnSaveFailed.InvokeAsync((Row,result.Message??"The reconciliation command failed."));
        }
        catch(Exception exc){status=exc.Message;await OnSaveFailed.InvokeAsync((Row,exc.Message));}
        finally{isSaving=false;}
    }
    /// <summary>
    /// Starts with all Home transitions in the employment, keyed by date. It removes each date that
    /// a Home card came from, then writes each included card's target at its target date. After
    /// that it drops any transition that repeats the previous setup.
    /// </summary>
    private IReadOnlyList<EmploymentWorkspacePayTransition> BuildDesired(out string?error)
    {
        error=null;var map=originalHome.ToDictionary(item=>item.EffectiveDate.Date,item=>item);
        // Removing the source dates lets an excluded Home card delete its transition, and lets a
        // moved card leave its old date. Transitions outside the window are untouched.
        foreach(var card in cards.Where(card=>card.WasHomeTransition))map.Remove(card.SourceDate);
        var included=cards.Where(card=>card.Included).ToArray();
        // Two included cards moved onto the same date would overwrite each other in the map.
        if(included.GroupBy(card=>card.TargetDate.Date).Any(group=>group.Count()>1))
        {error="Two target transitions have the same effective date. Adjust or remove one before saving.";return Array.Empty<EmploymentWorkspacePayTransition>();}
        foreach(var card in included)
        {
            var date=card.TargetDate.Date;
            // For example, with an employment from 1 Jan to 31 Mar, a target of 2 Apr is rejected.
            if(date<employment!.StartDate.Date||(employmentEnd.HasValue&&date>employmentEnd.Value.Date)){error="A target transition falls outside this employment. Adjust its date before saving.";return Array.Empty<EmploymentWorkspacePayTransition>();}
            map[date]=new(date,card.Target.TaxType,card.Target.Basis,card.Target.Classification,card.Target.CustomRate);
        }
        // A final guard that the timeline still has a transition on the employment start.
        if(!map.ContainsKey(employment!.StartDate.Date)){error="The employment anchor cannot be removed.";return Array.Empty<EmploymentWorkspacePayTransition>();}
        var desired=new List<EmploymentWorkspacePayTransition>();
        // Consecutive identical setups collapse into the earliest one. For example, 1 Jan A, 1 Mar
        // A and 1 Jun B become 1 Jan A and 1 Jun B.
        foreach(var item in map.Values.OrderBy(item=>item.EffectiveDate))
            if(desired.Count==0||!Same(ToSetup(desired[^1]),ToSetup(item)))desired.Add(item);
        return desired;
    }
    /// <summary>
    /// Excluding a card resets its target setup and date to the Home values, so including it again
    /// starts from Home.
    /// </summary>
    private void ToggleTransition(TransitionCard card){card.Included=!card.Included;if(!card.Included){card.Target=card.Home;card.TargetDate=card.SourceDate;}}
    /// <summary>
    /// Input that cannot be parsed is ignored, and the time part is removed.
    /// </summary>
    private void ChangeDate(TransitionCard card,ChangeEventArgs e){if(DateTime.TryParse(e.Value?.ToString(),out var value))card.TargetDate=value.Date;}
    /// <summary>
    /// Blank values are ignored. Any real choice includes the card, which is how a Host-only card
    /// gets included. Any kind other than Basis or Classification writes TaxType.
    /// </summary>
    private void SetText(TransitionCard card,ConditionKind kind,string?value){if(string.IsNullOrWhiteSpace(value))return;card.Included=true;card.Target=kind switch{
        ConditionKind.Basis=>card.Target with{Basis=value},ConditionKind.Classification=>card.Target with{Classification=value},_=>card.Target with{TaxType=value}};}
    /// <summary>
    /// The empty key of the "Configured" option fails to parse and sets the rate to null. Any rate
    /// choice includes the card.
    /// </summary>
    private void SetRate(TransitionCard card,string?value){card.Included=true;card.Target=card.Target with{CustomRate=decimal.TryParse(value,NumberStyles.Number,CultureInfo.InvariantCulture,out var d)?d:null};}
    /// <summary>
    /// The options are the Home value first, then the Host values. Blanks are dropped, and
    /// duplicates are removed ignoring case.
    /// </summary>
    private IEnumerable<string>Options(TransitionCard card,ConditionKind kind)=>new[]{Text(card.Home,kind)}.Concat(card.Hosts.Select(host=>Text(host.Setup,kind))).Where(value=>!string.IsNullOrWhiteSpace(value)).Distinct(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Distinct rates from Home and the Hosts, with null included, as key and label pairs.
    /// </summary>
    private IEnumerable<(string Value,string Label)>RateOptions(TransitionCard card)=>new[]{card.Home.CustomRate}.Concat(card.Hosts.Select(host=>host.Setup.CustomRate)).Distinct().Select(value=>(RateKey(value),Rate(value)));
    /// <summary>
    /// One line per distinct value, listing the Hosts that have it, such as "Casual (A, B)".
    /// </summary>
    private static string HostGroups(TransitionCard card,ConditionKind kind)=>string.Join("\n",card.Hosts.GroupBy(host=>Text(host.Setup,kind),StringComparer.OrdinalIgnoreCase).Select(group=>group.Key+" ("+string.Join(", ",group.Select(host=>host.Name))+")"));
    /// <summary>
    /// Flags the row when any Host's value differs from Home's, ignoring case.
    /// </summary>
    private static string DifferenceClass(TransitionCard card,ConditionKind kind)=>card.Hosts.Any(host=>!string.Equals(Text(host.Setup,kind),Text(card.Home,kind),StringComparison.OrdinalIgnoreCase))?"has-difference":string.Empty;
    /// <summary>
    /// Any kind not listed, in practice CustomRate, is compared as its formatted rate text.
    /// </summary>
    private static string Text(Setup setup,ConditionKind kind)=>kind switch{ConditionKind.Basis=>setup.Basis,ConditionKind.Classification=>setup.Classification,ConditionKind.TaxType=>setup.TaxType,_=>Rate(setup.CustomRate)};
    private static string Rate(decimal?value)=>value.HasValue ? value.Value.ToString("0.00",CultureInfo.InvariantCulture) : "Configured";
    private static string RateKey(decimal?value)=>value?.ToString(CultureInfo.InvariantCulture)??string.Empty;
    /// <summary>
    /// A card dated before the window is the transition already in force at its start.
    /// </summary>
    private string TransitionTitle(TransitionCard card)=>card.SourceDate.Date<From.ToDateTime(TimeOnly.MinValue).Date ? $"In effect from {card.SourceDate:d MMM yyyy}" : $"Effective {card.SourceDate:d MMM yyyy}";
    /// <summary>
    /// Home cards name any Hosts that also have a transition on that date. Host-only cards name the
    /// Hosts that produced them.
    /// </summary>
    private static string TransitionSource(TransitionCard card)=>card.WasHomeTransition ? "Home transition"+(card.SourceHosts.Count>0 ?" · also "+string.Join(", ",card.SourceHosts) : string.Empty) : "Host-only transition · "+string.Join(", ",card.SourceHosts);
    /// <summary>
    /// The format a date input expects.
    /// </summary>
    private static string Iso(DateTime value)=>value.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture);
    /// <summary>
    /// Both ends are inclusive, and no termination means the period is open.
    /// </summary>
    private static bool Contains(EmploymentWorkspacePeriod period,DateTime date)=>period.StartDate.Date<=date.Date&&(!period.TerminationDate.HasValue||period.TerminationDate.Value.Date>=date.Date);
    /// <summary>
    /// A listed finding code blocks when it is undated or dated inside the employment, ends
    /// included. Codes are compared ignoring case.
    /// </summary>
    private static bool HasBlockingEmploymentFinding(IReadOnlyList<EmploymentWorkspaceFinding> findings,DateTime start,DateTime?end)
    {
        var codes=new HashSet<string>(StringComparer.OrdinalIgnoreCase){
            "InvalidEmploymentDates","EmploymentNotFound","EmploymentAmbiguous","EmploymentOverlap",
            "MissingPayAnchor","PayTransitionOutsideEmployment","PayTransitionCollision",
        };
        return findings.Any(finding=>codes.Contains(finding.Code)&&(!finding.Date.HasValue||(finding.Date.Value.Date>=start.Date&&(!end.HasValue||finding.Date.Value.Date<=end.Value.Date))));
    }
    /// <summary>
    /// Transitions dated inside the inclusive employment range, sorted ascending.
    /// </summary>
    private static IEnumerable<EmploymentWorkspacePayTransition>InEmployment(IEnumerable<EmploymentWorkspacePayTransition>source,DateTime start,DateTime?end)=>source.Where(item=>item.EffectiveDate.Date>=start.Date&&(!end.HasValue||item.EffectiveDate.Date<=end.Value.Date)).OrderBy(item=>item.EffectiveDate);
    /// <summary>
    /// The latest transition on or before the date, or null if they are all later.
    /// </summary>
    private static EmploymentWorkspacePayTransition?Resolve(IEnumerable<EmploymentWorkspacePayTransition>source,DateTime date)=>source.Where(item=>item.EffectiveDate.Date<=date.Date).OrderByDescending(item=>item.EffectiveDate).FirstOrDefault();
    /// <summary>
    /// For example, with transitions on 1 Jan, 10 Feb and 1 Apr and a window from 1 Feb to 28 Feb,
    /// this adds 1 Jan and 10 Feb.
    /// </summary>
    private static void AddVisibleDates(HashSet<DateTime>dates,IReadOnlyList<EmploymentWorkspacePayTransition>transitions,DateTime start,DateTime end)
    {
        var active=transitions.Where(item=>item.EffectiveDate.Date<=start.Date).OrderByDescending(item=>item.EffectiveDate).FirstOrDefault();
        if(active!=null)dates.Add(active.EffectiveDate.Date);
        foreach(var item in transitions.Where(item=>item.EffectiveDate.Date>start.Date&&item.EffectiveDate.Date<=end.Date)) dates.Add(item.EffectiveDate.Date);
    }
    /// <summary>
    /// The constructor order is tax type, basis, classification, rate.
    /// </summary>
    private static Setup ToSetup(EmploymentWorkspacePayTransition value)=>new(value.TaxType,value.EmploymentBasis,value.ClassificationLevel,value.HourlyRateBase);
    /// <summary>
    /// The texts are compared ignoring case, and the rates by exact value, where null only equals
    /// null.
    /// </summary>
    private static bool Same(Setup left,Setup right)=>string.Equals(left.TaxType,right.TaxType,StringComparison.OrdinalIgnoreCase)&&string.Equals(left.Basis,right.Basis,StringComparison.OrdinalIgnoreCase)&&string.Equals(left.Classification,right.Classification,StringComparison.OrdinalIgnoreCase)&&left.CustomRate==right.CustomRate;
    private sealed record Setup(string TaxType,string Basis,string Classification,decimal?CustomRate);
    private sealed record HostSetup(string Name,Setup Setup);
    /// <summary>
    /// A usable Host, with its chosen period, derived end and in-employment transitions.
    /// </summary>
    private sealed record HostSource(string Name,EmploymentWorkspacePeriod Period,DateTime?End,IReadOnlyList<EmploymentWorkspacePayTransition>Transitions);
    /// <summary>
    /// One editable timeline entry. SourceDate and Home are fixed by Build, while TargetDate,
    /// Target and Included change through the UI.
    /// </summary>
    private sealed class TransitionCard
    {
        public TransitionCard(DateTime source,DateTime target,bool home,bool anchor,bool included,Setup home_setup,Setup target_setup,IReadOnlyList<HostSetup>hosts,IReadOnlyList<string>sources){SourceDate=source;TargetDate=target;WasHomeTransition=home;IsAnchor=anchor;Included=included;Home=home_setup;Target=target_setup;Hosts=hosts;SourceHosts=sources;}
        /// <summary>
        /// HasDifference compares Hosts with the Home setup, not with the edited Target.
        /// </summary>
        public DateTime SourceDate{get;}public DateTime TargetDate{get;set;}public bool WasHomeTransition{get;}public bool IsAnchor{get;}public bool Included{get;set;}public Setup Home{get;}public Setup Target{get;set;}public IReadOnlyList<HostSetup>Hosts{get;}public IReadOnlyList<string>SourceHosts{get;}public bool HasDifference=>Hosts.Any(host=>!Same(Home,host.Setup));
    }
    /// <summary>
    /// Selects which of the four conditions a row or helper works on.
    /// </summary>
    private enum ConditionKind{Basis,Classification,TaxType,CustomRate}
}
