namespace Eai.Shell.Model.SagePortal {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SagePortalServiceSoap", Namespace="http://vendor.example/Portal/V3.0/")]
    public class SagePortalService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private AuthenticationHeader authenticationHeaderValueField;
        
        /// <remarks/>
        public SagePortalService() {
            this.Url = global::Eai.Shell.Model.Properties.Settings.Default.Sage_Eai_Shell_Model_SagePortal_SagePortalService;
        }
        
        /// <remarks/>
        public AuthenticationHeader AuthenticationHeaderValue {
            get {
                return this.authenticationHeaderValueField;
            }
            set {
                this.authenticationHeaderValueField = value;
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/TestConnection", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("TestConnectionResult")]
        public UrlsInfo TestConnection() {
            object[] results = this.Invoke("TestConnection", new object[0]);
            return ((UrlsInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetDeclarationAuthorization", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetDeclarationAuthorizationResult")]
        public AuthorizationInfo GetDeclarationAuthorization(ServiceTypeEnum serviceType, ProductInfo productInfo, string taxDebtorId) {
            object[] results = this.Invoke("GetDeclarationAuthorization", new object[] {
                        serviceType,
                        productInfo,
                        taxDebtorId});
            return ((AuthorizationInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetArchiveAuthorization", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetArchiveAuthorizationResult")]
        public ArchiveAuthorizationResult GetArchiveAuthorization(ArchiveType archiveType, ProductInfo productInfo, string taxDebtorId) {
            object[] results = this.Invoke("GetArchiveAuthorization", new object[] {
                        archiveType,
                        productInfo,
                        taxDebtorId});
            return ((ArchiveAuthorizationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetTrackingInfo", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetTrackingInfoResult")]
        public TrackingInfo GetTrackingInfo(ProductInfo productInfo) {
            object[] results = this.Invoke("GetTrackingInfo", new object[] {
                        productInfo});
            return ((TrackingInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/RecoverPassword", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("RecoverPasswordResult")]
        public bool RecoverPassword(string customerCode, string serialNumber, string email) {
            object[] results = this.Invoke("RecoverPassword", new object[] {
                        customerCode,
                        serialNumber,
                        email});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetPortalXmlData", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetPortalXmlDataResult")]
        public PortalXmlData GetPortalXmlData(XmlDataId dataId) {
            object[] results = this.Invoke("GetPortalXmlData", new object[] {
                        dataId});
            return ((PortalXmlData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetPortalTransformation", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetPortalTransformationResult")]
        public TransformationInfo GetPortalTransformation(string fileName) {
            object[] results = this.Invoke("GetPortalTransformation", new object[] {
                        fileName});
            return ((TransformationInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetPortalXslStyleSheet", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetPortalXslStyleSheetResult")]
        public TransformationInfo GetPortalXslStyleSheet(string fileName) {
            object[] results = this.Invoke("GetPortalXslStyleSheet", new object[] {
                        fileName});
            return ((TransformationInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetApplicationNames", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("GetApplicationNamesResult")]
        public ApplicationName[] GetApplicationNames() {
            object[] results = this.Invoke("GetApplicationNames", new object[0]);
            return ((ApplicationName[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetStandardSummaries", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("GetStandardSummariesResult")]
        public StandardSummary[] GetStandardSummaries(ServiceTypeEnum serviceType) {
            object[] results = this.Invoke("GetStandardSummaries", new object[] {
                        serviceType});
            return ((StandardSummary[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/GetEbicsBankingRight", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetEbicsBankingRightResult")]
        public GetEbicsBankingRightResult GetEbicsBankingRight(EbicsTransfert[] transferts, ProductInfo productInfo) {
            object[] results = this.Invoke("GetEbicsBankingRight", new object[] {
                        transferts,
                        productInfo});
            return ((GetEbicsBankingRightResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/Portal/V3.0/CountEbicsBankingRight", RequestNamespace="http://vendor.example/Portal/V3.0/", ResponseNamespace="http://vendor.example/Portal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("CountEbicsBankingRightResult")]
        public CountEbicsBankingRightResult CountEbicsBankingRight(EbicsTransfert[] transferts, ProductInfo productInfo) {
            object[] results = this.Invoke("CountEbicsBankingRight", new object[] {
                        transferts,
                        productInfo});
            return ((CountEbicsBankingRightResult)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetDeclarationAuthorizationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal GetDeclarationAuthorizationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        public AuthorizationInfo Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AuthorizationInfo)(this.results[0]));
            }
        }
    }
}
