/*
 * Declares build-number key names and a serializable record of the latest build and version per
 * platform; CheckVersion has an empty body, so calling it does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;

#pragma warning disable 0414
#pragma warning disable 0219


public class CVersionControl : MonoBehaviour
{
    private const string BUILD_WINDOWS = "CBuilderWindowsBuildNumber";
    private const string BUILD_LINUX = "CBuilderLinuxBuildNumber";
    private const string BUILD_OSX = "CBuilderOSXBuildNumber";

    /// <summary>
    /// The version strings default to "0", so an absent value never reads as null.
    /// </summary>
    [System.Serializable]
    private class VersionData
    {
        public int latest_build_win;
        public string latest_version_win = "0";
        public int latest_build_unix;
        public string latest_version_unix = "0";
        public int latest_build_osx;
        public string latest_version_osx = "0";
    }

    #region Version Control
    public void CheckVersion()
    {
    }
#endregion
}
