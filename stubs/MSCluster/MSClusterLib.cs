// Stand-in for the COM interop of the Windows failover cluster automation library (msclus.dll,
// namespace MSClusterLib): the interfaces and members that Valdera.Kernel's Cluster classes call.
// The cluster service exists only on Windows Server clusters; like the real COM class on a machine
// where msclus.dll is not registered, ClusApplicationClass fails to be created.
using System;
using System.Runtime.InteropServices;

namespace MSClusterLib
{
	public enum CLUSTER_NODE_STATE
	{
		ClusterNodeStateUnknown = -1,
		ClusterNodeUp = 0,
		ClusterNodeDown = 1,
		ClusterNodePaused = 2,
		ClusterNodeJoining = 3
	}

	public enum CLUSTER_RESOURCE_STATE
	{
		ClusterResourceStateUnknown = -1,
		ClusterResourceInherited = 0,
		ClusterResourceInitializing = 1,
		ClusterResourceOnline = 2,
		ClusterResourceOffline = 3,
		ClusterResourceFailed = 4,
		ClusterResourcePending = 128,
		ClusterResourceOnlinePending = 129,
		ClusterResourceOfflinePending = 130
	}

	/// <summary>Collections of the automation library are 1-based.</summary>
	public interface DomainNames
	{
		int Count { get; }
		string this[int nIndex] { get; }
	}

	public interface ClusNodes
	{
		int Count { get; }
		ClusNode this[object varIndex] { get; }
	}

	public interface ClusResPossibleOwnerNodes
	{
		int Count { get; }
		ClusNode this[object varIndex] { get; }
	}

	public interface ClusResGroups
	{
		int Count { get; }
		ClusResGroup this[object varIndex] { get; }
	}

	public interface ClusResources
	{
		int Count { get; }
		ClusResource this[object varIndex] { get; }
	}

	public interface ClusApplication
	{
		DomainNames DomainNames { get; }
		Cluster OpenCluster(string bstrClusterName);
	}

	public interface Cluster
	{
		string Name { get; }
		ClusNodes Nodes { get; }
		ClusResGroups ResourceGroups { get; }
		ClusResources Resources { get; }
	}

	public interface ClusNode
	{
		string Name { get; }
		string NodeID { get; }
		CLUSTER_NODE_STATE State { get; }
		ClusResGroups ResourceGroups { get; }
		void Pause();
		void Resume();
		void Evict();
	}

	public interface ClusResGroup
	{
		void Move(object varTimeout, object varNode);
		void Offline(object varTimeout);
		void Online(object varTimeout, object varNode);
	}

	public interface ClusResource
	{
		string Name { get; }
		CLUSTER_RESOURCE_STATE State { get; }
		ClusResGroup Group { get; }
		ClusNode OwnerNode { get; }
		ClusResPossibleOwnerNodes PossibleOwnerNodes { get; }
		void Fail();
		void Offline(object varTimeout);
		void Online(object varTimeout);
	}

	public class ClusApplicationClass : ClusApplication
	{
		private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		public ClusApplicationClass()
		{
			throw new COMException("The cluster automation server (MSCluster.Application) is not registered on this machine.", REGDB_E_CLASSNOTREG);
		}

		public DomainNames DomainNames
		{
			get { throw new InvalidOperationException(); }
		}

		public Cluster OpenCluster(string bstrClusterName)
		{
			throw new InvalidOperationException();
		}
	}
}
