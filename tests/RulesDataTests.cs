using System;
using Rules;
using UnityEngine;
using Xunit;

/// <summary>
/// The shipped game data, read the way start-up reads it: XMLReader takes Data/filesFTP.xml and
/// its includes into RulesManager.
/// </summary>
public class RulesDataTests
{
    [Fact]
    public void ShippedDataLoadsAndItsRecordsAreFoundByNameAndId()
    {
        EngineLoop.Reset();
        Singleton<AssetManager>.Create();
        Singleton<CarnageAssetBundleManager>.Create();
        RulesTestCallbacks callbacks = new RulesTestCallbacks();
        RulesManager.Init(callbacks);

        new XMLReader().ReadXMLSynchronous("Data/filesFTP.xml", new Type[] { typeof(GameData) });

        Assert.Empty(callbacks.errors);
        Rules.Object character = RulesManager.instance.GetByName<Rules.Object>(GameConst.Globals.defaultCharacterType);
        Assert.Same(character, RulesManager.instance.GetByID<Rules.Object>(Jenkins96.GetHash(character.name)));
        Assert.True(RulesManager.instance.GetByName<Wargear>(character.name).tags.Contains("characterPurchase"));
        Assert.Equal("GlobalTuningData", GameTuningData.Get().name);
        Node node = RulesManager.instance.GetByName<Node>("Node_Battle_1");
        Assert.Same(node, RulesManager.instance.GetByName<Campaign>("ForgeWorld").nodeList[0]);
        Assert.NotNull(RulesManager.instance.GetByName<Scene>(node.missionList[0].content));
        Assert.Equal(3 * RulesManager.instance.GetByName<Wargear>("rifle_basic").cashprice, RulesManager.instance.GetByName<Wargear>("rifle_heavy").cashprice);
    }
}
