namespace Eai.Shell.Model.SagePortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/Portal/V3.0/")]
    public partial class AuthorizationInfo {
        
        /// <remarks/>
        public StatusAuthorization Status { get; set; }
        
        /// <remarks/>
        public string Message { get; set; }
        
        /// <remarks/>
        public string OperationKey { get; set; }
        
        /// <remarks/>
        public string Seed { get; set; }
        
        /// <remarks/>
        public string MD5Key { get; set; }
        
        /// <remarks/>
        public AuthenticationMethod AuthenticationMethod { get; set; }
        
        /// <remarks/>
        public CryptoMethodEnum CryptoMethod { get; set; }
        
        /// <remarks/>
        public string DeclarationUrl { get; set; }
        
        /// <remarks/>
        public string TrackingUrl { get; set; }
        
        /// <remarks/>
        public string CustomerCode { get; set; }
        
        /// <remarks/>
        public string Pseudo { get; set; }
    }
}
