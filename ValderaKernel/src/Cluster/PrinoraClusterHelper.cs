/*
 * Lazily creates a single ClusApplication and uses it to list domain names and to open clusters by
 * name, wrapping each opened cluster in a new PrinoraCluster.
 */
using System;
using MSClusterLib;

namespace Valdera.Kernel.Cluster
{
	using Valdera.Kernel.Core;

	#region PrinoraClusterHelper
	public static class PrinoraClusterHelper
	{
		#region membres
		private static ClusApplication _cApp = null;
		#endregion

		#region Propriétés Statics
		public static string [] DomainNames
		{
			get
			{
				string [] domainNames = new string [cApp.DomainNames.Count];
				// Positions 1 through Count are copied into slots 0 through Count - 1.
				for(int i = 1 ; i <= cApp.DomainNames.Count ; i++)
				{
					domainNames[i - 1] = cApp.DomainNames[i];
				}
				return domainNames; 
			}
		}

		// Accesseur ----

		private static ClusApplication cApp
		{
			get
			{
				// Created on the first read of cApp and reused by every later call.
				if(_cApp == null)
					_cApp = new ClusApplicationClass();
				return _cApp;
			}
		}
		#endregion

		#region accesseur et modifieur statiques
		/// <summary>
		/// Any failure while opening is rethrown as VallaraException naming the cluster.
		/// </summary>
		public static PrinoraCluster OpenCluster(string clusterName)
		{
			try
			{
				MSClusterLib.Cluster cluster = cApp.OpenCluster(clusterName);
				return new PrinoraCluster(cluster);
			}
			catch(Exception ex)
			{
				throw new VallaraException(ex, "error occurs while openning cluster :" + clusterName);
			}

		}

		public static PrinoraCluster OpenCluster()
		{
			// Opens the cluster named by PrinoraClusterConfigContainer.DefaultClusterName, so
			// failures are wrapped the same way as in the named overload.
			return OpenCluster(PrinoraClusterConfigContainer.DefaultClusterName);
		}
		#endregion
	}
	#endregion
}
