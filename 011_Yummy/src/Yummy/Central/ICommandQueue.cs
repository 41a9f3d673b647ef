/*
 * Stores CommandRecord items keyed by message Guid. A handler can peek unprocessed ones, claim one
 * with a time-out, post status updates and log entries, and finish it as handled or failed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talredex;

namespace Yummy.Central;

public interface ICommandQueue
{
	Task Enqueue(CommandRecord cmd);
	Task<IEnumerable<CommandRecord>> PeekUnprocessed();
	/// <summary>
	/// The Try form reports with a bool whether the claim went through, whereas BeginToHandle
	/// returns nothing.
	/// </summary>
	Task<bool> TryBeginToHandle(Guid messageGuid, TimeSpan timeOut, string statusMessage = "Processing...");
	Task BeginToHandle(Guid messageGuid, TimeSpan timeOut, string statusMessage = "Processing...");
	Task UpdateStatus(Guid messageGuid, string statusMessage);
	Task MarkAsHandled(Guid messageGuid, string statusMessage);
	Task MarkAsFailed(Guid messageGuid, string statusMessage);
	/// <summary>
	/// Returns a nullable tuple of two bools and a string with no element names, so callers read
	/// Item1 to Item3.
	/// </summary>
	Task<(bool, bool, string)?> QueryStatus(Guid messageGuid);
	Task<IEnumerable<CommandRecord>> PeekProcessing(string? orgCode = null, string? commandType = null);
	Task AppendLog(CommandQueueLogEntry entry);
	/// <summary>
	/// With no arguments beyond the Guid, afterId is null and take is 200.
	/// </summary>
	Task<IEnumerable<CommandQueueLogEntry>> QueryLog(Guid messageGuid, long? afterId = null, int take = 200);
	Task<int> FailTimeOuts();
}
