namespace Eai.Shell.Model.SagePortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/Portal/V3.0/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/Portal/V3.0/", IsNullable=false)]
    public partial class AuthenticationHeader : System.Web.Services.Protocols.SoapHeader {
        
        /// <remarks/>
        public string Login { get; set; }
        
        /// <remarks/>
        public System.DateTime Stamp { get; set; }
        
        /// <remarks/>
        public string Seed { get; set; }
        
        /// <remarks/>
        public string Signature { get; set; }
        
        /// <remarks/>
        public AuthenticationMethod AuthenticationMethod { get; set; }
        
        /// <remarks/>
        public string OperationKey { get; set; }
        
        /// <remarks/>
        public string SubOperation { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }
}
