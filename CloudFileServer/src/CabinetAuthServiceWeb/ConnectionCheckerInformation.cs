namespace CloudFileServer.CabinetAuthServiceWeb {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConnectionCheckerInformation", Namespace="http://schemas.datacontract.org/2004/07/CloudFileServer.CabinetAuthServiceWeb")]
    public partial class ConnectionCheckerInformation : object {
    }
}
