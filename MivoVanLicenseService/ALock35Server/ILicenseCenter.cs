namespace ALock35Server {
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="ILicenseCenter")]
public interface ILicenseCenter {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseCenter/RegisterDorroLorInstallation", ReplyAction="http://tempuri.org/ILicenseCenter/RegisterDorroLorInstallationResponse")]
    int RegisterDorroLorInstallation(string activationPassword, string hardwareKeyToRegiser);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseCenter/GetNewLicense", ReplyAction="http://tempuri.org/ILicenseCenter/GetNewLicenseResponse")]
    int GetNewLicense(out string newLicense, string registeredHardwareKey);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseCenter/GetNewLicense2", ReplyAction="http://tempuri.org/ILicenseCenter/GetNewLicense2Response")]
    int GetNewLicense2(out string newLicense, string registeredHardwareKey, string clientInfo);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseCenter/GetNewLicense3", ReplyAction="http://tempuri.org/ILicenseCenter/GetNewLicense3Response")]
    int GetNewLicense3(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseCenter/GetNewLicense4", ReplyAction="http://tempuri.org/ILicenseCenter/GetNewLicense4Response")]
    int GetNewLicense4(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3, string clientInfo4);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseCenter/GetNewLicense5", ReplyAction="http://tempuri.org/ILicenseCenter/GetNewLicense5Response")]
    int GetNewLicense5(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3, string clientInfo4, string clientInfo5);
}
}
