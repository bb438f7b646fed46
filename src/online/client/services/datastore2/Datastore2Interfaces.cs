/*
 * Key-value datastore contracts. The player client sets, gets and deletes keys without naming a
 * user, while the admin client does the same for an explicit user id and can also list keys.
 */
using System.Collections.Specialized;

using online.client.bootstrap;
using online.common.services.datastore2;

using NVC = System.Collections.Specialized.NameValueCollection;
using NL0 = common.x.tinyjson.NameLookup;

using common.x.tinyjson;

using NM1 = common.x.tinyjson.NameMap;

namespace online.client.services.datastore2
{
    public interface IDatastore2AdminClient
    {
        IServiceRequest<GetKeyListingAdminResponse> GetKeyListing(string userId);
        /// <summary>
        /// Admin writes use SetKeyValueAdminDTO rather than the SetKeyValueDTO that player writes
        /// use.
        /// </summary>
        IServiceRequest<SetKeysAdminResponse> SetKeys(string userId, SetKeyValueAdminDTO[] keysToSet);
        IServiceRequest<GetKeysAdminResponse> GetKeys(string userId, string[] keys);
        IServiceRequest<DeleteKeysAdminResponse> DeleteKeys(string userId, string[] keys);
    }

    public interface IDatastore2Client
    {
        IServiceRequest<SetKeysResponse> SetKeys(SetKeyValueDTO[] keysToSet);
        IServiceRequest<GetKeysResponse> GetKeys(string[] keys);
        IServiceRequest<DeleteKeysResponse> DeleteKeys(string[] keys);
    }
}
