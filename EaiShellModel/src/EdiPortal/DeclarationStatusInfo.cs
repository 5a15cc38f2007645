namespace Eai.Shell.Model.EdiPortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edi-portal.example/EdiPortal/V3.0/")]
    public partial class DeclarationStatusInfo {
        
        /// <remarks/>
        public string DeclarationId { get; set; }
        
        /// <remarks/>
        public StatusEnum Status { get; set; }
        
        /// <remarks/>
        public System.DateTime StatusDate { get; set; }
        
        /// <remarks/>
        public bool IsFinalStatus { get; set; }
        
        /// <remarks/>
        public string Message { get; set; }
        
        /// <remarks/>
        public string InformationUrl { get; set; }
        
        /// <remarks/>
        public DocumentFormatEnum DocumentFormat { get; set; }
        
        /// <remarks/>
        public System.Xml.XmlNode Document { get; set; }
    }
}
