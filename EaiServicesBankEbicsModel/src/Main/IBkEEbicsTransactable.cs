using Valdera.Kernel.Meta;

namespace Eai.Services.BankEbics.Model.Main
{
  	/// <summary>
		/// IBkEEbicsTransactable : Enrichissement du contrat d'VallaraTransactable
		/// </summary>
        public interface IBkEEbicsTransactable : VallaraTransactable
        {
		#region Accesseurs
		/// <summary>
		/// Retourne le manager principal
		/// </summary>
            IBkEMainManager MainManager
            {
                // Lets a transaction reach the main manager and through it the other managers.
                get;
            }
		#endregion
        }
}
