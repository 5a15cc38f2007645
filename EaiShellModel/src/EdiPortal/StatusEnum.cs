namespace Eai.Shell.Model.EdiPortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/EdiPortal/V3.0/")]
    public enum StatusEnum {
        
        /// <remarks/>
        AuthorizedBySage,
        
        /// <remarks/>
        ReceivedByEdiPartner,
        
        /// <remarks/>
        TransformedByEdiPartner,
        
        /// <remarks/>
        VerifiedByEdiPartner,
        
        /// <remarks/>
        PostedToDestination,
        
        /// <remarks/>
        AcknowledgedByDestination,
        
        /// <remarks/>
        AcceptedByDestination,
        
        /// <remarks/>
        CanceledByEdiPartner,
        
        /// <remarks/>
        AcknowledgedByCustomer,
        
        /// <remarks/>
        InvoiceAccepted,
        
        /// <remarks/>
        PaymentAccepted,
        
        /// <remarks/>
        FileChecked,
        
        /// <remarks/>
        ContractChecked,
        
        /// <remarks/>
        WaitingForContract,
        
        /// <remarks/>
        DocumentChecked,
        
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
        InvoiceRejected,
        
        /// <remarks/>
        FileCheckedError,
        
        /// <remarks/>
        ContractError,
        
        /// <remarks/>
        DocumentCheckedError,
        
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
