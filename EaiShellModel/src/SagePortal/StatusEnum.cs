namespace Eai.Shell.Model.SagePortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/Portal/V3.0/")]
    public enum StatusEnum {
        
        /// <remarks/>
        AuthorizedBySage,
        
        /// <remarks/>
        ReceivedByEdiPartner,
        
        /// <remarks/>
        TransformedByEdiPartner,
        
        /// <remarks/>
        PostedToDestination,
        
        /// <remarks/>
        AcknowledgedByDestination,
        
        /// <remarks/>
        AcceptedByDestination,
        
        /// <remarks/>
        CanceledByEdiPartner,
        
        /// <remarks/>
        RejectedBySage,
        
        /// <remarks/>
        NonConformantAuthorization,
        
        /// <remarks/>
        TransformationFailed,
        
        /// <remarks/>
        NonConformantEdi,
        
        /// <remarks/>
        NonConformantFormat,
        
        /// <remarks/>
        NonConformantVersion,
        
        /// <remarks/>
        EdiRejectedByDestination,
        
        /// <remarks/>
        UnexpectedDeclaration,
        
        /// <remarks/>
        CommunicationWithDestinationFailed,
        
        /// <remarks/>
        NonConformantXslTransformation,
        
        /// <remarks/>
        SageSendError,
        
        /// <remarks/>
        EdiPartnerSendError,
        
        /// <remarks/>
        VerifiedByEdiPartner,
        
        /// <remarks/>
        NonConformantData,
        
        /// <remarks/>
        PartlyRejected,
        
        /// <remarks/>
        InProgressWithAcceptance,
        
        /// <remarks/>
        PostedThenClosed,
        
        /// <remarks/>
        InProgress,
        
        /// <remarks/>
        InProgressWithErrors,
    }
}
