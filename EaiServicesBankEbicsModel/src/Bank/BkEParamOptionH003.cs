namespace Eai.Services.BankEbics.Model.Bank
{
	using System; // ce using est utile car on ne peut pas construire Guid dans le inc.cs
	using System.Collections; // ce using est utile car on ne peut pas construire Guid dans le inc.cs


	/// <summary>
	/// file read-only
	/// </summary>
	public interface BkEParamOptionH003:
		Eai.Services.BankEbics.Model.Main.IBkEEbicsTransactable,
		Valdera.Kernel.Meta.VallaraTransactable
	{
        // File read-only


        string Nom { get; set;  }
        string Valeur { get; set;  }
        /// <summary>
        /// Ordre sets the order of the options. The value is stored as a string, and TypeDonnee
        /// says how to read it.
        /// </summary>
        int Ordre { get; set;  }
        Eai.Services.BankEbics.Model.Bank.BkETypeParamOptionH003Valeur TypeDonnee { get; set;  }
        /// <summary>
        /// An option may point to a bank, a service, or neither; TypeInstanceExtern says which
        /// relation applies.
        /// </summary>
        System.Nullable<System.Guid> InstanceIdExternBank { get; set;  }
        Eai.Services.BankEbics.Model.Bank.BkETypeParamOptionH003Relation TypeInstanceExtern { get; set;  }
        Eai.Services.BankEbics.Model.Bank.BkETypeParamOptionH003Reference StockageDonnee { get; set;  }
        System.Nullable<System.Guid> InstanceIdExternService { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkEBankEbics Bank { get; set;  }
        [System.ComponentModel.Browsable(false)]
        Eai.Services.BankEbics.Model.Bank.BkEServiceBank ServiceBank { get; set;  }
        System.Guid ClefPrimaire { get; }
	}
}
