using System;
using System.Collections.Generic;
using System.IO;
using Rules;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules engine: the shipped data read through XMLReader into RulesManager, copy-changes,
/// and statuses running their rules on an object's events until they time out.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// The game's callbacks as far as these tests need them: a game object's rules state is its
    /// RulesHandle's, and errors are kept.
    /// </summary>
    private class Callbacks : IGameCallbacks
    {
        public List<string> errors = new List<string>();
        public string GetLocalizedStringByLocID(string locID) { return locID; }
        public string GetDebugName(object target) { return string.Empty; }
        public object GetGameObjectByName(object source, string name) { return null; }
        public void Log(string s) { }
        public void Error(string s) { errors.Add(s); }
        public string GetDisplayNumber(float number) { return number.ToString(); }
        public float GetPower(object target) { return 0.0f; }
        public float GetCurrentHealth(object target) { return 0.0f; }
        public float GetMaxHealth(object target) { return 0.0f; }
        public int GetLevel(object target) { return 0; }
        public int GetCurrentMissionLevel() { return 1; }
        public int GetCurrentGuildLevel() { return 0; }
        public int GetPremiumLevel() { return 0; }
        public int GetNumberAquired(object target, string name) { return 0; }
        public int GetAverageWargearLevel(object target) { return 0; }
        public bool DoesContainerHaveSpace(object target, string containerName) { return true; }
        public string GetObjectName(object target) { return string.Empty; }
        public bool IsMissionComplete(object target, string name) { return false; }
        public bool IsUnlocked(string targetName, object target) { return false; }
        public object GetInstanceController(object target) { return null; }
        public object FindChildWithName(object obj, string name) { return null; }
        public object GetCreator(object target) { return null; }
        public Rules.Object GetObjectDefinition(object target) { return null; }
        public void ReuseCommonNode(CommonSceneNode node) { }
        public int GetTickCount() { return 0; }
        public void TriggerAffect(object source, object target, float value, RuleContext context, Rule rule) { }
        public object SpawnObject(object source, object target, float value, RuleContext context, Rule rule, Rules.Object spawnObject) { return null; }
        public void OnStartCall(int callID, object contextData) { }
        public void OnEndCall(int callID, bool isTickEvent) { }
        public RulesMixin GetRulesMixin(object gameObject) { return ((GameObject)gameObject).GetComponent<RulesHandle>().RulesMixin; }
        public void OnStatusAdded(RulesMixin rm, StatusInstance si) { }
        public void OnStatusRemoved(RulesMixin rm, StatusInstance si) { }
        public void OnStatusUpdated(RulesMixin rm, StatusInstance si) { }
        public void OnStatusRestored(RulesMixin rm, StatusInstance si) { }
    }

    /// <summary>
    /// An affect that writes down the rules that ran it.
    /// </summary>
    private class Note : IAffectCallback
    {
        public static List<string> notes = new List<string>();

        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            notes.Add(rule.name + " " + value);
        }
    }

    private const string TestData = @"<GameData>
  <status name='burning' duration='1'>
    <tags><tag>hot</tag></tags>
    <modifier type='Speed' value='-2'/>
    <ruleList>
      <rule name='burn' eventName='tick' affectValue='3'>
        <affectType value='Note'/>
        <condition type='HasStatusWithTag' value='hot'/>
      </rule>
      <rule name='douse' eventName='tick' affectValue='5'>
        <affectType value='Note'/>
        <status name='steam'/>
        <condition type='HasStatus' value='wet'/>
      </rule>
      <rule name='burnOut' eventName='status_expired' affectValue='1'>
        <affectType value='Note'/>
      </rule>
    </ruleList>
  </status>
  <status name='charges' value='2' combine='SUM'>
    <ruleList>
      <rule name='spend' eventName='use' statusAffect='INC_STATUS_VALUE' affectValue='-1'>
        <condition type='HasStatus' value='charges'/>
      </rule>
    </ruleList>
  </status>
