/*
 * Error is 0, so an unset provider reads as Error. Numbers differ from
 * Headers.ExternalAuthProvider, so casting between the two does not map providers.
 */
namespace online.common.services.social
{
    public enum ExternalIdentityProvider
    {
        Error,
        Email,
        Username,
        Facebook,
        GameCenter,
        GooglePlay,
        Roadhouse,
        TencentWeibo,
        TencentQQ,
        SinaWeibo,
        Qihoo360,
        Steam
    }
}
