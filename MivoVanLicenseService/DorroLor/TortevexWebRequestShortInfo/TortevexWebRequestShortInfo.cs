namespace DorroLor.TortevexWebRequestShortInfo {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://moviweb.de/TortevexWebRequestShortInfo/01/")]
    public class TortevexWebRequestShortInfo {
        
        private string descriptionField;
        
        private System.DateTime lastEditedField;
        
        private bool lastEditedFieldSpecified;
        
        private int requestIdField;
        
        private bool requestIdFieldSpecified;
        
        private bool requestIsCompleteField;
        
        private bool requestIsCompleteFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime LastEdited {
            get {
                return this.lastEditedField;
            }
            set {
                this.lastEditedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastEditedSpecified {
            get {
                return this.lastEditedFieldSpecified;
            }
            set {
                this.lastEditedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int RequestId {
            get {
                return this.requestIdField;
            }
            set {
                this.requestIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequestIdSpecified {
            get {
                return this.requestIdFieldSpecified;
            }
            set {
                this.requestIdFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool RequestIsComplete {
            get {
                return this.requestIsCompleteField;
            }
            set {
                this.requestIsCompleteField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequestIsCompleteSpecified {
            get {
                return this.requestIsCompleteFieldSpecified;
            }
            set {
                this.requestIsCompleteFieldSpecified = value;
            }
        }
    }
}
