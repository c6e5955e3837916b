#pragma warning disable 1591

namespace CloudFileServer.VersionCheckServiceWeb {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class VersionCheckServiceClient : System.ServiceModel.ClientBase<CloudFileServer.VersionCheckServiceWeb.IVersionCheckService>, CloudFileServer.VersionCheckServiceWeb.IVersionCheckService {
        /// <remarks/>
        public VersionCheckServiceClient() {
        }
        
        /// <remarks/>
        public VersionCheckServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public VersionCheckServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public VersionCheckServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public VersionCheckServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public string GetUserVersion() {
            return base.Channel.GetUserVersion();
        }
        
        /// <remarks/>
        public string GetManagerVersion() {
            return base.Channel.GetManagerVersion();
        }
    }
}
#pragma warning restore 1591
