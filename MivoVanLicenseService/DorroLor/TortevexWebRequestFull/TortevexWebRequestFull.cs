namespace DorroLor.TortevexWebRequestFull {
    using System.Xml.Serialization;
    using System.ComponentModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://moviweb.de/RequestFull/01/")]
    public class TortevexWebRequestFull {
        
        private MNeoData.Ds_Request.tbl_anfrageDataTable dataField;
        
        private bool requestDataIsValidField;
        
        private bool requestDataIsValidFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public MNeoData.Ds_Request.tbl_anfrageDataTable Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool RequestDataIsValid {
            get {
                return this.requestDataIsValidField;
            }
            set {
                this.requestDataIsValidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequestDataIsValidSpecified {
            get {
                return this.requestDataIsValidFieldSpecified;
            }
            set {
                this.requestDataIsValidFieldSpecified = value;
            }
        }
    }
}
