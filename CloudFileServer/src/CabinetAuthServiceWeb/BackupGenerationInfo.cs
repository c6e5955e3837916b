namespace CloudFileServer.CabinetAuthServiceWeb {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BackupGenerationInfo", Namespace="http://schemas.datacontract.org/2004/07/CloudFileServer.CabinetAuthServiceWeb")]
    public partial class BackupGenerationInfo : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ConnectionString { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime StartDateTime { get; set; }
    }
}
