using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
    /// <summary>
    /// One module's upgrade info, as the Parameter and Response records hold it.
    /// </summary>
    [Obfuscation]
    public class ModuleUpgradeInfo : UpgradeFileParamOld
    {
    }

    /// <summary>
    /// One module's entry in a MultiUpgradeResult.
    /// </summary>
    [Obfuscation]
    public class UpgradeResult : UpgradeFileParamOld
    {
    }
}
