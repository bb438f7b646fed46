using UI;
using UnityEngine;

/// <summary>
/// The scene a PvP fight is played in, built as its scene file would hold it, and the prefabs the
/// fight pushes, dressed as their assets would be. The example and the tests both build it from
/// here.
/// </summary>
static class PvPScene
{
    public static void Register()
    {
        EngineLoop.RegisterScene("pvp_gameplay_screen", LevelScene.BuildLevelScene);

        // The fight's screen: its HUD, with the shoot panel that ranged taps pick (on the layer the
        // screen makes pickable), and a health bar for each fighter.
        PvPGameplayScreenContext fight = CampaignScene.Asset<PvPGameplayScreenContext>("Prefabs/Screens/PvPGameplayScreenContext");
        GameObject hud = CampaignScene.AddPart<PlayerHUD>(fight.transform, "PlayerHUD").gameObject;
        CampaignScene.AddPart<ShootPanelTuner>(hud.transform, "ShootPanel").gameObject.layer = LayerMask.NameToLayer("ScreenManager");
        fight.listOfHealthBar.AddRange(CampaignScene.AddParts<PlayerHUDHealthBar>(fight.transform, "HealthBar", 2));

        // The results, whose continue button ends the match.
        PvPPostGameResultsScreen results = CampaignScene.Asset<PvPPostGameResultsScreen>("Prefabs/Screens/PvPPostGameResultsScreen");
        CampaignScene.AddButton(results.transform, "ContinueButton", results.ContinueButtonClicked);
    }
}
