namespace CloudFileServer.VersionCheckServiceWeb {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="VersionCheckServiceWeb.IVersionCheckService")]
    public interface IVersionCheckService {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionCheckService/GetUserVersion", ReplyAction="http://tempuri.org/IVersionCheckService/GetUserVersionResponse")]
        string GetUserVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionCheckService/GetManagerVersion", ReplyAction="http://tempuri.org/IVersionCheckService/GetManagerVersionResponse")]
        string GetManagerVersion();
    }
}
