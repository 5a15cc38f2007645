/*
 * Driver plugin contracts. Each one extends IPrinoraDriver, an ISctPlugin that reports whether SQL
 * is supported, and adds what one storage back end needs. Most back ends add a CreateConnection
 * that takes a connection string. The AppFabric driver is the largest: it covers cache regions,
 * locking, versioned reads and writes, tag queries, sequences, timing settings and control of the
 * cache cluster, and it exposes an IPrinoraAppFabricMonitorService.
 */
using System;
using System.Collections.Generic;

using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.DateTime;
using System.Data;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.AppFabric.MonitorService;
using Valdera.Kernel.Collections;

using Sage.Common.Tools.Plugins;

namespace Valdera.Kernel.Sql.Drivers.Interface
{
	public interface IPrinoraDriver:ISctPlugin{
		bool					HasSqlSupport { get; }
	}


	public interface IPrinoraDriverForSData: IPrinoraDriver, ISctPlugin {
		/// <summary>
		/// Unlike the other CreateConnection methods, this one returns object rather than
		/// IDbConnection.
		/// </summary>
		object			CreateConnection(string connectionString);
	}

	public interface IPrinoraDriverForOleDB:IPrinoraDriver, ISctPlugin {
		string			GetOleDbProviderNameFromConnectionString(string connectionString);
	}

	public interface IPrinoraDriverForOracle:IPrinoraDriver, ISctPlugin {
		IDbConnection	CreateConnection(string connectionString);
	}

	public interface IPrinoraDriverForAppFabric:IPrinoraDriver, ISctPlugin{

		IPrinoraAppFabricMonitorService		MonitorService {get; }

		/// <summary>
		/// The two overloads take either the cache itself or its name, each together with the
		/// object type.
		/// </summary>
		string							GetRegionName(VallaraCache prinoraCache, PrinoraAppFabricObjectTypeEnum objectType);
		string							GetRegionName(string prinoraCacheName, PrinoraAppFabricObjectTypeEnum objectType);
		void							CreateRegions(string cacheName);
		void							CreateRegion(string cacheName, PrinoraAppFabricObjectTypeEnum regionType);
		/// <summary>
		/// Lock returns an object handle. Unlock takes a handle of that type along with the
		/// lockable, the lock intent and a context message, so callers must keep the handle between
		/// the two calls.
		/// </summary>
		object							Lock(IPrinoraAppFabricLockable lockable, bool lockIntent, string contextMessage);
		void							Unlock(IPrinoraAppFabricLockable lockable, object lockHandle, bool lockIntent, string contextMessage);
		/// <summary>
		/// Get returns the item's version through an out parameter. GetIfNewer takes a version by
		/// ref, so a caller can pass the version from an earlier Get and have it overwritten.
		/// </summary>
		TYPE_Instance 					Get<TYPE_Instance>(string regionName, string key, out object version, string message)	where TYPE_Instance:IPrinoraAppFabricSerializationInfo;
		object							Put(string regionName, string key, IPrinoraAppFabricSerializationInfo serializableInfo, string message);
		/// <summary>
		/// This overload adds a timeout and a set of string tags, the same kind of tags that
		/// GetObjectsByAllTags takes.
		/// </summary>
		object							Put(string regionName, string key, IPrinoraAppFabricSerializationInfo serializableInfo, TimeSpan timeout, IEnumerable<string> tags, string message);
		int								VersionInfosTimeToLiveInMillis {get; }
		bool							Remove(string regionName, string key, string message);
		TYPE_Instance					GetIfNewer<TYPE_Instance>(string regionName, string key, ref object version, string message)	where TYPE_Instance:IPrinoraAppFabricSerializationInfo;
		IEnumerable<KeyValuePair<string,object>>			GetObjectsByAllTags(string regionName, IEnumerable<string> tags, string message);

		/// <summary>
		/// Returns a long value and, through an out parameter, a lock handle. PutAndUnlockSequence
		/// takes the sequence together with that handle, so the two calls work as a pair.
		/// </summary>
		long							GetAndLockSequence(VallaraSequenceObject sequence, out object dataCacheLockHandle);
		void							PutAndUnlockSequence(VallaraSequenceObject sequence, object dataCacheLockHandle);

		int								CacheResynchronizationPeriodInMillis {get;}
		int								CacheLocksMinIntervalInMillis {	get; }
		int								ClassMapResynchronizationPeriodInMillis {get; }
		int								SerializationSegmentSize { get; }
		bool							InitCache(VallaraCache prinoraCache);
		void							ClearAllLocks(string cacheName);
		string[]						GetNameOfUsedCaches();
		/// <summary>
		/// Start, restart and stop each return an object array, while IsCacheClusterUp gives the
		/// state as a bool.
		/// </summary>
		object[]						StartCacheCluster();
		object[]						RestartCacheCluster();
		object[]						StopCacheCluster();
		bool							IsCacheClusterUp();
		object[]						GetCacheInfos();

		void							LogMessage(string message);

	}

	public interface IPrinoraDriverForSqlServerCE:IPrinoraDriver, ISctPlugin{
		IDbConnection	CreateConnection(string connectionString);
		void			CreateDataBase(string connectionString);
		void			RepairDataBase(string connectionString);
		int				CheckConnection(string connectionString);
		string 			GetConnectionString(PrinoraSqlConnectionInfo connectionInfo);
	}

	public interface IPrinoraDriverForSQLite:IPrinoraDriver, ISctPlugin{
		IDbConnection	CreateConnection(string connectionString);
		void			CreateDataBase(string connectionString);
		/// <summary>
		/// Only the SQLite and Azure drivers return a dialect.
		/// </summary>
		IPrinoraDialect		GetDialect();
	}

	public interface IPrinoraDriverForAccess:IPrinoraDriver, ISctPlugin{
		/// <summary>
		/// Runs the special command on the given connection and returns the database's full path
		/// through an out parameter.
		/// </summary>
		void			ExecuteSpecialCommandViaDAO(IDbConnection connection, string specialCommand, out string dbFullPath);
	}

	public interface IPrinoraDriverForAzure:IPrinoraDriver, ISctPlugin{
		IPrinoraConnectionExtender 			CreateConnectionExtender(VallaraSqlConnection cnx);
		IPrinoraDialect						GetDialect();
		void							Persist(VallaraBaseObject.AzureContextClass azContext, VallaraBaseObject baseObj);
		VallaraCollection					GetCollection(VallaraBaseObject.AzureContextClass azContext, VallaraIndex index);
	}

	public interface IPrinoraDriverForMySql:IPrinoraDriver, ISctPlugin{
		IDbConnection					CreateConnection(string connectionString);
        /// <summary>
        /// Besides connections, lists the table names for a VallaraSqlConnection and checks a
        /// standalone server by connection string.
        /// </summary>
        string[]                        GetTableNames(VallaraSqlConnection cnx);
        bool                            StandaloneServerIsAlive(string connectionString);
	}
}
