using System;
using Valdera.Kernel.Core;

namespace Eai.Shell.Model.Services
{
	/// <summary>
	///    ServiceCapabilities is used for Capabilities management
	/// </summary>
	public sealed class ServiceCapabilities
	{
		#region Static fields

		/// <summary>
		///    Field for Instance EaiServiceCapabilities
		/// </summary>
		private static EaiServiceCapabilities _capabilities = null;
		#endregion Static fields
		
		#region Constructor
		/// <summary>
		/// Private: only the static Instance accessor is used.
		/// </summary>
		private ServiceCapabilities()
		{
		}
		#endregion Constructor
		
		#region Properties
		/// <summary>
		/// Singleton for ServiceCapabilities
		/// </summary>
		public static EaiServiceCapabilities Instance
		{
			get
			{
				try
				{
					// The cache is set only on a successful lookup; after a null result or an
					// exception the getter returns null and tries again on the next call.
					if (_capabilities == null)
					{						

						_capabilities = (EaiServiceCapabilities)VallaraCapabilitiesManager.GetCapabilities( typeof( EaiServiceCapabilities ) );
					}
				}
				catch (Exception )
				{
				}
				return _capabilities;
			}
		}
		#endregion Properties
	}
}
