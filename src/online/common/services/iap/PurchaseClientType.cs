/*
 * INVALID is -1 and GOOGLE_PLAY is set to 1, so the rest count up from it to STEAM at 8. No member
 * is 0, so a default-initialized field holds an unnamed value.
 */
namespace online.common.services.iap
{
    public enum PurchaseClientType
    {
        INVALID = -1,

        GOOGLE_PLAY = 1,
        ITUNES,
        VUNGLE,
        FYBER,
        TAPJOY,

        EDITOR,

        AMAZON,
        STEAM,
    }
}
