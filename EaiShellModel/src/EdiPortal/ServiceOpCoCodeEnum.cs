namespace Eai.Shell.Model.EdiPortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/EdiPortal/V3.0/")]
    public enum ServiceOpCoCodeEnum {
        
        /// <remarks/>
        Unknown,
        
        /// <remarks/>
        Ciel,
        
        /// <remarks/>
        SageFrance,
        
        /// <remarks/>
        SageExpert,
        
        /// <remarks/>
        PaieSaas,
    }
}
