/*
 * Keeps per-application upgrade state as small files in a folder named after the app id under
 * Const.rootFolder. The files hold JSON maps of module id to version for normal and forced
 * upgrades, module upgrade info from the server response and from passed parameters, GUI display
 * parameters, and a date for the daily popup. InitPath must run first, because every other path is
 * built from appIdPath. Writes grant the current user full control of the file or folder, and
 * reads treat a missing file or a JSON null as empty state.
 */
namespace Syromex.UpgradeWrap.Helpers
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;
    using System.Windows.Forms;
    using Syromex.SharpUpgrade;

    /// <summary>
    /// 记录当前状态
    /// 1.前一次自动升级到哪个地方
    /// 2.静默升级到哪个地方
    /// 3.一些升级传递的参数
    /// 4.增加一个文件显示升级软件数据
    /// </summary>
    internal static class RecordFileHelper
    {
        /// <summary>
        /// Adds an Allow rule with FullControl for the current user to the file's access list. A
        /// null or empty path, a missing file, or any failure, such as lacking the right to change
        /// permissions, leaves the file unchanged and reports no error.
        /// </summary>
        public static void AddSecurityControll2File(string filePath)
        {
            try 
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }
                FileInfo fInfo = new FileInfo(filePath);
                if (!fInfo.Exists)
                {
                    return;
                }

                FileSecurity fSecurity = fInfo.GetAccessControl();
                // 添加当前用户的访问权限规则 完全控制权限
                fSecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));

                // 设置访问权限
                fInfo.SetAccessControl(fSecurity);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like the file version but for a folder; the rule is inherited by child folders and
        /// files, so files created there later also give the current user full control.
        /// </summary>
        public static void AddSecurityControll2Folder(string dirPath)
        {
            try 
            {
                if (string.IsNullOrEmpty(dirPath))
                {
                    return;
                }
                DirectoryInfo dInfo = new DirectoryInfo(dirPath);
                if (!dInfo.Exists)
                {
                    return;
                }

                DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.All);
                InheritanceFlags inFlag = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit; //继承的类型 是文件还是目录

                FileSystemAccessRule currentUserRule = new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, inFlag, PropagationFlags.None, AccessControlType.Allow);

                bool isModified = false;
                // With Add, the rule is merged into an existing matching entry instead of being
                // appended as a duplicate.
                dSecurity.ModifyAccessRule(AccessControlModification.Add, currentUserRule, out isModified);

                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every read and write here uses this encoding, so all record files are UTF-8.
        /// </summary>
        public static Encoding encoding = Encoding.UTF8;
        private static string appIdPath = "";
        public static string AppIdPath
        {
            get { return RecordFileHelper.appIdPath; }
        }

        public static void InitPath(string app_id)
        {
            // Creates the folder if it is missing. A failure is only traced, and the permission
            // step still runs; it does nothing if the folder does not exist.
            RecordFileHelper.appIdPath = Path.Combine(Const.rootFolder, app_id);
            try
            {
                if (!Directory.Exists(appIdPath))
                {
                    Directory.CreateDirectory(appIdPath);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString(), "RecordFileHelper.InitPath");
            }
            AddSecurityControll2Folder(appIdPath);
        }

        /// <summary>
        /// Deletes the loose files directly in the root folder. Subfolders and the files named
        /// "port" and "InstallService.log" (compared without case) are kept, and a file that cannot
        /// be deleted is skipped. GetFileSystemInfos is outside any try, so a missing root folder
        /// throws to the caller.
        /// </summary>
        public static void DeleteOldFile()
        {
            DirectoryInfo rootDir = new DirectoryInfo(Const.rootFolder);
            FileSystemInfo[] infos = rootDir.GetFileSystemInfos();
            foreach (FileSystemInfo fileInfo in infos)
            {
                if (fileInfo is DirectoryInfo)
                {
                    continue;
                }
                if (string.Compare("port", fileInfo.Name, true) == 0)
                {
                    continue;
                }
                if (string.Compare("InstallService.log", fileInfo.Name, true) == 0)
                {
                    continue;
                }
                try
                {
                    File.Delete(fileInfo.FullName);
                }
                catch (Exception)
                { 
                }
            }
        }

        /// <summary>
        /// 删除所有的记录文件
        /// </summary>
        public static void DeleteAllRecord()
        {
            // Each file is deleted inside its own try, so a locked or protected file does not stop
            // the others from being removed. AutoPopRecord is not among these files.
            try
            {
                string updateRecord = Path.Combine(appIdPath, "UpdateRecord");
                if (File.Exists(updateRecord))
                    File.Delete(updateRecord);
            }
            catch (Exception)
            {
            }
            try
            {
                string forceUpdateRecord = Path.Combine(appIdPath, "ForceUpdateRecord");
                if (File.Exists(forceUpdateRecord))
                    File.Delete(forceUpdateRecord);
            }
            catch (Exception)
            {
            }

            try
            {
                string paramRecord = Path.Combine(appIdPath, "Parameter");
                if (File.Exists(paramRecord))
                    File.Delete(paramRecord);
            }
            catch (Exception)
            {
            }

            try
            {
                string displayParamRecord = Path.Combine(appIdPath, "Display");
                if (File.Exists(displayParamRecord))
                    File.Delete(displayParamRecord);
            }
            catch (Exception)
            {
            }

            try
            {
                string webInforRecord = Path.Combine(appIdPath, "Response");
                if (File.Exists(webInforRecord))
                    File.Delete(webInforRecord);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 读取上一个包升级之后的信息
        /// </summary>
        /// <returns>返回包升级信息</returns>
        public static Dictionary<string, string> ReadModuleUpdated()
        {
            string UpdateModuleIdPath = Path.Combine(appIdPath, "UpdateRecord");
            return ReadFileToDictStr2Str(UpdateModuleIdPath);
        }

        public static void WriteModuleUpdated(string module_id, string ver)
        {
            string updateRecord = Path.Combine(appIdPath, "UpdateRecord");
            // The whole map is loaded, one entry is replaced or added, and the whole file is
            // rewritten, so entries for other modules are kept.
            Dictionary<string, string> updateModuleId2ver = ReadFileToDictStr2Str(updateRecord);
            //这里直接替换就可以了
            updateModuleId2ver[module_id] = ver;
            WriteFileToDictStr2Str(updateRecord, updateModuleId2ver);
        }

        public static Dictionary<string, string> ReadModuleForceUpdated()
        {
            string UpdateModuleIdPath = Path.Combine(appIdPath, "ForceUpdateRecord");
            return ReadFileToDictStr2Str(UpdateModuleIdPath);
        }

        public static void WriteModuleForceUpdated(string module_id, string ver)
        {
            string updateRecord = Path.Combine(appIdPath, "ForceUpdateRecord");
            Dictionary<string, string> updateModuleId2ver = ReadFileToDictStr2Str(updateRecord);
            //这里直接替换就可以了
            updateModuleId2ver[module_id] = ver;
            WriteFileToDictStr2Str(updateRecord, updateModuleId2ver);
            AddSecurityControll2File(updateRecord);
        }

        private static Dictionary<string, string> ReadFileToDictStr2Str(string filePath)
        {
            Dictionary<string, string> updateModuleId2ver = new Dictionary<string, string>();
            if (File.Exists(filePath))
            {
                // 打开文件
                using (Stream fstream = File.OpenRead(filePath))
                {
                    using (StreamReader reader = new StreamReader(fstream, encoding))
                    {
                        string s = reader.ReadToEnd();
                        // A JSON "null" deserializes to null, and the ?? keeps the empty map in
                        // that case; malformed JSON throws to the caller.
                        updateModuleId2ver = JsonConvert.DeserializeObject<Dictionary<string, string>>(s) ?? updateModuleId2ver;
                    }
                }
            }
            return updateModuleId2ver;
        }
        private static void WriteFileToDictStr2Str(string filePath, Dictionary<string, string> updateModuleId2ver)
        {
            string newContent = JsonConvert.SerializeObject(updateModuleId2ver, Formatting.Indented);
            // WriteAllText replaces any existing content, so no separate delete is needed here.
            File.WriteAllText(filePath, newContent, encoding);
            AddSecurityControll2File(filePath);
        }


        /// <summary>
        /// With isupdate true, it stores the current local date as yyyy-MM-dd and returns false.
        /// Otherwise it returns true only when the stored date is today's date, and false when the
        /// file is missing.
        /// </summary>
        public static bool AutoPopUpRecord(bool isupdate = false)
        {
            bool popup = false;
            string filePath = Path.Combine(appIdPath, "AutoPopRecord");
            string recordDay;
            DateTime currentTime;
            if (isupdate)
            {
                currentTime = DateTime.Now;
                recordDay = currentTime.ToString("yyyy-MM-dd");
                File.WriteAllText(filePath, recordDay, encoding);
            }
            else if (File.Exists(filePath))
            {
                recordDay = File.ReadAllText(filePath, encoding);
                // The invariant culture keeps parsing independent of the user's locale; text in
                // any other shape throws FormatException.
                DateTime recordTime = DateTime.ParseExact(recordDay, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                currentTime = DateTime.Now;
                if (currentTime.Year == recordTime.Year && currentTime.Month == recordTime.Month && DateTime.Now.Day == recordTime.Day)
                {
                    popup = true;
                }
            }
            // Runs on every call; if the file was neither written nor already present, it does
            // nothing.
            AddSecurityControll2File(filePath);
            return popup;
        }

        public static Dictionary<string, ModuleUpgradeInfo> ReadModuleUpdatedInfoArg()
        {
            string UpdateModuleIdPath = Path.Combine(appIdPath, "Parameter");
            return ReadModuleUpgradeInfoDict(UpdateModuleIdPath);
        }

        public static string WriteWebModuleUpdatedInfoArg(Dictionary<string, ModuleUpgradeInfo> moduleId2UpgradeInfo)
        {
            string moduleId2UpgradeInfoFile = Path.Combine(appIdPath, "Parameter");
            WriteModuleUpgradeInfoDict(moduleId2UpgradeInfoFile, moduleId2UpgradeInfo);
            // Returns the full path of the written Parameter file.
            return moduleId2UpgradeInfoFile;
        }

        public static Dictionary<string, ModuleUpgradeInfo> ReadWebModuleUpdatedInfo()
        {
            string path = Path.Combine(appIdPath, "Response");
            return ReadModuleUpgradeInfoDict(path);
        }
        public static void WriteWebModuleUpdatedInfo(JArray modules)
        {
            //写入
            Dictionary<string, ModuleUpgradeInfo> moduleId2UpgradeInfo = new Dictionary<string, ModuleUpgradeInfo>();

            // Each element must be a JSON object, which ToObject maps onto ModuleUpgradeInfo. A
            // later entry with the same module_id overwrites an earlier one, and the file is
            // rewritten even when the array is empty.
            foreach (JObject module in modules)
            {
                ModuleUpgradeInfo moduleInfo = module.ToObject<ModuleUpgradeInfo>();
                moduleId2UpgradeInfo[moduleInfo.module_id] = moduleInfo;
            }
            string web_module_file = Path.Combine(appIdPath, "Response");
            WriteModuleUpgradeInfoDict(web_module_file, moduleId2UpgradeInfo);
        }


        private static Dictionary<string, ModuleUpgradeInfo> ReadModuleUpgradeInfoDict(string filePath)
        {
            Dictionary<string, ModuleUpgradeInfo> moduleId2UpgradeInfo = new Dictionary<string, ModuleUpgradeInfo>();
            if (File.Exists(filePath))
            {
                // 打开文件
                using (Stream fstream = File.OpenRead(filePath))
                {
                    using (StreamReader reader = new StreamReader(fstream, encoding))
                    {
                        string s = reader.ReadToEnd();
                        moduleId2UpgradeInfo = JsonConvert.DeserializeObject<Dictionary<string, ModuleUpgradeInfo>>(s) ?? moduleId2UpgradeInfo;
                    }
                }
            }
            return moduleId2UpgradeInfo;

        }

        private static void WriteModuleUpgradeInfoDict(string filePath, Dictionary<string, ModuleUpgradeInfo> moduleId2UpgradeInfo)
        {

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // FileShare.ReadWrite lets other handles read or write the file while it is being
            // written.
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 4096))
            {
                fs.Seek(0, SeekOrigin.Begin);
                string jsonWebResponse = JsonConvert.SerializeObject(moduleId2UpgradeInfo, Formatting.Indented);
                // Disposing the writer flushes the JSON and also closes fs.
                using (StreamWriter writer = new StreamWriter(fs, encoding))
                {
                    writer.Write(jsonWebResponse);
                }
            }
            AddSecurityControll2File(filePath);
        }

        /// <summary>
        /// 读取GUI输入参数
        /// </summary>
        /// <returns>返回磁盘上保存的参数</returns>
        public static DisplayParameters ReadDisplayParameters()
        {
            string path = Path.Combine(appIdPath, "Display");
            // A new DisplayParameters supplies the defaults when the file is missing or holds a
            // JSON null.
            DisplayParameters parameters = new DisplayParameters();
            if (File.Exists(path))
            {
                // 打开文件
                using (Stream fstream = File.OpenRead(path))
                {
                    using (StreamReader reader = new StreamReader(fstream, encoding))
                    {
                        string s = reader.ReadToEnd();
                        parameters = JsonConvert.DeserializeObject<DisplayParameters>(s) ?? parameters;
                    }
                }
            }
            return parameters;
        }


        /// <summary>
        /// 写入GUI参数到运行目录
        /// </summary>
        /// <param name="parameters">GUI输出参数</param>
        /// <returns>返回Display文件地址</returns>
        public static string WriteDisplayParameters(DisplayParameters parameters)
        {
            // Replaces the Display file with the indented JSON of parameters, grants the current
            // user full control, and returns the file's full path.
            string path = Path.Combine(appIdPath, "Display");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            string param = JsonConvert.SerializeObject(parameters, Formatting.Indented);
            File.WriteAllText(path, param, encoding);
            AddSecurityControll2File(path);
            return path;
        }
    }
}
