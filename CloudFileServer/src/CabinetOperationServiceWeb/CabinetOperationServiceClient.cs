namespace CloudFileServer.CabinetOperationServiceWeb {
    using System;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CabinetOperationServiceClient : System.ServiceModel.ClientBase<ICabinetOperationService>, ICabinetOperationService {
        
        private BeginOperationDelegate onBeginGetCryptPasswordDelegate;
        
        private EndOperationDelegate onEndGetCryptPasswordDelegate;
        
        private System.Threading.SendOrPostCallback onGetCryptPasswordCompletedDelegate;
        
        private BeginOperationDelegate onBeginUpdateSizeDelegate;
        
        private EndOperationDelegate onEndUpdateSizeDelegate;
        
        private System.Threading.SendOrPostCallback onUpdateSizeCompletedDelegate;
        
        private BeginOperationDelegate onBeginServerUtcNowDelegate;
        
        private EndOperationDelegate onEndServerUtcNowDelegate;
        
        private System.Threading.SendOrPostCallback onServerUtcNowCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCryptPasswordSpecifyAccountNameDelegate;
        
        private EndOperationDelegate onEndGetCryptPasswordSpecifyAccountNameDelegate;
        
        private System.Threading.SendOrPostCallback onGetCryptPasswordSpecifyAccountNameCompletedDelegate;
        
        private BeginOperationDelegate onBeginIsAvailableBackupStorageDelegate;
        
        private EndOperationDelegate onEndIsAvailableBackupStorageDelegate;
        
        private System.Threading.SendOrPostCallback onIsAvailableBackupStorageCompletedDelegate;
        
        public CabinetOperationServiceClient() {
        }
        
        public CabinetOperationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CabinetOperationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CabinetOperationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CabinetOperationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetCryptPasswordCompletedEventArgs> GetCryptPasswordCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> UpdateSizeCompleted;
        
        public event System.EventHandler<ServerUtcNowCompletedEventArgs> ServerUtcNowCompleted;
        
        public event System.EventHandler<GetCryptPasswordSpecifyAccountNameCompletedEventArgs> GetCryptPasswordSpecifyAccountNameCompleted;
        
        public event System.EventHandler<IsAvailableBackupStorageCompletedEventArgs> IsAvailableBackupStorageCompleted;
        
        public string GetCryptPassword(string companyCode) {
            return base.Channel.GetCryptPassword(companyCode);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetCryptPassword(string companyCode, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCryptPassword(companyCode, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndGetCryptPassword(System.IAsyncResult result) {
            return base.Channel.EndGetCryptPassword(result);
        }
        
        private System.IAsyncResult OnBeginGetCryptPassword(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string companyCode = ((string)(inValues[0]));
            return this.BeginGetCryptPassword(companyCode, callback, asyncState);
        }
        
        private object[] OnEndGetCryptPassword(System.IAsyncResult result) {
            string retVal = this.EndGetCryptPassword(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCryptPasswordCompleted(object state) {
            if ((this.GetCryptPasswordCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCryptPasswordCompleted(this, new GetCryptPasswordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCryptPasswordAsync(string companyCode) {
            this.GetCryptPasswordAsync(companyCode, null);
        }
        
        public void GetCryptPasswordAsync(string companyCode, object userState) {
            if ((this.onBeginGetCryptPasswordDelegate == null)) {
                this.onBeginGetCryptPasswordDelegate = new BeginOperationDelegate(this.OnBeginGetCryptPassword);
            }
            if ((this.onEndGetCryptPasswordDelegate == null)) {
                this.onEndGetCryptPasswordDelegate = new EndOperationDelegate(this.OnEndGetCryptPassword);
            }
            if ((this.onGetCryptPasswordCompletedDelegate == null)) {
                this.onGetCryptPasswordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCryptPasswordCompleted);
            }
            base.InvokeAsync(this.onBeginGetCryptPasswordDelegate, new object[] {
                        companyCode}, this.onEndGetCryptPasswordDelegate, this.onGetCryptPasswordCompletedDelegate, userState);
        }
        
        public void UpdateSize(string companyCode) {
            base.Channel.UpdateSize(companyCode);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUpdateSize(string companyCode, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateSize(companyCode, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndUpdateSize(System.IAsyncResult result) {
            base.Channel.EndUpdateSize(result);
        }
        
        private System.IAsyncResult OnBeginUpdateSize(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string companyCode = ((string)(inValues[0]));
            return this.BeginUpdateSize(companyCode, callback, asyncState);
        }
        
        private object[] OnEndUpdateSize(System.IAsyncResult result) {
            this.EndUpdateSize(result);
            return null;
        }
        
        private void OnUpdateSizeCompleted(object state) {
            if ((this.UpdateSizeCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdateSizeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpdateSizeAsync(string companyCode) {
            this.UpdateSizeAsync(companyCode, null);
        }
        
        public void UpdateSizeAsync(string companyCode, object userState) {
            if ((this.onBeginUpdateSizeDelegate == null)) {
                this.onBeginUpdateSizeDelegate = new BeginOperationDelegate(this.OnBeginUpdateSize);
            }
            if ((this.onEndUpdateSizeDelegate == null)) {
                this.onEndUpdateSizeDelegate = new EndOperationDelegate(this.OnEndUpdateSize);
            }
            if ((this.onUpdateSizeCompletedDelegate == null)) {
                this.onUpdateSizeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateSizeCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateSizeDelegate, new object[] {
                        companyCode}, this.onEndUpdateSizeDelegate, this.onUpdateSizeCompletedDelegate, userState);
        }
        
        public System.DateTime ServerUtcNow() {
            return base.Channel.ServerUtcNow();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginServerUtcNow(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginServerUtcNow(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.DateTime EndServerUtcNow(System.IAsyncResult result) {
            return base.Channel.EndServerUtcNow(result);
        }
        
        private System.IAsyncResult OnBeginServerUtcNow(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginServerUtcNow(callback, asyncState);
        }
        
        private object[] OnEndServerUtcNow(System.IAsyncResult result) {
            System.DateTime retVal = this.EndServerUtcNow(result);
            return new object[] {
                    retVal};
        }
        
        private void OnServerUtcNowCompleted(object state) {
            if ((this.ServerUtcNowCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ServerUtcNowCompleted(this, new ServerUtcNowCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ServerUtcNowAsync() {
            this.ServerUtcNowAsync(null);
        }
        
        public void ServerUtcNowAsync(object userState) {
            if ((this.onBeginServerUtcNowDelegate == null)) {
                this.onBeginServerUtcNowDelegate = new BeginOperationDelegate(this.OnBeginServerUtcNow);
            }
            if ((this.onEndServerUtcNowDelegate == null)) {
                this.onEndServerUtcNowDelegate = new EndOperationDelegate(this.OnEndServerUtcNow);
            }
            if ((this.onServerUtcNowCompletedDelegate == null)) {
                this.onServerUtcNowCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnServerUtcNowCompleted);
            }
            base.InvokeAsync(this.onBeginServerUtcNowDelegate, null, this.onEndServerUtcNowDelegate, this.onServerUtcNowCompletedDelegate, userState);
        }
        
        public string GetCryptPasswordSpecifyAccountName(string companyCode, string accountName) {
            return base.Channel.GetCryptPasswordSpecifyAccountName(companyCode, accountName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetCryptPasswordSpecifyAccountName(string companyCode, string accountName, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCryptPasswordSpecifyAccountName(companyCode, accountName, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndGetCryptPasswordSpecifyAccountName(System.IAsyncResult result) {
            return base.Channel.EndGetCryptPasswordSpecifyAccountName(result);
        }
        
        private System.IAsyncResult OnBeginGetCryptPasswordSpecifyAccountName(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string companyCode = ((string)(inValues[0]));
            string accountName = ((string)(inValues[1]));
            return this.BeginGetCryptPasswordSpecifyAccountName(companyCode, accountName, callback, asyncState);
        }
        
        private object[] OnEndGetCryptPasswordSpecifyAccountName(System.IAsyncResult result) {
            string retVal = this.EndGetCryptPasswordSpecifyAccountName(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCryptPasswordSpecifyAccountNameCompleted(object state) {
            if ((this.GetCryptPasswordSpecifyAccountNameCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCryptPasswordSpecifyAccountNameCompleted(this, new GetCryptPasswordSpecifyAccountNameCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCryptPasswordSpecifyAccountNameAsync(string companyCode, string accountName) {
            this.GetCryptPasswordSpecifyAccountNameAsync(companyCode, accountName, null);
        }
        
        public void GetCryptPasswordSpecifyAccountNameAsync(string companyCode, string accountName, object userState) {
            if ((this.onBeginGetCryptPasswordSpecifyAccountNameDelegate == null)) {
                this.onBeginGetCryptPasswordSpecifyAccountNameDelegate = new BeginOperationDelegate(this.OnBeginGetCryptPasswordSpecifyAccountName);
            }
            if ((this.onEndGetCryptPasswordSpecifyAccountNameDelegate == null)) {
                this.onEndGetCryptPasswordSpecifyAccountNameDelegate = new EndOperationDelegate(this.OnEndGetCryptPasswordSpecifyAccountName);
            }
            if ((this.onGetCryptPasswordSpecifyAccountNameCompletedDelegate == null)) {
                this.onGetCryptPasswordSpecifyAccountNameCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCryptPasswordSpecifyAccountNameCompleted);
            }
            base.InvokeAsync(this.onBeginGetCryptPasswordSpecifyAccountNameDelegate, new object[] {
                        companyCode,
                        accountName}, this.onEndGetCryptPasswordSpecifyAccountNameDelegate, this.onGetCryptPasswordSpecifyAccountNameCompletedDelegate, userState);
        }
        
        public bool IsAvailableBackupStorage(string accountName) {
            return base.Channel.IsAvailableBackupStorage(accountName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginIsAvailableBackupStorage(string accountName, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsAvailableBackupStorage(accountName, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndIsAvailableBackupStorage(System.IAsyncResult result) {
            return base.Channel.EndIsAvailableBackupStorage(result);
        }
        
        private System.IAsyncResult OnBeginIsAvailableBackupStorage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string accountName = ((string)(inValues[0]));
            return this.BeginIsAvailableBackupStorage(accountName, callback, asyncState);
        }
        
        private object[] OnEndIsAvailableBackupStorage(System.IAsyncResult result) {
            bool retVal = this.EndIsAvailableBackupStorage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnIsAvailableBackupStorageCompleted(object state) {
            if ((this.IsAvailableBackupStorageCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.IsAvailableBackupStorageCompleted(this, new IsAvailableBackupStorageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void IsAvailableBackupStorageAsync(string accountName) {
            this.IsAvailableBackupStorageAsync(accountName, null);
        }
        
        public void IsAvailableBackupStorageAsync(string accountName, object userState) {
            if ((this.onBeginIsAvailableBackupStorageDelegate == null)) {
                this.onBeginIsAvailableBackupStorageDelegate = new BeginOperationDelegate(this.OnBeginIsAvailableBackupStorage);
            }
            if ((this.onEndIsAvailableBackupStorageDelegate == null)) {
                this.onEndIsAvailableBackupStorageDelegate = new EndOperationDelegate(this.OnEndIsAvailableBackupStorage);
            }
            if ((this.onIsAvailableBackupStorageCompletedDelegate == null)) {
                this.onIsAvailableBackupStorageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsAvailableBackupStorageCompleted);
            }
            base.InvokeAsync(this.onBeginIsAvailableBackupStorageDelegate, new object[] {
                        accountName}, this.onEndIsAvailableBackupStorageDelegate, this.onIsAvailableBackupStorageCompletedDelegate, userState);
        }
    }
}
#pragma warning restore 1591
