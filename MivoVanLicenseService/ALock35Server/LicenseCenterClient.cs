#pragma warning disable 1591

namespace ALock35Server {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class LicenseCenterClient : System.ServiceModel.ClientBase<ALock35Server.ILicenseCenter>, ALock35Server.ILicenseCenter {
        
        public LicenseCenterClient() {
        }
        
        public LicenseCenterClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LicenseCenterClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicenseCenterClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicenseCenterClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Delegate-Method der <see cref="ILicenseCenter.RegisterDorroLorInstallation"/>.
        /// </summary>    
        /// <returns>
        /// This function returns an <see cref="System.Int32"/>.
        /// </returns>
        public int RegisterDorroLorInstallation(string activationPassword, string hardwareKeyToRegiser) {
            return base.Channel.RegisterDorroLorInstallation(activationPassword, hardwareKeyToRegiser);
        }
        
        /// <summary>
        /// Delegate-Method der <see cref="ILicenseCenter.GetNewLicense"/>.
        /// </summary>    
        /// <returns>
        /// This function returns an <see cref="System.Int32"/>.
        /// </returns>
        public int GetNewLicense(out string newLicense, string registeredHardwareKey) {
            return base.Channel.GetNewLicense(out newLicense, registeredHardwareKey);
        }
        
        /// <summary>
        /// Delegate-Method der <see cref="ILicenseCenter.GetNewLicense2"/>.
        /// </summary>    
        /// <returns>
        /// This function returns an <see cref="System.Int32"/>.
        /// </returns>
        public int GetNewLicense2(out string newLicense, string registeredHardwareKey, string clientInfo) {
            return base.Channel.GetNewLicense2(out newLicense, registeredHardwareKey, clientInfo);
        }
        
        /// <summary>
        /// Delegate-Method der <see cref="ILicenseCenter.GetNewLicense3"/>.
        /// </summary>    
        /// <returns>
        /// This function returns an <see cref="System.Int32"/>.
        /// </returns>
        public int GetNewLicense3(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3) {
            return base.Channel.GetNewLicense3(out newLicense, registeredHardwareKey, clientInfo, clientInfo2, clientInfo3);
        }
        
        /// <summary>
        /// Delegate-Method der <see cref="ILicenseCenter.GetNewLicense4"/>.
        /// </summary>    
        /// <returns>
        /// This function returns an <see cref="System.Int32"/>.
        /// </returns>
        public int GetNewLicense4(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3, string clientInfo4) {
            return base.Channel.GetNewLicense4(out newLicense, registeredHardwareKey, clientInfo, clientInfo2, clientInfo3, clientInfo4);
        }
        
        /// <summary>
        /// Delegate-Method der <see cref="ILicenseCenter.GetNewLicense5"/>.
        /// </summary>    
        /// <returns>
        /// This function returns an <see cref="System.Int32"/>.
        /// </returns>
        public int GetNewLicense5(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3, string clientInfo4, string clientInfo5) {
            return base.Channel.GetNewLicense5(out newLicense, registeredHardwareKey, clientInfo, clientInfo2, clientInfo3, clientInfo4, clientInfo5);
        }
    }
}

#pragma warning restore 1591
