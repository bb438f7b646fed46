/*
 * Exercises the rules engine without the rest of the game: RulesTestCallbacks answers the engine's
 * queries with fixed values, and Init installs it with the common conditions and a single Note
 * affect. Each test builds its data or statuses in code. Note records every affect run as rule
 * name and value in a shared static list, so the tests can assert on what ran and in which order.
 * Init must come first in each test because it resets the engine loop, the rules manager and that
 * list.
 */
using System;
using System.Collections.Generic;
using Rules;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's callbacks as far as these tests need them: a game object's rules state is its
/// RulesHandle's, and errors are kept.
/// </summary>
internal class RulesTestCallbacks : IGameCallbacks
{
    /// <summary>
    /// Collects the messages passed to Error, in order; nothing here clears it.
    /// </summary>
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
    /// <summary>
    /// Statuses live on the RulesMixin of the object's RulesHandle; the cast throws for any target
    /// that is not a GameObject.
    /// </summary>
    public RulesMixin GetRulesMixin(object gameObject) { return ((GameObject)gameObject).GetComponent<RulesHandle>().RulesMixin; }
    public void OnStatusAdded(RulesMixin rm, StatusInstance si) { }
    public void OnStatusRemoved(RulesMixin rm, StatusInstance si) { }
    public void OnStatusUpdated(RulesMixin rm, StatusInstance si) { }
    public void OnStatusRestored(RulesMixin rm, StatusInstance si) { }
}

