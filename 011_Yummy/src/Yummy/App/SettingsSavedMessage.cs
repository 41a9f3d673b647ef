/*
 * Defines two settings-change events on event stream 5. Each carries key/value pairs and can wrap
 * itself in an envelope with organisation code, username and station name. The plain event also
 * carries an effective date, and the local one is additionally marked IStayLocal.
 */
namespace Yummy.App;

using Yummy.Types;

public class SettingsSavedEvent: IYummyEvent
{
	public int EventStream => 5;
	public Guid Id { get; private set; }
	public IEnumerable<(string key, string value)> Settings { get; private set; }
	public DateTime EffectiveDate { get; private set; }

	public SettingsSavedEvent(Guid id, IEnumerable<(string key, string value)> settings, DateTime effectiveDate, int eventStream = 5)
	{
		Id = id;
		// Settings keeps the enumerable it was given, so a lazy sequence is enumerated again on
		// each read.
		Settings = settings;
		EffectiveDate = effectiveDate;
	}

	public IEnvelope Envelop(string orgCode, string username, string stationName)
	{
		return Envelope<SettingsSavedEvent>.Create(this, orgCode, username, stationName);
	}

}

/// <summary>
/// Same payload as SettingsSavedEvent but without an effective date.
/// </summary>
public class LocalSettingsSavedEvent : IYummyEvent, IStayLocal
{
	public int EventStream => 5;
	public Guid Id { get; private set; }
	public IEnumerable<(string key, string value)> Settings { get; private set; }
	public LocalSettingsSavedEvent(Guid id, IEnumerable<(string key, string value)> settings, int eventStream = 5)
	{
		Id = id;
		Settings = settings;
	}

	public IEnvelope Envelop(string orgCode, string username, string stationName)
	{
		return Envelope<LocalSettingsSavedEvent>.Create(this, orgCode, username, stationName);
	}

}
