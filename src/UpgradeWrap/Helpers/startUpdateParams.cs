/*
 * Builds the command-line switches for an update run from seven strings. toString emits each one
 * as /NAME="value", separated by single spaces.
 */
using System;
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
     [Obfuscation]
    public class startUpdateParams
    {
        /// <summary>
        /// Starting every value as empty keeps /SKIN out of toString's output until Skin is set.
        /// </summary>
        public startUpdateParams()
        {
            this.CurrentVersion = string.Empty;
            this.NewVersion = string.Empty;
            this.CfgPath = string.Empty;
            this.InstallPath = string.Empty;
            this.Lang = string.Empty;
            this.ProductName = string.Empty;
            this.Skin = string.Empty;
        }

        public String CurrentVersion { get; set; }
        public String NewVersion { get; set; }
        public String CfgPath { get; set; }
        public String InstallPath { get; set; }
        public String Lang { get; set; }
        public String ProductName { get; set; }

        public String Skin { get; set; }

        /// <summary>
        /// Example: CurrentVersion 1.0 and NewVersion 1.1, with the rest left empty, give
        /// /CURVER="1.0" /NEWVER="1.1" /CFGPATH="" /INSTALLPATH="" /LANG="" /PRODUCTNAME="".
        /// </summary>
        public string toString()
        {
            string toStr = "";
            toStr += string.Format("/CURVER=\"{0}\" ", CurrentVersion);
            toStr += string.Format("/NEWVER=\"{0}\" ", NewVersion);
            toStr += string.Format("/CFGPATH=\"{0}\" ", CfgPath);
            toStr += string.Format("/INSTALLPATH=\"{0}\" ", InstallPath);
            toStr += string.Format("/LANG=\"{0}\" ", Lang);
            toStr += string.Format("/PRODUCTNAME=\"{0}\"", ProductName);
            // Only an empty Skin skips the switch. A null Skin passes this test and produces
            // /SKIN="".
            if (Skin != string.Empty)
            {
                toStr += string.Format(" /SKIN=\"{0}\"", Skin);
            }
            return toStr;
        }
    }
}
