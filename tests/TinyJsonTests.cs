/*
 * Checks that a match report request built with awkward values comes back unchanged from
 * Json.ToJson followed by Json.FromJson. The values include a null dictionary value, a negative
 * level id, and a string holding quotes and a newline that must be escaped. They also include
 * nested dictionaries, a Hashtable payload, and dictionary keys of type long.
 */
using System.Collections;
using System.Collections.Generic;
using carnage.common.services.carnmatch;
using carnage.common.services.players;
using common.x.tinyjson;
using online.common.services.itemtx;
using online.common.services.matches;
using Xunit;

/// <summary>
/// The online client sends its request DTOs as tinyjson text, which the server reads back.
/// </summary>
public class TinyJsonTests
{
    [Fact]
    public void MatchReportSurvivesEncodeAndDecode()
    {
        // The key (1001L << 32) + 5 is 1001 × 4294967296 + 5 = 4299262263301, which is above the
        // int range. It must keep all 64 bits through the text so the final assertion can find it
        // again.
        CarnReportMatchRequest sent = new CarnReportMatchRequest
        {
            matchId = "12",
            playerStats = new[] { new SubmitMatchReportRequest.PlayerStat { userId = "10001", outcome = MatchOutcome.Win, stats = Stat.FromDictionary(new Dictionary<string, float> { { "score", 1250.5f } }) } },
            meta = new Dictionary<string, string> { { MatchMetaKeys.NodeId, "7" }, { MatchMetaKeys.FireteamId, null } },
            lvlProgress = new LevelProgress { levelID = -1554382221, missions = new List<string> { "Ejundir \"North\"\n" }, stars = new List<int> { 1, 0, 1 } },
            report = new CarnEndOfMatchReport
            {
                missionCompleted = true,
                matchEvents = new[] { new MatchEvent { type = MatchEvent.EventType.DamageEvent, data = new Hashtable { { "damage", 12.5f } } } },
                reportByCreatureAndDamageType = new Dictionary<string, Dictionary<string, DamageAndKill>> { { "orc", new Dictionary<string, DamageAndKill> { { "fire", new DamageAndKill { damage = 3.25f, kill = 2 } } } } },
                boostsUsed = new Dictionary<long, int> { { (1001L << 32) + 5, 1 } }
            },
            itemTxParamInputByItemDefId = new Dictionary<long, ItemTxParamInput> { { (1001L << 32) + 5, new ItemTxParamInput { itemInstance_id = 10042 } } }
        };

        CarnReportMatchRequest read = Json.FromJson<CarnReportMatchRequest>(Json.ToJson(sent));

        Assert.Equal("12", read.matchId);
        Assert.Equal(MatchOutcome.Win, read.playerStats[0].outcome);
        // Stat.FromDictionary turns the single entry into an indexed list, so the value sits at
        // index 0. 1250.5 is exactly representable as a float, so exact equality still holds after
        // the value passes through text.
        Assert.Equal(1250.5f, read.playerStats[0].stats[0].value);
        // Assert.Equal compares the dictionaries by content, so the FireteamId key must come back
        // with a null value rather than being dropped.
        Assert.Equal(sent.meta, read.meta);
        Assert.Equal(sent.lvlProgress.levelID, read.lvlProgress.levelID);
        Assert.Equal(sent.lvlProgress.missions, read.lvlProgress.missions);
        Assert.Equal(sent.lvlProgress.stars, read.lvlProgress.stars);
        Assert.True(read.report.missionCompleted);
        Assert.Equal(MatchEvent.EventType.DamageEvent, read.report.matchEvents[0].type);
        // The untyped Hashtable value must unbox as a double rather than the float that was sent,
        // or the cast throws. 12.5 converts exactly.
        Assert.Equal(12.5, (double)read.report.matchEvents[0].data["damage"]);
        Assert.Equal(2, read.report.reportByCreatureAndDamageType["orc"]["fire"].kill);
        // Both the long keys and their int counts must survive for the dictionaries to compare
        // equal.
        Assert.Equal(sent.report.boostsUsed, read.report.boostsUsed);
        Assert.Equal(10042, read.itemTxParamInputByItemDefId[(1001L << 32) + 5].itemInstance_id);
    }
}
