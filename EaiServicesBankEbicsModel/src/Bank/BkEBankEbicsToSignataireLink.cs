namespace Eai.Services.BankEbics.Model.Bank
{
	using System; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Collections; // ce using est utile car on ne peut pas construire Guid dans le inc.cs


	/// <summary>
	/// file read-only
	/// </summary>
	public interface BkEBankEbicsToSignataireLink:
		Eai.Services.BankEbics.Model.Main.IBkEEbicsTransactable,
		Valdera.Kernel.Meta.VallaraTransactable
	{
        // File read-only


        System.Guid SourceBankEbicsInstanceId { get; set;  }
        /// <summary>
        /// The link is keyed by bank and signer instance ids; UserID is the signer's user id at
        /// that bank.
        /// </summary>
        System.Guid TargetSignataireInstanceId { get; set;  }
        string UserID { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkEBankEbics LinkToBankEbics { get; }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkESignataire LinkToSignataire { get; }
        /// <summary>
        /// The signer keeps an initialisation state of its own, apart from the bank's StatusBank.
        /// </summary>
        Eai.Services.BankEbics.Model.Bank.BkEBankState StatusSignataire { get; set;  }
        string OrderINI { get; set;  }
        string OrderHIA { get; set;  }
        string OrderHPB { get; set;  }
        string OrderTransfert { get; set;  }
        System.Guid ClefPrimaire { get; }
        /// <summary>
        /// NomBanque and CodeBanque are read-only and come from the linked bank.
        /// </summary>
        string NomBanque { get; }
        string CodeBanque { get; }
        /// <summary>
        /// Modify takes the signer certificates as objects; ChangeStatus changes only the state and
        /// the order ids.
        /// </summary>
        void Modify( string userId ,  Eai.Services.BankEbics.Model.Bank.BkEBankState @state ,  string orderIni ,  string orderHia ,  string orderHpb ,  string orderTransfert ,  Eai.Services.BankEbics.Model.Bank.BkECertificatX509 certificatX002 ,  Eai.Services.BankEbics.Model.Bank.BkECertificatX509 certificatE002 );
        void ChangeStatus( Eai.Services.BankEbics.Model.Bank.BkEBankState @status ,  string orderINI ,  string orderHIA ,  string orderHPB ,  string orderTransfert );
    }
}
