namespace CloudFileServer.CabinetAuthServiceWeb {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="", ConfigurationName="CabinetAuthServiceWeb.ICabinetAuthService")]
    public interface ICabinetAuthService {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetAuthService/LoginUser", ReplyAction="urn:ICabinetAuthService/LoginUserResponse")]
        CloudFileServer.CabinetAuthServiceWeb.LoginInfoUser LoginUser(string companyCode, string userId, string password, string[] macAddresses, bool isSso, string computerDomainName);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetAuthService/LoginManage", ReplyAction="urn:ICabinetAuthService/LoginManageResponse")]
        CloudFileServer.CabinetAuthServiceWeb.LoginInfoManage LoginManage(string companyCode, string userId, string password, string[] macAddresses);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetAuthService/LockAccount", ReplyAction="urn:ICabinetAuthService/LockAccountResponse")]
        bool LockAccount(string companyCode, string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetAuthService/InsertDiagnosticErrorLog", ReplyAction="urn:ICabinetAuthService/InsertDiagnosticErrorLogResponse")]
        void InsertDiagnosticErrorLog(string message);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetAuthService/GetConnectionCheckerInformation", ReplyAction="urn:ICabinetAuthService/GetConnectionCheckerInformationResponse")]
        CloudFileServer.CabinetAuthServiceWeb.ConnectionCheckerInformation GetConnectionCheckerInformation();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetAuthService/SaveConnectionCheckerResult", ReplyAction="urn:ICabinetAuthService/SaveConnectionCheckerResultResponse")]
        void SaveConnectionCheckerResult(string connectedFqdn, string connectedIpAddress, bool isAccessibleTable, string errorMessageForTable, bool isAccessibleBlob, string errorMessageForBlob, bool isAccessibleManual, string errorMessageForManual, string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetAuthService/LoginBackup", ReplyAction="urn:ICabinetAuthService/LoginBackupResponse")]
        CloudFileServer.CabinetAuthServiceWeb.LoginInfoBackup LoginBackup(string companyCode, string userId, string password, string[] macAddresses, bool isSso, string computerDomainName);
    }
}
