using System;
using System.IO;
using System.Linq;
using Rules;
using UnityEngine;
using Xunit;

/// <summary>
/// The shipped game data, read the way start-up reads it: XMLReader takes Data/filesFTP.xml and
/// its includes into RulesManager.
/// </summary>
public class RulesDataTests
{
    internal static RulesTestCallbacks Load()
    {
        EngineLoop.Reset();
        Singleton<AssetManager>.Create();
        Singleton<CarnageAssetBundleManager>.Create();
        RulesTestCallbacks callbacks = new RulesTestCallbacks();
        RulesManager.Init(callbacks);
        new XMLReader().ReadXMLSynchronous("Data/filesFTP.xml", new Type[] { typeof(GameData) });
        return callbacks;
    }

    [Fact]
    public void ShippedDataLoadsAndItsRecordsAreFoundByNameAndId()
    {
        RulesTestCallbacks callbacks = Load();

        Assert.Empty(callbacks.errors);
        Rules.Object character = RulesManager.instance.GetByName<Rules.Object>(GameConst.Globals.defaultCharacterType);
        Assert.Same(character, RulesManager.instance.GetByID<Rules.Object>(Jenkins96.GetHash(character.name)));
        Assert.True(RulesManager.instance.GetByName<Wargear>(character.name).tags.Contains("characterPurchase"));
        Assert.Equal("GlobalTuningData", GameTuningData.Get().name);
        Node node = RulesManager.instance.GetByName<Node>(GameTuningData.Get().onboardTuningData.onboardingLevelNodes);
        Assert.Same(node, RulesManager.instance.GetByName<Campaign>("ForgeWorld").nodeList[0]);
        Assert.NotNull(RulesManager.instance.GetByName<Scene>(node.missionList[0].content));
        Assert.Equal(3 * RulesManager.instance.GetByName<Wargear>("rifle_basic").cashprice, RulesManager.instance.GetByName<Wargear>("rifle_heavy").cashprice);
    }

    /// <summary>
    /// What the game looks up in the data by the names the code and the tuning give: the PvP
    /// screens' battle types, the supply caches' loot, the characters on sale with their starting
    /// gear, the achievements' quests, the timed quest's sub-quests with a reward each, and the
    /// star rewards' loot.
    /// </summary>
    [Fact]
    public void TheGameFindsTheRecordsItLooksUpByName()
    {
        RulesTestCallbacks callbacks = Load();
        GameTuningData tuning = GameTuningData.Get();

        Assert.All(new[] { "battleFriend", "battleRandomByPower" }, name => Assert.NotNull(RulesManager.instance.GetByName<PvPBattleType>(name)));
        Assert.All(tuning.supplyCacheLinks, link => Assert.NotEmpty(RulesManager.instance.GetByName<Wargear>(link.wargearName).lootOnDestruction.entries));
        Assert.All(tuning.playableCharacterNames, name => Assert.NotEmpty(RulesManager.instance.GetByName<Rules.Object>(name).lootOnCreation.Execute(1)));
        Assert.All(tuning.achievements, lookup => Assert.NotNull(RulesManager.instance.GetByName<QuestDescription>(lookup.questReference)));
        Quest timed = RulesManager.instance.GetAllOfType<QuestDescription>().Single(x => x.subQuestGenerator != null).Generate(1, null);
        Assert.NotEmpty(timed.subQuests);
        Assert.Equal(timed.subQuests.Count, timed.rewards.Count);
        Assert.All(tuning.starRewards.rewardList, star => Assert.NotEmpty(Reward.Generate(RulesManager.instance.GetByName<Loot>(star.loot), 1, null)));
        Assert.Empty(callbacks.errors);
    }

    /// <summary>
    /// A data file updated on the device (under persistentDataPath, which comes before the
    /// packaged file) with one value that names no choice of its field: that one is reported, and
    /// the rest of the file and the files after it are read all the same.
    /// </summary>
    [Fact]
    public void AValueThatDoesNotReadIsReportedAndTheDataAfterItStillLoads()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "rules-data-" + Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
        string tuning = Path.Combine(Application.persistentDataPath, "Data", "tuning.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(tuning));
        File.WriteAllText(tuning, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "tuning.xml")).Replace("actionPositive=\"HORIZONTAL_RIGHT\"", "actionPositive=\"RIGHT\""));
        try
        {
            RulesTestCallbacks callbacks = Load();

            Assert.Contains("got RIGHT", Assert.Single(callbacks.errors, e => e.StartsWith("XMLRead Error: ") && e.Contains(" - ")));
            Assert.Equal(InputButton.InputAction.HORIZONTAL_LEFT, GameTuningData.Get().inputData.axis[0].actionNegative);
            Assert.NotNull(RulesManager.instance.GetByName<Campaign>("ForgeWorld"));
        }
        finally
        {
            File.Delete(tuning);
        }
    }
}
