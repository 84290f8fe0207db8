/*
 * Supplies the upgrade window's display texts as static read-only properties. Each getter calls
 * ML.GetText with a fixed key and an English text and returns whatever that call returns. Nothing
 * is stored here, so every read makes a fresh call. Several texts carry numbered placeholders such
 * as {0}, which callers fill with string.Format, so the number of arguments a caller passes must
 * match the placeholders of the property it reads.
 */
namespace Syromex.SharpUpgrade
{
    using System;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using WUL.Localization;

    /// <summary>
    /// Only static properties are declared, so callers read them through the type name and never
    /// need an instance.
    /// </summary>
    internal sealed class Languages
    {
        internal static string AppItemControl_NewVersion
        {
            get
            {
                // The {0} is filled by the caller; for example, formatting with "2.1" gives "A new
                // version is available. (2.1)".
                return ML.GetText("AppItemControl_NewVersion", "A new version is available. ({0})");
            }
        }

        internal static string AppItemControl_ViewDetail
        {
            get
            {
                return ML.GetText("AppItemControl_ViewDetail", "View Details");
            }
        }

        internal static string AppItemControl_WhatNew
        {
            get
            {
                return ML.GetText("AppItemControl_WhatNew", "What's new?");
            }
        }

        internal static string AppSeparatorControl_Installed
        {
            get
            {
                return ML.GetText("AppSeparatorControl_Installed", "Installed Applications");
            }
        }

        internal static string AppSeparatorControl_NewApps
        {
            get
            {
                return ML.GetText("AppSeparatorControl_NewApps", "New Applications");
            }
        }

        internal static string INF_Cancel
        {
            get
            {
                return ML.GetText("INF_Cancel", "Cancel");
            }
        }

        internal static string INF_Close
        {
            get
            {
                return ML.GetText("INF_Close", "Close");
            }
        }

        internal static string INF_DownCompleted
        {
            get
            {
                // The text says OK ends the running program and installs now, and Cancel installs
                // next time, so any dialog that shows it must give its two buttons those meanings.
                return ML.GetText("INF_DownCompleted", "Download completed.However,the program is running.Please click OK to terminate the program and install the new version.Click Cancel to install it next time.");
            }
        }

        internal static string INF_Error
        {
            get
            {
                return ML.GetText("INF_Error", "Error");
            }
        }

        internal static string INF_ErrorCode
        {
            get
            {
                return ML.GetText("INF_ErrorCode", "Error code");
            }
        }

        internal static string INF_FUpdateFail
        {
            get
            {
                return ML.GetText("INF_FUpdateFail", "Sorry, update failed.");
            }
        }

        internal static string INF_FUpdateFailInfo
        {
            get
            {
                // The text wraps the link words in an <a> element; a control that shows it as
                // plain text would print the tags as they are.
                return ML.GetText("INF_FUpdateFailInfo", "Update abnormal, please view the official website download using the latest version, <a>click jump.</a>");
            }
        }

        internal static string INF_ForcedUpdateTitle
        {
            get
            {
                return ML.GetText("INF_ForcedUpdateTitle", "Upgrade");
            }
        }

        internal static string INF_Information
        {
            get
            {
                return ML.GetText("INF_Information", "Infomation");
            }
        }

        internal static string INF_INSTALL
        {
            get
            {
                return ML.GetText("INF_INSTALL", "Install");
            }
        }

        internal static string INF_InstallationFailed
        {
            get
            {
                return ML.GetText("INF_InstallationFailed", "Installation failed");
            }
        }

        internal static string INF_Installing
        {
            get
            {
                return ML.GetText("INF_Installing", "Installing");
            }
        }

        internal static string INF_InternetFailed
        {
            get
            {
                return ML.GetText("INF_InternetFailed", "Internet connection failed, please check the connection and retry");
            }
        }

        internal static string INF_No
        {
            get
            {
                return ML.GetText("INF_No", "No");
            }
        }

        internal static string INF_Open
        {
            get
            {
                // The key and the English text differ here: the INF_Open key carries the word Run.
                return ML.GetText("INF_Open", "Run");
            }
        }

        internal static string INF_Ok
        {
            get
            {
                // The key passed is INF_OK with a capital K, not the property name INF_Ok, so a
                // text stored under INF_Ok is not the one requested.
                return ML.GetText("INF_OK", "OK");
            }
        }

        internal static string INF_QueryUpdateFail
        {
            get
            {
                return ML.GetText("INF_QueryUpdateFail", "Failed to get the update information.");
            }
        }

        internal static string INF_ReTry
        {
            get
            {
                return ML.GetText("INF_ReTry", "ReTry");
            }
        }

        internal static string INF_SystemErrorInfo
        {
            get
            {
                return ML.GetText("INF_SystemErrorInfo", "System unknown error occurred");
            }
        }

        internal static string INF_SystemException
        {
            get
            {
                return ML.GetText("INF_SystemException", "system exception");
            }
        }

        internal static string INF_Total
        {
            get
            {
                return ML.GetText("INF_Total", "Total");
            }
        }

        internal static string INF_Unknown
        {
            get
            {
                return ML.GetText("INF_Unknown", "Unknown");
            }
        }

        internal static string INF_UnusualInfo
        {
            get
            {
                return ML.GetText("INF_UnusualInfo", "The program is unusual,please try again");
            }
        }

        internal static string INF_Yes
        {
            get
            {
                return ML.GetText("INF_Yes", "Yes");
            }
        }

        internal static string Progress_Downloading
        {
            get
            {
                // Progress_Downloading and Progress_Installing have no placeholders, so they can
                // be shown without string.Format.
                return ML.GetText("Progress_Downloading", "Download, please wait...");
            }
        }

        internal static string Progress_Finished
        {
            get
            {
                return ML.GetText("Progress_Finished", "finished");
            }
        }

        internal static string Progress_Installing
        {
            get
            {
                return ML.GetText("Progress_Installing", "Installing, please wait...");
            }
        }

        internal static string UpdateForm_Date
        {
            get
            {
                // {0} takes the release date; this getter does no formatting, so the caller
                // chooses how the date is written.
                return ML.GetText("UpdateForm_Date", "Release Date:{0}");
            }
        }

        internal static string UpdateForm_Md5error
        {
            get
            {
                // This text has no placeholder, so it is shown as is.
                return ML.GetText("UpdateForm_Md5error", "Update file MD5 checksum error");
            }
        }

        internal static string UpdateForm_Notify
        {
            get
            {
                // {0} takes one value supplied by the caller, and it is the only placeholder in
                // this text.
                return ML.GetText("UpdateForm_Notify", "A new version is available for {0}");
            }
        }

        internal static string UpdateForm_PackInfo
        {
            get
            {
                // Three placeholders in order: {0} version, {1} size, {2} release date. For
                // example, "2.1" and "12 MB" with a date string give "Version:2.1  |  Size:12 MB
                // |  Release Date:…", keeping the two spaces on each side of the bars.
                return ML.GetText("UpdateForm_PackInfo", "Version:{0}  |  Size:{1}  |  Release Date:{2}");
            }
        }

        internal static string UpdateForm_Size
        {
            get
            {
                // {0} takes the size as text; no unit is added here, so the caller includes one.
                return ML.GetText("UpdateForm_Size", "Size:{0}");
            }
        }

        internal static string UpdateForm_Version
        {
            get
            {
                // {0} takes the version text as the caller formats it.
                return ML.GetText("UpdateForm_Version", "Version:{0}");
            }
        }
    }
}
