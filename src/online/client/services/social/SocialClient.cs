using online.client.bootstrap;
using online.common.services.social;

namespace online.client.services.social
{
    /// <summary>
    /// Asks which of the given external identities belong to users of the game.
    /// </summary>
    public class SocialClient : AbstractServiceClient, ISocialClient
    {
        public SocialClient(RequestFactory requestFactory) : base(requestFactory)
        {
        }

        public IServiceRequest<UserInfoByExternalIdentityResponse> ReportFriends(ExternalIdentityLookup[] friends)
        {
            return CreatePostServiceRequest<ReportFriendsRequest, UserInfoByExternalIdentityResponse>()
                .WithPostBody(new ReportFriendsRequest { friends = friends });
        }
    }
}
