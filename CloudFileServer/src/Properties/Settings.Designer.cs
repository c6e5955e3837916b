namespace CloudFileServer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int ApplicationRetryCount {
            get {
                return ((int)(this["ApplicationRetryCount"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int ApplicationRetryWaitSecond {
            get {
                return ((int)(this["ApplicationRetryWaitSecond"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("768")]
        public double BaseWindowInitHeight {
            get {
                return ((double)(this["BaseWindowInitHeight"]));
            }
            set {
                this["BaseWindowInitHeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double BaseWindowInitLeft {
            get {
                return ((double)(this["BaseWindowInitLeft"]));
            }
            set {
                this["BaseWindowInitLeft"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double BaseWindowInitTop {
            get {
                return ((double)(this["BaseWindowInitTop"]));
            }
            set {
                this["BaseWindowInitTop"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public double BaseWindowInitWidth {
            get {
                return ((double)(this["BaseWindowInitWidth"]));
            }
            set {
                this["BaseWindowInitWidth"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>con</string>\r\n  <string>prn</string>\r\n  <string>aux</string>\r\n  <string>nul</string>\r\n  <string>com1</string>\r\n  <string>com2</string>\r\n  <string>com3</string>\r\n  <string>com4</string>\r\n  <string>com5</string>\r\n  <string>com6</string>\r\n  <string>com7</string>\r\n  <string>com8</string>\r\n  <string>com9</string>\r\n  <string>lpt1</string>\r\n  <string>lpt2</string>\r\n  <string>lpt3</string>\r\n  <string>lpt4</string>\r\n  <string>lpt5</string>\r\n  <string>lpt6</string>\r\n  <string>lpt7</string>\r\n  <string>lpt8</string>\r\n  <string>lpt9</string>\r\n</ArrayOfString>")]
        public string[] CantBeUsedFileName {
            get {
                return ((string[])(this["CantBeUsedFileName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int CloudBlobClientRetryPolicyCount {
            get {
                return ((int)(this["CloudBlobClientRetryPolicyCount"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int CloudBlobClientRetryPolicyWaitSecond {
            get {
                return ((int)(this["CloudBlobClientRetryPolicyWaitSecond"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int CloudTableClientRetryPolicyCount {
            get {
                return ((int)(this["CloudTableClientRetryPolicyCount"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int CloudTableClientRetryPolicyWaitSecond {
            get {
                return ((int)(this["CloudTableClientRetryPolicyWaitSecond"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int CloudTableExecuteBatchMax {
            get {
                return ((int)(this["CloudTableExecuteBatchMax"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C001")]
        public string CompanyCode {
            get {
                return ((string)(this["CompanyCode"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DebugLogging {
            get {
                return ((bool)(this["DebugLogging"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("mCompany")]
        public string DefaultCompanyPartitionKey {
            get {
                return ((string)(this["DefaultCompanyPartitionKey"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int ExportMaxThreadCount {
            get {
                return ((int)(this["ExportMaxThreadCount"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ExportOverwrite {
            get {
                return ((bool)(this["ExportOverwrite"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExportPath {
            get {
                return ((string)(this["ExportPath"]));
            }
            set {
                this["ExportPath"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsLimitationOperationWhileThreadProcessing {
            get {
                return ((bool)(this["IsLimitationOperationWhileThreadProcessing"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PasswordForProxy {
            get {
                return ((string)(this["PasswordForProxy"]));
            }
            set {
                this["PasswordForProxy"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("^(?=.*[A-Za-z])(?=.*[0-9]).{8,}$")]
        public string PasswordRegexPattern1 {
            get {
                return ((string)(this["PasswordRegexPattern1"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])(?=.*[^A-Za-z0-9]).{8,}$")]
        public string PasswordRegexPattern2 {
            get {
                return ((string)(this["PasswordRegexPattern2"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProxyCredentialType {
            get {
                return ((int)(this["ProxyCredentialType"]));
            }
            set {
                this["ProxyCredentialType"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60000")]
        public double UpdateManageTimeSpan {
            get {
                return ((double)(this["UpdateManageTimeSpan"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CabinetAuthService.svc")]
        public string UriAddressCabinetAuthServiceName {
            get {
                return ((string)(this["UriAddressCabinetAuthServiceName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CabinetOperationService.svc")]
        public string UriAddressCabinetOperationServiceName {
            get {
                return ((string)(this["UriAddressCabinetOperationServiceName"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UriAddressForApplication {
            get {
                return ((string)(this["UriAddressForApplication"]));
            }
            set {
                this["UriAddressForApplication"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8733/")]
        public string UriAddressForLocalReleaseBuild {
            get {
                return ((string)(this["UriAddressForLocalReleaseBuild"]));
            }
            set {
                this["UriAddressForLocalReleaseBuild"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection UriAddressListForApplication {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["UriAddressListForApplication"]));
            }
            set {
                this["UriAddressListForApplication"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VersionCheckService.svc")]
        public string UriAddressVersionCheckServiceName {
            get {
                return ((string)(this["UriAddressVersionCheckServiceName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("^[0-9A-Za-z._@-]+$")]
        public string UserIdRegex {
            get {
                return ((string)(this["UserIdRegex"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserNameForProxy {
            get {
                return ((string)(this["UserNameForProxy"]));
            }
            set {
                this["UserNameForProxy"] = value;
            }
        }
    }
}
