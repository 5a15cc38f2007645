namespace Eai.Shell.Model.SagePortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/Portal/V3.0/")]
    public enum AuthenticationMethod {
        
        /// <remarks/>
        SageMD5V1,
    }
}
