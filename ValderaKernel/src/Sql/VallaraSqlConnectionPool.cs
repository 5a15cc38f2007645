using System;
using System.Collections.Generic;
using System.Threading;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
	/// <summary>
	/// Keeps the open connections of each database (PrinoraSqlConnectionInfo.PoolKey) for reuse,
	/// counts the statements run, and writes the objects changed outside transactions ("dirty
	/// objects") in the background.
	/// </summary>
	public sealed class VallaraSqlConnectionPool
	{
		public static readonly VallaraSqlConnectionPool Instance = new VallaraSqlConnectionPool();

		// Period of the background write of the dirty objects.
		private const int DirtyObjectsPeriodInMillis = 1000;

		private readonly object _lock = new object();
		private readonly Dictionary<string, Stack<VallaraSqlConnection>> _freeConnections = new Dictionary<string, Stack<VallaraSqlConnection>>();
		private readonly Dictionary<string, VallaraSqlConnection> _singletonConnections = new Dictionary<string, VallaraSqlConnection>();
		private readonly List<VallaraBaseObject> _dirtyObjects = new List<VallaraBaseObject>();
		private Timer _dirtyObjectsTimer;
		private readonly Timer _obsoleteConnectionsTimer;
		private long _selectCount;
		private long _insertCount;
		private long _updateCount;
		private long _deleteCount;

		/// <summary>
		/// With Connections.PurgeObsolete, the free connections unused for
		/// Connections.InactivityThresholdInMinutes are closed every
		/// Connections.PollingIntervalInMinutes.
		/// </summary>
		private VallaraSqlConnectionPool()
		{
			if (PrinoraSqlConfigContainer.StartObsoleteConnectionsDisposer)
			{
				int period = PrinoraSqlConfigContainer.PollingIntervalInMinutes * 60000;
				_obsoleteConnectionsTimer = new Timer(_closeObsoleteConnections, null, period, period);
			}
		}

		private void _closeObsoleteConnections(object state)
		{
			long threshold = PrinoraSqlConfigContainer.InactivityThresholdInMinutes * 60000L;
			List<VallaraSqlConnection> obsolete = new List<VallaraSqlConnection>();
			lock (_lock)
			{
				foreach (Stack<VallaraSqlConnection> free in _freeConnections.Values)
				{
					List<VallaraSqlConnection> kept = new List<VallaraSqlConnection>();
					foreach (VallaraSqlConnection connection in free)
					{
						if (connection.InactivityDuration.Millis > threshold)
							obsolete.Add(connection);
						else
							kept.Add(connection);
					}
					free.Clear();
					// The stack enumerates from the top: pushing back in reverse keeps the order.
					for (int i = kept.Count - 1; i >= 0; i--)
						free.Push(kept[i]);
				}
			}
			foreach (VallaraSqlConnection connection in obsolete)
				connection.Close();
		}

		/// <summary>
		/// A connection to the database of connectionInfo: a free pooled one when there is one,
		/// else a new one. Give it back with Release (or Dispose).
		/// </summary>
		public VallaraSqlConnection AllocDbConnection(PrinoraSqlConnectionInfo connectionInfo)
		{
			string key = connectionInfo.PoolKey;
			lock (_lock)
			{
				VallaraSqlConnection connection;
				if (connectionInfo.Dialect.UseSingletonConnection)
				{
					if (_singletonConnections.TryGetValue(key, out connection))
					{
						connection.UseCounter++;
						connection.Init(connectionInfo);
						return connection;
					}
				}
				else
				{
					Stack<VallaraSqlConnection> free;
					if (_freeConnections.TryGetValue(key, out free) && free.Count > 0)
					{
						connection = free.Pop();
						connection.UseCounter = 1;
						connection.Init(connectionInfo);
						return connection;
					}
				}
			}
			VallaraSqlConnection newConnection = new VallaraSqlConnection(this, connectionInfo);
			newConnection.UseCounter = 1;
			if (connectionInfo.Dialect.UseSingletonConnection)
			{
				lock (_lock)
				{
					_singletonConnections[key] = newConnection;
				}
			}
			return newConnection;
		}

		/// <summary>
		/// Gives a connection back: it is kept for reuse unless it failed, the dialect closes
		/// released connections, or the pool is full (Connections.Pool.MaxSize).
		/// </summary>
		public void ReleaseDbConnection(VallaraSqlConnection connection)
		{
			bool close;
			lock (_lock)
			{
				if (connection.UseCounter > 0)
					connection.UseCounter--;
				if (connection.UseCounter > 0)
					return;
				string key = connection.ConnectionInfo.PoolKey;
				close = connection.ExceptionCount > 0 || connection.Connection == null
					|| connection.Dialect.CloseConnectionsOnRelease(connection);
				if (connection.Dialect.UseSingletonConnection)
				{
					if (close)
						_singletonConnections.Remove(key);
				}
				else if (!close)
				{
					Stack<VallaraSqlConnection> free;
					if (!_freeConnections.TryGetValue(key, out free))
						_freeConnections[key] = free = new Stack<VallaraSqlConnection>();
					if (free.Count >= PrinoraSqlConfigContainer.ConnectionPoolSize)
						close = true;
					else if (!free.Contains(connection))
						free.Push(connection);
				}
			}
			if (close)
				connection.Close();
		}

		/// <summary>Closes the free connections to the database of connectionInfo.</summary>
		public void CloseAllConnections(PrinoraSqlConnectionInfo connectionInfo)
		{
			string key = connectionInfo.PoolKey;
			List<VallaraSqlConnection> connections = new List<VallaraSqlConnection>();
			lock (_lock)
			{
				Stack<VallaraSqlConnection> free;
				if (_freeConnections.TryGetValue(key, out free))
				{
					connections.AddRange(free);
					free.Clear();
				}
				VallaraSqlConnection singleton;
				if (_singletonConnections.TryGetValue(key, out singleton))
				{
					connections.Add(singleton);
					_singletonConnections.Remove(key);
				}
			}
			connectionInfo.Dialect.ReleaseConnections(connections);
		}

		#region statistics

		public long SelectCount
		{
			get { return Interlocked.Read(ref _selectCount); }
		}

		public long InsertCount
		{
			get { return Interlocked.Read(ref _insertCount); }
		}

		public long UpdateCount
		{
			get { return Interlocked.Read(ref _updateCount); }
		}

		public long DeleteCount
		{
			get { return Interlocked.Read(ref _deleteCount); }
		}

		internal void IncrementSelectCount()
		{
			Interlocked.Increment(ref _selectCount);
		}

		internal void IncrementInsertCount()
		{
			Interlocked.Increment(ref _insertCount);
		}

		internal void IncrementUpdateCount()
		{
			Interlocked.Increment(ref _updateCount);
		}

		internal void IncrementDeleteCount()
		{
			Interlocked.Increment(ref _deleteCount);
		}

		#endregion

		#region dirty objects

		/// <summary>Queues a cached object changed outside a transaction, to be written in the background.</summary>
		internal void AddDirtyObject(VallaraBaseObject instance)
		{
			lock (_dirtyObjects)
			{
				_dirtyObjects.Add(instance);
			}
		}

		/// <summary>Starts the background write of the dirty objects (once).</summary>
		internal void _initDirtyObjectsManagement()
		{
			lock (_dirtyObjects)
			{
				if (_dirtyObjectsTimer == null)
					_dirtyObjectsTimer = new Timer(_flushDirtyObjects, null, DirtyObjectsPeriodInMillis, DirtyObjectsPeriodInMillis);
			}
		}

		private void _flushDirtyObjects(object state)
		{
			VallaraBaseObject[] objects;
			lock (_dirtyObjects)
			{
				if (_dirtyObjects.Count == 0)
					return;
				objects = _dirtyObjects.ToArray();
				_dirtyObjects.Clear();
			}
			foreach (VallaraBaseObject instance in objects)
			{
				try
				{
					VallaraBaseObject.BizlogContextClass context = instance.BizlogContext;
					using (VallaraSqlConnection cnx = context.Cache.AllocDbConnection())
					{
						context.ResetDirty();
						cnx.Update(instance);
					}
				}
				catch (Exception e)
				{
					VallaraLog.Exception(e);
				}
			}
		}

		#endregion
	}
}
