using System;
using System.Collections.Generic;
using System.Linq;
using Rules;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a campaign mission: the level scene builds the mission's stretches of level from the
/// game data and spawns the player of its game mode; the combat rules hit and kill, and the kill
/// goes into the level's match report; a character's health follows its level and statuses;
/// movement carries an entity along the level's paths.
/// </summary>
public class LevelTests : IDisposable
{
    private readonly GameServer server = new GameServer(0).Start();

    public void Dispose()
    {
        server.Stop();
    }

    /// <summary>
    /// Starts the game as the program starts it (against the backend stand-in), up to the landing
    /// screen, then the campaign's first mission as the campaign screen does once it is picked: on
    /// the server, then the transition into the level scene, which loads the level and spawns the
    /// player.
    /// </summary>
    private ComponentAccessor PlayMission()
    {
        Assert.True(StartupScenes.StartToLanding(server));
        Node node = RulesManager.instance.GetByName<Campaign>("ForgeWorld").nodeList[0];
        Singleton<GameModeManager>.Instance.SetCurrentModeByNode(node);
        Singleton<GameModeManager>.Instance.StartGameSession(node);
        return MissionTests.InLevel();
    }

    [Fact]
    public void TheLevelSpawnsThePlayerFromTheMissionsDataAndRuns()
    {
        ComponentAccessor player = PlayMission();

        Assert.Equal("host", player.go.name);
        Assert.Equal(CarnageOnlineManager.Instance.Client.ActiveCharacterName, player.combatData.objectDescription.ObjectDefinitionReference.name);
        Assert.InRange(Vector3.Distance(UnityEngine.Object.FindObjectOfType<SpawnNode>().transform.position, player.go.transform.position), 0f, 5f);
        Assert.Equal("stretch_start", player.movementController.m_sceneNode.prefabGroupDef.prefabs[0].name);
        Assert.True(player.combatData.IsAlive);
        Assert.Equal("laneJump", player.movementController.GetMovementBehaviour<MovementLob>().GetBestLobSettings().name);

        float distance = player.movementController.TotalDistanceTravelled;
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.Frame();
        }
        Assert.True(player.movementController.TotalDistanceTravelled > distance + 1);
    }

    [Fact]
    public void AGrenadeHitKillsAnEnemyAndTheKillGoesIntoTheMatchReport()
    {
        ComponentAccessor player = PlayMission();
        Rules.Object gruntDefinition = RulesManager.instance.GetByName<Rules.Object>("grunt");
        GameObject place = new GameObject("place");
        place.transform.position = player.go.transform.position + new Vector3(3, 0, 0);
        GameObject grunt = Utilities.WorldObjectHelpers.SpawnCharacter(place, gruntDefinition, place, (uint)AllegianceTeam.Team2, 1, 1);
        CombatData gruntCombat = ComponentAccessor.GetAccessor(grunt).combatData;
        Assert.True(gruntCombat.m_healthPoints > 0);
        // The search tables the rules look targets up in take the grunt in over the next frames.
        for (int i = 0; i < 10; i++)
        {
            EngineLoop.Frame();
        }

        UICamera.Notify(UnityEngine.Object.FindObjectOfType<BoostButtonPress>().gameObject, "OnClick", null);

        Assert.Equal(0f, gruntCombat.m_healthPoints);
        Assert.False(gruntCombat.IsAlive);
        MatchKillReport kill = Assert.Single(MatchEventRecorder.Instance.GetEndOfMatchReport().matchKills);
        Assert.Equal("grunt", kill.name);
        Assert.Equal(1, kill.quantity);
    }

    [Fact]
    public void AWoundedEnemyKeepsItsShareOfHealthAsItsLevelAndItsHealthStatusesChange()
    {
        ComponentAccessor player = PlayMission();
        GameObject place = new GameObject("place");
        place.transform.position = player.go.transform.position + new Vector3(-30, 0, 0);
        GameObject grunt = Utilities.WorldObjectHelpers.SpawnCharacter(place, RulesManager.instance.GetByName<Rules.Object>("grunt"), place, (uint)AllegianceTeam.Team2, 1, 1);
        CombatData gruntCombat = ComponentAccessor.GetAccessor(grunt).combatData;
        float baseMax = gruntCombat.MaxHitpoints;
        gruntCombat.DirectDamage(baseMax / 2, player.go, new common.x.XHashSet<string>(), true);

        gruntCombat.LevelUp(1);
        Assert.Equal(50f, gruntCombat.CurrentHealthPercent, 3);

        // A status that doubles the health it had: the max follows it in and out, and the share
        // of health stays.
        float max = gruntCombat.MaxHitpoints;
        Status vigour = new Status { name = "vigour", duration = 0.5f };
        vigour.modifiers.Add(new Modifier { type = ModifierType.HealthPercent, value = 100.0f });
        StatusInstance status = gruntCombat.rulesMixin.AddStatus(vigour, grunt, grunt);
        EngineLoop.Frame();
        Assert.Equal(2 * max, gruntCombat.MaxHitpoints, 3);
        Assert.True(StartupScenes.RunUntil(() => status.isRemoved));
        EngineLoop.Frame();
        Assert.Equal(max, gruntCombat.MaxHitpoints, 3);
        Assert.Equal(50f, gruntCombat.CurrentHealthPercent, 3);

        // A rules hit by a striker with a 50% damage bonus takes the health it shows.
        Status rage = new Status { name = "rage", duration = 5f };
        rage.modifiers.Add(new Modifier { type = ModifierType.DamagePercent, value = 50.0f });
        player.combatData.rulesMixin.AddStatus(rage, player.go, player.go);
        EngineLoop.Frame();
        float health = gruntCombat.m_healthPoints;
        Assert.Equal(15f, gruntCombat.DirectDamage(10, player.go, new common.x.XHashSet<string>(), true), 3);
        Assert.Equal(health - 15f, gruntCombat.m_healthPoints, 3);
    }

    [Fact]
    public void MovementCarriesThePlayerAlongTheLevelFromOneStretchToTheNext()
    {
        ComponentAccessor player = PlayMission();
        CommonSceneNode first = player.movementController.m_sceneNode;
        Assert.NotNull(first.m_next);

        Assert.True(StartupScenes.RunUntil(() => player.movementController.m_sceneNode != first));

        // The player is on the next stretch's path, and the distance travelled runs on across the
        // join: the first stretch's length plus the way along the second.
        Assert.Same(first.m_next, player.movementController.m_sceneNode);
        float along = player.go.transform.position.x - first.GetLastControlPoint().position.x;
        Assert.InRange(player.movementController.TotalDistanceTravelled, first.m_laneData[0].splinePath.PathLength + along - 1, first.m_laneData[0].splinePath.PathLength + along + 1);

        // At the end of the level the player slows to a stop over the tuning's deceleration time,
        // a tenth of a second, not at once.
        MissionTests.RunUntil(player, () => player.movementController.m_endOfLevel);
        EngineLoop.Frame();
        Assert.InRange(player.movementController.m_accelerationFactor, 0.3f, 0.95f);
        Assert.True(StartupScenes.RunUntil(() => player.movementController.m_accelerationFactor == 0));
    }

    [Fact]
    public void TheGruntsTheLevelSpawnsCarryTheLiveEventsEnemyStatus()
    {
        PlayMission();
        CombatData grunt = null;
        Assert.True(StartupScenes.RunUntil(() => (grunt = UnityEngine.Object.FindObjectsOfType<CombatData>().FirstOrDefault(x => !x.IsPlayerTeam)) != null));

        List<StatusInstance> found = new List<StatusInstance>();
        grunt.rulesMixin.FindStatuses(RulesManager.instance.GetAllOfType<CarnageEventData>().Single().enemyStatusNames.Single(), found);
        Assert.Single(found);
    }

    [Fact]
    public void TapsOnTheShootPanelShootAGruntAheadDeadAndATapElsewhereIsReleasedCleanly()
    {
        // The player wears a rifle (a new character has none), and a grunt stands ahead.
        ComponentAccessor player = PlayMission();
        player.go.GetComponent<WargearManager>().EquipWargear("rifle_basic", 1, 1, new AugmentorInstance[0]);
        GameObject place = new GameObject("place");
        place.transform.position = player.go.transform.position + new Vector3(10, 0, 0);
        GameObject grunt = Utilities.WorldObjectHelpers.SpawnCharacter(place, RulesManager.instance.GetByName<Rules.Object>("grunt"), place, (uint)AllegianceTeam.Team2, 1, 1);
        CombatData gruntCombat = ComponentAccessor.GetAccessor(grunt).combatData;
        for (int i = 0; i < 10; i++)
        {
            EngineLoop.Frame();
        }

        // Each tap on the right half, on the shoot panel, fires the rifle once, and its release
        // ends the shot.
        GameObject panel = UnityEngine.Object.FindObjectOfType<ShootPanelTuner>().gameObject;
        Vector2 right = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);
        float health = gruntCombat.m_healthPoints;
        EasyTouch.Touch(right, right, panel);
        Assert.InRange(gruntCombat.m_healthPoints, 1, health - 1);
        Assert.True(StartupScenes.RunUntil(() =>
        {
            EasyTouch.Touch(right, right, panel);
            return !gruntCombat.IsAlive;
        }));

        // A tap on the left half touches nothing: a melee strike, whose release is not the shot's.
        Vector2 left = new Vector2(Screen.width * 0.25f, Screen.height * 0.5f);
        EasyTouch.Touch(left, left, null);
        Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
    }

    [Fact]
    public void ASwipeUpMakesThePlayerJumpOffThePathAndLandOnItAgain()
    {
        ComponentAccessor player = PlayMission();
        Assert.True(StartupScenes.RunUntil(() => player.movementController.IsGrounded));
        float path = player.go.transform.position.y;

        // A quick swipe up over nothing lobs the player up its lane; it comes down on the path.
        Vector2 from = new Vector2(Screen.width * 0.25f, Screen.height * 0.3f);
        EasyTouch.Touch(from, from + new Vector2(0, Screen.height * 0.4f), null);
        Assert.True(StartupScenes.RunUntil(() => player.go.transform.position.y > path + 1));
        Assert.True(StartupScenes.RunUntil(() => player.movementController.IsGrounded));
        Assert.Equal(path, player.go.transform.position.y, 3);
        Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
    }
}