</GameData>";

    private static Callbacks Load(string file)
    {
        EngineLoop.Reset();
        Callbacks callbacks = new Callbacks();
        RulesManager.Init(callbacks);
        RulesManager.instance.ConditionCallbacks = new CallbackableTable<IConditionCallback>(new List<IConditionCallback>(CommonConditionCallbacks.callbacks));
        RulesManager.instance.RulesAffectCallbacks = new CallbackableTable<IAffectCallback>(new List<IAffectCallback> { new Note() });
        Note.notes.Clear();
        new XMLReader().ReadXMLSynchronous(file, new Type[] { typeof(GameData) });
        return callbacks;
    }

    private static GameObject LoadTestData()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(Application.persistentDataPath + "/Test");
        File.WriteAllText(Application.persistentDataPath + "/Test/engine.xml", TestData);
        Assert.Empty(Load("Test/engine.xml").errors);
        GameObject hero = new GameObject("hero");
        hero.AddComponent<RulesHandle>();
        return hero;
    }

    [Fact]
    public void ShippedDataLoadsAndItsRecordsAreFoundByNameAndId()
    {
        Callbacks callbacks = Load("Data/filesFTP.xml");

        Assert.Empty(callbacks.errors);
        Rules.Object character = RulesManager.instance.GetByName<Rules.Object>(GameConst.Globals.defaultCharacterType);
        Assert.Same(character, RulesManager.instance.GetByID<Rules.Object>(Jenkins96.GetHash(character.name)));
        Assert.True(RulesManager.instance.GetByName<Wargear>(character.name).tags.Contains("characterPurchase"));
        Assert.Equal("GlobalTuningData", GameTuningData.Get().name);
        Node node = RulesManager.instance.GetByName<Node>("Node_Battle_1");
        Assert.Same(node, RulesManager.instance.GetByName<Campaign>("ForgeWorld").nodeList[0]);
        Assert.NotNull(RulesManager.instance.GetByName<Scene>(node.missionList[0].content));
        Assert.NotNull(RulesManager.instance.GetByName<BoostDescription>("healthPack"));
    }

    [Fact]
    public void CopyChangeRecordInheritsAndOverrides()
    {
        Load("Data/filesFTP.xml");

        Wargear basic = RulesManager.instance.GetByName<Wargear>("rifle_basic");
        Wargear heavy = RulesManager.instance.GetByName<Wargear>("rifle_heavy");
        Assert.Equal(basic.slots[0].slot, heavy.slots[0].slot);
        Assert.Equal(basic.statusList[0].name, heavy.statusList[0].name);
        Assert.Equal(basic.cashprice * 3, heavy.cashprice);
        Assert.Equal("gear_rifle_heavy_name", heavy.locName.id);
        Assert.Equal("gear_rifle_basic_name", basic.locName.id);
    }

    [Fact]
    public void StatusRunsItsRuleOnAnEventAndEndsWhenItTimesOut()
    {
        GameObject hero = LoadTestData();
        RulesMixin mixin = hero.GetComponent<RulesHandle>().RulesMixin;

        StatusInstance burning = mixin.AddStatus(RulesManager.instance.GetByName<Status>("burning"), hero, hero);
        hero.GetComponent<RulesHandle>().FireEvent("tick");

        Assert.Equal(new[] { "burn 3" }, Note.notes);
        Assert.Equal(-2.0f, mixin.GetModifier(ModifierType.Speed));
        while (!burning.isRemoved && Time.time < 2.0f)
        {
            EngineLoop.Frame();
        }
        Assert.True(burning.isRemoved);
        Assert.InRange(Time.time, 1.0f, 1.1f);
        Assert.Equal(new[] { "burn 3", "burnOut 1" }, Note.notes);
        Assert.Equal(0.0f, mixin.GetModifier(ModifierType.Speed));
    }

    [Fact]
    public void FailingConditionStopsTheRule()
    {
        GameObject hero = LoadTestData();
        RulesMixin mixin = hero.GetComponent<RulesHandle>().RulesMixin;

        mixin.AddStatus(RulesManager.instance.GetByName<Status>("burning"), hero, hero);
        mixin.OnEvent("tick", hero, hero);

        List<StatusInstance> steam = new List<StatusInstance>();
        mixin.FindStatuses("steam", steam);
        Assert.Equal(new[] { "burn 3" }, Note.notes);
        Assert.Empty(steam);
    }

    [Fact]
    public void StackedStatusSumsItsValueAndRulesChangeIt()
    {
        GameObject hero = LoadTestData();
        RulesMixin mixin = hero.GetComponent<RulesHandle>().RulesMixin;
        Status charges = RulesManager.instance.GetByName<Status>("charges");

        StatusInstance first = mixin.AddStatus(charges, hero, hero);
        StatusInstance second = mixin.AddStatus(charges, hero, hero);
        mixin.OnEvent("use", hero, hero);

        Assert.Same(first, second);
        Assert.Equal(3, first.runtimeValue);
    }
}