/// <summary>
/// The rules engine: copy-changes as a file's data is registered, and statuses running their
/// rules on an object's events until they time out.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// An affect that writes down the rules that ran it.
    /// </summary>
    private class Note : IAffectCallback
    {
        /// <summary>
        /// Shared by every Note instance and every test; Init clears it.
        /// </summary>
        public static List<string> notes = new List<string>();

        public void Execute(object source, object target, float value, RuleContext context, Rule rule)
        {
            // Float values print as "3" for 3.0f, giving entries such as "burn 3".
            notes.Add(rule.name + " " + value);
        }
    }

    private static void Init()
    {
        EngineLoop.Reset();
        RulesManager.Init(new RulesTestCallbacks());
        // The condition table is a copy of the common callbacks, so the conditions these tests
        // name come from that common set.
        RulesManager.instance.ConditionCallbacks = new CallbackableTable<IConditionCallback>(new List<IConditionCallback>(CommonConditionCallbacks.callbacks));
        RulesManager.instance.RulesAffectCallbacks = new CallbackableTable<IAffectCallback>(new List<IAffectCallback> { new Note() });
        Note.notes.Clear();
    }

    private static Rule NoteRule(string name, string eventName, float value, string conditionType, string conditionValue)
    {
        Rule rule = new Rule { name = name, eventName = eventName, affectValue = value };
        // Names the Note affect, the only one Init registers.
        rule.affectType.value = "Note";
        // A null type leaves the rule without conditions, as burnOut uses.
        if (conditionType != null)
        {
            rule.conditions.Add(new Condition { type = conditionType, value = conditionValue });
        }
        return rule;
    }

    /// <summary>
    /// A status that burns for a second: on "tick" it notes "burn 3" while it is hot, would note
    /// "douse 5" and add steam were the object wet, and notes "burnOut 1" when it runs out.
    /// </summary>
    private static Status Burning()
    {
        Status burning = new Status { name = "burning", duration = 1.0f };
        burning.tags.Add("hot");
        // The speed modifier of -2 applies while the status lasts and is checked to be gone after
        // it expires.
        burning.modifiers.Add(new Modifier { type = ModifierType.Speed, value = -2.0f });
        burning.ruleList.rules.Add(NoteRule("burn", "tick", 3.0f, "HasStatusWithTag", "hot"));
        Rule douse = NoteRule("douse", "tick", 5.0f, "HasStatus", "wet");
        // Steam is added only by the douse rule, so it appears only if that rule's wet condition
        // passes.
        douse.statusList.Add(new Status { name = "steam" });
        burning.ruleList.rules.Add(douse);
        // STATUS_EXPIRED is the event the status's own expiry raises, which is how burnOut gets
        // noted.
        burning.ruleList.rules.Add(NoteRule("burnOut", RulesMixin.STATUS_EXPIRED, 1.0f, null, null));
        return burning;
    }

    private static GameObject Hero()
    {
        GameObject hero = new GameObject("hero");
        hero.AddComponent<RulesHandle>();
        return hero;
    }

    [Fact]
    public void CopyChangeRecordInheritsAndOverrides()
    {
        Init();
        GameData data = new GameData();
        Wargear basic = new Wargear { name = "basic", cashprice = 100.0f };
        basic.locName.id = "basic_name";
        basic.slots.Add(new EquipmentSlot { slot = "weapon" });
        data.wargears.Add(basic);
        CopyChange copy = new CopyChange { element = "wargear", source = "basic", name = "heavy" };
        // MUL multiplies the source's value: 100 times 3 gives the 300 checked below.
        copy.changes.Add(new CopyChange.Change { member = "cashprice", operation = CopyChangeOperation.MUL, value = "3" });
        // A dotted member path reaches into a nested object; the source's own locName is left
        // untouched.
        copy.changes.Add(new CopyChange.Change { member = "locName.id", value = "heavy_name" });
        data.copyChanges.Add(copy);

        // Load completion applies the copy changes, so heavy can be looked up by name and ID only
        // after this call.
        data.OnLoadComplete("test");

        Wargear heavy = RulesManager.instance.GetByName<Wargear>("heavy");
        // The ID that heavy is registered under equals Jenkins96.GetHash of its name.
        Assert.Same(heavy, RulesManager.instance.GetByID<Wargear>(Jenkins96.GetHash("heavy")));
        Assert.Equal("weapon", heavy.slots[0].slot);
        // The slot list is copied element by element, not shared with basic.
        Assert.NotSame(basic.slots[0], heavy.slots[0]);
        Assert.Equal(300.0f, heavy.cashprice);
        Assert.Equal("heavy_name", heavy.locName.id);
        Assert.Equal("basic_name", basic.locName.id);
    }

    [Fact]
    public void StatusRunsItsRuleOnAnEventAndEndsWhenItTimesOut()
    {
        Init();
        GameObject hero = Hero();
        RulesMixin mixin = hero.GetComponent<RulesHandle>().RulesMixin;

        StatusInstance burning = mixin.AddStatus(Burning(), hero, hero);
        hero.GetComponent<RulesHandle>().FireEvent("tick");

        // Only burn runs: the object is hot but not wet.
        Assert.Equal(new[] { "burn 3" }, Note.notes);
        Assert.Equal(-2.0f, mixin.GetModifier(ModifierType.Speed));
        // The two-second bound keeps the loop from running forever if the status never expires.
        while (!burning.isRemoved && Time.time < 2.0f)
        {
            EngineLoop.Frame();
        }
        Assert.True(burning.isRemoved);
        // The status must end at its one-second duration, allowing up to a tenth of a second of
        // frame overshoot.
        Assert.InRange(Time.time, 1.0f, 1.1f);
        Assert.Equal(new[] { "burn 3", "burnOut 1" }, Note.notes);
        Assert.Equal(0.0f, mixin.GetModifier(ModifierType.Speed));
    }

    [Fact]
    public void FailingConditionStopsTheRule()
    {
        Init();
        GameObject hero = Hero();
        RulesMixin mixin = hero.GetComponent<RulesHandle>().RulesMixin;

        mixin.AddStatus(Burning(), hero, hero);
        // The event is sent straight to the mixin; douse's HasStatus wet condition fails, so its
        // steam status is never added.
        mixin.OnEvent("tick", hero, hero);

        List<StatusInstance> steam = new List<StatusInstance>();
        mixin.FindStatuses("steam", steam);
        Assert.Equal(new[] { "burn 3" }, Note.notes);
        Assert.Empty(steam);
    }

    [Fact]
    public void StackedStatusSumsItsValueAndRulesChangeIt()
    {
        Init();
        GameObject hero = Hero();
        RulesMixin mixin = hero.GetComponent<RulesHandle>().RulesMixin;
        // With SUM, adding the same status again adds its value to the existing instance instead
        // of creating a second one.
        Status charges = new Status { name = "charges", value = 2.0f, combine = StatusCombine.SUM };
        Rule spend = new Rule { name = "spend", eventName = "use", statusAffect = StatusAffect.INC_STATUS_VALUE, affectValue = -1.0f };
        spend.conditions.Add(new Condition { type = "HasStatus", value = "charges" });
        charges.ruleList.rules.Add(spend);

        StatusInstance first = mixin.AddStatus(charges, hero, hero);
        StatusInstance second = mixin.AddStatus(charges, hero, hero);
        // Worked through: 2 from the first add plus 2 from the second gives 4, and spend's -1 on
        // use leaves the 3 checked below.
        mixin.OnEvent("use", hero, hero);

        Assert.Same(first, second);
        Assert.Equal(3, first.runtimeValue);
    }

    private static GameObject Fighter(string name, Vector3 position, float health)
    {
        GameObject fighter = new GameObject(name);
        fighter.transform.position = position;
        fighter.AddComponent<CombatData>().m_healthPoints = health;
        return fighter;
    }

    /// <summary>
    /// Of the objects a rule's searches found, Closest keeps the ones nearest the searcher and
    /// MostHurt the most wounded.
    /// </summary>
    [Fact]
    public void ClosestAndMostHurtSearchesKeepTheNearestAndTheMostWounded()
    {
        Init();
        GameObject hero = Hero();
        GameObject near = Fighter("near", new Vector3(2.0f, 0.0f, 0.0f), 90.0f);
        GameObject far = Fighter("far", new Vector3(9.0f, 0.0f, 0.0f), 20.0f);
        // A length of 1 makes each search keep a single object.
        Search one = new Search { length = 1 };

        using (RulesSystemCallbacks.ObjectList found = RulesSystemCallbacks.ObjectList.pool.Create())
        {
            // Far is listed first, so Closest must pick by distance rather than order: near is 2
            // units away and far is 9.
            found.list.AddRange(new object[] { far, near });
            new RulesSystemCallbacks.SearchCallbacks.Closest().Evaluate(one, hero, found, false);
            Assert.Equal(new object[] { near }, found.list);

            // The list now holds near then far; MostHurt keeps far, whose 20 health is below
            // near's 90.
            found.list.Add(far);
            new RulesSystemCallbacks.SearchCallbacks.MostHurt().Evaluate(one, hero, found, false);
            Assert.Equal(new object[] { far }, found.list);
        }
    }
}
