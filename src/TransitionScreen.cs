using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The details of the level being loaded (image, challenge, name, hint, best and star scores, by
/// name) for the loading screen of the transition wipe: when it comes up, each label under it named
/// like a detail shows that detail, localised when it is a loc id.
/// </summary>
public static class TransitionScreen
{
    public static void SetLoadingScreenDetails(Dictionary<string, string> details)
    {
        TransitionMonitor monitor = GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>();
        monitor.SetupLoadingScreen = delegate
        {
            foreach (UILabel label in monitor.m_loadingScreen.GetComponentsInChildren<UILabel>(true))
            {
                string value;
                if (details.TryGetValue(label.name, out value))
                {
                    label.text = TalviNia.LocManager.Instance.IsRegistered(value) ? TalviNia.LocManager.Instance.GetLocString(value) : value;
                }
            }
        };
    }
}
