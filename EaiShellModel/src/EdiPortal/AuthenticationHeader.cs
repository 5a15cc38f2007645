namespace Eai.Shell.Model.EdiPortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edi-portal.example/EdiPortal/V3.0/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://edi-portal.example/EdiPortal/V3.0/", IsNullable=false)]
    public partial class AuthenticationHeader : System.Web.Services.Protocols.SoapHeader {
        
        /// <remarks/>
        public string OperationKey { get; set; }
        
        /// <remarks/>
        public string SagePortalUrl { get; set; }
        
        /// <remarks/>
        public string TrackingUrl { get; set; }
        
        /// <remarks/>
        public string AuthenticationMethod { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }
}
