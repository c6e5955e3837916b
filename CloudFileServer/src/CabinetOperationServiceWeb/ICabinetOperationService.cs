namespace CloudFileServer.CabinetOperationServiceWeb {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="", ConfigurationName="CabinetOperationServiceWeb.ICabinetOperationService")]
    public interface ICabinetOperationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetOperationService/GetCryptPassword", ReplyAction="urn:ICabinetOperationService/GetCryptPasswordResponse")]
        string GetCryptPassword(string companyCode);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ICabinetOperationService/GetCryptPassword", ReplyAction="urn:ICabinetOperationService/GetCryptPasswordResponse")]
        System.IAsyncResult BeginGetCryptPassword(string companyCode, System.AsyncCallback callback, object asyncState);
        
        string EndGetCryptPassword(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetOperationService/UpdateSize", ReplyAction="urn:ICabinetOperationService/UpdateSizeResponse")]
        void UpdateSize(string companyCode);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ICabinetOperationService/UpdateSize", ReplyAction="urn:ICabinetOperationService/UpdateSizeResponse")]
        System.IAsyncResult BeginUpdateSize(string companyCode, System.AsyncCallback callback, object asyncState);
        
        void EndUpdateSize(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetOperationService/ServerUtcNow", ReplyAction="urn:ICabinetOperationService/ServerUtcNowResponse")]
        System.DateTime ServerUtcNow();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ICabinetOperationService/ServerUtcNow", ReplyAction="urn:ICabinetOperationService/ServerUtcNowResponse")]
        System.IAsyncResult BeginServerUtcNow(System.AsyncCallback callback, object asyncState);
        
        System.DateTime EndServerUtcNow(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetOperationService/GetCryptPasswordSpecifyAccountName", ReplyAction="urn:ICabinetOperationService/GetCryptPasswordSpecifyAccountNameResponse")]
        string GetCryptPasswordSpecifyAccountName(string companyCode, string accountName);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ICabinetOperationService/GetCryptPasswordSpecifyAccountName", ReplyAction="urn:ICabinetOperationService/GetCryptPasswordSpecifyAccountNameResponse")]
        System.IAsyncResult BeginGetCryptPasswordSpecifyAccountName(string companyCode, string accountName, System.AsyncCallback callback, object asyncState);
        
        string EndGetCryptPasswordSpecifyAccountName(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ICabinetOperationService/IsAvailableBackupStorage", ReplyAction="urn:ICabinetOperationService/IsAvailableBackupStorageResponse")]
        bool IsAvailableBackupStorage(string accountName);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ICabinetOperationService/IsAvailableBackupStorage", ReplyAction="urn:ICabinetOperationService/IsAvailableBackupStorageResponse")]
        System.IAsyncResult BeginIsAvailableBackupStorage(string accountName, System.AsyncCallback callback, object asyncState);
        
        bool EndIsAvailableBackupStorage(System.IAsyncResult result);
    }
}
