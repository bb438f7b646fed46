using System.Collections.Generic;
using Rules;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The level scene a campaign mission is played in, built as its scene file would hold it, and
/// the prefabs the mission's scene names and the level pushes, dressed as their assets would be.
/// The example and the tests both build it from here.
/// </summary>
static class LevelScene
{
    public static void Register()
    {
        EngineLoop.RegisterScene("1. prototype_level", BuildLevelScene);

        // The HUD: the player's bars, the grenade boost and the top bar with its pause button.
        GameObject playerHud = CampaignScene.AddPart<PlayerHUD>(CampaignScene.Asset<GameplayScreenContext>("Prefabs/Screens/GameplayScreenContext").transform, "PlayerHUD").gameObject;
        CampaignScene.AddPart<BoostButtonPress>(playerHud.transform, "GrenadeButton").BoostButtonType = BoostButtonPress.BoostType.Grenade;
        TopHudBar topHud = CampaignScene.AddPart<TopHudBar>(playerHud.transform, "TopHudBar");
        CampaignScene.AddButton(topHud.transform, "PauseButton", topHud.PauseButtonClicked);
        // The shoot panel over the right half, which touches pick on its layer (the interface
        // data's ranged mappings name it).
        CampaignScene.AddPart<ShootPanelTuner>(playerHud.transform, "ShootPanel").gameObject.layer = LayerMask.NameToLayer("EasyTouch");

        // The stretches of level: each gameplay stretch has an event node halfway along its path,
        // where its spawners put their enemies a little ahead; the last one ends the mission.
        foreach (string stretch in new[] { "stretch_a", "stretch_b", "backdrop_ruins" })
        {
            Stretch(stretch, 0, 20, 40);
        }
        EndOfLevelMarker end = CampaignScene.AddPart<EndOfLevelMarker>(Stretch("stretch_end", 0, 20, 40).transform, "EndOfLevel");
        end.transform.localPosition = new Vector3(40, 0, 0);
        // The first stretch starts the level's camera as the player enters it.
        CameraTrigger trigger = CampaignScene.AddPart<CameraTrigger>(Stretch("stretch_start", 0, 20, 40).transform, "CameraTrigger");
        trigger.m_triggerMode = CameraTrigger.TriggerMode.StartPolicy;
        trigger.m_cameraPolicyName = "levelFollow";
        trigger.m_cubeSize = new Vector3(20, 20, 20);
        // A lore pickup along the first gameplay stretch unlocks its codex entry.
        CodexMarker marker = CampaignScene.AddPart<CodexMarker>(((GameObject)Resources.Load("Level/stretch_a")).transform, "CodexMarker");
        marker.CodexName = "codex_shrine";
        marker.transform.localPosition = new Vector3(10, 0, 0);
        marker.gameObject.AddComponent<UnityEngine.BoxCollider>().isTrigger = true;

        CampaignScene.Asset<Skybox>("SkyBox").material = new Material("skybox");
        CampaignScene.Asset<ShaderManager>("LightingRigs/rig_ruins");
        CampaignScene.Asset<RulesStatusCollider>("Misc/StatusCollider");
        CampaignScene.Asset<UILabel>("Prefabs/TextKickerLabel");
        CampaignScene.Asset<AudioController>("Prefabs/AudioController_Game").AudioCategories =
            new[] { new AudioCategory { Name = "Music", AudioItems = new AudioItem[0] } };

        // The pause menu: resume, restart (its own button, which PvP hides) and quit.
        PauseMenuPopup pause = CampaignScene.Asset<PauseMenuPopup>("Prefabs/Screens/PauseMenuPopup");
        CampaignScene.AddButton(pause.transform, "ResumeButton", pause.ResumeButtonClicked);
        EventDelegate.Set(pause.RestartButton.AddComponent<UIButton>().onClick, pause.RestartButtonClicked);
        CampaignScene.AddButton(pause.transform, "QuitButton", pause.QuitButtonClicked);

        // The results: their stars, the fireteam panel's progress bar, and the next and retry
        // buttons.
        LevelEndPopup results = CampaignScene.Asset<LevelEndPopup>("Prefabs/Screens/LevelEndPopup");
        CampaignScene.AddButton(results.transform, "NextButton", results.NextButtonClicked);
        EventDelegate.Set(results.transform.Find("m_retryButton").GetComponent<UIButton>().onClick, results.RetryButtonClicked);
        CampaignScene.DressStars(results.transform.Find("m_starsContainer").GetComponent<CampaignNodeStarsContainer>());
        Transform fireteamInfo = results.transform.Find("m_activeFireteamInfo");
        fireteamInfo.GetComponent<ActiveFireteamInfo>().ATPForIndicator.m_progressBar = CampaignScene.AddPart<UISprite>(fireteamInfo, "ProgressBar");
        CampaignScene.DressLeaderboard(results.transform.Find("m_levelLeaderboard").GetComponent<LevelLeaderboard>());

        // The death popup: its respawn button, and its quit back to the campaign.
        YouAreDeadPopup dead = CampaignScene.Asset<YouAreDeadPopup>("Prefabs/Screens/YouAreDeadPopup");
        CampaignScene.AddPart<RespawnButton>(dead.transform, "RespawnButton");
        CampaignScene.AddButton(dead.transform, "QuitButton", dead.QuitButtonClicked);

        // The level-up popup's attribute rows are a prefab of their own too.
        LevelUpPopup levelUp = CampaignScene.Asset<LevelUpPopup>("Prefabs/Screens/LevelUpPopup");
        Object.DestroyImmediate(levelUp.transform.Find("itemAttributePrefab").gameObject);
        CampaignScene.SetField(levelUp, "itemAttributePrefab", Resources.Load<ItemAttributeModule>("Prefabs/ItemAttributeModule").gameObject);
    }

