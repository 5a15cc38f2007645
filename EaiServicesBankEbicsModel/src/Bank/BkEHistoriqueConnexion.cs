/*
 * Declares the stored record of one EBICS transfer connection. It holds the owning service and
 * session, a BkEEtatTransfert state, error and comment text, EBICS identifiers (order,
 * transaction, nonce, host and partner) and several timestamps. It also carries attached
 * signatures and an optional BkESauvegarde backup, and that backup points back through its
 * HistoriqueConnexion and HistoriqueInstanceId.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
	using System; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Collections; // ce using est utile car on ne peut pas construire Guid dans le inc.cs


	/// <summary>
	/// file read-only
	/// </summary>
	public interface BkEHistoriqueConnexion:
		Eai.Services.BankEbics.Model.Main.IBkEEbicsTransactable,
		Valdera.Kernel.Meta.VallaraTransactable
	{
        // File read-only


        System.Guid InstanceIdService { get; set;  }
        /// <summary>
        /// The state can be set through this property, through SetState, or as the etat argument of
        /// UpdateHistoriqueConnexion.
        /// </summary>
        Eai.Services.BankEbics.Model.Bank.BkEEtatTransfert EtatTransfert { get; set;  }
        /// <summary>
        /// A null value means no session is referenced.
        /// </summary>
        System.Nullable<System.Guid> InstanceSession { get; set;  }
        string LibelleErreur { get; set;  }
        /// <summary>
        /// This stamp is separate from CreationStamp and ModificationStamp, which are declared
        /// further down.
        /// </summary>
        Valdera.Kernel.DateTime.VallaraTimestamp LastModificationStamp { get; set;  }
        string LibelleConnexion { get; set;  }
        string NomService { get; set;  }
        string NomBanque { get; set;  }
        string NomSession { get; set;  }
        System.Nullable<System.Guid> InstanceIdHistorique { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<Eai.Services.BankEbics.Model.Bank.BkESignature> Signature { get; }
        string FileName { get; set;  }
        string OrderId { get; set;  }
        /// <summary>
        /// Takes the service object rather than its ID and returns the record. dateProtocolaire
        /// arrives as a nullable DateTime, while DateProtocole holds a VallaraTimestamp.
        /// </summary>
        Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion UpdateHistoriqueConnexion( Eai.Services.BankEbics.Model.Bank.BkEServiceBank serviceEbics ,  Eai.Services.BankEbics.Model.Bank.BkEEtatTransfert etat ,  string libelle ,  string realName ,  bool isTest ,  string transactionId ,  string nonce ,  System.Nullable<System.DateTime> dateProtocolaire ,  string OrderId );
        void UpdateHistoriqueConnexionFileTemp( string fileNameTemp ,  string fileNameListTemp );
        void SetState( Eai.Services.BankEbics.Model.Bank.BkEEtatTransfert newState );
        bool Test { get; set;  }
        Valdera.Kernel.DateTime.VallaraTimestamp FromDate { get; set;  }
        Valdera.Kernel.DateTime.VallaraTimestamp ToDate { get; set;  }
        string Commentaire { get; set;  }
        string Mode { get; }
        Eai.Services.BankEbics.Model.Bank.BkESignature GetFromSignature( System.Nullable<System.Guid> identifiantTransfert );
        /// <summary>
        /// IsFinal, Mode, ClefPrimaire and NbSignataire are get-only, so they cannot be assigned
        /// through this interface.
        /// </summary>
        bool IsFinal { get; }
        System.Guid ClefPrimaire { get; }
        int NbSignataire { get; }
        Valdera.Kernel.DateTime.VallaraTimestamp CreationStamp { get; set;  }
        Valdera.Kernel.DateTime.VallaraTimestamp ModificationStamp { get; set;  }
        string IdCmd { get; set;  }
        string TransactionId { get; set;  }
        string PartnerID { get; set;  }
        string HostID { get; set;  }
        string TypeFichier { get; set;  }
        string Nonce { get; set;  }
        Valdera.Kernel.DateTime.VallaraTimestamp DateProtocole { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkESauvegarde Sauvegarde { get; set;  }
        string FileTemp { get; set;  }
        string FileTempName { get; set;  }
	}
}
