/*
 * Forwards move, offline and online requests for one resource group to ClusResGroup, passing the
 * timeout and node argument through unchanged.
 */
using System;
using MSClusterLib;

namespace Valdera.Kernel.Cluster
{
	#region PrinoraClusterResourceGroup
	[Serializable]
	public class PrinoraClusterResourceGroup
	{

		#region Membres
		private PrinoraCluster _cluster;
		private ClusResGroup _resGroup;
		#endregion

		#region constructeur
		internal PrinoraClusterResourceGroup(PrinoraCluster cluster, ClusResGroup resGroup)
		{
			_resGroup = resGroup;
			_cluster = cluster;
		}
		#endregion

		#region accesseur et modifieur membres
		public void Move(int timeout, string node)
		{
			_resGroup.Move(timeout, node);
		}

		public void OffLine(int timeOut)
		{
			_resGroup.Offline(timeOut);
		}

		public void OnLine(int timeOut)
		{
			// Null is passed as the second argument to ClusResGroup.Online.
			_resGroup.Online(timeOut, null);
		}

		#endregion
	}
	#endregion
}
