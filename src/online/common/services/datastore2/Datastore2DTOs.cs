namespace online.common.services.datastore2
{
    // The key/value store service's messages; the game has no client for it, so they carry
    // nothing.

    public class SetKeyValueDTO
    {
    }

    public class SetKeyValueAdminDTO
    {
    }

    public class SetKeysResponse
    {
    }

    public class GetKeysResponse
    {
    }

    public class DeleteKeysResponse
    {
    }

    public class GetKeyListingAdminResponse
    {
    }

    public class SetKeysAdminResponse
    {
    }

    public class GetKeysAdminResponse
    {
    }

    public class DeleteKeysAdminResponse
    {
    }
}
