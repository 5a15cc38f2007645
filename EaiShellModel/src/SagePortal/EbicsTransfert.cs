namespace Eai.Shell.Model.SagePortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/Portal/V3.0/")]
    public partial class EbicsTransfert {
        
        /// <remarks/>
        public string CodeBic { get; set; }
        
        /// <remarks/>
        public string Identifiant { get; set; }
        
        /// <remarks/>
        public bool IsTest { get; set; }
        
        /// <remarks/>
        public string Resultat { get; set; }
        
        /// <remarks/>
        public string Sens { get; set; }
        
        /// <remarks/>
        public string TypeTransfert { get; set; }
        
        /// <remarks/>
        public string ServiceType { get; set; }
        
        /// <remarks/>
        public string BankCode { get; set; }
        
        /// <remarks/>
        public string BankName { get; set; }
        
        /// <remarks/>
        public bool Signataire { get; set; }
    }
}
