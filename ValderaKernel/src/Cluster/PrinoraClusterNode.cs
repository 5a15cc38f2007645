/*
 * Exposes one cluster node's name, id and state, and passes Pause, Resume and Evict straight
 * through to it. Its resource groups are read again on every access, so each call builds a new
 * array.
 */
using System;
using MSClusterLib;

namespace Valdera.Kernel.Cluster
{
	#region PrinoraClusterNode
	/// <summary>
	/// Thin wrapper around one cluster node; groups are obtained through the owning PrinoraCluster so
	/// the same wrappers are shared.
	/// </summary>
	[Serializable]
	public class PrinoraClusterNode
	{
		#region Membres
		private ClusNode _clusNode;
		private PrinoraCluster _cluster;
		#endregion

		#region constructeur
		/// <summary>
		/// Both references are stored as given, and the cluster reference is used only by
		/// ResourceGroups.
		/// </summary>
		internal PrinoraClusterNode(PrinoraCluster cluster, ClusNode clusNode)
		{
			_cluster = cluster;
			_clusNode = clusNode;
		}
		#endregion

		#region Property Membres
		public string NodeName
		{
			get
			{
				return _clusNode.Name;
			}
		}

		public string NodeId
		{
			get
			{
				return _clusNode.NodeID;
			}
		}

		public CLUSTER_NODE_STATE State
		{
			get
			{
				return _clusNode.State;
			}
		}

		public PrinoraClusterResourceGroup [] ResourceGroups
		{
			get
			{
				// The node's group collection is 1-based.
				PrinoraClusterResourceGroup [] resGroupList = new PrinoraClusterResourceGroup [this._clusNode.ResourceGroups.Count];
				// Count is read on each pass, and an empty collection yields an empty array.
				for(int i = 1 ; i <= this._clusNode.ResourceGroups.Count ; i++)
					resGroupList[i - 1] = _cluster.GetClusterResourceGroup(_clusNode.ResourceGroups[i]);
				return resGroupList;
			}
		}
		#endregion

		#region accesseur et modifieur membres
		public void Pause()
		{
			_clusNode.Pause();
		}

		public void Resume()
		{
			_clusNode.Resume();
		}

		/// <summary>
		/// Forwarded without checks; this wrapper stays in the owning cluster's cache afterwards.
		/// </summary>
		public void Evict()
		{
			_clusNode.Evict();
		}


		#endregion
	}
	#endregion
}
