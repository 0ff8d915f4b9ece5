// The message and data types that ITortevexWebService and the DorroLor request classes name, in
// their plainest form: the service reference that held them is not part of this source.

[System.ServiceModel.MessageContractAttribute(WrapperName="GetNewRequestInfos", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public class GetNewRequestInfosRequest {
}

/// <summary>
/// The reply's wrapper element carries this name, and the result below is its only body member.
/// </summary>
[System.ServiceModel.MessageContractAttribute(WrapperName="GetNewRequestInfosResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public class GetNewRequestInfosResponse {
    
    /// <summary>
    /// Order 0 puts this array first, and alone, inside the reply wrapper; each element is one
    /// short request info.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public DorroLor.TortevexWebRequestShortInfo.TortevexWebRequestShortInfo[] GetNewRequestInfosResult;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="GetNewRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public class GetNewRequestRequest {
    
    /// <summary>
    /// The only body member of the request wrapper, sent as an element named after the field.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public int requestId;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="GetNewRequestResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public class GetNewRequestResponse {
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public DorroLor.TortevexWebRequestFull.TortevexWebRequestFull GetNewRequestResult;
}

namespace onlineservice.moviweb.de {
    
    /// <summary>
    /// The XML serializer takes the type's namespace from this attribute, not from the C# namespace
    /// around it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://onlineservice.example")]
    public class TortevexWebFault {
        
        public string Message;
    }
}

namespace MNeoData {
    
    public class Ds_Request : System.Data.DataSet {
        
        /// <summary>
        /// The shown code gives the set no tables and this table no columns.
        /// </summary>
        public class tbl_anfrageDataTable : System.Data.DataTable {
        }
    }
}
