using System.Globalization;
using System.Resources;

namespace Eai.Shell.Desktop
{
	/// <summary>
	/// Texts of the shell desktop (EaiShellDesktopBaseStrings.resx).
	/// </summary>
	public static class EaiShellDesktopBaseStrings
	{
		private static ResourceManager _resourceManager;

		public static ResourceManager ResourceManager
		{
			get
			{
				if (_resourceManager == null)
					_resourceManager = new ResourceManager("Eai.Shell.Desktop.EaiShellDesktopBaseStrings", typeof(EaiShellDesktopBaseStrings).Assembly);
				return _resourceManager;
			}
		}

		public static CultureInfo Culture { get; set; }

		/// <summary>Avertissement</summary>
		public static string WarningText { get { return ResourceManager.GetString("WarningText", Culture); } }

		/// <summary>Choix des colonnes</summary>
		public static string FieldChooserTitle { get { return ResourceManager.GetString("FieldChooserTitle", Culture); } }

		/// <summary>Le mot de passe saisi ne correspond pas au mot de passe enregistré.</summary>
		public static string OldPasswordCheckMessage { get { return ResourceManager.GetString("OldPasswordCheckMessage", Culture); } }

		/// <summary>Grouper par ce champ</summary>
		public static string GroupByThisFieldText { get { return ResourceManager.GetString("GroupByThisFieldText", Culture); } }

		/// <summary>Ne plus grouper par ce champ</summary>
		public static string NotGroupByThisFieldText { get { return ResourceManager.GetString("NotGroupByThisFieldText", Culture); } }

		/// <summary>Afficher la zone de regroupement</summary>
		public static string ShowGroupBoxText { get { return ResourceManager.GetString("ShowGroupBoxText", Culture); } }

		/// <summary>Masquer la colonne</summary>
		public static string HideColumnText { get { return ResourceManager.GetString("HideColumnText", Culture); } }

		/// <summary>Tri croissant</summary>
		public static string SortAscendingText { get { return ResourceManager.GetString("SortAscendingText", Culture); } }

		/// <summary>Tri décroissant</summary>
		public static string SortDescendingText { get { return ResourceManager.GetString("SortDescendingText", Culture); } }

		/// <summary>Actualiser la liste</summary>
		public static string RefreshText { get { return ResourceManager.GetString("RefreshText", Culture); } }

		/// <summary>Tout actualiser</summary>
		public static string RefreshAllText { get { return ResourceManager.GetString("RefreshAllText", Culture); } }

		/// <summary>Tout sélectionner</summary>
		public static string SelectAllText { get { return ResourceManager.GetString("SelectAllText", Culture); } }

		/// <summary>Copier l&#x27;identifiant</summary>
		public static string CopyIdText { get { return ResourceManager.GetString("CopyIdText", Culture); } }

		/// <summary>Supprimer</summary>
		public static string DeleteText { get { return ResourceManager.GetString("DeleteText", Culture); } }

		/// <summary>Imprimer</summary>
		public static string PrintText { get { return ResourceManager.GetString("PrintText", Culture); } }

		/// <summary>Aperçu avant impression</summary>
		public static string PrintBisText { get { return ResourceManager.GetString("PrintBisText", Culture); } }

		/// <summary>Navigateur</summary>
		public static string BrowserText { get { return ResourceManager.GetString("BrowserText", Culture); } }

		/// <summary>Journal</summary>
		public static string JournalText { get { return ResourceManager.GetString("JournalText", Culture); } }

		/// <summary>Contrats DSIJ</summary>
		public static string ContratDsijText { get { return ResourceManager.GetString("ContratDsijText", Culture); } }

		/// <summary>Archiver</summary>
		public static string ArchiveText { get { return ResourceManager.GetString("ArchiveText", Culture); } }

		/// <summary>Désarchiver</summary>
		public static string UnarchiveText { get { return ResourceManager.GetString("UnarchiveText", Culture); } }

		/// <summary>Importer une sauvegarde...</summary>
		public static string ImportBackupText { get { return ResourceManager.GetString("ImportBackupText", Culture); } }

		/// <summary>Restaurer</summary>
		public static string RestoreText { get { return ResourceManager.GetString("RestoreText", Culture); } }

		/// <summary>Rétablir la vue par défaut</summary>
		public static string DefaultViewText { get { return ResourceManager.GetString("DefaultViewText", Culture); } }

		/// <summary>Des éléments sont à sauvegarder. Voulez-vous quand même quitter l&#x27;application ?</summary>
		public static string CloseWithElementsToSaveText { get { return ResourceManager.GetString("CloseWithElementsToSaveText", Culture); } }

		/// <summary>Quitter</summary>
		public static string QuitText { get { return ResourceManager.GetString("QuitText", Culture); } }

		/// <summary>&amp;Fichier</summary>
		public static string MenuFichierText { get { return ResourceManager.GetString("MenuFichierText", Culture); } }

