using System;
using System.Xml.Serialization;

namespace Eai.Services.BankEbics.Model.Bank
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class BanquesEbics {
        private string versionField;

        private BanquesEbicsBanque[] banquesField;

        public string Version
        {
			get {
                return this.versionField;
			}
			set {
                this.versionField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("Banque", IsNullable=false)]
        public BanquesEbicsBanque[] Banques
        {
			get {
                return this.banquesField;
			}
			set {
                this.banquesField = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class BanquesEbicsBanque {
        private string nomField;

        private string serviceUrlField;

        private string bICField;

        private BanquesEbicsBanqueHost[] hostsField;

        private BanquesEbicsBanqueOrderParam[] orderParamwField;

        private BanquesEbicsBanqueBanqueEtebac3[] banquesEtebac3Field;

        public string Nom
        {
			get {
                return this.nomField;
			}
			set {
                this.nomField = value;
			}
		}

        public string ServiceUrl
        {
			get {
                return this.serviceUrlField;
			}
			set {
                this.serviceUrlField = value;
			}
		}

        public string BIC
        {
			get {
                return this.bICField;
			}
			set {
                this.bICField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("Host", IsNullable=false)]
        public BanquesEbicsBanqueHost[] Hosts
        {
			get {
                return this.hostsField;
			}
			set {
                this.hostsField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("OrderParam", IsNullable=false)]
        public BanquesEbicsBanqueOrderParam[] OrderParamw
        {
			get {
                return this.orderParamwField;
			}
			set {
                this.orderParamwField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("BanqueEtebac3", IsNullable=false)]
        public BanquesEbicsBanqueBanqueEtebac3[] BanquesEtebac3
        {
			get {
                return this.banquesEtebac3Field;
			}
			set {
                this.banquesEtebac3Field = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class BanquesEbicsBanqueHost {
        private string idField;

        public string Id
        {
			get {
                return this.idField;
			}
			set {
                this.idField = value;
			}
		}	
}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class BanquesEbicsBanqueOrderParam {
        private string clefField;

        private string typeField;

        private string descriptionField;

        public string Clef
        {
			get {
                return this.clefField;
			}
			set {
                this.clefField = value;
			}
		}

        public string Type
        {
			get {
                return this.typeField;
			}
			set {
                this.typeField = value;
			}
		}

        public string Description
        {
			get {
                return this.descriptionField;
			}
			set {
                this.descriptionField = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class BanquesEbicsBanqueBanqueEtebac3 {
        private string numeroX25Field;

        private bool isUserIdField;

        private bool isPartnerIdField;

        private int posDepUserIdField;

        private int posArrUserIdField;

        private int posDepPartnerIdField;

        private int posArrPartnerIdField;

        public string NumeroX25
        {
			get {
                return this.numeroX25Field;
			}
			set {
                this.numeroX25Field = value;
			}
		}

        public bool IsUserId
        {
			get {
                return this.isUserIdField;
			}
			set {
                this.isUserIdField = value;
			}
		}

        public bool IsPartnerId
        {
			get {
                return this.isPartnerIdField;
			}
			set {
                this.isPartnerIdField = value;
			}
		}

        public int PosDepUserId
        {
			get {
                return this.posDepUserIdField;
			}
			set {
                this.posDepUserIdField = value;
			}
		}

        public int PosArrUserId
        {
			get {
                return this.posArrUserIdField;
			}
			set {
                this.posArrUserIdField = value;
			}
		}

        public int PosDepPartnerId
        {
			get {
                return this.posDepPartnerIdField;
			}
			set {
                this.posDepPartnerIdField = value;
			}
		}

        public int PosArrPartnerId
        {
			get {
                return this.posArrPartnerIdField;
			}
			set {
                this.posArrPartnerIdField = value;
			}
		}
	}
}
