namespace Eai.Shell.Model.EdiPortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edi-portal.example/EdiPortal/V3.0/")]
    public partial class DeclarationInfo {
        
        /// <remarks/>
        public string DeclarationId { get; set; }
        
        /// <remarks/>
        public string UserCode { get; set; }
        
        /// <remarks/>
        public ServiceOpCoCodeEnum OpCoCode { get; set; }
        
        /// <remarks/>
        public string ProductId { get; set; }
        
        /// <remarks/>
        public string ProductVersion { get; set; }
        
        /// <remarks/>
        public string SerialNumber { get; set; }
        
        /// <remarks/>
        public string TaxDebtorId { get; set; }
        
        /// <remarks/>
        public string TaxDebtorName { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime PeriodBegin { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime PeriodEnd { get; set; }
        
        /// <remarks/>
        public System.DateTime CreationStamp { get; set; }
        
        /// <remarks/>
        public string Description { get; set; }
        
        /// <remarks/>
        public string Comments { get; set; }
        
        /// <remarks/>
        public DocumentFormatEnum DocumentFormat { get; set; }
        
        /// <remarks/>
        public string DocumentHash { get; set; }
        
        /// <remarks/>
        public string NotificationEmail { get; set; }
        
        /// <remarks/>
        public bool PdfResponse { get; set; }
        
        /// <remarks/>
        public bool TestFile { get; set; }
    }
}
