using System.Linq;
using carnage.client;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// Character selection and purchase as the program runs it: the hub's character button pushes the
/// character screen, whose grid holds an entry for each playable character; a locked character's
/// unlock button, pressed on the centred entry, buys it with gold, and the character last chosen
/// among those owned is played once the screen is left.
/// </summary>
public class CharacterTests
{
    static CarnageClient Client
    {
        get { return CarnageOnlineManager.Instance.Client; }
    }

    /// <summary>
    /// The character screen pushed from the hub, its grid filled, and the scout's entry.
    /// </summary>
    static PurchaseCharacter ScoutAtCharacterScreen(CampaignScreenContext campaign, out PurchaseCharacterScreenContext screen)
    {
        StartupScenes.Click(campaign, "CharacterButton");
        PurchaseCharacterScreenContext pushed = Assert.IsType<PurchaseCharacterScreenContext>(ScreenManager.Instance.GetTopScreen());
        screen = pushed;
        Assert.True(StartupScenes.RunUntil(() => pushed.m_StoreGrid.transform.childCount == 2));
        return pushed.m_StoreGrid.GetComponentsInChildren<PurchaseCharacter>().Single(x => x.characterDescription.name == "scout");
    }

    /// <summary>
    /// Presses the entry's unlock button twice: the first press centres the entry, the second buys.
    /// </summary>
    static void Unlock(PurchaseCharacter entry)
    {
        GameObject unlock = entry.transform.Find("UNLOCK_PANEL/UnlockButton").gameObject;
        UICamera.Notify(unlock, "OnClick", null);
        UICamera.Notify(unlock, "OnClick", null);
    }

    [Fact]
    public void ACharacterBoughtWithGoldIsPlayedOnceTheScreenIsLeft()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = InventoryTests.AtCampaign(server, 3, 0);
            int gold = Client.GetCurrencyCount(GameConst.Currency.Hard);
            PurchaseCharacterScreenContext screen;
            PurchaseCharacter scout = ScoutAtCharacterScreen(campaign, out screen);
            Assert.False(Client.OwnsCharacter(scout.characterDescription));

            Unlock(scout);
            Assert.True(StartupScenes.RunUntil(() => Client.OwnsCharacter(scout.characterDescription)));
            Assert.Equal(gold - scout.characterDescription.premiumprice, Client.GetCurrencyCount(GameConst.Currency.Hard));
            Assert.Equal("ultraMarine", Client.ActiveCharacterName);
            StartupScenes.Click(screen.transform.Find("playerBarModule/m_backButton").gameObject);

            Assert.True(StartupScenes.RunUntil(() => Client.ActiveCharacterName == "scout"));
            Assert.Equal("scout", GameManager.Instance.SessionData.InventoryPlayerObject.go.GetComponent<ObjectDescription>().ObjectDefinitionReference.name);
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void ACharacterThePlayerHasNotTheGoldForLeadsToTheStore()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            PurchaseCharacterScreenContext screen;
            PurchaseCharacter scout = ScoutAtCharacterScreen(InventoryTests.AtCampaign(server, 1, 0), out screen);
            Assert.InRange(Client.GetCurrencyCount(GameConst.Currency.Hard), 0, scout.characterDescription.premiumprice - 1);

            Unlock(scout);
            InventoryTests.PressOk();

            Assert.IsType<RealMoneyStoreScreen2>(ScreenManager.Instance.GetTopScreen());
            Assert.False(Client.OwnsCharacter(scout.characterDescription));
            Assert.Empty(StartupScenes.Errors);
        }
    }
}
