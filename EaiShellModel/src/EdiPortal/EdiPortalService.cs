namespace Eai.Shell.Model.EdiPortal {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="EdiPortalServiceSoap", Namespace="http://edi-portal.example/EdiPortal/V3.0/")]
    public class EdiPortalService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private AuthenticationHeader authenticationHeaderValueField;
        
        private EnvironmentHeader environmentHeaderValueField;
        
        private System.Threading.SendOrPostCallback PostTvaDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostTdfcDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostEdiPaiementDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostDucsDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostDadsDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostDueDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostDnaDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostAEDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostDadsuInscriptionOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostRibToIbanOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostEdiRequeteDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostDsnDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostEdiDsiDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeclarationsUpdatedOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeclarationsStatusesUpdatedOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeclarationStatusesSagePortalOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeclarationStatusesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeclarationStatusesWithInformationOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostBankingOrderOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBankingStatusesOperationCompleted;
        
        private System.Threading.SendOrPostCallback CancelBankingOrderOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public EdiPortalService() {
            this.Url = global::Eai.Shell.Model.Properties.Settings.Default.Sage_Eai_Shell_Model_EdiPortal_EdiPortalService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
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
        public EnvironmentHeader EnvironmentHeaderValue {
            get {
                return this.environmentHeaderValueField;
            }
            set {
                this.environmentHeaderValueField = value;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event PostTvaDeclarationCompletedEventHandler PostTvaDeclarationCompleted;
        
        /// <remarks/>
        public event PostTdfcDeclarationCompletedEventHandler PostTdfcDeclarationCompleted;
        
        /// <remarks/>
        public event PostEdiPaiementDeclarationCompletedEventHandler PostEdiPaiementDeclarationCompleted;
        
        /// <remarks/>
        public event PostDucsDeclarationCompletedEventHandler PostDucsDeclarationCompleted;
        
        /// <remarks/>
        public event PostDadsDeclarationCompletedEventHandler PostDadsDeclarationCompleted;
        
        /// <remarks/>
        public event PostDueDeclarationCompletedEventHandler PostDueDeclarationCompleted;
        
        /// <remarks/>
        public event PostDnaDeclarationCompletedEventHandler PostDnaDeclarationCompleted;
        
        /// <remarks/>
        public event PostAEDeclarationCompletedEventHandler PostAEDeclarationCompleted;
        
        /// <remarks/>
        public event PostDadsuInscriptionCompletedEventHandler PostDadsuInscriptionCompleted;
        
        /// <remarks/>
        public event PostRibToIbanCompletedEventHandler PostRibToIbanCompleted;
        
        /// <remarks/>
        public event PostEdiRequeteDeclarationCompletedEventHandler PostEdiRequeteDeclarationCompleted;
        
        /// <remarks/>
        public event PostDsnDeclarationCompletedEventHandler PostDsnDeclarationCompleted;
        
        /// <remarks/>
        public event PostEdiDsiDeclarationCompletedEventHandler PostEdiDsiDeclarationCompleted;
        
        /// <remarks/>
        public event GetDeclarationsUpdatedCompletedEventHandler GetDeclarationsUpdatedCompleted;
        
        /// <remarks/>
        public event GetDeclarationsStatusesUpdatedCompletedEventHandler GetDeclarationsStatusesUpdatedCompleted;
        
        /// <remarks/>
        public event GetDeclarationStatusesSagePortalCompletedEventHandler GetDeclarationStatusesSagePortalCompleted;
        
        /// <remarks/>
        public event GetDeclarationStatusesCompletedEventHandler GetDeclarationStatusesCompleted;
        
        /// <remarks/>
        public event GetDeclarationStatusesWithInformationCompletedEventHandler GetDeclarationStatusesWithInformationCompleted;
        
        /// <remarks/>
        public event TestConnectionCompletedEventHandler TestConnectionCompleted;
        
        /// <remarks/>
        public event PostBankingOrderCompletedEventHandler PostBankingOrderCompleted;
        
        /// <remarks/>
        public event GetBankingStatusesCompletedEventHandler GetBankingStatusesCompleted;
        
        /// <remarks/>
        public event CancelBankingOrderCompletedEventHandler CancelBankingOrderCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostTvaDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostTvaDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo PostTvaDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostTvaDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostTvaDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostTvaDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostTvaDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostTvaDeclarationOperationCompleted == null)) {
                this.PostTvaDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostTvaDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostTvaDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostTvaDeclarationOperationCompleted, userState);
        }
        
        private void OnPostTvaDeclarationOperationCompleted(object arg) {
            if ((this.PostTvaDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostTvaDeclarationCompleted(this, new PostTvaDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostTdfcDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostTdfcDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo PostTdfcDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostTdfcDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostTdfcDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostTdfcDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostTdfcDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostTdfcDeclarationOperationCompleted == null)) {
                this.PostTdfcDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostTdfcDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostTdfcDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostTdfcDeclarationOperationCompleted, userState);
        }
        
        private void OnPostTdfcDeclarationOperationCompleted(object arg) {
            if ((this.PostTdfcDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostTdfcDeclarationCompleted(this, new PostTdfcDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostEdiPaiementDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostEdiPaiementDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        public DeclarationStatusInfo PostEdiPaiementDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostEdiPaiementDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostEdiPaiementDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostEdiPaiementDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostEdiPaiementDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostEdiPaiementDeclarationOperationCompleted == null)) {
                this.PostEdiPaiementDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostEdiPaiementDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostEdiPaiementDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostEdiPaiementDeclarationOperationCompleted, userState);
        }
        
        private void OnPostEdiPaiementDeclarationOperationCompleted(object arg) {
            if ((this.PostEdiPaiementDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostEdiPaiementDeclarationCompleted(this, new PostEdiPaiementDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostDucsDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostDucsDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        public DeclarationStatusInfo PostDucsDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostDucsDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostDucsDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostDucsDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostDucsDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostDucsDeclarationOperationCompleted == null)) {
                this.PostDucsDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostDucsDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostDucsDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostDucsDeclarationOperationCompleted, userState);
        }
        
        private void OnPostDucsDeclarationOperationCompleted(object arg) {
            if ((this.PostDucsDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostDucsDeclarationCompleted(this, new PostDucsDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostDadsDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostDadsDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo PostDadsDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostDadsDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostDadsDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostDadsDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostDadsDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostDadsDeclarationOperationCompleted == null)) {
                this.PostDadsDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostDadsDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostDadsDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostDadsDeclarationOperationCompleted, userState);
        }
        
        private void OnPostDadsDeclarationOperationCompleted(object arg) {
            if ((this.PostDadsDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostDadsDeclarationCompleted(this, new PostDadsDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostDueDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostDueDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo PostDueDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostDueDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostDueDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostDueDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostDueDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostDueDeclarationOperationCompleted == null)) {
                this.PostDueDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostDueDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostDueDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostDueDeclarationOperationCompleted, userState);
        }
        
        private void OnPostDueDeclarationOperationCompleted(object arg) {
            if ((this.PostDueDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostDueDeclarationCompleted(this, new PostDueDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostDnaDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostDnaDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo PostDnaDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostDnaDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostDnaDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostDnaDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostDnaDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostDnaDeclarationOperationCompleted == null)) {
                this.PostDnaDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostDnaDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostDnaDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostDnaDeclarationOperationCompleted, userState);
        }
        
        private void OnPostDnaDeclarationOperationCompleted(object arg) {
            if ((this.PostDnaDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostDnaDeclarationCompleted(this, new PostDnaDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostAEDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostAEDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo PostAEDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostAEDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostAEDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostAEDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostAEDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostAEDeclarationOperationCompleted == null)) {
                this.PostAEDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostAEDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostAEDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostAEDeclarationOperationCompleted, userState);
        }
        
        private void OnPostAEDeclarationOperationCompleted(object arg) {
            if ((this.PostAEDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostAEDeclarationCompleted(this, new PostAEDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostDadsuInscription", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostDadsuInscriptionResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo PostDadsuInscription(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostDadsuInscription", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostDadsuInscriptionAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostDadsuInscriptionAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostDadsuInscriptionAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostDadsuInscriptionOperationCompleted == null)) {
                this.PostDadsuInscriptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostDadsuInscriptionOperationCompleted);
            }
            this.InvokeAsync("PostDadsuInscription", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostDadsuInscriptionOperationCompleted, userState);
        }
        
        private void OnPostDadsuInscriptionOperationCompleted(object arg) {
            if ((this.PostDadsuInscriptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostDadsuInscriptionCompleted(this, new PostDadsuInscriptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostRibToIban", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostRibToIbanResult")]
        public DeclarationStatusInfo PostRibToIban(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostRibToIban", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostRibToIbanAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostRibToIbanAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostRibToIbanAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostRibToIbanOperationCompleted == null)) {
                this.PostRibToIbanOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostRibToIbanOperationCompleted);
            }
            this.InvokeAsync("PostRibToIban", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostRibToIbanOperationCompleted, userState);
        }
        
        private void OnPostRibToIbanOperationCompleted(object arg) {
            if ((this.PostRibToIbanCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostRibToIbanCompleted(this, new PostRibToIbanCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostEdiRequeteDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostEdiRequeteDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        public DeclarationStatusInfo PostEdiRequeteDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostEdiRequeteDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostEdiRequeteDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostEdiRequeteDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostEdiRequeteDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostEdiRequeteDeclarationOperationCompleted == null)) {
                this.PostEdiRequeteDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostEdiRequeteDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostEdiRequeteDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostEdiRequeteDeclarationOperationCompleted, userState);
        }
        
        private void OnPostEdiRequeteDeclarationOperationCompleted(object arg) {
            if ((this.PostEdiRequeteDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostEdiRequeteDeclarationCompleted(this, new PostEdiRequeteDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostDsnDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostDsnDeclarationResult")]
        public DeclarationStatusInfo PostDsnDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostDsnDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostDsnDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostDsnDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostDsnDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostDsnDeclarationOperationCompleted == null)) {
                this.PostDsnDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostDsnDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostDsnDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostDsnDeclarationOperationCompleted, userState);
        }
        
        private void OnPostDsnDeclarationOperationCompleted(object arg) {
            if ((this.PostDsnDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostDsnDeclarationCompleted(this, new PostDsnDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostEdiDsiDeclaration", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostEdiDsiDeclarationResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo PostEdiDsiDeclaration(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            object[] results = this.Invoke("PostEdiDsiDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument});
            return ((DeclarationStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostEdiDsiDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument) {
            this.PostEdiDsiDeclarationAsync(declarationInfo, declarationDocument, null);
        }
        
        /// <remarks/>
        public void PostEdiDsiDeclarationAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode declarationDocument, object userState) {
            if ((this.PostEdiDsiDeclarationOperationCompleted == null)) {
                this.PostEdiDsiDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostEdiDsiDeclarationOperationCompleted);
            }
            this.InvokeAsync("PostEdiDsiDeclaration", new object[] {
                        declarationInfo,
                        declarationDocument}, this.PostEdiDsiDeclarationOperationCompleted, userState);
        }
        
        private void OnPostEdiDsiDeclarationOperationCompleted(object arg) {
            if ((this.PostEdiDsiDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostEdiDsiDeclarationCompleted(this, new PostEdiDsiDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/GetDeclarationsUpdated", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("GetDeclarationsUpdatedResult")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("string", IsNullable=true)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public string[] GetDeclarationsUpdated(System.DateTime date, string userCode, out System.DateTime newDate, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] out System.Nullable<System.DateTime> lastDate) {
            object[] results = this.Invoke("GetDeclarationsUpdated", new object[] {
                        date,
                        userCode});
            newDate = ((System.DateTime)(results[1]));
            lastDate = ((System.Nullable<System.DateTime>)(results[2]));
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void GetDeclarationsUpdatedAsync(System.DateTime date, string userCode) {
            this.GetDeclarationsUpdatedAsync(date, userCode, null);
        }
        
        /// <remarks/>
        public void GetDeclarationsUpdatedAsync(System.DateTime date, string userCode, object userState) {
            if ((this.GetDeclarationsUpdatedOperationCompleted == null)) {
                this.GetDeclarationsUpdatedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeclarationsUpdatedOperationCompleted);
            }
            this.InvokeAsync("GetDeclarationsUpdated", new object[] {
                        date,
                        userCode}, this.GetDeclarationsUpdatedOperationCompleted, userState);
        }
        
        private void OnGetDeclarationsUpdatedOperationCompleted(object arg) {
            if ((this.GetDeclarationsUpdatedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeclarationsUpdatedCompleted(this, new GetDeclarationsUpdatedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/GetDeclarationsStatusesUpdated", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("GetDeclarationsStatusesUpdatedResult")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=true)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo[] GetDeclarationsStatusesUpdated(string[] declarationIds, DocumentFormatEnum documentFormat, System.DateTime date, string userCode, out System.DateTime newDate, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] out System.Nullable<System.DateTime> lastDate) {
            object[] results = this.Invoke("GetDeclarationsStatusesUpdated", new object[] {
                        declarationIds,
                        documentFormat,
                        date,
                        userCode});
            newDate = ((System.DateTime)(results[1]));
            lastDate = ((System.Nullable<System.DateTime>)(results[2]));
            return ((DeclarationStatusInfo[])(results[0]));
        }
        
        /// <remarks/>
        public void GetDeclarationsStatusesUpdatedAsync(string[] declarationIds, DocumentFormatEnum documentFormat, System.DateTime date, string userCode) {
            this.GetDeclarationsStatusesUpdatedAsync(declarationIds, documentFormat, date, userCode, null);
        }
        
        /// <remarks/>
        public void GetDeclarationsStatusesUpdatedAsync(string[] declarationIds, DocumentFormatEnum documentFormat, System.DateTime date, string userCode, object userState) {
            if ((this.GetDeclarationsStatusesUpdatedOperationCompleted == null)) {
                this.GetDeclarationsStatusesUpdatedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeclarationsStatusesUpdatedOperationCompleted);
            }
            this.InvokeAsync("GetDeclarationsStatusesUpdated", new object[] {
                        declarationIds,
                        documentFormat,
                        date,
                        userCode}, this.GetDeclarationsStatusesUpdatedOperationCompleted, userState);
        }
        
        private void OnGetDeclarationsStatusesUpdatedOperationCompleted(object arg) {
            if ((this.GetDeclarationsStatusesUpdatedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeclarationsStatusesUpdatedCompleted(this, new GetDeclarationsStatusesUpdatedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/GetDeclarationStatusesSagePortal", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("GetDeclarationStatusesSagePortalResult")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=true)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public DeclarationStatusInfo[] GetDeclarationStatusesSagePortal(string[] declarationIds, DocumentFormatEnum documentFormat) {
            object[] results = this.Invoke("GetDeclarationStatusesSagePortal", new object[] {
                        declarationIds,
                        documentFormat});
            return ((DeclarationStatusInfo[])(results[0]));
        }
        
        /// <remarks/>
        public void GetDeclarationStatusesSagePortalAsync(string[] declarationIds, DocumentFormatEnum documentFormat) {
            this.GetDeclarationStatusesSagePortalAsync(declarationIds, documentFormat, null);
        }
        
        /// <remarks/>
        public void GetDeclarationStatusesSagePortalAsync(string[] declarationIds, DocumentFormatEnum documentFormat, object userState) {
            if ((this.GetDeclarationStatusesSagePortalOperationCompleted == null)) {
                this.GetDeclarationStatusesSagePortalOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeclarationStatusesSagePortalOperationCompleted);
            }
            this.InvokeAsync("GetDeclarationStatusesSagePortal", new object[] {
                        declarationIds,
                        documentFormat}, this.GetDeclarationStatusesSagePortalOperationCompleted, userState);
        }
        
        private void OnGetDeclarationStatusesSagePortalOperationCompleted(object arg) {
            if ((this.GetDeclarationStatusesSagePortalCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeclarationStatusesSagePortalCompleted(this, new GetDeclarationStatusesSagePortalCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/GetDeclarationStatuses", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("GetDeclarationStatusesResult")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=true)]
        public DeclarationStatusInfo[] GetDeclarationStatuses(string[] declarationIds, DocumentFormatEnum documentFormat) {
            object[] results = this.Invoke("GetDeclarationStatuses", new object[] {
                        declarationIds,
                        documentFormat});
            return ((DeclarationStatusInfo[])(results[0]));
        }
        
        /// <remarks/>
        public void GetDeclarationStatusesAsync(string[] declarationIds, DocumentFormatEnum documentFormat) {
            this.GetDeclarationStatusesAsync(declarationIds, documentFormat, null);
        }
        
        /// <remarks/>
        public void GetDeclarationStatusesAsync(string[] declarationIds, DocumentFormatEnum documentFormat, object userState) {
            if ((this.GetDeclarationStatusesOperationCompleted == null)) {
                this.GetDeclarationStatusesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeclarationStatusesOperationCompleted);
            }
            this.InvokeAsync("GetDeclarationStatuses", new object[] {
                        declarationIds,
                        documentFormat}, this.GetDeclarationStatusesOperationCompleted, userState);
        }
        
        private void OnGetDeclarationStatusesOperationCompleted(object arg) {
            if ((this.GetDeclarationStatusesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeclarationStatusesCompleted(this, new GetDeclarationStatusesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/GetDeclarationStatusesWithInformation", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("GetDeclarationStatusesWithInformationResult")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=true)]
        public DeclarationStatusInfo[] GetDeclarationStatusesWithInformation(string[] declarationIds, DocumentFormatEnum documentFormat, System.Xml.XmlNode nodeInformation) {
            object[] results = this.Invoke("GetDeclarationStatusesWithInformation", new object[] {
                        declarationIds,
                        documentFormat,
                        nodeInformation});
            return ((DeclarationStatusInfo[])(results[0]));
        }
        
        /// <remarks/>
        public void GetDeclarationStatusesWithInformationAsync(string[] declarationIds, DocumentFormatEnum documentFormat, System.Xml.XmlNode nodeInformation) {
            this.GetDeclarationStatusesWithInformationAsync(declarationIds, documentFormat, nodeInformation, null);
        }
        
        /// <remarks/>
        public void GetDeclarationStatusesWithInformationAsync(string[] declarationIds, DocumentFormatEnum documentFormat, System.Xml.XmlNode nodeInformation, object userState) {
            if ((this.GetDeclarationStatusesWithInformationOperationCompleted == null)) {
                this.GetDeclarationStatusesWithInformationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeclarationStatusesWithInformationOperationCompleted);
            }
            this.InvokeAsync("GetDeclarationStatusesWithInformation", new object[] {
                        declarationIds,
                        documentFormat,
                        nodeInformation}, this.GetDeclarationStatusesWithInformationOperationCompleted, userState);
        }
        
        private void OnGetDeclarationStatusesWithInformationOperationCompleted(object arg) {
            if ((this.GetDeclarationStatusesWithInformationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeclarationStatusesWithInformationCompleted(this, new GetDeclarationStatusesWithInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/TestConnection", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("TestConnectionResult")]
        public bool TestConnection() {
            object[] results = this.Invoke("TestConnection", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void TestConnectionAsync() {
            this.TestConnectionAsync(null);
        }
        
        /// <remarks/>
        public void TestConnectionAsync(object userState) {
            if ((this.TestConnectionOperationCompleted == null)) {
                this.TestConnectionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTestConnectionOperationCompleted);
            }
            this.InvokeAsync("TestConnection", new object[0], this.TestConnectionOperationCompleted, userState);
        }
        
        private void OnTestConnectionOperationCompleted(object arg) {
            if ((this.TestConnectionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TestConnectionCompleted(this, new TestConnectionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/PostBankingOrder", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostBankingOrderResult")]
        public BankingStatusInfo PostBankingOrder(DeclarationInfo declarationInfo, System.Xml.XmlNode bankingDocument) {
            object[] results = this.Invoke("PostBankingOrder", new object[] {
                        declarationInfo,
                        bankingDocument});
            return ((BankingStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void PostBankingOrderAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode bankingDocument) {
            this.PostBankingOrderAsync(declarationInfo, bankingDocument, null);
        }
        
        /// <remarks/>
        public void PostBankingOrderAsync(DeclarationInfo declarationInfo, System.Xml.XmlNode bankingDocument, object userState) {
            if ((this.PostBankingOrderOperationCompleted == null)) {
                this.PostBankingOrderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostBankingOrderOperationCompleted);
            }
            this.InvokeAsync("PostBankingOrder", new object[] {
                        declarationInfo,
                        bankingDocument}, this.PostBankingOrderOperationCompleted, userState);
        }
        
        private void OnPostBankingOrderOperationCompleted(object arg) {
            if ((this.PostBankingOrderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostBankingOrderCompleted(this, new PostBankingOrderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/GetBankingStatuses", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("GetBankingStatusesResult")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=true)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public BankingStatusInfo[] GetBankingStatuses(string[] declarationIds) {
            object[] results = this.Invoke("GetBankingStatuses", new object[] {
                        declarationIds});
            return ((BankingStatusInfo[])(results[0]));
        }
        
        /// <remarks/>
        public void GetBankingStatusesAsync(string[] declarationIds) {
            this.GetBankingStatusesAsync(declarationIds, null);
        }
        
        /// <remarks/>
        public void GetBankingStatusesAsync(string[] declarationIds, object userState) {
            if ((this.GetBankingStatusesOperationCompleted == null)) {
                this.GetBankingStatusesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBankingStatusesOperationCompleted);
            }
            this.InvokeAsync("GetBankingStatuses", new object[] {
                        declarationIds}, this.GetBankingStatusesOperationCompleted, userState);
        }
        
        private void OnGetBankingStatusesOperationCompleted(object arg) {
            if ((this.GetBankingStatusesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBankingStatusesCompleted(this, new GetBankingStatusesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edi-portal.example/EdiPortal/V3.0/CancelBankingOrder", RequestNamespace="http://edi-portal.example/EdiPortal/V3.0/", ResponseNamespace="http://edi-portal.example/EdiPortal/V3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("CancelBankingOrderResult")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("EnvironmentHeaderValue")]
        public BankingStatusInfo CancelBankingOrder(string declarationId) {
            object[] results = this.Invoke("CancelBankingOrder", new object[] {
                        declarationId});
            return ((BankingStatusInfo)(results[0]));
        }
        
        /// <remarks/>
        public void CancelBankingOrderAsync(string declarationId) {
            this.CancelBankingOrderAsync(declarationId, null);
        }
        
        /// <remarks/>
        public void CancelBankingOrderAsync(string declarationId, object userState) {
            if ((this.CancelBankingOrderOperationCompleted == null)) {
                this.CancelBankingOrderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCancelBankingOrderOperationCompleted);
            }
            this.InvokeAsync("CancelBankingOrder", new object[] {
                        declarationId}, this.CancelBankingOrderOperationCompleted, userState);
        }
        
        private void OnCancelBankingOrderOperationCompleted(object arg) {
            if ((this.CancelBankingOrderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CancelBankingOrderCompleted(this, new CancelBankingOrderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
