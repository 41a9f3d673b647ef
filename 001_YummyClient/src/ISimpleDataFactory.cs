/*
 * Creates a matched local query and sync slave for one item type and key type.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Sync;

namespace Yummy.Client
{
	public interface ISimpleDataFactory<T, PK> where T : class where PK : IEquatable<PK>
	{
		(SimpleLocalQuery<T, PK> query, ISyncSlave slave) Create();
	}
}
