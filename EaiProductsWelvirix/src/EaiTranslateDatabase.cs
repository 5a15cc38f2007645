namespace Eai.Products.Welvirix {
	using System;
	using System.Collections.Generic;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.DateTime;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Sql;
	using Tools.DbReplication;

	/// <summary>
	/// Service 100% .NET permettant de traduire une base de données 
	/// en supprimant les dépendances vis à vis du SGBD.
	/// </summary>
	internal class EaiTranslateDatabase : IDbRepValueTransformationHandler {
		/// <summary>
		/// Constructeur.
		/// </summary>
		public EaiTranslateDatabase() {}

		/// <summary>
		/// Traduit le contenu de la base de données.
		/// </summary>
		public void Translate(
			PrinoraSqlConnectionInfo srcCnxInfo,
			PrinoraSqlConnectionInfo targetCnxInfo) {

			// Collects every replication error so that a single exception can be raised once all
			// domains have been processed, rather than stopping at the first failure.
			VallaraErrorContainer errorContainer = 
				new VallaraErrorContainer();
			DbRepDatabaseProcess dbRepDatabaseProcess = 
				new DbRepDatabaseProcess(srcCnxInfo, targetCnxInfo);
			// Handlers must be attached before Execute runs; otherwise the age check on
			// VallaraInformation and the console trace are skipped.
			dbRepDatabaseProcess.EnterReplication +=
				new DbRepFactoryProcess.EnterReplicationHandler(
				_enterReplication);
			dbRepDatabaseProcess.LeaveReplication +=
				new DbRepFactoryProcess.LeaveReplicationHandler(
				_leaveReplication);
			dbRepDatabaseProcess.ErrorReplication +=
				new DbRepFactoryProcess.ErrorReplicationHandler(
				_errorReplication);
			// The creation handler and the value hook both have to be set before Execute, because
			// they shape the target schema and every copied value.
			dbRepDatabaseProcess.DynamicCreationHandler =
				new CreationHandler();
			dbRepDatabaseProcess.ValueTransformationHandler = this;
			dbRepDatabaseProcess.Execute(errorContainer);
			// Execute reports failures only through the container; without this check a partly
			// copied database would look like a success.
			if (!errorContainer.IsAccepted(false)) {
				throw errorContainer.ToException();
			}
		}

		/// <summary>
		/// Handler appelé en début de réplication d'un domaine.
		/// </summary>
		private static void _enterReplication(VallaraBaseObject.Factory factory) {
			// An VallaraInformation table with fewer than 3 columns marks a database format this
			// conversion refuses; throwing here aborts the whole translation.
			if (factory.Name == "VallaraInformation" &&
				factory.TableColumns.Length < 3) {
				throw new Exception("Base trop ancienne");
			}
			Console.WriteLine(">>>>> " + factory);
		}

		/// <summary>
		/// Handler appelé en fin d'une réplication d'un domaine.
		/// </summary>
		private static void _leaveReplication(VallaraBaseObject.Factory factory, 
			int replicatedRowsCount, double durationInMillis) {
			Console.WriteLine("<<<<< " + factory + " : " + 
				replicatedRowsCount + " rows (" + 
				durationInMillis + "ms)");
		}

		/// <summary>
		/// Handler appelé en cas d'erreur pendant une réplication d'un domaine.
		/// </summary>
		private static void _errorReplication(
			VallaraBaseObject.Factory factory, string errorMessage) {
			Console.WriteLine("   Error on factory " + 
				factory + " : " + errorMessage);
		}

		/// <summary>
		/// Fonction de callback permetant de transformer
		/// les chaînes de caractères avant insertion dans le nouveau support.
		/// </summary>
		public void TransformValue(VallaraBaseObject.Factory factory, 
			VallaraProperty property, ref object val) {
			// Only string values are touched; null and non-string values pass through unchanged.
			if (val is string) {
				string s = (string) val;
				// The scan avoids allocating a new string when no typographic apostrophe is
				// present, which is the usual case.
				if (s.IndexOf('’') != -1) {
					// Each typographic apostrophe becomes an ASCII apostrophe, e.g. "l’état" is
					// stored as "l'état".
					val = s.Replace('’', '\'');
				}
			}
		}

		/// <summary>
		/// Handler permettant de contrôler la création des propriétés
		/// dynamiques à la factory.
		/// </summary>
		private class CreationHandler : 
			PrinoraSqlConnectionInfo.IDynamicFactoryCreationHandler {
			/// <summary>
			/// Entries are "Table.Column" keys compared case-sensitively with the key built in
			/// CreateProperty; a spelling mismatch silently keeps the column as a timestamp.
			/// </summary>
			private List<string> _datesToSwap = new List<string>(new string[] {			
				"EdiStatusDetail.PeriodBegin",
				"EdiStatusDetail.PeriodEnd",
				"BkCertificatX509.ExpireDate",
				"BkCertificatX509.NotBefore",
				"EaiEventLog.CreationDate",
				"EaiLogin.ExpirationDate",
				"EaiXslTransform.ExpirationDate",
				"EdiDeclaration.PeriodBegin",
				"EdiDeclaration.PeriodEnd",
				"EdiFactDocumentCommercial.Date",
                "EdiFactInvoice.DateInvoice"
			});

			/// <summary>
			/// Memo columns listed here keep their memo type; every other memo column is narrowed
			/// to a 1024-character string.
			/// </summary>
			private List<string> _memoNotToSwap = new List<string>(new string[] {
				"Archive.Commentaire",
				"Archive.SourceArchive",
				"Archive.TargetArchive",
				"ArchiveSummaryItem.Label",
				"ApplicationLaunch.ArchiveFolder" 
			});

			public VallaraProperty CreateProperty(
				VallaraBaseObject.Factory factory,
				PrinoraSqlDialect.ColumnSchema sqlColumn) {
				// Returning null leaves the column to the default mapping; only the two cases
				// below override it.
				if (sqlColumn.Domain is VallaraMemo.Domain) {
					string propertyName = sqlColumn.Table.Name + '.' + sqlColumn.Name;
					if (!_memoNotToSwap.Contains(propertyName)) {
						VallaraLog.Debug(propertyName + " : VallaraMemo transféré en tableau de 1024");
						// Memo text longer than 1024 characters may not fit the narrowed column.
						return new VallaraProperty(factory, sqlColumn.Name, VallaraString.Domain.Make(1024));
					}
				} else if (sqlColumn.Domain is VallaraTimestamp.Domain) {
					string propertyName = sqlColumn.Table.Name + '.' + sqlColumn.Name;
					if (_datesToSwap.Contains(propertyName)) {
						VallaraLog.Debug(propertyName + " : VallaraTimeStamp transferé en VallaraDate");
						// The listed timestamps are converted to dates, so any time-of-day part is
						// not kept in the target.
						return new VallaraProperty(factory, sqlColumn.Name, VallaraDate.DefaultDomain);
					}
				} 
				return null;
			}
		}
	}
}
