namespace CloudFileServer.CabinetAuthServiceWeb {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LoginInfoUser", Namespace="http://schemas.datacontract.org/2004/07/CloudFileServer.CabinetAuthServiceWeb")]
    public partial class LoginInfoUser : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LoginUser LoginUser { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ConnectionString { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Username { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Password { get; set; }
    }
}
