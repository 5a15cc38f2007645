using System;
using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class BankUpdate {
    
    private BankUpdateBank[] bankField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Bank")]
    public BankUpdateBank[] Bank {
        get {
            return this.bankField;
        }
        set {
            this.bankField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class BankUpdateBank {
    
    private string bankLabelField;
    
    private string hostIDField;
    
    private string uRLField;
    
    private string renewDateTimeField;
    
    /// <remarks/>
    public string BankLabel {
        get {
            return this.bankLabelField;
        }
        set {
            this.bankLabelField = value;
        }
    }
    
    /// <remarks/>
    public string HostID {
        get {
            return this.hostIDField;
        }
        set {
            this.hostIDField = value;
        }
    }
    
    /// <remarks/>
    public string URL {
        get {
            return this.uRLField;
        }
        set {
            this.uRLField = value;
        }
    }
    
    /// <remarks/>
    public string RenewDateTime {
        get {
            return this.renewDateTimeField;
        }
        set {
            this.renewDateTimeField = value;
        }
    }
}
