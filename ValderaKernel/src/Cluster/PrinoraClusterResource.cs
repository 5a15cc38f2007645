/*
 * Each action forwards straight to the underlying ClusResource, passing timeouts through
 * unchanged. Name, State and owner information are read from it on every access and never stored
 * here, so they reflect whatever ClusResource reports at that moment.
 */
using System;
using MSClusterLib;


namespace Valdera.Kernel.Cluster
{
	#region PrinoraClusterResource
	/// <summary>
	/// Wraps one cluster resource; related groups and nodes come from the owning PrinoraCluster's
	/// cache.
	/// </summary>
	[Serializable]
	public class PrinoraClusterResource
	{

		#region Membres
		private PrinoraCluster _cluster;

		private ClusResource _clusResource;
		#endregion

		#region constructeur
		internal PrinoraClusterResource(PrinoraCluster cluster, ClusResource clusResource)
		{
			_clusResource = clusResource;
			_cluster = cluster;
		}
		#endregion

		#region accesseur et modifieur miembres
		public void Fail()
		{
			_clusResource.Fail();
		}

		public void OffLine(int timeOut)
		{
			_clusResource.Offline(timeOut);
		}

		public void OnLine(int timeOut)
		{
			_clusResource.Online(timeOut);
		}
		#endregion

		#region Propriété
		public PrinoraClusterResourceGroup ClusterResourceGroup
		{
			get
			{
				return _cluster.GetClusterResourceGroup(_clusResource.Group);
			}
		}

		public string Name
		{
			get
			{
				return _clusResource.Name;
			}
		}

		public CLUSTER_RESOURCE_STATE State
		{
			get
			{
				return _clusResource.State;
			}
		}


		public PrinoraClusterNode OwnerNode
		{
			get
			{
				// OwnerNode is re-read on each access, so after the resource moves the returned
				// wrapper follows the new owner.
				return _cluster.GetClusterNode(_clusResource.OwnerNode);
			}
		}

		public PrinoraClusterNode [] PossibleOwnerNode
		{
			get
			{
				// A new array is built on every read, with positions 1 through Count mapped to
				// slots 0 through Count - 1.
				PrinoraClusterNode [] clusNodeList = new PrinoraClusterNode [_clusResource.PossibleOwnerNodes.Count];
				for(int i = 1 ; i <= _clusResource.PossibleOwnerNodes.Count ; i++)
					clusNodeList[i - 1] = _cluster.GetClusterNode(_clusResource.PossibleOwnerNodes[i]);
				return clusNodeList;
			}
		}

		#endregion
	}
	#endregion
}
