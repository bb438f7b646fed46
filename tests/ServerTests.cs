/*
 * Gives each test one logged-in online client against a local GameServer. It also provides helpers
 * that other test classes reuse: Answer runs a service request to completion and asserts success,
 * and WinMatch plays and reports a campaign match. The constructor keeps a fixed order: load the
 * rules data, clear saved prefs, start the server, point GAME_SERVER_URL at it, initialise, check
 * health, then log in. It pumps frames until each step answers, and Dispose stops the server after
 * every test.
 */
using System;
using System.Diagnostics;
using carnage.client;
using carnage.common.services.carnitemtx;
using carnage.common.services.carnmatch;
using carnage.common.services.players;
using online.client.bootstrap;
using online.common.services.matches;
using Rules;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's online client, made and logged in as the game makes it (CarnageOnlineManager with
/// GAME_SERVER_URL), against the backend stand-in on loopback, with the shipped game data read.
/// </summary>
public class ServerTests : IDisposable
{
    readonly GameServer server;
    readonly CarnageClient client;

    public ServerTests()
    {
        RulesDataTests.Load();
        // Clears saved prefs so no state from an earlier test reaches this login.
        PlayerPrefs.DeleteAll();
        server = new GameServer(0).Start();
        // Set before Create, so the manager made next reads this server's address.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        CarnageOnlineManager online = CarnageOnlineManager.Create();
        online.Initialize();
        bool healthy = false;
        // Only success ends the wait; a failure leaves healthy false until RunUntil's time limit
        // fails the test.
        online.CheckServerHealth(() => healthy = true, reason => { });
        RunUntil(() => healthy);
        string userId = null;
        online.onLogin += (id, switched) => userId = id;
        online.Login(null, null);
        RunUntil(() => userId != null);
        client = online.Client;
        // Starts the player's purchase system with supplyCaches as its one product before any test
        // runs.
        Answer(client.PlayerClient.Start(TalviNia.Store.IAPManager.getStartIapSystemRequest(null, new[] { "supplyCaches" })));
    }

    public void Dispose()
    {
        server.Stop();
    }

    static void RunUntil(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Each pass runs one frame and sleeps 1 ms. The 20-second limit fails the test instead of
        // hanging when no answer comes.
        while (!done())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "no answer from the server");
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(1);
        }
    }

    internal static T Answer<T>(IServiceRequest<T> request)
    {
        IRequestHandle<T> handle = request.Execute();
        // MoveNext returns false once the request has finished. A failed outcome fails the test
        // with the server's response text as the message.
        RunUntil(() => !handle.MoveNext());
        Assert.True(handle.RequestInfo.Outcome == RequestOutcome.Success, handle.RequestInfo.ServerResponse);
        return handle.Response;
    }

    /// <summary>
    /// Plays the first node's mission on a challenge (the first unless given) and wins it, killing
    /// its two grunts (with the 40 damage each takes), with a silver pickup.
    /// </summary>
    internal static CarnReportMatchResponse WinMatch(CarnageClient client, int pickedUpSilver, int stars, int challenge = 0)
    {
        Node node = RulesManager.instance.GetByName<Campaign>("ForgeWorld").nodeList[0];
        CarnStartMatchResponse start = Answer(client.MatchesClient.StartMatch(node.id, node.map, "campaign", challenge, new System.Collections.Generic.Dictionary<string, string>()));
        Assert.Equal(CarnMatchResponseStatus.Success, start.status);
        LevelProgress progress = new LevelProgress { levelID = node.id };
        // Stars go at the challenge's index, so challenge 2 with 3 stars records 3 at index 2.
        progress.SetStarForIndex(challenge, stars);
        // Two grunt kills at 40 damage each give the 80 reported, and the pickup reports the
        // silver as one Currency item.
        CarnEndOfMatchReport report = new CarnEndOfMatchReport
        {
            nodeId = node.id,
            missionCompleted = true,
            matchKills = new System.Collections.Generic.List<MatchKillReport> { new MatchKillReport { name = "grunt", level = 1, quantity = 2 } },
            reportByCreatureAndDamageType = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, DamageAndKill>>
            {
                { "grunt", new System.Collections.Generic.Dictionary<string, DamageAndKill> { { "any", new DamageAndKill { kill = 2, damage = 80 } } } }
            },
            levelPickups = new System.Collections.Generic.List<LevelPickup> { new LevelPickup { type = "Currency", value = pickedUpSilver, quantity = 1 } }
        };
        // The mission name passed is the node's first mission, the one the match was started on.
        return Answer(client.MatchesClient.ReportMatchOutcome(client.UserId, progress, MatchOutcome.Win, 500, report, null, null, false, node.missionList[0].name));
    }

    [Fact]
    public void ARewardBoughtWithTooLittleCurrencyIsRefused()
    {
        int items = client.ItemTxClient.userItemInstanceCache.Count;

        // A freshly started player has too little currency for rifle_basic. The answer carries an
        // error text and no rewards, and the item cache keeps its count.
        BuyRewardResponse resp = Answer(client.PlayerClient.BuyReward(RulesManager.instance.GetByName<Wargear>("rifle_basic").id));

        Assert.False(string.IsNullOrEmpty(resp.errorMessage));
        Assert.Empty(resp.rewards);
        Assert.Equal(items, client.ItemTxClient.userItemInstanceCache.Count);
    }
}
