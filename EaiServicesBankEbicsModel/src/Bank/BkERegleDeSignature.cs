namespace Eai.Services.BankEbics.Model.Bank
{
	using System; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Collections; // ce using est utile car on ne peut pas construire Guid dans le inc.cs


	/// <summary>
	/// file read-only
	/// </summary>
	public interface BkERegleDeSignature:
		Eai.Services.BankEbics.Model.Main.IBkEEbicsTransactable,
		Valdera.Kernel.Meta.VallaraTransactable
	{
        // File read-only


        System.Guid IdService { get; set;  }
        /// <summary>
        /// IdService and IdSignataire1 are required, and IdSignataire2 is nullable, to match the
        /// key in the model.
        /// </summary>
        System.Guid IdSignataire1 { get; set;  }
        /// <summary>
        /// The amount is text of at most 20 characters and compares as text, not as a number.
        /// </summary>
        string Montant { get; set;  }
        System.Nullable<System.Guid> IdSignataire2 { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkEServiceBank ServiceBank { get; }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkESignataire Signataire1 { get; }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkESignataire Signataire2 { get; set;  }
	}
}
