namespace Eai.Services.BankEbics.Model.Bank
{
	using System; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Collections; // ce using est utile car on ne peut pas construire Guid dans le inc.cs


	/// <summary>
	/// file read-only
	/// </summary>
	public interface BkECertificatX509:
		Eai.Services.BankEbics.Model.Main.IBkEEbicsTransactable,
		Valdera.Kernel.Meta.VallaraTransactable
	{
        // File read-only


        string Store { get; set;  }
        string Issuer { get; set;  }
        /// <summary>
        /// Both dates are VallaraDate, with no time part, so validity is tracked by day.
        /// </summary>
        Valdera.Kernel.DateTime.VallaraDate ExpireDate { get; set;  }
        Valdera.Kernel.DateTime.VallaraDate NotBeforeDate { get; set;  }
        string Id { get; set;  }
        Eai.Services.BankEbics.Model.Bank.BkETypeCertificat Role { get; set;  }
        /// <summary>
        /// IdBank is a plain Guid, so every certificate must belong to a bank.
        /// </summary>
        System.Guid IdBank { get; set;  }
        string SerialNumber { get; set;  }
        /// <summary>
        /// Says whether the private key of the certificate can be reached.
        /// </summary>
        bool IsAccesPrivateKey { get; set;  }
        /// <summary>
        /// Returns the updated certificate so calls can be chained.
        /// </summary>
        Eai.Services.BankEbics.Model.Bank.BkECertificatX509 UpdateCertificatX509( System.Guid idBank ,  string idCertificat ,  Valdera.Kernel.DateTime.VallaraDate expireDate ,  string issuer ,  Valdera.Kernel.DateTime.VallaraDate notBeforeDate ,  Eai.Services.BankEbics.Model.Bank.BkETypeCertificat role ,  string store ,  string serialNumber );
    }
}
