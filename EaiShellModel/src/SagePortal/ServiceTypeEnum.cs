namespace Eai.Shell.Model.SagePortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/Portal/V3.0/")]
    public enum ServiceTypeEnum {
        
        /// <remarks/>
        EdiTva,
        
        /// <remarks/>
        EdiTdfc,
        
        /// <remarks/>
        EdiDucs,
        
        /// <remarks/>
        EdiDads,
        
        /// <remarks/>
        EdiBank,
        
        /// <remarks/>
        EdiAffacturage,
        
        /// <remarks/>
        EdiDue,
        
        /// <remarks/>
        EdiDna,
        
        /// <remarks/>
        EdiIjss,
        
        /// <remarks/>
        EdiIjssInscription,
        
        /// <remarks/>
        Dadsu_Assur,
        
        /// <remarks/>
        EdiRibToIban,
        
        /// <remarks/>
        EdiFacturage,
        
        /// <remarks/>
        EdiDadsInscription,
        
        /// <remarks/>
        EdiEfacture,
        
        /// <remarks/>
        EdiPaiement,
        
        /// <remarks/>
        EdiAttestationEmployeur,
        
        /// <remarks/>
        EdiDsij,
        
        /// <remarks/>
        EdiCnamInscription,
        
        /// <remarks/>
        EdiRequete,
        
        /// <remarks/>
        EdiDsn,
    }
}
