/*
 * Windowed datastore that can also delete a batch of items by primary key.
 */
namespace Yummy.Client.DataStore
{
  public interface IRegularDatastore<T, PK>: ISeriousDatastore<T> 
    where T : class where PK : IEquatable<PK>
  {
	  Task<bool> DeleteAsync(IEnumerable<PK> deletePKs);
	}
}
