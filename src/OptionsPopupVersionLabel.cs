/*
 * At Start, builds the version label from three parts. They are the client version, the server
 * login-time version and the build's environment type.
 */
using System;
using System.Globalization;
using UnityEngine;

public class OptionsPopupVersionLabel : MonoBehaviour
{
    public UILabel m_versionLabel;

    private void Start()
    {
        int clientVersion = (int) DataObjectVersions.MasterLocalClientVersion;
        string versionFromFile = PlatformInfo.GetVersionFromFile();
        // A developer build, or an empty file version, keeps the built-in client version.
        if (!string.IsNullOrEmpty(versionFromFile) && !versionFromFile.Contains(PlatformInfo.DEVELOPER_BUILD))
        {
            // The file version is parsed invariantly and then truncated, so "1234.7" shows as
            // 1234.
            clientVersion = (int) Convert.ToDouble(versionFromFile, CultureInfo.InvariantCulture);
        }
        m_versionLabel.text = clientVersion.ToString() + " - " + CarnageOnlineManager.Instance.ServerLoginTimeVersion.ToString() + "_" + online.client.bootstrap.EnvironmentTypes.ForThisBuild.ToString();
    }
}
