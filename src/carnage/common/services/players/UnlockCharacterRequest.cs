/*
 * Unlocks a character by type. The reply gives a success flag, the new character, the item
 * transaction output and that character's pvp stats.
 */
using carnage.common.services.pvp;
using online.common;
using online.common.services.itemtx;

namespace carnage.common.services.players
{
    [RhRoute("/unlockcharacter", "POST")]
    [RhAuthenticated]
    public class UnlockCharacterRequest
    {
        public int characterType { get; set; }

    }

    public class UnlockCharacterResponse
    {
        public bool successful { get; set; }
        public Character newCharacter { get; set; }
        public ItemTxResponse.TxOutputDTO itemTx { get; set; }
        public CharacterPvPStatsResponse characterPvPStat { get; set; }

    }
}
