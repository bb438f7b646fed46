/*
 * Extension that loads the "localizationExt" text asset from the loc manager's data path and
 * appends its text to the current localization. If the asset is missing, nothing is appended.
 */
using UnityEngine;
using TalviNia;
using System.IO;

public static class CarnageLocManagerExtensions
{
    public static void ReadLocExtFileFromAssetManager(this TalviNia.LocManager loc)
    {
        string assetName = "localizationExt";
        TextAsset locData = AssetManager.Instance.GetAsset(assetName, loc.LOCALIZATION_DATA_PATH) as TextAsset;
        StringReader reader = null;
        if ( locData != null )
        {
            reader = new StringReader(locData.text);
        }
        if (reader != null)
        {
            loc.AppendLocWithText(reader);
        }
    }
}
