namespace CloudFileServer.CabinetAuthServiceWeb {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CabinetAuthServiceClient : System.ServiceModel.ClientBase<ICabinetAuthService>, ICabinetAuthService {
        
        public CabinetAuthServiceClient() {
        }
        
        public CabinetAuthServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CabinetAuthServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CabinetAuthServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CabinetAuthServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public LoginInfoUser LoginUser(string companyCode, string userId, string password, string[] macAddresses, bool isSso, string computerDomainName) {
            return base.Channel.LoginUser(companyCode, userId, password, macAddresses, isSso, computerDomainName);
        }
        
        public LoginInfoManage LoginManage(string companyCode, string userId, string password, string[] macAddresses) {
            return base.Channel.LoginManage(companyCode, userId, password, macAddresses);
        }
        
        public bool LockAccount(string companyCode, string userId) {
            return base.Channel.LockAccount(companyCode, userId);
        }
        
        public void InsertDiagnosticErrorLog(string message) {
            base.Channel.InsertDiagnosticErrorLog(message);
        }
        
        public ConnectionCheckerInformation GetConnectionCheckerInformation() {
            return base.Channel.GetConnectionCheckerInformation();
        }
        
        public void SaveConnectionCheckerResult(string connectedFqdn, string connectedIpAddress, bool isAccessibleTable, string errorMessageForTable, bool isAccessibleBlob, string errorMessageForBlob, bool isAccessibleManual, string errorMessageForManual, string userId) {
            base.Channel.SaveConnectionCheckerResult(connectedFqdn, connectedIpAddress, isAccessibleTable, errorMessageForTable, isAccessibleBlob, errorMessageForBlob, isAccessibleManual, errorMessageForManual, userId);
        }
        
        public LoginInfoBackup LoginBackup(string companyCode, string userId, string password, string[] macAddresses, bool isSso, string computerDomainName) {
            return base.Channel.LoginBackup(companyCode, userId, password, macAddresses, isSso, computerDomainName);
        }
    }
}
