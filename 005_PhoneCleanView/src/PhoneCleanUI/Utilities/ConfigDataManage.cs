/*
 * Decides at startup which use level the program runs at, and which scan, clean and restore
 * actions each module may perform. OnStartupInitData asks ActivateManager whether the copy is
 * registered. If it is, the Pro path runs; otherwise the SoftwareData plist beside the executable
 * is read and a per-module permission list for Free or Demo is built. The level, window title and
 * list live on the one instance returned by CreateInstence, so OnStartupInitData must run before
 * FunctionExecuteVerfiy, FindAttachedLimit or VerifyIsOpenRegisterWindow give meaningful answers.
 * SoftwareModel and AttachedLimit are the plain records that list holds.
 */
using System;
using System.Collections.Generic;

using System.IO;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;
using PhoneCleanUI.Utilities;
using ToolsHelper.RegisterInfo;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// 管理使用等级。
    /// <para>E.g.:三种使用等级，试用，演示，完成</para>
    /// </summary>
    public class ConfigDataManage
    {
        /// <summary>
        /// Shared instance, created lazily by CreateInstence; every caller works on the same level,
        /// title and permission list.
        /// </summary>
        private static ConfigDataManage _instence;
        /// <summary>
        /// One entry per module, filled by CreateFreeUseConfig or CreateDemoUseConfig and emptied
        /// by CreateProUseConfig. Builders append rather than replace, so running one twice leaves
        /// duplicates, and lookups through List.Find only ever see the first match.
        /// </summary>
        private List<SoftwareModel> ConfigModelList = new List<SoftwareModel>();
        private UseLevelType _useLevel;
        private string _windowTitle = "";
        private string _configVersion = "";

        /// <summary>
        /// Returns the same instance on every call, creating it on the first.
        /// </summary>
        public static ConfigDataManage CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new ConfigDataManage();
                return _instence;
            }
            return _instence;
        }
        /// <summary>
        /// 功能使用等级
        /// <para>功能使用等级进行值设定，read/write访问权限</para>
        /// </summary>
        public UseLevelType UseLevel
        {
            get { return _useLevel; }
            set { _useLevel = value; }
        }
        /// <summary>
        /// 窗体标题
        /// <para>窗体标题进行值设定，read/write访问权限</para>
        /// </summary>
        public string WindowTitle
        {
            get { return _windowTitle; }
            set { _windowTitle = value; }
        }
        /// <summary>
        /// 软件版本号
        /// </summary>
        public string ConfigVersion
        {
            get { return _configVersion; }
            set { _configVersion = value; }
        }

        /// <summary>
        /// 程序加载时初始化数据。
        /// <para>E.g.：初始化功能使用等级</para>
        /// </summary>
        public void OnStartupInitData()
        {
            LogMessager.WriteInfo("--------PhoenClean Config Data Manage Start--------");

            // Registration is checked first: a registered copy gets the Pro config and the plist
            // is never read.
            ActivateManager activateManager = ActivateManager.CreateInstence();
            bool bActivate = activateManager.VerifySoftwareRegister();
            LogMessager.WriteInfo("PhoneClean - 3 Register:" + bActivate);
            if (!bActivate)
            {
                Dictionary<string, object> Dict = null;
                // Any exception while locating or parsing the plist is logged and treated like a
                // missing file, so startup falls through to CreateDefaultConfig instead of
                // failing.
                try
                {
                    string startupPath = ToolsHelpeView.GetStartupPath();
                    string path = Path.Combine(startupPath, "SoftwareData");
                    object plistResult = PListReadWrite.readPlist(path);
                    // A plist whose root is not a dictionary gives null here and takes the same
                    // default path as an unreadable file.
                    Dict = plistResult as Dictionary<string, object>;
                }
                catch (Exception ex)
                {
                    Dict = null;
                    LogMessager.WriteInfo("Init File Error! Exception:" + ex.Message);
                }
                if (Dict != null && Dict.Count > 0)
                {
                    if (Dict.ContainsKey("UseLevel"))
                    {
                        // A null value counts as Free. A string matching none of the three cases,
                        // such as "Trial", leaves UseLevel at whatever it already held, and that
                        // value is then passed to CreateSoftwareConfig.
                        string useLevel = Dict["UseLevel"] != null ? Dict["UseLevel"].ToString() : "Free";
                        switch (useLevel)
                        {
                            case "Free":
                                this.UseLevel = UseLevelType.Free;
                                break;
                            case "Demo":
                                this.UseLevel = UseLevelType.Demo;
                                break;
                            case "Pro":
                                this.UseLevel = UseLevelType.Pro;
                                break;
                        }
                    }
                    else
                    {
                        this.UseLevel = UseLevelType.Free;
                    }
                    // Without a Version key, ConfigVersion stays at its empty initial value; only
                    // the default path fills it from the language resources.
                    if (Dict.ContainsKey("Version"))
                    {
                        this.ConfigVersion = Dict["Version"] != null ? Dict["Version"].ToString() : "";
                    }
                    // Builds the list for the level just parsed. A Pro value here also clears the
                    // list and marks SoftwareInfo registered, even though the register check above
                    // returned false.
                    CreateSoftwareConfig(this.UseLevel);
                }
                else
                {
                    LogMessager.WriteInfo("Error 2:Init File Not Exist!");
                    // Reached for a missing, unreadable or empty plist: the level falls back to
                    // Free and the version comes from the "PhoneClean_Version" resource.
                    CreateDefaultConfig();
                }
            }
            else
            {//Pro.Code
                CreateProUseConfig();
            }
            LogMessager.WriteInfo("--------PhoenClean Config Data Manage End--------");
        }

        /// <summary>
        /// 判断是否打开注册提示窗口。
        /// <para>Pro（已注册）-用户为注册返回true</para>
        /// <para>Pro（未注册）-不提示</para>
        /// <para>Feww-不提示</para>
        /// <para>Demo-不提示</para>
        /// </summary>
        /// <returns>返回值：true（打开）；false（不打开）</returns>
        public bool VerifyIsOpenRegisterWindow()
        {
            // Returns true only when the activation manager reports not activated and the level is
            // Pro, e.g. a plist set to Pro on an unregistered copy; Free, Demo and any activated
            // copy give false.
            ActivateManager activateManager = ActivateManager.CreateInstence();
            if (!activateManager.IsActivate)
            {
                if (this.UseLevel == UseLevelType.Pro)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Each builder sets UseLevel and WindowTitle itself. A level outside these three cases
        /// builds nothing, so every later permission lookup returns false.
        /// </summary>
        private void CreateSoftwareConfig(UseLevelType useLevelType)
        {
            switch (useLevelType)
            {
                case UseLevelType.Free:
                    CreateFreeUseConfig();
                    break;
                case UseLevelType.Demo:
                    CreateDemoUseConfig();
                    break;
                case UseLevelType.Pro:
                    CreateProUseConfig();
                    break;
            }
        }
        private void CreateDefaultConfig()
        {
            this.ConfigVersion = LanguageResManager.GetResourceValue("PhoneClean_Version");
            CreateFreeUseConfig();
        }
        /// <summary>
        /// Free: Quick and Toolbox may scan and clean, and Deep may only scan. Restore has clean
        /// set but restore and scan left false. Toolbox also carries the PhotoCleanEvent limit, and
        /// the title becomes "PhoneClean Free" from the enum name.
        /// </summary>
        private void CreateFreeUseConfig()
        {
            this.UseLevel = UseLevelType.Free;
            this.WindowTitle = "PhoneClean " + UseLevelType.Free;
            SoftwareModel Quick = new SoftwareModel();
            Quick.FunctionName = FunctionType.Quick.ToString();
            Quick.IsCouldClean = true;
            Quick.IsCouldScan = true;
            ConfigModelList.Add(Quick);

            SoftwareModel Deep = new SoftwareModel();
            Deep.FunctionName = FunctionType.Deep.ToString();
            Deep.IsCouldClean = false;
            Deep.IsCouldScan = true;
            ConfigModelList.Add(Deep);

            SoftwareModel Toolbox = new SoftwareModel();
            Toolbox.FunctionName = FunctionType.Toolbox.ToString();
            Toolbox.IsCouldClean = true;
            Toolbox.IsCouldScan = true;
            Toolbox.AttachedLimitList = CreateToolboxLimit();
            ConfigModelList.Add(Toolbox);

            SoftwareModel Restore = new SoftwareModel();
            Restore.FunctionName = FunctionType.Restore.ToString();
            Restore.IsCouldClean = true;
            Restore.IsCouldRestore = false;
            ConfigModelList.Add(Restore);
        }
        /// <summary>
        /// Demo: Quick, Deep and Toolbox may scan, but none may clean or restore; Restore gets
        /// nothing. Toolbox still carries the PhotoCleanEvent limit, and the title becomes
        /// "PhoneClean Demo".
        /// </summary>
        private void CreateDemoUseConfig()
        {
            this.UseLevel = UseLevelType.Demo;
            this.WindowTitle = "PhoneClean " + UseLevelType.Demo;

            SoftwareModel Quick = new SoftwareModel();
            Quick.FunctionName = FunctionType.Quick.ToString();
            Quick.IsCouldClean = false;
            Quick.IsCouldScan = true;
            ConfigModelList.Add(Quick);

            SoftwareModel Deep = new SoftwareModel();
            Deep.FunctionName = FunctionType.Deep.ToString();
            Deep.IsCouldClean = false;
            Deep.IsCouldScan = true;
            ConfigModelList.Add(Deep);

            SoftwareModel Toolbox = new SoftwareModel();
            Toolbox.FunctionName = FunctionType.Toolbox.ToString();
            Toolbox.IsCouldClean = false;
            Toolbox.IsCouldScan = true;
            Toolbox.AttachedLimitList = CreateToolboxLimit();
            ConfigModelList.Add(Toolbox);

            SoftwareModel Restore = new SoftwareModel();
            Restore.FunctionName = FunctionType.Restore.ToString();
            Restore.IsCouldClean = false;
            Restore.IsCouldRestore = false;
            ConfigModelList.Add(Restore);
        }
        /// <summary>
        /// Pro keeps no per-module entries: the list is cleared and SoftwareInfo is flagged
        /// registered. With the list empty, FunctionExecuteVerfiy returns true only through the
        /// activation check, and FindAttachedLimit returns false.
        /// </summary>
        public void CreateProUseConfig()
        {
            this.UseLevel = UseLevelType.Pro;
            this.WindowTitle = "PhoneClean " + UseLevelType.Pro;
            if (ConfigModelList.Count > 0)
            {
                ConfigModelList.Clear();
            }

            SoftwareInfo info = SoftwareInfo.getInstence();
            info.IsRegister = true;
        }
        /// <summary>
        /// Feww使用等级，需要限制项创建，如有需要限制的项，此方法依据限制的项进行创建
        /// </summary>
        private List<AttachedLimit> CreateToolboxLimit()
        {
            List<AttachedLimit> limits = new List<AttachedLimit>();
            AttachedLimit limit = new AttachedLimit();
            limit.FunctionName = "PhotoCleanEvent";
            limit.IsLimit = true;
            // The limit is the only entry in a fresh list, so under Free or Demo
            // FindAttachedLimit(Toolbox, "PhotoCleanEvent") returns true.
            limits.Insert(0, limit);

            return limits;
        }

        /// <summary>
        /// 验证功能是否进行执行（运行）
        /// </summary>
        public bool FunctionExecuteVerfiy(FunctionType functionType, VerifyType executeType)
        {
            // An activated copy is allowed everything without consulting the list. Otherwise the
            // per-module entry decides: under Free, (Deep, Clean) gives false and (Deep, Scan)
            // gives true.
            ActivateManager activateManager = ActivateManager.CreateInstence();
            bool bIsPro = activateManager.IsActivate;
            if (bIsPro)
            {
                return bIsPro;
            }
            return FindConfigModelList(functionType, executeType);
        }

        /// <summary>
        /// 模块的具体的扫描，恢复，删除是否可执行
        /// </summary>
        private bool FindConfigModelList(FunctionType functionType, VerifyType executeType)
        {
            bool bResult = false;
            // An empty list (Pro, or no builder run yet), an unlisted module or an unhandled
            // VerifyType all give false.
            if (ConfigModelList.Count > 0)
            {
                SoftwareModel model = ConfigModelList.Find(c => c.FunctionName == functionType.ToString());
                if (model != null)
                {
                    switch (executeType)
                    {
                        case VerifyType.Clean:
                            bResult = model.IsCouldClean;
                            break;
                        case VerifyType.Scan:
                            bResult = model.IsCouldScan;
                            break;
                        case VerifyType.Restore:
                            bResult = model.IsCouldRestore;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    bResult = false;
                }
            }
            return bResult;
        }

        /// <summary>
        /// 验证是否受限制。
        /// <para>提示：工具箱模块，主要是限制，删除，查看</para>
        /// </summary>
        /// <param name="functionName">方法名</param>
        /// <returns>返回值：true（受限制）；false（不受限制）</returns>
        public bool FindAttachedLimit(FunctionType functionType, string functionName)
        {
            bool bResult = false;
            if (ConfigModelList.Count > 0)
            {
                // Returns IsLimit of the first limit whose name matches. An empty list, a module
                // without a limit list or an unmatched name all count as not restricted (false).
                SoftwareModel model = ConfigModelList.Find(c => c.FunctionName == functionType.ToString());
                if (model != null && model.AttachedLimitList!=null)
                {
                    AttachedLimit limit = model.AttachedLimitList.Find(a => a.FunctionName == functionName);
                    if (limit != null)
                    {
                        return limit.IsLimit;
                    }
                }
                
            }
            return bResult;
        }
    }

    /// <summary>
    /// Permission record for one module, matched by the enum name stored in FunctionName. Every
    /// flag starts false and AttachedLimitList starts null, so any action a builder does not enable
    /// stays denied.
    /// </summary>
    public class SoftwareModel
    {
        private string _functionName = FunctionType.Quick.ToString();
        private bool _isCouldScan;
        private bool _isCouldClean;
        private bool _isCouldRestore;
        private List<AttachedLimit> _attachedLimitList;
        public string FunctionName
        {
            get { return _functionName; }
            set { _functionName = value; }
        }
        public bool IsCouldScan
        {
            get { return _isCouldScan; }
            set { _isCouldScan = value; }
        }
        public bool IsCouldClean
        {
            get { return _isCouldClean; }
            set { _isCouldClean = value; }
        }
        public bool IsCouldRestore
        {
            get { return _isCouldRestore; }
            set { _isCouldRestore = value; }
        }
        public List<AttachedLimit> AttachedLimitList
        {
            get { return _attachedLimitList; }
            set { _attachedLimitList = value; }
        }
    }

    /// <summary>
    /// Named sub-feature restriction inside a module; IsLimit true means FindAttachedLimit reports
    /// that feature as restricted.
    /// </summary>
    public class AttachedLimit
    {
        private string _functionName = FunctionType.Quick.ToString();
        private bool isLimit;
        public string FunctionName
        {
            get { return _functionName; }
            set { _functionName = value; }
        }
        public bool IsLimit { get { return isLimit; } set { isLimit = value; } }
    }
}
