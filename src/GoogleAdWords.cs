/**
 * GoogleAdWords.cs
 *
 * A custom library for wrapping google ad words. Since google provides quite the technical reference implementation, our
 * goal is to wrap up that implementations specific nuances and provide a general high level API that can deal with these
 * nuances. We need much much more custom functionality later on, but for the immediate project requirements this should
 * do just fine.
 *
 */ 
using UnityEngine;


/**
 * Class used to represent and communicate with Google AdWords. Currently Supports Conversion Tracking, and retargeting
 */ 
public class GoogleAdWords
{

    public GoogleAdWords() 
    {
        //Do Nothing Here Yet
    }

    /**
     * Static Function used so that any data logging layer can call the Conversion Function
     *
     * There is no internal tracking of named conversions... yet.
     */
    public static void ReportConversion(string conversionId, string label, string value, bool isRepeatable) 
    {
#if (UNITY_ANDROID && !UNITY_EDITOR)
        using (AndroidJavaClass conversionTrackingClass = new AndroidJavaClass("com.unity3d.player.ConversionTracker")) 
        {
            conversionTrackingClass.CallStatic("track", conversionId, label, value, isRepeatable);
        }
#endif

    }
}
