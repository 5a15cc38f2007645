/*
 * Collects new objects in a kernel transaction scope and commits them. CreateInstance creates each
 * object through the scope's builder and adds it to the scope. Commit and Execute both commit the
 * scope: Commit logs each error and throws on failure, while Execute returns the outcome as a
 * MetaServiceResult. The scope is created in the constructor and released by Dispose.
 */
using System;
using Sage.Shared.MetaModel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta
{
	internal class VallaraAisTransaction : IMetaTransaction
	{
		private readonly VallaraSharedMeta _metaModel;
		private VallaraTransactionScope _scope;

		internal VallaraAisTransaction(VallaraSharedMeta metaModel)
		{
			_metaModel = metaModel;
			_scope = new VallaraTransactionScope(_metaModel.IdentityManager.VallaraMainManager);
		}

		public IMetaInstance CreateInstance(IMetaEntityDomain entity)
		{
			// The entity must be a VallaraAisEntityDomain, otherwise the cast throws
			// InvalidCastException.
			VallaraTransactable transactable = _scope.Builder.CreateObject(((VallaraAisEntityDomain)entity).Interface);
			_scope.Builder.Add(transactable);
			return new VallaraAisInstance(transactable);
		}

		private void _log(VallaraError error)
		{
			// Messages read as the property, a colon and the message, with the object in
			// parentheses when present.
			string msg = error.Property + ": " + error.Message;
			if (error.Object != null)
			{
				msg += " (" + error.Object + ")";
			}

			if (error.Severity == VallaraError.SeverityEnum.Information)
			{
				_metaModel.Logger.LogInfo("SubmitInfo", msg);
			}
			else if (error.Severity == VallaraError.SeverityEnum.Warning)
			{
				_metaModel.Logger.LogWarning("SubmitWarning", msg);
			}
			else if (error.Severity == VallaraError.SeverityEnum.Error)
			{
				_metaModel.Logger.LogError("SubmitError", msg);
			}
            else
                _metaModel.Logger.LogError("SubmitUnknownError", msg);
		}

		public void Commit()
		{
			VallaraErrorContainer errors = new VallaraErrorContainer();
			VallaraTransactable primary = _scope.Builder.PrimaryObject;
			// A failed commit clears primary, which later decides whether to throw. Logging still
			// happens first, so every error is recorded before the exception.
			if (!_scope.Commit(errors, true))
			{
				primary = null;
			}

			foreach (VallaraError error in errors.Errors)
			{
				_log(error);
			}

			if (primary == null)
			{
				throw new VallaraException(errors.GlobalMessage);
			}
		}

		private static MetaSeverity _mapSeverity(VallaraError.SeverityEnum severity)
		{
			if (severity == VallaraError.SeverityEnum.None)
			{
				return MetaSeverity.None;
			}

			if (severity == VallaraError.SeverityEnum.Information)
			{
				return MetaSeverity.Information;
			}

			if (severity == VallaraError.SeverityEnum.Warning)
			{
				return MetaSeverity.Warning;
			}

			if (severity == VallaraError.SeverityEnum.Error)
			{
				return MetaSeverity.Error;
			}

			// Any severity outside the four known values throws rather than mapping to a default.
			throw new VallaraException("bad severity: " + severity);
		}


		public MetaServiceResult Execute()
		{
			VallaraErrorContainer errors = new VallaraErrorContainer();
			VallaraTransactable primary = _scope.Builder.PrimaryObject;
			if (!_scope.Commit(errors, true))
			{
				primary = null;
			}

			MetaServiceResult result = new MetaServiceResult();
			// The identity is null when the commit fails, and also when the builder had no primary
			// object.
			if (primary == null)
				result.Identity = null;
			else
				result.Identity = primary.IdentityValue;

			result.Details = new MetaServiceResultDetail[errors.Errors.Count];
			VallaraError.SeverityEnum maxSeverity = VallaraError.SeverityEnum.None;
			for (int i = 0; i < errors.Errors.Count; i++)
			{
				VallaraError error = (VallaraError) errors.Errors[i];
				MetaServiceResultDetail detail = new MetaServiceResultDetail();
				detail.Severity = _mapSeverity(error.Severity);
				detail.Path = error.Property;
				detail.Message = error.Message;
				if (maxSeverity.I <  error.Severity.I)
					maxSeverity = error.Severity;

				result.Details[i] = detail;
			}

			result.Severity = _mapSeverity(maxSeverity);
			result.Message = errors.GlobalMessage;
			return result;
		}

		public void Dispose()
		{
            _scope.Dispose();
		}
	}
}
