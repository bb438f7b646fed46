using System.Collections.Generic;
using carnage.common.services.carnmatch;
using common.x.tinyjson;
using Xunit;

/// <summary>
/// The online client sends its request DTOs as tinyjson text; the server reads them back.
/// </summary>
public class TinyJsonTests
{
    [Fact]
    public void MatchStartRequestSurvivesEncodeAndDecode()
    {
        CarnStartMatchRequest sent = new CarnStartMatchRequest
        {
            nodeid = -1554382221,
            map = "Ejundir \"North\"\n",
            matchType = "campaign",
            maxPlayers = 1,
            challengeIndex = 2,
            meta = new Dictionary<string, string> { { MatchMetaKeys.NodeId, "7" }, { MatchMetaKeys.FireteamId, null } }
        };

        CarnStartMatchRequest read = Json.FromJson<CarnStartMatchRequest>(Json.ToJson(sent));

        Assert.Equal(sent.nodeid, read.nodeid);
        Assert.Equal(sent.map, read.map);
        Assert.Equal(sent.matchType, read.matchType);
        Assert.Equal(sent.maxPlayers, read.maxPlayers);
        Assert.Equal(sent.challengeIndex, read.challengeIndex);
        Assert.Equal(sent.meta, read.meta);
    }
}
