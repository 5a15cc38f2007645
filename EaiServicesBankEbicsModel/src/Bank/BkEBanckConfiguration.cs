namespace Eai.Services.BankEbics.Model.Bank
{
	using System; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Collections; // ce using est utile car on ne peut pas construire Guid dans le inc.cs


	/// <summary>
	/// file read-only
	/// </summary>
	public interface BkEBanckConfiguration:
		Eai.Services.BankEbics.Model.Main.IBkEEbicsTransactable,
		Valdera.Kernel.Meta.VallaraTransactable
	{
        // File read-only


        System.Nullable<System.Guid> CertificatChifrementE002 { get; set;  }
        /// <summary>
        /// Each certificate is held as a nullable id, so a configuration may lack any of the three.
        /// </summary>
        System.Nullable<System.Guid> CertificatSignatureA005 { get; set;  }
        System.Nullable<System.Guid> CertificatAuthentificationX002 { get; set;  }
	}
}
