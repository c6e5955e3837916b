namespace CloudFileServer.CabinetAuthServiceWeb {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LoginUser", Namespace="http://schemas.datacontract.org/2004/07/CloudFileServer.CabinetAuthServiceWeb")]
    public partial class LoginUser : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyCode { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SessionId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool LoginStatus { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CfsCommon.Data.LoginStatusCode LoginStatusCode { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AccountLockCount { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] AuthCabinetCode { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SnapshotFlag { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BackupFlag { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TwoFactorAuthFlag { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TwoFactorSecret { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PasswordCheckPattern { get; set; }
    }
}
