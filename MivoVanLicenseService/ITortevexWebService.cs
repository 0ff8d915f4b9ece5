[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="ITortevexWebService")]
public interface ITortevexWebService {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITortevexWebService/GetNewRequestsCount", ReplyAction="http://tempuri.org/ITortevexWebService/GetNewRequestsCountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(onlineservice.moviweb.de.TortevexWebFault), Action="http://tempuri.org/ITortevexWebService/GetNewRequestsCountTortevexWebFaultFault", Name="TortevexWebFault", Namespace="http://onlineservice.example")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    int GetNewRequestsCount();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITortevexWebService/GetNewRequestInfos", ReplyAction="http://tempuri.org/ITortevexWebService/GetNewRequestInfosResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(onlineservice.moviweb.de.TortevexWebFault), Action="http://tempuri.org/ITortevexWebService/GetNewRequestInfosTortevexWebFaultFault", Name="TortevexWebFault", Namespace="http://onlineservice.example")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    GetNewRequestInfosResponse GetNewRequestInfos(GetNewRequestInfosRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITortevexWebService/GetNewRequest", ReplyAction="http://tempuri.org/ITortevexWebService/GetNewRequestResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(onlineservice.moviweb.de.TortevexWebFault), Action="http://tempuri.org/ITortevexWebService/GetNewRequestTortevexWebFaultFault", Name="TortevexWebFault", Namespace="http://onlineservice.example")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    GetNewRequestResponse GetNewRequest(GetNewRequestRequest request);
}
