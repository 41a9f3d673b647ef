using Yummy.Picking;

namespace Yummy.Client.DataStore
{
	/// <summary>
	/// The pick record store: a regular (merge and delete by guid) store with the picking queries by
	/// location and station.
	/// </summary>
	public interface IPickRecordClientPickingDatastore : IRegularDatastore<PickRecord, Guid>, IClientPickingDatastore<PickRecord>
	{
	}
}
