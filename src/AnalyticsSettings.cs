/*
 * Supplies fixed keys, IDs and flags for the analytics, attribution and push-notification services
 * as static read-only properties.
 */
using UnityEngine;

public class AnalyticsSettings
{
    /// <summary>
    /// These are getter-only properties, so callers read the value compiled in here and cannot
    /// assign a different one at run time.
    /// </summary>
    public static string LocalyticsApiKey { get { return "YOUR_LOCALYTICS_API_KEY"; } }

    /// <summary>
    /// Leanplum has one app ID and separate production and development keys.
    /// </summary>
    public static string LeanplumAppId { get { return "YOUR_LEANPLUM_APP_ID"; } }
    public static string LeanplumProdKey { get { return "YOUR_LEANPLUM_PROD_KEY"; } }
    public static string LeanplumDevKey { get { return "YOUR_LEANPLUM_DEV_KEY"; } }

    public static string AppsFlyerKey { get { return "YOUR_APPSFLYER_KEY"; } }
    public static string PushNotificationKey { get { return "YOUR_PUSH_SENDER_ID"; } }

    public static string HasOffersAdvertiserId { get { return "YOUR_HASOFFERS_ADVERTISER_ID"; } }
    public static string HasOffersConversionKey { get { return "YOUR_HASOFFERS_CONVERSION_KEY"; } }

    public static string TapstreamAccountName { get { return "YOUR_TAPSTREAM_ACCOUNT"; } }
    public static string TapstreamSdkSecret { get { return "YOUR_TAPSTREAM_SDK_SECRET"; } }

    public static string GoogleAdWordsConversionId { get { return string.Empty; } }
    public static string GoogleAdWordsLabel { get { return string.Empty; } }
    public static string GoogleAdWordsValue { get { return string.Empty; } }
    public static bool GoogleAdWordsIsRepeatable { get { return false; } }
}