    /// <summary>
    /// The level scene: the UI root with the level loader, the gameplay camera, a place for each
    /// layer of stretches and the player's spawn point.
    /// </summary>
    internal static void BuildLevelScene()
    {
        CampaignScene.AddChild<LevelLoader>(CampaignScene.UIRoot().gameObject);
        GameObject.Find("UI Root").AddComponent<CarnageLeanplum>();
        new GameObject("Kickers").AddComponent<TextKickerGroup>();

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        foreach (PrefabGroupLayer layer in new[] { PrefabGroupLayer.GAMEPLAY, PrefabGroupLayer.BACKGROUND })
        {
            new GameObject(layer.ToString()).AddComponent<LevelLayer>().m_prefabGroupLayer = layer;
        }
        SpawnNode spawn = new GameObject("PlayerSpawn").AddComponent<SpawnNode>();
        spawn.m_spawnTag = "PlayerSpawn";
        spawn.transform.rotation = Quaternion.Euler(0, 90, 0);
    }

    /// <summary>
    /// A stretch of level whose main path runs along x through the given points, with an event
    /// node halfway along it.
    /// </summary>
    private static SceneNode Stretch(string name, params float[] xs)
    {
        SceneNode node = CampaignScene.Asset<SceneNode>("Level/" + name);
        Spline spline = CampaignScene.AddPart<Spline>(node.transform, "path");
        List<Transform> points = new List<Transform>();
        for (int i = 0; i < xs.Length; i++)
        {
            Transform point = CampaignScene.AddPart<Transform>(spline.transform, "point" + i);
            point.localPosition = new Vector3(xs[i], 0, 0);
            points.Add(point);
        }
        spline.m_controlPoints = points.ToArray();
        EventNode eventNode = CampaignScene.AddPart<EventNode>(node.transform, "EventNode");
        eventNode.transform.localPosition = new Vector3(xs[xs.Length - 1], 0, 0);
        CommonSceneNode.LaneData lane = new CommonSceneNode.LaneData { splinePath = spline };
        lane.eventNodes.Add(new CommonSceneNode.EventNodeData { eventNode = eventNode, splinePercentage = 50 });
        node.m_laneData.Add(lane);
        // The ground the path runs on: a box whose top is the path.
        UnityEngine.BoxCollider ground = CampaignScene.AddPart<UnityEngine.BoxCollider>(node.transform, "ground");
        ground.gameObject.layer = LayerMask.NameToLayer("Ground");
        ground.center = new Vector3((xs[0] + xs[xs.Length - 1]) / 2, -0.5f, 0);
        ground.size = new Vector3(xs[xs.Length - 1] - xs[0], 1, 10);
        return node;
    }
}
