/*
 * Failure codes for PvP server operations, where None (0) means no failure.
 */
namespace carnage.common.services.pvp {

    public enum PvPServerFailure {
        None = 0,
        ItemTxFailure = 1,
        BattleTypeIDFailure = 2
    }

}
