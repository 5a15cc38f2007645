/*
 * Tracks, on the server side only, which remote clients hold an open main-manager session, keeping
 * their ids in one list that also serves as the lock. Open and close add or remove an id at most
 * once and log it. Count and id queries first purge ids that the agent's clients manager no longer
 * reports alive.
 */
using System;
using System.Collections.Generic;
using Sage.Common.Tools.Services;
using Valdera.Kernel.Core;
using System.Net;

namespace Valdera.Kernel.Remoting
{
	internal sealed class PrinoraRemoteSessionsManagerService : IPrinoraRemoteSessionsManagerService, ISctService
	{
		// Sous-éléments
		private const string LogsEvt = "REMOTE_SESSIONS_TRACKER";
		private List<Guid> _clientIds = new List<Guid>();

		// Propriétés
		private string _displayName;
		private PrinoraRemoteAgent _remoteAgent;

		internal PrinoraRemoteSessionsManagerService(PrinoraRemoteAgent remoteAgent)
		{
			_remoteAgent = remoteAgent;
			Meta.VallaraCache cache = remoteAgent.MainManager.Cache;
			// Asserts server side before the service registers itself.
			VallaraCore.Assert(VallaraCore.IsServerSide);
			this._displayName = cache.DisplayName;
			// Registers itself under its interface as the last step, once all fields are set.
			SctServiceContainer.Instance.AddService<IPrinoraRemoteSessionsManagerService>(this);
		}

		public string ServiceName
		{ 
			get 
			{
				return "Remote sessions manager (" + this._displayName + ")";
			}
		}

		internal string DisplayName
		{
			get { return this._displayName; }
		}

		public void OpenMainManagerSession(Guid clientId)
		{
			lock (_clientIds)
			{
				// A repeated open is ignored, so a single close ends the session.
				if (_clientIds.Contains(clientId))
					return;

				_clientIds.Add(clientId);

				VallaraLog.Info(LogsEvt, "MainManager session is opened (ClientId = '" + clientId + "', cache = '" + this._displayName + "')");
			}
		}

		public void CloseMainManagerSession(Guid clientId)
		{
			lock (_clientIds)
			{
				if (!_clientIds.Contains(clientId))
					return;

				_clientIds.Remove(clientId);

				VallaraLog.Info(LogsEvt, "MainManager session is closed (ClientId = '" + clientId + "', cache = '" + this._displayName + "')");
			}
		}

		public int GetMainManagerSessionsCount()
		{
			_purgeObsoleteClientIds();

			// Retour
			return _clientIds.Count;
		}

		public bool HasMainManagerSession(Guid clientId)
		{
			if (!_clientIds.Contains(clientId))
				return false;

			// An id that is still listed but no longer alive is removed here and reported as
			// having no session.
			if (!_isAlive(clientId))
			{
				lock (_clientIds)
				{
					_clientIds.Remove(clientId);
				}

				return false;
			}

			return true;
		}

		private bool _isAlive(Guid clientId)
		{
			return _remoteAgent.ClientsManager.IsAlive(clientId);
		}

		public IEnumerable<Guid> GetClientIds()
		{
			_purgeObsoleteClientIds();

			// Retour
			lock (_clientIds)
			{
				// Returns a copy so callers can enumerate it without holding the lock.
				return new List<Guid>(_clientIds);
			}
		}

		public IPAddress GetClientIPAddress(Guid clientId)
		{
			return _remoteAgent.ClientsManager.GetClientIPAddress(clientId);
		}

		private void _purgeObsoleteClientIds()
		{
			// Dead ids are collected first because removing from a List while enumerating it
			// throws.
			List<Guid> toRemove = new List<Guid>();
			Guid clientId;
			lock (_clientIds)
			{
				foreach (Guid id in _clientIds)
				{
					clientId = id;
					if (!_isAlive(clientId))
                        toRemove.Add(clientId);
				}
				foreach (Guid id in toRemove)
				{
					clientId = id;
					_clientIds.Remove(clientId);
				}
			}
		}
	}
}
