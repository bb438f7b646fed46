/*
 * Admin-only route that lists players for a user id. Each entry gives the user id as text, the
 * player name, hard, soft and social currency balances, PremiumPlayer as an int, and admin data
 * for each character.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/players")]
    [RhAuthenticated(IsAdminRequired = true)]
    public class PlayerListingRequest
    {
        public long userId { get; set; }
    }

    public class PlayerListingResponse
    {

        public Entry[] entries { get; set; }

        public class Entry
        {
            public string userId { get; set; }
            public string PlayerName { get; set; }
            public long HardCurrency { get; set; }
            public long SoftCurrency { get; set; }
            public long SocialCurrency { get; set; }
            public int PremiumPlayer { get; set; }
            public CharacterAdmin[] characters { get; set; }
        }
    }
}
