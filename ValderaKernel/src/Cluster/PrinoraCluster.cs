/*
 * Wraps an MSClusterLib cluster handle and exposes its nodes, resource groups and resources as
 * arrays of wrapper objects. Every wrapper is obtained through one of the Get methods, which look
 * it up in a shared Hashtable and create and store it only on first request. Repeated reads of the
 * same underlying COM object therefore return the same wrapper instance. Each wrapper receives
 * this cluster, so its own navigation properties resolve through the same cache.
 */
using System;
using MSClusterLib;
using System.Collections;

namespace Valdera.Kernel.Cluster
{
	using Valdera.Kernel.Core;

	#region PrinoraCluster
	[Serializable]
	public class PrinoraCluster
	{

		#region Membres

		private MSClusterLib.Cluster _cluster;

		/// <summary>
		/// Cache shared by all three wrapper kinds, keyed by type name plus the underlying object's
		/// hash code.
		/// </summary>
		private Hashtable _clusterObjects;

		#endregion

		#region Membres

		internal PrinoraCluster(MSClusterLib.Cluster cluster)
		{
			_clusterObjects = new Hashtable();
			_cluster = cluster;
		}

		#endregion

		#region Propriétés Membres
		public string Name
		{
			get
			{
				return _cluster.Name;
			}
		}

		public PrinoraClusterNode [] ClusterNode
		{
			get
			{
				PrinoraClusterNode [] clusterNodeList = new PrinoraClusterNode [_cluster.Nodes.Count];
				// The loop reads collection positions 1 through Count and stores each at i - 1, so
				// with three nodes positions 1, 2 and 3 fill slots 0, 1 and 2; a new array is
				// built on every read.
				for(int i = 1 ; i <= _cluster.Nodes.Count ; i++)
					clusterNodeList[i -1] = this.GetClusterNode(_cluster.Nodes[i]);
				return clusterNodeList;
			}
		}

		public PrinoraClusterResourceGroup [] ClusterResourceGroup
		{
			get
			{
				PrinoraClusterResourceGroup [] clusterReourceGroupList = new PrinoraClusterResourceGroup [_cluster.ResourceGroups.Count];
				for(int i = 1 ; i <= _cluster.ResourceGroups.Count ; i++)
					clusterReourceGroupList[i - 1] = this.GetClusterResourceGroup(_cluster.ResourceGroups[i]);
				return clusterReourceGroupList;
			}
		}

		public PrinoraClusterResource [] ClusterResource
		{
			get
			{
				PrinoraClusterResource [] clusterResourceList = new PrinoraClusterResource [_cluster.Resources.Count];
				for(int i = 1 ; i <= _cluster.Resources.Count; i++)
					clusterResourceList[i - 1] = this.GetClusterResource(_cluster.Resources[i]);
				return clusterResourceList;
			}
		}

		#endregion

		#region accesseur membres
		internal PrinoraClusterResourceGroup GetClusterResourceGroup(ClusResGroup clusResGroup)
		{
			// For a group whose hash code is 42 the key is "PrinoraClusterResourceGroup42"; the
			// type prefix keeps a node and a group with equal hash codes from overwriting each
			// other in the shared table.
			PrinoraClusterResourceGroup clusResGroupObj = (PrinoraClusterResourceGroup)_clusterObjects["PrinoraClusterResourceGroup" + clusResGroup.GetHashCode()];
			if(clusResGroupObj == null)
			{
				clusResGroupObj = new PrinoraClusterResourceGroup(this, clusResGroup);
				// Storing before returning makes later lookups, including those made by the
				// wrappers themselves, reuse this instance.
				_clusterObjects["PrinoraClusterResourceGroup" + clusResGroup.GetHashCode()] = clusResGroupObj;
			}
			return clusResGroupObj;
		}

		internal PrinoraClusterResource GetClusterResource(ClusResource clusRes)
		{
			PrinoraClusterResource clusResObj = (PrinoraClusterResource)_clusterObjects["PrinoraClusterResource" + clusRes.GetHashCode()]; 
			if(clusResObj == null)
			{
				clusResObj = new PrinoraClusterResource(this, clusRes);
				_clusterObjects["PrinoraClusterResource" + clusRes.GetHashCode()] = clusResObj;
			}
			return clusResObj;
		}

		internal PrinoraClusterNode GetClusterNode(ClusNode clusNode)
		{
			PrinoraClusterNode clusNodeObj = (PrinoraClusterNode)_clusterObjects["PrinoraClusterNode" + clusNode.GetHashCode()]; 
			if(clusNodeObj == null)
			{
				clusNodeObj = new PrinoraClusterNode(this, clusNode);
				_clusterObjects["PrinoraClusterNode" + clusNode.GetHashCode()] = clusNodeObj;
			}
			return clusNodeObj;
		}

		#endregion
	}
	#endregion

}
