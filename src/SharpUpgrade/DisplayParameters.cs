/*
 * Holds the settings for one upgrade display as public fields in a serializable class; there is no
 * constructor or check, so every field starts at its type's default until set.
 */
using System;

namespace Syromex.SharpUpgrade
{

[Serializable()]
public class DisplayParameters
{
    public int hwnd;
    public string upgradeInfoPath;
    public string language;
    public bool forced;
    public string portPath;
    public string appid;
    public string launchAppPath;
    public string launchArguments;
    public string launchModuleId;
    public string killAppPath;
    public bool bQueryUpgradeError;
    public int downloadTimeOutSec;
    public bool bDebug;
    public string failJmpUrl;
    public string googleTrackingID;
}

}