		/// <summary>&amp;Outils</summary>
		public static string MenuOutilsText { get { return ResourceManager.GetString("MenuOutilsText", Culture); } }

		/// <summary>Supervision</summary>
		public static string SupervisionTitle { get { return ResourceManager.GetString("SupervisionTitle", Culture); } }

		/// <summary>Traitement en cours...</summary>
		public static string WorkInProgressText { get { return ResourceManager.GetString("WorkInProgressText", Culture); } }

		/// <summary>Un traitement est en cours. Voulez-vous quand même quitter l&#x27;application ?</summary>
		public static string CloseWhileWorkingText { get { return ResourceManager.GetString("CloseWhileWorkingText", Culture); } }

		/// <summary>Le test de connexion au portail a échoué.</summary>
		public static string ConnectionTestFailed { get { return ResourceManager.GetString("ConnectionTestFailed", Culture); } }

		/// <summary>OK</summary>
		public static string OkText { get { return ResourceManager.GetString("OkText", Culture); } }

		/// <summary>Annuler</summary>
		public static string CancelText { get { return ResourceManager.GetString("CancelText", Culture); } }

		/// <summary>Connexion au portail</summary>
		public static string ConnexionTitle { get { return ResourceManager.GetString("ConnexionTitle", Culture); } }

		/// <summary>Identifiant :</summary>
		public static string LoginLabel { get { return ResourceManager.GetString("LoginLabel", Culture); } }

		/// <summary>Mot de passe :</summary>
		public static string PasswordLabel { get { return ResourceManager.GetString("PasswordLabel", Culture); } }

		/// <summary>Dossier :</summary>
		public static string FolderLabel { get { return ResourceManager.GetString("FolderLabel", Culture); } }

		/// <summary>Mémoriser le mot de passe</summary>
		public static string KeepPasswordText { get { return ResourceManager.GetString("KeepPasswordText", Culture); } }

		/// <summary>Envoyer plus tard</summary>
		public static string SendLaterText { get { return ResourceManager.GetString("SendLaterText", Culture); } }

		/// <summary>Adresse e-mail de notification</summary>
		public static string NotificationEMailTitle { get { return ResourceManager.GetString("NotificationEMailTitle", Culture); } }

		/// <summary>Adresse e-mail à laquelle le portail envoie les notifications de la déclaration :</summary>
		public static string NotificationEMailLabel { get { return ResourceManager.GetString("NotificationEMailLabel", Culture); } }

		/// <summary>Utiliser cette adresse pour toutes les déclarations</summary>
		public static string PersistentEmailText { get { return ResourceManager.GetString("PersistentEmailText", Culture); } }

		/// <summary>Suppression</summary>
		public static string SuppressionTitle { get { return ResourceManager.GetString("SuppressionTitle", Culture); } }

		/// <summary>Ne plus poser la question</summary>
		public static string DoNotAskAgainText { get { return ResourceManager.GetString("DoNotAskAgainText", Culture); } }

		/// <summary>Apparence de la liste</summary>
		public static string ApparenceTitle { get { return ResourceManager.GetString("ApparenceTitle", Culture); } }

		/// <summary>Afficher le quadrillage</summary>
		public static string GridLinesText { get { return ResourceManager.GetString("GridLinesText", Culture); } }

		/// <summary>Alterner les couleurs des lignes</summary>
		public static string AlternatingColorsText { get { return ResourceManager.GetString("AlternatingColorsText", Culture); } }

		/// <summary>Par défaut</summary>
		public static string DefaultText { get { return ResourceManager.GetString("DefaultText", Culture); } }

		/// <summary>DADS-U</summary>
		public static string DADSUConfirmTitle { get { return ResourceManager.GetString("DADSUConfirmTitle", Culture); } }

		/// <summary>Oui : créer la déclaration DADS-U et l&#x27;envoyer. Non : enregistrer la DADS-U dans un fichier texte. Annuler : ne rien faire.</summary>
		public static string DADSUConfirmText { get { return ResourceManager.GetString("DADSUConfirmText", Culture); } }

		/// <summary>Contrats Assurances</summary>
		public static string WaitDADSUInscriptionTitle { get { return ResourceManager.GetString("WaitDADSUInscriptionTitle", Culture); } }

		/// <summary>Interrogation du portail en cours, veuillez patienter...</summary>
		public static string WaitDADSUInscriptionText { get { return ResourceManager.GetString("WaitDADSUInscriptionText", Culture); } }

		/// <summary>Test de connexion</summary>
		public static string ConnectionTestTitle { get { return ResourceManager.GetString("ConnectionTestTitle", Culture); } }

		/// <summary>Voulez-vous tester la connexion au portail avant l&#x27;envoi ?</summary>
		public static string ConnectionTestText { get { return ResourceManager.GetString("ConnectionTestText", Culture); } }

		/// <summary>Toujours proposer le test de connexion</summary>
		public static string KeepConnectionTestText { get { return ResourceManager.GetString("KeepConnectionTestText", Culture); } }
	}
}
