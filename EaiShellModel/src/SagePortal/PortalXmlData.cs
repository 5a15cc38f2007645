namespace Eai.Shell.Model.SagePortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/Portal/V3.0/")]
    public partial class PortalXmlData {
        
        /// <remarks/>
        public XmlDataId DataId { get; set; }
        
        /// <remarks/>
        public System.Xml.XmlNode Data { get; set; }
    }
}
