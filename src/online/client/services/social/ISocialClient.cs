/*
 * Declares one client request that sends a batch of friend identity lookups and returns matching
 * user info.
 */
namespace online.client.services.social
{
    using online.client.bootstrap;
    using online.common.services.social;
    
    public interface ISocialClient
    {
        IServiceRequest<UserInfoByExternalIdentityResponse> ReportFriends(ExternalIdentityLookup[] friends);
    }

}
