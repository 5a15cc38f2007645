namespace Eai.Shell.Model.EdiPortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edi-portal.example/EdiPortal/V3.0/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://edi-portal.example/EdiPortal/V3.0/", IsNullable=false)]
    public partial class EnvironmentHeader : System.Web.Services.Protocols.SoapHeader {
        
        /// <remarks/>
        public string ProductId { get; set; }
        
        /// <remarks/>
        public string ProductVersion { get; set; }
        
        /// <remarks/>
        public string ProductInternalVersion { get; set; }
        
        /// <remarks/>
        public ServiceOpCoCodeEnum OpCoCode { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }
}
