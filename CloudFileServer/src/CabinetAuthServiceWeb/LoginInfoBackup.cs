namespace CloudFileServer.CabinetAuthServiceWeb {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LoginInfoBackup", Namespace="http://schemas.datacontract.org/2004/07/CloudFileServer.CabinetAuthServiceWeb")]
    public partial class LoginInfoBackup : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LoginInfoUser LoginInfoUser { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public BackupGenerationInfo[] BackupGenerationInfos { get; set; }
    }
}
