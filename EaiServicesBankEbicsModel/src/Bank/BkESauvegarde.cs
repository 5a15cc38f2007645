namespace Eai.Services.BankEbics.Model.Bank
{
	using System; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Collections; // ce using est utile car on ne peut pas construire Guid dans le inc.cs


	/// <summary>
	/// file read-only
	/// </summary>
	public interface BkESauvegarde:
		Eai.Services.BankEbics.Model.Main.IBkEEbicsTransactable,
		Valdera.Kernel.Meta.VallaraTransactable
	{
        // File read-only


        string FileName { get; set;  }
        Valdera.Kernel.DateTime.VallaraTimestamp TimeStamp { get; set;  }
        string NomBanque { get; set;  }
        string NomService { get; set;  }
        string TypeFichier { get; set;  }
        System.Nullable<System.Guid> InstanceIdTypeFichier { get; set;  }
        string Commentaire { get; set;  }
        /// <summary>
        /// HistoriqueInstanceId is nullable, so a saved file can exist with no history entry.
        /// </summary>
        System.Nullable<System.Guid> HistoriqueInstanceId { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkETypeFichier BankFichierType { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion HistoriqueConnexion { get; set;  }
        Valdera.Kernel.DateTime.VallaraTimestamp DateProtocole { get; set;  }
        /// <summary>
        /// The fields ending in 1 and 2 hold the files, issuers, serials and user ids of the first
        /// and second signer.
        /// </summary>
        string FileNameSignature1 { get; set;  }
        string FileNameSignature2 { get; set;  }
        string HostId { get; set;  }
        string Issuer1 { get; set;  }
        string Issuer2 { get; set;  }
        string Nonce { get; set;  }
        string OrderId { get; set;  }
        string PartnerId { get; set;  }
        string SerialNumber1 { get; set;  }
        string SerialNumber2 { get; set;  }
        string TransactionId { get; set;  }
        string UserId1 { get; set;  }
        string UserId2 { get; set;  }
        System.Guid ClefPrimaire { get; }
        /// <summary>
        /// NbSignataire is derived and read-only.
        /// </summary>
        int NbSignataire { get; }
	}
}
