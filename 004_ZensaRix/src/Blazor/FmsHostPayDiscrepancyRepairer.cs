/*
 * Queues server-side commands that copy Home pay setup onto hosted employees, then reports their
 * progress and finds ones still running. RepairAsync needs a loaded commander and current
 * organisation, batches the selected rows into commands and returns their handles.
 * GetProgressAsync is polled with each handle and the last log id it returned, so each call
 * fetches only newer log entries. FindActiveRepairsAsync rebuilds handles for commands already
 * processing for the organisation, so polling can resume.
 */
using Talredex;using Talredex.Client;using Talredex.Work;using NorraRel.Farm.Contracts;using Yummy.Employees.Groups;
namespace ZensaRix.Blazor {
public sealed class FmsHostPayDiscrepancyRepairer(FmsBlazorHostState hostState,Yummy.Logging.ILoggerFacade logger):IHostPayDiscrepancyRepairer {
 public bool CanRepair=>hostState.Runtime.Commander is not null&&hostState.CurrentOrganisation is not null;
 public async Task<HostPayRepairResult> RepairAsync(IReadOnlyCollection<HostPayDiscrepancyRow> rows,CancellationToken cancellationToken=default){
  var commander=hostState.Runtime.Commander;var homeOrgCode=hostState.CurrentOrganisation?.Code;
  if(commander is null||string.IsNullOrWhiteSpace(homeOrgCode))return new(false,0,0,"No Home farm is loaded.", null);
  // Only rows flagged as copyable with a known worker id are sent; the rest are dropped without a
  // message.
  var repairable=rows.Where(a=>a.CanCopyHomePaySetup&&a.WorkerId.HasValue).ToArray();
  if(repairable.Length==0)return new(false,0,0,"No repairable pay discrepancies were selected.", null);
  // One command per Host, employer and calendar day of the work date. For example, rows for
  // workers 5, 5 and 7 at the same Host, employer and day become one command with two distinct
  // workers, so queued rises by 1 and employees by 2.
  int queued=0;int employees=0;var failures=new List<string>();var commands=new List<HostPayRepairCommand>();foreach(var group in repairable.GroupBy(a=>new{Host=a.OrganisationCode,a.EmployerId,EmploymentAnchorDate=a.WorkDate.Date})){
   // Checked outside the try, so a cancellation ends the whole loop instead of being recorded as
   // one Host's failure.
   cancellationToken.ThrowIfCancellationRequested();
   try{var workerIds=group.Select(a=>a.WorkerId!.Value).Distinct().ToArray();
    var command=new RepairHostedEmployeeEmploymentAndPayCommand(Guid.NewGuid(),homeOrgCode,group.Key.Host,group.Key.EmployerId,group.Key.EmploymentAnchorDate,workerIds);
    var queue=await commander.Queue(command);
    if(queue.Success){queued++;employees+=workerIds.Length;commands.Add(new(command.MessageGuid,group.Key.Host,group.Key.EmployerId,workerIds.Length));}
    else failures.Add($"{group.Key.Host}: {queue.Message}");
   }catch(Exception error){logger.Error(error);failures.Add($"{group.Key.Host}: the repair command could not be queued.");}
  }
  var ok=failures.Count==0;
  var message=ok?$"Queued {employees} employee repair(s) in {queued} command(s). Monitoring progress...":$"Queued {employees} employee repair(s); {failures.Count} command(s) failed. {string.Join(" ",failures)}";
  return new(ok,queued,employees,message,commands);
 }
 public async Task<HostPayRepairCommandProgress> GetProgressAsync(HostPayRepairCommand command,long? afterLogId=null,CancellationToken cancellationToken=default){
  // With no commander the command is reported as stopped and failed.
  var commander=hostState.Runtime.Commander;if(commander is null)return new(command.CommandGuid,false,true,"No farm is loaded.",afterLogId, System.Array.Empty<string>());
  // Status and the log after afterLogId are fetched together; log entries are ordered by id so the
  // last one gives the next cursor.
  try{var query=new QueuedCommandWebQuery(commander.ApiClient);var statusTask=query.GetStatusAsync(command.CommandGuid);var logTask=query.GetLogAsync(command.CommandGuid,afterLogId,200);await Task.WhenAll(statusTask,logTask);var statusResult=statusTask.Result;var logResult=logTask.Result;var events=logResult.SuccessWithValue?logResult.Value.OrderBy(entry=>entry.Id).ToArray():System.Array.Empty<CommandQueueLogEntry>();
   // Entries with the CommandProcessor event code are left out, and an entry without text falls
   // back to its event code.
   var messages=events.Where(entry=>!string.Equals(entry.EventCode,"CommandProcessor",StringComparison.Ordinal)).Select(entry=>string.IsNullOrWhiteSpace(entry.Message)?entry.EventCode:entry.Message).Where(message=>!string.IsNullOrWhiteSpace(message)).Select(message=>message!).ToList();
   var lastLogId=events.Length==0?afterLogId:events[^1].Id;
   // A failed status read is reported as still running and not failed, so the caller keeps polling
   // with the advanced cursor.
   if(!statusResult.SuccessWithValue)return new(command.CommandGuid,true,false,statusResult.Message,lastLogId,messages);
   var status=statusResult.Value;
   // Once the command has finished, per-employee outcomes from its result payload are appended as
   // name-and-message lines.
   if(!status.IsRunning){var payload=await query.GetPayloadAsync<Yummy.Work.Reporting.HostedWorkPayProfileSyncResult>(command.CommandGuid,"HostedWorkPayProfileSyncResult",1000);if(payload.SuccessWithValue)messages.AddRange(payload.Value.Items.Select(item=>item.EmployeeName+": "+item.Message));}
   return new(command.CommandGuid,status.IsRunning,status.Failed,status.Message,lastLogId,messages);
  }catch(Exception error){logger.Error(error);return new(command.CommandGuid,true,false,"The repair status could not reach the server. Retrying...",afterLogId, System.Array.Empty<string>());}
 }
 public async Task<IReadOnlyList<HostPayRepairCommand>> FindActiveRepairsAsync(CancellationToken cancellationToken=default){
  var commander=hostState.Runtime.Commander;var org=hostState.CurrentOrganisation?.Code;if(commander is null||string.IsNullOrWhiteSpace(org))return System.Array.Empty<HostPayRepairCommand>();
  try{var query=new QueuedCommandWebQuery(commander.ApiClient);var repairTask=query.PeekProcessingAsync(org,"RepairHostedEmployeeEmploymentAndPayCommand");var legacyTask=query.PeekProcessingAsync(org,"SyncHostedWorkPayProfilesCommand");await Task.WhenAll(repairTask,legacyTask);
   // Both command names are merged, keeping only successful peeks and removing duplicates by
   // message id; Host and employer are unknown here, so the handles carry null and zeros.
   return new[]{repairTask.Result,legacyTask.Result}.Where(result=>result.SuccessWithValue).SelectMany(result=>result.Value).DistinctBy(info=>info.MessageGuid).Select(info=>new HostPayRepairCommand(info.MessageGuid,null,0,0)).ToArray();
  }catch(Exception error){logger.Error(error);return System.Array.Empty<HostPayRepairCommand>();}
 }
}
}
